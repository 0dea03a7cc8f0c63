using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using System;
using ChartboostSDK;

public class MenuPanel : MonoBehaviour {

	public static MenuPanel instance;

	public Text langText;

	public Text watchVideoHintsText;
	public Text facebookInviteHintsText;
	public Text facebookLoginButtonText;
	public Text contactButtonText;
	public Image contactButtonImage;

	public FBInviteWindow FbInviteWindow;
	public AvatarSelectionWindow avatarSelectionWindow;
	public Photo userAvatar;
	public Text userName;

	public Color[] contactButtonColors;
	public Animator videoImageAnimator;
	public Button videoButton;
	public GameObject hintsButton;

	void Awake(){
		instance = this;
	}

	public void ShowMenuPanel(){
		Header.instance.menuOpen = true;
		Header.instance.menuPanel.SetActive(true);
		Header.instance.menuImage.gameObject.SetActive(false);
		Header.instance.closeImage.gameObject.SetActive(true);
		Header.instance.closeMenuPanel.SetActive(true);

		GameManager.instance.gamePanel.transform.DOLocalMoveX(-1076, 0.3f);
		UpdateUI();
	}

	public void HideMenuPanel(){
		AudioManager.instance.PlaySound(0);
		Header.instance.menuOpen = false;
		Header.instance.menuImage.gameObject.SetActive(true);
		Header.instance.closeImage.gameObject.SetActive(false);
		Header.instance.closeMenuPanel.SetActive(false);
		GameManager.instance.gamePanel.transform.DOLocalMoveX(0f, 0.3f);

		MessageDialog.instance.BGPanel.DOKill();
		MessageDialog.instance.BGPanel.DOFade(0f, 0.3f).OnComplete(DisablePanel);

		if(!GameManager.isRwdVideoTimeCoroutineActive){
			Header.instance.menuVideoImage.gameObject.SetActive(true);
		}
	}
	void DisablePanel(){
		MessageDialog.instance.activePanel = null;
		MessageDialog.instance.BGPanel.enabled = false;
		gameObject.SetActive(false);

	}

	public void StoreButtonClicked(){
		AudioManager.instance.PlaySound(0);
		if (Application.internetReachability == NetworkReachability.NotReachable) {
			MessageDialog.instance.Show (MessageDialog.MessageDialogType.Info, Localization.GetText ("CONNECTIONPROBLEM"), Localization.GetText ("INTERNETCONNECTIONISREQUIRED"), Localization.GetText ("OK"));
		} else {
			StoreWindow.instance.IAPPanel.SetActive(true);
			StoreWindow.instance.ShowStore();
		}
	}

	public void LanguageButtonClicked(){
		AudioManager.instance.PlaySound(0);
		LanguageWindow.instance.LanguagePanel.SetActive(true);
		LanguageWindow.instance.ShowLanguage();
	}

	public void SpinWheelButtonClicked(){
		AudioManager.instance.PlaySound(0);
		SpinWheel.instance.ShowWheel();
	}

	public void UpdateUI(){
		userAvatar.PhotoUrl = User.GetPhotoUrl();
		userName.text = FacebookManager.Name.Replace("_"," ");

		if(FacebookManager.IsLoggedIn){
			facebookLoginButtonText.text = Localization.GetText("FBLOGOUT");
		}else{
			facebookLoginButtonText.text = Localization.GetText("FBLOGIN");
		}
		if(Header.instance.menuState == Header.MenuState.Game){
			contactButtonText.text = Localization.GetText("RETURNTOMENUTITLE");
			contactButtonImage.color = contactButtonColors[0];
		}else{
			contactButtonText.text = Localization.GetText("CONTACT");
			contactButtonImage.color = contactButtonColors[1];
		}
		
		watchVideoHintsText.text = "x" + User.watch_video_reward ;
		facebookInviteHintsText.text = "x"+ User.fb_invite_reward ;
		langText.GetComponent<LocalizationText>().Key = Localization.LanguageCode.ToUpper();
	}

	void OnAvatarChanged(){
		AvatarSelectionWindow.OnAvatarChanged -= OnAvatarChanged;
		userAvatar.PhotoUrl = User.GetPhotoUrl();
	}

	public void OnRewardedVideoBtn()
	{
		if(!GameManager.isRwdVideoTimeCoroutineActive && Chartboost.hasRewardedVideo (CBLocation.Default)){
			
			Chartboost.showRewardedVideo(CBLocation.Default);
		}else{
			MessageDialog.instance.Show(MessageDialog.MessageDialogType.Info, Localization.GetText("REWARDED_VIDEO") , Localization.GetText("REWARDED_VIDEO_NOT_AVAIBLE"), Localization.GetText("OK"));
			GameManager.instance.RewardedVideoTime();
		}
	}

