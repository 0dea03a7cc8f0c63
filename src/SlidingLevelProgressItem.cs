/*
 * Scales one level icon by its world x position, from largeScaleValue at x 0 down to
 * smallScaleValue at |x| 1 and beyond. The strip clears isUpdateActive to stop this scaling.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class SlidingLevelProgressItem : MonoBehaviour {

	public RectTransform rect;
	public float smallScaleValue;
	public float largeScaleValue;
	private float scaleDiff;
	public Image image;
	public Text text;
	public bool isUpdateActive = true;

	void Start () {
		scaleDiff = largeScaleValue - smallScaleValue;
	}

	void Update(){
		if(isUpdateActive){
		float xPos = Mathf.Abs(rect.position.x);
		
		if(xPos <=1){
			
			// With small 1, large 1.5 and x 0.4, scaleUp is 0.3 and the scale is 1.3.
			float scaleUp = -xPos*scaleDiff + scaleDiff;
			if(scaleUp<0){
				scaleUp = 0;
			}
			rect.localScale = new Vector3(smallScaleValue + scaleUp,
				smallScaleValue + scaleUp, 1);
			
		} else {
			
			
			rect.localScale = new Vector3(smallScaleValue, smallScaleValue, 1);
		}
	}
	}

}
