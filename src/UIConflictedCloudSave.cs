using MelriLor.Cloud;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One save of a cloud save conflict: where it is kept and when it was made. Both labels are optional.
/// </summary>
public class UIConflictedCloudSave : MonoBehaviour
{
	public Text SourceLabel;
	public Text SaveTimeLabel;

	public void UpdateText(ConflictedCloudSave save)
	{
		SetText(SourceLabel, save != null ? save.Source.ToString() : string.Empty);
		SetText(SaveTimeLabel, save != null ? save.SaveTime.ToLocalTime().ToString("yyyy-MM-dd HH:mm") : string.Empty);
	}

	private static void SetText(Text label, string text)
	{
		if (label != null)
		{
			label.text = text;
		}
	}
}
