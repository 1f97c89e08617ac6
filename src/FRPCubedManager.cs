/*
 * Drives the player's PCubed session: Start loads any saved user, hooks error, login, push and
 * cloud-save handlers, then connects with the production config. When PCubedManager becomes ready,
 * DoAutoLogin starts a login task machine (with the stored user if one was loaded), and
 * OnLoginTaskComplete routes the outcome to the success or failure path, which update LoggedIn,
 * the profile and the static events. m_currentMachine is the shared guard that allows only one
 * login task at a time; it is cleared on completion and on session errors. Each user change is
 * written back to KeyValueStorage under "PCubedUser", so the next Start can log in as the same
 * user.
 */
using System;
using System.Collections.Generic;
using MelriLor.PCubed;
using MelriLor.PCubed.Tasks;
using MelriLor.PCubed.Services;
using MelriLor.Core;
using MelriLor.Core.Storage;
using MelriLor.Notifications;
using MelriLor.Analytics;
using UnityEngine;
using PCubed = MelriLor.PCubed;

/// <summary>
/// Top-level controller for all MelriLor PCubed code.
/// </summary>
[RequireComponent(typeof(PCubedManager))]
public class FRPCubedManager : Singleton<FRPCubedManager> 
{
    /// <summary>
    /// Only the production config is passed to Connect in Start.
    /// </summary>
    [SerializeField]
    private ConnectionConfig m_testServerConnectionConfig;

    [SerializeField]
    private ConnectionConfig m_prodServerConnectionConfig;

	/// <summary>
	/// Static events, so listeners can subscribe without the instance existing; each raise site
	/// checks for null first because no subscriber may be attached.
	/// </summary>
	public static event Action PCubedLoggedInEvent;
	public static event Action PCubedLoginFailedEvent;
	public static event Action RegisteredForPushNotificationsEvent;
    public static event Action PCubedRefreshServicesEvent;

	/// <summary>
	/// Set true by both login paths when a user exists and false when the connection is lost or the
	/// login changes to no user.
	/// </summary>
	public bool LoggedIn { get; private set; }
	public bool LoggedInWithFacebook 
	{
		get
		{
			var us = CoreObjectManager.ServiceManager.GetService<PCubed.Services.UserService>();
			var user = us.CurrentUser;
			// True only for an authenticated current user whose primary auth service type is
			// "facebook".
			return user != null && user.IsAuthenticated && user.PrimaryAuthService.Type == "facebook";
		}
	}
    public bool UserBanned { get; private set; }
	public bool UserIsAuthenticated
	{
		get
		{
			var us = CoreObjectManager.ServiceManager.GetService<PCubed.Services.UserService>();
			var user = us.CurrentUser;
			return user != null && user.IsAuthenticated && !user.IsAnonymous; 	
		}
	}
	public bool RegisteredForPushNotifications { get; private set; }
    
    private PCubedManager m_pCubed;
    /// <summary>
    /// Non-null while a login task runs; SignInWithFacebook, DoAutoLogin and the Update-triggered
    /// Facebook login all refuse to start while it is set.
    /// </summary>
    private ServerTaskMachine m_currentMachine;
    /// <summary>
    /// Loaded from storage in Start, then replaced by the service's current user on each successful
    /// login; DoAutoLogin passes it to the task machine as "user".
    /// </summary>
    private User m_storedUser;
    
    /// <summary>
    /// Set to 30 seconds in Start and cleared either when it expires in Update or on any
    /// ready-state change.
    /// </summary>
    private Timeout m_waitForReadyTimeout;
    
    /// <summary>
    /// Blocks repeat RegisterDevice calls until the success or failure callback resets it.
    /// </summary>
    private bool m_awaitingPushRegistrationResult;
    
