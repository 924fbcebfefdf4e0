/*
 * Tests the static Notifier through the clients: a cached list that changes only on refresh or
 * delete notices, alerts that stop once unsubscribed, and a singleton Instance. Publish calls
 * matching handlers on the caller's thread, yet the refreshed list is polled for rather than read
 * at once.
 */
using TELVILIO.ApiClient;
using TELVILIO.DATA;
using TELVILIO.ServiceCommon.Notifications;
using TELVILIO.Utils;
using UT.Models;
using Xunit;

namespace ApiClient.Tests
{
    [Collection("Back end")]
    public class NotificationTests
    {
        private BackEnd backEnd;

        public NotificationTests(BackEnd backEnd)
        {
            this.backEnd = backEnd;
        }

        [Fact]
        public void CachedListIsKeptFreshByNotifications()
        {
            AuthApiClient auth = new AuthApiClient();
            Assert.Equal(new[] { 1, 2 }, BackEnd.Keys(auth.GetAll()));

            using (var request = new HttpHelper(backEnd.Url, "api/utauthorizeddb/"))
                Assert.True(request.PostV2("?mode=Add", new DataTransferObject<utauthorizeddb, object>(new utauthorizeddb()) { Mode = TranMode.Add }).IsSuccess);
            Assert.Equal(new[] { 1, 2 }, BackEnd.Keys(auth.GetAll()));

            // Key 99 names no stored record; key 3 is the one just added.
            Notifier.Publish("utauthorizeddb_refreshed", 99);
            Notifier.Publish("utauthorizeddb_refreshed", 3);
            Assert.True(SpinWait.SpinUntil(() => auth.GetAll().Count == 3, TimeSpan.FromSeconds(10)));
            // Only the client's list drops 3; the stub still holds it for later tests.
            Notifier.Publish("utauthorizeddb_deleted", 3);
            Assert.Equal(new[] { 1, 2 }, BackEnd.Keys(auth.GetAll()));
        }

        [Fact]
        public void AlertsReachSubscribersUntilUnsubscribed()
        {
            utmenuApiClientBase menus = new utmenuApiClientBase();
            List<utmenu> alerts = new List<utmenu>();
            List<int> basicAlerts = new List<int>();
            // Each call returns the queue name Notifier built from the topic and a GUID, which
            // Unsubscribe needs.
            string queue = menus.SubscribeAlert(message => alerts.Add(message.Data));
            string basicQueue = menus.SubscribeAlertBasic<int>(message => basicAlerts.Add(message.Data));
            utmenu menu = new utmenu() { menuid = 7 };

            Notifier.Publish("utmenu", menu);
            Notifier.Publish("utmenu_basic", 7);
            Assert.True(menus.UnsubscribeAlert(queue));
            Assert.True(menus.UnsubscribeAlert(basicQueue));
            // Notifier's TryRemove finds nothing the second time, so this gives false.
            Assert.False(menus.UnsubscribeAlert(queue));
            // With both queues gone these publishes reach nobody, so each list keeps exactly one
            // item.
            Notifier.Publish("utmenu", menu);
            Notifier.Publish("utmenu_basic", 7);

            Assert.Same(menu, Assert.Single(alerts));
            Assert.Equal(7, Assert.Single(basicAlerts));
        }

        [Fact]
        public void InstanceIsResolvedOnceAndKept()
        {
            Assert.IsType<AuthApiClient>(AuthApiClient.Instance);
            Assert.Same(AuthApiClient.Instance, AuthApiClient.Instance);
            Assert.IsType<utmenuApiClientBase>(utmenuApiClientBase.Instance);
            Assert.Same(utmenuApiClientBase.Instance, utmenuApiClientBase.Instance);
        }
    }
}
