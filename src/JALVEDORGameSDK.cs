/*
 * A singleton Unity component whose public one-string methods suit messages addressed to a named
 * GameObject and method, and which turns those messages into C# events. Each handler may split its
 * text on semicolons, then invokes the matching public Action field only when a listener is
 * assigned. The login handlers unpack four values; payment, push, binding, rating, like, carnival
 * and maintenance handlers pass the raw string on unchanged. Listeners attach through Instance,
 * whose first access builds the GameObject, and OnDestroy drops them all. A few handlers raise no
 * Action at all.
 */
using System;
using JALVEDOR.DC;
using JALVEDOR.ZenriTia.SharedData;

public class JALVEDORGameSDK : UnityEngine.MonoBehaviour
{
    /// <summary>
    /// Only the Instance getter assigns this field, and OnDestroy does not reset it.
    /// </summary>
    private static JALVEDORGameSDK instance = null;
    /// <summary>
    /// The first access creates the "JALVEDORGameSDK" GameObject and keeps it across scene
    /// loads, so its listeners survive a scene change.
    /// </summary>
    public static JALVEDORGameSDK Instance
    {
        get
        {
            // Unity overloads == for its objects, so a component whose GameObject was destroyed
            // also compares equal to null here, and the next access builds a fresh GameObject.
            if (instance == null)
            {
                UnityEngine.GameObject gameobject = new UnityEngine.GameObject("JALVEDORGameSDK");
                instance = gameobject.AddComponent<JALVEDORGameSDK>();
                // Without this the object would be destroyed at the next scene load, OnDestroy
                // would wipe the listeners, and the next Instance access would build an empty
                // replacement.
                DontDestroyOnLoad(gameobject);
            }
            return instance;
        }
    }

    private void OnDestroy()
    {
        // Sets all 24 Action fields declared in the class to null. The destroyed component, which
        // the static instance field still references, then keeps no subscriber delegates alive.
        AutoLoginSuccessful = null;
        AutoLoginFailed = null;
        GuestLoginSuccessful = null;
        GuestLoginFailed = null;
        GoogleAccountLoginSuccessful = null;
        GoogleAccountLoginFailed = null;
        SwitchingGoogleAccountCancel = null;
        GameCenterLoginSuccessful = null;
        PayGatewayFailedCallBack = null;
        BuyPurchaseSuccessful = null;
        BuyPurchaseFailed = null;
        PurchaseItemList = null;
        PreparingPaymentFailed = null;
        LinkGoogleAccountSuccessful = null;
        LinkGoogleAccountFailed = null;
        GCMRegisterSuccessful = null;
        GCMRegisterFailed = null;
        EventCarnivalCallBack = null;
        GameMaintanceCallBack = null;
        EventCarnivalFailedCallBack = null;
        GameMaintanceFailedCallBack = null;
        RateUsSucceeded = null;
        RateUsFailed = null;
        FacebookLikeSucceeded = null;
    }

    /// <summary>
    /// Has an empty body; calling Instance.InitEmpty() makes the singleton GameObject exist before
    /// any message arrives.
    /// </summary>
    public void InitEmpty()
    {
    }

    private void DebugLog(string pMessage)
    {
    }

    /*-----------------------------------------------------------/
     * 自动登录成功回调
     * 1.成功后返回包含iggid，key,mac address,pay_wall_url,账户是否绑定
     * 成功调用:onSignInAutoFinished
     * 2.当返回值 ITUNE和IPAD 传入，账户绑定状态为false
     * 3.参数返回分割符分别返回，方便扩展增加参数。
    /----------------------------------------------------------*/

    public System.Action<string, string, string, string> AutoLoginSuccessful;

    public void AutoLoginSuccessfulCallBack(string pString)
    {
        DebugLog(pString);
        // Splitting happens before the listener check, so a null pString throws
        // NullReferenceException even when no listener is set. Indexing happens only inside the
        // check. With a listener, "id;key;mac;true" gives four arguments in that order, a fifth
        // part is ignored, and fewer than four parts throws IndexOutOfRangeException.
        string[] parameters = pString.Split(new char[]{';'});
        if (AutoLoginSuccessful != null)
        {
            AutoLoginSuccessful(parameters[0] , parameters[1] , parameters[2], parameters[3] );
            DebugLog("call back:iggid"+parameters[0]+"key:"+parameters[1]+" mac address:"+parameters[2]+"bind:"+parameters[3]);
        }
    }

    /*------------------------------------------------------------/
     * 自动登录失败回调
    /----------------------------------------------------------*/

