using System;
using UnityEngine;

namespace JALVEDOR.NC
{
	/// <summary>
	/// The platform layer's bridge to the device: Google account sign-in and binding, push
	/// notification sign-up, shortcut, rating and the device id go to the Android plugin
	/// (PushNotification); its answers come back by message to this component's *CallBack methods
	/// and are handed to the Action fields. Where the device has no such service (any platform but
	/// Android) the requests that wait for an answer fail at once.
	/// </summary>
	public class SopMessageNotification : MonoBehaviour
	{
		private static SopMessageNotification instance;

		public Action<string> GoogleAccountLoginSucceeded;
		public Action<string> GoogleAccountLoginFailed;
		public Action<string> GoogleAccountBindingLoginSucceeded;
		public Action<string> GoogleAccountBindingLoginFailed;
		public Action<string> GameCenterLoginSucceeded;
		public Action<string> GameCenterLoginFailed;

		public static SopMessageNotification Instance
		{
			get
			{
				if (instance == null)
				{
					GameObject go = new GameObject("_SopMessageNotification");
					DontDestroyOnLoad(go);
					instance = go.AddComponent<SopMessageNotification>();
				}
				return instance;
			}
		}

		/// <summary>
		/// Puts the component on an existing object; does nothing once an instance exists.
		/// </summary>
		public static void InitObject(GameObject pGameObject)
		{
			if (instance == null)
			{
				instance = pGameObject.AddComponent<SopMessageNotification>();
			}
		}

		/// <summary>
		/// Only makes sure the instance exists.
		/// </summary>
		public void InitEmpty()
		{
		}

		private static bool IsAndroid
		{
			get { return Application.platform == RuntimePlatform.Android; }
		}

		/// <summary>
		/// The Google accounts registered on the device; empty when there are none or no plugin.
		/// </summary>
		public string[] GetGoogleEmailList()
		{
			string[] accounts = PushNotification.GetGoogleEmailAcount();
			return accounts ?? new string[0];
		}

		/// <summary>
		/// The device id the guest account is made from: the plugin's, else this machine's.
		/// </summary>
		public string GetID()
		{
			string id = PushNotification.GetID();
			return string.IsNullOrEmpty(id) ? SystemInfo.deviceUniqueIdentifier : id;
		}

		public void GoogleAcountLogin(string pAccount)
		{
			if (!IsAndroid)
			{
				GoogleAccountLoginFailedCallBack("no Google account service on " + Application.platform);
				return;
			}
			PushNotification.GoogleAcountLogin(pAccount);
		}

		public void GoogleAcountBindingLogin(string pAccount)
		{
			if (!IsAndroid)
			{
				GoogleAccountBindingLoginFailedCallBack("no Google account service on " + Application.platform);
				return;
			}
			PushNotification.GoogleAcountBindingLogin(pAccount);
		}

		public void ShowGoogleAcount()
		{
			PushNotification.ShowGoogleAcount();
		}

		/// <summary>
		/// Game Center exists on iOS only, and this build has no iOS side: the sign-in fails.
		/// </summary>
		public void CheckGameCenterStatus()
		{
			GameCenterLoginFailedCallBack("Game Center is not available on " + Application.platform);
		}

		/// <summary>
		/// Signs the player up for push notifications with the platform account.
		/// </summary>
		public void OpenNotification(string pJalvedorId, string pGameId, string pGameName, string pAccessKey)
		{
			PushNotification.InitJalvedorSDK(pJalvedorId, pGameId, pGameName, pAccessKey, false);
			PushNotification.OpenNotification();
		}

		public void addShortcut(string pName, bool pForceUpdate)
		{
			PushNotification.addShortcut(pName, pForceUpdate);
		}

		public bool IsAppInstalled(string pAppId)
		{
			return PushNotification.IsAppInstalled(pAppId);
		}

		public void RateApplication()
		{
			PushNotification.RateGooglePlayApplication();
		}

		#region answers from the device
		public void GoogleAccountLoginSucceededCallBack(string pAccount)
		{
			Raise(GoogleAccountLoginSucceeded, pAccount);
		}

		public void GoogleAccountLoginFailedCallBack(string pReason)
		{
			Raise(GoogleAccountLoginFailed, pReason);
		}

		public void GoogleAccountBindingLoginSucceededCallBack(string pAccount)
		{
			Raise(GoogleAccountBindingLoginSucceeded, pAccount);
		}

		public void GoogleAccountBindingLoginFailedCallBack(string pReason)
		{
			Raise(GoogleAccountBindingLoginFailed, pReason);
		}

		public void GameCenterLoginSucceededCallBack(string pId)
		{
			Raise(GameCenterLoginSucceeded, pId);
		}

		public void GameCenterLoginFailedCallBack(string pReason)
		{
			Raise(GameCenterLoginFailed, pReason);
		}
		#endregion

		private static void Raise(Action<string> pHandler, string pValue)
		{
			if (pHandler != null)
			{
				pHandler(pValue);
			}
		}
	}
}
