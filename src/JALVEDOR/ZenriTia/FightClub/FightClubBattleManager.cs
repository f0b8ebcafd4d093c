/*
 * Setup is split across events: the constructor fixes the team, builds the recorder and the
 * controller and subscribes every handler, while the actual spawning waits for ENVIRONMENT_LOADED,
 * which also hooks the per-frame update. From then on, HUD notifications drive the controller's
 * stages, from deployment to fight to the end of the battle. The recorder is shared with the
 * controller, so ReplayData holds what the controller recorded. Dispose must undo both the
 * subscriptions and the update hook.
 */
using System.Collections.Generic;
using System.IO;
using JALVEDOR.DC;
using JALVEDOR.NC;
using JALVEDOR.NC.Context;
using JALVEDOR.Util;
using JALVEDOR.ZenriTia.Authentication;
using JALVEDOR.ZenriTia.Battle;
using JALVEDOR.ZenriTia.Network;
using JALVEDOR.ZenriTia.Replay;
using JALVEDOR.ZenriTia.SharedData;
using UnityEngine;

namespace JALVEDOR.ZenriTia.FightClub
{
    /// <summary>
    /// Runs one fight club battle: builds the lane battle, places the opponent's defenders and the
    /// player's heroes, hands the HUD's deploy, clear, start and exit requests to the
    /// controller, and at the end reports the result (1711), keeps the replay and opens the result
    /// window. Without an opponent the player sets up its own defense and saves it (1700).
    /// </summary>
    public class FightClubBattleManager : BattleManager
    {
        /// <summary>
        /// A fixed name, so each saved battle replaces the file of the one before.
        /// </summary>
        public static readonly string FIGHT_CLUB_REPLAY_FILENAME = Path.Combine(Application.temporaryCachePath, "last_fight_club_battle_replay.dat");

        private FightClubBattleController fightClubBattleController;
        private BattleRecorder battleRecorder;
        /// <summary>
        /// Assigned only in Init; the controller gets whatever this field holds when the
        /// constructor body runs.
        /// </summary>
        private Grid overrideGrid;
        /// <summary>
        /// True while UpdateBattleController is hooked to the update event, so Dispose unhooks it
        /// only when it was hooked.
        /// </summary>
        private bool isUpdating;
        /// <summary>
        /// Set on the first END_BATTLE so that result handling runs once even if the notification
        /// repeats.
        /// </summary>
        private bool isBattleEnded;

        public FightClubBattleManager(GameObject pParent, long pOpponentUserId, uint pReportId) : base(pParent, false)
        {
            OpponentUserId = pOpponentUserId;
            ReportId = pReportId;
            // With no opponent the player is the defender, which means it is editing its own
            // defense rather than fighting.
            PlayerTeam = pOpponentUserId == FightClubConsts.NO_OPPONENT ? FightClubConsts.Team.Defender : FightClubConsts.Team.Attacker;

            uint playerPower = DataCenter.Instance.GetData<PlayerData>("JALVEDOR.SharedData.PlayerData").Data.Might;
            RacingEnemyEntity opponent = GetOpponent();
            // In defense mode GetOpponent gives null, so the opponent's power is 0.
            uint opponentPower = opponent != null ? opponent.BattlePower : 0;

            battleRecorder = new BattleRecorder(ReplayConstants.BattleType.FightClub);
            fightClubBattleController = new FightClubBattleController(pParent, PlayerTeam, battleRecorder, overrideGrid, playerPower, opponentPower);
            // The base class's battleController points at the same object, so
            // UpdateBattleController drives this controller.
            battleController = fightClubBattleController;

            // Each subscription here has a matching removal in Dispose with the same generic
            // arguments; add or change them in pairs.
            NotificationCenter.Instance.AddListener<GameObject>(FightClubContextNotification.ENVIRONMENT_LOADED, OnEnvironmentLoaded);
            NotificationCenter.Instance.AddListener(FightClubContextNotification.VISIBLE, OnVisible);
            NotificationCenter.Instance.AddListener<int, FightClubConsts.DeploymentPosition, FightClubConsts.SubPosition>(FightClubContextNotification.DEPLOY, OnDeploy);
            NotificationCenter.Instance.AddListener(FightClubContextNotification.CLEAR_DEPLOYMENT, OnClearDeployment);
            NotificationCenter.Instance.AddListener(FightClubContextNotification.SAVE_DEPLOYMENT, OnSaveDeployment);
            NotificationCenter.Instance.AddListener(FightClubContextNotification.START_BATTLE, OnStartBattle);
            NotificationCenter.Instance.AddListener(FightClubContextNotification.EXIT_BATTLE, OnExitBattle);
            NotificationCenter.Instance.AddListener(FightClubContextNotification.END_BATTLE_CAMERA_FOCUSED, OnCameraFocused);
            NotificationCenter.Instance.AddListener<FightClubBattleResult>(FightClubContextNotification.END_BATTLE, OnBattleEnded);
        }

