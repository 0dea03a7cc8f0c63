/*
 * Shows a modal window where the player chooses between the progress on a Facebook account and the
 * progress on this device. ShowAccountPick copies the device data from User into deviceAccount and
 * fills both columns through SetPanel. It then fades in the shared dim panel, scales the window in
 * and turns on the camera blur. Either select handler posts the Facebook token and user id with
 * the chosen account's id as JSON. HideAccountPick then reverses the fade, scale and blur, and
 * DisablePanel deactivates the window once the fade ends.
 */
using UnityEngine;
using UnityEngine.UI;
using Facebook.Unity;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityStandardAssets.ImageEffects;
using DG.Tweening;

public class AccountPickWindow : MonoBehaviour {

	public RectTransform fbAccountStateContent, deviceAccountStateContent;

	public GameObject window, userStateRowPrefab;

	public Text fb_username;
	public Photo fb_photo;
	public Text fbAccountHintText, deviceAccountHintText;

	public FacebookLogin fbAccount, deviceAccount;

	public void ShowAccountPick(FacebookLogin newAcc) {
		window.SetActive (true);

		fbAccount = newAcc;

		deviceAccount = new FacebookLogin();
		deviceAccount.id = User.user_id;
		deviceAccount.resources = new List<LoginResources>();
		deviceAccount.resources = User.resources;
		deviceAccount.states = new List<LoginState>();
		deviceAccount.states = User.states;

		SetPanel ();

		MessageDialog.instance.BGPanel.enabled = true;

		MessageDialog.instance.BGPanel.DOKill(false);
		MessageDialog.instance.BGPanel.DOFade(0.5f, 0.3f);

		window.transform.DOScale(1f, 0.3f).SetEase<Tweener>(Ease.OutBack);

		Camera.main.transform.GetComponent<BlurOptimized>().enabled = true;
	}

	public void HideAccountPick() {
		MessageDialog.instance.BGPanel.DOKill(false);
		MessageDialog.instance.BGPanel.DOFade(0, 0.3f).OnComplete(DisablePanel);

		transform.DOScale(0f, 0.3f).SetEase<Tweener>(Ease.OutExpo);

		Camera.main.transform.GetComponent<BlurOptimized>().enabled = false;
	}

	void DisablePanel() {
		MessageDialog.instance.BGPanel.enabled = false;
		window.SetActive (false);
	}

	public void SetPanel() {
		// Rows from an earlier showing are removed before the new ones are built.
		foreach (Transform row in fbAccountStateContent) Destroy (row.gameObject);
		foreach (Transform row in deviceAccountStateContent) Destroy (row.gameObject);
		// The Facebook photo and name are set only when the SDK is initialized and logged in,
		// because the picture URL is built from the current token's user id.
		if (FacebookManager.IsInitialized && FacebookManager.IsLoggedIn) {
			int size = 100;
            string url = string.Format ("{0}{1}/picture?height={2}&width={3}", Facebook.Unity.Constants.GraphUrl, AccessToken.CurrentAccessToken.UserId, size, size);
            fb_photo.PhotoUrl = url;
			fb_username.text = User.facebook_name;
        }

		if (fbAccount.resources != null && fbAccount.resources.Count > 0) {
			fbAccountHintText.text = Localization.GetText ("x COINS", fbAccount.resources [0].amount);
		}

		if (deviceAccount.resources != null && deviceAccount.resources.Count > 0) {
			// The device hint shows User.coins, not the resource amount; the resource list only
			// decides whether the hint is set at all.
			deviceAccountHintText.text = Localization.GetText ("x COINS", User.coins);
		}

		if (fbAccount.states != null && fbAccount.states.Count > 0) {
			fbAccountStateContent.gameObject.SetActive (true);

			// Sorts the Facebook states in place, ascending by the first character of lang. Any
			// later entry with a smaller first character is swapped into slot i, so slot i ends up
			// holding the smallest remaining one. Each lang must be non-empty, because First
			// throws on an empty sequence.
			for (int i = 0; i < fbAccount.states.Count; i++) {

				LoginState state1 = fbAccount.states[i];

				for (int k = i; k < fbAccount.states.Count; k++) {
					if (fbAccount.states [i].lang.First () > fbAccount.states [k].lang.First ()) {
						LoginState ss = fbAccount.states [i];
						fbAccount.states [i] = fbAccount.states [k];
						fbAccount.states [k] = ss;
					}
				}

			}

			if(deviceAccount.states!=null && deviceAccount.states.Count > 0)
			{
				// Device states are merged into the Facebook list through
				// User.FillMissingLoginState only when the device has any. The merge runs after
				// the sort, so the merged list is not reordered here.
				fbAccount.states = User.FillMissingLoginState (deviceAccount.states, fbAccount.states);
			}

			foreach (LoginState state in fbAccount.states) 
			{
				int puzzleCount, levelCount;

				int.TryParse (state.puzzle, out puzzleCount);
				int.TryParse (state.level, out levelCount);

				// Stored level and puzzle are shown one higher, but a puzzle of 0 stays 0, and a
				// value that fails to parse counts as 0. So level "3" with puzzle "0" shows as 4
				// and 0, and an unreadable level shows as 1.
				levelCount++;
				if (puzzleCount != 0) {
					puzzleCount++;
				}
				
				GameObject prefab = Instantiate (userStateRowPrefab);
				UserStateRowPrefab usp = prefab.GetComponent<UserStateRowPrefab> ();
				usp.SetRow (state.lang, levelCount.ToString (), puzzleCount.ToString ());
				prefab.GetComponent<RectTransform>().SetParent (fbAccountStateContent, false);
			}

		} else {
			fbAccountStateContent.gameObject.SetActive (false);
		}

		if (deviceAccount.states != null && deviceAccount.states.Count > 0) {
			deviceAccountStateContent.gameObject.SetActive (true);

			foreach (LoginState state in deviceAccount.states) 
			{
				int puzzleCount, levelCount;

				int.TryParse (state.puzzle, out puzzleCount);
				int.TryParse (state.level, out levelCount);

				levelCount++;
				if (puzzleCount != 0) {
					puzzleCount++;
				}

				GameObject prefab = Instantiate (userStateRowPrefab);
				UserStateRowPrefab usp = prefab.GetComponent<UserStateRowPrefab> ();
				usp.SetRow (state.lang, levelCount.ToString (), puzzleCount.ToString ());
				prefab.GetComponent<RectTransform>().SetParent (deviceAccountStateContent, false);
			}

		} else {
			deviceAccountStateContent.gameObject.SetActive (false);
		}
	}

	public void AccountFacebookSelect() {
		AccountPick acc = new AccountPick ();
		// Both select handlers send the same token and Facebook id and differ only in which
		// account id they post; the window closes right after the call.
		acc.facebook_token = AccessToken.CurrentAccessToken.TokenString;
		acc.facebook_id = AccessToken.CurrentAccessToken.UserId;

		acc.id = fbAccount.id;

		string json = JsonUtility.ToJson (acc);

		BestHTTPScript.PostRequestSyncForAccount (json);

		HideAccountPick ();
	}

	public void AccountDeviceSelect() {
		AccountPick acc = new AccountPick ();
		acc.facebook_token = AccessToken.CurrentAccessToken.TokenString;
		acc.facebook_id = AccessToken.CurrentAccessToken.UserId;

		acc.id = deviceAccount.id;

		string json = JsonUtility.ToJson (acc);

		BestHTTPScript.PostRequestSyncForAccount (json);

		HideAccountPick ();
	}

}

[Serializable]
public class AccountPick
{
	public int id;
	public string facebook_token;
	public string facebook_id;
}
