/*
 * Opens and closes the language picker, using MessageDialog's shared dim background and the camera
 * blur, and ticks the icon of the current language. A pick made on the main screen is applied at
 * once; on other screens the index is stored and a Language confirmation dialog is shown. Applying
 * a pick saves the index, reloads progress for the new language and refreshes the header,
 * completion texts, user data and progress slider, then closes the picker and the menu panel.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityStandardAssets.ImageEffects;

public class LanguageWindow : MonoBehaviour
{
	public static LanguageWindow instance;
	public GameObject LanguagePanel;
	public Image iconEN;
	public Image iconGER;
	public Image iconSPA;
	public Image iconTR;
	/// <summary>
	/// Index stored by SelectLanguage when a confirmation dialog is shown instead of applying the
	/// pick straight away.
	/// </summary>
	public int selectedLangIndex;

	private void Awake ()
	{
		LanguageWindow.instance = this;
	}

	public void ShowLanguage()
	{
		MessageDialog.instance.activePanel = LanguagePanel;
		MessageDialog.instance.BGPanel.enabled = true;
		// Killing the running fade without completing it stops a pending hide from firing
		// DisablePanel, which would deactivate the panel just opened.
		MessageDialog.instance.BGPanel.DOKill(false);
		MessageDialog.instance.BGPanel.DOFade(0.5f, 0.3f);
		base.transform.DOScale(1f, 0.3f).SetEase(Ease.OutBack);
		Camera.main.transform.GetComponent<BlurOptimized>().enabled = true;
		CheckSelectedLanguage();
	}

	public void HideLanguage()
	{
		MessageDialog.instance.BGPanel.DOKill(false);
		// The panel is deactivated and the background released only after the fade-out ends.
		MessageDialog.instance.BGPanel.DOFade(0f, 0.3f).OnComplete(DisablePanel);
		base.transform.DOScale(0f, 0.3f).SetEase(Ease.OutExpo);
		Camera.main.transform.GetComponent<BlurOptimized>().enabled = false;
	}

	private void DisablePanel()
	{
		MessageDialog.instance.activePanel = null;
		MessageDialog.instance.BGPanel.enabled = false;
		LanguagePanel.SetActive(false);
	}

	private void CheckSelectedLanguage()
	{
		HideAllIcons();
		string LanguageCode = Localization.LanguageCode;
		if (LanguageCode == "English") {
			iconEN.enabled = true;
		} else if (LanguageCode == "German") {
			iconGER.enabled = true;
		} else if (LanguageCode == "Spanish") {
			iconSPA.enabled = true;
		} else if (LanguageCode == "Turkish") {
			iconTR.enabled = true;
		}
	}

	private void HideAllIcons()
	{
		iconEN.enabled = false;
		iconGER.enabled = false;
		iconSPA.enabled = false;
		iconTR.enabled = false;
	}

	public void SelectLanguage(int index)
	{
		if (Header.instance.menuState == Header.MenuState.Main) {
			ChangeLanguage(index);
		} else {
			selectedLangIndex = index;
			MessageDialog.instance.Show(MessageDialog.MessageDialogType.Language, Localization.GetText("CHANGELANGUAGETITLE"), Localization.GetText("CHANGELANGUAGE"), Localization.GetText("YES"), Localization.GetText("NO"));
		}
	}

	public void ChangeLanguage(int index)
	{
		// Each branch also requires the language to differ from the current one; a repeat pick, or
		// an index outside 0 to 3, returns without saving or closing.
		if (index == 0 && Localization.LanguageCode != "English") {
			HideAllIcons();
			MenuPanel.instance.langText.GetComponent<LocalizationText>().Key = "ENGLISH";
			Localization.LanguageCode = "English";
			iconEN.enabled = true;
		} else if (index == 1 && Localization.LanguageCode != "German") {
			HideAllIcons();
			MenuPanel.instance.langText.GetComponent<LocalizationText>().Key = "GERMAN";
			Localization.LanguageCode = "German";
			iconGER.enabled = true;
		} else if (index == 2 && Localization.LanguageCode != "Spanish") {
			HideAllIcons();
			MenuPanel.instance.langText.GetComponent<LocalizationText>().Key = "SPANISH";
			Localization.LanguageCode = "Spanish";
			iconSPA.enabled = true;
		} else if (index == 3 && Localization.LanguageCode != "Turkish") {
			HideAllIcons();
			MenuPanel.instance.langText.GetComponent<LocalizationText>().Key = "TURKISH";
			Localization.LanguageCode = "Turkish";
			iconTR.enabled = true;
		} else {
			return;
		}
        PlayerPrefs.SetInt("language", index);
        GameManager.instance.LoadPlayerProgress(Localization.LanguageCode);
		Header.instance.ChangeState(Header.MenuState.Main);
		PuzzleCompleteScreen.instance.CreateCompletedTextArray();
		User.RefreshData();
		GameManager.instance.progressSliding.UpdateLanguages();
		HideLanguage();
		MenuPanel.instance.HideMenuPanel();
	}
}
