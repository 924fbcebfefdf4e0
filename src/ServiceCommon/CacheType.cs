/*
 * Cache modes. NoCache is an alias of None (both 0), caitherGlobal follows at 1 and GlobalOnly at
 * 2.
 */
namespace TELVILIO.ServiceCommon
{
    public enum CacheType
    {
        None = 0,
        NoCache = None,
        caitherGlobal,
        GlobalOnly
    }
}
