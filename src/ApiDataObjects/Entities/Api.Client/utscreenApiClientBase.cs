/*
 * Implements the utscreen client; GetByScreenCode passes a ByScreenCode route segment with the
 * code to the inherited Get.
 */
using TELVILIO.DATA;
using TELVILIO.DATA.Common;

using TELVILIO.ServiceCommon;
using TELVILIO.Utils;
using UT.Models;
using TELVILIO.ServiceCommon.Attributes;

namespace TELVILIO.ApiClient
{
    public class utscreenApiClientBase : ApiLayer<utscreen, IutscreenApiClientBase>, IutscreenApiClientBase
    {
        public utscreen GetByScreenCode(string screenCode)
        {
            return Get($"ByScreenCode/{screenCode}");
        }
    }
}
