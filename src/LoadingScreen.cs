/*
 * Each time the loading screen is enabled, a 9-second timer starts. After it runs out, Cancel
 * hides the screen and the timeout text appears. Reset stops the timer and hides the text again.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class LoadingScreen : MonoBehaviour {
	public Text timeOutText;
	bool cancelActive;

	void OnEnable(){
		// Started by name so that StopCoroutine("EnableCancel") in Reset can stop it.
		StartCoroutine("EnableCancel");
	}

	IEnumerator EnableCancel(){
		yield return new WaitForSeconds(9f);
		cancelActive = true;
		timeOutText.gameObject.SetActive(true);
	}

	public void Cancel(){
		if(cancelActive){
			GameManager.instance.HideLoadingScreen();
		}
	}

	public void Reset(){
		StopCoroutine("EnableCancel");
		cancelActive = false;
		timeOutText.gameObject.SetActive(false);

	}
}
