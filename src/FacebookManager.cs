/*
 * Static wrapper around the Facebook Unity SDK that initializes it, logs in with read permissions,
 * and caches the user's id, name and email. Control runs LoginToFacebook → OnFBInitComplete →
 * GetFacebookMe → OnFacebookLoginFlowComplete, which sets the avatar URL and raises OnFBLoggedIn.
 * FacebookFeedDialog reuses that flow by subscribing FBFeed to OnFBLoggedIn for one call, then
 * raises OnFBFeedComplete with the share outcome. Id and name persist in PlayerPrefs, so a saved
 * id skips the Graph request on later logins.
 */
using System;
using System.Collections.Generic;
using Common.Extensions.String;
using Facebook.Unity;
using LitJson;
using UnityEngine;
using UnityStandardAssets.ImageEffects;

public class FacebookManager : MonoBehaviour
{
	/// <summary>
	/// PlayerPrefs keys backing the Name and FBId properties.
	/// </summary>
	public static string NAME = "user_name";
	public static string FB_ID = "fbID";
	private static Action<bool> onFBLoggedIn;
	private static Action<bool> onFBFeedComplete;
	private static string imgUrl;
	/// <summary>
	/// SDK callbacks are created on first use and cached in these fields, so later calls pass the
	/// same delegate instances.
	/// </summary>
	private static InitDelegate fbCallback;
	private static FacebookDelegate<ILoginResult> fbLoginCallback;
	private static FacebookDelegate<IGraphResult> fbMeCallback;
	private static Action<bool> feedOnFBLoggedIn;
	private static Action<bool> checkFBFeedDestroy;
	private static FacebookDelegate<IShareResult> fbFeedCallback;
	private static FacebookDelegate<IGraphResult> fbGetLikesCallback;

	public static event Action<bool> OnFBLoggedIn
	{
		// Lock-free subscribe: retries CompareExchange until no other thread has replaced the
		// delegate between the read and the swap; remove and the feed event use the same loop.
		add
		{
			Action<bool> action = FacebookManager.onFBLoggedIn;
			Action<bool> action2;
			do
			{
				action2 = action;
				action = System.Threading.Interlocked.CompareExchange<Action<bool>>(ref FacebookManager.onFBLoggedIn, (Action<bool>)Delegate.Combine(action2, value), action);
			} while (action != action2);
		}
		remove
		{
			Action<bool> action = FacebookManager.onFBLoggedIn;
			Action<bool> action2;
			do
			{
				action2 = action;
				action = System.Threading.Interlocked.CompareExchange<Action<bool>>(ref FacebookManager.onFBLoggedIn, (Action<bool>)Delegate.Remove(action2, value), action);
			} while (action != action2);
		}
	}
	public static event Action<bool> OnFBFeedComplete
	{
		add
		{
			Action<bool> action = FacebookManager.onFBFeedComplete;
			Action<bool> action2;
			do
			{
				action2 = action;
				action = System.Threading.Interlocked.CompareExchange<Action<bool>>(ref FacebookManager.onFBFeedComplete, (Action<bool>)Delegate.Combine(action2, value), action);
			} while (action != action2);
		}
		remove
		{
			Action<bool> action = FacebookManager.onFBFeedComplete;
			Action<bool> action2;
			do
			{
				action2 = action;
				action = System.Threading.Interlocked.CompareExchange<Action<bool>>(ref FacebookManager.onFBFeedComplete, (Action<bool>)Delegate.Remove(action2, value), action);
			} while (action != action2);
		}
	}

	public static string FBId
	{
		// Empty means no id is cached; GetFacebookMe uses this to decide whether to query the
		// Graph API.
		get { return PlayerPrefs.GetString(FB_ID, string.Empty); }
		set { PlayerPrefs.SetString(FB_ID, value);}
	}
    
	public static string Name
	{
		// Without a saved name, a default built from GetStableHashCode of the device id is
		// returned but not stored.
		get { return PlayerPrefs.GetString(NAME, "Player_" + SystemInfo.deviceUniqueIdentifier.GetStableHashCode()); }
		set { PlayerPrefs.SetString(NAME, value); }
	}

