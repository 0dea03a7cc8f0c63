/*
 * A letter tile on the word board. Each frame it eases toward its grid slot and fades its button
 * and text colours toward the selected or default look. A tap adds the tile to the shared word
 * list in Board.instance, or removes the newest letter from it. Positions come from the board's
 * first-cell origin, cell width and gap, so Board.instance must exist before Start runs.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

[System.Serializable]
public class Letter : MonoBehaviour {
	public char letter;
	public int row;
	public int column;
	public bool isSelected;
	public bool isUsed;
	#region baby
	Color targetButtonColor;
	Color targetTextColor;
	Color buttonSelectedColor = new Color (0.26953125f, 0.6953125f, 0.61328125f);
	Color textDefaultColor = new Color (0.1875f,0.23046875f,0.28125f);
	Image image;
	Text txt;
	#endregion

	Transform trnsfrm;
	float buttonPosX;
	float buttonPosY;

	void Start () {
		image = transform.FindChild("Image").GetComponent<Image>();
		txt = transform.FindChild("Text").GetComponent<Text>();
		trnsfrm = this.transform;
		// X is worked out once here, so a later change to column does not move the tile sideways.
		// With firstCellX 0, width 100, gap 10 and column 2, X is 0 + 2 * 110 = 220.
		buttonPosX = Board.instance.firstCellX + column * (Board.instance.letterWidth + Board.instance.letterGap);
	}

	void ResetSize() {
		transform.DOScale (Vector3.one, 0.25f);
	}

	// Update is called once per frame
	void Update () {
		if(txt.text != letter.ToString()){
			txt.text = letter.ToString();
		}

		// Y is worked out again every frame, so a change to row makes the tile slide to its new
		// row.
		buttonPosY = Board.instance.firstCellY + row * (Board.instance.letterWidth + Board.instance.letterGap);

		if(!isUsed){
			// Only the Y distance is checked, and the Lerp factor of deltaTime * 8 closes part of
			// the gap each frame. Tiles marked isUsed stay where they are.
			if(Mathf.Abs(buttonPosY - trnsfrm.localPosition.y) > 0.01f){
				trnsfrm.localPosition = Vector3.Lerp(trnsfrm.localPosition, new Vector3(buttonPosX, buttonPosY, 0f), Time.deltaTime * 8f);
			}
		}

		if(isSelected){
			if(txt.color != Color.white ){
				#region baby
				targetButtonColor = Color.Lerp(targetButtonColor , buttonSelectedColor , Time.deltaTime * 20f);
				image.color = targetButtonColor;		

				targetTextColor = Color.Lerp (targetTextColor, Color.white, Time.deltaTime * 20f);
				txt.color = targetTextColor;
				#endregion
			}else{
				// Once the text has reached white, the fade is skipped for this frame.
				return;
			}		
		}else{
			if(image.color != Color.white ){
				#region baby
				targetButtonColor = Color.Lerp (targetButtonColor, Color.white, Time.deltaTime * 20f);
				image.color = targetButtonColor;				

				targetTextColor = Color.Lerp (targetTextColor, textDefaultColor, Time.deltaTime * 20f);
				txt.color = targetTextColor;			
				#endregion
			}
		}
	}

	public void OnLetterPressed(){
		if(!isSelected){
			SelectLetter();
		}else{
			// Tapping the letter just before the last one undoes the last pick. With the word A,
			// B, C, tapping B removes C. Tapping any other selected letter does nothing, and so
			// does tapping when the word has only one letter.
			if(Board.instance.userWord.Count > 1 && Board.instance.userWord[Board.instance.userWord.Count -2] == this){
				DeselectLastLetter();
			}
		}
	}

	void SelectLetter(){
		AudioManager.instance.PlaySound(5);
		isSelected = true;
		transform.DOScale(0.9f, 0.05f).OnComplete(ResetSize).SetEase(Ease.Linear);
		Board.instance.userWord.Add(this);
		Board.instance.UpdateWordText();
	}

	void DeselectLastLetter(){
		// This clears the newest letter in the list, not this tile.
		Board.instance.userWord[Board.instance.userWord.Count -1].isSelected = false;
		Board.instance.userWord.RemoveAt(Board.instance.userWord.Count -1);
		Board.instance.UpdateWordText();
	}

	public bool IsNeighbourOf(Letter letter){
		// Counts the eight cells around this tile, diagonals included, as neighbours. It also
		// returns true for the tile itself.
		return System.Math.Abs(letter.row - row) <= 1 && System.Math.Abs(letter.column - column) <= 1;
	}
}
