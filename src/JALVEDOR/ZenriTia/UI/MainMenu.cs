/*
 * Builds the home-screen main menu: its buttons open windows, start PvE and PvP battles and toggle
 * the battle options panel. It also drives the newbie tutorial, which moves through a fixed order
 * of steps. Awake subscribes to notifications for building selection, device menu and escape keys,
 * popup exits, tutorial checks and scene start. OnGameSceneStarted stores the scene object and
 * then raises one of the two notifications that the joint notification waits for, so the tutorial
 * check can run with that base. Listeners added in Awake are removed in OnDestroy. The escape
 * listener exists only between OnEnable and OnDisable.
 */
using UnityEngine;
using System.Diagnostics;
using JALVEDOR.NC;
using JALVEDOR.NC.Manager;
using JALVEDOR.ZenriTia;
using JALVEDOR.ZenriTia.SharedData;
using JALVEDOR.ZenriTia.UI;
using JALVEDOR.ZenriTia.Tutorial;
using JALVEDOR.ZenriTia.PVP;
using JALVEDOR.ZenriTia.Context;
using JALVEDOR.GameContext;
using JALVEDOR.DC;
using JALVEDOR.Utility;
using JALVEDOR.UI;

namespace JALVEDOR.ZenriTia.UI
{
    public class MainMenu : MonoBehaviour
    {
        /// <summary>
        /// Set only by the first instance to run Awake; a later instance leaves an existing value
        /// in place.
        /// </summary>
        public static MainMenu Instance { get; private set; }

        public GameObject MenuRoot;

        /// <summary>
        /// Panel of battle choices. It is toggled by the battle button and hidden on building
        /// selection and on disable.
        /// </summary>
        public GameObject BattleOptionsRoot;

        public HudResourcesDisplay ResourcesMenu;
        
        public UILabel HideSoldierLabel;

        DataContainer<PlayerData> playerDataContainer;

        /// <summary>
        /// GameObject bases related to player.
        /// </summary>
        private GameObject gameScene;

        /// <summary>
        /// Tracks the soldier-visibility toggle and selects which text UpdateHideSoldierLabel
        /// shows; it starts false.
        /// </summary>
        bool isShowSoldiers = false;

        void Awake()
        {
            TutorialManager.Instance.TutorialCompletely += OnTutorialCompletely;

            NotificationCenter.Instance.AddListener<JALVEDOR.NC.Manager.BuildingManagerNotification.BuildingInfo>("JALVEDOR.NC.Manager.Building.BUILDING_SELECTED", BuildingSelectHandler);

            playerDataContainer = DataCenter.Instance.GetData<PlayerData>("JALVEDOR.SharedData.PlayerData");

            NotificationCenter.Instance.AddListener("JALVEDOR.NC.Manager.Player.ANDROID_DEVICE_MENU", OnGameMenuMenuNotificationHandler);

            NotificationCenter.Instance.AddListener("JALVEDOR.NC.Manager.UI.POPUP_EXIT", PopUpExitNotificationHandlerCancel);

            NotificationCenter.Instance.AddListener("JALVEDOR.NC.Manager.Tutorial.TUTORIAL_CHECK_MAIN_GUIDE", OnCheckTutorialNotificationHandler);

            NotificationCenter.Instance.AddListener<GameObject>("JALVEDOR.NC.Context.GameScene.STARTED", OnGameSceneStarted);

            //check newbi tutorial
            JointNotification jointNotification = new JointNotification();
            // Waits on two events: the game scene object arriving (raised by OnGameSceneStarted)
            // and tutorial player data arriving.
            jointNotification.ListenTo("JALVEDOR.NC.Manager.Tutorial.TUTORIAL_GAME_CONTEXT_GAME_OBJECT_RECEIVED", "JALVEDOR.NC.Manager.Tutorial.TUTORIAL_PLAYER_DATA_RECEIVED");
            jointNotification.Callback += () =>
            {
                // gameScene is assigned in OnGameSceneStarted before it raises the scene
                // notification, so the base passed here is set when that event has fired.
                CheckNewbieTutorialProgress(this.gameScene);

                // Added only after the first joint callback, so later player-data arrivals re-run
                // the tutorial check on their own.
                NotificationCenter.Instance.AddListener("JALVEDOR.NC.Manager.Tutorial.TUTORIAL_PLAYER_DATA_RECEIVED", TutorialPlayerDataGetReceived);
            };

            if (Instance == null)
            {
                Instance = this;
            }

            isShowSoldiers = false;

            // Sets the label to its initial state, since HideSoldierLabel may already hold other
            // text.
            UpdateHideSoldierLabel();
        }

