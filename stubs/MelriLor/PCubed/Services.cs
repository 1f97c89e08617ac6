// Stand-in for the maker's server client services (MelriLor.PCubed.Services): users, server time, remote config, rewards, leaderboard scores, messages.
using System;
using System.Collections.Generic;
using System.Text;

namespace MelriLor.PCubed.Services
{
	public class UserService
	{
		public event Action<User> LoginChanged;
		public event Action<User> UserModified;

		public User CurrentUser { get; private set; }

		/// <summary>
		/// Sets the current user's alias on the server; answered on the next frame. On success the
		/// current user carries the alias.
		/// </summary>
		public AsyncPCubedOperation<RequestStatus> ChangeAlias(string alias, Action<RequestStatus> done)
		{
			var operation = new AsyncPCubedOperation<RequestStatus>();
			CoreObjectManager.ServerConnection.Send(() =>
			{
				User user = CurrentUser;
				var status = new RequestStatus(StandInServer.ChangeAlias(user, alias));
				if (status.PCubedError == PCubedErrorType.NoError)
				{
					user.Alias = alias;
				}
				operation.Complete(status);
				if (done != null)
				{
					done(status);
				}
			});
			return operation;
		}

		internal void SetLoggedInUser(User user, bool modified)
		{
			CurrentUser = user;
			if (LoginChanged != null)
			{
				LoginChanged(user);
			}
			if (modified && UserModified != null)
			{
				UserModified(user);
			}
		}
	}

	/// <summary>
	/// The stand-in server's clock is this machine's UTC clock, so there is no offset to learn.
	/// </summary>
	public class TimeService
	{
		public DateTime ComputedCurrentServerTime
		{
			get { return DateTime.UtcNow; }
		}

		public void Synchronise(bool force)
		{
		}
	}

	/// <summary>
	/// A named set of settings served by the server, each a string.
	/// </summary>
	public class RemoteConfigResource
	{
		public string Name { get; private set; }
		public Dictionary<string, string> ResourceData { get; private set; }

		public RemoteConfigResource(string name, Dictionary<string, string> data)
		{
			Name = name;
			ResourceData = data;
		}

		public override string ToString()
		{
			var text = new StringBuilder(Name).Append(" {");
			bool first = true;
			foreach (var pair in ResourceData)
			{
				text.Append(first ? " " : ", ").Append(pair.Key).Append('=').Append(pair.Value);
				first = false;
			}
			return text.Append(" }").ToString();
		}
	}

	public class RemoteConfigService
	{
		public int AppVersionForConfigs { get; set; }

		private Dictionary<string, RemoteConfigResource> m_resources = new Dictionary<string, RemoteConfigResource>();

		public IEnumerable<KeyValuePair<string, RemoteConfigResource>> Resources
		{
			get { return m_resources; }
		}

		public RemoteConfigResource GetResource(string name)
		{
			RemoteConfigResource resource;
			return name != null && m_resources.TryGetValue(name, out resource) ? resource : null;
		}

		/// <summary>
		/// Fetches the server's current resources; answered on the next frame. On failure the
		/// resources received before stay.
		/// </summary>
		public AsyncPCubedOperation<bool> RequestLatestConfig(bool force, Action<bool> done)
		{
			var operation = new AsyncPCubedOperation<bool>();
			CoreObjectManager.ServerConnection.Send(() =>
			{
				Dictionary<string, RemoteConfigResource> resources = StandInServer.FetchRemoteConfig();
				bool success = resources != null;
				if (success)
				{
					m_resources = resources;
				}
				operation.Complete(success);
				if (done != null)
				{
					done(success);
				}
			});
			return operation;
		}
	}

	public class Reward
	{
		public class Item
		{
			/// <summary>The item's content as JSON text.</summary>
			public string Data { get; private set; }

			public Item(string data)
			{
				Data = data;
			}
		}

		public List<Item> Items { get; private set; }

		public Reward(List<Item> items)
		{
			Items = items;
		}
	}

	public class RewardService
	{
		public class RewardClaimedData
		{
			public RequestStatus Status { get; private set; }
			public Reward Reward { get; private set; }

			public RewardClaimedData(RequestStatus status, Reward reward)
			{
				Status = status;
				Reward = reward;
			}
		}

