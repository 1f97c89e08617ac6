// Stand-in for the maker's server client app integration (MelriLor.PCubed.AppIntegration): language headers and the forced-upgrade prompt.
using UnityEngine;

namespace MelriLor.PCubed.AppIntegration
{
	public static class SystemLanguageHeaderMappings
	{
		/// <summary>
		/// The language tag (ISO 639-1, Chinese by script) sent as the accepted content language;
		/// English when the language is unknown.
		/// </summary>
		public static string GetHeaderStringFromSystemLanguage(SystemLanguage language)
		{
			switch (language)
			{
			case SystemLanguage.Afrikaans: return "af";
			case SystemLanguage.Arabic: return "ar";
			case SystemLanguage.Basque: return "eu";
			case SystemLanguage.Belarusian: return "be";
			case SystemLanguage.Bulgarian: return "bg";
			case SystemLanguage.Catalan: return "ca";
			case SystemLanguage.Chinese: return "zh";
			case SystemLanguage.ChineseSimplified: return "zh-Hans";
			case SystemLanguage.ChineseTraditional: return "zh-Hant";
			case SystemLanguage.Czech: return "cs";
			case SystemLanguage.Danish: return "da";
			case SystemLanguage.Dutch: return "nl";
			case SystemLanguage.Estonian: return "et";
			case SystemLanguage.Faroese: return "fo";
			case SystemLanguage.Finnish: return "fi";
			case SystemLanguage.French: return "fr";
			case SystemLanguage.German: return "de";
			case SystemLanguage.Greek: return "el";
			case SystemLanguage.Hebrew: return "he";
			case SystemLanguage.Hungarian: return "hu";
			case SystemLanguage.Icelandic: return "is";
			case SystemLanguage.Indonesian: return "id";
			case SystemLanguage.Italian: return "it";
			case SystemLanguage.Japanese: return "ja";
			case SystemLanguage.Korean: return "ko";
			case SystemLanguage.Latvian: return "lv";
			case SystemLanguage.Lithuanian: return "lt";
			case SystemLanguage.Norwegian: return "no";
			case SystemLanguage.Polish: return "pl";
			case SystemLanguage.Portuguese: return "pt";
			case SystemLanguage.Romanian: return "ro";
			case SystemLanguage.Russian: return "ru";
			case SystemLanguage.SerboCroatian: return "sh";
			case SystemLanguage.Slovak: return "sk";
			case SystemLanguage.Slovenian: return "sl";
			case SystemLanguage.Spanish: return "es";
			case SystemLanguage.Swedish: return "sv";
			case SystemLanguage.Thai: return "th";
			case SystemLanguage.Turkish: return "tr";
			case SystemLanguage.Ukrainian: return "uk";
			case SystemLanguage.Vietnamese: return "vi";
			default: return "en";
			}
		}
	}

	/// <summary>
	/// The texts of the prompt shown when the server requires a newer app, and where it sends the player.
	/// </summary>
	public class ForceUpgradeHandler : MonoBehaviour
	{
		[SerializeField]
		private string m_title = string.Empty;
		[SerializeField]
		private string m_body = string.Empty;
		[SerializeField]
		private string m_button = string.Empty;
		[SerializeField]
		private string m_url = string.Empty;

		public virtual string Title
		{
			get { return m_title; }
		}

		public virtual string Body
		{
			get { return m_body; }
		}

		public virtual string Button
		{
			get { return m_button; }
		}

		public virtual string URL
		{
			get { return m_url; }
		}
	}
}
