/*
 * Service contract that fills Current from a primary-key value and reports whether it succeeded.
 */
namespace TELVILIO.ServiceCommon
{
    public interface IServiceLayer
    {
        IModalBase Current { get; }

        bool FillByKey(object pkvalue);
    }
}
