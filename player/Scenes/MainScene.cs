// The main scene as the Unity editor held it, built in code: GameManager and the services' objects,
// the canvas (1242 x 2208, centred at the origin) with the menu, level and puzzle lists, board, header,
// side menu, and the windows (Windows.cs). Objects whose Awake sets an instance are active at build;
// panels the code shows with SetActive(true) start hidden.
using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;
using view.common;

namespace Player.Scenes
{
    public static partial class MainScene
    {
        /// <summary>
        /// Key under which GameHost registers Build.
        /// </summary>
        public const string Name = "Main";
        /// <summary>
        /// Shared by GameManager.boardItemHeight and the BlankWord prefab's height, so board rows
        /// and their spacing agree.
        /// </summary>
        public const int BoardItemHeight = 300;

        /// <summary>
        /// Filled while Build runs and read by the Build* helpers. The helpers therefore depend on
        /// the order in Build, and a new Build overwrites these fields.
        /// </summary>
        static Prefabs P;
        static GameManager gm;
        static Transform canvas;
        static Board board;
        static Header header;
        static MenuPanel menu;

        public static void Build()
        {
            // GameManager comes first: its Start loads the puzzles that the level slider's Start reads.
            // It sits outside the canvas (undo snapshots of letters are parked under it).
            GameObject gmo = new GameObject("GameManager");
            gmo.transform.position = new Vector3(0f, 100000f, 0f);
            gm = gmo.AddComponent<GameManager>();
            gmo.AddComponent<ControllingCameraAspectScript>();
            gmo.AddComponent<PlayerState>();
            gm.DebugMode = false;
            gm.deletePlayerPrefs = false;
            gm.resetProgressToPuzzle = -1;
            gm.aspectRatioModifier = 1f;
            gm.userInteractionEnabled = true;
            // The same constant sizes the BlankWord prefab.
            gm.boardItemHeight = BoardItemHeight;
            gm.levelIconsArr = Ui.Sprites("level", 90, 400, 400);

            GameObject cam = new GameObject("Main Camera");
            cam.tag = "MainCamera";
            cam.AddComponent<Camera>();
            // The blur sits on the camera but starts off. GameManager keeps the reference.
            gm.blurOptimized = cam.AddComponent<BlurOptimized>();
            gm.blurOptimized.enabled = false;

            // An empty sound list, so no clip is ever set up.
            new GameObject("AudioManager").AddComponent<AudioManager>().sounds = new AudioSource[0];

            // A parentless root named "Canvas", which is exactly what GameHost.Screen walks. Its
            // 1242 x 2208 size matches the screen offset used there.
            canvas = Ui.Obj("Canvas", null, 0, 0, 1242, 2208).transform;
            // The prefabs must exist before GameManager's prefab fields are read from them.
            P = Prefabs.Build(canvas);
            gm.levelItemPrefab = P.LevelItem.GetComponent<LevelItem>();
            gm.puzzleItemPrefab = P.PuzzleItem.GetComponent<PuzzleItem>();
            gm.blankWordItemPrefab = P.BlankWord.GetComponent<BlankWord>();
            gm.puzzleLetterPrefab = P.PuzzleLetter;

            GameObject holder = gm.holder = Ui.Obj("Holder", canvas, 0, 0, 1242, 2208);
            GameObject gamePanel = gm.gamePanel = Ui.Obj("GamePanel", holder.transform, 0, 0, 1242, 2208);
            BuildMainMenu(gamePanel.transform);
            // The out parameter writes each list straight into GameManager's field.
            gm.levelSelect = ListScreen("LevelSelect", "LEVELS", gamePanel.transform, out gm.levelItemList);
            gm.puzzleSelect = ListScreen("PuzzleSelect", "PUZZLES", gamePanel.transform, out gm.puzzleItemList);
            // A 2800 x 2800 square is larger than the canvas. Its Mask starts disabled, so it
            // clips nothing, and GameHost.Walk also ignores it until it is enabled.
            GameObject mask = gm.circleMask = Ui.Img("CircleMask", gamePanel.transform, 0, 0, 2800, 2800).gameObject;
            mask.AddComponent<Mask>().enabled = false;
            // Not a raycast target, so touches pass through to the board underneath.
            mask.GetComponent<Image>().raycastTarget = false;
            mask.GetComponent<Image>().color = new Color(1f, 1f, 1f, 0f);   // the mask's shape only, not drawn
            // The board is parented under the mask, so enabling the mask clips it.
            BuildBoard(mask.transform);
            BuildHeader();
            // Must follow BuildHeader, because the menu panel reads header's fields.
            BuildMenuPanel();
            BuildWindows();
        }

