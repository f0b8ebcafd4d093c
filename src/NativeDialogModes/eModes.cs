/*
 * Two dialog modes. With no explicit values they are 0 and 1, in order.
 */
namespace NativeDialogModes
{
    public enum eModes
    {
        WEBVIEW_DIALOG_MODE, 
        FAST_APP_SWITCH_SHARE_DIALOG
    }
}
