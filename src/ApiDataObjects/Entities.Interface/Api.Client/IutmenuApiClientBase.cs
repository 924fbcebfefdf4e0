/*
 * Declares the utmenu client contract, which adds a lookup that returns the list of menus for an
 * application code.
 */
using TELVILIO.DATA;
using TELVILIO.DATA.Common;

using System.Collections.Generic;
using TELVILIO.ServiceCommon;
using TELVILIO.Utils;
using UT.Models;
using TELVILIO.ServiceCommon.Attributes;

namespace TELVILIO.ApiClient
{
    public interface IutmenuApiClientBase : IApiLayer<utmenu, IutmenuApiClientBase>
    {
        List<utmenu> GetMenus(string appCode);
    }
}
