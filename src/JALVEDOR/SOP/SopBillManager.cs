/*
 * Fetches the shop's promotion list over HTTP and turns it into ShopPromotionEntity records in a
 * shared data container, falling back to store items read from an encrypted XML asset when no
 * usable reply arrives. It hooks into Unibiller to register product ids, start purchases and
 * receive completion callbacks. Each completed purchase is kept in PurchaseList and its signed
 * receipt is posted to the SOP server. The server reply either drops the pending purchase or
 * schedules another report, and a game-reload notification re-reports everything still pending.
 * InitData must run before responses or purchases arrive, because it creates the stash data, the
 * list and the subscriptions.
 */
using JALVEDOR.ZenriTia.SharedData;
using JALVEDOR.ZenriTia.UI;
using JALVEDOR.NC;
using JALVEDOR.SOP;
using JALVEDOR.Singleton;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using UnityEngine;
using JALVEDOR.ZenriTia.Security;
using JALVEDOR.DC;
using JALVEDOR.ZenriTia.Language;


namespace JALVEDOR.SOP
{
    #region Sop Purchase
    public class SopBillManager : MonoBehaviour
    {

        /// <summary>
        /// Wraps pShopStashData for DataCenter; listeners only see a rebuilt list once NotifyChange
        /// is called on it.
        /// </summary>
        DataContainer<ShopStashData> pShopStashDataContainer;
        PurchasableItem[] items;
        RootStore rootStore;
        bool m_canMakePayments;
        /// <summary>
        /// Holds the id recorded by PurchaseProductAndroid and is reset to null when a purchase
        /// completes.
        /// </summary>
        string m_strProductCurrentPurchase;
        Hashtable m_ProductNeedConsumed;
        List<NodeStoreItem> pStoreItemList;
        List<StoreItem> storeItems;
        List<ShopPromotionItem> ProductsList;
        public event Action<List<StoreItem>> OnStoreItemReceived;
        public event Action<string> OnStoreItemRequestFailed;
        /// <summary>
        /// Raised from onPurchasedCompletely with the store transaction, before the server has
        /// confirmed the receipt.
        /// </summary>
        public event Action<StoreTransaction> OnStoreItemPurchaseSuccessful;
        public event Action<string> OnStoreItemPurchaseFailed;
        public event Action<string> OnStoreItemPurchaseCancelled;
        public event Action<string> OnGoogleBillingSupported;
        public event Action<string> OnGoogleBillingNotSupported;
        private ShopStashData pShopStashData {get;set;}
        public void InitEmpty()
        {
        }
        /// <summary>
        /// Must be called once after the singleton is created; the Instance getter only adds the
        /// component and does none of this setup.
        /// </summary>
        public void InitData()
        {
            NotificationCenter.Instance.AddListener(
                "JALVEDOR.NC.Manager.GameConnectManagerNotification.MSG_REQUEST_RELOAD_GAME", this.GameReloadHandler);

            // The stash data has to exist before any promotion response arrives, since both
            // response handlers clear and refill it.
            pShopStashData = new ShopStashData();
            pShopStashDataContainer = DataCenter.Instance.CreateData<ShopStashData>("JALVEDOR.SharedData.ShopStashData", pShopStashData);
            NotificationCenter.Instance.AddListener<string>("JALVEDOR.NC.Manager.Sop.MSG_RESPONSE_SHOPPROMOTION", this.OnResponseShopPromotion);
            
            // Created before LoadXml because the loading coroutine clears and fills this list and
            // can finish in the same frame when the file check fails.
            pStoreItemList = new List<NodeStoreItem>();

            LoadXml();
            // Unibiller subscriptions are made last; if the inventory resource is missing no
            // handlers are attached and purchases stay disabled.
            ReigsterEvents();

        }
        /// <summary>
        /// Removes the reload listener and the Unibiller handlers so the static Unibiller events
        /// hold no reference to this destroyed component.
        /// </summary>
        void OnDestroy()
        {
            NotificationCenter.Instance.RemoveListener(
                "JALVEDOR.NC.Manager.GameConnectManagerNotification.MSG_REQUEST_RELOAD_GAME", this.GameReloadHandler);
            if (pStoreItemList != null)
            {
                pStoreItemList.Clear();
            }
            pStoreItemList = null;
            UnregisterEvents();
        }

