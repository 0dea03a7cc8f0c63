/*
 * Menu entry for one puzzle: a click plays sound 0, stores puzzleNo as the selected puzzle,
 * switches the header to the game state, then asks GameManager to load the puzzle.
 */
using UnityEngine;
using UnityEngine.UI;

public class PuzzleItem : MonoBehaviour {
    public int puzzleNo;
    public Button puzzleButton;
    public string puzzleName;
    public Image checkImage;
    public Text puzzleText;

    public void OnPuzzleButtonClicked()
    {
        AudioManager.instance.PlaySound(0);
        GameManager.instance.selectedPuzzle = puzzleNo;
        Header.instance.ChangeState(Header.MenuState.Game);
        GameManager.instance.LoadPuzzle();
    }
}