        public FightClubConsts.Team PlayerTeam { get; private set; }

        public long OpponentUserId { get; private set; }

        public uint ReportId { get; private set; }

        /// <summary>
        /// The battle as recorded so far; its results are set when the battle ends.
        /// </summary>
        public FightClubReplayData ReplayData { get { return battleRecorder.FightClubReplayData; } }

        /// <summary>
        /// A hero's place in a lane travels to and from the server as one byte:
        /// lane * SUB_POSITION_COUNT + depth.
        /// </summary>
        public static byte EncodePosition(FightClubConsts.DeploymentPosition pLane, FightClubConsts.SubPosition pDepth)
        {
            // If SUB_POSITION_COUNT were 3, lane 2 at depth 1 would encode as 2 * 3 + 1 = 7. The
            // byte cast keeps only the low 8 bits of larger sums.
            return (byte)((int)pLane * FightClubConsts.SUB_POSITION_COUNT + (int)pDepth);
        }

        public static void DecodePosition(byte pPos, out FightClubConsts.DeploymentPosition pLane, out FightClubConsts.SubPosition pDepth)
        {
            // Reverses EncodePosition: 7 gives lane 7 / 3 = 2 and depth 7 % 3 = 1 under the same
            // count. The modulo by DEPLOYMENT_POSITION_COUNT wraps any lane past the last one back
            // into range.
            pLane = (FightClubConsts.DeploymentPosition)(pPos / FightClubConsts.SUB_POSITION_COUNT % FightClubConsts.DEPLOYMENT_POSITION_COUNT);
            pDepth = (FightClubConsts.SubPosition)(pPos % FightClubConsts.SUB_POSITION_COUNT);
        }

        protected override void Init(GameObject pParent)
        {
            // Resources.Load returns null when the asset is missing, and the next line then
            // throws.
            GridDefinition gridDefinition = Resources.Load<GridDefinition>(FightClubConsts.GRID_DEFINITION_PATH);
            overrideGrid = gridDefinition.GetGridByDefinition();
        }

