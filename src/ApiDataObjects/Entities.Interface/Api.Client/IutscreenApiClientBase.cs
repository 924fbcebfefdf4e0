/*
 * Declares the utscreen client contract, with a lookup by screen code.
 */
using TELVILIO.ServiceCommon;
using UT.Models;

namespace TELVILIO.ApiClient
{
    public interface IutscreenApiClientBase : IApiLayer<utscreen, IutscreenApiClientBase>
    {
        utscreen GetByScreenCode(string screenCode);
    }
}