        /// <summary>
        /// Cancels any running report coroutine, then re-sends every purchase still waiting for
        /// server confirmation, counting each resend as an attempt.
        /// </summary>
        void GameReloadHandler()
        {
            StopAllCoroutines();
            for (int i = 0; i < PurchaseList.Count; i++)
            {
                PurchaseList[i].TryConfirmTimes++;
                StartCoroutine(TryReportPurchaseToServer(PurchaseList[i].purchaseEvent, PurchaseList[i].purchaseEvent.PurchasedItem.Id));
            }
        }
        public void DebugLog(String str)
        {
        }

        #region static method
        static SopBillManager instance = null;
        /// <summary>
        /// Lazily creates a persistent GameObject under SingletonHolder.PermanentGameObjectParent
        /// and adds the component; callers still have to call InitData themselves.
        /// </summary>
        public static SopBillManager Instance
        {
            // 获取静态实例.
            get
            {
                if (instance == null)
                {
                    GameObject gameObject = new GameObject("_SopBillManager");
                    DontDestroyOnLoad(gameObject);

                    gameObject.transform.parent = SingletonHolder.PermanentGameObjectParent;
                    instance = gameObject.AddComponent<SopBillManager>();
                }
                return instance;
            }
        }

        #endregion

        #region requestUpdateShopPromotion
        /// <summary>
        /// Refreshes the promotion list after a confirmed payment; unlike OnRequestShopPromotion,
        /// its handler does not fall back to local data or touch Unibiller.
        /// </summary>
        public void RequestUpdateShopPromotion()
        {
            string sJsonUrl = SopUrlHelper.getInstance().getShopPromotionUrl();
            pSopJsonObject = new SopJsonObject();
            pSopJsonObject.InitData(sJsonUrl, this.OnResponseUpdateShopPromotion, this);
        }

