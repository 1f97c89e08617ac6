using MelriLor.Core;

/// <summary>
/// Handles the opening of deeplinks for Fruitrageddon.
/// </summary>
public class DeepLinkManager : Singleton<DeepLinkManager>
{
    /// <summary>
    /// All links that start with this string are handled by Fruitrageddon. 
    /// </summary>
    private const string GameDeepLinkKey = "fr";

    /// <summary>
    /// Attempts to open the given link. 
    /// </summary>
    public void OpenDeepLink(string link)
    {
        // Null or empty links are ignored.
        if (string.IsNullOrEmpty(link))
        {
            return;
        }

        // Game Deeplink
        if (link.StartsWith(GameDeepLinkKey))
        {
        }
        // Open link in browser!
        else
        {
            // Any other link is opened externally by the platform.
            UnityEngine.Application.OpenURL(link);
        }
    }
}
