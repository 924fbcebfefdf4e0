/*
 * Declares the utinstance client contract: the currently claimed instance and an async claim by
 * id.
 */
using TELVILIO.ServiceCommon;
using UT.Models;
using System.Threading.Tasks;

namespace TELVILIO.ApiClient
{
    public interface IutinstanceApiClientBase : IApiLayer<utinstance, IutinstanceApiClientBase>
    {

        utinstance ActiveInstance { get; }

        Task ClaimInstanceAsync(int instanceId);
    }
}