        /// <summary>
        /// Null or empty replies leave the current list untouched, since the method returns before
        /// Clear.
        /// </summary>
        private void OnResponseUpdateShopPromotion(string pResponseMessage)
        {
            pSopJsonObject = null;
            string sJson = pResponseMessage;
            if (String.IsNullOrEmpty(sJson))
            {
                return;
            }
            // The reply must be a JSON array of objects; elements that are not objects are
            // skipped.
            ArrayList array = (ArrayList)MiniJSON.jsonDecode(sJson);
            if (array == null)
            {
                return;
            }
            // The old entries are cleared only once the reply has decoded, so a bad reply never
            // empties the list.
            pShopStashData.Clear();
            foreach (object o in array)
            {
                Hashtable hashTable = o as Hashtable;
                if (hashTable == null)
                {
                    continue;
                }

                ShopPromotionEntity pShopEntity = new ShopPromotionEntity();
                pShopEntity.pc_id = (string)hashTable["pc_id"];
                pShopEntity.pc_name = (string)hashTable["pc_name"];
                pShopEntity.pc_point = (string)hashTable["pc_point"];
                pShopEntity.pc_type = Convert.ToInt32((string)hashTable["pc_type"]);
                pShopEntity.pc_flag = Convert.ToInt32((string)hashTable["pc_flag"]);
                // Any value other than the exact string "0" counts as selected.
                pShopEntity.pc_selected = (string)hashTable["pc_selected"] != "0";
                pShopEntity.pc_credit_rate = (string)hashTable["pc_credit_rate"];
                pShopEntity.pcc_price_usd = (string)hashTable["pcc_price_usd"];
                pShopEntity.pcc_price_cfg = (string)hashTable["pcc_price_cfg"];
                // The cast requires a boxed double, so this field must arrive as a JSON number
                // while the other fields arrive as strings.
                pShopEntity.pc_free_point = (double)hashTable["pc_free_point"];
                pShopEntity.pcc_memo = (string)hashTable["pcc_memo"];


                int points = Convert.ToInt32(pShopEntity.pc_point);
                int freePoint = (int)pShopEntity.pc_free_point;
                // new_points is the base points plus the bonus, for example 100 plus 25 gives
                // "125".
                pShopEntity.new_points = (points + freePoint).ToString();
                if (freePoint > 0)
                {
                    // Adding 0.5 before truncating rounds the bonus percentage to the nearest
                    // integer: 50 free on 300 points is 16.67, plus 0.5 is 17.17, giving "17%".
                    int discount = (int)(0.5f + freePoint * 100f / (float)points);
                    pShopEntity.discount_rate = discount.ToString() + "%";
                    pShopEntity.isDisccount = true;
                }
                // Flags 1 to 4 pick the badge type, and only 3 and 4 also set a localized
                // promotion text; any other flag leaves flagType at its default.
                if (pShopEntity.pc_flag == 1)
                {
                    pShopEntity.flagType = ShopFlagType.Normal;
                }
                if (pShopEntity.pc_flag == 2)
                {
                    pShopEntity.flagType = ShopFlagType.Discount;
                }
                if (pShopEntity.pc_flag == 3)
                {
                    pShopEntity.flagType = ShopFlagType.HotSale;
                    pShopEntity.promotionText = TextHelper.GetText(1875);
                }
                if (pShopEntity.pc_flag == 4)
                {
                    pShopEntity.flagType = ShopFlagType.NewProduct;
                    pShopEntity.promotionText = TextHelper.GetText(1876);
                }
                
                pShopStashData.AddShopData(pShopEntity);
            }
            // Listeners are notified once, after the whole list has been rebuilt.
            pShopStashDataContainer.NotifyChange();
        }
        #endregion

        #region OnRequestShopPromotion
        /// <summary>
        /// Starts the first promotion request; its reply goes to OnResponseShopPromotion, which
        /// also registers the products with Unibiller.
        /// </summary>
        public void OnRequestShopPromotion()
        {
            string sJsonUrl = SopUrlHelper.getInstance().getShopPromotionUrl();
            DebugLog(sJsonUrl);
            pSopJsonObject = new SopJsonObject();
            pSopJsonObject.InitData(sJsonUrl, this.OnResponseShopPromotion, this);
        }

        /// <summary>
        /// Builds entities from the XML store nodes with only id, name, points and price, so these
        /// entries get no flag, discount or bonus values.
        /// </summary>
        void LoadLocalShopPromotionFromStoreManager()
        {
            pShopStashData.Clear();
            List<NodeStoreItem> listStores = Instance.GetStoreItemList();
            for (int i = 0; i < listStores.Count; i++)
            {
                ShopPromotionEntity pShopEntity = new ShopPromotionEntity();
                pShopEntity.pc_id = listStores[i].AppleStoreProductId;
                pShopEntity.pc_name = listStores[i].Comment;
                pShopEntity.pc_point = listStores[i].Points;
                pShopEntity.pcc_price_usd = listStores[i].Price;
                pShopStashData.AddShopData(pShopEntity);
            }
            pShopStashDataContainer.NotifyChange();
            CheckPromotionItemWithUnibill();
            Unibiller.InitProductData();
        }
        #endregion

