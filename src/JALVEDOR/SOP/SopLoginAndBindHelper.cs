/*
 * Drives account login and account binding for the game against a remote SOP service, keeping the
 * results in PlayerPrefs. InitData subscribes to Google account events, resets state and calls
 * SopLogin. With no saved "LoginType" key, SopLogin runs an anonymous guest login. With a saved
 * key, it first checks the saved access key and falls back to guest login if the check fails. Each
 * request builds a URL through SopUrlHelper, often signed with an MD5 hash of concatenated fields,
 * and passes it to a new SopJsonObject along with a response method. Each response method reads
 * the MiniJSON tables errCode and result["0"], then saves the id and access key and calls one of
 * two notify methods: one for first entry into the game and one for reloading it after switching
 * accounts.
 */
using UnityEngine;
using System.Collections;
using static MiniJSON;
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using JALVEDOR.UI;
using JALVEDOR.NC;
using JALVEDOR.SOP;
using JALVEDOR.ZenriTia.UI;

namespace JALVEDOR.SOP
{
    /// <summary>
    /// Singleton MonoBehaviour. The request fields (m_guest, MD5Key, m_data, signed_key, b_key,
    /// s_type, pSopJsonObject) are overwritten by every request, so only the most recent request's
    /// values are held. A response handler must not rely on them still describing its own request
    /// once another request has started.
    /// </summary>
    public class SopLoginAndBindHelper : MonoBehaviour
    {

        /// <summary>
        /// PlayerPrefs key for the referral collection flag. OnCheckAdxCollect skips the request
        /// only when this key holds "1".
        /// </summary>
        private const String d_strSavingIDSign = "AdxCollectId";
        /// <summary>
        /// Index into TextHelper, used for the cancel button of the popup that
        /// GoogleAccountLoginFailed opens.
        /// </summary>
        public const int CANCEL_TEXT_INDEX = 2;
        public const int UPDATE_TEXT_INDEX = 9;
        public const int UPDATE_GOOGLE_PLAY_TEXT_INDEX = 1891;
        /// <summary>
        /// Cleared by InitData. Set to true by NotifyJalvedorIdIsReadyNow and by
        /// NotifyJalvedorIdForReloadingGame. OnGameCenterLoginSucceeded reads it to decide whether
        /// a Game Center login should reload a game that is already running.
        /// </summary>
        private bool sopLoginIsReady = false;
        static SopLoginAndBindHelper instance;
        private String m_OSIdentifier;
        private String m_key;
        private String m_device_type;
        private String m_game_id;
        /// <summary>
        /// Passed as a string to the guest, Game Center and Google Play login URLs. InitData sets
        /// it.
        /// </summary>
        private int m_keep_time;
        /// <summary>
        /// Holds the plain concatenated string that was hashed last. m_data holds its MD5 hex
        /// digest, which goes into the URL.
        /// </summary>
        private String MD5Key;
        private String m_guest;
        private String m_data;
        private String signed_key;
        private String b_key;
        private String s_type;
        /// <summary>
        /// Mixed into login signatures: guest, Game Center and Google Play.
        /// </summary>
        private String public_key_login = "PUBLIC_KEY_LOGIN_PLACEHOLDER";
        /// <summary>
        /// Mixed into bind signatures only: Game Center bind and reconnect bind.
        /// </summary>
        private String public_key_bind = "PUBLIC_KEY_BIND_PLACEHOLDER";
        public bool pOnlyLoginByThirdpartAccount = true;

        //ThirdPart
        private bool pThirdPartDataIsReady = false;
        private string pThirdPartAccountId;
        private string pThirdPartAccountJalvedorId;
        private string pThirdPartAccountAccessKey;
        private string pThirdPartAccountName;
        private bool pThirdPartAccountIsSignedIn;
        private bool pThirdPartAccountBinded;
        private bool pNeedToLoginFromThirdPartNow = false;
        /// <summary>
        /// "1" means bound. The value comes from server "hasbind" fields, from successful binds and
        /// from the saved "Bind" key. IsBinded compares it against exactly "1".
        /// </summary>
        private string pBinded = string.Empty;
        private string pJalvedorIdLogined;
        private string pAccessKeyLogined;
        /// <summary>
        /// Login type as saved under "LoginType": "4" after guest login, "1" after Game Center
        /// login, "2" after Google Play login. The Game Center paths use "4" to choose between
        /// binding the current guest and logging in directly.
        /// </summary>
        private string pTypeLogined;
        /// <summary>
        /// Carries CheckThirdPartAccountIsBinded's argument over to its asynchronous response
        /// handler, which reads it and then clears it.
        /// </summary>
        private bool pCheckThirdPartAccountNeedLogingIn = false;

        /// <summary>
        /// The SopJsonObject of the last request started. Each new request replaces it, and the
        /// referral callback sets it to null.
        /// </summary>
        public SopJsonObject pSopJsonObject = null;
        private bool bNeedRequestAdxCollect = false;
        /// <summary>
        /// Seconds counted toward the 5-second referral retry in CheckAdxCollectUpdate. It is reset
        /// only when a retry fires.
        /// </summary>
        private float pFloatTimeCount = 0;

        private static Action<string, String> ow = null;

        /// <summary>
        /// Copies the account email array from the native notification object into a new list. The
        /// caller can change the list without touching that array.
        /// </summary>
        public List<string> GetGoogleAcountEmailNameList()
        {
            List<string> tTempList = new List<string>();
            string[] tTemp = SopMessageNotification.Instance.GetGoogleEmailList();
            for (int i = 0; i < tTemp.Length; i++)
            {

                tTempList.Add(tTemp[i]);
            }
            return tTempList;
        }
        public bool IsBinded
        {
            get
            {
                // Any value other than exactly "1" counts as not bound, including empty, "0" or
                // "true".
                return (pBinded == "1") ? true : false;
            }
        }
        public bool SopLoginIsReady
        {
            get
            {
                return sopLoginIsReady;
            }
        }
        /// <summary>
        /// Starts a native Google account login. The result comes back through the
        /// GoogleAccountLoginSucceeded or GoogleAccountLoginFailed events that InitData subscribes
        /// to.
        /// </summary>
        public void LoginWithName(string pName)
        {
            SopMessageNotification.Instance.GoogleAcountLogin(pName);
        }
        /// <summary>
        /// Handler for the binding-login event. The id from the native side becomes the third-party
        /// key in the bind request.
        /// </summary>
        private void GoogleAccountBindingLoginSuccessful(string pId)
        {
            DebugLog("you will bind googleaccount:!" + pId);
            OnBindThirdPartAccountRequestWithName(pId);
        }
        private void GoogleAccountBindingLoginFailed(string pId)
        {
            OverScreenText.Push(pId, OverScreenText.Intention.Error);
            DebugLog("googleaccount binding login failed!!!!");
        }
        /// <summary>
        /// Handler for the login event. It runs the Google Play login whose response reloads the
        /// game on success.
        /// </summary>
        private void GoogleAccountLoginSuccessful(string pAcount)
        {
            DebugLog("GoogleAcountLoginSuccessful");
            OnlyGooglePlayAccountLoginRequest(pAcount);
        }
        /// <summary>
        /// Shows a popup whose confirm action, UpdateGooglePlay, opens a store page. The failure
        /// reason argument is not used.
        /// </summary>
        public void GoogleAccountLoginFailed(String pReason)
        {
            DebugLog("GoogleAcountLoginFailed");
            string strCancel = TextHelper.GetText(CANCEL_TEXT_INDEX);
            string strTitle = TextHelper.GetText(UPDATE_TEXT_INDEX);
            string strUpdate = TextHelper.GetText(UPDATE_GOOGLE_PLAY_TEXT_INDEX);
            PromptPopup.OpenWindow(strTitle, strUpdate, strCancel, UpdateGooglePlay);
        }
        void UpdateGooglePlay()
        {
            Application.OpenURL("https://play.google.com/store/apps/details?id=com.google.android.gms&hl=en");
        }

