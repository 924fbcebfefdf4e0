/*
 * Implements the utmenu client; GetMenus passes the app code as a query string to the inherited
 * GetAll.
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
    public class utmenuApiClientBase : ApiLayer<utmenu, IutmenuApiClientBase>, IutmenuApiClientBase
    {
        public List<utmenu> GetMenus(string appCode)
        {
            // A null appCode interpolates as empty, giving Menus?appCode= with no value.
            return GetAll<utmenu>($"Menus?appCode={appCode}");
        }

    }
}
