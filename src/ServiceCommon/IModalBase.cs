/*
 * IModalBase adds no members of its own to IStaticModalBase, which it extends.
 */
namespace TELVILIO.ServiceCommon
{
    public interface IModalBase : IStaticModalBase
    {
    }
}
