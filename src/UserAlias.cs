using System.Text;
using MelriLor.Core;
using MelriLor.PCubed;
using MelriLor.PCubed.Services;

/// <summary>
/// The player's alias: kept in the profile and sent to the server, which shows it on the leaderboard.
/// </summary>
public class UserAlias : Singleton<UserAlias>
{
	// Rich text markup and the user state separator, which an alias must not carry.
	private const string BlacklistedCharacters = "<>{}[]|\\\"";

	/// <summary>
	/// Removes blacklisted and control characters, leading spaces and repeated spaces. One trailing
	/// space stays, so that a name can still be typed word by word.
	/// </summary>
	public static string SanitiseAlias(string alias)
	{
		if (string.IsNullOrEmpty(alias))
		{
			return string.Empty;
		}
		var sanitised = new StringBuilder(alias.Length);
		foreach (char c in alias)
		{
			bool space = char.IsWhiteSpace(c);
			if (space ? sanitised.Length == 0 || sanitised[sanitised.Length - 1] == ' ' : char.IsControl(c) || BlacklistedCharacters.IndexOf(c) >= 0)
			{
				continue;
			}
			sanitised.Append(space ? ' ' : c);
		}
		return sanitised.ToString();
	}

	/// <summary>Keeps a new alias in the profile and sends it to the server.</summary>
	public void ChangeAlias(string alias)
	{
		alias = SanitiseAlias(alias).TrimEnd();
		if (alias.Length == 0 || alias == Profile.PlayerProfile.PCubed.Alias)
		{
			return;
		}
		Profile.PlayerProfile.PCubed.Alias = alias;
		Profile.PlayerProfile.Save();
		SendAliasToPCubed();
	}

	/// <summary>Sends the profile's alias for the logged-in user; without a login it goes with the next one.</summary>
	public void SendAliasToPCubed()
	{
		string alias = Profile.PlayerProfile.PCubed.Alias;
		UserService userService = CoreObjectManager.ServiceManager.GetService<UserService>();
		if (string.IsNullOrEmpty(alias) || userService.CurrentUser == null)
		{
			return;
		}
		userService.ChangeAlias(alias, (status) =>
		{
			if (status.PCubedError != PCubedErrorType.NoError)
			{
				ErrorTypes.LogError(status.PCubedError);
			}
		});
	}
}