	public static bool IsLoggedIn
	{
		get { return FB.IsInitialized && FB.IsLoggedIn; }
	}

	public static bool IsInitialized
	{
		get { return FB.IsInitialized; }
	}

	public static void LoginToFacebook()
	{
		// Before init, the cached callback continues the flow once FB.Init finishes; otherwise the
		// flow continues at once.
		if (!FB.IsInitialized)
		{
			if (fbCallback == null)
				fbCallback = delegate { OnFBInitComplete(); };
			FB.Init(fbCallback);
			return;
		}
		OnFBInitComplete();
	}

	public static void LogoutFromFB()
	{
		// Clears the cached id and resets the name and avatar to their defaults, then raises
		// OnFBLoggedIn with false so listeners see the logout.
		FB.LogOut();
		FBId = string.Empty;
		Name = "Player_" + SystemInfo.deviceUniqueIdentifier.GetStableHashCode();
		User.SetPhotoUrl("Avatar0");

		FireFBLogin(false);
	}

	private static void OnFBInitComplete()
	{
		if (!FB.IsLoggedIn)
		{
			List<string> permissions = new List<string>() {"public_profile", "email", "user_friends"};

			if (fbLoginCallback == null)
				fbLoginCallback = delegate(ILoginResult result)
				{
					// This checks FB.IsLoggedIn rather than the result, so a cancelled or failed
					// dialog ends the flow with false.
					if (FB.IsLoggedIn)
					{
						GetFacebookMe();
					}
					else
						OnFacebookLoginFlowComplete(false);
				};

			FB.LogInWithReadPermissions(permissions, fbLoginCallback);
		}
		else
		{
			GetFacebookMe();
		}
	}

	private static void GetFacebookMe()
	{
		// A cached id short-circuits the profile fetch and token upload, and the flow ends as a
		// success.
		if (!string.IsNullOrEmpty(FBId))
		{
			OnFacebookLoginFlowComplete(true);
			return;
		}

        Dictionary<string, string> query = new Dictionary<string, string>()
		{
			{"fields", "id,first_name,email"}
		};

		Debug.Log("Get Facebook Me Fields");
		if (fbMeCallback == null)
			fbMeCallback = delegate(IGraphResult graphResult)
			{
				// Success is judged only by an empty Error; the raw JSON is then mapped onto
				// FacebookData.
				bool loginResult = string.IsNullOrEmpty(graphResult.Error);
				if (loginResult)
				{
					string result = graphResult.RawResult;
					Debug.Log("Get Facebook Me Complete Result : " + result);
					FacebookData facebookData = JsonMapper.ToObject<FacebookData>(result);
					User.facebook_id = facebookData.id;
					FBId = User.facebook_id;

					Name = facebookData.first_name;
					User.facebook_name = facebookData.first_name;
					User.facebook_email = facebookData.email;

					// The SDK's current user id and token string are serialized with JsonUtility
					// and handed to PatchRequestFacebookLogin.
					FBToken fbToken = new FBToken(AccessToken.CurrentAccessToken.UserId, AccessToken.CurrentAccessToken.TokenString);
					String json = JsonUtility.ToJson(fbToken);
					BestHTTPScript.PatchRequestFacebookLogin(json);
				}
				else
					Debug.Log("Facebook me Error: " + graphResult.Error);

				OnFacebookLoginFlowComplete(loginResult);
			};

		FB.API("me", HttpMethod.GET, fbMeCallback, query);
	}

	private static void OnFacebookLoginFlowComplete(bool loginResult)
	{
		Fabric.Crashlytics.Crashlytics.SetKeyValue("facebook_login_result", loginResult.ToString());
		// On success the avatar becomes the Graph picture URL for the current user at 128 by 128
		// pixels.
		if (loginResult)
		{
			// FB Avatar
			User.SetPhotoUrl(string.Format("{0}{1}/picture?height={2}&width={3}", Facebook.Unity.Constants.GraphUrl,
				AccessToken.CurrentAccessToken.UserId,
				128,
				128));
		}

		Debug.Log("Login Flow is completed : " + loginResult);
		if (onFBLoggedIn != null)
			onFBLoggedIn(loginResult);
	}

