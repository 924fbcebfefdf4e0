/*
 * Gives typed HTTP access to one remote controller per model type, wrapping each call in an
 * HttpHelper built from the model's URI and a controller address such as "api/Customer/". Most
 * calls send an "attributes" JSON request header built by SetRequestHeader and read an
 * "attributes" response header through SetResponseHeader, and virtual hooks let subclasses add to
 * or consume those headers. GetAll can keep a static per-model cache, and notification
 * subscriptions for refreshed and deleted records keep it current under a shared lock. The GetV2
 * calls unwrap a data-transfer object and throw ESSBLException on failure unless
 * ApiUtils.DontThrowApiException is set.
 */
using TELVILIO.DATA;
using TELVILIO.ServiceCommon;
using TELVILIO.ServiceCommon.Notifications;
using TELVILIO.Utils;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;

namespace TELVILIO.ApiClient
{
    public class ApiAccess<TModel> : ApiAccess, IApiAccess<TModel> where TModel : IStaticModalBase, new()
    {
        /// <summary>
        /// Static in a generic class, so each closed TModel type keeps its own cached property
        /// lookup.
        /// </summary>
        static PropertyInfo _PrimaryKeyInfo;
        public string PrimaryKey
        {
            get
            {
                return PrimaryKeyInfo.Name;
            }
        }

        internal PropertyInfo PrimaryKeyInfo
        {
            get
            {
                // The lookup matches a public property whose name equals the PrimaryKey of a fresh
                // TModel. If none matches, the field stays null, the search runs again on the next
                // read, and null is returned.
                if (_PrimaryKeyInfo == null)
                {
                    PropertyInfo pkinfo = CurrentType.GetProperties().FirstOrDefault(o => o.Name == new TModel().PrimaryKey);
                    if (pkinfo != null)
                    {
                        _PrimaryKeyInfo = pkinfo;
                    }
                }
                return _PrimaryKeyInfo;
            }
        }

        /// <summary>
        /// Created once per TModel by the first constructor call and then shared by every later
        /// instance of that model type.
        /// </summary>
        internal static ApiClientIntialization<TModel> Initialization = null;
        /// <summary>
        /// Shared by every instance for the same TModel, so records loaded or changed by one
        /// instance are seen by all of them.
        /// </summary>
        internal static List<TModel> staticCachedList;
        /// <summary>
        /// Guards the cache lists of every TModel, because a static readonly field in the generic
        /// class would be one per closed type, but this one is declared once per TModel too and is
        /// used by both notification handlers and the cached read.
        /// </summary>
        static readonly object cacheLock = new object();

        public bool ReturnObject { get; set; }
        public bool ReturnAddOn { get; set; }

        public string Address { get; private set; }
        public string Uri
        {
            get
            {
                return ApiUtils.GetUri<TModel>();
            }
        }

        public string StatusCode { get; internal set; }
        public string Response { get; internal set; }
        public object DataAddOn { get; set; }

        /// <summary>
        /// Derives the controller address from the model's type name, so a model named Customer
        /// gets "api/Customer/".
        /// </summary>
        public ApiAccess()
            : this("api/" + typeof(TModel).Name + "/")
        {
        }
        /// <summary>
        /// Only the caitherGlobal and GlobalOnly cache types map to the static list; for any other
        /// type reads give null and writes are dropped, which makes GetAll fetch from the server
        /// every time.
        /// </summary>
        internal List<TModel> cachedList
        {
            get
            {
                switch (Initialization.CacheType)
                {
                    case CacheType.caitherGlobal:
                        return staticCachedList;

                    case CacheType.GlobalOnly:
                        return staticCachedList;

                    default:
                        return null;
                }
            }

            set
            {
                switch (Initialization.CacheType)
                {
                    case CacheType.caitherGlobal:
                        staticCachedList = value;
                        break;

                    case CacheType.GlobalOnly:
                        staticCachedList = value;
                        break;
                }
            }
        }
        /// <summary>
        /// Runs from the base constructor, so an override runs before the body of the derived
        /// constructor, and it runs only for the first instance of each TModel.
        /// </summary>
        protected virtual void Initialize(ApiClientIntialization<TModel> initializationObject)
        {
            initializationObject.CacheType = CacheType.GlobalOnly;
        }
        /// <summary>
        /// Both lists are handed to the Where overload on the cached data, so the expressions here
        /// and their values are applied only when GetAll serves from the cache.
        /// </summary>
        internal List<string> FilterConditionsDynamic = new List<string>();
        internal List<object[]> FilterConditionsValues = new List<object[]>();


