/*
 * Transaction mode for DataTransferObject.Mode; None is value 0 and so the default.
 */
namespace TELVILIO.DATA
{
    public enum TranMode
    {
        None,
        Add,
        Update
    }
}
