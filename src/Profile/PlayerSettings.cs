/*
 * A lazily created singleton whose constructor reads the file once; later changes to the file are
 * not read again by this instance.
 */
using System.IO;
using System.Text.Json;
using UnityEngine;

namespace Profile
{
    /// <summary>
    /// Local settings of this install, read once from PlayerSettings.json under
    /// Application.persistentDataPath when present (defaults otherwise).
    /// </summary>
    public class PlayerSettings
    {
        public class Settings
        {
            public bool IgnoreRemoteConfigSettings { get; set; }
        }

        private static PlayerSettings s_instance;

        public Settings Config { get; private set; }

        public static PlayerSettings Instance
        {
            get
            {
                if (s_instance == null)
                {
                    s_instance = new PlayerSettings();
                }
                return s_instance;
            }
        }

        private PlayerSettings()
        {
            string path = Path.Combine(Application.persistentDataPath, "PlayerSettings.json");
            // A file that is present but not valid JSON throws out of the constructor, leaving
            // s_instance null so the next Instance access tries again; a file holding only null
            // leaves Config null.
            Config = File.Exists(path) ? JsonSerializer.Deserialize<Settings>(File.ReadAllText(path)) : new Settings();
        }
    }
}