        /// <summary>
        /// The same parsing as OnResponseUpdateShopPromotion, but a null reply or one that does not
        /// decode to an array switches to the local XML items instead of keeping the old list.
        /// </summary>
        private void OnResponseShopPromotion(string pResponseMessage)
        {
            pSopJsonObject = null;
            string sJson = pResponseMessage;

            DebugLog("(billmanager response shop promotion....jsonstring:" + sJson);
            // Only null is checked here; an empty string goes on to the decoder and falls back
            // only if that yields no array.
            if (sJson == null)
            {
                LoadLocalShopPromotionFromStoreManager();
                return;
            }
            ArrayList array = (ArrayList)MiniJSON.jsonDecode(sJson);
            if (array == null)
            {
                LoadLocalShopPromotionFromStoreManager();
                return;
            }
            pShopStashData.Clear();
            foreach (object o in array)
            {
                Hashtable hashTable = o as Hashtable;
                if (hashTable == null)
                {
                    continue;
                }

                ShopPromotionEntity pShopEntity = new ShopPromotionEntity();
                pShopEntity.pc_id = (string)hashTable["pc_id"];
                pShopEntity.pc_name = (string)hashTable["pc_name"];
                pShopEntity.pc_point = (string)hashTable["pc_point"];
                pShopEntity.pc_type = Convert.ToInt32((string)hashTable["pc_type"]);
                pShopEntity.pc_flag = Convert.ToInt32((string)hashTable["pc_flag"]);
                pShopEntity.pc_selected = (string)hashTable["pc_selected"] != "0";
                pShopEntity.pc_credit_rate = (string)hashTable["pc_credit_rate"];
                pShopEntity.pcc_price_usd = (string)hashTable["pcc_price_usd"];
                pShopEntity.pcc_price_cfg = (string)hashTable["pcc_price_cfg"];
                pShopEntity.pc_free_point = (double)hashTable["pc_free_point"];
                pShopEntity.pcc_memo = (string)hashTable["pcc_memo"];


                int points = Convert.ToInt32(pShopEntity.pc_point);
                int freePoint =  (int)pShopEntity.pc_free_point;
                pShopEntity.new_points = (points + freePoint).ToString();
                if (freePoint>0)
                {
                    int discount = (int)(0.5f + freePoint * 100f / (float)points);
                    pShopEntity.discount_rate = discount.ToString() + "%";
                    pShopEntity.isDisccount = true;
                }
                if (pShopEntity.pc_flag == 1)
                {
                    pShopEntity.flagType = ShopFlagType.Normal;
                }
                if (pShopEntity.pc_flag == 2)
                {
                    pShopEntity.flagType = ShopFlagType.Discount;
                }
                if (pShopEntity.pc_flag == 3)
                {
                    pShopEntity.flagType = ShopFlagType.HotSale;
                    pShopEntity.promotionText = TextHelper.GetText(1875);
                }
                if (pShopEntity.pc_flag == 4)
                {
                    pShopEntity.flagType = ShopFlagType.NewProduct;
                    pShopEntity.promotionText = TextHelper.GetText(1876);
                }
                
                pShopStashData.AddShopData(pShopEntity);
            }
            pShopStashDataContainer.NotifyChange();

            // Product ids must be registered with Unibiller before InitProductData so every listed
            // promotion can be bought.
            CheckPromotionItemWithUnibill();
            Unibiller.InitProductData();
            DebugLog("billmanager is end");
        }