        /// <summary>
        /// Unsubscribes under the same SopManager.IsEnable check that InitData used to subscribe,
        /// so the two stay paired.
        /// </summary>
        void OnDestroy()
        {
            if(SopManager.IsEnable)
            {
                SopMessageNotification.Instance.GoogleAccountLoginSucceeded -= GoogleAccountLoginSuccessful;
                SopMessageNotification.Instance.GoogleAccountLoginFailed -= GoogleAccountLoginFailed;
                SopMessageNotification.Instance.GoogleAccountBindingLoginSucceeded -= GoogleAccountBindingLoginSuccessful;
                SopMessageNotification.Instance.GoogleAccountBindingLoginFailed -= GoogleAccountBindingLoginFailed;
            }
        }
        /// <summary>
        /// Lazily creates a persistent GameObject, parents it under the permanent singleton holder
        /// and adds this component. When SopManager is enabled, the JSON loader and the native
        /// notification object are attached to the same GameObject, so all three share its
        /// lifetime.
        /// </summary>
        public static SopLoginAndBindHelper Instance
        {
            get
            {
                if (instance == null)
                {
                    GameObject go = new GameObject("_SopManager");
                    MonoBehaviour.DontDestroyOnLoad(go);
                    go.transform.parent = JALVEDOR.Singleton.SingletonHolder.PermanentGameObjectParent;
                    instance = go.AddComponent<SopLoginAndBindHelper>();
                    if (SopManager.IsEnable)
                    {
                        SopLoadJsonHelper.InitObject(go);
                        SopMessageNotification.InitObject(go);
                    }
                }
                return instance;
            }
        }
        void InitEventData()
        {

            // A new manager is created on every call. Each one gets this component so it can start
            // its own requests.
            SopEventCarnivalManager tSopEventCarnivalManager = new SopEventCarnivalManager();
            tSopEventCarnivalManager.InitData(this);

        }
        void InitPromotionData()
        {
            SopAppPromotionManager tSopAppPromotionManager = new SopAppPromotionManager();
            tSopAppPromotionManager.InitData(this);
        }
        /// <summary>
        /// Must run before any login work. It resets login and third-party state, subscribes to
        /// Google account events, sets the app key, device type, game id and keep time used in
        /// every signature, and then starts the login flow. Calling it again subscribes the
        /// handlers again, because it never unsubscribes first.
        /// </summary>
        public void InitData()
        {
            sopLoginIsReady = false;
            if (SopManager.IsEnable)
            {
                SopMessageNotification.Instance.GoogleAccountLoginSucceeded += GoogleAccountLoginSuccessful;
                SopMessageNotification.Instance.GoogleAccountLoginFailed += GoogleAccountLoginFailed;
                SopMessageNotification.Instance.GoogleAccountBindingLoginSucceeded += GoogleAccountBindingLoginSuccessful;
                SopMessageNotification.Instance.GoogleAccountBindingLoginFailed += GoogleAccountBindingLoginFailed;
            }
            pBinded = string.Empty;
            #region third part datas
            pThirdPartDataIsReady = false;
            pThirdPartAccountId = string.Empty;
            pThirdPartAccountName = string.Empty;
            pThirdPartAccountIsSignedIn = false;
            pThirdPartAccountBinded = false;
            pNeedToLoginFromThirdPartNow = false;
            pJalvedorIdLogined = string.Empty;
            pAccessKeyLogined = string.Empty;
            #endregion
            #region logindatas
            pCheckThirdPartAccountNeedLogingIn = false;
            #endregion
            m_key = "APP_KEY_PLACEHOLDER";
            m_device_type = SopGameProperty.PlayerDeviceType;
            m_game_id = SopGameProperty.GameId;
            m_keep_time = 2592000;
            SopLogin();
        }

        /// <summary>
        /// Confirm action of the reconnect popup opened after a Game Center login while the game is
        /// running. A guest ("4") gets the Game Center id bound to the guest account. Any other
        /// login type logs in with the Game Center id.
        /// </summary>
        private void GameReloadByGamecenter()
        {
            WindowManager.Instance.PopDialog();
            GameConnectPop.CloseWindow();
            LoadingSection.OpenWindow();
            if (pTypeLogined == "4")
            {
                StartCoroutine(SynchronousReconnectGameCenterLogin());
            }
            else
            {
                StartCoroutine(SynchronousGameCenterAccountLogin());
            }
        }
        /// <summary>
        /// Runs for Game Center logins that arrive after the first one, and for the first one when
        /// the game is already logged in. If a connect popup is showing, it is reopened as
        /// Reconnect and the reload waits for the player. Otherwise it closes dialogs, shows
        /// loading and reloads at once.
        /// </summary>
        private void OnGameCenterLoginSucceededSecondTime(String pID)
        {
            DebugLog("OnGameCenterLoginSucceeded second time");

            pThirdPartAccountJalvedorId = pID;
            SaveLocalString("GameCenterId", pID);
            if (GameConnectPop.IsActive())
            {
                GameConnectPop.OpenWindow(GameConnectPopType.Reconnect, GameReloadByGamecenter, ReconnectCancelOnGameCenterLogin);
            }
            else
            {
                WindowManager.Instance.PopDialog();
                GameConnectPop.CloseWindow();
                LoadingSection.OpenWindow();
                if (pTypeLogined == "4")
                {
                    StartCoroutine(SynchronousReconnectGameCenterLogin());
                }
                else
                {
                    StartCoroutine(SynchronousGameCenterAccountLogin());
                }
            }
        }
        /// <summary>
        /// The body has no yield before its end, so StartCoroutine runs it to completion during the
        /// call. The request is sent right away, not on a later frame.
        /// </summary>
        private IEnumerator SynchronousGameCenterAccountLogin()
        {
            // Reads the id back from PlayerPrefs, where OnGameCenterLoginSucceededSecondTime saved
            // it just before.
            pThirdPartAccountJalvedorId = GetLoaclSaveString("GameCenterId");
            OnIosAccountLoginRequest(pThirdPartAccountJalvedorId);
            yield break;
        }
        /// <summary>
        /// Same request as OnOnlyBindThirdPartAccountRequest, and it also completes inside
        /// StartCoroutine. The signature joins access key, Game Center id, bind key, app key and
        /// platform type in that order. Changing the order changes the hash.
        /// </summary>
        private IEnumerator SynchronousReconnectGameCenterLogin()
        {
            string pId = GetLoaclSaveString("GameCenterId");
            signed_key = GetLoaclSaveString("ACCESSKEY");
            b_key = pId;
            s_type = SopUrlHelper.getInstance().getPlatformType();
            MD5Key = signed_key + b_key + public_key_bind + m_key + s_type;
            m_data = MD5Encode(MD5Key);
            string pUrl = SopUrlHelper.getInstance().getBindToJalvedorByKey(signed_key, b_key, s_type, m_key, m_data);
            DebugLog("BindJalvedorId()>URL: " + pUrl);

            pSopJsonObject = new SopJsonObject();
            pSopJsonObject.InitData(pUrl, OnOnlyBindThirdPartAccountResponse, this);

            yield break;
        }
        /// <summary>
        /// Retry action of the reconnect popup for an empty bind reply. It rebinds with the saved
        /// Game Center id.
        /// </summary>
        private void ReconnectGameCenterLogin()
        {
            GameConnectPop.CloseWindow();
            string pId = GetLoaclSaveString("GameCenterId");
            OnOnlyBindThirdPartAccountRequest(pId);
        }
        private void ReconnectCancelOnGameCenterLogin()
        {
            Application.OpenURL(SopUrlHelper.getInstance().getForumLinkUrl());
        }

        /// <summary>
        /// Saves the id, then replaces the native callbacks: the failure callback becomes null and
        /// the success callback becomes OnGameCenterLoginSucceededSecondTime. Later logins
        /// therefore take the reload path. If the game is not logged in yet, a non-guest logs in
        /// with the Game Center id, while a guest ("4") binds it to the current guest account.
        /// </summary>
        private void OnGameCenterLoginSucceeded(String pID)
        {
            pThirdPartAccountJalvedorId = pID;
            SaveLocalString("GameCenterId", pID);
            DebugLog("OnGameCenterLoginSucceeded:" + pID);
            SopMessageNotification.Instance.GameCenterLoginFailed = null;
            SopMessageNotification.Instance.GameCenterLoginSucceeded = OnGameCenterLoginSucceededSecondTime;
            if (sopLoginIsReady)
            {
                OnGameCenterLoginSucceededSecondTime(pID);
                return;
            }
            if (pTypeLogined != "4")
            {
                OnlyIosAccountLoginRequest(pID);
            }
            else
            {
                OnBindThirdPartAccountRequest(pID);
            }
        }
        /// <summary>
        /// Drops the failure callback and continues with whatever id is already held, so the game
        /// still reaches the ready state without Game Center.
        /// </summary>
        private void OnGameCenterLoginFailed(String pError)
        {
            SopMessageNotification.Instance.GameCenterLoginFailed = null;
            DebugLog("OnGameCenterLoginFailed");
            NotifyJalvedorIdIsReadyNow();
        }
        void InitAppPromotion()
        {
            SopAppPromotionManager tSopAppPromotionManager = new SopAppPromotionManager();
            tSopAppPromotionManager.InitData(this);
        }
        /// <summary>
        /// Starts the native Google binding login. Success arrives in
        /// GoogleAccountBindingLoginSuccessful, which sends the bind request.
        /// </summary>
        public void BindThirdPartAccountWithName(string pName)
        {
            SopMessageNotification.Instance.GoogleAcountBindingLogin(pName);
        }
        /// <summary>
        /// Binds the current access key to a Google account id with the fixed type "googleplus".
        /// This URL carries no MD5 signature.
        /// </summary>
        private void OnBindThirdPartAccountRequestWithName(string pName)
        {
            #region bind87
            signed_key = GetLoaclSaveString("ACCESSKEY");
            b_key = pName;
            s_type = "googleplus";
            string pUrl = SopUrlHelper.getInstance().getGuestBindToJalvedorByThirdKey(signed_key, b_key, s_type);
            DebugLog(pUrl);
            pSopJsonObject = new SopJsonObject();
            pSopJsonObject.InitData(pUrl, OnBindThirdPartAccountResponseWithName, this);
            #endregion
        }

