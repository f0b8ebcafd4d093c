/*
 * Watches for game disconnects and turns them into reconnect popups. It also handles the device
 * back key, keeps the screen awake while it is touched, and reports uncaught exceptions to a
 * bug-collection endpoint. Disconnect notifications only set a flag and update a burst counter.
 * Update, which runs each frame, consumes the flag, checks reachability and picks a popup type,
 * and the popup's button callbacks then request a reload, open the forum page or quit. Init must
 * be called on the lazily created singleton to subscribe to the disconnect notifications;
 * OnDestroy unsubscribes.
 */
using JALVEDOR.NC;
using JALVEDOR.Singleton;
using System;
using UnityEngine;
using System.Net;
using JALVEDOR.ZenriTia.Net;
using JALVEDOR.SOP;
using JALVEDOR.UI;
using JALVEDOR.ZenriTia.UI;

namespace JALVEDOR.ZenriTia.GameConnect
{
	public class GameConnectManager : MonoBehaviour
	{
		/// <summary>
		/// Idle seconds allowed before sleep control returns to the system; set in Awake.
		/// </summary>
		private int ScreenTimeOut;
		/// <summary>
		/// Frame time gathered until it reaches one second.
		/// </summary>
		private float ScreenTimerCaculate = 0f;
		/// <summary>
		/// Seconds since the last touch that was seen.
		/// </summary>
		private float ScreenTimeOutCaculate = 0f;

		private bool isNeedToReconnect;
		private DateTime lastReconnectionTime;
		/// <summary>
		/// Disconnects in the current burst; a gap longer than RECONNECTION_CALCULATION_TIME_PERIOD
		/// seconds starts a new burst.
		/// </summary>
		private int reconnectionCount;

		private static GameConnectManager instance;
		public static GameConnectManager Instance
		{
			get
			{
				if (instance == null)
				{
					// Created on first access and kept across scene loads under the permanent
					// parent, so one instance outlives scene changes.
					GameObject go = new GameObject("_GameConnectManager");
					DontDestroyOnLoad(go);
					go.transform.parent = SingletonHolder.PermanentGameObjectParent;
					instance = go.AddComponent<GameConnectManager>();
				}
				return instance;
			}
		}
		private int ScreenTimeOutLength = 180;

		static public bool IsInternetConnected()
		{
			try
			{
				// Reachability is tested by a synchronous DNS lookup of a fixed host. Any
				// exception counts as offline, and the caller waits until the lookup ends.
				System.Net.Dns.GetHostEntry("www.google.com");
				return true;
			}
			catch 
			{
				return false;
			}
		}

		public void Init()
		{
			isNeedToReconnect = false;
			reconnectionCount = 0;
			lastReconnectionTime = DateTime.UtcNow;

			NotificationCenter.Instance.AddListener<ZenriTiaNetworkConstants.ZenriTiaNetworkError>
			("JALVEDOR.NC.Manager.GameConnectManagerNotification.MSG_GAME_DISCONNECT", OnGameDisconnect);
			NotificationCenter.Instance.AddListener<sbyte>
			("JALVEDOR.NC.Manager.GameConnectManagerNotification.MSG_GAME_LOGIN_DISCONNECT", OnGameLoginDisconnect);
		}

		void OnDestroy()
		{
			NotificationCenter.Instance.RemoveListener<ZenriTiaNetworkConstants.ZenriTiaNetworkError>
			("JALVEDOR.NC.Manager.GameConnectManagerNotification.MSG_GAME_DISCONNECT", OnGameDisconnect);
			NotificationCenter.Instance.RemoveListener<sbyte>
			("JALVEDOR.NC.Manager.GameConnectManagerNotification.MSG_GAME_LOGIN_DISCONNECT", OnGameLoginDisconnect);
		}

		private void Awake()
		{
			// Exception logs from any thread reach OnLogHandler, which uploads them.
			Application.RegisterLogCallbackThreaded(OnLogHandler);

			// With Unity's SleepTimeout.SystemSetting equal to -2, this gives 180 + 2 = 182
			// seconds. A result of zero or less turns the idle check off and leaves the system
			// setting in place.
			ScreenTimeOut = ScreenTimeOutLength - SleepTimeout.SystemSetting;
			if (ScreenTimeOut <= 0)
				Screen.sleepTimeout = -2;
		}

