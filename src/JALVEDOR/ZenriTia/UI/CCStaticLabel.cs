/*
 * Fills a label from a text entry ID and refreshes it on every language change, unless the ID is
 * not positive or OnlyInEditor is set; the component then disables itself.
 */
using UnityEngine;

namespace JALVEDOR.ZenriTia.UI
{
	[ExecuteInEditMode]
	public class CCStaticLabel : MonoBehaviour 
	{
		public UILabel Label;
		public int TextEntryID;
		public bool OnlyInEditor;

		void Awake()
		{
			if (TextEntryID > 0 && !OnlyInEditor)
			{
				SettingServices.Instance.OnLanguageChange += OnChangeLanguageHandler;
				OnChangeLanguageHandler();
			}

			enabled = false;
		}

		private void OnChangeLanguageHandler()
		{
			Label.text = TextHelper.GetText(TextEntryID);
		}

		void OnDestroy()
		{
			SettingServices.Instance.OnLanguageChange -= OnChangeLanguageHandler;
		}
	}
}
