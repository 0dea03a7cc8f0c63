// The main scene's overlays and windows (part of the main scene as the editor held it): tutorials and
// the hand, completion screen, the shared backdrop, store, wheel, daily reward, language, invite, avatar,
// account pick, rating, coin animation, message dialog, loading screen, splash overlay, particles.
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Common.UI;
using CompleteProject;

namespace Player.Scenes
{
    public static partial class MainScene
    {
        static MessageDialog dialog;

        // A full-screen, transparent backdrop, hidden until a window fades it in.
        static Image HiddenBackdrop(string name, Transform c)
        {
            Image b = Ui.Img(name, c, 0, 0, 1242, 2208);
            b.color = new Color(0f, 0f, 0f, 0f);
            b.enabled = false;
            return b;
        }

        static void BuildWindows()
        {
            Transform c = canvas;
            BuildTutorials(c);
            BuildPuzzleComplete(c);

            // The backdrop shared by the windows: hidden (Image disabled); a tap closes the active panel.
            Image backdrop = HiddenBackdrop("Backdrop", c);
            Button bb = backdrop.gameObject.AddComponent<Button>();

            BuildStore(c);
            BuildSpinWheel(c);
            BuildDaily(c);
            BuildLanguage(c);
            BuildInvite(c);
            BuildAvatar(c);
            BuildAccountPick(c);
            BuildRating(c);
            // The coin popup shows while a window is still open (wheel win, invite, purchase, daily
            // reward), so it is drawn above the windows; the message dialog stays on top.
            BuildAnimatedCoin(c);

            // Message dialog: its own backdrop below it; the dialog is shown by scaling it up.
            Image dbg = HiddenBackdrop("DialogBackdrop", c);
            GameObject d = Ui.Scale0(Ui.Img("MessageDialog", c, 0, 0, 1000, 700).gameObject);
            dialog = d.AddComponent<MessageDialog>();
            dialog.messageBG = dbg;
            dialog.BGPanel = backdrop;
            Ui.On(bb, dialog, "CloseActivePanel");
            dialog.text_title = Ui.Txt("Title", d.transform, 0, 250, 900, 100, "", 64);
            dialog.text_message = Ui.Txt("Message", d.transform, 0, 50, 900, 260, "", 48);
            dialog.btn_confirm = Ui.Btn("ConfirmButton", d.transform, -230, -240, 400, 140, dialog, "Confirmed");
            dialog.text_confirm = Ui.Txt("Label", dialog.btn_confirm.transform, 0, 0, 400, 140, "", 48);
            dialog.btn_cancel = Ui.Btn("CancelButton", d.transform, 230, -240, 400, 140, dialog, "Cancelled");
            dialog.text_cancel = Ui.Txt("Label", dialog.btn_cancel.transform, 0, 0, 400, 140, "", 48);

            Button load = Ui.Btn("LoadingScreen", c, 0, 0, 1242, 2208);
            gm.loadingScreen = load.gameObject;
            LoadingScreen ls = load.gameObject.AddComponent<LoadingScreen>();
            Ui.On(load, ls, "Cancel");
            Ui.Img("Spinner", load.transform, 0, 100, 200, 200).gameObject.AddComponent<RotateScript>();
            Ui.Txt("LoadingText", load.transform, 0, -80, 800, 80, "", 56, "LOADING");
            ls.timeOutText = Ui.Txt("TimeOutText", load.transform, 0, -200, 800, 80, "", 48, "CANCEL");
            ls.timeOutText.gameObject.SetActive(false);
            load.gameObject.SetActive(false);

            // The splash look over the menu while the scene starts; it fades out and hides itself.
            GameObject so = gm.splash = Ui.Obj("SplashOverlay", c, 0, 0, 1242, 2208);
            SplashScreenFadeOut sf = so.AddComponent<SplashScreenFadeOut>();
            sf.BG = Ui.Img("BG", so.transform, 0, 0, 1242, 2208);
            sf.WCLogo = Ui.Img("Logo", so.transform, 0, 300, 700, 300);
            sf.progressBar = ProgressBar(Ui.Img("ProgressBar", so.transform, 0, -300, 910, 43));
            sf.loadingText = Ui.Txt("LoadingText", so.transform, 0, -220, 800, 80, "", 56);
            sf.versionText = gm.versionText = Ui.Txt("VersionText", so.transform, 0, -1000, 400, 60, "", 36);

            gm.DBBG = Ui.Img("DBBG", c, 0, 0, 1242, 2208, false).gameObject;
            gm.DBText = Ui.Txt("DBText", gm.DBBG.transform, 0, 0, 1200, 2100, "", 28);

            ParticleHolder ph = Ui.Obj("ParticleHolder", c, 0, 0, 1242, 2208).AddComponent<ParticleHolder>();
            ph.effects = new[] { P.Grav, P.Bubble };
        }

