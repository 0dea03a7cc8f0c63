/*
 * Talks to the game's backend over HTTP with BestHTTP, using LitJson (and in places Unity's
 * JsonUtility) to turn JSON replies into objects, and keeps the results in the static User state
 * and PlayerPrefs. Each request method builds a request, signs it with Basic credentials taken
 * from User.device_token and User.device_secret, and sends it. A matching static callback then
 * parses the reply and updates User, the save data or the UI. Login runs either Authenticate or
 * FirstLogin, and both success paths end in InitUserConfig, which parses server configuration and
 * starts a sync GET. SetVariables has to run before any request, because the GET callback routes
 * replies by comparing the request URI with the current endpoint fields.
 */
using System.Collections.Generic;
using UnityEngine;

using LitJson;

using BestHTTP;
using BestHTTP.Authentication;
using System.Linq;

using System;
using System.Text;
using UnityEngine.SocialPlatforms;

using Fabric.Crashlytics;

/// <summary>
/// Static holder of every backend endpoint and call; there is no instance, so all state here is
/// shared by every caller.
/// </summary>
public static class BestHTTPScript
{
	#region VARIABLES

	// Server URLs
	public static string SERVER_URL_SESSION = "https://backend.puzzlegame.example/session/";
	/// <summary>
	/// Each endpoint is a mutable static so SetVariables can swap it; the trailing slash is part of
	/// the URI that OnGetRequestFinished compares against.
	/// </summary>
	public static string SERVER_URL_ORDER = "https://backend.puzzlegame.example/order/";
	public static string SERVER_URL_DAILY = "https://backend.puzzlegame.example/daily/";
	public static string SERVER_URL_SYNC = "https://backend.puzzlegame.example/sync/";
	public static string SERVER_URL_USER = "https://backend.puzzlegame.example/user/";
	public static string SERVER_URL_PRODUCT = "https://backend.puzzlegame.example/product/";
	public static string SERVER_URL_SYNC_ACCOUNT = "https://backend.puzzlegame.example/sync_user/";

	public static string SERVER_URL_FB_INVITE = "https://backend.puzzlegame.example/fb_invite/";
	public static string SERVER_URL_SHARE_IMAGE = "https://backend.puzzlegame.example/share_image/";

	public static string SERVER_URL_USER_PROGRESS = "https://backend.puzzlegame.example/user_progress/";

	public static string SERVER_URL_SOURCE = "https://backend.puzzlegame.example/source/";
	public static string SERVER_URL_DURATION = "https://backend.puzzlegame.example/duration/";

	public static string ANDROID_MARKET_URL = "https://play.google.com/store/apps/details?id=com.nornevo.wordcraft2";
	public static string IOS_MARKET_URL = "https://itunes.apple.com/app/word-craft-inventions-word-brain-game/id1216691884?ls=1&mt=8";

	//Variables
	public static UserJson userJson;
	/// <summary>
	/// The registration body that FirstLogin builds and serializes.
	/// </summary>
	public static UserJson transactionJson;

	public static Action<String> OnConversionDataArrived;

	/// <summary>
	/// Sent as the version parameter of the Accept header on every request below, so changing it
	/// affects all calls at once.
	/// </summary>
	public static int acceptVersion = 1;

	#endregion

	#region INITIALIZATION

	/// <summary>
	/// Switches every backend endpoint to the development server over plain HTTP on port 81; with
	/// debugMode false nothing changes. It must run before the first request, or replies to
	/// requests sent with the old URLs will no longer match in OnGetRequestFinished. The two store
	/// links are left as they are.
	/// </summary>
	public static void SetVariables (bool debugMode)
	{
		if (debugMode)
		{
			SERVER_URL_SESSION = "http://backend.puzzlegame.example:81/session/";
			SERVER_URL_ORDER = "http://backend.puzzlegame.example:81/order/";
			SERVER_URL_DAILY = "http://backend.puzzlegame.example:81/daily/";
			SERVER_URL_SYNC = "http://backend.puzzlegame.example:81/sync/";
			SERVER_URL_USER = "http://backend.puzzlegame.example:81/user/";
			SERVER_URL_PRODUCT = "http://backend.puzzlegame.example:81/product/";
			SERVER_URL_SYNC_ACCOUNT = "http://backend.puzzlegame.example:81/sync_user/";
			SERVER_URL_FB_INVITE = "http://backend.puzzlegame.example:81/fb_invite/";
			SERVER_URL_SHARE_IMAGE = "http://backend.puzzlegame.example:81/share_image/";
			SERVER_URL_USER_PROGRESS = "http://backend.puzzlegame.example:81/user_progress/";
			SERVER_URL_SOURCE = "http://backend.puzzlegame.example:81/source/";
			SERVER_URL_DURATION = "http://backend.puzzlegame.example:81/duration/";
			Debug.Log("DEVELOPMENT!!!");
		}
	}
	#endregion

	#region [SESSION REQUEST]
	//=================================================================
	// SESSION REQUEST
	//-----------------------------------------------------------------
	public static void Authenticate(string token, string secret)
	{
		// Posts an empty JSON object to the session endpoint with the stored device token and
		// secret as Basic credentials, which resumes the existing device session.
		Uri uri = new Uri(SERVER_URL_SESSION);
        HTTPRequest request = new HTTPRequest(uri, HTTPMethods.Post, OnAuthenticateFinished);
        request.SetHeader("Content-Type", "application/json; charset=UTF-8");
        request.SetHeader("Accept", "application/json; indent=4; version=" + acceptVersion);
		request.Credentials = new Credentials(AuthenticationTypes.Basic, token, secret);
		request.RawData = Encoding.UTF8.GetBytes("{}");
		request.Send();
	}

