/*
 * One pip in a power-up's level bar. UIPowerUpItem.ResetStages shows or hides its active image,
 * and only that image's GameObject is toggled, never the stage itself.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIPowerUpStage : MonoBehaviour
{
    [SerializeField]
    private Image m_active;

    [SerializeField]
    private Image m_glowImage;

	public Image ActiveImage { get { return m_active; } }
    public Image GlowImage { get { return m_glowImage; } }

    public void SetActiveState()
    {
        m_active.gameObject.SetActive(true);
    }

    public void SetInactiveState()
    {
        m_active.gameObject.SetActive(false);
    }
}
