/*
 * Holds game-wide settings for a Unity client in one lazily created shared instance: fixed
 * identifiers and version, server-supplied display flags, session identity, currency and a list of
 * login servers. Callers fill state through the Set methods and AddServerData, then read it back
 * through properties. Each display flag counts as on only when its string is exactly "1". The
 * signed key falls back to a PlayerPrefs value when empty, and version strings are packed into
 * integers so they compare numerically.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using JALVEDOR.SOP;

//游戏相关属性
public class SopGameProperty
{
	public static SopGameProperty Instance {
		get {
			// Created on first access. The constructor is public, so other instances can still be
			// made apart from this shared one.
			if(instance == null) {
				instance = new SopGameProperty();
			}
			return instance;
		}
	}

	private const string adxAppSignatureKey = "ADX_APP_SIGNATURE_KEY";
	private const string gameIdAndroid = "ANDROID_GAME_ID";
	private const uint versionPromptCode = 1300;
	private string version = "1.4";
	private bool isEventCarnivalOpen;
	private const string deviceTypeAndroid = "Android";
	private const string adxClientId = "ADX_CLIENT_ID";
	private const string itunesId = "ITUNES_APP_ID";
	private const string gameName = "Clash of Gangs";
	public string cashShowFlag;
	public string rateShowFlag;
	public string offerShowFlag;
	public string promotionShowFlag;
	public string promotionJson;
	
	/// <summary>
	/// Returned by GetLoginServerData whenever no servers have been added to LoginServerList.
	/// </summary>
	private SopLoginServerData DefaultLoginServerData = new SopLoginServerData("203.0.113.10", 5999);
	public List<SopLoginServerData> LoginServerList;

	public SopGameProperty()
	{
		LoginServerList = new List<SopLoginServerData>();
	}
	private static SopGameProperty instance;
	//the device model string in the server
	private GameCurrency currency;
	private string deviceModel = string.Empty;
	private string language = string.Empty;
	//JALVEDOR
	private string jalvedorId = string.Empty;
	//auth token
	private string signedKey = string.Empty;
	//game info
	private string gameInfo = string.Empty;
	//name
	private string name = string.Empty;
	public string binded = string.Empty;
	public string macAddress = string.Empty;
	public void InitEmpty()
	{
		
	}
	//Cash flag
	public bool IsCashShowFlag{
		get{
			// Any other value reads as false, including null before SetCashShowFlag has run. The
			// three flags below follow the same rule.
			if(cashShowFlag == "1"){
				return true;
			}
			else{
				return false;
			}
		}
	}
	//Rate Flag
	public bool IsRateShowFlag{
		get{
			if(rateShowFlag == "1"){
				return true;
			}
			else{
				return false;
			}
		}
	}
	public bool IsOfferShowFlag{
		get{
			if(offerShowFlag == "1"){
				return true;
			}
			else{
				return false;
			}
		}
	}
	public bool IsPromotionShowFlag{
		get{
			if(promotionShowFlag == "1"){
				return true;
			}
			else{
				return false;
			}
		}
	}
	public bool IsBind{
		get{
			// With the SDK enabled, the bind state comes from the string stored by SetBind.
			// Otherwise it is taken from SopLoginAndBindHelper.
			if(SopManager.IsSdkEnable)
			{
				if(binded == "1")
				{
					return true;
				}
				else{
					return false;
				}
			}
			else
			{
				return SopLoginAndBindHelper.Instance.IsBinded;
			}
		}
	}
	public string MacAddress
	{
		get{
			return macAddress;
		}
	}
	public void SetMacAddress(string pMacAddress){
		macAddress = pMacAddress;
	}
	public void SetBind(string pBinded)
	{
		binded = pBinded;
	}
	//Rate flag
	public void SetRateShowFlag(string pRateShowFlag){
		rateShowFlag = pRateShowFlag;
	}
	//Cash flag
	public void SetCashShowFlag(string pCashShowFlag){
		cashShowFlag = pCashShowFlag;
	}
	//Offer flag
	public void SetOfferShowFlag(string pOfferShowFlag){
		offerShowFlag = pOfferShowFlag;
	}
	//Promotion flag
	public void SetPromotionShowFlag(string pPromotionShowFlag){
		promotionShowFlag = pPromotionShowFlag;
	}
	//Promotion JSON
	public void SetPromotionJSON(string pPromotionJson){
		promotionJson = pPromotionJson;
	}
	public bool IsEventCarnivalOpen
	{
		get{
			return isEventCarnivalOpen;
		}
	}
	public void AddServerData(SopLoginServerData pData)
	{
		LoginServerList.Add(pData);
	}
	public SopLoginServerData GetLoginServerData()
	{
		SopLoginServerData result = DefaultLoginServerData;
		// The int overload of Random.Range excludes its upper bound, so with three servers the
		// index is 0, 1 or 2. With an empty list, Range(0,0) gives 0, and the Count check below
		// returns the default server instead of indexing.
		int randomIndex = UnityEngine.Random.Range(0,LoginServerList.Count);
		if(randomIndex >= LoginServerList.Count){
			randomIndex = 0;
		}
		if(LoginServerList.Count != 0){
			result = LoginServerList[randomIndex];
		}else{
			result = DefaultLoginServerData;
		}
		return result;
	}
	//currency
	public GameCurrency Currency
	{
		get{
			return currency;
		}
	}
	public string CurrencyString
	{
		get{
			return GetCurrencyString(currency);
		}
	}
	private string GetCurrencyString(GameCurrency pCurrency)
	{
		string result = string.Empty;

		switch(pCurrency)
		{
		case GameCurrency.CAD:
			result = "CAD";
			break;
		case GameCurrency.USD:
			result = "USD";
			break;
		case GameCurrency.TWD:
			result = "TWD";
			break;
		case GameCurrency.EUR:
			result = "EUR";
			break;
		case GameCurrency.RUB:
			result = "RUB";
			break;
		// Currencies without a case here are reported as "USD".
		default:
			result = "USD";
			break;
		}

		return result;
	}
	public string DeviceModel
	{
		get{
			return deviceModel;
		}
	}
	public string Language
	{
		get{
			return language;
		}
	}
	public string Name
	{
		get
		{
			return name;
		}
	}
	public string JalvedorId
	{
		get{
			return jalvedorId;
		}
	}
	public string SignedKey
	{
		get{
			// A null or empty key is looked up under "ACCESSKEY" and cached. If the stored value
			// is also empty, the lookup repeats on every read.
			if(string.IsNullOrEmpty(signedKey))
			{
				signedKey = GetLoaclSaveString("ACCESSKEY");
			}
			return signedKey;
		}
	}
	public string GameInfo
	{
		get{
			return gameInfo;
		}
	}
	public static string ItunesId
	{
		get{
			return itunesId;
		}
	}
	public static string AdxClientId
	{
		get{
			return adxClientId;
		}
	}
	public string AdxAppSignatureKey
	{
		get{
			return adxAppSignatureKey;
		}
	}
	public string Version
	{
		get{
			return version.ToString();
		}
	}
	public string VersionString
	{
		get{
			return (string)("Version "+version.ToString());
		}
	}
	public int VersionInt
	{
		get{
			return VersionStrToInt(version);
		}
	}
	public uint GetVersionPromptCode()
	{
		return versionPromptCode;
	}
	public static string PlayerDeviceType
	{
		get{
			return deviceTypeAndroid;	
		}
	}
	public string GameName
	{
		get{
			return gameName;
        }
    }
    public static string GameId
    {
        get
        {
            return gameIdAndroid;
        }
    }
	#region setter

	public void SetEventIsOpen(bool pIsOpen){
		isEventCarnivalOpen = pIsOpen;
	}
	public void SetJalvedorId(string pString){
		jalvedorId = pString;
	}
	public void SetSignedKey(string pString){
		signedKey = pString;
	}
	public void SetGameInfo(string pString){
		gameInfo = pString;
	}
	
	public bool CompareVersion(string v1,string v2)
	{
		int c1 = VersionStrToInt(v1);
		int c2 = VersionStrToInt(v2);
		// True only when v1 is strictly newer than v2. Equal versions give false.
		return c1>c2?true:false;
	}
	/// <summary>
	/// Each dot-separated part becomes a group of three decimal digits. The loop runs until the
	/// string is consumed and at least three groups are closed, so missing parts count as zero. For
	/// "1.4", '1' closes at the dot (c=1), '4' closes at the end (c=1004), and one extra pass
	/// closes an empty group (c=1004000). "1.4.2" gives 1004002. Each part beyond the third
	/// multiplies the result by another 1000.
	/// </summary>
	public static int VersionStrToInt(string version){
		int c = 0;
		int cc = 0;
		int count = 0;
		for(int i = 0,cou=3;i<version.Length||count<cou;++i)
		{
			if(i < version.Length && version[i] != '.'){
				cc*=10;
				// Subtracting 48 turns the characters '0' to '9' into the values 0 to 9.
				cc+=version[i]-48;
			}else{
				count+=1;
				c*=1000;
				c+=cc;
				cc=0;
			}
		}
		return c;
	}
	#endregion
	
	#region 本地获取
	/// <summary>
	/// 从本地获取字符串
	/// </summary>
	/// <returns>
	/// 字符串
	/// </returns>
	/// <param name='p_strKey'>
	/// 字符关键键.
	/// </param>
	public static string GetLoaclSaveString(string p_strKey)
	{
		string value = string.Empty;
		
		try
		{
			// PlayerPrefs.GetString returns an empty string for a missing key. A
			// PlayerPrefsException is caught below, so callers also get an empty string in that
			// case.
			value = PlayerPrefs.GetString(p_strKey);
			if (value == string.Empty)
			{
			}
		}
		catch (PlayerPrefsException)
		{
		}
		
		return value;
	}
	#endregion
}