	/// <summary>
	/// Chooses between four outcomes by status code. A null response (no connection) marks the user
	/// logged out and asks GameManager to log in again once online. Any code below 300 loads the
	/// session. 401 wipes the credentials and registers again. 5xx, 400 and 404 retry or register,
	/// depending on the body. Every other code, such as 302 or 403, also falls through to
	/// registering again.
	/// </summary>
	public static void OnAuthenticateFinished(HTTPRequest request, HTTPResponse response)
	{
		if (response == null)
		{
			Debug.Log("No internet connection");
			User.isLoggedIn = false;
			GameManager.instance.LoginWhenConnected();
			User.RefreshData();
		}
		else
		{
			// Success copies the new identity into User before InitUserConfig runs, because
			// InitUserConfig sends a sync GET that is signed with User.device_token and
			// User.device_secret.
			if (response.StatusCode < 300)
			{
				GameManager.instance.AddLog(response.StatusCode + string.Empty);
				Debug.Log("Authenticated");
				User.isLoggedIn = true;
				LoginData jsonObject = JsonMapper.ToObject<LoginData>(response.DataAsText);
				User.session_id = jsonObject.id;
				User.device_id = jsonObject.device.id;
				User.device_token = jsonObject.device.token;
				User.device_secret = jsonObject.device.secret;
				User.user_id = jsonObject.user.id;

				User.resources = new List<LoginResources>();
				User.resources = jsonObject.resources;

				User.products = new List<LoginProducts>();
				User.products = jsonObject.products;

				User.states = new List<LoginState>();
				User.states = jsonObject.user.states;

				LoginStates l = new LoginStates();
				l.states = User.states;
				User.LoginStatesUpdate(l);
				InitUserConfig(jsonObject.configuration);

				// Writing the identity to PlayerPrefs keeps it across restarts; Crashlytics
				// reports are tagged with the user id.
				PlayerPrefs.SetInt("device_id", User.device_id);
				PlayerPrefs.SetString("device_token", User.device_token);
				PlayerPrefs.SetString("device_secret", User.device_secret);
				PlayerPrefs.SetInt("user_id", User.user_id);
				Crashlytics.SetUserIdentifier(User.user_id.ToString());

				// The daily reward state is fetched only once the "tutorial2" key has been saved.
				if (PlayerPrefs.HasKey("tutorial2"))
				{
					GetRequest(SERVER_URL_DAILY);
				}
				User.RefreshData();
			}
			else if (response.StatusCode == 401)
			{
				// Emptying both stored and in-memory credentials before FirstLogin means no later
				// request reuses the rejected pair until the new session reply stores fresh ones.
				Debug.Log("TOKEN AND SECRET RESET!!!");
				PlayerPrefs.SetString("device_token", string.Empty);
				User.device_token = string.Empty;
				PlayerPrefs.SetString("device_secret", string.Empty);
				User.device_secret = string.Empty;
				FirstLogin();
				GameManager.instance.AddLog(response.StatusCode + "\n" + response.DataAsText);
			}
			else if (response.StatusCode >= 500 || response.StatusCode == 400 || response.StatusCode == 404)
			{
				Debug.Log("Code = " + response.StatusCode);
				Debug.Log("Response = " + response.DataAsText);
				// A validation message in the body is handled like a credential rejection, so the
				// device registers again; any other server error is retried through WaitAndAuth
				// after 5 seconds.
				if (response.DataAsText.Contains("This field is required"))
				{
					Debug.Log("TOKEN AND SECRET RESET!!!");
					PlayerPrefs.SetString("device_token", string.Empty);
					User.device_token = string.Empty;
					PlayerPrefs.SetString("device_secret", string.Empty);
					User.device_secret = string.Empty;
					FirstLogin();
				}
				else
				{
					Debug.Log("Server down. Trying again in 5...");
					GameManager.instance.WaitAndAuth(5f);
				}
				GameManager.instance.AddLog(response.StatusCode + "\n" + response.DataAsText);
			}
			else
			{
				Debug.Log("Code = " + response.StatusCode);
				for (int i = 0; i < 10; i++)
				{
					Debug.Log("Session expired. Logging in again...");
				}
				FirstLogin();
				GameManager.instance.AddLog(response.StatusCode + "\n" + response.DataAsText);
			}
		}
	}

	/// <summary>
	/// Registers this device from scratch by posting its model, platform name, unique identifier
	/// and language to the session endpoint without credentials. isLoggedIn is set to true before
	/// the reply arrives; OnPostRequestSessionFinished then stores the credentials the server
	/// issues.
	/// </summary>
	public static void FirstLogin()
	{
		User.isLoggedIn = true;
		userJson = new UserJson();
		userJson.device.brand_model = SystemInfo.deviceModel;
		userJson.device.platform_name = "android";
		userJson.device.token = SystemInfo.deviceUniqueIdentifier;
		userJson.device.language = Localization.LanguageCode;
		Debug.Log(JsonMapper.ToJson(userJson));
		PostRequestSession(JsonMapper.ToJson(userJson));
	}

