/*
 * Draws how many of ten puzzles are done as a bar. At exactly 10 it shows the green bar; any other
 * value sizes the plain bar by its share.
 */
using UnityEngine;
using UnityEngine.UI;

public class LevelProgressBarItem : MonoBehaviour {

	public Image progressBar;
	public Image progressBarGreen;
	int puzzle;

	public int Puzzle{
		get{
			return puzzle;
		}
		set{
			puzzle = value;

			if(puzzle == 10){
				progressBar.gameObject.SetActive(false);
				progressBarGreen.gameObject.SetActive(true);

			}else{
				progressBarGreen.gameObject.SetActive(false);
				progressBar.gameObject.SetActive(true);

				// Width is puzzle tenths of this item's width, and the height stays at 35. For a
				// width of 300 and puzzle 4, the bar is 120 wide.
				progressBar.rectTransform.sizeDelta = new Vector2(puzzle * GetComponent<RectTransform>().rect.width /10f , 35f);
			}
		}
	}
}