	public void AvatarSelectionButtonClicked(){
		AudioManager.instance.PlaySound(0);
		AvatarSelectionWindow.OnAvatarChanged += OnAvatarChanged;
		avatarSelectionWindow.Show();

	}

	public void FBLoginOrInviteButtonClicked(){
		AudioManager.instance.PlaySound(0);
		if(!FacebookManager.IsLoggedIn){
			FacebookManager.OnFBLoggedIn += OnFBLoginAndShowInvite;
		}

		FbInviteWindow.LoginOrShowInviteWindow();
	}

	public void FBLoginButtonClicked(){
		AudioManager.instance.PlaySound(0);
		if(FacebookManager.IsLoggedIn){
			FacebookManager.OnFBLoggedIn += OnFBLogout;
			FacebookManager.LogoutFromFB();
		}else{
			FacebookManager.OnFBLoggedIn += OnFBLogin;
			FacebookManager.LoginToFacebook();
		}
	}

	public void FBUpdateUI(bool isSuccess){
		UpdateUI();
		if(!isSuccess){
			MessageDialog.instance.Show(MessageDialog.MessageDialogType.Info, Localization.GetText("FB"), Localization.GetText("FBLOGINERROR"), Localization.GetText("OK"));
		}
	}

	public void OnFBLogin(bool isSuccess){
		FacebookManager.OnFBLoggedIn -= OnFBLogin;
		FBUpdateUI(isSuccess);
	}

	public void OnFBLogout(bool isSuccess){
		FacebookManager.OnFBLoggedIn -= OnFBLogout;
		Invoke("UpdateUI", 0.5f); 
	}

	public void OnFBLoginAndShowInvite(bool isSuccess){
		FacebookManager.OnFBLoggedIn -= OnFBLoginAndShowInvite;
		FBUpdateUI(isSuccess);
		if(isSuccess){
			FBLoginOrInviteButtonClicked();
		}
	}

	public void ContactButtonClicked(){
		AudioManager.instance.PlaySound(0);
		if(Header.instance.menuState == Header.MenuState.Game){
			Header.instance.BackButtonClicked();
		}else{
			string email = "support@studio.example";
			string subject = MyEscapeURL("Word Craft Inventions");
			string body = MyEscapeURL(String.Format("Hello, \r\n...\r\n\r\n\r\n\r\n\r\n\r\n\r\n\r\n\r\n\r\n\r\n\r\n\r\nPlease do not edit informations below for best service. \r\nUser ID : {0}\r\nDevice : {1}\r\n\r\nOS : {2}\r\nSystem Memory Size : {3}\r\nApp Version : {4}\r\nApp Name : {5}",User.user_id, SystemInfo.deviceModel, SystemInfo.operatingSystem, SystemInfo.systemMemorySize, Application.version + "-" + Constants.APP_VERSION, "Word Craft Inventions"));
			Application.OpenURL("mailto:" + email + "?subject=" + subject + "&body=" + body);
		}
	}
	string MyEscapeURL (string url)
	{
		return WWW.EscapeURL(url).Replace("+","%20");
	}

	public void WhatsappButtonClicked(){
		AudioManager.instance.PlaySound(0);
		SharingManager.ShareOnWhatsApp(Localization.GetText( "WHATSAPP_SUBJECT"),Localization.GetText("WHATSAPP_BODY" , new object[]{"http://m.onelink.me/b186911f"}));
	}

	public void TwitterButtonClicked(){
		AudioManager.instance.PlaySound(0);
		SharingManager.ShareOnTwitter(Localization.GetText("TWITTER_SUBJECT") ,Localization.GetText("TWITTER_BODY" , new object[]{"http://m.onelink.me/15ea567f"}));
	}

	public void EmailButtonClicked(){
		AudioManager.instance.PlaySound(0);
		string email = string.Empty;
		string subject = MyEscapeURL("Word Craft Inventions");
		string body = string.Empty;
		body =MyEscapeURL(Localization.GetText("EMAIL_BODY") + "\nhttp://m.onelink.me/4b255ef1");

		Application.OpenURL("mailto:" + email + "?subject=" + subject + "&body=" + body);
	}

	public void ShowWatchVideoAnimation(bool show)
	{
		if(show){
			videoImageAnimator.SetBool("play", true);
			videoButton.GetComponent<Image>().color = new Color32(50,76,91,255);
		}else{
			videoImageAnimator.SetBool("play", false);
			videoButton.GetComponent<Image>().color = new Color32(56,85,102,255);
		}
	}
}