        static void BuildMainMenu(Transform parent)
        {
            // Active at build: the level slider's Start must run before HideSplash shows the menu.
            GameObject mm = gm.mainMenu = Ui.Obj("MainMenu", parent, 0, 0, 1242, 2208);
            Ui.Img("Logo", mm.transform, 0, 560, 700, 300);
            // With x = -621 and a left pivot, the strip's left edge sits on the canvas's left
            // edge, screen x 0.
            GameObject lp = Ui.Obj("LevelProgress", mm.transform, -621, 150, 1242, 420);
            Ui.Rt(lp).pivot = new Vector2(0f, 0.5f);
            SlidingLevelProgress slp = gm.progressSliding = lp.AddComponent<SlidingLevelProgress>();
            // The slider shares GameManager's icon array instead of loading its own.
            slp.levelIconsArr = gm.levelIconsArr;
            slp.prefab = P.LevelProgressItem;
            GameObject content = Ui.Obj("Content", lp.transform, 0, 0, 334, 334);
            Ui.Rt(content).pivot = new Vector2(0f, 0.5f);
            GridLayout.On(content, 334, 334, 30, 0);
            slp.content = Ui.Rt(content);
            // Not interactable and ranging 0..1, so Screen prints it as "slider … 0.xx of 0..1".
            Slider slider = slp.slider = Ui.Obj("ProgressSlider", mm.transform, 0, -120, 900, 40).AddComponent<Slider>();
            slider.minValue = 0f;
            slider.maxValue = 1f;
            slider.interactable = false;
            slp.gameProgresssInfo = Ui.Txt("ProgressInfo", mm.transform, 0, -200, 1000, 80, "", 48);
            Ui.Btn("PlayButton", mm.transform, 0, -550, 600, 200, gm, "OnPlayButtonClicked", "PLAY");
        }

        // A hidden screen with a title and a scrolled list laid out from its top-left corner.
        static GameObject ListScreen(string name, string titleKey, Transform parent, out ItemList list)
        {
            // The false argument creates the screen inactive until the game shows it.
            GameObject s = Ui.Obj(name, parent, 0, 0, 1242, 2208, false);
            Ui.Txt("Title", s.transform, 0, 780, 1000, 100, "", 72, titleKey);
            // "LevelSelect" yields "LevelList" and "PuzzleSelect" yields "PuzzleList". Its
            // top-left corner sits at (-621, 700), so its 1780 height reaches y = -1080, just
            // above the canvas bottom at -1104.
            list = ScrollList(name.Replace("Select", "List"), s.transform, -621, 700, 1242, 1780);
            return s;
        }

        static ItemList ScrollList(string name, Transform parent, float left, float top, float w, float h)
        {
            // The Image with a Mask makes the list a viewport. Rows scrolled outside it are
            // dropped from GameHost.Screen's output too.
            GameObject go = Ui.Img(name, parent, left, top, w, h).gameObject;
            Ui.TopLeft(go);
            go.AddComponent<Mask>();
            // Content starts 100 high at the viewport's top-left, and the list itself lays out its
            // rows inside.
            GameObject content = Ui.Obj("Content", go.transform, 0, 0, w, 100);
            Ui.TopLeft(content);
            ItemList list = go.AddComponent<ItemList>();
            list.content = Ui.Rt(content);
            list.vertical = true;
            list.horizontal = false;
            return list;
        }

