/*
 * Gives the API clients shared static access to the session token, a switch for suppressing API
 * exceptions, and the base URL for a model type.
 */
using TELVILIO.ServiceCommon;
using TELVILIO.Utils;
using System;
using System.Linq;
using System.Reflection;

namespace TELVILIO.ApiClient
{
    public class ApiUtils
    {
        public static string Token { get { return IoC.ResolveStatic<IutsessionhdrApiClientBase>().Token; } }

        public static bool DontThrowApiException { get; set; }
        internal static string GetUri<T>() where T : IStaticModalBase
        {
            return GetUri(typeof(T));
        }

        /// <summary>
        /// Uses the URL registered for the type's assembly, else the first registered one, else
        /// null.
        /// </summary>
        internal static string GetUri(Type type)
        {
            return IoC.ResolveStatic<IutuserApiClientBase>().ApiUrls.ContainsKey(type.Assembly)
                ? IoC.ResolveStatic<IutuserApiClientBase>().ApiUrls[type.Assembly]
                : IoC.ResolveStatic<IutuserApiClientBase>().ApiUrls.Count > 0
                ? IoC.ResolveStatic<IutuserApiClientBase>().ApiUrls.FirstOrDefault().Value
                : null;
        }
    }
}
