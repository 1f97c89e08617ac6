using System.Collections.Generic;
using MelriLor.Analytics;

/// <summary>
/// A ship the player can fly: built from its ShipModelData, it holds the ship's skins and the
/// player's state of it (owned, worn skin, skins unlocked but not yet seen).
/// </summary>
public class ShipModel
{
    private ShipModelData m_data;

    public ShipType Type { get { return m_data.Type; } }
    public string Name { get; private set; }
    public bool Unlocked { get; set; }
    public List<Skin> Skins { get; private set; }
    public Skin CurrentSkin { get; set; }
    public List<Skin> NewlyUnlockedSkins { get; set; }

    public ShipModel(ShipModelData data)
    {
        m_data = data;
        Unlocked = data.UnlockedByDefault;
        Skins = new List<Skin>();
        NewlyUnlockedSkins = new List<Skin>();
        foreach (SkinData skinData in data.Skins)
        {
            Skin skin = new Skin(skinData);
            Skins.Add(skin);
            if (CurrentSkin == null && skin.Unlocked)
            {
                CurrentSkin = skin;
            }
        }
        UpdateValuesFromPayload();
    }

    /// <summary>
    /// Takes the shown values again from the ship's data.
    /// </summary>
    public void UpdateValuesFromPayload()
    {
        Name = m_data.Name;
    }

    /// <summary>
    /// The ship's skins in the given pool; only the locked ones unless includeUnlocked.
    /// </summary>
    public List<Skin> GetSkinsFromPool(SkinPool pool, bool includeUnlocked)
    {
        return Skins.FindAll(s => s.Pool == pool && (includeUnlocked || !s.Unlocked));
    }

    public Skin GetSkinByEnum(ShipSkinType type)
    {
        return Skins.Find(s => s.Type == type);
    }

    /// <summary>
    /// Owns the skin and marks it new; a skin owned already is left as it is.
    /// </summary>
    public void UnlockSkin(Skin skin, string source, bool skipAnalytics)
    {
        if (skin == null || skin.Unlocked)
        {
            return;
        }
        skin.Unlocked = true;
        if (!NewlyUnlockedSkins.Contains(skin))
        {
            NewlyUnlockedSkins.Add(skin);
        }
        if (!skipAnalytics)
        {
            AnalyticEvent evt = Analytics.Event("Skin Unlocked");
            if (evt != null)
            {
                evt.AddString("SkinID", skin.Type.ToString());
                evt.AddString("Source", source);
                evt.Send();
            }
        }
    }

    public override string ToString()
    {
        return string.Format("Ship {0} ({1}) unlocked:{2} skin:{3}", Name, Type, Unlocked, CurrentSkin != null ? CurrentSkin.Type.ToString() : "None");
    }
}
