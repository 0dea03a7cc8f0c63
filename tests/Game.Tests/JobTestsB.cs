// Job tests 12-22: each drives the game with typed commands and checks the job's visible outcomes.
using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Text.Json.Nodes;
using Xunit;

namespace Game.Tests
{
    public class JobTestsB
    {
        /// <summary>
        /// A single drag command through four screen points, so the whole letter path is one
        /// gesture; Job16 and Job21 replay it to move English progress from 2 to 3.
        /// </summary>
        const string Lion = "drag 328,1560 328,974 914,974 914,1560"; // solves puzzle 3 (L N / I O)
        /// <summary>
        /// A two-point drag that gives a wrong answer; Job18 repeats it until the game offers help.
        /// </summary>
        const string Wrong = "drag 328,1560 914,1560";                 // "LN" on puzzle 3

        // First start, the gift, the scripted first puzzle and the hint tutorial: ends on puzzle 3
        // with 520 coins, progress 2 and the menu unlocked.
        static string Pref(GameSession g, string key) => (string)g.Call("UnityEngine.PlayerPrefs", "GetString", key, "");
        /// <summary>
        /// Reaches through the static GameManager.instance field to saveData.transactionData by
        /// reflection and returns that list, so tests can poll its Count until queued coin changes
        /// have been sent and can read its entries as JSON text. If instance is still null,
        /// gm.GetType() throws, so call this only once the game has created its GameManager.
        /// </summary>
        static IList Pending(GameSession g)
        {
            object gm = g.T("GameManager").GetField("instance").GetValue(null);
            object save = gm.GetType().GetField("saveData").GetValue(gm);
            return (IList)save.GetType().GetField("transactionData").GetValue(save);
        }

        [Fact]
        public void Job12_DailyReward_ShowsStreakAndCollectingClaimsOnServerAndPays()
        {
            using var device = new Device();
            // Only the token is kept from the tutorial run; the next Start launches the game
            // again, and the daily reward window shows at launch.
            string token = device.PlayTutorials().Token;

            var game = device.Start();
            // After the button appears, one more second passes before the screen is read, so the
            // window's texts are in place when the exact lines are matched.
            game.WaitFor(() => game.Shows("CollectButton"));
            game.Do("wait 1");
            string screen = game.Screen();
            Assert.Contains("\"Daily reward\"", screen);
            // Screen lines hold an object path, its centre position and its quoted text, so the
            // coordinates are part of what is asserted.
            Assert.Contains("Day0/DayText (201,1314) \"Day 1\"", screen);
            Assert.Contains("Day0/HintsText (201,1044) \"20 coins\"", screen);
            Assert.Contains("Day4/HintsText (1041,1044) \"100 coins\"", screen);

            // Day 1 pays 20 on top of the tutorial's 520, giving 540 both in the game and on the
            // server.
            game.Do("click CollectButton", "wait 8");
            Assert.Equal(540, game.Coins);
            Assert.False(game.Shows("CollectButton"));
            var player = device.ServerPlayer(token);
            // The server records the claim as today's UTC date in yyyy-MM-dd form, and DailyStep
            // is still 0 after this first claim.
            Assert.Equal(DateTime.UtcNow.ToString("yyyy-MM-dd"), (string)player["DailyLast"]);
            Assert.Equal(0, (int)player["DailyStep"]);
            Assert.Equal(540, (int)player["Coins"]);

            game = device.Start();
            game.Wait(3);
            Assert.False(game.Shows("CollectButton")); // claimed today: not offered again
            Assert.Equal(540, game.Coins);

            // A day later (the claim moved back a day): the collected day is checked, the next is today's.
            device.EditStore(store => store["Players"].AsArray().First(p => (int)p["Id"] == (int)player["Id"])["DailyLast"] =
                DateTime.UtcNow.AddDays(-1).ToString("yyyy-MM-dd"));
            // The edit above finds the stored player by the Id read from the server earlier, so
            // only this player's claim date moves back a day.
            game = device.Start();
            game.WaitFor(() => game.Shows("CollectButton"));
            game.Do("wait 1");
            screen = game.Screen();
            // The claimed day shows the past-day image with a check overlay, while the next day
            // shows the today image and has no check.
            Assert.Contains("image  Day0 (201,1164) 190x400 \"past day\"", screen);
            Assert.Contains("image  Day0/Check (201,1184) 100x100 \"check\"", screen);
            Assert.Contains("image  Day1 (411,1164) 190x400 \"today\"", screen);
            Assert.DoesNotContain("Day1/Check", screen);
        }