        public override void Dispose()
        {
            NotificationCenter.Instance.RemoveListener<GameObject>(FightClubContextNotification.ENVIRONMENT_LOADED, OnEnvironmentLoaded);
            NotificationCenter.Instance.RemoveListener(FightClubContextNotification.VISIBLE, OnVisible);
            NotificationCenter.Instance.RemoveListener<int, FightClubConsts.DeploymentPosition, FightClubConsts.SubPosition>(FightClubContextNotification.DEPLOY, OnDeploy);
            NotificationCenter.Instance.RemoveListener(FightClubContextNotification.CLEAR_DEPLOYMENT, OnClearDeployment);
            NotificationCenter.Instance.RemoveListener(FightClubContextNotification.SAVE_DEPLOYMENT, OnSaveDeployment);
            NotificationCenter.Instance.RemoveListener(FightClubContextNotification.START_BATTLE, OnStartBattle);
            NotificationCenter.Instance.RemoveListener(FightClubContextNotification.EXIT_BATTLE, OnExitBattle);
            NotificationCenter.Instance.RemoveListener(FightClubContextNotification.END_BATTLE_CAMERA_FOCUSED, OnCameraFocused);
            NotificationCenter.Instance.RemoveListener<FightClubBattleResult>(FightClubContextNotification.END_BATTLE, OnBattleEnded);

            // Unhooking comes before base.Dispose so that no frame calls into a disposed
            // controller.
            if (isUpdating)
            {
                MonoBehaviourUtility.Instance.OnUpdateEvent -= UpdateBattleController;
                isUpdating = false;
            }

            base.Dispose();
        }

        private RacingEnemyEntity GetOpponent()
        {
            // Defense mode has no opponent, so the data center is not consulted.
            if (PlayerTeam == FightClubConsts.Team.Defender)
            {
                return null;
            }
            // Can be null when FightClubData holds no entity for this user id; every caller checks
            // for that.
            return DataCenter.Instance.GetData<FightClubData>(FightClubData.FIGHT_CLUB_DATA_ID).Data.GetEnemyEntity(OpponentUserId);
        }

        /// <summary>
        /// The arena is in place: the opponent's defenders (or the player's saved defense) are
        /// spawned at their spots, the player's heroes are cached for deployment, and the battle
        /// clock starts.
        /// </summary>
        private void OnEnvironmentLoaded(GameObject pEnvironment)
        {
            // Spawn points must exist before any hero is placed, so this comes first.
            fightClubBattleController.SetupLocations(pEnvironment);
            NotificationCenter.Instance.Notify(FightClubContextNotification.SPAWN_LOCATIONS_SETUP);

            IEnumerable<MSG_RacingHeroInfo> defenders;
            if (PlayerTeam == FightClubConsts.Team.Attacker)
            {
                RacingEnemyEntity opponent = GetOpponent();
                List<MSG_RacingHeroInfo> opponentHeroes = new List<MSG_RacingHeroInfo>();
                if (opponent != null && opponent.HeroData != null)
                {
                    // Takes at most HeroLen entries and never reads past the array, so a HeroLen
                    // longer than the array cannot throw.
                    for (int i = 0; i < opponent.HeroLen && i < opponent.HeroData.Length; i++)
                    {
                        opponentHeroes.Add(opponent.HeroData[i]);
                    }
                }
                defenders = opponentHeroes;

                FightClubBattleHudData hudData = DataCenter.Instance.GetData<FightClubBattleHudData>(FightClubBattleHudData.FIGHT_CLUB_BATTLE_HUD_DATA_ID).Data;
                foreach (FightClubBattleHeroEntity hero in hudData.GetHeroEntityMap().Values)
                {
                    // Player heroes are only handed to the controller here, keyed by their server
                    // Id; they appear in a lane later through OnDeploy.
                    fightClubBattleController.AddPlayerHero(new PlayerAttackingArmySharedData.HeroInfo(hero.Id, hero.HeroId, hero.Level, hero.SkillLevel, hero.TalentId));
                }
            }
            else
            {
                // In defense mode the defense the player saved earlier is placed again, so it can
                // be edited.
                defenders = DataCenter.Instance.GetData<FightClubData>(FightClubData.FIGHT_CLUB_DATA_ID).Data.GetFriendlyDefenseHeroList();
            }

            int defenderIndex = 0;
            foreach (MSG_RacingHeroInfo defender in defenders)
            {
                FightClubConsts.DeploymentPosition lane;
                FightClubConsts.SubPosition depth;
                DecodePosition(defender.Pos, out lane, out depth);
                // Defenders have no server index of their own here; they are numbered from 1.
                defenderIndex++;
                PlayerAttackingArmySharedData.HeroInfo heroInfo = new PlayerAttackingArmySharedData.HeroInfo(defenderIndex, defender.HeroId, defender.Level, defender.SkillLevel, defender.TalentId);
                // Both the opponent's heroes and the player's saved defense go onto the Defender
                // team at their stored lane and depth.
                fightClubBattleController.SpawnInitialHero(heroInfo, FightClubConsts.Team.Defender, lane, depth);
            }

            NotificationCenter.Instance.Notify(FightClubContextNotification.ALL_HEROES_IN_LOADING_QUEUE);

            // The battle is started before the update hook is added, so the first Update call sees
            // a started battle.
            fightClubBattleController.StartBattle();
            MonoBehaviourUtility.Instance.OnUpdateEvent += UpdateBattleController;
            isUpdating = true;
        }