        protected ApiAccess(string controllerAddress)
        {
            TELVILIO.Licensing.Verification.Check();
            ReturnObject = true;
            Address = controllerAddress;

            // Initialization is static per TModel, so this check keeps Initialize from running
            // again for later instances.
            if (Initialization == null)
            {
                Initialization = new ApiClientIntialization<TModel>();
                Initialize(Initialization);
            }
        }

        /// <summary>
        /// Sends the key as text and sets no request header. The refreshed-record handler in GetAll
        /// uses it to reload a single record.
        /// </summary>
        public async Task<TModel> GetByKeyAsync(object keyvalue)
        {
            using (var request = new HttpHelper(Uri, Address))
            {
                var response = await request.GetAsync<TModel>(keyvalue.ToStr());
                return response;
            }
        }

        /// <summary> Called when get data with given values in parameter. </summary>
        /// <param name="ParamValues"> param value seprated by comma(,). </param>
        public TModel Get(string ParamValues)
        {
            using (var request = new HttpHelper(Uri, Address))
            {
                SetRequestHeader(request);
                var data = request.Get<TModel>(ParamValues.ToStr());
                SetResponseHeader(request);
                return data;
            }
        }

        /// <summary> Called when get data with given values in parameter. </summary>
        /// <param name="ParamValues"> param value seprated by comma(,). </param>
        public async Task<TModel> GetAsync(string ParamValues)
        {
            using (var request = new HttpHelper(Uri, Address))
            {
                SetRequestHeader(request);
                var data = await request.GetAsync<TModel>(ParamValues.ToStr());
                SetResponseHeader(request);
                return data;
            }
        }

        /// <summary>
        /// Requests the controller root with an empty path and does not use the cache or the filter
        /// lists.
        /// </summary>
        public async Task<List<TModel>> GetAllAsync()
        {
            using (var request = new HttpHelper(Uri, Address))
            {
                var response = await request.GetAsync<List<TModel>>("");
                return response;
            }
        }

