using UnityEngine.UI;

/// <summary>
/// The game's UI image, used for the boost meter bars, which are drawn by fillAmount.
/// </summary>
public class PPUIImage : Image
{
}
