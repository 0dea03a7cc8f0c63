/*
 * Runs a prize wheel inside a dialog panel. ShowWheel opens the panel and, while isUpdated is
 * false, builds one slice per configured slot from the User slot arrays. SpinTheWheel either uses
 * a free spin or pays coins through a short coin animation, and SpinTheWheelAfterCoinAnimation
 * then picks the winning slot by weighted chance before any motion starts. FixedUpdate turns the
 * wheel through a speed-up phase and then an easing stop aimed at the picked slot's center, and
 * GiveReward applies that slot's outcome. The phase flags isSpeedingUp, isStopping and
 * isPayingToSpin block new spins until the current one ends.
 */
using DG.Tweening;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;

public class SpinWheel : MonoBehaviour
{
	public enum WheelPartType
	{
		COIN,
		SPIN,
		PASS
	}

	public GameObject spinWheelPanel;

	/// <summary>
	/// Set in Awake to the most recently awoken SpinWheel, so other scripts reach the wheel through
	/// this static field.
	/// </summary>
	public static SpinWheel instance;

	public GameObject wheelParts;

	public GameObject wheelPartPrefab;

	public Text spinText;

	public Text hintsText;

	public GameObject hintsButton;

	private int partCount;

	/// <summary>
	/// Degrees per slice, 360 divided by the slot count; for example, 8 slots give 45.
	/// </summary>
	private float partAngle;

	private int pickedSlot;

	/// <summary>
	/// Angle of the picked slice's center, which the stopping phase rotates toward.
	/// </summary>
	private float pickedAngle;

	/// <summary>
	/// Degrees still to turn while stopping; zero means the distance has not yet been worked out
	/// for the current stop.
	/// </summary>
	private float distToSlot;

	private Color[] colorArr;

	private WheelPartType[] typeArr;

	public Sprite coinImage;

	public RectTransform coinAnimationStartPos;

	public RectTransform coinAnimationEndPos;

	private float randomPercentage;

	private float speed;

	private bool isSpeedingUp;

	private bool isPayingToSpin;

	private bool isSpeedingDown;

	public bool isUpdated;

	private bool isStopping;

	public Sprite[] sprites;

	/// <summary>
	/// Price of a spin when no free spin is left; it is shown in the spin prompt and recorded as a
	/// negative SPIN_SPENT amount.
	/// </summary>
	private int coinsNeededToSpin = 100;

	private int currentTick;

	/// <summary>
	/// Slice index the rotation was last in; each physics step compares it with the new index to
	/// play a tick on every boundary the wheel crosses.
	/// </summary>
	private int lastTick;

	private float randomDecreaseVal = 0.05f;

	/// <summary>
	/// The speed-up phase climbs by 0.5 per physics step until it reaches this value, so it takes
	/// 60 steps from rest.
	/// </summary>
	private float targetSpeed = 30f;

	private void Awake()
	{
		instance = this;
	}

	public void ShowWheel()
	{
		MessageDialog.instance.activePanel = spinWheelPanel;
		MessageDialog.instance.BGPanel.enabled = true;
		// Kills any running fade on the background, such as one started by HideWheel, so the new
		// fade to half opacity is not overridden.
		MessageDialog.instance.BGPanel.DOKill();
		MessageDialog.instance.BGPanel.DOFade(0.5f, 0.3f);
		spinWheelPanel.SetActive(true);
		spinText.text = Localization.GetText("SPENDCOINSTOSPIN", coinsNeededToSpin);
		spinWheelPanel.transform.DOScale(1f, 0.3f).SetEase(Ease.OutBack);
		Camera.main.transform.GetComponent<BlurOptimized>().enabled = true;
		if (!isUpdated)
		{
			User.spin_wheel_slot_name = GameManager.instance.saveData.spin_wheel_slot_name;
			User.spin_wheel_slot_percentage = GameManager.instance.saveData.spin_wheel_slot_percentage;
			User.spin_wheel_slot_value = GameManager.instance.saveData.spin_wheel_slot_value;
			InitWheel();
		}
	}