        private void UpdateBattleController()
        {
            // Runs once per frame: the controller steps first, then the shared coroutine
            // processor.
            battleController.Update();
            BattleUtils.CoroutineProcessor.Update();
        }

        private void OnVisible()
        {
            // Only the first VISIBLE while still in Initialization opens deployment; later ones do
            // nothing.
            if (fightClubBattleController.CurrentStage == FightClubBattleController.Stage.Initialization)
            {
                fightClubBattleController.StartDeployment();
            }
        }

        private void OnDeploy(int pServerIndexId, FightClubConsts.DeploymentPosition pLane, FightClubConsts.SubPosition pDepth)
        {
            fightClubBattleController.DeployHero(pServerIndexId, pLane, pDepth);
        }

        private void OnClearDeployment()
        {
            fightClubBattleController.ClearPlayerDeployment();
        }

        private void OnStartBattle()
        {
            // Only an attacker can start a fight, and only once, since a second request during
            // Fight is ignored. In defense mode the player saves instead.
            if (PlayerTeam == FightClubConsts.Team.Attacker && fightClubBattleController.CurrentStage != FightClubBattleController.Stage.Fight)
            {
                fightClubBattleController.StartFight();
            }
        }

        private void OnExitBattle()
        {
            fightClubBattleController.ExitBattle();
        }

        private void OnCameraFocused()
        {
            // The camera has reached the end of the battle, so the destroyed base can now be torn
            // down.
            fightClubBattleController.DemolishDestroyedBase();
        }

        /// <summary>
        /// Sends the heroes the player placed as its defense (1700), each with its lane and depth,
        /// then leaves the arena.
        /// </summary>
        private void OnSaveDeployment()
        {
            MSG_REQUEST_UPDATERACINGHERO msg = MsgFactory.Create<MSG_REQUEST_UPDATERACINGHERO>();
            msg.UserId = AuthManager.Instance.UserID;
            int count = 0;
            foreach (DeployedHero deployed in fightClubBattleController.GetDeployPlayerHeroes())
            {
                // The message has a fixed number of slots; any heroes beyond them are not sent.
                if (count >= msg.Data.Length)
                {
                    break;
                }
                // Each field is narrowed to the message's width, so values too large for it lose
                // their high bits.
                msg.Data[count].HeroId = (short)deployed.hero.HeroTypeId;
                msg.Data[count].Level = (byte)deployed.hero.Level;
                msg.Data[count].SkillLevel = (byte)deployed.hero.SkillLevel;
                msg.Data[count].TalentId = (byte)deployed.hero.TalentId;
                msg.Data[count].Pos = EncodePosition(deployed.lane, deployed.depth);
                count++;
            }
            // Tells the server how many slots hold heroes.
            msg.DataLen = count;
            ZenriTiaServerConnection.Instance.SendMessage(msg);

            // Asks for fresh fight club info and leaves at once, without waiting for a reply to
            // the save.
            NotificationCenter.Instance.Notify(FightClubContextNotification.REQUEST_RACING_INFO);
            NotificationCenter.Instance.Notify(FightClubContextNotification.EXIT);
        }