        /// <summary>
        /// Shows the tutorial-controlled objects when pCompletely is true and hides them when it is
        /// false; null entries in the array are skipped.
        /// </summary>
        private void OnTutorialCompletely(bool pCompletely)
        {
            for (int i = 0; i < ObjectControledInTutorial.Length; i++)
            {
                if (ObjectControledInTutorial[i] != null)
                {
                    NGUITools.SetActive(ObjectControledInTutorial[i], pCompletely);
                }
            }
        }

        void TutorialPlayerDataGetReceived()
        {
            CheckNewbieTutorialProgress(this.gameScene);
        }

        /// <summary>
        /// The escape listener exists only while the menu is enabled, so a disabled menu never
        /// answers the escape key.
        /// </summary>
        void OnEnable()
        {
            NotificationCenter.Instance.AddListener("JALVEDOR.NC.Manager.Player.ANDROID_DEVICE_ESCAPE", OnGameMenuEscapeNotificationHandler);
        }

        void OnDisable()
        {
            NotificationCenter.Instance.RemoveListener("JALVEDOR.NC.Manager.Player.ANDROID_DEVICE_ESCAPE", OnGameMenuEscapeNotificationHandler);
            // Closes the battle options so they do not reappear open when the menu is enabled
            // again.
            NGUITools.SetActive(BattleOptionsRoot, false);
        }

        /// <summary>
        /// The device menu key toggles the ranking window. When no ranking window exists it opens
        /// one; otherwise it pops the top dialog. The key is ignored while this menu's object is
        /// inactive.
        /// </summary>
        void OnGameMenuMenuNotificationHandler()
        {
            if (this.gameObject.activeSelf == false)
            {
                return;
            }

            if (RankingSection.Instance == null)
            {
                RankingSection.OpenWindow(RankingDataType.Ranking, -1);
            }
            else
            {
                WindowManager.Instance.PopDialog();
            }
        }

        /// <summary>
        /// Guard that stops repeated escape presses from stacking exit prompts. It is set when the
        /// prompt opens and cleared by a POPUP_EXIT notification or by confirming.
        /// </summary>
        private bool pPopUpEscButton;

        private void PopUpExitNotificationHandlerCancel()
        {
            pPopUpEscButton = false;
        }


        private void OnCallbackEscapeButton()
        {
            pPopUpEscButton = false;
            // After requesting an application quit, the process is also killed at once.
            Application.Quit();
            Process.GetCurrentProcess().Kill();
        }

        void OnGameMenuEscapeNotificationHandler()
        {
            SopDebugLog.Log("esca button " + this.gameObject.activeSelf);
            if (this.gameObject.activeSelf == false)
            {
                return;
            }

            if (pPopUpEscButton)
            {
                return;
            }
            pPopUpEscButton = true;
            // Opens the quit prompt with localized texts; OnCallbackEscapeButton runs on confirm,
            // and no cancel callback is passed.
            PromptPopup.OpenWindow(
                TextHelper.GetText(68), TextHelper.GetText(7), TextHelper.GetText(1),
                        new PromptPopup.ClickCallback(OnCallbackEscapeButton), null);
        }

        void OnCheckTutorialNotificationHandler()
        {
            // Called with no base, so any step that needs a base gets null.
            CheckNewbieTutorialProgress();
        }

        void OnGameSceneStarted(GameObject pGameScene)
        {
            gameScene = pGameScene;
            NotificationCenter.Instance.Notify("JALVEDOR.NC.Manager.Tutorial.TUTORIAL_GAME_CONTEXT_GAME_OBJECT_RECEIVED");
        }

