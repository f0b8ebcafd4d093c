using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using JALVEDOR.ZenriTia.UI;
using JALVEDOR.NC;

namespace JALVEDOR.SOP
{
	/// <summary>
	/// Sop manager.
	/// </summary>
	public class SopManager : MonoBehaviour
	{
		/// <summary>
		/// The instance in sopmanager.
		/// </summary>
		private static SopManager	instance;
		
		/// <summary>
		/// The shared data container.
		/// </summary>
		private JALVEDOR.DC.DataContainer<JALVEDOR.ZenriTia.SharedData.EventCarnivalData> sharedDataContainer;

		/// <summary>
		/// The Sop manager is ready.
		/// </summary>
		private bool IsSopManagerReady = false;
		
		/// <summary>
		/// The p shop stash data container.
		/// </summary>
		private JALVEDOR.DC.DataContainer<JALVEDOR.ZenriTia.SharedData.ShopStashData> pShopStashDataContainer;
		
		/// <summary>
		/// Gets the p shop stash data.
		/// </summary>
		/// <value>
		/// The p shop stash data container.
		/// </value>
		private JALVEDOR.ZenriTia.SharedData.ShopStashData pShopStashData
        {
			get;
			set;
		}

		private static bool _IsEnable = true;
		private static bool _IsSdkEnable = true;
		public static bool IsSdkEnable
		{
			get
			{
				return _IsSdkEnable;
			}
			set
			{
				_IsSdkEnable = value;
			}
		}
		
		public static bool IsEnable
		{
			get{
				return _IsEnable;
			}
			set
			{
				_IsEnable = value;
			}
		}

		/// <summary>
		/// Gets the singleton instance.
		/// </summary>
		/// <value>The instance.</value>
		public static SopManager Instance 
		{
			get 
			{
				// Reading Instance creates the manager on first use, so it never returns null.
				return Create ();
			}
		}
		
		public static SopManager Create ()
		{
			// Init runs once per created instance; if the object is destroyed, the next access
			// builds and initialises a new one.
			if (instance == null) 
			{
				GameObject cgObject = new GameObject ("_SopManager");
				instance = cgObject.AddComponent<SopManager> ();
				instance.Init();
			}
			return instance;
		}

		/// <summary>
		/// Gets a value indicating whether this instance is sop login ready.
		/// </summary>
		/// <value>
		/// <c>true</c> if this instance is sop login ready; otherwise, <c>false</c>.
		/// </value>
		public bool SopLoginIsReady 
		{
			get
			{
				// With the manager disabled, login is reported as ready so callers do not wait on
				// it.
				if (IsEnable) 
				{
					// Ready state comes from this class only when the SDK is on; otherwise the
					// helper owns it.
					if(IsSdkEnable){
						return IsSopManagerReady;
					}else{
						return	SopLoginAndBindHelper.Instance.SopLoginIsReady;
					}
				}else
				{
					return true;
				}
			}
		}
		
		/// <summary>
		/// Launchs the metaps offer wall.
		/// </summary>
		public void LaunchMetapsOfferWall ()
		{
		}
		
		/// <summary>
		/// Inits the tapjoy.
		/// </summary>
		private void InitTapjoy ()
		{
			if (IsSdkEnable) {
				IGGSDKPlugin.TapjoyInit ();
			} else {
				SopTapjoyManager.Instance.InitEmpty();
			}
		}
		
		/// <summary>
		/// Inits adx.
		/// </summary>
		private void InitAdx ()
		{
			AdXTracking.reportAppOpen (SopGameProperty.Instance.AdxAppSignatureKey, SopGameProperty.AdxClientId, SopGameProperty.ItunesId);
			AdXTracking.SendAdXEvent (SopGameProperty.Instance.AdxAppSignatureKey, SopGameProperty.AdxClientId, "Launch", string.Empty, string.Empty);
		}
		
		/// <summary>
		/// Gets the loacl save string.
		/// </summary>
		/// <returns>The loacl save string.</returns>
		/// <param name="p_strKey">P_str key.</param>
		public static string GetLoaclSaveString (string p_strKey)
		{
			string save = string.Empty;
			try {
				// Returns an empty string when the key is missing or prefs throw.
				save = PlayerPrefs.GetString (p_strKey);
			} catch (PlayerPrefsException) {
			}
			return save;
		}
		
		/// <summary>
		/// Saves the local string.
		/// </summary>
		/// <returns>The local string.</returns>
		/// <param name="p_strKey">P_str key.</param>
		/// <param name="p_strValue">P_str value.</param>
		public static bool SaveLocalString (string p_strKey, string p_strValue)
		{
			bool status = true;
			try {
				PlayerPrefs.SetString (p_strKey, p_strValue);
			}
			catch (PlayerPrefsException) {
				status = false;
			}
			// Save is called even when SetString failed, so other pending prefs still reach disk.
			PlayerPrefs.Save ();
			return status;
		}
		
		/// <summary>
		/// Inits the facebook.
		/// </summary>
		private void InitFacebook ()
		{
		}
		
		/// <summary>
		/// Inits the delegate.
		/// </summary>
		private void InitDelegate ()
		{
		}
		
