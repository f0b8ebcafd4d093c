/*
 * Runs the startup maintenance check. It requests the maintenance JSON, copies its Update block
 * into SopGameData and SopGameProperty, stores the login servers, then picks a popup, if any,
 * before setting IsMaintenanceCheckDone. A failed or unusable reply gets one retry with the next
 * URL index. A second failure falls back to values saved in PlayerPrefs by an earlier success.
 * Both paths end in MessageHandler, and the popup buttons finish, restart or leave the check.
 */
using System;
using System.Net;
using System.Text;
using System.Collections;
using UnityEngine;
using JALVEDOR.SOP;

public class SopGameMaintanceManager : MonoBehaviour {
	public const string LOGIN_SERVER_IP_KEY = "LoginServerIpAddress";
	public const string LOGIN_PORT_KEY = "LoginServerPort";
	public const string DATA_IS_SAVED_KEY = "GameDataIsSave";
	public const string CLIENT_VERSION_KEY = "ClientVersion";

	private static SopGameMaintanceManager instance;

	public SopJsonObject sopJsonObject;
	public SopGameData sopGameData;
	private int requestMessageCount;

	/// <summary>
	/// The first read creates a GameObject named _GameMaintanceManager with this component
	/// attached; later reads return that same component.
	/// </summary>
	public static SopGameMaintanceManager Instance {
		get {
			if (instance == null) {
				GameObject maintanceObject = new GameObject("_GameMaintanceManager");
				instance = maintanceObject.AddComponent<SopGameMaintanceManager> ();
			}
			return instance;
		}
	}
	/// <summary>
	/// Set false by Init and true only by MaintenanceCheckDone; while a popup is open it stays
	/// false until a button handler finishes the check.
	/// </summary>
	public static bool IsMaintenanceCheckDone { get; private set; }

	public void Init() {
		IsMaintenanceCheckDone = false;
		requestMessageCount = 0;
		RequestGameInfo();
	}

	/// <summary>
	/// Each attempt starts from Reset defaults with a fresh request object; values already pushed
	/// into SopGameProperty are not reset here.
	/// </summary>
	private void RequestGameInfo() {
		if (sopGameData == null) {
			sopGameData = new SopGameData();
		} else {
			sopGameData.Reset();
		}
		if(sopJsonObject != null) {
			sopJsonObject.Dispose();
		}
		sopJsonObject = new SopJsonObject();
		string pUrl = SopUrlHelper.getInstance().getMaintanceUrl(requestMessageCount);
		sopJsonObject.InitData(pUrl, OnRequestCallback, this);
	}
	
	/// <summary>
	/// A first failure with the count at 0 sets it to 1 and requests again; a failure at 1 goes to
	/// UseLocalGameData, so each Init runs at most two requests.
	/// </summary>
	private void OnRequestDataAgain() {
		if (requestMessageCount < 1) {
			requestMessageCount = requestMessageCount + 1;
			RequestGameInfo();
		} else {
			UseLocalGameData();
		}
	}

	private void OnRequestCallback(string pJsonString) {
		if (string.IsNullOrEmpty(pJsonString)) {
			OnRequestDataAgain();
		} else {
			HandleDataFromSopServer(pJsonString);
		}
	}

	private void QuitApp() {
		Application.Quit();
		System.Diagnostics.Process.GetCurrentProcess().Kill();
	}

	private void UpdateApp() {
		SopManager.Instance.UpdateAppInStore(sopGameData.UrlUpdate);
	}

	/// <summary>
	/// Reconnect restarts from URL index 0; the update cases open the store but leave the check
	/// unfinished; Advertising OK completes it.
	/// </summary>
	private void OnPopupOkButtonClick() {
		switch(GameConnectPop.GetPopupType()) {
			case GameConnectPopType.Reconnect:
			requestMessageCount = 0;
			RequestGameInfo();
			GameConnectPop.CloseWindow();
			break;
			case GameConnectPopType.Maintenance:
			QuitApp();
			break;
			case GameConnectPopType.ForceUpdate:
			case GameConnectPopType.RecommendUpdate:
			UpdateApp();
			break;
			case GameConnectPopType.Advertising:
			MaintenanceCheckDone();
			GameConnectPop.CloseWindow();
			break;
		}
	}

	/// <summary>
	/// Cancel on Maintenance or Reconnect only opens the forum link without closing the popup;
	/// RecommendUpdate cancel completes the check.
	/// </summary>
	private void OnPopupCancelButtonClick() {
		switch(GameConnectPop.GetPopupType()) {
			case GameConnectPopType.Maintenance:
			Application.OpenURL(SopUrlHelper.getInstance().getForumLinkUrl());
			break;
			case GameConnectPopType.Reconnect:
			Application.OpenURL(SopUrlHelper.getInstance().getForumLinkUrl());
			break;
			case GameConnectPopType.RecommendUpdate:
			MaintenanceCheckDone();
			GameConnectPop.CloseWindow();
			break;
		}
	}

