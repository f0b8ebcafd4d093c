/*
 * Runs one battle's simulation. It builds the grid, the managers, the pathfinding scheduler, the
 * projectile updater and the callback timer, ticks them each frame, and tears them down. Callers
 * construct it, then call ConstructInitialize, StartBattle, Update once per frame, FinishBattle
 * and finally Dispose. The building and mobile-unit managers share one BattleData instance and its
 * DataCenter container. The UI setters only change that data and flag the container, and Update
 * flushes the flag at the end of each frame. Five settings notifications kill whole unit groups or
 * destroy all defender buildings, one per frame.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using JALVEDOR.ZenriTia.SharedData;
using JALVEDOR.ZenriTia.AI;
using JALVEDOR.ZenriTia.Magic;
using JALVEDOR.ZenriTia.Buildings;
using JALVEDOR.ZenriTia.Effect;
using JALVEDOR.ZenriTia.Data;
using JALVEDOR.Util;
using JALVEDOR.ZenriTia.Replay;
using JALVEDOR.AI;
using JALVEDOR.NC;

namespace JALVEDOR.ZenriTia.Battle
{
    public class BattleController
    {
        /// <summary>
        /// Fixed seed, so every battle's JalvedorRandom starts from the same sequence.
        /// </summary>
        private const int RANDOM_BASE_SEED = 195948557;
        
        /// <summary>
        /// Shared battle state handed to the building and mobile-unit managers. The container below
        /// wraps this same object so that changes can be broadcast.
        /// </summary>
        protected BattleData             battleSharedData;
        protected DC.DataContainer<BattleData> battleSharedDataContainer;
        protected BattleSettingsData battleSettingsData;
        protected LoggingSettingsData loggingSettingsData;
        /// <summary>
        /// Created in ConstructInitialize and handed to DamageMediatorFactory. Update advances it
        /// after the managers.
        /// </summary>
        private  JalvedorBehaviourUpdateGroup projectileUpdater;
        private JalvedorRandom random;

        public BattleController(GameObject pParent, AbstractBattleRecorder pRecorder = null, Grid pOverrideGrid = null)
        {
            random = new JalvedorRandom(RANDOM_BASE_SEED);
            
            ParentObject    = pParent;
            GroundGrid      = pOverrideGrid;

            // A null recorder is replaced by DummyBattleRecorder, so StartBattle and Update call
            // BattleRecorder without null checks.
            if (pRecorder == null) 
            {
                BattleRecorder = new DummyBattleRecorder();                
            }
            else
            {
                BattleRecorder  = pRecorder;
            }
            
            // Without an override, a default 84 by 84 grid at the world origin is built. The kill
            // and destroy handlers derive their centre and radius from this size.
            if (GroundGrid == null) GroundGrid = new Grid(new Point2D(84, 84), new Vector2(0.5f, 0.5f), Vector3.zero);

            StartBattleTimestamp = 0;
        }

        public BattleBuildingManager BuildingManager { get; protected set; }
        public BattleDestroyedBuildingManager DestroyedBuildingManager { get; protected set; }

        public BattleMobileUnitManager MobileUnitManager { get; protected set; }
        public BattleMagicManager MagicManager { get; protected set; }
        public PathFinderScheduler PathFinderScheduler { get; protected set; }
        public Grid GroundGrid { get; protected set; }
        public GameObject ParentObject { get; protected set; }

        public bool IsBattleStarted { get; protected set; }
        public int StartBattleTimestamp { get; private set; }

        public DamageMediatorFactory DamageMediatorFactory { get; private set; }
        public AbstractBattleRecorder BattleRecorder { get; private set; }

        public BattleCallbackTimer CallbackTimer { get; private set; }
        
        public JalvedorRandom Random { get { return random; } }

        public event System.Action<BattleBuildingEntity> WallDestroyed;

        /// <summary>
        /// Must run before StartBattle, Update or Dispose, because it creates everything they use.
        /// The order matters: the projectile updater must exist before DamageMediatorFactory, the
        /// shared BattleData before InitBuildingManager, and BuildingManager before
        /// MobileUnitManager, which is then linked back into BuildingManager.
        /// </summary>
        public void ConstructInitialize()
        {
            projectileUpdater = new JalvedorBehaviourUpdateGroup();
            DamageMediatorFactory = new DamageMediatorFactory(projectileUpdater);
            
            BattlePool.Create(ParentObject);
            JALVEDOR.GameContext.LoadingManager.Create();
            PathFinderScheduler = new PathFinderScheduler(GroundGrid);

            battleSharedData = new BattleData();
            battleSharedDataContainer = JALVEDOR.DC.DataCenter.Instance.CreateData<BattleData>("JALVEDOR.SharedData.BattleData", battleSharedData);
            var dataContainer = JALVEDOR.DC.DataCenter.Instance.GetData<BattleSettingsData>(BattleSettingsData.BATTLE_SETTINGS);
            battleSettingsData = dataContainer.Data;
            var loggingDataContainer = JALVEDOR.DC.DataCenter.Instance.GetData<LoggingSettingsData>(LoggingSettingsData.DEBUG_LOGGING);
            loggingSettingsData = loggingDataContainer.Data;
            // Virtual, and it reads GroundGrid, ParentObject and battleSharedData, so those must
            // already be set.
            InitBuildingManager();

            MobileUnitManager = new BattleMobileUnitManager(BuildingManager, this, battleSharedData, battleSharedDataContainer);
            BuildingManager.MobileUnitManager = MobileUnitManager;

            MagicManager = new BattleMagicManager(this);

            // callback timer
            CallbackTimer = new BattleCallbackTimer();

            // Each listener is removed in Dispose by the same name and handler.
            JALVEDOR.NC.NotificationCenter.Instance.AddListener("JALVEDOR.NC.Manager.BattleSettings.KILL_ATTACKING_HEROS", KillAllAttackingHerosNotificationHandler);
            JALVEDOR.NC.NotificationCenter.Instance.AddListener("JALVEDOR.NC.Manager.BattleSettings.KILL_ATTACKING_SOLDIERS", KillAllAttackingSoldiersNotificationHandler);
            JALVEDOR.NC.NotificationCenter.Instance.AddListener("JALVEDOR.NC.Manager.BattleSettings.KILL_DEFENDING_HEROS", KillAllDefendingHerosNotificationHandler);
            JALVEDOR.NC.NotificationCenter.Instance.AddListener("JALVEDOR.NC.Manager.BattleSettings.KILL_DEFENDING_SOLDIERS", KillAllDefendingSoldiersNotificationHandler);
            JALVEDOR.NC.NotificationCenter.Instance.AddListener("JALVEDOR.NC.Manager.BattleSettings.KILL_DEFENDING_BUILDINGS", DestroyAllBuildingsNotificationHandler);
        }
        
        /// <summary>
        /// Dereferences everything ConstructInitialize created, so that call must have happened
        /// first. DestroyedBuildingManager is the only one checked for null, which lets an
        /// InitBuildingManager override leave it unset.
        /// </summary>
        public virtual void Dispose()
        {
            this.battleSharedData.Reset();
            this.battleSharedData = null;
            this.battleSharedDataContainer = null;

            this.MagicManager.Dispose();
            this.BuildingManager.Dispose();
            this.MobileUnitManager.Dispose();
            if (this.DestroyedBuildingManager != null) this.DestroyedBuildingManager.Dispose();

            GroundGrid.Clear();
            GroundGrid = null;
            BattlePool.Dispose();

            JALVEDOR.NC.NotificationCenter.Instance.RemoveListener("JALVEDOR.NC.Manager.BattleSettings.KILL_ATTACKING_HEROS", KillAllAttackingHerosNotificationHandler);
            JALVEDOR.NC.NotificationCenter.Instance.RemoveListener("JALVEDOR.NC.Manager.BattleSettings.KILL_ATTACKING_SOLDIERS", KillAllAttackingSoldiersNotificationHandler);
            JALVEDOR.NC.NotificationCenter.Instance.RemoveListener("JALVEDOR.NC.Manager.BattleSettings.KILL_DEFENDING_HEROS", KillAllDefendingHerosNotificationHandler);
            JALVEDOR.NC.NotificationCenter.Instance.RemoveListener("JALVEDOR.NC.Manager.BattleSettings.KILL_DEFENDING_SOLDIERS", KillAllDefendingSoldiersNotificationHandler);
            JALVEDOR.NC.NotificationCenter.Instance.RemoveListener("JALVEDOR.NC.Manager.BattleSettings.KILL_DEFENDING_BUILDINGS", DestroyAllBuildingsNotificationHandler);
        }

        protected virtual void InitBuildingManager()
        {
            BuildingManager = new BattleBuildingManager(this.GroundGrid, this.ParentObject, this, this.battleSharedData, this.battleSharedDataContainer);
            DestroyedBuildingManager = new BattleDestroyedBuildingManager(this);
        }

        /// <summary>
        /// Records the start time as an int, which truncates the fraction of BattleUtils.Time.Time.
        /// It then posts one DEFENDER_DEPLOYED notification per defending soldier and per defending
        /// hero, so 3 soldiers and 1 hero give 4 notifications.
        /// </summary>
        public virtual void StartBattle()
        {
            this.IsBattleStarted = true;
            this.StartBattleTimestamp = (int)BattleUtils.Time.Time;
            
            BattleRecorder.RecordStartTime(BattleUtils.Time);
            
            foreach (var kvp in this.BuildingManager.GetAllBuildings())
            {
            }

            BattleSoldierMobileUnit defendingSoldier;
            foreach (var o in MobileUnitManager.GetDefenderSoldiers().GetAllSoldiers())
            {
                defendingSoldier = (BattleSoldierMobileUnit) o;
                JALVEDOR.NC.NotificationCenter.Instance.Notify("JALVEDOR.NC.Context.BattleReplayContext.DEFENDER_DEPLOYED");
            }

            BattleHeroMobileUnit defendingHero;
            foreach (var o in MobileUnitManager.GetDefenderHeroes().GetAllHeros())
            {
                defendingHero = (BattleHeroMobileUnit)o;
                JALVEDOR.NC.NotificationCenter.Instance.Notify("JALVEDOR.NC.Context.BattleReplayContext.DEFENDER_DEPLOYED");
            }
        }

        /// <summary>
        /// Stops every living unit before clearing IsBattleStarted. Unit data is saved only when
        /// mobile-unit logging is on in the settings read during ConstructInitialize.
        /// </summary>
        public virtual void FinishBattle()
        {
            this.MobileUnitManager.StopAllAliveUnits();

            if (loggingSettingsData.ShouldLogMobileUnit)
            {
                this.MobileUnitManager.SaveData();
            }

            IsBattleStarted = false;
        }

        /// <summary>
        /// This setter and the two honor setters only write the shared data and raise the
        /// container's flag. Subscribers hear of the change when Update calls
        /// ExecuteScheduledNotification, so several setter calls in one frame lead to a single
        /// flush.
        /// </summary>
        public void SetUIReferenceToBattleCamera(Camera battleCamera)
        {
            this.battleSharedData.BattleCamera = battleCamera;
            this.battleSharedDataContainer.ScheduledNotificationRequested = true;
        }

        public void SetUIHonorForWinning(int pHonorForWinning)
        {
            this.battleSharedData.HonorForWinning = pHonorForWinning;
            this.battleSharedDataContainer.ScheduledNotificationRequested = true;
        }

        public void SetUIHonorForLosing(int pHonorForLosing)
        {
            this.battleSharedData.HonorForLosing = pHonorForLosing;
            this.battleSharedDataContainer.ScheduledNotificationRequested = true;

        }

        /// <summary>
        /// Time, and acceleration when input exists, are recorded before any simulation step.
        /// Units, buildings, magic and pathfinding update first, then projectiles, then timed
        /// callbacks. The scheduled data notification goes last, so it reflects everything changed
        /// this frame.
        /// </summary>
        public void Update()
        {
            BattleRecorder.RecordTime(BattleUtils.Time);
            if (BattleUtils.Input!=null)
            {
                BattleRecorder.RecordAcceleration(BattleUtils.Input.Acceleration);
            }
            
            MobileUnitManager.Update();
            BuildingManager.Update();
            MagicManager.Update(BattleUtils.Time);
            PathFinderScheduler.Update();
            

            projectileUpdater.Update(BattleUtils.Time);
            CallbackTimer.Update();
            battleSharedDataContainer.ExecuteScheduledNotification();
           
        }
        /// <summary>
        /// Raises WallDestroyed; with no subscribers it does nothing.
        /// </summary>
        public void WallWasDestoyed(BattleBuildingEntity destoyedWall)
        {
            if (WallDestroyed != null)
                WallDestroyed(destoyedWall);
        }
        /// <summary>
        /// Searches around the grid centre with a radius equal to the grid's area. For the default
        /// 84 by 84 grid, the centre is (42, 42) and the radius is 7056. The list is filled
        /// immediately, and KillUnits then works through that fixed list on the
        /// MonoBehaviourUtility coroutine host. The other three unit handlers differ only in the
        /// group they query.
        /// </summary>
        private void KillAllDefendingSoldiersNotificationHandler()
        {
            var soldiers = new AStarList<AbstractBattleMobileUnit>();
            soldiers.Reserve(256);
            MobileUnitManager.GetDefendingSoldiersInRange(new Point2D(GroundGrid.Size.x >> 1, GroundGrid.Size.y >> 1), GroundGrid.Size.x * GroundGrid.Size.y, soldiers);
            MonoBehaviourUtility.Instance.StartCoroutine(KillUnits(soldiers));
        }

        private void KillAllAttackingSoldiersNotificationHandler()
        {
            var soldiers = new AStarList<AbstractBattleMobileUnit>();
            soldiers.Reserve(256);
            MobileUnitManager.GetAttackingSoldiersInRange(new Point2D(GroundGrid.Size.x >> 1, GroundGrid.Size.y >> 1), GroundGrid.Size.x * GroundGrid.Size.y, soldiers);
            MonoBehaviourUtility.Instance.StartCoroutine(KillUnits(soldiers));
        }

        private void KillAllDefendingHerosNotificationHandler()
        {
            var heros = new AStarList<AbstractBattleMobileUnit>();
            heros.Reserve(256);
            MobileUnitManager.GetDefendingHerosInRange(new Point2D(GroundGrid.Size.x >> 1, GroundGrid.Size.y >> 1), GroundGrid.Size.x * GroundGrid.Size.y, heros);
            MonoBehaviourUtility.Instance.StartCoroutine(KillUnits(heros));
        }

        private void KillAllAttackingHerosNotificationHandler()
        {
            var heros = new AStarList<AbstractBattleMobileUnit>();
            heros.Reserve(256);
            MobileUnitManager.GetAttackingHerosInRange(new Point2D(GroundGrid.Size.x >> 1, GroundGrid.Size.y >> 1), GroundGrid.Size.x * GroundGrid.Size.y, heros);
            MonoBehaviourUtility.Instance.StartCoroutine(KillUnits(heros));
        }

        /// <summary>
        /// Deals 1,000,000 ranged damage to one unit per frame, so 50 units take 50 frames. Units
        /// that appear after the list was built are not touched.
        /// </summary>
        private IEnumerator KillUnits(IList<AbstractBattleMobileUnit> pUnitList)
        {
            for (int i = 0; i < pUnitList.Count; ++i)
            {
                var mobileUnit = pUnitList[i];
                var humongousDamageAmount = 1000000.0f;
                var damage = new Damage(humongousDamageAmount, DamageSourceCategory.DefenseBuilding, AttackType.Ranged, DamageType.None, null);
                mobileUnit.ReceiveDamage(damage);
                yield return null;
            }
        }

        /// <summary>
        /// Uses the same centre and radius as the unit handlers, but on defender buildings.
        /// DestroyBuildings then hits one building per frame with destructive damage.
        /// </summary>
        private void DestroyAllBuildingsNotificationHandler()
        {
            var destroyableBuildings = new AStarList<BattleBuildingEntity>();
            destroyableBuildings.Reserve(256);
            BuildingManager.GetDefenderBuildingsInRange(new Point2D(GroundGrid.Size.x >> 1, GroundGrid.Size.y >> 1), GroundGrid.Size.x * GroundGrid.Size.y, destroyableBuildings);
            MonoBehaviourUtility.Instance.StartCoroutine(DestroyBuildings(destroyableBuildings));
        }

        private System.Collections.IEnumerator DestroyBuildings(IList<BattleBuildingEntity> pBuildingList)
        {
            for (int i = 0; i < pBuildingList.Count; ++i)
            {
                var building = pBuildingList[i];
                var humongousDamageAmount = 1000000.0f;
                var damage = new Damage(humongousDamageAmount, DamageSourceCategory.DefenseBuilding, AttackType.Destructive, DamageType.None, null);
                building.ReceiveDamage(damage);
                yield return null;
            }
        }
    }
}
