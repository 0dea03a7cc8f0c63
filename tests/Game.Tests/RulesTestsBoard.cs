// Rule tests that need the running game: board, hints, progress, wheel, configuration, transactions, save file
// and the recycled lists, driven through typed commands and observed (or, where no command reaches, set up)
// by reflection.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Xunit;

namespace Game.Tests
{
    public class RulesTestsBoard
    {
        /// <summary>
        /// Includes non-public instance members but no statics; static game state is reached
        /// through the session's Get and Set.
        /// </summary>
        const BindingFlags All = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;

        /// <summary>
        /// Walks from the runtime type up through its base types. DeclaredOnly at each level is
        /// needed because private members of a base class are not returned when looking up from a
        /// derived type. A field is tried before a property of the same name, and if neither exists
        /// anywhere a MissingMemberException names the type.
        /// </summary>
        static object F(object o, string name)
        {
            for (Type t = o.GetType(); t != null; t = t.BaseType)
            {
                var f = t.GetField(name, All | BindingFlags.DeclaredOnly);
                if (f != null) return f.GetValue(o);
                var p = t.GetProperty(name, All | BindingFlags.DeclaredOnly);
                if (p != null) return p.GetValue(o);
            }
            throw new MissingMemberException(o.GetType().Name, name);
        }

        /// <summary>
        /// Looks only on the runtime type, without F's base-type walk, and sets fields only.
        /// </summary>
        static void SetF(object o, string name, object v) => o.GetType().GetField(name, All).SetValue(o, v);
        /// <summary>
        /// Looks the method up by name alone, so an overloaded name would raise
        /// AmbiguousMatchException.
        /// </summary>
        static object Call(object o, string name, params object[] a) => o.GetType().GetMethod(name, All).Invoke(o, a);
        /// <summary>
        /// The component type lives in the game's load context and is known here only by name. So
        /// the generic GetComponent is closed over the resolved type and invoked by reflection.
        /// </summary>
        static object Comp(object go, string type, GameSession g) =>
            go.GetType().GetMethods().First(m => m.Name == "GetComponent" && m.IsGenericMethod).MakeGenericMethod(g.T(type)).Invoke(go, null);

        // First level's puzzle k on a device past the tutorials (see Menu).
        static GameSession Board(Device d, int k, int progress = 5)
        {
            var g = Menu(d, progress);
            // The clone indexes are zero-based; the wait lets the board build before the first
            // drag.
            g.Do("click MainMenu/PlayButton", "click LevelItem(Clone)[0]", "click PuzzleItem(Clone)[" + k + "]", "wait 2");
            return g;
        }

        // The main screen of a device past the tutorials (the preferences they leave, then a restart), the
        // welcome gift and the daily reward taken and synced (90 coins).
        static GameSession Menu(Device d, int progress = 0)
        {
            var g = d.Start();
            // Preferences are written only once the continue button shows, then take effect after
            // the restart below.
            g.WaitFor(() => g.Shows("ContinueButton"), 10);
            g.Call("UnityEngine.PlayerPrefs", "SetInt", "tutorial2", 1);
            // The progress argument is written as the English puzzle progress; Board passes 5
            // unless told otherwise.
            g.Call("UnityEngine.PlayerPrefs", "SetInt", "puzzleProgressEnglish", progress);
            g.Do("click ContinueButton", "wait 6");
            g = d.Start();
            g.WaitFor(() => g.Shows("CollectButton"), 10);
            g.Do("click CollectButton", "wait 6");
            return g;
        }

        static object BoardI(GameSession g) => g.Get("Board", "instance");
        /// <summary>
        /// Entries of blankWords are game objects, so the BlankWord component is fetched from the
        /// entry.
        /// </summary>
        static object Word(GameSession g, int i) => Comp(((IList)F(BoardI(g), "blankWords"))[i], "BlankWord", g);
        /// <summary>
        /// Matches the screen dump's format: for example At("328,974", "G") gives (328,974) "G".
        /// </summary>
        static string At(string pos, string text) => "(" + pos + ") \"" + text + "\"";

