// Rule tests on the game's pure-logic classes, used directly in the test's own load context (its engine
// statics are shared, so each test points the data folder at a fresh directory first).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Common.Extensions.Facebook;
using Common.IAP;
using Newtonsoft.Json;
using Server.Responses;
using UnityEngine;
using Xunit;
using Dict = System.Collections.Generic.Dictionary<string, object>;

namespace Game.Tests
{
    public class RulesTests
    {
        /// <summary>
        /// Creates a per-call directory under the temp folder, named with a 32-hex-digit GUID so
        /// parallel or repeated runs never share one. It also replaces the log sink with a no-op
        /// and points the engine's data path at the new directory before resetting. It returns the
        /// path so a fact can drop files into it, as the German texts below are.
        /// </summary>
        static string Fresh()
        {
            string dir = Path.Combine(Path.GetTempPath(), "game-tests", "tc-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            EngineLoop.LogSink = s => { };
            EngineLoop.DataPath = dir;
            EngineLoop.Reset();
            return dir;
        }

        /// <summary>
        /// Parses with MiniJSON and casts the top level to a string-keyed dictionary. A JSON array
        /// at the top would fail the cast, so only object literals are passed here.
        /// </summary>
        static Dict J(string json) => (Dict)MiniJSON.Json.Deserialize(json);

        [Fact]
        public void PuzzleDB_ReadsCharsRowByRow_HeightAsRows_MissingKeysThrow()
        {
            Fresh();
            // Loads the bundled English puzzle file; the counts and fields below are those of that
            // file's first level.
            PuzzleDB.Load("English");
            Assert.Equal(90, PuzzleDB.Levels.Count);
            LevelOfPuzzle first = PuzzleDB.Levels[0];
            Assert.Equal((1, 100, "Fire", 10), (first.Level, first.levelHint, first.levelName, first.Puzzles.Count));
            Puzzle p = first.Puzzles[1];   // chars "GOPU"
            // The first index is the row, so the four chars fill row 0 (G, O) and then row 1 (P,
            // U).
            Assert.Equal(new[] { 'G', 'O', 'P', 'U' }, new[] { p.Chars[0, 0], p.Chars[0, 1], p.Chars[1, 0], p.Chars[1, 1] });
            Assert.Equal(new[] { "GO", "UP" }, p.Words);
            Assert.Equal(new[] { "Verb", "Direction" }, p.Categories);
            // MiniJSON yields integers as long, so each placement number is converted before
            // comparing with int.
            Assert.Equal(new[] { 2, 2 }, p.Placement[0].Select(Convert.ToInt32));
            // Index is one-based: the puzzle at list position 1 reports index 2. Level comes from
            // its owning level.
            Assert.Equal((2, 1), (p.Index, p.Level));

            // A 2-high, 3-wide level: height gives the rows, and the chars fill each row in turn.
            var lvl = new LevelOfPuzzle(J("{\"level\":7,\"levelHint\":250,\"width\":3,\"height\":2,\"levelName\":\"N\",\"description\":\"D\"," +
                "\"puzzles\":[{\"chars\":\"ABCDEF\",\"words\":[{\"w\":\"ABC\",\"c\":\"x\"},{\"w\":\"DEF\",\"c\":\"y\"}],\"placement\":[[3],[3]]}]}"));
            Puzzle q = lvl.Puzzles[0];
            // Row comes from height (2), Column from width (3), Index 1 for the first puzzle, and
            // Level 7 from the level's "level" key.
            Assert.Equal((2, 3, 1, 7), (q.Row, q.Column, q.Index, q.Level));
            // Tracing "ABCDEF" over 2 rows of 3: row 0 is A B C and row 1 is D E F. So [0,2] is C,
            // [1,0] is D and [1,2] is F.
            Assert.Equal(('C', 'D', 'F'), (q.Chars[0, 2], q.Chars[1, 0], q.Chars[1, 2]));
            Assert.Equal(2, q.Placement.Count);

            // A puzzle without a "placement" key fails with KeyNotFoundException.
            Assert.Throws<KeyNotFoundException>(() => new Puzzle(J("{\"chars\":\"ABCD\",\"words\":[]}"), 2, 2, 1, 1));
            // A word entry without its "c" category key fails the same way, even though
            // "placement" is present.
            Assert.Throws<KeyNotFoundException>(() => new Puzzle(J("{\"chars\":\"ABCD\",\"words\":[{\"w\":\"AB\"}],\"placement\":[]}"), 2, 2, 1, 1));
            // Three chars cannot fill a 2 by 2 grid; the fourth cell's read runs past the string.
            Assert.Throws<IndexOutOfRangeException>(() => new Puzzle(J("{\"chars\":\"ABC\",\"words\":[],\"placement\":[]}"), 2, 2, 1, 1));
            // The level object has every key but "description", and construction still throws.
            Assert.Throws<KeyNotFoundException>(() => new LevelOfPuzzle(J("{\"level\":1,\"levelHint\":1,\"width\":2,\"height\":2,\"levelName\":\"N\",\"puzzles\":[]}")));
            // A language with no puzzle file throws, and the old levels are already gone.
            Assert.ThrowsAny<Exception>(() => PuzzleDB.Load("Klingon"));
            // Levels stays a collection, not null, after the failed load; Assert.Empty throws on
            // null.
            Assert.Empty(PuzzleDB.Levels);
        }

        [Fact]
        public void Localization_Placeholders_MissingKeys_CacheFirst_LanguageSwitchSavesAndNotifies()
        {
            string dir = Fresh();
            Localization.Init();
            // The language is assigned only when it differs, because assigning the current code
            // does nothing (see below).
            if (Localization.LanguageCode != "English") Localization.LanguageCode = "English";
            Assert.Equal("Puzzle", Localization.GetText("PUZZLE"));

            // A downloaded copy in the data folder wins over the bundled German texts.
            File.WriteAllText(Path.Combine(dir, "German.json"), "{\"data\":{\"T\":\"Hallo [0], noch [1]\",\"E\":null,\"Z\":\"\"}}");
            var seen = new List<string>();
            // The handler records the code together with a looked-up text. This shows the new
            // texts are already loaded when the event fires.
            Localization.OnLanguageCodeChangeDelegate h = () => seen.Add(Localization.LanguageCode + ":" + Localization.GetText("T"));
            Localization.OnLanguageCodeChangeEvent += h;
            try
            {
                Localization.LanguageCode = "German";
                Assert.Equal(new[] { "German:Hallo [0], noch [1]" }, seen);
                Assert.Equal("German", PlayerPrefs.GetString("languageCode"));
                // Placeholders [0] and [1] take the arguments in order, and the number 3 is
                // formatted as "3".
                Assert.Equal("Hallo Ann, noch 3", Localization.GetText("T", "Ann", 3));
                // A null argument leaves its placeholder untouched, while later arguments are
                // still applied.
                Assert.Equal("Hallo [0], noch 3", Localization.GetText("T", null, 3));
                // With fewer arguments than placeholders, the extra placeholders stay as written.
                Assert.Equal("Hallo Ann, noch [1]", Localization.GetText("T", "Ann"));
                // A null value, an empty value and a key absent from the German copy each come
                // back as the key itself. So the downloaded table replaces the English one rather
                // than falling back to it.
                Assert.Equal(new[] { "E", "Z", "PUZZLE" }, new[] { "E", "Z", "PUZZLE" }.Select(k => Localization.GetText(k)));

                Localization.LanguageCode = "German";   // same code: nothing reloads or fires
                Assert.Single(seen);
                // An unknown code throws, and the current language is left as it was.
                Assert.Throws<NotSupportedException>(() => Localization.LanguageCode = "Klingon");
                Assert.Equal("German", Localization.LanguageCode);
            }
            finally
            {
                // English is restored in the finally block so later facts sharing the statics
                // start from it. The handler is removed only after the switch, so that switch is
                // still recorded.
                Localization.LanguageCode = "English";
                Localization.OnLanguageCodeChangeEvent -= h;
            }
            // "T" is not an English key, so the key itself is returned.
            Assert.Equal("English:T", seen.Last());
            Assert.Equal("English", PlayerPrefs.GetString("languageCode"));
        }

        [Fact]
        public void LocalizationConfigs_DefaultFallback_Conversions_DuplicateCodes_SaveAsJsonRoundTrip()
        {
            string dir = Fresh();
            // "version" is a string, "baseServerURL" a number and "default" null, and Turkish
            // appears twice with different values.
            var c = new LocalizationConfigs("{\"default\":null,\"version\":\"3\",\"baseServerURL\":5,\"languages\":[" +
                "{\"code\":\"Turkish\",\"name\":\"Türkçe\",\"version\":2},{\"code\":\"German\",\"name\":\"Deutsch\",\"version\":\"x\"}," +
                "{\"code\":\"Turkish\",\"name\":\"again\",\"version\":9}]}");
            Assert.Equal("Turkish", c.DefaultLanguageCode);   // no default: the first language
            // "3" converts to 3 and the number 5 to "5". The missing runtime-config function key
            // yields an empty string.
            Assert.Equal((3, "5", ""), (c.Version, c.BaseServerURL, c.GetRuntimeConfigServerFunction));
            Assert.Equal(new[] { "Turkish", "German" }, c.LanguageCodes);
            Assert.Equal(("Türkçe", 2), (c.GetLanguage("Turkish").Name, c.GetLanguage("Turkish").Version));
            Assert.Equal(0, c.GetLanguage("German").Version);   // "x" does not convert: default
            Assert.Null(c.GetLanguage("French"));
            // An explicit default is used even when it names a language that is not in the list.
            Assert.Equal("English", new LocalizationConfigs("{\"default\":\"English\",\"languages\":[{\"code\":\"German\",\"name\":\"G\"}]}").DefaultLanguageCode);
            // The "languages" key is required.
            Assert.Throws<KeyNotFoundException>(() => new LocalizationConfigs("{\"default\":\"English\"}"));
            // With a null dictionary, the supplied default comes back.
            Assert.Equal(7, Common.Extensions.String.StringExtensions.TryToGetOrDefault<int>(null, "v", 7));
            // Both lower-case and upper-case hex escapes are decoded.
            Assert.Equal("Español ü", Common.Extensions.String.StringExtensions.DecodeEncodedNonAsciiCharacters("Espa\\u00f1ol \\u00FC"));

            // A language is added and another one's version changed before saving, so the round
            // trip covers edited data.
            c.AddLanguage(new LocalizationConfigs.Language("Spanish", "Español", 1));
            c.GetLanguage("German").Version = 4;
            // The "new" subdirectory does not exist yet; SaveAsJson is expected to create it.
            string path = Path.Combine(dir, "new", "LocalizationConfig.json");
            c.SaveAsJson(path);
            string text = File.ReadAllText(path);
            Assert.Contains("Español", text);
            Assert.Contains("Türkçe", text);
            var back = new LocalizationConfigs(text);
            Assert.Equal((c.DefaultLanguageCode, c.Version, c.BaseServerURL), (back.DefaultLanguageCode, back.Version, back.BaseServerURL));
            // Languages are compared through ToString, in order, after reading the saved file
            // back.
            Assert.Equal(c.Languages.Select(l => l.ToString()), back.Languages.Select(l => l.ToString()));
        }

        [Fact]
        public void LoginStates_FillMissingInsertsZeroAtDeviceIndex_UpdateSavesAndReloads()
        {
            Fresh();
            LoginState S(string lang, string level, string puzzle) => new LoginState { lang = lang, level = level, puzzle = puzzle };
            var device = new List<LoginState> { S("English", "3", "4"), S("German", "1", "2"), S("Spanish", "0", "0"), S("Turkish", "2", "2") };
            var fb = new List<LoginState> { S("Spanish", "5", "6"), S("French", "1", "1") };
            // The remote list is filled in place and returned. Each device language missing from
            // it is inserted at its device index with level and puzzle "0", and the device's own
            // progress is discarded. Trace: English goes in at 0 and German at 1. Spanish is
            // already at 2 and keeps 5:6. Turkish goes in at 3. French, which the device lacks,
            // ends up last.
            List<LoginState> merged = User.FillMissingLoginState(device, fb);
            Assert.Same(fb, merged);
            Assert.Equal(new[] { "English:0:0", "German:0:0", "Spanish:5:6", "Turkish:0:0", "French:1:1" },
                merged.Select(s => s.lang + ":" + s.level + ":" + s.puzzle));

            User.LoginStatesUpdate(new LoginStates { states = new List<LoginState> { S("English", "2", "7"), S("Turkish", "1", "0") } });
            // States is cleared so the refresh below must read the saved preference.
            User.states = null;
            User.RefreshLoginState();   // read back from the saved "login_state"
            Assert.Equal(new[] { "English:2:7", "Turkish:1:0" }, User.states.Select(s => s.lang + ":" + s.level + ":" + s.puzzle));

            // No states from the server: zero progress is written and read back.
            User.LoginStatesUpdate(new LoginStates { states = new List<LoginState>() });
            Assert.Contains(User.states, s => s.lang == "English" && s.level == "0" && s.puzzle == "0");
            Assert.All(User.states, s => Assert.Equal("0:0", s.level + ":" + s.puzzle));
            Assert.Contains("\"Spanish\"", PlayerPrefs.GetString("login_state"));
        }

        [Fact]
        public void Letter_NeighboursAreTheEightAroundAndItself()
        {
            Fresh();
            Letter At(int row, int col)
            {
                // Each call creates a new game object holding a Letter at the given cell.
                Letter l = new GameObject("L").AddComponent<Letter>();
                l.row = row; l.column = col;
                return l;
            }
            Letter mid = At(1, 1);
            // Cells within one row and one column of (1,1), including (1,1) itself, count as
            // neighbours.
            foreach (var (r, c) in new[] { (0, 0), (0, 1), (0, 2), (1, 0), (1, 1), (1, 2), (2, 0), (2, 2) })
                Assert.True(mid.IsNeighbourOf(At(r, c)), r + "," + c);
            // A difference of two in either coordinate is not a neighbour, and negative indexes
            // are handled the same way.
            foreach (var (r, c) in new[] { (3, 1), (1, 3), (3, 3), (-1, 1), (1, -1) })
                Assert.False(mid.IsNeighbourOf(At(r, c)), r + "," + c);
            EngineLoop.Reset();
        }

        [Fact]
        public void AndroidReceipt_ParsesThreeNestedLayers_OrderIdOptional_OtherKeysRequired()
        {
            string inner = JsonConvert.SerializeObject(new { orderId = "GPA.1234", packageName = "com.nornevo.wordcraft2",
                productId = "coins_500", purchaseTime = 1500000000123L, purchaseState = 0, purchaseToken = "tok" });
            // Builds three layers: the outer object's Payload is a JSON string whose "json" member
            // is itself the purchase JSON as a string. The signature member is included only when
            // one is given.
            string Outer(string json, string sig) => JsonConvert.SerializeObject(new { Store = "GooglePlay", TransactionID = "T-1",
                Payload = sig == null ? JsonConvert.SerializeObject(new { json }) : JsonConvert.SerializeObject(new { json, signature = sig }) });

            var r = new ReceiptAndroidViewModel(Outer(inner, "sig=="));
            Assert.Equal(("GooglePlay", "T-1", "sig=="), (r.Store, r.TransactionID, r.Payload.Signature));
            var rc = r.Payload.Receipt;
            // The innermost string is kept exactly as received.
            Assert.Equal(inner, rc.ReceiptFull);
            Assert.Equal(("GPA.1234", "com.nornevo.wordcraft2", "coins_500", 1500000000123L, 0, "tok"),
                (rc.OrderId, rc.PackageName, rc.ProductId, rc.PurchaseTime, rc.PurchaseState, rc.PurchaseToken));

            var noOrder = new ReceiptAndroidViewModel(Outer(JsonConvert.SerializeObject(new { packageName = "p", productId = "x" }), "s")).Payload.Receipt;
            // A missing orderId reads as null.
            Assert.Null(noOrder.OrderId);
            // Other purchase keys are read on access, so a missing token throws only when its
            // property is read.
            Assert.Throws<KeyNotFoundException>(() => noOrder.PurchaseToken);
            // A payload without a signature fails at construction.
            Assert.Throws<KeyNotFoundException>(() => new ReceiptAndroidViewModel(Outer(inner, null)));
            // A payload with no "json" member fails as well.
            Assert.Throws<KeyNotFoundException>(() => new ReceiptAndroidViewModel("{\"Store\":\"GooglePlay\",\"Payload\":\"{}\"}"));
        }

        [Fact]
        public void FacebookResponses_FriendsPaging_Permissions_Installs_InvitationCache()
        {
            Fresh();
            // Builds one friend entry, with the picture URL nested under picture.data.url.
            string Friend(string id) => "{\"id\":\"" + id + "\",\"first_name\":\"F" + id + "\",\"name\":\"N" + id + "\",\"picture\":{\"data\":{\"url\":\"http://p/" + id + "\"}}}";
            var page1 = new FacebookFriendsViewModel("{\"data\":[" + Friend("1") + "," + Friend("2") + "],\"paging\":{\"cursors\":{\"before\":\"B\",\"after\":\"A1\"},\"next\":\"http://next\"}}");
            // Next holds the "after" cursor, not the next-page URL. The "next" link only decides
            // whether another page exists.
            Assert.Equal(("A1", true), (page1.Next, page1.IsNextPageAvaiable));
            Assert.Equal(("1", "F1", "N1", "http://p/1"), (page1.Friends[0].Id, page1.Friends[0].FirstName, page1.Friends[0].Name, page1.Friends[0].Picture));
            var last = new FacebookFriendsViewModel("{\"data\":[" + Friend("3") + "],\"paging\":{\"cursors\":{\"after\":\"A2\"}}}");
            // Without a "next" link there is no further page, and Next is empty even though an
            // "after" cursor is present.
            Assert.Equal(("", false), (last.Next, last.IsNextPageAvaiable));
            // Appending a page adds its friends after the current ones and takes over its paging
            // state.
            page1.PushFriendList(last);
            Assert.Equal(new[] { "1", "2", "3" }, page1.Friends.Select(f => f.Id));
            Assert.False(page1.IsNextPageAvaiable);
            // A friend with no picture fails to parse.
            Assert.Throws<KeyNotFoundException>(() => new FacebookFriendsViewModel("{\"data\":[{\"id\":\"9\",\"first_name\":\"a\",\"name\":\"b\"}],\"paging\":{}}"));

            string perms = "{\"data\":[{\"permission\":\"user_friends\",\"status\":\"granted\"},{\"permission\":\"email\",\"status\":\"declined\"}]}";
            var viaUtility = FBPermissionsResponseView.FromJson(perms);
            var viaMiniJson = new FBPermissionsResponseView();
            viaMiniJson.Deseriliaze(perms);
            // Both parse paths must agree on every check below.
            foreach (var v in new[] { viaUtility, viaMiniJson })
            {
                // Only the status "granted" counts, and permission names are matched
                // case-sensitively.
                Assert.Equal((true, false, false), (v.IsGranted("user_friends"), v.IsGranted("email"), v.IsGranted("USER_FRIENDS")));
                Assert.False(v.GetPermission("email").Status);
                Assert.Null(v.GetPermission("publish_actions"));
            }

            var installs = FBFriendInstallsResponseView.FromJson("{\"data\":[{\"id\":\"7\",\"installed\":true},{\"id\":\"8\"}]}").Installs;
            // An install entry with no "installed" key reads as false.
            Assert.Equal(("7", true, "8", false), (installs[0].ID, installs[0].Installed, installs[1].ID, installs[1].Installed));

            var inv = new LastFBInvitationResponseView { InvitationList = new List<LastFBInvitationResponseView.Invitation> {
                new LastFBInvitationResponseView.Invitation(new DateTime(1970, 1, 2, 0, 0, 0, DateTimeKind.Utc), new List<string> { "a", "b" }) } };
            inv.SaveToCache();
            var cached = (List<object>)MiniJSON.Json.Deserialize(PlayerPrefs.GetString("invitation"));
            // The date is stored as milliseconds since the Unix epoch, so one day is 86,400,000.
            // The ids are joined with "|".
            Assert.Equal((86400000L, "a|b"), (Convert.ToInt64(((Dict)cached[0])["date"]), (string)((Dict)cached[0])["ids"]));
        }
    }
}
