/*
 * User transfer shape that carries only a username and a password.
 */
namespace TELVILIO.DATA.Common
{
    public class Dtoutuser
    {
        public string username { get; set; }

        public string password { get; set; }
    }
}
