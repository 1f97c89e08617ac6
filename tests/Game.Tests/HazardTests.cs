/*
 * Builds hazards with colliders and checks what happens when the ship, or any kinematic body,
 * moves into their triggers. Tests move bodies by setting transform positions and run a few 0.02 s
 * frames for the trigger events to fire. The diamond and turret tests disable Game after load so
 * its own update does not run, and the last test starts a full start scene and places an obstacle
 * in a tile ahead of the ship.
 */
using UnityEngine;
using Xunit;

// Hazards fire when the ship enters their triggers: diamond drops, tunnel doors, laser turrets.
public class HazardTests : GameTest
{
	// The ship's collider as the physics sees it: tagged, on the Ship layer, moved kinematically.
	GameObject ShipCollider(Vector3 position)
	{
		var ship = Scene.Add("ShipCollider", typeof(BoxCollider), typeof(Rigidbody));
		ship.tag = "PlayerCollider";
		ship.layer = LayerMask.NameToLayer("Ship");
		// Kinematic so setting the transform position moves it into triggers without physics
		// pushing back.
		ship.GetComponent<Rigidbody>().isKinematic = true;
		ship.transform.position = position;
		return ship;
	}

	[Fact]
	public void ShipEnteringTheTriggerDropsTheDiamondsOntoTheGround()
	{
		var camera = Scene.Add("Camera", typeof(Camera));
		// The camera sits far behind the formation; after load, the Game's RunCamera gets it
		// through its private m_camera field.
		camera.transform.position = new Vector3(0f, 0f, -5000f);
		var game = Scene.Add<Game>("Game");
		var formation = Scene.Add<DiamondFormation>("Formation");
		formation.transform.position = new Vector3(0f, 0f, 1000f);
		var diamonds = Scene.Add("Diamonds", formation.transform);
		var diamond = Scene.Add<Diamond>("Diamond", diamonds.transform);
		// The diamond starts at world (85, 400, 1000), 400 above the formation.
		diamond.transform.localPosition = new Vector3(85f, 400f, 0f);
		diamond.ColliderContainer = new GameObject("Colliders");
		diamond.ColliderContainer.transform.SetParent(diamond.transform);
		var region = Scene.Add("TriggerRegion", formation.transform, typeof(BoxCollider), typeof(ShipTriggerRegion));
		region.layer = LayerMask.NameToLayer("ShipTriggerRegion");
		// A 400 by 100 by 400 box around the formation; the ship at z 0 starts outside it, so
		// nothing fires yet.
		region.GetComponent<BoxCollider>().size = new Vector3(400f, 100f, 400f);
		region.GetComponent<ShipTriggerRegion>().TriggerEnterEvent.AddListener(formation.BeTriggered);
		formation.TriggerRegion = region;
		var ship = ShipCollider(new Vector3(0f, 0f, 0f));
		Vector3 shakeAt = Vector3.zero;
		GameEventManager.Instance.CameraShakePositional += (power, at) => shakeAt = at;
		Scene.Load();
		game.enabled = false;
		SceneLoader.Set(game.RunCamera, "m_camera", camera.GetComponent<Camera>());
		Run(0.1f);
		Assert.Equal(Diamond.DiamondState.Setup, diamond.State);
		// Before the trigger the diamond is in Setup and its colliders are off.
		Assert.False(diamond.ColliderContainer.activeSelf);

		ship.transform.position = new Vector3(0f, 0f, 1000f);
		Run(0.04f);
		Assert.Equal(Diamond.DiamondState.Moving, diamond.State);
		// After 1.5 s the diamond has landed at y 0, the positional shake was raised at its
		// landing point, and its colliders are on.
		Run(1.5f);

		Assert.Equal(Diamond.DiamondState.Finish, diamond.State);
		Assert.Equal(new Vector3(85f, 0f, 1000f), diamond.transform.position);
		Assert.Equal(diamond.transform.position, shakeAt);
		Assert.True(diamond.ColliderContainer.activeSelf);
	}

	[Fact]
	public void TunnelDoorOpensWhenAnythingEntersAndClosesWhenItLeaves()
	{
		var door = Scene.Add("Door", typeof(BoxCollider), typeof(Animation), typeof(DoorOpen));
		door.GetComponent<BoxCollider>().isTrigger = true;
		door.GetComponent<BoxCollider>().size = new Vector3(50f, 50f, 50f);
		door.GetComponent<DoorOpen>().door = door.GetComponent<Animation>();
		// The crate has no tag or layer set, showing the door reacts to any body.
		var crate = Scene.Add("Crate", typeof(BoxCollider), typeof(Rigidbody));
		crate.GetComponent<Rigidbody>().isKinematic = true;
		crate.transform.position = new Vector3(0f, 0f, -100f);
		Scene.Load();

		crate.transform.position = Vector3.zero;
		Run(0.04f);
		// Moving from z -100 into the 50-unit box starts "tunnel_open"; moving out to z 100 plays
		// "tunnel_close" and stops the opening.
		Assert.True(door.GetComponent<Animation>().IsPlaying("tunnel_open"));

		crate.transform.position = new Vector3(0f, 0f, 100f);
		Run(0.04f);
		Assert.True(door.GetComponent<Animation>().IsPlaying("tunnel_close"));
		Assert.False(door.GetComponent<Animation>().IsPlaying("tunnel_open"));
	}