        public List<TModel> GetAll()
        {
            // Goes to the server when caching is off or nothing has been loaded yet; otherwise it
            // serves a filtered copy of the cache under the lock.
            if (Initialization.CacheType == CacheType.NoCache || cachedList == null)
            {
                using (var request = new HttpHelper(Uri, Address))
                {
                    SetRequestHeader(request);
                    var response = request.Get<List<TModel>>("All");
                    SetResponseHeader(request);
                    if (Initialization.CacheType != CacheType.NoCache)
                    {
                        // Stores the unfiltered list in the cache, then returns a filtered copy,
                        // so callers never hold the cached list itself.
                        cachedList = response;
                        response = cachedList.AsQueryable().Where(FilterConditionsDynamic, FilterConditionsValues).ToList();
                        // For a model named Customer this listens on "Customer_refreshed". The
                        // message data is taken as a key, the record is fetched again, and it
                        // replaces the cached entry with an equal PrimaryKeyValue or is appended
                        // when no entry matches.
                        Notifier.Subscribe(string.Format("{0}_refreshed", typeof(TModel).Name), async (Message<object> x) =>
                        {
                            TModel newRecord;
                            try
                            {
                                // The fetch runs outside the lock, so the cache is locked only for
                                // the short search-and-replace step.
                                newRecord = await GetByKeyAsync(x.Data);
                            }
                            catch (Exception)//nothing observes this handler; the cache keeps its copy
                            {
                                return;
                            }
                            if (newRecord == null)
                                return;
                            lock (cacheLock)
                            {
                                // Matching uses Equals on PrimaryKeyValue, so the key of the
                                // refetched record must compare equal to the cached one for an
                                // in-place replacement.
                                TModel cachedRecord = cachedList.FirstOrDefault(o => o.PrimaryKeyValue.Equals(newRecord.PrimaryKeyValue));
                                if (cachedRecord != null)//check if record already exist in cache
                                {
                                    int cachedRecordIndex = cachedList.IndexOf(cachedRecord);
                                    if (cachedRecordIndex != -1)//if found then update
                                    {
                                        cachedList[cachedRecordIndex] = newRecord;
                                    }
                                }
                                else//inseted new in loded to list
                                {
                                    cachedList.Add(newRecord);
                                }
                            }
                        });
                        // Listens on the "_deleted" queue for the model and removes the cached
                        // record whose PrimaryKeyValue equals the message data. If nothing
                        // matches, the cache is left as it is.
                        Notifier.Subscribe(string.Format("{0}_deleted", typeof(TModel).Name), (Message<object> x) =>
                        {
                            lock (cacheLock)
                            {
                                TModel cachedRecord = cachedList.FirstOrDefault(o => o.PrimaryKeyValue.Equals(x.Data));
                                if (cachedRecord != null)
                                {
                                    cachedList.Remove(cachedRecord);
                                }
                            }
                        });
                    }
                    return response;
                }
            }
            else lock (cacheLock) return cachedList.AsQueryable().Where(FilterConditionsDynamic, FilterConditionsValues).ToList();
        }

        protected List<TModel> GetAll(string Route, params object[] Parameters)
        {
            return GetAll<TModel>(Route, Parameters);
        }
        /// <summary>
        /// The AnonymousType argument is used only to let the compiler infer T; its value is never
        /// read.
        /// </summary>
        protected List<T> GetAll<T>(string Route, T AnonymousType, params object[] Parameters)
        {
            return GetAll<T>(Route, Parameters);
        }
        /// <summary>
        /// Route and parameters are concatenated with no separator, so the route must carry its own
        /// slashes: "ByCity/" with "Paris" becomes "ByCity/Paris".
        /// </summary>
        protected List<T> GetAll<T>(string Route, params object[] Parameters)
        {
            StringBuilder builder = new StringBuilder();
            builder.Append(Route);
            for (int i = 0; i < Parameters.Count(); i++)
            {
                builder.Append(Parameters[i]);
            }
            using (var request = new HttpHelper(Uri, Address))
            {
                SetRequestHeader(request);
                var response = request.Get<List<T>>(builder.ToStr());
                SetResponseHeader(request);
                return response;
            }
        }
        public TModel GetByKey(object keyvalue)
        {
            return GetByKey<object>(keyvalue);
        }
        /// <summary>
        /// Uses the V2 envelope, so TDataAddOn types the extra payload, which is stored in
        /// DataAddOn after the call.
        /// </summary>
        public TModel GetByKey<TDataAddOn>(object keyvalue)
        {
            using (var request = new HttpHelper(Uri, Address))
            {
                SetRequestHeader(request);
                var response = request.GetV2<TModel, TDataAddOn>(keyvalue.ToStr());
                // When ApiUtils.DontThrowApiException is set, a failed response is not thrown and
                // its Data, whatever it holds, is returned.
                if (!response.IsSuccess && !ApiUtils.DontThrowApiException)
                {
                    throw new ESSBLException(response.Errors);
                }
                SetResponseHeader(response);
                DataAddOn = response.DataAddon;
                return response.Data;
            }
        }

