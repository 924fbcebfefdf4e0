/*
 * Authorized-database model that implements IStaticModalBase directly rather than IModalBase;
 * Program passes it as a type argument to CreateConnection and ClaimSession.
 */
using TELVILIO.ServiceCommon;

namespace UT.Models
{
    public class utauthorizeddb : IStaticModalBase, IUTAuthorizedDB
    {
        public int authorizeddbid { get; set; }

        string IStaticModalBase.PrimaryKey
        {
            get { return "authorizeddbid"; }
        }

        object IStaticModalBase.PrimaryKeyValue
        {
            get { return authorizeddbid; }
        }
    }
}
