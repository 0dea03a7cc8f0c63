/*
 * Shows a horizontal strip of level icons that slides to the player's level, with a slider and
 * percentage text for overall puzzle progress. Start creates one item per icon in
 * GameManager.instance.levelIconsArr, labels the items from PuzzleDB.Levels, then scrolls to level
 * 0. Setting Progress maps a solved-puzzle count to a level index at ten puzzles per level and
 * animates the content and the slider with DOTween. While an animation runs, a new value waits in
 * progressToGo and is applied when the animation completes.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using DG.Tweening;

public class SlidingLevelProgress : MonoBehaviour {

	public Sprite[] levelIconsArr;
	public GameObject prefab;
	public RectTransform content;
	public List<GameObject> scrollList;
	public Slider slider;
	public Text gameProgresssInfo;
	public float spacing = 30f;
	public float halfOfItem = 167f;
	public float contentStartPosX= 611f;
	public float animationTimeLimitUp = 4f;
	public float animationTimeLimitDown = 0.4f;

	public float progress = -1f;
	public float progressToGo = -1f;
	private int currentlvl;
	public List<SlidingLevelProgressItem> levelItems;
	public bool isSliderMoving;
	private int puzzleCount = 900;

	void Start () {
		levelItems = new List<SlidingLevelProgressItem>();
		scrollList = new List<GameObject>();
		Load();
		Scroll(0,0f);
	}

	private void Load()
	{
		progressToGo = -1f;
		int index = 0;
		
		foreach(Sprite sprite in GameManager.instance.levelIconsArr){


			GameObject scrollItem = Instantiate(prefab, Vector3.zero, Quaternion.identity) as GameObject;
			SlidingLevelProgressItem scrollItemScript = scrollItem.GetComponentInChildren<SlidingLevelProgressItem>();	
			scrollList.Add(scrollItemScript.gameObject);
			scrollItem.transform.SetParent(content.transform, false);
			scrollItemScript.image.sprite = sprite;
			scrollItemScript.image.SetNativeSize();
			levelItems.Add(scrollItemScript);
			index++;
		}
		UpdateLanguages();
	}

	public void UpdateLanguages(){
		int x=0;
		foreach (SlidingLevelProgressItem item in levelItems) {
			 // Items and PuzzleDB.Levels are matched by index, so Levels needs at least as many
			 // entries as there are items.
			 item.text.text = PuzzleDB.Levels[x].levelName;
			x++;
		}
	}

	public void Scroll(int lvlNumber, float sliderProgress)
	{

		isSliderMoving = true;
		ActivateObjectsAround(lvlNumber);
		// Each level shifts the content by one item width (2*halfOfItem) plus spacing; with the
		// defaults, level 3 targets 611 - 167 - 1002 - 90 = -648.
		float lvlOffSet = lvlNumber != 0 ? lvlNumber * spacing : 0f;
		// The duration is 0.2 s per level travelled; 30 levels gives 6 s, cut to 4, and 1 level
		// gives 0.2 s, raised to 0.4.
		float animDuration = Mathf.Abs (currentlvl - lvlNumber) * 0.2f;
		if(animDuration > animationTimeLimitUp)
			animDuration = 4f;
		
		if(animDuration < animationTimeLimitDown)
			animDuration = 0.4f;
		
		// The slider shows the solved fraction of puzzleCount, truncated to two decimals; 455
		// gives 0.50.
		slider.DOValue ((int)(sliderProgress/ puzzleCount*100)/100f, animDuration);

		content.DOAnchorPosX (contentStartPosX - halfOfItem - 2 * lvlNumber * halfOfItem - lvlOffSet,animDuration).SetEase (Ease.OutCirc).OnComplete(() => {
			// currentlvl changes only once the tween has finished, so the next
			// ActivateObjectsAround starts from the last level that was reached.
			currentlvl = lvlNumber;
			for(int x=0; x<scrollList.Count; x++){
				// Only items within two places of the reached level stay active, and every item
				// stops its own per-frame scaling.
				if(x<currentlvl -2 || x>currentlvl +2){
					scrollList[x].SetActive(false);
				} 
				scrollList[x].GetComponent<SlidingLevelProgressItem>().isUpdateActive = false;
			}
			isSliderMoving = false;
			if(progressToGo >= 0){
				Progress = progressToGo;
				progressToGo = -1f;
			}
			
		});
		
	}

	/// <summary>
	/// Activates items from the last reached level to two past the target, clamped to the list
	/// bounds, so the icons are visible during the slide. Items past the target are drawn at half
	/// alpha.
	/// </summary>
	private void ActivateObjectsAround(int lvlNo){
		
		if(lvlNo > currentlvl){

			int limit = lvlNo+3;
			if(limit>scrollList.Count)
				limit = scrollList.Count;
			
			for(int x=currentlvl; x<limit; x++){
				
				SlidingLevelProgressItem item = scrollList[x].GetComponent<SlidingLevelProgressItem>();
				scrollList[x].SetActive(true);
				item.gameObject.SetActive(true);
				item.isUpdateActive = true;
				if(x>lvlNo){
					item.image.color = new Color(item.image.color.r,item.image.color.g,item.image.color.b, 0.5f);
				} else {
					item.image.color = new Color(item.image.color.r,item.image.color.g,item.image.color.b,1f);
				}
			}
				
		} else {

			int limit = lvlNo-2;
			if(limit<0)
				limit = 0;
			// Also used when the target equals currentlvl, which re-activates the items from the
			// target down to two below it.
			for(int x=currentlvl; x>=limit; x--){
				scrollList[x].SetActive(true);
				SlidingLevelProgressItem item = scrollList[x].GetComponent<SlidingLevelProgressItem>();
				item.gameObject.SetActive(true);
				item.isUpdateActive = true;
				if(x>lvlNo){
					item.image.color = new Color(item.image.color.r,item.image.color.g,item.image.color.b, 0.5f);
				} else {
					item.image.color = new Color(item.image.color.r,item.image.color.g,item.image.color.b,1f);
				}
			}
		}
	}

	public void setProgress(float _progress){

		// Anything above 899 shows 100 percent.
		if(_progress > (puzzleCount-1)){
			gameProgresssInfo.text = Localization.GetText("LEVELSLIDER",new object[]{100});
		} else {
			gameProgresssInfo.text = Localization.GetText("LEVELSLIDER",new object[]{(int)(_progress / puzzleCount * 100)});
		}
		
		float _isSeek = _progress;
		// 900 would map to level 90, so it is lowered to 899 (level 89), while _isSeek keeps the
		// unclamped value for the slider.
		if(_progress==900f)
			_progress=899f;
		Scroll((int)(_progress/10),_isSeek);
		
	}

	public float Progress{
		get {
			return progress;
		}
		set {
			// A set during a slide only queues the value; the completion callback of Scroll
			// assigns it again.
			if(!isSliderMoving){
				progress = value;
				progressToGo = -1f;
				setProgress(progress);
			} else {
				progressToGo = value;
			}
		}
	}

}