        static void BuildTutorials(Transform c)
        {
            GameObject t0 = gm.tutorial0GO = Ui.Obj("Tutorial0", c, 0, 0, 1242, 2208);
            Tutorial0 tut0 = t0.AddComponent<Tutorial0>();
            tut0.bg = Ui.Img("BG", t0.transform, 0, -120, 1242, 1968);
            Button play = Ui.Btn("PlayButton", t0.transform, 0, -550, 600, 200, gm, "OnPlayButtonClicked", "PLAY");
            tut0.playButton = play.gameObject;
            // Over the first level item: the level's own handler with level 0.
            Button lvl = Ui.Btn("LevelButton", t0.transform, 0, 0, 551, 716);
            Ui.TopLeft(lvl.gameObject);
            Ui.On(lvl, lvl.gameObject.AddComponent<LevelItem>(), "OnLevelButtonClicked");
            tut0.levelButton = lvl.gameObject;
            // Over the first puzzle item: child 0 holds the title text, child 1 the 2 x 2 letters.
            Button pz = Ui.Btn("PuzzleButton", t0.transform, 0, 0, 551, 551);
            Ui.TopLeft(pz.gameObject);
            Ui.On(pz, pz.gameObject.AddComponent<PuzzleItem>(), "OnPuzzleButtonClicked");
            Ui.On(pz, tut0, "EndTutorial");
            Ui.Txt("Text", Ui.Obj("Title", pz.transform, 275, -40, 551, 70).transform, 0, 0, 551, 70, "", 48);
            Transform letters = Ui.Obj("Letters", pz.transform, 0, 0, 551, 551).transform;
            // GameManager places each letter by its left edge and its row's centre.
            for (int i = 0; i < 4; i++) Ui.Txt("Letter" + i, letters, 0, 0, 275, 275, "", 100).rectTransform.pivot = new Vector2(0f, 0.5f);
            tut0.puzzleButton = pz.gameObject;
            foreach (GameObject g in new[] { play.gameObject, lvl.gameObject, pz.gameObject }) g.SetActive(false);
            t0.SetActive(false);

            gm.tutorial1GO = Ui.Img("Tutorial1", c, 0, 0, 1242, 2208, false).gameObject;
            gm.tutorial1GO.AddComponent<Animator>();
            // Its look and its hiding (DestroyTutorial1) come from an animation controller that is not in
            // the project: here it is blank and takes no touches.
            gm.tutorial1GO.GetComponent<Image>().raycastTarget = false;
            gm.tutorial1GO.GetComponent<Image>().color = new Color(1f, 1f, 1f, 0f);

            GameObject t2 = gm.tutorial2GO = Ui.Obj("Tutorial2", c, 0, 0, 1242, 2208);
            Tutorial2 tut2 = t2.AddComponent<Tutorial2>();
            tut2.bg = Ui.Img("BG", t2.transform, 0, 0, 1242, 2208);
            Button bl = Ui.Btn("LetterHintButton", t2.transform, -450, -1000, 260, 140, board, "HintLetter", "HINT_LETTER");
            Ui.On(bl, tut2, "LetterClickedInit");
            Button bc = Ui.Btn("CategoryHintButton", t2.transform, 450, -1000, 260, 140, board, "HintCategory", "HINT_CATEGORY");
            Ui.On(bc, tut2, "EndTutorial");
            tut2.btn_letter = bl.gameObject;
            tut2.btn_category = bc.gameObject;
            bl.gameObject.SetActive(false);
            bc.gameObject.SetActive(false);
            t2.SetActive(false);

            Image hand = Ui.Img("Hand", c, 0, 0, 200, 200, false);
            hand.raycastTarget = false;
            gm.hand = hand.gameObject;
        }