		/// <summary>
		/// Init this instance.
		/// </summary>
		public void Init ()
		{
			// Listeners and data containers are registered only when enabled; OnDestroy checks the
			// same flag so adds and removes stay paired.
			if (_IsEnable) 
			{
				NotificationCenter.Instance.AddListener ("JALVEDOR.NC.ZenriTia.ServerTimeNotification.SERVER_TIME_UPDATED", OnUpdateServertime);
				NotificationCenter.Instance.AddListener<string> ("JALVEDOR.NC.Manager.Sop.MSG_REQUEST_BUY_POINTS", OnRequestBuyPoints);
				NotificationCenter.Instance.AddListener ("JALVEDOR.NC.Manager.GiftBox.GIFTBOX_REQUEST_REWARD_FREE_GOLD", LaunchFreeGoldOfferWall);

				// The stash container must exist before any shop callback arrives, since the
				// handlers write into it and notify through it.
				pShopStashData = new JALVEDOR.ZenriTia.SharedData.ShopStashData();
				pShopStashDataContainer = JALVEDOR.DC.DataCenter.Instance.CreateData <JALVEDOR.ZenriTia.SharedData.ShopStashData>("JALVEDOR.SharedData.ShopStashData", pShopStashData );
				
				// The SDK path signs in at once with auto login; the other path initialises the
				// helper objects and asks for shop promotions.
				if(IsSdkEnable){
            		//JALVEDOR-SDK
					IGGSDKPlugin.InitPlugin ();
					JALVEDORGameSDK.Instance.InitEmpty ();
					JALVEDORGameSDK.Instance.AutoLoginSuccessful += OnAutoLoginSuccessful;
					JALVEDORGameSDK.Instance.AutoLoginFailed += OnAutoLoginFailed;
					JALVEDORGameSDK.Instance.GuestLoginSuccessful += this.OnGuestLoginSuccessful;
					JALVEDORGameSDK.Instance.GuestLoginFailed += this.OnGuestLoginFailed;
					JALVEDORGameSDK.Instance.GoogleAccountLoginSuccessful += this.OnGoogleAccountLoginSuccessful;
					JALVEDORGameSDK.Instance.GoogleAccountLoginFailed += this.OnGoogleAccountLoginFailed;
					JALVEDORGameSDK.Instance.SwitchingGoogleAccountCancel += this.OnSwitchingGoogleAccountCancel;
					JALVEDORGameSDK.Instance.LinkGoogleAccountSuccessful += OnLinkGoogleAccountSuccessful;
					JALVEDORGameSDK.Instance.LinkGoogleAccountFailed += this.OnLinkGoogleAccountFailed;
					JALVEDORGameSDK.Instance.RateUsSucceeded += this.RateGooglePlayApplicationSucceeded;
					JALVEDORGameSDK.Instance.BuyPurchaseSuccessful += OnBuyPurchaseSuccessful;
					JALVEDORGameSDK.Instance.PayGatewayFailedCallBack += OnPayGatewayFailedCallBack;
					JALVEDORGameSDK.Instance.EventCarnivalCallBack += this.OnEventCarnivalCallBack;
					JALVEDORGameSDK.Instance.GameMaintanceCallBack += this.OnGameMaintanceCallBack;
					JALVEDORGameSDK.Instance.BuyPurchaseFailed += OnBuyPurchaseFailed;
					JALVEDORGameSDK.Instance.PurchaseItemList += OnPurchaseItemList;
					JALVEDORGameSDK.Instance.PreparingPaymentFailed += OnPreparingPaymentFailed;
					// Handlers are attached before the login call, so a callback raised during
					// login is not missed.
					IGGSDKLogin ();
				}else{
					//Sop-SDK
					SopLoginAndBindHelper.Instance.InitData();
					SopMessageNotification.Instance.InitEmpty();
					SopBillManager.Instance.InitData();
					SopBillManager.Instance.OnRequestShopPromotion();
					SopBillManager.Instance.OnStoreItemPurchaseSuccessful += OnMallPointPurchaseSuccessful;
					SopBillManager.Instance.OnStoreItemPurchaseCancelled += OnMallPointPurchaseCancelled;
					SopBillManager.Instance.OnStoreItemPurchaseFailed += OnMallPointPurchaseFailed;
					InitAdx();
				}
			}
		}
		
		/// <summary>
		/// Raises the destroy event.
		/// </summary>
		private void OnDestroy ()
		{
			// OnDestroy does not detach PayGatewayFailedCallBack or PreparingPaymentFailed, and
			// the server time listener is removed only by its own handler.
			if (_IsEnable) 
			{
				NotificationCenter.Instance.RemoveListener<string> ("JALVEDOR.NC.Manager.Sop.MSG_REQUEST_BUY_POINTS", OnRequestBuyPoints);
				NotificationCenter.Instance.RemoveListener ("JALVEDOR.NC.Manager.GiftBox.GIFTBOX_REQUEST_REWARD_FREE_GOLD", LaunchFreeGoldOfferWall);
				if(IsSdkEnable){
					JALVEDORGameSDK.Instance.AutoLoginSuccessful -= OnAutoLoginSuccessful;
					JALVEDORGameSDK.Instance.AutoLoginFailed -= OnAutoLoginFailed;
					JALVEDORGameSDK.Instance.GuestLoginSuccessful -= this.OnGuestLoginSuccessful;
					JALVEDORGameSDK.Instance.GuestLoginFailed -= this.OnGuestLoginFailed;
					JALVEDORGameSDK.Instance.GoogleAccountLoginSuccessful -= this.OnGoogleAccountLoginSuccessful;
					JALVEDORGameSDK.Instance.GoogleAccountLoginFailed -= this.OnGoogleAccountLoginFailed;
					JALVEDORGameSDK.Instance.SwitchingGoogleAccountCancel -= this.OnSwitchingGoogleAccountCancel;
					JALVEDORGameSDK.Instance.LinkGoogleAccountSuccessful -= OnLinkGoogleAccountSuccessful;
					JALVEDORGameSDK.Instance.LinkGoogleAccountFailed -= this.OnLinkGoogleAccountFailed;
					JALVEDORGameSDK.Instance.EventCarnivalCallBack -= this.OnEventCarnivalCallBack;
					JALVEDORGameSDK.Instance.GameMaintanceCallBack -= this.OnGameMaintanceCallBack;
					JALVEDORGameSDK.Instance.BuyPurchaseSuccessful -= OnBuyPurchaseSuccessful;
					JALVEDORGameSDK.Instance.BuyPurchaseFailed -= OnBuyPurchaseFailed;
					JALVEDORGameSDK.Instance.PurchaseItemList -= OnPurchaseItemList;
					JALVEDORGameSDK.Instance.RateUsSucceeded -= this.RateGooglePlayApplicationSucceeded;
				}else{
					SopBillManager.Instance.OnStoreItemPurchaseSuccessful -= OnMallPointPurchaseSuccessful;
					SopBillManager.Instance.OnStoreItemPurchaseCancelled -= OnMallPointPurchaseCancelled;
					SopBillManager.Instance.OnStoreItemPurchaseFailed -= OnMallPointPurchaseFailed;
				}
			}
		}