		/// <summary>
		/// Local time without zero padding, so 09:05:03 is written as 9:5:3.
		/// </summary>
		public static string getcurrentTime()
		{
			DateTime now = System.DateTime.Now;
			string time = now.Year + "-" + now.Month + "-" + now.Day + " " + now.Hour + ":" + now.Minute + ":" + now.Second;
			return time;
		}

		void OnLogHandler(string logString, string stackTrace, LogType type)
		{
			// Only exceptions are reported; errors, warnings and plain logs are ignored.
			if (LogType.Exception == type)
			{
				string committime = getcurrentTime().ToString();
				// Newlines are dropped, then backslashes are doubled before quotes are escaped, so
				// the new escape backslashes are not doubled again: a"b becomes a\"b. The device
				// field is left empty.
				string titleString = "{\n\"logString\":\"" + logString.Replace("\n", string.Empty).Replace("\\", "\\\\").Replace("\"", "\\\"") + "\",\n\"stackTrace\":\"" + stackTrace.Replace("\n", string.Empty).Replace("\\", "\\\\").Replace("\"", "\\\"") + "\",\n\"time\":\"" + committime + "\",\n\"device\":\"\"\n}";
				UploadBug(titleString);
			}
		}

		private void CallbackString(string pStringLog)
		{
		}

		private void UploadBug(string pMessage)
		{
			WWWForm form = new WWWForm();
			string url = SopUrlHelper.getInstance().getBugCollectUrl();
			SopJsonObject obj = new SopJsonObject();
			form.AddField("return_format", "json");
			form.AddField("b_info", pMessage);
			form.AddField("b_version_name", SopGameProperty.Instance.Version);
			form.AddField("b_device_mode", SopGameProperty.Instance.DeviceModel);
			form.AddField("b_type", SopGameProperty.PlayerDeviceType);
			form.AddField("b_note", "Exception");
			form.AddField("b_title", "Exception");
			form.AddField("g_id", SopGameProperty.GameId);
			// The reply goes to CallbackString, which ignores it.
			obj.InitData(url, form, CallbackString, this);
		}

		private void OnCheckScreenTimeOut()
		{
			if (ScreenTimeOut <= 0)
				return;
			// Touches and the idle limit are checked about once a second. With 0.4 s frames the
			// timer goes 0.4, 0.8, 1.2, and the whole 1.2 s is then added to idle time.
			if (ScreenTimerCaculate >= 1f)
			{
				ScreenTimeOutCaculate += ScreenTimerCaculate;
				ScreenTimerCaculate = 0f;

				// A touch present at that moment resets idle time and keeps the screen on; touches
				// between checks are not seen.
				if (Input.touchCount > 0)
				{
					ScreenTimeOutCaculate = 0f;
					if (Screen.sleepTimeout != SleepTimeout.NeverSleep)
						Screen.sleepTimeout = SleepTimeout.NeverSleep;
				}

				// After ScreenTimeOut idle seconds without a seen touch, the system sleep setting
				// applies again.
				if (ScreenTimeOutCaculate > ScreenTimeOut)
				{
					ScreenTimeOutCaculate = 0;
					if (Screen.sleepTimeout != SleepTimeout.SystemSetting)
						Screen.sleepTimeout = SleepTimeout.SystemSetting;
				}
			}
			ScreenTimerCaculate += Time.deltaTime;
		}
	
		private void Update()
		{
			OnCheckScreenTimeOut();

			if(Input.GetKeyDown(KeyCode.Escape))
			{
				// While any popup is open, Escape replaces it with the quit confirmation;
				// otherwise the key is broadcast for other screens to handle.
				if (GameConnectPop.IsActive())
				{
					GameConnectPop.OpenWindow(GameConnectPopType.QuitGame, OnPopupOkButtonClick, OnPopupCancelButtonClick);
					return;
				}
				else
				{
					SopDebugLog.Log("notify:escape button");
					NotificationCenter.Instance.Notify("JALVEDOR.NC.Manager.Player.ANDROID_DEVICE_ESCAPE");
				}
			}

			// The flag is set by notification handlers and consumed here, so one popup opens per
			// frame however many disconnects arrived.
			if (isNeedToReconnect)
			{
				isNeedToReconnect = false;
				// More than RECONNECTION_CALCULATION_COUNT_MAX disconnects in a burst shows
				// NoInternet even if DNS works. Four disconnects two seconds apart give counts 1
				// to 4, and 4 > 3.
				if (IsInternetConnected() && reconnectionCount <= RECONNECTION_CALCULATION_COUNT_MAX)
				{
					// loginType 1 comes from a login disconnect and selects the login-failed text.
					GameConnectPop.OpenWindow(loginType == 1 ? GameConnectPopType.GameServerLoginFailed : GameConnectPopType.Reconnect, OnPopupOkButtonClick, OnPopupCancelButtonClick);
				}
				else
				{
					GameConnectPop.OpenWindow(GameConnectPopType.NoInternet, OnPopupOkButtonClick, OnPopupCancelButtonClick);
				}
			}
		}