        [Fact]
        public void Board_RightWordDropsTheLettersAbove_UndoRestoresTheLayout()
        {
            using var device = new Device();
            var game = Board(device, 1);   // G O / P U: words GO, UP
            // The drag runs from U to P, and the word is read in selection order as "UP".
            game.Do("drag 914,974 328,974");
            Assert.Contains("UserWordText (621,1904) \"UP\"", game.Screen());
            // Waits for the found word's letters to leave and the letters above to fall.
            game.Wait(4);
            string s = game.Screen();
            Assert.Contains(At("328,974", "G"), s);   // G and O fell into the emptied bottom row
            Assert.Contains(At("914,974", "O"), s);
            Assert.DoesNotContain("(328,1560)", s);
            // The found word's first letter shows in the second blank word.
            Assert.Contains("BlankWord(Clone)[1]/BlankLetter(Clone)[0]/LetterText (820,444) \"U\"", s);
            Assert.Equal(1, (int)F(BoardI(game), "noOfWordsFound"));

            game.Do("click UndoButton", "wait 3");
            s = game.Screen();
            // The undo puts all four letters back in their starting cells.
            foreach (var (pos, ch) in new[] { ("328,1560", "G"), ("914,1560", "O"), ("328,974", "P"), ("914,974", "U") })
                Assert.Contains(At(pos, ch), s);
            Assert.DoesNotContain("BlankLetter(Clone)[0]/LetterText", s);
            // With nothing left to undo, the button turns non-interactable.
            Assert.Contains("UndoButton (471,104) not-interactable", s);
            Assert.False((bool)F(Word(game, 1), "isWordGuessed"));

            // The restored letters play again: GO on the top row is found.
            game.Do("drag 328,1560 914,1560").Wait(4);
            Assert.True((bool)F(Word(game, 0), "isWordGuessed"));
            Assert.Contains("BlankWord(Clone)[0]/BlankLetter(Clone)[1]/LetterText", game.Screen());
        }

        [Fact]
        public void Board_WrongWordIsCountedAndCleared_DraggingBackDeselectsTheLastLetter()
        {
            using var device = new Device();
            var game = Board(device, 1);
            game.Do("drag 328,1560 328,974");   // GP
            object b = BoardI(game);
            // A wrong word counts one error, finds nothing and empties the typed word once
            // released.
            Assert.Equal((1, 0, 0), ((int)F(b, "errorCount"), (int)F(b, "noOfWordsFound"), ((IList)F(b, "userWord")).Count));
            // No letter in the grid stays selected after the wrong word.
            foreach (IList col in (IList)F(b, "letters2D"))
                foreach (object go in col) Assert.False((bool)F(Comp(go, "Letter", game), "isSelected"));

            game.Wait(2.5f);
            game.Do("drag 328,1560 914,1560 328,1560 914,974");   // G, O, back onto G (drops O), U
            Assert.Contains("UserWordText (621,1904) \"GU\"", game.Screen());
            // "GU" is wrong too, so the count reaches 2.
            Assert.Equal(2, (int)F(b, "errorCount"));
        }