		/// <summary>
		/// Raises the update servertime event.
		/// </summary>
		private void OnUpdateServertime ()
		{
			// The listener removes itself, so the pruning runs only on the first server time
			// update after Init.
			NotificationCenter.Instance.RemoveListener ("JALVEDOR.NC.ZenriTia.ServerTimeNotification.SERVER_TIME_UPDATED", OnUpdateServertime);
			// The container is fetched lazily because it is created in InitEventData, which runs
			// only after a successful auto login.
			if (sharedDataContainer == null) {
				sharedDataContainer = JALVEDOR.DC.DataCenter.Instance.GetData<JALVEDOR.ZenriTia.SharedData.EventCarnivalData> ("JALVEDOR.SharedData.EventCarnivalData");
			}
			
			// Expired or not-yet-started events are removed in place from the shared list;
			// stepping the index back after RemoveAt keeps the next item from being skipped.
			List<JALVEDOR.ZenriTia.SharedData.EventCarnivalItemData> eventList = sharedDataContainer.Data.GetList ();
			for (int i = 0; i < eventList.Count; i++) {
				JALVEDOR.ZenriTia.SharedData.EventCarnivalItemData itemData = eventList [i];
				if (IsValidByCheckingDataLimit (itemData.StartTime, itemData.EndTime) == false) {
					eventList.RemoveAt (i);
					i--;
				}
			}
		}

		/// <summary>
		/// Debug the specified log string.
		/// </summary>
		/// <param name="str">String.</param>
		public void DebugLog (string str)
		{
		}
		
		/// <summary>
		/// Raises the select google account event.
		/// </summary>
		public void ShowGoogleAccount ()
		{
			DebugLog ("ShowGoogleAccount");
			SopMessageNotification.Instance.ShowGoogleAcount();
		}

		/// <summary>
		/// Updates the store (iphone only)
		/// </summary>
		/// <param name="pUrl">P URL.</param>
		public void UpdateAppInStore (string pUrl)
		{
			IGGSDKPlugin.UpdateAppInStore (pUrl);
		}
				
		/// <summary>
		/// Launchs the tapcash offer wall.
		/// </summary>
		public void LaunchTapcashOfferWall ()
		{
			IGGSDKPlugin.TapcashOfferWall ();
		}
		
		/// <summary>
		/// Launchs the tapjoy offer wall.
		/// </summary>
		public void LaunchTapjoyOfferWall ()
		{
			IGGSDKPlugin.TapjoyOfferWall ();
		}
		
		/// <summary>
		/// Tapcash the init.
		/// </summary>
		public void TapcashInit ()
		{
			IGGSDKPlugin.TapcashInit ();
		}
		
		/// <summary>
		/// Launchs the free gold offer wall.
		/// </summary>
		public void LaunchFreeGoldOfferWall ()
		{
			JALVEDOR.ZenriTia.UI.FreeGoldPopup.OpenWindow ();
		}
		
		/// <summary>
		/// Requests the buy points.
		/// </summary>
		/// <param name="productID">P product I.</param>
		private void OnRequestBuyPoints (string pProductID)
		{
			// Purchases go through only on the SDK path; without payment readiness the player sees
			// an error text instead.
			if (IsSdkEnable) {
				if (IGGSDKPlugin.IsPaymentReady ()) {
					IGGSDKPlugin.BuyProduct (pProductID);
				} else {
					string content = TextHelper.GetText (1883);
					OverScreenText.Push (content, OverScreenText.Intention.Error);
				}
			}
		}
		
		/// <summary>
		/// Raises the mall point purchase successful event.
		/// </summary>
		/// <param name="transaction">Transaction.</param>
		private void OnMallPointPurchaseSuccessful (StoreTransaction transaction)
		{
			DebugLog ("Mall point purchase succeed.");
		}
		
		/// <summary>
		/// Raises the mall point purchase failed event.
		/// </summary>
		/// <param name="error">Error.</param>
		void OnMallPointPurchaseFailed (string error)
		{
			DebugLog (error);
		}
		
		/// <summary>
		/// Raises the mall point purchase cancelled event.
		/// </summary>
		/// <param name="error">Error.</param>
		void OnMallPointPurchaseCancelled (string error)
		{
			DebugLog (error);
		}

		/// <summary>
		/// Loads the local shop promotion from store manager.
		/// </summary>
		private void LoadLocalShopPromotionFromStoreManager ()
		{
			DebugLog ("LoadLocalShopPromotionFromStoreManager():url");
			
			// The local fallback fills only id, name, points and price; flags, bonuses and labels
			// stay at their defaults.
			pShopStashData.Clear ();
			List<NodeStoreItem> nodeStoreItemList = SopBillManager.Instance.GetStoreItemList ();
			
			for (int i = 0; i < nodeStoreItemList.Count; i++) {
				JALVEDOR.ZenriTia.SharedData.ShopPromotionEntity shopPromotionEntity = new JALVEDOR.ZenriTia.SharedData.ShopPromotionEntity ();
				shopPromotionEntity.pc_id = nodeStoreItemList [i].AppleStoreProductId;
				shopPromotionEntity.pc_name = nodeStoreItemList [i].Comment;
				shopPromotionEntity.pc_point = nodeStoreItemList [i].Points;
				shopPromotionEntity.pcc_price_usd = nodeStoreItemList [i].Price;
				
				pShopStashData.AddShopData (shopPromotionEntity);
			}
			
			pShopStashDataContainer.NotifyChange ();		
		}
		
		/// <summary>
		/// Raises the response shop promotion event.
		/// </summary>
		/// <param name="pResponseMessage">P response message.</param>
		private void OnResponseShopPromotion (string pResponseMessage)
		{
			string jsonString = pResponseMessage;
			DebugLog ("[sopmanager] jsonstring:" + pResponseMessage);
			if (jsonString == null) {
				LoadLocalShopPromotionFromStoreManager ();
				return;
			}
			
			// A null string or undecodable JSON falls back to the local store catalogue instead of
			// leaving the shop empty.
			ArrayList listArrayList = (ArrayList)MiniJSON.jsonDecode (jsonString);
			if (listArrayList == null) {
				LoadLocalShopPromotionFromStoreManager ();
				return;
			}
			
			pShopStashData.Clear ();
			
			foreach (var record in listArrayList) {
				var nodeHashtable = record as Hashtable;
				if (nodeHashtable == null) {
					continue;
				}
				
				JALVEDOR.ZenriTia.SharedData.ShopPromotionEntity shopPromotionEntity = new JALVEDOR.ZenriTia.SharedData.ShopPromotionEntity ();
				
				// assign each of the data too
				shopPromotionEntity.pc_id = (string)nodeHashtable ["pc_id"];
				shopPromotionEntity.pc_name = (string)nodeHashtable ["pc_name"];
				shopPromotionEntity.pc_point = (string)nodeHashtable ["pc_point"];
				// Unlike the item-list handler, this path has no try/catch, so a missing or
				// non-numeric field throws out of the handler.
				shopPromotionEntity.pc_type = Convert.ToInt32 ((string)nodeHashtable ["pc_type"]);
				shopPromotionEntity.pc_flag = Convert.ToInt32 ((string)nodeHashtable ["pc_flag"]);
				shopPromotionEntity.pc_selected = ((string)nodeHashtable ["pc_selected"] != "0");
				shopPromotionEntity.pc_credit_rate = (string)nodeHashtable ["pc_credit_rate"];
				shopPromotionEntity.pcc_price_usd = (string)nodeHashtable ["pcc_price_usd"];
				shopPromotionEntity.pcc_price_cfg = (string)nodeHashtable ["pcc_price_cfg"];
				// pc_free_point is cast straight to double here, while the item-list handler
				// parses it from a string.
				shopPromotionEntity.pc_free_point = (double)nodeHashtable ["pc_free_point"];
				shopPromotionEntity.pcc_memo = (string)nodeHashtable ["pcc_memo"];
				
				pShopStashData.AddShopData (shopPromotionEntity);
			}
			
			pShopStashDataContainer.NotifyChange ();
		}
		
