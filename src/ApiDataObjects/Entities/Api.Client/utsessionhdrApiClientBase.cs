/*
 * Implements the session client, keeping the active session and token in static fields shared by
 * every instance. A claim stores the token and has the user client register API URLs and claim the
 * instance. It then fetches the existing session from the claim route and throws if none comes
 * back.
 */
using System.Net.Http;
using TELVILIO.DATA;
using TELVILIO.DATA.Common;

using System;
using TELVILIO.ServiceCommon;
using TELVILIO.Utils;
using UT.Models;
using TELVILIO.ServiceCommon.Attributes;
using System.Threading.Tasks;

namespace TELVILIO.ApiClient
{
    public abstract class utsessionhdrApiClientBase : ApiLayer<utsessionhdr, IutsessionhdrApiClientBase>, IutsessionhdrApiClientBase
    {

        internal static utsessionhdr _ActiveSession;

        public utsessionhdr ActiveSession
        {
            get
            {
                return _ActiveSession;
            }
            private set
            {
                _ActiveSession = value;
            }
        }

        private static string _Token;

        public string Token
        {
            get
            {
                return _Token;
            }

            private set
            {
                _Token = value;
            }
        }

        public bool ClaimSession<T>(string token, int instanceId, string apiUrl) where T : IUTAuthorizedDB, new()
        {
            // Runs the async claim on the thread pool and blocks until it ends; GetResult rethrows
            // the claim's own exception.
            return Task.Run(() => ClaimSessionAsync<T>(token, instanceId, apiUrl)).GetAwaiter().GetResult();
        }

        public async Task<bool> ClaimSessionAsync<T>(string token, int instanceId, string apiUrl) where T : IUTAuthorizedDB, new()
        {
            // Set first because non-anonymous HttpHelper requests read it through ApiUtils.Token
            // for their token header.
            Token = token;
            IutuserApiClientBase utuserApi = IoC.ResolveStatic<IutuserApiClientBase>();

            await utuserApi.CreateConnectionAsync<T>(instanceId, apiUrl);

            // Claim the already existing session
            ActiveSession = await GetAsync("claim");

            if (ActiveSession == null)
                throw new Exception("Invalid user token.");

            return ActiveSession != null;
        }

    }
}
