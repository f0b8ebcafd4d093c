using System.Collections.Generic;

namespace JALVEDOR.ZenriTia.Language
{
	/// <summary>
	/// The languages that have a text table (Resources/GameData/Text_&lt;code&gt;).
	/// </summary>
	public class UsableLanguage
	{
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
	}
}
