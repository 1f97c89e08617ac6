/*
 * Builds the perk slots. PopulateSlots instantiates one UIPerkSlot per container from the template
 * and pairs container i with PerkManager's slot i. A slot starts Empty when it is unlocked and
 * Locked otherwise. Refresh clears each slot's perk and initialises it again from the current
 * PerkManager data.
 */
using System.Collections.Generic;
using MelriLor;
using MelriLor.Core;
using UnityEngine;

public class UIPerkSlotPopulator : MonoBehaviour
{
    [SerializeField]
    private UIPerkSlot m_perkSlotTemplate;
    [SerializeField]
    private List<Transform> m_perkSlotContainers;

    public List<UIPerkSlot> PerkSlots { get; set; }

    public void PopulateSlots()
    {
        List<PerkSlot> perkSlots = Singleton<PerkManager>.Instance.PerkSlots;

        // PerkManager must list at least as many slots as there are containers, or perkSlots[i]
        // throws.
        PerkSlots = new List<UIPerkSlot>(m_perkSlotContainers.Count);
        for (int i = 0; i < m_perkSlotContainers.Count; ++i)
        {
            GameObject uiSlot = GameObject.Instantiate(m_perkSlotTemplate.gameObject);
            uiSlot.transform.SetParent(m_perkSlotContainers[i]);
            uiSlot.transform.localPosition = Vector3.zero;
            uiSlot.transform.localScale = Vector3.one;
            // Zero anchored position and size delta make the slot fill its container when the
            // template's anchors stretch.
            uiSlot.transform.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
            uiSlot.transform.GetComponent<RectTransform>().sizeDelta = Vector2.zero;

			UIPerkSlot uiPerkSlot = uiSlot.GetComponent<UIPerkSlot>();
            UIPerkSlot.State state = perkSlots[i].Unlocked ? UIPerkSlot.State.Empty : UIPerkSlot.State.Locked;
            uiPerkSlot.Initialise(perkSlots[i], state);
            PerkSlots.Add(uiPerkSlot);
        }

        // The template is destroyed, so PopulateSlots cannot build from it again.
        GameObject.Destroy(m_perkSlotTemplate.gameObject);
    }

    public void Refresh()
    {
        List<PerkSlot> perkSlots = Singleton<PerkManager>.Instance.PerkSlots;
        for (int i = 0; i < PerkSlots.Count; ++i)
        {
            UIPerkSlot uiPerkSlot = PerkSlots[i];
            // This clears the perk whatever value is assigned, and Initialise then resets the
            // title and state.
            uiPerkSlot.PerkItem = null;

            UIPerkSlot.State state = perkSlots[i].Unlocked ? UIPerkSlot.State.Empty : UIPerkSlot.State.Locked;
            uiPerkSlot.Initialise(perkSlots[i], state);
        }
    }
}
