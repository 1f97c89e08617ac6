/*
 * Checks that coins, power-ups and shards placed as trigger boxes are collected when the ship
 * reaches them and counted in the RunStatTracker that AddRun connects to the Game. AddPickUp puts
 * each pick-up on the z axis with a 10-unit trigger box, so moving the ship to that z collects it.
 * The magnet and coin-cache flags are set on coins directly, while the power-up test puts a magnet
 * inside a tile the level generator has loaded.
 */
using UnityEngine;
using Xunit;

// Coins and shards in the tiles are collected by the ship's collider and counted for the run.
public class CoinTests : GameTest
{
	Ship m_ship;
	RunStatTracker m_tracker;

	// The run scene's level part with the ship (see LevelTests) and the run stat tracker.
	void AddRun()
	{
		var game = LevelTests.AddLevel(Scene);
		m_ship = LevelTests.AddOverlayAndShip(Scene, game);
		m_tracker = Scene.Add<RunStatTracker>("RunStatTracker");
		// Private field set through SceneLoader.Set so the Game reports to this tracker.
		SceneLoader.Set(game, "m_runStatTracker", m_tracker);
	}

	T AddPickUp<T>(string name, float z) where T : MonoBehaviour
	{
		var pickUp = Scene.Add<T>(name);
		pickUp.transform.position = new Vector3(0f, 0f, z);
		var trigger = pickUp.gameObject.AddComponent<BoxCollider>();
		trigger.isTrigger = true;
		trigger.size = new Vector3(10f, 10f, 10f);
		return pickUp;
	}

	[Fact]
	public void ShipFlyingThroughACoinCollectsItOnce()
	{
		AddRun();
		var coin = AddPickUp<CoinPickUp>("Coin", 50f);
		// A collider off the "Ship" layer sits on the coin from the start without collecting it.
		var other = Scene.Add("Debris", typeof(BoxCollider), typeof(Rigidbody));
		other.transform.position = new Vector3(0f, 0f, 50f);
		other.GetComponent<Rigidbody>().isKinematic = true;
		Scene.Load();
		Run(0.1f);
		// Nothing is counted while only the debris overlaps the coin.
		Assert.Equal(0, (int)m_tracker.SoftCurrencyAccumulated);

		m_ship.transform.position = new Vector3(0f, 0f, 50f);
		Run(0.1f);

		// Once the ship overlaps the coin, one coin is counted and the coin is deactivated.
		Assert.Equal(1, (int)m_tracker.SoftCurrencyAccumulated);
		Assert.False(coin.gameObject.activeSelf);
	}

	[Fact]
	public void MagnetPullsOnlyCoinsInRangeAndACachedCoinComesFromAnywhere()
	{
		// A coin that wakes before any coin manager finds none; the run's manager is still found later.
		AddPickUp<CoinPickUp>("Early", 5000f);
		// This first load wakes the early coin before the run's objects exist; the second load
		// below wakes the rest.
		Scene.Load();
		AddRun();
		var near = AddPickUp<CoinPickUp>("Near", 200f);
		var far = AddPickUp<CoinPickUp>("Far", 1000f);
		Scene.Load();
		near.MagnetEffectActive = far.MagnetEffectActive = true;

		// Within 1 s the magnet pulls in and collects the coin at z 200, while the one at z 1000
		// stays put and is not counted.
		Run(1f);
		Assert.False(near.gameObject.activeSelf);
		Assert.Equal(1000f, far.transform.position.z);
		Assert.Equal(1, m_tracker.CoinsCollectedWithMagnetCount);

		far.MagnetEffectActive = false;
		// With the cache effect instead, the far coin is collected without the ship moving and
		// adds to soft currency, but is not counted as a magnet collection.
		far.CoinCacheEffectActive = true;
		Run(1.5f);
		Assert.False(far.gameObject.activeSelf);
		Assert.Equal(2, (int)m_tracker.SoftCurrencyAccumulated);
		Assert.Equal(1, m_tracker.CoinsCollectedWithMagnetCount);
	}

	[Fact]
	public void APowerUpInALoadedTileIsCountedAndItsMagnetPullsInTheCoins()
	{
		AddRun();
		Scene.Load();
		Run(0.02f);
		Game.Instance.LevelGenerator.BuildLevel();
		MelriLor.Core.Singleton<LevelLoadController>.Instance.LoadingAllowed = true;
		Run(4f);
		// Tile (0, 1) of the active set, loaded during the 4 s run; the power-up is put under a
		// "Powerups" child of its root, and SetParent with true keeps its world z of 2500.
		var tile = Game.Instance.LevelGenerator.m_tiles.ActiveSet.GetTile(0, 1).GetRoot();
		var powerUp = AddPickUp<PowerUpPickUp>("PowerUp", 2500f);
		powerUp.transform.SetParent(Scene.Add("Powerups", tile.transform).transform, true);
		var coin = AddPickUp<CoinPickUp>("Coin", 2700f);
		Scene.Load();
		m_ship.transform.position = new Vector3(0f, 0f, 2500f);
		Run(1f);

		Assert.False(powerUp.gameObject.activeInHierarchy || coin.gameObject.activeSelf);
		Assert.Equal(1, m_tracker.PowerUpsPickedUpCount);
		// PowerUpsUsed is a bit mask; only the Magnet bit is set.
		Assert.Equal(1 << (int)PowerUpType.Magnet, m_tracker.PowerUpsUsed);
		// The coin 200 units beyond the power-up is pulled in by the magnet it granted.
		Assert.Equal(1, m_tracker.CoinsCollectedWithMagnetCount);
	}

	[Fact]
	public void AShardCountsOnceAndIsRememberedAsCollected()
	{
		AddRun();
		var manager = Scene.Add<PremiumManager>("PremiumManager");
		manager.NumberOfShardsPerZone = 2;
		var shard = AddPickUp<PremiumPickUp>("Shard", 0f);
		var mirror = AddPickUp<PremiumPickUp>("Mirror", 0f);
		// Two pick-ups with the same index overlap at z 0 and are both hidden, yet only one hard
		// currency is counted.
		shard.PickupIndex = mirror.PickupIndex = 5;
		Scene.Load();

		Run(0.1f);

		Assert.False(shard.gameObject.activeSelf || mirror.gameObject.activeSelf);
		Assert.Equal(1, (int)m_tracker.HardCurrencyAccumulated);
		Assert.Equal(1, manager.NumberShardsCollectedInSection(4));
		// After the scene's manager is destroyed, PremiumManager.Instance still reports index 5 as
		// no longer valid and index 4 as valid, so the collection outlives that component.
		Object.DestroyImmediate(manager.gameObject);
		Assert.False(PremiumManager.Instance.IndexValid(5));
		Assert.True(PremiumManager.Instance.IndexValid(4));
	}
}
