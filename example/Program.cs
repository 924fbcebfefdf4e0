/*
 * Command-line sample that signs in to the back end and prints the menus listed for the app
 * client's AppCode. Main first checks for four arguments. It then registers the API client
 * implementations with IoC and resolves their cached instances. With those it opens the
 * connection, logs in, claims the session for the given instance id and reads the menus. Exit code
 * 0 means success, 1 a refused login or any exception, and 2 a wrong argument count.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TELVILIO.ApiClient;
using TELVILIO.ServiceCommon.Attributes;
using TELVILIO.Utils;
using UT.Models;

[assembly: AssemblyApplication("UTADMIN")]

namespace Example
{
    /// <summary>
    /// Adds no members to its base; it is registered below as the IutuserApiClientBase
    /// implementation.
    /// </summary>
    public class UserApiClient : utuserApiClientBase
    {
    }

    public class SessionApiClient : utsessionhdrApiClientBase
    {
    }

    /// <summary>
    /// Signs in to the back end and reads this application's menus.
    /// Arguments: api url (ending in /), user, password, instance id.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length != 4)
            {
                Console.WriteLine("usage: Example <api url ending in /> <user> <password> <instance id>");
                return 2;
            }

            try
            {
                // Registration must come before any ResolveStatic call, since resolving an
                // unregistered interface throws InvalidOperationException; the last three
                // registrations use the base classes directly as implementations.
                IoC.Register<IutuserApiClientBase, UserApiClient>();
                IoC.Register<IutsessionhdrApiClientBase, SessionApiClient>();
                IoC.Register<IutappApiClientBase, utappApiClientBase>();
                IoC.Register<IutinstanceApiClientBase, utinstanceApiClientBase>();
                IoC.Register<IutmenuApiClientBase, utmenuApiClientBase>();

                // ResolveStatic caches one instance per interface, so this users object is the
                // same one asked for the logged-in user further down.
                IutuserApiClientBase users = IoC.ResolveStatic<IutuserApiClientBase>();
                Console.WriteLine("Connected: " + users.CreateConnection<utauthorizeddb>(args[0]));

                // .Result blocks until the login task ends, and a failure thrown inside the task
                // arrives wrapped in an AggregateException that the catch unwraps.
                var login = users.Login(args[1], args[2]).Result;
                if (!login.IsSuccess)
                {
                    Console.WriteLine("Login refused: " + string.Join("; ", login.Errors));
                    return 1;
                }
                Console.WriteLine("Logged in, session " + login.Data.Session.sessionid);

                // int.Parse throws FormatException for a non-numeric instance id, which lands in
                // the catch with exit code 1.
                bool claimed = IoC.ResolveStatic<IutsessionhdrApiClientBase>().ClaimSession<utauthorizeddb>(login.Data.Session.token, int.Parse(args[3]), args[0]);
                Console.WriteLine("Session claimed: " + claimed + ", instance " + IoC.ResolveStatic<IutinstanceApiClientBase>().ActiveInstance.instanceid);
                Console.WriteLine("Logged-in user: " + users.GetLoggedInUser().username);

                IutmenuApiClientBase menuApi = IoC.ResolveStatic<IutmenuApiClientBase>();
                List<utmenu> menus = menuApi.GetMenus(IoC.ResolveStatic<IutappApiClientBase>().AppCode);
                Console.WriteLine("Menus of " + IoC.ResolveStatic<IutappApiClientBase>().AppCode + ": " + string.Join(", ", menus.Select(o => o.menuid)));

                // First throws InvalidOperationException when the menu list is empty; GetByKey
                // returns IStaticModalBase, so the cast needs the result to be a utmenu.
                utmenu menu = (utmenu)menuApi.GetByKey(menus.First().menuid);
                Console.WriteLine("Menu " + menu.menuid + " belongs to " + menu.appcode);
                return 0;
            }
            catch (Exception ex)
            {
                // GetBaseException walks to the innermost exception, so an error wrapped by
                // .Result prints its own type name and message.
                Exception error = ex.GetBaseException();
                Console.WriteLine(error.GetType().Name + ": " + error.Message);
                return 1;
            }
        }
    }
}
