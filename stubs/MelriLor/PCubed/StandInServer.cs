// Stand-in for the game's server (not rebuilt): an in-memory server the PCubed client talks to, with stand-in-only controls for tests.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using System.Globalization;
using MelriLor.Cloud;
using MelriLor.Core;
using MelriLor.PCubed.Services;

namespace MelriLor.PCubed
{
	/// <summary>
	/// Holds users, rewards to claim, the remote config file, the current leaderboard, each user's
	/// cloud save and inbox messages. The server is unreachable while
	/// NetworkState is Offline. Public members are stand-in-only controls.
	/// </summary>
	public static class StandInServer
	{
		private class UserRecord
		{
			public long ID;
			public string Alias;
			// The first one is the primary service.
			public readonly List<UserAuthService> Auths = new List<UserAuthService>();

			public UserAuthService Find(string type)
			{
				return Auths.Find((a) => a.Type == type);
			}

			public User ToUser()
			{
				var user = new User(Auths[0].Type, Auths[0].ID, Auths[0].Token);
				for (int i = 1; i < Auths.Count; i++)
				{
					user.AddAuthService(Auths[i].Type, Auths[i].ID, Auths[i].Token);
				}
				user.PCubedID = ID;
				user.Alias = Alias;
				user.IsAuthenticated = true;
				return user;
			}
		}

		private static readonly List<UserRecord> s_users = new List<UserRecord>();
		private static long s_lastUserID;
		private static readonly Dictionary<string, List<string>> s_rewards = new Dictionary<string, List<string>>();
		private static string s_remoteConfigFile;
		private static string s_leaderboardName;
		private static DateTime s_leaderboardExpires;
		// Each user's best score on the current leaderboard, by user ID.
		private static readonly Dictionary<long, long> s_leaderboardScores = new Dictionary<long, long>();
		private static readonly Dictionary<long, ConflictedCloudSave> s_saves = new Dictionary<long, ConflictedCloudSave>();
		// The users' unread messages, oldest first.
		private static readonly List<Message> s_messages = new List<Message>();
		private static long s_lastMessageID;
		private static string s_minimumAppVersion;

		/// <summary>
		/// JSON file of remote config resources, { "Settings": { "Key": "Value", ... } }, read on
		/// each request. Defaults to the PCUBED_REMOTE_CONFIG environment variable; none means no resources.
		/// </summary>
		public static string RemoteConfigFile
		{
			get { return s_remoteConfigFile ?? Environment.GetEnvironmentVariable("PCUBED_REMOTE_CONFIG"); }
			set { s_remoteConfigFile = value; }
		}

		/// <summary>
		/// The oldest app version (Application.version, e.g. "1.2") the server lets log in; older apps are
		/// answered OldAppVersion. Defaults to the PCUBED_MIN_APP_VERSION environment variable; none means any.
		/// </summary>
		public static string MinimumAppVersion
		{
			get { return s_minimumAppVersion ?? Environment.GetEnvironmentVariable("PCUBED_MIN_APP_VERSION"); }
			set { s_minimumAppVersion = value; }
		}

		/// <summary>Puts a message (its data as a JSON object's text) in the user's inbox; gives its ID.</summary>
		public static long AddMessage(long userID, string data)
		{
			s_messages.Add(new Message { ID = ++s_lastMessageID, UserID = userID, Data = data });
			return s_lastMessageID;
		}

		/// <summary>Puts a reward (items as JSON texts) on the server, to be claimed once under the guid.</summary>
		public static void AddReward(string guid, params string[] itemData)
		{
			s_rewards[guid] = new List<string>(itemData);
		}

		/// <summary>
		/// Answers as if a request failed with the error: the connected PCubedManager's handlers for it
		/// are called at once. False when no handler is registered.
		/// </summary>
		public static bool RaiseError(Error error)
		{
			PCubedManager manager = CoreObjectManager.ServerConnection.Manager;
			return manager && manager.HandleError(error);
		}

		/// <summary>
		/// Starts a new leaderboard with no scores, open until the given UTC time. Without one the
		/// server runs a weekly leaderboard that closes at Monday 00:00 UTC.
		/// </summary>
		public static void OpenLeaderboard(string name, DateTime expiresUtc)
		{
			s_leaderboardName = name;
			s_leaderboardExpires = expiresUtc;
			s_leaderboardScores.Clear();
		}

		/// <summary>Another player's score on the current leaderboard; gives that player's user ID.</summary>
		public static long AddLeaderboardScore(string alias, long score)
		{
			EnsureLeaderboard();
			UserRecord record = NewUser();
			record.Alias = alias;
			s_leaderboardScores[record.ID] = score;
			return record.ID;
		}

