using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The HUD shown over the garage and the results: currencies, experience bar and store button (which
/// opens the store).
/// </summary>
public class GarageHUD : MonoBehaviour
{
    [SerializeField]
    private Button m_storeButton;
    [SerializeField]
    private UIExperienceBar m_experienceBar;
    [SerializeField]
    private UIGarageCurrencyDisplay m_currencyDisplay;

    public UIExperienceBar ExperienceBar { get { return m_experienceBar; } }
    public UIGarageCurrencyDisplay GarageCurrencyDisplay { get { return m_currencyDisplay; } }

    public void EnableStoreButton(bool enable)
    {
        m_storeButton.interactable = enable;
    }

    public void _OnButtonClick_Store()
    {
        PopupManager.Instance.OpenPopup<StorePopup>();
    }
}
