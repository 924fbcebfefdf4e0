/*
 * Tests the session-level clients resolved from IoC: the licence check, a connection address fixed
 * by the first CreateConnection, login results, claiming a session for an instance, blocking calls
 * under a context that never runs posted work, and lookups of the logged-in user, an app's menus,
 * and objects and screens by code. Tests that change shared state restore it in finally blocks.
 */
using TELVILIO.ApiClient;
using TELVILIO.ServiceCommon;
using TELVILIO.ServiceCommon.Notifications;
using TELVILIO.Utils;
using UT.Models;
using Xunit;

namespace ApiClient.Tests
{
    [Collection("Back end")]
    public class SessionTests
    {
        private BackEnd backEnd;

        public SessionTests(BackEnd backEnd)
        {
            this.backEnd = backEnd;
        }

        [Fact]
        public void LicenceCheckRefusesClientsWithoutKey()
        {
            BackEnd.SetVerified(false);
            try
            {
                // With the flag off the constructor throws; the finally turns it back on so later
                // tests can still build clients.
                Assert.Throws<PlatformNotSupportedException>(() => new utmenuApiClientBase());
            }
            finally
            {
                BackEnd.SetVerified(true);
            }
        }

        [Fact]
        public void ConnectionKeepsFirstUrlForEveryRequest()
        {
            IutuserApiClientBase users = IoC.ResolveStatic<IutuserApiClientBase>();

            // A second CreateConnection reports true but leaves the stored address, keyed by the
            // model's assembly, at the fixture's URL.
            Assert.True(users.CreateConnection<utauthorizeddb>("http://127.0.0.1:1/"));
            Assert.Equal(backEnd.Url, users.ApiUrls[typeof(utauthorizeddb).Assembly]);
            Assert.Equal(backEnd.Url, new utmenuApiClientBase().Uri);
        }

        [Fact]
        public void LoginAnswersSessionOrBackEndError()
        {
            IutuserApiClientBase users = IoC.ResolveStatic<IutuserApiClientBase>();

            // Each login adds a session to the stub, which never removes one, so the fixture's
            // earlier token stays valid.
            var login = users.Login("admin", "secret").Result;
            Assert.True(login.IsSuccess);
            Assert.NotEmpty(login.Data.Session.token);
            Assert.Same(login.Data.Session, IoC.ResolveStatic<IutsessionhdrApiClientBase>().ActiveSession);

            // A wrong password comes back as an unsuccessful result carrying the stub's error, not
            // as an exception.
            var refused = users.Login("admin", "wrong").Result;
            Assert.False(refused.IsSuccess);
            Assert.Equal("Invalid username or password.", Assert.Single(refused.Errors));
        }

        [Fact]
        public void ClaimSessionClaimsInstanceThenSession()
        {
            IutsessionhdrApiClientBase sessions = IoC.ResolveStatic<IutsessionhdrApiClientBase>();
            try
            {
                Assert.True(sessions.ClaimSession<utauthorizeddb>(backEnd.Token, 1, backEnd.Url));
                Assert.Equal(backEnd.Token, sessions.ActiveSession.token);
                Assert.Equal("UTADMIN", Notifier.Instance.appcode);
                Assert.Same(IoC.ResolveStatic<IutinstanceApiClientBase>().ActiveInstance, Notifier.Instance);

                // Instance 2 belongs to another application, so the stub refuses it and the client
                // throws with the stub's message.
                var otherApp = Assert.Throws<ESSBLException>(() => sessions.ClaimSession<utauthorizeddb>(backEnd.Token, 2, backEnd.Url));
                Assert.Equal("Instance 2 is not of application UTADMIN.", otherApp.Message);
                // The stub sends this text only to api-version 2 requests; others get 401.
                var badToken = Assert.Throws<ESSBLException>(() => sessions.ClaimSession<utauthorizeddb>("bad", 1, backEnd.Url));
                Assert.Equal("Invalid token.", badToken.Message);
            }
            finally
            {
                // Claims instance 1 with the fixture's token again, whatever the asserts above
                // left behind.
                sessions.ClaimSession<utauthorizeddb>(backEnd.Token, 1, backEnd.Url);
            }
        }

        [Fact]
        public void BlockingCallsDoNotWaitOnTheCallersContext()
        {
            // LongRunning gives the calls their own thread, whose context becomes BlockedContext;
            // a call blocking on an await that resumes through it would never finish, and the
            // 10-second Wait turns that hang into a failure.
            Task calls = Task.Factory.StartNew(() =>
            {
                SynchronizationContext.SetSynchronizationContext(new BlockedContext());
                Assert.True(IoC.ResolveStatic<IutsessionhdrApiClientBase>().ClaimSession<utauthorizeddb>(backEnd.Token, 1, backEnd.Url));
                utmenuApiClientBase menus = new utmenuApiClientBase();
                Assert.Equal(4, menus.Get("4").menuid);
                Assert.Equal("UTSALES", menus.GetByKey(2).appcode);
                utappApiClientBase apps = new utappApiClientBase();
                apps.New();
                apps.Current.appcode = "UTBLOCKED";
                apps.Save();
            }, TaskCreationOptions.LongRunning);
            Assert.True(calls.Wait(TimeSpan.FromSeconds(10)));
        }

        [Fact]
        public void LoggedInUserIsTheTokensUser()
        {
            // The stub's loggedin route returns the user whose id is on the token's session.
            Assert.Equal("admin", IoC.ResolveStatic<IutuserApiClientBase>().GetLoggedInUser().username);
        }

        [Fact]
        public void MenusAreOnlyThoseOfTheApp()
        {
            // Of the stub's menus, only 2 and 5 carry appcode UTSALES.
            Assert.Equal(new[] { 2, 5 }, IoC.ResolveStatic<IutmenuApiClientBase>().GetMenus("UTSALES").Select(o => o.menuid));
        }

        [Fact]
        public void LooksUpObjectAndScreenByCode()
        {
            IutobjectApiClientBase objects = IoC.ResolveStatic<IutobjectApiClientBase>();
            IutscreenApiClientBase screens = IoC.ResolveStatic<IutscreenApiClientBase>();

            Assert.Equal(2, objects.GetByObjectCode("OBJUSER").objectid);
            // NOPE matches no code, so each lookup gives null rather than an error.
            Assert.Null(objects.GetByObjectCode("NOPE"));
            Assert.Equal(1, screens.GetByScreenCode("SCRMENU").screenid);
            Assert.Null(screens.GetByScreenCode("NOPE"));
        }
    }
}
