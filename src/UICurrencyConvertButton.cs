/*
 * Shows and performs a fixed-size swap of hard currency for soft currency, with both amounts read
 * from remote config. The click checks affordability, converts through PurchaseManager, then plays
 * the reward effect and sound and saves the profile.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using Profile;
using MelriLor.Core;

public class UICurrencyConvertButton : MonoBehaviour
{

	public Text HardText;
	public Text SoftText;
	
	private string HardValue   { get { return HardText.text; } set { HardText.text = value; } }
	private string SoftValue   { get { return SoftText.text; } set { SoftText.text = value; } }

	private void OnEnable()
	{
		int hardValue = Singleton<RemoteConfigManager>.Instance.Settings.HardConversionQuantity;
		// For example, a quantity of 10 at 100 soft per hard shows 10 and 1000. The labels update
		// only on enable.
		int softValue = hardValue * Singleton<RemoteConfigManager>.Instance.Settings.SoftValueComparedToHard;
		HardValue = Utilities.FormatCurrency(Singleton<RemoteConfigManager>.Instance.Settings.HardConversionQuantity);
		SoftValue = Utilities.FormatCurrency(softValue);
	}

	public void _OnButtonClick_Convert()
	{
		int hardCost = Singleton<RemoteConfigManager>.Instance.Settings.HardConversionQuantity;
		
		if(PurchaseManager.Instance.CanAffordHardToSoftConversion(hardCost))
		{
			// Make the purchase
			PurchaseManager.Instance.ConvertHardToSoft(hardCost);
			
			// Show UI VFX
			int softEarned = PurchaseManager.Instance.GetConvertedHardToSoftValue(hardCost);

			// The negative hard entry shows the spend beside the soft gain. The soft amount comes
			// from PurchaseManager, not from the OnEnable product.
			List<GameReward> gameRewards = new List<GameReward>()
			{
				new GameReward(RewardType.SoftCurrency, softEarned),
				new GameReward(RewardType.HardCurrency, -hardCost)
			};

			UIController.Instance.HUD.GarageCurrencyDisplay.ActivateRewards(gameRewards);

			Singleton<AudioManager>.Instance.PlaySFX(Singleton<FRAudioLibrary>.Instance.CurrencyConvertButton);

			// Save to disk
			Profile.PlayerProfile.Save();
		}
		else
		{
			// When the player can't afford it, only the sound plays; no currency changes and
			// nothing is saved.
			Singleton<AudioManager>.Instance.PlayManagedSFX(Singleton<FRAudioLibrary>.Instance.CantAfford, false);
		}
	}
}
