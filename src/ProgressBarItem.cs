using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
/// <summary>
/// Fills a bar in tick steps. Setting TickIndex tweens the bar's width over one second, and 0 stops
/// any tween and empties the bar at once.
/// </summary>
public class ProgressBarItem : MonoBehaviour {
	public Image progressBar;

	private int tickIndex;
	private float tickSize = 91f;
	private float tickHeight = 43f;

	void Start () {
		// Ten ticks span the width: 910 wide gives 91 each.
		tickSize = GetComponent<RectTransform> ().rect.width / 10f;
	}

	public int TickIndex {
		get { return tickIndex; }
		set { 
			tickIndex = value;
			if (tickIndex == 0) {
				progressBar.rectTransform.DOKill (); 
				progressBar.rectTransform.sizeDelta = new Vector2 (0, tickHeight);
			} else {
				progressBar.rectTransform.DOSizeDelta (new Vector2 (tickIndex * tickSize, tickHeight), 1f);
			}
		}
	}

}
