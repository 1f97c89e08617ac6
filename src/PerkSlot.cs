/*
 * Serializable slot holding at most one perk, whose unlocked state comes from its cost. Initialise
 * must run first to set the number and unlocked flag, because SetPerk only works on unlocked
 * slots.
 */
using UnityEngine;
using System;

[Serializable]
public class PerkSlot
{
    public int Number { get; private set; }

    public bool Unlocked { get; set; }

    public PowerUpData.PowerUpUpgradeCost UnlockCost;

    public PerkData Perk { get { return m_perk; } }

    public bool IsEmpty { get { return m_perk == null; } }

    private PerkData m_perk;

    public void Initialise(int number)
    {
        Number = number;

        // By default; if there is no unlock cost, it is unlocked
        Unlocked = UnlockCost.CostAmount == 0;
    }

    public void SetPerk(PerkData perk)
    {
        // A locked slot ignores the call and keeps its current perk.
        if (Unlocked)
        {
            m_perk = perk;
        }
    }

    public void Empty()
    {
        m_perk = null;
    }

    public void Reset()
    {
        Empty();
        // Relocks a slot with a nonzero cost, the same rule Initialise applies.
        Unlocked = UnlockCost.CostAmount == 0;
    }

    public override string ToString()
    {
        string strOut = string.Format("Slot: Num:{0}, Unlocked:{1}", Number, Unlocked);
        return strOut;
    }
}