    public System.Action<string> AutoLoginFailed;

    /// <summary>
    /// Passes the failure text on unsplit; nothing happens when no listener is set.
    /// </summary>
    public void AutoLoginFailedCallBack(string pString)
    {
        DebugLog("LoginFailedCallBack:"+pString);
        if (AutoLoginFailed != null)
        {
            AutoLoginFailed(pString);
        }
    }

    /*-----------------------------------------------------------/
     * 游客登录成功回调
     * 1.成功后返回包含iggid，key,mac address,pay_wall_url,账户是否绑定
     * 2.当返回值 ITUNE和IPAD 传入，账户绑定状态为false
     * 3.参数返回分割符分别返回，方便扩展增加参数。
    /----------------------------------------------------------*/

    public System.Action<string, string, string, string> GuestLoginSuccessful;

    public void GuestLoginSuccessfulCallBack(string pString)
    {
        DebugLog(pString);
        // Parses and throws in the same way as the auto-login handler, but raises
        // GuestLoginSuccessful, so guest and auto-login listeners stay separate.
        string[] parameters = pString.Split(new char[] { ';' });
        if (GuestLoginSuccessful != null)
        {
            GuestLoginSuccessful(parameters[0], parameters[1], parameters[2], parameters[3]);
            DebugLog("GuestLoginSuccessfulCallBack back:iggid" + parameters[0] + "key:" + parameters[1] + " mac address:" + parameters[2] + "bind:" + parameters[3]);
        }
    }

    public System.Action<string> GuestLoginFailed;

    /// <summary>
    /// Raises GuestLoginFailed only; auto-login failure listeners are not called.
    /// </summary>
    public void GuestLoginFailedCallBack(string pString)
    {
        DebugLog("LoginFailedCallBack:" + pString);
        if (GuestLoginFailed != null)
        {
            GuestLoginFailed(pString);
        }
    }
    /*------------------------------------------------------------/
    * 谷歌账户登录成功回调
    * 注：可统一回调。
    /----------------------------------------------------------*/

    public System.Action<string, string, string, string> GoogleAccountLoginSuccessful;

    /// <summary>
    /// Raised by SwitchingGoogleAccountFailedCallBack with the raw failure text.
    /// </summary>
    public System.Action<string> GoogleAccountLoginFailed;

    public System.Action<string> SwitchingGoogleAccountCancel;

    public System.Action<string, string, string, string> GameCenterLoginSuccessful;

    public void GameCenterLoginSuccessfulCallBack(string pString)
    {
        DebugLog("GameCenterLoginSuccessfulCallBack:" + pString);
        // Parsing and exceptions follow the same four-part rule as AutoLoginSuccessfulCallBack.
        string[] parameters = pString.Split(new char[] { ';' });
        if (GameCenterLoginSuccessful != null)
        {
            GameCenterLoginSuccessful(parameters[0], parameters[1], parameters[2], parameters[3]);
        }
      }


    /// <summary>
    /// A successful account switch is reported through GoogleAccountLoginSuccessful, so a listener
    /// on that field hears account switches. Parsing follows the same four-part rule.
    /// </summary>
    public void SwitchingGoogleAccountSuccessfulCallBack(string pString)
    {
        DebugLog(pString);
        string[] parameters = pString.Split(new char[] { ';' });
        if (GoogleAccountLoginSuccessful != null)
        {
            GoogleAccountLoginSuccessful(parameters[0], parameters[1], parameters[2], parameters[3]);
            DebugLog("GuestLoginSuccessfulCallBack back:iggid" + parameters[0] + "key:" + parameters[1] + " mac address:" + parameters[2] + "bind:" + parameters[3]);
        }
    }

    /**
    * 谷歌账户登录取消
    */
    public void SwitchingGoogleAccountCancelCallBack(string pString)
    {
        // The cancel text goes to its own Action, so login-failure listeners are not told about a
        // cancel.
        if (SwitchingGoogleAccountCancel != null)
        {
            SwitchingGoogleAccountCancel(pString);
        }
    }


    /**
     * 谷歌账户登录失败回调
    */
    public void SwitchingGoogleAccountFailedCallBack(string pString)
    {
        DebugLog("SwitchingGoogleAccountFailedCallBack:" + pString);
        // Failures here raise GoogleAccountLoginFailed, the failure counterpart of the field that
        // the switch-success handler raises.
        if (GoogleAccountLoginFailed != null)
        {
            GoogleAccountLoginFailed(pString);
        }
    }