    public void Start()
    {
		UserBanned = false;

        // Initialise some instance state.
        this.m_waitForReadyTimeout = new Timeout(30.0f);

        // Load the stored user.
        LoadUserFromStorage();

        // Fish out the PCubed manager and setup state listeners.
        this.m_pCubed = this.GetComponent<PCubedManager>();
        // The stored user is loaded before this and before Connect, so a ready change that calls
        // DoAutoLogin already sees m_storedUser.
        this.m_pCubed.ReadyStateChanged += OnPCubedReadyStateChanged;

        // Hook up PCubed error handlers.
        IRequestErrorHandler errorHandler = this.m_pCubed;
        // Session-level failures drop the current login machine and retry DoAutoLogin, which only
        // starts when PCubed is ready and LoggedIn is false.
        errorHandler.AddErrorHandler(PCubed.Error.ServiceUnavailable, OnBadSession);
		errorHandler.AddErrorHandler(PCubed.Error.Unknown, OnBadSession);
		errorHandler.AddErrorHandler(PCubed.Error.InternalError, OnBadSession);
        errorHandler.AddErrorHandler(PCubed.Error.InvalidSession, OnBadSession);
        errorHandler.AddErrorHandler(PCubed.Error.ExpiredSession, OnBadSession);
        // Old-version and unhandled HTTP errors only show an error popup for the request's PCubed
        // error.
        errorHandler.AddErrorHandler(PCubed.Error.OldAppVersion, OnPCubedError);
		errorHandler.AddErrorHandler(PCubed.Error.HTTPUnhandled, OnPCubedError);
        errorHandler.AddErrorHandler(PCubed.Error.PCubedTimeOut, OnPCubedTimeOut);
		// A ban sets UserBanned and shows the same error popup; nothing here ever clears the flag,
		// apart from the reset at the top of Start.
		errorHandler.AddErrorHandler(PCubed.Error.UserBanned, OnUserBanned);

		// Register for login events.
        var userService = CoreObjectManager.ServiceManager.GetService<PCubed.Services.UserService>();
        // LoginChanged only feeds analytics and clears LoggedIn on a null user; UserModified saves
        // the user to storage.
        userService.LoginChanged += OnPCubedLoginChanged;
		userService.UserModified += OnPCubedUserModified;

		// Register for push notifications
		PushNotifications.Instance.DeviceRegistered += OnRegisteredForPushNotifications;
		PushNotifications.Instance.DeviceRegistrationError += OnRegistrationForPushNotificationsFailed;

        // All handlers are attached before connecting, so events raised by the connection reach
        // them.
        this.m_pCubed.Connect(this.m_prodServerConnectionConfig);

        // Request Content-Language from PCubed according to what device language is set to.
        CoreObjectManager.ServerConnection.SetLanguageAcceptHeader(PCubed.AppIntegration.SystemLanguageHeaderMappings.GetHeaderStringFromSystemLanguage(Application.systemLanguage));
            
        // Initialise runs before the conflict handlers are attached.
        Singleton<CloudSaveManager>.Instance.Initialise();
        Singleton<CloudSaveManager>.Instance.ConflictFound += OnCloudSaveConflict;
        Singleton<CloudSaveManager>.Instance.ConflictResolved += OnCloudSaveConflictResolved;
    }

    /// <summary>
    /// The player chooses which save to keep in the conflict popup, which closes once it is resolved.
    /// </summary>
    private void OnCloudSaveConflict(MelriLor.Cloud.ConflictedCloudSave pcubedSave, MelriLor.Cloud.ConflictedCloudSave cloudSave)
    {
        PopupManager.Instance.GetPopup<UICloudConflictPopup>().UpdateInfo(pcubedSave, cloudSave);
        PopupManager.Instance.OpenPopup<UICloudConflictPopup>();
    }

    /// <summary>
    /// Another save's files replaced the device's: the game reads them again, as a start on them would.
    /// </summary>
    private void OnCloudSaveConflictResolved(MelriLor.Cloud.CloudSaveDataSource source)
    {
        PopupManager.Instance.ClosePopup<UICloudConflictPopup>(null);
        // A conflict kept on the client leaves the loaded data as it is; any other source reloads
        // the profile and each manager that reads from it.
        if (source != MelriLor.Cloud.CloudSaveDataSource.Client)
        {
            Profile.PlayerProfile.Load();
            Singleton<ShipManager>.Instance.LoadFromProfile();
            Singleton<PerkManager>.Instance.LoadProgress();
            PowerUpDatabase.Instance.LoadProgress();
            Singleton<DailyMissionManager>.Instance.LoadTodaysMissionSet();
        }
    }

	/// <summary>
	/// Repeat calls while a result is pending are ignored; a completed attempt, success or failure,
	/// allows another call.
	/// </summary>
	public void RegisterForPushNotifications()
	{
		if (!m_awaitingPushRegistrationResult) 
		{
			m_awaitingPushRegistrationResult = true;
			PushNotifications.Instance.RegisterDevice();
		}
	}

    /// <summary>
    /// Signs in with Facebook using just the FB id.
    /// Note that you need to have a token already;
    /// If you don't, use a TaskMachine.
    /// </summary>
    public void SignInWithFacebook()
    {
        // A running login (auto or Facebook) makes this call a no-op rather than queuing it.
        if (this.m_currentMachine != null)
        {
            return;
        }

        this.m_currentMachine = UserLoginTaskMachineFactory.CreateSignInWith();
        this.m_currentMachine.Begin(OnLoginTaskComplete, 
            new Dictionary<string, object>()
            {
				{ "service", "facebook" },
            });
    }