	private void HandleDataFromSopServer(string pString) {
		bool isSuccess = false;
		try {
			Hashtable info = (Hashtable) MiniJSON.jsonDecode(pString);
			Hashtable maintanceInfo = null;
			// A reply lacking either Update or LoginServer counts as a failure and leads to a
			// retry, even if it parses.
			if (info != null && info.Contains("Update") && info.Contains("LoginServer")) {
				maintanceInfo = (Hashtable) info["Update"];
			}
			// An absent key keeps its Reset default; a non-string value makes its cast throw, and
			// the empty catch turns that into a failure.
			if(maintanceInfo != null) {
				if (maintanceInfo.Contains("isMaintain")) {
					sopGameData.IsMaintain = (string)maintanceInfo["isMaintain"];
				}
				if (maintanceInfo.Contains("Message")) {
					sopGameData.MessageMaintaining = (string)maintanceInfo["Message"];
				}
				if (maintanceInfo.Contains("isUpdate")) {
					sopGameData.IsUpdate = (string)maintanceInfo["isUpdate"];
				}
				if (maintanceInfo.Contains("url")) {
					sopGameData.UrlUpdate = (string)maintanceInfo["url"];
				}
				if (maintanceInfo.Contains("version")) {
					sopGameData.Version = (string)maintanceInfo["version"];
				}
				if (maintanceInfo.Contains("version_prompt")) {
					sopGameData.VersionPrompt = (string)maintanceInfo["version_prompt"];
				}
				if (maintanceInfo.Contains("size")) {
					sopGameData.SizeClient = (string)maintanceInfo["size"];
				}
				if (maintanceInfo.Contains("content")) {
					sopGameData.ContentUpdate = (string)maintanceInfo["content"];
				}
				if (maintanceInfo.Contains("VideoOfferShowFlag")) {
					sopGameData.VideoOfferShowFlag = (string)maintanceInfo["VideoOfferShowFlag"];
				}
				if (maintanceInfo.Contains("LinkShowFlag")) {
					sopGameData.LinkShowFlag = (string)maintanceInfo["LinkShowFlag"];
				}
				if (maintanceInfo.Contains("bulletin_content")) {
					sopGameData.BulletinContent = (string)maintanceInfo["bulletin_content"];
				}
				if (maintanceInfo.Contains("CashShowFlag")) {
					sopGameData.CashShowFlag = (string)maintanceInfo["CashShowFlag"];
					SopGameProperty.Instance.SetCashShowFlag(sopGameData.CashShowFlag);
				}
				if (maintanceInfo.Contains("RateShowFlag")) {
					sopGameData.RateShowFlag = (string)maintanceInfo["RateShowFlag"];
					SopGameProperty.Instance.SetRateShowFlag(sopGameData.RateShowFlag);
				}
				if (maintanceInfo.Contains("OfferShowFlag")) {
					sopGameData.OfferShowFlag = (string)maintanceInfo["OfferShowFlag"];
					SopGameProperty.Instance.SetOfferShowFlag(sopGameData.OfferShowFlag);
				}
				if (maintanceInfo.Contains("PromotionShowFlag")) {
					sopGameData.PromotionShowFlag = (string)maintanceInfo["PromotionShowFlag"];
					SopGameProperty.Instance.SetPromotionShowFlag(sopGameData.PromotionShowFlag);
				}
				if (maintanceInfo.Contains("Promotion")) {
					sopGameData.PromotionJson = (string)maintanceInfo["Promotion"];
					SopGameProperty.Instance.SetPromotionJSON(sopGameData.PromotionJson);
				}
				// The version is saved before the server list is read, so an exception in the list
				// still leaves the new version stored while the saved flag stays unset.
				OnSaveUpdateData();
				ArrayList serverListArray = (ArrayList) info["LoginServer"];
				if(serverListArray != null) {
					for(int i = 0; i < serverListArray.Count; i++) {
						maintanceInfo = (Hashtable) serverListArray[i];
						if(maintanceInfo != null) {
							SopLoginServerData serverData = new SopLoginServerData();
							// PORT may be a string or an int; any other type leaves Port at 0, and
							// a missing PORT makes GetType throw on null, failing the whole reply.
							if(maintanceInfo["PORT"].GetType() == typeof(string)) {
								serverData.Port = Convert.ToInt32((string) maintanceInfo["PORT"]);
							}
							if(maintanceInfo["PORT"].GetType() == typeof(int)) {
								serverData.Port = (int) maintanceInfo["PORT"];
							}
							serverData.IPAddress = (string) maintanceInfo["IP"];
							SopGameProperty.Instance.AddServerData(serverData);
						}
					}
					OnSaveLoginData();
				}
				// Written only after a full parse; UseLocalGameData checks this flag to know
				// whether saved values exist.
				SaveLocalString(SopGameMaintanceManager.DATA_IS_SAVED_KEY, "1");
				isSuccess = true;
			}
		} catch(Exception) {
		}
		if(!isSuccess) {
			OnRequestDataAgain();
		} else {
			MessageHandler();
		}
	}
	
