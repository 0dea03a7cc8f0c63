// Reset hook for the service stand-ins (stubs/Facebook, Purchasing, Chartboost, AppsFlyer, OneSignal,
// AndroidNativeAudio, Device): forgets what they keep between runs, as a new app process would.
namespace UnityEngine
{
    // Clears what the service stand-ins keep between runs (tests call it, with EngineLoop.Reset).
    public static class ServiceStandIns
    {
        public static void Reset()
        {
            Facebook.Unity.FB.ResetState();
            UnityEngine.Purchasing.StandardPurchasingModule.TestApprovePurchases = false;
            ChartboostSDK.Chartboost.ResetState();
            global::AppsFlyer.ResetState();
            AppsFlyerTrackerCallbacks.ResetState();
            OneSignal.ResetState();
            global::AndroidNativeAudio.ResetState();
            AndroidDevice.StartedActivities.Clear();
        }
    }
}
