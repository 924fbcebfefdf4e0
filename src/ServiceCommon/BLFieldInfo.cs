/*
 * Declares BLFieldInfo as a public class with no members or behaviour.
 */
namespace TELVILIO.ServiceCommon
{
    public class BLFieldInfo
    {
    }
}