	/// <summary>
	/// Replaces User.configuration with the server list and parses the entries it recognizes; other
	/// names are kept but ignored. Values are dash- and comma-separated text parsed with int.Parse,
	/// so a missing part throws IndexOutOfRangeException and a non-numeric part throws
	/// FormatException, which stops the rest of the loop and the two calls after it. After the loop
	/// it starts in-app purchasing and requests pending sync transactions.
	/// </summary>
	static void InitUserConfig(List<LoginConfiguration> jsonObject)
	{
		User.configuration = new List<LoginConfiguration>();
		User.configuration = jsonObject;
		for (int i = 0; i < User.configuration.Count; i++)
		{
			if (User.configuration[i].name == "login_streak")
			{
				// login_streak value is "name-number" pairs joined by commas; for example
				// "a-5,b-10" gives names [a, b] and values [5, 10], and the two arrays keep the
				// same index order.
				string[] str1 = User.configuration[i].value.Split(',');
				User.login_streak_name = new string[str1.Length];
				User.login_streak_value = new int[str1.Length];
				for (int j = 0; j < str1.Length; j++)
				{
					string[] str2 = str1[j].Split('-');
					User.login_streak_name[j] = str2[0];
					User.login_streak_value[j] = int.Parse(str2[1]);
				}
				User.login_streak_group = User.configuration[i].group;
			}
			else if (User.configuration[i].name == "spin_wheel")
			{
				// spin_wheel entries carry three parts, name-value-percentage; for example
				// "x-20-30" puts x, 20 and 30 at the same index of the three arrays.
				string[] str1 = User.configuration[i].value.Split(',');
				User.spin_wheel_slot_name = new string[str1.Length];
				User.spin_wheel_slot_value = new int[str1.Length];
				User.spin_wheel_slot_percentage = new int[str1.Length];
				for (int j = 0; j < str1.Length; j++)
				{
					string[] str2 = str1[j].Split('-');
					User.spin_wheel_slot_name[j] = str2[0];
					User.spin_wheel_slot_value[j] = int.Parse(str2[1]);
					User.spin_wheel_slot_percentage[j] = int.Parse(str2[2]);
				}
				User.spin_wheel_group = User.configuration[i].group;

				// The parsed wheel is copied into saveData and saved, then the SpinWheel singleton
				// is flagged and rebuilt, so SpinWheel.instance has to exist when configuration
				// arrives.
				GameManager.instance.saveData.spin_wheel_slot_name = User.spin_wheel_slot_name;
				GameManager.instance.saveData.spin_wheel_slot_percentage = User.spin_wheel_slot_percentage;
				GameManager.instance.saveData.spin_wheel_slot_value = User.spin_wheel_slot_value;
				SaveLoad.saveGameState();

				SpinWheel.instance.isUpdated = true;
				SpinWheel.instance.InitWheel();
			}
			else if(User.configuration[i].name == "fb_invite")
			{
				// fb_invite needs at least two comma entries. The first entry's kind decides which
				// amount is the invite condition and which is the reward. "friend-3,coin-50" gives
				// condition 3 and reward 50. "coin-50,friend-3" gives reward 50 and condition 3.
				// If the first kind is neither word, both take the second amount.
				string[] st = User.configuration[i].value.Split(',');
				string[] st1 = st[0].Split('-');
				string[] st2 = st[1].Split('-');

				string kind = st1[0];
				string firstAmount = st1[1];
				string secondAmount = st2[1];

				if (kind == "friend")
					User.fb_invite_condition = int.Parse(firstAmount);
				else
					User.fb_invite_condition = int.Parse(secondAmount);

				if (kind == "coin")
					User.fb_invite_reward = int.Parse(firstAmount);
				else
					User.fb_invite_reward = int.Parse(secondAmount);

			}
			else if (User.configuration[i].name == "watch_video")
			{
				// Only the part after the first dash is used; for example "coin-25" sets the video
				// reward to 25.
				string[] st = User.configuration[i].value.Split('-');
				User.watch_video_reward = int.Parse(st[1]);
			}
		}
		// Purchasing starts and the sync GET goes out only after the whole configuration has been
		// parsed.
		GameManager.instance.purchaser.InitializePurchasing();
		GetRequest(SERVER_URL_SYNC);
	}


	static int[] StrArrToIntArr(string[] strArr)
	{
		bool s = false;
		int[] intArr = new int[strArr.Length];
		for (int i = 0; i < strArr.Length; i++)
		{
			s = int.TryParse(strArr[i], out int tryInt);
			intArr[i] = tryInt;
		}
		if (s)
			return intArr;
		else
			return null;
	}
	#endregion

	#region [GET REQUEST]
	//=================================================================
	// GET REQUEST
	//-----------------------------------------------------------------
	public static void GetRequest(string URL)
    {
        // Signs a GET with the current credentials and sends every reply to one shared callback,
        // which tells the endpoints apart by URI.
        Uri uri = new Uri(URL);
        HTTPRequest request = new HTTPRequest(uri, HTTPMethods.Get, OnGetRequestFinished);
        request.SetHeader("Accept", "application/json; indent=4; version=" + acceptVersion);
		request.Credentials = new Credentials(AuthenticationTypes.Basic, User.device_token, User.device_secret);
		request.Send();
	}

