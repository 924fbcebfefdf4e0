/*
 * Holds a CacheType for T, an IStaticModalBase with a parameterless constructor.
 */
namespace TELVILIO.ServiceCommon
{
    public class ServiceIntializationBase<T> where T : IStaticModalBase, new()
    {
        public CacheType CacheType { get; set; }
    }
}
