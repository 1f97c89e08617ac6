/*
 * Checks where markers are placed and when they are announced as the ship moves. Build adds a ship
 * and a disabled game, four marker prefabs, and handlers that log each marker event as text. FlyTo
 * then sets the ship's z position and steps the loop. Each EnteredSection call is a new section of
 * the given length. The last test instead plays the start scene through a run, a retry and a fresh
 * run.
 */
using System.Collections.Generic;
using Profile;
using UnityEngine;
using Xunit;

// Each section places its end marker and the record markers that fall inside it; a marker is
// announced as the ship nears it and once more when the ship passes it.
public class MarkerTests : GameTest
{
	/// <summary>
	/// Set in Build and moved only by FlyTo.
	/// </summary>
	Ship m_ship;
	/// <summary>
	/// Each marker event is logged here as text, in the order it arrives.
	/// </summary>
	readonly List<string> m_events = new List<string>();

	MarkerManager Build()
	{
		m_ship = Scene.Add<Ship>("Ship");
		SceneLoader.Set(m_ship, "m_bodyTransform", m_ship.transform);
		var game = Scene.Add<Game>("Game");
		SceneLoader.Set(game, "m_ship", m_ship);
		var markers = Scene.Add<MarkerManager>("Markers");
		markers.m_sectionEndMarkerPrefab = SceneLoader.Prefab("SectionEndMarker", typeof(SectionEndMarker));
		markers.m_greatestDistanceTraveledMarkerPrefab = SceneLoader.Prefab("BestMarker", typeof(BestDistanceMarker));
		markers.m_previousDistanceTraveledMarkerPrefab = SceneLoader.Prefab("LastDeathMarker", typeof(LastDeathMarker));
		markers.m_otherPlayerDistanceTraveledMarkerPrefab = SceneLoader.Prefab("OtherPlayerMarker", typeof(OtherPlayerMarker));
		GameEventManager events = GameEventManager.Instance;
		events.ApproachingSectionEndMarker += marker => m_events.Add("approach end at " + marker.transform.position.z);
		events.PassedSectionEndMarker += () => m_events.Add("passed end");
		events.ApproachingBestDistanceMarker += (marker, distance) => m_events.Add("approach best " + distance + " at " + marker.transform.position.z);
		events.ApproachingLastDeathMarker += (marker, distance) => m_events.Add("approach last death " + distance);
		Scene.Load();
		// The game is disabled after it wakes, so only FlyTo moves the ship.
		game.enabled = false;
		Run(0.04f);
		return markers;
	}

	void FlyTo(float z)
	{
		m_ship.transform.position = new Vector3(0f, 0f, z);
		Run(0.04f);
	}

	[Fact]
	public void SectionEndMarkerIsAnnouncedWhenNearAndWhenPassed()
	{
		Build();
		// A 3000-long section places its end marker at 2250. Nothing is announced until the ship
		// moves near it.
		GameEventManager.Instance.EnteredSection(3000f);
		Run(0.04f);
		Assert.Empty(m_events);

		FlyTo(300f);
		Assert.Equal(new[] { "approach end at 2250" }, m_events);

		FlyTo(2000f);
		// 2000 adds nothing new. 2300 is past 2250, so "passed end" follows.
		FlyTo(2300f);
		Assert.Equal(new[] { "approach end at 2250", "passed end" }, m_events);
	}

	[Fact]
	public void RecordMarkersArePlacedOnlyInTheSectionHoldingTheirDistance()
	{
		// Both records are 4000. The first 3000-long section does not hold them. The second does,
		// and places the best marker at z = 4000 - 3000 = 1000.
		PlayerProfile.GameStatistics.SetGreatestDistance(4000);
		PlayerProfile.GameStatistics.PreviousDistance = 4000;
		Build();
		int removed = 0;
		GameEventManager.Instance.MarkersRemoved += () => removed++;

		GameEventManager.Instance.EnteredSection(3000f);
		FlyTo(500f);
		Assert.Equal(new[] { "approach end at 2250" }, m_events);

		GameEventManager.Instance.EnteredSection(3000f);
		FlyTo(500f);
		Assert.Equal(new[] { "approach end at 2250", "approach end at 2250", "approach best 4000 at 1000" }, m_events);
		// Each EnteredSection raises MarkersRemoved once. Only one best marker is left, and there
		// is no last-death marker.
		Assert.Equal(2, removed);
		Assert.Single(Object.FindObjectsOfType<BestDistanceMarker>());
		Assert.Empty(Object.FindObjectsOfType<LastDeathMarker>());
	}

	[Fact]
	public void AnotherPlayersScoreInsideTheSectionGetsItsMarker()
	{
		MelriLor.PCubed.StandInServer.Reset();
		MelriLor.PCubed.StandInServer.AddLeaderboardScore("Rival", 1500);
		OnlineTests.AddOnlineObjects(Scene);
		Build();
		Run(0.1f);

		GameEventManager.Instance.EnteredSection(3000f);
		var marker = Object.FindObjectOfType<OtherPlayerMarker>();
		Assert.Equal("Rival", marker.DisplayName);
		// 1500 lies inside the first 3000-long section, so the rival's marker stands at z = 1500.
		Assert.Equal(1500f, marker.transform.position.z);
	}

	// The start's scene: a retry replays the section's markers, and a new run places them afresh.
	[Fact]
	public void ARetryAndANewRunPlaceTheRecordMarkersAgain()
	{
		PlayerProfile.GameStatistics.SetGreatestDistance(1500);
		// A best of 1500 falls in the first section. Five hard currency is credited before the
		// retry.
		PlayerProfile.HardCurrency.Increase(5, ProfileCurrency.ChangeType.Awarded);
		var start = new global::Scene(1);
		start.Load();
		GameEventManager.Instance.ApproachingBestDistanceMarker += (marker, distance) => m_events.Add("best");
		Run(0.5f);
		SceneLoader.Press("_OnButtonClick_Play");
		Run(5f);
		Assert.Single(m_events);
		start.Game.SetState(Game.GameState.Crash);
		Run(4f);
		// Each run, the retry and the fresh run alike, adds one best-distance announcement, for
		// three in all.
		Assert.Equal(1, SceneLoader.Press("_OnButtonClick_RestartRun"));
		Run(5f);
		Assert.Equal(2, m_events.Count);

		start.Game.SetState(Game.GameState.FreshRun);
		Run(5f);
		Assert.Equal(3, m_events.Count);
	}
}