	private void UseLocalGameData() {
		string data = string.Empty;
		SopLoginServerData serverData = new SopLoginServerData();
		// With no past success, MessageHandler runs on the defaults from the last Reset: no
		// maintenance popup, and both versions read "1.0.0".
		if(string.IsNullOrEmpty(GetLoaclSaveString(SopGameMaintanceManager.DATA_IS_SAVED_KEY))) {
			MessageHandler();
			return;
		}
		// The saved version is only checked for presence; both version fields then take the
		// client's own version from SopGameProperty.
		data = GetLoaclSaveString(SopGameMaintanceManager.CLIENT_VERSION_KEY);
		if(!string.IsNullOrEmpty(data)) {
			sopGameData.Version = SopGameProperty.Instance.Version;
			sopGameData.VersionPrompt = SopGameProperty.Instance.Version;
		}
		data = GetLoaclSaveString(SopGameMaintanceManager.LOGIN_SERVER_IP_KEY);
		if(!string.IsNullOrEmpty(data)) {
			serverData.IPAddress = data;
		}
		data = GetLoaclSaveString(SopGameMaintanceManager.LOGIN_PORT_KEY);
		if(!string.IsNullOrEmpty(data)) {
			// A stored port that is not a number makes Convert.ToInt32 throw, and nothing in this
			// method catches it.
			serverData.Port = Convert.ToInt32(data);
		}
		SopGameProperty.Instance.AddServerData(serverData);
		MessageHandler();
	}

	/// <summary>
	/// Each check in turn either shows its popup and returns or falls through: maintenance, forced
	/// update, recommended update, bulletin. Example: with converted versions latest 120, minimum
	/// 110 and current 115, the minimum is not above current but the latest is, so RecommendUpdate
	/// opens.
	/// </summary>
	private void MessageHandler() {
		if(!SopManager.IsEnable) {
			MaintenanceCheckDone();
			return;
		}
		// Trimming turns a whitespace-only bulletin into empty, so no Advertising popup opens for
		// it.
		if(sopGameData.BulletinContent.Length > 0) {
			sopGameData.BulletinContent = sopGameData.BulletinContent.Trim();
		}
		if(sopGameData.IsMaintain == "1") {
			GameConnectPop.OpenWindow(GameConnectPopType.Maintenance, OnPopupOkButtonClick,
				OnPopupCancelButtonClick, sopGameData.MessageMaintaining);
			return;
		}
		int pLatestVersion = SopGameProperty.VersionStrToInt(sopGameData.Version);
		int pMininumVersion = SopGameProperty.VersionStrToInt(sopGameData.VersionPrompt);
		int pCurrentVersion = SopGameProperty.Instance.VersionInt;
		if(pMininumVersion > pCurrentVersion) {
			RequireUpdate();
			return;
		}
		if(pLatestVersion > pCurrentVersion) {
			GameConnectPop.OpenWindow(GameConnectPopType.RecommendUpdate, OnPopupOkButtonClick,
				OnPopupCancelButtonClick, sopGameData.ContentUpdate);
			return;
		}
		if(!string.IsNullOrEmpty(sopGameData.BulletinContent)) {
			GameConnectPop.OpenWindow(GameConnectPopType.Advertising, OnPopupOkButtonClick,
				OnPopupCancelButtonClick, sopGameData.BulletinContent);
			return;
		}
		MaintenanceCheckDone();
	}

	/// <summary>
	/// The cancel handler has no ForceUpdate case, so this popup never completes the check; its OK
	/// only opens the store.
	/// </summary>
	public void RequireUpdate() {
		GameConnectPop.OpenWindow(GameConnectPopType.ForceUpdate, OnPopupOkButtonClick,
			OnPopupCancelButtonClick, sopGameData.ContentUpdate);
	}

	private void MaintenanceCheckDone() {
		IsMaintenanceCheckDone = true;
	}

	//Load and Save
	private void OnSaveUpdateData() {
		SaveLocalString(SopGameMaintanceManager.CLIENT_VERSION_KEY, sopGameData.Version.ToString());
	}

	private void OnSaveLoginData() {
		SopLoginServerData pLoginServer = SopGameProperty.Instance.GetLoginServerData();
		SaveLocalString(SopGameMaintanceManager.LOGIN_SERVER_IP_KEY, pLoginServer.IPAddress);
		SaveLocalString(SopGameMaintanceManager.LOGIN_PORT_KEY, pLoginServer.Port.ToString());
	}

	public static string GetLoaclSaveString(string p_strKey) {
		string value = string.Empty;
		try {
			value = PlayerPrefs.GetString(p_strKey);
		} catch(PlayerPrefsException) {
		}
		return value;
	}

	/// <summary>
	/// Save runs even after a failed SetString; the result reports only whether SetString threw.
	/// </summary>
	public static bool SaveLocalString(string p_strKey, string p_strValue) {
		bool pSuccess = true;
		try {
			PlayerPrefs.SetString(p_strKey, p_strValue);
		} catch(PlayerPrefsException ex) {
			pSuccess = false;
			SopDebugLog.Log(ex.Message);
		}
		PlayerPrefs.Save();
		return pSuccess;
	}

	private void DebugLog(string pString) {
		SopDebugLog.Log(pString);
	}
}