        [Fact]
        public void Hints_LetterGoesToTheLeastHintedWord_CategoryToTheFirstHidden_StoreWhenUnder25()
        {
            using var device = new Device();
            var game = Board(device, 1);
            int coins = game.Coins;
            // Menu left 90 coins, and the board entry leaves the balance in this range.
            Assert.True(coins >= 75 && coins < 100, "coins " + coins);
            object save = F(game.Get("GameManager", "instance"), "saveData");
            // Hints and categories are kept per language, keyed per puzzle; the entry read below
            // is key 1.
            IDictionary hints = (IDictionary)F(save, "hintsDictEnglish"), cats = (IDictionary)F(save, "categoriesDictEnglish");

            // With no hints yet, the first letter hint goes to word 0.
            game.Do("click Board/LetterHintButton", "wait 1");
            Assert.Contains("BlankWord(Clone)[0]/BlankLetter(Clone)[0]/HintLetterText", game.Screen());
            // Word 0 now has more hints than word 1, so the second one goes to word 1.
            game.Do("click Board/LetterHintButton", "wait 1");   // word 0 has one hint now, word 1 none
            Assert.Contains("BlankWord(Clone)[1]/BlankLetter(Clone)[0]/HintLetterText", game.Screen());
            Assert.Equal(new[] { 1, 1 }, (int[])hints[1]);
            // Two letter hints cost 50 coins in all, 25 each.
            Assert.Equal(coins - 50, game.Coins);

            game.Do("click Board/CategoryHintButton", "wait 1");
            Assert.Contains("\"Verb\"", game.Screen());
            Assert.DoesNotContain("\"Direction\"", game.Screen());
            // The category hint reveals the first word whose category is still hidden and costs 25
            // more.
            Assert.Equal(new[] { true, false }, (bool[])cats[1]);
            Assert.Equal(coins - 75, game.Coins);

            object store = F(game.Get("StoreWindow", "instance"), "IAPPanel");
            Assert.False((bool)F(store, "activeSelf"));
            // The balance is now coins - 75; with coins in 75..99 that leaves 0..24, under the 25
            // a hint needs.
            game.Do("click Board/CategoryHintButton", "wait 1");   // under 25 coins: the store instead
            Assert.True((bool)F(store, "activeSelf"));
            // When the store opens instead, no coins are taken and no hint is recorded.
            Assert.Equal(coins - 75, game.Coins);
            Assert.Equal(new[] { true, false }, (bool[])cats[1]);
            Assert.Equal(new[] { 1, 1 }, (int[])hints[1]);
        }

        [Fact]
        public void PuzzleComplete_ProgressAdvancesOnlyWhenTheFrontierPuzzleIsSolved()
        {
            using var device = new Device();
            var game = Board(device, 1, progress: 2);   // puzzle 2 (GO, UP) was solved before; puzzle 3 is next
            string States() => (string)game.Call("UnityEngine.PlayerPrefs", "GetString", "login_state", "");
            // Solves puzzle 2 again: GO on the top row, then UP on the bottom.
            game.Do("drag 328,1560 914,1560").Wait(4);
            game.Do("drag 914,974 328,974");
            game.WaitFor(() => game.Shows("GamePuzzleText (721,2098) \"Puzzle 3\""), 15);
            // Re-solving a puzzle behind the frontier leaves the saved progress at 2.
            Assert.Equal(2, game.Pref("puzzleProgressEnglish"));
            Assert.DoesNotContain("\"puzzle\":\"1\"", States());

            game.Wait(2);
            // The path runs top-left, bottom-left, bottom-right, top-right, through all four
            // cells.
            game.Do("drag 328,1560 328,974 914,974 914,1560");   // LION, the frontier puzzle
            game.WaitFor(() => game.Pref("puzzleProgressEnglish") == 3, 10);
            // After progress reaches 3, the saved state holds level "0" and puzzle "2" for
            // English.
            Assert.Contains("{\"level\":\"0\",\"puzzle\":\"2\",\"lang\":\"English\"}", States());
        }

        /// <summary>
        /// Builds a list of the game's own LoginConfiguration type from name/value pairs, all in
        /// group "B". An odd-length argument list runs past the array on its last value.
        /// </summary>
        static IList Configs(GameSession g, params string[] nameValue)
        {
            Type t = g.T("LoginConfiguration");
            var list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(t));
            for (int i = 0; i < nameValue.Length; i += 2)
            {
                object c = Activator.CreateInstance(t);
                SetF(c, "name", nameValue[i]); SetF(c, "value", nameValue[i + 1]); SetF(c, "group", "B");
                list.Add(c);
            }
            return list;
        }

