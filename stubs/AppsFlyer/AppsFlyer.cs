// Stand-in for the AppsFlyer Unity plugin (attribution): keys are kept, events are logged, and the
// conversion data of this (organic) install is raised on AppsFlyerTrackerCallbacks on a later frame.
// Like the SDK it keeps its own record of the install in the app's storage: only the first launch
// on a device reports is_first_launch true.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using MiniJSON;
using UnityEngine;

public static class AppsFlyer
{
    static string devKey, appId, gcmProjectNumber;
    static readonly string installFile = Path.Combine(Application.persistentDataPath, "appsflyer-install.txt");
    static readonly bool firstLaunch = !File.Exists(installFile);
    static readonly DateTime installTime = firstLaunch ? DateTime.UtcNow
        : DateTime.Parse(File.ReadAllText(installFile), CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);

    static AppsFlyer() { if (firstLaunch) File.WriteAllText(installFile, installTime.ToString("o")); }


    static void Report(string text) { Debug.Log("[AppsFlyer] " + text); }

    public static void setAppsFlyerKey(string key) { devKey = key; Report("setAppsFlyerKey " + key); }
    public static void setAppID(string id) { appId = id; Report("setAppID " + id); }
    public static void setGCMProjectNumber(string number) { gcmProjectNumber = number; Report("setGCMProjectNumber " + number); }

    public static void trackRichEvent(string eventName, Dictionary<string, string> eventValues)
    {
        Report("trackRichEvent " + eventName + " " + Json.Serialize(eventValues));
    }

    // The conversion data needs the tracker's keys and a connection; it arrives once both are there.
    public static void loadConversionData(string callbackObject)
    {
        Report("loadConversionData " + callbackObject);
        EngineLoop.Post(Deliver);
    }

    static void Deliver()
    {
        if (string.IsNullOrEmpty(devKey) || string.IsNullOrEmpty(appId))
        {
            Report("no dev key / app id: conversion data not loaded");
            return;
        }
        if (!EngineLoop.NetworkOn) { EngineLoop.Post(Deliver, 25); return; }
        var data = new Dictionary<string, object>
        {
            { "af_status", "Organic" }, { "af_message", "organic install" }, { "is_first_launch", firstLaunch },
            { "install_time", installTime.ToString("yyyy-MM-dd HH:mm:ss.fff") }
        };
        string json = Json.Serialize(data);
        Report("OnConversionDataRecieved " + json);
        AppsFlyerTrackerCallbacks.Raise(json);
    }
}

public static class AppsFlyerTrackerCallbacks
{
    public static event Action<string> OnConversionDataRecieved;


    internal static void Raise(string conversionData)
    {
        if (OnConversionDataRecieved != null) OnConversionDataRecieved(conversionData);
    }
}