        static void BuildBoard(Transform parent)
        {
            // Hidden until a puzzle opens (LoadPuzzle activates it, and its Awake runs then).
            GameObject bo = Ui.Obj("Board", parent, 0, 0, 1242, 2208, false);
            board = bo.AddComponent<Board>();
            gm.board = bo;
            Transform b = bo.transform;
            board.letterPrefab = P.Letter;
            board.blankLetterPrefab = P.BlankLetter;
            board.blankWordItem = P.BlankWord;
            board.userWordText = Ui.Txt("UserWordText", b, 0, 800, 1100, 100, "", 80);
            board.letterPanel = Ui.Obj("LetterPanel", b, 0, 0, 1242, 1242);
            board.blankWordPanel = Ui.Obj("BlankWordPanel", b, 0, 0, 1242, 600);
            // It spans y -480 down to -1040 and starts hidden.
            ItemList words = gm.boardItemList = ScrollList("BlankWordList", b, -621, -480, 1242, 560);
            board.blankWordList = words.gameObject;
            words.gameObject.SetActive(false);
            board.activeLetterSprite = Ui.Sprite("active letter", 180, 180);
            board.blankLetterSprite = Ui.Sprite("blank letter", 180, 180);
            // Two sprites for the view button's icon, in the order panel view then list view.
            board.viewButtonSprites = new[] { Ui.Sprite("panel view", 144, 37), Ui.Sprite("list view", 72, 78) };
            // Four 260-wide buttons at x -450, -150, 150 and 450 leave 40-pixel gaps. At y -1000
            // they sit 104 pixels above the screen bottom.
            board.letterHintButton = Ui.Btn("LetterHintButton", b, -450, -1000, 260, 140, board, "HintLetter", "HINT_LETTER");
            board.undoButton = Ui.Btn("UndoButton", b, -150, -1000, 260, 140, board, "Undo", "UNDO");
            board.viewButton = Ui.Btn("ViewButton", b, 150, -1000, 260, 140, board, "ViewButtonClicked");
            Ui.Img("Icon", board.viewButton.transform, 0, 0, 144, 37);
            board.categoryHintButton = Ui.Btn("CategoryHintButton", b, 450, -1000, 260, 140, board, "HintCategory", "HINT_CATEGORY");
        }

        static void BuildHeader()
        {
            // At y 984 with height 240 it spans 864..1104, flush with the canvas top.
            GameObject ho = Ui.Obj("Header", canvas, 0, 984, 1242, 240);
            header = ho.AddComponent<Header>();
            Transform h = ho.transform;
            header.menuState = Header.MenuState.Main;
            Button menuButton = Ui.Btn("MenuButton", h, -540, 0, 140, 140, header, "MenuButtonClicked");
            header.menuImage = Ui.Img("MenuImage", menuButton.transform, 0, 0, 100, 100);
            header.closeImage = Ui.Img("CloseImage", menuButton.transform, 0, 0, 100, 100, false);
            header.menuVideoImage = Ui.Img("MenuVideoImage", menuButton.transform, 50, 50, 60, 60, false);
            // Sits exactly over MenuButton and starts hidden. It has no target yet; BuildMenuPanel
            // wires it to HideMenuPanel.
            header.closeMenuPanel = Ui.Btn("CloseMenuPanel", h, -540, 0, 140, 140).gameObject;
            header.closeMenuPanel.SetActive(false);
            header.backButton = Ui.Btn("BackButton", h, -390, 0, 140, 140, header, "BackButtonClicked").gameObject;
            header.backButton.SetActive(false);
            header.WCLogo = Ui.Img("WCLogo", h, 0, 60, 400, 100);
            header.spr_wordCraft = Ui.Sprite("logo", 400, 100);
            header.levelIcon = Ui.Img("LevelIcon", h, -200, -30, 100, 75);
            header.text_invention = Ui.Txt("InventionText", header.WCLogo.transform, 120, -40, 620, 70, "", 40);
            header.text_bonus = Ui.Txt("BonusText", h, -200, -90, 140, 50, "", 36);
            Image pbImg = Ui.Img("ProgressBar", h, 120, -60, 910, 43);
            header.progressBar = ProgressBar(pbImg);
            // PuzzleLogo and GameLogo share one spot and both start hidden.
            header.puzzleLogo = Ui.Obj("PuzzleLogo", h, 0, 40, 600, 160, false);
            header.puzzleLevelImage = Ui.Img("PuzzleLevelImage", header.puzzleLogo.transform, -200, 0, 100, 100);
            header.puzzleLevelText = Ui.Txt("PuzzleLevelText", header.puzzleLogo.transform, 100, 0, 400, 80, "", 48);
            header.gameLogo = Ui.Obj("GameLogo", h, 0, 40, 600, 160, false);
            header.gameImage = Ui.Img("GameImage", header.gameLogo.transform, -200, 0, 100, 100);
            header.gameLevelText = Ui.Txt("GameLevelText", header.gameLogo.transform, 100, 30, 400, 60, "", 40);
            header.gamePuzzleText = Ui.Txt("GamePuzzleText", header.gameLogo.transform, 100, -30, 400, 60, "", 48);
            // No click target here; BuildMenuPanel sends its clicks to the store.
            Button coins = Ui.Btn("HintsButton", h, 450, 0, 260, 96);
            header.hintsButton = coins.gameObject;
            Ui.Img("CoinIcon", coins.transform, -80, 0, 80, 80);
            HintsItem hi = gm.hintsCircle = coins.gameObject.AddComponent<HintsItem>();
            hi.txt_hints = Ui.Txt("Coins", coins.transform, 30, 0, 160, 80, "", 48);
        }