        static void BuildPuzzleComplete(Transform c)
        {
            // Active at build: its Awake sets the instance and hides it.
            GameObject s = Ui.Obj("PuzzleCompleteScreen", c, 0, 0, 1242, 2208);
            PuzzleCompleteScreen pc = s.AddComponent<PuzzleCompleteScreen>();
            pc.whitePanel = Ui.Img("WhitePanel", s.transform, 0, 0, 1242, 2208);
            pc.whitePanel.enabled = false;
            GameObject panel = pc.panel = Ui.Obj("Panel", s.transform, 0, 0, 1242, 2208);
            Transform p = panel.transform;
            pc.levelLogoBack = Ui.Img("LevelLogoBack", p, 0, 200, 760, 760);
            pc.levelLogoMask = Ui.Img("LevelLogoMask", p, 0, 200, 760, 760);
            pc.levelLogoMask.gameObject.AddComponent<Mask>();
            pc.levelLogo = Ui.Img("LevelLogo", pc.levelLogoMask.transform, 0, 0, 760, 760);
            pc.gzText = Ui.Txt("GzText", p, 0, 750, 1100, 120, "", 96);
            pc.levelCompletedText = Ui.Txt("LevelCompletedText", p, 0, -300, 1100, 100, "", 64);
            pc.levelDescriptionText = Ui.Txt("LevelDescriptionText", p, 0, -450, 1100, 200, "", 48);
            pc.btn_nextLevel = Ui.Btn("NextLevelButton", p, 0, -750, 500, 160, pc, "ShowNextLevelIntroInit", "NEXT");
            pc.btn_nextLevel.transform.localScale = Vector3.zero;
        }

        static void BuildAnimatedCoin(Transform c)
        {
            GameObject s = gm.animatedCoinScreen = Ui.Obj("AnimatedCoin", c, 0, 0, 1242, 2208);
            AnimatedCoin ac = s.AddComponent<AnimatedCoin>();
            ac.newCoinPrefab = P.Coin;
            Ui.Img("BG", s.transform, 0, 0, 1242, 2208).color = new Color(0f, 0f, 0f, 0.5f);
            GameObject g = ac.coinGroup = Ui.Scale0(Ui.Obj("CoinGroup", s.transform, 0, 0, 800, 800));
            Ui.Img("CoinImage", g.transform, 0, 100, 300, 300);
            ac.coinsText = Ui.Txt("CoinsText", g.transform, 0, -120, 800, 100, "", 72);
            ac.infoText = Ui.Txt("InfoText", g.transform, 0, -240, 800, 100, "", 48);
            Image counter = Ui.Img("CoinCounter", s.transform, 450, 984, 260, 96);
            ac.hintsItem = counter.gameObject.AddComponent<HintsItemDummy>();
            ac.hintsItem.txt_hints = Ui.Txt("Coins", counter.transform, 30, 0, 160, 80, "", 48);
            ac.btn_continue = Ui.Btn("ContinueButton", s.transform, 0, -600, 500, 160, ac, "OnContinueButtonClicked", "CONTINUE").gameObject;
            ac.btn_continue.SetActive(false);
            s.SetActive(false);
        }

