/*
 * Level-select button. A click stores levelNo as the selected level, hides the level screen,
 * clears its items, switches the header to the Puzzle state and then builds the puzzle-select
 * screen.
 */
using UnityEngine;
using UnityEngine.UI;

public class LevelItem : MonoBehaviour {

	public int levelNo;
	public string levelName;
	public Image levelImage;
	public Button levelButton;
	public Text levelText;
	public LevelProgressBarItem progressBar;

	public void OnLevelButtonClicked(){
		AudioManager.instance.PlaySound(0);
		GameManager.instance.selectedLevel = levelNo;
		GameManager.instance.levelSelect.SetActive(false);
		GameManager.instance.levelItemList.removeItems();
		Header.instance.ChangeState(Header.MenuState.Puzzle);

		GameManager.instance.PopulatePuzzleSelectScreen();

	}
}
