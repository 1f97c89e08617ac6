using System.Collections.Generic;
using UnityEngine;
using Xunit;

// The ship flies from its input, at its transmission's gear speed.
public class ShipTests : GameTest
{
	Ship m_ship;

	// A running game's ship with gears of 40, 80 (cruising) and a boost-only 120, and the run's HUD and audio.
	void Fly()
	{
		var game = Scene.Add<Game>("Game");
		var ui = Scene.Add<UIController>("UI");
		var runScreen = Scene.Add<RunScreen>("RunScreen", ui.transform);
		Scene.Inactive(runScreen.gameObject);
		SceneLoader.Set(ui, "m_runScreen", runScreen);
		var audio = Scene.Add<AudioManager>("AudioManager");
		audio.Library = Resources.Load<AudioLibrary>("Audio/AudioLibrary");
		audio.Mixer = new UnityEngine.Audio.AudioMixer();
		audio.NumberOfSFXChannels = 4;
		var go = Scene.Add("Ship", typeof(Ship), typeof(ShipInput), typeof(ShipMovement), typeof(ShipBooster), typeof(ShipTransmission), typeof(ShipEffects), typeof(ShipEngineSounds));
		var transmission = go.GetComponent<ShipTransmission>();
		// Gear 0 tops out at 40, gear 1 at 80 and gear 2 at 120, and gear 2 is only entered while
		// boosting.
		SceneLoader.Set(transmission, "m_gears", new List<ShipGear> { Gear(40f, false), Gear(80f, false), Gear(120f, true) });
		transmission.m_cruisingGearIndex = 1;
		SceneLoader.Set(game, "m_ship", go.GetComponent<Ship>());
		// At 40 per second the ship reaches about 20 after 0.5 s, still under gear 0's 40. By 3 s
		// it would be past 120, so it is held at the cruising 80.
		SceneLoader.Set(go.GetComponent<Ship>(), "m_forwardAcceleration", 40f);
		Scene.Load();
		// The game component is switched off and its state is set straight to Run, so the ship
		// flies without the game's own flow.
		game.enabled = false;
		SceneLoader.Set(game, "State", Game.GameState.Run);
		m_ship = go.GetComponent<Ship>();
	}

	static ShipGear Gear(float speed, bool boostOnly)
	{
		var gear = new ShipGear { MaxVelocityZ = speed };
		SceneLoader.Set(gear, "m_requiresBoosting", boostOnly);
		return gear;
	}

	static Touch Touch(float x)
	{
		return new Touch { position = new Vector2(x, 100f), phase = TouchPhase.Began };
	}

	[Fact]
	public void SteersFromTouchAndShiftsGearsWithSpeed()
	{
		Fly();
		// A touch 10 px from the right edge steers right, so both the x velocity and the x
		// position turn positive.
		Input.SetTouches(Touch(Screen.width - 10f));
		Run(0.5f);
		Assert.Equal(0, m_ship.Transmission.GearIndex);
		Assert.True(m_ship.Velocity.x > 0f && m_ship.BodyTransform.position.x > 0f);
		var engine = m_ship.GetComponent<ShipEngineSounds>();
		Assert.True(engine.EngineWhine.Pitch > 1f && engine.EngineBass.Pitch < 1f && engine.EngineWhine.Volume > 0f);

		Run(2.5f);
		Assert.Equal(1, m_ship.Transmission.GearIndex);
		// The boost-only gear is never entered without a boost, so the speed stops at gear 1's 80.
		Assert.Equal(80f, m_ship.Velocity.z, 3);
	}

	[Fact]
	public void BoostOnlyGearIsHeldOnlyWhileBoosting()
	{
		Fly();
		m_ship.Booster.Energy = 100f;
		Run(2.5f);
		// Both sides held together is the boost, and it runs on the energy set above.
		Input.SetTouches(Touch(10f), Touch(Screen.width - 10f));
		Run(0.5f);
		Assert.True(m_ship.Booster.IsBoosting);
		Assert.Equal(2, m_ship.Transmission.GearIndex);
		Assert.True(m_ship.Velocity.z > 80f);

		Input.SetTouches();
		// One 0.04 s step after letting go is enough to drop back to the cruising gear.
		Run(0.04f);
		Assert.Equal(1, m_ship.Transmission.GearIndex);
	}

	[Fact]
	public void TheMaxGearPowerUpEntersTheTopGearFromTheLowest()
	{
		Fly();
		Run(0.5f);
		var entered = new List<int>();
		for (int i = 0; i < 3; i++)
		{
			int gear = i;
			m_ship.Transmission.Gears[i].OnGearEnable.AddListener(() => entered.Add(gear));
		}
		m_ship.Transmission.ForceMaxGearOverTime(1f);
		Run(0.04f);
		// The ship is in gear 0 here. Only gear 2's event fires, so gear 1 is skipped.
		Assert.Equal(new[] { 2 }, entered);
	}