        [Fact]
        public void Job13_RewardedVideo_NoneBeforeTheWait_ThenWatchingPaysConfiguredCoins()
        {
            using var device = new Device();
            var game = device.PlayTutorials();
            game.Do("click MenuButton", "wait 1");
            // Before anything is clicked, the menu already shows the configured reward on the
            // video button.
            Assert.Contains("VideoButton/Reward (1064,1224) \"x20\"", game.Screen());
            game.Do("click VideoButton", "wait 1");
            // The first click comes before any video has been cached, so the game shows the
            // unavailable message instead of an ad.
            Assert.True(game.Shows("No video is available right now."));
            // The long wait gives the ad SDK time to cache a rewarded video, which the cache
            // callback in the log confirms.
            game.Do("click CancelButton", "wait 300");
            Assert.Contains("didCacheRewardedVideo", game.Log.ToString());

            game.Do("click VideoButton", "wait 8");
            Assert.Contains("didCompleteRewardedVideo", game.Log.ToString());
            // The finished video pays 520 + 20 = 540, both locally and on the server.
            Assert.Equal(540, game.Coins); // the configured 20, not the SDK's 10
            Assert.Equal(540, device.Balance(game.Token));
        }

        [Fact]
        public void Job14_GiftIsShownCollectedAndCommitted_CoinChangesSyncToServer()
        {
            using var device = new Device();
            // A fresh device with no tutorial played, so this start is the first launch and the
            // gift popup appears.
            var game = device.Start();
            game.WaitFor(() => game.Shows("ContinueButton"));
            game.Do("wait 4");
            Assert.Contains("CoinsText (621,984) \"+20 COINS\"", game.Screen());
            Assert.True(game.Shows("A gift for you!"));
            string token = game.Token;
            // The queue is polled until it is empty, which means the starter coins have reached
            // the server.
            game.WaitFor(() => Pending(game).Count == 0);
            Assert.Equal(50, device.Balance(token)); // the starter coins were queued and synced
            Assert.Equal(50, game.Coins);             // the gift waits for Continue

            game.Do("click ContinueButton");
            // Continue adds the 20-coin gift: 50 + 20 = 70.
            game.WaitFor(() => game.Coins == 70);
            Assert.Contains("\"reason\":\"gift\"", (string)Pending(game)[0]); // queued, with the gift's id
            // The queued gift transaction drains within the 6-second limit, after which the server
            // balance matches.
            game.WaitFor(() => Pending(game).Count == 0, 6);
            Assert.Equal(70, device.Balance(token));
            // Single requires exactly one gift in the store, and the sync must have marked it
            // committed.
            var gift = device.Store()["Gifts"].AsArray().Single();
            Assert.True((bool)gift["Committed"]);
            Assert.Contains("\"is_first_launch\":true", game.Log.ToString());

            // Gifts of 30 and 45 put in the store of the stopped server: one sum, sent with the last id, commits both.
            // Past the tutorial the daily reward is due at the same start; the gift popup is above its window.
            game.Call("UnityEngine.PlayerPrefs", "SetInt", "tutorial2", 1);
            // The URL is saved so the test can check that editing the store restarts the server at
            // the same address.
            string url = device.Server.Url;
            device.EditStore(store =>
            {
                foreach (int amount in new[] { 30, 45 })
                {
                    // Each new gift takes the store's NextId, which is then increased, and uses
                    // the first gift's PlayerId so it belongs to this player.
                    store["Gifts"].AsArray().Add(new JsonObject { ["Id"] = (int)store["NextId"], ["PlayerId"] = (int)gift["PlayerId"],
                        ["Name"] = "gift", ["Amount"] = amount, ["Reason"] = "gift", ["Committed"] = false });
                    store["NextId"] = (int)store["NextId"] + 1;
                }
            });
            Assert.Equal(url, device.Server.Url);
            game = device.Start();
            game.WaitFor(() => game.Shows("ContinueButton"));
            game.Do("wait 4");
            // Both uncommitted gifts appear in one popup as 30 + 45 = 75.
            Assert.Contains("CoinsText (621,984) \"+75 COINS\"", game.Screen());
            Assert.Contains("\"is_first_launch\":false", game.Log.ToString());
            Assert.True(game.Shows("CollectButton"));
            game.Do("click ContinueButton");
            // 70 + 75 = 145 once Continue is clicked.
            game.WaitFor(() => game.Coins == 145);
            game.WaitFor(() => Pending(game).Count == 0, 6);
            Assert.Equal(145, device.Balance(token));
            // Every gift in the store is committed after the single sync.
            Assert.All(device.Store()["Gifts"].AsArray(), g => Assert.True((bool)g["Committed"]));
            // The daily reward behind the gift popup pays 20 more: 145 + 20 = 165.
            game.Do("click CollectButton", "wait 8");
            Assert.DoesNotContain("instead of", game.Log.ToString());
            Assert.Equal(165, game.Coins);
            Assert.Equal(165, device.Balance(token));

            // A gift found at the sign-in after the connection is back, in the same run: its Continue works
            // again; its sync, sent while the server is down, gets no answer and is sent again later.
            device.EditStore(store =>
            {
                store["Gifts"].AsArray().Add(new JsonObject { ["Id"] = (int)store["NextId"], ["PlayerId"] = (int)gift["PlayerId"],
                    ["Name"] = "gift", ["Amount"] = 10, ["Reason"] = "gift", ["Committed"] = false });
                store["NextId"] = (int)store["NextId"] + 1;
            });
            // Dropping and restoring the network makes the game sign in again during this run, and
            // that sign-in finds the 10-coin gift just added.
            game.Do("network off", "wait 5", "network on", "wait 10");
            Assert.Contains("CoinsText (621,984) \"+10 COINS\"", game.Screen());
            // The server is stopped before Continue, so the gift's sync request gets no answer.
            device.Server.Dispose();
            game.Do("click ContinueButton");
            // The coins are added locally even without the server: 165 + 10 = 175.
            game.WaitFor(() => game.Coins == 175);
            game.WaitFor(() => game.Log.ToString().Contains("Sync error!"));
            // An empty edit brings the server back on its data folder, and the queued sync is then
            // sent again until the queue drains.
            device.EditStore(store => { });
            game.WaitFor(() => Pending(game).Count == 0, 10);
            Assert.Equal(175, device.Balance(token));

            // A new start on the same data must not show the committed gift again.
            game = device.Start();
            game.Wait(5);
            Assert.False(game.Shows("ContinueButton")); // not offered again
            Assert.Equal(175, game.Coins);
            Assert.Equal(175, device.Balance(token));
        }

