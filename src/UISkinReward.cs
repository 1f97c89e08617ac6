using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows a skin won as a reward: its name and its icon (Resources "SkinIcons/&lt;skin type&gt;").
/// </summary>
public class UISkinReward : MonoBehaviour
{
    public Text Label;
    public Image Icon;

    public void Populate(Skin skin)
    {
        if (Label != null)
        {
            Label.text = skin.Type.ToString();
        }
        if (Icon != null)
        {
            Icon.sprite = Resources.Load<Sprite>("SkinIcons/" + skin.Type);
        }
    }

    public void UnloadResources()
    {
        if (Icon != null)
        {
            Icon.sprite = null;
        }
        Resources.UnloadUnusedAssets();
    }
}