	/// <summary>
	/// Routes replies by exact URI equality with the current endpoint fields, so a URL that matches
	/// none of the four, or a URL with different text such as a query string, only gets its body
	/// logged. A null response is logged and otherwise ignored.
	/// </summary>
	public static void OnGetRequestFinished(HTTPRequest request, HTTPResponse response)
    {
        if (response != null)
        {
            if (request.CurrentUri == new Uri(SERVER_URL_DAILY))
            {
                if (response.StatusCode < 300)
                {
                    Debug.Log("Get Daily Finished! : " + response.DataAsText);
                    DailyRewardData rewardData = JsonMapper.ToObject<DailyRewardData>(response.DataAsText);
                    User.daily_streak = rewardData.step;
                    User.daily_remaining = rewardData.remaining;
                    User.daily_hint_amount = rewardData.amount;
                    // The daily window opens only when remaining is 0, passing the streak step so
                    // it can show the right day.
                    if (rewardData.remaining == 0)
                    {
                        DailyHintWindow.instance.ShowDailyHint(rewardData.step);
                    }
                }
                else
                {
                    Debug.Log("Get Daily ERROR!!!");
                }
            }
            else if (request.CurrentUri == new Uri(SERVER_URL_PRODUCT))
            {
                // The product list is applied only while the loading screen is still active;
                // otherwise the reply is treated like a failure. Either way the loading screen is
                // hidden afterwards.
                if (response.StatusCode < 300 && GameManager.instance.loadingScreen.activeInHierarchy)
                {
                    Debug.Log("DEV PRODUCT!!!");
                    Debug.Log("Get Product Finished! : " + response.DataAsText);
                    List<LoginProducts> products = JsonMapper.ToObject<List<LoginProducts>>(response.DataAsText);
                    User.products = new List<LoginProducts>();
                    User.products = products;
                    StoreWindow.instance.PopulateStoreWindow();
                }
                else
                {
                    Debug.Log("Get Product Failed. Code = " + response.StatusCode);
                }
                GameManager.instance.HideLoadingScreen();
            }
            else if (request.CurrentUri == new Uri(SERVER_URL_SYNC))
            {
                if (response.StatusCode < 300)
                {
                    Debug.Log("Get Sync Finished! : " + response.DataAsText);
                    var transactionList = JsonMapper.ToObject<SyncData[]>(response.DataAsText);
                    // Adds up every "coin" transaction and keeps the id of the last one. For
                    // example, coin 10 (id 4), hint 2 (id 5) and coin 5 (id 7) give 15 coins and
                    // id 7; transactions of other resources are skipped.
                    int coins = 0;
                    int transID = 0; ;
                    for (int i = 0; i < transactionList.Length; i++)
                    {
                        if (transactionList[i].resource == "coin")
                        {
                            coins += transactionList[i].amount;
                            transID = transactionList[i].id;
                        }
                    }

                    // The gift animation plays only when the coin total is positive, so an empty
                    // list or one with no coins shows nothing.
                    if (transactionList.Length > 0 && coins > 0)
                    {
                        GameManager.instance.ShowCoinAnimation(coins, User.TransactionType.GIFT, transID);
                    }
                }
                else if (response.StatusCode >= 300)
                {
                    Debug.Log("Get Sync Failed. Code = " + response.StatusCode + "\n" + response.DataAsText);
                    GameManager.instance.AddLog(response.StatusCode + "\n" + response.DataAsText);
                }
            }
            else if (request.CurrentUri == new Uri(SERVER_URL_FB_INVITE))
            {
                if (response.StatusCode < 300)
                {
                    Debug.Log("OnGetRequestFacebookInviteHistory - Post Sync Finished at " + Time.time + " - " + response.DataAsText);
                    // The raw history is cached in PlayerPrefs before parsing.
                    // getInvitationListAction is then invoked without a null check, so a handler
                    // must be assigned before this reply arrives.
                    PlayerPrefs.SetString("invite_history", response.DataAsText);
                    GetInvitationList jsonObject = JsonUtility.FromJson<GetInvitationList>(response.DataAsText);
                    getInvitationListAction(jsonObject);
                }
                else
                {
                    Debug.Log("Facebook Invite History Error! Code = " + response.StatusCode);
                }
            }
            else
            {
                Debug.Log("Session Response: " + response.DataAsText);
            }
        }
        else
        {
            Debug.Log("Response is null!");
        }
    }

    /// <summary>
    /// Receiver of the parsed invite history; both the invite GET and the invite POST callbacks
    /// call it.
    /// </summary>
    public static Action<GetInvitationList> getInvitationListAction;

	#endregion

	#region [POST REQUEST]
	//=================================================================
	// POST REQUEST
	//-----------------------------------------------------------------
	public static void PostRequestDaily()
	{
		// Claims the daily reward with an empty signed POST; the server answers with the new step
		// and amount.
		Uri uri = new Uri(SERVER_URL_DAILY);
        HTTPRequest request = new HTTPRequest(uri, HTTPMethods.Post, OnPostRequestDailyFinished);
        request.SetHeader("Content-Type", "application/json; charset=UTF-8");
        request.SetHeader("Accept", "application/json; indent=4; version=" + acceptVersion);
		request.Credentials = new Credentials(AuthenticationTypes.Basic, User.device_token, User.device_secret);
		request.Send();
	}