        [Fact]
        public void ServerConfiguration_StreakWheelInviteInEitherOrderAndVideoStrings()
        {
            using var device = new Device();
            var game = device.Start();
            // Waits for the starting balance of 50 before changing the configuration.
            game.WaitFor(() => game.Coins == 50, 10);
            // Values are comma-separated entries. Streak and invite entries are name-value and
            // wheel entries name-value-percentage. The unrelated "unknown" name is also passed in.
            game.Call("BestHTTPScript", "InitUserConfig", Configs(game, "login_streak", "coin-5,hint-2", "unknown", "x",
                "spin_wheel", "coin-10-40,pass-0-0,spin-0-60", "fb_invite", "coin-100,friend-3", "watch_video", "coin-35"));
            Assert.Equal(new[] { "coin", "hint" }, (string[])game.Get("User", "login_streak_name"));
            Assert.Equal(new[] { 5, 2 }, (int[])game.Get("User", "login_streak_value"));
            Assert.Equal(("B", "B"), ((string)game.Get("User", "login_streak_group"), (string)game.Get("User", "spin_wheel_group")));
            Assert.Equal(new[] { "coin", "pass", "spin" }, (string[])game.Get("User", "spin_wheel_slot_name"));
            Assert.Equal(new[] { 10, 0, 0 }, (int[])game.Get("User", "spin_wheel_slot_value"));
            Assert.Equal(new[] { 40, 0, 60 }, (int[])game.Get("User", "spin_wheel_slot_percentage"));
            object save = F(game.Get("GameManager", "instance"), "saveData");
            // The wheel configuration is also copied into the save data.
            Assert.Equal(new[] { 40, 0, 60 }, (int[])F(save, "spin_wheel_slot_percentage"));
            Assert.Equal(new[] { "coin", "pass", "spin" }, (string[])F(save, "spin_wheel_slot_name"));
            // "coin" gives the invite reward and "friend" its condition; the video reward comes
            // from "coin-35".
            Assert.Equal((100, 3, 35), ((int)game.Get("User", "fb_invite_reward"), (int)game.Get("User", "fb_invite_condition"), (int)game.Get("User", "watch_video_reward")));

            // The invite entries are matched by name, so the reversed order gives the same
            // mapping.
            game.Call("BestHTTPScript", "InitUserConfig", Configs(game, "fb_invite", "friend-4,coin-150"));
            Assert.Equal((150, 4), ((int)game.Get("User", "fb_invite_reward"), (int)game.Get("User", "fb_invite_condition")));
        }

        [Fact]
        public void SpinWheel_StopsOnTheSlotTheCumulativeWeightsPickAndPaysIt()
        {
            using var device = new Device();
            var game = Menu(device);
            // The weights 3, 3, 0 and 94 add up to 100.
            game.Call("BestHTTPScript", "InitUserConfig", Configs(game, "spin_wheel", "coin-10-3,coin-25-3,pass-0-0,coin-70-94"));
            game.Set("User", "spinChance", 1);   // a free spin, as a won SPIN slot gives
            // The long wait lets the wheel come to rest and pay out.
            game.Do("click MenuButton", "click MenuPanel/SpinButton", "wait 1", "click SpinWheelPanel/SpinButton", "wait 12");
            object wheel = game.Get("SpinWheel", "instance");
            float roll = (float)F(wheel, "randomPercentage");
            int[] weights = { 3, 3, 0, 94 }, pays = { 10, 25, 0, 70 };
            int slot = 0;
            // Walks the cumulative weights until the roll no longer exceeds the sum. For a roll of
            // 50: 50 > 3 moves to slot 1 (sum 6), 50 > 6 to slot 2 (still 6), 50 > 6 to slot 3
            // (sum 100), and the walk stops there. A roll of exactly 3 stays on slot 0, and the
            // zero-weight slot can never be chosen.
            for (float sum = weights[0]; roll > sum; sum += weights[++slot]) { }
            Assert.Equal(slot, (int)F(wheel, "pickedSlot"));
            Assert.Contains(pays[slot] + " coins", (string)F(F(wheel, "spinText"), "text"));
            // 90 coins from Menu plus the slot's pay.
            game.WaitFor(() => game.Coins == 90 + pays[slot], 10);
            Assert.Equal(0, (int)game.Get("User", "spinChance"));
        }

