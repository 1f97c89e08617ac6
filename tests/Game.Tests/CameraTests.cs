/*
 * Builds a ship, a Game and a tagged main camera carrying RunCamera with a (0, 5, -20) position
 * offset and a (0, 1, 0) look-at offset, then checks how the camera follows the ship, the death
 * camera and its screen flash, and a FollowTarget that skips one axis. Game is disabled after load
 * so its own update does not run.
 */
using UnityEngine;
using Xunit;

// The chase camera follows and looks at the ship; the death camera stops and flashes the screen.
public class CameraTests : GameTest
{
	Ship m_ship;
	RunCamera m_runCamera;
	FRPostEffectsOverlays m_overlays;

	void Build()
	{
		m_ship = Scene.Add("Ship", typeof(Ship), typeof(ShipMovement)).GetComponent<Ship>();
		SceneLoader.Set(m_ship, "m_bodyTransform", m_ship.transform);
		var game = Scene.Add<Game>("Game");
		SceneLoader.Set(game, "m_ship", m_ship);
		var camera = Scene.Add("Camera", typeof(Camera), typeof(FRPostEffectsOverlays), typeof(CameraFlash), typeof(RunCamera));
		camera.tag = "MainCamera";
		m_runCamera = camera.GetComponent<RunCamera>();
		SceneLoader.Set(m_runCamera, "m_camera", camera.GetComponent<Camera>());
		// Private fields set through SceneLoader.Set; the assertions below reuse these two
		// offsets.
		SceneLoader.Set(m_runCamera, "m_positionOffset", new Vector3(0f, 5f, -20f));
		SceneLoader.Set(m_runCamera, "m_lookAtOffset", new Vector3(0f, 1f, 0f));
		m_overlays = camera.GetComponent<FRPostEffectsOverlays>();
		Scene.Load();
		game.enabled = false;
		Run(0.1f);
	}

	[Fact]
	public void ChaseCameraFollowsBehindTheShipAndLooksAtIt()
	{
		Build();

		// After a (30, 0, 500) jump the camera sits exactly at ship plus offset one frame later,
		// with no lag.
		m_ship.transform.position += new Vector3(30f, 0f, 500f);
		Run(0.02f);

		Vector3 camera = m_runCamera.transform.position;
		Assert.Equal(m_ship.transform.position + new Vector3(0f, 5f, -20f), camera);
		Vector3 toLookPoint = (m_ship.transform.position + new Vector3(0f, 1f, 0f) - camera).normalized;
		// A dot product above 0.999 means the camera's forward is within about 2.6 degrees of the
		// look-at point.
		Assert.True(Vector3.Dot(toLookPoint, m_runCamera.transform.forward) > 0.999f);
	}

	[Fact]
	public void DeathCameraStaysBehindAndItsFlashRestoresTheOverlay()
	{
		Build();
		// AlphaBlend is set first so the test can show the flash switches to Additive and then
		// restores this mode.
		m_overlays.m_screenOverlay.blendMode = FRScreenOverlaySettings.OverlayBlendMode.AlphaBlend;
		Vector3 crashView = m_runCamera.transform.position;

		m_runCamera.PlayDeathCamera();
		m_ship.transform.position += new Vector3(0f, 0f, 200f);
		Run(0.1f);

		// The ship moves 200 ahead, yet the death camera stays where it was at the crash.
		Assert.Equal(crashView, m_runCamera.transform.position);
		Assert.Equal(FRScreenOverlaySettings.OverlayBlendMode.Additive, m_overlays.m_screenOverlay.blendMode);
		Assert.InRange(m_overlays.m_screenOverlay.intensity, 0.1f, 2f);
		// A second flash is fired, and after 0.4 s the intensity is back to 0 and the blend mode
		// back to AlphaBlend.
		GameEventManager.Instance.CameraFlash(0.2f, 1f);

		Run(0.4f);

		Assert.Equal(0f, m_overlays.m_screenOverlay.intensity);
		Assert.Equal(FRScreenOverlaySettings.OverlayBlendMode.AlphaBlend, m_overlays.m_screenOverlay.blendMode);
	}

	[Fact]
	public void FollowTargetOffsetsOnlyTheAxesItFollows()
	{
		var target = Scene.Add("Target");
		var follower = Scene.Add<FollowTarget>("Follower");
		follower.Target = target.transform;
		follower.PositionOffset = new Vector3(0f, 2f, 5f);
		SceneLoader.Set(follower, "m_followZ", false);
		follower.transform.position = new Vector3(0f, 0f, 40f);
		Scene.Load();
		target.transform.position = new Vector3(3f, 1f, 100f);

		Run(0.1f);

		// Target (3, 1, 100) plus offset (0, 2, 5) gives x 3 and y 3; with m_followZ off, z stays
		// at 40 and ignores the offset's 5.
		Assert.Equal(new Vector3(3f, 3f, 40f), follower.transform.position);
	}
}
