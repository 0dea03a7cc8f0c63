/*
 * Declares the calls each platform implementation must provide: log levels, push registration,
 * adding, reading and deleting tags, id lookup, subscription toggling, posting notifications,
 * hashed email sync and a location prompt. GetTags and IdsAvailable return void, so any result
 * they produce arrives outside these calls.
 */
using System.Collections.Generic;
using UnityEngine;
using OneSignalPush.MiniJSON;

// Controls the native side of OneSignal.
public interface OneSignalPlatform {
    void SetLogLevel(OneSignal.LOG_LEVEL logLevel, OneSignal.LOG_LEVEL visualLevel);
    void RegisterForPushNotifications();

    void SendTag(string tagName, string tagValue);
    void SendTags(IDictionary<string, string> tags);
    void GetTags();
    void DeleteTag(string key);
    void DeleteTags(IList<string> keys);
    void IdsAvailable();
    void SetSubscription(bool enable);
    void PostNotification(Dictionary<string, object> data);
    void SyncHashedEmail(string email);
    void PromptLocation();
}
