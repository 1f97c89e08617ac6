using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Profile;

/// <summary>
/// Helpers of the power-ups screen: whether the next upgrade is affordable, and the item's colours.
/// </summary>
public static class PowerUpUtilities
{
	public enum ColourState
	{
		Coloured,
		Greyed
	}

	private static readonly Color GreyMain = new Color(0.6f, 0.6f, 0.6f, 1f);
	private static readonly Color GreyDark = new Color(0.3f, 0.3f, 0.3f, 1f);

	/// <summary>True when the power-up is below its top level and the profile pays its next level.</summary>
	public static bool CanAffordItem(PowerUpData data)
	{
		if (data.AtMaxLevel || data.CurrentLevel < 1)
		{
			return false;
		}

		PowerUpData.PowerUpUpgradeCost cost = data.NextUpgradeCost;
		switch (cost.Type)
		{
			case CostType.Coin:
				return PlayerProfile.SoftCurrency.CanAfford(cost.CostAmount);
			case CostType.Premium:
				return PlayerProfile.HardCurrency.CanAfford(cost.CostAmount);
			case CostType.Token:
				return PlayerProfile.Tokens.CanAfford(cost.CostAmount);
		}
		return true;
	}

	public static void GetColours(ColourState state, PowerUpData data, out Color main, out Color dark)
	{
		if (state == ColourState.Coloured)
		{
			main = data.MainColour;
			dark = data.DarkColour;
		}
		else
		{
			main = GreyMain;
			dark = GreyDark;
		}
	}

	/// <summary>The objects' images take the main colour and their texts the dark one.</summary>
	public static void ChangeGameObjectColour(List<GameObject> objects, Color main, Color dark)
	{
		if (objects == null)
		{
			return;
		}

		foreach (GameObject go in objects)
		{
			if (go == null)
			{
				continue;
			}
			foreach (Graphic graphic in go.GetComponentsInChildren<Graphic>(true))
			{
				graphic.color = graphic is Text ? dark : main;
			}
		}
	}
}
