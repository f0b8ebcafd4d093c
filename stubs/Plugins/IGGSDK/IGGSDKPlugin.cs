// Stand-in for the platform SDK plugin (IGGSDKPlugin): sign-in answers with a local account kept in
// PlayerPrefs, the device's one Google account (its user) can be bound to it and a switch to a bound
// account logs in as the account it is bound to; the event config is the platform HTTP service's event list;
// purchases answer unpaid and the SDK's pages, offer walls, ads and push sign-up are only recorded in Calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.Json;
using UnityEngine;

/// <summary>
/// The native SDK answers by sending a message to the "JALVEDORGameSDK" object, as the device
/// plugin would; a login answer is "id;key;device;bind" with bind "1" when a Google account of this device is
/// bound to the account, else "0".
/// </summary>
public static class IGGSDKPlugin
{
	private const string ReceiverName = "JALVEDORGameSDK";
	private const string AccountIdKey = "IGGSDKPlugin.LocalAccountId";
	private const string AccountKeyKey = "IGGSDKPlugin.LocalAccountKey";
	private const string DeviceKey = "IGGSDKPlugin.LocalDevice";
	/// <summary>Followed by a Google account's name: "id;key" of the account bound to it on this device.</summary>
	private const string BindingKey = "IGGSDKPlugin.Binding.";

	/// <summary>The platform service's event list (the host points it at the stand-in HTTP service).</summary>
	public static string EventConfigUrl = "http://127.0.0.1:47080/sop/event";

	/// <summary>Every call that has no answer besides being made, by name (and argument).</summary>
	public static readonly List<string> Calls = new List<string>();

	public static bool IsInitialised { get; private set; }

	public static bool IsPushNotificationOpen { get; private set; }

	public static void InitPlugin()
	{
		IsInitialised = true;
	}

	public static void AutoLogin()
	{
		Answer("AutoLoginSuccessfulCallBack", LocalAccountAnswer());
	}

	public static void GeustLogin()
	{
		Answer("GuestLoginSuccessfulCallBack", LocalAccountAnswer());
	}

	/// <summary>Logs in as the account bound to pAccountName on this device; an account bound to none fails.</summary>
	public static void GoogleAccountLogin(string pAccountName)
	{
		string bound = PlayerPrefs.GetString(BindingKey + pAccountName, string.Empty);
		if (bound.Length == 0)
		{
			Answer("SwitchingGoogleAccountFailedCallBack", "no such account: " + pAccountName);
			return;
		}
		string[] account = bound.Split(';');
		PlayerPrefs.SetString(AccountIdKey, account[0]);
		PlayerPrefs.SetString(AccountKeyKey, account[1]);
		PlayerPrefs.Save();
		Answer("SwitchingGoogleAccountSuccessfulCallBack", LocalAccountAnswer());
	}

	/// <summary>Binds the signed-in account to a Google account of this device that no other account is bound to.</summary>
	public static void LinkingGoogleAccount(string pAccountName)
	{
		string current = LocalAccount();
		if (!GetGoogleEmailAcount().Contains(pAccountName) || PlayerPrefs.GetString(BindingKey + pAccountName, current) != current)
		{
			Answer("BindingGoogleFailedCallBack", "not a free account of this device: " + pAccountName);
			return;
		}
		PlayerPrefs.SetString(BindingKey + pAccountName, current);
		PlayerPrefs.Save();
		Answer("BindingGoogleSuccessfulCallBack", pAccountName);
	}

	/// <summary>The device's Google accounts: one, named after the device's user.</summary>
	public static List<string> GetGoogleEmailAcount()
	{
		return new List<string> { Environment.UserName + "@" + Environment.MachineName };
	}

	public static bool IsPaymentReady()
	{
		return true;
	}

	/// <summary>Takes no money: the answer is a failed payment.</summary>
	public static void BuyProduct(string pProductId)
	{
		Answer("payFailedCallBack", pProductId);
	}

	/// <summary>The stand-in store sells nothing: the product list is empty.</summary>
	public static void GetProductList()
	{
		Answer("getProductCallBack", "[]");
	}