	public void InitWheel()
	{
		// The slot name array sets the slice count, and the percentage and value arrays are read
		// with the same slot index.
		partCount = User.spin_wheel_slot_name.Length;
		partAngle = 360f / (float)partCount;
		colorArr = new Color[partCount];
		for (int i = 0; i < partCount; i++)
		{
			if (i == 0)
			{
				colorArr[0] = new Color(0.48235294f, 0.27058825f, 0.72156864f);
			}
			if (i == 1)
			{
				colorArr[1] = new Color(0.19215687f, 0.5294118f, 0.8627451f);
			}
			if (i == 2)
			{
				colorArr[2] = new Color(0.15294118f, 0.7921569f, 0.4117647f);
			}
			if (i == 3)
			{
				colorArr[3] = new Color(1f, 0.92156863f, 0.23137255f);
			}
			if (i == 4)
			{
				colorArr[4] = new Color(0.98039216f, 0.5058824f, 0.10980392f);
			}
			if (i == 5)
			{
				colorArr[5] = new Color(0.9490196f, 0.16862746f, 0.21176471f);
			}
			if (i == 6)
			{
				colorArr[6] = new Color(0.9647059f, 0.29803923f, 0.65882355f);
			}
			if (i >= 7)
			{
				colorArr[i] = new Color(UnityEngine.Random.Range(100f, 245f) / 255f, UnityEngine.Random.Range(100f, 245f) / 255f, UnityEngine.Random.Range(100f, 245f) / 255f);
			}
		}
		typeArr = new WheelPartType[partCount];
		for (int j = 0; j < partCount; j++)
		{
			if (User.spin_wheel_slot_name[j] == "pass")
			{
				typeArr[j] = WheelPartType.PASS;
			}
			else if (User.spin_wheel_slot_name[j] == "spin")
			{
				typeArr[j] = WheelPartType.SPIN;
			}
			else if (User.spin_wheel_slot_name[j] == "coin")
			{
				typeArr[j] = WheelPartType.COIN;
			}
		}
		CreateWheel();
	}

	private void CreateWheel()
	{
		for (int i = 0; i < partCount; i++)
		{
			GameObject gameObject = Object.Instantiate(wheelPartPrefab, wheelParts.transform);
			// Each slice is a filled image covering 1/partCount of the circle, rotated by
			// -i*partAngle so the slices sit side by side; with 8 slots, slice 3 is rotated -135
			// degrees.
			gameObject.GetComponent<Image>().fillAmount = 1f / (float)partCount;
			gameObject.GetComponent<Image>().color = colorArr[i];
			gameObject.GetComponent<RectTransform>().localRotation = Quaternion.Euler(new Vector3(0f, 0f, (float)(-i) * partAngle));
			gameObject.GetComponent<RectTransform>().localScale = Vector3.one;
			gameObject.GetComponent<RectTransform>().localPosition = Vector3.zero;
			// Child 0 holds the slice icon, and for coin slices child 1 holds the "x" amount
			// label; the offsets and rotations place them inside the slice.
			if (typeArr[i] == WheelPartType.SPIN)
			{
				gameObject.transform.GetChild(0).GetComponent<Image>().sprite = sprites[0];
				gameObject.transform.GetChild(0).GetComponent<RectTransform>().localRotation = Quaternion.Euler(new Vector3(0f, 0f, 290f));
			}
			else if (typeArr[i] == WheelPartType.COIN)
			{
				gameObject.transform.GetChild(0).GetComponent<Image>().sprite = sprites[1];
				gameObject.transform.GetChild(0).GetComponent<RectTransform>().localPosition = new Vector3(79f, 247f, 0f);
				gameObject.transform.GetChild(0).GetComponent<RectTransform>().localRotation = Quaternion.Euler(new Vector3(0f, 0f, 335f));
				gameObject.GetComponent<WheelPart>().hintValue = User.spin_wheel_slot_value[i];
				gameObject.transform.GetChild(1).GetComponent<Text>().text = "x" + gameObject.GetComponent<WheelPart>().hintValue;
				gameObject.transform.GetChild(1).GetComponent<RectTransform>().localPosition = new Vector3(154f, 213f, 0f);
			}
			else if (typeArr[i] == WheelPartType.PASS)
			{
				gameObject.transform.GetChild(0).GetComponent<Image>().sprite = sprites[2];
				gameObject.transform.GetChild(0).GetComponent<RectTransform>().localRotation = Quaternion.Euler(new Vector3(0f, 0f, 61f));
				gameObject.transform.GetChild(0).GetComponent<Image>().color = Color.red;
			}
		}
	}