		/// <summary>
		/// Gets a value indicating whether this instance is binded.
		/// </summary>
		/// <value>
		/// <c>true</c> if this instance is binded; otherwise, <c>false</c>.
		/// </value>
		public bool IsBinded
		{
			get{
				if(IsSdkEnable){
					return SopGameProperty.Instance.IsBind;
				}else{
					return SopLoginAndBindHelper.Instance.IsBinded;
				}
			}
		}


		/// <summary>
		/// Lunch Third Part payment
		/// </summary>
		public void LunchThirdPartPayment()
		{
			if (IsSdkEnable) {
				IGGSDKPlugin.ThirdPartPayment();
			}else{
				string webViewTitle = TextHelper.GetText( 1607);
				string webViewUrl = SopUrlHelper.getInstance().getThirdPartPaymentUrl();
				WebViewSection.OpenWindow(webViewUrl, webViewTitle);
			}
		}
		
		/// <summary>
		/// Rates the application.
		/// </summary>
		public void RateApplication ()
		{
			if (IsSdkEnable) {
				IGGSDKPlugin.RateUs ();
			}else {
				SopMessageNotification.Instance.RateApplication ();
			}
		}
		
		/// <summary>
		/// Opens the URL.
		/// </summary>
		/// <param name="pTitle">P title.</param>
		/// <param name="pUrl">P URL.</param>
		public void OpenUrl (string pTitle, string pUrl)
		{
			if (IsSdkEnable) {
				IGGSDKPlugin.LoadWebView (pUrl);
			}else {
				WebViewSection.OpenWindow (pUrl, pTitle);
			}
		}
		
		/// <summary>
		/// Opens the live support in shop.
		/// </summary>
		public void OpenLiveSupportInShop ()
		{
			if (IsSdkEnable) {
				IGGSDKPlugin.SupportLiveOnShop ();
			}else {
				Application.OpenURL (SopUrlHelper.getInstance ().getLiveSupportInShopUrl ());
			}
		}
	
		/// <summary>
		/// Opens the live support in Login.
		/// </summary>
		public void OpenLiveSupportInLogin ()
		{
			if (IsSdkEnable) {
				IGGSDKPlugin.SendTicket ();
			}else {
				Application.OpenURL (SopUrlHelper.getInstance ().getLiveSupportInLoginUrl ());
			}
		}
		
		/// <summary>
		/// Opens the forum link.
		/// </summary>
		public void OpenForumLink ()
		{
			if (IsSdkEnable) {
				IGGSDKPlugin.VisitForum ();
			}else {
				Application.OpenURL (SopUrlHelper.getInstance ().getForumLinkUrl ());
			}
		}
		
		/// <summary>
		/// Opens the ticket system.
		/// </summary>
		public void OpenTicketSystem ()
		{
			if (IsSdkEnable) {
				IGGSDKPlugin.SendTicket ();
			}else {
				Application.OpenURL (SopUrlHelper.getInstance ().getTicketSystemUrl ());
			}
		}
		
		/// <summary>
		/// Opens the termsof service.
		/// </summary>
		public void OpenTermsofService ()
		{
			if (IsSdkEnable) {
				IGGSDKPlugin.TermsofService ();
			}else {
				Application.OpenURL (SopUrlHelper.getInstance ().getTermsofServiceUrl ());
			}
		}
		
		/// <summary>
		/// Opens the privacy policy.
		/// </summary>
		public void OpenPrivacyPolicy ()
		{
			if (IsSdkEnable) {
				IGGSDKPlugin.PrivacyPolicy ();
			}else {
				Application.OpenURL (SopUrlHelper.getInstance ().getPrivacyPolicyUrl ());
			}
		}
		
		/// <summary>
		/// Gets the google account list.
		/// </summary>
		/// <returns>The google account list.</returns>
		public List<string> GetGoogleAccountList ()
		{
			if (IsSdkEnable) {
				return IGGSDKPlugin.GetGoogleEmailAcount ();
			} else {
				return SopLoginAndBindHelper.Instance.GetGoogleAcountEmailNameList ();
			}
		}

		/// <summary>
		/// Sends the new identity first, then asks the connection manager to reload, so listeners
		/// hold the new ids before the reload starts.
		/// </summary>
		private void NotifyJalvedorIdForReloadingGame (string pJalvedorId, string pSignKey, string pGuestId)
		{
			NotificationCenter.Instance.Notify<string, string, string> ("JALVEDOR.NC.Manager.Sop.MSG_IGGID_RELOAD_GAME", pJalvedorId, pSignKey, pGuestId);
			NotificationCenter.Instance.Notify ("JALVEDOR.NC.Manager.GameConnectManagerNotification.MSG_REQUEST_RELOAD_GAME");
		}
		
		/// <summary>
		/// Inits the event data.
		/// </summary>
		private void InitEventData ()
		{
			JALVEDOR.ZenriTia.SharedData.EventCarnivalData sharedData = new JALVEDOR.ZenriTia.SharedData.EventCarnivalData ();
			this.sharedDataContainer 
				= JALVEDOR.DC.DataCenter.Instance.CreateData<JALVEDOR.ZenriTia.SharedData.EventCarnivalData> ("JALVEDOR.SharedData.EventCarnivalData", sharedData);
			
			IGGSDKPlugin.LoadEventConfig ();
		}

