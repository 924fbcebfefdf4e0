/*
 * Declares the utobject client contract, with a single lookup by object code.
 */
using TELVILIO.ServiceCommon;
using TELVILIO.Utils;
using UT.Models;

namespace TELVILIO.ApiClient
{
    public interface IutobjectApiClientBase : IApiLayer<utobject, IutobjectApiClientBase>
    {
        utobject GetByObjectCode(string objectCode);

    }
}
