/*
 * Menu model keyed by menuid; its appcode ties each menu to an application, which Program prints
 * after fetching a menu by key.
 */
using TELVILIO.ServiceCommon;

namespace UT.Models
{
    public class utmenu : IModalBase
    {
        public int menuid { get; set; }

        public string appcode { get; set; }

        string IStaticModalBase.PrimaryKey
        {
            get { return "menuid"; }
        }

        object IStaticModalBase.PrimaryKeyValue
        {
            get { return menuid; }
        }
    }
}