        /// <summary>
        /// Every parsed reply ends in an MSG_ACCOUNT_BIND_RESULT notification carrying the success
        /// flag, plus a toast. An empty reply only logs, with no notification and no toast.
        /// </summary>
        private void OnBindThirdPartAccountResponseWithName(string pResponseMessage)
        {
            string strResponseMessage = pResponseMessage;
            DebugLog("binding user response: JSONString is:" + strResponseMessage);
            if (string.IsNullOrEmpty(strResponseMessage))
            {
                DebugLog("get nothing from sop server about binding user:");
            }
            else
            {
                // The cast expects the decoder to return a Hashtable and errCode to be a Double.
                // Any other shape throws before a result is posted.
                Hashtable jsonTable = (Hashtable)MiniJSON.jsonDecode(strResponseMessage);
                Double errCode = (Double)jsonTable["errCode"];
                bool bSuccessBind = false;
                string ptips = string.Empty;
                if (errCode == 0)
                {

                    Hashtable jsonResult = (Hashtable)jsonTable["result"];
                    Hashtable jsonResult2 = (Hashtable)jsonResult["0"];
                    String BindReturn = (String)jsonResult2["return"];
                    // Success requires result["0"]["return"] to be exactly "1". The returned id
                    // and access key go into the third-party fields, not into the fields of the
                    // logged-in account.
                    if (BindReturn.Equals("1"))
                    {
                        bSuccessBind = true;
                        pThirdPartAccountJalvedorId = (String)jsonResult2["iggid"]; ;
                        pThirdPartAccountAccessKey = (String)jsonResult2["access_key"];
                        pBinded = "1";
                        SaveLocalString("Bind", pBinded);
                        ptips = TextHelper.GetText(34101);
                    }
                    else
                    {
                        DebugLog("bind user error :" + BindReturn);
                        ptips = TextHelper.GetText(34102);
                    }
                }
                else
                {
                    string errStr = (String)jsonTable["errStr"];
                    ptips = TextHelper.GetText(34102);
                    // These two error codes pick a different failure text. All other codes keep
                    // the general failure text and log errStr.
                    if (errCode == 10023 || errCode == 10024)
                    {
                        ptips = TextHelper.GetText(34140);
                    }
                    else
                    {
                        errStr = (String)jsonTable["errStr"];
                        DebugLog("SOPLoginAndBindHelper.HandleBindJalvedorId(): errStr :" + errStr);
                    }
                }
                if (!bSuccessBind)
                {
                    NotificationCenter.Instance.Notify("JALVEDOR.NC.Manager.Sop.MSG_ACCOUNT_BIND_RESULT", bSuccessBind);
                }
                else
                {
                    ptips = TextHelper.GetText(34101);
                    NotificationCenter.Instance.Notify("JALVEDOR.NC.Manager.Sop.MSG_ACCOUNT_BIND_RESULT", bSuccessBind);
                    pThirdPartAccountBinded = true;
                }
                OverScreenText.Push(ptips, (bSuccessBind == true) ? OverScreenText.Intention.Success : OverScreenText.Intention.Error);
            }
        }

        /// <summary>
        /// Binds the saved access key to a Game Center id. The response is handled by
        /// OnOnlyBindThirdPartAccountResponse, which does not send a ready notification on success.
        /// </summary>
        private void OnOnlyBindThirdPartAccountRequest(string pId)
        {
            #region bind87
            signed_key = GetLoaclSaveString("ACCESSKEY");
            b_key = pId;
            s_type = SopUrlHelper.getInstance().getPlatformType();
            MD5Key = signed_key + b_key + public_key_bind + m_key + s_type;
            m_data = MD5Encode(MD5Key);
            string pUrl = SopUrlHelper.getInstance().getBindToJalvedorByKey(signed_key, b_key, s_type, m_key, m_data);
            DebugLog("BindJalvedorId()>URL: " + pUrl);
            pSopJsonObject = new SopJsonObject();
            pSopJsonObject.InitData(pUrl, OnOnlyBindThirdPartAccountResponse, this);
            #endregion
        }
        /// <summary>
        /// Same signed bind request as OnOnlyBindThirdPartAccountRequest. Its response handler,
        /// OnBindThirdPartAccountResponse, does announce readiness, so it is the one used before
        /// the game has logged in.
        /// </summary>
        private void OnBindThirdPartAccountRequest(string pId)
        {
            #region bind87
            signed_key = GetLoaclSaveString("ACCESSKEY");
            b_key = pId;
            s_type = SopUrlHelper.getInstance().getPlatformType();
            MD5Key = signed_key + b_key + public_key_bind + m_key + s_type;
            m_data = MD5Encode(MD5Key);
            string pUrl = SopUrlHelper.getInstance().getBindToJalvedorByKey(signed_key, b_key, s_type, m_key, m_data);
            DebugLog("BindJalvedorId()>URL: " + pUrl);
            pSopJsonObject = new SopJsonObject();
            pSopJsonObject.InitData(pUrl, OnBindThirdPartAccountResponse, this);
            #endregion
        }
        /// <summary>
        /// An empty reply opens a reconnect popup whose retry binds again. A failed bind, including
        /// the two "already bound" codes, falls back to a Game Center login with the saved id
        /// through OnIosAccountLoginRequest, and that login reloads the game on success. A
        /// successful bind only saves the bind flag.
        /// </summary>
        private void OnOnlyBindThirdPartAccountResponse(string pResponseMessage)
        {
            string strResponseMessage = pResponseMessage;
            DebugLog("binding user response: JSONString is:" + strResponseMessage);
            if (string.IsNullOrEmpty(strResponseMessage))
            {
                GameConnectPop.OpenWindow(GameConnectPopType.Reconnect, ReconnectGameCenterLogin, ReconnectCancelOnGameCenterLogin);
            }
            else
            {
                Hashtable jsonTable = (Hashtable)MiniJSON.jsonDecode(strResponseMessage);
                Double errCode = (Double)jsonTable["errCode"];
                bool bSuccessBind = false;
                bool bNeedSubmitToServer = false;
                if (errCode == 0)
                {

                    Hashtable jsonResult = (Hashtable)jsonTable["result"];
                    Hashtable jsonResult2 = (Hashtable)jsonResult["0"];
                    String BindReturn = (String)jsonResult2["return"];
                    if (BindReturn.Equals("1"))
                    {
                        bSuccessBind = true;
                        pThirdPartAccountJalvedorId = (String)jsonResult2["iggid"]; ;
                        pThirdPartAccountAccessKey = (String)jsonResult2["access_key"];
                    }
                    else
                    {
                        DebugLog("bind user error :" + BindReturn);
                    }
                }
                else
                {
                    string errStr = (String)jsonTable["errStr"];
                    // Handled the same as any other failure, except that pThirdPartAccountBinded
                    // is cleared and a log is written. The fallback login below still runs.
                    if (errCode == 100016 || errCode == 100015)
                    {
                        bNeedSubmitToServer = true;
                    }
                    else
                    {
                        errStr = (String)jsonTable["errStr"];
                        DebugLog("SOPLoginAndBindHelper.HandleBindJalvedorId(): errStr :" + errStr);
                    }
                }
                if (!bSuccessBind)
                {
                    if (bNeedSubmitToServer)
                    {
                        DebugLog("this account was binded with iggid.so don't do that again :");
                        pThirdPartAccountBinded = false;

                    }
                    pThirdPartAccountJalvedorId = GetLoaclSaveString("GameCenterId");
                    OnIosAccountLoginRequest(pThirdPartAccountJalvedorId);
                }
                else
                {
                    pThirdPartAccountBinded = true;
                    pBinded = "1";
                    SaveLocalString("Bind", pBinded);
                }
            }
        }
        /// <summary>
        /// Retry action for an empty Game Center login reply. It resends the login with the saved
        /// id.
        /// </summary>
        private void ReconnectGameCenterAccountLogin()
        {
            string pId = GetLoaclSaveString("GameCenterId");
            GameConnectPop.CloseWindow();
            OnIosAccountLoginRequest(pId);
        }