	/// <summary>
	/// Asks the event list of the platform's HTTP service (EventConfigUrl) and answers it as the event
	/// config; the answer is a failure when the service has no events or does not answer.
	/// </summary>
	public static void LoadEventConfig()
	{
		GameObject receiver = GameObject.Find(ReceiverName);
		if (receiver != null)
			receiver.GetComponent<MonoBehaviour>().StartCoroutine(LoadEvents());
	}

	private static IEnumerator LoadEvents()
	{
		WWW request = new WWW(EventConfigUrl);
		yield return request;
		string events = string.IsNullOrEmpty(request.error) ? request.text : null;
		request.Dispose();
		if (events == null || !HasEvents(events))
		{
			Answer("EventCarnivalCallBackFailed", "no event config");
			yield break;
		}
		Answer("EventCarnivalCallBackSuccessful", events);
	}

	private static bool HasEvents(string pJson)
	{
		try
		{
			using (JsonDocument document = JsonDocument.Parse(pJson))
			{
				JsonElement list;
				return document.RootElement.TryGetProperty("ActivityReport", out list) && list.ValueKind == JsonValueKind.Array && list.GetArrayLength() > 0;
			}
		}
		catch (JsonException)
		{
			return false;
		}
	}

	public static void OpenPushNotification()
	{
		IsPushNotificationOpen = true;
		Record("OpenPushNotification", null);
	}

	public static void AddShortcut() { Record("AddShortcut", null); }
	public static void LoadAdLog() { Record("LoadAdLog", null); }
	public static void LoadWebView(string pUrl) { Record("LoadWebView", pUrl); }
	public static void PrivacyPolicy() { Record("PrivacyPolicy", null); }
	public static void RateUs() { Record("RateUs", null); }
	public static void SendTicket() { Record("SendTicket", null); }
	public static void SupportLiveOnShop() { Record("SupportLiveOnShop", null); }
	public static void TapcashInit() { Record("TapcashInit", null); }
	public static void TapcashOfferWall() { Record("TapcashOfferWall", null); }
	public static void TapjoyInit() { Record("TapjoyInit", null); }
	public static void TapjoyOfferWall() { Record("TapjoyOfferWall", null); }
	public static void TermsofService() { Record("TermsofService", null); }
	public static void ThirdPartPayment() { Record("ThirdPartPayment", null); }
	public static void UpdateAppInStore(string pUrl) { Record("UpdateAppInStore", pUrl); }
	public static void VisitForum() { Record("VisitForum", null); }

	/// <summary>The signed-in account, "id;key": the device's own, made on first use, until a switch; kept in PlayerPrefs.</summary>
	private static string LocalAccount()
	{
		string id = PlayerPrefs.GetString(AccountIdKey, string.Empty);
		if (string.IsNullOrEmpty(id))
		{
			System.Random random = new System.Random();
			id = (100000000L + random.Next(0, 900000000)).ToString();
			PlayerPrefs.SetString(AccountIdKey, id);
			PlayerPrefs.SetString(AccountKeyKey, Guid.NewGuid().ToString("N"));
			PlayerPrefs.SetString(DeviceKey, Guid.NewGuid().ToString("N").Substring(0, 12));
			PlayerPrefs.Save();
		}
		return id + ";" + PlayerPrefs.GetString(AccountKeyKey, string.Empty);
	}

	private static string LocalAccountAnswer()
	{
		string account = LocalAccount();
		bool bound = GetGoogleEmailAcount().Exists(pName => PlayerPrefs.GetString(BindingKey + pName, string.Empty) == account);
		return account + ";" + PlayerPrefs.GetString(DeviceKey, string.Empty) + (bound ? ";1" : ";0");
	}

	private static void Record(string pName, string pArgument)
	{
		Calls.Add(pArgument == null ? pName : pName + ":" + pArgument);
	}

	private static void Answer(string pMethod, string pPayload)
	{
		GameObject receiver = GameObject.Find(ReceiverName);
		if (receiver != null)
			receiver.SendMessage(pMethod, pPayload);
	}
}
