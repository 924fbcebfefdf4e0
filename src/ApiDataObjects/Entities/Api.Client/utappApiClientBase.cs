/*
 * Implements the utapp client, whose only addition is the application code read from the entry
 * assembly's AssemblyApplicationAttribute.
 */
using TELVILIO.DATA;
using TELVILIO.DATA.Common;

using System.Linq;
using TELVILIO.ServiceCommon;
using TELVILIO.Utils;
using UT.Models;
using TELVILIO.ServiceCommon.Attributes;
using System.Reflection;

namespace TELVILIO.ApiClient
{
    public class utappApiClientBase : ApiLayer<utapp, IutappApiClientBase>, IutappApiClientBase
    {

        private static string _AppCode;

        public string AppCode
        {
            get
            {
                // The code is cached in a static field shared by all instances; if the attribute's
                // AppCode is null, the lookup repeats on each read.
                if (_AppCode == null)
                {
                    AssemblyApplicationAttribute Attr = Assembly.GetEntryAssembly().GetCustomAttributes(typeof(AssemblyApplicationAttribute), false).FirstOrDefault().To<AssemblyApplicationAttribute>();
                    _AppCode = Attr.AppCode;
                }

                return _AppCode;
            }
        }
    }
}
