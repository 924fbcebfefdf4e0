/*
 * Declares the user client contract: a map from assembly to API base URL, an async login that
 * returns a login DTO, connection setup that registers URLs, and retrieval of the logged-in user.
 */
using TELVILIO.DATA;
using TELVILIO.DATA.Common;
using System.Collections.Generic;
using TELVILIO.ServiceCommon;
using TELVILIO.Utils;
using UT.Models;
using System.Threading.Tasks;
using System.Reflection;

namespace TELVILIO.ApiClient
{
    public interface IutuserApiClientBase : IApiLayer<utuser, IutuserApiClientBase>
    {
        Dictionary<Assembly, string> ApiUrls { get; }

        Task<DataTransferObject<DtoLogin, object>> Login(string username, string password);

        bool CreateConnection<T>(string apiUrl) where T : IUTAuthorizedDB, new();

        Task CreateConnectionAsync<T>(int instanceid, string apiUrl) where T : IUTAuthorizedDB, new();

        utuser GetLoggedInUser();
    }
}
