/*
 * Tests the generic record client against the stub: reads by key, lists and selected fields, v2
 * envelopes, navigation with its events, adding and editing through Save, raw v2 posts and puts,
 * and conditions. Stub records persist across the whole collection; writes here go only to utapp,
 * which keeps the five utmenu records fixed.
 */
using TELVILIO.ApiClient;
using TELVILIO.DATA;
using TELVILIO.ServiceCommon;
using TELVILIO.Utils;
using UT.Models;
using Xunit;

namespace ApiClient.Tests
{
    [Collection("Back end")]
    public class RecordTests
    {
        [Fact]
        public async Task ReadsRecordsFromTheBackEnd()
        {
            utmenuApiClientBase menus = new utmenuApiClientBase();

            Assert.Equal("UTSALES", menus.GetByKey(2).appcode);
            // Key 99 is not stored, so the stub finds no record and the client gives null.
            Assert.Null(menus.GetByKey(99));
            Assert.Equal("UTADMIN", (await menus.GetByKeyAsync(3)).appcode);
            Assert.Equal(4, menus.Get("4").menuid);
            Assert.Equal(new[] { 1, 2, 3, 4, 5 }, BackEnd.Keys(menus.GetAll()));
            // The stub's select keeps only the named fields, so appcode is absent and deserializes
            // as null.
            Assert.All(menus.GetAll("menuid").Cast<utmenu>(), o => Assert.Null(o.appcode));
            Assert.Equal(5, (await menus.GetAllAsync()).Count);
            Assert.Equal("UTSALES", menus.GetV2<utmenu, object>("5").Data.appcode);
            // The v2 position is the record's index in the key-ordered set plus one: key 5 of 1 to
            // 5 gives 5.
            Assert.Equal(5, (await menus.GetV2Async<utmenu, object>("5")).RecordPosition);

            using (var request = new HttpHelper(menus.Uri, "api/utmenu/"))
            {
                request.Get<utmenu>("1");
                Assert.Equal("UTSALES", request.Get<utmenu>("2").appcode);
            }
        }

        [Fact]
        public async Task FillByKeyMakesTheRecordCurrent()
        {
            utmenuApiClientBase menus = new utmenuApiClientBase();
            int displayed = 0;
            menus.DisplayRecord += args => displayed++;

            // Both fills succeed, yet displayed ends at 1, so only one of these two fill paths
            // raises DisplayRecord.
            Assert.True(await menus.FillByKey(3));
            Assert.Equal(3, menus.Current.menuid);
            Assert.True(((IServiceLayer)menus).FillByKey(5));
            Assert.Equal(5, menus.Current.menuid);
            Assert.Equal(1, displayed);
            Assert.False(((IServiceLayer)menus).FillByKey(99));
        }

        [Fact]
        public void NavigatesInKeyOrder()
        {
            utmenuApiClientBase menus = new utmenuApiClientBase();
            List<int> displayed = new List<int>();
            int emptied = 0;
            menus.DisplayRecord += args => displayed.Add(menus.Current.menuid);
            menus.EmptyRecord += args => emptied++;

            // The stub sorts by key and steps from the last key sent: First 1, Next above 1 is 2,
            // Last 5, Previous below 5 is 4, at position 4 of 5.
            menus.MoveFirst();
            menus.MoveNext();
            menus.MoveLast();
            menus.MovePrevious();
            Assert.Equal(new[] { 1, 2, 5, 4 }, displayed);
            Assert.Equal(5, menus.RecordCount);
            Assert.Equal(4, menus.RecordPosition);
            Assert.Equal("menuid", menus.NumberField);
            Assert.True(DateTime.Now - menus.ServerDateTime < TimeSpan.FromMinutes(1));

            menus.MoveLast();
            // No key lies above 5, so the stub finds nothing; Current clears and EmptyRecord fires
            // once.
            menus.MoveNext();
            Assert.Null(menus.Current);
            Assert.Equal(1, emptied);
        }

        [Fact]
        public void NewAndSaveAddsRecordWithNewKey()
        {
            utappApiClientBase apps = new utappApiClientBase();
            // The stub numbers a zero key as the highest key plus one; with no parallel tests that
            // is lastKey + 1.
            int lastKey = BackEnd.Keys(apps.GetAll()).Max();

            apps.New();
            apps.Current.appcode = "UTNEW";
            apps.Save();

            utapp added = apps.GetByKey(lastKey + 1);
            Assert.Equal("UTNEW", added.appcode);
        }

        [Fact]
        public async Task EditAndSaveChangesTheCurrentRecord()
        {
            utappApiClientBase apps = new utappApiClientBase();
            // Assert.Throws matches the exact type, so Edit with no current record must throw
            // plain Exception.
            Assert.Throws<Exception>(() => apps.Edit());

            await apps.FillByKey(2);
            apps.Edit();
            apps.Current.appcode = "UTEDITED";
            await apps.SaveAsync();

            Assert.Equal("UTEDITED", apps.GetByKey(2).appcode);

            apps.Current.appid = 999;
            // Updating key 999 finds no stored record, so the stub's "does not exist" error comes
            // back as ESSBLException.
            Assert.Equal("utapp 999 does not exist.", Assert.Single(Assert.Throws<ESSBLException>(() => apps.Save()).ErrorInfo));
        }

        [Fact]
        public async Task PostAndPutV2SaveOrThrowTheBackEndErrors()
        {
            utappApiClientBase apps = new utappApiClientBase();

            var posted = apps.PostV2("?mode=Add", new DataTransferObject<utapp, object>(new utapp() { appcode = "UTPOST" }) { Mode = TranMode.Add });
            await apps.PutV2Async("", new DataTransferObject<utapp, object>(new utapp() { appid = posted.Data.appid, appcode = "UTPUT" }) { Mode = TranMode.Update });
            Assert.Equal("UTPUT", apps.GetByKey(posted.Data.appid).appcode);

            var missing = new DataTransferObject<utapp, object>(new utapp() { appid = 999 }) { Mode = TranMode.Update };
            Assert.Equal("utapp 999 does not exist.", Assert.Single(Assert.Throws<ESSBLException>(() => apps.PutV2("", missing)).ErrorInfo));
            // The stub treats POST and PUT alike and acts on Mode, so this Update post of key 999
            // fails too.
            await Assert.ThrowsAsync<ESSBLException>(() => apps.PostAsyncV2("", missing));
        }

        [Fact]
        public void ConditionsNarrowListsAndNavigation()
        {
            utmenuApiClientBase menus = new utmenuApiClientBase();

            // The stub applies default then filter conditions as Dynamic LINQ Where clauses; the
            // UTADMIN menus are 1, 3 and 4.
            menus.AddDefaultCondition("appcode == @0", "UTADMIN");
            Assert.Equal(new[] { 1, 3, 4 }, BackEnd.Keys(menus.GetAll()));

            menus.AddFilterCondition("menuid > @0", 1);
            Assert.Equal(new[] { 3, 4 }, BackEnd.Keys(menus.GetAll()));
            // Navigation uses the same filtered set: Last is 4, Previous is 3, and RecordCount
            // counts the two matches.
            menus.MoveLast();
            menus.MovePrevious();
            Assert.Equal(3, menus.Current.menuid);
            Assert.Equal(2, menus.RecordCount);
        }
    }
}
