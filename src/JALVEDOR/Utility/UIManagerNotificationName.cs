namespace JALVEDOR.Utility
{
    /// <summary>
    /// UI manager keys under the "JALVEDOR.NC.Manager.UI." prefix that the other UI keys use.
    /// </summary>
    [JALVEDOR.NC.NotificationKeyContainer]
    public static class UIManagerNotificationName
    {
        public const string LOADING_SCREEN_IS_HIDDEN = "JALVEDOR.NC.Manager.UI.LOADING_SCREEN_IS_HIDDEN";
    }
}
