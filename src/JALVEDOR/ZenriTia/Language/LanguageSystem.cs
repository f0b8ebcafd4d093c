using System.Collections;
using UnityEngine;
using JALVEDOR.NC;
using JALVEDOR.ZenriTia.Data;

namespace JALVEDOR.ZenriTia.Language
{
	/// <summary>
	/// The language of the game's texts. Reloading loads that language's text table into
	/// GameData.Textdata and then posts "LANGUAGE_RELOADED" with the language code. The language window's choice
	/// (SelectLanguageSection.ONSELECT_LANGUAGE) is taken and reloaded at once.
	/// </summary>
	public class LanguageSystem
	{
		public const string DEFAULT_LANGUAGE = "en";
		public const string LANGUAGE_RELOADED = "LANGUAGE_RELOADED";

		private static LanguageSystem instance;

		public static LanguageSystem Instance
		{
			get
			{
				if (instance == null)
				{
					instance = new LanguageSystem();
				}
				return instance;
			}
		}

		private LanguageSystem()
		{
			NotificationCenter.Instance.AddListener<string>(UI.SelectLanguageSection.ONSELECT_LANGUAGE, OnSelectLanguage);
		}

		/// <summary>
		/// Language code such as "en"; null until a language is set.
		/// </summary>
		public string Language { get; private set; }

		/// <summary>
		/// Shown while loading, before any text table is loaded.
		/// </summary>
		public string LanguageLoadingString
		{
			get { return "Loading..."; }
		}

		public string LanguageFlagSpriteName
		{
			get { return "flag_" + Language; }
		}

		/// <summary>
		/// Keeps a language chosen earlier; otherwise picks the first supported language.
		/// </summary>
		public void SetDefaultLanguage()
		{
			if (string.IsNullOrEmpty(Language))
			{
				Language = UsableLanguage.Instance.SupportLanguages[0];
			}
		}

		public void SetLanguageWithoutReload(string pLanguage)
		{
			Language = pLanguage;
		}

		public IEnumerator ReloadLanguageCoroutine(MonoBehaviour pOwner)
		{
			SetDefaultLanguage();
			GameData.Instance.LoadText(Language);
			yield return null;
			NotificationCenter.Instance.Notify<string>(LANGUAGE_RELOADED, Language);
		}

		/// <summary>
		/// A language name from the language window: a language with a text table becomes the language and its texts
		/// are loaded; any other keeps the current one (UsableLanguage).
		/// </summary>
		private void OnSelectLanguage(string pLanguageName)
		{
			string language = UsableLanguage.Instance.FindLanguage(pLanguageName);
			if (language != null)
			{
				Language = language;
				GameData.Instance.LoadText(Language);
				NotificationCenter.Instance.Notify<string>(LANGUAGE_RELOADED, Language);
			}
		}
	}
}
