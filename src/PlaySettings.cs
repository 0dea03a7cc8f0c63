using System;
using UnityEngine;
using System.Collections.Generic;
/// <summary>
/// This class is used to collect all game settings and options.
/// </summary>
public class PlaySettings
{
	// The list of supported languages.
	List<String> m_languages = new List<String>(new String[] { 
		"English", "Turkish"
	});

	// Original ame of the languages for display purposes.
	List<String> m_languagesInOriginalNames = new List<String>(new String[] { 
		"English", "Türkçe" 
	});

	public delegate void PlaySettingsHandler();

	// event's subscribers will be notified about the change in the language.
	public event PlaySettingsHandler LanguageChanged;

	public List<String> Languages { get { return m_languages; } }

	// Singleton class implementation
	static PlaySettings m_instance;
	/// <summary>
	/// Created on first access; the constructor also writes the language preference.
	/// </summary>
	public static PlaySettings Instance
	{
		get
		{
			if (m_instance == null) {
				m_instance = new PlaySettings ();
			}
			return m_instance;
		}
	}

	// Singletons should not have the constructor called explicitly.
	public PlaySettings()
	{
		Initialize();
	}

	void Initialize()
	{
		SetInitialLanguageSettings();
	}

	// Language is setup according to player's language or the selected language of the a possible previous session.
	private void SetInitialLanguageSettings()
	{
		// Gets the system language of the device.
		String defaultLanguage = Application.systemLanguage.ToString();

		// Enum names such as "English" or "Turkish" match m_languages. An unsupported system
		// language falls back to index 0.
		int LangIndex = m_languages.FindIndex (item  => item.Equals (defaultLanguage));
		LangIndex = LangIndex <= -1 ? 0 : LangIndex;

		// Gets the last language selection of a previous session of the player (if exists).
		int savedIndex = PlayerPrefs.GetInt("language", LangIndex);
		PlayerPrefs.SetInt("language", savedIndex);
	}

	// Sets game language with the given language name and triggers the LanguageChanged event.
	public void SetLanguage(String language)
	{
	
		// Needs the exact, case-sensitive name from Languages, not a display name like "Türkçe".
		int languageIndex = m_languages.IndexOf(language);
		if (languageIndex < 0)
		{
			Debug.LogError("Invalid language name!");
			return;
		}
		PlayerPrefs.SetInt("language", languageIndex);

		// With no subscribers the event is null.
		if (LanguageChanged != null)
		{
			LanguageChanged();
		}
	}



	public void ResetLanguage()
	{
	}


	// Returns the current language.
	public String GetLanguage()
	{
		// Throws if the stored index is outside the list, e.g. 2 with two languages.
		return m_languages[GetLanguageIndex()];
	}
	public String GetOriginalLanguageName()
	{
		// Both lists share indices, so new languages must be added to both in the same order.
		return m_languagesInOriginalNames[GetLanguageIndex()];
	}
	// Returns the language id of the current language.
	public int GetLanguageIndex()
	{
		return PlayerPrefs.GetInt("language", 0);
	}
}
