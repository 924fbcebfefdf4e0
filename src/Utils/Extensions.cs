/*
 * Extension helpers for null-tolerant string conversion, type conversion, list defaulting and
 * applying Dynamic LINQ conditions one after another.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Dynamic.Core;

namespace TELVILIO.Utils
{
    public static class Extensions
    {
        /// <summary>
        /// Null becomes "", so ToStrLower can never throw on a null value.
        /// </summary>
        public static string ToStr(this object value)
        {
            if (value == null)
                return "";

            return value.ToString();
        }

        public static string ToStrLower(this object value)
        {
            return value.ToStr().ToLower();
        }

        /// <summary>
        /// Null gives default(T), such as 0 for int; a value already of type T is cast directly;
        /// anything else goes through Convert.ChangeType, so "42" becomes 42 and "abc" throws
        /// FormatException for int.
        /// </summary>
        public static T To<T>(this object value)
        {
            if (value == null)
                return default(T);

            if (value is T)
                return (T)value;

            return (T)Convert.ChangeType(value, typeof(T));
        }

        /// <summary>
        /// Replaces only a null list; a non-null empty list is returned as it is.
        /// </summary>
        public static List<T> NewIfEmpty<T>(this List<T> list)
        {
            if (list == null)
                list = new List<T>();

            return list;
        }

        /// <summary>
        /// Applies each dynamic condition (e.g. "appcode == @0") with its values.
        /// </summary>
        public static IQueryable<T> Where<T>(this IQueryable<T> source, List<string> conditions, List<object[]> values)
        {
            // Conditions and values are paired by index, so values needs at least as many entries
            // as conditions. Each pass adds another filter, combining them as AND. An empty
            // conditions list returns source unchanged.
            for (int i = 0; i < conditions.Count; i++)
            {
                // values[i] is passed as the argument array, so @0 in conditions[i] refers to
                // values[i][0].
                source = DynamicQueryableExtensions.Where(source, conditions[i], values[i]);
            }

            return source;
        }
    }
}
