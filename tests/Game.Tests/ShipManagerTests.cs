using System.Linq;
using MelriLor.Core;
using UnityEngine;
using Xunit;

// Ships and skins, as they ship with the game under Resources/Ships and Resources/Skins.
public class ShipManagerTests : GameTest
{
	internal static ShipManager AddShipManager(SceneLoader scene)
	{
		var manager = scene.Add<ShipManager>("ShipManager");
		// The ship list comes from the assets under Resources/Ships, so every ship and skin
		// checked below is one the game ships with.
		SceneLoader.Set(manager, "m_shipData", Resources.LoadAll<ShipModelData>("Ships").ToList());
		// The modifier manager is set before Load, so the perk of an equipped skin has somewhere
		// to go.
		SceneLoader.Set(manager, "m_modManager", manager.gameObject.AddComponent<ShipModifierManager>());
		return manager;
	}

	static string SkinReward(ShipManager ships, ShipSkinType type)
	{
		// Takes the first skin of that type across all ships and throws when no ship has one.
		return ships.CreateSkinRewardJSON(ships.Ships.SelectMany(s => s.Skins).First(s => s.Type == type).Data);
	}

	[Fact]
	public void OnlyOwnedShipsAndSkinsAreEquippedAndASkinsFreePerkComesWithIt()
	{
		var ships = AddShipManager(Scene);
		Scene.Load();
		Assert.Equal(ShipType.Arrow, ships.CurrentShip.Type);
		Assert.Equal(ShipSkinType.ArrowStandard, ships.CurrentShip.CurrentSkin.Type);
		ShipModel bulwark = ships.GetShipByEnum(ShipType.Bulwark);
		Assert.False(ships.EquipShip(bulwark));

		// The reward JSON is keyed by ship name, with its "U" flag set.
		ships.AwardShips("{\"Bulwark\": {\"U\": true}}", 0);
		Assert.True(ships.EquipShip(bulwark));
		Skin gold = bulwark.GetSkinByEnum(ShipSkinType.BulwarkGold);
		Assert.False(ships.EquipSkin(gold));

		ships.AwardSkins(SkinReward(ships, ShipSkinType.BulwarkGold), 0);
		Assert.True(ships.IsNewlyUnlocked(gold));
		Assert.True(ships.EquipSkin(gold));
		Assert.True(ships.IsEquipped(gold));
		Assert.Equal(PerkType.Slipstream, ships.ModManager.GetPerkModifiers().Single().PerkType);
		// Equipping the skin that is already worn returns false.
		Assert.False(ships.EquipSkin(gold));
	}

	[Fact]
	public void OwnedAndWornShipsAndSkinsAreSavedWithTheProfileAndLoadedAtTheNextStart()
	{
		var ships = AddShipManager(Scene);
		Scene.Load();
		ships.AwardShips("{\"Bulwark\": {\"U\": true}}", 0);
		ships.AwardSkins(SkinReward(ships, ShipSkinType.BulwarkRust), 0);
		ships.EquipShip(ships.GetShipByEnum(ShipType.Bulwark));
		ships.EquipSkin(ships.CurrentShip.GetSkinByEnum(ShipSkinType.BulwarkRust));
		string saved = ships.ConvertToJSON();
		Profile.PlayerProfile.Save();

		// The next start: a new scene, with the profile read again from its file.
		PlayerLoop.Reset();
		string path = Application.persistentDataPath;
		// With the data path moved, the profile has no ship data, so what the next scene loads
		// comes from the file written by Save and not from memory.
		Application.persistentDataPath = System.IO.Path.Combine(path, "other");
		Assert.Null(Profile.PlayerProfile.ShipData);
		Application.persistentDataPath = path;
		var next = new SceneLoader();
		var loaded = AddShipManager(next);
		next.Load();

		Assert.Equal(ShipType.Bulwark, loaded.CurrentShip.Type);
		Assert.Equal(ShipSkinType.BulwarkRust, loaded.CurrentShip.CurrentSkin.Type);
		// The JSON must be unchanged by the save and load.
		Assert.Equal(saved, loaded.ConvertToJSON());
	}

	[Fact]
	public void RewardsComeFromTheMissionPoolAndTheGiftIsTheFirstGiftSkin()
	{
		var ships = AddShipManager(Scene);
		Scene.Load();
		for (int i = 0; i < 20; i++)
		{
			Assert.Equal(SkinPool.Mission, ships.CreateShipSkinMissionReward(1).Pool);
		}
		// At 2 there is no reward, and the call returns null rather than throwing.
		Assert.Null(ships.CreateShipSkinMissionReward(2));
		Assert.Equal(ShipSkinType.ArrowFrost, ships.GetShipGift().Type);
		Assert.Equal(ShipSkinType.ArrowFrost, SkinRewardUtilities.GetSkinReward(SkinReward(ships, ShipSkinType.ArrowFrost)).Type);
	}
}