		private void OnPopupOkButtonClick()
		{
			switch (GameConnectPop.GetPopupType())
			{
				case GameConnectPopType.QuitGame:
					QuitApp();
					break;
				case GameConnectPopType.NoInternet:
					// Reachability is tested again. While still offline, the same popup is
					// reopened, which sends the reconnect-needed notice again.
					if (IsInternetConnected())
					{
						// Pops the top dialog, shows the loading screen and asks for a game reload
						// before closing this popup; Reconnect and GameServerLoginFailed do the
						// same without the check.
						WindowManager.Instance.PopDialog();
						LoadingSection.OpenWindow(null, null);
						NotificationCenter.Instance.Notify("JALVEDOR.NC.Manager.GameConnectManagerNotification.MSG_REQUEST_RELOAD_GAME");

						GameConnectPop.CloseWindow();
					}
					else
					{
						GameConnectPop.OpenWindow(GameConnectPopType.NoInternet, OnPopupOkButtonClick, OnPopupCancelButtonClick);
					}
					break;
				case GameConnectPopType.Reconnect:
					WindowManager.Instance.PopDialog();
					LoadingSection.OpenWindow(null, null);
					NotificationCenter.Instance.Notify("JALVEDOR.NC.Manager.GameConnectManagerNotification.MSG_REQUEST_RELOAD_GAME");

					GameConnectPop.CloseWindow();
					break;
				case GameConnectPopType.GameServerLoginFailed:
					WindowManager.Instance.PopDialog();
					LoadingSection.OpenWindow(null, null);
					NotificationCenter.Instance.Notify("JALVEDOR.NC.Manager.GameConnectManagerNotification.MSG_REQUEST_RELOAD_GAME");

					GameConnectPop.CloseWindow();
					break;
				// Any other type leaves the popup open.
				default:

					break;
			}
		}

		private void OnPopupCancelButtonClick()
		{
			switch (GameConnectPop.GetPopupType())
			{
				case GameConnectPopType.QuitGame:
					GameConnectPop.CloseWindow();
					break;
				case GameConnectPopType.NoInternet:
					{
						// Cancel on NoInternet or Reconnect opens the forum page and keeps the
						// popup up; GameServerLoginFailed falls to default and does nothing.
						Application.OpenURL(SopUrlHelper.getInstance().getForumLinkUrl());
						break;
					}
				case GameConnectPopType.Reconnect:
					{
						Application.OpenURL(SopUrlHelper.getInstance().getForumLinkUrl());
						break;
					}
				default:

					break;
			}
		}

		private void QuitApp()
		{
			Application.Quit();
			// The current process is killed right after quit is requested, so the app ends at
			// once.
			var process = System.Diagnostics.Process.GetCurrentProcess();
			process.Kill();
		}

		/// <summary>
		/// 1 after a login disconnect and -1 after any other; Update reads it to choose the popup.
		/// </summary>
		int loginType = -1;

		private void OnGameLoginDisconnect(sbyte pResult)
		{
			loginType = 1;
			GameDisconnect();
		}

		private void GameDisconnect()
		{
			isNeedToReconnect = true;


			// Seconds since the previous disconnect, or since Init for the first one.
			float pipmontnDiffSec = (float)(DateTime.UtcNow - lastReconnectionTime).TotalSeconds;

			if(pipmontnDiffSec > RECONNECTION_CALCULATION_TIME_PERIOD)
				reconnectionCount = 0;

			lastReconnectionTime = DateTime.UtcNow;

			reconnectionCount ++;
		}

		/// <summary>
		/// Seconds between disconnects that still count as one burst, and the burst size above
		/// which NoInternet is shown.
		/// </summary>
		private float RECONNECTION_CALCULATION_TIME_PERIOD = 5f;
		private int RECONNECTION_CALCULATION_COUNT_MAX = 3;

		private void OnGameDisconnect(ZenriTiaNetworkConstants.ZenriTiaNetworkError pErrorInfo)
		{
			loginType = -1;
			GameDisconnect();
		}
	}
}