	/// <summary>
	/// On success it stores the new streak step and hint amount before asking the daily window to
	/// hand out the reward, so the window reads the updated values. Failures are only logged.
	/// </summary>
	static void OnPostRequestDailyFinished(HTTPRequest request, HTTPResponse response)
	{
		if (response != null && response.StatusCode < 300)
		{
			Debug.Log("Post Daily Finished! : " + response.DataAsText);
			DailyRewardData rewardData = JsonMapper.ToObject<DailyRewardData>(response.DataAsText);
			User.daily_streak = rewardData.step;
            User.daily_hint_amount = rewardData.amount;
			DailyHintWindow.instance.GiveReward();
		}
		else if (response != null)
		{
			Debug.Log("Daily Post Failed. Code = " + response.StatusCode);
			GameManager.instance.AddLog(response.StatusCode + "\n" + response.DataAsText);
		}
		else
		{
			Debug.Log("Response is null");
		}
	}

	/// <summary>
	/// Posts the caller's JSON batch of local transactions to the sync endpoint.
	/// </summary>
	public static void PostRequestSync(string jsonToSend)
	{
		Uri uri = new Uri(SERVER_URL_SYNC);
        HTTPRequest request = new HTTPRequest(uri, HTTPMethods.Post, OnPostRequestSyncFinished);
		request.Credentials = new Credentials(AuthenticationTypes.Basic, User.device_token, User.device_secret);
		request.SetHeader("Content-Type", "application/json; charset=UTF-8");
        request.SetHeader("Accept", "application/json; indent=4; version=" + acceptVersion);
		request.RawData = Encoding.UTF8.GetBytes(jsonToSend);
		request.Send();
	}

	/// <summary>
	/// Success clears the queued local transactions, takes the coin balance from the server's
	/// "coin" resource and saves. isSyncing is reset on both paths so GameManager can start another
	/// sync round.
	/// </summary>
	static void OnPostRequestSyncFinished(HTTPRequest request, HTTPResponse response)
	{
		if (response != null && response.StatusCode < 300)
		{
			Debug.Log("Post Sync Finished at " + Time.time + " - " + response.DataAsText + " with Code: " + response.StatusCode);
			GameManager.instance.saveData.transactionData.Clear();
			List<LoginResources> loginResourcesList = JsonMapper.ToObject<List<LoginResources>>(response.DataAsText);
			for (int i = 0; i < loginResourcesList.Count; i++)
			{
				if (loginResourcesList[i].name == "coin")
				{
					User.coins = loginResourcesList[i].amount;
					PlayerPrefs.SetInt("coins", User.coins);
				}
			}
			SaveLoad.saveGameState();
			GameManager.instance.isSyncing = false;
		}
		else
		{
			Debug.Log("Sync error!");
			// The entries stay queued, and the next sync round sends them again.
			GameManager.instance.isSyncing = false;
			if (response != null)
				GameManager.instance.AddLog(response.StatusCode + "\n" + response.DataAsText);
		}
	}

	/// <summary>
	/// Sends the registration body from FirstLogin without credentials, since the device has none
	/// yet.
	/// </summary>
	public static void PostRequestSession(string jsonToSend)
	{
		Uri uri = new Uri(SERVER_URL_SESSION);
        HTTPRequest request = new HTTPRequest(uri, HTTPMethods.Post, OnPostRequestSessionFinished);
        request.SetHeader("Content-Type", "application/json; charset=UTF-8");
		request.SetHeader("Accept", "application/json; indent=4; version=" + acceptVersion);
		request.RawData = Encoding.UTF8.GetBytes(jsonToSend);
		request.Send();
	}

	/// <summary>
	/// Stores the identity, resources, products and states the server issued, then runs
	/// InitUserConfig, persists the credentials and starts GameManager's first-session timer.
	/// Unlike the Authenticate path it refreshes login state rather than all user data, and it does
	/// not fetch the daily reward.
	/// </summary>
	static void OnPostRequestSessionFinished(HTTPRequest request, HTTPResponse response)
	{
		if (response != null && response.StatusCode < 300)
		{
			GameManager.instance.AddLog(response.StatusCode + string.Empty);
			LoginData jsonObject = JsonMapper.ToObject<LoginData>(response.DataAsText);
			User.session_id = jsonObject.id;
			User.device_id = jsonObject.device.id;
			User.device_token = jsonObject.device.token;
			User.device_secret = jsonObject.device.secret;
			User.user_id = jsonObject.user.id;

			User.resources = new List<LoginResources>();
			User.resources = jsonObject.resources;
			User.products = new List<LoginProducts>();
			User.products = jsonObject.products;
			User.states = new List<LoginState>();
			User.states = jsonObject.user.states;
			LoginStates l = new LoginStates();
			l.states = User.states;
			User.LoginStatesUpdate(l);
			User.RefreshLoginState();
			InitUserConfig(jsonObject.configuration);
			PlayerPrefs.SetInt("device_id", User.device_id);
			PlayerPrefs.SetString("device_token", User.device_token);
			PlayerPrefs.SetString("device_secret", User.device_secret);

			PlayerPrefs.SetInt("user_id", User.user_id);
			Crashlytics.SetUserIdentifier(User.user_id.ToString());

			GameManager.instance.StartFirstSessionTimer();
		}
		else if (response != null)
		{
			Debug.Log("Post Session error!");
			GameManager.instance.AddLog(response.StatusCode + "\n" + response.DataAsText);
		}
		else
		{
			Debug.Log("Response is null");
		}
	}