        [Fact]
        public void Job15_Language_AsksAwayFromMain_ChangesTextsAndPuzzles_KeepsProgressPerLanguage()
        {
            using var device = new Device();
            var game = device.PlayTutorials();
            // German is chosen from the menu while a level screen is open, so the game first asks
            // for confirmation.
            game.Do("click MenuButton", "wait 1", "click LanguageButton", "wait 1", "click German", "wait 1");
            Assert.True(game.Shows("Change the language and return to the main menu?"));
            game.Do("click ConfirmButton", "wait 2");
            string screen = game.Screen();
            // After confirming, the main menu, the current invention and the level names are all
            // in German.
            Assert.Contains("MainMenu/PlayButton/Label (621,554) \"Spielen\"", screen);
            Assert.Contains("\"Du erfindest: Feuer\"", screen);
            Assert.Contains("LevelProgressItem(Clone)[1]/Item/Name (975,1164) \"Steinwerkzeug\"", screen);

            game.Do("click MainMenu/PlayButton", "wait 1", "click LevelItem(Clone)[0]", "wait 1");
            screen = game.Screen();
            Assert.Contains("PuzzleItem(Clone)[0]/PuzzleText (275,1764) \"Rätsel 1\"", screen);
            Assert.Contains("PuzzleItem(Clone)[0]/Letters/PuzzleLetter(Clone)[1] (413,1672) \"A\"", screen);
            // German progress starts from the beginning, so puzzle 2 is locked, while the English
            // progress pref is still 2.
            Assert.Contains("button PuzzleItem(Clone)[1] (866,1530) not-interactable", screen); // German starts anew
            Assert.Equal(2, game.Pref("puzzleProgressEnglish"));

            // Backing out twice reaches the main screen before English is chosen again.
            game.Do("click BackButton", "wait 1", "click BackButton", "wait 1",
                "click MenuButton", "wait 1", "click LanguageButton", "wait 1", "click English", "wait 2");
            Assert.True(game.Shows("\"Inventing: Fire\"")); // on the main screen: no question
            game.Do("click MainMenu/PlayButton", "wait 1", "click LevelItem(Clone)[0]", "wait 1");
            screen = game.Screen();
            Assert.Contains("PuzzleItem(Clone)[0]/Letters/PuzzleLetter(Clone)[1] (413,1672) \"I\"", screen);
            // English progress 2 is restored, so puzzle 3 can be opened again.
            Assert.Contains("button PuzzleItem(Clone)[2] (274,923) interactable", screen); // English progress kept
        }

