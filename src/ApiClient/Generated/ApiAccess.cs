/*
 * Gives each combination of model and client type one shared client object, reached through
 * Instance. On first read the object comes from IoC when TApiClient is registered there. Otherwise
 * it is built with the type's public parameterless constructor.
 */
using System;
using System.Linq.Expressions;
using System.Net.Http;
using System.Net.Http.Formatting;
using System.Net.Http.Headers;
using TELVILIO.ServiceCommon;
using Newtonsoft.Json;
using TELVILIO.Utils;

namespace TELVILIO.ApiClient
{
    /// <summary>
    /// Base class for enabling client api
    /// </summary>
    /// <typeparam name="TModel">TModel</typeparam>

    public class ApiAccess<TModel, TApiClient> : ApiAccess<TModel>, IApiAccess<TModel, TApiClient> where TModel : IStaticModalBase, new()
        where TApiClient : IApiAccess
    {
        /// <summary>
        /// Static fields in a generic class exist once per closed type, so each TModel/TApiClient
        /// pair keeps its own cached client.
        /// </summary>
        private static TApiClient _Instance;
        public ApiAccess()
        {
        }
        public ApiAccess(string controllerAddress) : base(controllerAddress)
        {

        }



        /// <summary>
        /// Gets then instance of current api client class
        /// </summary>
        public static TApiClient Instance
        {
            get
            {
                // The client is resolved only while the field is null; every later read returns
                // the same cached object.
                if (_Instance == null)
                {
                    if (IoC.IsRegistered<TApiClient>())
                        _Instance = IoC.ResolveInstance<TApiClient>();
                    else
                        _Instance = Activator.CreateInstance<TApiClient>();
                }
                return _Instance;
            }
        }

    }
}
