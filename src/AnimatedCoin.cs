/*
 * Plays the coin reward popup. Init splits the reward into at most 20 flying coins and sets the
 * caption for the reason. StartAnimation sends each coin toward hintsItem while shrinking
 * coinGroup, and each landing coin raises the displayed total. Gift rewards wait for the continue
 * button before animating, while other reasons start at once. The real balance changes only in
 * EndAnimation, after the last coin, which then hides the popup.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using DG.Tweening;

public class AnimatedCoin : MonoBehaviour {

	public GameObject newCoinPrefab, coinGroup;

	public Text coinsText,infoText;

	int coinValue, reward, rewardLeft, currentCoins, coinCount;
	User.TransactionType reason;

	/// <summary>
	/// Transaction id passed on to User.AddTransactionData. A value of -1 means none, and the field
	/// is reset to -1 after each reward.
	/// </summary>
	private int id = -1;

	public void Init(int _reward, User.TransactionType _reason, int _id){
        id = _id;
		reward = rewardLeft = _reward;
		reason = _reason;

		coinValue = 250;

        //- Max coin count 20
		coinCount = Mathf.Min(20,Mathf.CeilToInt ((float)_reward / coinValue));
		if (coinCount == 20) {
			coinValue = Mathf.CeilToInt ((float)_reward / 20f);
		}
		coinsText.text = "+" + Localization.GetText ("x COINS", _reward);

		if (_reason == User.TransactionType.GIFT) {
			infoText.text = Localization.GetText("COIN_GIFT");
			btn_continue.transform.localScale = Vector3.one;
			btn_continue.GetComponent<Button>().interactable = true;
			btn_continue.SetActive (true);
		} else {
			if (_reason == User.TransactionType.DAILY) {
				infoText.text = Localization.GetText("COIN_DAILY");
			} else if (_reason == User.TransactionType.FB_INVITE) {
				infoText.text = Localization.GetText("COIN_FB_INVITE");
			} else if (_reason == User.TransactionType.LEVEL) {
				infoText.text = Localization.GetText("COIN_LEVEL");
			} else if (_reason == User.TransactionType.PURCHASE) {
				infoText.text = Localization.GetText("COIN_PURCHASE");
			} else if (_reason == User.TransactionType.SPIN_REWARD) {
				infoText.text = Localization.GetText("COIN_SPIN");
			} else if (_reason == User.TransactionType.VIDEO_REWARD) {
				infoText.text = Localization.GetText("COIN_VIDEO_REWARD");
			} else if (_reason == User.TransactionType.TUTORIAL) {
				infoText.text = Localization.GetText("COIN_TUTORIAL");
			} else {
				infoText.text = Localization.GetText("COIN_ELSE_CONDITION");
			}

			StartCoroutine("StartAnimation");
		}

		coinGroup.transform.DOScale(Vector3.one, 0.75f).SetEase<Tweener>(Ease.OutBack);
	}

    IEnumerator StartAnimation() {
		yield return new WaitForSeconds (2f);
		// Counting starts from the balance at animation time, and DestroyCoin adds only to this
		// copy.
		currentCoins = User.coins;

		for (int i = 0; i < coinCount; i++) {
			GameObject newCoin = Instantiate (newCoinPrefab, Vector3.zero, Quaternion.identity,transform)as GameObject;

			newCoin.transform.SetSiblingIndex (1);

            newCoin.transform.localScale = Vector3.one;
            newCoin.transform.position = transform.position;
			newCoin.transform.DOMove (hintsItem.transform.position, 0.5f, false).OnComplete(
				delegate(){
					DestroyCoin(newCoin);
				});
			newCoin.transform.DOScale (new Vector3 (0.2f, 0.2f, 0.2f), 0.5f);

			// coinGroup shrinks one step per coin and reaches zero scale with the last one. With 4
			// coins the scales are 0.75, 0.5, 0.25 and 0.
			float newRatio = 1f - ((i+1f) / coinCount);
			Vector3 newSize = new Vector3 (newRatio, newRatio, 0f);
			coinGroup.transform.DOScale (newSize, 0.1f);
							
			yield return new WaitForSeconds (0.1f);
		}
				
		yield return new WaitForSeconds (1.2f);
        EndAnimation();
	}

	public HintsItemDummy hintsItem;

	void DestroyCoin(GameObject newCoin){
		AudioManager.instance.PlaySound ((int)AudioManager.AudioTypes.GAIN_COIN);
		Destroy (newCoin);

		// The last coin carries whatever is left: for 600 paid in 250 coins, the third coin adds
		// 100 and leaves rewardLeft at 0.
		if (rewardLeft >= coinValue) {
			currentCoins += coinValue;
			rewardLeft -= coinValue;
		} else {
			currentCoins += rewardLeft;
			rewardLeft = 0;
		}

        hintsItem.dummyCoins = string.Empty+currentCoins;
	}

	public void OnContinueButtonClicked(){
        AudioManager.instance.PlaySound((int)AudioManager.AudioTypes.CLICK);

        //- Show coins
        var btn = btn_continue.GetComponent<Button>();
        btn.interactable = false;
        btn_continue.transform.DOScale(Vector3.zero, 0.5f).SetEase<Tweener>(Ease.InBack);

		StartCoroutine ("StartAnimation");
	}

    public GameObject btn_continue;

    public void EndAnimation() {

        if (id == -1)
        {
            // Daily rewards skip the transaction log; they are added to User.coins directly and
            // saved under "coins".
            if (reason != User.TransactionType.DAILY)
            {
                User.AddTransactionData(reason, "coin", reward);
            }
            else {
                User.coins += reward;
                PlayerPrefs.SetInt("coins", User.coins);
            }
        }
        else {
            User.AddTransactionData(reason, "coin", reward,id);
        }

        id = -1;

        StopAllCoroutines();
		gameObject.SetActive (false);
	}
}
