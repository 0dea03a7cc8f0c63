/*
 * Animated circular progress display over a total of 900 puzzles. Setting Progress stores the
 * target and tweens lastProgress toward it over 1.5 seconds. Update redraws from lastProgress each
 * frame while it differs from the target. The dial uses two half-images: below 450 only the bottom
 * half turns, and from 450 the top half appears and turns.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class ProgressItem : MonoBehaviour {
	
	public Image timerTop,timerBottom;
	public RectTransform rect;
	public Image imageIcon;
	public Text txt_progress;
	public float progress;
	private float lastProgress=-1f;
	int puzzleCount = 900;

	public float Progress {
		get {
			return progress;
		}
		set {
			progress = value;
			DOTween.To (() => lastProgress, x => lastProgress = x, value, 1.5f);
		}
	}
	// Use this for initialization
	void Start () {
		Show ();
	}

	// Update is called once per frame
	void Update () {
		if (progress != lastProgress) {
			setProgress (lastProgress);
		}
	}

	public void Show ()
	{
		this.transform.localScale = new Vector3 (0, 0, 0);
		this.transform.DOScale(new Vector3(1,1,1),1).SetEase(Ease.OutBack);
	}
	public void setProgress(float _progress)
	{
		
		// From 899 up the text shows 100; otherwise 450 shows (int)(450/900*100) = 50.
		if (_progress > puzzleCount - 1) {
			txt_progress.text = 100+"";	
		} else {
			txt_progress.text = (int)(_progress/puzzleCount*100)+"";
		}
		if (_progress < puzzleCount / 2) {


			timerTop.gameObject.SetActive (false);
			timerTop.transform.localEulerAngles = new Vector3 (0, 0, -90);
			timerBottom.transform.localEulerAngles = new Vector3 (0, 0, 90 - 180 * _progress / (puzzleCount/2));

		} else {

			timerTop.gameObject.SetActive (true);
			timerBottom.transform.localEulerAngles = new Vector3 (0, 0, -90);
			timerTop.transform.localEulerAngles = new Vector3 (0, 0, -90 - 180 * (_progress - (puzzleCount/2)) / (puzzleCount/2));
		}
	} 
}