        /// <summary>
        /// Bind path taken before the game is ready. An empty reply offers a retry of the whole
        /// guest login. A failed bind falls back to OnlyIosAccountLoginRequest, which announces
        /// readiness on success. A successful bind saves the flag and announces readiness with the
        /// guest id and key that are already held.
        /// </summary>
        private void OnBindThirdPartAccountResponse(string pResponseMessage)
        {
            string strResponseMessage = pResponseMessage;
            DebugLog("binding user response: JSONString is:" + strResponseMessage);
            if (string.IsNullOrEmpty(strResponseMessage))
            {
                DebugLog("get nothing from sop server about binding user:");
                GameConnectPop.OpenWindow(GameConnectPopType.Reconnect, ReconnectAgain, ReconnectCancelOnHandleAnonymousLogin);
            }
            else
            {
                Hashtable jsonTable = (Hashtable)MiniJSON.jsonDecode(strResponseMessage);
                Double errCode = (Double)jsonTable["errCode"];
                bool bSuccessBind = false;
                bool bNeedSubmitToServer = false;
                if (errCode == 0)
                {

                    Hashtable jsonResult = (Hashtable)jsonTable["result"];
                    Hashtable jsonResult2 = (Hashtable)jsonResult["0"];
                    String BindReturn = (String)jsonResult2["return"];
                    if (BindReturn.Equals("1"))
                    {
                        bSuccessBind = true;
                        pThirdPartAccountJalvedorId = (String)jsonResult2["iggid"]; ;
                        pThirdPartAccountAccessKey = (String)jsonResult2["access_key"];
                    }
                    else
                    {
                        DebugLog("bind user error :" + BindReturn);
                    }
                }
                else
                {
                    string errStr = (String)jsonTable["errStr"];
                    if (errCode == 100016 || errCode == 100015)
                    {
                        bNeedSubmitToServer = true;
                    }
                    else
                    {
                        errStr = (String)jsonTable["errStr"];
                        DebugLog("SOPLoginAndBindHelper.HandleBindJalvedorId(): errStr :" + errStr);
                    }
                }
                if (!bSuccessBind)
                {
                    if (bNeedSubmitToServer)
                    {
                        DebugLog("this account was binded with iggid.so don't do that again :");
                        pThirdPartAccountBinded = false;

                    }
                    pThirdPartAccountJalvedorId = GetLoaclSaveString("GameCenterId");
                    OnlyIosAccountLoginRequest(pThirdPartAccountJalvedorId);
                }
                else
                {
                    pBinded = "1";
                    SaveLocalString("Bind", pBinded);
                    pThirdPartAccountBinded = true;
                    NotifyJalvedorIdIsReadyNow();
                }

            }


        }
        /// <summary>
        /// Signs account id, device identifier, login key, app key and game id in that order, and
        /// sends a Game Center login whose success reloads the game.
        /// </summary>
        private void OnIosAccountLoginRequest(string pAccountID)
        {
            m_guest = GetLoaclSaveString("OSIdentifier");
            MD5Key = pAccountID + m_guest + public_key_login + m_key + m_game_id;
            m_data = MD5Encode(MD5Key);
            string pUrl = SopUrlHelper.getInstance().getGameCenterLoginUrl(pAccountID, m_guest, m_key, m_data, m_game_id, Convert.ToString(m_keep_time));
            DebugLog(pUrl);
            pSopJsonObject = new SopJsonObject();
            pSopJsonObject.InitData(pUrl, OnIosAccountLoginResponse, this);

        }
        /// <summary>
        /// An empty reply offers a retry through ReconnectGameCenterAccountLogin. If the parsed
        /// reply is not a successful login, only a log is written and nothing is notified.
        /// </summary>
        private void OnIosAccountLoginResponse(string pResponseMessage)
        {
            string strResponseMessage = pResponseMessage;
            DebugLog("get json:" + pResponseMessage);
            bool bSuccessLogin = false;
            if (strResponseMessage == null || strResponseMessage == string.Empty)
            {
                GameConnectPop.OpenWindow(GameConnectPopType.Reconnect, ReconnectGameCenterAccountLogin, ReconnectCancelOnGameCenterLogin);
            }
            else
            {
                Hashtable jsonTable = (Hashtable)MiniJSON.jsonDecode(strResponseMessage);
                Double errCode = (Double)jsonTable["errCode"];
                if (errCode == 0)
                {

                    Hashtable jsonResult = (Hashtable)jsonTable["result"];
                    Hashtable jsonResult2 = (Hashtable)jsonResult["0"];
                    String login = (String)jsonResult2["login"];
                    // On success the id and access key become the logged-in account, and
                    // "LoginType" is saved as "1". pBinded becomes "1" in memory only, because
                    // this handler does not write "Bind".
                    if (login.Equals("1"))
                    {
                        bSuccessLogin = true;
                        pJalvedorIdLogined = (String)jsonResult2["iggid"]; ;
                        pAccessKeyLogined = (String)jsonResult2["access_key"];
                        pTypeLogined = "1";
                        pBinded = "1";
                        SaveLocalString("IGGID", pJalvedorIdLogined);
                        SaveLocalString("ACCESSKEY", pAccessKeyLogined);
                        SaveLocalString("LoginType", "1");
                    }
                    else
                    {
                        DebugLog("ios try to login sop server but failed :" + login);
                    }
                }
                else
                {
                    string describe = String.Empty;
                    string errStr = (String)jsonTable["errStr"];
                    DebugLog("ios try to login sop server but failed :" + describe + (int)errCode + ": " + errStr);
                }
                if (bSuccessLogin)
                {
                    NotifyJalvedorIdForReloadingGame();
                }

            }
        }
        /// <summary>
        /// Public entry for a guest login that the player chooses. It reloads the game on success.
        /// </summary>
        public void GuestLogin()
        {
            OnlyGuestLogin();
        }
        /// <summary>
        /// Uses the id from the last platform callback. If that is empty it falls back to the saved
        /// "GooglePlayId" value. With neither, it logs and returns without sending a request.
        /// </summary>
        public void ThirdPartAccountLogin()
        {
            pOnlyLoginByThirdpartAccount = true;
            string pId = pThirdPartAccountId;
            if (pId == string.Empty)
            {
                pId = GetLoaclSaveString("GooglePlayId");
                if (pId == string.Empty)
                {
                    DebugLog("you can't login by thirdpart account because it did't find any third part id");
                    return;
                }
            }
            DebugLog("it will be going to login by thirdpartid" + pThirdPartAccountName);
            OnlyGooglePlayAccountLoginRequest(pId);
        }
        /// <summary>
        /// Same signed Game Center login as OnIosAccountLoginRequest. Its handler announces first
        /// readiness instead of reloading.
        /// </summary>
        private void OnlyIosAccountLoginRequest(string pAccountID)
        {
            m_guest = GetLoaclSaveString("OSIdentifier");
            MD5Key = pAccountID + m_guest + public_key_login + m_key + m_game_id;
            m_data = MD5Encode(MD5Key);
            string pUrl = SopUrlHelper.getInstance().getGameCenterLoginUrl(pAccountID, m_guest, m_key, m_data, m_game_id, Convert.ToString(m_keep_time));
            DebugLog(pUrl);
            pSopJsonObject = new SopJsonObject();
            pSopJsonObject.InitData(pUrl, OnlyIosAccountLoginResponse, this);
        }
        /// <summary>
        /// An empty reply is only logged, with no retry and no notification. On success "Bind" is
        /// saved as "1", "LoginType" as "1", and readiness is announced.
        /// </summary>
        private void OnlyIosAccountLoginResponse(string pResponseMessage)
        {
            string strResponseMessage = pResponseMessage;
            DebugLog("get json:" + pResponseMessage);
            bool bSuccessLogin = false;
            if (string.IsNullOrEmpty(strResponseMessage))
            {
                DebugLog("googleplay user login fail in sop server!!!! maybe this account is not binded with any iggid:" + strResponseMessage);
            }
            else
            {
                Hashtable jsonTable = (Hashtable)MiniJSON.jsonDecode(strResponseMessage);
                Double errCode = (Double)jsonTable["errCode"];
                if (errCode == 0)
                {

                    Hashtable jsonResult = (Hashtable)jsonTable["result"];
                    Hashtable jsonResult2 = (Hashtable)jsonResult["0"];
                    String login = (String)jsonResult2["login"];
                    if (login.Equals("1"))
                    {
                        bSuccessLogin = true;
                        pJalvedorIdLogined = (String)jsonResult2["iggid"]; ;
                        pAccessKeyLogined = (String)jsonResult2["access_key"];
                        pBinded = "1";
                        SaveLocalString("Bind", pBinded);
                        pTypeLogined = "1";
                        SaveLocalString("IGGID", pJalvedorIdLogined);
                        SaveLocalString("ACCESSKEY", pAccessKeyLogined);
                        SaveLocalString("LoginType", "1");
                    }
                    else
                    {
                        DebugLog("ios try to login sop server but failed :" + login);
                    }
                }
                else
                {
                    string describe = String.Empty;
                    string errStr = (String)jsonTable["errStr"];
                    DebugLog("ios try to login sop server but failed :" + describe + (int)errCode + ": " + errStr);
                }

                if (bSuccessLogin)
                {
                    NotifyJalvedorIdIsReadyNow();
                }
            }
        }

        /// <summary>
        /// Only a null reply is skipped. An empty string still goes to the decoder, and the table
        /// is checked for null and for errCode before it is read. On success "LoginType" is saved
        /// as "2" and the game reloads.
        /// </summary>
        private void OnlyGoogleAccountLoginResponse(string pResponseMessage)
        {
            string strResponseMessage = pResponseMessage;
            DebugLog("get json:" + pResponseMessage);
            bool bSuccessLogin = false;
            if (strResponseMessage == null)
            {
                DebugLog("googleplay user login fail in sop server!!!! maybe this account is not binded with any iggid:" + strResponseMessage);
            }
            else
            {
                Hashtable jsonTable = (Hashtable)MiniJSON.jsonDecode(strResponseMessage);
                if (jsonTable != null && jsonTable.Contains("errCode"))
                {
                    Double errCode = (Double)jsonTable["errCode"];
                    if (errCode == 0)
                    {

                        Hashtable jsonResult = (Hashtable)jsonTable["result"];
                        Hashtable jsonResult2 = (Hashtable)jsonResult["0"];
                        String login = (String)jsonResult2["login"];
                        if (login.Equals("1"))
                        {
                            bSuccessLogin = true;
                            pJalvedorIdLogined = (String)jsonResult2["iggid"]; ;
                            pAccessKeyLogined = (String)jsonResult2["access_key"];
                            SaveLocalString("IGGID", pJalvedorIdLogined);
                            SaveLocalString("ACCESSKEY", pAccessKeyLogined);
                            SaveLocalString("LoginType", "2");
                        }
                        else
                        {
                            DebugLog("googlePlay try to login sop server but failed :" + login);
                        }
                    }
                    else
                    {
                        string describe = String.Empty;
                        string errStr = (String)jsonTable["errStr"];
                        DebugLog("googlePlay try to login sop server but failed :" + describe + (int)errCode + ": " + errStr);
                    }
                }
            }

            if (!bSuccessLogin)
            {
                DebugLog("GooglePlay Login failed!!");
            }
            else
            {
                DebugLog("GooglePlay Login Success!! iggid[" + pThirdPartAccountJalvedorId + "]");
                NotifyJalvedorIdForReloadingGame();
            }
        }
        /// <summary>
        /// The Google account id is used both as the account argument and as the guest value, so
        /// the signature is account id + login key + app key + game id.
        /// </summary>
        private void OnlyGoogleAccountLoginRequest(string pAccountID)
        {
            m_guest = pAccountID;
            MD5Key = m_guest + public_key_login + m_key + m_game_id;
            m_data = MD5Encode(MD5Key);
            string pUrl = SopUrlHelper.getInstance().getGooglePlayLoginUrl(pAccountID, m_guest, m_key, m_data, m_device_type, m_game_id, Convert.ToString(m_keep_time));
            DebugLog(pUrl);
            pSopJsonObject = new SopJsonObject();
            pSopJsonObject.InitData(pUrl, OnlyGoogleAccountLoginResponse, this);
        }
        /// <summary>
        /// The signature uses the device identifier, not the account id: identifier + login key +
        /// app key + game id. The account id is only passed in the URL.
        /// </summary>
        private void OnlyGooglePlayAccountLoginRequest(string pAccountID)
        {
            m_guest = GetLoaclSaveString("OSIdentifier");
            MD5Key = m_guest + public_key_login + m_key + m_game_id;
            m_data = MD5Encode(MD5Key);
            string pUrl = SopUrlHelper.getInstance().getGooglePlayLoginUrl(pAccountID, m_guest, m_key, m_data, m_device_type, m_game_id, Convert.ToString(m_keep_time));
            pSopJsonObject = new SopJsonObject();
            pSopJsonObject.InitData(pUrl, OnlyGooglePlayAccountLoginResponse, this);
        }

