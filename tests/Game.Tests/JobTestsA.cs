// Job tests for jobs 2 to 11 (job 1 is in StartTests): each drives the game through typed commands and
// observes the screen, the log, PlayerPrefs, game statics and the backend's store.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Each test builds its own Device, with a fresh temporary data folder and backend, and the
    /// using declaration disposes the session and the server when the test ends. Assertions read
    /// the text dump from Screen(), where a line holds a kind, an object path, a position and a
    /// quoted text, and a button line adds interactable or not-interactable. Exact coordinates in
    /// those lines tie the tests to the current layout.
    /// </summary>
    public class JobTestsA
    {
        // The first level's puzzles 3 to 10.
        static readonly string[] LevelOneRest = { "LION", "BEAR", "HI OX", "WOLF", "DUCK", "WE DO", "FROG", "GOAT" };

        // Drags over the board's letters that spell the word (on a 2x2 board every letter neighbours the others).
        static void Spell(GameSession game, string word)
        {
            // Only the four board cells match: x is 328 or 914 and y is 974 or 1560. The "[n]"
            // index is optional, so a clone path without an index also matches. Group 2 and group
            // 3 give the cell as "x,y", and group 4 gives its single letter. A letter already
            // taken off the board has no text line, so it is not offered.
            var free = Regex.Matches(game.Screen(), @"Letter\(Clone\)(\[\d+\])?/Text \((328|914),(974|1560)\) ""(.)""")
                .Select(m => (pos: m.Groups[2].Value + "," + m.Groups[3].Value, ch: m.Groups[4].Value)).ToList();
            var path = new List<string>();
            foreach (char c in word)
            {
                // First throws when no free cell shows the letter, which fails the test. Removing
                // the cell once it is used makes a repeated letter take a second cell.
                var hit = free.First(f => f.ch == c.ToString());
                free.Remove(hit);
                path.Add(hit.pos);
            }
            // One drag command passes through all the cells in order. For example, GO on a board
            // with G at 328,1560 and O at 914,1560 sends "drag 328,1560 914,1560".
            game.Do("drag " + string.Join(" ", path));
        }

        // Spells a puzzle's words, then waits through the completion screen.
        static void Solve(GameSession game, string words)
        {
            // Words are separated by single spaces, so "HI OX" spells HI and then OX. Each word
            // gets 2 game seconds to fly to its slot, and the extra 4 seconds cover the completion
            // screen.
            foreach (string w in words.Split(' ')) { Spell(game, w); game.Wait(2); }
            game.Wait(4);
        }

        /// <summary>
        /// The result is dynamic, so a member such as GetComponent or progressBar binds at run time
        /// to the game's own types, which live in the session's load context.
        /// </summary>
        static dynamic Find(GameSession game, string path) => game.Call("UnityEngine.EngineLoop", "Find", path);
        static dynamic Comp(GameSession game, string path, string type) => Find(game, path).GetComponent(game.T(type));
        /// <summary>
        /// Reads an instance field even when it is private, as Board's errorCount is read.
        /// </summary>
        static object Field(object o, string name) =>
            o.GetType().GetField(name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic).GetValue(o);
        /// <summary>
        /// Counts non-overlapping literal occurrences, because the part is escaped before it
        /// becomes a pattern.
        /// </summary>
        static int Count(string s, string part) => Regex.Matches(s, Regex.Escape(part)).Count;

        /// <summary>
        /// Reads store.json as it stands on disk at the moment of the call. Posts the game has not
        /// yet sent are missing, so callers wait a few game seconds before reading.
        /// </summary>
        static List<string> Records(Device device, string kind) =>
            device.Store()["Records"].AsArray()
                .Where(r => (string)r["Kind"] == kind).Select(r => (string)r["Body"]).ToList();

        // The path of the list item whose text child shows the text, e.g. "LevelItem(Clone)[3]".
        static string ItemShowing(GameSession game, string text) =>
            Regex.Match(game.Screen(), @"text   (\S+)/\w+ \(\d+,\d+\) """ + Regex.Escape(text) + @"""").Groups[1].Value;

        [Fact]
        public void Job02_LevelListShowsDoneOpenAndLockedLevels_PuzzleListChecksDoneOnes_BackReturns()
        {
            using var device = new Device();
            // PlayTutorials leaves the game on level 1, puzzle 3, with 520 coins, so the loop
            // below solves the level's remaining eight puzzles.
            var game = device.PlayTutorials();
            foreach (string p in LevelOneRest) Solve(game, p);
            game.Wait(6);
            // NextLevelButton opens level 2, puzzle 1. Escape and then ConfirmButton leave that
            // puzzle for level 2's puzzle list.
            game.Do("click NextLevelButton", "wait 10", "key Escape", "wait 1", "click ConfirmButton", "wait 1");
            Assert.Contains("PuzzleSelect/Title", game.Screen());
            game.Do("click BackButton", "wait 1");

            string s = game.Screen();
            Assert.Contains("LevelSelect/Title", s);
            // The argument 0 selects the level list, which holds 90 levels.
            Assert.Equal(90, (int)((dynamic)game.Get("GameManager", "instance")).getListItemCount(0));
            Assert.Contains("LevelItem(Clone)[0] (276,1446) interactable", s);     // Fire: done
            Assert.Contains("LevelItem(Clone)[1] (866,1446) interactable", s);     // Stone Tools: open
            Assert.Contains("LevelItem(Clone)[2] (276,730) not-interactable", s);  // Spear: locked
            // A finished level's progress bar counts all 10 of its puzzles; the open but unplayed
            // level counts 0.
            Assert.Equal(10, (int)Comp(game, "LevelItem(Clone)[0]", "LevelItem").progressBar.Puzzle);
            Assert.Equal(0, (int)Comp(game, "LevelItem(Clone)[1]", "LevelItem").progressBar.Puzzle);

            // Dragging up scrolls the list (its rows are reused, so items are found by their names) to
            // later, locked levels; dragging down brings the first ones back.
            for (int i = 0; i < 3; i++) game.Do("drag 621,400 621,1100 621,1800");
            // Three upward drags move rows away from the names they showed at first, so the item
            // is looked up by the text it now shows. Boat's row is locked.
            Assert.Contains(ItemShowing(game, "Boat") + " (276,1348) not-interactable", game.Screen());  // level 13
            for (int i = 0; i < 3; i++) game.Do("drag 621,1800 621,1100 621,400");
            Assert.Contains(ItemShowing(game, "Stone Tools") + " (866,1446) interactable", game.Screen());

            game.Do("click " + ItemShowing(game, "Fire"), "wait 1");
            // Opening the finished level Fire gives its 10 puzzles in the same list slot 0.
            Assert.Equal(10, (int)((dynamic)game.Get("GameManager", "instance")).getListItemCount(0));
            s = game.Screen();
            for (int k = 0; k < 6; k++) Assert.Contains($"image  PuzzleItem(Clone)[{k}]/Check ", s);   // the ones on the screen
            game.Do("drag 621,300 621,1000 621,1500");  // puzzles 7 to 10 come up from below the screen's edge
            // Puzzle 9 opens because every puzzle of a finished level is playable.
            game.Do("click " + ItemShowing(game, "Puzzle 9"), "wait 3");
            Assert.Contains("GamePuzzleText (721,2098) \"Puzzle 9\"", game.Screen());
            game.Do("key Escape", "wait 1", "click ConfirmButton", "wait 1");

            game.Do("click BackButton", "wait 1");
            game.Do("click " + ItemShowing(game, "Stone Tools"), "wait 1");
            s = game.Screen();
            // In level 2 only the first puzzle, DEER, is open, and none of its puzzles is checked
            // yet.
            Assert.Contains("PuzzleItem(Clone)[0] (274,1530) interactable", s);
            Assert.Contains("PuzzleItem(Clone)[1] (866,1530) not-interactable", s);
            Assert.DoesNotContain("/Check ", s);
            // The first letter shown is R, not D, so the item's letters do not appear in the
            // word's order.
            Assert.Contains("PuzzleItem(Clone)[0]/Letters/PuzzleLetter(Clone)[0] (138,1672) \"R\"", s);  // DEER's letters

            game.Do("click BackButton", "wait 1", "click BackButton", "wait 1");
            Assert.Contains("MainMenu/PlayButton", game.Screen());
            Assert.DoesNotContain("LevelSelect/Title", game.Screen());
        }

        [Fact]
        public void Job03_WordsFlyToSlotsAndLettersFall_WrongWordsAskForHelp_PuzzlesSaveAndPost_LevelPaysCoins()
        {
            using var device = new Device();
            // The tutorials end on puzzle 3, whose single word is LION.
            var game = device.PlayTutorials();
            Spell(game, "LION");
            game.Wait(1);
            string s = game.Screen();
            // The found word's letters land in the blank slots 198 pixels apart, starting at x
            // 325.
            Assert.Contains("BlankLetter(Clone)[0]/LetterText (325,444) \"L\"", s);
            Assert.Contains("BlankLetter(Clone)[1]/LetterText (523,444) \"I\"", s);
            game.WaitFor(() => game.Shows("GzText"), 3);
            // Three puzzles are done: the tutorial's two and LION.
            Assert.Equal(3, game.Pref("puzzleProgressEnglish"));
            game.Wait(5);
            Assert.Contains("GamePuzzleText (721,2098) \"Puzzle 4\"", game.Screen());

            foreach (string p in new[] { "BEAR", "HI OX", "WOLF", "DUCK" }) Solve(game, p);
            Assert.Contains("Letter(Clone)[0]/Text (328,1560) \"D\"", game.Screen());
            // The loop runs for i from 1 to 19, so it makes 19 wrong drags, one short of the help
            // dialog.
            for (int i = 1; i < 20; i++) game.Do("drag 328,1560 914,1560");  // "DE": not a word
            Assert.Equal(19, (int)Field(game.Get("Board", "instance"), "errorCount"));
            game.Wait(1);
            Assert.DoesNotContain("Need help?", game.Screen());
            // The 20th wrong word is the one that opens the "Need help?" dialog.
            game.Do("drag 328,1560 914,1560", "wait 1");
            Assert.Contains("MessageDialog/Title (621,1354) \"Need help?\"", game.Screen());
            game.Do("click CancelButton", "wait 1");

            Spell(game, "WE");
            game.Wait(2);
            s = game.Screen();
            // Removing WE's letters lets D, which stood at 328,1560, drop into the cell at
            // 328,974.
            Assert.Contains("Letter(Clone)[0]/Text (328,974) \"D\"", s);  // D fell into W's cell
            Assert.Contains("BlankWord(Clone)[0]/BlankLetter(Clone)[1]/LetterText (424,444) \"E\"", s);
            game.Wait(1);
            Solve(game, "DO");
            Solve(game, "FROG");
            Solve(game, "GOAT");
            game.Wait(6);
            Assert.Contains("LevelCompletedText (621,804) \"Fire invented!\"", game.Screen());
            Assert.Contains("NextLevelButton", game.Screen());
            Assert.Equal(10, game.Pref("puzzleProgressEnglish"));
            // Finishing the level's last puzzle pays nothing yet: the coins stay at the tutorial's
            // 520.
            Assert.Equal(520, game.Coins);

            game.Do("click NextLevelButton", "wait 10");
            // Moving on to the next level pays the level's 100 coins: 520 + 100 = 620.
            Assert.Equal(620, game.Coins);
            Assert.Contains("Letter(Clone)[0]/Text (328,1560) \"R\"", game.Screen());  // level 2 puzzle 1: DEER
            game.Wait(5);
            // The wait gives the game time to post the balance, so the server matches 620.
            Assert.Equal(620, device.Balance(game.Token));
            var progress = Records(device, "user_progress");
            // One user_progress record is posted per puzzle of level 1. Levels and puzzles are
            // counted from 0, so the last record has level 0 and puzzle 9.
            Assert.Equal(10, progress.Count);
            Assert.Contains("\"level\":0", progress[9]);
            Assert.Contains("\"puzzle\":9", progress[9]);
            // The server keeps the puzzle in the player's first state as a string.
            Assert.Equal("9", (string)device.ServerPlayer(game.Token)["States"][0]["puzzle"]);
        }

        [Fact]
        public void Job04_FirstRunHandGuidesToScriptedPuzzle_HintTutorial_Pays500Coins()
        {
            using var device = new Device();
            var game = device.Start();
            // The GameManager instance is read once; the later reads of hand see its state at each
            // assertion.
            dynamic gm = game.Get("GameManager", "instance");
            Assert.Contains("image  Hand ", game.Screen());
            Assert.Contains("Tutorial0/PlayButton", game.Screen());
            game.Do("wait 1", "click ContinueButton", "wait 4", "click Tutorial0/PlayButton", "wait 1");
            Assert.Contains("button LevelButton", game.Screen());
            Assert.True((bool)gm.hand.activeInHierarchy);
            game.Do("click LevelButton");
            Assert.Contains("button PuzzleButton", game.Screen());
            Assert.True((bool)gm.hand.activeInHierarchy);
            string s = game.Screen();
            // For each of the four letters, the button's letter must equal the item's letter and
            // sit within 8 pixels of it in both x and y.
            for (int i = 0; i < 4; i++)   // the button's letters stand over the first puzzle item's
            {
                var over = Regex.Match(s, @"text   Letter" + i + @" \((\d+),(\d+)\) ""(.)""");
                var under = Regex.Match(s, @"PuzzleItem\(Clone\)\[0\]/Letters/PuzzleLetter\(Clone\)\[" + i + @"\] \((\d+),(\d+)\) ""(.)""");
                Assert.Equal(under.Groups[3].Value, over.Groups[3].Value);
                for (int k = 1; k <= 2; k++) Assert.InRange(int.Parse(over.Groups[k].Value) - int.Parse(under.Groups[k].Value), -8, 8);
            }
            game.Do("click PuzzleButton");
            // The scripted first puzzle shows the way first: the walked letters light up, then none is lit.
            game.WaitFor(() => game.Shows("Letter(Clone)[0]/Image (328,1560) 556x556 \"letter\" colour 0.27,0.70,0.61,1.00"), 3);
            Assert.Contains("Letter(Clone)[3]/Image (914,974) 556x556 \"letter\"\n", game.Screen());
            Assert.False((bool)gm.userInteractionEnabled);
            game.Do("wait 6");
            Assert.DoesNotMatch(@"Letter\(Clone\).* colour", game.Screen());
            // The four cells dragged in this order spell the scripted word, and finishing the
            // puzzle leaves 70 coins.
            game.Do("drag 328,1560 914,1560 328,974 914,974", "wait 10");
            Assert.Equal(1, game.Pref("puzzleProgressEnglish"));
            Assert.Contains("Tutorial2/LetterHintButton", game.Screen());
            Assert.Equal(70, game.Coins);

            game.Do("click Tutorial2/LetterHintButton", "wait 1");
            Assert.Contains("HintLetterText (226,444) \"G\"", game.Screen());
            Assert.Contains("Tutorial2/CategoryHintButton", game.Screen());
            game.Do("click Tutorial2/CategoryHintButton", "wait 1");
            Assert.Contains("CategoryText (325,312) \"Verb\"", game.Screen());
            // Each hint costs 25, so 70 − 25 − 25 = 20.
            Assert.Equal(20, game.Coins);
            Assert.DoesNotContain("Tutorial2/", game.Screen());
            // The tutorial2 flag stays 0 until the bonus is paid; after EndTutorial it is 1 and
            // the coins are 20 + 500 = 520.
            Assert.Equal(0, game.Pref("tutorial2"));

            game.Do(Device.EndTutorial);
            Assert.Equal(520, game.Coins);
            Assert.Equal(1, game.Pref("tutorial2"));
            Assert.False((bool)gm.hand.activeInHierarchy);
            Assert.Contains("\"Puzzle 3\"", game.Screen());
            game.Wait(5);
            // After the wait the server holds the same 520, bonus included.
            Assert.Equal(520, device.Balance(game.Token));
        }

        [Fact]
        public void Job05_HintsCost25AndStayAfterRestart_UnderTwentyFiveCoinsOpensStore()
        {
            using var device = new Device();
            var game = device.Start();
            game.Do(Device.ToHintTutorial);
            Assert.Equal(20, game.Coins);
            // With 20 coins, less than a hint's 25, the hint button opens the store and takes
            // nothing.
            game.Do("click Board/LetterHintButton", "wait 2");
            Assert.Contains("IAPPanel/Title", game.Screen());
            Assert.Equal(20, game.Coins);
            game.Do("click IAPPanel/CloseButton", "wait 1").Do(Device.EndTutorial);

            game.Do("click Board/LetterHintButton", "wait 1");
            Assert.Contains("BlankLetter(Clone)[0]/HintLetterText (325,444) \"L\"", game.Screen());
            // Puzzle 3 is LION, so the letter hint shows L in the first slot: 520 − 25 = 495. The
            // category hint then leaves 470.
            Assert.Equal(495, game.Coins);
            game.Do("click Board/CategoryHintButton", "wait 1");
            Assert.Contains("CategoryText (622,312) \"Animal\"", game.Screen());
            Assert.Equal(470, game.Coins);
            game.Wait(5);
            Assert.Equal(470, device.Balance(game.Token));

            game = device.Start();
            // After the restart the daily reward is collected, and PuzzleItem(Clone)[2] reopens
            // puzzle 3, the one with the bought hints.
            game.Do("wait 3", "click CollectButton", "wait 5", "click MainMenu/PlayButton", "click LevelItem(Clone)[0]",
                "click PuzzleItem(Clone)[2]", "wait 3");
            string s = game.Screen();
            Assert.Contains("HintLetterText (325,444) \"L\"", s);
            Assert.Contains("CategoryText (622,312) \"Animal\"", s);
            // Only the one bought letter hint comes back; the second slot shows no hint letter.
            Assert.DoesNotContain("HintLetterText (523,444)", s);
            // 470 + 20 = 490.
            Assert.Equal(490, game.Coins);  // 470 and the daily 20
        }

        [Fact]
        public void Job06_UndoPutsTheLastWordBackOnTheBoard()
        {
            using var device = new Device();
            var game = device.Start();
            // This drag spells GO, the first of the two words on the hint tutorial's puzzle.
            game.Do(Device.ToHintTutorial).Do("drag 328,1560 914,1560", "wait 2");
            string s = game.Screen();
            Assert.Contains("BlankLetter(Clone)[1]/LetterText (424,444) \"O\"", s);
            // Two of the four letters are left on the board.
            Assert.Equal(2, Count(s, "text   Letter(Clone)["));
            Assert.Contains("UndoButton (471,104) interactable", s);

            game.Do("click UndoButton", "wait 2");
            s = game.Screen();
            Assert.Contains("Text (328,1560) \"G\"", s);
            Assert.Contains("Text (914,1560) \"O\"", s);
            Assert.DoesNotContain("LetterText (424,444) \"O\"", s);
            // With no word left to take back, undo is disabled again.
            Assert.Contains("UndoButton (471,104) not-interactable", s);

            game.Do(Device.EndTutorial);  // the word is found again and the puzzle completes
            // Finding GO and UP again still completes the second puzzle.
            Assert.Equal(2, game.Pref("puzzleProgressEnglish"));
        }

        [Fact]
        public void Job07_FromLevelSixTheViewButtonSwitchesWordsBetweenPanelAndList()
        {
            using var device = new Device();
            var game = device.PlayTutorials();
            // The pref is set in the running session, and the restart reads it as 50 solved
            // puzzles, five levels of ten.
            game.Call("UnityEngine.PlayerPrefs", "SetInt", "puzzleProgressEnglish", 50);  // skip ahead: levels 1-5 solved
            game = device.Start();
            // This restart also shows a rating panel, which has to be closed before the daily
            // reward.
            game.Do("wait 3", "click RatingPanel/CloseButton", "wait 1", "click CollectButton", "wait 5", "click MainMenu/PlayButton", "wait 1");
            game.Do("click " + ItemShowing(game, "Rope"), "click PuzzleItem(Clone)[1]", "wait 3");
            Spell(game, "ME");
            game.Wait(2);
            Assert.Contains("UndoButton (471,104) interactable", game.Screen());
            // Rope is level 5, the last level where the view button stays disabled. Bow and Arrow,
            // level 6, enables it.
            Assert.Contains("ViewButton (771,104) not-interactable", game.Screen());  // level 5
            Assert.DoesNotContain("Inventing", game.Screen());                        // the header's puzzle logo instead
            game.Do("key Escape", "wait 1", "click ConfirmButton", "wait 1", "click BackButton", "wait 1");
            game.Do("click " + ItemShowing(game, "Bow and Arrow"), "click PuzzleItem(Clone)[0]", "wait 3");
            Solve(game, "LAMP");
            Spell(game, "MY");
            game.Wait(2);
            Assert.Contains("ViewButton (771,104) interactable", game.Screen());

            game.Do("click ViewButton", "wait 1");
            string s = game.Screen();
            // Value 1 is the list view and value 0 the panel view, and each tap flips the pref
            // between them.
            Assert.Equal(1, game.Pref("blankWordsViewType"));
            Assert.Contains("Content/BlankWord(Clone)[0]/BlankLetter(Clone)[1]/LetterText (698,524) \"Y\"", s);  // the list
            Assert.DoesNotContain("LetterText (424,444)", s);                                                   // not the panel

            game.Do("click ViewButton", "wait 1");
            s = game.Screen();
            Assert.Equal(0, game.Pref("blankWordsViewType"));
            Assert.Contains("BlankWord(Clone)[0]/BlankLetter(Clone)[1]/LetterText (424,444) \"Y\"", s);
            Assert.DoesNotContain("Content/BlankWord", s);
        }

        [Fact]
        public void Job08_EscapeAsksBeforeLeavingPuzzle_BackButtonsReturn_QuitOnMainEndsProgram()
        {
            using var device = new Device();
            var game = device.PlayTutorials();
            game.Do("key Escape", "wait 1");
            Assert.Contains("MessageDialog/Title (621,1354) \"Return to menu\"", game.Screen());
            game.Do("click CancelButton", "wait 1");
            Assert.Contains("GamePuzzleText", game.Screen());
            Assert.DoesNotContain("Return to menu", game.Screen());

            game.Do("key Escape", "wait 1", "click ConfirmButton", "wait 1");
            Assert.Contains("PuzzleSelect/Title", game.Screen());
            game.Do("click BackButton", "wait 1");
            Assert.Contains("LevelSelect/Title", game.Screen());
            // Escape on a puzzle list goes back to the level list without a dialog, and the next
            // Escape goes back to the main menu.
            game.Do("click LevelItem(Clone)[0]", "wait 1", "key Escape", "wait 1");
            Assert.Contains("LevelSelect/Title", game.Screen());
            game.Do("key Escape", "wait 1");
            Assert.Contains("MainMenu/PlayButton", game.Screen());
            Assert.DoesNotContain("LevelSelect/Title", game.Screen());

            game.Do("key Escape", "wait 1");
            Assert.Contains("MessageDialog/Title (621,1354) \"Quit game\"", game.Screen());
            game.Do("click CancelButton", "wait 1");
            // Cancelling the dialog must not set the flag; only ConfirmButton does.
            Assert.False((bool)game.Get("UnityEngine.EngineLoop", "QuitRequested"));
            game.Do("key Escape", "wait 1", "click ConfirmButton");
            Assert.True((bool)game.Get("UnityEngine.EngineLoop", "QuitRequested"));
            // Disposing the session calls the host's Stop, and the log then holds the audio unload
            // lines.
            game.Dispose();   // the program ends: the sounds are unloaded and the pool released
            Assert.Contains("[AndroidNativeAudio] unload SE/click.wav", game.Log.ToString());
            Assert.Contains("[AndroidNativeAudio] releasePool", game.Log.ToString());
        }

        [Fact]
        public void Job09_MenuLockedInTutorial_ShowsPlayer_SoundAndNotificationsKept()
        {
            using var device = new Device();
            var game = device.Start();
            // The menu does not open while the tutorial is running.
            game.Do("click MenuButton", "wait 1");
            Assert.DoesNotContain("MenuPanel/Title", game.Screen());
            game.Do(Device.ToHintTutorial).Do(Device.EndTutorial);

            game.Do("click MenuButton", "wait 1");
            // The expected line is built from FacebookManager.Name with underscores turned into
            // spaces. It is reused after the restart to show that the guest name stays the same.
            string s = game.Screen(), name = "MenuPanel/UserName (824,1784) \"" + ((string)game.Get("FacebookManager", "Name")).Replace("_", " ") + "\"";
            Assert.Contains(name, s);
            Assert.Contains("FacebookLoginButton/Label (824,1684) \"Log in with Facebook\"", s);
            Assert.Contains("button UserAvatar", s);
            Assert.Equal(((dynamic)game.Get("MenuPanel", "instance")).userAvatar.PhotoUrl, (string)game.Call("User", "GetPhotoUrl"));
            Assert.Contains("SoundButton/Switch/On/State (1054,774) \"ON\"", s);
            game.Do("click SoundButton", "click NotificationButton", "wait 1");
            s = game.Screen();
            Assert.Contains("SoundButton/Switch/Off/State (1054,774) \"OFF\"", s);
            Assert.Contains("NotificationButton/Switch/Off/State (1054,624) \"OFF\"", s);
            Assert.Equal(0, game.Pref("sound"));
            Assert.Equal(0, game.Pref("notification"));
            Assert.Contains("[OneSignal] SetSubscription False", game.Log.ToString());
            // Sound is now off, so closing the panel must add no play line to the log.
            int sounds = Count(game.Log.ToString(), "[AndroidNativeAudio] play");
            game.Do("click CloseMenuPanel", "wait 1");
            Assert.DoesNotContain("MenuPanel/Title", game.Screen());
            Assert.Equal(sounds, Count(game.Log.ToString(), "[AndroidNativeAudio] play"));

            game = device.Start();
            // The restart reads the saved sound and notification prefs, and it turns the
            // subscription off again at start.
            game.Do("wait 3", "click CollectButton", "wait 5", "click MenuButton", "wait 1");
            s = game.Screen();
            Assert.Contains("SoundButton/Switch/Off/State (1054,774) \"OFF\"", s);
            Assert.Contains("NotificationButton/Switch/Off/State (1054,624) \"OFF\"", s);
            Assert.Contains("[OneSignal] SetSubscription False", game.Log.ToString());
            Assert.Contains(name, s);   // the guest name is the same after a restart
        }

        [Fact]
        public void Job09_ContactEmailWhatsappTwitterReachTheDevice_MissingAppSaysSo()
        {
            using var device = new Device();
            var game = device.PlayTutorials();
            game.Do("click MenuButton", "wait 1", "click WhatsappButton", "wait 1");
            // With no apps passed in, no app counts as installed.
            Assert.Contains("Whatsapp is not installed on this device.", game.Screen());

            // The apps argument is a comma-separated list of package names that the host treats as
            // installed.
            game = device.Start(apps: "com.whatsapp,com.twitter.android");
            game.Do("wait 3", "click CollectButton", "wait 5", "click MenuButton", "wait 1");
            // The list is taken once, before the clicks; the later checks read its newest entry
            // through Last().
            var urls = (List<string>)game.Get("UnityEngine.EngineLoop", "OpenedUrls");
            game.Do("click ContactButton", "wait 1");
            Assert.StartsWith("mailto:support@studio.example?subject=Word%20Craft%20Inventions", urls.Last());
            game.Do("click EmailButton", "wait 1");
            Assert.StartsWith("mailto:?subject=Word%20Craft%20Inventions&body=", urls.Last());
            // Only the two mail links go through OpenedUrls. WhatsApp and Twitter start activities
            // and are counted in the intents list instead.
            Assert.Equal(2, urls.Count);

            var intents = (List<string>)game.Get("UnityEngine.AndroidDevice", "StartedActivities");
            game.Do("click WhatsappButton", "wait 1");
            Assert.Contains("com.whatsapp", intents.Last());
            game.Do("click TwitterButton", "wait 1");
            Assert.Contains("com.twitter.android", intents.Last());
            Assert.Equal(2, intents.Count);
            Assert.DoesNotContain("not installed", game.Screen());
        }

        [Fact]
        public void Job10_StoreListsServerProducts_UnpaidHidesLoading_PaidPostsOrderAndPaysCoins()
        {
            using var device = new Device();
            var game = device.Start();
            // This path skips the tutorial puzzles and opens the store with the starting 70 coins.
            game.Do("wait 2", "click ContinueButton", "wait 4", "click HintsButton", "wait 2");
            Assert.Equal(70, game.Coins);
            string s = game.Screen();
            Assert.Contains("ProductRow(Clone)[0]/ProductText (541,1634) \"500 Coins\"", s);
            Assert.Contains("ProductRow(Clone)[0]/PriceText (951,1584) \"$0.99\"", s);
            Assert.Contains("ProductRow(Clone)[1]/BonusText (541,1324) \"+200 bonus coins\"", s);
            Assert.Contains("ProductRow(Clone)[3]/PriceText (951,894) \"$9.99\"", s);
            Assert.Contains("ProductRow(Clone)[3]/DealImage/DealText (951,989) \"Best deal\"", s);
            // The tap lands on the store's backdrop, which closes the store instead of pressing
            // the button.
            game.Do("click HintsButton", "wait 2");   // under the open store's backdrop: the tap closes the store
            Assert.Contains("touched Backdrop instead of HintsButton", game.Log.ToString());
            Assert.DoesNotContain("ProductRow", game.Screen());
            game.Do("click HintsButton", "wait 2");
            Assert.Equal(4, Regex.Matches(game.Screen(), "/ProductText ").Count);

            // Purchases are not approved by default, so the order fails, the loading screen goes
            // away, no coins are added and no order is posted.
            game.Do("click ProductRow(Clone)[0]");
            Assert.Contains("LoadingScreen/LoadingText", game.Screen());
            game.Do("wait 2");
            Assert.DoesNotContain("LoadingScreen/LoadingText", game.Screen());
            Assert.Contains("[Purchasing] coins_500 not paid", game.Log.ToString());
            Assert.Equal(70, game.Coins);
            Assert.Empty(Records(device, "order"));

            // The flag is a static of the purchasing stub. The finally sets it back to false even
            // when an assertion inside fails.
            game.Set("UnityEngine.Purchasing.StandardPurchasingModule", "TestApprovePurchases", true);
            try
            {
                game.Do("click HintsButton", "wait 2", "click ProductRow(Clone)[1]", "wait 2");
                // Product row 1 pays 1200 coins, so the balance goes from 70 to 1270.
                Assert.Contains("CoinsText (621,984) \"+1200 COINS\"", game.Screen());
                game.WaitFor(() => game.Coins == 1270, 10);
                game.Wait(6);
            }
            finally { game.Set("UnityEngine.Purchasing.StandardPurchasingModule", "TestApprovePurchases", false); }
            // Exactly one order record is posted, holding the product id and the price in dollars.
            var orders = Records(device, "order");
            Assert.Single(orders);
            Assert.Contains("coins_1200", orders[0]);
            Assert.Contains("USD1.99", orders[0]);
            Assert.Equal(1270, device.Balance(game.Token));
            Assert.DoesNotContain("LoadingScreen/LoadingText", game.Screen());
        }

        // The server's spin_wheel slots in order: coin-10, pass, coin-25, spin, coin-50, pass, coin-100, coin-200.
        static readonly string[] WheelSlots = { "You won 10 coins!", "No luck this time!", "You won 25 coins!", "Free spin! Spin again!",
            "You won 50 coins!", "No luck this time!", "You won 100 coins!", "You won 200 coins!" };

        [Fact]
        public void Job11_SpinWheelFromServerConfig_CostsHundredAndPays_TooFewCoinsSaysSo()
        {
            using var device = new Device();
            var game = device.PlayTutorials();
            game.Do("click MenuButton", "wait 1", "click MenuPanel/SpinButton", "wait 1");
            string s = game.Screen();
            // Only coin slots carry a value text, so the two pass slots and the free spin slot add
            // nothing here.
            Assert.Equal(new[] { "x10", "x25", "x50", "x100", "x200" },  // coin slots of the server's spin_wheel
                Regex.Matches(s, @"WheelPart\(Clone\)\[\d\]/ValueText \(\d+,\d+\) ""(x\d+)""").Select(m => m.Groups[1].Value));
            Assert.Contains("SpinText (621,774) \"Spin for 100 coins\"", s);

            var outcomes = new HashSet<string>();
            // Spinning starts from 520 coins and stops once fewer than 100 coins are left, or
            // after 30 spins.
            for (int spins = 0; game.Coins >= 100 && spins < 30; spins++)
            {
                // spinChance counts free spins. A spin with free spins left uses one instead of
                // 100 coins.
                int before = game.Coins, free = (int)game.Get("User", "spinChance");
                // A second tap while the paid spin's coin is flying or the wheel turns changes nothing.
                game.Do("click SpinWheelPanel/SpinButton", "wait 0.2", "click SpinWheelPanel/SpinButton", "wait 12");
                string text = Regex.Match(game.Screen(), @"SpinText \(\d+,\d+\) ""([^""]*)""").Groups[1].Value;
                var won = Regex.Match(text, @"^You won (\d+) coins!$");
                float angle = ((dynamic)game.Get("SpinWheel", "instance")).wheelParts.transform.rotation.eulerAngles.z;
                // Each slot spans 45 degrees, and the modulo keeps the index within 0 to 7. For
                // example, an angle of 100 gives (int)2.2 = 2, the 25-coin slot.
                Assert.Equal(WheelSlots[(int)(angle / 45f) % 8], text);  // the prize of the slot the wheel stopped on
                game.Wait(3);
                outcomes.Add(won.Success ? "coins" : text);
                // For example, 520 coins with no free spin and a 25-coin prize gives 520 − 100 +
                // 25 = 445.
                Assert.Equal(before - (free > 0 ? 0 : 100) + (won.Success ? int.Parse(won.Groups[1].Value) : 0), game.Coins);
                // A "Free spin!" prize adds one to spinChance after any free spin used for this
                // turn.
                Assert.Equal(free - (free > 0 ? 1 : 0) + (text.StartsWith("Free") ? 1 : 0), (int)game.Get("User", "spinChance"));
            }
            // Within the 30 spins the coins must fall below 100, and at least one spin must have
            // paid coins.
            Assert.True(game.Coins < 100);
            Assert.Contains("coins", outcomes);
            game.Wait(6);
            // After the wait the server's balance equals the game's.
            Assert.Equal(game.Coins, device.Balance(game.Token));
            // With fewer than 100 coins and no free spin, the spin button shows "Not enough
            // coins".
            game.Do("click SpinWheelPanel/SpinButton", "wait 1");
            Assert.Contains("MessageDialog/Title (621,1354) \"Not enough coins\"", game.Screen());
            game.Do("click CancelButton", "wait 1", "click SpinWheelPanel/CloseButton", "wait 1");
            Assert.DoesNotContain("SpinWheelPanel/Title", game.Screen());
        }
    }
}
