using System;
using System.Collections.Generic;
using UnityEngine;
using JALVEDOR.UI;

namespace JALVEDOR.ZenriTia.UI
{
	/// <summary>
	/// The settings window over SettingServices: music and sound switches and the language flag.
	/// </summary>
	public class SettingSection : Subsection
	{
		private const string WINDOW_SCENE_NAME = "Setting";
		private const string SWITCH_ON_SPRITE = "button_on";
		private const string SWITCH_OFF_SPRITE = "button_off";

		public UISprite MusicSwitch;
		public UISprite SoundSwitch;
		public UISprite LanguageFlag;

		public static void OpenWindow()
		{
			WindowManager.Instance.PushDialog(WindowSceneLoader.Loader(WINDOW_SCENE_NAME), new Dictionary<string, object>(), null);
		}

		public override void SetupDialog(Dictionary<string, object> parameters, Action onSetupDone)
		{
			SettingServices services = SettingServices.Instance;
			services.OnMusicStateChanged += OnMusicStateChanged;
			services.OnSoundEffectStateChanged += OnSoundEffectStateChanged;
			services.OnLanguageChange += OnLanguageChange;
			OnMusicStateChanged(services.isMusicOn);
			OnSoundEffectStateChanged(services.isSoundEffectsOn);
			OnLanguageChange();
			base.SetupDialog(parameters, onSetupDone);
		}

		public void OnMusicButtonPress()
		{
			SettingServices.Instance.ToggleMusic();
		}

		public void OnSoundButtonPress()
		{
			SettingServices.Instance.ToggleSoundEffects();
		}

		private void OnMusicStateChanged(bool pOn)
		{
			if (MusicSwitch != null)
			{
				MusicSwitch.spriteName = pOn ? SWITCH_ON_SPRITE : SWITCH_OFF_SPRITE;
			}
		}

		private void OnSoundEffectStateChanged(bool pOn)
		{
			if (SoundSwitch != null)
			{
				SoundSwitch.spriteName = pOn ? SWITCH_ON_SPRITE : SWITCH_OFF_SPRITE;
			}
		}

		private void OnLanguageChange()
		{
			if (LanguageFlag != null)
			{
				LanguageFlag.spriteName = SettingServices.Instance.LanguageFlagSpriteName;
			}
		}

		private void OnDestroy()
		{
			SettingServices services = SettingServices.Instance;
			services.OnMusicStateChanged -= OnMusicStateChanged;
			services.OnSoundEffectStateChanged -= OnSoundEffectStateChanged;
			services.OnLanguageChange -= OnLanguageChange;
		}
	}
}
