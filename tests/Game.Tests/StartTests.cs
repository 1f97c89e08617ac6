/*
 * Loads the example's scene through the simulated player loop and plays it by pressing buttons by
 * their handler names and advancing time with Run. It then checks the game state, distance
 * tracker, section generator, popups and saved profile. The first test plays from the hangar
 * through a run to the crash and the results screen. The second goes to the perks screen, equips a
 * perk and goes back. Boost holds both arrow keys for six simulated seconds between the runs.
 */
using UnityEngine;
using Xunit;

// The start: the example's scene, as the program loads and plays it, runs a whole run.
public class StartTests : GameTest
{
	[Fact]
	public void AFreshRunFliesThroughSectionsUntilThePursuerEndsItAndTheResultsKeepTheBest()
	{
		// Set before the scene is created, so the loop already has this setting when loading
		// starts.
		PlayerLoop.ThrowExceptions = false;
		var start = new global::Scene(1);
		start.Load();
		Run(0.5f);
		Assert.Equal(Game.GameState.Hangar, start.Game.State);

		// Press returns a count, and exactly one button must answer to this handler name.
		Assert.Equal(1, SceneLoader.Press("_OnButtonClick_Play"));
		Run(3f);
		Assert.Equal(Game.GameState.Run, start.Game.State);
		// The distance is sampled here so that two more seconds of running must raise it.
		float distance = start.Tracker.DistanceTravelled;
		Run(2f);
		Assert.True(start.Tracker.DistanceTravelled > distance);
		Assert.True(start.UI.RunScreen.Perks.GetComponent<Canvas>().enabled);

		Boost();
		Run(10f);
		Boost();
		Run(15f);
		// Since Play, 3 + 2 + 6 + 10 + 6 + 15 = 42 simulated seconds have passed with two boosts,
		// and the generator must be on section 2 by now.
		Assert.Equal(2, start.Generator.CurrentSection);
		Assert.False(CinematicLetterbox.Instance.IsLetterBoxOn);
		Assert.True(start.UI.RunScreen.PursuerHUD.Alpha > 0.5f);

		// A minute with no input, and the run must end in a crash.
		Run(60f);
		Assert.Equal(Game.GameState.Crash, start.Game.State);
		Assert.IsType<RetryScreen>(start.Popups.TopPopUp);
		Run(5f);
		Assert.Equal(1, SceneLoader.Press("_OnButtonClick_TransitionToResults"));
		Run(1f);
		Assert.Equal("ResultsScreen", start.TopScreen());
		// The saved greatest distance equals this run's distance exactly, so the profile took this
		// run as the best.
		Assert.Equal(start.Tracker.DistanceTravelled, Profile.PlayerProfile.GameStatistics.GreatestDistance);
		// Experience may have rolled over into a new level, which leaves it at zero, so either
		// outcome passes.
		Assert.True(Profile.PlayerProfile.Experience.Experience > 0 || Profile.PlayerProfile.Experience.CurrentLevel > 1);
	}

	[Fact]
	public void TheGarageLeadsToThePerksScreenWhereAPickedPerkGoesIntoTheFreeSlot()
	{
		PlayerLoop.ThrowExceptions = false;
		var start = new global::Scene(1);
		start.Load();
		Run(0.5f);

		Assert.Equal(1, SceneLoader.Press("_OnButtonClick_Perks"));
		Run(0.5f);
		Assert.Equal("PerksScreen", start.TopScreen());
		// Picks the one perk item whose data is the PreCharged perk among all items on the screen.
		var preCharged = System.Array.Find(Object.FindObjectsOfType<UIPerkItem>(), item => item.Data.Type == PerkType.PreCharged);
		preCharged.GetComponent<UnityEngine.UI.Button>().Press();
		Assert.True(PerkManager.Instance.IsPerkEquipped(PerkType.PreCharged));
		// The first slot must hold that same item instance, not a copy.
		Assert.Same(preCharged, Object.FindObjectOfType<UIPerkSlotPopulator>().PerkSlots[0].PerkItem);

		Assert.Equal(1, SceneLoader.Press("_OnButtonClick_Back"));
		Run(0.5f);
		Assert.Equal("GarageScreen", start.TopScreen());
	}

	// Both sides held: the boost.
	static void Boost()
	{
		Input.SetKey(KeyCode.LeftArrow, true);
		Input.SetKey(KeyCode.RightArrow, true);
		Run(6f);
		Input.SetKey(KeyCode.LeftArrow, false);
		Input.SetKey(KeyCode.RightArrow, false);
	}
}
