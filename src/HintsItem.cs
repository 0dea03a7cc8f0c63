/*
 * Shows the coin count and redraws only when it changes; the width is 210 plus 25 per digit, so
 * 150 coins gives 285.
 */
using UnityEngine;
using UnityEngine.UI;

public class HintsItem : MonoBehaviour
{
	public Text txt_hints;
	
	private int lastHints = -1;
	public bool autoUpdate = true;

	private void Update()
	{
		if (this.autoUpdate && User.coins != this.lastHints)
		{
			this.lastHints = User.coins;
			this.txt_hints.text = string.Concat (User.coins);
			base.GetComponent<RectTransform>().sizeDelta = new Vector2(210 + (this.txt_hints.text.Length * 25), 96);
		}
	}
}
