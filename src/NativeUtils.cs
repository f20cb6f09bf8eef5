/*
 * Static helpers that call the native Android Utils class for progress indicators, messages and
 * alerts, plus a Pacific-time clock string.
 */
using UnityEngine;
using System;
using Lanroro;
using System.Security.Cryptography;

public class NativeUtils: MonoBehaviour
{
    public static void ShowProgressHUD()
    {
        var objCls = new AndroidJavaClass("com.lanroro.libs.Utils");
        // The indicator is shown with an empty title and message; Common.activity is passed here,
        // while ShowMessage and ShowAlert fetch the current activity on each call.
        objCls.CallStatic("ShowProgress", string.Empty, string.Empty, Common.activity);
    }

    public static void HideProgressHUD()
    {
        var objCls = new AndroidJavaClass("com.lanroro.libs.Utils");
        objCls.CallStatic("HideProgress", Common.activity);
    }

    // PST
    public static string GetPSTTime()
    {
        // Converts the current UTC time to the "US/Pacific" zone and formats it with the current
        // culture; FindSystemTimeZoneById throws if the platform does not know that id.
        return TimeZoneInfo.ConvertTimeFromUtc(DateTime.UtcNow, TimeZoneInfo.FindSystemTimeZoneById("US/Pacific")).ToString();
    }

    public static bool TestVersion()
    {
        return true;
    }

    public static void ShowMessage(string title, string msg, string button)
    {
        var androidClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        var activity = androidClass.GetStatic<AndroidJavaObject>("currentActivity");

        var objCls = new AndroidJavaClass("com.lanroro.libs.Utils");
        objCls.CallStatic("showMessage", title, msg, button, activity);
    }

    public static void ShowAlert(string title, string msg, string firstButton, string secondButton, string callbackObject,
        string callbackHandler)
    {
        var androidClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        var activity = androidClass.GetStatic<AndroidJavaObject>("currentActivity");

        var objCls = new AndroidJavaClass("com.lanroro.libs.Utils");
        // The callback object and handler are passed as names, not references.
        objCls.CallStatic("showAlert", title, msg, firstButton, secondButton, callbackObject, callbackHandler, activity);
    }

    public string GetChannel()
    {
        return null;
    }
}
