/*
 * Tests level building in three layers. The SetTracker picks a set for each section from its seed,
 * the section index, the frequencies, the ranges and the repeat control. The LevelGenerator fills
 * a LevelDefinition row by row from that set's subsets. The tile manager then streams those rows
 * into scene objects, which the TileWrapper can move sideways. AddLevel and AddOverlayAndShip are
 * shared with other test classes. The tracker tests build a SetTracker straight from a schema,
 * without a scene.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MelriLor.Core;
using UnityEngine;
using Xunit;

// The seeded set tracker picks the sets, the generator lays out the rows and the tile manager
// streams them in; the wrapper shifts columns sideways.
public class LevelTests : GameTest
{
	// The run scene's level part: the game (kept in the hangar state, so a test starts what it
	// needs), the level generator with its tile wrapper, the loading controller, the coin manager
	// and the main camera.
	internal static Game AddLevel(SceneLoader scene)
	{
		var game = scene.Add<Game>("Game");
		var generator = scene.Add<LevelGenerator>("LevelGenerator");
		var wrapper = scene.Add<TileWrapper>("TileWrapper", generator.transform);
		SceneLoader.Set(generator, "m_levelSchema", Resources.Load<LevelSchema>("Level/LevelSchema"));
		SceneLoader.Set(generator, "m_tileWrapper", wrapper);
		SceneLoader.Set(game, "m_levelGenerator", generator);
		SceneLoader.Set(game, "m_startState", Game.GameState.Hangar);
		scene.Add<LevelLoadController>("LevelLoadController");
		scene.Add<CoinManager>("CoinManager");
		scene.Add("Camera", typeof(Camera), typeof(FRPostEffectsOverlays)).tag = "MainCamera";
		return game;
	}

	// The UI root with its overlay and between-zone banner, and the ship with its effects and its collider on the "Ship"
	// layer.
	internal static Ship AddOverlayAndShip(SceneLoader scene, Game game)
	{
		var overlay = scene.Add<UIOverlay>("Overlay");
		var banner = scene.Add("BetweenZones", typeof(Animator), typeof(UIBetweenZoneDisplay));
		SceneLoader.Set(overlay, "m_betweenZoneDisplay", banner.GetComponent<UIBetweenZoneDisplay>());
		SceneLoader.Set(scene.Add<UIController>("UI"), "m_overlay", overlay);
		var ship = scene.Add("Ship", typeof(Ship), typeof(ShipEffects)).GetComponent<Ship>();
		SceneLoader.Set(ship, "m_bodyTransform", ship.transform);
		var collider = scene.Add("ShipCollider", ship.transform, typeof(BoxCollider), typeof(Rigidbody));
		// The kinematic Rigidbody lets trigger callbacks fire for this collider without physics
		// moving the ship.
		collider.layer = LayerMask.NameToLayer("Ship");
		collider.tag = "PlayerCollider";
		collider.GetComponent<Rigidbody>().isKinematic = true;
		SceneLoader.Set(game, "m_ship", ship);
		return ship;
	}

	LevelGenerator BuildScene(int seed)
	{
		var game = AddLevel(Scene);
		AddOverlayAndShip(Scene, game);
		Scene.Load();
		LevelGenerator generator = game.LevelGenerator;
		// The seed is set after the scene wakes and before any BuildLevel call, so each build
		// draws from it.
		MapSeedManager.Instance.Seed = seed;
		Run(0.02f);
		return generator;
	}

	// Each row of the active section as "column 0|column 1" scene names, "-" for a row covered by
	// a longer tile.
	static List<string> Rows(LevelGenerator generator)
	{
		// CurrentRow is the number of rows written so far. Only columns 0 and 1 are read.
		var def = (LevelDefinition)SceneLoader.Get(generator, "m_levelDef");
		var rows = new List<string>();
		for (int y = 0; y < def.CurrentRow; y++)
		{
			rows.Add(Name(def.GetTile(0, y)) + "|" + Name(def.GetTile(1, y)));
		}
		return rows;
	}

	static string Name(LevelDefinition.LevelTile tile) { return tile.Empty ? "-" : tile.Scene.ScenePath; }

	[Fact]
	public void SeededBuildLaysOutAndStreamsTheFirstSectionAndAWrapShiftsAColumn()
	{
		var generator = BuildScene(11);
		generator.BuildLevel();
		var rows = Rows(generator);
		Assert.Equal("Canyon", generator.ActiveSetMetaData.name);
		// Two rows come first: an empty row, then the start row. The end row is last, and every
		// row between holds Canyon tiles or "-".
		Assert.Equal(new[] { "Tile_Empty|Tile_Empty", "Tile_Canyon_Start|Tile_Canyon_Start" }, rows.Take(2));
		Assert.Equal("Tile_Canyon_End|Tile_Canyon_End", rows.Last());
		Assert.All(rows.Skip(2).Take(rows.Count - 3), row => Assert.Matches("^(Tile_Canyon_[A-Z][a-z]*|-)\\|(Tile_Canyon_[A-Z][a-z]*|-)$", row));
		// Resetting and building again with the same seed has to give the same rows.
		generator.Reset();
		generator.BuildLevel();
		Assert.Equal(rows, Rows(generator));

		Singleton<LevelLoadController>.Instance.LoadingAllowed = true;
		Run(4f);
		TileSet tiles = generator.m_tiles.ActiveSet;
		// After 4 s of streaming, the active set's FreeRow equals the number of rows laid out.
		Assert.Equal(rows.Count, tiles.FreeRow);
		GameObject start = tiles.GetTile(0, 1).GetRoot(), mirror = tiles.GetTile(3, 1).GetRoot();
		Assert.Equal("0_1 - Tile_Canyon_Start", start.name);
		Assert.Equal(new Vector3(-2000f, 0f, 2000f), start.transform.position);
		// Column 3 sits 6000 to the right of column 0 in the same row.
		Assert.Equal(new Vector3(4000f, 0f, 2000f), mirror.transform.position);
		Assert.Equal(6, GameObject.Find("CanyonRocks").transform.childCount);

		// The trigger is added after loading, so the second Scene.Load wakes it.
		var trigger = Scene.Add<TileWrapTrigger>("WrapLeft", GameObject.Find("TileWrapper").transform);
		trigger.m_side = TileWrapTrigger.WrapSide.LEFT;
		trigger.gameObject.AddComponent<BoxCollider>().isTrigger = true;
		Scene.Load();
		Run(0.04f);
		Assert.Equal(-1, GameObject.Find("TileWrapper").GetComponent<TileWrapper>().ColumnOffset);
		// A left wrap sets ColumnOffset to -1 and moves column 3 from x = 4000 to -4000, left of
		// column 0, while column 0 stays at -2000.
		Assert.Equal(new Vector3(-4000f, 0f, 2000f), mirror.transform.position);
		Assert.Equal(new Vector3(-2000f, 0f, 2000f), start.transform.position);
	}

	[Fact]
	public void GeneratorKeepsATileWithinItsRepeatLimitInEachColumn()
	{
		var generator = BuildScene(2);
		var often = ScriptableObject.CreateInstance<SceneMetaData>();
		often.ScenePath = "Tile_Often";
		// Tile_Often weighs 1000 against 0.001, so it would fill almost every row. Its RepeatMax
		// of 2 forces Tile_Other into every third row, giving twice, twice, then.
		often.RepeatMax = 2;
		var other = ScriptableObject.CreateInstance<SceneMetaData>();
		other.ScenePath = "Tile_Other";
		var subset = ScriptableObject.CreateInstance<SubsetMetaData>();
		subset.MinLength = subset.MaxLength = 6;
		subset.Tiles.Add(new SubsetMetaData.WeightedTile { Scene = often, Weight = 1000f });
		subset.Tiles.Add(new SubsetMetaData.WeightedTile { Scene = other, Weight = 0.001f });
		var set = NewSet("Only", 1, 0, 1f);
		set.StartTile = set.EndTile = other;
		set.Subsets.Add(subset);
		// The tracker is left with this one set, so it is always picked.
		SceneLoader.Set(generator.SetTracker, "m_sets", new[] { set });

		generator.BuildLevel();

		string twice = "Tile_Often|Tile_Often", then = "Tile_Other|Tile_Other";
		// Skip(2) passes over the empty and start rows.
		Assert.Equal(new[] { twice, twice, then, twice, twice, then }, Rows(generator).Skip(2).Take(6));
	}

	[Fact]
	public void TilePicksLeaveOutTheExcludedTooLongAndUnmirrorableTiles()
	{
		BuildScene(9);
		var arches = Resources.Load<SubsetMetaData>("Level/Subsets/Canyon_Arches");
		// Each case makes 100 draws and keeps the distinct scene names, sorted.
		Func<SceneMetaData, int, bool, IEnumerable<string>> picks = (exclude, maxLength, repeatOnX) => Enumerable.Range(0, 100)
			.Select(i => arches.GetRandomWeightedTileExcluding(exclude, maxLength, repeatOnX).ScenePath).Distinct().OrderBy(n => n);

		// A maximum length of 2 allows the Arch. A maximum of 1 leaves it out. With repeatOnX
		// false it is left out even at length 3. Excluding Canyon_A leaves only C.
		Assert.Equal(new[] { "Tile_Canyon_A", "Tile_Canyon_Arch", "Tile_Canyon_C" }, picks(null, 2, true));
		Assert.Equal(new[] { "Tile_Canyon_A", "Tile_Canyon_C" }, picks(null, 1, true));
		Assert.Equal(new[] { "Tile_Canyon_A", "Tile_Canyon_C" }, picks(null, 3, false));
		Assert.Equal(new[] { "Tile_Canyon_C" }, picks(Resources.Load<SceneMetaData>("Level/Scenes/Canyon_A"), 1, true));
	}

	/// <summary>
	/// The tests rely on an end of 0 meaning no upper bound: "Always" (1 to 0) is the only set
	/// picked in sections 5 and 6.
	/// </summary>
	static SetMetaData NewSet(string name, int start, int end, float frequency, bool enabled = true)
	{
		var set = ScriptableObject.CreateInstance<SetMetaData>();
		set.name = name;
		set.AppearanceStart = start;
		set.AppearanceEnd = end;
		set.Frequency = frequency;
		set.Enabled = enabled;
		return set;
	}

	/// <summary>
	/// The schema is created only to carry the repeat control. The seed is given after the sets are
	/// in place.
	/// </summary>
	static SetTracker NewTracker(int repeatControl, int seed, params SetMetaData[] sets)
	{
		var schema = ScriptableObject.CreateInstance<LevelSchema>();
		schema.m_sectionRepeatControl = repeatControl;
		var tracker = new SetTracker(schema);
		SceneLoader.Set(tracker, "m_sets", sets);
		tracker.SetSeed(seed);
		return tracker;
	}

	// The sets picked for sections 1 to count, in order.
	static List<string> Pick(SetTracker tracker, int count)
	{
		var picked = new List<string>();
		// CurrentIndex is the section number, and each SelectSet reads it.
		for (tracker.CurrentIndex = 1; tracker.CurrentIndex <= count; tracker.CurrentIndex++)
		{
			tracker.SelectSet();
			picked.Add(tracker.ActiveSet.name);
		}
		return picked;
	}

	[Fact]
	public void SetsAppearOnlyWhenEnabledAndWithinTheirRange()
	{
		var tracker = NewTracker(0, 5, NewSet("Always", 1, 0, 1f), NewSet("Early", 0, 2, 1f),
			NewSet("Middle", 3, 4, 1f), NewSet("Off", 0, 0, 100f, false));

		// Sections 1 and 2 may take Always or Early, and sections 3 and 4 Always or Middle. "Off"
		// is never picked, despite its frequency of 100, because it is disabled.
		var picked = Pick(tracker, 6);

		Assert.All(picked.Take(2), name => Assert.Contains(name, new[] { "Always", "Early" }));
		Assert.All(picked.Skip(2).Take(2), name => Assert.Contains(name, new[] { "Always", "Middle" }));
		Assert.Equal(new[] { "Always", "Always" }, picked.Skip(4));
	}

	[Fact]
	public void RepeatControlKeepsTheLastSetsOut()
	{
		var often = NewSet("Often", 1, 0, 100f);
		var rare = NewSet("Rare", 1, 0, 1f);

		// With repeat control 1 the last pick is kept out, so the sets alternate even though Often
		// is 100 times as frequent. Without it, Often wins all 8 draws.
		var withControl = Pick(NewTracker(1, 4, often, rare), 8);
		var without = Pick(NewTracker(0, 4, often, rare), 8);

		Assert.Equal(new[] { "Often", "Rare", "Often", "Rare", "Often", "Rare", "Often", "Rare" }, withControl);
		Assert.Equal(Enumerable.Repeat("Often", 8), without);
	}

	[Fact]
	public void SetsAreDrawnByFrequencyAndTheSameSeedAndSectionDrawTheSame()
	{
		var common = NewSet("Common", 1, 0, 3f);
		var scarce = NewSet("Scarce", 1, 0, 1f);
		int commonCount = 0;
		for (int seed = 0; seed < 1000; seed++)
		{
			var tracker = NewTracker(0, seed, common, scarce);
			tracker.SelectSet();
			if (tracker.ActiveSet == common) commonCount++;
		}
		// Frequencies of 3 to 1 give about 750 of 1000 seeds choosing Common, so the range is 700
		// to 800.
		Assert.InRange(commonCount, 700, 800);

		var first = NewTracker(0, 77, common, scarce);
		var second = NewTracker(0, 77, common, scarce);
		Assert.Equal(Pick(first, 20), Pick(second, 20));
		// Selecting again at the same section index reseeds the tracker's Random, so the next draw
		// after each SelectSet is the same.
		first.CurrentIndex = 4;
		first.SelectSet();
		float draw = first.Random.Range(0f, 1f);
		first.SelectSet();
		Assert.Equal(draw, first.Random.Range(0f, 1f));
	}
}