		/// <summary>A fresh server and a fresh client: no users, rewards, leaderboard, saves or pending answers.</summary>
		public static void Reset()
		{
			s_users.Clear();
			s_lastUserID = 0;
			s_rewards.Clear();
			s_remoteConfigFile = null;
			s_leaderboardName = null;
			s_leaderboardScores.Clear();
			s_saves.Clear();
			s_messages.Clear();
			s_minimumAppVersion = null;
			CoreObjectManager.Reset();
		}

		private static bool Reachable
		{
			get { return NetworkState.CurrentState != NetworkState.Status.Offline; }
		}

		private static UserRecord NewUser()
		{
			var record = new UserRecord { ID = ++s_lastUserID };
			s_users.Add(record);
			return record;
		}

		/// <summary>
		/// Null user: a new anonymous user. Otherwise the user with that primary service, if the token
		/// matches; a user this server has not seen (it keeps nothing between runs) is taken in as given.
		/// </summary>
		internal static User LogIn(User stored)
		{
			if (!Reachable)
			{
				return null;
			}
			string minimum = MinimumAppVersion;
			if (!string.IsNullOrEmpty(minimum) && new Version(UnityEngine.Application.version) < new Version(minimum))
			{
				RaiseError(Error.OldAppVersion);
				return null;
			}
			UserRecord record;
			if (stored == null)
			{
				string guid = Guid.NewGuid().ToString("N");
				record = NewUser();
				record.Auths.Add(new UserAuthService(User.AnonymousService, guid, guid));
				return record.ToUser();
			}
			UserAuthService primary = stored.PrimaryAuthService;
			record = s_users.Find((u) => u.Auths.Exists((a) => a.Type == primary.Type && a.ID == primary.ID));
			if (record == null)
			{
				record = NewUser();
				record.Alias = stored.Alias;
				foreach (UserAuthService auth in stored.AllAuthServices)
				{
					record.Auths.Add(new UserAuthService(auth.Type, auth.ID, auth.Token));
				}
			}
			else if (record.Find(primary.Type).Token != primary.Token)
			{
				return null;
			}
			return record.ToUser();
		}

		/// <summary>
		/// Adds the service (with an ID and token the service issues) to the current user, or to a new
		/// user when there is none, and makes it the primary one.
		/// </summary>
		internal static User SignInWith(string service, User current)
		{
			if (!Reachable || string.IsNullOrEmpty(service))
			{
				return null;
			}
			UserRecord record = current != null ? s_users.Find((u) => u.ID == current.PCubedID) : null;
			if (record == null)
			{
				record = NewUser();
			}
			UserAuthService auth = record.Find(service);
			if (auth == null)
			{
				auth = new UserAuthService(service, Guid.NewGuid().ToString("N"), Guid.NewGuid().ToString("N"));
			}
			else
			{
				record.Auths.Remove(auth);
			}
			record.Auths.Insert(0, auth);
			return record.ToUser();
		}

		private static UserRecord Find(User user)
		{
			return user == null ? null : s_users.Find((u) => u.ID == user.PCubedID);
		}

		internal static PCubedErrorType ChangeAlias(User user, string alias)
		{
			if (!Reachable)
			{
				return PCubedErrorType.CannotConnectTimeout;
			}
			UserRecord record = Find(user);
			if (record == null)
			{
				return PCubedErrorType.CannotConnectPCubedLogin;
			}
			record.Alias = alias;
			return PCubedErrorType.NoError;
		}

		// A closed (or never opened) leaderboard is followed by this week's.
		private static void EnsureLeaderboard()
		{
			DateTime now = DateTime.UtcNow;
			if (s_leaderboardName != null && now < s_leaderboardExpires)
			{
				return;
			}
			DateTime monday = now.Date.AddDays(-(((int)now.DayOfWeek + 6) % 7));
			OpenLeaderboard("week-" + monday.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture), monday.AddDays(7));
		}

		// The rows by rank: higher scores first, equal scores share a rank.
		private static Leaderboard Snapshot()
		{
			var rows = new List<LeaderboardScore>();
			foreach (KeyValuePair<long, long> entry in s_leaderboardScores)
			{
				UserRecord record = s_users.Find((u) => u.ID == entry.Key);
				rows.Add(new LeaderboardScore { UserID = entry.Key, Alias = record != null ? record.Alias : null, Score = entry.Value });
			}
			rows.Sort((a, b) => a.Score != b.Score ? b.Score.CompareTo(a.Score) : a.UserID.CompareTo(b.UserID));
			for (int i = 0; i < rows.Count; i++)
			{
				rows[i].Rank = i > 0 && rows[i].Score == rows[i - 1].Score ? rows[i - 1].Rank : i + 1;
			}
			return new Leaderboard { Name = s_leaderboardName, Expires = s_leaderboardExpires, Scores = rows };
		}