		/// <summary>
		/// Notifies the jalvedorId is ready now.
		/// </summary>
		/// <param name="pJalvedorId">P jalvedor identifier.</param>
		/// <param name="pSignKey">P sign key.</param>
		/// <param name="pGuestId">P guest identifier.</param>
		private void NotifyJalvedorIdIsReadyNow (string pJalvedorId, string pSignKey, string pGuestId)
		{
			// The event container is created before the ready notice, so the carnival callback and
			// the server time pruning find it.
			InitEventData ();
			new SopAppPromotionManager ().InitData (this);
			
			// Listeners get the id, key and device address in that order; the third argument is
			// the device address passed in as the guest id.
			NotificationCenter.Instance.Notify<string, string, string> ("JALVEDOR.NC.Manager.Sop.MSG_IGGID_READY", pJalvedorId, pSignKey, pGuestId);
			
			CheckFirstLogin ();
			
			// These SDK calls start only after a successful auto login.
			IGGSDKPlugin.OpenPushNotification ();
			IGGSDKPlugin.GetProductList ();
			IGGSDKPlugin.TapjoyInit ();
			IGGSDKPlugin.TapcashInit ();
			IGGSDKPlugin.LoadAdLog ();
		}
		
		/// <summary>
		/// Raises the event carnival call back event.
		/// </summary>
		/// <param name="pString">P string.</param>
		private void OnEventCarnivalCallBack (string pString)
		{
			DebugLog (pString);
			HandleEventCarnivalData (pString);
		}

		/// <summary>
		/// Raises the game maintance call back event.
		/// </summary>
		/// <param name="pString">P string.</param>
		private void OnGameMaintanceCallBack (string pString)
		{
			DebugLog (pString);
		}
		
		/// <summary>
		/// Raises the link google account successful event.
		/// </summary>
		/// <param name="pString">P string.</param>
		private void OnLinkGoogleAccountSuccessful (string pString)
		{
			NotificationCenter.Instance.Notify<bool> ("JALVEDOR.NC.Manager.Sop.MSG_ACCOUNT_LINKED", true);
			string successMessage = TextHelper.GetText (34101);
			OverScreenText.Push (successMessage, OverScreenText.Intention.Error);
			// The bind flag is stored as the string "1" after a successful link.
			SopGameProperty.Instance.SetBind ("1");
			NotificationCenter.Instance.Notify<bool> ("JALVEDOR.NC.Manager.Sop.MSG_ACCOUNT_BIND_RESULT", true);
		}
		
		/// <summary>
		/// Raises the link google account failed event.
		/// </summary>
		/// <param name="pString">P string.</param>
		private void OnLinkGoogleAccountFailed (string pString)
		{
			NotificationCenter.Instance.Notify<bool> ("JALVEDOR.NC.Manager.Sop.MSG_ACCOUNT_LINKED", false);
			string errorMessage = TextHelper.GetText (34102);
			// Failure code "1" gets its own message; any other value shows the generic link error.
			if (pString == "1") {
				errorMessage = TextHelper.GetText (34140);
			}
			OverScreenText.Push (errorMessage, OverScreenText.Intention.Error);
		}
		
		/// <summary>
		/// Raises the game center login successful call back event.
		/// </summary>
		/// <param name="pJalvedorId">P jalvedor identifier.</param>
		/// <param name="pSignKey">P sign key.</param>
		/// <param name="pMacAddress">P mac address.</param>
		/// <param name="pBind">P bind.</param>
		void OnGameCenterLoginSuccessfulCallBack (string pJalvedorId, string pSignKey, string pMacAddress, string pBind)
		{
			SopGameProperty.Instance.SetJalvedorId (pJalvedorId);
			SopGameProperty.Instance.SetSignedKey (pSignKey);
			SopGameProperty.Instance.SetBind (pBind);
			NotificationCenter.Instance.Notify<bool> ("JALVEDOR.NC.Manager.Sop.MSG_ACCOUNT_SWITCHED", true);			
			// The Google and Game Center paths reuse the stored device address, while guest and
			// auto login store the one passed in.
			NotifyJalvedorIdForReloadingGame (pJalvedorId, pSignKey, SopGameProperty.Instance.MacAddress);
			
			string message = TextHelper.GetText (34115);
			OverScreenText.Push (message, OverScreenText.Intention.Success);
		}

		/// <summary>
		/// Raises the google account login successful event.
		/// </summary>
		/// <param name="pJalvedorId">P jalvedor identifier.</param>
		/// <param name="pSignKey">P sign key.</param>
		/// <param name="pMacAddress">P mac address.</param>
		/// <param name="pBind">P private parameter.</param>
		private void OnGoogleAccountLoginSuccessful (string pJalvedorId, string pSignKey, string pMacAddress, string pBind)
		{
			SopGameProperty.Instance.SetJalvedorId (pJalvedorId);
			SopGameProperty.Instance.SetSignedKey (pSignKey);
			SopGameProperty.Instance.SetBind (pBind);
			NotificationCenter.Instance.Notify<bool> ("JALVEDOR.NC.Manager.Sop.MSG_ACCOUNT_SWITCHED", true);			
			NotifyJalvedorIdForReloadingGame (pJalvedorId, pSignKey, SopGameProperty.Instance.MacAddress);
			
			string message = TextHelper.GetText (34115);
			OverScreenText.Push (message, OverScreenText.Intention.Success);
		}
		
		/// <summary>
		/// Raises the switching google account cancel event.
		/// </summary>
		/// <param name="pError">P error.</param>
		private void OnSwitchingGoogleAccountCancel (string pError)
		{
			NotificationCenter.Instance.Notify<bool> ("JALVEDOR.NC.Manager.Sop.MSG_ACCOUNT_SWITCHED", false);
			string message = TextHelper.GetText (34109);
			OverScreenText.Push (message, OverScreenText.Intention.Error);
			JALVEDOR.UI.WindowManager.Instance.PopDialog ();
		}
		
		/// <summary>
		/// Raises the google account login failed event.
		/// </summary>
		/// <param name="pError">P error.</param>
		private void OnGoogleAccountLoginFailed (string pError)
		{
			NotificationCenter.Instance.Notify<bool> ("JALVEDOR.NC.Manager.Sop.MSG_ACCOUNT_SWITCHED", false);
			string message = TextHelper.GetText (34109);
			OverScreenText.Push (message, OverScreenText.Intention.Error);
			JALVEDOR.UI.WindowManager.Instance.PopDialog ();
		}
		
