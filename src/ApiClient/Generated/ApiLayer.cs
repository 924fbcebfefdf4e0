/*
 * Client for one model's API controller that handles one record at a time. It holds the record
 * being worked on in Current and the pending operation in Mode. New or Edit sets Mode, and Save or
 * SaveAsync then posts Current with that Mode. Conditions added through the Add*Condition methods
 * are copied into each outgoing request by SetRequestHeader, and SetResponseHeader copies the
 * server's paging values back. The Move* methods and the synchronous FillByKey replace Current and
 * then raise DisplayRecord, or EmptyRecord when nothing was found.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Dynamic;
using System.Net.Http;
using System.Net.Http.Formatting;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using TELVILIO.DATA;
using TELVILIO.ServiceCommon;
using TELVILIO.Utils;

namespace TELVILIO.ApiClient
{
    /// <summary>
    /// TModel needs a parameterless constructor because New builds a blank record with new
    /// TModel().
    /// </summary>
    public abstract class ApiLayer<TModel, TApiClient> : ApiAccess<TModel, TApiClient>, IApiLayer<TModel, TApiClient> where TModel : IModalBase, new() where TApiClient : IApiLayer
    {
        /// <summary>
        /// Holds the current record.
        /// </summary>
        public TModel Current { get; private set; }
        /// <summary>
        /// Indiactes whether currenlty processing bulk transactions; 
        /// 1) Bulk transactions are used only for inserting records but with less number of instructions; specially for Import processes
        /// 2) While using bulk transactions current records could not be retrieved from cache ; data has to be refreshed from the database
        /// </summary>
        public bool BulkTransaction { get; internal set; }
        /// <summary>
        /// Current transaction mode <see cref="TranMode">transaction modes</see> 
        /// </summary>
        public TranMode Mode { get; internal set; }

        /// <summary>
        /// The condition text at index i pairs with the value array at the same index in
        /// DefaultConditionsValues. AddDefaultCondition appends to both lists together so their
        /// counts stay equal, and SetRequestHeader depends on that when it indexes the values by
        /// the loop counter.
        /// </summary>
        internal List<string> DefaultConditionsDynamic = new List<string>();
        internal List<object[]> DefaultConditionsValues = new List<object[]>();
        /// <summary>
        /// This group pair is filled the same way as the default pair, by AddGroupDefaultCondition.
        /// </summary>
        internal List<string> GroupDefaultConditionsDynamic = new List<string>();
        internal List<object[]> GroupDefaultConditionsValues = new List<object[]>();

        /// <summary>
        /// The address is built from the model type's name: a model class named Customer gives
        /// "api/Customer/".
        /// </summary>
        protected ApiLayer()
            : this("api/" + typeof(TModel).Name + "/")
        {
        }

        // constructor for creating sub billayers
        protected ApiLayer(string controllerAddress) : base(controllerAddress)
        {

        }
        /// <summary>
        /// With CacheType set to None, SetRequestHeader(RequestHeader) includes the filter
        /// conditions, so filtering is sent to the server.
        /// </summary>
        protected override void Initialize(ApiClientIntialization<TModel> initializationObject)
        {
            // cache not applicable for interactive components
            Initialization.CacheType = CacheType.None;
        }
        /// <summary>
        /// <see cref="FillByKey(object)"/>
        /// </summary>



        public async Task<bool> FillByKey(object pkvalue)
        {
            // Current is replaced even when the lookup returns null, so an unknown key leaves no
            // current record. Unlike the IServiceLayer version, this method raises no
            // DisplayRecord event.
            Current = await GetByKeyAsync(pkvalue);
            return Current != null;
        }

        /// <summary>
        /// Outside bulk mode a fresh empty record replaces Current. In both modes Mode becomes Add,
        /// which SaveAsync later sends to the server.
        /// </summary>
        public void New()
        {
            if (BulkTransaction)
            {

            }
            else
                Current = new TModel();
            Mode = TranMode.Add;

        }
        #region Edit
        public void Edit()
        {

            // Outside bulk mode there must be a record to edit. Only Mode changes, so edits are
            // made directly on the Current object.
            if (!BulkTransaction && Current == null)
                throw new Exception("Select record to edit");

            Mode = TranMode.Update;

        }
        #endregion

        #region Save
        public void Save()
        {
            // Saves with the inherited DataAddOn as the add-on payload.
            Save<object>(DataAddOn);
        }

        public void Save<TDataAddOn>(TDataAddOn dataAddOn)
        {
            // The async save runs on a thread-pool task while the caller blocks.
            // GetAwaiter().GetResult() lets an ESSBLException reach the caller as itself rather
            // than wrapped in an AggregateException.
            Task.Run(() => SaveAsync<TDataAddOn>(dataAddOn)).GetAwaiter().GetResult();
        }
        #endregion
        #region AddDefaultCondition
        public void AddDefaultCondition(string Condition, params object[] values)
        {
            // Both values land in a dictionary keyed by the condition text when a request is
            // built. Adding "Status = @0" with 1 and then with 2 keeps both entries here, but only
            // 2 is sent.
            DefaultConditionsDynamic.Add(Condition);
            DefaultConditionsValues.Add(values);
        }
        #endregion

        #region AddFilterCondition
        public void AddFilterCondition(string Condition, params object[] values)
        {
            // The filter lists belong to the base class; SetRequestHeader reads them alongside the
            // default conditions.
            this.FilterConditionsDynamic.Add(Condition);
            this.FilterConditionsValues.Add(values);
        }

        #endregion
        #region AddGroupDefaultCondition
        public void AddGroupDefaultCondition(string Condition, params object[] values)
        {
            this.GroupDefaultConditionsDynamic.Add(Condition);
            this.GroupDefaultConditionsValues.Add(values);
        }

        #endregion
        public void Clear(bool FireEvent)
        {
            // With FireEvent true, EmptyRecord is raised once Current has been cleared.
            ClearInternal(FireEvent);
        }
        public void Clear()
        {
            ClearInternal(false);
        }

        /// <summary>
        /// Outside bulk mode Current becomes default(TModel), which is null for a class model. That
        /// null is what lets OnEmptyRecord fire. Mode always returns to None.
        /// </summary>
        internal void ClearInternal(bool ClearForm)
        {
            if (BulkTransaction)
            {

            }
            else
                Current = default(TModel);

            if (ClearForm)
                OnEmptyRecord();
            Mode = TranMode.None;
        }

        public void ClearFilterConditions()
        {
            throw new NotImplementedException();
        }

        public void ClearFilterOnly()
        {
            throw new NotImplementedException();
        }

        public object CurrentGroup
        {
            get { throw new NotImplementedException(); }
        }

        public event DisplayRecordHandler DisplayRecord;

        public string DocTypeCode { get; set; }

        public event EmptyRecordHandler EmptyRecord;

        /// <summary>
        /// The interface version always asks for DisplayRecord to be raised after loading.
        /// </summary>
        bool IServiceLayer.FillByKey(object pkvalue)
        {
            return FillByKey(true, pkvalue);
        }

        /// <summary>
        /// Outside bulk mode the record is fetched synchronously and replaces Current.
        /// DisplayRecord is raised only if requested, and OnDisplayRecord still skips it when the
        /// fetch gave null. In bulk mode the method reports false.
        /// </summary>
        private bool FillByKey(bool throwevent, object pkvalue)
        {

            if (BulkTransaction)
            {
            }
            else
                Current = GetByKey(pkvalue);

            if (throwevent)
                OnDisplayRecord();

            if (BulkTransaction)
                return false;
            else
                return Current != null;

        }

        public event DataFilterHandler FilterRecord;

        public string[] ForeignGroupKey
        {
            get { throw new NotImplementedException(); }
        }

        IModalBase IServiceLayer.Current
        {
            get { return Current; }
        }

        public object GetCurrentList()
        {
            throw new NotImplementedException();
        }

        public string[] GroupKey
        {
            get { throw new NotImplementedException(); }
        }

        public IEnumerable<string> GroupKeyFullName
        {
            get { throw new NotImplementedException(); }
        }

        public object GroupKeyValue
        {
            get { throw new NotImplementedException(); }
        }

        public object[] GroupKeyValues
        {
            get { throw new NotImplementedException(); }
        }

        public bool MaintainDetailLog { get; set; }

        List<BLFieldInfo> _MandFields;
        public List<BLFieldInfo> MandFields
        {
            get
            {
                _MandFields = _MandFields.NewIfEmpty();
                return _MandFields;
            }
        }

        /// <summary>
        /// <see cref="MoveFirst"/>
        /// </summary>
        /// <returns></returns>
        public bool MoveFirst()
        {
            // With no record found, Clear(true) raises EmptyRecord. The method returns true either
            // way, so callers must check Current to learn whether a record exists.
            TModel tObj = GetFirst();
            if (tObj != null)
            {
                Current = tObj;
                this.OnDisplayRecord();
            }
            else
            {
                Clear(true);
            }

            return true;
        }

        /// <summary>
        /// <see cref="MoveLast"/>
        /// </summary>
        /// <returns></returns>
        public bool MoveLast()
        {
            TModel tObj = GetLast();
            if (tObj != null)
            {
                Current = tObj;
                OnDisplayRecord();
            }
            else
            {
                Clear(true);
            }


            return true;
        }

        /// <summary>
        /// <see cref="MoveNext"/>
        /// </summary>
        /// <returns></returns>
        public bool MoveNext()
        {
            // Navigation is anchored on the current record's key. With no Current, PrimaryKeyValue
            // is null and that null is passed to GetNext.
            TModel tObj = GetNext(PrimaryKeyValue);
            if (tObj != null)
            {
                Current = tObj;
                OnDisplayRecord();
            }
            else
            {
                Clear(true);
            }


            return true;
        }

        /// <summary>
        /// <see cref="MovePrevious"/>
        /// </summary>
        /// <returns></returns>
        public bool MovePrevious()
        {
            // Same pattern as MoveNext, using the current key as the starting point for
            // GetPrevious.
            TModel tObj = GetPrevious(PrimaryKeyValue);
            if (tObj != null)
            {
                Current = tObj;
                OnDisplayRecord();
            }
            else
            {
                Clear(true);
            }


            return true;
        }

        internal void OnDisplayRecord()
        {
            // The event fires only when a record is loaded and a handler is attached. The args are
            // created empty; no record is placed in them here.
            if (Current != null && DisplayRecord != null)
            {
                DisplayArgs args = new DisplayArgs();
                DisplayRecord(args);
            }
        }

        internal void OnEmptyRecord()
        {
            // EmptyRecord fires only when no record is loaded, so calling this while Current is
            // set does nothing.
            if (Current == null && EmptyRecord != null)
            {
                EmptyArgs args = new EmptyArgs();
                EmptyRecord(args);
            }
        }


        public string NumberField { get; private set; }

        /// <summary>
        /// Key value of the current record; null when there is none.
        /// </summary>
        public object PrimaryKeyValue
        {
            get
            {
                // Returns null without a record, so callers such as MoveNext never dereference a
                // missing Current.
                if (Current == null)
                    return null;

                return Current.PrimaryKeyValue;
            }
        }


        public long RecordCount { get; private set; }

        public long RecordPosition { get; private set; }

        /// <summary>
        /// Hides the base GetAll and returns its result as a non-generic IList.
        /// </summary>
        public new System.Collections.IList GetAll()
        {
            return base.GetAll();
        }

        internal override void SetResponseHeader(ResponseHeader header)
        {
            // Keeps the paging values from the last response, so RecordCount and RecordPosition
            // describe the most recent call.
            RecordCount = header.RecordCount;
            RecordPosition = header.RecordPosition;
            ServerDateTime = header.ServerDateTime;
            NumberField = header.NumberField;

        }
        internal override void SetResponseHeader(IDataTransferObject dto)
        {
            // Same copy as the RequestHeader overload, but reading from a DTO returned by a V2
            // call.
            this.RecordCount = dto.RecordCount;
            this.RecordPosition = dto.RecordPosition;
            this.ServerDateTime = dto.ServerDateTime;
            this.NumberField = dto.NumberField;
        }

        /// <summary>
        /// Default and filter conditions are merged into the single dto.Conditions dictionary,
        /// default conditions first. A filter whose text equals a default condition overwrites that
        /// default's values. Here filter conditions are sent whatever the cache type.
        /// </summary>
        internal override void SetRequestHeader(IDataTransferObject dto)
        {
            dto.ReturnObject = this.ReturnObject;
            dto.ReturnAddOn = this.ReturnAddOn;
            dto.DocTypeCode = this.DocTypeCode;
            if (DefaultConditionsDynamic.Count > 0)
            {
                dto.Conditions = new Dictionary<string, object[]>();
                for (int i = 0; i < DefaultConditionsDynamic.Count; i++)
                {
                    dto.Conditions[DefaultConditionsDynamic[i]] = DefaultConditionsValues[i];
                }

            }
            if (FilterConditionsDynamic.Count > 0)
            {
                // Reuses the dictionary built for default conditions when there is one, so those
                // entries are kept.
                dto.Conditions = dto.Conditions ?? new Dictionary<string, object[]>();
                for (int i = 0; i < FilterConditionsDynamic.Count; i++)
                {
                    dto.Conditions[FilterConditionsDynamic[i]] = FilterConditionsValues[i];
                }
            }


        }
        /// <summary>
        /// Unlike the DTO overload, default and filter conditions go into separate dictionaries,
        /// and filters are sent only when CacheType is None.
        /// </summary>
        internal override void SetRequestHeader(RequestHeader header)
        {

            header.DocTypeCode = DocTypeCode;
            header.Data = this.DataAddOn;
            if (DefaultConditionsDynamic.Count > 0)
            {
                header.DefaultConditions = new Dictionary<string, object[]>();
                for (int i = 0; i < DefaultConditionsDynamic.Count; i++)
                {
                    header.DefaultConditions[DefaultConditionsDynamic[i]] = DefaultConditionsValues[i];
                }

            }
            if (Initialization.CacheType == CacheType.None)
            {
                if (FilterConditionsDynamic.Count > 0)
                {
                    header.FilterConditions = new Dictionary<string, object[]>();
                    for (int i = 0; i < FilterConditionsDynamic.Count; i++)
                    {
                        header.FilterConditions[FilterConditionsDynamic[i]] = FilterConditionsValues[i];
                    }
                }
            }
        }

        public bool DisableNavigation
        {
            get;
            set;
        }

        public DataTransferObject<TData, TDataAddOn>
            PostV2<TData, TDataAddOn>(
                string queryString,
                DataTransferObject<TData, TDataAddOn>
                    bodyObject)
        {
            // Each call opens its own HttpHelper and disposes it when the call ends. A failed
            // result throws ESSBLException carrying the server's errors. When
            // ApiUtils.DontThrowApiException is set, the failed result is returned instead, and
            // the caller must check IsSuccess.
            using (var request = new HttpHelper(this.Uri, this.Address))
            {
                var result = request.PostV2<TData, TDataAddOn>(queryString, bodyObject);
                if (!result.IsSuccess && !ApiUtils.DontThrowApiException)
                    throw new ESSBLException(result.Errors);
                return result;
            }
        }

        public async Task<DataTransferObject<TData, TDataAddOn>>
            PostAsyncV2
                <TData, TDataAddOn>(
                string queryString,
                DataTransferObject<TData, TDataAddOn>
                    bodyObject)
        {
            // Async form of PostV2, with the same error rule and the same per-call HttpHelper.
            using (var request = new HttpHelper(this.Uri, this.Address))
            {
                var result = await request.PostAsyncV2<TData, TDataAddOn>(queryString, bodyObject);
                if (!result.IsSuccess && !ApiUtils.DontThrowApiException)
                    throw new ESSBLException(result.Errors);
                return result;
            }
        }



        public DataTransferObject<TData, TDataAddOn> PutV2<TData, TDataAddOn>(string queryString, DataTransferObject<TData,TDataAddOn> bodyObject)
        {
            // Same pattern as PostV2, sent as a PUT.
            using (var request= new HttpHelper(this.Uri,this.Address))
            {
                var result = request.PutV2(queryString, bodyObject);
                if(!result.IsSuccess && !ApiUtils.DontThrowApiException)
                    throw new ESSBLException(result.Errors);
                return result;
            }
        }

        public async Task<DataTransferObject<TData, TDataAddOn>> 
            PutV2Async<TData, TDataAddOn>(
                string queryString,
                DataTransferObject<TData, TDataAddOn>  bodyObject)
        {
            // Async PUT with the same error rule.
            using (var request = new HttpHelper(this.Uri, this.Address))
            {
                var result = await request.PutV2Async(queryString, bodyObject);
                if (!result.IsSuccess && !ApiUtils.DontThrowApiException)
                    throw new ESSBLException(result.Errors);
                return result;
            }
        }

        #region Save Async

        /// <summary>
        /// Async Save
        /// </summary>
        /// <returns></returns>
        public async Task SaveAsync()
        {
            // An ESSBLException is rethrown as a new exception built from its ErrorInfo; the outer
            // code sees the same error details.
            try
            {
                await SaveAsync<object>(DataAddOn);
            }

            catch (ESSBLException ex)
            {
                throw new ESSBLException(ex.ErrorInfo);
            }

            catch (Exception ex)
            {
                throw ex;
            }

        }


        public async Task SaveAsync<TDataAddOn>(TDataAddOn dataAddOn)
        {

            // The DTO wraps the object that Current refers to at this moment, together with the
            // Mode set by New or Edit.
            var dto = new DataTransferObject<TModel, TDataAddOn>(Current);
            dto.Mode = Mode;
            dto.DataAddon = dataAddOn;
            // SetRequestHeader copies ReturnObject and ReturnAddOn from the layer. The two
            // assignments after it force both flags to true, so they must come after this call or
            // they would be overwritten.
            SetRequestHeader(dto);
            dto.ReturnAddOn = true;
            dto.ReturnObject = true;
            // With Mode set to Update this gives
            // "?returnaddon=True&returnobject=True&mode=Update", because bool and enum values
            // format through ToString.
            string queryBuilder = CreateQueryBuilder("returnaddon={0}&returnobject={1}&mode={2}",
                dto.ReturnAddOn, dto.ReturnObject, Mode);

            using (var request = new HttpHelper(this.Uri, this.Address))
            {
                var result = await request.PostAsyncV2<TModel, TDataAddOn>(queryBuilder, dto);
                if (!result.IsSuccess && !ApiUtils.DontThrowApiException)
                    throw new ESSBLException(result.Errors);
                // Only the header values are copied back here. Current still holds the object that
                // was sent.
                SetResponseHeader(result);
            }
        }

        protected string CreateQueryBuilder(string format, params object[] values)
        {
            // format uses composite placeholders such as {0}; the result always starts with "?" so
            // it can be appended straight to an address.
            return "?" + string.Format(format, values);
        }

        public string ControllerName
        { get; set; }

        #endregion
    }
}