    /// <summary>
    /// Loads the user from the KeyValueStoage singleton.
    /// </summary>
    public void LoadUserFromStorage()
    {
        DictionaryValue data;
        // The three casts assume the entry was written by SaveUserToStorage with Type, ID and
        // Token present.
        if (KeyValueStorage.TryGetKeyValue("PCubedUser", out data))
        {
            this.m_storedUser = new User(
                (string)data["Type"],
                (string)data["ID"],
                (string)data["Token"]);
            string anonToken;
            // For a non-anonymous user, a saved anonymous token is re-attached as a "guid" auth
            // service, mirroring what SaveUserToStorage writes.
            if (!this.m_storedUser.IsAnonymous && data.TryGetValue("AnonToken", out anonToken))
            {
                this.m_storedUser.AddAuthService("guid", anonToken, anonToken);
            }
            LogUserInfo(this.m_storedUser);
        }
    }

    /// <summary>
    /// Stores a user to the KeyValueStorage singleton.
    /// </summary>
    /// <param name="user">The user to store.</param>
    public void SaveUserToStorage(User user)
    {
        // A null user writes nothing, so the previously stored entry stays.
        if (user != null)
        {
            var userData = new Dictionary<string, Value>(3);
            userData["Type"] = user.PrimaryAuthService.Type;
            userData["Token"] = user.PrimaryAuthService.Token;
            userData["ID"] = user.PrimaryAuthService.ID;
            if (!user.IsAnonymous)
            {
                // Only the first "guid" auth service is kept, and only when the primary service is
                // not anonymous.
                var anonAuth = user.AllAuthServices.Find((uas) => uas.Type == "guid");
                if (anonAuth != null)
                {
                    userData["AnonToken"] = anonAuth.Token;
                }
            }

            // Replaces the whole "PCubedUser" entry each time, so a user without a guid service
            // also drops any old AnonToken.
            KeyValueStorage.SetDictionary("PCubedUser", userData);
        }
    }

    public void Update()
    {
        // Expiry only clears the timeout; nothing else here reacts to it.
        if (this.m_waitForReadyTimeout != null && this.m_waitForReadyTimeout.HasExpired())
        {
            this.m_waitForReadyTimeout = null;
        }

        // Each service throttles its own refreshes (see RemoteConfigManager.ShouldRefreshConfigs).
        if (LoggedIn && PCubedRefreshServicesEvent != null)
        {
            // Raised every frame while logged in, so each subscriber must limit how often it
            // actually refreshes.
            PCubedRefreshServicesEvent();
        }

        // A Facebook login asked for by an upsell (saved, so it also outlives a restart) starts once
        // the player is logged in and no other login runs.
        if (LoggedIn && this.m_currentMachine == null && Profile.PlayerProfile.GameSettings.LaunchFacebookLogin)
        {
            // The flag is cleared before signing in, so the request runs once even if the sign-in
            // fails.
            Profile.PlayerProfile.GameSettings.LaunchFacebookLogin = false;
            SignInWithFacebook();
        }
    }

    private void OnPCubedReadyStateChanged(PCubedManager manager, bool isReady)
    {
        // Any ready-state change ends the wait for readiness.
        this.m_waitForReadyTimeout = null;

        if (isReady)
        {
            this.DoAutoLogin();
        }
        else
        {
            // Logs "6002: " plus the translated lost-connection text and marks the session as
            // logged out.
            ErrorTypes.LogError(PCubedErrorType.LostPCubedConnection);
            LoggedIn = false;
        }
    }

    private void OnBadSession(PCubed.Request r)
    {
        // Drops the machine reference even if a login task is still running, so DoAutoLogin can
        // start a fresh one.
        this.m_currentMachine = null;
        DoAutoLogin();
    }

    private void OnPCubedError(PCubed.Request r)
    {
		PopupManager.Instance.ShowError(r.Status.PCubedError);
    }

	private void OnUserBanned(PCubed.Request r)
	{
		UserBanned = true;
		PopupManager.Instance.ShowError(r.Status.PCubedError);
	}

    private void OnPCubedTimeOut(PCubed.Request r)
    {
    }
    private void OnPCubedLoginChanged(PCubed.User user)
    {
		// A null user only clears LoggedIn; setting it true is left to the login-completion paths.
		if ( user == null ) 
		{
			LoggedIn = false;
		}
		
		AnalyticEvent analyticEvent = Analytics.UserInfoEvent();
		if ( user != null )
		{
			analyticEvent.AddString("PCubed ID", user.PCubedID.ToString());
			
			var userPrimaryService = user.PrimaryAuthService;
			if ( userPrimaryService != null )
			{
				analyticEvent.AddString("PCubed Auth ID", userPrimaryService.ID);
				analyticEvent.AddString("PCubed Auth Service", userPrimaryService.Type);
			}
		}
		analyticEvent.Send();
    }

	private void OnPCubedUserModified(PCubed.User user)
	{
		SaveUserToStorage(user);
	}

