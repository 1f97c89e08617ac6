// Stand-in for the maker's server client framework (MelriLor.PCubed): the manager component, errors, requests, users and helpers.
using System;
using System.Collections.Generic;
using System.Globalization;
using MelriLor.Core;
using MelriLor.PCubed.Services;
using UnityEngine;

namespace MelriLor.PCubed
{
	/// <summary>
	/// Errors the server can answer with; the integer value is the code the game shows.
	/// </summary>
	public enum Error
	{
		Unknown = 1,
		InternalError = 2,
		ServiceUnavailable = 3,
		InvalidSession = 4,
		ExpiredSession = 5,
		OldAppVersion = 6,
		HTTPUnhandled = 7,
		PCubedTimeOut = 8,
		UserBanned = 9,
		StorePurchaseInvalid = 10,
	}

	public interface IRequestErrorHandler
	{
		void AddErrorHandler(Error error, Action<Request> handler);
	}

	/// <summary>
	/// The outcome of a request, as the game's own error type.
	/// </summary>
	public class RequestStatus
	{
		public PCubedErrorType PCubedError { get; private set; }

		public RequestStatus(PCubedErrorType error)
		{
			PCubedError = error;
		}

		internal static PCubedErrorType Map(Error error)
		{
			switch (error)
			{
			case Error.UserBanned: return PCubedErrorType.UserBanned;
			case Error.PCubedTimeOut: return PCubedErrorType.CannotConnectTimeout;
			case Error.ServiceUnavailable:
			case Error.OldAppVersion:
			case Error.InvalidSession:
			case Error.ExpiredSession: return PCubedErrorType.CannotConnectPCubedLogin;
			case Error.StorePurchaseInvalid: return PCubedErrorType.VerificationFailure;
			default: return PCubedErrorType.Unknown;
			}
		}
	}

	public class Request
	{
		public RequestStatus Status { get; private set; }

		public Request(RequestStatus status)
		{
			Status = status;
		}
	}

	/// <summary>
	/// Settings of a server connection. The stand-in server is in memory, so there is nothing to set.
	/// </summary>
	[Serializable]
	public class ConnectionConfig
	{
	}

	/// <summary>
	/// The client's component: connects to the server, owns the error handlers, and delivers the
	/// server's answers each frame (requests sent in one frame are answered in the next one). Once
	/// connected it is ready while the device has a network, and announces each change.
	/// </summary>
	public class PCubedManager : MonoBehaviour, IRequestErrorHandler
	{
		public event Action<PCubedManager, bool> ReadyStateChanged;

		public bool IsReady { get; private set; }

		private readonly Dictionary<Error, Action<Request>> m_errorHandlers = new Dictionary<Error, Action<Request>>();
		private bool m_connected;

		public void Connect(ConnectionConfig config)
		{
			CoreObjectManager.ServerConnection.Manager = this;
			m_connected = true;
			FollowNetwork();
		}

		private void FollowNetwork()
		{
			if (m_connected && IsReady != NetworkState.IsOnline)
			{
				IsReady = !IsReady;
				if (ReadyStateChanged != null)
				{
					ReadyStateChanged(this, IsReady);
				}
			}
		}

		public void AddErrorHandler(Error error, Action<Request> handler)
		{
			Action<Request> existing;
			m_errorHandlers.TryGetValue(error, out existing);
			m_errorHandlers[error] = existing + handler;
		}

		// A session the server no longer knows ends the client's session; an app older than the server
		// accepts gets the upgrade prompt first.
		internal bool HandleError(Error error)
		{
			if (error == Error.InvalidSession || error == Error.ExpiredSession)
			{
				CoreObjectManager.ServiceManager.GetService<UserService>().SetLoggedInUser(null, false);
			}
			if (error == Error.OldAppVersion)
			{
				ShowUpgradePrompt();
			}
			Action<Request> handler;
			if (!m_errorHandlers.TryGetValue(error, out handler) || handler == null)
			{
				return false;
			}
			handler(new Request(new RequestStatus(RequestStatus.Map(error))));
			return true;
		}

		// The device's dialog with the scene's handler's texts (stand-in: logged); its one button opens the
		// handler's URL.
		private static void ShowUpgradePrompt()
		{
			AppIntegration.ForceUpgradeHandler handler = FindObjectOfType<AppIntegration.ForceUpgradeHandler>();
			if (handler != null)
			{
				Debug.Log("Upgrade prompt: " + handler.Title + " - " + handler.Body + " [" + handler.Button + "] opens " + handler.URL);
				Application.OpenURL(handler.URL);
			}
		}

		private void Update()
		{
			FollowNetwork();
			CoreObjectManager.ServerConnection.DeliverResponses();
		}
	}

	/// <summary>
	/// The client's link to the server: requests wait here until the next frame's delivery.
	/// </summary>
	public class ServerConnection
	{
		public string LanguageAcceptHeader { get; private set; }