        [Fact]
        public void Transactions_QueuedWithBalanceAndProgress_SyncClearsOnSuccess_KeepsOnFailure()
        {
            using var device = new Device();
            var game = device.Start();
            object save = F(game.Get("GameManager", "instance"), "saveData");
            // This is the live queue in the save data, so later checks see it change.
            var queue = (IList<string>)F(save, "transactionData");
            // Waits for the start-up gift to be synced and the queue to empty.
            game.WaitFor(() => queue.Count == 0 && game.Coins == 50, 10);
            string token = (string)game.Call("UnityEngine.PlayerPrefs", "GetString", "device_token", "");
            game.Call("UnityEngine.PlayerPrefs", "SetInt", "puzzleProgressEnglish", 23);
            // Resolves the nested enum by name inside the game's load context.
            object Reason(string n) => Enum.Parse(game.T("User+TransactionType"), n);

            game.Call("User", "AddTransactionData", Reason("SPIN_SPENT"), "coin", -20);
            // The balance changes at once, both in memory and in the saved preference: 50 - 20 =
            // 30.
            Assert.Equal((30, 30), (game.Coins, game.Pref("coins")));
            var e = System.Text.Json.Nodes.JsonNode.Parse(Assert.Single(queue));
            // The queued JSON carries the lower-cased reason, the new balance and the position
            // derived from progress 23.
            Assert.Equal(("spin_spent", "coin", -20, 30, 3, 4, "English"), ((string)e["reason"], (string)e["name"], (int)e["amount"],
                (int)e["resource"], (int)e["level"], (int)e["puzzle"], (string)e["lang"]));
            game.WaitFor(() => queue.Count == 0, 10);
            // A successful sync empties the queue, and the server holds the same 30.
            Assert.Equal(30, device.Balance(token));

            string secret = (string)game.Get("User", "device_secret");
            game.Set("User", "device_secret", "not-the-secret");   // the server refuses the next sync
            game.Call("User", "AddTransactionData", Reason("LETTER"), "coin", -25);
            game.Wait(6);
            Assert.Contains("Sync error!", game.Log.ToString());
            Assert.Single(queue);
            // The failed sync keeps the entry: the local balance is 30 - 25 = 5 while the server
            // still holds 30.
            Assert.Equal((5, 30), (game.Coins, device.Balance(token)));

            game.Set("User", "device_secret", secret);   // the next round sends the kept entry
            game.WaitFor(() => queue.Count == 0, 10);
            Assert.Equal((5, 5), (game.Coins, device.Balance(token)));
        }

        [Fact]
        public void SaveFile_RoundTripsEverySaveDataField_BadOrMissingFileLoadsNothing()
        {
            using var device = new Device();
            var game = device.Start();
            object gm = game.Get("GameManager", "instance"), save = F(gm, "saveData");
            ((IDictionary)F(save, "hintsDictGerman"))[12] = new[] { 1, 2 };
            ((IDictionary)F(save, "categoriesDictTurkish"))[3] = new[] { true, false };
            ((IList<string>)F(save, "transactionData")).Add("{\"amount\":5}");
            SetF(save, "spin_wheel_slot_name", new[] { "coin", "pass" });
            SetF(save, "spin_wheel_slot_value", new[] { 10, 0 });
            SetF(save, "spin_wheel_slot_percentage", new[] { 60, 40 });
            Assert.True((bool)game.Call("SaveLoad", "saveGameState"));

            object blank = Activator.CreateInstance(game.T("SaveData"));
            // A blank instance is swapped in, so the load must replace it with a new object.
            SetF(gm, "saveData", blank);
            Assert.True((bool)game.Call("SaveLoad", "loadGameState"));
            object back = F(gm, "saveData");
            Assert.NotSame(blank, back);
            Assert.Equal(new[] { 1, 2 }, (int[])((IDictionary)F(back, "hintsDictGerman"))[12]);
            Assert.Equal(new[] { true, false }, (bool[])((IDictionary)F(back, "categoriesDictTurkish"))[3]);
            Assert.Contains("{\"amount\":5}", (IList<string>)F(back, "transactionData"));
            Assert.Equal(new[] { "coin", "pass" }, (string[])F(back, "spin_wheel_slot_name"));
            // Values and percentages are concatenated to compare both arrays in one assertion.
            Assert.Equal(new[] { 10, 0, 60, 40 }, ((int[])F(back, "spin_wheel_slot_value")).Concat((int[])F(back, "spin_wheel_slot_percentage")));

            string file = System.IO.Path.Combine(device.DataDir, "game", "wordcraft_savefile.dat");
            // The save file is overwritten with text that cannot be read as save data.
            System.IO.File.WriteAllText(file, "not a save file");
            SetF(gm, "saveData", blank);
            Assert.False((bool)game.Call("SaveLoad", "loadGameState"));
            // A failed load returns false and leaves the current save data in place.
            Assert.Same(blank, F(gm, "saveData"));
            Assert.True((bool)game.Call("SaveLoad", "removeGameState"));
            Assert.False(System.IO.File.Exists(file));
            // With the file deleted, loading also returns false.
            Assert.False((bool)game.Call("SaveLoad", "loadGameState"));
        }

