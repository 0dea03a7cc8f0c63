/*
 * Opens and closes the avatar picker, and invokes the static OnAvatarChanged after each Hide.
 */
using UnityEngine;
using DG.Tweening;
using UnityStandardAssets.ImageEffects;
using System;

public class AvatarSelectionWindow : MonoBehaviour
{
    public GameObject AvatarSelection;
	public AvatarSelection avatar;

    public static Action OnAvatarChanged;

    public void Show()
    {
		AvatarSelection.SetActive (true);
		avatar.ShowAvatarSelect ();
    }

    public void Hide()
    {
        avatar.HideAvatarSelect();
		OnAvatarChanged();
    }
}