	public static void FireFBLogin(bool loginResult)
	{
		if (onFBLoggedIn != null)
		{
			onFBLoggedIn (loginResult);
		}
	}

	/// <summary>
	///  fb feed dialog.
	/// </summary>
	public static void FacebookFeedDialog(string url)
	{
		imgUrl = url;
		if (feedOnFBLoggedIn == null)
			feedOnFBLoggedIn = FBFeed;
		// FBFeed is attached before login starts, so the share dialog opens once OnFBLoggedIn
		// fires.
		OnFBLoggedIn += feedOnFBLoggedIn;
		LoginToFacebook();
	}

	/// <summary>
	/// fb feed.
	/// </summary>
	/// <param name="isSuccesToLogin">If set to <c>true</c> fb login is complete.Show feed pop up.</param>
	private static void FBFeed(bool isSuccesToLogin)
	{
		if(checkFBFeedDestroy == null)
		    checkFBFeedDestroy = FBFeed;
		// Unsubscribes itself first; delegates to the same static method compare equal, so this
		// removes one instance added in FacebookFeedDialog.
		OnFBLoggedIn -= checkFBFeedDestroy;
		if (isSuccesToLogin)
		{
			string toId = string.Empty;
			Uri url = new Uri("http://m.onelink.me/ONELINK_ID");
			string shareTitle = Localization.GetText("FB_FEED_TITLE");
			string shareCaption = Localization.GetText("FB_FEED_CAPTION");
			string shareDesc = Localization.GetText("FB_FEED_DESCRIPTION");
			Uri url_1 = new Uri(imgUrl);
			string refS1 = string.Empty;

			if (fbFeedCallback == null)
				fbFeedCallback = delegate(IShareResult result2)
				{
					// A cancelled share counts as a failure even when there is no error.
					bool isSuccess = string.IsNullOrEmpty(result2.Error) && !result2.Cancelled;

					if (isSuccess)
					{
						AnalyticExtension.LogFB_Feed();
						Debug.Log("Feed Completed succesfully");
					}
					else
						Debug.Log("Feed failed.Error : " + result2.Error);

					if (onFBFeedComplete != null)
						onFBFeedComplete(isSuccess);
				};

			FB.FeedShare(toId, url, shareTitle, shareCaption, shareDesc, url_1, refS1, fbFeedCallback);
		}
		else
		{
			// A failed login reports the feed as failed without opening the share dialog.
			if (onFBFeedComplete != null)
				onFBFeedComplete(isSuccesToLogin);
		}
	}

	/// <summary>
	/// Requests the user's likes and logs the result.
	/// </summary>
	public static void CheckUserLikes()
	{
		// Does nothing when not logged in; APICallback only writes the response to the log.
		if (IsLoggedIn)
		{
			string likeEndpoint = "/me/likes/" + AccessToken.CurrentAccessToken.UserId;

			if (fbGetLikesCallback == null)
				fbGetLikesCallback = APICallback;
			FB.API(likeEndpoint, HttpMethod.GET, fbGetLikesCallback);
		}
	}

	private static void APICallback(IGraphResult result)
	{
		Debug.Log("FB -" + result.RawResult);
	}
}


/// <summary>
/// Payload for the server login request; JsonUtility serializes these public fields by name.
/// </summary>
[Serializable]
public class FBToken
{
	public string facebook_id;
	public string facebook_token;

	public FBToken(string id, string token)
	{
		facebook_id = id;
		facebook_token = token;
	}
}


#region FB Invite

[Serializable]
public class FBInviteFriends
{
	public List<FBInviteFriendsItem> fb_invited_friends;
	public FBInviteFriends()
	{
		fb_invited_friends = new List<FBInviteFriendsItem>();
	}

	public void AddInviteFriendsItem(string id, string name)
	{
		fb_invited_friends.Add(new FBInviteFriendsItem(id, name));
	}
}

[Serializable]
public class FBInviteFriendsItem
{
	public string id;
	public string name;
	public FBInviteFriendsItem(string i, string n)
	{
		id = i;
		name = n;
	}
}

[Serializable]
public class FBFeedImgUrl
{
	public string image;
}
#endregion
