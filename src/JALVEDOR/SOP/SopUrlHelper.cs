using System;

namespace JALVEDOR.SOP
{
	/// <summary>
	/// Builds the address of every platform (SOP) web request: maintenance, sign-in, binding, key check,
	/// bug and AdX collection, purchase notification, promotions, events and the browser links.
	/// All of them sit under one base address, <see cref="BaseUrl"/>, which the host (or a test) sets
	/// before the platform layer starts; it defaults to the stand-in HTTP service on this machine.
	/// </summary>
	public class SopUrlHelper
	{
		/// <summary>Where the stand-in HTTP service listens unless the host says otherwise.</summary>
		public const string DEFAULT_BASE_URL = "http://127.0.0.1:47080";

		private static SopUrlHelper instance;
		private static string baseUrl = DEFAULT_BASE_URL;

		/// <summary>
		/// Scheme, host and port of the platform web service, without a trailing slash.
		/// </summary>
		public static string BaseUrl
		{
			get { return baseUrl; }
			set { baseUrl = string.IsNullOrEmpty(value) ? DEFAULT_BASE_URL : value.TrimEnd('/'); }
		}

		public static SopUrlHelper getInstance()
		{
			if (instance == null)
			{
				instance = new SopUrlHelper();
			}
			return instance;
		}

		/// <summary>
		/// Maintenance/config request; pIndex is the attempt (0 first, 1 on the retry).
		/// </summary>
		public string getMaintanceUrl(int pIndex)
		{
			return Url("/sop/maintenance", "index", pIndex.ToString(), "game_id", SopGameProperty.GameId, "version", SopGameProperty.Instance.Version);
		}

		public string getAnonymousLoginUrl(string pGuest, string pKey, string pData, string pDeviceType, string pGameId, string pKeepTime)
		{
			return Url("/sop/login/anonymous", "guest", pGuest, "m_key", pKey, "m_data", pData, "device_type", pDeviceType, "game_id", pGameId, "keep_time", pKeepTime);
		}

		public string getGooglePlayLoginUrl(string pAccountId, string pGuest, string pKey, string pData, string pDeviceType, string pGameId, string pKeepTime)
		{
			return Url("/sop/login/googleplay", "account", pAccountId, "guest", pGuest, "m_key", pKey, "m_data", pData, "device_type", pDeviceType, "game_id", pGameId, "keep_time", pKeepTime);
		}

		public string getGameCenterLoginUrl(string pAccountId, string pGuest, string pKey, string pData, string pGameId, string pKeepTime)
		{
			return Url("/sop/login/gamecenter", "account", pAccountId, "guest", pGuest, "m_key", pKey, "m_data", pData, "game_id", pGameId, "keep_time", pKeepTime);
		}

		public string getCheckingAccessKeyIsExpired(string pAccessKey)
		{
			return Url("/sop/login/check", "access_key", pAccessKey);
		}

		public string getBindToJalvedorByKey(string pSignedKey, string pBindKey, string pType, string pKey, string pData)
		{
			return Url("/sop/bind", "signed_key", pSignedKey, "b_key", pBindKey, "s_type", pType, "m_key", pKey, "m_data", pData);
		}

		public string getGuestBindToJalvedorByThirdKey(string pSignedKey, string pBindKey, string pType)
		{
			return Url("/sop/bind/guest", "signed_key", pSignedKey, "b_key", pBindKey, "s_type", pType);
		}

		public string checkHasBindByThirdPartIdAndGameId(string pThirdPartId, string pGameId)
		{
			return Url("/sop/bind/check", "b_key", pThirdPartId, "game_id", pGameId);
		}

		/// <summary>Platform type sent with a binding: which store account the player binds.</summary>
		public string getPlatformType()
		{
			return SopGameProperty.PlayerDeviceType == "Android" ? "googleplay" : "gamecenter";
		}

		/// <summary>pReferral comes already escaped from the caller.</summary>
		public string getAdxCollectUrl(string pReferral)
		{
			return BaseUrl + "/sop/adx?game_id=" + Uri.EscapeDataString(SopGameProperty.GameId) + "&referral=" + pReferral;
		}

		public string getBugCollectUrl()
		{
			return Url("/sop/bug");
		}

		public string getBuyNotifyUrl()
		{
			return Url("/sop/buy/notify", "game_id", SopGameProperty.GameId);
		}

		public string getShopPromotionUrl()
		{
			return Url("/sop/shop/promotion", "game_id", SopGameProperty.GameId);
		}

		/// <summary>Event list; pIndex is the attempt, as for the maintenance request.</summary>
		public string getEventCarnivalUrl(int pIndex)
		{
			return Url("/sop/event", "index", pIndex.ToString(), "game_id", SopGameProperty.GameId);
		}

		public string getAppPromotionUrl()
		{
			return Url("/sop/app/promotion", "game_id", SopGameProperty.GameId);
		}

		public string getThirdPartPaymentUrl()
		{
			return Url("/sop/payment", "game_id", SopGameProperty.GameId, "iggid", SopGameProperty.Instance.JalvedorId);
		}

		public string getForumLinkUrl()
		{
			return Url("/sop/page/forum");
		}

		public string getLiveSupportInShopUrl()
		{
			return Url("/sop/page/support", "from", "shop", "iggid", SopGameProperty.Instance.JalvedorId);
		}

		public string getLiveSupportInLoginUrl()
		{
			return Url("/sop/page/support", "from", "login", "iggid", SopGameProperty.Instance.JalvedorId);
		}

		public string getTicketSystemUrl()
		{
			return Url("/sop/page/ticket", "iggid", SopGameProperty.Instance.JalvedorId);
		}

		public string getTermsofServiceUrl()
		{
			return Url("/sop/page/terms");
		}

		public string getPrivacyPolicyUrl()
		{
			return Url("/sop/page/privacy");
		}

		/// <summary>
		/// Base address + path, then the name/value pairs as an escaped query.
		/// </summary>
		private static string Url(string pPath, params string[] pNamesAndValues)
		{
			System.Text.StringBuilder url = new System.Text.StringBuilder(BaseUrl).Append(pPath);
			for (int i = 0; i + 1 < pNamesAndValues.Length; i += 2)
			{
				url.Append(i == 0 ? '?' : '&').Append(pNamesAndValues[i]).Append('=').Append(Uri.EscapeDataString(pNamesAndValues[i + 1] ?? string.Empty));
			}
			return url.ToString();
		}
	}
}
