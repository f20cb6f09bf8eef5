/*
 * Android share plugin that sets up the native rating prompt from the config and calls native
 * Utils methods with the current activity to share text and rate the app.
 */
using System.Collections.Generic;
using Lanroro;
using UnityEngine;

namespace Lanroro
{
    public class SharePluginAndroid
    {
        public static string appId;

        public static string appName;

        public static bool amazon;

        public static void Register()
        {
            ShareManager._SetupShare += SetupShare;
            ShareManager._Share += Share;
            ShareManager._RateApp += RateApp;
        }

        public static void SetupShare(string target, Dictionary<string, object> config)
        {
            appId = (string)config["app_id"];
            // amazon and app_name are optional, defaulting to false and empty; app_id is required.
            amazon = (bool)config.ValueOrDefault("amazon", false);
            appName = (string)config.ValueOrDefault("app_name", string.Empty);

            var obj = new AndroidJavaClass("com.lanroro.libs.Utils");
            obj.CallStatic("SetupAppirater", appName, appId, amazon, Common.activity);
        }

        public static void Share(string text, string url)
        {
            var activity = new AndroidJavaClass("com.unity3d.player.UnityPlayer").GetStatic<AndroidJavaObject>("currentActivity");
            var obj = new AndroidJavaClass("com.lanroro.libs.Utils");

            // Text and link are joined into one string, so "Play now" with url "u" becomes "Play
            // now - u".
            obj.CallStatic("Share", activity, text + " - " + url);
        }

        public static void RateApp()
        {
            var activity = new AndroidJavaClass("com.unity3d.player.UnityPlayer").GetStatic<AndroidJavaObject>("currentActivity");
            var obj = new AndroidJavaClass("com.lanroro.libs.Utils");

            obj.CallStatic("RateApp", activity);
        }
    }
}
