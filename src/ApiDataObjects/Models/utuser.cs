/*
 * User model keyed by userid; Program prints username from the user client's GetLoggedInUser after
 * the session is claimed.
 */
using TELVILIO.ServiceCommon;

namespace UT.Models
{
    public class utuser : IModalBase
    {
        public int userid { get; set; }

        public string username { get; set; }

        public string password { get; set; }

        string IStaticModalBase.PrimaryKey
        {
            get { return "userid"; }
        }

        object IStaticModalBase.PrimaryKeyValue
        {
            get { return userid; }
        }
    }
}