		/// <summary>
		/// Raises the guest login successful event.
		/// </summary>
		/// <param name="pJalvedorId">P jalvedor identifier.</param>
		/// <param name="pSignKey">P sign key.</param>
		/// <param name="pMacAddress">P mac address.</param>
		/// <param name="pBind">P private parameter.</param>
		private void OnGuestLoginSuccessful (string pJalvedorId, string pSignKey, string pMacAddress, string pBind)
		{
			// Only guest and auto login mark the manager ready; Google login assumes it was
			// already set.
			IsSopManagerReady = true;
			SopGameProperty.Instance.SetJalvedorId (pJalvedorId);
			SopGameProperty.Instance.SetSignedKey (pSignKey);
			SopGameProperty.Instance.SetMacAddress (pMacAddress);
			SopGameProperty.Instance.SetBind (pBind);
			NotificationCenter.Instance.Notify<bool> ("JALVEDOR.NC.Manager.Sop.MSG_ACCOUNT_SWITCHED", true);	
			
			NotifyJalvedorIdForReloadingGame (pJalvedorId, pSignKey, pMacAddress);
			
			string message = TextHelper.GetText (34115);
			OverScreenText.Push (message, OverScreenText.Intention.Success);
		}
		
		/// <summary>
		/// Raises the guest login failed event.
		/// </summary>
		/// <param name="pError">P error.</param>
		private void OnGuestLoginFailed (string pError)
		{
			NotificationCenter.Instance.Notify<bool> ("JALVEDOR.NC.Manager.Sop.MSG_ACCOUNT_SWITCHED", false);
			string message = TextHelper.GetText (34109);
			OverScreenText.Push (message, OverScreenText.Intention.Error);
			JALVEDOR.UI.WindowManager.Instance.PopDialog ();
		}

		/// <summary>
		/// Raises the auto login successful event.
		/// </summary>
		/// <param name="pJalvedorId">P jalvedor identifier.</param>
		/// <param name="pSignKey">P sign key.</param>
		/// <param name="pMacAddress">P mac address.</param>
		/// <param name="pBind">P private parameter.</param>
		private void OnAutoLoginSuccessful (string pJalvedorId, string pSignKey, string pMacAddress, string pBind)
		{
			// Auto login goes through the ready path, not the reload path, because the game has
			// not loaded yet.
			IsSopManagerReady = true;
			SopGameProperty.Instance.SetJalvedorId (pJalvedorId);
			SopGameProperty.Instance.SetSignedKey (pSignKey);
			SopGameProperty.Instance.SetMacAddress (pMacAddress);
			SopGameProperty.Instance.SetBind (pBind);
			
			NotifyJalvedorIdIsReadyNow (pJalvedorId, pSignKey, pMacAddress);
		}
		
		/// <summary>
		/// Raises the auto login failed event.
		/// </summary>
		/// <param name="pError">P error.</param>
		private void OnAutoLoginFailed (string pError)
		{
			// Retrying calls IGGSDKLogin again; cancelling opens the forum.
			GameConnectPop.OpenWindow (GameConnectPopType.Reconnect, IGGSDKLogin, CancelReconnectGame, string.Empty);
		}
		
		/// <summary>
		/// Cancels the reconnect game.
		/// </summary>
		private void CancelReconnectGame ()
		{
			IGGSDKPlugin.VisitForum ();		
		}
		
		/// <summary>
		/// Iggs the SDK login.
		/// </summary>
		private void IGGSDKLogin ()
		{
			IGGSDKPlugin.AutoLogin ();
		}

		/// <summary>
		/// Logins the with name.
		/// </summary>
		/// <param name="pName">P name.</param>
		public void LoginWithName (string pName)
		{
			if (IsSdkEnable) {
				IGGSDKPlugin.GoogleAccountLogin (pName);
			} else {
				SopLoginAndBindHelper.Instance.LoginWithName (pName);
			}
		}

		/// <summary>
		/// Guests the login.
		/// </summary>
		public void GuestLogin ()
		{
			if (IsSdkEnable) {
				IGGSDKPlugin.GeustLogin ();
			} else {
				SopLoginAndBindHelper.Instance.GuestLogin ();
			}
		}

		/// <summary>
		/// Binds the thirdpart account with name.
		/// </summary>
		/// <param name="pName">P name.</param>
		public void BindThirdPartAccountWithName (string pName)
		{
			if (IsSdkEnable) {
				IGGSDKPlugin.LinkingGoogleAccount (pName);
			} else {
				SopLoginAndBindHelper.Instance.BindThirdPartAccountWithName (pName);
			}
		}

		/// <summary>
		/// Raises the preparing payment failed event.
		/// </summary>
		/// <param name="pError">P error.</param>
		private void OnPreparingPaymentFailed (string pError)
		{	
		}
		
