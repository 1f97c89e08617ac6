using System;
using System.Collections.Generic;
using MelriLor.Core;
using MelriLor.PCubed;
using MelriLor.PCubed.Services;

/// <summary>
/// The game's view of the server's current leaderboard: whether one is running and until when, its
/// scores and the player's own entry. Fetched after login and on service refreshes (at most once per
/// MinTimeBetweenLeaderboardRefreshes), and with every posted score.
/// </summary>
public class LeaderboardManager : Singleton<LeaderboardManager>
{
	private Leaderboard m_leaderboard;
	private List<LeaderboardScore> m_scores = new List<LeaderboardScore>();
	private LeaderboardScore m_playersEntry;
	private Timeout m_refreshTimeout = new Timeout(0);
	private bool m_requestPending;

	/// <summary>True while a leaderboard has been received and its announcement has not expired.</summary>
	public bool HasValidLeaderboard
	{
		get { return m_leaderboard != null && ServerTime < m_leaderboard.Expires; }
	}

	/// <summary>When the current leaderboard's announcement expires (server time, UTC).</summary>
	public DateTime AnnouncementExpiry
	{
		get { return m_leaderboard != null ? m_leaderboard.Expires : DateTime.MinValue; }
	}

	/// <summary>Every score on the current leaderboard, by rank.</summary>
	public List<LeaderboardScore> AllLeaderboardScores
	{
		get { return m_scores; }
	}

	/// <summary>The player's best score on the current leaderboard; -1 when there is none.</summary>
	public int PlayersScore
	{
		get { return m_playersEntry != null ? Utils.ToInt32(m_playersEntry.Score) : -1; }
	}

	/// <summary>The player's rank on the current leaderboard; -1 when there is none.</summary>
	public int PlayersRank
	{
		get { return m_playersEntry != null ? m_playersEntry.Rank : -1; }
	}

	private static DateTime ServerTime
	{
		get { return CoreObjectManager.ServiceManager.GetService<TimeService>().ComputedCurrentServerTime; }
	}

	private static User CurrentUser
	{
		get { return CoreObjectManager.ServiceManager.GetService<UserService>().CurrentUser; }
	}

	void OnEnable()
	{
		FRPCubedManager.PCubedLoggedInEvent += RefreshLeaderboard;
		FRPCubedManager.PCubedRefreshServicesEvent += RefreshLeaderboard;
	}

	void OnDisable()
	{
		FRPCubedManager.PCubedLoggedInEvent -= RefreshLeaderboard;
		FRPCubedManager.PCubedRefreshServicesEvent -= RefreshLeaderboard;
	}

	void Update()
	{
		if (m_leaderboard != null && !HasValidLeaderboard)
		{
			LeaderboardAnnouncementExpired();
		}
	}

	/// <summary>Asks the server for its current leaderboard, unless one was asked for too recently.</summary>
	public void RefreshLeaderboard()
	{
		if (m_requestPending || CurrentUser == null || !m_refreshTimeout.HasExpired())
		{
			return;
		}
		m_requestPending = true;
		CoreObjectManager.ServiceManager.GetService<LeaderboardService>().RequestCurrentLeaderboard(ReceivedLeaderboard);
	}

	/// <summary>Posts a run's distance to the current leaderboard; the server keeps the player's best.</summary>
	public void PostScore(int distance, string map, bool isRun)
	{
		if (!HasValidLeaderboard || CurrentUser == null)
		{
			Log.Warning("LeaderboardManager : no leaderboard to post the score " + distance + " to.");
			return;
		}
		m_requestPending = true;
		CoreObjectManager.ServiceManager.GetService<LeaderboardService>().PostScore(m_leaderboard.Name, distance, map, ReceivedLeaderboard);
	}

	/// <summary>The announcement has run out: the leaderboard is no longer valid and its scores go.</summary>
	public void LeaderboardAnnouncementExpired()
	{
		m_leaderboard = null;
		m_scores = new List<LeaderboardScore>();
		m_playersEntry = null;
		m_refreshTimeout = new Timeout(0);
	}

	private void ReceivedLeaderboard(RequestStatus status, Leaderboard leaderboard)
	{
		m_requestPending = false;
		RemoteConfigManager remoteConfig = FindObjectOfType<RemoteConfigManager>();
		m_refreshTimeout = new Timeout(remoteConfig != null && remoteConfig.Settings != null ? remoteConfig.Settings.MinTimeBetweenLeaderboardRefreshes : 0f);
		if (status.PCubedError != PCubedErrorType.NoError)
		{
			ErrorTypes.LogError(status.PCubedError);
			if (status.PCubedError == PCubedErrorType.InvalidLeaderboardName)
			{
				LeaderboardAnnouncementExpired();
			}
			return;
		}
		m_leaderboard = leaderboard;
		m_scores = leaderboard.Scores;
		User user = CurrentUser;
		m_playersEntry = user != null ? m_scores.Find((s) => s.UserID == user.PCubedID) : null;
	}
}
