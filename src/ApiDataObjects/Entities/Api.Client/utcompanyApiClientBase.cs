/*
 * Implements the utcompany client with no members beyond the inherited ApiLayer behaviour.
 */
using TELVILIO.Utils;
using UT.Models;
using TELVILIO.ServiceCommon;
namespace TELVILIO.ApiClient
{
    public class utcompanyApiClientBase : ApiLayer<utcompany, IutcompanyApiClientBase>, IutcompanyApiClientBase
    {}
}
