/*
 * Object model with an id and a code, keyed by objectid; both key members are explicit interface
 * implementations.
 */
using TELVILIO.ServiceCommon;

namespace UT.Models
{
    public class utobject : IModalBase
    {
        public int objectid { get; set; }

        public string objectcode { get; set; }

        string IStaticModalBase.PrimaryKey
        {
            get { return "objectid"; }
        }

        object IStaticModalBase.PrimaryKeyValue
        {
            get { return objectid; }
        }
    }
}
