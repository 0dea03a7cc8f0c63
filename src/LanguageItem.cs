/*
 * Dims the attached Image to half alpha while pressed and restores opaque white on release.
 */
using UnityEngine;
using UnityEngine.UI;


public class LanguageItem : MonoBehaviour
{
	public void OnPointerDown()
	{
		((Graphic)base.GetComponent<Image>()).color = new Color(1f, 1f, 1f, 0.5f);
	}

	public void OnPointerUp()
	{
		((Graphic)base.GetComponent<Image>()).color = new Color(1f, 1f, 1f, 1f);
	}
}