		/// <summary>
		/// Raises the purchase item list event.
		/// </summary>
		/// <param name="pList">P list.</param>
        void OnPurchaseItemList(string pList)
        {
            string jsonString = pList;
            if (string.IsNullOrEmpty(jsonString))
            {
                return;
            }
            
            ArrayList listArrayList = (ArrayList)MiniJSON.jsonDecode(jsonString);
            if (listArrayList == null)
            {
                return;
            }
            
            // The stash is cleared only after the payload decodes to a list, so an empty or
            // malformed response keeps the previous packs on screen.
            pShopStashData.Clear();
            

            try
            {
                foreach (var record in listArrayList)
                {
                    // Records that are not JSON objects are skipped rather than failing the whole
                    // list.
                    var nodeHashtable = record as Hashtable;
                    if (nodeHashtable == null)
                    {
                        continue;
                    }

                    JALVEDOR.ZenriTia.SharedData.ShopPromotionEntity shopPromotionEntity = new JALVEDOR.ZenriTia.SharedData.ShopPromotionEntity();

                    shopPromotionEntity.pc_id = (string)nodeHashtable["pc_id"];
                    shopPromotionEntity.pc_name = (string)nodeHashtable["pc_name"];
                    shopPromotionEntity.pc_point = (string)nodeHashtable["pc_point"];
                    shopPromotionEntity.pc_flag = Convert.ToInt32((string)nodeHashtable["pc_flag"]);
                    shopPromotionEntity.pcc_price_usd = (string)nodeHashtable["pcc_price_usd"];
                    shopPromotionEntity.pc_free_point = Convert.ToInt32((string)nodeHashtable["pc_free_point"]);
                    shopPromotionEntity.pcc_memo = (string)nodeHashtable["pcc_memo"];

                    // The base pack points arrive as a string and are parsed here; a non-numeric
                    // value throws and lands in the catch below, leaving only the packs added
                    // before it.
                    int originalPoints =  Convert.ToInt32(shopPromotionEntity.pc_point);
                    int freePoints = (int)shopPromotionEntity.pc_free_point;
                    // The shown total is base plus free points, for example 500 + 50 gives "550".
                    shopPromotionEntity.new_points = (originalPoints + freePoints).ToString();
                    if (freePoints > 0)
                    {
                        // Rounds the bonus to the nearest whole percent of the base points: 50
                        // free on 500 base gives 50*100/500+0.5 = 10.5, truncated to 10, so the
                        // label reads "10%". A zero base never reaches here unless free points are
                        // positive, in which case the float division gives infinity.
                        int discounRate = (int)(freePoints * 100.0f / (float)originalPoints+0.5f);
                        shopPromotionEntity.discount_rate = discounRate.ToString() + "%";
                        shopPromotionEntity.isDisccount = true;
                    }
                    
                    // Flag values other than 1 to 4 leave flagType and promotionText at their
                    // defaults.
                    if (shopPromotionEntity.pc_flag == 1)
                    {
                        shopPromotionEntity.flagType = ZenriTia.SharedData.ShopFlagType.Normal;
                    }
                    else if (shopPromotionEntity.pc_flag == 2)
                    {
                        shopPromotionEntity.flagType = ZenriTia.SharedData.ShopFlagType.Discount;
                    }
                    else if (shopPromotionEntity.pc_flag == 3)
                    {
                        shopPromotionEntity.flagType = ZenriTia.SharedData.ShopFlagType.HotSale;
                        shopPromotionEntity.promotionText = TextHelper.GetText(1875);
                    }
                    else if (shopPromotionEntity.pc_flag == 4)
                    {
                        shopPromotionEntity.flagType = ZenriTia.SharedData.ShopFlagType.NewProduct;
                        shopPromotionEntity.promotionText = TextHelper.GetText(1876);
                    }

                    pShopStashData.AddShopData(shopPromotionEntity);
                }
            }
            catch (System.Exception ex)
            {
                SopDebugLog.Log(ex.Message);
            }
            // Listeners are notified even when a record threw part-way, so they may see a partial
            // list.
            pShopStashDataContainer.NotifyChange();
        }
		
		/// <summary>
		/// Raises the buy purchase failed event.
		/// </summary>
		/// <param name="pError">P error.</param>
		private void OnBuyPurchaseFailed (string pError)
		{
			string message = TextHelper.GetText(1873);
			OverScreenText.Push (message, OverScreenText.Intention.Error);
		}

		/// <summary>
		/// Raises the pay gateway failedcall back event.
		/// </summary>
		/// <param name="pString">P string.</param>
		void OnPayGatewayFailedCallBack (string pString)
		{
			string message = TextHelper.GetText (1872);
			OverScreenText.Push (message, OverScreenText.Intention.Error);
			NotificationCenter.Instance.Notify ("JALVEDOR.NC.Manager.Sop.MSG_PAYRESULT_SUCCESS");
		}			
		
		/// <summary>
		/// Raises the buy purchase successful event.
		/// </summary>
		/// <param name="pSuccess">P success.</param>
		void OnBuyPurchaseSuccessful (string pSuccess)
		{
			string message = TextHelper.GetText (1872);
			OverScreenText.Push (message, OverScreenText.Intention.Error);
			NotificationCenter.Instance.Notify ("JALVEDOR.NC.Manager.Sop.MSG_PAYRESULT_SUCCESS");
		}
		
		/// <summary>
		/// Rates the google play application succeeded.
		/// </summary>
		/// <param name="pString">P string.</param>
		public void RateGooglePlayApplicationSucceeded (string pString)
		{
			// The SDK reports a declined rating as the string "false"; any other value grants the
			// five-star reward.
			if (pString == "false") {
				return;
			}

			NotificationCenter.Instance.Notify ("JALVEDOR.NC.Manager.GiftBox.GIFTBOX_RESPONSE_REWARD_FIVE_STAR");
		}

