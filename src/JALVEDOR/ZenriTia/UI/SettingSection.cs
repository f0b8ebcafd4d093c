using System;
using System.Collections.Generic;
using UnityEngine;
using JALVEDOR.UI;
using JALVEDOR.SOP;
using JALVEDOR.NC;

namespace JALVEDOR.ZenriTia.UI
{
	/// <summary>
	/// The settings window over SettingServices: music and sound switches, the language flag and its language window,
	/// and the device's accounts, each of which binds the player's account to it or, once bound, switches to its account.
	/// </summary>
	public class SettingSection : Subsection
	{
		private const string WINDOW_SCENE_NAME = "Setting";
		private const string SWITCH_ON_SPRITE = "button_on";
		private const string SWITCH_OFF_SPRITE = "button_off";
		private const string PLAYER_BASE_ARMY_CAMPS_LOADED = "JALVEDOR.NC.Manager.Building.PLAYER_BASE_ARMY_CAMPS_LOADED";

		public UISprite MusicSwitch;
		public UISprite SoundSwitch;
		public UISprite LanguageFlag;
		public GameObject LoginItemRoot;
		public GameObject LoginItemPrefab;

		private List<SettingLoginItem> loginItems = new List<SettingLoginItem>();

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
			NotificationCenter.Instance.AddListener(PLAYER_BASE_ARMY_CAMPS_LOADED, OnPlayerBaseLoaded);
			List<string> accounts = SopManager.Instance.GetGoogleAccountList();
			UIUtil.TrimList(loginItems, accounts.Count);
			for (int i = 0; i < accounts.Count; i++)
			{
				SettingLoginItem item = UIUtil.GetItem(loginItems, i, LoginItemRoot, LoginItemPrefab);
				item.InitData(accounts[i]);
				item.delegateGetClick = OnLoginItemClick;
			}
			UIGrid grid = LoginItemRoot.GetComponent<UIGrid>();
			if (grid != null)
			{
				grid.Reposition();
			}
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

		public void OnLanguageButtonPress()
		{
			SelectLanguageSection.OpenWindow(false);
		}

		/// <summary>
		/// An unbound account is bound to the account pressed; a bound one switches to the account bound to it, and
		/// the connecting window shows until the game reloads as that account.
		/// </summary>
		private void OnLoginItemClick(string pAccountName)
		{
			if (SopManager.Instance.IsBinded)
			{
				GameConnect.OpenWindow();
				SopManager.Instance.LoginWithName(pAccountName);
			}
			else
			{
				SopManager.Instance.BindThirdPartAccountWithName(pAccountName);
			}
		}

		/// <summary>
		/// The base has loaded again, as the account switched to: the connecting window and this one close.
		/// </summary>
		private void OnPlayerBaseLoaded()
		{
			WindowManager.Instance.PopAllDialogs();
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
			NotificationCenter.Instance.RemoveListener(PLAYER_BASE_ARMY_CAMPS_LOADED, OnPlayerBaseLoaded);
		}
	}
}
