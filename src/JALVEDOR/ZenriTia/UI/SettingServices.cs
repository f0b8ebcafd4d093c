/*
 * Holds the player's music and sound-effect switches and the current language flag sprite name in
 * a lazily created singleton. Both switches are read from PlayerPrefs at construction and written
 * back as "On" or "Off" on each toggle, which then calls the matching delegate and posts a
 * setting-changed notification. The constructor subscribes to the language-reloaded notification
 * and applies the current language at once, so the flag sprite name is set before any reload
 * arrives. Several properties build support and policy page URLs, some carrying the player's
 * access key and device details as query parameters.
 */
using System;
using System.Text;
using JALVEDOR.ZenriTia;
using JALVEDOR.ZenriTia.Data;
using UnityEngine;
using JALVEDOR.ZenriTia.Utility;
using JALVEDOR.ZenriTia.DataCenterUI;
using JALVEDOR.ZenriTia.Language;
using JALVEDOR.ZenriTia.Authentication;
using JALVEDOR.NC;

namespace JALVEDOR.ZenriTia.UI
{
	public class SettingServices
	{
		public delegate void SoundStateCallback(bool pSoundState);

		public SoundStateCallback OnMusicStateChanged;
		public SoundStateCallback OnSoundEffectStateChanged;
		
		public Action OnLanguageChange;

		private const string PREF_VALUE_ON = "On";
		private const string PREF_VALUE_OFF = "Off";

		public const string PREF_KEY_MUSIC = "Music";
		public const string PREF_KEY_SOUND = "Sound";

		private static SettingServices instance;

		public string ForumURL
		{
			get
			{
				return "https://portal.example/game/forum/YOUR_GAME_ID?signed_key=" + AuthManager.Instance.AccessKey;
			}
		}
		
		public string TermsOfServiceURL
		{
			get
			{
				return "http://www.publisher.example/member/agreement.php";
			}
		}
		
		public string SendATicketURL
		{
			get
			{
				return "https://portal.example/game/service/YOUR_GAME_ID?signed_key="+WWW.EscapeURL(AuthManager.Instance.AccessKey)+
					"&mobile=1"+
					"&dev_ver="+WWW.EscapeURL(SystemInfo.deviceModel)+
					"&game_ver=1.0"+
					"&l=en:"+
					"&login";
			}
		}
		
		public string PrivacyPolicyURL
		{
			get
			{
				return "http://publisher.example/about/privacy_policy.php";
			}
		}
		
		public string LiveSupportURL
		{
			get
			{
				// Player ID, player name, and device model joined to the operating system by an
				// underscore are each escaped before being appended.
				return "https://portal.example/game/livechat/YOUR_GAME_ID/payment?signed_key="+WWW.EscapeURL(AuthManager.Instance.AccessKey)+
					"&uid="+WWW.EscapeURL(PlayerManager.Instance.PlayerId.ToString())+
					"&username="+WWW.EscapeURL(PlayerManager.Instance.PlayerName)+
					"&game_info="+WWW.EscapeURL(SystemInfo.deviceModel + "_" + SystemInfo.operatingSystem);
			}
		}
		
		public string LiveSupportLoginURL
		{
			get
			{
				return "http://portal.example/game/livechat/YOUR_GAME_ID";
			}
		}
		
		public bool isMusicOn { get; private set; }
		
		public bool isSoundEffectsOn { get; private set; }
		
		public string LanguageFlagSpriteName { get; private set; }
		
		public static SettingServices Instance
		{
			get
			{
				// The instance, and with it the PlayerPrefs load and the language subscription, is
				// created on first access.
				if(instance == null)
				{
					instance = new SettingServices();
				}
				return instance;
			}
		}
		
		private SettingServices() 
		{
			// Listen for Language Load Complete Event
			NotificationCenter.Instance.AddListener<string>("LANGUAGE_RELOADED", this.OnLanguageReloaded);
			// No delegates can be attached yet at this point, so this first call only caches the
			// flag sprite name.
			this.OnLanguageReloaded(LanguageSystem.Instance.Language);
	
			this.LoadSettingData();
		}
		
		~SettingServices()
		{
			NotificationCenter.Instance.RemoveListener<string>("LANGUAGE_RELOADED", this.OnLanguageReloaded);
		}
		
		private void LoadSettingData()
		{
			// A missing key defaults to on; any stored value other than "On" reads as off.
			this.isMusicOn = (PlayerPrefs.GetString(PREF_KEY_MUSIC, PREF_VALUE_ON) == PREF_VALUE_ON);
			this.isSoundEffectsOn = (PlayerPrefs.GetString(PREF_KEY_SOUND, PREF_VALUE_ON) == PREF_VALUE_ON);
		}
		
		public void ToggleMusic()
		{
			this.isMusicOn = !this.isMusicOn;
			PlayerPrefs.SetString(PREF_KEY_MUSIC, (this.isMusicOn) ? PREF_VALUE_ON : PREF_VALUE_OFF);
			
			if(this.OnMusicStateChanged != null)
			{
				this.OnMusicStateChanged(this.isMusicOn);
			}
			
			// The state is sent as bool text, "True" or "False", tagged with the Music option; the
			// sound toggle below does the same with the Sound option.
			NotificationCenter.Instance.Notify("JALVEDOR.NC.Context.GameScene.SETTING_CHANGED", NC.Context.GameSceneNotification.SettingOption.Music, this.isMusicOn.ToString());
		}
		
		public void ToggleSoundEffects()
		{
			this.isSoundEffectsOn = !this.isSoundEffectsOn;
			PlayerPrefs.SetString(PREF_KEY_SOUND, (this.isSoundEffectsOn) ? PREF_VALUE_ON : PREF_VALUE_OFF);
			
			if(this.OnSoundEffectStateChanged != null)
			{
				this.OnSoundEffectStateChanged(this.isSoundEffectsOn);
			}
			
			NotificationCenter.Instance.Notify("JALVEDOR.NC.Context.GameScene.SETTING_CHANGED", NC.Context.GameSceneNotification.SettingOption.Sound, this.isSoundEffectsOn.ToString());
		}
		
		private void OnLanguageReloaded(string pLanguage)
		{
			this.LanguageFlagSpriteName = LanguageSystem.Instance.LanguageFlagSpriteName;
			
			if(this.OnLanguageChange != null)
			{
				this.OnLanguageChange();
			}
		}
	}
}
