/*
 * Builds the level scene with the ship and overlay, then wires the loading controller's private
 * fields by name. A seeded level is built and streamed in first. The test then ends a section and
 * samples the screen overlay at fixed times through the fade. The resting overlay values are set
 * only after the first load, so the final check shows they come back after the section change.
 */
using UnityEngine;
using Xunit;

// A section end fades the screen out, activates the pending tiles while it is covered, loads the
// next section and fades back in with the overlay as it was before.
public class LevelLoadTests : GameTest
{
	[Fact]
	public void SectionEndFadesActivatesThePendingTilesAndRestoresTheOverlay()
	{
		var game = LevelTests.AddLevel(Scene);
		var ship = Scene.Add<Ship>("Ship");
		SceneLoader.Set(ship, "m_bodyTransform", ship.transform);
		SceneLoader.Set(game, "m_ship", ship);
		var ui = Scene.Add<UIController>("UI");
		var overlay = Scene.Add<UIOverlay>("Overlay", ui.transform);
		var banner = Scene.Add("BetweenZones", overlay.transform, typeof(Animator), typeof(UIBetweenZoneDisplay));
		SceneLoader.Set(overlay, "m_betweenZoneDisplay", banner.GetComponent<UIBetweenZoneDisplay>());
		SceneLoader.Set(ui, "m_overlay", overlay);
		Scene.Load();
		LevelGenerator generator = game.LevelGenerator;
		var loader = Object.FindObjectOfType<LevelLoadController>();
		// With 0.5 s fades, at 0.24 s the fade is under way. By 0.56 s the pending tiles have
		// become the active set.
		SceneLoader.Set(loader, "m_fadeInDuration", 0.5f);
		SceneLoader.Set(loader, "m_fadeOutDuration", 0.5f);
		SceneLoader.Set(loader, "m_player", ship.gameObject);
		// The controller gets the generator's tile parent, read by field name.
		SceneLoader.Set(loader, "m_levelTiles", SceneLoader.Get(generator, "m_tileParent"));
		MapSeedManager.Instance.Seed = 11;
		generator.BuildLevel();
		loader.LoadingAllowed = true;
		Run(4f);
		FRScreenOverlaySettings.OverlayBlendMode resting = FRScreenOverlaySettings.OverlayBlendMode.AlphaBlend;
		var overlays = Camera.main.GetComponent<FRPostEffectsOverlays>();
		overlays.m_screenOverlay.blendMode = resting;
		overlays.m_screenOverlay.intensity = 0.3f;
		// The pending set's root is captured before SectionEnded, so it can later be compared by
		// reference with the new active set.
		GameObject pending = ((TileSet)SceneLoader.Get(generator.m_tiles, "m_pendingSet")).Root;
		int reached = 0;
		GameEventManager.Instance.SectionReached += section => reached = section;

		generator.SectionEnded();
		Run(0.24f);
		Assert.Equal(FRScreenOverlaySettings.OverlayBlendMode.Additive, overlays.m_screenOverlay.blendMode);
		// A precision of 1 compares the intensities rounded to one decimal place.
		Assert.Equal(1f, overlays.m_screenOverlay.intensity, 1);
		Run(0.32f);
		Assert.Same(pending, generator.m_tiles.ActiveSet.Root);
		Assert.True(pending.activeSelf);

		Run(4f);
		// The handler records the last section reported, which is 2 after the first section ends.
		Assert.Equal(2, reached);
		Assert.True(ship.gameObject.activeSelf && !loader.LoadingRequired);
		Assert.Equal(resting, overlays.m_screenOverlay.blendMode);
		Assert.Equal(0.3f, overlays.m_screenOverlay.intensity);
	}
}
