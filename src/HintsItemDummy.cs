/*
 * Shows the coin count as it was when the object was enabled; Update only restores that snapshot
 * if the text was changed, keeping the 210 plus 25 per digit width.
 */
using UnityEngine;
using UnityEngine.UI;

public class HintsItemDummy : MonoBehaviour
{
	public Text txt_hints;
	public string dummyCoins;
	public bool autoUpdate = true;

	private void OnEnable()
	{
			this.dummyCoins = string.Concat (User.coins);
			this.txt_hints.text = string.Concat (this.dummyCoins);
			base.GetComponent<RectTransform>().sizeDelta = new Vector2(210 + (this.txt_hints.text.Length * 25), 96);
	}

	private void Update()
	{
		if (this.autoUpdate && this.dummyCoins != this.txt_hints.text)
		{
			this.txt_hints.text = this.dummyCoins;
			base.GetComponent<RectTransform>().sizeDelta = new Vector2(210 + (this.txt_hints.text.Length * 25), 96);
		}
	}

}