        /// <summary>
        /// Runs once per battle: reports the result (1711), stores it in the replay, keeps and
        /// uploads the replay, and opens the result window.
        /// </summary>
        private void OnBattleEnded(FightClubBattleResult pResult)
        {
            // Defense mode never reports a result. The flag is set before any work, so a repeated
            // END_BATTLE returns here.
            if (isBattleEnded || PlayerTeam != FightClubConsts.Team.Attacker)
            {
                return;
            }
            isBattleEnded = true;
            bool isWinner = pResult == FightClubBattleResult.Won;

            MSG_REQUEST_RACINGBATTLEEND msg = MsgFactory.Create<MSG_REQUEST_RACINGBATTLEEND>();
            msg.UserId = AuthManager.Instance.UserID;
            msg.ObjUserId = OpponentUserId;
            // The server gets 1 for a win and 0 for any other result.
            msg.WinFlag = isWinner ? 1 : 0;
            msg.ReportId = ReportId;
            ZenriTiaServerConnection.Instance.SendMessage(msg);

            FightClubResultsData results = CreateResults(isWinner);
            // The results are stored before the replay is saved or uploaded, so both copies carry
            // them.
            ReplayData.SetFightClubResults(results);

            ReplaySettingsData replaySettings = DataCenter.Instance.GetData<ReplaySettingsData>(ReplaySettingsData.DEBUG_REPLAY).Data;
            // A replay debug setting decides whether the local copy is written.
            if (replaySettings.ShouldSaveFightClubReplayFile)
            {
                ReplayData.SerializeToFile(FIGHT_CLUB_REPLAY_FILENAME);
            }
            // Without a report id there is nothing on the server to attach the replay to.
            if (ReportId != FightClubConsts.NO_REPORT)
            {
                ReplayUtils.UploadReplay(ReportId, ReplayData);
            }

            NotificationCenter.Instance.Notify<FightClubResultsData>(FightClubContextNotification.BATTLE_ENDED, results);
            // The window is opened with the battle type for attacking another player.
            JALVEDOR.ZenriTia.UI.FightClubBattleResult.OpenWindow(isWinner, (int)FightClubDataManager.BATTLE_TYPE.ATTACK_OTHER);
        }

        private FightClubResultsData CreateResults(bool pIsWinner)
        {
            FightClubData fightClubData = DataCenter.Instance.GetData<FightClubData>(FightClubData.FIGHT_CLUB_DATA_ID).Data;
            FightClubBattleHudData hudData = DataCenter.Instance.GetData<FightClubBattleHudData>(FightClubBattleHudData.FIGHT_CLUB_BATTLE_HUD_DATA_ID).Data;
            // Rank changes only on a win. Honour rises by WinHonor on a win and falls by LoseHonor
            // on a loss: WinHonor 20 gives +20, and LoseHonor 5 gives -5.
            int rankChange = pIsWinner ? (int)hudData.WinRankChange : 0;
            int honourChange = pIsWinner ? hudData.WinHonor : -hudData.LoseHonor;
            FightClubResultsData results = new FightClubResultsData((int)fightClubData.RankingId, rankChange, honourChange, pIsWinner, AuthManager.Instance.UserID);

            foreach (DeployedHero deployed in fightClubBattleController.GetDeployPlayerHeroes())
            {
                // The third argument is true for heroes that died. The opponent's heroes are
                // listed the same way below.
                results.AddAttackerHero(deployed.hero.HeroTypeId, deployed.hero.Level, !deployed.hero.IsAlive);
            }
            foreach (DeployedHero deployed in fightClubBattleController.GetDeployOpponentHeroes())
            {
                results.AddDefenderHero(deployed.hero.HeroTypeId, deployed.hero.Level, !deployed.hero.IsAlive);
            }
            return results;
        }
    }
}