        #region "IServiceAccess implementation"
        public Type CurrentType
        {
            get
            {
                return typeof(TModel);
            }
        }
        System.Collections.IList IServiceAccess.GetAll()
        {
            return GetAll();
        }
        IStaticModalBase IServiceAccess.GetByKey(object pkvalue)
        {
            return GetByKey(pkvalue);
        }

        /// <summary>
        /// Select is appended unescaped after "?select=", so "Name,City" yields the query
        /// "?select=Name,City".
        /// </summary>
        public System.Collections.IList GetAll(string Select)
        {
            using (var request = new HttpHelper(Uri, Address))
            {
                StringBuilder query = new StringBuilder();
                query.Append("?select=");
                query.Append(Select);
                SetRequestHeader(request);
                var response = request.Get<List<TModel>>(query.ToStr());
                SetResponseHeader(request);
                return response;
            }
        }

        public TModel GetFirst()
        {
            using (var request = new HttpHelper(Uri, Address))
            {
                SetRequestHeader(request);
                var response = request.Get<TModel>("First");
                SetResponseHeader(request);
                return response;
            }
        }

        public TModel GetLast()
        {
            using (var request = new HttpHelper(Uri, Address))
            {
                SetRequestHeader(request);
                var response = request.Get<TModel>("Last");
                SetResponseHeader(request);
                return response;
            }
        }

        IStaticModalBase IServiceAccess.GetFirst()
        {
            return GetFirst();
        }

        IStaticModalBase IServiceAccess.GetLast()
        {
            return GetLast();
        }

        public TModel GetNext(object lastkeyvalue)
        {
            using (var request = new HttpHelper(Uri, Address))
            {
                SetRequestHeader(request);
                // The key is concatenated through its ToString, so a null key leaves the query
                // value empty.
                var response = request.Get<TModel>("Next?lastkeyvalue=" + lastkeyvalue);
                SetResponseHeader(request);
                return response;
            }
        }

        public TModel GetPrevious(object lastkeyvalue)
        {
            using (var request = new HttpHelper(Uri, Address))
            {
                SetRequestHeader(request);
                var response = request.Get<TModel>("Previous?lastkeyvalue=" + lastkeyvalue);
                SetResponseHeader(request);
                return response;
            }
        }

        IStaticModalBase IServiceAccess.GetNext(object lastkeyvalue)
        {
            return GetNext(lastkeyvalue);
        }

        IStaticModalBase IServiceAccess.GetPrevious(object lastkeyvalue)
        {
            return GetPrevious(lastkeyvalue);
        }

        public int GetRecordCount()
        {
            return 0;
        }

        public int GetRecordPosition(object keyvalue)
        {
            return 0;
        }

        public void RefreshRecordPosition()
        {
        }
        /// <summary>
        /// The header is located case-insensitively by lowering its name, and only its first value
        /// is deserialized as JSON into a ResponseHeader for the virtual hook.
        /// </summary>
        internal void SetResponseHeader(HttpHelper httpHelper)
        {
            var header = httpHelper.ResponseHeaders.FirstOrDefault(o => o.Key.ToStrLower() == "attributes");
            // FirstOrDefault yields a default pair with a null Key when no header matches, so this
            // check skips responses without the header.
            if (header.Key != null)
            {
                ResponseHeader responseHeader = JsonConvert.DeserializeObject<ResponseHeader>(header.Value.FirstOrDefault());
                SetResponseHeader(responseHeader);
            }
        }
        internal virtual void SetResponseHeader(ResponseHeader header)
        {

        }
        internal virtual void SetResponseHeader(IDataTransferObject dto)
        {

        }
        internal virtual void SetRequestHeader(IDataTransferObject dto)
        {

        }
        /// <summary>
        /// Starts from the instance's ReturnObject flag, lets a subclass fill more fields through
        /// the virtual overload, then serializes the result into the "attributes" header.
        /// </summary>
        internal void SetRequestHeader(HttpHelper request)
        {
            RequestHeader header = new RequestHeader();
            header.ReturnObject = ReturnObject;
            SetRequestHeader(header);
            // Null properties are left out of the JSON, so fields that the hook did not set are
            // not sent.
            request.Headers["attributes"] = JsonConvert.SerializeObject(header, new JsonSerializerSettings() { NullValueHandling = NullValueHandling.Ignore });
        }
        internal virtual void SetRequestHeader(RequestHeader header)
        {

        }
        /// <summary>
        /// Builds "method/p1/p2/" with a trailing slash: "Search" with 3 and "x" gives
        /// "Search/3/x/", and no parameters give "Search/".
        /// </summary>
        public DataTransferObject<TData, TDataAddOn> GetV2<TData, TDataAddOn>(string method, params object[] paramValues)
        {
            StringBuilder sbQueryString = new StringBuilder(method);
            sbQueryString.Append("/");
            foreach (var item in paramValues)
            {
                sbQueryString.Append(item);
                sbQueryString.Append("/");
            }
            return GetV2<TData, TDataAddOn>(sbQueryString.ToStr());
        }

