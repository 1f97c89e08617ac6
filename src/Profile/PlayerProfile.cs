/*
 * Every public accessor reads through Data, which loads the file lazily and reloads it whenever
 * Application.persistentDataPath differs from the folder it was last loaded from. The accessors
 * hand out the live objects inside one ProfileData, so callers change values in place and nothing
 * reaches disk until Save serializes the whole object over the file.
 */
using System.IO;
using System.Text.Json;
using UnityEngine;

namespace Profile
{
    /// <summary>
    /// The player's profile: settings, statistics, currencies, experience and online details. It is
    /// kept as one JSON file under Application.persistentDataPath, read on first use (and again when
    /// that folder changes) and written by Save.
    /// </summary>
    public static class PlayerProfile
    {
        private const string FileName = "Profile.json";

        /// <summary>
        /// s_data and s_loadedFrom are set together by Load; a reference taken from an accessor
        /// before a reload keeps pointing at the replaced object.
        /// </summary>
        private static ProfileData s_data;
        private static string s_loadedFrom;

        public static GameSettings GameSettings { get { return Data.GameSettings; } }
        public static ProfileGameStatistics GameStatistics { get { return Data.GameStatistics; } }
        public static ProfileCurrency SoftCurrency { get { return Data.SoftCurrency; } }
        public static ProfileCurrency HardCurrency { get { return Data.HardCurrency; } }
        public static ProfileCurrency Tokens { get { return Data.Tokens; } }
        /// <summary>The ships and skins owned and worn, as ShipManager.ConvertToJSON writes them.</summary>
        public static string ShipData { get { return Data.ShipData; } set { Data.ShipData = value; } }
        public static ProfileExperience Experience { get { return Data.Experience; } }
        public static PowerUpProgress PowerUpProgress { get { return Data.PowerUpProgress; } }
        public static PerkProgress PerkProgress { get { return Data.PerkProgress; } }
        public static ProfilePCubed PCubed { get { return Data.PCubed; } }
        public static ProfileNUF NUF { get { return Data.NUF; } }

        private static string FilePath
        {
            get { return Path.Combine(Application.persistentDataPath, FileName); }
        }

        private static ProfileData Data
        {
            get
            {
                if (s_data == null || s_loadedFrom != Application.persistentDataPath)
                {
                    Load();
                }
                return s_data;
            }
        }

        public static void Save()
        {
            // Reading Data here can itself trigger Load, so a Save before any other read writes
            // the freshly loaded (or new) profile back unchanged; the file is replaced whole,
            // indented.
            File.WriteAllText(FilePath, JsonSerializer.Serialize(Data, new JsonSerializerOptions { WriteIndented = true }));
        }

        /// <summary>Reads the file again: on first use, when the folder changes, and when another save replaced it.</summary>
        public static void Load()
        {
            s_loadedFrom = Application.persistentDataPath;
            // Cleared first so that a missing file or a failed read falls through to the new
            // profile below instead of keeping the old one.
            s_data = null;
            if (File.Exists(FilePath))
            {
                try
                {
                    // Only a JsonException is caught; an I/O error while reading the file
                    // propagates to the caller of Load.
                    s_data = JsonSerializer.Deserialize<ProfileData>(File.ReadAllText(FilePath));
                }
                catch (JsonException e)
                {
                    Debug.LogError("Profile could not be read, starting a new one: " + e.Message);
                }
            }
            // A file holding just the JSON literal null also deserializes to null, so it gets a
            // new profile too.
            if (s_data == null)
            {
                s_data = new ProfileData();
            }
        }

        /// <summary>
        /// The JSON shape of the file, one key per property; the initializers give defaults, so a
        /// key absent from the file leaves a new empty object rather than null.
        /// </summary>
        private class ProfileData
        {
            public GameSettings GameSettings { get; set; } = new GameSettings();
            public ProfileGameStatistics GameStatistics { get; set; } = new ProfileGameStatistics();
            public ProfileCurrency SoftCurrency { get; set; } = new ProfileCurrency();
            public ProfileCurrency HardCurrency { get; set; } = new ProfileCurrency();
            public ProfileCurrency Tokens { get; set; } = new ProfileCurrency();
            public string ShipData { get; set; }
            public ProfileExperience Experience { get; set; } = new ProfileExperience();
            public PowerUpProgress PowerUpProgress { get; set; } = new PowerUpProgress();
            public PerkProgress PerkProgress { get; set; } = new PerkProgress();
            public ProfilePCubed PCubed { get; set; } = new ProfilePCubed();
            public ProfileNUF NUF { get; set; } = new ProfileNUF();
        }
    }
}