        [Fact]
        public void LevelList_RecyclesTheSameItemsWhenScrolledDownAndBackUp()
        {
            using var device = new Device();
            var game = Menu(device, 15);
            game.Do("click MainMenu/PlayButton", "wait 1");
            object list = F(game.Get("GameManager", "instance"), "levelItemList");
            // These are the pooled item objects the list reuses; they are kept to compare after
            // scrolling.
            var items = ((IList)Call(list, "getAllItems")).Cast<object>().ToList();
            // The pool is far smaller than the 90 levels.
            Assert.InRange(items.Count, 4, 20);
            // Counts every live level-item clone in the engine, pooled or not.
            int Clones() => ((IEnumerable)game.Call("UnityEngine.EngineLoop", "AllObjects")).Cast<object>().Count(o => (string)F(o, "name") == "LevelItem(Clone)");
            int clones = Clones();
            // Levels is a static property, called here through its getter method.
            var levels = (IList)game.Call("PuzzleDB", "get_Levels");
            List<int> Shown()
            {
                var r = new List<int>();
                foreach (object go in items.Where(i => (bool)F(i, "activeSelf")))
                {
                    object li = Comp(go, "LevelItem", game);
                    int no = (int)F(li, "levelNo");
                    // Each visible item's text must match the name of the level it shows.
                    Assert.Equal((string)F(levels[no], "levelName"), (string)F(F(li, "levelText"), "text"));
                    r.Add(no);
                }
                return r;
            }
            void Scroll(float by)
            {
                object content = F(list, "content");
                // Each step is a quarter of an item's height, signed by direction, and one frame
                // runs after every step. Scroll(20) therefore takes 80 steps and moves 20 item
                // heights.
                float step = (float)F(F(list, "fixedItemSize"), "y") / 4 * Math.Sign(by);
                for (int i = 0; i < Math.Abs(by) * 4; i++)
                {
                    object p = F(content, "localPosition");
                    // The position is a value type in the game's context, so a new one is built by
                    // reflection and assigned back through the property.
                    var v = Activator.CreateInstance(p.GetType(), (float)F(p, "x"), (float)F(p, "y") + step, (float)F(p, "z"));
                    content.GetType().GetProperty("localPosition").SetValue(content, v);
                    game.Call("UnityEngine.EngineLoop", "RunFrame");
                }
            }
            Assert.Contains(0, Shown());
            Scroll(20);   // twenty rows down: forty levels further
            List<int> down = Shown();
            Assert.True(down.Min() >= 30 && down.Max() < 90, string.Join(",", down));
            // The same item objects, in the same order, serve the lower rows.
            Assert.Equal(items, ((IList)Call(list, "getAllItems")).Cast<object>());
            Scroll(-20);
            Assert.Contains(0, Shown());
            // Scrolling back up creates no new clones.
            Assert.Equal(clones, Clones());
            Assert.Equal(items.Count, ((IList)Call(list, "getAllItems")).Count);
        }
    }
}
