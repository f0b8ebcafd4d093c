/*
 * Static bridge from C# to a Java plugin object on Android, through Unity's AndroidJavaClass and
 * AndroidJavaObject. The static constructor looks up the plugin's singleton once, and each method
 * then forwards to a named Java method. On other platforms every method returns at once with null,
 * false, 0, an empty string or no action. Most calls catch Java exceptions and log or drop them,
 * but some let them reach the caller. The rating, store and account-login methods look up the
 * singleton again if the constructor left it null.
 */
using System;
using UnityEngine;
//This class calls methods of the PushNotification plugin for Android
public class PushNotification
{
	/// <summary>
	/// Set by the static constructor; stays null off Android or when the lookup threw.
	/// </summary>
	private static AndroidJavaObject _plugin;
	static PushNotification()
	{
		if (Application.platform != RuntimePlatform.Android)
			return;
		try
		{
			SopDebugLog.Log("[PushNotification]:PushNotification");
			// The Java class wrapper is disposed after use; only the returned instance is kept.
			using (var pluginClass = new AndroidJavaClass("com.prime31.PushNotification"))
				_plugin = pluginClass.CallStatic<AndroidJavaObject>("instance");
		} 
		catch(Exception e ) 
		{
			SopDebugLog.Log("[PushNotification] "+e.Message);
		}
	}

	public static string[] GetGoogleEmailAcount()
	{
		if(Application.platform != RuntimePlatform.Android)
			return null;
		try
		{
			// Yields null when the Java call throws, including when _plugin was never obtained.
			return _plugin.Call<string[]>("getLocalRegisteredEmails");
		}
		catch(Exception e)
		{
			SopDebugLog.Log("[PushNotification]:"+e.Message);
			return null;
		}
	}
	
	public static void addShortcut( string pName , bool pForceUpdate)
	{
		if (Application.platform != RuntimePlatform.Android)
			return;
		try
		{
			// Failures here are dropped without logging.
			_plugin.Call("addShortcut" , pName , pForceUpdate);
		}
		catch(Exception )
		{
		}
	}

	public static string GetID()
	{
		if (Application.platform != RuntimePlatform.Android)
			return null;
		try
		{
			// Returns null on any exception, as off Android.
			return _plugin.Call<string>("GetID");
		}
		catch(Exception )
		{
			return null;
		}
	}

	public static bool IsAppInstalled(string pAppId)
	{
		bool ret = false;
		if (Application.platform != RuntimePlatform.Android)
		{
			SopDebugLog.Log("[PushNotification]: Android code called from non-Android platform: " + Application.platform);
			return ret;
		}
		// Not wrapped in try, so a Java exception or a null plugin reaches the caller.
		return _plugin.Call<bool>("IsAppInstalled", pAppId);
	}
	
	public static void RateGooglePlayApplication()
	{
		string url = "market://details?id=com.example.android.game";
		if (Application.platform != RuntimePlatform.Android)
			return;
		try
		{		
			// Repeats the constructor's lookup so this call can work even if the first lookup
			// failed.
			if(_plugin == null)
			{
				using (var pluginClass = new AndroidJavaClass("com.prime31.PushNotification"))
					_plugin = pluginClass.CallStatic<AndroidJavaObject>("instance");
			}
			_plugin.Call("RateGooglePlayApplication" , url);
		}
		catch(Exception e)
		{
			SopDebugLog.Log("[PushNotification]:"+e.Message);
		}
	}
	
	public static void OpenGooglePlayStoreApp(String pUrl)
	{
		if (Application.platform != RuntimePlatform.Android)
			return;
		try
		{
			if(_plugin == null)
			{
				using (var pluginClass = new AndroidJavaClass("com.prime31.PushNotification"))
					_plugin = pluginClass.CallStatic<AndroidJavaObject>("instance");
			}
			_plugin.Call("OpenGooglePlayStoreUrl" , pUrl);
		}
		catch(Exception e)
		{
			SopDebugLog.Log("[PushNotification]:"+e.Message);
		}
	}
	
	public static void GoogleAcountLogin(string pAccount)
	{
		if (Application.platform != RuntimePlatform.Android)
			return;
		try
		{
			if(_plugin == null)
			{
				using (var pluginClass = new AndroidJavaClass("com.prime31.PushNotification"))
					_plugin = pluginClass.CallStatic<AndroidJavaObject>("instance");
			}
			_plugin.Call("GoogleAccountLogin" , pAccount);
		}
		catch(Exception e)
		{
			SopDebugLog.Log("[PushNotification]:"+e.Message);
		}
	}
	
	public static void GoogleAcountBindingLogin(string pAccount)
	{
		if (Application.platform != RuntimePlatform.Android)
			return;
		try
		{
			if(_plugin == null)
			{
				using (var pluginClass = new AndroidJavaClass("com.prime31.PushNotification"))
					_plugin = pluginClass.CallStatic<AndroidJavaObject>("instance");
			}
			_plugin.Call("GoogleAccountBindingLogin" , pAccount);
		}
		catch(Exception e)
		{
			SopDebugLog.Log("[PushNotification]:"+e.Message);
		}
	}
	
	public static void ShowGoogleAcount()
	{
		if (Application.platform != RuntimePlatform.Android)
			return;
		try
		{
			_plugin.Call("ShowGoogleAccountLogin");
		}
		catch(Exception e)
		{
			SopDebugLog.Log("[PushNotification]:"+e.Message);
		}
	}
	
	public static void OpenNotification()
	{
		if (Application.platform != RuntimePlatform.Android)
			return;
		try
		{
			_plugin.Call("OpenNotification");
		}
		catch(Exception e)
		{
			SopDebugLog.Log("[PushNotification]:"+e.Message);
		}
	}
	
	public static void InitJalvedorSDK(string strIggid , string strGameId , string strGameName , string sessionKey , bool bPrintLogBack)
	{
		if (Application.platform != RuntimePlatform.Android)
			return;
		try
		{
			SopDebugLog.Log("[PushNotification]:InitIggid");
			// Arguments go to the Java method InitIggid in this order.
			_plugin.Call("InitIggid" , strIggid , strGameId , strGameName , sessionKey , bPrintLogBack);
		}
		catch(Exception e)
		{
			SopDebugLog.Log("[PushNotification]:"+e.Message);
		}
	}
	
	public static void CloseNotification()
	{
		if (Application.platform != RuntimePlatform.Android)
			return;
		try
		{
			_plugin.Call("CloseNotification");
		}
		catch(Exception e)
		{
			SopDebugLog.Log("[PushNotification]:"+e.Message);
		}
	}

	public static void DestroyNotification()
	{
		if (Application.platform != RuntimePlatform.Android)
			return;
		// No try block here, so exceptions propagate.
		_plugin.Call("onNotificationDestroy");
	}

	public static void AddShortcut()
	{
		if (Application.platform != RuntimePlatform.Android)
			return;
		_plugin.Call("addShortcut");
	}

	public static void DelShortcut()
	{
		if (Application.platform != RuntimePlatform.Android)
			return;
		_plugin.Call("delShortcut");
	}
	
	public static string GetDeviceName()
	{
		if (Application.platform != RuntimePlatform.Android)
			return string.Empty;
		return _plugin.Call<string>("getDeviceName");
	}
	
	public static int PlatformSdkVersion()
	{
		if (Application.platform != RuntimePlatform.Android)
			return 0;
		// Reads the version as an int from the Java side.
		return _plugin.Call<int>("getSdkVersion");
	}
}
