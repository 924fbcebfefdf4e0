/*
 * Screen model with an id and a code, keyed by screenid; both key members are explicit interface
 * implementations.
 */
using TELVILIO.ServiceCommon;

namespace UT.Models
{
    public class utscreen : IModalBase
    {
        public int screenid { get; set; }

        public string screencode { get; set; }

        string IStaticModalBase.PrimaryKey
        {
            get { return "screenid"; }
        }

        object IStaticModalBase.PrimaryKeyValue
        {
            get { return screenid; }
        }
    }
}
