/*
 * Company model keyed by companyid; PrimaryKeyValue returns the boxed int, reachable only through
 * the interface.
 */
using TELVILIO.ServiceCommon;

namespace UT.Models
{
    public class utcompany : IModalBase
    {
        public int companyid { get; set; }

        string IStaticModalBase.PrimaryKey
        {
            get { return "companyid"; }
        }

        object IStaticModalBase.PrimaryKeyValue
        {
            get { return companyid; }
        }
    }
}