        /// <summary>
        /// Adds to Unibiller any promotion id it does not yet know; ids already present are left
        /// alone, so repeated calls add no duplicates.
        /// </summary>
        void CheckPromotionItemWithUnibill()
        {
            List<ShopPromotionEntity> list = pShopStashData.GetList();
            for (int i = 0; i < list.Count; i++)
            {
                ShopPromotionEntity temp = list[i];
                if (Unibiller.GetPurchasableItemById(temp.pc_id) == null)
                {
                    Unibiller.AddPurchaseItem(temp.pc_id);
                    DebugLog("we need to add purchaseid to unibiller:" + temp.pc_id);
                }
            }
        }
        #region LoadXml
        /// <summary>
        /// Loads the encrypted store XML, decrypts it, deserializes a RootStore and copies its
        /// items into pStoreItemList, then calls pAction on success and also when the file check
        /// fails.
        /// </summary>
        private IEnumerator LoadXmlSynchronous(MonoBehaviour pBehaviour, Action pAction)
        {
            XmlSerializer serializer = new XmlSerializer(typeof(RootStore));
            string pXmlPath = string.Empty;

            pXmlPath = "StoreAndroid.xdat";

            // The existence check uses the bare relative name, while the bytes are read from the
            // streaming assets folder through GetXmlFileWWW.
            FileInfo info = new FileInfo(pXmlPath);
            if (!info.Exists)
            {
                if (pAction != null)
                {
                    pAction();
                }
                yield break;
            }
            WWW pWWW = GetXmlFileWWW(pXmlPath);
            // Waits for the request; the loop below only polls again if it is still unfinished,
            // leaving early on an error.
            yield return pWWW;

            while (!pWWW.isDone)
            {
                if (!String.IsNullOrEmpty(pWWW.error))
                {
                    DebugLog("storemanagerload xml error:" + pWWW.error);
                    break;
                }
                yield return 0;
            }
            ZenriTiaFileEncryptor encryptor = new ZenriTiaFileEncryptor();


            string fileName = Path.GetFileNameWithoutExtension(pXmlPath);
            string decryptedXml;
            // The file name without its extension is passed to the decryptor along with the
            // downloaded bytes.
            encryptor.DecryptFile(pWWW.bytes, fileName, out decryptedXml);

            StringReader sr = new StringReader(decryptedXml);
            rootStore = serializer.Deserialize(sr) as RootStore;
            // The list is cleared before copying, so reloading replaces items rather than
            // appending.
            pStoreItemList.Clear();
            for (int i = 0; i < (rootStore.StoreItems.Count); i++)
            {
                pStoreItemList.Add(rootStore.StoreItems[i]);
            }
            if (pAction != null)
            {
                pAction();
            }
        }

        public List<NodeStoreItem> GetStoreItemList()
        {
            return pStoreItemList;
        }

        private void LoadXmlSynchronousFinished()
        {

            RequestProductData();
        }

        private void LoadXml()
        {
            StartCoroutine(LoadXmlSynchronous(this, this.LoadXmlSynchronousFinished));
        }

        /// <summary>
        /// Builds the URL from the streaming assets path with the GameData/Xmls folder and returns
        /// the unstarted WWW request for the caller to yield on.
        /// </summary>
        private WWW GetXmlFileWWW(string pXmlFile)
        {

            string p_url = null;
            string p_separator = "/GameData/Xmls/";
            p_url = JALVEDOR.Asset.AssetManagerUtils.GetStreamingAssetFilePath(p_separator, pXmlFile);

            WWW pWWW = new WWW(p_url);
            return pWWW;
        }
        #endregion


        #region GP Res event
        /// <summary>
        /// Meant to be called as a store callback; it goes through Instance rather than this, so it
        /// acts on the singleton even if invoked on another component.
        /// </summary>
        public void ResponseProductsInfo(System.Object obj)
        {
            Instance.HandleSOPProductsInfo();
            DebugLog("StoreManager.ResponseProductsInfo()>>> Got ResponseProductsInfo!");
            Instance.RequestProductData();
        }


        public void HandleSOPProductsInfo()
        {

        }
        #endregion

        #region getStoreItemList
        public List<StoreItem> getStoreItems()
        {
            return storeItems;
        }
        public List<ShopPromotionItem> getProductsList()
        {
            return ProductsList;
        }
        #endregion

        #region CanMakePurchase
        /// <summary>
        /// True only after Unibiller reported SUCCESS in onBillerReady; it stays false until then
        /// and if initialisation never runs.
        /// </summary>
        public bool CanMakePurchase()
        {
            return m_canMakePayments;
        }
        #endregion

