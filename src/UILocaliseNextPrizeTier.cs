/*
 * Supplies localised leaderboard status messages from configurable keys. It also shows a message
 * split around an icon keyword across two Text fields, so an image can sit between them.
 */
using UnityEngine;

using UnityEngine.UI;

/// <summary>
/// Takes an icon keyword and splits the localised text into two seperate text boxes. This
/// allow us to put the coin image in the center (instead of pre-pending it in text)
/// </summary>
[RequireComponent(typeof(Text))]
public class UILocaliseNextPrizeTier : MonoBehaviour
{
    public string TopLeaderboardKey;
    public string SoCloseKey;
    public string NextPrizeTierKey;
    public string NotOnLeaderboardKey;
    public string ExpiredLeaderboardKey;
    public string ComingSoonLeaderboardKey; 
    public string OfflineLeaderboardKey;

    public string IconKeyword;
    public Text PreIconText;
    public Text PostIconText;

    public string GetTopOfLeaderboardString()
    {
        return UILocalise.GetLocalizedString(TopLeaderboardKey);
    }

    public string GetSoCloseString()
    {
        return UILocalise.GetLocalizedString(SoCloseKey);
    }

    public string GetNextPizeTierString()
    {
        return UILocalise.GetLocalizedString(NextPrizeTierKey);
    }

    public string GetNotOnLeaderboardString()
    {
        return UILocalise.GetLocalizedString(NotOnLeaderboardKey);
    }

    public string GetExpiredLeaderboardString()
    {
        return UILocalise.GetLocalizedString(ExpiredLeaderboardKey);
    }

    public string GetComingSoonString()
    {
        return UILocalise.GetLocalizedString(ComingSoonLeaderboardKey);
    }

    public string GetOfflineLeaderboardString()
    {
        return UILocalise.GetLocalizedString(OfflineLeaderboardKey);
    }

    public void SetText(string text)
    {
        // Only the first occurrence of the keyword splits the text. For example, text "ABxCD" with
        // keyword "x" gives index 2, so PreIconText gets "AB" and PostIconText gets Substring(3, 5
        // - 2 - 1), which is "CD".
        if (text.Contains(IconKeyword))
        {
            int iconKeywordIndex = text.IndexOf(IconKeyword);

            PreIconText.text = text.Substring(0, iconKeywordIndex);
            PostIconText.text = text.Substring(iconKeywordIndex + IconKeyword.Length, text.Length - iconKeywordIndex - IconKeyword.Length);           
        }
        else
        {
            // Without the keyword, all the text goes before the icon and the second field is
            // emptied, so no earlier text remains there.
            PreIconText.text = text;
            PostIconText.text = string.Empty;
        }
    }
}
