/*
 * Instance model holding an app code and an API URL, keyed by instanceid. Program prints the
 * instanceid of the instance client's ActiveInstance after claiming a session.
 */
using TELVILIO.ServiceCommon;

namespace UT.Models
{
    public class utinstance : IModalBase
    {
        public int instanceid { get; set; }

        public string appcode { get; set; }

        public string apiurl { get; set; }

        string IStaticModalBase.PrimaryKey
        {
            get { return "instanceid"; }
        }

        object IStaticModalBase.PrimaryKeyValue
        {
            get { return instanceid; }
        }
    }
}
