/*
 * Exception holding a list of errors, with all of them joined into the message.
 */
using System;
using System.Collections.Generic;

namespace TELVILIO.ServiceCommon
{
    public class ESSBLException : Exception
    {
        public ESSBLException(string error)
            : this(new List<string>() { error })
        {
        }

        /// <summary>
        /// A null list becomes an empty one, giving an empty message; ["a","b"] gives "a",
        /// Environment.NewLine, "b".
        /// </summary>
        public ESSBLException(List<string> errors)
            : base(string.Join(Environment.NewLine, errors ?? new List<string>()))
        {
            ErrorInfo = errors ?? new List<string>();
        }

        public List<string> ErrorInfo { get; private set; }
    }
}
