/*
 * Declares string keys for login, account binding and switching, shop promotion, point purchases
 * and payment results. Each key is the prefix "JALVEDOR.NC.Manager.Sop." plus the constant's name.
 * This class lives in the JALVEDOR.SOP namespace, yet its prefix follows the NC.Manager path.
 * There is no state and there are no methods.
 */
namespace JALVEDOR.SOP
{
    public static class SopManagerNotification
    {
        private const string PREFIX = "JALVEDOR.NC.Manager.Sop.";

        /// <summary>
        /// PLAYER_PRESENCE_KEY val: MSG_SOP_GAMEDATA_ISMAINTENANCE
        /// </summary>
        public const string MSG_SOP_GAMEDATA_ISMAINTENANCE = PREFIX + "MSG_SOP_GAMEDATA_ISMAINTENANCE";

        /// <summary>
        /// key for LogingService
        /// </summary>
        public const string MSG_SOP_LOGIN_GAMECENTER = PREFIX + "MSG_SOP_LOGIN_GAMECENTER";
        /// <summary>
        /// A different string from MSG_GOOGLEPLAY_LOGIN further down. The two keys do not stand in
        /// for each other, and the same holds for MSG_SOP_LOGIN_GAMECENTER and
        /// MSG_GAMECENTER_LOGIN.
        /// </summary>
        public const string MSG_SOP_LOGIN_GOOGLPLAY  = PREFIX + "MSG_SOP_LOGIN_GOOGLPLAY";
        public const string MSG_ANONYMOUS_LOGIN      = PREFIX + "MSG_ANONYMOUS_LOGIN";
        public const string MSG_IGGID_READY          = PREFIX + "MSG_IGGID_READY";

        public const string MSG_BINDTO_IGGID_BYKEY = PREFIX + "MSG_BINDTO_IGGID_BYKEY";
        public const string MSG_ACCOUNT_BIND_RESULT = PREFIX + "MSG_ACCOUNT_BIND_RESULT";

        // new added for new SOP8.0
        public const string MSG_GOOGLEPLAY_LOGIN = PREFIX + "MSG_GOOGLEPLAY_LOGIN";
        public const string MSG_GAMECENTER_LOGIN = PREFIX + "MSG_GAMECENTER_LOGIN";

        /// <summary>
        /// Separate from MSG_IGGID_RELOAD_GAME below. Both are reload keys, but with different
        /// strings.
        /// </summary>
        public const string MSG_BINDIGGID_RELOAD_GAME = PREFIX + "MSG_BINDIGGID_RELOAD_GAME";
        public const string MSG_BINDIGGID_DIFFERENT_GAMECENTER_ID = PREFIX + "MSG_BINDIGGID_DIFFERENT_GAMECENTER_ID";

        /// <summary>
        /// Regarding shop and points
        /// </summary>
        public const string MSG_REQUEST_SHOPPROMOTION  = PREFIX + "MSG_REQUEST_SHOPPROMOTION";
        public const string MSG_RESPONSE_SHOPPROMOTION = PREFIX + "MSG_RESPONSE_SHOPPROMOTION";

        public const string MSG_RESPONSE_PAYNOTIFY_TO_JALVEDOR = PREFIX + "MSG_RESPONSE_PAYNOTIFY_TO_JALVEDOR";
        public const string MSG_REQUEST_BUY_POINTS        = PREFIX + "MSG_REQUEST_BUY_POINTS";

        /// <summary>
        /// when pay Success&&Fail from JALVEDORPayStoreServices then notify
        /// </summary>
        public const string MSG_PAYRESULT_SUCCESS = PREFIX + "MSG_PAYRESULT_SUCCESS";
        /// <summary>
        /// This and MSG_PAYRESULT_SUCCESS are distinct keys, so success and failure can be told
        /// apart by key alone.
        /// </summary>
        public const string MSG_PAYRESULT_FAIL    = PREFIX + "MSG_PAYRESULT_FAIL";

        // new added for new SOP8.2 begin
        public const string MSG_THIRDPARTID_CHECK_IS_BINDED   = PREFIX + "MSG_THIRDPARTID_CHECK_IS_BINDED";
        public const string MSG_CHECK_ACCESSKEY_IS_EXPIRED    = PREFIX + "MSG_CHECK_ACCESSKEY_IS_EXPIRED";
        public const string MSG_IGGID_RELOAD_GAME             = PREFIX + "MSG_IGGID_RELOAD_GAME";

        public const string MSG_test = PREFIX + "MSG_test";

        /// <summary>
        /// MSG_ACCOUNT_SWITCHED and MSG_ACCOUNT_LINKED are separate keys, each built from the same
        /// prefix.
        /// </summary>
        public const string MSG_ACCOUNT_SWITCHED = PREFIX + "MSG_ACCOUNT_SWITCHED";
        public const string MSG_ACCOUNT_LINKED = PREFIX + "MSG_ACCOUNT_LINKED";

        // new added for new SOP8.2 end
    }
}