	/// <summary>
	/// Posts to the session endpoint like PostRequestSession but signed with the current
	/// credentials, so the reply can replace the identity this device uses.
	/// </summary>
	public static void PostRequestOverwrite(string jsonToSend)
	{
		Uri uri = new Uri(SERVER_URL_SESSION);
		HTTPRequest request = new HTTPRequest(uri, HTTPMethods.Post, OnPostRequestOverwriteFinished);
		request.Credentials = new Credentials(AuthenticationTypes.Basic, User.device_token, User.device_secret);
		request.SetHeader("Content-Type", "application/json; charset=UTF-8");
        request.SetHeader("Accept", "application/json; indent=4; version=" + acceptVersion);
		request.RawData = Encoding.UTF8.GetBytes(jsonToSend);
		request.Send();
	}

	/// <summary>
	/// Swaps in the returned identity, resources, products and configuration and persists the new
	/// credentials. User.states is not touched here, and non-2xx or null replies are dropped
	/// without a log.
	/// </summary>
	static void OnPostRequestOverwriteFinished(HTTPRequest request, HTTPResponse response)
	{
		if (response != null && response.StatusCode < 300)
		{
			Debug.Log("Post Overwrite Finished!");
			LoginData jsonObject = JsonMapper.ToObject<LoginData>(response.DataAsText);
			User.session_id = jsonObject.id;
			User.device_id = jsonObject.device.id;
			User.device_token = jsonObject.device.token;
			User.device_secret = jsonObject.device.secret;
			User.user_id = jsonObject.user.id;

			User.resources = new List<LoginResources>();
			User.resources = jsonObject.resources;
			User.products = new List<LoginProducts>();
			User.products = jsonObject.products;
			InitUserConfig(jsonObject.configuration);
			PlayerPrefs.SetInt("device_id", User.device_id);
			PlayerPrefs.SetString("device_token", User.device_token);
			PlayerPrefs.SetString("device_secret", User.device_secret);
			PlayerPrefs.SetInt("user_id", User.user_id);
		}
	}

	/// <summary>
	/// Coin amount shown in the purchase animation; it has to be set before PostRequestOrder
	/// because the callback reads it only when the reply arrives.
	/// </summary>
	public static int currentOrderValue;

	/// <summary>
	/// Sends the caller's purchase JSON to the order endpoint; the result is handled by
	/// OnPostRequestOrderFinished.
	/// </summary>
	public static void PostRequestOrder(string jsonToSend)
	{
		Uri uri = new Uri(SERVER_URL_ORDER);
        HTTPRequest request = new HTTPRequest(uri, HTTPMethods.Post, OnPostRequestOrderFinished);
		request.Credentials = new Credentials(AuthenticationTypes.Basic, User.device_token, User.device_secret);
        request.SetHeader("Content-Type", "application/json; charset=UTF-8");
        request.SetHeader("Accept", "application/json; indent=4; version=" + acceptVersion);
		request.RawData = Encoding.UTF8.GetBytes(jsonToSend);
		request.Send();
	}

	/// <summary>
	/// Purchase details passed to the analytics purchase log on success; like currentOrderValue,
	/// they must be filled in before the order is posted.
	/// </summary>
	public static string productID;
	public static decimal localizedPrice;
	public static string isoCurrencyCode;
	public static string transactionID;
	public static string localizedTitle;
	public static string receipt;

	/// <summary>
	/// A purchase counts as done only on a 2xx reply while the loading screen is still active. Then
	/// the coins animate and the purchase is logged for analytics. Every other case shows the
	/// failure dialog, and the loading screen is hidden in all three branches.
	/// </summary>
	static void OnPostRequestOrderFinished(HTTPRequest request, HTTPResponse response)
	{
		if (response == null)
		{
			Debug.Log("Response is null!");
			MessageDialog.instance.Show(MessageDialog.MessageDialogType.Info, Localization.GetText("OOPS!"), Localization.GetText("PURCHASEFAILED"), Localization.GetText("OK"));
		}
		else
		{
			if (response.StatusCode < 300 && GameManager.instance.loadingScreen.activeInHierarchy)
			{
				Debug.Log("Post Order Finished! : " + response.DataAsText);
				GameManager.instance.ShowCoinAnimation(currentOrderValue, User.TransactionType.PURCHASE, -1);

				AnalyticExtension.LogPurchase(productID, localizedPrice, isoCurrencyCode, transactionID, localizedTitle, receipt);

			}
			else
			{
				Debug.Log("Response Code: " + response.StatusCode);
				MessageDialog.instance.Show(MessageDialog.MessageDialogType.Info, Localization.GetText("OOPS!"), Localization.GetText("PURCHASEFAILED"), Localization.GetText("OK"));
			}
		}
		GameManager.instance.HideLoadingScreen();
	}

	// Track user progress post request
	public static void PostRequestUserProgress(string jsonToSend)
	{
		// Fire-and-forget progress report; the callback only logs the status and body.
		Uri uri = new Uri(SERVER_URL_USER_PROGRESS);
        HTTPRequest request = new HTTPRequest(uri, HTTPMethods.Post, OnPostRequestUserProgressFinished);
		request.Credentials = new Credentials(AuthenticationTypes.Basic, User.device_token, User.device_secret);
        request.SetHeader("Content-Type", "application/json; charset=UTF-8");
		request.SetHeader("Accept", "application/json; indent=4; version=" + acceptVersion);
		request.RawData = Encoding.UTF8.GetBytes(jsonToSend);
		request.Send();
	}