	private void FixedUpdate()
	{
		// Each physics step advances at most one phase, and the rotation at the end applies
		// whatever speed that phase left.
		if (isSpeedingUp)
		{
			if (speed < targetSpeed)
			{
				speed += 0.5f;
			}
			else
			{
				isSpeedingUp = false;
				isStopping = true;
			}
		}
		else if (isSpeedingDown)
		{
			speed -= randomDecreaseVal;
			if (speed <= 10f)
			{
				isSpeedingDown = false;
				isStopping = true;
				speed = 0f;
			}
		}
		else if (isStopping)
		{
			// Worked out once per stop: pickedAngle plus seven full turns minus the current angle,
			// or six turns when the target is already ahead. For example, a target of 112.5 with z
			// at 300 gives 112.5+2520-300=2332.5.
			if (distToSlot == 0f)
			{
				if (pickedAngle < wheelParts.transform.rotation.eulerAngles.z)
				{
					distToSlot = pickedAngle + 2520f - wheelParts.transform.rotation.eulerAngles.z;
				}
				else
				{
					distToSlot = pickedAngle + 2160f - wheelParts.transform.rotation.eulerAngles.z;
				}
			}
			// Each step turns by 1/60 of the remaining distance and shrinks it by the same amount,
			// so the wheel slows geometrically. The first step above turns about 38.9 degrees, and
			// the reward is given once less than 2 degrees remain.
			speed = distToSlot / 60f;
			distToSlot -= distToSlot / 60f;
			if (distToSlot < 2f)
			{
				speed = 0f;
				isStopping = false;
				distToSlot = 0f;
				GiveReward();
			}
		}
		if (speed != 0f)
		{
			wheelParts.transform.Rotate(new Vector3(0f, 0f, speed));
			// Dividing the angle by partAngle and truncating gives a slice index; for example, z
			// of 100 with 45-degree slices is tick 2.
			currentTick = (int)(wheelParts.transform.rotation.eulerAngles.z / partAngle);
			if (lastTick != currentTick)
			{
				lastTick = currentTick;
				AudioManager.instance.PlaySound(9);
			}
		}
	}

	public void SpinTheWheel()
	{
		// Taps are ignored while the wheel is moving or a spin's coin is still flying.
		if (!isSpeedingUp && !isSpeedingDown && !isStopping && !isPayingToSpin)
		{
			// Free spins are used before coins. Without one, at least coinsNeededToSpin coins are
			// needed, and isPayingToSpin blocks taps until the coin animation starts the spin.
			if (User.spinChance > 0)
			{
				SpinTheWheelAfterCoinAnimation();
			}
			else if (User.coins >= coinsNeededToSpin)
			{
				isPayingToSpin = true;
				StartCoroutine(SpinWheelCoinAnimation(coinsNeededToSpin));
			}
			else
			{
				MessageDialog.instance.Show(MessageDialog.MessageDialogType.Info, Localization.GetText("OUTOFCOINS"), Localization.GetText("GETMORECOINSTOSPIN"), Localization.GetText("OK"));
			}
		}
	}