        // A ProgressBarItem on the given frame Image: child 0 the growing bar, child 1 its cap.
        public static ProgressBarItem ProgressBar(Image frame)
        {
            ProgressBarItem pb = frame.gameObject.AddComponent<ProgressBarItem>();
            // The bar is sized from the frame's sizeDelta. For the header's 910 x 43 frame, Bar
            // starts at x -455 with zero width and a left pivot, so it grows rightward, and Cap is
            // a 43 x 43 square at x 455.
            float w = frame.rectTransform.sizeDelta.x, hgt = frame.rectTransform.sizeDelta.y;
            pb.progressBar = Ui.Img("Bar", frame.transform, -w / 2, 0, 0, hgt);
            pb.progressBar.rectTransform.pivot = new Vector2(0f, 0.5f);
            Ui.Img("Cap", frame.transform, w / 2, 0, hgt, hgt);
            return pb;
        }

        static void BuildMenuPanel()
        {
            // Active at build so its Awake sets the instance; HideSplash hides it.
            GameObject mo = Ui.Obj("MenuPanel", canvas, 83, -120, 1076, 1968);
            menu = mo.AddComponent<MenuPanel>();
            header.menuPanel = mo;
            // Needs the header already built, since its hidden close button is given its target
            // only here.
            Ui.On(header.closeMenuPanel.GetComponent<Button>(), menu, "HideMenuPanel");
            Transform m = mo.transform;
            Ui.Txt("Title", m, 0, 900, 900, 90, "", 64, "SETTINGS");
            Button avatar = Ui.Btn("UserAvatar", m, -360, 760, 200, 200, menu, "AvatarSelectionButtonClicked");
            Image picture = Ui.Img("Picture", avatar.transform, 0, 0, 200, 200);
            menu.userAvatar = picture.gameObject.AddComponent<Photo>();
            menu.userAvatar.photoRenderer = picture;
            Ui.Txt("AvatarLabel", avatar.transform, 0, -120, 200, 40, "", 32, "AVATAR");
            menu.userName = Ui.Txt("UserName", m, 120, 800, 560, 80, "", 48);
            Button fb = Ui.Btn("FacebookLoginButton", m, 120, 700, 560, 100, menu, "FBLoginButtonClicked");
            menu.facebookLoginButtonText = Ui.Txt("Label", fb.transform, 0, 0, 560, 100, "", 44);
            // Each row drops 150 from 540: Store 540, Spin 390, Video 240, Invite 90, Language
            // -60, Sound -210, Notifications -360, Contact -510.
            float y = 540;
            Ui.Btn("StoreButton", m, 0, y, 900, 130, menu, "StoreButtonClicked", "STORE");
            Ui.Btn("SpinButton", m, 0, y -= 150, 900, 130, menu, "SpinWheelButtonClicked", "FREE_SPIN");
            menu.videoButton = Ui.Btn("VideoButton", m, 0, y -= 150, 900, 130, menu, "OnRewardedVideoBtn", "WATCH_VIDEO");
            menu.videoImageAnimator = Ui.Img("VideoImage", menu.videoButton.transform, -380, 0, 90, 90).gameObject.AddComponent<Animator>();
            menu.watchVideoHintsText = Ui.Txt("Reward", menu.videoButton.transform, 360, 0, 160, 80, "", 40);
            Button invite = Ui.Btn("InviteButton", m, 0, y -= 150, 900, 130, menu, "FBLoginOrInviteButtonClicked", "INVITE_FRIENDS");
            menu.facebookInviteHintsText = Ui.Txt("Reward", invite.transform, 360, 0, 160, 80, "", 40);
            Button lang = Ui.Btn("LanguageButton", m, 0, y -= 150, 900, 130, menu, "LanguageButtonClicked", "LANGUAGE");
            menu.langText = Ui.Txt("LangText", lang.transform, 300, 0, 260, 80, "", 40, "ENGLISH");
            // Built with no target, because the SoundButton component does not exist yet. The
            // click is wired to it three lines later.
            Button snd = Ui.Btn("SoundButton", m, 0, y -= 150, 900, 130, null, null, "SOUND");
            SoundButton sb = snd.gameObject.AddComponent<SoundButton>();
            sb.comboBox = Switch(snd.transform);
            Ui.On(snd, sb, "OnPointerClick");
            Button ntf = Ui.Btn("NotificationButton", m, 0, y -= 150, 900, 130, null, null, "NOTIFICATIONS");
            NotificationButton nb = ntf.gameObject.AddComponent<NotificationButton>();
            nb.comboBox = Switch(ntf.transform);
            Ui.On(ntf, nb, "OnPointerClick");
            Button contact = Ui.Btn("ContactButton", m, 0, y -= 150, 900, 130, menu, "ContactButtonClicked");
            menu.contactButtonImage = contact.GetComponent<Image>();
            menu.contactButtonText = Ui.Txt("Label", contact.transform, 0, 0, 900, 130, "", 48);
            menu.contactButtonColors = new[] { new Color(0.85f, 0.3f, 0.3f), new Color(0.2f, 0.33f, 0.4f) };
            // The extra 20 beyond the usual step puts the three share buttons at y -680.
            y -= 170;
            Ui.Btn("WhatsappButton", m, -300, y, 160, 160, menu, "WhatsappButtonClicked");
            Ui.Btn("TwitterButton", m, 0, y, 160, 160, menu, "TwitterButtonClicked");
            Ui.Btn("EmailButton", m, 300, y, 160, 160, menu, "EmailButtonClicked");
            // The menu and the header share one HintsButton, and clicking it opens the store.
            menu.hintsButton = header.hintsButton;
            Ui.On(header.hintsButton.GetComponent<Button>(), menu, "StoreButtonClicked");
        }

        // The on/off look of a settings switch: option 0 "Off", option 1 "On".
        static ComboBox Switch(Transform parent)
        {
            // Sits at x 350 on the right of its row. Both options are built active, in the same
            // place.
            ComboBox cb = Ui.Obj("Switch", parent, 350, 0, 160, 80).AddComponent<ComboBox>();
            cb.options = new GameObject[2];
            for (int i = 0; i < 2; i++)
            {
                Image o = Ui.Img(i == 0 ? "Off" : "On", cb.transform, 0, 0, 160, 80);
                Ui.Txt("State", o.transform, 0, 0, 160, 80, i == 0 ? "OFF" : "ON", 40);
                cb.options[i] = o.gameObject;
            }
            return cb;
        }
    }
}
