/*
 * Holds the fields of the maintenance reply as raw strings, plus a login server list; Reset
 * returns every field to its default so one instance can be reused across requests.
 */
using System;
using System.Collections.Generic;
using System.Security;
using System.Security.Cryptography;

public class SopGameData {
	public string IsMaintain;
	public string MessageMaintaining;
	public string IsUpdate;
	public string UrlUpdate;
	public string Version;
	public string VersionPrompt;
	public string SizeClient;
	public string ContentUpdate;
	public string CashShowFlag;
	public string RateShowFlag;
	public string OfferShowFlag;
	public string VideoOfferShowFlag;
	public string LinkShowFlag;
	public string PromotionShowFlag;
	public string PromotionJson;
	public string BulletinContent;
	public List<SopLoginServerData> pLoginServerList;

	/// <summary>
	/// The list must exist before Reset runs, because Reset clears it in place and would throw on
	/// null.
	/// </summary>
	public SopGameData() {
		pLoginServerList = new List<SopLoginServerData>();
		Reset();
	}

	public void Reset() {
		IsMaintain = string.Empty;
		MessageMaintaining = string.Empty;
		IsUpdate = string.Empty;
		UrlUpdate = string.Empty;
		Version = "1.0.0";
		VersionPrompt = "1.0.0";
		SizeClient = string.Empty;
		ContentUpdate = string.Empty;
		CashShowFlag = string.Empty;
		RateShowFlag = string.Empty;
		OfferShowFlag = string.Empty;
		VideoOfferShowFlag = string.Empty;
		LinkShowFlag = string.Empty;
		BulletinContent = string.Empty;
		PromotionShowFlag = string.Empty;
		PromotionJson = string.Empty;		
		// Clear keeps the same list object, so anything holding a reference to it sees it emptied.
		pLoginServerList.Clear();
	}
}
