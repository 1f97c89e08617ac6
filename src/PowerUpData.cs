using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One power-up: its texts, icon and colours, and the cost of each upgrade. An unlocked power-up
/// is at level 1 or more; UpgradeCosts[n - 1] buys the step from level n to n + 1, so the top
/// level is UpgradeCosts.Count + 1.
/// </summary>
public class PowerUpData : ScriptableObject
{
	[Serializable]
	public struct PowerUpUpgradeCost
	{
		public CostType Type;
		public int CostAmount;
	}

	public string Name;
	public string ShortName;
	public string LockDescription;
	public Sprite Icon;
	public PowerUpType Type;
	public Color MainColour = Color.white;
	public Color DarkColour = Color.gray;
	public List<PowerUpUpgradeCost> UpgradeCosts = new List<PowerUpUpgradeCost>();
	// The seconds it acts for in a run at each level, from level 1.
	public List<float> Durations = new List<float>();

	public int CurrentLevel;
	public bool Unlocked;

	public int MaxLevel
	{
		get { return UpgradeCosts.Count + 1; }
	}

	public bool AtMaxLevel
	{
		get { return CurrentLevel >= MaxLevel; }
	}

	/// <summary>The price of the next level; only valid below the top level.</summary>
	public PowerUpUpgradeCost NextUpgradeCost
	{
		get { return UpgradeCosts[CurrentLevel - 1]; }
	}
}
