/*
 * App model whose key is appid. Because IStaticModalBase members are implemented on a class that
 * lists only IModalBase, IModalBase must extend IStaticModalBase.
 */
using TELVILIO.ServiceCommon;

namespace UT.Models
{
    public class utapp : IModalBase
    {
        public int appid { get; set; }

        public string appcode { get; set; }

        /// <summary>
        /// The explicit implementation is visible only through the interface and names the key
        /// property as a string.
        /// </summary>
        string IStaticModalBase.PrimaryKey
        {
            get { return "appid"; }
        }

        object IStaticModalBase.PrimaryKeyValue
        {
            get { return appid; }
        }
    }
}
