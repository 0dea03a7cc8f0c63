/*
 * Starts an Android ACTION_SEND share of plain text aimed at one fixed app package, through
 * Unity's Java interop. Each public method first asks the current activity's PackageManager for
 * that package's launch intent. If the lookup throws or the package has no launch intent, it shows
 * a localized info dialog and returns. Otherwise it builds an intent limited to that package, with
 * the subject and body as extras, and starts it from the current activity. The two methods differ
 * only in the package name and the dialog title.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;

public static class SharingManager {

	public static void ShareOnWhatsApp(string subject, string body)
	{
		// pm first holds the PackageManager and then the launch intent, so null afterwards means
		// the lookup threw or the app has no launch intent.
		AndroidJavaObject pm = null;

		try{
			AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
			AndroidJavaObject currentActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
			pm = currentActivity.Call<AndroidJavaObject>("getPackageManager");
			// Android returns null here when no launchable package with this name is installed.
			pm = pm.Call<AndroidJavaObject> ("getLaunchIntentForPackage", "com.whatsapp");
			
		}catch (System.Exception e){
		
			Debug.Log("exception"+e.Message);
			
		}
		
		// Both failure paths of the lookup end here, because the catch above only logs.
		if(pm == null){
			
			MessageDialog.instance.Show(MessageDialog.MessageDialogType.Info, "WHATSAPP", Localization.GetText("APP_NOT_FOUND",new string[]{"Whatsapp"}), Localization.GetText("OK"));
			
			return;
		}
		
		var intentClass = new AndroidJavaClass("android.content.Intent");
		var intentObject = new AndroidJavaObject("android.content.Intent");
		// Intent setters return the intent itself, hence Call<AndroidJavaObject>; the returned
		// reference is not used because the same intentObject is changed in place.
		intentObject.Call<AndroidJavaObject>("setAction", intentClass.GetStatic<string>("ACTION_SEND"));
		intentObject.Call<AndroidJavaObject>("setType", "text/plain");
		
		try{
			// setPackage restricts which app may receive the send intent to the one checked above.
			intentObject.Call<AndroidJavaObject>("setPackage", "com.whatsapp");
			intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_SUBJECT"), subject);
			intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_TEXT"), body);
		}catch {
			MessageDialog.instance.Show(MessageDialog.MessageDialogType.Info, "WHATSAPP", Localization.GetText("APP_NOT_FOUND",new string[]{"Whatsapp"}), Localization.GetText("OK"));
		}
		
		// The activity is looked up again here because the one from the lookup is scoped to that
		// try block.
		AndroidJavaClass unity = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		AndroidJavaObject activity = unity.GetStatic<AndroidJavaObject>("currentActivity");

		activity.Call("startActivity", intentObject);
	}

	public static void ShareOnTwitter(string subject,string body){

		AndroidJavaObject pm = null;

		try{
			AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
			AndroidJavaObject currentActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
			pm = currentActivity.Call<AndroidJavaObject>("getPackageManager");
			// Same lookup as in the method above, with this method's own package name.
			pm = pm.Call<AndroidJavaObject> ("getLaunchIntentForPackage", "com.twitter.android");
			
		}catch (System.Exception e){
			
			Debug.Log("exception"+e.Message);
			
		}
		
		if(pm == null){
			
			MessageDialog.instance.Show(MessageDialog.MessageDialogType.Info, "TWITTER", Localization.GetText("APP_NOT_FOUND",new string[]{"Twitter"}), Localization.GetText("OK"));
			
			return;
		}
		
		var intentClass = new AndroidJavaClass("android.content.Intent");
		var intentObject = new AndroidJavaObject("android.content.Intent");
		intentObject.Call<AndroidJavaObject>("setAction", intentClass.GetStatic<string>("ACTION_SEND"));
		intentObject.Call<AndroidJavaObject>("setType", "text/plain");

		try{
			intentObject.Call<AndroidJavaObject>("setPackage", "com.twitter.android");
			intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_SUBJECT"), subject);
			intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_TEXT"), body);
		}catch {
			MessageDialog.instance.Show(MessageDialog.MessageDialogType.Info, "TWITTER", Localization.GetText("APP_NOT_FOUND",new string[]{"Twitter"}), Localization.GetText("OK"));
		}
		
		AndroidJavaClass unity = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		AndroidJavaObject activity = unity.GetStatic<AndroidJavaObject>("currentActivity");
		
		activity.Call("startActivity", intentObject);
	}

}
