/*
 * Shows language buttons and broadcasts the chosen language name as ONSELECT_LANGUAGE. Through
 * OpenWindow, the caller decides whether the player must choose, which hides the close and back
 * buttons. Any language change reported by SettingServices pops the dialog.
 */
using System;
using System.Collections.Generic;
using JALVEDOR.UI;
using JALVEDOR.NC;

namespace JALVEDOR.ZenriTia.UI
{
	/// <summary>
	/// Select Language Dialog displays language buttons for the user to select.
	/// Call OpenWindow to display the dialog.
	/// </summary>
	public class SelectLanguageSection : Subsection
	{
		/// <summary>
		/// The notification name; its string argument is a language name such as English or German.
		/// </summary>
		public const string ONSELECT_LANGUAGE = "ONSELECT_LANGUAGE";

		private const string WINDOW_SCENE_NAME = "SelectLanguage";
		private const string PARAM_FORCE_CHOICE = "__param_force_choice__";

		public UnityEngine.GameObject CloseButton;
		public UnityEngine.GameObject BackButton;

		#region Static Methods

		private void Start()
		{
			// Paired with the removal in OnDestroy, so the subscription lasts exactly as long as
			// this component.
			SettingServices.Instance.OnLanguageChange += OnLanguageChangeHandler;
		}

		private void OnDestroy()
		{
			SettingServices.Instance.OnLanguageChange -= OnLanguageChangeHandler;
		}

		private void OnLanguageChangeHandler()
		{
			// Closes the dialog on any language change, whatever caused it.
			WindowManager.Instance.PopDialog();
		}

		public override void SetupDialog(Dictionary<string, object> parameters, Action onSetupDone)
		{
			// The cast needs PARAM_FORCE_CHOICE present as a bool; OpenWindow always supplies it,
			// and a missing key throws KeyNotFoundException.
			bool forceChoice = (bool)parameters[PARAM_FORCE_CHOICE];
			// A forced choice hides both exits, leaving a language change as this class's only way
			// to close the dialog.
			NGUITools.SetActive(CloseButton, !forceChoice);
			NGUITools.SetActive(BackButton, !forceChoice);
			base.SetupDialog(parameters, onSetupDone);
		}

		/// <summary>
		/// Creates and opens the select language select language dialog.
		/// </summary>
		public static void OpenWindow(bool pForceChoice)
		{
			Dictionary<string, object> parameters = new Dictionary<string, object>();
			parameters[PARAM_FORCE_CHOICE] = pForceChoice;
			WindowManager.Instance.PushDialog(WindowSceneLoader.Loader(WINDOW_SCENE_NAME), parameters);
		}
		#endregion Static Methods

		#region Callback

		public void OnSelectEnglish()
		{
			NotificationCenter.Instance.Notify<string>(ONSELECT_LANGUAGE, "English");
		}

		public void OnSelectFrench()
		{
		}

		public void OnSelectSpanish()
		{ 
		}

		public void OnSelectItalian()
		{ 
		}

		public void OnSelectGerman()
		{
			NotificationCenter.Instance.Notify<string>(ONSELECT_LANGUAGE, "German");
		}

		public void OnSelectRussian()
		{ 
		}

		public void OnSelectChinese()
		{ 
		}

		public void OnSelectJapan()
		{
		}

		public void OnSelectKorean()
		{
			NotificationCenter.Instance.Notify<string>(ONSELECT_LANGUAGE, "Korean");
		}

		public void OnSelectBrazilian()
		{ 
		}

		public void OnSelectTiawanese()
		{ 
		}

		public void OnSelectIndonesian()
		{ 
			NotificationCenter.Instance.Notify<string>(ONSELECT_LANGUAGE, "Indonesian");
		}

		public void OnSelectTurkey()
		{ 
		}

		public void OnSelectThialand()
		{
		}

		#endregion Calbacks
	}
}