        void BuildingSelectHandler(JALVEDOR.NC.Manager.BuildingManagerNotification.BuildingInfo pInfo)
        {
            // A building selection closes the battle options. OnBattleButtonPress deselects
            // buildings when it opens them, so the two stay mutually exclusive.
            NGUITools.SetActive(BattleOptionsRoot, false);
        }

        /// <summary>
        /// Objects whose visibility follows the tutorial-completion event.
        /// </summary>
        public GameObject[] ObjectControledInTutorial;

        #region Tutorial

        /// <summary>
        /// Checks the newbie tutorial progress and start a corresponding interaction.
        /// If pPlayerBase is null, menu UIs will be part of the main player's base.
        /// </summary>
        /// <param name="pPlayerBase">P player base.</param>
        void CheckNewbieTutorialProgress(GameObject pPlayerBase = null)
        {
            // Nothing runs until the tutorial manager has its data set, so an early call is a
            // no-op.
            if (!TutorialManager.Instance.isDataSet)
            {
                return;
            }

            // Steps are checked in a fixed order: TROOPS, HIRE, HIRE2, MISSIONS, BASE. Only the
            // first incomplete step acts. For example, with TROOPS and HIRE done, only HIRE2
            // starts. When all five are done, nothing happens.
            if (!TutorialManager.Instance.IsStepCompleted(TutorialManager.GameTutorial.TROOPS))
            {
                // The first step shows a mascot greeting before its info window; the tutorial
                // starts only when the greeting's callback fires.
                MascotGreeting.OpenWindow(TextHelper.GetText(123), () =>
                    {
                        StartTutorial(TutorialManager.GameTutorial.TROOPS);
                    });
            }
            else if (!TutorialManager.Instance.IsStepCompleted(TutorialManager.GameTutorial.HIRE))
            {
                StartTutorial(TutorialManager.GameTutorial.HIRE);
            }
            else if (!TutorialManager.Instance.IsStepCompleted(TutorialManager.GameTutorial.HIRE2))
            {
                // HIRE2 skips the info window. It announces the step and builds its UI at once,
                // and it is the only step built against the given player base.
                NotificationCenter.Instance.Notify<TutorialManager.GameTutorial>("JALVEDOR.NC.Manager.Tutorial.TUTORIAL_START_STEP", TutorialManager.GameTutorial.HIRE2);

                TutorialUICollector.Create(TutorialManager.GameTutorial.HIRE2, this.MenuRoot, pPlayerBase);
            }
            else if (!TutorialManager.Instance.IsStepCompleted(TutorialManager.GameTutorial.MISSIONS))
            {
                StartTutorial(TutorialManager.GameTutorial.MISSIONS);
            }

            else if (!TutorialManager.Instance.IsStepCompleted(TutorialManager.GameTutorial.BASE))
            {
                StartTutorial(TutorialManager.GameTutorial.BASE);
            }
        }

        /// <summary>
        /// Announces the step start before the info window opens; OnTutorialInfoWindowFinish then
        /// runs when the window finishes.
        /// </summary>
        void StartTutorial(TutorialManager.GameTutorial pStep)
        {
            NotificationCenter.Instance.Notify<TutorialManager.GameTutorial>("JALVEDOR.NC.Manager.Tutorial.TUTORIAL_START_STEP", pStep);

            TutorialInfoWindow.OpenWindow(pStep, OnTutorialInfoWindowFinish);
        }

        void OnTutorialInfoWindowFinish(TutorialManager.GameTutorial pStep)
        {
            // TROOPS continues in a mission battle. Behind a loading screen it pushes a mission
            // context built with 0.
            if (pStep == TutorialManager.GameTutorial.TROOPS)
            {
                LoadingSection.OpenWindow(() =>
                    {
                        MissionBattleGameContext context = new MissionBattleGameContext(0);
                        GameContextManager.Instance.PushContext(context);
                    }, null);
            }
            else if (pStep == TutorialManager.GameTutorial.HIRE)
            {
                // HIRE and MISSIONS build their tutorial UI under MenuRoot with no player base.
                TutorialUICollector.Create(TutorialManager.GameTutorial.HIRE, this.MenuRoot, null);
            }
            else if (pStep == TutorialManager.GameTutorial.MISSIONS)
            {
                TutorialUICollector.Create(TutorialManager.GameTutorial.MISSIONS, this.MenuRoot, null);
            }
            else if (pStep == TutorialManager.GameTutorial.BASE)
            {
                // BASE needs no further UI and is marked complete as soon as its info window
                // finishes. Steps not listed here, such as HIRE2, do nothing.
                NotificationCenter.Instance.Notify<TutorialManager.GameTutorial>("JALVEDOR.NC.Manager.Tutorial.TUTORIAL_COMPLETE_STEP", pStep);
            }
        }


