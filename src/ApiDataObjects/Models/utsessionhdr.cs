/*
 * Session header model keyed by sessionid. Program reads sessionid from the login result and
 * passes token to ClaimSession along with the instance id.
 */
using TELVILIO.ServiceCommon;

namespace UT.Models
{
    public class utsessionhdr : IModalBase
    {
        public int sessionid { get; set; }

        public int userid { get; set; }

        public string token { get; set; }

        string IStaticModalBase.PrimaryKey
        {
            get { return "sessionid"; }
        }

        object IStaticModalBase.PrimaryKeyValue
        {
            get { return sessionid; }
        }
    }
}
