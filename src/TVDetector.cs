/*
 * Detects once, in Awake, whether the app runs on an Android TV. It asks the activity's UI mode
 * service for its current mode type through the Java bridge and compares it with
 * Configuration.UI_MODE_TYPE_TELEVISION.
 */
using MelriLor.Core;
using UnityEngine;

public class TVDetector : Singleton<TVDetector>
{
    /// <summary>
    /// Static, so callers can read it without the instance; it stays false until Awake has run.
    /// </summary>
    public static bool IsTV { get; private set; }

    // Use this for initialization
    private void Awake()
    {
        AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject currentActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");

        AndroidJavaClass context = new AndroidJavaClass("android.content.Context");
        AndroidJavaObject uiModeService = context.GetStatic<AndroidJavaObject>("UI_MODE_SERVICE");

        AndroidJavaObject systemService = currentActivity.Call<AndroidJavaObject>("getSystemService", uiModeService);
        int currentModeType = systemService.Call<int>("getCurrentModeType");

        AndroidJavaClass configuration = new AndroidJavaClass("android.content.res.Configuration");
        int UI_MODE_TYPE_TELEVISION = configuration.GetStatic<int>("UI_MODE_TYPE_TELEVISION");

        IsTV = (UI_MODE_TYPE_TELEVISION == currentModeType);
    }
}
