/*
 * Fills a scrolling list with avatar choices and keeps the chosen photo URL until the window
 * closes. PerformedItemList calls back through ItemCount and GetItem. A logged-in Facebook user
 * gets the profile picture as the first entry, ahead of the avatars from Resources. Toggling an
 * item updates currentPhotoUrl. BeforeHide saves it with User.SetPhotoUrl and destroys the created
 * items, so closing the window stores the last selection.
 */
using UnityEngine.UI;
using UnityEngine;
using Common.UI;
using System;
using DG.Tweening;
using UnityStandardAssets.ImageEffects;

public class AvatarSelection : MonoBehaviour, IIItemListHandler
{
	[SerializeField]
	private GameObject itemPrefab;
	[SerializeField]
	private Transform content;
	[SerializeField]
	private ToggleGroup toggleGroup;
	[SerializeField]
	private PerformedItemList performedItemList;
	[SerializeField]
	private Color selectedPhotoBgColor;
	[SerializeField]
	private Color deselectedPhotoBgColor;
	private string currentPhotoUrl;
	private Sprite[] avatars;

	void Awake()
	{
		performedItemList.Handler = this;
		avatars = GetAvatars ();
	}

	#region AvatarSelection

	public void ShowAvatarSelect()
    {
		MessageDialog.instance.BGPanel.enabled = true;

		MessageDialog.instance.BGPanel.DOKill(false);
		MessageDialog.instance.BGPanel.DOFade(0.5f, 0.3f);

        transform.DOScale(1f, 0.3f).SetEase<Tweener>(Ease.OutBack);

		Camera.main.transform.GetComponent<BlurOptimized>().enabled = true;

		Show ();
    }

    public void HideAvatarSelect()
    {
        BeforeHide();

		MessageDialog.instance.BGPanel.DOKill(false);
		MessageDialog.instance.BGPanel.DOFade(0, 0.3f).OnComplete(DisablePanel);

        transform.DOScale(0f, 0.3f).SetEase<Tweener>(Ease.OutExpo);

		Camera.main.transform.GetComponent<BlurOptimized>().enabled = false;
    }

    #endregion

    private void Show()
    {
        currentPhotoUrl = User.GetPhotoUrl();
		performedItemList.Show ();
    }

    private void BeforeHide()
    {
        User.SetPhotoUrl(currentPhotoUrl);
		// Listeners are removed before each item is destroyed, so its toggle can no longer change
		// currentPhotoUrl after the URL has been saved.
		for (int i = content.childCount - 1; i >= 0; i--)
		{
			Transform toggleTransform = content.GetChild(i);
			toggleTransform.GetComponent<Toggle>().onValueChanged.RemoveAllListeners();
			Destroy(toggleTransform.gameObject);
		}
    }

    private void DisablePanel()
    {
		MessageDialog.instance.BGPanel.enabled = false;
        gameObject.SetActive(false);
    }

	public static Sprite[] GetAvatars()
	{
		return Resources.LoadAll<Sprite>("Avatars");
	}

	#region IItemListHandler implementation

	private Photo CreateItem(string url)
	{
		GameObject item = Instantiate(itemPrefab);
		item.transform.SetParent(content, false);
		Toggle toggle = item.GetComponent<Toggle>();
		toggle.group = toggleGroup;
		// The preselected item is coloured here directly, because its listener is added only after
		// isOn is set and ToggleStateChanged never runs for it.
		if (currentPhotoUrl == url)
		{
			toggle.isOn = true;
			item.GetComponent<Image>().color = selectedPhotoBgColor;
		}
		toggle.onValueChanged.AddListener((bool value) => ToggleStateChanged(toggle, value));
		Photo photo = item.GetComponent<Photo>();
		photo.PhotoUrl = url;

		return photo;
	}

	private void ToggleStateChanged(Toggle toggle, bool state)
	{
		toggle.GetComponent<Image>().color = state ? selectedPhotoBgColor : deselectedPhotoBgColor;
		if (state)
		{
            currentPhotoUrl = toggle.GetComponent<Photo>().PhotoUrl;
		}
	}

	public GameObject GetItem(int index)
	{
		// Items the list already holds are reused; new ones are created only for indices past its
		// count.
		if (index < performedItemList.Items.Count)
		{
			return performedItemList.Items[index];
		}
        
		if (index == 0 && FacebookManager.IsLoggedIn)
		{
			return CreateItem(string.Format("{0}{1}/picture?height={2}&width={3}", 
				    Facebook.Unity.Constants.GraphUrl, 
				    Facebook.Unity.AccessToken.CurrentAccessToken.UserId, 128, 128))
				.gameObject;
		}

		// When logged in, the Facebook picture takes index 0, so later indices shift down by one.
		// With 5 avatars, ItemCount is 6 and index 3 maps to "Avatar2".
		index = FacebookManager.IsLoggedIn ? index - 1 : index;
		return CreateItem("Avatar" + index).gameObject;
	}

	public int ItemCount
	{
		get
		{
			if (FacebookManager.IsLoggedIn)
			{
				return avatars.Length + 1;
			}

			return avatars.Length;
		}
	}

	public void LoadItem()
	{

	}

	#endregion
}