        /// <summary>
        /// On success, or when exceptions are switched off, this copies the add-on to DataAddOn and
        /// passes the whole envelope to the response hook before returning it.
        /// </summary>
        public DataTransferObject<TData, TDataAddOn> GetV2<TData, TDataAddOn>(string queryString)
        {
            using (var request = new HttpHelper(Uri, Address))
            {
                var dto = request.GetV2<TData, TDataAddOn>(queryString);
                if (!dto.IsSuccess && !ApiUtils.DontThrowApiException)
                {
                    throw new ESSBLException(dto.Errors);
                }
                DataAddOn = dto.DataAddon;
                SetResponseHeader(dto);
                return dto;
            }
        }

        public async Task<DataTransferObject<TData, TDataAddOn>> GetV2Async<TData, TDataAddOn>(string method, params object[] paramValues)
        {
            StringBuilder sbQueryString = new StringBuilder(method);
            sbQueryString.Append("/");
            foreach (var item in paramValues)
            {
                sbQueryString.Append(item);
                sbQueryString.Append("/");
            }
            return await GetV2Async<TData, TDataAddOn>(sbQueryString.ToStr());
        }
        public async Task<DataTransferObject<TData, TDataAddOn>> GetV2Async<TData, TDataAddOn>(string queryString)
        {
            using (var request = new HttpHelper(Uri, Address))
            {
                var dto = await request.GetV2Async<TData, TDataAddOn>(queryString);
                if (!dto.IsSuccess && !ApiUtils.DontThrowApiException)
                {
                    throw new ESSBLException(dto.Errors);
                }
                DataAddOn = dto.DataAddon;
                SetResponseHeader(dto);
                return dto;
            }
        }
        #endregion "IServiceAccess implementation"
        #region "Notification"

        /// <summary>
        /// The queue name is the model name plus "_basic", and the returned name is what
        /// UnsubscribeAlert needs later.
        /// </summary>
        public string SubscribeAlertBasic<TKey>(Action<Message<TKey>> action)
        {
            var queueName = Notifier.Subscribe(string.Format("{0}_basic", typeof(TModel).Name), action);
            return queueName;
        }
        /// <summary>
        /// Subscribes on a queue named exactly after the model type, and the handler gets full
        /// TModel messages.
        /// </summary>
        public string SubscribeAlert(Action<Message<TModel>> action)
        {
            var queueName = Notifier.Subscribe(typeof(TModel).Name, action);
            return queueName;
        }
        /// <summary>
        /// Takes the queue name returned by one of the subscribe methods and returns the Notifier's
        /// result unchanged.
        /// </summary>
        public bool UnsubscribeAlert(string queueName)
        {
            return Notifier.Unsubscribe(queueName);
        }
        #endregion "Notification"
    }
}
