/*
 * Watches the shared player data and, on the first change that reports a ban, shows a notice popup
 * whose button opens live support. After showing it, the code unsubscribes and waits for the
 * loading screen's unloaded notification before turning off finger gestures. It also holds the
 * notification names for the loading screen and loads that screen additively.
 */
using JALVEDOR.ZenriTia.Data;
using JALVEDOR.ZenriTia.Events;
using JALVEDOR.ZenriTia.Megacity;
using JALVEDOR.ZenriTia.Megacity.Data;
using JALVEDOR.ZenriTia.SharedData;
using JALVEDOR.ZenriTia.UI;
using JALVEDOR.DC;
using JALVEDOR.NC;
using JALVEDOR.Util;
using UnityEngine;
using System.Collections;

public class UIManager
{
    #region Loading Screen Constants
    public const string GAME_LOAD_SCREEN_LOAD = "GAME_LOAD_SCREEN_LOAD";
    public const string GAME_LOAD_SCREEN_LOADED = "GAME_LOAD_SCREEN_LOADED";
    public const string GAME_LOAD_SCREEN_UNLOAD = "GAME_LOAD_SCREEN_UNLOAD";
    public const string GAME_LOAD_SCREEN_UNLOADED = "GAME_LOAD_SCREEN_UNLOADED";
    #endregion

	private static bool isInitialized = false;

	public static void Init()
	{
		// This guard keeps repeated Init calls from subscribing the ban check more than once.
		if(isInitialized) return;

		// Register for player banned data changed
		RegisterForBanningFeature();

		isInitialized = true;
	}

    public static void LoadGameSceneLoaderScreen()
    {
        Application.LoadLevelAdditive("GameLoadingScreen");
    }

    static void RegisterForBanningFeature()
    {
        DataContainer<PlayerData> dc = DataCenter.Instance.GetData<PlayerData>( "JALVEDOR.SharedData.PlayerData" );
        dc.OnDataChanged += CheckIfPlayerIsBanned;
    }

    static void CheckIfPlayerIsBanned( PlayerData pData )
    {
        if (pData.IsBanned)
        {
            string msgHeader = "Notice";
            string msgDesc = "Unfortunately, something has gone wrong with your account. Please contact Live Support for help.";
            string msgButtonLabel = "OK";

            // The English strings are used when text data has not been loaded yet.
            if (GameData.Instance.Textdata != null)
            {
                msgHeader = GameData.Instance.Textdata.GetTextEntry(68).Text;
                msgDesc = GameData.Instance.Textdata.GetTextEntry(1952).Text;
                msgButtonLabel = GameData.Instance.Textdata.GetTextEntry(1).Text;
            }

            GeneralStartupMessagePopup.OpenWindow(msgDesc, msgHeader, msgButtonLabel, PlayerBannedPopupButton, true);

            DataContainer<PlayerData> dc = DataCenter.Instance.GetData<PlayerData>( "JALVEDOR.SharedData.PlayerData" );
            // Unsubscribing stops later data changes from reopening the popup. Since isInitialized
            // stays true, Init will not subscribe again.
            dc.OnDataChanged -= CheckIfPlayerIsBanned;

            // Gestures are locked only once the loading screen reports that it has unloaded.
            NotificationCenter.Instance.AddSingleListener(GAME_LOAD_SCREEN_UNLOADED, LockFingerGestures);
        }
    }

    static void LockFingerGestures()
    {
        MonoBehaviourUtility.Instance.StartCoroutine(WaitAndLockFingerGestures());
    }

    static IEnumerator WaitAndLockFingerGestures()
    {
        // The lock is applied only after two more frames have finished.
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();

        FingerGesturesController.Instance.IgnoreGestures = true;
    }

    static bool PlayerBannedPopupButton()
    {
        JALVEDOR.SOP.SopManager.Instance.OpenLiveSupportInLogin();

        // This false value is returned to the popup's button callback.
        return false;
    }
}
