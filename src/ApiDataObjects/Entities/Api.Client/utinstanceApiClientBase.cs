/*
 * Implements the utinstance client, which claims an instance for the running application and keeps
 * it in a static field shared by all instances. The claim sends the app code and the instance id
 * through a version-2 GET and throws on failure. On success it stores the instance and then hands
 * it to Notifier.
 */
using TELVILIO.DATA;
using TELVILIO.DATA.Common;

using System;
using TELVILIO.ServiceCommon;
using TELVILIO.Utils;
using UT.Models;
using TELVILIO.ServiceCommon.Attributes;
using System.Threading.Tasks;
using TELVILIO.ServiceCommon.Notifications;

namespace TELVILIO.ApiClient
{
    public class utinstanceApiClientBase : ApiLayer<utinstance, IutinstanceApiClientBase>, IutinstanceApiClientBase
    {
        private static utinstance _ActiveInstance;

        public utinstance ActiveInstance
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

        public async Task ClaimInstanceAsync(int instanceId)
        {
            string appCode = IoC.ResolveStatic<IutappApiClientBase>().AppCode;

            DataTransferObject<utinstance, object> result = await GetV2Async<utinstance, object>("claim", appCode, instanceId);

            // Errors are split: a successful call with no data means no instance matches the id;
            // otherwise the server's errors are thrown.
            if (!result.IsSuccess || result.Data == null)
                #region Throw Client-side Exception
            {
                if (result.IsSuccess)
                    throw new ESSBLException("Instance doesn't exist against the Id.");
                else
                    throw new ESSBLException(result.Errors);
            }
            #endregion

            ActiveInstance = result.Data;

            Notifier.Initialize(ActiveInstance);
        }

    }
}