        // A window shown by scaling its object up: a title and a close button in the given container.
        static Transform Window(Transform into, string titleKey, Object closeTarget, string closeMethod, float h = 1500)
        {
            Ui.Txt("Title", into, 0, h / 2 - 90, 900, 100, "", 72, titleKey);
            if (closeTarget != null) Ui.Btn("CloseButton", into, 420, h / 2 - 90, 140, 140, closeTarget, closeMethod, "CLOSE");
            return into;
        }

        static void BuildStore(Transform c)
        {
            GameObject s = Ui.Scale0(Ui.Img("StoreWindow", c, 0, 0, 1076, 850).gameObject);
            StoreWindow sw = s.AddComponent<StoreWindow>();
            gm.purchaser = s.AddComponent<Purchaser>();
            sw.IAPPanel = Ui.Obj("IAPPanel", s.transform, 0, 0, 1076, 1500, false);
            Window(sw.IAPPanel.transform, "STORE", sw, "HideStore");
            sw.products = Ui.Obj("Products", sw.IAPPanel.transform, 0, -100, 1000, 1200);
            sw.productPrefab = P.Product;
            sw.icons = Ui.Sprites("coins", 6, 160, 160);
            sw.dealIcons = new[] { Ui.Sprite("best deal", 260, 60), Ui.Sprite("most popular", 260, 60) };
            sw.footerSprite = Ui.Sprite("footer", 1000, 220);
            sw.productTexts = new string[0];
            sw.pricesTexts = new string[0];
        }

        static void BuildSpinWheel(Transform c)
        {
            SpinWheel sw = Ui.Obj("SpinWheel", c, 0, 0, 1076, 1700).AddComponent<SpinWheel>();
            GameObject p = sw.spinWheelPanel = Ui.Scale0(Ui.Img("SpinWheelPanel", sw.transform, 0, 0, 1076, 1700, false).gameObject);
            Window(p.transform, "SPIN", sw, "HideWheel", 1700);
            sw.wheelParts = Ui.Obj("Wheel", p.transform, 0, 150, 700, 700);
            Ui.Img("Pointer", p.transform, 0, 530, 80, 100);
            sw.spinText = Ui.Txt("SpinText", p.transform, 0, -330, 1000, 80, "", 48);
            sw.hintsButton = Ui.Img("Coins", p.transform, 0, -430, 260, 96).gameObject;
            sw.hintsText = Ui.Txt("Text", sw.hintsButton.transform, 30, 0, 160, 80, "", 48);
            Ui.Btn("SpinButton", p.transform, 0, -600, 500, 160, sw, "SpinTheWheel", "SPIN");
            sw.coinAnimationStartPos = Ui.Rt(Ui.Obj("CoinStart", p.transform, 0, -600, 10, 10));
            sw.coinAnimationEndPos = Ui.Rt(Ui.Obj("CoinEnd", p.transform, 450, 984, 10, 10));
            sw.wheelPartPrefab = P.WheelPart;
            sw.coinImage = Ui.Sprite("coin", 120, 120);
            sw.sprites = new[] { Ui.Sprite("free spin", 100, 100), Ui.Sprite("coins", 100, 100), Ui.Sprite("no luck", 100, 100) };
        }