    /*------------------------------------------------------------
     * 设置链接失败回调
    ////----------------------------------------------------------*/

    public void setFailedCallBack(string pString)
    {

        // No Action exists for this message, so subscribers cannot observe it; the text reaches
        // DebugLog only.
        DebugLog("setFailedCallBack:" + pString);
    }

    /*------------------------------------------------------------
     * 准备支付失败回调
    ////----------------------------------------------------------*/

    public System.Action<string> PreparingPaymentFailed;

    public void preparingPaymentFailedCallBack(string pString)
    {
        // The listener runs before the log call, so a listener that throws skips the log.
        if (PreparingPaymentFailed != null)
        {
            PreparingPaymentFailed(pString);
        }
        DebugLog("preparingFailedCallBack:" + pString);
    }

    /*--------------------------------------------------------------
      * 购买成功回调
      * 首先你需要在atool里面设置你的productid， 这样你才可以获得你产品列表。
      * 同时也从atool网站能够知道你设置产品是否有效。
      * 1.  当我们成功返回productid的时候，我们将回调验证你的productid是否有效
      * 2. 完成上述工作后我将回调网站这个productid的回调地址。
      ///------------------------------------------------------------------*/

    public System.Action<string> BuyPurchaseSuccessful;

    public void paySuccessCallBack(string pString)
    {
        DebugLog("paySuccessCallBack:" + pString);
        // Hands the raw success string to listeners unparsed; any splitting or decoding is left to
        // the subscriber.
        if (BuyPurchaseSuccessful != null)
        {
            BuyPurchaseSuccessful(pString);
        }
    }

	/// <summary>
	/// The field and the handler below differ only in the case of the first letter; C# keeps them
	/// as separate members.
	/// </summary>
	public System.Action<string> PayGatewayFailedCallBack;

	public void payGatewayFailedCallBack(string pString)
	{
		DebugLog("payGatewayFailedCallBack:" + pString);
		if (PayGatewayFailedCallBack != null)
		{
			PayGatewayFailedCallBack(pString);
		}
	}

    public System.Action<string> BuyPurchaseFailed;
    /*--------------------------------------------------------------
      * 购买失败
      * 首先你需要在atool里面设置你的productid， 这样你才可以获得你产品列表。
      *  同时也从atool网站能够知道你设置产品是否有效。
      * 1.  当我们成功返回productid的时候，我们将回调验证你的productid是否有效
      * 2. 完成上述工作后我将回调网站这个productid的回调地址。
      ///------------------------------------------------------------------*/

    public void payFailedCallBack(string pString)
    {
        // Raised for payment failure only. Gateway failures go to PayGatewayFailedCallBack and
        // preparation failures go to PreparingPaymentFailed, so a listener that wants every
        // payment failure must subscribe to all three.
        if (BuyPurchaseFailed != null)
        {
            BuyPurchaseFailed(pString);
        }
        DebugLog("payFailedCallBack:" + pString);
    }

    /*--------------------------------------------------------------
      * 购买取消
      ///------------------------------------------------------------------*/

    public void payCancelCallBack(string pString)
    {

        // A cancelled purchase raises no Action, so BuyPurchaseFailed listeners do not hear about
        // it.
        DebugLog("payCancelCallBack:" + pString);
    }

    public System.Action<string> PurchaseItemList;
    /*--------------------------------------------------------------
      * 获得产品列表
      * 首先你需要在atool里面设置你的productid， 这样你才可以获得你产品列表。
      *  同时也从atool网站能够知道你设置产品是否有效。
      * 1.  当我们成功返回productid的时候，我们将回调验证你的productid是否有效
      * 2. 完成上述工作后我将回调网站这个productid的回调地址。
      ///------------------------------------------------------------------*/
    public void getProductCallBack(string pString)
    {
        DebugLog("getProductCallBack:" + pString);
        // The product list arrives as one string and is forwarded as it is.
        if (PurchaseItemList != null)
        {
            PurchaseItemList(pString);
        }
    }

    public System.Action<string> GCMRegisterSuccessful;
    /*---------------------------------------------------------------
     * 谷歌推送
     -----------------------------------------------------------------*/
    public void GCMRegisterSuccessfulCallBack(string pString)
    {
        if (GCMRegisterSuccessful != null)
        {
            GCMRegisterSuccessful(pString);
        }
        DebugLog("GCMRegisterSuccessfulCallBack:" + pString);
    }

