/*
 * Implements the utobject client: a lookup by object code, and a claim whose result is held in a
 * static field shared by all instances.
 */
using TELVILIO.DATA;
using TELVILIO.DATA.Common;

using System;
using TELVILIO.ServiceCommon;
using TELVILIO.Utils;
using UT.Models;
using TELVILIO.ServiceCommon.Attributes;

namespace TELVILIO.ApiClient
{
    public class utobjectApiClientBase : ApiLayer<utobject, IutobjectApiClientBase>, IutobjectApiClientBase
    {
        private static utobject _ActiveInstance;

        public utobject ActiveInstance
        {
            get
            {
                return _ActiveInstance;
            }

            private set
            {
                _ActiveInstance = value;
            }
        }

        public void ClaimInstance()
        {
            // The value is set before the null check, so a failed claim leaves ActiveInstance null
            // rather than its previous value.
            ActiveInstance = this.Get("ClaimInstance");

            if (ActiveInstance == null)
                throw new Exception("Instance doesn't exist.");
        }

        public utobject GetByObjectCode(string objectCode)
        {
            return Get($"ByObjectCode/{objectCode}");
        }

    }
}
