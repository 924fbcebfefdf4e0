/*
 * Declares a generic API client initialization type that adds nothing to ServiceIntializationBase.
 */
using TELVILIO.ServiceCommon;
using TELVILIO.Utils;

namespace TELVILIO.ApiClient
{
public class ApiClientIntialization<T> : ServiceIntializationBase<T> where T : IStaticModalBase, new()
{
}
}
