using System.IO;
using MelriLor.PCubed;
using RemoteConfig;
using UnityEngine;
using Xunit;

// The settings served after login overwrite the defaults, unless the player's settings ignore them;
// then the refresh intervals after a failed and after a successful fetch.
public class RemoteConfigTests : GameTest
{
	readonly string m_served;
	readonly FRRemoteConfigSettings m_settings = ScriptableObject.CreateInstance<FRRemoteConfigSettings>();

	public RemoteConfigTests()
	{
		m_served = Path.Combine(Application.persistentDataPath, "served-config.json");
		StandInServer.Reset();
		StandInServer.RemoteConfigFile = m_served;
		var manager = OnlineTests.AddOnlineObjects(Scene).gameObject.AddComponent<RemoteConfigManager>();
		SceneLoader.Set(manager, "m_defaultSettings", m_settings);
	}

	void Serve(string settings)
	{
		Directory.CreateDirectory(Application.persistentDataPath);
		File.WriteAllText(m_served, "{ \"Settings\": { " + settings + " } }");
	}

	[Theory]
	[InlineData(false, 25)]
	[InlineData(true, 10)]
	public void AServedSettingOverwritesTheDefaultUnlessIgnored(bool ignored, int videoReward)
	{
		Serve("\"VideoAdRewardValue\": \"25\"");
		Profile.PlayerSettings.Instance.Config.IgnoreRemoteConfigSettings = ignored;
		try
		{
			Scene.Load();
			Run(0.1f);
		}
		finally
		{
			Profile.PlayerSettings.Instance.Config.IgnoreRemoteConfigSettings = false;
		}

		Assert.Equal(videoReward, RemoteConfigManager.Instance.Settings.VideoAdRewardValue);
		Assert.Equal(12f * 60f, RemoteConfigManager.Instance.Settings.PlayTimeBeforeInterstitialAds);
	}

	[Fact]
	public void RefreshesWaitTheFailedThenTheServedSuccessfulInterval()
	{
		// No file yet: the fetch at login fails, and the next waits MinTimeBetweenFailedRemoteConfigs (10 s).
		Scene.Load();
		Run(0.1f);
		Serve("\"VideoAdRewardValue\": \"25\", \"MinTimeBetweenSuccessfulRemoteConfigs\": \"5\"");
		Run(9.5f);
		Assert.Equal(10, m_settings.VideoAdRewardValue);
		Run(1f);
		Assert.Equal(25, m_settings.VideoAdRewardValue);

		// The served success interval (5 s) applies to the wait after the very fetch that brought it.
		Serve("\"VideoAdRewardValue\": \"30\"");
		Run(4f);
		Assert.Equal(25, m_settings.VideoAdRewardValue);
		Run(1f);
		Assert.Equal(30, m_settings.VideoAdRewardValue);
	}
}
