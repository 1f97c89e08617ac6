using MelriLor.Core;

/// <summary>
/// Puts skins on the ship shown in the hangar: any skin may be previewed, only an owned one worn.
/// </summary>
public class SkinManager : Singleton<SkinManager>
{
    // The skin on the shown ship.
    private Skin m_shownSkin;

    public void OnShipChanged(Skin oldSkin, Skin newSkin)
    {
        m_shownSkin = newSkin;
    }

    public bool PreviewSkin(Skin skin)
    {
        if (skin == null)
        {
            return false;
        }
        m_shownSkin = skin;
        return true;
    }

    public bool EquipSkin(Skin oldSkin, Skin newSkin)
    {
        if (newSkin == null || !newSkin.Unlocked)
        {
            return false;
        }
        m_shownSkin = newSkin;
        return true;
    }

    public void RestoreEquippedSkin(Skin skin)
    {
        m_shownSkin = skin;
    }
}