		internal PCubedManager Manager;

		private readonly List<Action> m_pending = new List<Action>();

		public void SetLanguageAcceptHeader(string header)
		{
			LanguageAcceptHeader = header;
		}

		// The exchange runs (server work and the caller's callback) when the answers are delivered.
		internal void Send(Action exchange)
		{
			m_pending.Add(exchange);
		}

		internal void DeliverResponses()
		{
			if (m_pending.Count == 0)
			{
				return;
			}
			Action[] batch = m_pending.ToArray();
			m_pending.Clear();
			foreach (Action exchange in batch)
			{
				exchange();
			}
		}
	}

	public class ServiceManager
	{
		private readonly Dictionary<Type, object> m_services = new Dictionary<Type, object>();

		public T GetService<T>() where T : class, new()
		{
			object service;
			if (!m_services.TryGetValue(typeof(T), out service))
			{
				service = new T();
				m_services[typeof(T)] = service;
			}
			return (T)service;
		}
	}

	public static class CoreObjectManager
	{
		public static ServiceManager ServiceManager { get; private set; } = new ServiceManager();
		public static ServerConnection ServerConnection { get; private set; } = new ServerConnection();

		internal static void Reset()
		{
			ServiceManager = new ServiceManager();
			ServerConnection = new ServerConnection();
		}
	}

	/// <summary>
	/// A pending answer from the server.
	/// </summary>
	public class AsyncPCubedOperation<T>
	{
		public bool IsDone { get; private set; }
		public T Result { get; private set; }

		internal void Complete(T result)
		{
			Result = result;
			IsDone = true;
		}
	}

	public class UserAuthService
	{
		public string Type { get; internal set; }
		public string ID { get; internal set; }
		public string Token { get; internal set; }

		public UserAuthService(string type, string id, string token)
		{
			Type = type;
			ID = id;
			Token = token;
		}
	}

	/// <summary>
	/// A user as the client knows it. "guid" is the anonymous service, whose ID and token are the same guid.
	/// </summary>
	public class User
	{
		public const string AnonymousService = "guid";

		public long PCubedID { get; internal set; }
		public string Alias { get; set; }
		/// <summary>True once the server has accepted this user in a login.</summary>
		public bool IsAuthenticated { get; internal set; }
		public UserAuthService PrimaryAuthService { get; private set; }
		public List<UserAuthService> AllAuthServices { get; private set; }

		public bool IsAnonymous
		{
			get { return PrimaryAuthService.Type == AnonymousService; }
		}

		public User(string type, string id, string token)
		{
			PrimaryAuthService = new UserAuthService(type, id, token);
			AllAuthServices = new List<UserAuthService> { PrimaryAuthService };
		}

		public void AddAuthService(string type, string id, string token)
		{
			UserAuthService existing = AllAuthServices.Find((a) => a.Type == type);
			if (existing != null)
			{
				existing.ID = id;
				existing.Token = token;
			}
			else
			{
				AllAuthServices.Add(new UserAuthService(type, id, token));
			}
		}
	}

	public static class Helpers
	{
		public static DateTime EpochTimeStamp
		{
			get { return new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc); }
		}

		/// <summary>Seconds since the Unix epoch to a UTC time.</summary>
		public static DateTime EpochTimeToUTCTime(long epochSeconds)
		{
			return EpochTimeStamp.AddSeconds(epochSeconds);
		}

		public static bool TryGetTypedValue<T>(this IDictionary<string, object> data, string key, out T value)
		{
			object raw;
			if (data != null && key != null && data.TryGetValue(key, out raw) && raw is T)
			{
				value = (T)raw;
				return true;
			}
			value = default(T);
			return false;
		}

		public static bool TryGetTypedValue<T>(this IDictionary<string, object> data, string key, T defaultValue, out T value)
		{
			if (TryGetTypedValue(data, key, out value))
			{
				return true;
			}
			value = defaultValue;
			return false;
		}

		/// <summary>
		/// Reads any numeric value (JSON gives long or double) as T; false and the default when it is
		/// missing, not a number or out of T's range.
		/// </summary>
		public static bool TryGetNumericValue<T>(this IDictionary<string, object> data, string key, T defaultValue, out T value) where T : struct, IConvertible
		{
			value = defaultValue;
			object raw;
			if (data == null || key == null || !data.TryGetValue(key, out raw) || !IsNumber(raw))
			{
				return false;
			}
			try
			{
				value = (T)Convert.ChangeType(raw, typeof(T), CultureInfo.InvariantCulture);
				return true;
			}
			catch (OverflowException)
			{
				value = defaultValue;
				return false;
			}
		}

		private static bool IsNumber(object raw)
		{
			return raw is sbyte || raw is byte || raw is short || raw is ushort || raw is int || raw is uint
				|| raw is long || raw is ulong || raw is float || raw is double || raw is decimal;
		}
	}
}