	// The animation's shake event goes to the noisy shake, and to nothing while that has no listener.
	[Fact]
	public void TheShakeTriggerShakesTheCameraNoisily()
	{
		var triggers = Scene.Add<ShipEventTriggers>("Ship");
		Scene.Load();
		float shaken = 0f;
		GameEventManager.Instance.CameraShake = (power, intensity) => shaken = -1f;
		// On this call only the plain shake has a listener, and the call must not throw.
		triggers._Camera_Shake(0.5f);
		GameEventManager.Instance.CameraShakeNoisy = (power, intensity) => shaken = intensity;
		triggers._Camera_Shake(0.5f);
		Assert.Equal(0.5f, shaken);
	}

	[Fact]
	public void SlipstreamAddsCruisingSpeedOnFullEnergyUntilACollision()
	{
		Fly();
		ShipTransmission transmission = m_ship.Transmission;
		// At full energy the perk adds 30 to the cruising gear: 80 + 30 = 110.
		transmission.EnableSlipstreamPerk(30f);
		Run(0.1f);
		Assert.Equal(80f, transmission.CruisingGear.MaxVelocityZ);

		m_ship.Booster.Energy = 100f;
		Run(0.1f);
		Assert.Equal(110f, transmission.CruisingGear.MaxVelocityZ);

		// After a collision it stays off until the energy has dropped and filled up again.
		transmission.StopSlipstream();
		Run(0.1f);
		Assert.Equal(80f, transmission.CruisingGear.MaxVelocityZ);
		// The energy has to fall below full before a refill turns the slipstream on again.
		m_ship.Booster.Energy = 50f;
		Run(0.1f);
		m_ship.Booster.Energy = 100f;
		Run(0.1f);
		Assert.Equal(110f, transmission.CruisingGear.MaxVelocityZ);
	}

	[Fact]
	public void FloatersHoverOverGroundAtTheirWaterLevel()
	{
		var ground = Scene.Add<BoxCollider>("Ground");
		ground.size = new Vector3(100f, 1f, 100f);
		// The box is 1 high and centred at -0.5, so its top is at y 0 and the water level of 2
		// puts the ship at y 2.
		ground.transform.position = new Vector3(0f, -0.5f, 0f);
		var floater = Scene.Add<FloaterOffsetFromLayer>("Ship");
		floater.m_waterLevel = 2f;
		floater.m_groundedLevel = 10f;
		floater.m_bounceDamp = 0.2f;
		// Mask 1 is layer 0, the layer the ground is on.
		floater.m_layerMask = 1;
		floater.transform.position = new Vector3(0f, 4f, 0f);
		floater.m_detectorPosition = floater.transform;
		// The single-ray floater holds a ship of any mass.
		var light = Scene.Add<FloaterOffsetFromLayerV2>("LightShip");
		light.m_waterLevel = 2f;
		light.m_groundedLevel = 10f;
		light.m_layerMask = 1;
		light.GetComponent<Rigidbody>().mass = 0.25f;
		light.transform.position = new Vector3(30f, 2f, 0f);
		Scene.Load();

		Run(5f);
		Assert.True(floater.GetComponent<ShipMovement>().IsGrounded);
		// Rounded to whole units, because the damped floater may still be bobbing. The single-ray
		// floater is held to one decimal.
		Assert.Equal(2f, floater.transform.position.y, 0);
		Assert.True(light.GetComponent<ShipMovement>().IsGrounded);
		Assert.Equal(2f, light.transform.position.y, 1);

		ground.gameObject.SetActive(false);
		Run(0.1f);
		Assert.False(floater.GetComponent<ShipMovement>().IsGrounded);
	}

	[Fact]
	public void InputComesFromControllersKeysOrTheScreenSides()
	{
		var input = Scene.Add<ShipInput>("Input");
		Scene.Load();

		// Touches in the middle third do not steer; both sides together are the module button.
		Input.SetTouches(Touch(Screen.width * 0.5f));
		Run(0.04f);
		Assert.False(input.IsLeftDown || input.IsRightDown || input.IsModuleDown);
		Input.SetTouches(Touch(10f), Touch(Screen.width - 10f));
		Run(0.04f);
		Assert.True(input.IsModuleDown && !input.IsLeftDown && !input.IsRightDown);
		Input.SetTouches();

		Input.SetKey(KeyCode.LeftArrow, true);
		Run(0.04f);
		Assert.True(input.IsLeftDown);
		Assert.Equal(-1f, input.XAxis);

		// A controller takes priority over the keys, with its analogue axis.
		IOSControllerManager.Instance.ControllersEnabled = true;
		Input.SetAxis("HorizontalAndroid", 0.4f);
		Run(0.04f);
		Assert.True(input.IsRightDown && !input.IsLeftDown);
		// The controller's analogue value comes through as it is, not rounded to 1.
		Assert.Equal(0.4f, input.XAxis);

		// While paused there is no input.
		PauseManager.TogglePause();
		Run(0.04f);
		PauseManager.TogglePause();
		// No step runs after unpausing, so this is the value from the paused step while the axis
		// still reads 0.4.
		Assert.False(input.IsRightDown);
	}
}