        [Fact]
        public void Job16_FacebookSignIn_ShowsAccountNameAndPhoto_SignOutRestoresPlayer()
        {
            using var device = new Device();
            var game = device.PlayTutorials();
            game.Do("click MenuButton", "wait 1");
            string player = Pref(game, "user_name");
            Assert.Contains("MenuPanel/UserName (824,1784) \"Player ", game.Screen());

            // Signing in replaces the generated player name with the account name and turns the
            // button into a log-out button.
            game.Do("click FacebookLoginButton", "wait 3");
            Assert.True(game.Shows("MenuPanel/UserName (824,1784) \"Alex\""));
            Assert.True(game.Shows("FacebookLoginButton/Label (824,1684) \"Log out\""));
            // The saved photo URL is built from the server's URL plus a graph picture path for the
            // account's id, and the server links that id to this player.
            Assert.Equal(device.Server.Url + "graph/100004567890123/picture?height=128&width=128", Pref(game, "photo_url"));
            Assert.Equal("100004567890123", (string)device.ServerPlayer(game.Token)["FacebookId"]);

            // The same button now signs out, restoring the generated name and the default Avatar0
            // photo.
            game.Do("click FacebookLoginButton", "wait 3");
            Assert.True(game.Shows("FacebookLoginButton/Label (824,1684) \"Log in with Facebook\""));
            Assert.Contains("MenuPanel/UserName (824,1784) \"Player ", game.Screen());
            Assert.False(game.Shows("\"Alex\""));
            Assert.Equal("Avatar0", Pref(game, "photo_url"));
        }

        [Fact]
        public void Job16_AccountLinkedElsewhere_OpensPickWindow_ChosenAccountsCoinsAndProgressTaken()
        {
            using var first = new Device();
            // The second device is built from the first; the final Id check reads both tokens from
            // the first device's server.
            using var second = new Device(first);
            var a = first.PlayTutorials();
            // Device A solves puzzle 3 (progress 3, 520 coins) and then links the account.
            a.Do(Lion, "wait 8", "click MenuButton", "wait 1", "click FacebookLoginButton", "wait 3"); // 520 coins, progress 3
            string tokenA = a.Token;

            var b = second.PlayTutorials();
            // Device B spends 25 on a letter hint (520 − 25 = 495) and then signs in with the same
            // account, so a window opens to choose between the account's data and the device's
            // data.
            b.Do("click Board/LetterHintButton", "wait 6", "click MenuButton", "wait 1", "click FacebookLoginButton", "wait 3");
            string screen = b.Screen();
            Assert.Contains("FacebookAccount/UserName (351,1404) \"Alex\"", screen);
            Assert.Contains("FacebookAccount/Coins (351,1304) \"520 COINS\"", screen);
            Assert.Contains("FacebookAccount/States/UserStateRow(Clone)[0]/PuzzleText (531,1174) \"3\"", screen);
            Assert.Contains("DeviceAccount/Coins (891,1304) \"495 COINS\"", screen);
            Assert.Contains("DeviceAccount/States/UserStateRow(Clone)[0]/PuzzleText (1071,1174) \"2\"", screen);

            // Choosing the account takes its 520 coins and progress 3, and B's token then maps to
            // A's player Id on the server.
            b.Do("click FacebookAccount/SelectButton", "wait 3");
            Assert.False(b.Shows("FacebookAccount/SelectButton"));
            Assert.Equal(520, b.Coins);
            Assert.Equal(3, b.Pref("puzzleProgressEnglish"));
            Assert.Equal((int)first.ServerPlayer(tokenA)["Id"], (int)first.ServerPlayer(b.Token)["Id"]);
        }

