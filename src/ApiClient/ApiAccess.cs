/*
 * Exposes one server date-time kept in a static field, so all derived access objects share it.
 */
using System;

namespace TELVILIO.ApiClient
{
    public abstract class ApiAccess
    {
        static DateTime _ServerDateTime;
        public DateTime ServerDateTime
        {
            get { return _ServerDateTime; }
            internal set { _ServerDateTime = value; }
        }

        protected ApiAccess() { }
    }
}
