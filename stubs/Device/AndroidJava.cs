// Stand-in for Unity's AndroidJavaObject / AndroidJavaClass bridge, answering as a phone would for the
// Java classes the scripts reach: UnityPlayer.currentActivity, its PackageManager, and Intent.
// Only packages in AndroidDevice.InstalledApps can be launched.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static class AndroidDevice
    {
        public static HashSet<string> InstalledApps = new HashSet<string>();
        public static readonly List<string> StartedActivities = new List<string>();
    }

    public sealed class AndroidJavaException : Exception
    {
        public AndroidJavaException(string message) : base(message) { }
    }

    public class AndroidJavaObject
    {
        static readonly Dictionary<string, object> intentStatics = new Dictionary<string, object>
        {
            { "ACTION_MAIN", "android.intent.action.MAIN" }, { "ACTION_SEND", "android.intent.action.SEND" },
            { "EXTRA_SUBJECT", "android.intent.extra.SUBJECT" }, { "EXTRA_TEXT", "android.intent.extra.TEXT" }
        };

        readonly string className;
        string action, type, package;
        readonly List<KeyValuePair<string, object>> extras = new List<KeyValuePair<string, object>>();

        /// <summary>
        /// The constructor arguments are ignored here, whereas Unity passes them to the Java
        /// constructor.
        /// </summary>
        public AndroidJavaObject(string className, params object[] args)
        {
            this.className = className;
        }

        public T Call<T>(string methodName, params object[] args)
        {
            return (T)Invoke(methodName, args);
        }

        public void Call(string methodName, params object[] args)
        {
            Invoke(methodName, args);
        }

        public T GetStatic<T>(string fieldName)
        {
            if (className == "com.unity3d.player.UnityPlayer" && fieldName == "currentActivity")
                return (T)(object)new AndroidJavaObject("com.unity3d.player.UnityPlayerActivity");
            object value;
            if (className == "android.content.Intent" && intentStatics.TryGetValue(fieldName, out value))
                return (T)value;
            throw new AndroidJavaException("java.lang.NoSuchFieldError: no static field '" + fieldName + "' in class " + className);
        }

        /// <summary>
        /// Only the listed class and method pairs answer; any other call throws NoSuchMethodError,
        /// where Unity would reach the real Java method, and arguments are cast with no check on
        /// their count or type.
        /// </summary>
        object Invoke(string method, object[] args)
        {
            switch (className + "." + method)
            {
                case "com.unity3d.player.UnityPlayerActivity.getPackageManager":
                    return new AndroidJavaObject("android.app.ApplicationPackageManager");
                case "com.unity3d.player.UnityPlayerActivity.startActivity":
                    StartActivity((AndroidJavaObject)args[0]);
                    return null;
                case "android.app.ApplicationPackageManager.getLaunchIntentForPackage":
                    string pkg = (string)args[0];
                    if (!AndroidDevice.InstalledApps.Contains(pkg)) return null;
                    var launch = new AndroidJavaObject("android.content.Intent");
                    launch.action = "android.intent.action.MAIN";
                    launch.package = pkg;
                    return launch;
                case "android.content.Intent.setAction": action = (string)args[0]; return this;
                case "android.content.Intent.setType": type = (string)args[0]; return this;
                case "android.content.Intent.setPackage": package = (string)args[0]; return this;
                case "android.content.Intent.putExtra":
                    extras.Add(new KeyValuePair<string, object>((string)args[0], args[1]));
                    return this;
            }
            throw new AndroidJavaException("java.lang.NoSuchMethodError: no method '" + method + "' in class " + className);
        }

        /// <summary>
        /// An intent without a package is always accepted and recorded here, whereas Android can
        /// still fail to find an activity to handle it.
        /// </summary>
        static void StartActivity(AndroidJavaObject intent)
        {
            string text = "action=" + intent.action + " type=" + intent.type + " package=" + intent.package + " extras={"
                + string.Join(", ", intent.extras.Select(e => e.Key + ": " + e.Value)) + "}";
            if (intent.package != null && !AndroidDevice.InstalledApps.Contains(intent.package))
            {
                Debug.Log("[Device] startActivity failed, no activity for " + text);
                throw new AndroidJavaException("android.content.ActivityNotFoundException: No Activity found to handle Intent { " + text + " }");
            }
            AndroidDevice.StartedActivities.Add(text);
            Debug.Log("[Device] startActivity " + text);
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
}