		internal static KeyValuePair<PCubedErrorType, Leaderboard> CurrentLeaderboard()
		{
			if (!Reachable)
			{
				return new KeyValuePair<PCubedErrorType, Leaderboard>(PCubedErrorType.CannotConnectTimeout, null);
			}
			EnsureLeaderboard();
			return new KeyValuePair<PCubedErrorType, Leaderboard>(PCubedErrorType.NoError, Snapshot());
		}

		// The map describes the run; the stand-in keeps only the score.
		internal static KeyValuePair<PCubedErrorType, Leaderboard> PostScore(User user, string leaderboardName, long score, string map)
		{
			PCubedErrorType error = PCubedErrorType.NoError;
			if (!Reachable)
			{
				error = PCubedErrorType.CannotConnectTimeout;
			}
			else if (Find(user) == null)
			{
				error = PCubedErrorType.CannotConnectPCubedLogin;
			}
			else
			{
				EnsureLeaderboard();
				if (leaderboardName != s_leaderboardName)
				{
					error = PCubedErrorType.InvalidLeaderboardName;
				}
			}
			if (error != PCubedErrorType.NoError)
			{
				return new KeyValuePair<PCubedErrorType, Leaderboard>(error, null);
			}
			long best;
			if (!s_leaderboardScores.TryGetValue(user.PCubedID, out best) || score > best)
			{
				s_leaderboardScores[user.PCubedID] = score;
			}
			return new KeyValuePair<PCubedErrorType, Leaderboard>(PCubedErrorType.NoError, Snapshot());
		}

		/// <summary>Keeps the save as the user's save on the server; false when unreachable or no such user.</summary>
		internal static bool StoreSave(User user, ConflictedCloudSave save)
		{
			if (!Reachable || Find(user) == null)
			{
				return false;
			}
			s_saves[user.PCubedID] = save;
			return true;
		}

		/// <summary>The user's save on the server, or null.</summary>
		internal static ConflictedCloudSave FetchSave(User user)
		{
			ConflictedCloudSave save;
			return Reachable && user != null && s_saves.TryGetValue(user.PCubedID, out save) ? save : null;
		}

		/// <summary>The user's unread messages; null when unreachable.</summary>
		internal static List<Message> FetchMessages(User user)
		{
			return Reachable ? s_messages.FindAll((m) => user != null && m.UserID == user.PCubedID) : null;
		}

		/// <summary>A message read is no longer sent.</summary>
		internal static void MarkMessageRead(User user, long id)
		{
			if (Reachable && user != null)
			{
				s_messages.RemoveAll((m) => m.ID == id && m.UserID == user.PCubedID);
			}
		}

		internal static PCubedErrorType ClaimReward(string guid, out Reward reward)
		{
			reward = null;
			if (!Reachable)
			{
				return PCubedErrorType.CannotConnectTimeout;
			}
			List<string> items;
			if (guid == null || !s_rewards.TryGetValue(guid, out items))
			{
				return PCubedErrorType.RewardClaimFailed;
			}
			s_rewards.Remove(guid);
			reward = new Reward(items.ConvertAll((data) => new Reward.Item(data)));
			return PCubedErrorType.NoError;
		}

		/// <summary>
		/// The resources in the config file; null (a failed request) when offline or when the given
		/// file is missing or not a JSON object.
		/// </summary>
		internal static Dictionary<string, RemoteConfigResource> FetchRemoteConfig()
		{
			if (!Reachable)
			{
				return null;
			}
			var resources = new Dictionary<string, RemoteConfigResource>();
			string path = RemoteConfigFile;
			if (string.IsNullOrEmpty(path))
			{
				return resources;
			}
			try
			{
				using (JsonDocument document = JsonDocument.Parse(File.ReadAllText(path)))
				{
					foreach (JsonProperty resource in document.RootElement.EnumerateObject())
					{
						if (resource.Value.ValueKind != JsonValueKind.Object)
						{
							continue;
						}
						var data = new Dictionary<string, string>();
						foreach (JsonProperty setting in resource.Value.EnumerateObject())
						{
							data[setting.Name] = setting.Value.ValueKind == JsonValueKind.String ? setting.Value.GetString() : setting.Value.GetRawText();
						}
						resources[resource.Name] = new RemoteConfigResource(resource.Name, data);
					}
				}
			}
			catch (Exception e) when (e is IOException || e is UnauthorizedAccessException || e is JsonException || e is InvalidOperationException)
			{
				return null;
			}
			return resources;
		}
	}
}
