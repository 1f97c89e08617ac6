/*
 * Builds the power-up grid on Start: one UIPowerUpItem per PowerUpDatabase entry, in the container
 * with the same index. On each later enable it resets every item and refreshes their affordability
 * badges. m_isInitialised stops OnEnable from doing this before Start, because OnEnable runs first
 * on the first activation, when m_items is still null.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIPowerUpPopulator : MonoBehaviour
{
    [SerializeField]
    private UIPowerUpItem m_itemTemplate;
    [SerializeField]
    private List<Transform> m_itemContainers;

    private List<UIPowerUpItem> m_items;
    private bool m_isInitialised;

    public List<UIPowerUpItem> Items { get { return m_items; } }

    public void Start()
    {
        Populate();
        RefreshNotifications();
        m_isInitialised = true;
    }

    private void OnEnable()
    {
        if(m_isInitialised)
        {
            Refresh();
            RefreshNotifications();
        }
    }

    public void Populate()
    {
        List<Selectable> populatedSelectables = new List<Selectable>();

        m_items = new List<UIPowerUpItem>();
        IList<WeightedPowerUpData> powerUpDatas = PowerUpDatabase.Instance.PowerUps;



        for (int i = 0; i < powerUpDatas.Count; ++i)
        {
            WeightedPowerUpData powerUpData = powerUpDatas[i];
            GameObject uiItem = GameObject.Instantiate(m_itemTemplate.gameObject);
            UIPowerUpItem uiPowerUpItem = uiItem.GetComponent<UIPowerUpItem>();
            // Passing false keeps the template's local layout under the new parent. There must be
            // at least as many containers as power-ups.
            uiItem.transform.SetParent(m_itemContainers[i], false);
            uiPowerUpItem.Initialise(powerUpData.PowerUpData);
            m_items.Add(uiPowerUpItem);
            // The item's button is the selectable handed to the animation toggler.
            populatedSelectables.Add(uiPowerUpItem.SelectButton);
        }

        // The template is destroyed, so Populate cannot instantiate from it a second time.
        GameObject.Destroy(m_itemTemplate.gameObject);


        PopulatedSelectableAnimationTriggerToggler animationTriggerToggler = GetComponent<PopulatedSelectableAnimationTriggerToggler>();
        if (animationTriggerToggler != null)
        {
            animationTriggerToggler.SetPopulatedSelectables(populatedSelectables);
            animationTriggerToggler.Refresh();
        }
    }

    public void Refresh()
    {
        for (int i = 0; i < m_items.Count; ++i)
        {
            m_items[i].ResetState();
        }
    }

    public void RefreshNotifications()
    {
        for (int i = 0; i < m_items.Count; ++i)
        {
            m_items[i].RefreshNotification();
        }
    }
}
