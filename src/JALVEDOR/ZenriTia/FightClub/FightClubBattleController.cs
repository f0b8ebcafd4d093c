/*
 * Runs a two-team lane battle: it places bases, waypoints and spawn slots from a scene, spawns and
 * deploys heroes into a team × lane × depth grid, then starts their AI and decides the result. The
 * expected order is the constructor, then SetupLocations, then hero spawning and deployment
 * (AddPlayerHero, SpawnInitialHero, DeployHero), then StartDeployment and StartFight. The battle
 * ends through a destroyed base, through every counted hero dying, or through ExitBattle. The grid
 * of hero lists is shared state: spawning fills it, and clearing, AI start, base HP, result
 * lookups and Dispose all walk it. Stage changes, deployments and results go out as notifications,
 * and every spawn and fight start is passed to the battle recorder.
 */
using JALVEDOR.ZenriTia.Battle;
using JALVEDOR.ZenriTia.Buildings;
using JALVEDOR.ZenriTia.Replay;
using JALVEDOR.ZenriTia.SharedData;
using JALVEDOR.ZenriTia.UI;
using JALVEDOR.NC.Context;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace JALVEDOR.ZenriTia.FightClub
{
    /// <summary>
    /// Battle controller for the fight-club mode, layered on the shared BattleController with its
    /// own building manager and recorder.
    /// </summary>
    public class FightClubBattleController : BattleController
    {
        /// <summary>
        /// Each team's base entity, indexed by team number and filled by SetBaseLocations.
        /// </summary>
        private FightClubBuildingEntity[] buildingBases;
        /// <summary>
        /// Tile coordinate of each lane's waypoint. StartAi hands it to each hero as its first
        /// movement target.
        /// </summary>
        private Point2D[] waypoints;
        /// <summary>
        /// Scene transforms of the waypoints, indexed by lane. Spawned heroes turn to face them,
        /// and ClearSetupObjects destroys them when the fight starts.
        /// </summary>
        private Transform[] waypointTransforms;
        /// <summary>
        /// Spawn slot objects indexed [team, lane, depth]. A slot stays null unless the scene holds
        /// a matching SpawnLocation.
        /// </summary>
        private GameObject[,,] spawnLocations;

        private readonly FightClubConsts.Team playerTeam;
        private readonly uint playerBattlePower;
        private readonly uint opponentBattlePower;
        /// <summary>
        /// Spawned heroes indexed [team, lane, depth]. Each list is created only when its first
        /// hero arrives, so every reader checks for null.
        /// </summary>
        private List<FightClubMobileUnit>[,,] heroUnitsBySpawnLocation;
        /// <summary>
        /// Number of positions already handed out per slot. GetPositionInSpawnLocation uses it to
        /// fan heroes out along the slot's z axis.
        /// </summary>
        private int[,,] pendingHeroCountBySpawnLocation;

        private List<PlayerAttackingArmySharedData.HeroInfo> playerHeroInfo;
        /// <summary>
        /// Counts only the player's spawned heroes. DeployHero refuses new deployments once it
        /// reaches 6.
        /// </summary>
        private int deployedHeroCount;
        /// <summary>
        /// Heroes of both teams that have not died for good. StartAi sets it and OnHeroDeathHandler
        /// counts it down.
        /// </summary>
        private int totalAliveHeroCount;
        /// <summary>
        /// The first base reported destroyed through OnPreBattleEnd. It also guards against
        /// handling a second report.
        /// </summary>
        private BattleBuildingEntity firstDestroyedBase;

        private AbstractFightClubBattleRecorder fightClubBattleRecorder;
        private ReputationTitleBufferProcessor reputationTitleBufferProcessor;

        /// <summary>
        /// Lifecycle phases in order. The CurrentStage setter announces each change.
        /// </summary>
        public enum Stage
        {
            Initialization,
            Deployment,
            Fight,
            Results
        }

        private FightClubBattleController.Stage stage;
        public FightClubBattleController.Stage CurrentStage
        {
            get { return stage; }
            private set
            {
                stage = value;
                // Every assignment sends a notification, even when the value does not change.
                NC.NotificationCenter.Instance.Notify (FightClubContextNotification.STAGE_ADVANCED, value);
            }
        }


        public FightClubBattleController(GameObject pParent,
                                         FightClubConsts.Team pPlayerTeam,
                                         AbstractFightClubBattleRecorder pBattleRecorder,
                                         Grid pOverrideGrid,
                                         uint pPlayerBattlePower,
                                         uint pOpponentBattlePower) : base (pParent, pBattleRecorder, pOverrideGrid)
        {
            // The BuildingDestroyed subscription just below relies on BuildingManager already
            // existing at this point.
            ConstructInitialize ();

            CurrentStage = Stage.Initialization;

            // OnBattleEnd unsubscribes itself, so this handler runs at most once through this
            // event.
            BuildingManager.BuildingDestroyed += OnBattleEnd;

            // The recorder is stored before the power records below, because RecordFightClubPower
            // reads this field.
            fightClubBattleRecorder = pBattleRecorder;

            playerTeam = pPlayerTeam;
            playerBattlePower = pPlayerBattlePower;
            opponentBattlePower = pOpponentBattlePower;
            deployedHeroCount = 0;
            totalAliveHeroCount = 0;

            firstDestroyedBase = null;

            // Both powers and playerTeam are assigned above, so GetBattlePower already returns the
            // right value for each team here.
            RecordFightClubPower(FightClubConsts.Team.Attacker);
            RecordFightClubPower(FightClubConsts.Team.Defender);

            // Every table is sized from the FightClubConsts counts, and each later loop walks
            // those same counts.
            buildingBases = new FightClubBuildingEntity[FightClubConsts.TEAM_COUNT];
            waypoints = new Point2D[FightClubConsts.DEPLOYMENT_POSITION_COUNT];
            waypointTransforms = new Transform[FightClubConsts.DEPLOYMENT_POSITION_COUNT];
            spawnLocations = new GameObject[FightClubConsts.TEAM_COUNT, FightClubConsts.DEPLOYMENT_POSITION_COUNT, FightClubConsts.SUB_POSITION_COUNT];

            heroUnitsBySpawnLocation = new List<FightClubMobileUnit>[FightClubConsts.TEAM_COUNT, FightClubConsts.DEPLOYMENT_POSITION_COUNT, FightClubConsts.SUB_POSITION_COUNT];
            pendingHeroCountBySpawnLocation = new int[FightClubConsts.TEAM_COUNT, FightClubConsts.DEPLOYMENT_POSITION_COUNT, FightClubConsts.SUB_POSITION_COUNT];
            playerHeroInfo = new List<PlayerAttackingArmySharedData.HeroInfo> ();

            reputationTitleBufferProcessor = new ReputationTitleBufferProcessor ();
        }

        /// <summary>
        /// Records a team's battle power. The player's team gets playerBattlePower and the other
        /// team gets opponentBattlePower.
        /// </summary>
        private void RecordFightClubPower (FightClubConsts.Team pTeam)
        {
            fightClubBattleRecorder.RecordFightClubPower (pTeam, GetBattlePower (pTeam));
        }

        /// <summary>
        /// Disposes every spawned hero of both teams and empties their lists, then clears the
        /// player's hero infos and lets the base class finish.
        /// </summary>
        public override void Dispose ()
        {
            var latestHeroes = heroUnitsBySpawnLocation;
            for (int x = 0; x<latestHeroes.GetLength (0); ++x)
            {
                for (int y = 0; y<latestHeroes.GetLength (1); ++y)
                {
                    for (int z = 0; z<latestHeroes.GetLength (2); ++z)
                    {
                        List<FightClubMobileUnit> list = latestHeroes[x,y,z];
                        if (list != null)
                        {
                            foreach (FightClubMobileUnit handle in list)
                            {
                                handle.Dispose ();
                            }
                            list.Clear ();
                        }
                    }
                }
            }
            playerHeroInfo.Clear ();

            base.Dispose ();
        }

        /// <summary>
        /// Pre-caches one attacking hero of this type and level, and stores the info so DeployHero
        /// can find it later by ServerIndexId.
        /// </summary>
        public void AddPlayerHero (PlayerAttackingArmySharedData.HeroInfo pHeroInfo)
        {
            MobileUnitManager.PreCacheAttackingHeros (pHeroInfo.Id, pHeroInfo.Level, 1);
            playerHeroInfo.Add (pHeroInfo);
        }

        /// <summary>
        /// Spawns a pre-placed hero for either team. Only heroes on the player's team are shown
        /// during setup, and StartAi shows the rest.
        /// </summary>
        public void SpawnInitialHero(PlayerAttackingArmySharedData.HeroInfo pHeroInfo, FightClubConsts.Team pTeam, FightClubConsts.DeploymentPosition pLane, FightClubConsts.SubPosition pDepth)
        {
            bool isVisible = (pTeam == playerTeam);
            SpawnHero (pHeroInfo, pTeam, pLane, pDepth, isVisible);
        }

        /// <summary>
        /// Flattens one team's grid into a list ordered by lane, then depth, then spawn order, and
        /// tags each hero with its lane and depth.
        /// </summary>
        private List<DeployedHero> GetDeployHeroesForTeam(FightClubConsts.Team pTeam)
        {
            List<DeployedHero> deployedHeroes = new List<DeployedHero> ();

            for (int laneInt = 0; laneInt < FightClubConsts.DEPLOYMENT_POSITION_COUNT; ++laneInt)
            {
                for (int depthInd = 0; depthInd < FightClubConsts.SUB_POSITION_COUNT; ++depthInd)
                {
                    var handleList = heroUnitsBySpawnLocation[(int)pTeam, laneInt, depthInd];

                    if(handleList != null)
                    {
                        for(int handleInd = 0; handleInd < handleList.Count; ++handleInd)
                        {
                            DeployedHero deployedHero = new DeployedHero ();
                            deployedHero.hero = handleList[handleInd];
                            deployedHero.lane = (FightClubConsts.DeploymentPosition)laneInt;
                            deployedHero.depth = (FightClubConsts.SubPosition)depthInd;

                            deployedHeroes.Add (deployedHero);
                        }
                    }
                }
            }

            return deployedHeroes;
        }

        public List<DeployedHero> GetDeployPlayerHeroes()
        {
            List<DeployedHero> playerDeployedHeroes = GetDeployHeroesForTeam (playerTeam);
            return playerDeployedHeroes;
        }

        /// <summary>
        /// Gets the opponent's index with the XOR in GetOpponentTeam. For example, a player team
        /// index of 0 gives 1.
        /// </summary>
        public List<DeployedHero> GetDeployOpponentHeroes()
        {
            int intPlayerTeam = (int)playerTeam;
            int intOpponentTeam = GetOpponentTeam (intPlayerTeam);

            List<DeployedHero> opponentDeployedHeroes = GetDeployHeroesForTeam ((FightClubConsts.Team)intOpponentTeam);
            return opponentDeployedHeroes;
        }

        /// <summary>
        /// Has to run before any hero spawns, because spawning reads spawn slots, opponent bases
        /// and waypoint transforms.
        /// </summary>
        public void SetupLocations(GameObject pEnvironment)
        {
            FindAllSpawnLocations (pEnvironment);

            SetBaseLocations (pEnvironment);
            SetWaypointLocations (pEnvironment);
        }

        protected override void InitBuildingManager()
        {
            BuildingManager = new FightClubBuildingManager(GroundGrid, ParentObject, this, battleSharedData, battleSharedDataContainer);
        }

        /// <summary>
        /// Looks up the hero by server index in the infos added through AddPlayerHero. An unknown
        /// id gives null, and the overload below then spawns nothing.
        /// </summary>
        public void DeployHero(int pIndexId, FightClubConsts.DeploymentPosition pPosition, FightClubConsts.SubPosition pDepth)
        {
            PlayerAttackingArmySharedData.HeroInfo heroInfo = GetHeroInfo(pIndexId);

            DeployHero (heroInfo, pPosition, pDepth);
        }

        /// <summary>
        /// The cap check comes first, so a player already at 6 deployed heroes gets the error text
        /// in any stage. Outside Initialization and Deployment, a request is dropped without any
        /// message.
        /// </summary>
        public void DeployHero(PlayerAttackingArmySharedData.HeroInfo pHeroInfo, FightClubConsts.DeploymentPosition pPosition, FightClubConsts.SubPosition pDepth)
        {
            if (deployedHeroCount >= 6) {
                OverScreenText.Push (TextHelper.GetText (1871), OverScreenText.Intention.Error);
                return;
            }
            if (CurrentStage != Stage.Deployment && CurrentStage != Stage.Initialization) {
                return;
            }
            if (pHeroInfo != null)
            {
                // The notification is sent when the spawn is requested. deployedHeroCount only
                // rises later, inside SpawnHero's spawn callback.
                NC.NotificationCenter.Instance.Notify (FightClubContextNotification.DEPLOY_SUCCESS, pHeroInfo.ServerIndexId, pPosition);
                SpawnHero(pHeroInfo, playerTeam, pPosition, pDepth, true);
            }
        }

        /// <summary>
        /// Removes only the player's heroes: each one is deactivated, its scene object destroyed,
        /// it is disposed and dropped from the shared hero data, and one replacement of its type
        /// and level is pre-cached. Opponent heroes stay where they are.
        /// </summary>
        public void ClearPlayerDeployment()
        {
            for (int laneInd = 0; laneInd < FightClubConsts.DEPLOYMENT_POSITION_COUNT; ++laneInd)
            {
                for (int depthInd = 0; depthInd < FightClubConsts.SUB_POSITION_COUNT; ++depthInd)
                {
                    if(heroUnitsBySpawnLocation[(int)playerTeam, laneInd, depthInd] != null)
                    {
                        foreach (FightClubMobileUnit hero in heroUnitsBySpawnLocation[(int)playerTeam, laneInd, depthInd])
                        {
                            MobileUnitManager.DeactivateUnit (hero);
                            UnityEngine.Object.Destroy (hero.SceneObject);

                            hero.Dispose ();

                            battleSharedDataContainer.Data.HeroData.Remove (hero.UniqueUnitId);
                            battleSharedDataContainer.NotifyChange ();

                            MobileUnitManager.UnitSpawner.PreCacheHeros (hero.HeroTypeId, hero.Level, 1);
                        }

                        heroUnitsBySpawnLocation[(int)playerTeam, laneInd, depthInd].Clear ();
                        // Resetting the pending count makes the next hero placed in this slot land
                        // back at the slot's centre.
                        pendingHeroCountBySpawnLocation[(int)playerTeam, laneInd, depthInd] = 0;
                    }
                }
            }

            deployedHeroCount = 0;
            fightClubBattleRecorder.RecordFightClubClearDeployedAttackingHeroes ();
        }

        /// <summary>
        /// List.Find returns null when no stored info has this ServerIndexId.
        /// </summary>
        private PlayerAttackingArmySharedData.HeroInfo GetHeroInfo(int pIndexId)
        {
            PlayerAttackingArmySharedData.HeroInfo heroInfo = playerHeroInfo.Find (
                delegate (PlayerAttackingArmySharedData.HeroInfo x)
                {
                    return x.ServerIndexId == pIndexId;
                });

            return heroInfo;
        }

        /// <summary>
        /// The slot position is worked out before the spawn request, so the pending count rises
        /// even if the callback never runs. The opponent's base is passed as the hero's target.
        /// </summary>
        private void SpawnHero(PlayerAttackingArmySharedData.HeroInfo pHeroInfo, FightClubConsts.Team pTeam, FightClubConsts.DeploymentPosition pLane, FightClubConsts.SubPosition pDepth, bool pIsVisible)
        {
            Vector3 positionInSpawnLocation = GetPositionInSpawnLocation(pTeam, pLane, pDepth);
            Point2D spawnPosition = GridUtil.WorldPointToTileCoord (positionInSpawnLocation, GroundGrid);

            BattleBuildingEntity enemyBase = GetOpponentBase(pTeam);

            bool isOpponentDefender = (playerTeam == FightClubConsts.Team.Defender);
            bool isPlayerTeam = (pTeam == playerTeam);
            // The callback gets the created unit. Grid registration, facing, visibility, the
            // player deploy count and the shared-data update all happen only inside it.
            MobileUnitManager.AddFightClubHero(spawnPosition, pHeroInfo.Id, pHeroInfo.ServerIndexId, pHeroInfo.Level, (int)pHeroInfo.SkillLevel, (int)pHeroInfo.TalentId, enemyBase, pTeam, isOpponentDefender, isPlayerTeam, delegate(FightClubMobileUnit hero)
            {
                // The hero's side gets its own team's battle power, through GetBattlePower.
                reputationTitleBufferProcessor.ProcessOnSpawnHero (hero, GetBattlePower (pTeam));

                if (heroUnitsBySpawnLocation[(int)pTeam, (int)pLane, (int)pDepth] == null)
                {
                    heroUnitsBySpawnLocation[(int)pTeam, (int)pLane, (int)pDepth] = new List<FightClubMobileUnit> ();
                }
                heroUnitsBySpawnLocation[(int)pTeam, (int)pLane, (int)pDepth].Add (hero);
                // Turns the hero toward its lane's waypoint, which SetWaypointLocations must
                // already have set.
                hero.SceneObject.transform.LookAt (waypointTransforms[(int)pLane]);

                hero.SceneObject.SetActive (pIsVisible);

                if (pTeam == playerTeam)
                {
                    deployedHeroCount += 1;
                }

                // Marks the shared-data entry as player-owned only when an entry for this server
                // index already exists. The change notice is sent in both cases.
                if(battleSharedDataContainer.Data.HeroData.ContainsKey(pHeroInfo.ServerIndexId))
                {
                    battleSharedDataContainer.Data.HeroData[pHeroInfo.ServerIndexId].IsPlayer = pTeam == playerTeam;
                }
                battleSharedDataContainer.NotifyChange ();
            });

            // The attacker record includes the server index id, and the defender record leaves it
            // out.
            switch(pTeam)
            {
                case FightClubConsts.Team.Attacker:
                    fightClubBattleRecorder.RecordFightClubAttackingHero (pLane, pDepth, pHeroInfo.ServerIndexId, pHeroInfo.Id, pHeroInfo.Level, (int)pHeroInfo.SkillLevel, (int)pHeroInfo.TalentId);
                    break;
                case FightClubConsts.Team.Defender:
                    fightClubBattleRecorder.RecordFightClubDefendingHero (pLane, pDepth, pHeroInfo.Id, pHeroInfo.Level, (int)pHeroInfo.SkillLevel, (int)pHeroInfo.TalentId);
                    break;
            }
        }

        /// <summary>
        /// Any team other than the player's gets the opponent's power.
        /// </summary>
        private uint GetBattlePower(FightClubConsts.Team pTeam)
        {
            if (pTeam == playerTeam)
            {
                return playerBattlePower;
            }
            return opponentBattlePower;
        }

        public void StartDeployment()
        {
            CurrentStage = Stage.Deployment;
        }

        /// <summary>
        /// Starts the hero AI, sets base HP from the heroes' HP, removes setup markers, and
        /// optionally shows all heroes, in that order. Only after that is the fight recorded and
        /// the stage set to Fight.
        /// </summary>
        public void StartFight()
        {
            StartAi();
            SetBuildingHp ();
            ClearSetupObjects ();

            if (loggingSettingsData.ShouldLogFightClubSetup)
            {
                LogInitialFightClubSetup ();
            }

            fightClubBattleRecorder.RecordFightClubStartFight ();

            CurrentStage = Stage.Fight;
        }

        /// <summary>
        /// For every hero of both teams, this subscribes to its death, makes it visible, counts it
        /// as alive, and gives it as targets the opponent's heroes in the same lane at every depth.
        /// The hero then starts moving toward its lane's waypoint.
        /// </summary>
        private void StartAi()
        {
            for (int teamInd = 0; teamInd < FightClubConsts.TEAM_COUNT; ++teamInd)
            {
                for (int laneInd = 0; laneInd < FightClubConsts.DEPLOYMENT_POSITION_COUNT; ++laneInd)
                {
                    for (int depthInd = 0; depthInd < FightClubConsts.SUB_POSITION_COUNT; ++depthInd)
                    {
                        if (heroUnitsBySpawnLocation[teamInd, laneInd, depthInd] != null)
                        {
                            for (int heroInd = 0; heroInd < heroUnitsBySpawnLocation[teamInd, laneInd, depthInd].Count; ++heroInd)
                            {
                                FightClubMobileUnit hero = heroUnitsBySpawnLocation[teamInd, laneInd, depthInd][heroInd];
                                hero.MobileUnitKilled += OnHeroDeathHandler;
                                hero.SceneObject.SetActive(true);

                                totalAliveHeroCount += 1;

                                for (int opponentDepthInd = 0; opponentDepthInd < FightClubConsts.SUB_POSITION_COUNT; opponentDepthInd++)
                                {
                                    List<FightClubMobileUnit> opponentHeroList = heroUnitsBySpawnLocation [GetOpponentTeam (teamInd), laneInd, opponentDepthInd];
                                    if (opponentHeroList != null)
                                    {
                                        foreach (FightClubMobileUnit opponentHero in opponentHeroList)
                                        {
                                            hero.AddTargetHero (opponentHero);
                                        }

                                    }
                                }
                                hero.InitTargetWaypoint(waypoints[laneInd]);
                                hero.StartUnit();
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Asks the hero's talent controller whether a revive talent will play, so that this death
        /// does not count.
        /// </summary>
        private static bool WillHeroRevive(BattleHeroMobileUnit pHero)
        {
            bool result = pHero.TalentController.WillPlayReviveTalent ();
            return result;
        }

        /// <summary>
        /// The alive count covers both teams combined. The battle therefore ends here only when it
        /// reaches zero, and OnBattleEnd(null) then reports Lost, because null does not match the
        /// opponent's base.
        /// </summary>
        void OnHeroDeathHandler (AbstractBattleMobileUnit pUnit)
        {
            BattleHeroMobileUnit hero = pUnit as BattleHeroMobileUnit;

            if(hero != null)
            {
                if (!WillHeroRevive (hero))
                {
                    totalAliveHeroCount--;

                    if (totalAliveHeroCount <= 0)
                    {
                        OnBattleEnd (null);
                    }
                }
            }
        }

        /// <summary>
        /// Each team's base HP is four times the sum of its heroes' HP, with each HP truncated to
        /// int first. For example, heroes with HP 1200.7, 800 and 1000 sum to 3000, so the base
        /// gets 12000.
        /// </summary>
        private void SetBuildingHp()
        {
            for (int teamInd = 0; teamInd < FightClubConsts.TEAM_COUNT; ++teamInd)
            {
                float totalHP = 0;

                for(int laneInd = 0; laneInd < FightClubConsts.DEPLOYMENT_POSITION_COUNT; ++laneInd)
                {
                    for(int depthInd = 0; depthInd < FightClubConsts.SUB_POSITION_COUNT; ++depthInd)
                    {
                        if(heroUnitsBySpawnLocation[teamInd, laneInd, depthInd] != null)
                        {
                            for(int heroInd = 0; heroInd < heroUnitsBySpawnLocation[teamInd, laneInd, depthInd].Count; ++heroInd)
                            {
                                FightClubMobileUnit hero = heroUnitsBySpawnLocation[teamInd, laneInd, depthInd][heroInd];
                                totalHP += (int)hero.HeroData.HP;
                            }
                        }
                    }
                }

                float buildingHP = totalHP * 4;
                // This needs the base for every team to be registered through SetBaseLocations.
                buildingBases[teamInd].SetBaseHP (buildingHP);
            }
        }

        /// <summary>
        /// Destroys each waypoint object and, for each team and lane, the parent of the depth-0
        /// spawn slot. Waypoint tile coordinates stay in waypoints and remain usable.
        /// </summary>
        private void ClearSetupObjects()
        {
            foreach(Transform waypointTransform in waypointTransforms)
            {
                UnityEngine.Object.Destroy (waypointTransform.gameObject);
            }
            
            for(int teamInd = 0; teamInd < FightClubConsts.TEAM_COUNT; ++teamInd)
            {
                for(int laneInd = 0; laneInd < FightClubConsts.DEPLOYMENT_POSITION_COUNT; ++laneInd)
                {
                    UnityEngine.Object.Destroy (spawnLocations[teamInd, laneInd, 0].transform.parent.gameObject);
                }
            }
        }

        /// <summary>
        /// Shows every spawned hero's scene object. StartFight calls it only when the logging
        /// setting for fight-club setup is on.
        /// </summary>
        private void LogInitialFightClubSetup()
        {
            for(int teamInt = 0; teamInt < FightClubConsts.TEAM_COUNT; ++teamInt)
            {
                FightClubConsts.Team team = (FightClubConsts.Team)teamInt;
                
                for(int laneInt = 0; laneInt < FightClubConsts.DEPLOYMENT_POSITION_COUNT; ++laneInt)
                {
                    FightClubConsts.DeploymentPosition lane = (FightClubConsts.DeploymentPosition)laneInt;
                    
                    for(int depthInt = 0; depthInt < FightClubConsts.SUB_POSITION_COUNT; ++depthInt)
                    {
                        FightClubConsts.SubPosition depth = (FightClubConsts.SubPosition)depthInt;
                        
                        if(heroUnitsBySpawnLocation[teamInt, laneInt, depthInt] != null)
                        {
                            for(int heroInd = 0; heroInd < heroUnitsBySpawnLocation[teamInt, laneInt, depthInt].Count; ++heroInd)
                            {
                                FightClubMobileUnit hero = heroUnitsBySpawnLocation[teamInt, laneInt, depthInt][heroInd];
                                hero.SceneObject.SetActive (true);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Unhooks itself from this building first. Only the first base destroyed after the battle
        /// starts finishes the battle, is remembered, and sends PRE_END_BATTLE with Won when that
        /// base is the opponent's.
        /// </summary>
        public void OnPreBattleEnd(JALVEDOR.ZenriTia.Buildings.BattleBuildingEntity pBuildingEntity)
        {
            pBuildingEntity.BuildingDestroyed -= OnPreBattleEnd;

            if(IsBattleStarted && firstDestroyedBase == null)
            {
                FinishBattle ();

                firstDestroyedBase = pBuildingEntity;

                FightClubBattleResult battleResult = IsPlayerWonBattle (pBuildingEntity) ? FightClubBattleResult.Won : FightClubBattleResult.Lost;
                NC.NotificationCenter.Instance.Notify (FightClubContextNotification.PRE_END_BATTLE, battleResult);
            }
        }

        /// <summary>
        /// Passes the remembered destroyed base to the building manager. It does nothing until
        /// OnPreBattleEnd has set it.
        /// </summary>
        public void DemolishDestroyedBase()
        {
            if(firstDestroyedBase != null)
            {
                (BuildingManager as FightClubBuildingManager).OnBaseDestroyed (firstDestroyedBase);
            }
        }

        /// <summary>
        /// Reached through the building manager's destroy event or after the last counted hero
        /// dies. It unhooks the event either way, finishes the battle only if it started, and
        /// always sends END_BATTLE.
        /// </summary>
        private void OnBattleEnd(BattleBuildingEntity pBuildingEntity)
        {
            BuildingManager.BuildingDestroyed -= OnBattleEnd;

            if(IsBattleStarted)
            {
                FinishBattle ();
            }

            FightClubBattleResult battleResult = IsPlayerWonBattle (pBuildingEntity) ? FightClubBattleResult.Won : FightClubBattleResult.Lost;
            NC.NotificationCenter.Instance.Notify (FightClubContextNotification.END_BATTLE, battleResult);
        }

        /// <summary>
        /// Does nothing until the battle has started. Otherwise it moves to Results, finishes, and
        /// reports a Lost result.
        /// </summary>
        public void ExitBattle()
        {
            if(IsBattleStarted)
            {
                CurrentStage = Stage.Results;
                FinishBattle();
                NC.NotificationCenter.Instance.Notify (FightClubContextNotification.END_BATTLE, FightClubBattleResult.Lost);
            }
        }

        /// <summary>
        /// The player wins only if the destroyed building is the opponent's base, so any other
        /// building, or null, counts as a loss.
        /// </summary>
        public bool IsPlayerWonBattle (BattleBuildingEntity pDestroyedBase)
        {
            bool playerWonBattle = pDestroyedBase == buildingBases [GetOpponentTeam ((int)playerTeam)];
            return playerWonBattle;
        }

        public BattleBuildingEntity GetOwnBase(FightClubConsts.Team pTeam)
        {
            return buildingBases [(int)pTeam];
        }

        public BattleBuildingEntity GetOpponentBase(FightClubConsts.Team pTeam)
        {
            return buildingBases [GetOpponentTeam ((int)pTeam)];
        }

        /// <summary>
        /// Flips the low bit, so team index 0 maps to 1 and 1 maps to 0.
        /// </summary>
        private static int GetOpponentTeam(int pTeamInt)
        {
            return 1 ^ pTeamInt;
        }

        /// <summary>
        /// Without a BoxCollider the slot's centre is returned. With one, the n-th position
        /// (counting from 0) is offset along z in steps d = extents.z / 3, alternating sides. With
        /// extents.z 1.5, d is 0.5, and counts 0, 1, 2, 3 and 4 give offsets 0, -0.5, +0.5, -1.0
        /// and +1.0.
        /// </summary>
        private Vector3 GetPositionInSpawnLocation(FightClubConsts.Team pTeam, FightClubConsts.DeploymentPosition pLane, FightClubConsts.SubPosition pDepth)
        {
            // Every team, lane and depth that gets a hero needs a SpawnLocation in the scene,
            // because this value is used without a null check.
            GameObject spawnLocation = GetSpawnLocation (pTeam, pLane, pDepth);

            Vector3 retVector = spawnLocation.transform.position;
            BoxCollider boxCollider = spawnLocation.GetComponent<BoxCollider> ();

            if(boxCollider != null)
            {
                int pendingUnitCount = pendingHeroCountBySpawnLocation [(int)pTeam, (int)pLane, (int)pDepth];
                pendingHeroCountBySpawnLocation [(int)pTeam, (int)pLane, (int)pDepth] += 1;

                bool moveNegative = (pendingUnitCount % 2 == 0);
                int numMoves = (int)System.Math.Ceiling (pendingUnitCount / 2.0);

                float maxExtent = boxCollider.bounds.extents.z;
                float minPointDistance = (maxExtent) / 3f; 
                float pointDistance = minPointDistance * numMoves;

                pointDistance = moveNegative ? pointDistance : -pointDistance;
                Vector3 relativePointVector = new Vector3 (0, 0, pointDistance);
                retVector += relativePointVector;
            }
            return retVector;
        }

        /// <summary>
        /// Includes inactive children. If two markers share a team, lane and depth, the later one
        /// in the returned order replaces the earlier one.
        /// </summary>
        private void FindAllSpawnLocations(GameObject spawnLocationParent)
        {
            SpawnLocation[] spawnLocations = spawnLocationParent.GetComponentsInChildren<SpawnLocation> (true);
            for(int i = 0; i < spawnLocations.Length; ++i)
            {
                FightClubConsts.Team team = spawnLocations[i].GetTeam();
                FightClubConsts.DeploymentPosition position = spawnLocations[i].GetLane();
                FightClubConsts.SubPosition depth = spawnLocations[i].GetDepth();
                
                SetSpawnLocation(team, position, depth, spawnLocations[i].gameObject);
            }
        }

        private void SetSpawnLocation(FightClubConsts.Team pTeam, FightClubConsts.DeploymentPosition pPosition, FightClubConsts.SubPosition pDepth, GameObject pSpawnLocation)
        {
            int teamInt = (int)pTeam;
            int positionInt = (int)pPosition;
            int depthInt = (int)pDepth;

            spawnLocations[teamInt, positionInt, depthInt] = pSpawnLocation;
        }

        private GameObject GetSpawnLocation(FightClubConsts.Team pTeam, FightClubConsts.DeploymentPosition pLane, FightClubConsts.SubPosition pDepth)
        {
            int teamInt = (int)pTeam;
            int positionInt = (int)pLane;
            int depthInt = (int)pDepth;

            return spawnLocations [teamInt, positionInt, depthInt];
        }

        /// <summary>
        /// Registers one base building per BaseLocation on the tile under it, keyed by the marker's
        /// team. A later marker for the same team replaces the earlier entry in buildingBases.
        /// </summary>
        private void SetBaseLocations(GameObject pParent)
        {
            FightClubBuildingManager fightClubBuildingManager = BuildingManager as FightClubBuildingManager;

            BaseLocation[] baseLocations = pParent.GetComponentsInChildren<BaseLocation> (true);
            foreach (BaseLocation baseLocation in baseLocations)
            {
                var basePosition = GridUtil.WorldPointToTileCoord (baseLocation.transform.position, GroundGrid);
                // The tile coordinates are narrowed to ushort for registration.
                FightClubBuildingEntity fightClubBase = fightClubBuildingManager.RegisterBaseBuilding (1000, 0, (int)baseLocation.GetTeam (), 0, (ushort)basePosition.x, (ushort)basePosition.y, baseLocation.gameObject);
                buildingBases [(int)baseLocation.GetTeam ()] = fightClubBase;
            }
        }

        /// <summary>
        /// Stores each lane's waypoint as both a tile coordinate and a transform. A later marker
        /// for the same lane overwrites the earlier one.
        /// </summary>
        private void SetWaypointLocations(GameObject pParent)
        {
            WaypointLocation[] waypointLocations = pParent.GetComponentsInChildren<WaypointLocation> (true);
            foreach (WaypointLocation wpLocation in waypointLocations)
            {
                var wpPosition = GridUtil.WorldPointToTileCoord (wpLocation.transform.position, GroundGrid);
                waypoints [(int)wpLocation.GetLane ()] = wpPosition;

                waypointTransforms [(int)wpLocation.GetLane ()] = wpLocation.transform;
            }
        }
    }

}
