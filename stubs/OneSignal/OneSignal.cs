// Stand-in for the OneSignal Unity SDK (push notifications): the init builder, subscription and tags,
// kept and logged.
using System;
using System.Collections.Generic;
using MiniJSON;
using UnityEngine;

public class OSNotificationOpenedResult { }

public static class OneSignal
{
    public enum LOG_LEVEL { NONE, FATAL, ERROR, WARN, INFO, DEBUG, VERBOSE }

    public delegate void NotificationOpened(OSNotificationOpenedResult result);

    static string appIdInUse;
    static bool subscribed = true;
    static readonly Dictionary<string, string> sentTags = new Dictionary<string, string>();
    /// <summary>
    /// The handler is stored but never called, where the OneSignal SDK calls it when the user opens
    /// a notification.
    /// </summary>
    static NotificationOpened notificationOpened;


    static void Report(string text) { Debug.Log("[OneSignal] " + text); }

    public class UnityBuilder
    {
        internal string appId;
        internal NotificationOpened opened;

        public UnityBuilder HandleNotificationOpened(NotificationOpened handler) { opened = handler; return this; }

        public void EndInit()
        {
            appIdInUse = appId;
            notificationOpened = opened;
            Report("init " + appId + (opened != null ? " with notification-opened handler" : ""));
        }
    }

    public static UnityBuilder StartInit(string appId)
    {
        return new UnityBuilder { appId = appId };
    }

    public static void SetSubscription(bool enable)
    {
        subscribed = enable;
        Report("SetSubscription " + enable);
    }

    public static void SendTag(string tagName, string tagValue)
    {
        sentTags[tagName] = tagValue;
        Report("SendTag " + tagName + "=" + tagValue);
    }

    public static void SendTags(IDictionary<string, string> tags)
    {
        foreach (KeyValuePair<string, string> kv in tags) sentTags[kv.Key] = kv.Value;
        Report("SendTags " + Json.Serialize(tags));
    }
}

namespace OneSignalPush.MiniJSON
{
    // OneSignal's bundled MiniJSON copy; the scripts import the namespace and use nothing from it.
    internal static class Json { }
}
