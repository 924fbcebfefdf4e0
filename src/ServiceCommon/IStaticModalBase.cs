/*
 * Key contract: PrimaryKey names the key property, and PrimaryKeyValue returns its value as an
 * object.
 */
namespace TELVILIO.ServiceCommon
{
    public interface IStaticModalBase
    {
        string PrimaryKey { get; }

        object PrimaryKeyValue { get; }
    }
}