	static void OnPostRequestUserProgressFinished(HTTPRequest request, HTTPResponse response)
	{
		if (response != null)
		{
			Debug.Log("Post User Progress Finished with " + response.StatusCode + " : " + response.DataAsText);
		}
	}

	// track session durations
	public static void PostRequestDuration(string jsonToSend)
	{
		// Fire-and-forget session-length report; like the progress report, the reply is only
		// logged.
		Uri uri = new Uri(SERVER_URL_DURATION);
		HTTPRequest request = new HTTPRequest(uri, HTTPMethods.Post, OnPostRequestDurationFinished);
		request.Credentials = new Credentials(AuthenticationTypes.Basic, User.device_token, User.device_secret);
		request.SetHeader("Content-Type", "application/json; charset=UTF-8");
		request.SetHeader("Accept", "application/json; indent=4; version=" + acceptVersion);
		request.RawData = Encoding.UTF8.GetBytes(jsonToSend);
		request.Send();
	}

	static void OnPostRequestDurationFinished(HTTPRequest request, HTTPResponse response)
	{
		if (response != null)
		{
			Debug.Log("Post Duration Finished with " + response.StatusCode + " : " + response.DataAsText);
		}
	}




	//User profile update connect to facebook
	public static void PatchRequestFacebookLogin(string bodyString)
	{
		Debug.Log(bodyString);

		// PATCHes the user's own record, whose path is the user endpoint followed by User.user_id
		// and a slash; for example id 42 gives ".../user/42/".
		string fb_login_url = string.Format("{0}{1}/", SERVER_URL_USER, User.user_id);

		Uri uri = new Uri(fb_login_url);
        HTTPRequest request = new HTTPRequest(uri, HTTPMethods.Patch, OnPatchRequestFacebookLoginFinished);

        request.SetHeader("Content-Type", "application/json; charset=UTF-8");
        request.SetHeader("Accept", "application/json; indent=4; version=" + acceptVersion);
        request.Credentials = new Credentials(AuthenticationTypes.Basic, User.device_token, User.device_secret);
		request.RawData = Encoding.UTF8.GetBytes(bodyString);
		request.Send();

	}
	/// <summary>
	/// The reply carries the account that owns this Facebook login. An id different from
	/// User.user_id means the Facebook account already belongs to another user, and GameManager
	/// lets the player choose which account to keep.
	/// </summary>
	static void OnPatchRequestFacebookLoginFinished(HTTPRequest request, HTTPResponse response)
	{
		if (response != null && response.StatusCode < 300)
		{
			Debug.Log("RESPONSE" + response.DataAsText);

			FacebookLogin obj = JsonMapper.ToObject<FacebookLogin> (response.DataAsText);
            
			if (obj.id != User.user_id)
            {
				Debug.Log("YOU ALREADY HAVE ANOTHER ACCOUNT!");
				GameManager.instance.OpenAccountPickWindow(obj);

				
            }
			else
            {
				Debug.Log("It's your account!!");
            }
		}
		else if (response != null)
		{
			Debug.Log("Sync error! - " + response.StatusCode + " - " + response.DataAsText);
		}
		else
		{
			Debug.Log("Response is null");
		}
	}

	/// <summary>
	/// Posts the chosen account JSON to the account-sync endpoint; the callback then either keeps
	/// this device's account or loads the earlier one.
	/// </summary>
	public static void PostRequestSyncForAccount(string jsonToSend)
	{
		Debug.Log(jsonToSend);
        Uri uri = new Uri(SERVER_URL_SYNC_ACCOUNT);
        HTTPRequest request = new HTTPRequest(uri, HTTPMethods.Post, OnPostRequestSyncForAccountFinished);
		request.Credentials = new Credentials(AuthenticationTypes.Basic, User.device_token, User.device_secret);
        request.SetHeader("Content-Type", "application/json; charset=UTF-8");
        request.SetHeader("Accept", "application/json; indent=4; version=" + acceptVersion);
		request.RawData = Encoding.UTF8.GetBytes(jsonToSend);
		request.Send();
	}

	/// <summary>
	/// Chooses a branch by whether the returned account is this device's user. Both branches copy
	/// resources, states and Facebook identity. The earlier-account branch also rewrites local coin
	/// and puzzle progress and refreshes the menu.
	/// </summary>
	static void OnPostRequestSyncForAccountFinished(HTTPRequest request, HTTPResponse response)
	{
		
		if (response != null && response.StatusCode < 300)
		{
			GameManager.instance.AddLog("Post Sync Finished at " + Time.time + " - " + response.DataAsText);
			FacebookLogin obj = JsonMapper.ToObject<FacebookLogin>(response.DataAsText);
			if (obj.id == User.user_id)
			{
				GameManager.instance.AddLog("DEVICE");
				User.resources = obj.resources;
				LoginStates states = new LoginStates();
				states.states = obj.states;
				User.LoginStatesUpdate(states);
				User.facebook_id = obj.facebook_id;
				User.facebook_email = obj.email;
			}
			else
			{
				GameManager.instance.AddLog("EARLIER ACCOUNT");
				User.resources = obj.resources;
				// Stores the amount of the first returned resource as the local coin count, so
				// that resource is expected to be coins.
				PlayerPrefs.SetInt("coins", User.resources[0].amount);
				LoginStates states = new LoginStates();
				states.states = obj.states;
				User.LoginStatesUpdate(states);

				foreach (var state in User.states)
				{
					int level;
					int puzzle;
					if (int.TryParse(state.level, out level) && int.TryParse(state.puzzle, out puzzle))
					{
						// Progress is encoded as level * 10 + puzzle + 1 per language; for example
						// level 2, puzzle 3 saves 24. States whose level or puzzle is not an
						// integer are skipped.
						PlayerPrefs.SetInt("puzzleProgress" + state.lang, (level * 10 + puzzle + 1));
					}
				}
				User.facebook_id = obj.facebook_id;
				User.facebook_email = obj.email;
				User.RefreshData();
                Header.instance.ChangeState(Header.instance.menuState);
			}


			
		}
		else if (response != null)
		{
			GameManager.instance.AddLog("Sync For Account error! - " + response.StatusCode);
		}
	}

