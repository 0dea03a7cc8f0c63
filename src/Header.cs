/*
 * Runs the top bar over the menu screens. ChangeState picks which logos, back button and hints
 * button show for the main, level-select, puzzle-select and in-game views. On the main view it
 * also sets the invention text, level icon, progress ticks and slider from the saved progress
 * count, which is stored under GameManager's progressStr key. Back and menu clicks are routed by
 * the current menuState, and the level and puzzle back handlers call ChangeState themselves, so
 * the stored state and the visible screen change together.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class Header : MonoBehaviour
{
	/// <summary>
	/// Set in Awake to the Header that woke last; LanguageWindow and other scripts reach the bar
	/// through it, so it is unset until Awake has run.
	/// </summary>
	public static Header instance;
	/// <summary>
	/// Last state passed to ChangeState; BackButtonClicked dispatches on it and LanguageWindow
	/// reads it to decide whether a language pick needs confirming.
	/// </summary>
	public Header.MenuState menuState;
	public ProgressBarItem progressBar;
	public GameObject backButton;
	public bool menuOpen;
	public GameObject menuPanel;
	public Image menuImage;
	public Image closeImage;
	public Image menuVideoImage;
	public Image WCLogo;
	public Image levelIcon;
	public GameObject closeMenuPanel;
	public GameObject puzzleLogo;
	public Image puzzleLevelImage;
	public Text puzzleLevelText;
	public GameObject gameLogo;
	public Image gameImage;
	public Text gameLevelText;
	public Text gamePuzzleText;
	public Sprite spr_wordCraft;
	public Text text_invention;
	public GameObject hintsButton;
	public Text text_hints;
	public Text text_bonus;
	public RatingWindow ratingWindow;

	private void Awake ()
	{
		Header.instance = this;
	}

	public void ChangeState (Header.MenuState state)
	{
		this.menuState = state;
		User.RefreshLoginState ();
		// Progress counts solved puzzles at ten per level, so the remainder is the tick within the
		// current level: progress 47 gives tick 7 of level index 4. The main-view branches below
		// may override it.
		this.progressBar.TickIndex = PlayerPrefs.GetInt (GameManager.instance.progressStr) % 10;
		if (state == Header.MenuState.Main) {
			Debug.Log ("progressStr = " + GameManager.instance.progressStr);
			this.hintsButton.SetActive (true);
			this.backButton.SetActive (false);
			this.WCLogo.sprite = this.spr_wordCraft;
			((Component)this.WCLogo).gameObject.SetActive (true);
			this.puzzleLogo.SetActive (false);
			this.gameLogo.SetActive (false);
			// When progressStr is this key, saved progress is not used for the text; the first
			// level is shown with zero ticks.
			if (GameManager.instance.progressStr == "puzzleProgress") {
				this.text_invention.text = Localization.GetText ("INVENTIONTEXT", (object)PuzzleDB.Levels [0].levelName);
				this.progressBar.TickIndex = 0;
				this.levelIcon.sprite = GameManager.instance.levelIconsArr [0];
			} else if (PlayerPrefs.GetInt (GameManager.instance.progressStr) < 900) {
				Debug.Log (string.Concat (new object[] {
					"----- ",
					PlayerPrefs.GetInt (GameManager.instance.progressStr)
				}));
				this.text_invention.text = Localization.GetText ("INVENTIONTEXT", (object)PuzzleDB.Levels [PlayerPrefs.GetInt (GameManager.instance.progressStr) / 10].levelName);
				this.levelIcon.sprite = GameManager.instance.levelIconsArr [PlayerPrefs.GetInt (GameManager.instance.progressStr) / 10];
				GameManager.instance.progressSliding.Progress = (float)PlayerPrefs.GetInt (GameManager.instance.progressStr);
			} else {
				this.text_invention.text = Localization.GetText ("CONGRATULATIONS") + "\n" + Localization.GetText ("LANGUAGECOMPLETED");
				this.levelIcon.sprite = GameManager.instance.levelIconsArr [89];
				this.progressBar.TickIndex = 10;
				GameManager.instance.progressSliding.Progress = 900f;
			}
			int num = PlayerPrefs.GetInt (GameManager.instance.progressStr);
			// Asks for a rating from 30 solved puzzles on until is_rated is set. Storing the
			// current progress keeps the window closed until progress passes it: shown at 30, not
			// again at 30, shown again at 31.
			if (num >= 30 && PlayerPrefs.GetInt ("is_rated", 0) == 0 && num > PlayerPrefs.GetInt ("last_rate_progress", -1)) {
				ratingWindow.Show ();
				PlayerPrefs.SetInt ("last_rate_progress", num);
			}

			// Until the tutorial2 key is saved, each screen points the hand icon at its own step:
			// 0 on main, 1 on level select, 2 on puzzle select.
			if (!PlayerPrefs.HasKey ("tutorial2")) {
				GameManager.instance.ShowHandIcon (0);
			}

		} else if (state == Header.MenuState.Level) {
			this.hintsButton.SetActive (false);
			this.backButton.SetActive (true);
			this.WCLogo.sprite = this.spr_wordCraft;
			((Component)this.WCLogo).gameObject.SetActive (true);
			this.puzzleLogo.SetActive (false);
			this.gameLogo.SetActive (false);

			if (!PlayerPrefs.HasKey ("tutorial2")) {
				GameManager.instance.ShowHandIcon (1);
			}

		} else if (state == Header.MenuState.Puzzle) {
			this.hintsButton.SetActive (false);
			this.backButton.SetActive (true);
			((Component)this.WCLogo).gameObject.SetActive (true);
			this.gameLogo.SetActive (false);

			if (!PlayerPrefs.HasKey ("tutorial2")) {
				GameManager.instance.ShowHandIcon (2);
			}

		} else if (state == Header.MenuState.Game) {
			this.hintsButton.SetActive (true);
			this.backButton.SetActive (false);
			// Numbers puzzles across levels from 1: zero-based level 2 and puzzle 3 show as puzzle
			// 24.
			this.gamePuzzleText.text = Localization.GetText ("PUZZLE") + " " + (GameManager.instance.selectedLevel * 10 + GameManager.instance.selectedPuzzle + 1);
			this.gameLogo.SetActive (true);
			((Component)this.WCLogo).gameObject.SetActive (false);
			this.puzzleLogo.SetActive (false);
		}
		Debug.Log ("State changed to " + state);
		// Runs for every state and reads saved progress rather than the selected level, so the
		// icon size and bonus text follow progress even in the game view.
		this.SetLevelIconSize ();
	}

	public void AwardCoins ()
	{
		// The coin amount is the selected level's levelHint value, recorded as a LEVEL
		// transaction.
		GameManager.instance.ShowCoinAnimation (PuzzleDB.Levels [GameManager.instance.selectedLevel].levelHint, User.TransactionType.LEVEL, -1);
	}

	/// <summary>
	/// Fits the progress level's icon inside a 100 by 75 box without distortion by scaling both
	/// sides by the smaller ratio, and shows that level's levelHint as the bonus. Example: a 200 by
	/// 100 sprite gives ratios 0.5 and 0.75, so it is drawn 100 by 50.
	/// </summary>
	public void SetLevelIconSize ()
	{
		Vector2 vector2;
		if (PlayerPrefs.GetInt (GameManager.instance.progressStr) < 900) {
			Rect rect = GameManager.instance.levelIconsArr [PlayerPrefs.GetInt (GameManager.instance.progressStr) / 10].rect;
			vector2 = rect.size;
			this.text_bonus.text = "x" + PuzzleDB.Levels [PlayerPrefs.GetInt (GameManager.instance.progressStr) / 10].levelHint;
		} else {
			Rect rect = GameManager.instance.levelIconsArr [89].rect;
			vector2 = rect.size;
			this.text_bonus.text = "x" + PuzzleDB.Levels [89].levelHint;
		}
		float num1 = 100f / vector2.x;
		float num2 = 75f / vector2.y;
		if ((double)num1 < (double)num2)
			((Graphic)this.levelIcon).rectTransform.sizeDelta = vector2 * num1;
		else
			((Graphic)this.levelIcon).rectTransform.sizeDelta = vector2 * num2;
	}

	public void BackButtonClicked ()
	{
		// In the main state there is no back target, so the click does nothing.
		if (this.menuState == Header.MenuState.Level)
			this.LevelSelectBackButtonClicked ();
		else if (this.menuState == Header.MenuState.Puzzle)
			this.PuzzleSelectBackButtonClicked ();
		else {
			if (this.menuState != Header.MenuState.Game)
				return;
			this.BoardBackButtonClicked ();
		}
	}

	public void LevelSelectBackButtonClicked ()
	{
		// Back navigation on the select screens is ignored until the tutorial2 key exists.
		if (!PlayerPrefs.HasKey ("tutorial2"))
			return;
		AudioManager.instance.PlaySound (0);
		GameManager.instance.levelSelect.SetActive (false);
		GameManager.instance.levelItemList.removeItems ();
		GameManager.instance.mainMenu.SetActive (true);
		this.ChangeState (Header.MenuState.Main);
	}

	public void PuzzleSelectBackButtonClicked ()
	{
		if (!PlayerPrefs.HasKey ("tutorial2"))
			return;
		AudioManager.instance.PlaySound (0);
		this.ChangeState (Header.MenuState.Level);
		GameManager.instance.puzzleItemList.removeItems ();
		GameManager.instance.PopulateLevelSelectScreen ();
		GameManager.instance.puzzleSelect.SetActive (false);
		GameManager.instance.levelSelect.SetActive (true);
	}

	public void BoardBackButtonClicked ()
	{
		// Ignored while GameManager has interaction turned off; otherwise the player must confirm
		// through a Quit dialog before leaving the board.
		if (!GameManager.instance.userInteractionEnabled)
			return;
		AudioManager.instance.PlaySound (0);
		MessageDialog.instance.Show (MessageDialog.MessageDialogType.Quit, Localization.GetText ("RETURNTOMENUTITLE"), Localization.GetText ("RETURNTOMENU"), Localization.GetText ("YES"), Localization.GetText ("NO"));
	}

	public void MenuButtonClicked ()
	{
		// Opening the menu needs interaction on and the tutorial2 key saved.
		if (!GameManager.instance.userInteractionEnabled || !PlayerPrefs.HasKey ("tutorial2"))
			return;
		AudioManager.instance.PlaySound (0);
		MenuPanel.instance.ShowMenuPanel ();
		((Component)this.menuVideoImage).gameObject.SetActive (false);
	}

	public enum MenuState
	{
		Main,
		Level,
		Puzzle,
		Game,
	}
}