	/// <summary>
	/// Main login logic. 
	/// Checks to see if there is a stored user and tries to log in.
	/// If not, tries the auto login.
	/// </summary>
	private void DoAutoLogin()
	{
		// Needs no running machine, a ready connection and not being logged in; otherwise the call
		// does nothing.
		if (this.m_currentMachine == null && this.m_pCubed.IsReady && !LoggedIn)
		{
			this.m_currentMachine = UserLoginTaskMachineFactory.CreateAutoLogin();
			// Without a stored user the auto-login machine gets no metadata; otherwise the stored
			// user is passed under "user".
			if (m_storedUser == null)
			{
				this.m_currentMachine.Begin(OnLoginTaskComplete, null);
			}
			else
			{
				this.m_currentMachine.Begin(OnLoginTaskComplete, new Dictionary<string, object>
					{
						{"user", this.m_storedUser}
					});
			}
		}
	}

	private void OnLoginTaskComplete(ServerTaskMachine machine)
	{
		// Cleared first so the success and failure paths, and their event listeners, can start
		// another login.
		this.m_currentMachine = null;
		// Inbox messages are cleared after every login attempt, successful or not.
		Singleton<InboxManager>.Instance.ClearMessages();

		if (machine.TaskResult == ServerTaskMachine.Result.Success)
		{
			User user;
			// A success without a "user" entry only logs a warning: neither follow-up path runs
			// and LoggedIn keeps its previous value.
			if (PCubed.Helpers.TryGetTypedValue(machine.MachineMetaData, "user", out user))
			{
                SaveUserToStorage(user);
				OnUserLoginSucceeded();
			}
			else
			{
				Log.Warning("Could not find user information from successful login.");   
			}
		}
		else
		{
			OnUserLoginFailed();
		}
	}

	public void OnUserLoginSucceeded()
	{
		LoggedIn = true;
		// The stored user becomes the service's current user, not the one read from the machine
		// metadata, and takes its alias from the profile.
		m_storedUser = CoreObjectManager.ServiceManager.GetService<PCubed.Services.UserService>().CurrentUser;
		if ( m_storedUser != null )
		{
			LogUserInfo(m_storedUser);
			m_storedUser.Alias = Profile.PlayerProfile.PCubed.Alias;
		}

		// A Facebook login marks the upsell as seen and used.
		if (LoggedInWithFacebook) 
		{
			Profile.PlayerProfile.GameSettings.FacebookUpsellSeen = true;
			Profile.PlayerProfile.GameSettings.FacebookUpsellUsed = true;
		}

		Profile.PlayerProfile.PCubed.LoggedIn(m_storedUser);
		
		UserAlias.Instance.SendAliasToPCubed();
		SecurityScore.Instance.UpdateSecurityScore();

		var ts = CoreObjectManager.ServiceManager.GetService<TimeService>();
		ts.Synchronise(false);

		// The profile is saved after the PCubed state, alias and security score are updated and
		// before listeners hear of the login.
		Profile.PlayerProfile.Save();

		if ( PCubedLoggedInEvent != null )
		{
			PCubedLoggedInEvent();
		}
	}

	private void OnUserLoginFailed()
	{
		// If the service still holds a user after a failed task, the game counts as logged in
		// anyway; only with no user does LoggedIn become false.
		PCubed.User user = CoreObjectManager.ServiceManager.GetService<PCubed.Services.UserService>().CurrentUser;
		if ( user != null ) 
		{
			LoggedIn = true;
			LogUserInfo(user);
		}
		else
		{
			LoggedIn = false;
		}

		// Time is synchronised on failure as well as on success.
		var ts = CoreObjectManager.ServiceManager.GetService<TimeService>();
		ts.Synchronise(false);

		if ( PCubedLoginFailedEvent != null )
		{
			PCubedLoginFailedEvent();
		}
	}

	private void OnRegisteredForPushNotifications(string pushToken)
	{
		RegisteredForPushNotifications = true;
		m_awaitingPushRegistrationResult = false;

		if (RegisteredForPushNotificationsEvent != null) 
		{
			RegisteredForPushNotificationsEvent ();
		}
	}

	private void OnRegistrationForPushNotificationsFailed(string error)
	{
		Log.Warning("Failed to register device for push notifications - error: " + error);
		// Failure clears both flags, so RegisterForPushNotifications can try again.
		RegisteredForPushNotifications = false;
		m_awaitingPushRegistrationResult = false;
	}

	private void LogUserInfo(User user)
	{
		// Null users are skipped; a non-null user is assumed to have a primary auth service.
		if ( user == null ) return;

		string userInfo = string.Format("PCubed | LoggedIn as - Alias:{0}, PrimAuthType:{1}, IsAnon:{2}, IsAuth:{3}, PCubedID: {4}", 
            user.Alias, user.PrimaryAuthService.Type, user.IsAnonymous.ToString(), user.IsAuthenticated.ToString(), user.PCubedID.ToString());

		Log.Debug(userInfo);
	}
}
