using MelriLor.PCubed.Services;
using MelriLor.Core;

[UnityEngine.RequireComponent(typeof(FRPCubedManager))]
public class OnlineState : MelriLor.Core.Singleton<OnlineState>
{

    /// <summary>
    /// Pressing F5 expires the leaderboard announcement on demand.
    /// </summary>
    void Update()
    {
        if (UnityEngine.Input.GetKeyDown(UnityEngine.KeyCode.F5))
        {
            MelriLor.Core.Singleton<LeaderboardManager>.Instance.LeaderboardAnnouncementExpired();
        }
    }

    /// <summary>
    /// Checks the PCubed info is the game is online and has a valid leaderboard and announcement.
    /// </summary>
    /// <returns>If game is online.</returns>
    public bool IsGameOnline()
    {
        // Needs a login, network connectivity and a valid leaderboard as well.
        return Singleton<FRPCubedManager>.Instance.LoggedIn &&
               NetworkState.CurrentState == NetworkState.Status.Online &&
               Singleton<LeaderboardManager>.Instance.HasValidLeaderboard;
    }

    /// <summary>
    /// Checks if the game is connected to PCubed and has an instance to a PCubed User.
    /// </summary>
    /// <returns>If game is online.</returns>
    public bool IsPCubedOnline()
    {
        // Like IsGameOnline, but the leaderboard is not required.
        return Singleton<FRPCubedManager>.Instance.LoggedIn &&
               NetworkState.CurrentState == NetworkState.Status.Online;
    }

    /// <summary>
    /// Shows a popup message stating that the game cannot be played offline.
    /// </summary>
    public void ShowOfflineErrorMessage()
    {
        Singleton<PopupManager>.Instance.ShowError(PCubedErrorType.OnlineRequired);
    }
}
