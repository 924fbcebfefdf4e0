/*
 * Declares the session client contract: the active session and the token it holds, and a session
 * claim in blocking and async forms that takes a token, an instance id and an API URL.
 */
using TELVILIO.ServiceCommon;
using System.Threading.Tasks;
using UT.Models;

namespace TELVILIO.ApiClient
{
    public interface IutsessionhdrApiClientBase : IApiLayer<utsessionhdr, IutsessionhdrApiClientBase>
    {
        utsessionhdr ActiveSession { get; }

        string Token { get; }

        bool ClaimSession<T>(string token, int instanceId, string apiUrl) where T : IUTAuthorizedDB, new();

        Task<bool> ClaimSessionAsync<T>(string token, int instanceId, string apiUrl) where T : IUTAuthorizedDB, new();
    }
}
