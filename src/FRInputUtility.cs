/*
 * Reads a logical horizontal or vertical axis by querying several Input Manager axis names and
 * returning the reading with the largest magnitude. FRInputConstants holds these axis and button
 * names, and each logical axis maps to a generic name and an Android name. Only the first name can
 * use smoothed input, and an axis value with no mapping reads as 0.
 */
using UnityEngine;

public class FRInputConstants
{
    public const string Horizontal          = "Horizontal";
    public const string Vertical            = "Vertical";

    public const string HorizontalAndroid   = "HorizontalAndroid";
    public const string VerticalAndroid     = "VerticalAndroid";

	public const string HorizontalIOS       = "HorizontalIOS";
	public const string VerticalIOS         = "VerticalIOS";

    public const string SubmitPC            = "SubmitPC";
    public const string CancelPC            = "CancelPC";
    public const string PausePC             = "PausePC";

	public const string SubmitIOS           = "SubmitIOS";
	public const string CancelIOS           = "CancelIOS";
	public const string PauseIOS            = "PauseIOS";

    public const string SubmitAndroid       = "SubmitAndroid";
    public const string CancelAndroid       = "CancelAndroid";
    public const string PauseAndroid        = "PauseAndroid";

    /// <summary>
    /// These platform-neutral button names hold the same strings as the Android names.
    /// </summary>
    public const string Submit              = "SubmitAndroid";
    public const string Cancel              = "CancelAndroid";
    public const string Pause               = "PauseAndroid";
}

public class FRInputUtility
{
    public enum Axis
    {
        Horizontal = 0,
        Vertical,
    }

    public static float GetAxis(Axis axis, bool isRaw = false)
	{
        string[] names = ConvertAxisToString(axis);

        if(names == null)
        {
            return 0.0f;
        }

		float ret = 0.0f;

        for (int i = 0, imax = names.Length; i < imax; ++i)
        {
            float value = 0.0f;

            // Only index 0 can be smoothed, and every later name is read raw whatever isRaw is.
            if (isRaw || i > 0)
            {
                value = Input.GetAxisRaw(names[i]);
            }
            else
            {
                value = Input.GetAxis(names[i]);
            }
                      
		    // Keeps the reading with the larger magnitude, with ties going to the later name; for
		    // example, readings of 0.3 then -0.8 give 0.3 first, then -0.8.
		    ret = (Mathf.Abs(value) >= Mathf.Abs(ret)) ? value : ret;
	    }

		return ret;
    }

    public static float GetAxisRaw(Axis axis)
    {
        return GetAxis(axis, true);
    }

    static string[] ConvertAxisToString(Axis axis)
    {
        if(axis == Axis.Horizontal)
        {
            return new string[] { FRInputConstants.Horizontal, FRInputConstants.HorizontalAndroid };
        }
        else if(axis == Axis.Vertical)
        {
            return new string[] { FRInputConstants.Vertical, FRInputConstants.VerticalAndroid };
        }

        // A null result makes GetAxis return 0 for an axis value with no mapping.
        return null;
    }
}