        #region PurchaseProduct
        // Make a purchase on IOS in app store or any kind of store provided by android
        public void PurchaseProduct(String pProductID)
        {
            DebugLog("bill manager: you will buy projuct id: " + pProductID);
            // Starts the store purchase through Unibiller with an empty second argument; the
            // outcome arrives through the handlers registered in ReigsterEvents.
            Unibiller.initiatePurchase(pProductID, String.Empty);
        }
        #endregion

        #region RequestProductData
        public void RequestProductData()
        {
        }
        #endregion



        #region StoreInit
        /// <summary>
        /// Without the unibillInventory.json resource the method returns before subscribing or
        /// calling Initialise, so onBillerReady never fires and CanMakePurchase stays false.
        /// </summary>
        private void ReigsterEvents()
        {
            if (Resources.Load("unibillInventory.json") == null)
            {
                DebugLog("You must define your purchasable inventory within the inventory editor!");
                return;
            }
            Unibiller.onBillerReady += onBillerReady;
            Unibiller.onTransactionsRestored += onTransactionsRestored;
            Unibiller.onPurchaseCancelled += onCancelled;
            Unibiller.onPurchaseFailed += onPurchasedFailed;
            Unibiller.onPurchaseCompleteEvent += onPurchasedCompletely;
            // Handlers are attached before Initialise so the ready callback cannot be missed.
            Unibiller.Initialise();
        }

        private void UnregisterEvents()
        {
            Unibiller.onBillerReady -= onBillerReady;
            Unibiller.onTransactionsRestored -= onTransactionsRestored;
            Unibiller.onPurchaseCancelled -= onCancelled;
            Unibiller.onPurchaseFailed -= onPurchasedFailed;
            Unibiller.onPurchaseCompleteEvent -= onPurchasedCompletely;
        }

        void onBillerReady(UnibillState state)
        {
            if (state == UnibillState.SUCCESS)
            {
                m_canMakePayments = true;
            }
            else
            {
                m_canMakePayments = false;
            }
            DebugLog("onBillerReady:" + state);
        }

        void onTransactionsRestored(bool success)
        {
            DebugLog("Transactions restored." + success);
        }

        void onCancelled(PurchasableItem item)
        {
            DebugLog("Purchase cancelled: " + item.Id);
        }
        void onPurchasedFailed(PurchasableItem item)
        {
            DebugLog("Purchase failed: " + item.Id);
        }


        /// <summary>
        /// Purchases whose receipts have been sent but not yet acknowledged by the server;
        /// GameReloadHandler re-sends every entry still here.
        /// </summary>
        private List<BillPurchaseItem> PurchaseList = new List<BillPurchaseItem>();
        void onPurchasedCompletely(PurchaseEvent e)
        {


            // The purchase is recorded before reporting, so a lost or failed server reply leaves
            // it available for a later retry.
            BillPurchaseItem billPurchaseItem = new BillPurchaseItem();
            billPurchaseItem.SetPurchaseItem(e);
            PurchaseList.Add(billPurchaseItem);

            DebugLog("Receipt: " + e.Receipt);
            DebugLog("purchaseSuccessful()>>>purchased product: " + e.PurchasedItem.Id + " - " + e.PurchasedItem.name);

            m_strProductCurrentPurchase = null;
            StoreTransaction transaction = new StoreTransaction();
            transaction.SetStoreKitTransaction(e);

            if (OnStoreItemPurchaseSuccessful != null)
            {
                OnStoreItemPurchaseSuccessful(transaction);
            }

            //提交到你们的服务器进行校验  
            string url = SopUrlHelper.getInstance().getBuyNotifyUrl();
            // Posts the signed store JSON, its signature and the player id; the purchased item id
            // travels with the request so the reply handler can find the pending entry.
            WWWForm www1 = new WWWForm();
            www1.AddField("signed_data", transaction.OriginalJson);
            www1.AddField("signature", transaction.signature);
            www1.AddField("u_id", SopGameProperty.Instance.JalvedorId);
            DebugLog("it will report this purchase to sop server right now purchaseid:"+e.PurchasedItem.Id);
            pSopJsonObject = new SopJsonObject();
            pSopJsonObject.InitData(url, www1,e.PurchasedItem.Id, this.OnPayNotifyToJALVEDORFromSopServer, this);

            // This notification goes out as soon as the store reports completion, without waiting
            // for the server verification reply.
            NotificationCenter.Instance.Notify("JALVEDOR.NC.Manager.Sop.MSG_PAYRESULT_SUCCESS");
        }

