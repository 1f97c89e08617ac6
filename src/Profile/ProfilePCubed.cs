using System.Text.Json.Serialization;
using MelriLor.PCubed;

namespace Profile
{
    /// <summary>
    /// The player's online identity: the alias chosen, the server's id for the player once logged in,
    /// and the security score flags.
    /// </summary>
    public class ProfilePCubed
    {
        public string Alias { get; set; }
        [JsonInclude]
        public long PCubedID { get; private set; }
        [JsonInclude]
        public string AuthServiceType { get; private set; }
        public int SecurityScore { get; set; }

        /// <summary>
        /// Keeps the logged-in user's id and login service; a null user changes nothing.
        /// </summary>
        public void LoggedIn(User user)
        {
            if (user == null)
            {
                return;
            }
            PCubedID = user.PCubedID;
            AuthServiceType = user.PrimaryAuthService.Type;
        }
    }
}
