/*
 * Android share plugin variant that rates the app through the native Amazon rating call with the
 * configured app_id, while sharing is handled by SharePluginAndroid.Share.
 */
using System.Collections.Generic;
using Lanroro;
using UnityEngine;

namespace Lanroro
{
    public class SharePluginAmazon
    {
        public static string appId;

        public static void Register()
        {
            ShareManager._SetupShare += SetupShare;
            ShareManager._Share += SharePluginAndroid.Share;
            ShareManager._RateApp += RateApp;
        }

        public static void SetupShare(string target, Dictionary<string, object> config)
        {
            // app_id is required; the indexer throws if it is missing.
            appId = (string)config["app_id"];
        }

        public static void Share(string text, string url)
        {
        }

        public static void RateApp()
        {
            var activity = new AndroidJavaClass("com.unity3d.player.UnityPlayer").GetStatic<AndroidJavaObject>("currentActivity");
            var obj = new AndroidJavaClass("com.lanroro.libs.Utils");

            obj.CallStatic("RateAppInAmazon", activity, appId);
        }
    }
}
