// The prefabs the main scene's scripts copy (the editor's prefab assets). They live under an inactive
// holder in the scene and are active themselves, so Instantiate copies come out active; buttons inside
// them are wired by persistent calls, so each copy calls its own component.
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Common.UI;

namespace Player.Scenes
{
    public sealed class Prefabs
    {
        public GameObject Letter, BlankLetter, BlankWord, LevelItem, PuzzleItem, PuzzleLetter, Product, WheelPart,
            Coin, UserStateRow, FriendItem, AvatarItem, LevelProgressItem;
        public ParticleSystem Grav, Bubble;

        public static Prefabs Build(Transform parent)
        {
            Prefabs p = new Prefabs();
            Transform h = Ui.Obj("Prefabs", parent, 0, 0, 1242, 2208, false).transform;

            // Board letter: child 0 "Image", then "Text" in the colour Letter fades back to; tagged and with a
            // collider for the drag raycast.
            GameObject l = p.Letter = Ui.Obj("Letter", h, 0, 0, 300, 300);
            l.tag = "Letter";
            l.AddComponent<Letter>();
            l.AddComponent<BoxCollider2D>().size = new Vector2(300, 300);
            Ui.Img("Image", l.transform, 0, 0, 300, 300).sprite = Ui.Sprite("letter", 300, 300);
            Ui.Txt("Text", l.transform, 0, 0, 300, 300, "", 225).color = new Color(0.1875f, 0.23046875f, 0.28125f);

            // Slot of a hidden word: its Image is the slot background; letter, image and hint start hidden.
            Image bl = Ui.Img("BlankLetter", h, 0, 0, 62, 62);
            p.BlankLetter = bl.gameObject;
            bl.gameObject.tag = "BlankLetter";
            BlankLetter blc = bl.gameObject.AddComponent<BlankLetter>();
            blc.letterImage = Ui.Img("LetterImage", bl.transform, 0, 0, 62, 62, false);
            blc.letterText = Ui.Txt("LetterText", bl.transform, 0, 0, 62, 62, "", 32);
            blc.hintLetterText = Ui.Txt("HintLetterText", bl.transform, 0, 0, 62, 62, "", 32);
            blc.letterText.gameObject.SetActive(false);
            blc.hintLetterText.gameObject.SetActive(false);

            // Hidden word (panel line entry and list row): child 0 is the category text, letters follow.
            GameObject bw = p.BlankWord = Ui.Obj("BlankWord", h, 0, 0, 1242, MainScene.BoardItemHeight);
            Ui.TopLeft(bw);
            BlankWord bwc = bw.AddComponent<BlankWord>();
            bwc.categoryText = Ui.Txt("CategoryText", bw.transform, 0, -60, 700, 60, "", 32);
            bwc.categoryText.enabled = false;

            // Level list entry (top-left pivot, as the list lays its rows out).
            Button lb = Ui.Btn("LevelItem", h, 0, 0, 551, 716);
            p.LevelItem = lb.gameObject;
            Ui.TopLeft(p.LevelItem);
            LevelItem li = p.LevelItem.AddComponent<LevelItem>();
            li.levelButton = Ui.On(lb, li, "OnLevelButtonClicked");
            li.levelImage = Ui.Img("LevelImage", lb.transform, 275, -300, 400, 400);
            li.levelText = Ui.Txt("LevelText", lb.transform, 275, -590, 520, 80, "", 48);
            GameObject pb = Ui.Obj("ProgressBar", lb.transform, 275, -670, 500, 35);
            LevelProgressBarItem lpb = li.progressBar = pb.AddComponent<LevelProgressBarItem>();
            lpb.progressBar = Ui.Img("Bar", pb.transform, -250, 0, 0, 35);
            lpb.progressBar.rectTransform.pivot = new Vector2(0f, 0.5f);
            lpb.progressBarGreen = Ui.Img("BarGreen", pb.transform, 0, 0, 500, 35, false);

            // Puzzle list entry: child 0 title, child 1 the letter grid, then the check mark.
            Button pbtn = Ui.Btn("PuzzleItem", h, 0, 0, 551, 551);
            p.PuzzleItem = pbtn.gameObject;
            Ui.TopLeft(p.PuzzleItem);
            PuzzleItem pi = p.PuzzleItem.AddComponent<PuzzleItem>();
            pi.puzzleButton = Ui.On(pbtn, pi, "OnPuzzleButtonClicked");
            pbtn.interactable = false;
            pi.puzzleText = Ui.Txt("PuzzleText", pbtn.transform, 275, -40, 551, 70, "", 48);
            Ui.TopLeft(Ui.Obj("Letters", pbtn.transform, 0, 0, 551, 551));
            pi.checkImage = Ui.Img("Check", pbtn.transform, 500, -50, 80, 80);
            pi.checkImage.enabled = false;

            GameObject pl = p.PuzzleLetter = Ui.Obj("PuzzleLetter", h, 0, 0, 100, 100);
            pl.AddComponent<Text>().fontSize = 100;
            pl.AddComponent<PuzzleIconLetter>();

            // Store row: press feedback through its EventTrigger; ProductItem adds the click entry itself.
            Image prow = Ui.Img("ProductRow", h, 0, 0, 1000, 220);
            p.Product = prow.gameObject;
            ProductItem pr = p.Product.AddComponent<ProductItem>();
            Ui.Trigger(p.Product, EventTriggerType.PointerDown, pr, "OnPointerDown");
            Ui.Trigger(p.Product, EventTriggerType.PointerUp, pr, "OnPointerUp");
            pr.productIcon = Ui.Img("Icon", prow.transform, -400, 0, 160, 160);
            pr.productText = Ui.Txt("ProductText", prow.transform, -80, 30, 420, 70, "", 56);
            pr.bonusText = Ui.Txt("BonusText", prow.transform, -80, -50, 420, 50, "", 36);
            pr.priceText = Ui.Txt("PriceText", prow.transform, 330, -20, 280, 80, "", 56);
            pr.dealImage = Ui.Img("DealImage", prow.transform, 330, 75, 260, 60);
            pr.dealText = Ui.Txt("DealText", pr.dealImage.transform, 0, 0, 260, 60, "", 32);

            // Wheel slice: child 0 icon, child 1 value text.
            Image wp = Ui.Img("WheelPart", h, 0, 0, 700, 700);
            p.WheelPart = wp.gameObject;
            wp.type = Image.Type.Filled;
            p.WheelPart.AddComponent<WheelPart>();
            Ui.Img("Icon", wp.transform, 0, 250, 100, 100);
            Ui.Txt("ValueText", wp.transform, 0, 200, 160, 60, "", 48);

            p.Coin = Ui.Img("Coin", h, 0, 0, 120, 120).gameObject;

            GameObject usr = p.UserStateRow = Ui.Obj("UserStateRow", h, 0, 0, 460, 60);
            UserStateRowPrefab us = usr.AddComponent<UserStateRowPrefab>();
            us.languageText = Ui.Txt("LanguageText", usr.transform, -150, 0, 160, 60, "", 36);
            us.levelText = Ui.Txt("LevelText", usr.transform, 40, 0, 120, 60, "", 36);
            us.puzzleText = Ui.Txt("PuzzleText", usr.transform, 180, 0, 120, 60, "", 36);

            // Friend row of the invite list: a toggle with the friend's photo and first name.
            Image fr = Ui.Img("FriendItem", h, 0, 0, 900, 120);
            p.FriendItem = fr.gameObject;
            p.FriendItem.AddComponent<Toggle>().isOn = false;
            FBInvitationItem fi = p.FriendItem.AddComponent<FBInvitationItem>();
            Image fpic = Ui.Img("Photo", fr.transform, -380, 0, 100, 100);
            Photo fph = fpic.gameObject.AddComponent<Photo>();
            fph.photoRenderer = fpic;
            Ui.Set(fi, "photo", fph);
            Ui.Set(fi, "nameText", Ui.Txt("NameText", fr.transform, 0, 0, 560, 80, "", 48));

            // Avatar choice: a toggle whose Image is the selection background, the picture inside.
            Image av = Ui.Img("AvatarItem", h, 0, 0, 220, 220);
            p.AvatarItem = av.gameObject;
            p.AvatarItem.AddComponent<Toggle>().isOn = false;
            p.AvatarItem.AddComponent<Photo>().photoRenderer = Ui.Img("Picture", av.transform, 0, 0, 200, 200);

            // Level slider entry: a layout slot holding the item the slider shows and hides.
            p.LevelProgressItem = Ui.Obj("LevelProgressItem", h, 0, 0, 334, 334);
            GameObject lpi = Ui.Obj("Item", p.LevelProgressItem.transform, 0, 0, 334, 334);
            SlidingLevelProgressItem sl = lpi.AddComponent<SlidingLevelProgressItem>();
            sl.rect = Ui.Rt(lpi);
            sl.smallScaleValue = 0.6f;
            sl.largeScaleValue = 1f;
            sl.image = Ui.Img("Icon", lpi.transform, 0, 30, 300, 300);
            sl.text = Ui.Txt("Name", lpi.transform, 0, -150, 334, 60, "", 36);

            p.Grav = Ui.Obj("GravParticle", h).AddComponent<ParticleSystem>();
            p.Bubble = Ui.Obj("BubbleParticle", h).AddComponent<ParticleSystem>();
            return p;
        }
    }
}