		/// <summary>
		/// Claims the reward the server holds under the guid; answered on the next frame with
		/// NoError and the reward, or an error and no reward.
		/// </summary>
		public AsyncPCubedOperation<RewardClaimedData> ClaimReward(string guid, Action<RequestStatus, Reward> done)
		{
			var operation = new AsyncPCubedOperation<RewardClaimedData>();
			CoreObjectManager.ServerConnection.Send(() =>
			{
				Reward reward;
				var status = new RequestStatus(StandInServer.ClaimReward(guid, out reward));
				operation.Complete(new RewardClaimedData(status, reward));
				if (done != null)
				{
					done(status, reward);
				}
			});
			return operation;
		}
	}

	/// <summary>
	/// One row of a leaderboard: the user, the score (a distance in metres) and its rank.
	/// </summary>
	public class LeaderboardScore
	{
		public long UserID { get; set; }
		public string Alias { get; set; }
		public long Score { get; set; }
		public int Rank { get; set; }
	}

	/// <summary>
	/// A leaderboard as the server announces it: its name, when it closes, and its rows by rank.
	/// </summary>
	public class Leaderboard
	{
		public string Name { get; internal set; }
		public DateTime Expires { get; internal set; }
		public List<LeaderboardScore> Scores { get; internal set; }
	}

	public class LeaderboardService
	{
		/// <summary>
		/// Fetches the server's current leaderboard; answered on the next frame with NoError and the
		/// leaderboard, or an error and null.
		/// </summary>
		public AsyncPCubedOperation<Leaderboard> RequestCurrentLeaderboard(Action<RequestStatus, Leaderboard> done)
		{
			return Exchange(() => StandInServer.CurrentLeaderboard(), done);
		}

		/// <summary>
		/// Posts the current user's score to the named leaderboard (kept only if it beats the user's
		/// best there); answered on the next frame with the updated leaderboard.
		/// </summary>
		public AsyncPCubedOperation<Leaderboard> PostScore(string leaderboardName, long score, string map, Action<RequestStatus, Leaderboard> done)
		{
			User user = CoreObjectManager.ServiceManager.GetService<UserService>().CurrentUser;
			return Exchange(() => StandInServer.PostScore(user, leaderboardName, score, map), done);
		}

		private static AsyncPCubedOperation<Leaderboard> Exchange(Func<KeyValuePair<PCubedErrorType, Leaderboard>> serve, Action<RequestStatus, Leaderboard> done)
		{
			var operation = new AsyncPCubedOperation<Leaderboard>();
			CoreObjectManager.ServerConnection.Send(() =>
			{
				KeyValuePair<PCubedErrorType, Leaderboard> answer = serve();
				operation.Complete(answer.Value);
				if (done != null)
				{
					done(new RequestStatus(answer.Key), answer.Value);
				}
			});
			return operation;
		}
	}

	/// <summary>
	/// A message to a user from the server: its ID and its data, a JSON object's text.
	/// </summary>
	public class Message
	{
		public long ID { get; internal set; }
		public string Data { get; internal set; }
		internal long UserID;
	}

	public class MessageService
	{
		/// <summary>
		/// Fetches the current user's unread messages; answered on the next frame with NoError and the
		/// messages, or an error and null.
		/// </summary>
		public AsyncPCubedOperation<List<Message>> RequestMessages(Action<RequestStatus, List<Message>> done)
		{
			User user = CoreObjectManager.ServiceManager.GetService<UserService>().CurrentUser;
			var operation = new AsyncPCubedOperation<List<Message>>();
			CoreObjectManager.ServerConnection.Send(() =>
			{
				List<Message> messages = StandInServer.FetchMessages(user);
				operation.Complete(messages);
				done(new RequestStatus(messages != null ? PCubedErrorType.NoError : PCubedErrorType.CannotConnectTimeout), messages);
			});
			return operation;
		}

		/// <summary>Tells the server the message is read, so it is not sent again.</summary>
		public void MarkAsRead(long id)
		{
			User user = CoreObjectManager.ServiceManager.GetService<UserService>().CurrentUser;
			CoreObjectManager.ServerConnection.Send(() => StandInServer.MarkMessageRead(user, id));
		}
	}

	/// <summary>
	/// Describes a downloadable payload attached to server data (a sale's extra content).
	/// </summary>
	public class PayloadDescription
	{
	}
}
