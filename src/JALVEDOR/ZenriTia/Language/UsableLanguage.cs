using System.Collections.Generic;

namespace JALVEDOR.ZenriTia.Language
{
	/// <summary>
	/// The languages that have a text table (Resources/GameData/Text_&lt;code&gt;).
	/// </summary>
	public class UsableLanguage
	{
		/// <summary>The codes of the languages by the names the language window sends (SelectLanguageSection.ONSELECT_LANGUAGE).</summary>
		private static readonly Dictionary<string, string> CODES = new Dictionary<string, string>
		{
			{ "English", "en" }, { "German", "de" }, { "Korean", "ko" }, { "Indonesian", "id" },
		};

		private static UsableLanguage instance;

		public static UsableLanguage Instance
		{
			get
			{
				if (instance == null)
				{
					instance = new UsableLanguage();
				}
				return instance;
			}
		}

		public List<string> SupportLanguages { get; private set; }

		public UsableLanguage()
		{
			SupportLanguages = new List<string> { "en" };
		}

		/// <summary>The code of the language the language window names pName, or null when it has no text table.</summary>
		public string FindLanguage(string pName)
		{
			string code;
			return CODES.TryGetValue(pName, out code) && SupportLanguages.Contains(code) ? code : null;
		}
	}
}