        static void BuildDaily(Transform c)
        {
            GameObject w = Ui.Scale0(Ui.Obj("DailyHintWindow", c, 0, 0, 1076, 900));
            DailyHintWindow dw = w.AddComponent<DailyHintWindow>();
            GameObject p = dw.DailyWindowPanel = Ui.Img("DailyWindowPanel", w.transform, 0, 0, 1076, 900).gameObject;
            Window(p.transform, "DAILY_REWARD", null, null, 900);
            dw.dayTexts = new Text[5];
            dw.hintsTexts = new Text[5];
            dw.bgImages = new Image[5];
            dw.checkIcons = new GameObject[5];
            dw.hintIcons = new GameObject[5];
            for (int i = 0; i < 5; i++)
            {
                Image bg = dw.bgImages[i] = Ui.Img("Day" + i, p.transform, -420 + i * 210, 60, 190, 400);
                dw.dayTexts[i] = Ui.Txt("DayText", bg.transform, 0, 150, 190, 60, "", 36);
                dw.hintIcons[i] = Ui.Img("HintIcon", bg.transform, 0, 20, 120, 120).gameObject;
                dw.hintsTexts[i] = Ui.Txt("HintsText", bg.transform, 0, -120, 190, 60, "", 36);
                dw.checkIcons[i] = Ui.Scale0(Ui.Img("Check", bg.transform, 0, 20, 100, 100).gameObject);
            }
            dw.bgSprites = new[] { Ui.Sprite("past day", 190, 400), Ui.Sprite("today", 190, 400), Ui.Sprite("later day", 190, 400) };
            dw.btnCollect = Ui.Btn("CollectButton", p.transform, 0, -320, 500, 150, dw, "OnCollectButtonClicked", "COLLECT");
        }

        static void BuildLanguage(Transform c)
        {
            GameObject w = Ui.Scale0(Ui.Obj("LanguageWindow", c, 0, 0, 1076, 1100));
            LanguageWindow lw = w.AddComponent<LanguageWindow>();
            GameObject p = lw.LanguagePanel = Ui.Img("LanguagePanel", w.transform, 0, 0, 1076, 1100, false).gameObject;
            Window(p.transform, "LANGUAGE", lw, "HideLanguage", 1100);
            string[] keys = { "ENGLISH", "GERMAN", "SPANISH", "TURKISH" };
            Image[] icons = new Image[4];
            for (int i = 0; i < 4; i++)
            {
                Button b = Ui.Btn(keys[i].Substring(0, 1) + keys[i].Substring(1).ToLower(), p.transform, 0, 250 - i * 180, 800, 150, null, null, keys[i]);
                Ui.On(b, lw, "SelectLanguage", i);
                LanguageItem li = b.gameObject.AddComponent<LanguageItem>();
                Ui.Trigger(b.gameObject, EventTriggerType.PointerDown, li, "OnPointerDown");
                Ui.Trigger(b.gameObject, EventTriggerType.PointerUp, li, "OnPointerUp");
                icons[i] = Ui.Img("Check", b.transform, 330, 0, 80, 80);
                icons[i].enabled = false;
            }
            lw.iconEN = icons[0];
            lw.iconGER = icons[1];
            lw.iconSPA = icons[2];
            lw.iconTR = icons[3];
        }