	private void SpinTheWheelAfterCoinAnimation()
	{
		spinText.text = string.Empty;
		isSpeedingUp = true;
		// Weighted pick: the random value in 0 to 100 is compared with a running sum of the slot
		// percentages, and the first slot whose sum reaches it wins. For example, percentages 50,
		// 30, 20 with a value of 65 pick slot 1. If the percentages total less than the value, no
		// slot matches, pickedSlot and pickedAngle keep their earlier values, and nothing is
		// charged.
		randomPercentage = Random.Range(0f, 100f);
		float num = 0f;
		for (int i = 0; i < partCount; i++)
		{
			if (randomPercentage <= num + User.spin_wheel_slot_percentage[i])
			{
				pickedSlot = i;
				// Center of the slice; for example, slot 2 of 8 gives 90+22.5=112.5 degrees.
				pickedAngle = (float)pickedSlot * 360f / (float)partCount + 180f / (float)partCount;
				UnityEngine.Debug.Log(pickedSlot + " is picked at " + pickedAngle);
				// The charge follows the pick: a free spin if any is left, otherwise a SPIN_SPENT
				// transaction of minus coinsNeededToSpin.
				if (User.spinChance > 0)
				{
					User.spinChance--;
				}
				else
				{
					User.AddTransactionData(User.TransactionType.SPIN_SPENT, "coin", -coinsNeededToSpin);
				}
				break;
			}
			num += User.spin_wheel_slot_percentage[i];
		}
	}

	private void GiveReward()
	{
		// Uses the pickedSlot set when the spin started. A SPIN result adds a free spin that the
		// next SpinTheWheel call uses, and PASS only shows text.
		if (typeArr[pickedSlot] == WheelPartType.COIN)
		{
			GameManager.instance.ShowCoinAnimation(User.spin_wheel_slot_value[pickedSlot], User.TransactionType.SPIN_REWARD, -1);
			spinText.text = Localization.GetText("YOUWONxCOINS", User.spin_wheel_slot_value[pickedSlot]);
		}
		else if (typeArr[pickedSlot] == WheelPartType.PASS)
		{
			spinText.text = Localization.GetText("PASS");
		}
		else if (typeArr[pickedSlot] == WheelPartType.SPIN)
		{
			User.spinChance++;
			spinText.text = Localization.GetText("SPINAGAIN");
		}
	}

	public void HideWheel()
	{
		MessageDialog.instance.BGPanel.DOKill();
		// The panel is deactivated only in DisablePanel, after the background fade completes.
		MessageDialog.instance.BGPanel.DOFade(0f, 0.3f).OnComplete(DisablePanel);
		spinWheelPanel.transform.DOScale(0f, 0.3f).SetEase(Ease.OutExpo);
		Camera.main.transform.GetComponent<BlurOptimized>().enabled = false;
	}

	private void DisablePanel()
	{
		MessageDialog.instance.activePanel = null;
		MessageDialog.instance.BGPanel.enabled = false;
		spinWheelPanel.SetActive(false);
	}

	private IEnumerator SpinWheelCoinAnimation(int coinsNeededToSpin)
	{
		UnityEngine.Debug.Log("1 - " + coinsNeededToSpin);
		// One coin is created, and only the last coin's sequence clears isPayingToSpin and starts
		// the spin, so the wheel moves after the 0.5-second flight.
		int createXCoin = 1;
		for (int i = 0; i < createXCoin; i++)
		{
			UnityEngine.Debug.Log("2 - " + i);
			GameObject temp = new GameObject();
			temp.transform.SetParent(spinWheelPanel.transform, false);
			RectTransform rect = temp.AddComponent<RectTransform>();
			rect.anchoredPosition = coinAnimationStartPos.GetComponent<RectTransform>().anchoredPosition;
			rect.sizeDelta = new Vector2(280f, 280f);
			Image img = temp.AddComponent<Image>();
			img.sprite = coinImage;
			Sequence seq = DOTween.Sequence();
			if (i == createXCoin - 1)
			{
				seq.Insert(0f, rect.DOMove(coinAnimationEndPos.position, 0.5f)).Insert(0.1f, img.DOFade(0f, 0.4f)).OnComplete(delegate
				{
					Object.Destroy(temp);
					isPayingToSpin = false;
					SpinTheWheelAfterCoinAnimation();
				});
			}
			else
			{
				seq.Insert(0f, rect.DOMove(coinAnimationEndPos.position, 0.5f)).Insert(0.1f, img.DOFade(0f, 0.4f)).OnComplete(delegate
				{
					Object.Destroy(temp);
                });
            }
			UnityEngine.Debug.Log("3 - " + i);
			yield return new WaitForSeconds(0.25f);
			UnityEngine.Debug.Log("4 - " + i);
		}
	}
}
