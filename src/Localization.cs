/*
 * Keeps the texts of one active language as a static key-to-text table, loaded from a per-language
 * cache file in persistent data or else from a bundled resource. Init must run first: it loads the
 * language config and picks the language from the saved preference, then the system language, then
 * the config default. Setting LanguageCode saves the choice, reloads the table and then raises the
 * change event. GetText looks up a key and fills numbered placeholders. The SyncWithServer
 * coroutine compares versions with the server, downloads and caches newer texts for the current
 * language, and saves the config when anything changed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using MiniJSON;
using UnityEngine;
using Random = UnityEngine.Random;
using Object = System.Object;
using UnityEngine.Networking;
using System.Collections;

public static class Localization
{
    public const string VERSION = "4.0.0";
    /// <summary>
    /// The language code is appended with no separator, so "en" loads "Localizations/en"; the
    /// trailing slash is therefore required.
    /// </summary>
    public const string RESOURCE_FOLDER = "Localizations/";

    public delegate void OnLanguageCodeChangeDelegate();

    /// <summary>
    /// Raised only by the LanguageCode setter, after the new table is loaded, so handlers can
    /// already call GetText in the new language; Init does not raise it.
    /// </summary>
    public static event OnLanguageCodeChangeDelegate OnLanguageCodeChangeEvent;

    /// <summary>
    /// Holds the current language only and is replaced as a whole, by RefreshLocalizationData or by
    /// SyncWithServer.
    /// </summary>
    private static Dictionary<string, string> localizationData;
    private static string currentLanguageCode;
    private static LocalizationConfigs config;

    public static bool IsInited
    {
        get
        {
            // Init assigns config before loading texts, so if loading throws, this stays false and
            // Init can be called again.
            return config != null && localizationData != null;
        }
    }

    public static List<LocalizationConfigs.Language> Languages
    {
        get
        {
            if (!IsInited)
            {
                throw new Exception("Call Init function first");
            }

            return config.Languages;
        }
    }

    /// <summary>
    /// Set Language Code and refresh Language Data (ex : en or tr)
    /// If language code is not supported, it will thrown exception
    /// </summary>
    public static string LanguageCode
    {
        get
        {
            return currentLanguageCode;
        }
        set
        {
            if (!IsInited)
            {
                throw new Exception("Call Init function first");
            }

            // Setting the same code returns early, with no save, reload or event.
            if (currentLanguageCode == value) return;

            // Checked before any state changes, so an unsupported code leaves the previous
            // language fully active.
            if (!config.LanguageCodes.Contains(value))
            {
                throw new NotSupportedException("This Language is not supported : " + value);
            }

            currentLanguageCode = value;
            // Saved so the next Init picks this language before the system language or default.
            PlayerPrefs.SetString("languageCode", value);

            RefreshLocalizationData();

            if (OnLanguageCodeChangeEvent != null)
            {
                OnLanguageCodeChangeEvent();
            }
        }
    }

    /// <summary>
    /// Loads language codes from Text file and tries to set language code from Cache, if not found set from System, if not found system lang , set to defualt lang
    /// </summary>
    public static void Init()
    {
        // Repeated calls do nothing once both config and texts are loaded.
        if (IsInited) return;
     
        config = LocalizationConfigs.LoadFromCacheOrResource();

        if (PlayerPrefs.HasKey("languageCode"))
        {
            currentLanguageCode = PlayerPrefs.GetString("languageCode");
        }
        else
        {
            // The system language is turned into its enum name, such as "English", so it only
            // matches config codes written in that form; otherwise the default code is used.
            if (!config.LanguageCodes.Contains(Application.systemLanguage.ToString()))
            {
                currentLanguageCode = config.DefaultLanguageCode;
            }
            else
            {
                currentLanguageCode = Application.systemLanguage.ToString();
            }
        }

        // Throws when the chosen language has neither a cache file nor a bundled resource.
        RefreshLocalizationData();
    }

    /// <summary>
    /// Get text by key and parametres
    /// </summary>
    public static string GetText(string key, params object[] parametres)
    {
        if (!IsInited)
        {
            throw new Exception("Call Init function first");
        }

        string value;

        bool success = localizationData.TryGetValue(key, out value);

        // A missing or empty text returns the key itself, so callers get visible text instead of
        // an exception.
        if (!success || string.IsNullOrEmpty(value))
        {
            Debug.LogWarning(string.Format("{0} {1}, value is empty or not exist", key, currentLanguageCode));
            return key;
        }

        // Each "[i]" is replaced everywhere by argument i: "Level [0] of [1]" with (2, 10) gives
        // "Level 2 of 10". Null arguments are skipped, leaving their placeholder in place.
        for (int i = 0; i < parametres.Length; i++)
        {
            if (parametres[i] != null)
            {
                value = value.Replace(string.Format("[{0}]", i), parametres[i].ToString());
            }
        }
        
        return value;
    }

    /// <summary>
    /// Refresh localization data : get localization data from Cache and Resource file, if file not found in resources files it will be thrown exception
    /// </summary>
    private static void RefreshLocalizationData()
    {
        // Stays null when there is no cache file or reading it fails, which sends control to the
        // resource fallback.
        string combinedJson = null;

        //Load from cache
        string cachedLocalizationDataFileName = GetCachedLocalizationDataFilePath(currentLanguageCode);
        // SyncWithServer writes this file, so downloaded texts take precedence over the bundled
        // ones.
        if (File.Exists(cachedLocalizationDataFileName))
        {
            Debug.Log("Language is read from cache : " + cachedLocalizationDataFileName);
            try
            {
                combinedJson = (System.IO.File.ReadAllText(cachedLocalizationDataFileName));
            }
            catch (Exception exception)
            {
                // A read failure is only logged; the bundled resource is then used.
                Debug.LogException(exception);
            }
        }

        //Load from resources
        if (combinedJson == null)
        {
            TextAsset dataTextFile = Resources.Load<TextAsset>(string.Format("{0}{1}", RESOURCE_FOLDER, currentLanguageCode));
            if (dataTextFile == null)
            {
                throw new Exception(currentLanguageCode + " is not found in Resource !");
            }

            combinedJson = dataTextFile.text;
        }

        // Parse errors from either source are not caught here and reach the caller.
        localizationData = JsonToDictionary(combinedJson);
    }

    private static Dictionary<string, string> JsonToDictionary(string json)
    {
        // The text must be a JSON object whose "data" member is an object of key-value pairs; any
        // other shape makes these casts or the lookup throw.
        Dictionary<string, object> jsonData = (Dictionary<string, object>)Json.Deserialize(json);
        Dictionary<string, object> languageData = (Dictionary<string, object>)jsonData["data"];
        // Non-string values are stored as their ToString text, and nulls become empty strings,
        // which GetText reports as missing.
        return languageData.ToDictionary(k => k.Key, k => k.Value != null ? k.Value.ToString() : string.Empty);
    }

    private static string GetCachedLocalizationDataFilePath(string langCode)
    {
        // One file per language, for example "en.json" directly under the persistent data path.
        return string.Format("{0}/{1}.json", Application.persistentDataPath, langCode);
    }

    /// <summary>
    /// Being an iterator, its body, including the Init check, runs only when the caller steps it,
    /// typically as a Unity coroutine.
    /// </summary>
    public static IEnumerator SyncWithServer()
    {
        if (!IsInited)
        {
            throw new Exception("Call Init function first");
        }

        // With no server URL configured, the coroutine ends without any request.
        if (string.IsNullOrEmpty(config.BaseServerURL)) yield break;

        bool isNeedConfigUpdate = false;
        string url = string.Format("{0}{1}", config.BaseServerURL, config.GetRuntimeConfigServerFunction);
        WWW www = new WWW(url);
        yield return www;

        if (string.IsNullOrEmpty(www.error))
        {
            //------------------------------CHECK TRANSLATION UPDATES---------------------------------
            LocalizationConfigs serverLocalizationConfig = new LocalizationConfigs(www.text);

            // The overall config version only decides whether new languages are added; the current
            // language's texts are checked separately below.
            if (serverLocalizationConfig.Version > config.Version)
            {
                Debug.Log("Languages are updating... (Server -> Local)");
                List<LocalizationConfigs.Language> localLanguages = config.Languages;
                List<LocalizationConfigs.Language> serverLanguages = serverLocalizationConfig.Languages;
                // Only codes missing locally are taken; existing languages are not changed and
                // languages absent on the server are not removed.
                List<LocalizationConfigs.Language> newLanguages = serverLanguages.Where(s => !localLanguages.Any(l => s.LanguageCode == l.LanguageCode)).ToList();
                foreach (LocalizationConfigs.Language newLanguage in newLanguages)
                {
                    config.AddLanguage(new LocalizationConfigs.Language(newLanguage.LanguageCode, newLanguage.Name, 0));//We do not need version when creating new language. if we send we exactly download language on next time language list is actived
                }

                isNeedConfigUpdate = true;
            }
            else
            {
                Debug.Log("Languages are up-to-date");
            }

            //------------------------------CHECK CURRENT LANGUAGE UPDATES---------------------------------
            LocalizationConfigs.Language localLangConfig = config.GetLanguage(currentLanguageCode);
            LocalizationConfigs.Language serverLangConfig = serverLocalizationConfig.GetLanguage(currentLanguageCode);
            if (serverLangConfig != null) //If current lang is not remove in server
            {
                // For example, a local version 3 and server version 4 starts the download; equal
                // versions skip it.
                if (serverLangConfig.Version > localLangConfig.Version)
                {
                    Debug.Log(string.Format("{0} is updating... (Server -> Local)\n Local Version : {1} Server Version : {2}", localLangConfig.LanguageCode, localLangConfig.Version, serverLangConfig.Version));
                    // The language code is appended directly to the server function path.
                    url = string.Format("{0}{1}{2}", config.BaseServerURL, config.GetRuntimeLanguageServerFunction, currentLanguageCode);
                    www = new WWW(url);
                    yield return www;

                    if (string.IsNullOrEmpty(www.error))
                    {
                        // The texts are parsed before the cache is written, so a payload that
                        // throws here is never cached. They replace the active texts only if the
                        // language was not changed during the download.
                        Dictionary<string, string> languageData = JsonToDictionary(www.text);
                        if (localLangConfig.LanguageCode == currentLanguageCode)
                            localizationData = languageData;
                        // The local version is raised only after the download parsed, so a failed
                        // update is retried on the next sync.
                        localLangConfig.Version = serverLangConfig.Version;
                        isNeedConfigUpdate = true;
                        // The file is named by the downloaded language, matching what
                        // RefreshLocalizationData reads for that code.
                        File.WriteAllText(GetCachedLocalizationDataFilePath(localLangConfig.LanguageCode), www.text);
                        Debug.Log(localLangConfig.Name + " is cached");
                    }
                    else
                    {
                        Debug.LogError(string.Format("Update current Language is failed. Error {0}", www.error));
                    }
                }
                else
                {
                    Debug.Log(string.Format("{0} is up-to-date.Local Version : {1} Server Version : {2}", localLangConfig.LanguageCode, localLangConfig.Version, serverLangConfig.Version));
                }
            }
            else
            {
                Debug.Log(currentLanguageCode + " language is removed in Config");
            }
        }
        else
        {
            // When the config request fails, no flag was set, so nothing is saved below.
            Debug.LogError(string.Format("Config sync is failed. Error : {0} URL : {1}", www.error, www.url));
        }

        //------------------------------NEED CONFIG UPDATE ?---------------------------------
        if (isNeedConfigUpdate)
        {
            // Saved once at the end, so added languages and a raised language version are written
            // in a single step.
            config.SaveAsJson(LocalizationConfigs.CONFIG_FILE_CACHE_PATH);
        }
    }
}