		/// <summary>
		/// Handles the event carnival data.
		/// </summary>
		/// <param name="pString">P string.</param>
		private void HandleEventCarnivalData (string pString)
		{
			if (string.IsNullOrEmpty (pString)) {
				return;
			}
			try {
				Hashtable recordHashTable = (Hashtable)MiniJSON.jsonDecode (pString);
				// isOpen counts as true only for the exact string "1"; any other value closes the
				// event.
				if (recordHashTable.Contains ("isOpen")) {
					bool isOpen = string.Equals ((string)recordHashTable ["isOpen"], "1");
					this.sharedDataContainer.Data.SetEventIsOpen (isOpen);
					SopGameProperty.Instance.SetEventIsOpen (isOpen);
				}

				if (recordHashTable.Contains ("ActivityReport")) {
					ArrayList nodeArrayList = (ArrayList)recordHashTable ["ActivityReport"];
					if (nodeArrayList != null) {
						Hashtable nodeHashtable = null;
						for (int i = 0; i < nodeArrayList.Count; ++i) {
							nodeHashtable = (Hashtable)nodeArrayList [i];
							
							JALVEDOR.ZenriTia.SharedData.EventCarnivalItemData eventCarnivalItemData = new JALVEDOR.ZenriTia.SharedData.EventCarnivalItemData ();
							
							eventCarnivalItemData.Name = (string)nodeHashtable ["Name"];
							eventCarnivalItemData.Comment = (string)nodeHashtable ["Comment"];
							eventCarnivalItemData.EventTime = (string)nodeHashtable ["Time"];
							eventCarnivalItemData.RewardComment = (string)nodeHashtable ["RewardComment"];
							eventCarnivalItemData.TaskId = (string)nodeHashtable ["TaskID"];
							eventCarnivalItemData.ImageIcon = (string)nodeHashtable ["ImageIcon"];
							eventCarnivalItemData.SmallIcon = (string)nodeHashtable ["SmallIcon"];
							eventCarnivalItemData.Url = (string)nodeHashtable ["Url"];
							
							eventCarnivalItemData.StartTime = (string)nodeHashtable ["StartTime"];
							eventCarnivalItemData.EndTime = (string)nodeHashtable ["EndTime"];
							// The signed key is substituted into the link so the page receives the
							// current login key; a missing Url skips this step.
							if (eventCarnivalItemData.Url != null && eventCarnivalItemData.Url.Contains("{signed_key}") == true) {
								eventCarnivalItemData.Url = eventCarnivalItemData.Url.Replace ("{signed_key}", SopGameProperty.Instance.SignedKey);
							}
							
							eventCarnivalItemData.Remark = (string)nodeHashtable ["Remark"];
							if (eventCarnivalItemData.SmallIcon == "1") {
								eventCarnivalItemData.EventTypeComment = TextHelper.GetText (1875);
							} else if (eventCarnivalItemData.SmallIcon == "2") {
								eventCarnivalItemData.EventTypeComment = TextHelper.GetText (1876);
							} else if (eventCarnivalItemData.SmallIcon == "3") {
								eventCarnivalItemData.EventTypeComment = TextHelper.GetText(1877);
							} else {
								eventCarnivalItemData.EventTypeComment = string.Empty;
							}
							
							// Unknown TaskId values fall back to Normal with no button text.
							if (eventCarnivalItemData.TaskId == "0") {
								eventCarnivalItemData.Type = JALVEDOR.ZenriTia.SharedData.EventTaskType.Normal;
							} else if (eventCarnivalItemData.TaskId == "1") {
								eventCarnivalItemData.ButtonComment = TextHelper.GetText (1878);
								eventCarnivalItemData.Type = JALVEDOR.ZenriTia.SharedData.EventTaskType.Shop;
							} else if (eventCarnivalItemData.TaskId == "2") {
								eventCarnivalItemData.ButtonComment = TextHelper.GetText (1879);
								eventCarnivalItemData.Type = JALVEDOR.ZenriTia.SharedData.EventTaskType.Web;
							} else {//default
								eventCarnivalItemData.Type = JALVEDOR.ZenriTia.SharedData.EventTaskType.Normal;
							}
							
							// ImageIcon is replaced by an icon name, so the stored value is no
							// longer the server index.
							eventCarnivalItemData.ImageIcon = GetEventTitleImage (eventCarnivalItemData.ImageIcon);
							
							this.sharedDataContainer.Data.AddEventCarnivalData (eventCarnivalItemData);
						}
					}
				}
				
			} catch (System.Exception ex) {
				// Any parse error closes the event, but items already added before the failure
				// stay in the list.
				this.sharedDataContainer.Data.SetEventIsOpen (false);
				DebugLog ("[sopevent] Get error!!!" + ex.Message);
			}
		}
		
		/// <summary>
		/// Determines whether this instance is valid by checking data limit the specified pStartTime pEndTime.
		/// </summary>
		/// <returns><c>true</c> if this instance is valid by checking data limit the specified pStartTime pEndTime; otherwise, <c>false</c>.</returns>
		/// <param name="pStartTime">P start time.</param>
		/// <param name="pEndTime">P end time.</param>
		private bool IsValidByCheckingDataLimit (string pStartTime, string pEndTime)
		{
			bool isValid = true;
			DateTime currentUtcTime = JALVEDOR.ZenriTia.Network.ServerTime.DateTimeUtc;
			
			// With both bounds empty the event is always kept; with one bound only that side is
			// checked.
			if (string.IsNullOrEmpty (pEndTime) && string.IsNullOrEmpty (pStartTime)) {
				//Nothing happens.
			} else {
				if (string.IsNullOrEmpty (pStartTime) == false) {
					// Convert.ToDateTime parses with the current culture, and an unparseable
					// string throws out of this method.
					DateTime st = Convert.ToDateTime (pStartTime);
					if (currentUtcTime < st) {
						isValid = false;
					}
				}
				// The end bound is checked only while still valid, so an event before its start is
				// never parsed for its end.
				if (isValid && string.IsNullOrEmpty (pEndTime) == false) {
					DateTime st = Convert.ToDateTime (pEndTime);
					if (currentUtcTime > st) {
						isValid = false;
					}
				}
			}
			
			return isValid;
		}
		
		/// <summary>
		/// Gets the event title image.
		/// </summary>
		/// <returns>The event title image.</returns>
		/// <param name="pIndex">P index.</param>
		private string GetEventTitleImage (string pIndex)
		{
			string iconName = string.Empty;
			switch (pIndex) {
			
			case "1":
				iconName = "icon_event_eventcenter";
				break;
			case "2":
				iconName = "icon_event_gold";
				break;
			case "3":
				iconName = "icon_event_bosses";
				break;
			case "4":
				iconName = "icon_event_bossshard";
				break;
			case "5":
				iconName = "icon_event_streetcred";
				break;
			case "6":
				iconName = "icon_event_forum";
				break;
			case "7":
				iconName = "icon_event_web";
				break;
			case "8":
				iconName = "icon_event_facebook";
				break;
			default:
				iconName = string.Empty;
				break;
			}
			
			// Unknown or missing indices fall back to the event center icon, so a name is always
			// returned.
			if (iconName == string.Empty) {
				iconName = "icon_event_eventcenter";
			}
			
			return iconName;
		}
		
		/// <summary>
		/// Checks the first login.
		/// </summary>
		private void CheckFirstLogin ()
		{
			// The FirstLogin key acts as a one-time marker; once saved, the shortcut is never
			// added again on this device.
			bool isFirstTimeLoginGame = !CheckLocalSavedData ("FirstLogin");
			if (isFirstTimeLoginGame) {
				SaveLocalString ("FirstLogin", "1");
				// The key is saved before the shortcut call, so a failing shortcut is not retried
				// on the next login.
				IGGSDKPlugin.AddShortcut ();
			}
		}
		
		/// <summary>
		/// Checks the local saved data.
		/// </summary>
		/// <returns><c>true</c>, if local saved data was checked, <c>false</c> otherwise.</returns>
		/// <param name="pKey">P key.</param>
		public static bool CheckLocalSavedData (string pKey)
		{
			bool result = false;
			try {
				if (PlayerPrefs.HasKey (pKey)) {
					result = true;
				}
			} catch (PlayerPrefsException) {
			}
			
			return result;
		}
	}
}