    public System.Action<string> GCMRegisterFailed;
    public void GCMRegisterFailedCallBack(string pString)
    {
        // Registration failures use a separate Action from success, so GCMRegisterSuccessful
        // listeners never see them.
        if (GCMRegisterFailed != null)
        {
            GCMRegisterFailed(pString);
        }
        DebugLog("GCMRegisterFailedCallBack:" + pString);
    }

    /*---------------------------------------------------------------
     * 于IGG账户绑定google
     -----------------------------------------------------------------*/
    public System.Action<string> LinkGoogleAccountSuccessful;
   
    public void BindingGoogleSuccessfulCallBack(string pString)
    {
        // Binding results go to LinkGoogleAccountSuccessful, whose name differs from this
        // handler's name.
        if (LinkGoogleAccountSuccessful != null)
        {
            LinkGoogleAccountSuccessful(pString);
        }
        DebugLog("BindingGoogleSuccessfulCallBack:" + pString);
    }

    public System.Action<string> LinkGoogleAccountFailed;

    public void BindingGoogleFailedCallBack(string pString)
    {
        if (LinkGoogleAccountFailed != null)
        {
            LinkGoogleAccountFailed(pString);
        }
        DebugLog("BindingGoogleFailedCallBack:" + pString);
    }

    /*---------------------------------------------------------------
     * tapcash相关
     -----------------------------------------------------------------*/
    public void TapcashViewSuccessfulCallBack(string pString)
    {
        // Raises no Action; only DebugLog receives the text, as in TapcashViewFailedCallBack.
        DebugLog("TapcashViewSuccessfulCallBack:" + pString);
    }


    public void TapcashViewFailedCallBack(string pString)
    {
        DebugLog("TapcashViewFailedCallBack:" + pString);
    }

    /*---------------------------------------
     * rateus回调
     */
    public System.Action<string> RateUsSucceeded;
    public void RateUsSuccessfulCallBack(string pString)
    {
        // Unlike RateUsFailedCallBack, this logs before calling listeners, so the log call is made
        // even if a listener throws.
        DebugLog("RateUsSuccessfulCallBack:" + pString);
        if (RateUsSucceeded != null)
        {
            RateUsSucceeded(pString);
        }
    }


    public System.Action<string> RateUsFailed;
    public void RateUsFailedCallBack(string pString)
    {
        if (RateUsFailed != null)
        {
            RateUsFailed(pString);
        }
        DebugLog("RateUsFailedCallBack:" + pString);
    }

    /*---------------------------------------
     * Facebook like回调
     */
    public System.Action<string> FacebookLikeSucceeded;
    public void FacebookLikeCallBack(string pString)
    {
        // There is no separate failure Action for likes, so every message here is passed to
        // FacebookLikeSucceeded.
        if (FacebookLikeSucceeded != null)
        {
            FacebookLikeSucceeded(pString);
        }
        DebugLog("FacebookLikeCallBack:" + pString);
    }


    /*---------------------------------------
     * EventCarnival
     */
    public System.Action<string> EventCarnivalCallBack;
    public void EventCarnivalCallBackSuccessful(string pString)
    {
        // Both carnival handlers log under the same "EventCarnivalCallBack:" label, so the log
        // alone does not tell success from failure.
        DebugLog("EventCarnivalCallBack:" + pString);
        if (EventCarnivalCallBack != null)
        {
            EventCarnivalCallBack(pString);
        }
    }

    public System.Action<string> EventCarnivalFailedCallBack;
    public void EventCarnivalCallBackFailed(string pString)
    {
        DebugLog("EventCarnivalCallBack:" + pString);
        if (EventCarnivalFailedCallBack != null)
        {
            EventCarnivalFailedCallBack(pString);
        }
    }

    /*---------------------------------------
     * GameMaintanceCallBack
     */
    public System.Action<string> GameMaintanceCallBack;
    public void GameMaintanceCallBackSuccessful(string pString)
    {
        // Works like the carnival pair: the success and failure handlers share one log label and
        // differ only in which Action they raise.
        DebugLog("GameMaintanceCallBack:" + pString);
        if (GameMaintanceCallBack != null)
        {
            GameMaintanceCallBack(pString);
        }
    }

    public System.Action<string> GameMaintanceFailedCallBack;
    public void GameMaintanceCallBackFailed(string pString)
    {
        DebugLog("GameMaintanceCallBack:" + pString);
        if (GameMaintanceFailedCallBack != null)
        {
            GameMaintanceFailedCallBack(pString);
        }
    }
    
}