        [Fact]
        public void Job17_InviteFriends_SearchFilters_InvitingRecordsAndPaysEveryFive()
        {
            using var device = new Device();
            var game = device.PlayTutorials();
            game.Do("click MenuButton", "wait 1", "click MenuPanel/InviteButton", "wait 3");
            Assert.True(game.Shows("\"Invite 5 friends and win 100 coins!\""));
            Assert.True(game.Shows("FriendItem(Clone)[0]/NameText (621,1504) \"Emma\""));

            // Typing "li" keeps only the names that contain it regardless of case; the regex
            // collects the shown names in screen order.
            game.Do("type SearchField li", "wait 1");
            Assert.True(game.Shows("SearchField/Text (621,1654) \"li\""));
            Assert.Equal(new[] { "Liam", "Elif", "Oliver" }, Regex.Matches(game.Screen(), @"NameText \(\d+,\d+\) ""(\w+)""").Select(m => m.Groups[1].Value));
            // Index 0 of the filtered list is the first match; then a filter that matches nobody
            // leaves no name rows.
            game.Do("click FriendItem(Clone)[0]", "type SearchField zzz", "wait 1");   // Liam, found by the search
            Assert.False(game.Shows("NameText"));
            // Typing with no text clears the filter and brings back the full list.
            game.Do("type SearchField", "wait 1");
            Assert.True(game.Shows("\"Emma\"") && game.Shows("\"Lucas\""));

            // Four more picks together with the one made while filtered make five invites,
            // recorded on the server in the order shown.
            game.Do("click FriendItem(Clone)[0]", "click FriendItem(Clone)[2]",
                "click FriendItem(Clone)[3]", "click FriendItem(Clone)[4]", "click Ready/InviteButton", "wait 8");
            Assert.Contains("AppRequest", game.Log.ToString());
            // One reward of 100 for five invites: 520 + 100 = 620.
            Assert.Equal(620, game.Coins);
            var invited = device.ServerPlayer(game.Token)["Invited"].AsArray().Select(n => (string)n).ToArray();
            Assert.Equal(new[] { "Emma Schneider", "Liam Walker", "Sofia Garcia", "Noah Becker", "Mia Rossi" }, invited);
            Assert.Equal(620, device.Balance(game.Token));

            // Reopening the window leaves out friends already invited, so a name not yet invited
            // now heads the list.
            game.Do("click FBInviteWindow/CloseButton", "wait 1", "click MenuPanel/InviteButton", "wait 3");
            Assert.True(game.Shows("FriendItem(Clone)[0]/NameText (621,1504) \"Lucas\"")); // the invited are left out
            Assert.False(game.Shows("\"Emma\""));

            // 52 of 55 friends picked, scrolling down the list: one request takes 50, and only those count.
            using var many = new Device();
            // The bundled fake account file is copied with its friends replaced by 55 generated
            // ones, and the game is started with that copy.
            var account = JsonNode.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Facebook", "account.json")));
            account["friends"] = new JsonArray(Enumerable.Range(0, 55).Select(i =>
                (JsonNode)new JsonObject { ["id"] = "2000" + i, ["first_name"] = "F" + i, ["name"] = "Friend " + i }).ToArray());
            string file = Path.Combine(many.DataDir, "account.json");
            File.WriteAllText(file, account.ToJsonString());
            many.PlayTutorials();
            game = many.Start(file);
            // This start is on the same day as the tutorial run, so the daily reward is collected
            // first (+20) before opening the invite window.
            game.Do("wait 3", "click CollectButton", "wait 5", "click MenuButton", "wait 1", "click MenuPanel/InviteButton", "wait 3");
            int picked = 0;
            // Each round clicks toggles that are still off, up to the number still needed, and
            // then the loop's step drags the list up to scroll; the 20-round cap ends the loop if
            // 52 are never found.
            for (int round = 0; picked < 52 && round < 20; round++, game.Do("drag 621,700 621,1400", "wait 1"))
                foreach (Match m in Regex.Matches(game.Screen(), @"toggle (FriendItem\(Clone\)\[\d+\]) \(\d+,(\d+)\) off")
                    .Where(r => int.Parse(r.Groups[2].Value) > 620).Take(52 - picked))  // rows clear of the reward text
                {
                    game.Do("click " + m.Groups[1].Value);
                    picked++;
                }
            Assert.Equal(52, picked);
            Assert.DoesNotContain("instead of", game.Log.ToString());
            game.Do("click Ready/InviteButton", "wait 8");
            // The server records only 50 of the 52 picked friends.
            Assert.Equal(50, many.ServerPlayer(game.Token)["Invited"].AsArray().Count);
            // 50 invites make 10 rewards of 100 with none left over, so the stored count goes back
            // to 0 and the coins are 520 + 20 + 1000.
            Assert.Equal(0, game.Pref("fb_invite_count"));
            Assert.Equal(520 + 20 + 10 * 100, game.Coins);
        }

