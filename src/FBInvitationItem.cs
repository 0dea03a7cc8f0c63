/*
 * Shows one friend as a toggleable row: setting Friend fills the name label and photo URL, and
 * IsSelected reads or sets the Toggle on the same GameObject.
 */
using Server.Responses;
using UnityEngine;
using UnityEngine.UI;

public class FBInvitationItem : MonoBehaviour
{
	[SerializeField] private Photo photo;
	[SerializeField] private Text nameText;

	private Toggle toggle;
	private FacebookFriendsViewModel.Friend friend;

	public bool IsSelected
	{
		get { return toggle.isOn; }
		set { toggle.isOn = value; }
	}

	public FacebookFriendsViewModel.Friend Friend
	{
		get { return friend; }
		set
		{
			friend = value;
			nameText.text = value.FirstName;
			photo.PhotoUrl = value.Picture;
		}
	}

	private void Awake()
	{
		// IsSelected needs this Toggle, so it fails if used before Awake.
		toggle = GetComponent<Toggle>();
	}

	private void OnDestroy()
	{
		toggle.onValueChanged.RemoveAllListeners();
	}
}