	/// <summary>
	/// Posts the caller's invite body; the server answers with the updated invite history.
	/// </summary>
	public static void PostRequestFacebookInvite(string bodyString)
	{
		Uri uri = new Uri(SERVER_URL_FB_INVITE);
        HTTPRequest request = new HTTPRequest(uri, HTTPMethods.Post, OnPostRequestFacebookInviteFinished);
        request.SetHeader("Content-Type", "application/json; charset=UTF-8");
        request.SetHeader("Accept", "application/json; indent=4; version=" + acceptVersion);
        request.Credentials = new Credentials(AuthenticationTypes.Basic, User.device_token, User.device_secret);
		request.RawData = Encoding.UTF8.GetBytes(bodyString);
		request.Send();
	}
	/// <summary>
	/// Handles the reply the same way as the invite-history GET: the history is cached in
	/// PlayerPrefs, then parsed and passed to getInvitationListAction.
	/// </summary>
	static void OnPostRequestFacebookInviteFinished(HTTPRequest request, HTTPResponse response)
	{
		if (response != null && response.StatusCode < 300)
		{
			Debug.Log("OnPostRequestFacebookInvite - Post Sync Finished at " + Time.time + " - " + response.DataAsText);
			PlayerPrefs.SetString("invite_history", response.DataAsText);
			PlayerPrefs.SetString("invite_history", response.DataAsText);
			GetInvitationList jsonObject = JsonUtility.FromJson<GetInvitationList>(response.DataAsText);
			getInvitationListAction(jsonObject);
		}
		else
		{
			Debug.Log("Facebook Invite Error!");
		}
	}

	//Upload ScreenShoot

	public static void PostRequestUploadScreenshoot(Texture2D texture, LoginState l)
	{

		// Uploads the screenshot as PNG bytes plus the puzzle's language, level and puzzle fields.
		Uri uri = new Uri(SERVER_URL_SHARE_IMAGE);
        HTTPRequest request = new HTTPRequest(uri, HTTPMethods.Post, OnPostRequestUploadScreenshoot);
		request.SetHeader("Content-Type", "application/json; charset=UTF-8");
        request.SetHeader("Accept", "application/json; indent=4; version=" + acceptVersion);
		request.AddBinaryData("image", texture.EncodeToPNG(), "image.png");
		request.AddField("lang", l.lang);
		request.AddField("level", l.level);
		request.AddField("puzzle", l.puzzle);
		request.Credentials = new Credentials(AuthenticationTypes.Basic, User.device_token, User.device_secret);
		request.Send();
	}
	/// <summary>
	/// The server answers with the image URL, which opens the Facebook feed dialog for sharing.
	/// </summary>
	static void OnPostRequestUploadScreenshoot(HTTPRequest request, HTTPResponse response)
	{
		if (response != null && response.StatusCode < 300)
		{
			FBFeedImgUrl obj = JsonUtility.FromJson<FBFeedImgUrl>(response.DataAsText);

			FacebookManager.FacebookFeedDialog(obj.image);
		}
		else if (response != null)
		{
			Debug.Log("ERROR on post Request Upload ScreenShot" + response.StatusCode);
		}
		else
		{
			Debug.Log("Response is null!");
		}
	}

	/// <summary>
	/// Forwards the attribution conversion data the caller passes in to the source endpoint; the
	/// reply is only logged.
	/// </summary>
	public static void PostAppFlyerConversionData(string bodyString)
	{

		Debug.Log("Apps" + bodyString);
		Uri uri = new Uri(SERVER_URL_SOURCE);
		HTTPRequest request = new HTTPRequest(uri, HTTPMethods.Post, OnPostAppFlyerConversionData);

		request.SetHeader("Content-Type", "application/json; charset=UTF-8");
		request.SetHeader("Accept", "application/json; indent=4; version=" + acceptVersion);
		request.Credentials = new Credentials(AuthenticationTypes.Basic, User.device_token, User.device_secret);
		request.RawData = Encoding.UTF8.GetBytes(bodyString);
		request.Send();
	}

	static void OnPostAppFlyerConversionData(HTTPRequest request, HTTPResponse response)
	{
		if (response != null && response.StatusCode < 300)
		{
			Debug.Log("SUCCESS ConversionData");

		}
		else
		{
			Debug.Log("AppsFlyer Error!");

		}
	}

	#endregion

	#region GET MARKET URL
	/// <summary>
	/// Returns the Android store link on every platform.
	/// </summary>
	public static string GetMarketUrl()
    {
        return ANDROID_MARKET_URL;
    }
    #endregion

}
