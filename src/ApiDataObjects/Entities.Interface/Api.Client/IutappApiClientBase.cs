/*
 * Declares the client contract for utapp records, which adds a read-only application code.
 */
using TELVILIO.DATA;
using TELVILIO.DATA.Common;

using TELVILIO.ServiceCommon;
using TELVILIO.Utils;
using UT.Models;
using TELVILIO.ServiceCommon.Attributes;

namespace TELVILIO.ApiClient
{
    public interface IutappApiClientBase : IApiLayer<utapp, IutappApiClientBase>
    {
        string AppCode { get; }
    }
}
