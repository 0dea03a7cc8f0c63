/*
 * Shared modal dialog. Show sets its texts, fades the backdrop to half alpha, scales the dialog in
 * and turns on the main camera's blur. Cancelled undoes these steps. Confirmed acts on the
 * messageDialogType that the last Show stored. CloseActivePanel closes the store, language or
 * wheel window named by activePanel.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;

public class MessageDialog : MonoBehaviour {

	public static MessageDialog instance;
	public Text text_title;
	public Text text_message;
	public Button btn_confirm;
	public Button btn_cancel;
	public Text text_confirm;
	public Text text_cancel;
	public Image messageBG;
	public Image BGPanel;
	public GameObject activePanel;
	public bool isShown;
	float tweenDuration = 0.3f;

	public MessageDialogType messageDialogType;

	public enum MessageDialogType{
		Quit , 
		Language , 
		AskFriend, 
		UseHint , 
		PurchaseCoins,
		PurchaseHintsCompleted,
		YellowFirst,
		FBInviteReward,
		Gift,
		Info,
		Tutorial2
	}

	void Awake(){
		instance = this;
	}

	/// <summary>
	/// An AskFriend dialog stays open after confirm. It listens for the Facebook feed to finish,
	/// takes a screenshot, and closes only when OnFBFeedComplete fires.
	/// </summary>
	public void Confirmed(){
		if(messageDialogType == MessageDialogType.AskFriend){
			FacebookManager.OnFBFeedComplete += OnFBFeedComplete;
			GameManager.instance.ScreenShoot();
		}else{
		
			// The dialog starts hiding first, and messageDialogType stays set, so the branches
			// below still read the type that was confirmed.
			Cancelled();
			if(messageDialogType == MessageDialogType.Quit){
				if(Header.instance.menuState == Header.MenuState.Main){
					Application.Quit();
				}else if(Header.instance.menuState == Header.MenuState.Game){
					// Confirming Quit during a game goes back to puzzle select. It clears the
					// board items and the board, rebuilds the puzzle list and closes the side
					// menu.
					Header.instance.ChangeState(Header.MenuState.Puzzle);

					GameManager.instance.boardItemList.removeItems();
					Board.instance.ClearBoard();
					GameManager.instance.PopulatePuzzleSelectScreen();
					Board.instance.gameObject.SetActive(false);
					GameManager.instance.puzzleSelect.SetActive(true);
					MenuPanel.instance.HideMenuPanel();
				}
			}else if(messageDialogType == MessageDialogType.Language){
				// A language confirm first goes back toward the main menu from the current screen,
				// then applies the chosen language at the end.
				if(Header.instance.menuState == Header.MenuState.Level){
					Header.instance.LevelSelectBackButtonClicked();
				}else if(Header.instance.menuState == Header.MenuState.Puzzle){
					Header.instance.ChangeState(Header.MenuState.Main);
					GameManager.instance.puzzleSelect.SetActive(false);
					GameManager.instance.puzzleItemList.removeItems();
					GameManager.instance.mainMenu.SetActive(true);
										
				}else if(Header.instance.menuState == Header.MenuState.Game){
					Header.instance.ChangeState(Header.MenuState.Main);
					Board.instance.ClearBoard();
					Board.instance.gameObject.SetActive(false);
					GameManager.instance.mainMenu.SetActive(true);
				}

				LanguageWindow.instance.ChangeLanguage(LanguageWindow.instance.selectedLangIndex);
			}else if(messageDialogType == MessageDialogType.PurchaseCoins){
				
				MenuPanel.instance.StoreButtonClicked();
			}
		}
	}
		
	public void Cancelled(){
		// Tutorial2 dialogs ignore this call, so neither the cancel button nor Confirmed closes
		// them.
		if(messageDialogType!= MessageDialogType.Tutorial2)
		{
			isShown = false;
			// Running tweens are killed so the hide tween does not fight a show that is still
			// playing.
			transform.DOKill();
			transform.DOScale(0f, tweenDuration).SetEase(Ease.OutExpo);
			messageBG.DOKill();
			// The backdrop Image is switched off only after its fade ends, through HidePanel.
			messageBG.DOFade(0f, tweenDuration).OnComplete(HidePanel);
			Camera.main.transform.GetComponent<BlurOptimized>().enabled = false;
			AudioManager.instance.PlaySound(0);
		}
	}

	/// <summary>
	/// Shows a dialog with both a confirm and a cancel button.
	/// </summary>
	public void Show(MessageDialogType type , string title ,string message ,string confirmText , string cancelText){
		AudioManager.instance.PlaySound(7);
		isShown = true;
		messageDialogType = type;
		messageBG.enabled = true;
		messageBG.DOKill();
		messageBG.DOFade(0.5f, tweenDuration);
		text_title.text = title;
		text_message.text = message;
		btn_confirm.gameObject.SetActive(true);
		text_confirm.text = confirmText;
		text_cancel.text =cancelText;
		transform.DOKill();
		transform.DOScale(1f, tweenDuration).SetEase(Ease.OutBack);
		Camera.main.transform.GetComponent<BlurOptimized>().enabled = true;
	}

	/// <summary>
	/// Same as the overload above, but the confirm button is hidden, so cancel is the only choice.
	/// </summary>
	public void Show(MessageDialogType type , string title ,string message ,string cancelText){
		AudioManager.instance.PlaySound(7);
		isShown = true;
		messageDialogType = type;
		messageBG.enabled = true;
		messageBG.DOKill();
		messageBG.DOFade(0.5f, tweenDuration);
		text_title.text = title;
		text_message.text = message;
		btn_confirm.gameObject.SetActive(false);
		text_cancel.text =cancelText;
		transform.DOKill();
		transform.DOScale(1f, tweenDuration).SetEase(Ease.OutBack);
		Camera.main.transform.GetComponent<BlurOptimized>().enabled = true;
	}

	void HidePanel(){
		messageBG.enabled = false;
	}

	void OnFBFeedComplete(bool isSucces){
		Cancelled();
		// Unsubscribing stops later feed results from closing the dialog again.
		FacebookManager.OnFBFeedComplete -= OnFBFeedComplete;
	}

	public void CloseActivePanel(){
		if(activePanel!=null){
			// Panels are matched by GameObject name; any other name does nothing.
			if(activePanel.name == "IAPPanel"){
				StoreWindow.instance.HideStore();
			}else if(activePanel.name == "LanguagePanel"){
				LanguageWindow.instance.HideLanguage();
			}
		else if(activePanel.name == "SpinWheelPanel"){
			SpinWheel.instance.HideWheel();
		}
		}
	}
}