        static void BuildInvite(Transform c)
        {
            GameObject w = Ui.Scale0(Ui.Img("FBInviteWindow", c, 0, 0, 1076, 1800).gameObject);
            FBInviteWindow iw = w.AddComponent<FBInviteWindow>();
            menu.FbInviteWindow = iw;
            Window(w.transform, "INVITE_FRIENDS", iw, "HideInviteWindow", 1800);
            iw.subTitleText = Ui.Txt("SubTitle", w.transform, 0, 680, 1000, 100, "", 40);
            GameObject f = Ui.Obj("FBInvitation", w.transform, 0, -100, 1076, 1500, false);
            FBInvitiation fi = iw.fbInvitation = f.AddComponent<FBInvitiation>();
            GameObject[] states = new GameObject[6];
            string[] names = { "Loading", "ConnectionError", "NeedPermission", "NoFriend", "NoInvitableFriend", "Ready" };
            string[] keys = { "LOADING", "CONNECTIONPROBLEM", "FB_PERMISSION", "NO_FB_FRIEND", "NO_INVITABLE_FRIEND", null };
            for (int i = 0; i < 6; i++)
            {
                states[i] = Ui.Obj(names[i], f.transform, 0, 0, 1076, 1500, false);
                if (keys[i] != null) Ui.Txt("Text", states[i].transform, 0, 200, 1000, 200, "", 48, keys[i]);
            }
            UIUpdaterByState ui = new UIUpdaterByState();
            Ui.Set(ui, "states", states);
            Ui.Set(fi, "uiUpdater", ui);
            Ui.Btn("PermissionButton", states[2].transform, 0, -100, 500, 150, fi, "GetFBPermissionBtnClicked", "OK");
            Transform r = states[5].transform;
            InputField search = Ui.Img("SearchField", r, 0, 650, 900, 100).gameObject.AddComponent<InputField>();
            Ui.Set(search, "m_Placeholder", Ui.Txt("Placeholder", search.transform, 0, 0, 900, 100, "", 44, "SEARCH"));
            Ui.Set(search, "m_TextComponent", Ui.Txt("Text", search.transform, 0, 0, 900, 100, "", 44));
            search.onValueChanged.AddPersistentListener(fi, "OnSearchTextChanged");
            Ui.Set(fi, "searchInputField", search);
            GameObject list = Ui.Img("FriendList", r, -450, 560, 900, 1000).gameObject;
            Ui.TopLeft(list);
            PerformedItemList pl = Paged(list, out Transform content);
            GridLayout.On(content.gameObject, 900, 120, 10, 1);
            fi.fbItemContent = content;
            Ui.Set(fi, "parentOfItemList", list.transform);
            Ui.Set(fi, "performedItemList", pl);
            Ui.Set(fi, "fbInvitationPrefab", P.FriendItem);
            Slider slider = Ui.Obj("Slider", r, 0, -530, 800, 40).AddComponent<Slider>();
            slider.interactable = false;
            Ui.Set(fi, "userCountSlider", slider);
            Ui.Set(fi, "rewardInfoText", Ui.Txt("RewardInfoText", r, 0, -470, 900, 60, "", 36));
            Ui.Set(fi, "sliderRewardAmountText", Ui.Txt("SliderRewardAmountText", r, 460, -530, 120, 60, "", 36));
            Ui.Set(fi, "inviteBtn", Ui.Btn("InviteButton", r, 0, -650, 500, 150, fi, "OnInviteBtnClicked", "INVITE"));
        }

        // A scrolled list (masked to its view) that adds its items a page at a time (PerformedItemList) under
        // a Content child that grows with them.
        static PerformedItemList Paged(GameObject view, out Transform content)
        {
            GameObject ct = Ui.Obj("Content", view.transform, 0, 0, Ui.Rt(view).sizeDelta.x, 100);
            Ui.TopLeft(ct);
            ct.AddComponent<ContentSizeFitter>().verticalFit = ContentSizeFitter.FitMode.PreferredSize;
            view.AddComponent<Mask>();
            ScrollRect sr = view.AddComponent<ScrollRect>();
            sr.content = Ui.Rt(ct);
            sr.horizontal = false;
            PerformedItemList pl = view.AddComponent<PerformedItemList>();
            Ui.Set(pl, "scrollRect", sr);
            Ui.Set(pl, "contentRectTransform", Ui.Rt(ct));
            Ui.Set(pl, "pageItemCount", 50);
            Ui.Set(pl, "refreshTreshold", new Vector2(0f, 0.1f));
            Ui.Set(pl, "moveWay", PerformedItemList.MOVE_WAY.TOP_TO_BOTTOM);
            content = ct.transform;
            return pl;
        }