        /// <summary>
        /// A null, unparsable or failed reply shows the failure text and pops the top dialog. On
        /// success the server's "hasbind" value becomes the bind flag, "LoginType" is saved as "2",
        /// the success text is shown and the game reloads.
        /// </summary>
        private void OnlyGooglePlayAccountLoginResponse(string pResponseMessage)
        {
            string strResponseMessage = pResponseMessage;
            DebugLog("get json:" + pResponseMessage);
            bool bSuccessLogin = false;
            if (strResponseMessage != null)
            {
                Hashtable jsonTable = (Hashtable)MiniJSON.jsonDecode(strResponseMessage);
                if (jsonTable != null && jsonTable.Contains("errCode"))
                {
                    Double errCode = (Double)jsonTable["errCode"];
                    if (errCode == 0)
                    {

                        Hashtable jsonResult = (Hashtable)jsonTable["result"];
                        Hashtable jsonResult2 = (Hashtable)jsonResult["0"];
                        String login = (String)jsonResult2["login"];
                        if (login.Equals("1"))
                        {
                            bSuccessLogin = true;
                            pJalvedorIdLogined = (String)jsonResult2["iggid"]; ;
                            pAccessKeyLogined = (String)jsonResult2["access_key"];
                            pBinded = (String)jsonResult2["hasbind"];
                            SaveLocalString("Bind", pBinded);
                            SaveLocalString("IGGID", pJalvedorIdLogined);
                            SaveLocalString("ACCESSKEY", pAccessKeyLogined);
                            SaveLocalString("LoginType", "2");
                        }
                        else
                        {
                            DebugLog("googlePlay try to login sop server but failed :" + login);
                        }
                    }
                    else
                    {
                        string describe = String.Empty;
                        string errStr = (String)jsonTable["errStr"];
                        DebugLog("googlePlay try to login sop server but failed :" + describe + (int)errCode + ": " + errStr);
                    }
                }
            }

            string strTips = string.Empty;
            if (!bSuccessLogin)
            {
                strTips = TextHelper.GetText(34109);
                WindowManager.Instance.PopDialog();
            }
            else
            {
                strTips = TextHelper.GetText(34115);
                NotifyJalvedorIdForReloadingGame();
            }
            OverScreenText.Push(strTips, (bSuccessLogin == true) ? OverScreenText.Intention.Success : OverScreenText.Intention.Error);
        }

        /// <summary>
        /// Debug output.
        /// </summary>
        /// <param name="strContent">The content to be print.</param>
        private static void DebugLog(string strContent)
        {
            SopDebugLog.Log(strContent);
        }
        public void SopLogin()
        {
            OnSopLogin();
        }
        /// <summary>
        /// Returns true when a "LoginType" key exists, whatever its value. OnSopLogin then takes
        /// the saved-login path, and only a missing key leads to the first-time guest login.
        /// </summary>
        private bool OnCheckFirstLogin()
        {
            bool bFirstLogin = false;
            bool bHas = CheckLocalSavedData("LoginType");
            if (bHas)
            {
                bFirstLogin = true;
            }
            else
            {
                bFirstLogin = false;
            }
            return bFirstLogin;
        }
        /// <summary>
        /// Requests the referral collection unless the saved flag is exactly "1". Both branches
        /// come down to that single test, so a missing or empty flag also triggers the request.
        /// </summary>
        private void OnCheckAdxCollect()
        {
            string strRefValue = GetLoaclSaveString(d_strSavingIDSign);
            if (string.IsNullOrEmpty(strRefValue))
            {
                RequestAdxCollect();
            }
            else
            {
                if (strRefValue != "1")
                {
                    RequestAdxCollect();
                }
            }
        }
        /// <summary>
        /// With no referral available yet, it sets a flag so that Update retries after 5 seconds.
        /// Otherwise it URL-escapes the referral and sends it.
        /// </summary>
        private void RequestAdxCollect()
        {
            string strReferral = AdXTracking.GetReferral();
            if (string.IsNullOrEmpty(strReferral))
            {
                bNeedRequestAdxCollect = true;
                return;
            }

            bNeedRequestAdxCollect = false;
            pSopJsonObject = new SopJsonObject();
            strReferral = WWW.EscapeURL(strReferral);
            DebugLog("RequestAdxCollect pstrReferral:" + strReferral.ToString());
            string msg_url = SopUrlHelper.getInstance().getAdxCollectUrl(strReferral);
            DebugLog("RequestAdxCollect pUrl:" + msg_url.ToString());
            pSopJsonObject.InitData(msg_url, OnRequestAdxCollectCallback, this);
        }
        /// <summary>
        /// Saves the done flag only when "error_no" is 0. The number may arrive as a Double or as
        /// an Int16, so both types are read. A missing key, an empty reply or a non-zero code
        /// leaves the flag unset, and OnCheckAdxCollect tries again the next time readiness is
        /// announced.
        /// </summary>
        private void OnRequestAdxCollectCallback(string pString)
        {
            pSopJsonObject = null;
            Hashtable jsonTable = string.IsNullOrEmpty(pString) ? null : (Hashtable)MiniJSON.jsonDecode(pString);
            if (jsonTable != null && jsonTable.Contains("error_no"))
            {
                int nCodeValue = -1;

                if (jsonTable["error_no"].GetType() == typeof(Double))
                {
                    nCodeValue = (int)(Double)jsonTable["error_no"];
                }

                if (jsonTable["error_no"].GetType() == typeof(Int16))
                {
                    nCodeValue = (int)jsonTable["error_no"];
                }
                if (nCodeValue == 0)
                {
                    SaveLocalString(d_strSavingIDSign, "1");
                    DebugLog("adx collect sucessful !!!!!!!!!!!!" + pString.ToString());
                }
            }
        }