        #endregion

        #region UI handler
        public void OnAchievementsButtonPress()
        {
            AchievementSection.OpenWindow();
        }

        public void OnBattleButtonPress()
        {
            if (BattleOptionsRoot.activeSelf)
            {
                NGUITools.SetActive(BattleOptionsRoot, false);
            }
            else
            {
                NGUITools.SetActive(BattleOptionsRoot, true);
                // Opening the panel deselects any building, so BuildingSelectHandler and this
                // panel do not conflict.
                NotificationCenter.Instance.Notify("JALVEDOR.NC.Manager.Building.DO_DESELECT");
            }
        }

        public void OnBattleMissionButtonPress()
        {
            // With no fighters, a notice appears and the mission window does not open.
            if (!UIUtil.DoesPlayerHaveFighters())
            {
                PromptPopup.OpenNeedFightersWindow();
                return;
            }
            MissionSection.OpenWindow();
        }

        public void OnBattleFightPlayerButtonPress()
        {
            // Gold still missing for a PvP battle, clamped at zero. With a cost of 500 and 200
            // gold, cost is 300; with 800 gold, it is 0.
            int cost = Mathf.Max(0, playerDataContainer.Data.PvpBattleCost - playerDataContainer.Data.Gold);
            int userId = -1;//-1 indicate random player
            // Checks run in order: fighters, then active protection, then gold shortfall. Only the
            // first that matches acts, and a direct start happens only when none match.
            if (!UIUtil.DoesPlayerHaveFighters())
            {
                PromptPopup.OpenNeedFightersWindow();
                return;
            }
            else if (playerDataContainer.Data.ProtectTimeStamp >= Time.GetCurrentTimeStampSec())
            {
                // The protection timestamp is in seconds; a value at or after now means the shield
                // is still on. The warning also receives the shortfall and the target, and
                // StartPVPBattle runs on confirm.
                PromptPopup.OpenLosingProtectionWindow(cost, userId, StartPVPBattle);
            }
            else if (cost > 0)
            {
                CostPromptPopup.OpenPVPwithGoldWindow(cost, userId, StartPVPBattle);
            }
            else
            {
                StartPVPBattle();
            }
        }

        void StartPVPBattle()
        {
            // Every open dialog is closed before the loading screen, so none stays stacked over
            // the battle.
            WindowManager.Instance.PopAllDialogs();

            LoadingSection.OpenWindow(() =>
                {
                    // -1 selects a random opponent, as userId does above.
                    PVPBattleContext context = new PVPBattleContext(-1);
                    GameContextManager.Instance.PushContext(context);

                    // Reports that an enemy base was viewed, with the main-menu random battle as
                    // its source.
                    NotificationCenter.Instance.Notify<string>("JALVEDOR.NC.Context.GameScene.ENEMY_BASE_VIEWED", "Main Menu battle random player");
                }, null);
        }

        public void OnChatButtonPress()
        {
            // Chat and ranking need a valid player role; without one, the role window opens
            // instead.
            if (PlayerManager.Instance.IsPlayerRoleValid)
            {
                ChatSection.OpenWindow();
            }
            else
            {
                RoleSection.OpenWindow();
            }
        }

        public void OnSettingButtonPress()
        {
            // Deselects any building before the settings window opens.
            NotificationCenter.Instance.Notify("JALVEDOR.NC.Manager.Building.DO_DESELECT");
            SettingSection.OpenWindow();
        }

        public void OnRankingButtonPress()
        {
            //since we don't have facebook friend yet, we only display ranking
            if (PlayerManager.Instance.IsPlayerRoleValid)
            {
                RankingSection.OpenWindow(RankingDataType.Ranking, -1);
            }
            else
            {
                RoleSection.OpenWindow();
            }
        }