	[Fact]
	public void LaserTurretFiresBurstsWhileTheShipIsInRangeAndTheShotsHitTheGround()
	{
		var game = Scene.Add<Game>("Game");
		var ship = ShipCollider(Vector3.zero);
		ship.AddComponent<ShipMovement>();
		SceneLoader.Set(game, "m_ship", ship.AddComponent<Ship>());
		SceneLoader.Set(ship.GetComponent<Ship>(), "m_bodyTransform", ship.transform);
		var audio = Scene.Add<AudioManager>("AudioManager");
		audio.Library = Resources.Load<AudioLibrary>("Audio/AudioLibrary");
		// The turret's shots play sound through this manager, which needs a library and a mixer.
		audio.Mixer = new UnityEngine.Audio.AudioMixer();
		var turret = Scene.Add("Turret", typeof(BoxCollider), typeof(LaserTurret)).GetComponent<LaserTurret>();
		turret.GetComponent<BoxCollider>().isTrigger = true;
		turret.GetComponent<BoxCollider>().size = new Vector3(1000f, 100f, 1000f);
		turret.Shooter = Scene.Add("Shooter", turret.transform);
		turret.Shooter.transform.position = new Vector3(0f, 300f, 500f);
		turret.LaserPrefab = SceneLoader.Prefab("Laser", typeof(LaserProjectile));
		turret.LaserPrefab.GetComponent<LaserProjectile>().GroundParticle = SceneLoader.Prefab("Sparks", typeof(ParticleSystem));
		// Three shots 0.1 s apart, then a 0.2 s pause before the next burst.
		turret.ShotsPerBurst = 3;
		turret.ShotInterval = 0.1f;
		turret.BurstCooldown = 0.2f;
		Scene.Load();
		game.enabled = false;

		// Leaving and coming back while the turret waits to fire still gives one burst.
		Run(0.02f);
		ship.transform.position = new Vector3(0f, 0f, 5000f);
		Run(0.02f);
		ship.transform.position = Vector3.zero;
		Run(0.4f);
		// After the one-frame exit and return, 0.4 s yields exactly three projectiles, a single
		// burst.
		Assert.Equal(3, Object.FindObjectsOfType<LaserProjectile>().Length);

		ship.transform.position = new Vector3(0f, 0f, 5000f);
		Run(1.5f);
		Assert.Empty(Object.FindObjectsOfType<LaserProjectile>());
		// With the ship out of range for 1.5 s every projectile is gone, leaving three spark
		// systems, one for each shot that hit the ground.
		Assert.Equal(3, Object.FindObjectsOfType<ParticleSystem>().Length);
	}

	// The start's scene: an obstacle in a loaded tile ahead of the ship, as the tile's scene holds it.
	[Fact]
	public void FlyingIntoAnObstacleCountsAHitAndStartsTheImpactCooldown()
	{
		// global::Scene is not the SceneLoader property named Scene; it sets up the start scene,
		// and pressing Play starts the run.
		var start = new global::Scene(1);
		start.Load();
		Run(0.5f);
		SceneLoader.Press("_OnButtonClick_Play");
		Run(3f);
		Vector3 ahead = start.Ship.BodyTransform.position + new Vector3(0f, 0f, 300f);
		// The tile in column 1 whose row holds the point 300 ahead, found by dividing z by
		// TILE_SIZE.
		var tile = start.Generator.m_tiles.ActiveSet.GetTile(1, (int)(ahead.z / LevelGenerator.TILE_SIZE)).GetRoot();
		var obstacle = Scene.Add("Diamond", tile.transform, typeof(BoxCollider));
		obstacle.layer = LayerMask.NameToLayer("Obstacle");
		obstacle.GetComponent<BoxCollider>().size = new Vector3(50f, 50f, 20f);
		// The obstacle is 20 to the right of the ship's path, so the hit is expected to play the
		// right-side sparks.
		obstacle.transform.position = ahead + new Vector3(20f, 0f, 0f);
		Scene.Load();
		Assert.Equal(0, start.Tracker.ObstaclesHitInSection);

		Run(1f);
		Assert.Equal(1, start.Tracker.ObstaclesHitInSection);
		// One second later one hit is counted and the booster's impact cooldown has started.
		Assert.True(start.Ship.Booster.ImpactCooldownRatio > 0f);
		Assert.True(start.Ship.Effects.RightSparks[0].isPlaying);
	}
}