        /// <summary>
        /// Counts frame time only while a retry is pending. Once more than 5.0 seconds have built
        /// up, it clears the flag and timer and tries again. If the referral is still empty,
        /// RequestAdxCollect sets the flag again and starts a new 5-second wait.
        /// </summary>
        private void CheckAdxCollectUpdate()
        {
            if (bNeedRequestAdxCollect)
            {
                pFloatTimeCount += Time.deltaTime;
                if (pFloatTimeCount > 5.0f)
                {
                    pFloatTimeCount = 0;
                    bNeedRequestAdxCollect = false;
                    RequestAdxCollect();
                }
            }

        }
        void Update()
        {
            CheckAdxCollectUpdate();
        }
        /// <summary>
        /// Entry point of the login flow. Without a saved "LoginType", an anonymous login runs.
        /// Otherwise the saved access key is checked, and OnCheckAccessKeyIsExpired falls back to
        /// the anonymous login if the check fails.
        /// </summary>
        private void OnSopLogin()
        {

            DebugLog("on sop login..............");
            bool bFirstLogin = OnCheckFirstLogin();
            if(!bFirstLogin)
            {
                OnHandleFirstTimeEnterGame();
            }
            else
            {
                OnHandleNomalEnterGame();
            }
        }
        //this method notifies gameplayermanager to query the game info when iggid is ready.
        //and it notifies Ui to make ui enable.
        private void NotifyJalvedorIdIsReadyNow()
        {
            // Publishes the logged-in id and key before the event and promotion managers are
            // created, so those managers can read them. Readiness is then set and MSG_IGGID_READY
            // is sent with id, key and guest value.
            SopGameProperty.Instance.SetJalvedorId(pJalvedorIdLogined);
            SopGameProperty.Instance.SetSignedKey(pAccessKeyLogined);
            InitEventData();
            InitPromotionData();
            sopLoginIsReady = true;
            DebugLog("Now you will use iggid:" + pJalvedorIdLogined.ToString());
            NotificationCenter.Instance.Notify("JALVEDOR.NC.Manager.Sop.MSG_IGGID_READY", pJalvedorIdLogined, pAccessKeyLogined, m_guest);

            // Native notification setup and the one-time shortcut, guarded by the saved "ShortCut"
            // key, sit in a try block. An exception here is only logged, and the ready message has
            // already been sent.
            try
            {
                SopMessageNotification.Instance.OpenNotification(pJalvedorIdLogined, m_game_id, SopGameProperty.Instance.GameName, pAccessKeyLogined);

                bool bHas = CheckLocalSavedData("ShortCut");
                if (!bHas)
                {
                    SopMessageNotification.Instance.addShortcut(SopGameProperty.Instance.GameName, true);
                    SaveLocalString("ShortCut", "1");
                }
            }
            catch (Exception e)
            {
                DebugLog("Error:" + e.Message);
            }

            OnCheckAdxCollect();
        }
        /// <summary>
        /// Used after switching accounts while the game runs. It publishes id and key, sets
        /// readiness and asks the game to reload. Unlike NotifyJalvedorIdIsReadyNow, it creates no
        /// event or promotion managers and does not check the referral collection.
        /// </summary>
        private void NotifyJalvedorIdForReloadingGame()
        {
            SopGameProperty.Instance.SetJalvedorId(pJalvedorIdLogined);
            SopGameProperty.Instance.SetSignedKey(pAccessKeyLogined);
            sopLoginIsReady = true;
            NotificationCenter.Instance.Notify("JALVEDOR.NC.Manager.Sop.MSG_IGGID_RELOAD_GAME", pJalvedorIdLogined, pAccessKeyLogined, m_guest);
            NotificationCenter.Instance.Notify("JALVEDOR.NC.Manager.GameConnectManagerNotification.MSG_REQUEST_RELOAD_GAME");
        }
        /// <summary>
        /// Sends one bind-check request per account email from the native list. Each request gets
        /// its own SopJsonObject and passes the email as extra data to the callback. The callback
        /// checks every table level before reading it and logs server errors.
        /// </summary>
        private void CheckGoogleAccountBinded()
        {
            string[] tTemp = SopMessageNotification.Instance.GetGoogleEmailList();
            for (int i = 0; i < tTemp.Length; i++)
            {

                string pUrl = SopUrlHelper.getInstance().checkHasBindByThirdPartIdAndGameId(tTemp[i], m_game_id);
                DebugLog(pUrl);
                SopJsonObject tSopJsonObject = new SopJsonObject();

                tSopJsonObject.InitData(pUrl, tTemp[i], delegate (string result, String pString)
                {
                    DebugLog(result);
                    if (result == null)
                    {
                        DebugLog("OnCheckHandleThirdPartIdIsBinded fail in sop server!!!! maybe this account is not binded with any iggid:" + result);

                    }
                    else
                    {
                        Hashtable jsonTable = (Hashtable)MiniJSON.jsonDecode(result);
                        if (null == jsonTable || !jsonTable.Contains("errCode"))
                        {
                            return;
                        }

                        Double errCode = (Double)jsonTable["errCode"];
                        if (errCode == 0)
                        {
                            if (!jsonTable.Contains("result"))
                            {
                                return;
                            }
                            Hashtable jsonResult = (Hashtable)jsonTable["result"];

                            if (!jsonResult.Contains("0"))
                            {
                                return;
                            }
                            Hashtable jsonResult2 = (Hashtable)jsonResult["0"];

                            if (!jsonResult2.Contains("return"))
                            {
                                return;
                            }
                            String CheckThirdpartBindReturn = (String)jsonResult2["return"];
                            if (CheckThirdpartBindReturn == "0")
                            {
                                return;
                            }
                        }
                        else
                        {
                            string errStr = (String)jsonTable["errStr"];
                            DebugLog("googlePlay try to login sop server but failed :" + string.Empty + (int)errCode + ": " + errStr);
                        }
                    }
                }, this);
            }
        }
        /// <summary>
        /// Same request as OnHandleFirstTimeEnterGame, including the rewrite of "LoginType" and the
        /// device identifier, but with a response handler that reloads the game. The guest
        /// signature is identifier + login key + app key, with no game id.
        /// </summary>
        private void OnlyGuestLogin()
        {
            InitLocalData();
            m_guest = GetLoaclSaveString("OSIdentifier");
            MD5Key = m_guest + public_key_login + m_key;
            m_data = MD5Encode(MD5Key);
            string pUrl = SopUrlHelper.getInstance().getAnonymousLoginUrl(m_guest, m_key, m_data, m_device_type, m_game_id, Convert.ToString(m_keep_time));
            pSopJsonObject = new SopJsonObject();
            pSopJsonObject.InitData(pUrl, OnlyHandleAnonymousLogin, this);
        }
        /// <summary>
        /// On success it saves the server's "hasbind", the id, the key and "LoginType" "4", then
        /// reloads. On an empty reply, a non-"1" login or a non-zero errCode, it shows the failure
        /// text and pops the top dialog.
        /// </summary>
        private void OnlyHandleAnonymousLogin(string pResponseMessage)
        {
            string strResponseMessage = pResponseMessage;
            bool bSuccessLogin = false;

            if (!string.IsNullOrEmpty(strResponseMessage))
            {
                Hashtable jsonTable = (Hashtable)MiniJSON.jsonDecode(strResponseMessage);
                Double errCode = (Double)jsonTable["errCode"];
                if (errCode == 0)
                {
                    Hashtable jsonResult = (Hashtable)jsonTable["result"];
                    Hashtable jsonResult2 = (Hashtable)jsonResult["0"];
                    String LoginAccessKey = (String)jsonResult2["login"];
                    if (LoginAccessKey.Equals("1"))
                    {
                        pJalvedorIdLogined = (String)jsonResult2["iggid"]; ;
                        pAccessKeyLogined = (String)jsonResult2["access_key"];
                        DebugLog("[onlyguestlogin] player Login  Successfully!! iggid[" + pJalvedorIdLogined + "]");
                        pBinded = (String)jsonResult2["hasbind"];
                        SaveLocalString("Bind", pBinded);
                        SaveLocalString("IGGID", pJalvedorIdLogined);
                        SaveLocalString("ACCESSKEY", pAccessKeyLogined);
                        SaveLocalString("LoginType", "4");
                        bSuccessLogin = true;
                    }
                    else
                    {
                        DebugLog("[onlyguestlogin] failed :  +  login :" + LoginAccessKey);
                    }
                }
                else
                {
                    string errStr = (String)jsonTable["errStr"];
                    DebugLog("onlyguestlogin Got errcode " + errStr);
                }
            }
            string strTips = string.Empty;
            if (!bSuccessLogin)
            {
                strTips = TextHelper.GetText(34109);
                WindowManager.Instance.PopDialog();
            }
            else
            {
                strTips = TextHelper.GetText(34115);
                NotifyJalvedorIdForReloadingGame();
            }
            OverScreenText.Push(strTips, (bSuccessLogin == true) ? OverScreenText.Intention.Success : OverScreenText.Intention.Error);
        }
        /// <summary>
        /// Writes "LoginType" as "0" and stores a fresh device identifier. From then on
        /// OnCheckFirstLogin sees a login type, so a later start checks the saved access key, which
        /// is empty until a login succeeds, and that check falls back to this guest login.
        /// </summary>
        public void InitLocalData()
        {
            SaveLocalString("LoginType", "0");
            m_OSIdentifier = GetCellphoneIdentifierID();
            SaveLocalString("OSIdentifier", m_OSIdentifier);
        }
        /// <summary>
        /// First-time path: stores the identifier, signs it and requests an anonymous login.
        /// OnHandleAnonymousLogin announces readiness on success.
        /// </summary>
        private void OnHandleFirstTimeEnterGame()
        {
            InitLocalData();
            m_guest = GetLoaclSaveString("OSIdentifier");
            MD5Key = m_guest + public_key_login + m_key;
            m_data = MD5Encode(MD5Key);
            string pUrl = SopUrlHelper.getInstance().getAnonymousLoginUrl(m_guest, m_key, m_data, m_device_type, m_game_id, Convert.ToString(m_keep_time));
            pSopJsonObject = new SopJsonObject();
            pSopJsonObject.InitData(pUrl, OnHandleAnonymousLogin, this);
        }
        /// <summary>
        /// Retry action of the reconnect popup. It closes the popup and reruns the whole first-time
        /// guest login.
        /// </summary>
        void ReconnectAgain()
        {
            GameConnectPop.CloseWindow();
            OnHandleFirstTimeEnterGame();
        }
        void ReconnectCancelOnHandleAnonymousLogin()
        {
            Application.OpenURL(SopUrlHelper.getInstance().getForumLinkUrl());
        }
        private void CheckGameCenterLogin()
        {
            SopMessageNotification.Instance.CheckGameCenterStatus();
        }
        /// <summary>
        /// Every failure opens the same reconnect popup: an empty reply, a reply whose login is not
        /// "1", or a non-zero errCode. The guest login is retried until it succeeds or the player
        /// leaves through the forum link. On success "LoginType" is saved as "4" and readiness is
        /// announced.
        /// </summary>
        public void OnHandleAnonymousLogin(String pResponseMessage)
        {
            string strResponseMessage = pResponseMessage;
            if (string.IsNullOrEmpty(strResponseMessage))
            {
                GameConnectPop.OpenWindow(GameConnectPopType.Reconnect, ReconnectAgain, ReconnectCancelOnHandleAnonymousLogin);
            }
            else
            {
                Hashtable jsonTable = (Hashtable)MiniJSON.jsonDecode(strResponseMessage);
                Double errCode = (Double)jsonTable["errCode"];

                if (errCode == 0)
                {

                    Hashtable jsonResult = (Hashtable)jsonTable["result"];
                    Hashtable jsonResult2 = (Hashtable)jsonResult["0"];
                    String LoginAccessKey = (String)jsonResult2["login"];
                    if (LoginAccessKey.Equals("1"))
                    {
                        pJalvedorIdLogined = (String)jsonResult2["iggid"]; ;
                        pAccessKeyLogined = (String)jsonResult2["access_key"];
                        pBinded = (String)jsonResult2["hasbind"];
                        SaveLocalString("Bind", pBinded);
                        pTypeLogined = "4";
                        DebugLog("player Login  Successfully!! pGuestLoginJalvedorId[" + pJalvedorIdLogined + "]");
                        SaveLocalString("IGGID", pJalvedorIdLogined);
                        SaveLocalString("ACCESSKEY", pAccessKeyLogined);
                        SaveLocalString("LoginType", pTypeLogined);
                        NotifyJalvedorIdIsReadyNow();
                    }
                    else
                    {
                        DebugLog("SOPLoginAndBindHelper.HandleAnonymousLogin(): failed~~~~~~~~ sop server is dead:" + LoginAccessKey);
                        GameConnectPop.OpenWindow(GameConnectPopType.Reconnect, ReconnectAgain, ReconnectCancelOnHandleAnonymousLogin);
                    }
                }
                else
                {
                    string describe = String.Empty;
                    string errStr = (String)jsonTable["errStr"];
                    DebugLog("sop server is dead guest login Got errcode :" + describe + (int)errCode + ": " + errStr);
                    GameConnectPop.OpenWindow(GameConnectPopType.Reconnect, ReconnectAgain, ReconnectCancelOnHandleAnonymousLogin);
                }
            }
        }
        /// <summary>
        /// Registers a one-shot listener before queuing the load, so the response can reach it. The
        /// handler removes the listener again. The argument decides whether the response goes on to
        /// log in or only records the bind state.
        /// </summary>
        private void CheckThirdPartAccountIsBinded(bool pNeedLogingIn)
        {
            pCheckThirdPartAccountNeedLogingIn = pNeedLogingIn;
            DebugLog("check third part account binded:" + pThirdPartAccountId.ToString());
            string pUrl = SopUrlHelper.getInstance().checkHasBindByThirdPartIdAndGameId(pThirdPartAccountId, m_game_id);
            DebugLog(pUrl);
            JALVEDOR.NC.NotificationCenter.Instance.AddListener<string>("JALVEDOR.NC.Manager.Sop.MSG_THIRDPARTID_CHECK_IS_BINDED", OnCheckHandleThirdPartIdIsBinded);
            SopLoadJsonHelper.getInstance().AddUrlAndLoad(pUrl, "JALVEDOR.NC.Manager.Sop.MSG_THIRDPARTID_CHECK_IS_BINDED");
        }
        /// <summary>
        /// Counts the account as bound only when errCode is 0 and result["0"]["return"] exists and
        /// is not "0". Every missing level or failure counts as not bound. When login was asked
        /// for, a bound account gets a Google Play login, and an unbound one continues with the
        /// current id through NotifyJalvedorIdIsReadyNow.
        /// </summary>
        private void OnCheckHandleThirdPartIdIsBinded(string pResponseMessage)
        {
            string strResponseMessage = pResponseMessage;
            DebugLog("check OnCheckHandleThirdPartIdIsBinded get message is:" + strResponseMessage);
            JALVEDOR.NC.NotificationCenter.Instance.RemoveListener<string>("JALVEDOR.NC.Manager.Sop.MSG_THIRDPARTID_CHECK_IS_BINDED", OnCheckHandleThirdPartIdIsBinded);
            bool bSuccessLogin = false;
            if (strResponseMessage == null)
            {
                DebugLog("OnCheckHandleThirdPartIdIsBinded fail in sop server!!!! maybe this account is not binded with any iggid:" + strResponseMessage);

            }
            else
            {
                Hashtable jsonTable = (Hashtable)MiniJSON.jsonDecode(strResponseMessage);
                if (null != jsonTable && jsonTable.Contains("errCode"))
                {
                    Double errCode = (Double)jsonTable["errCode"];
                    if (errCode == 0)
                    {
                        if (jsonTable.Contains("result"))
                        {
                            Hashtable jsonResult = (Hashtable)jsonTable["result"];
                            if (jsonResult.Contains("0"))
                            {
                                Hashtable jsonResult2 = (Hashtable)jsonResult["0"];
                                if (jsonResult2.Contains("return"))
                                {
                                    String CheckThirdpartBindReturn = (String)jsonResult2["return"];
                                    if (CheckThirdpartBindReturn != "0")
                                    {
                                        bSuccessLogin = true;
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        string describe = String.Empty;
                        string errStr = (String)jsonTable["errStr"];
                        DebugLog("googlePlay try to login sop server but failed :" + describe + (int)errCode + ": " + errStr);
                    }
                }
            }
            if (!bSuccessLogin)
            {
                pThirdPartAccountBinded = false;
            }
            else
            {
                pThirdPartAccountBinded = true;
            }
            DebugLog("third part account is binded?" + pThirdPartAccountBinded.ToString() + " need to login?" + pCheckThirdPartAccountNeedLogingIn.ToString());
            if (pCheckThirdPartAccountNeedLogingIn)
            {
                pCheckThirdPartAccountNeedLogingIn = false;
                pOnlyLoginByThirdpartAccount = false;
                if (pThirdPartAccountBinded)
                {

                    OnlyGooglePlayAccountLoginRequest(pThirdPartAccountId);
                }

                else
                {
                    NotifyJalvedorIdIsReadyNow();
                }
            }
        }
        /// <summary>
        /// Copies a successful Google Play login into the third-party fields, saves "LoginType" as
        /// "4" and records the account id. It then announces readiness with whatever logged-in id
        /// and key are already held, whether or not the login succeeded. The listener is removed
        /// first so that it handles only one reply.
        /// </summary>
        private void OnHandleGooglePlayLogin(string pResponseMessage)
        {

            string strResponseMessage = pResponseMessage;
            DebugLog("googleplayerlogin get message is:" + strResponseMessage);
            JALVEDOR.NC.NotificationCenter.Instance.RemoveListener<string>("JALVEDOR.NC.Manager.Sop.MSG_GOOGLEPLAY_LOGIN", OnHandleGooglePlayLogin);
            if (string.IsNullOrEmpty(strResponseMessage))
            {
                DebugLog("googleplay user login fail in sop server!!!! maybe this account is not binded with any iggid:" + strResponseMessage);

            }
            else
            {
                Hashtable jsonTable = (Hashtable)MiniJSON.jsonDecode(strResponseMessage);
                Double errCode = (Double)jsonTable["errCode"];
                if (errCode == 0)
                {

                    Hashtable jsonResult = (Hashtable)jsonTable["result"];
                    Hashtable jsonResult2 = (Hashtable)jsonResult["0"];
                    String login = (String)jsonResult2["login"];
                    if (login.Equals("1"))
                    {

                        pThirdPartAccountJalvedorId = (String)jsonResult2["iggid"]; ;
                        pThirdPartAccountAccessKey = (String)jsonResult2["access_key"];
                        pThirdPartAccountBinded = true;
                        SaveLocalString("IGGID", pThirdPartAccountJalvedorId);
                        SaveLocalString("ACCESSKEY", pThirdPartAccountAccessKey);
                        SaveLocalString("LoginType", "4");
                        SaveLocalString("GooglePlayID", pThirdPartAccountId);
                        DebugLog("SOPLoginAndBindHelper.HandleGooglePlayLogin(): Send out message _CLIENT_MSG_IGGID_READY!");
                    }
                    else
                    {
                        DebugLog("googlePlay try to login sop server but failed :" + login);
                    }
                }
                else
                {
                    string describe = String.Empty;
                    string errStr = (String)jsonTable["errStr"];
                    DebugLog("googlePlay try to login sop server but failed :" + describe + (int)errCode + ": " + errStr);
                }
            }
            NotifyJalvedorIdIsReadyNow();
        }
        /// <summary>
        /// Loads the saved login type, id, access key, third-party id and bind flag. It publishes
        /// id and key at once, then asks the server whether the key is still valid.
        /// </summary>
        private void OnHandleNomalEnterGame()
        {
            pTypeLogined = GetLoaclSaveString("LoginType");
            pJalvedorIdLogined = GetLoaclSaveString("IGGID");
            pAccessKeyLogined = GetLoaclSaveString("ACCESSKEY");
            pThirdPartAccountId = GetLoaclSaveString("ThridPartAccountId");
            pBinded = GetLoaclSaveString("Bind");

            SopGameProperty.Instance.SetJalvedorId(pJalvedorIdLogined);
            SopGameProperty.Instance.SetSignedKey(pAccessKeyLogined);
            OnNomalCheckAccessKeyIsExpired(pAccessKeyLogined);
        }
        private void OnNomalCheckAccessKeyIsExpired(string pAccessKey)
        {
            string pUrl = SopUrlHelper.getInstance().getCheckingAccessKeyIsExpired(pAccessKey);
            pSopJsonObject = new SopJsonObject();
            pSopJsonObject.InitData(pUrl, OnCheckAccessKeyIsExpired, this);
        }
        void CheckAccessKeyIsExpiredAgain()
        {
            GameConnectPop.CloseWindow();
            OnNomalCheckAccessKeyIsExpired(pAccessKeyLogined);
        }
        void ReconnectCancelOnCheckAccessKeyIsExpired()
        {
            Application.OpenURL(SopUrlHelper.getInstance().getForumLinkUrl());
            DebugLog("ReconnectCancel");
        }
        /// <summary>
        /// The key counts as valid only when errCode is 0 and result["iggid"] is present, not "0"
        /// and not empty. An empty reply offers a retry of this check. Any other parsed reply
        /// starts a new anonymous login, which replaces the saved identity.
        /// </summary>
        private void OnCheckAccessKeyIsExpired(string strResponseMessage)
        {
            bool bSuccessLogin = false;
            if (string.IsNullOrEmpty(strResponseMessage))
            {
                GameConnectPop.OpenWindow(GameConnectPopType.Reconnect, CheckAccessKeyIsExpiredAgain, ReconnectCancelOnCheckAccessKeyIsExpired);
            }
            else
            {

                Hashtable jsonTable = (Hashtable)MiniJSON.jsonDecode(strResponseMessage);
                if (null != jsonTable && jsonTable.Contains("errCode"))
                {
                    Double errCode = (Double)jsonTable["errCode"];
                    if (errCode == 0 && jsonTable.Contains("result"))
                    {
                        Hashtable jsonResult = (Hashtable)jsonTable["result"];
                        if (jsonResult.Contains("iggid"))
                        {
                            string iggid = (String)jsonResult["iggid"];
                            if (iggid != "0" && iggid != String.Empty)
                            {
                                bSuccessLogin = true;
                            }
                        }
                    }
                }
            }
            if (!bSuccessLogin)
            {
                OnHandleFirstTimeEnterGame();
            }
            else
            {
                NotifyJalvedorIdIsReadyNow();
            }
        }
        /// <summary>
        /// When the platform data has arrived, a signed-in account is checked for binding and may
        /// log in. Otherwise readiness is announced with the current id. When the data has not
        /// arrived, a flag is set so that ResponseGameCenterHelper carries on once the data comes
        /// in.
        /// </summary>
        private void CheckThirdPartData()
        {
            if (pThirdPartDataIsReady)
            {
                if (pThirdPartAccountIsSignedIn)
                {
                    DebugLog("CheckThirdPartAccountIsBinded pThirdPartAccountId"+pThirdPartAccountId);
                    CheckThirdPartAccountIsBinded(true);
                }
                else
                {
                    DebugLog("pThirdPartAccountIsSignedIn = fasle");
                    NotifyJalvedorIdIsReadyNow();
                }
            }
            else
            {
                DebugLog("ThirdPartData Is not Ready .but it will login in ");
                pNeedToLoginFromThirdPartNow = true;
            }
        }
        /// <summary>
        /// The response callback of GameCenterHelper
        /// </summary>
        /// <param name="bIsSignedIn">If set to <c>true</c> b is signed in.</param>
        /// <param name="pResponseId">P response identifier.</param>
        /// <param name="pResponseName">P response name.</param>
        public void ResponseGameCenterHelper(System.Boolean bIsSignedIn, String pResponseId, String pResponseName)
        {
            // Stores the platform account data and saves the id. The login continues from here
            // only if CheckThirdPartData was waiting for this data.
            pThirdPartAccountIsSignedIn = bIsSignedIn;
            pThirdPartDataIsReady = true;
            pThirdPartAccountName = pResponseName;
            pThirdPartAccountId = pResponseId;
            SaveLocalString("ThridPartAccountId", pThirdPartAccountId);
            DebugLog("get user from gamecenter : pThirdPartAccountId is:" + pThirdPartAccountId + "name" + pResponseName + "signedin" + bIsSignedIn.ToString());
            if (pNeedToLoginFromThirdPartNow)
            {
                pNeedToLoginFromThirdPartNow = false;
                DebugLog("we will login from ResponseGooglePlayHelper because guest login is ready ");
                if (bIsSignedIn)
                {
                     CheckThirdPartAccountIsBinded(true);
                }
                else
                {

                    NotifyJalvedorIdIsReadyNow();
                }
            }
        }
        /// <summary>
        /// The response callback of GooglePlayHelper
        /// </summary>
        /// <param name="bIsSignedIn">If set to <c>true</c> b is signed in.</param>
        /// <param name="pResponseId">P response identifier.</param>
        /// <param name="pResponseName">P response name.</param>
        public void ResponseGooglePlayHelper(System.Boolean bIsSignedIn, String pResponseId, String pResponseName)
        {
            // Stores and saves the platform account data. For a signed-in account it only checks
            // the bind state, with login set to false, so no login or ready notification comes
            // from this call.
            pThirdPartAccountIsSignedIn = bIsSignedIn;
            pThirdPartDataIsReady = true;
            pThirdPartAccountName = pResponseName;
            pThirdPartAccountId = pResponseId;
            SaveLocalString("ThridPartAccountId", pThirdPartAccountId);
            DebugLog("get user from googleplay : pThirdPartAccountId is:" + pThirdPartAccountId + "name" + pResponseName + "signedin" + bIsSignedIn.ToString());
            if (bIsSignedIn)
            {
                CheckThirdPartAccountIsBinded(false);
            }
        }
        /// <summary>
        /// DeleteAll removes every PlayerPrefs key, including those that ClearLocalData does not
        /// list, such as "ShortCut", the third-party id and the referral flag.
        /// </summary>
        public void ClearData()
        {
            ClearLocalData();
            PlayerPrefs.DeleteAll();
        }
        #region AccesKey
        /// <summary>
        /// Returns the UTF-8 MD5 digest as lowercase hex with two digits per byte. The 16-byte hash
        /// always gives 32 characters, and a byte of 10 becomes "0a".
        /// </summary>
        public static string MD5Encode(String p_strKey)
        {
            string strResult;

            MD5CryptoServiceProvider pCSP = new MD5CryptoServiceProvider();

            byte[] pBytes = Encoding.UTF8.GetBytes(p_strKey);

            byte[] hash = pCSP.ComputeHash(pBytes);

            StringBuilder pBuilder = new StringBuilder();
            for (int i = 0; i < hash.Length; i++)
            {
                pBuilder.Append(hash[i].ToString("x2"));
            }

            strResult = pBuilder.ToString();

            return strResult;
        }
        #endregion
        /// <summary>
        /// Deletes each listed key that exists. Only these keys are cleared; others stay until
        /// ClearData's DeleteAll.
        /// </summary>
        public void ClearLocalData()
        {
            if (PlayerPrefs.HasKey("OSIdentifier"))
            {
                PlayerPrefs.DeleteKey("OSIdentifier");
            }
            if (PlayerPrefs.HasKey("LoginType"))
            {
                PlayerPrefs.DeleteKey("LoginType");
            }
            if (PlayerPrefs.HasKey("Bind"))
            {
                PlayerPrefs.DeleteKey("Bind");
            }
            if (PlayerPrefs.HasKey("IGGID"))
            {
                PlayerPrefs.DeleteKey("IGGID");
            }
            if (PlayerPrefs.HasKey("ACCESSKEY"))
            {
                PlayerPrefs.DeleteKey("ACCESSKEY");
            }
            if (PlayerPrefs.HasKey("GameCenterID"))
            {
                PlayerPrefs.DeleteKey("GameCenterID");
            }
            if (PlayerPrefs.HasKey("GooglePlayID"))
            {
                PlayerPrefs.DeleteKey("GooglePlayID");
            }
        }
        /// <summary>
        /// Reports false when PlayerPrefs throws, so an unreadable store counts as having no data.
        /// </summary>
        public static bool CheckLocalSavedData(string p_strKey)
        {
            bool bHasKey = false;
            try
            {
                if (PlayerPrefs.HasKey(p_strKey))
                {
                    bHasKey = true;
                }

            }
            catch (PlayerPrefsException e)
            {
                DebugLog("CheckLocalSavedData get Exception [" + e + "]");
            }
            return bHasKey;
        }

        /// <summary>
        /// PlayerPrefs.GetString returns an empty string for a missing key, so callers compare
        /// against string.Empty. The same value is returned after an exception.
        /// </summary>
        public static string GetLoaclSaveString(string p_strKey)
        {
            string strValue = string.Empty;
            try
            {
                strValue = PlayerPrefs.GetString(p_strKey);
            }
            catch (PlayerPrefsException e)
            {
                DebugLog("SOPLoginAndBindHelper.GetLoaclSaveString()>>>PlayerPrefs get Exception [" + e + "]");

                return strValue;
            }
            return strValue;
        }

        /// <summary>
        /// An existing key is deleted before it is set. Save is called on every call, even when
        /// setting failed. Returns false only when PlayerPrefs threw.
        /// </summary>
        public static bool SaveLocalString(string p_strKey, string p_strValue)
        {
            bool bState = true;

            if (!CheckLocalSavedData(p_strKey))
            {
                try
                {
                    PlayerPrefs.SetString(p_strKey, p_strValue);
                }
                catch (PlayerPrefsException)
                {
                    bState = false;
                }
            }
            else
            {
                try
                {
                    PlayerPrefs.DeleteKey(p_strKey);
                    PlayerPrefs.SetString(p_strKey, p_strValue);
                }
                catch (PlayerPrefsException)
                {
                    bState = false;
                }
            }
            PlayerPrefs.Save();
            return bState;
        }
        /// <summary>
        /// Gets the cellphone identifier identifier.
        /// </summary>
        /// <returns>The cellphone identifier identifier.</returns>
        public static string GetCellphoneIdentifierID()
        {

            string strIdfString = string.Empty;
            // The identifier comes from the native notification object. It becomes the guest value
            // in every guest and device-based signature.
            strIdfString = SopMessageNotification.Instance.GetID();
            return strIdfString;
        }
        /// <summary>
        /// Gets the IOS version.
        /// </summary>
        /// <value>The IOS version.</value>
        public static float IOSVersion
        {
            get
            {
                float strVersion = -1.0f;
                // Removes the prefix, then parses only the first character, so a system string
                // ending in "9.3" gives 9. If parsing fails, TryParse leaves 0 in the result,
                // which is what gets returned.
                String strSystemInfo = SystemInfo.operatingSystem.Replace("iPhone OS ", string.Empty);
                float.TryParse(strSystemInfo.Substring(0, 1), out strVersion);
                return strVersion;
            }
        }
        public static string GetIOSIDFV()
        {
            string strIdfString = string.Empty;
            return strIdfString;
        }
    }
};
