/*
 * Star-rating dialog. Show resets the stars, blurs the camera and slides the window in; a star
 * press lights that star and those before it; the rate button records the rating, opens the market
 * URL for high ratings and slides the window out.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityStandardAssets.ImageEffects;
public class RatingWindow : MonoBehaviour {
	int currentSelectedRate;
	[SerializeField]
	Image[] starImages;
	[SerializeField]
	Color deselectedColor;
	[SerializeField]
	Color selectedColor;

	[SerializeField]
	Button rateBtn;

	public Transform ratingWindow;

	public void Show(){
		
		SelectRate(-1);

		Camera.main.transform.GetComponent<BlurOptimized>().enabled = true;
		ratingWindow.gameObject.SetActive(true);
		ratingWindow.GetComponent<RectTransform>().DOAnchorPosY(50,0.2f).OnComplete (()=>
			{
				ratingWindow.GetComponent<RectTransform>().DOAnchorPosY(0,0.05f);
			});
	}

	public void Hide(){
		Camera.main.transform.GetComponent<BlurOptimized>().enabled = false;
		// Hide nudges the window up to 50, slides it down to -783, and deactivates it only after
		// that tween ends.
		ratingWindow.GetComponent<RectTransform>().DOAnchorPosY(50,0.05f).OnComplete (()=>
			{
				ratingWindow.GetComponent<RectTransform>().DOAnchorPosY(-783,0.2f).OnComplete (()=>
					{
						ratingWindow.gameObject.SetActive(false);
					});
			});
	}

	/// <summary>
	/// Stars at or below index get selectedColor, e.g. index 2 lights the first three; -1 lights
	/// none.
	/// </summary>
	public void SelectRate(int index){
		currentSelectedRate = index;
		for (int i = 0; i < starImages.Length; i++) {
			starImages [i].color = i > currentSelectedRate ? deselectedColor : selectedColor;
		}
	}

	public void OnRateBtnClicked(){
		MessageDialog.instance.Show(MessageDialog.MessageDialogType.Info,Localization.GetText("AFTER_RATE_TITLE"),Localization.GetText("AFTER_RATE_TEXT"),Localization.GetText("OK"));

		PlayerPrefs.SetInt("is_rated",1);

		// Only a rating index above 3 opens the market URL; the dialog, the is_rated flag and the
		// analytics call happen for every rating.
		if(currentSelectedRate > 3){
			Application.OpenURL(BestHTTPScript.GetMarketUrl());
		}
        AnalyticExtension.LogRating(currentSelectedRate);
		Hide();
	}




}
