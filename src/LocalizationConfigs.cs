using System.IO;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Common.Extensions.String;
using MiniJSON;
using UnityEngine;

/// <summary>
/// LocalizationConfigs contains parameters for localization
/// </summary>
public class LocalizationConfigs
{
	/// <summary>
	/// Passed to Resources.Load, so it has no file extension and is relative to a Resources folder.
	/// </summary>
	public static readonly string CONFIG_FILE_RESOURCE_PATH = "Localizations/LocalizationConfig";
	/// <summary>
	/// Written by SaveAsJson and read first by LoadFromCacheOrResource, ahead of the bundled
	/// resource.
	/// </summary>
	public static readonly string CONFIG_FILE_CACHE_PATH = Application.persistentDataPath + "/LocalizationConfig.json";

	public class Language
	{
		public Language (string langCode, string name)
		{
			LanguageCode = langCode;
			Name = name;
		}

		public Language (string langCode, string name, int version)
		{
			LanguageCode = langCode;
			Name = name;
			Version = version;
		}

		/// <summary>
		/// Gets language code.
		/// </summary>
		/// <value>The language code.</value>
		public string LanguageCode { get; private set; }
		/// <summary>
		/// Gets the name.
		/// </summary>
		/// <value>The name.</value>
		public string Name { get; private set; }

		/// <summary>
		/// Gets or sets the version.
		/// </summary>
		/// <value>The version.</value>
		public int Version { get; set; }

		public override bool Equals (object obj)
		{
			// Equality and hash use only LanguageCode, so name and version play no part in
			// matching or deduplication.
			return this.LanguageCode == (obj as Language).LanguageCode;
		}

		public override int GetHashCode ()
		{
			return LanguageCode.GetHashCode ();
		}

		public override string ToString ()
		{
			return string.Format ("[Language: LangageCode={0}, Name={1}, Version={2}]", LanguageCode, Name, Version);
		}
	}

	private static LocalizationConfigs instance;

	/// <summary>
	/// Gets the default language code.
	/// </summary>
	/// <value>The default language code.</value>
	public string DefaultLanguageCode { get; private set; }

	/// <summary>
	/// Gets or sets the version.
	/// </summary>
	/// <value>The version.</value>
	public int Version { get; set; }

	/// <summary>
	/// Gets or sets the base server URL.
	/// </summary>
	/// <value>The base server URL.</value>
	public string BaseServerURL { get; set; }

	/// <summary>
	/// Gets or sets the get runtime config server function.
	/// </summary>
	/// <value>The get runtime config server function.</value>
	public string GetRuntimeConfigServerFunction { get; set; }

	/// <summary>
	/// Gets or sets the get runtime language server function.
	/// </summary>
	/// <value>The get runtime language server function.</value>
	public string GetRuntimeLanguageServerFunction { get; set; }

	/// <summary>
	/// Holds one entry per language code; adding a second language with an existing code leaves the
	/// first one in place.
	/// </summary>
	HashSet<Language> languages = new HashSet<Language> ();

	/// <summary>
	/// Gets the languages.
	/// </summary>
	/// <value>The languages.</value>
	public List<Language> Languages {
		get {
			// Returns a fresh copy each call, so changes to the list do not reach the set.
			return languages.ToList ();
		}
	}

	/// <summary>
	/// Gets the language codes.
	/// </summary>
	/// <value>The language codes.</value>
	public List<string> LanguageCodes {
		get {
			return languages.Select (x => x.LanguageCode).ToList ();
		}
	}

	/// <summary>
	/// Initializes a new instance of the <see cref="LocalizationConfigs"/> class.
	/// </summary>
	private LocalizationConfigs ()
	{
	}

