/*
 * Chase builds a running game around a ship with three gears at 50, 100 (boost only) and 150. Its
 * pursuer has base gear 1, a 2 s limit and constant curves: slow flight fills the timer at 1x,
 * fast flight drains it at 1x, and the lock lasts lockDuration. TimeRatio is therefore time below
 * base speed over 2. Each test runs frames and reads the ratio, whether the weapon fires, and the
 * game state.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;
using Xunit;

// The pursuer's timer grows while the ship flies below its base gear's speed; past its limit the
// laser locks on and, once charged, ends the run.
public class PursuerTests : GameTest
{
	Game m_game;
	Ship m_ship;
	Pursuer m_pursuer;
	RunStatTracker m_tracker;

	// A running game whose ship cruises in gear 0 (50) or 2 (150); the pursuer's base gear 1 flies at 100.
	void Chase(int cruisingGear, float lockDuration)
	{
		var ui = new UIScene(Scene);
		m_game = ui.Game;
		m_tracker = ui.Tracker;
		m_ship = (Ship)SceneLoader.Get(m_game, "m_ship");
		var ship = m_ship.gameObject;
		foreach (var type in new[] { typeof(ShipInput), typeof(ShipMovement), typeof(ShipTransmission), typeof(ShipEffects), typeof(BoxCollider), typeof(Rigidbody) })
		{
			ship.AddComponent(type);
		}
		// Kinematic, so the ship moves as its movement code sets it rather than by physics.
		ship.GetComponent<Rigidbody>().isKinematic = true;
		var transmission = ship.GetComponent<ShipTransmission>();
		var boostOnly = new ShipGear { MaxVelocityZ = 100f };
		SceneLoader.Set(boostOnly, "m_requiresBoosting", true);
		SceneLoader.Set(transmission, "m_gears", new List<ShipGear> { new ShipGear { MaxVelocityZ = 50f }, boostOnly, new ShipGear { MaxVelocityZ = 150f } });
		transmission.m_cruisingGearIndex = cruisingGear;
		SceneLoader.Set(m_ship, "m_bodyTransform", ship.transform);
		var audio = Scene.Add<AudioManager>("AudioManager");
		audio.Library = Resources.Load<AudioLibrary>("Audio/AudioLibrary");
		audio.Mixer = new AudioMixer();
		audio.NumberOfSFXChannels = 4;
		var origin = Scene.Add<RelativeOrigin>("RelativeOrigin");
		SceneLoader.Set(origin, "m_cannon", Scene.Add<IonCannon>("IonCannon", origin.transform));
		SceneLoader.Set(m_game, "m_relativeOrigin", origin);
		var pursuerObject = Scene.Add("Pursuer", typeof(PursuerWeapon), typeof(Pursuer));
		m_pursuer = pursuerObject.GetComponent<Pursuer>();
		SceneLoader.Set(m_game, "m_pursuer", m_pursuer);
		SceneLoader.Set(m_pursuer, "m_weapon", pursuerObject.GetComponent<PursuerWeapon>());
		SceneLoader.Set(m_pursuer, "m_secondsTillShoot", 2f);
		SceneLoader.Set(m_pursuer, "m_baseGear", 1);
		SceneLoader.Set(m_pursuer, "m_belowBaseTimeMultiplier", AnimationCurve.Constant(0f, 1f, 1f));
		SceneLoader.Set(m_pursuer, "m_aboveBaseTimeMultiplier", AnimationCurve.Constant(0f, 1f, -1f));
		SceneLoader.Set(m_pursuer, "m_speedOverRunTime", AnimationCurve.Constant(0f, 10f, 1f));
		SceneLoader.Set(m_pursuer, "m_lockDurationOverRunTime", AnimationCurve.Constant(0f, 10f, lockDuration));
		SceneLoader.Set(m_pursuer, "m_stabilityOverRunTime", AnimationCurve.Constant(0f, 10f, 1f));
		ui.Load(Scene);
		// The state field is set straight to Run; Revive then starts the ship at its cruising
		// gear's speed.
		SceneLoader.Set(m_game, "State", Game.GameState.Run);
		m_ship.Revive(Vector3.zero, m_ship.Transmission.CruisingGear.MaxVelocityZ);
	}

	[Fact]
	public void SlowFlightFillsTheTimerUntilTheLaserEndsTheRun()
	{
		Chase(0, 0.5f);

		Run(1f);
		// 1 s at 50, below base speed, over the 2 s limit gives 0.5. After 1.1 s more the limit is
		// passed and the laser fires. The run goes on until the 0.5 s lock has charged.
		Assert.Equal(0.5f, m_pursuer.TimeRatio, 1);
		Run(1.1f);
		Assert.True(m_pursuer.Weapon.IsFiring);
		Assert.Equal(Game.GameState.Run, m_game.State);

		Run(0.5f);
		Assert.Equal(Game.GameState.Crash, m_game.State);
		Assert.True(m_tracker.DeathByPursuer && m_ship.IsDead);
	}

	[Fact]
	public void FlyingFastThroughALockOnEvadesItOnce()
	{
		Chase(0, 3f);
		// Slow flight fills the timer three times as fast, so the lock-on starts a little past its limit.
		SceneLoader.Set(m_pursuer, "m_belowBaseTimeMultiplier", AnimationCurve.Constant(0f, 1f, 3f));
		Run(1f);
		Assert.True(m_pursuer.Weapon.IsFiring);

		// Max gear lifts speed above base during the 3 s lock, so the lock is evaded and counted
		// once.
		m_ship.Transmission.ForceMaxGearOverTime(4f);
		Run(2.5f);
		Assert.False(m_pursuer.Weapon.IsFiring);
		Assert.Equal(1, m_tracker.PursuerEvadedCount);
	}

	[Fact]
	public void FastFlightAndSectionEndsWindTheTimerBackButNotBelowZero()
	{
		Chase(2, 0.5f);
		m_pursuer.Reset();
		// After Reset the ratio starts at 0.3. 0.2 s in gear 2 drains 0.1 to reach 0.2, and a
		// section end drops it to 0, not below.
		Assert.Equal(0.3f, m_pursuer.TimeRatio, 3);

		Run(0.2f);
		Assert.Equal(0.2f, m_pursuer.TimeRatio, 1);
		GameEventManager.Instance.EndSection.Invoke();
		Assert.Equal(0f, m_pursuer.TimeRatio);
	}

	[Fact]
	public void DisableZoneHoldsTheTimerAndAZeroLockShootsAtOnce()
	{
		Chase(0, 0f);
		var zone = Scene.Add("DisableZone", typeof(BoxCollider), typeof(PursuerDisable));
		zone.GetComponent<BoxCollider>().isTrigger = true;
		// A trigger box 120 long at the origin, where the ship revived, holds the timer while the
		// ship is inside.
		zone.GetComponent<BoxCollider>().size = new Vector3(10f, 10f, 120f);
		zone.SetActive(true);
		float held = m_pursuer.TimeRatio;

		Run(1f);
		Assert.Equal(held, m_pursuer.TimeRatio);

		// Once the ship has left the zone, a lock duration of 0 ends the run as soon as the limit
		// is reached, with no charge time.
		Run(3f);
		Assert.Equal(Game.GameState.Crash, m_game.State);
	}
}