        [Fact]
        public void Job18_AskAFriend_TakesScreenshotUploadsAndSharesToFeed()
        {
            using var device = new Device();
            var game = device.PlayTutorials();
            // Wrong answers are repeated, up to 60 tries, until the ask-a-friend prompt appears;
            // the plain help dialog is cancelled whenever it shows without that prompt.
            for (int k = 0; k < 60 && !game.Shows("Why not ask a friend for help?"); k++)
            {
                game.Do(Wrong);
                if (game.Shows("Need help?") && !game.Shows("Why not ask a friend for help?")) game.Do("click CancelButton", "wait 1");
            }
            game.Do("wait 1");
            Assert.True(game.Shows("ConfirmButton/Label (391,864) \"Ask a friend\""));

            // Confirming captures a 1242x2208 screenshot, uploads it as a share_image record and
            // shares it to the feed.
            game.Do("click ConfirmButton", "wait 5");
            string log = game.Log.ToString();
            Assert.Contains("[BlurOptimized] screenshot 1242x2208", log);
            var record = device.Store()["Records"].AsArray().Single(r => (string)r["Kind"] == "share_image");
            var body = JsonNode.Parse((string)record["Body"]);
            // The upload body names the puzzle as the string "2" together with the language, and
            // the image file lands under the server's images folder.
            Assert.Equal("2", (string)body["puzzle"]);
            Assert.Equal("English", (string)body["lang"]);
            Assert.True(File.Exists(Path.Combine(device.DataDir, "backend", "images", (string)body["image"])));
            Assert.Contains("[Facebook] FeedShare", log);
            // The feed post's picture points at the server's share_image address for the uploaded
            // file.
            Assert.Contains("picture=" + device.Server.Url + "share_image/" + (string)body["image"], log);
            Assert.Contains("Feed Completed succesfully", log);
            Assert.False(game.Shows("Why not ask a friend for help?")); // the dialog closes after the feed
        }

