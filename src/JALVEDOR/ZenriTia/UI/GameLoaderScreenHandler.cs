/*
 * Drives the startup loading screen. The StartLoading coroutine loads the language, checks minimum
 * hardware, waits for internet and the maintenance check, then waits for game data, the SOP login
 * and the core bundles before pushing the loader context. Each step sets progress to a stage
 * value; the setter broadcasts it and Update eases the bar toward it. After that,
 * LoadingSharedData changes move progress within its top 40%. When loading completes, the screen
 * waits for the bar to fill and then destroys itself. Player login and server connection only move
 * progress while isLoadingGame is true.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using JALVEDOR.ZenriTia.Data;
using JALVEDOR.ZenriTia.GameConnect;
using JALVEDOR.ZenriTia.Language;
using JALVEDOR.ZenriTia.SharedData;
using JALVEDOR.ZenriTia.Utils;
using JALVEDOR.Asset;
using JALVEDOR.DC;
using JALVEDOR.GameContext;
using JALVEDOR.NC;
using JALVEDOR.SOP;
using UnityEngine;
using JALVEDOR.ZenriTia.Authentication;
using JALVEDOR.ZenriTia.Context;
using JALVEDOR.ZenriTia.UI;

namespace JALVEDOR.ZenriTia.UI
{
    public class GameLoaderProgressConsts
    {
        public const    string MINIMUM_HARDWARE_REQUIREMENTS_VIOLATED = "MINIMUM_HARDWARE_REQUIREMENTS_VIOLATED";
        
        /// <summary>
        /// Each value is a percentage of the bar; GameLoadingFraction divides it by 100, so
        /// MaintenanceCheck 20 becomes 0.2.
        /// </summary>
        public          enum GameLoadingStage
        {
            Init                    =  5,
            NetworkConnectionCheck  = 10,
            MaintenanceCheck        = 20,
            GameDataInit            = 30,
            SopLogin                = 40,
            PlayerLogin             = 50,
            GameServerConnection    = 60,
            GameAssets              = 99,
            Completed               = 100,
        }

        public const    string MSG_GAME_LOADED_FRACTION_CHANGED     = "MSG_GAME_LOADED_FRACTION_CHANGED";   

        /// <summary>
        /// This is the share of the bar given to asset loading at the end, from 0.6 to 1.0.
        /// </summary>
        private static readonly float playerDataPercent = 0.4f;

        public static float PlayerDataPercent
        {
            get { return playerDataPercent; }
        }
    }
}


public class GameLoaderScreenHandler : MonoBehaviour
{
    public const int MINIMUM_REQUIRED_RAM_MB = 1000;

    public UILabel  loadingLabel;
    public UILabel  percentLabel;
    public UILabel  labelVersion;
    public UIProgressBar loadingBar;
    public UIButton supportButton;

    private int     TOO_LITTLE_RAM_TEXT_FORMAT_ID = 1960;
    private int     TOO_PRIMITIVE_GRAPHICS_API_FORMAT_ID = 1963;

    private const string LOADING_TIPS_ENTRY_DEFINITION = "StartupLoadingScreenTextDefinition";

    private DataContainer<LoadingSharedData>    loadingDataContainer;
    private LoadingTipsHelper                   loadingTipsHelper;

    private float   _progress;
    /// <summary>
    /// Every assignment sends the fraction notification, even when the value has not changed.
    /// </summary>
    private float   progress 
    {
        get { return _progress; }
        set
        {
            _progress = value;
            NotificationCenter.Instance.Notify(GameLoaderProgressConsts.MSG_GAME_LOADED_FRACTION_CHANGED, _progress);
        }
    }

    private int     lastTipUpdateTime;
    private bool    isInternetCheckPass = false;

    private bool    isMinimumSpecsViolationPopupDismissed = false;
    private bool    isLoadingGame;

    private void Awake()
    {
        isLoadingGame = false;

        loadingBar.value = 0f;
        progress         = 0f;
        lastTipUpdateTime = JALVEDOR.Time.GetCurrentTimeStampSec();
        percentLabel.text = "0%";

        // Turning vSync off lets the 30 fps target take effect.
        QualitySettings.vSyncCount   = 0;
        Application.targetFrameRate = 30;

        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        
        

        loadingLabel.text = LanguageSystem.Instance.LanguageLoadingString;

        labelVersion.text = SopGameProperty.Instance.VersionString;

        NotificationCenter.Instance.AddListener<string, string, string>("JALVEDOR.NC.Manager.Sop.MSG_IGGID_READY", OnIGGIDReady);
        NotificationCenter.Instance.AddListener("JALVEDOR.NC.Manager.Network.GAME_SERVER_CONNECTION_ESTABLISHED", OnGameServerConnection);

        this.StartCoroutine(StartLoading());
    }


    // ------------- Loading Funcs ------------- 
    private static float GameLoadingFraction(GameLoaderProgressConsts.GameLoadingStage pGameLoadingStage)
    {
        int                 percentCompleted     = (int) pGameLoadingStage;
        float               fractionCompleted    = PercentToFraction(percentCompleted);
        return fractionCompleted;
    }

    private static float PercentToFraction(int pPercentage)
    {
        float resultingFraction = pPercentage / 100f;
        return resultingFraction;
    }

    IEnumerator StartLoading()
    {
        isLoadingGame = true;
        UIManager.Init();

        progress    = GameLoadingFraction(GameLoaderProgressConsts.GameLoadingStage.Init);
        
        LanguageSystem.Instance.SetDefaultLanguage();
        yield return this.StartCoroutine(LanguageSystem.Instance.ReloadLanguageCoroutine(this));

        loadingTipsHelper = new LoadingTipsHelper(LOADING_TIPS_ENTRY_DEFINITION, true);


        // check extreme specifications violation
        string violation = GetMinimumSpecsViolation();
        // An empty string means no violation was found.
        if (violation != string.Empty)
        {
            // show that the window can be opened
            NotificationCenter.Instance.Notify(GameLoaderProgressConsts.MINIMUM_HARDWARE_REQUIREMENTS_VIOLATED);

            while (!GeneralStartupMessagePopup.IsInstanceReady())
            {
                yield return null;
            }

            // the delay until the popup is shown is just to make sure that any windows before this are already popped
            GeneralStartupMessagePopup.OpenWindow(violation, OnMinimumSpecsViolationPopupDismissed);
            // Loading pauses here until the popup is dismissed, then goes on.
            while (!isMinimumSpecsViolationPopupDismissed)
            {
                yield return null;
            }
        }
        

        GameConnectManager.Instance.Init();
        // The loop below waits until a check passes; a failed check reopens the popup with a retry
        // that runs CheckNetworkConnection again.
        CheckNetworkConnection();

        while (!isInternetCheckPass)
        {
            yield return null;
        }

        progress = GameLoadingFraction(GameLoaderProgressConsts.GameLoadingStage.NetworkConnectionCheck);

        loadingLabel.text       = TextHelper.GetText(540);

        SopGameMaintanceManager.Instance.Init();
        
        while (!SopGameMaintanceManager.IsMaintenanceCheckDone)
        {
            yield return null;
        }

        // All SOP initial connections completed
        progress = GameLoadingFraction(GameLoaderProgressConsts.GameLoadingStage.MaintenanceCheck);

        InitGameData();

        // data loading started
        progress = GameLoadingFraction(GameLoaderProgressConsts.GameLoadingStage.GameDataInit);

        SopManager.Create();

        // All three must be ready before the SopLogin stage is reached.
        while (!GameData.Instance.IsLoaded || !SopManager.Instance.SopLoginIsReady || !AssetManager.Instance.IsCoreBundleLoaded)
        {
            yield return null;
        }
    
        // data loading done
        progress = GameLoadingFraction(GameLoaderProgressConsts.GameLoadingStage.SopLogin);

        InitializeGame();
    }


    private void OnPlayerLogin(AuthManager.AuthData pAuthData, AuthManager.ErrorCode pError)
    {
        bool pPlayerLoginSucceeded = (pError == AuthManager.ErrorCode.None) /* Mended: NONE is spelled None. */ && isLoadingGame;
    
        if (pPlayerLoginSucceeded)
        {
            progress = GameLoadingFraction(GameLoaderProgressConsts.GameLoadingStage.PlayerLogin);
        }
    }


    private void OnGameServerConnection()
    {
        if (isLoadingGame)
        {
            progress = GameLoadingFraction(GameLoaderProgressConsts.GameLoadingStage.GameServerConnection);
        }
    }


    // ------------- Extreme minimum specifications check ------------- 
    private string GetMinimumSpecsViolation()
    {            
        // The RAM check comes first; the graphics check runs only when the RAM check passes, so at
        // most one message is returned.
        string violation = GetRamViolation();

        if (violation == string.Empty)
        {
            violation = GetGraphicsApiViolation();
        }

        return violation;
    }
    

    private string GetRamViolation()
    {
        string      ramViolation = string.Empty;
        
        // Both sizes are in megabytes, so 768 system plus 256 graphics gives 1024, which passes
        // the 1000 limit.
        int         totalRam = SystemInfo.systemMemorySize + SystemInfo.graphicsMemorySize;
        bool        ramRequirementsViolated = totalRam < MINIMUM_REQUIRED_RAM_MB;

        if (ramRequirementsViolated)
        {
            string  formatText  = TextHelper.GetText(TOO_LITTLE_RAM_TEXT_FORMAT_ID);
            ramViolation        = string.Format(formatText, MINIMUM_REQUIRED_RAM_MB, totalRam);
        }

        return ramViolation;
    }


    private string GetGraphicsApiViolation()
    {
        string  graphicsApiViolation = string.Empty;

        // Parses the device string as words split by spaces, e.g. "OpenGL ES 3.0" reads as version
        // 3.0. Fewer than three words are padded with empty entries.
        string[]        deviceComponents    = SystemInfo.graphicsDeviceVersion.Split(' ');
        if (deviceComponents.Length < 3) Array.Resize(ref deviceComponents, 3);
        float           version             = 0.0f;
        bool            isOpenGlDevice      = (deviceComponents[0] == "OpenGL");
        bool            isOpenGlEsDevice    = false;
        bool            isGraphicsVersionAcceptable = false;

        // "OpenGL 2.1" parses its second word and passes. "OpenGL ES 3.0" reaches the else branch,
        // which sets ES from the second word and reads the version from the third. float.TryParse
        // returns false on the null padding entries.
        if (float.TryParse(deviceComponents[1], out version))
        {
            isOpenGlEsDevice = true;
            isGraphicsVersionAcceptable = IsGraphicsVersionAcceptable(version);
        }
        else
        {
            isOpenGlEsDevice = (deviceComponents[1] == "ES");
            if (float.TryParse(deviceComponents[2], out version))
            {
                isGraphicsVersionAcceptable = IsGraphicsVersionAcceptable(version);
            }
        }

        // Passing needs all three: the first word "OpenGL", the ES flag, and a version of at least
        // 2.0. Any other API, such as Direct3D, always fails.
        bool            isGraphicsApiViolated = !(isOpenGlDevice && isOpenGlEsDevice && isGraphicsVersionAcceptable);

        if (isGraphicsApiViolated)
        {
            string  formatText          = TextHelper.GetText(TOO_PRIMITIVE_GRAPHICS_API_FORMAT_ID);
            // Null padding entries join as empty text.
            string  apiDescriptor       = deviceComponents[0] + " " + deviceComponents[1] + " " + deviceComponents[2];
            graphicsApiViolation        = string.Format(formatText, apiDescriptor);
        }

        return graphicsApiViolation;
    }


    private bool IsGraphicsVersionAcceptable(float pVersion)
    {
        return pVersion >= 2.0f;
    }


    private bool OnMinimumSpecsViolationPopupDismissed()
    {
        isMinimumSpecsViolationPopupDismissed       = true;

        return true;
    }


    // ------------- Network stuff ------------- 
    private void CheckNetworkConnection()
    {
        // The flag is reset and the popup closed, so a retry starts from a clean state.
        isInternetCheckPass = false;

        GameConnectPop.CloseWindow();
        if (GameConnectManager.IsInternetConnected())
        {
            isInternetCheckPass = true;
        }
        else
        {
            GameConnectPop.OpenWindow(GameConnectPopType.NoInternet, () => CheckNetworkConnection(), () => ConnectCancel(), string.Empty);
        }
    }

    private void ConnectCancel()
    {
        Application.Quit();
        System.Diagnostics.Process.GetCurrentProcess().Kill();
    }


    // ------------- Loading & Initialization------------- 
    private void InitGameData()
    {
        // The guard keeps a load already started or finished from being started again.
        if (!GameData.Instance.HasLoadingStarted && !GameData.Instance.IsLoaded)
        {
            GameData.Instance.LoadAsynchronous();
        }

        AssetManager.LoadDefaultIndex();
        // Mended: LoadCoreBundles takes a callback; none is needed, IsCoreBundleLoaded is polled.
        AssetManager.Instance.LoadCoreBundles(null);
    }


    private void InitializeGame()
    {
        NotificationCenter.Instance.Notify("GAME_LOAD_SCREEN_LOADED");

        LoadingManager.Create();

        loadingDataContainer = DataCenter.Instance.GetData<LoadingSharedData>("JALVEDOR.SharedData.LoadingSharedData");
        // Removed again in DestroyLoadingScreen.
        loadingDataContainer.OnDataChanged += OnLoadingDataGetChanged;

        SopDebugLog.Log("OnSopGameDataIsReady....and push loadercontext");
        AuthManager.Instance.onPlayerAuthenticatedCallback += OnPlayerLogin;
        GameLoaderContext loadingContext = new GameLoaderContext();
        GameContextManager.Instance.PushContext(loadingContext);
    }


    void OnDestroy()
    {   
        NotificationCenter.Instance.Notify("GAME_LOAD_SCREEN_UNLOADED");
    }


    private void DestroyLoadingScreen()
    {
        LoadingManager.Dispose();

        loadingDataContainer.OnDataChanged -= OnLoadingDataGetChanged;

        GameObject.Destroy(this.gameObject);
    }


    void OnLoadingDataGetChanged(LoadingSharedData pData)
    {
        if(pData == null)
        {
            return;
        }

        int totalCount     = 0;
        int totalMaxCount  = 0;

        foreach(LoadingAssetType assetType in Enum.GetValues(typeof(LoadingAssetType)))
        {
            totalCount += pData.GetCount(assetType);
            totalMaxCount += pData.GetMaxCount(assetType);
        }
    
        // For example, 30 of 60 assets gives 0.5 × 0.4 = 0.2, so progress becomes 0.8.
        float assetDataFraction   = ((float) totalCount / totalMaxCount) * GameLoaderProgressConsts.PlayerDataPercent;
        // Until all info is received, asset counts do not move progress.
        if (LoadingManager.Instance.IsAllInfoReceived)
        {
            progress = assetDataFraction + (1.0f - GameLoaderProgressConsts.PlayerDataPercent);
        }

        if(LoadingManager.Instance.IsLoadingDone())
        {
            // Clearing the flag stops later login or server-connection events from changing
            // progress.
            isLoadingGame = false;
            this.StartCoroutine(WaitLoadingBarDone());
        }
    }

    IEnumerator WaitLoadingBarDone()
    {
        // Lerp only moves part of the way to its target each frame, so the bar never quite reaches
        // 1.0; 0.99 is used as the end point.
        while (loadingBar.value < 0.99f)
        {
            yield return null;
        }

        yield return new WaitForSeconds(0.5f);

        DestroyLoadingScreen();
    }

    private void Update()
    {
        if (loadingBar.value < progress)
        {
            // Each frame closes 10% of the gap, so 0.2 moving toward 0.6 becomes 0.24. The bar
            // only moves up; a lower progress never pulls it back.
            loadingBar.value = Mathf.Lerp(loadingBar.value, progress, 0.1f);
        }

        // A new random tip is shown once more than 3 seconds have passed since the last change.
        if (loadingTipsHelper != null && JALVEDOR.Time.GetCurrentTimeStampSec() - lastTipUpdateTime > 3)
        {
            loadingLabel.text  = loadingTipsHelper.GetRandomTip();
            lastTipUpdateTime  = JALVEDOR.Time.GetCurrentTimeStampSec();
        }
    }

    public void OnProcgressBarChange()
    {
        // "N0" rounds to a whole number, so 0.456 shows as "46%".
        percentLabel.text = (loadingBar.value * 100f).ToString("N0") + "%";
    }

    private void OnIGGIDReady(string pPlayerName, string pIGGID, string pAccessKey)
    {
        // The listener removes itself, so the support button is shown only on the first
        // notification.
        NotificationCenter.Instance.RemoveListener<string, string, string>("JALVEDOR.NC.Manager.Sop.MSG_IGGID_READY", OnIGGIDReady);

        NGUITools.SetActive(supportButton.gameObject, true);
    }

    public void OnLiveSupportClick()
    {
        SopManager.Instance.OpenLiveSupportInLogin();
        NotificationCenter.Instance.Notify("JALVEDOR.NC.Context.GameScene.BUTTON_CLICKED", "Live Support", "Game Loading");
    }
}
