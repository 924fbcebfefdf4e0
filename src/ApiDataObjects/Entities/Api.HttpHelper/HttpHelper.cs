/*
 * Wraps HttpClient for JSON calls to a REST API. Each request URL is the base address plus a route
 * and optional slash-separated values, and it carries the helper's headers and, unless anonymous,
 * the session token. Plain calls return the deserialized body, or the type's default on a
 * non-success status. Version-2 calls add an api-version header and wrap a missing answer in a
 * DataTransferObject holding an error. Blocking variants run the async ones on the thread pool,
 * and each helper owns one HttpClient, released by Dispose.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Net.Http;
using System.Threading.Tasks;
using System.Net.Http.Formatting;
using System.Net.Http.Headers;
using TELVILIO.DATA;
using TELVILIO.DATA.Common;
using TELVILIO.ServiceCommon;
using Newtonsoft.Json;
using TELVILIO.ApiClient;

namespace TELVILIO.Utils
{
    public class HttpHelper : IDisposable
    {
        #region Constructor & Method
        HttpClient httpClient = new HttpClient();

        public HttpHelper(string baseAddress)
        {
            Headers = new Dictionary<string, string>();
            BaseAddress = baseAddress;
        }

        /// <summary>
        /// The two parts are joined with no separator, so uri must end where address begins, for
        /// example with a trailing slash.
        /// </summary>
        public HttpHelper(string uri, string address)
            : this(uri + address)
        {
        }

        private async Task<T> Send<T>(HttpMethod verb, string url, object body = null, params object[] values)
        {
            // Example: base B, url "claim" and values 7 and "x" give Bclaim/7/x; base and url are
            // joined with no slash between them.
            var sbUrl = new StringBuilder(BaseAddress);
            sbUrl.Append(url);
            foreach (var value in values)
            {
                sbUrl.Append("/");
                sbUrl.Append(value);
            }
            // The Uri constructor throws when the built string is not an absolute URI.
            HttpRequestMessage request = new HttpRequestMessage(verb, new Uri(sbUrl.ToStr()));

            if (Headers != null)
                foreach (KeyValuePair<string, string> header in Headers)
                    request.Headers.Add(header.Key, header.Value);

            // ApiUtils.Token resolves the session client's static token, so requests made after
            // ClaimSessionAsync has stored it send it.
            if (!Anonymous)
                request.Headers.Add("token", ApiUtils.Token);

             MediaTypeFormatter formatter = new JsonMediaTypeFormatter();

            #region Intialize MIME Type Handler to handle R/W request to Requested-Content Type on API side
            request.Headers.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
            #endregion

            if (body != null)
            {
                // Serialized as JSON using the runtime type of body, not its declared type.
                request.Content = new ObjectContent(body.GetType(), body, formatter);
            }

            HttpResponseMessage response = await httpClient.SendAsync(request);
            // Kept before the status check, so the headers of a failed response can be read too.
            ResponseHeaders = response.Headers;

            // A non-success status gives default(T), which is null for reference types, so callers
            // cannot tell it apart from a null body.
            if (response.IsSuccessStatusCode)
                return await response.Content.ReadAsAsync<T>();
            else
                return default(T);

        }
        #endregion

        #region Variables & Prop
        public Dictionary<string, string> Headers { get; private set; }
        public string BaseAddress { get; private set; }
        public bool Anonymous { get; set; }
        public HttpResponseHeaders ResponseHeaders { get; private set; }
        #endregion

        #region Exposed Method
        public async Task<T> GetAsync<T>(string url = "", params object[] values)
        {
            return await Send<T>(HttpMethod.Get, url, null, values);
        }

        public T Get<T>(string url = "", params object[] values)
        {
            // Blocks the caller until the async call ends; GetResult rethrows its exception
            // unwrapped rather than as an AggregateException.
            return Task.Run(() => GetAsync<T>(url, values)).GetAwaiter().GetResult();
        }

        public DataTransferObject<TData, TDataAddOn> GetV2<TData, TDataAddOn>(string url = "")
        {
            return Task.Run(() => GetV2Async<TData, TDataAddOn>(url)).GetAwaiter().GetResult();
        }

        public async Task<DataTransferObject<TData, TDataAddOn>> GetV2Async<TData, TDataAddOn>(string url = "")
        {
            return await SendV2<TData, TDataAddOn>(HttpMethod.Get, url, null);
        }

        public DataTransferObject<TData, TDataAddOn> PostV2<TData, TDataAddOn>(string url, DataTransferObject<TData, TDataAddOn> body)
        {
            return Task.Run(() => PostAsyncV2<TData, TDataAddOn>(url, body)).GetAwaiter().GetResult();
        }

        public async Task<DataTransferObject<TData, TDataAddOn>> PostAsyncV2<TData, TDataAddOn>(string url, DataTransferObject<TData, TDataAddOn> body)
        {
            return await SendV2<TData, TDataAddOn>(HttpMethod.Post, url, body);
        }

        public DataTransferObject<TData, TDataAddOn> PutV2<TData, TDataAddOn>(string url, DataTransferObject<TData, TDataAddOn> body)
        {
            return Task.Run(() => PutV2Async<TData, TDataAddOn>(url, body)).GetAwaiter().GetResult();
        }

        public async Task<DataTransferObject<TData, TDataAddOn>> PutV2Async<TData, TDataAddOn>(string url, DataTransferObject<TData, TDataAddOn> body)
        {
            return await SendV2<TData, TDataAddOn>(HttpMethod.Put, url, body);
        }

        private async Task<DataTransferObject<TData, TDataAddOn>> SendV2<TData, TDataAddOn>(HttpMethod verb, string url, object body)
        {
            // Stays in Headers afterwards, so later plain calls on this helper send it too.
            Headers["api-version"] = "2";
            DataTransferObject<TData, TDataAddOn> dto = await Send<DataTransferObject<TData, TDataAddOn>>(verb, url, body);
            // A null result, whether from a failed status or an empty body, becomes an error DTO;
            // the message names the base address and url but not any appended values.
            if (dto == null)
            {
                dto = new DataTransferObject<TData, TDataAddOn>();
                dto.Errors.Add("No answer from " + BaseAddress + url);
            }
            return dto;
        }

        public async Task<T> PostAsync<T>(string url = "", object body = null)
        {
            return await Send<T>(HttpMethod.Post, url, body);
        }

        public async Task<T> PutAsync<T>(string url = "", object body = null)
        {
            return await Send<T>(HttpMethod.Put, url, body);
        }

        public async Task<T> DeleteAsync<T>(string url = "", object body = null)
        {
            return await Send<T>(HttpMethod.Delete, url, body);
        }

        public void Dispose()
        {
            httpClient.Dispose();
        }

        #endregion

    }

    public enum HttpContentType
    {
        Json,
        Xml
    }

    public enum HttpServiceType
    {
        REST,
        SOAP
    }
}