        [Fact]
        public void Job19_Avatar_PickedAvatarStaysAfterRestart()
        {
            using var device = new Device();
            var game = device.PlayTutorials();
            game.Do("click MenuButton", "wait 1", "click UserAvatar", "wait 1");
            // With no choice made yet, avatar 0 is selected.
            Assert.True(game.Shows("toggle AvatarItem(Clone)[0] (281,1494) on"));
            game.Do("click AvatarItem(Clone)[2]", "wait 1", "click AvatarSelection/CloseButton", "wait 1");
            // Choosing item 2 saves Avatar2 as the photo pref.
            Assert.Equal("Avatar2", Pref(game, "photo_url"));

            game = device.Start();
            // On the restart the daily reward is collected before the menu is opened, and the
            // saved avatar is still selected and shown.
            game.Do("wait 3", "click CollectButton", "wait 6", "click MenuButton", "wait 1", "click UserAvatar", "wait 1");
            Assert.True(game.Shows("toggle AvatarItem(Clone)[2] (733,1494) on"));
            Assert.True(game.Shows("toggle AvatarItem(Clone)[0] (281,1494) off"));
            Assert.Equal("Avatar2", Pref(game, "photo_url"));
            Assert.True(game.Shows("image  UserAvatar/Picture (344,1744) 200x200 \"Avatar2\""));

            // The Facebook photo is saved as the server's URL: a new server on the same data keeps that address.
            game.Do("click AvatarSelection/CloseButton", "wait 1", "click FacebookLoginButton", "wait 3",
                "click UserAvatar", "wait 1", "click AvatarItem(Clone)[0]", "wait 1", "click AvatarSelection/CloseButton", "wait 1");
            Assert.StartsWith(device.Server.Url + "graph/", Pref(game, "photo_url"));
            string url = device.Server.Url;
            device.EditStore(store => { });   // the server restarts on its data folder
            Assert.Equal(url, device.Server.Url);
            game = device.Start();
            // The daily reward was claimed earlier the same day, so no collect click comes before
            // the menu this time.
            game.Do("wait 3", "click MenuButton", "wait 1", "click UserAvatar", "wait 1");
            Assert.True(game.Shows("toggle AvatarItem(Clone)[0] (281,1494) on"));
            // The saved photo address is downloaded again from the restarted server and shown as a
            // 128x128 picture.
            Assert.True(game.Shows("image  UserAvatar/Picture (344,1744) 200x200 \"picture 128x128\"")); // the photo downloaded
        }

        [Fact]
        public void Job20_Rating_AsksOncePerNewProgressFrom30_FiveStarsOpenStorePage()
        {
            using var device = new Device();
            // The first start creates the save; progress is then set directly through PlayerPrefs
            // before each later start.
            var game = device.Start();
            game.Do("wait 5");
            game.Call("UnityEngine.PlayerPrefs", "SetInt", "puzzleProgressEnglish", 29);
            game = device.Start();
            game.Wait(2);
            // At progress 29 the rating window does not appear, while at 30 it does, once.
            Assert.False(game.Shows("RateButton"));

            game.Call("UnityEngine.PlayerPrefs", "SetInt", "puzzleProgressEnglish", 30);
            game = device.Start();
            game.Wait(2);
            Assert.True(game.Shows("\"Rate us\""));
            game = device.Start();
            game.Wait(2);
            Assert.False(game.Shows("RateButton")); // same progress: asked once

            game.Call("UnityEngine.PlayerPrefs", "SetInt", "puzzleProgressEnglish", 31);
            game = device.Start();
            game.Do("wait 2", "click ContinueButton", "wait 6", "click Star1");  // the welcome gift's popup is on top
            // Clicking Star1 colours the first two stars gold and leaves the other three grey,
            // read from each star's colour on the screen.
            Assert.Equal(new[] { "1.00,0.80,0.10", "1.00,0.80,0.10", "0.60,0.60,0.60", "0.60,0.60,0.60", "0.60,0.60,0.60" },
                Regex.Matches(game.Screen(), @"button Star\d \(\d+,\d+\) colour ([\d.]+,[\d.]+,[\d.]+),1\.00").Select(m => m.Groups[1].Value));
            // Star4 gives five stars; Rate then sets is_rated to 1 and opens the store page, which
            // the engine loop records in OpenedUrls.
            game.Do("click Star4", "click RateButton", "wait 1");
            Assert.True(game.Shows("Thank you for rating the game."));
            Assert.Equal(1, game.Pref("is_rated"));
            var urls = ((IEnumerable)game.Get("UnityEngine.EngineLoop", "OpenedUrls")).Cast<string>();
            Assert.Contains("https://play.google.com/store/apps/details?id=com.nornevo.wordcraft2", urls);

            game.Call("UnityEngine.PlayerPrefs", "SetInt", "puzzleProgressEnglish", 32);
            game = device.Start();
            game.Wait(2);
            // Once is_rated is set, higher progress does not bring the window back.
            Assert.False(game.Shows("RateButton")); // rated: never again
        }

