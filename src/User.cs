/*
 * Keeps the signed-in player's session data and settings in static fields, mirrored to
 * PlayerPrefs. Login either authenticates with a stored token pair or starts a first-login flow,
 * and when offline hands the job to GameManager. RefreshData loads the settings and, through
 * RefreshLoginState, the progress list for each language; AddLoginState and LoginStatesUpdate
 * change that list, store it and reload it. Coin changes go through AddTransactionData, which
 * updates the balance and queues a JSON record in the save data, and SyncTransactionData wraps
 * those records and posts them.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;

public static class User {

    public static int session_id;
    public static int user_id;
    public static int device_id;
    public static string facebook_id;
    public static string facebook_name;
    public static string facebook_email;
    /// <summary>
    /// Login copies both of these from PlayerPrefs when a stored pair exists.
    /// </summary>
    public static string device_token;
    public static string device_secret;

    public static List<LoginResources> resources;
    public static List<LoginProducts> products;
    public static List<LoginConfiguration> configuration;
    /// <summary>
    /// RefreshLoginState and LoginStatesUpdate replace this list as a whole; AddLoginState expects
    /// it to be non-null.
    /// </summary>
    public static List<LoginState> states;

    /// <summary>
    /// Login sets this to true when no stored token pair was found.
    /// </summary>
    public static bool isFirstLogin;

    public static string[] login_streak_name;
    public static int[] login_streak_value;
    public static string login_streak_group;

    public static string[] spin_wheel_slot_name;
    public static int[] spin_wheel_slot_value;
    public static int[] spin_wheel_slot_percentage;
    public static string spin_wheel_group;

    public static int daily_streak;
    public static int daily_remaining;
    public static int daily_hint_amount;
    public static string daily_name;

    public static int fb_invite_reward;
    public static int fb_invite_condition;
    public static int fb_like_reward;
    public static int watch_video_reward;

    /// <summary>
    /// RefreshData loads every field from here through last_rate_progress from PlayerPrefs, except
    /// spinChance.
    /// </summary>
    public static int language;
    /// <summary>
    /// AddTransactionData writes this back to the "coins" key after each change, so the two stay
    /// equal.
    /// </summary>
    public static int coins;
    public static int spinChance;
    public static int blankWordsViewType;
    public static int notification;
    public static int sound;
    public static int fb_invite_count;
    public static int is_rated;
    public static int last_rate_progress;

    public static bool isLoggedIn;

    public static void Login() 
    {
        // When offline, no request is made and the login goes to GameManager.LoginWhenConnected
        // instead.
        if(Application.internetReachability != NetworkReachability.NotReachable)
        {
            // Login via saved token
            if(PlayerPrefs.GetString("device_token") != string.Empty && PlayerPrefs.GetString("device_secret") != string.Empty)
            {
                // A missing PlayerPrefs key reads as an empty string, so both stored values must
                // exist and be non-empty to reach this branch.
                User.isFirstLogin = false;
                User.device_token = PlayerPrefs.GetString("device_token");
                User.device_secret = PlayerPrefs.GetString("device_secret");
                Debug.Log("Authenticating with token: " + PlayerPrefs.GetString("device_token"));
                BestHTTPScript.Authenticate(device_token, device_secret);
            }
            else // Get token and login
            {
                User.isFirstLogin = true;
                BestHTTPScript.FirstLogin();
                // The handler removes itself when it first runs, so each subscription posts
                // conversion data at most once.
                BestHTTPScript.OnConversionDataArrived += OnConversionData; 
            }
        }     
        else    // Re-login when connected
        {
            GameManager.instance.LoginWhenConnected();
        }  
    }

    public static void OnConversionData(string data)
    {
        // Unsubscribing before posting makes the handler one-shot even if the event fires again.
        BestHTTPScript.OnConversionDataArrived -= OnConversionData;
        BestHTTPScript.PostAppFlyerConversionData(data);
    }

    public static void RefreshData()
    {
        // Defaults apply only to keys never stored: 50 coins, language 0, notification and sound
        // 1, last_rate_progress -1.
        coins = PlayerPrefs.GetInt("coins", 50);
        language = PlayerPrefs.GetInt("language", 0);
        blankWordsViewType = PlayerPrefs.GetInt("blankWordsViewType", 0);
        notification = PlayerPrefs.GetInt("notification", 1);
        sound = PlayerPrefs.GetInt("sound", 1);
        fb_invite_count = PlayerPrefs.GetInt("fb_invite_count", 0);
        is_rated = PlayerPrefs.GetInt("is_rated", 0);
        last_rate_progress = PlayerPrefs.GetInt("last_rate_progress", -1);
    
        // Expects "login_state" to already hold JSON in the form LoginStatesUpdate writes.
        RefreshLoginState();
    }

    public static void SyncTransactionData(bool sync = true)
    {
        // Each entry is already a JSON object string, so entries are joined with commas inside an
        // array: entries A and B give {"transactions": [A,B]}, and an empty list gives an empty
        // array.
        string data = "{\"transactions\": [";
        for(int i = 0; i < GameManager.instance.saveData.transactionData.Count; i++)
        {
            if(i == GameManager.instance.saveData.transactionData.Count - 1)
                data += GameManager.instance.saveData.transactionData[i];
            else
                data += GameManager.instance.saveData.transactionData[i] + ",";
        }
        data += "]}";
        Debug.Log("Transaction Data: " + data);

        // With sync false the payload is only built and logged, not posted.
        if(sync)
        BestHTTPScript.PostRequestSync(data);
    }

    public static void AddTransactionData(TransactionType reason, string name, int amount)
    {
        // A negative amount lowers the balance. The new balance is stored first so that the
        // record's resource field matches it.
        coins += amount;
        PlayerPrefs.SetInt("coins", coins);

        TransactionJson tData = new TransactionJson();

        tData.reason = reason.ToString().ToLower();
        tData.name = name;
        tData.amount = amount;
        // The "o" format gives a round-trip ISO 8601 timestamp in UTC.
        tData.timestamp = DateTime.UtcNow.ToString("o");
        // The stored progress counter holds ten puzzles per level, and both results are 1-based:
        // progress 23 gives level 3, puzzle 4, and progress 0 gives level 1, puzzle 1.
        tData.level = PlayerPrefs.GetInt(GameManager.instance.progressStr) / 10 + 1;
        tData.puzzle = PlayerPrefs.GetInt(GameManager.instance.progressStr) % 10 + 1;
        tData.resource = coins;
        tData.lang = Localization.LanguageCode;

        // Records are kept as serialized strings so SyncTransactionData can join them without
        // encoding them again. Any other case is only added to the in-memory list here.
        GameManager.instance.saveData.transactionData.Add(LitJson.JsonMapper.ToJson(tData));

        // Save at once if no internet connection
        if (Application.internetReachability == NetworkReachability.NotReachable && reason == TransactionType.LEVEL )
        {
            SaveLoad.saveGameState();
        }
    }

    /// <summary>
    /// Works like the overload above, but records an extra id field through TransactionWithIDJson.
    /// </summary>
    public static void AddTransactionData(TransactionType reason, string name, int amount, int id)
    {
        coins += amount;
        PlayerPrefs.SetInt("coins", coins);

        TransactionWithIDJson tData = new TransactionWithIDJson();

        tData.reason = reason.ToString().ToLower();
        tData.name = name;
        tData.amount = amount;

        tData.timestamp = DateTime.UtcNow.ToString("o");
        tData.level = PlayerPrefs.GetInt(GameManager.instance.progressStr) / 10 + 1;
        tData.puzzle = PlayerPrefs.GetInt(GameManager.instance.progressStr) % 10 + 1;
        tData.resource = coins;
        tData.lang = Localization.LanguageCode;
        tData.id = id;

        GameManager.instance.saveData.transactionData.Add(LitJson.JsonMapper.ToJson(tData));

        // Save at once if no internet connection
        if (Application.internetReachability == NetworkReachability.NotReachable && reason == TransactionType.LEVEL ) // level
        {
            SaveLoad.saveGameState();
        }
    }

    /// <summary>
    /// Writes only the values, never the keys: each array's items are joined with commas and
    /// followed by "}", so {1: [4, 5]} gives "{4,5}" and an empty dictionary gives "{".
    /// </summary>
    private static string DictToJson(Dictionary<int, int[]> dict)
    {
        string d = "{";
        foreach (KeyValuePair<int, int[]> data in dict)
        {
            int[] w;
            dict.TryGetValue(data.Key, out w);
            for (int h = 0; h < w.Length; h++)
            {
                if (h != w.Length - 1)
                {
                    d += w[h].ToString() + ",";
                }
                else
                {
                    d += w[h].ToString() + "}";
                }
            }
        }
        Debug.Log("sgsdgsd: " + d);
        return d;
    }

    /// <summary>
    /// Overwrites rather than adds: the count becomes amount both in memory and in PlayerPrefs.
    /// </summary>
    public static void FBInviteCountUpdate(int amount)
    {          
        PlayerPrefs.SetInt("fb_invite_count", amount);
        fb_invite_count = amount;
    }

    public static void LoginStatesUpdate(LoginStates _states)
    {
        string s = string.Empty;
        // With no states, a default with level and puzzle "0" for English, Spanish and Turkish is
        // stored, and RefreshLoginState then fills states from it.
        if (_states == null || _states.states.Count == 0)
        {
            s += "{\"states\":[";
            s += "{\"level\":\"0\",\"puzzle\":\"0\",\"lang\":\"English\"},";
            s += "{\"level\":\"0\",\"puzzle\":\"0\",\"lang\":\"Spanish\"},";
            s += "{\"level\":\"0\",\"puzzle\":\"0\",\"lang\":\"Turkish\"}";
            s += "]}";
            Debug.Log(s);
        } else {
            s = JsonUtility.ToJson(_states);
            Debug.Log("login" + s);
            // The RefreshLoginState call that follows replaces this list with a freshly
            // deserialized copy of what was stored.
            states = _states.states;
        }   
        PlayerPrefs.SetString("login_state", s);
        RefreshLoginState();
    }

    /// <summary>
    /// Changes fb in place and returns it: for each device language fb lacks, a zero-progress entry
    /// is inserted at that device entry's index, and fb entries with no device match stay. Example:
    /// device [English, Spanish] and fb [Spanish] give [English, Spanish].
    /// </summary>
    public static List<LoginState> FillMissingLoginState(List<LoginState> device, List<LoginState> fb)
    {
        for (int i = 0; i < device.Count; i++)
        {
            bool found = false;
            for (int j = 0; j < fb.Count; j++)
            {
                if (fb[j].lang == device[i].lang)
                {
                    found = true;
                }
            }
            if (!found)
            {
                fb.Insert(i, new LoginState { puzzle = "0", level = "0", lang = device[i].lang });
            }
        }
        return fb;
    }

    /// <summary>
    /// Returns null, not an empty string, for null or empty input; otherwise "sPANISH" becomes
    /// "Spanish".
    /// </summary>
    public static string FirstCharToUpper(string input)
    {
        if (string.IsNullOrEmpty(input))
            return null;
        char c = input.First();

        return c.ToString().ToUpper() + input.Substring(1).ToLower();
    }

    /// <summary>
    /// Replaces the entry that has the same lang. A state whose lang is not already listed is left
    /// out unless the list is empty, in which case it becomes the only entry. LoginStatesUpdate
    /// then stores the result and reloads it.
    /// </summary>
    public static void AddLoginState(LoginState _state)
    {
        if(states.Count == 0)
        {
            states.Add(_state);
        }
        for (int i = 0; i < states.Count; i++)
        {
            if (states[i].lang == _state.lang)
            {
                states[i] = _state;
                break;
            }
        }
        LoginStates _states = new LoginStates();
        _states.states = states;
        // states always has at least one entry at this point, so index 0 is valid.
        Debug.Log(_states.states[0].lang + "lang" + _states.states[0].puzzle);
        LoginStatesUpdate(_states);
    }

    public static void RefreshLoginState()
    {
        // JsonUtility builds new objects, so states is replaced rather than updated in place.
        LoginStates _states = JsonUtility.FromJson<LoginStates>(PlayerPrefs.GetString("login_state"));
        states = _states.states;
    }

    public static string GetPhotoUrl()
    {
        // Falls back to "Avatar0" when nothing has been stored.
        return PlayerPrefs.GetString("photo_url", "Avatar0");
    }

    public static void SetPhotoUrl(string name)
    {
        PlayerPrefs.SetString("photo_url", name);
    }


    /// <summary>
    /// Each member's name in lower case becomes the recorded reason, so SPIN_REWARD is written as
    /// "spin_reward"; renaming a member changes the stored text.
    /// </summary>
    public enum TransactionType
    {
        LETTER,
        CATEGORY,
        SPIN_REWARD,
        SPIN_SPENT,
        PURCHASE,
        LEVEL,
        VIDEO_REWARD,
        FB_INVITE,
        GIFT,
        DAILY,
        FIRST_LOGIN,
        TUTORIAL
    }
}
