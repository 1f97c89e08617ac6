// Stand-in for the maker's server client task machines (MelriLor.PCubed.Tasks): login flows.
using System;
using System.Collections.Generic;
using MelriLor.PCubed.Services;

namespace MelriLor.PCubed.Tasks
{
	/// <summary>
	/// Runs a server task once; the task is answered on the next frame, then onDone is called.
	/// </summary>
	public class ServerTaskMachine
	{
		public enum Result
		{
			None,
			Success,
			Failure,
		}

		public Result TaskResult { get; private set; }
		public IDictionary<string, object> MachineMetaData { get; private set; }

		private readonly Func<IDictionary<string, object>, bool> m_task;

		internal ServerTaskMachine(Func<IDictionary<string, object>, bool> task)
		{
			m_task = task;
		}

		public void Begin(Action<ServerTaskMachine> onDone, Dictionary<string, object> metadata)
		{
			MachineMetaData = metadata != null ? new Dictionary<string, object>(metadata) : new Dictionary<string, object>();
			CoreObjectManager.ServerConnection.Send(() =>
			{
				TaskResult = m_task(MachineMetaData) ? Result.Success : Result.Failure;
				if (onDone != null)
				{
					onDone(this);
				}
			});
		}
	}

	/// <summary>
	/// Login flows. On success the logged-in user is the current user, LoginChanged has been raised,
	/// and the machine's metadata holds it under "user".
	/// </summary>
	public static class UserLoginTaskMachineFactory
	{
		/// <summary>
		/// Logs in the user given under "user" (the one kept on this machine), or a new anonymous
		/// user when none is given.
		/// </summary>
		public static ServerTaskMachine CreateAutoLogin()
		{
			return new ServerTaskMachine((metadata) =>
			{
				User stored;
				metadata.TryGetTypedValue("user", out stored);
				return Finish(metadata, StandInServer.LogIn(stored), false);
			});
		}

		/// <summary>
		/// Signs the current user in with the service given under "service" (e.g. "facebook"),
		/// which becomes the user's primary service.
		/// </summary>
		public static ServerTaskMachine CreateSignInWith()
		{
			return new ServerTaskMachine((metadata) =>
			{
				string service;
				metadata.TryGetTypedValue("service", out service);
				User current = CoreObjectManager.ServiceManager.GetService<UserService>().CurrentUser;
				User user = StandInServer.SignInWith(service, current);
				bool modified = user != null && (current == null || current.PrimaryAuthService.Type != service);
				return Finish(metadata, user, modified);
			});
		}

		private static bool Finish(IDictionary<string, object> metadata, User user, bool modified)
		{
			if (user == null)
			{
				return false;
			}
			metadata["user"] = user;
			CoreObjectManager.ServiceManager.GetService<UserService>().SetLoggedInUser(user, modified);
			return true;
		}
	}
}
