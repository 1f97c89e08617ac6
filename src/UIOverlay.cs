using UnityEngine;

/// <summary>
/// The in-run overlay (between-zone banner). Hiding it only turns its canvas group off, so the
/// banner can still count while hidden.
/// </summary>
public class UIOverlay : MonoBehaviour
{
    [SerializeField]
    private UIBetweenZoneDisplay m_betweenZoneDisplay;

    public UIBetweenZoneDisplay BetweenZoneDisplay { get { return m_betweenZoneDisplay; } }

    public bool IsShown { get; private set; } = true;

    public void HideOverlay()
    {
        SetShown(false);
    }

    public void ShowOverlay()
    {
        SetShown(true);
    }

    private void SetShown(bool shown)
    {
        IsShown = shown;
        CanvasGroup group = GetComponent<CanvasGroup>();
        if (group != null)
        {
            group.alpha = shown ? 1f : 0f;
        }
    }
}
