using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The modifiers of the skin being worn; the perk screen reads the free perks among them.
/// </summary>
public class ShipModifierManager : MonoBehaviour
{
    private List<SkinShipModifierFreePerk> m_modifiers = new List<SkinShipModifierFreePerk>();

    public void AddModifier(SkinShipModifierFreePerk modifier)
    {
        if (modifier != null)
        {
            m_modifiers.Add(modifier);
        }
    }

    public void RemoveModifiers()
    {
        m_modifiers.Clear();
    }

    public List<SkinShipModifierFreePerk> GetPerkModifiers()
    {
        return new List<SkinShipModifierFreePerk>(m_modifiers);
    }
}