        [Fact]
        public void Job21_Offline_StoreShowsConnectionDialog_SignInRetries_CoinsAndProgressSyncLater()
        {
            using var device = new Device();
            var game = device.PlayTutorials();
            string token = game.Token;
            // With the network off, the store cannot load and shows the connection dialog instead.
            game.Do("network off", "wait 5", "click MenuButton", "wait 1", "click StoreButton", "wait 1");
            Assert.True(game.Shows("\"Connection problem\""));
            game.Do("click CancelButton", "wait 1", "click CloseMenuPanel", "wait 1",
                "click Board/LetterHintButton", "wait 1", Lion, "wait 10");
            Assert.Equal(495, game.Coins);
            Assert.Equal(3, game.Pref("puzzleProgressEnglish"));
            Assert.Equal(520, device.Balance(token)); // nothing reaches the server
            // The number of sign-ins logged so far is saved so the reconnect can be seen as at
            // least one more.
            int signIns = CountOf(game.Log.ToString(), "Authenticated");

            game.Do("network on", "wait 10");
            Assert.True(CountOf(game.Log.ToString(), "Authenticated") > signIns); // signed in again
            // After signing in again, the queued hint cost reaches the server, bringing it to 495.
            Assert.Equal(495, device.Balance(token));
            Assert.Equal(495, game.Coins);
            Assert.Equal(3, game.Pref("puzzleProgressEnglish"));
        }

        /// <summary>
        /// The length lost by removing every match, divided by the pattern length, counts
        /// non-overlapping matches; for example, "abab" with "ab" gives (4 − 0) / 2 = 2. The
        /// pattern must not be empty, because string.Replace rejects an empty old value.
        /// </summary>
        static int CountOf(string s, string what) => (s.Length - s.Replace(what, "").Length) / what.Length;

        [Fact]
        public void Job22_PendingTransactionsAndWheelLayout_SurviveOfflineRestart()
        {
            using var device = new Device();
            var game = device.PlayTutorials();
            string token = game.Token;
            // The hint is bought offline, so its −25 transaction stays queued in the save.
            game.Do("network off", "click Board/LetterHintButton", "wait 3");

            // The game restarts without going to the menu, the network is cut again at once, and
            // the main menu can take up to 30 seconds to appear.
            game = device.Start(toMenu: false);
            game.Do("network off");
            game.WaitFor(() => game.Shows("MainMenu/PlayButton"), 30);
            game.Do("wait 3");
            // The single queued entry survived the restart and is still the letter transaction;
            // the server still holds 520.
            Assert.Contains("\"reason\":\"letter\"", (string)Pending(game).Cast<object>().Single());
            Assert.Equal(495, game.Coins);
            Assert.Equal(520, device.Balance(token));

            game.Do("click MenuButton", "wait 1", "click MenuPanel/SpinButton", "wait 1");
            string screen = game.Screen();
            // The wheel shows the layout fetched from the server earlier and saved, even though
            // the game is offline.
            Assert.Contains("WheelPart(Clone)[0]/ValueText (775,1467) \"x10\"", screen); // the server's layout, saved
            Assert.Contains("WheelPart(Clone)[7]/ValueText (579,1514) \"x200\"", screen);

            // On reconnecting, the saved queue is sent, the server reaches 495 and the list
            // empties.
            game.Do("network on", "wait 10");
            Assert.Equal(495, device.Balance(token));
            Assert.Empty(Pending(game));
        }
    }
}