	/// <summary>
	/// Initializes a new instance of the <see cref="LocalizationConfigs"/> class.
	/// </summary>
	/// <param name="json">Json.</param>
	public LocalizationConfigs (string json)
	{
		// The JSON root must be an object, otherwise this cast throws.
		Dictionary<string, object> data = (Dictionary<string, object>)Json.Deserialize (json);

		DefaultLanguageCode = data.TryToGetOrDefault ("default", string.Empty);
		Version = data.TryToGetOrDefault ("version", 0);
		BaseServerURL = data.TryToGetOrDefault ("baseServerURL", string.Empty);
		GetRuntimeConfigServerFunction = data.TryToGetOrDefault ("getRuntimeConfigServerFunction", string.Empty);
		GetRuntimeLanguageServerFunction = data.TryToGetOrDefault ("getRuntimeLanguageServerFunction", string.Empty);

		// Read with the indexer, so a missing "languages" key throws; "code" and "name" below are
		// required the same way.
		List<object> langs = (List<object>)data ["languages"];
		languages = new HashSet<Language> ();

		foreach (object langObj in langs) {
			Dictionary<string, object> lang = (Dictionary<string, object>)langObj;
			
			int version = lang.TryToGetOrDefault ("version", 0);
			Language newLang = new Language (lang ["code"].ToString (), lang ["name"].ToString (), version);
			
			languages.Add (newLang);
		}

		List<Language> langss = languages.ToList ();
		// With no "default" key, the first language in set order becomes the default; with no
		// languages it stays empty.
		if (langss.Count > 0 && string.IsNullOrEmpty (DefaultLanguageCode)) {
			DefaultLanguageCode = langss [0].LanguageCode;
		}
	}

	/// <summary>
	/// Loads from cache or resource.
	/// </summary>
	/// <returns>The from cache or resource.</returns>
	public static LocalizationConfigs LoadFromCacheOrResource ()
	{
		// Load From CACHE
		if (File.Exists (CONFIG_FILE_CACHE_PATH)) {
			// Read or parse errors are logged and swallowed, then the resource is tried.
			Debug.Log ("Config is read from cache : " + CONFIG_FILE_CACHE_PATH);
			try {
				string json = File.ReadAllText (CONFIG_FILE_CACHE_PATH);
				instance = new LocalizationConfigs (json);
			} catch (System.Exception e) {
				Debug.LogException (e);
			}
		}
		// instance keeps any earlier value, so a failed cache read returns the last loaded config
		// if one exists and falls back to the resource only when none does.
		if (instance == null) {
			return LoadFromResource ();
		}
		return instance;
	}

	/// <summary>
	/// Loads from resource.
	/// </summary>
	/// <returns>The from resource.</returns>
	public static LocalizationConfigs LoadFromResource ()
	{
		TextAsset textAsset = Resources.Load<TextAsset> (CONFIG_FILE_RESOURCE_PATH);
		if (textAsset == null) {
			// With no bundled file the config is empty: no languages, null strings and version 0.
			instance = new LocalizationConfigs ();
		} else {
			instance = new LocalizationConfigs (textAsset.text);
		}
		return instance;
	}

	/// <summary>
	/// Writes the same keys the JSON constructor reads, so the file can be loaded back.
	/// </summary>
	public void SaveAsJson (string filePath)
	{
		Dictionary<string, object> root = new Dictionary<string, object> ();

		root ["default"] = this.DefaultLanguageCode;
		root ["version"] = this.Version;
		root ["baseServerURL"] = this.BaseServerURL;
		root ["getRuntimeLanguageServerFunction"] = this.GetRuntimeLanguageServerFunction;
		root ["getRuntimeConfigServerFunction"] = this.GetRuntimeConfigServerFunction;
		List<object> langs = new List<object> ();
		foreach (Language lang in languages) {
			Dictionary<string, object> langDict = new Dictionary<string, object> ();
			langDict ["code"] = lang.LanguageCode;
			langDict ["version"] = lang.Version;
			langDict ["name"] = lang.Name;
			langs.Add (langDict);
		}
		root ["languages"] = langs;

		string json = Json.Serialize (root);
		json = json.DecodeEncodedNonAsciiCharacters ();

		FileInfo fileInfo = new FileInfo (filePath);
		// Creates the folder first, since WriteAllText throws when the directory does not exist;
		// an existing folder is left as is.
		fileInfo.Directory.Create ();
		File.WriteAllText (filePath, json, System.Text.Encoding.UTF8);
	}

	/// <summary>
	/// Adds the language.
	/// </summary>
	/// <param name="language">Language.</param>
	public void AddLanguage (Language language)
	{
		languages.Add (language);
		// The first language added becomes the default, replacing any earlier default.
		if (languages.Count () == 1) {
			DefaultLanguageCode = language.LanguageCode;
		}
	}

	/// <summary>
	/// Gets the language.
	/// </summary>
	/// <returns>The language.</returns>
	/// <param name="languageCode">Language code.</param>
	public Language GetLanguage (string languageCode)
	{
		// Returns null when no language has this code.
		return languages.Where (x => x.LanguageCode == languageCode).FirstOrDefault ();
	}
}
