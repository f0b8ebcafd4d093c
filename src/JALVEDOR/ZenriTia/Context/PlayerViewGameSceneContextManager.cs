/*
 * Turns player-view and PvP notifications into game context changes. A lazily created singleton
 * registers four NotificationCenter listeners in its constructor. Viewing another base pushes a
 * PlayerViewGameSceneContext behind a loading window, and returning home pops it. An attack from
 * your own base goes through checks for fighters, protection and gold, and only after confirmation
 * pushes a PVPBattleContext. An attack made while viewing another base replaces the current
 * context instead.
 */
using UnityEngine;
using JALVEDOR.GameContext;
using JALVEDOR.NC;
using JALVEDOR.UI;
using JALVEDOR.ZenriTia.UI;

namespace JALVEDOR.ZenriTia.Context
{
    public class PlayerViewGameSceneContextManager
    {
        /// <summary>
        /// Shared by Instance and Create; each of them constructs only while this is still null.
        /// </summary>
        private static PlayerViewGameSceneContextManager instance = null;

        /// <summary>
        /// Target and callback saved by RequestAttackPlayerHome for the parameterless
        /// OnAttackConfirm; a new attack request overwrites both, so only one attack can be
        /// pending.
        /// </summary>
        private long pendingTargetId;
        private System.Action preAttackCallback;

        /// <summary>
        /// Each construction runs Init, so building an instance directly, outside Instance or
        /// Create, adds another set of listeners beside the singleton's.
        /// </summary>
        public PlayerViewGameSceneContextManager()
		{
			Init();
		}

        public static PlayerViewGameSceneContextManager Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new PlayerViewGameSceneContextManager();
                }

                return instance;
            }
        }

        /// <summary>
        /// Lets callers build the singleton early so its listeners exist before any notification
        /// arrives; later calls do nothing.
        /// </summary>
        public static void Create()
        {
            if (instance == null)
            {
                instance = new PlayerViewGameSceneContextManager();
            }
        }

        /// <summary>
        /// Payloads: a long user id, a byte status handed to PlayerViewGameSceneContext, and an
        /// Action run just before an attack from the own base.
        /// </summary>
        private void Init()
        {
            // Add Listener to Window Request
            NotificationCenter.Instance.AddListener("JALVEDOR.NC.Context.PlayerViewContext.PLAYERVIEW_CONTEXT_REQUEST_RETURN_HOME", RequestReturnPlayerHome);
            NotificationCenter.Instance.AddListener<long>("JALVEDOR.NC.Context.PlayerViewContext.PLAYERVIEW_CONTEXT_REQUEST_ATTACK_ANOTHER_PLAYER_FROM_PLAYER_VIEW", RequestAttackOtherPlayerFromOtherBase);
            NotificationCenter.Instance.AddListener<long, byte>("JALVEDOR.NC.Context.PlayerViewContext.PLAYERVIEW_CONTEXT_REQUEST_VIEW_PLAYER_BASE", RequestViewPlayerHome);
            NotificationCenter.Instance.AddListener<long, System.Action>("JALVEDOR.NC.Context.PlayerViewContext.PLAYERVIEW_CONTEXT_REQUEST_ATTACK_PLAYER_BASE_FROM_OWN_BASE", RequestAttackPlayerHome);
        }

        public void Clear()
        {
		}

        /// <summary>
        /// Dialogs are closed first, and the context is created inside the loading window's
        /// callback so the scene switch happens behind the loading screen.
        /// </summary>
        private void RequestViewPlayerHome(long pUserID, byte pStatus)
        {
            WindowManager.Instance.PopAllDialogs();

            LoadingSection.OpenWindow(()=>{
                PlayerViewGameSceneContext playerViewContext = new PlayerViewGameSceneContext(pUserID, pStatus);
                GameContextManager.Instance.PushContext(playerViewContext);
            },null);
        }

        /// <summary>
        /// Branches are checked in order, and only the first match runs: no fighters only shows a
        /// prompt and never starts a battle; active protection warns about losing it; a gold
        /// shortfall asks to pay; otherwise the attack starts at once.
        /// </summary>
        private void RequestAttackPlayerHome(long pUserID,System.Action pPreAttackCallback)
        {
            var playerData = JALVEDOR.DC.DataCenter.Instance.GetData<JALVEDOR.ZenriTia.SharedData.PlayerData>("JALVEDOR.SharedData.PlayerData");
            // Gold still missing for the battle cost, clamped at zero: cost 500 and gold 300 give
            // 200, while gold 800 gives 0 and skips the gold prompt.
            int vAttackCost = UnityEngine.Mathf.Max(0, playerData.Data.PvpBattleCost - playerData.Data.Gold);
            // Stored before any branch so the popups' confirm callback, OnAttackConfirm, can read
            // them.
            this.pendingTargetId = pUserID;
            this.preAttackCallback = pPreAttackCallback;

            if (!JALVEDOR.UI.UIUtil.DoesPlayerHaveFighters())
            {
                PromptPopup.OpenNeedFightersWindow();
            }
            else if (playerData.Data.ProtectTimeStamp >= Time.GetCurrentTimeStampSec())
            {
                PromptPopup.OpenLosingProtectionWindow(vAttackCost,
                                                       pUserID,
                                                       OnAttackConfirm);
            }
            else if (vAttackCost > 0)
            {
                UI.CostPromptPopup.OpenPVPwithGoldWindow(vAttackCost,
                                                         pUserID,
                                                         OnAttackConfirm);
            }
            else
            {
                // No popup is needed on this path, so OnAttackConfirm runs directly and
                // pPreAttackCallback still runs before the battle.
                OnAttackConfirm();
            }
        }

        /// <summary>
        /// The callback is cleared after running so a second confirm does not repeat it;
        /// pendingTargetId is kept.
        /// </summary>
        private void OnAttackConfirm()
        {
            if(preAttackCallback != null)
            {
                preAttackCallback();
            }
            preAttackCallback = null;
            RequestAttackOtherPlayerFromOwnBase(this.pendingTargetId);
        }

        /// <summary>
        /// Pushes the battle on top of the current context, so popping it returns to the own base.
        /// </summary>
        private static void RequestAttackOtherPlayerFromOwnBase(long pTargetId)
        {
            WindowManager.Instance.PopAllDialogs();

            LoadingSection.OpenWindow(()=>{
                PVP.PVPBattleContext battleContext = new PVP.PVPBattleContext(pTargetId);
                GameContextManager.Instance.PushContext(battleContext);
            },null);
        }

        /// <summary>
        /// Replaces the player-view context rather than stacking on it, and leaves open dialogs as
        /// they are.
        /// </summary>
        private static void RequestAttackOtherPlayerFromOtherBase(long pUserId)
        {
            LoadingSection.OpenWindow(()=>{
                PVP.PVPBattleContext battleContext = new PVP.PVPBattleContext(pUserId);
                GameContextManager.Instance.ReplaceContext(battleContext);
            },null);
        }

        /// <summary>
        /// Pops whatever context is on top, normally the player view pushed by
        /// RequestViewPlayerHome.
        /// </summary>
        private void RequestReturnPlayerHome()
        {
            GameContextManager.Instance.PopContext();
        }
	}

}
