/*
 * Singleton popup for inviting friends. LoginOrShowInviteWindow either starts the login or opens
 * the popup. Opening fades in the shared dialog background, blurs the camera, scales the window
 * up, requests invite data and shows the invitation list. HideInviteWindow reverses each of these
 * steps.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;

public class FBInviteWindow: MonoBehaviour
{
	public static FBInviteWindow instance;

	public FBInvitiation fbInvitation;

	public Text subTitleText;

	void Awake()
	{
		instance = this;
	}

	/// <summary>
	/// Login to fb or show fb invite popup.
	/// </summary>
	public void LoginOrShowInviteWindow ()
	{
		if (FacebookManager.IsLoggedIn)
			ShowInviteWindow ();
		else
			FacebookManager.LoginToFacebook ();
	}

	public bool IsFBLoggedIn()
	{
		return FacebookManager.IsLoggedIn;
	}

	public void ShowInviteWindow ()
	{
		subTitleText.text = Localization.GetText ("FB_INVITE_DESCRIPTION", User.fb_invite_condition, User.fb_invite_reward);
		MessageDialog.instance.BGPanel.enabled = true;
		// Killing running tweens first stops a pending fade-out from finishing and disabling the
		// panel after this fade-in.
		MessageDialog.instance.BGPanel.DOKill (false);
		MessageDialog.instance.BGPanel.DOFade (0.5f, 0.3f);
		transform.DOScale (1f, 0.3f).SetEase (Ease.OutBack);

		Camera.main.transform.GetComponent<BlurOptimized>().enabled = true;

		fbInvitation.gameObject.SetActive (true);

		BestHTTPScript.GetRequest(BestHTTPScript.SERVER_URL_FB_INVITE);
		fbInvitation.Show();
	}

	/// <summary>
	/// Hides the invite window.
	/// </summary>
	public void HideInviteWindow ()
	{
		fbInvitation.BeforeHide ();
		fbInvitation.gameObject.SetActive (false);

		MessageDialog.instance.BGPanel.DOKill (false);
		// The panel is disabled only once the fade to zero has finished.
		MessageDialog.instance.BGPanel.DOFade (0.0f, 0.3f).OnComplete(DisablePanel);
		transform.DOScale (0f, 0.3f).SetEase (Ease.OutExpo);

		Camera.main.transform.GetComponent<BlurOptimized> ().enabled = false;
	}

	private void DisablePanel()
	{
		MessageDialog.instance.BGPanel.enabled = false;
	}
}