        public SopJsonObject pSopJsonObject;

        /// <summary>
        /// Records the product id only; it does not start a purchase.
        /// </summary>
        public void PurchaseProductAndroid(String pProductID)
        {
            m_strProductCurrentPurchase = String.Copy(pProductID);
            DebugLog("preparing to purchase product: " + m_strProductCurrentPurchase);
        }

        /// <summary>
        /// Handles the server's verdict on a receipt: codes 0, 1 and 2 mean accepted, refresh the
        /// promotion list and remove the pending entry, while anything else queues another report.
        /// </summary>
        private void OnPayNotifyToJALVEDORFromSopServer(string strResponseMessage,string pPurchaseId)
        {
            DebugLog(" >>strResponseMessage is:" + strResponseMessage);
            
            string strDecoded = strResponseMessage;
            bool isFailed = false;
            String failedText = String.Empty;
            string pOrderId = string.Empty;

            // An empty or null reply skips decoding and leaves isFailed false, so it is handled
            // like an accepted receipt.
            if (String.IsNullOrEmpty(strDecoded))
            {
            }
            else
            {
                string notification_id = string.Empty;
                int iCode = -1;
                string strMessage = string.Empty;

                Hashtable hashTable = (Hashtable)MiniJSON.jsonDecode(strDecoded);
                if (hashTable != null)
                {
                    notification_id = (string)hashTable["notification_id"];
                    pOrderId = (string)hashTable["order_id"];
                    // The code may decode as a double or a short; any other type leaves iCode at
                    // -1, which falls into the failure branch.
                    if (hashTable["code"].GetType() == typeof(Double))
                    {
                        iCode = (int)((Double)hashTable["code"]);
                    }
                    else if (hashTable["code"].GetType() == typeof(Int16))
                    {
                        iCode = (int)hashTable["code"];
                    }
                    strMessage = (string)hashTable["msg"];
                }
                DebugLog(" >>jsonDecode is:"+
                String.Format("notification_id: {0}, order_id: {1}, code:{2}, msg:{3}; ",
                        notification_id, pOrderId, iCode, strMessage));
                if (iCode == 0 || iCode == 1||iCode==2)
                {
                    //刷新pc_credit_rate
                    this.RequestUpdateShopPromotion();
                    isFailed = false;
                }
                else
                {
                    failedText = TextHelper.GetText(1873);
                    isFailed = true;
                }
            }
            
            //提示这个order记录成功了还是失败了
            if (!isFailed)
            {
                // Removes the entry whose item id matches the reported purchase id.
                for (int i = 0; i < PurchaseList.Count; i++)
                {
                    if (PurchaseList[i].purchaseEvent.PurchasedItem.Id == pPurchaseId)
                    {
                        DebugLog("report this purchase successfully,so remove it");
                        PurchaseList.RemoveAt(i);
                    }
                }
                // On this branch isFailed is false, so the text is shown with Notice intent.
                OverScreenText.Push(failedText, isFailed?OverScreenText.Intention.Error:OverScreenText.Intention.Notice);
            }
            else
            {
                for (int i = 0; i < PurchaseList.Count; i++)
                {
                    if (PurchaseList[i].purchaseEvent.PurchasedItem.Id == pPurchaseId)
                    {
                        // TryConfirmTimes starts at 1, so failures at counts 1, 2 and 3 each start
                        // one more report and raise the count; at 4 no further report is started
                        // here.
                        if (PurchaseList[i].TryConfirmTimes <= 3)
                        {
                            DebugLog("try to report this purchase again....");
                            PurchaseList[i].TryConfirmTimes++;
                            StartCoroutine(TryReportPurchaseToServer(PurchaseList[i].purchaseEvent, pPurchaseId));
                        }
                        else
                        {
                            DebugLog("try to report this purchase 3 times,so remove it");
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds the transaction from the stored event and posts the same form as
        /// onPurchasedCompletely; the reply reuses OnPayNotifyToJALVEDORFromSopServer, which keeps
        /// the retry loop going.
        /// </summary>
        IEnumerator TryReportPurchaseToServer(PurchaseEvent e,String pId)
        {
            StoreTransaction transaction = new StoreTransaction();
            transaction.SetStoreKitTransaction(e);
            //提交到你们的服务器进行校验  
            string notifyUrl = SopUrlHelper.getInstance().getBuyNotifyUrl();
            WWWForm www1 = new WWWForm();
            www1.AddField("signed_data", transaction.OriginalJson);
            www1.AddField("signature", transaction.signature);
            www1.AddField("u_id", SopGameProperty.Instance.JalvedorId);
            pSopJsonObject = new SopJsonObject();
            pSopJsonObject.InitData(notifyUrl, www1, pId, this.OnPayNotifyToJALVEDORFromSopServer, this);
            // The coroutine ends on its first step, so all of its work runs synchronously when
            // StartCoroutine is called.
            yield break;

        }
        #endregion
    }

    /// <summary>
    /// One pending purchase in SopBillManager.PurchaseList together with how many report attempts
    /// it has used.
    /// </summary>
    public class BillPurchaseItem
    {
        public PurchaseEvent purchaseEvent;
        public bool BeConfirmed;
        /// <summary>
        /// Starts at 1 in the constructor, counting the first report made from
        /// onPurchasedCompletely.
        /// </summary>
        public int TryConfirmTimes;
        public BillPurchaseItem()
        {
            BeConfirmed = false;
            TryConfirmTimes = 1;
        }

        public void SetPurchaseItem(PurchaseEvent pPurchaseEvent)
        {
            purchaseEvent = pPurchaseEvent;
        }
    }
    #endregion

    #region help
    /// <summary>
    /// Collects player, game and device details for support, each read fresh from its source
    /// whenever a property is read.
    /// </summary>
    public class SopCustomerSupportHelper
    {
        public DateTime UTCTime
        {
            get
            {
                return DateTime.UtcNow;
            }
        }
        public string GameName
        {
            get
            {
                return "Clash of Gangs";
            }
        }

        public float Version
        {
            get
            {
                return 1.0f;
            }
        }

        public Int64 PlayerID
        {
            get
            {
                return ZenriTia.Authentication.AuthManager.Instance.JalvedorId;
            }
        }

        public string Language
        {
            get
            {
                return LanguageSystem.Instance.Language;
            }
        }
        public string DeviceType
        {
            get
            {
                return Application.platform.ToString();
            }
        }

        public string OSVersion
        {
            get
            {
                return SystemInfo.operatingSystem;
            }
        }

        /// <summary>
        /// Produces one "Label: value" line per property in a fixed order, joined with the platform
        /// newline; Version prints as "1" because a float of 1.0 formats without decimals.
        /// </summary>
        public String GetCustomerInfo()
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            sb.Append("UTCTime: " + UTCTime);
            sb.Append(Environment.NewLine);
            sb.Append("GameName: " + GameName);
            sb.Append(Environment.NewLine);
            sb.Append("Version: " + Version);
            sb.Append(Environment.NewLine);
            sb.Append("PlayerID: " + PlayerID);
            sb.Append(Environment.NewLine);
            sb.Append("Language: " + Language);
            sb.Append(Environment.NewLine);
            sb.Append("DeviceType: " + DeviceType);
            sb.Append(Environment.NewLine);
            sb.Append("OSVersion: " + OSVersion);
            return sb.ToString();
        }
    }
    #endregion

}
