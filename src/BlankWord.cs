/*
 * Stores one blank word's text, category and guess/hint state, and keeps the category label's text
 * and position in step with them.
 */
using UnityEngine;
using UnityEngine.UI;

public class BlankWord : MonoBehaviour
{
	public int wordIndex;
	public float blankLetterWidth = 62f;

	private string word;
	private string category;
	
	
	public Text categoryText;
	public bool isWordGuessed;
	public int hintCount;
	public bool isCategoryRevealed;

	public string Word{
		get
		{
			return word;
		}
		set
		{
			word = value;

			// Sets the label's x to half of (Length - 1) letter widths, keeping y and z; for
			// example, 5 letters at width 62 gives 4 * 31 = 124.
			categoryText.transform.localPosition = new Vector3((word.Length-1)*(blankLetterWidth/2),
				categoryText.transform.localPosition.y,
				categoryText.transform.localPosition.z);
		}
	}

	public string Category{
		get{
			return category;
		}
		set{
			category = value;
			categoryText.text = category+string.Empty;
		}
	}

	
}
