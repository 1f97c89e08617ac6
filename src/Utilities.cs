using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Text formatting for the UI (numbers with thousands separators, distances in metres) and small UI
/// helpers.
/// </summary>
public static class Utilities
{
    private const string DistanceUnit = "m";

    /// <summary>
    /// Same as the Text extension: a localised text takes the string as its key.
    /// </summary>
    public static void SetText(Text textField, string text)
    {
        textField.SetText(text);
    }

    public static void ToggleObject(GameObject gameObject, bool active)
    {
        if (gameObject != null && gameObject.activeSelf != active)
        {
            gameObject.SetActive(active);
        }
    }

    /// <summary>
    /// A list made from an inactive template: the active copies under the owner go, and the template's
    /// parent gets a filled copy for each item, in order.
    /// </summary>
    public static void CopyTemplate<T, TItem>(Component owner, T template, IEnumerable<TItem> items, Action<T, TItem> fill) where T : Component
    {
        foreach (T copy in owner.GetComponentsInChildren<T>())
        {
            UnityEngine.Object.Destroy(copy.gameObject);
        }
        foreach (TItem item in items)
        {
            T copy = UnityEngine.Object.Instantiate(template, template.transform.parent);
            copy.gameObject.SetActive(true);
            fill(copy, item);
        }
    }

    /// <summary>
    /// Stops and rewinds every legacy animation under the object.
    /// </summary>
    public static void CleanUpAnimation(GameObject root)
    {
        if (root == null)
        {
            return;
        }
        foreach (Animation animation in root.GetComponentsInChildren<Animation>(true))
        {
            foreach (AnimationState state in animation)
            {
                state.enabled = false;
                state.time = 0f;
            }
        }
    }

    /// <summary>
    /// Mutes the event's inspector-wired listeners, so setting a control's value from code does not
    /// call them.
    /// </summary>
    public static void DisableEventListeners(UnityEventBase unityEvent)
    {
        SetListenerState(unityEvent, UnityEventCallState.Off);
    }

    public static void EnableEventListeners(UnityEventBase unityEvent)
    {
        SetListenerState(unityEvent, UnityEventCallState.RuntimeOnly);
    }

    private static void SetListenerState(UnityEventBase unityEvent, UnityEventCallState state)
    {
        for (int i = 0; i < unityEvent.GetPersistentEventCount(); i++)
        {
            unityEvent.SetPersistentListenerState(i, state);
        }
    }

    /// <summary>
    /// 12345 gives "12,345".
    /// </summary>
    public static string FormatCurrency(int amount)
    {
        return amount.ToString("N0", CultureInfo.InvariantCulture);
    }

    public static string FormatDistance(int distance)
    {
        return distance.ToString("N0", CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// 12345 gives "12,345m".
    /// </summary>
    public static string FormatDistanceWithMeasurement(int distance)
    {
        return FormatDistance(distance) + DistanceUnit;
    }

    public static string FormatRank(int rank)
    {
        return rank.ToString("N0", CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// Seconds as hours, minutes and seconds: 3725 gives "01:02:05" (hours may pass 24).
    /// </summary>
    public static string FormatExpiryTime(int seconds)
    {
        return string.Format(CultureInfo.InvariantCulture, "{0:00}:{1:00}:{2:00}", seconds / 3600, seconds / 60 % 60, seconds % 60);
    }

    /// <summary>
    /// Appends the distance with separators and unit to the builder, without making strings, for the
    /// text updated every frame.
    /// </summary>
    public static void FormatDistanceLong(ref StringBuilder builder, int distance)
    {
        if (distance < 0)
        {
            builder.Append('-');
            distance = -distance;
        }
        int divisor = 1;
        while (distance / divisor >= 1000)
        {
            divisor *= 1000;
        }
        builder.Append(distance / divisor);
        for (divisor /= 1000; divisor > 0; divisor /= 1000)
        {
            int group = distance / divisor % 1000;
            builder.Append(',');
            builder.Append((char)('0' + group / 100));
            builder.Append((char)('0' + group / 10 % 10));
            builder.Append((char)('0' + group % 10));
        }
        builder.Append(DistanceUnit);
    }
}
