/*
 * Declares the API access contracts. A non-generic base adds record-position refresh. A
 * model-typed form adds version-2 GET calls, in blocking and task forms, that return
 * DataTransferObject results, plus alert subscribe and unsubscribe. A third form also names the
 * client type.
 */
using TELVILIO.DATA;
using TELVILIO.DATA.Common;
using TELVILIO.ServiceCommon;
using TELVILIO.ServiceCommon.Attributes;
using TELVILIO.Utils;
using Newtonsoft.Json;
using System;
using System.Threading.Tasks;
using UT.Models;
using TELVILIO.ServiceCommon.Notifications;
using System.Collections.Concurrent;

namespace TELVILIO.ApiClient
{
    public interface IApiAccess : IServiceAccess
    {
        void RefreshRecordPosition();
    }

    public interface IApiAccess<T> : IApiAccess, IServiceAccess<T> where T : IStaticModalBase, new()
    {
        DataTransferObject<TData, TDataAddOn> GetV2<TData, TDataAddOn>(string method, params object[] paramValues);

        DataTransferObject<TData, TDataAddOn> GetV2<TData, TDataAddOn>(string queryString);

        Task<DataTransferObject<TData, TDataAddOn>> GetV2Async<TData, TDataAddOn>(string method, params object[] paramValues);

        Task<DataTransferObject<TData, TDataAddOn>> GetV2Async<TData, TDataAddOn>(string queryString);

        /// <summary>
        /// SubscribeAlertBasic is generic over a key type of its own, while SubscribeAlert receives
        /// messages typed by the model T.
        /// </summary>
        string SubscribeAlertBasic<TKey>(Action<Message<TKey>> action);

        string SubscribeAlert(Action<Message<T>> action);

        bool UnsubscribeAlert(string queueName);
    }

    public interface IApiAccess<TModel, TApiClient> : IApiAccess<TModel> where TModel : IStaticModalBase, new()
        where TApiClient : IApiAccess
    {
    }
}
