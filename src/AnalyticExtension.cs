/*
 * Forwards game events to the Facebook SDK, Fabric Answers, GameAnalytics, AppsFlyer and OneSignal
 * tags. Every method does nothing while GameManager's DebugMode is on, so debug sessions send no
 * events. Each method stands alone and reads game state, such as the selected level or saved
 * progress, at the moment it is called.
 */
using System;
using System.Collections.Generic;
using Common.IAP;
using Fabric.Answers;
using Facebook.Unity;
using UnityEngine;

public static class AnalyticExtension
{
    public static void LogStartCheckout(Decimal price, string currencyCode)
    {
        if (!GameManager.instance.DebugMode)
        {
            //- FB
            FB.LogAppEvent("fb_mobile_initiated_checkout", (float)price);

			//- Fabric
            Answers.LogStartCheckout(price, currencyCode, 1);

            // The design event id joins its parts with colons, so a price of 1.99 in USD becomes
            // StartCheckOut:USD:1.99.
            GameAnalyticsSDK.GameAnalytics.NewDesignEvent(string.Format("{0}:{1}:{2}","StartCheckOut",currencyCode,price));

			var values = new Dictionary<string, string> ();
			values.Add ("price",price.ToString());
			values.Add ("currency_code", currencyCode);
            
			AppsFlyer.trackRichEvent ("StartCheckOut", values);
		}
	}

    public static void LogPurchase(string productId, Decimal price, string currencyCode, string orderId, string title, string receipt)
    {
        if (!GameManager.instance.DebugMode)
        {
            //- FB
            FB.LogPurchase((float)price, currencyCode, null);

			//- Fabric
			Answers.LogPurchase(price:price, currency:currencyCode, success:true, itemId:productId);

			string key = "payingUser";
			bool value = true;
			// The tag value is the text "True", which is what bool.ToString returns.
			OneSignal.SendTag (key, value.ToString());

			var values = new Dictionary<string, string> ();
			values.Add ("af_revenue",price.ToString());
			values.Add ("af_currency", currencyCode);
			values.Add ("af_quantity","1");
			AppsFlyer.trackRichEvent (productId, values);

			// The receipt string is wrapped so that GameAnalytics gets the full Google Play
			// receipt and its signature. The amount is sent in hundredths, so 1.99 becomes 199,
			// and any further fraction is cut off by the int cast.
			ReceiptAndroidViewModel r = new ReceiptAndroidViewModel (receipt);

			GameAnalyticsSDK.GameAnalytics.NewBusinessEventGooglePlay (currencyCode, (int)(price*100),"coin",productId,"Store",r.Payload.Receipt.ReceiptFull,r.Payload.Signature);
		}
	}

    public static void LogFB_Invites(int count)
    {
        if (!GameManager.instance.DebugMode)
        {
            //- Fabric
            Answers.LogInvite("FACEBOOK_INVITE", new Dictionary<string, object>()
            {
                { "count",count},
            });

			string key = "invitingUser";
			bool value = true;
			OneSignal.SendTag (key, value.ToString());
            
            //- FB
            FB.LogAppEvent("FB_Invitation", null, new Dictionary<string, object>()
            {
                { "count",count},
            });

			//- AF
			var values = new Dictionary<string, string> ();
			// AppsFlyer takes only string values, so the count is converted here, while Answers
			// and FB receive it as an object.
			values.Add ("af_count",count.ToString());
            AppsFlyer.trackRichEvent ("FB_Invitation", values);
		}
	}

    public static void LogFB_Feed()
    {
        if (!GameManager.instance.DebugMode)
        {
			// Level and puzzle come from the current selection, not from saved progress.
			var level = GameManager.instance.selectedLevel.ToString ();
			var puzzle = GameManager.instance.selectedPuzzle.ToString ();

            //- Fabric
            Answers.LogInvite("FACEBOOK_FEED", new Dictionary<string, object>()
            {
                { "level",level},
                { "puzzle",puzzle},
                { "lang",Localization.LanguageCode}
            });

			string key = "feedingUser";
			bool value = true;
			OneSignal.SendTag (key, value.ToString());
                        
            //- FB
            FB.LogAppEvent("FB_Feed", null, new Dictionary<string, object>()
            {
                { "level",level},
                { "puzzle",puzzle},
                { "lang",Localization.LanguageCode}
            });

			//- AF
			var values = new Dictionary<string, string> ();
			values.Add ("level",level);
			values.Add ("puzzle", puzzle);
			values.Add ("lang", Localization.LanguageCode);

			AppsFlyer.trackRichEvent ("FB_Feed", values);
		}
	}

	public static void LogPuzzleSolved()
    {
        if (!GameManager.instance.DebugMode)
        {
            string level, puzzle;

            // The saved progress number holds ten puzzles per level: 37 gives level 4 (37 / 10 +
            // 1) and puzzle 7 (37 % 10).
            level = ((PlayerPrefs.GetInt (GameManager.instance.progressStr)/10)+1).ToString ();
			puzzle = (PlayerPrefs.GetInt (GameManager.instance.progressStr)%10).ToString ();

			var tags = new Dictionary<string, string> ();
			tags.Add ("level", level);
			tags.Add ("puzzle", puzzle);
			OneSignal.SendTags (tags);

            // The progression event uses the language code as its first tier, then the level, then
            // the puzzle.
            GameAnalyticsSDK.GameAnalytics.NewProgressionEvent (GameAnalyticsSDK.GAProgressionStatus.Complete, Localization.LanguageCode, string.Format("Level {0}",level), string.Format("Puzzle {0}",puzzle));			
        }
	}

	public static void LogRating(int rating)
    {
        if (!GameManager.instance.DebugMode)
        {
            //- Fabric
            Answers.LogRating(rating, "AppRating");
            
            //- FB
            FB.LogAppEvent("Rating", rating);
		}
	}
}
