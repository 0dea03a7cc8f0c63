// Stand-in for the Chartboost SDK (ChartboostSDK): rewarded videos are cached on request and "played"
// over a few frames, raising the SDK's static events in its order.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace ChartboostSDK
{
    public enum CBImpressionError { Internal, InternetUnavailable, NetworkFailure, NoAdFound, SessionNotStarted, ImpressionAlreadyVisible }

    public class CBLocation
    {
        public static readonly CBLocation Default = new CBLocation("Default");

        readonly string name;
        CBLocation(string name) { this.name = name; }
        public override string ToString() { return name; }
    }

    public static class Chartboost
    {
        /// <summary>
        /// Every completed video grants this same amount in this stub, whereas the Chartboost SDK
        /// passes the reward configured for the app on its dashboard.
        /// </summary>
        const int VideoReward = 10;
        static readonly HashSet<CBLocation> cached = new HashSet<CBLocation>();
        static readonly HashSet<CBLocation> loading = new HashSet<CBLocation>();

        public static event Action<CBLocation> didCacheRewardedVideo;
        public static event Action<CBLocation, CBImpressionError> didFailToLoadRewardedVideo;
        public static event Func<CBLocation, bool> shouldDisplayRewardedVideo;
        public static event Action<CBLocation> willDisplayVideo;
        public static event Action<CBLocation, int> didCompleteRewardedVideo;
        public static event Action<CBLocation> didCloseRewardedVideo;
        public static event Action<CBLocation> didDismissRewardedVideo;
        /// <summary>
        /// Never raised in this stub, since no ad is actually shown; the Chartboost SDK raises it
        /// when the player taps a rewarded video.
        /// </summary>
        public static event Action<CBLocation> didClickRewardedVideo;


        static void Report(string text) { Debug.Log("[Chartboost] " + text); }

        public static bool hasRewardedVideo(CBLocation location)
        {
            return cached.Contains(location);
        }

        public static void cacheRewardedVideo(CBLocation location)
        {
            Report("cacheRewardedVideo " + location);
            if (cached.Contains(location) || !loading.Add(location)) return;
            EngineLoop.Post(() =>
            {
                loading.Remove(location);
                if (!EngineLoop.NetworkOn)
                {
                    Report("didFailToLoadRewardedVideo " + location + " InternetUnavailable");
                    if (didFailToLoadRewardedVideo != null) didFailToLoadRewardedVideo(location, CBImpressionError.InternetUnavailable);
                    return;
                }
                cached.Add(location);
                Report("didCacheRewardedVideo " + location);
                if (didCacheRewardedVideo != null) didCacheRewardedVideo(location);
            });
        }

        public static void showRewardedVideo(CBLocation location)
        {
            Report("showRewardedVideo " + location);
            if (!cached.Contains(location))
            {
                EngineLoop.Post(() =>
                {
                    Report("didFailToLoadRewardedVideo " + location + " NoAdFound");
                    if (didFailToLoadRewardedVideo != null) didFailToLoadRewardedVideo(location, CBImpressionError.NoAdFound);
                });
                return;
            }
            EngineLoop.Post(() =>
            {
                bool show = shouldDisplayRewardedVideo == null || shouldDisplayRewardedVideo(location);
                Report("shouldDisplayRewardedVideo " + location + ": " + show);
                if (!show) return;
                cached.Remove(location);
                Report("willDisplayVideo " + location);
                if (willDisplayVideo != null) willDisplayVideo(location);
                EngineLoop.Post(() =>
                {
                    Report("didCompleteRewardedVideo " + location + " reward " + VideoReward);
                    if (didCompleteRewardedVideo != null) didCompleteRewardedVideo(location, VideoReward);
                    EngineLoop.Post(() =>
                    {
                        Report("didCloseRewardedVideo " + location);
                        if (didCloseRewardedVideo != null) didCloseRewardedVideo(location);
                        Report("didDismissRewardedVideo " + location);
                        if (didDismissRewardedVideo != null) didDismissRewardedVideo(location);
                    });
                }, 5);
            });
        }
    }
}
