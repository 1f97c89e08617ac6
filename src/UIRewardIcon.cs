using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One reward in a reward popup: its icon, its name and how many.
/// </summary>
public class UIRewardIcon : MonoBehaviour
{
	public Image Icon;
	public Text Description;
	public Text Quantity;

	public void SetNewIcon(Sprite sprite)
	{
		Icon.sprite = sprite;
	}

	public void SetNewDescription(string description)
	{
		Description.text = description;
	}

	public void SetQuantity(int quantity)
	{
		Quantity.text = "x" + Utilities.FormatCurrency(quantity);
	}
}
