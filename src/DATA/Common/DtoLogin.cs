/*
 * Login payload that pairs the user data with the session header.
 */
using UT.Models;

namespace TELVILIO.DATA.Common
{
    public class DtoLogin
    {
        public Dtoutuser User { get; set; }

        public utsessionhdr Session { get; set; }
    }
}
