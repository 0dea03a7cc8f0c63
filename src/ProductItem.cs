/*
 * Store entry for one product. Its index selects both its icon in StoreWindow.instance.icons and
 * its entry in User.products. Start adds a click listener to the attached EventTrigger, and a
 * click hides the store, shows the loading screen and buys that index. Pointer down dims the item
 * to half alpha and records the product amount in BestHTTPScript.currentOrderValue. Pointer up
 * restores full alpha.
 */
using UnityEngine;
using UnityEngine.UI;

public class ProductItem : MonoBehaviour
{
	public int index;
	public Text productText;
	public Image productIcon;
	public Text priceText;
	public Image dealImage;
	public Text dealText;
	public Text bonusText;

	void Start ()
	{
		InitTriggers ();
		InitIcon ();
	}
	void InitTriggers ()
	{
		UnityEngine.EventSystems.EventTrigger eventTrigger = this.GetComponent <UnityEngine.EventSystems.EventTrigger> ();
		UnityEngine.EventSystems.EventTrigger.Entry entry = new UnityEngine.EventSystems.EventTrigger.Entry ();
		entry.eventID = UnityEngine.EventSystems.EventTriggerType.PointerClick;
		entry.callback.AddListener (OnPointerClick);
		eventTrigger.triggers.Add (entry);
	}
	void InitIcon ()
	{
		productIcon.sprite = StoreWindow.instance.icons[index];
	}
	void OnPointerClick (UnityEngine.EventSystems.BaseEventData eventData)
	{
		StoreWindow.instance.HideStore ();
		GameManager.instance.ShowLoadingScreen ();
		GameManager.instance.purchaser.BuyHints (index);
		 
	}
	public void OnPointerDown ()
	{
		
		this.GetComponent <Image> ().color = new UnityEngine.Color (1f, 1f, 1f, 0.5f);
		BestHTTPScript.currentOrderValue = User.products [index].amount;
	}
	public void OnPointerUp ()
	{
		this.GetComponent <Image> ().color = new UnityEngine.Color (1f, 1f, 1f, 1f);
	}
}
