// Stand-in for the maker's cloud save (MelriLor.Cloud and MelriLor.Core.CloudSaveManager): a save is a JSON copy of the
// game's files kept in persistentDataPath, held in two places that can come to differ: the cloud (a folder under
// Application.persistentDataPath) and the game's server (the logged-in user's save on the stand-in server). After each
// login the two are compared: when they disagree, ConflictFound is raised.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using MelriLor.Cloud;
using MelriLor.PCubed;
using MelriLor.PCubed.Services;
using UnityEngine;

namespace MelriLor.Cloud
{
	public enum CloudSaveDataSource
	{
		Client,
		PCubed,
		Cloud
	}

	// One copy of the save: where it is kept, when it was made, and the saved files (name → text).
	public class ConflictedCloudSave
	{
		public CloudSaveDataSource Source { get; set; }
		public DateTime SaveTime { get; set; }
		public Dictionary<string, string> Files { get; set; }
	}

	public static class CloudSaveHelper
	{
		// The save as this device holds it now.
		public static ConflictedCloudSave GenerateClientConflictInfo()
		{
			ConflictedCloudSave save = new ConflictedCloudSave();
			save.Source = CloudSaveDataSource.Client;
			save.SaveTime = DateTime.UtcNow;
			save.Files = new Dictionary<string, string>();
			foreach (string path in Directory.GetFiles(Application.persistentDataPath))
			{
				save.Files[Path.GetFileName(path)] = File.ReadAllText(path);
			}
			return save;
		}
	}
}

namespace MelriLor.Core
{
	public class CloudSaveManager : Singleton<CloudSaveManager>
	{
		bool m_initialised;

		// After a login the server's and the cloud's saves disagree: (server save, cloud save).
		public event Action<ConflictedCloudSave, ConflictedCloudSave> ConflictFound;
		// The conflict was resolved with the player's choice, whose files are now the device's.
		public event Action<CloudSaveDataSource> ConflictResolved;

		// Stand-in only: the folder that plays the cloud.
		public static string CloudFolder
		{
			get { return Path.Combine(Application.persistentDataPath, "Cloud"); }
		}

		static string CloudFile
		{
			get { return Path.Combine(CloudFolder, "save.json"); }
		}

		public void Initialise()
		{
			Directory.CreateDirectory(CloudFolder);
			m_initialised = true;
			CoreObjectManager.ServiceManager.GetService<UserService>().LoginChanged += CompareSaves;
		}

		// With the next frame's answers, the user's save on the server is compared with the cloud's.
		void CompareSaves(User user)
		{
			if (user == null || !this)
			{
				return;
			}
			CoreObjectManager.ServerConnection.Send(() =>
			{
				ConflictedCloudSave serverSave = StandInServer.FetchSave(user), cloudSave = LoadCloudSave();
				if (serverSave != null && cloudSave != null && !SameFiles(serverSave, cloudSave) && ConflictFound != null)
				{
					ConflictFound(serverSave, cloudSave);
				}
			});
		}

		static User CurrentUser
		{
			get { return CoreObjectManager.ServiceManager.GetService<UserService>().CurrentUser; }
		}

		// Before Initialise there is no cloud to save to: the save is skipped unless forced. The server
		// takes its copy with the next frame's answers, when a user is logged in.
		public void Save(bool force)
		{
			if (!m_initialised && !force)
			{
				return;
			}
			ConflictedCloudSave save = CloudSaveHelper.GenerateClientConflictInfo();
			save.Source = CloudSaveDataSource.Cloud;
			Directory.CreateDirectory(CloudFolder);
			File.WriteAllText(CloudFile, JsonSerializer.Serialize(save));
			ConflictedCloudSave serverSave = CloudSaveHelper.GenerateClientConflictInfo();
			serverSave.Source = CloudSaveDataSource.PCubed;
			User user = CurrentUser;
			CoreObjectManager.ServerConnection.Send(() => StandInServer.StoreSave(user, serverSave));
		}

		static bool SameFiles(ConflictedCloudSave a, ConflictedCloudSave b)
		{
			return a.Files.Count == b.Files.Count && a.Files.All((f) => b.Files.ContainsKey(f.Key) && b.Files[f.Key] == f.Value);
		}

		// Stand-in only: the save held by the cloud or by the server for the logged-in user, or null.
		public static ConflictedCloudSave HeldSave(CloudSaveDataSource source)
		{
			return source == CloudSaveDataSource.PCubed ? StandInServer.FetchSave(CurrentUser) : source == CloudSaveDataSource.Cloud ? LoadCloudSave() : null;
		}

		// The save held in the cloud, or null.
		static ConflictedCloudSave LoadCloudSave()
		{
			if (!File.Exists(CloudFile))
			{
				return null;
			}
			return JsonSerializer.Deserialize<ConflictedCloudSave>(File.ReadAllText(CloudFile));
		}

		// Client: the device's save replaces the cloud's and the server's. Cloud: the cloud's files replace the
		// device's at once. PCubed: the server's files replace the device's with the next frame's answers. The
		// chosen save is then kept in all three places, and ConflictResolved is raised.
		public void ResolveConflictWith(CloudSaveDataSource source)
		{
			switch (source)
			{
			case CloudSaveDataSource.Client:
				Resolved(source);
				break;
			case CloudSaveDataSource.Cloud:
				Restore(source, LoadCloudSave());
				break;
			default:
				User user = CurrentUser;
				CoreObjectManager.ServerConnection.Send(() => Restore(source, StandInServer.FetchSave(user)));
				break;
			}
		}

		void Restore(CloudSaveDataSource source, ConflictedCloudSave save)
		{
			if (save == null)
			{
				Log.Warning("Cloud save: no save held for " + source);
				return;
			}
			foreach (KeyValuePair<string, string> file in save.Files)
			{
				File.WriteAllText(Path.Combine(Application.persistentDataPath, file.Key), file.Value);
			}
			// The framework's stores read their restored files again.
			PlayerPrefs.Reload();
			Storage.KeyValueStorage.Reload();
			Resolved(source);
		}

		// The device's save, now the chosen one, is kept in the cloud and on the server too.
		void Resolved(CloudSaveDataSource source)
		{
			Save(true);
			if (ConflictResolved != null)
			{
				ConflictResolved(source);
			}
		}
	}
}
