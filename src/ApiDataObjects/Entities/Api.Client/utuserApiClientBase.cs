/*
 * Implements the user client: a per-assembly registry of API base URLs that ApiUtils.GetUri reads,
 * an anonymous login, connection setup and a cached logged-in user. Setup registers the given URL,
 * claims the instance, then registers the instance's URL for the target assembly. All state is
 * static, so every instance shares it.
 */
using TELVILIO.DATA;
using TELVILIO.DATA.Common;
using System;
using System.Collections.Generic;
using TELVILIO.ServiceCommon;
using TELVILIO.Utils;
using UT.Models;
using System.Threading.Tasks;
using System.Reflection;

namespace TELVILIO.ApiClient
{
    public abstract class utuserApiClientBase : ApiLayer<utuser, IutuserApiClientBase>, IutuserApiClientBase
    {

        private static bool _ConnectionStatus;

        public bool ConnectionStatus
        {
            get
            {
                return _ConnectionStatus;
            }

            private set
            {
                _ConnectionStatus = value;
            }
        }

        private static Dictionary<Assembly,string> _ApiUrls;

        public Dictionary<Assembly, string> ApiUrls
        {
            get
            {
                // Created on first read; keys are assemblies, so all model types from one assembly
                // share a base URL.
                if (_ApiUrls == null)
                    _ApiUrls = new Dictionary<Assembly,string>();

                return _ApiUrls;
            }

        }

        private static utuser _ActiveUser;

        public async Task<DataTransferObject<DtoLogin, object>> Login(string username, string password)
        {
            using (var request = new HttpHelper(Uri, Address))
            {
                // Marked anonymous so no token header is added, since no session exists before
                // login.
                request.Anonymous = true;

                DtoLogin user = new DtoLogin() { User = new Dtoutuser() { username = username, password = password } };

                DataTransferObject<DtoLogin> dtoBody = new DataTransferObject<DtoLogin>() { Data = user };

                var response = await request.PostAsyncV2<DtoLogin, object>("login", dtoBody);

                if (response.IsSuccess)
                {
                    // The session setter is private, so the static field is written directly; on
                    // failure it keeps its previous value.
                    utsessionhdrApiClientBase._ActiveSession = response.Data.Session;
                }

                return response;
            }
        }

        public bool CreateConnection<T>(string ApiUrl) where T : IUTAuthorizedDB, new()
        {
            if (!ApiUrls.ContainsKey(typeof(T).Assembly))
            {
                lock (typeof(T).Assembly)
                {
                    // Rechecked inside the lock so a waiting caller skips an assembly another
                    // caller just added, which would make Add throw; the first URL for an assembly
                    // wins.
                    if (!ApiUrls.ContainsKey(typeof(T).Assembly))
                    {
                        ApiUrls.Add(typeof(T).Assembly, ApiUrl);

                        ConnectionStatus = true;
                    }
                }
            }

            return true;
        }

        public async Task CreateConnectionAsync<T>(int instanceid, string apiUrl) where T : IUTAuthorizedDB, new()
        {
            // First Create web connection with core ut-service for the purpose of claiming of instance and it's associated appCode, token
            CreateConnection<utauthorizeddb>(apiUrl);

            IutappApiClientBase utappApi = IoC.ResolveStatic<IutappApiClientBase>();

            IutinstanceApiClientBase utinstanceApi = IoC.ResolveStatic<IutinstanceApiClientBase>();

            // Claim the instance against the instance id
            await utinstanceApi.ClaimInstanceAsync(instanceid); 

            // Example: if T lives in the same assembly as utauthorizeddb, this check finds it
            // already registered and the instance's apiurl is not added.
            if (!ApiUrls.ContainsKey(typeof(T).Assembly))
            {
                CreateConnection<T>(utinstanceApi.ActiveInstance.apiurl);
            }
        }

        public utuser GetLoggedInUser()
        {
            if (_ActiveUser == null)
                using (var request = new HttpHelper(Uri, Address))
                {
                    var result = request.GetV2<utuser, object>("loggedin");
                    // Failure throws unless ApiUtils.DontThrowApiException is set; in that case
                    // the result's Data is stored, and while it stays null each call sends the
                    // request again.
                    if (!result.IsSuccess && !ApiUtils.DontThrowApiException)
                        throw new ESSBLException(result.Errors);

                    _ActiveUser = result.Data;
                }
            return _ActiveUser;
        }
    }
}