        static void BuildAvatar(Transform c)
        {
            AvatarSelectionWindow aw = Ui.Obj("AvatarSelectionWindow", c, 0, 0, 1076, 1400).AddComponent<AvatarSelectionWindow>();
            menu.avatarSelectionWindow = aw;
            GameObject s = aw.AvatarSelection = Ui.Scale0(Ui.Img("AvatarSelection", aw.transform, 0, 0, 1076, 1400, false).gameObject);
            AvatarSelection av = aw.avatar = s.AddComponent<AvatarSelection>();
            Window(s.transform, "AVATAR", aw, "Hide", 1400);
            GameObject list = Ui.Img("AvatarList", s.transform, -450, 500, 900, 1100).gameObject;
            Ui.TopLeft(list);
            Ui.Set(av, "performedItemList", Paged(list, out Transform content));
            GridLayout.On(content.gameObject, 220, 220, 6, 4);
            Ui.Set(av, "content", content);
            Ui.Set(av, "itemPrefab", P.AvatarItem);
            Ui.Set(av, "toggleGroup", s.AddComponent<ToggleGroup>());
            Ui.Set(av, "selectedPhotoBgColor", new Color(0.27f, 0.7f, 0.61f));
            Ui.Set(av, "deselectedPhotoBgColor", Color.white);
        }

        static void BuildAccountPick(Transform c)
        {
            GameObject w = Ui.Scale0(Ui.Img("AccountPickWindow", c, 0, 0, 1076, 1400, false).gameObject);
            AccountPickWindow ap = gm.accountPickWindow = w.AddComponent<AccountPickWindow>();
            ap.window = w;
            ap.userStateRowPrefab = P.UserStateRow;
            Transform fb = Ui.Obj("FacebookAccount", w.transform, -270, 0, 500, 1200).transform;
            ap.fb_photo = Ui.Img("Photo", fb, 0, 450, 200, 200).gameObject.AddComponent<Photo>();
            ap.fb_photo.photoRenderer = ap.fb_photo.GetComponent<Image>();
            ap.fb_username = Ui.Txt("UserName", fb, 0, 300, 480, 80, "", 44);
            ap.fbAccountHintText = Ui.Txt("Coins", fb, 0, 200, 480, 80, "", 44);
            ap.fbAccountStateContent = StateRows(fb);
            Ui.Btn("SelectButton", fb, 0, -480, 400, 140, ap, "AccountFacebookSelect", "OK");
            Transform dev = Ui.Obj("DeviceAccount", w.transform, 270, 0, 500, 1200).transform;
            ap.deviceAccountHintText = Ui.Txt("Coins", dev, 0, 200, 480, 80, "", 44);
            ap.deviceAccountStateContent = StateRows(dev);
            Ui.Btn("SelectButton", dev, 0, -480, 400, 140, ap, "AccountDeviceSelect", "OK");
        }

        // The list of an account's progress rows (language, level, puzzle), one under another.
        static RectTransform StateRows(Transform panel)
        {
            GameObject rows = Ui.Obj("States", panel, -230, 100, 460, 400);
            Ui.TopLeft(rows);
            GridLayout.On(rows, 460, 60, 4, 1);
            return Ui.Rt(rows);
        }

        static void BuildRating(Transform c)
        {
            RatingWindow rw = header.ratingWindow = Ui.Obj("RatingWindow", c, 0, 0, 1242, 2208).AddComponent<RatingWindow>();
            GameObject p = Ui.Img("RatingPanel", rw.transform, 0, -783, 1076, 900, false).gameObject;
            rw.ratingWindow = p.transform;
            Window(p.transform, "RATE", rw, "Hide", 900);
            Image[] stars = new Image[5];
            for (int i = 0; i < 5; i++)
            {
                Button s = Ui.Btn("Star" + i, p.transform, -400 + i * 200, 50, 160, 160);
                Ui.On(s, rw, "SelectRate", i);
                stars[i] = s.GetComponent<Image>();
            }
            Ui.Set(rw, "starImages", stars);
            Ui.Set(rw, "deselectedColor", new Color(0.6f, 0.6f, 0.6f));
            Ui.Set(rw, "selectedColor", new Color(1f, 0.8f, 0.1f));
            Ui.Set(rw, "rateBtn", Ui.Btn("RateButton", p.transform, 0, -280, 500, 150, rw, "OnRateBtnClicked", "RATE"));
        }
    }
}
