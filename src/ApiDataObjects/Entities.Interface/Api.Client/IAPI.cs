/*
 * Declares the contract for a client-side data layer. It joins API access with the service layer
 * and adds record display, filter and empty events, grouping keys and values, and a default group
 * condition. The generic form ties a model type, which needs a parameterless constructor, to the
 * client interface type.
 */
using TELVILIO.ServiceCommon;
using TELVILIO.Utils;
using TELVILIO.DATA;
using TELVILIO.DATA.Common;
using Newtonsoft.Json;
using UT.Models;
using System.Collections.Generic;
using TELVILIO.ServiceCommon.Notifications;
using TELVILIO.ServiceCommon.Attributes;



namespace TELVILIO.ApiClient
{


    public interface IApiLayer : IApiAccess, IServiceLayer
    {
        event DisplayRecordHandler DisplayRecord;
        event DataFilterHandler FilterRecord;
        event EmptyRecordHandler EmptyRecord;

        void Clear(bool FireEvent);
        void AddGroupDefaultCondition(string Condition, params object[] values);
        string[] GroupKey { get; }
        IEnumerable<string> GroupKeyFullName { get; }
        object CurrentGroup { get; }
        object GroupKeyValue { get; }
        object[] GroupKeyValues { get; }
        string[] ForeignGroupKey { get; }
        bool BulkTransaction { get; }
        object GetCurrentList();

    }

    public interface IApiLayer<TModel, TApiClient> : IApiLayer, IApiAccess<TModel, TApiClient> where TModel : IModalBase, new()
        where TApiClient : IApiLayer
    {
    }


}