        public void OnShopButtonPress()
        {
            ShopSection.OpenWindow();
        }

        public void OnReportsButtonPress()
        {
            ReportsSection.OpenWindow();
        }

        public void OnGiftBoxButtonPress()
        {
            GiftBoxSection.OpenWindow();
        }

        public void OnReputationButtonPress()
        {
            ReputationRankingSection.OpenWindow();
        }

        public void OnHonorButtonPress()
        {
            MascotGreeting.OpenWindow(TextHelper.GetText(116), null);
        }

        public void OnBuilderButtonPress()
        {
            CostPromptPopup.OpenAddBuildersWindow();
            // Builder, gems and shield presses each report a click with a button name and the
            // "Main Menu" source.
            NotificationCenter.Instance.Notify<string, string>("JALVEDOR.NC.Context.GameScene.BUTTON_CLICKED", "Builder", "Main Menu");
        }

        public void OnGemsButtonPress()
        {
            ShopSection.OpenWindowToCatagory(ShopSection.ShopCatagoryType.Stash);
            NotificationCenter.Instance.Notify<string, string>("JALVEDOR.NC.Context.GameScene.BUTTON_CLICKED", "Gold", "Main Menu");

        }

        public void OnShieldButtonPress()
        {
            ShopSection.OpenWindowToCatagory(ShopSection.ShopCatagoryType.Shield);
            NotificationCenter.Instance.Notify<string, string>("JALVEDOR.NC.Context.GameScene.BUTTON_CLICKED", "Shield", "Main Menu");
        }

        /// <summary>
        /// Removes the subscriptions made in Awake, plus the player-data listener added by the
        /// joint callback. The escape listener is removed in OnDisable.
        /// </summary>
        void OnDestroy()
        {
            TutorialManager.Instance.TutorialCompletely -= OnTutorialCompletely;
            NotificationCenter.Instance.RemoveListener("JALVEDOR.NC.Manager.Tutorial.TUTORIAL_PLAYER_DATA_RECEIVED", TutorialPlayerDataGetReceived);
            NotificationCenter.Instance.RemoveListener<JALVEDOR.NC.Manager.BuildingManagerNotification.BuildingInfo>("JALVEDOR.NC.Manager.Building.BUILDING_SELECTED", BuildingSelectHandler);
            NotificationCenter.Instance.RemoveListener("JALVEDOR.NC.Manager.Player.ANDROID_DEVICE_MENU", OnGameMenuMenuNotificationHandler);
            NotificationCenter.Instance.RemoveListener("JALVEDOR.NC.Manager.UI.POPUP_EXIT", PopUpExitNotificationHandlerCancel);
            NotificationCenter.Instance.RemoveListener("JALVEDOR.NC.Manager.Tutorial.TUTORIAL_CHECK_MAIN_GUIDE", OnCheckTutorialNotificationHandler);
            NotificationCenter.Instance.RemoveListener<GameObject>("JALVEDOR.NC.Context.GameScene.STARTED", OnGameSceneStarted);
        }

        #endregion
        public void OnHideUnitButtonPress()
        {
            // The notification is sent before the flag flips, and the label then shows the new
            // state.
            NotificationCenter.Instance.Notify("JALVEDOR.NC.Manager.ArmyCamp.ARMY_CAMP_HIDE_SOLDIER");
            isShowSoldiers = !isShowSoldiers;
            UpdateHideSoldierLabel();
        }

        public void OnRearmTrapsPress()
        {
            NotificationCenter.Instance.Notify("JALVEDOR.NC.Manager.TrapManager.REARM_ALL_TRAPS");
        }

        /// <summary>
        /// The label is optional. By default it shows text 1868 and switches to 1869 while
        /// isShowSoldiers is true.
        /// </summary>
        void UpdateHideSoldierLabel()
        {
            if (HideSoldierLabel != null)
            {
                HideSoldierLabel.text = TextHelper.GetText(1868); //Hide Soldiers

                if (isShowSoldiers)
                {
                    HideSoldierLabel.text = TextHelper.GetText(1869); //Show Soldiers
                }
            }
        }
    }
}
