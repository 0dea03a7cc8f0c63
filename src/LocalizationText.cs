using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows Localization.GetText(Key) on the Text of its object, and follows key and language changes.
/// </summary>
public class LocalizationText : MonoBehaviour
{
	[SerializeField] private string key;

	public string Key {
		get { return key; }
		set { key = value; Refresh (); }
	}

	void Awake ()
	{
		Localization.OnLanguageCodeChangeEvent += Refresh;
		Refresh ();
	}

	void OnDestroy ()
	{
		Localization.OnLanguageCodeChangeEvent -= Refresh;
	}

	public void Refresh ()
	{
		Text text = GetComponent<Text> ();
		if (text != null && !string.IsNullOrEmpty (key) && Localization.IsInited)
			text.text = Localization.GetText (key);
	}
}
