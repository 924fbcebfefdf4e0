/*
 * Company API client contract, inheriting every member from IApiLayer with utcompany as the model.
 */
using TELVILIO.ServiceCommon;
using UT.Models;

namespace TELVILIO.ApiClient
{
    public interface IutcompanyApiClientBase : IApiLayer<utcompany, IutcompanyApiClientBase>
    {
    }
}
