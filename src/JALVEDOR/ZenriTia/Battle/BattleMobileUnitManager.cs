/*
 * Manages every mobile unit in a battle: soldiers and heroes on the attacking and defending sides,
 * each kept in its own container. Spawn requests go through BattleMobileUnitSpawner, which answers
 * through a callback. That callback adds the unit to its container, hooks its kill and hit events,
 * starts it, and publishes its health and transform into the UI-shared BattleData. Kill handlers
 * raise the public events, tally losses, remove the shared data and place tombstones. They also
 * count down the living attacking army and raise AllAttackingArmyKilled when it runs out.
 * Construct the manager first, call Update once per frame, and call Dispose at the end, which also
 * unsubscribes from the HERO_REVIVED broadcast.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using JALVEDOR.GameContext;
using JALVEDOR.ZenriTia.Buildings;
using JALVEDOR.ZenriTia.FightClub;
using JALVEDOR.ZenriTia.Data;
using JALVEDOR.ZenriTia.SharedData;
using JALVEDOR.DC;
using JALVEDOR.NC;
using JALVEDOR.NavGrid;
using UnityEngine;
using Object = UnityEngine.Object;

namespace JALVEDOR.ZenriTia.Battle
{
	public class BattleMobileUnitManager
	{
		/// <summary>
		/// The army camp argument receives the killed soldier's ArmyCampBaseId.
		/// </summary>
		public delegate void SoldierEventCallback(int pSoldierId, int pSoldierLevel, int pArmyCampId);
		/// <summary>
		/// pBaseId receives 0 for killed defending heroes, and -1 for killed attacking heroes and
		/// for every spawn.
		/// </summary>
		public delegate void HeroEventCallback(int pServerIndexId, int pHeroId, int pHeroLevel, int pSkillLevel, int pBaseId);

		#region Events
		public event SoldierEventCallback DefendingSoldierKilled;
		public event SoldierEventCallback AttackingSoldierKilled;
		public event HeroEventCallback DefendingHeroKilled;
		public event HeroEventCallback AttackingHeroKilled;
		/// <summary>
		/// Raised for attacker heroes and for fight club heroes of either team, but not from
		/// AddDefenderHero.
		/// </summary>
		public event HeroEventCallback HeroSpawned;
		/// <summary>
		/// Carries the attacker taken from the Damage, not the entity that was hit.
		/// </summary>
		public event Action<IAttackerEntity> EntityWasHit;
		/// <summary>
		/// Raised on each finished attacker death that leaves the counter at zero or below, so
		/// later deaths can raise it again.
		/// </summary>
		public event Action AllAttackingArmyKilled;
		#endregion

		#region BroadCast Message Handling
		/// <summary>
		/// Adds one back to the attacking army counter only when the revived server index belongs
		/// to an attacker hero, so that hero's next finished death can decrement again. Revived
		/// defender heroes are ignored.
		/// </summary>
		private void HeroRevivedHandler(int pServerIndexId)
		{
			AbstractBattleMobileUnit heroUnit = attackerHeroes.GetHeroByServerIndex(pServerIndexId);
			if (heroUnit != null)
			{
				attackingArmyCounter++;
			}
		}
		#endregion

		#region Getters & Setters
		public BattleMobileUnitSpawner UnitSpawner
		{
			get
			{
				return unitSpawner;
			}
		}

		public BattleBuildingManager BuildingManager { get; private set; }
		public BattleController BattleController { get; private set; }

		/// <summary>
		/// Keyed by hero type id and incremented in OnHeroSpawned, so fight club defender heroes
		/// are counted here too.
		/// </summary>
		public Dictionary<int, int> AttackingHeroesUsed { get; private set; }
		/// <summary>
		/// One HeroLoss (type id and level) is added per death, so a hero that dies twice appears
		/// twice.
		/// </summary>
		public List<HeroLoss> DefendingHeroLosses { get; private set; }
		public List<HeroLoss> AttackingHeroLosses { get; private set; }
		/// <summary>
		/// Keyed by soldier type id, with the value incremented once per kill.
		/// </summary>
		public Dictionary<int, int> DefendingSoldierLosses { get; private set; }
		public Dictionary<int, int> AttackingSoldierLosses { get; private set; }
		#endregion

		#region Constructors
		/// <summary>
		/// pBuildingManager must be non-null, because the spawner is built from its Grid and
		/// ParentObject. Both tombstone managers are parented under the controller's ParentObject.
		/// The HERO_REVIVED subscription keeps this manager referenced by the NotificationCenter
		/// singleton until Dispose removes it.
		/// </summary>
		public BattleMobileUnitManager(BattleBuildingManager pBuildingManager, BattleController pController, BattleData battleData, DataContainer<BattleData> dataContainer)
		{
			defenderSoldiers = new BattleSoldierContainer();
			attackerSoldiers = new BattleSoldierContainer();

			defenderHeroes = new BattleHeroContainer();
			attackerHeroes = new BattleHeroContainer();

			AttackingHeroesUsed = new Dictionary<int, int>();
			DefendingHeroLosses = new List<HeroLoss>();
			AttackingHeroLosses = new List<HeroLoss>();
			DefendingSoldierLosses = new Dictionary<int, int>();
			AttackingSoldierLosses = new Dictionary<int, int>();

			BuildingManager = pBuildingManager;
			BattleController = pController;

			this.battleSharedData = battleData;
			this.battleSharedDataContainer = dataContainer;

			unitSpawner = new BattleMobileUnitSpawner(BattleController, BuildingManager.Grid ,BuildingManager.ParentObject);

			// Pre-sized for 200 entries. It keeps units removed from the containers so that
			// DisposeAllUnits and SaveData still reach them.
			deactivatedMobileUnits = new List<AbstractBattleMobileUnit>(200);

			// initialize last destroyed counter info
			attackingArmyCounter = 0;

			// load tombstone managers
			LoadTombstoneManager(
				"Prefabs/Graphics/AttackerTombstoneManager",
				BattleController.ParentObject.transform,
				out AttackerTombstoneManagerGameObject,
				out AttackerTombstoneManager);

			// Mirrors the attacker load, using the defender prefab path.
			LoadTombstoneManager(
				"Prefabs/Graphics/DefenderTombstoneManager",
				BattleController.ParentObject.transform,
				out DefenderTombstoneManagerGameObject,
				out DefenderTombstoneManager);

			NotificationCenter.Instance.AddListener <int>("HERO_REVIVED", HeroRevivedHandler);
		}

		/// <summary>
		/// Always yields a GameObject with an initialised TombstoneManager. A missing prefab is
		/// replaced by an empty named GameObject, and a missing component is added before Init
		/// runs.
		/// </summary>
		private static void LoadTombstoneManager(
			string pPrefabResourcePath,
			Transform pSceneParent,
			out GameObject pLoadedGameObject,
			out TombstoneManager pLoadedTombstoneManager)
		{
			var prefab = Resources.Load<GameObject>(pPrefabResourcePath);
			pLoadedGameObject = prefab != null
				? (GameObject) Object.Instantiate(prefab)
				: new GameObject("Placeholder TombstoneManager for missing " + pPrefabResourcePath);
			// Parenting puts the manager inside the battle's scene hierarchy, so it sits with the
			// rest of the battle objects.
			pLoadedGameObject.transform.parent = pSceneParent;

			pLoadedTombstoneManager = pLoadedGameObject.GetComponent<TombstoneManager>()
				?? pLoadedGameObject.AddComponent<TombstoneManager>();
			pLoadedTombstoneManager.Init();
		}

		/// <summary>
		/// Object.Destroy removes the objects at the end of the frame. After this runs, Update and
		/// the Clear*Tombstones methods would dereference null managers, so none of them may be
		/// called after Dispose.
		/// </summary>
		private void DisposeTombstoneManagers()
		{
			AttackerTombstoneManager = null;
			DefenderTombstoneManager = null;
			Object.Destroy(AttackerTombstoneManagerGameObject);
			Object.Destroy(DefenderTombstoneManagerGameObject);
			AttackerTombstoneManagerGameObject = null;
			DefenderTombstoneManagerGameObject = null;
		}

		public void ClearAttackerTombstones()
		{
			AttackerTombstoneManager.Cleanup();
		}

		public void ClearDefenderTombstones()
		{
			DefenderTombstoneManager.Cleanup();
		}

		/// <summary>
		/// Order matters here. Alive units are stopped before any unit is disposed, units are
		/// disposed before their containers, and only then are tombstones destroyed. Nulling the
		/// events drops every external subscriber.
		/// </summary>
		public void Dispose()
		{
			StopAllAliveUnits();
			DisposeAllUnits();
			defenderSoldiers.Dispose();
			attackerSoldiers.Dispose();
			defenderHeroes.Dispose();
			attackerHeroes.Dispose();
			DisposeTombstoneManagers();
			unitSpawner = null;

			DefendingSoldierKilled = null;
			AttackingSoldierKilled = null;
			DefendingHeroKilled = null;
			AttackingHeroKilled = null;
			HeroSpawned = null;
			EntityWasHit = null;
			AllAttackingArmyKilled = null;

			NotificationCenter.Instance.RemoveListener<int>("HERO_REVIVED", HeroRevivedHandler);
		}
		#endregion

		#region Unit Management (Add/Update/Get)
		public BattleSoldierContainer GetDefenderSoldiers()
		{
			return defenderSoldiers;
		}

		public BattleSoldierContainer GetAttackerSoldiers()
		{
			return attackerSoldiers;
		}

		public BattleHeroContainer GetDefenderHeroes()
		{
			return defenderHeroes;
		}

		public BattleHeroContainer GetAttackerHeroes()
		{
			return attackerHeroes;
		}

		/// <summary>
		/// Returns without spawning or recording when pArmyCampId is not a registered army camp
		/// entity. The ordering index is reserved before the asynchronous spawn, so slot order
		/// follows call order rather than load order. For example, calls A then B get indices 0 and
		/// 1 even if B finishes loading first.
		/// </summary>
		public void AddDefenderSoldier(int pSoldierId, int pArmyCampId, int pLevel, bool pIsPlayer, Action<BattleSoldierDefenderMobileUnit> pOnUnitSpawnedCallback = null)
		{
			BattleArmyCampBuildingEntity armyCampEntity = BuildingManager.GetRegisteredBuildingEntity(pArmyCampId) as BattleArmyCampBuildingEntity;
			if (armyCampEntity == null)
			{
				return;
			}

			var soldierIndex = soldierOrderingCounter++;

			// Counted as a pending soldier asset until the spawn callback removes it again.
			LoadingManager.Instance.AddAssetToLoading(LoadingAssetType.Soldier);

			unitSpawner.SpawnDefenderSoldier(
				pSoldierId,
				pLevel,
				pIsPlayer,
				armyCampEntity,
				(BattleSoldierDefenderMobileUnit unitEntity) =>
				{
					defenderSoldiers.AddSoldier(unitEntity, soldierIndex);
					armyCampEntity.AddDefender(unitEntity);
					unitEntity.MobileUnitKilled += SoldierKilledEventHandler;
					unitEntity.EntityWasHitEvent += EntityHitEventHandler;
					// Handlers are attached before StartUnit, so kills and hits raised once the
					// unit runs reach this manager.
					unitEntity.StartUnit();						

					var sharedSoldierData = new SoldierSharedBattleData(
					unitEntity.SoldierData.Id,
					unitEntity.CurrentHealth, 
					unitEntity.MaxHealth,
					unitEntity.SceneObject.transform,
					false,
					pIsPlayer);

					// Keyed by UniqueUnitId, and the indexer overwrites any existing entry.
					// Setting the flag asks the container to notify its UI listeners.
					battleSharedData.SoldierData[unitEntity.UniqueUnitId] = sharedSoldierData;
					battleSharedDataContainer.ScheduledNotificationRequested = true;

					LoadingManager.Instance.RemoveAssetFromLoading(LoadingAssetType.Soldier);

					if (pOnUnitSpawnedCallback != null)
					{
						pOnUnitSpawnedCallback(unitEntity);
					}
				});


			// The recording is made as soon as the spawn is requested, before the callback has
			// run.
			BattleController.BattleRecorder.RecordDefendingSoldier(pSoldierId, pArmyCampId, pLevel);						
		}

		/// <summary>
		/// Attacker soldiers get no ordering slot (index -1) and are not tracked by LoadingManager.
		/// Each spawn adds one to the attacking army counter.
		/// </summary>
		public void AddAttackerSoldier(Point2D pPosition, int pSoldierId, int pLevel, int pArmyCampBaseId, bool pIsPlayer, Action<BattleSoldierAttackerMobileUnit> pOnUnitSpawnedCallback = null)
		{
			unitSpawner.SpawnAttackerSoldier(
				pPosition,
				pSoldierId,
				pLevel,
				pArmyCampBaseId,
				pIsPlayer,
				(BattleSoldierAttackerMobileUnit unitEntity) =>
				{							
					attackerSoldiers.AddSoldier(unitEntity, -1);
					IncreaseAttackingArmyCounter(unitEntity);
					unitEntity.MobileUnitKilled += SoldierKilledEventHandler;
					unitEntity.EntityWasHitEvent += EntityHitEventHandler;
					unitEntity.StartUnit();

					SoldierSharedBattleData sharedSoldierData = new SoldierSharedBattleData(
					unitEntity.SoldierData.Id,
					unitEntity.CurrentHealth, 
					unitEntity.MaxHealth, 
					unitEntity.SceneObject.transform, 
					true,
					pIsPlayer);

					battleSharedData.SoldierData[unitEntity.UniqueUnitId] = sharedSoldierData;
					battleSharedDataContainer.ScheduledNotificationRequested = true;

					if (pOnUnitSpawnedCallback != null)
					{
						pOnUnitSpawnedCallback(unitEntity);
					}
				});

			BattleController.BattleRecorder.RecordDeployedAttackingSoldier(pPosition, pSoldierId, pLevel);
		}

		/// <summary>
		/// Besides registering the hero, this raises HeroSpawned with base id -1 and counts the
		/// hero type in AttackingHeroesUsed.
		/// </summary>
		public void AddAttackerHero(Point2D pPosition, int pHeroId, int pServerIndexId, int pLevel, 
			int pSkillLevel, int pTalentId, bool pIsPlayer, Action<BattleHeroAttackerMobileUnit> pOnUnitSpawnedCallback = null)
		{
			unitSpawner.SpawnAttackerHero(
				pPosition,
				pHeroId,
				pServerIndexId,
				pLevel,
				pSkillLevel,
				pTalentId,
				pIsPlayer,
				(BattleHeroAttackerMobileUnit AttackerHero) =>
				{							
					attackerHeroes.AddHero(AttackerHero, -1);
					IncreaseAttackingArmyCounter(AttackerHero);
					AttackerHero.MobileUnitKilled += HeroKilledEventHandler;
					AttackerHero.EntityWasHitEvent += EntityHitEventHandler;
					AttackerHero.StartUnit();
					OnHeroSpawned(AttackerHero.HeroServerIndexId, AttackerHero.HeroTypeId, AttackerHero.Level, AttackerHero.SkillLevel, -1);

					HeroSharedBattleData sharedHeroData = new HeroSharedBattleData(
						AttackerHero.CurrentHealth, 
						AttackerHero.MaxHealth, 
						AttackerHero.Energy,
						AttackerHero.MaxEnergy,
						AttackerHero.SceneObject.transform,
						true,
						pLevel,
						AttackerHero.TalentId,
						pHeroId,
						pServerIndexId,
						pIsPlayer);

					battleSharedData.HeroData[AttackerHero.UniqueUnitId] = sharedHeroData;
					battleSharedDataContainer.ScheduledNotificationRequested = true;

					if (pOnUnitSpawnedCallback != null)
					{
						pOnUnitSpawnedCallback(AttackerHero);
					}
				});

			BattleController.BattleRecorder.RecordDeployedAttackingHero(pPosition, pHeroId, pServerIndexId, pLevel, pSkillLevel, pTalentId);
		}

		/// <summary>
		/// pTeam chooses the container, and only attackers count toward the attacking army.
		/// pOnUnitSpawnedCallback is invoked without a null check, so callers must pass one.
		/// Nothing is written to the BattleRecorder.
		/// </summary>
		public void AddFightClubHero(Point2D pPosition, int pHeroId, int pServerIndexId, int pLevel,
			int pSkillLevel, int pTalentId, BattleBuildingEntity pTargetBuilding, FightClubConsts.Team pTeam, bool pIsDefenseSetup, bool pIsPlayer, Action<FightClubMobileUnit> pOnUnitSpawnedCallback)
		{
			int heroIndex = -1;
			// For example, Defender with pIsDefenseSetup false reserves the next
			// heroOrderingCounter slot. Attacker, or a defense setup, uses -1 and leaves the
			// counter untouched.
			bool isIndexingNeeded = pTeam == FightClubConsts.Team.Defender && !pIsDefenseSetup;
			if (isIndexingNeeded)
			{
				heroIndex = heroOrderingCounter++;
			}

			LoadingManager.Instance.AddAssetToLoading(LoadingAssetType.Hero);

			unitSpawner.SpawnFightClubHero(
				pPosition,
				pHeroId,
				pServerIndexId,
				pLevel,
				pSkillLevel,
				pTalentId,
				pIsPlayer,
				pTargetBuilding,
				pTeam,
				(FightClubMobileUnit heroUnit) =>
				{
					if (pTeam == FightClubConsts.Team.Attacker)
					{
						attackerHeroes.AddHero(heroUnit, -1);
						IncreaseAttackingArmyCounter(heroUnit);
					}
					else
					{
						if (isIndexingNeeded)
						{
							// Fills the slot reserved before spawning, keeping the call order
							// among defender heroes.
							defenderHeroes.ReplaceHeroAtIndex(heroUnit, heroIndex);
						}
						else
						{
							defenderHeroes.AddHero(heroUnit, -1);
						}
					}
					heroUnit.MobileUnitKilled += HeroKilledEventHandler;
					heroUnit.EntityWasHitEvent += EntityHitEventHandler;
					OnHeroSpawned(heroUnit.HeroServerIndexId, heroUnit.HeroTypeId, heroUnit.Level, heroUnit.SkillLevel, -1);

					HeroSharedBattleData sharedHeroData = new HeroSharedBattleData(
						heroUnit.CurrentHealth,
						heroUnit.MaxHealth,
						heroUnit.Energy,
						heroUnit.MaxEnergy,
						heroUnit.SceneObject.transform,
						pTeam == FightClubConsts.Team.Attacker,
						pLevel,
						heroUnit.TalentId,
						pHeroId,
						pServerIndexId,
						pIsPlayer);

					battleSharedData.HeroData[heroUnit.UniqueUnitId] = sharedHeroData;
					battleSharedDataContainer.ScheduledNotificationRequested = true;

					LoadingManager.Instance.RemoveAssetFromLoading(LoadingAssetType.Hero);

					pOnUnitSpawnedCallback(heroUnit);
				});
		}

		/// <summary>
		/// Draws from the same heroOrderingCounter as fight club defenders, so both share one slot
		/// sequence in defenderHeroes.
		/// </summary>
		public void AddDefenderHero(int pHeroBaseBuildingIndexId, int pHeroId, int pServerIndexId, int pLevel, 
			int pSkillLevel, int pTalentId, bool pIsPlayer, Action<BattleHeroDefenderMobileUnit> pOnUnitSpawnedCallback = null)
		{
			BattleHeroBaseBuildingEntity heroBaseEntity = BuildingManager.GetRegisteredBuildingEntity(pHeroBaseBuildingIndexId) as BattleHeroBaseBuildingEntity;

			int heroIndex = heroOrderingCounter++;

			LoadingManager.Instance.AddAssetToLoading(LoadingAssetType.Hero);

			unitSpawner.SpawnDefenderHero(
				pHeroId,
				pServerIndexId,
				pLevel,
				pSkillLevel,
				pTalentId,
				pIsPlayer,
				heroBaseEntity,
				(BattleHeroDefenderMobileUnit DefenderHero) =>
				{						
					defenderHeroes.ReplaceHeroAtIndex(DefenderHero, heroIndex);
					// Registers the hero with its hero base building, just as defender soldiers
					// join their army camp.
					heroBaseEntity.AddDefender(DefenderHero);
					DefenderHero.MobileUnitKilled += HeroKilledEventHandler;
					DefenderHero.EntityWasHitEvent += EntityHitEventHandler;
					DefenderHero.StartUnit();

					HeroSharedBattleData sharedHeroData = new HeroSharedBattleData(
						DefenderHero.CurrentHealth, 
						DefenderHero.MaxHealth, 
						DefenderHero.Energy,
						DefenderHero.MaxEnergy,
						DefenderHero.SceneObject.transform,
						false,
						pLevel,
						DefenderHero.TalentId,
						pHeroId,
						pServerIndexId,
						pIsPlayer);

					battleSharedData.HeroData[DefenderHero.UniqueUnitId] = sharedHeroData;
					battleSharedDataContainer.ScheduledNotificationRequested = true;

					LoadingManager.Instance.RemoveAssetFromLoading(LoadingAssetType.Hero);

					if (pOnUnitSpawnedCallback != null)
					{
						pOnUnitSpawnedCallback(DefenderHero);
					}
				});

			BattleController.BattleRecorder.RecordDefendingHero(pHeroBaseBuildingIndexId, pHeroId, pServerIndexId, pLevel, pSkillLevel, pTalentId);
		}
		#endregion
		#region Private Methods
		/// <summary>
		/// Decrements only for units whose IsFinished is true; unfinished deaths leave the count as
		/// it is. For example, with two attackers spawned, two finished deaths take the counter
		/// 2→1→0, and the event fires on the second.
		/// </summary>
		private void UpdateAttackingArmyCounter(AbstractBattleMobileUnit pUnit)
		{
			// if the killed unit was an attacking soldier/hero
			// and we finished this unit, decrease the attacking army counter
			if (pUnit.IsFinished)
			{
				attackingArmyCounter--;

				if (attackingArmyCounter <= 0 
				    && AllAttackingArmyKilled != null)
				{
					AllAttackingArmyKilled();
				}
			}
		}

		/// <summary>
		/// The unit argument is not read; each call adds exactly one.
		/// </summary>
		private void IncreaseAttackingArmyCounter(AbstractBattleMobileUnit pUnit)
		{
			attackingArmyCounter++;
		}
		#endregion

		#region Update Loop
		/// <summary>
		/// Ticks attacker soldiers, defender soldiers, attacker heroes and defender heroes in that
		/// order, then both tombstone managers. Each index loop re-reads Count on every pass.
		/// </summary>
		public void Update()
		{
			IList<AbstractBattleMobileUnit> activeMobileUnitCollection = attackerSoldiers.GetAllSoldiers();

			for (int i = 0; i < activeMobileUnitCollection.Count; i++)
			{
				activeMobileUnitCollection[i].Update();
			}

			activeMobileUnitCollection = defenderSoldiers.GetAllSoldiers();
			for (int i = 0; i < activeMobileUnitCollection.Count; i++)
			{
				activeMobileUnitCollection[i].Update();
			}

			activeMobileUnitCollection = attackerHeroes.GetAllHeros();
			for (int i = 0; i < activeMobileUnitCollection.Count; i++)
			{
				activeMobileUnitCollection[i].Update();
			}

			activeMobileUnitCollection = defenderHeroes.GetAllHeros();
			for (int i = 0; i < activeMobileUnitCollection.Count; i++)
			{
				activeMobileUnitCollection[i].Update();
			}

			AttackerTombstoneManager.UpdateTombstones();
			DefenderTombstoneManager.UpdateTombstones();
		}
		#endregion
		#region Soldier Handling (Add/Update/Get)
		/// <summary>
		/// The unit is appended to deactivatedMobileUnits before it leaves its container, so later
		/// disposal and saving still cover it. A unit that is neither soldier nor hero is only
		/// appended.
		/// </summary>
		public void DeactivateUnit(AbstractBattleMobileUnit pUnit)
		{
			deactivatedMobileUnits.Add(pUnit);

			BattleSoldierMobileUnit soldierEntity = pUnit as BattleSoldierMobileUnit;

			if (soldierEntity != null)
			{
				DeactivateSoldier(soldierEntity);
			}
			else
			{
				BattleHeroMobileUnit heroEntity = pUnit as BattleHeroMobileUnit;
				if (heroEntity != null)
				{
					DeactivateHero(heroEntity);
				}
			}
		}

		/// <summary>
		/// Picks the defender or attacker container from IsDefender.
		/// </summary>
		private void DeactivateSoldier(BattleSoldierMobileUnit pSoldier)
		{
			bool isDeactivated = false;

			if (pSoldier.IsDefender)
			{
				isDeactivated = defenderSoldiers.RemoveSoldier(pSoldier);
			}
			else
			{   
				isDeactivated = attackerSoldiers.RemoveSoldier(pSoldier);
			}
		}

		/// <summary>
		/// Same side selection as DeactivateSoldier, applied to the hero containers.
		/// </summary>
		private void DeactivateHero(BattleHeroMobileUnit pHero)
		{
			bool isDeactivated = false;
			if (pHero.IsDefender)
			{
				isDeactivated = defenderHeroes.RemoveHero(pHero);
			}
			else
			{
				isDeactivated = attackerHeroes.RemoveHero(pHero);
			}
		}
		#endregion

		#region Getters
		/// <summary>
		/// Get the closest alive defending soldier to a point.
		/// Use pMoveType Ground and Air for exclusion, Any for all units.
		/// </summary>
		public AbstractBattleMobileUnit GetClosestDefenderSoldier(Point2D pPoint, UnitType pMoveType, out float pDistanceSquared)
		{
			ICollection<AbstractBattleMobileUnit> mobileUnitCollection = defenderSoldiers.GetAllSoldiers();

			AbstractBattleMobileUnit closestMobileUnit = GetClosestUnit(pPoint, pMoveType, out pDistanceSquared, mobileUnitCollection);

			return closestMobileUnit;
		}

		/// <summary>
		/// Get the closest alive attacking soldier to a point.
		/// Use pMoveType Ground and Air for exclusion, Any for all units.
		/// </summary>
		public AbstractBattleMobileUnit GetClosestAttackerSoldier(Point2D pPoint, UnitType pMoveType, out float pDistanceSquared)
		{
			ICollection<AbstractBattleMobileUnit> mobileUnitCollection = attackerSoldiers.GetAllSoldiers();

			AbstractBattleMobileUnit closestMobileUnit = GetClosestUnit(pPoint, pMoveType, out pDistanceSquared, mobileUnitCollection);

			return closestMobileUnit;
		}

		/// <summary>
		/// Get the closest alive hero of all attacking heros.
		/// Use pMoveType Ground and Air for exclusion, Any for all units.
		/// </summary>
		public AbstractBattleMobileUnit GetClosestAttackerHero(Point2D pPoint, UnitType pMoveType, out float pDistanceSquared)
		{
			ICollection<AbstractBattleMobileUnit> mobileUnitCollection = attackerHeroes.GetAllHeros();

			AbstractBattleMobileUnit closestMobileUnit = GetClosestUnit(pPoint, pMoveType, out pDistanceSquared, mobileUnitCollection);

			return closestMobileUnit;
		}

		/// <summary>
		/// Get the closest alive hero of all defending heros.
		/// Use pMoveType Ground and Air for exclusion, Any for all units.
		/// </summary>
		public AbstractBattleMobileUnit GetClosestDefenderHero(Point2D pPoint, UnitType pMoveType, out float pDistanceSquared)
		{
			ICollection<AbstractBattleMobileUnit> mobileUnitCollection = defenderHeroes.GetAllHeros();

			AbstractBattleMobileUnit closestMobileUnit = GetClosestUnit(pPoint, pMoveType, out pDistanceSquared, mobileUnitCollection);

			return closestMobileUnit;
		}

		/// <summary>
		/// Gets the closest alive unit in a units collection.
		/// Use pMoveType Ground and Air for exclusion, Any for all units.
		/// </summary>
		private AbstractBattleMobileUnit GetClosestUnit(Point2D pPoint, UnitType pMoveType, out float pDistanceSquared, ICollection<AbstractBattleMobileUnit> pUnitCollection)
		{
			AbstractBattleMobileUnit closestMobileUnit = null;
			pDistanceSquared = float.MaxValue;

			foreach (AbstractBattleMobileUnit soldierMobileUnit in pUnitCollection)
			{
				if (soldierMobileUnit.IsAlive)
				{
					if (soldierMobileUnit.MoveType == pMoveType || pMoveType == UnitType.Any)
					{
						float distance = (soldierMobileUnit.CurrentPosition - pPoint).MagnitudeSquared;

						if (distance < pDistanceSquared)
						{
							pDistanceSquared = distance;
							closestMobileUnit = soldierMobileUnit;
						}
					}
				}
			}

			return closestMobileUnit;
		}

		public void GetAttackersOnRange(Point2D pPoint, float pRange, ICollection<AbstractBattleMobileUnit> pResult)
		{
			GetAttackersOnRange(pPoint, 0, pRange, pResult);
		}

		public void GetDefendersOnRange(Point2D pPoint, float pRange, ICollection<AbstractBattleMobileUnit> pResult)
		{
			GetDefendersOnRange(pPoint, 0, pRange, pResult);
		}

		/// <summary>
		/// Appends to pResult without clearing it. Attackers are added heroes first; the defender
		/// overload adds soldiers first.
		/// </summary>
		public void GetAttackersOnRange(Point2D pPoint, float pMinRange, float pMaxRange, ICollection<AbstractBattleMobileUnit> pResult)
		{
			GetUnitsOnRangeBruteForce(pPoint, pMinRange, pMaxRange, attackerHeroes.GetAllHeros(), pResult);
			GetUnitsOnRangeBruteForce(pPoint, pMinRange, pMaxRange, attackerSoldiers.GetAllSoldiers(), pResult);
		}

		public void GetDefendersOnRange(Point2D pPoint, float pMinRange, float pMaxRange, ICollection<AbstractBattleMobileUnit> pResult)
		{
			GetUnitsOnRangeBruteForce(pPoint, pMinRange, pMaxRange, defenderSoldiers.GetAllSoldiers(), pResult);
			GetUnitsOnRangeBruteForce(pPoint, pMinRange, pMaxRange, defenderHeroes.GetAllHeros(), pResult);
		}

		/// <summary>
		/// Unlike the range queries, this does not filter by IsAlive. It appends every unit still
		/// held in the containers.
		/// </summary>
		public void GetAllAttackers(ICollection<IAttackableEntity> pResult)
		{
			foreach (AbstractBattleMobileUnit unit in attackerHeroes.GetAllHeros())
			{
				IAttackableEntity attackable = unit;
				pResult.Add(attackable);
			}

			foreach (AbstractBattleMobileUnit mobileUnit in attackerSoldiers.GetAllSoldiers())
			{
				pResult.Add(mobileUnit);
			}
		}

		/// <summary>
		/// Appends defender heroes, then defender soldiers, with no alive filter.
		/// </summary>
		public void GetAllDefenders(ICollection<IAttackableEntity> pResult)
		{
			foreach (AbstractBattleMobileUnit unit in defenderHeroes.GetAllHeros())
			{
				pResult.Add(unit);
			}

			foreach (AbstractBattleMobileUnit mobileUnit in defenderSoldiers.GetAllSoldiers())
			{
				pResult.Add(mobileUnit);
			}
		}

		public void GetDefendingSoldiersInRange(Point2D pPoint, float pRange, ICollection<AbstractBattleMobileUnit> pResult)
		{
			GetUnitsOnRangeBruteForce(pPoint, 0, pRange, defenderSoldiers.GetAllSoldiers(), pResult);
		}

		public void GetDefendingHerosInRange(Point2D pPoint, float pRange, ICollection<AbstractBattleMobileUnit> pResult)
		{
			GetUnitsOnRangeBruteForce(pPoint, 0, pRange, defenderHeroes.GetAllHeros(), pResult);
		}

		public void GetAttackingSoldiersInRange(Point2D pPoint, float pRange, ICollection<AbstractBattleMobileUnit> pResult)
		{
			GetUnitsOnRangeBruteForce(pPoint, 0, pRange, attackerSoldiers.GetAllSoldiers(), pResult);
		}

		public void GetAttackingHerosInRange(Point2D pPoint, float pRange, ICollection<AbstractBattleMobileUnit> pResult)
		{
			GetUnitsOnRangeBruteForce(pPoint, 0, pRange, attackerHeroes.GetAllHeros(), pResult);
		}

		/// <summary>
		/// Compares squared distances so no square root is needed. The ring includes the minimum
		/// and excludes the maximum. For example, with min 1 and max 3, a squared distance of 1 is
		/// added and 9 is not.
		/// </summary>
		private void GetUnitsOnRangeBruteForce(
			Point2D pPoint,
			float pMinRange,
			float pMaxRange, 
			ICollection<AbstractBattleMobileUnit> pUnits,
			ICollection<AbstractBattleMobileUnit> pResult)
		{
			float maxRangeSquared = pMaxRange * pMaxRange;
			float minRangeSquared = pMinRange * pMinRange;

			foreach(AbstractBattleMobileUnit mobileUnit in pUnits)
			{
				if (mobileUnit.IsAlive)
				{
					Point2D diff = mobileUnit.CurrentPosition - pPoint;
					float unitMagnitude = diff.MagnitudeSquared;
					if (unitMagnitude < maxRangeSquared && unitMagnitude >= minRangeSquared)
					{
						pResult.Add(mobileUnit);
					}
				}
			}
		}
		#endregion

		#region Disposing
		/// <summary>
		/// Only alive units receive RequestStopUnit; dead units in the containers are skipped.
		/// </summary>
		public void StopAllAliveUnits()
		{
			foreach (BattleSoldierMobileUnit mobileUnit in defenderSoldiers.GetAllSoldiers())
			{
				if (mobileUnit.IsAlive)
				{
					mobileUnit.RequestStopUnit();
				}
			}

			foreach (BattleSoldierMobileUnit mobileUnit in attackerSoldiers.GetAllSoldiers())
			{
				if (mobileUnit.IsAlive)
				{
					mobileUnit.RequestStopUnit();
				}
			}

			foreach (BattleHeroMobileUnit mobileUnit in defenderHeroes.GetAllHeros())
			{
				if (mobileUnit.IsAlive)
				{
					mobileUnit.RequestStopUnit();
				}
			}

			foreach (BattleHeroMobileUnit mobileUnit in attackerHeroes.GetAllHeros())
			{
				if (mobileUnit.IsAlive)
				{
					mobileUnit.RequestStopUnit();
				}
			}
		}

		/// <summary>
		/// Disposes every unit still in a container and every deactivated unit, but leaves all the
		/// lists holding their entries.
		/// </summary>
		public void DisposeAllUnits()
		{
			foreach (BattleSoldierMobileUnit mobileUnit in defenderSoldiers.GetAllSoldiers())
			{
				mobileUnit.Dispose();
			}

			foreach (BattleSoldierMobileUnit mobileUnit in attackerSoldiers.GetAllSoldiers())
			{
				mobileUnit.Dispose();
			}

			foreach (BattleHeroMobileUnit mobileUnit in defenderHeroes.GetAllHeros())
			{
				mobileUnit.Dispose();
			}				

			foreach (BattleHeroMobileUnit mobileUnit in attackerHeroes.GetAllHeros())
			{
				mobileUnit.Dispose();
			}

			foreach (AbstractBattleMobileUnit mobileUnit in deactivatedMobileUnits)
			{
				mobileUnit.Dispose();
			}
		}
		#endregion

		#region Saving
		/// <summary>
		/// Deletes the Debug/Units folder under persistentDataPath recursively on each call, then
		/// recreates it. Every container unit and every deactivated unit writes its logger data
		/// there.
		/// </summary>
		public void SaveData()
		{
			String debugDataDirectory = Path.Combine(Application.persistentDataPath, "Debug");
			debugDataDirectory = Path.Combine(debugDataDirectory, "Units");

			if (Directory.Exists(debugDataDirectory))
			{
				Directory.Delete(debugDataDirectory, true);
			}

			Directory.CreateDirectory(debugDataDirectory);

			String fullPath = Path.GetFullPath(debugDataDirectory);

			foreach (AbstractBattleMobileUnit mobileUnit in defenderSoldiers.GetAllSoldiers())
			{
				mobileUnit.Logger.SaveDebugDataToFile(fullPath);
			}

			foreach (AbstractBattleMobileUnit mobileUnit in attackerSoldiers.GetAllSoldiers())
			{
				mobileUnit.Logger.SaveDebugDataToFile(fullPath);
			}

			foreach (AbstractBattleMobileUnit mobileUnit in defenderHeroes.GetAllHeros())
			{
				mobileUnit.Logger.SaveDebugDataToFile(fullPath);
			}				

			foreach (AbstractBattleMobileUnit mobileUnit in attackerHeroes.GetAllHeros())
			{
				mobileUnit.Logger.SaveDebugDataToFile(fullPath);
			}

			foreach (AbstractBattleMobileUnit mobileUnit in deactivatedMobileUnits)
			{
				mobileUnit.Logger.SaveDebugDataToFile(fullPath);
			}
		}
		#endregion

		#region Event Handling
		/// <summary>
		/// The loss event fires before the tombstone is placed at the soldier's scene position.
		/// Only attacker deaths touch the attacking army counter.
		/// </summary>
		private void SoldierKilledEventHandler(AbstractBattleMobileUnit pUnitKilled)
		{
			BattleSoldierMobileUnit soldierUnit = pUnitKilled as BattleSoldierMobileUnit;

			if (soldierUnit.IsDefender)
			{
				OnDefendingSoldierKilled(soldierUnit.UniqueUnitId, soldierUnit.SoldierData.Id, soldierUnit.Level, soldierUnit.ArmyCampBaseId);
				DefenderTombstoneManager.SpawnSoldierTombstone(soldierUnit.SceneObject.transform.position);
			}
			else
			{
				OnAttackingSoldierKilled(soldierUnit.UniqueUnitId, soldierUnit.SoldierData.Id, soldierUnit.Level, soldierUnit.ArmyCampBaseId);
				UpdateAttackingArmyCounter(pUnitKilled);
				AttackerTombstoneManager.SpawnSoldierTombstone(soldierUnit.SceneObject.transform.position);
			}
		}

		/// <summary>
		/// Raises the event, tallies the loss by soldier type, then drops the unit's UI entry and
		/// flags a notification.
		/// </summary>
		private void OnDefendingSoldierKilled(int pUniqueId, int pSoldierId, int pSoldierLevel, int pArmyCampBaseId)
		{
			if (DefendingSoldierKilled != null)
			{
				DefendingSoldierKilled(pSoldierId, pSoldierLevel, pArmyCampBaseId);
			}

			BattleUtils.IncrementUnitCounter(DefendingSoldierLosses, pSoldierId);

			battleSharedData.SoldierData.Remove(pUniqueId);
			battleSharedDataContainer.ScheduledNotificationRequested = true;
		}

		/// <summary>
		/// Same sequence as the defending handler, writing into the attacking tallies.
		/// </summary>
		private void OnAttackingSoldierKilled(int pUniqueId, int pSoldierId, int pSoldierLevel, int pArmyCampBaseId)
		{
			if (AttackingSoldierKilled != null)
			{
				AttackingSoldierKilled(pSoldierId, pSoldierLevel, pArmyCampBaseId);
			}

			BattleUtils.IncrementUnitCounter(AttackingSoldierLosses, pSoldierId);

			battleSharedData.SoldierData.Remove(pUniqueId);
			battleSharedDataContainer.ScheduledNotificationRequested = true;
		}

		/// <summary>
		/// Defender kills pass base id 0 and attacker kills pass -1. Shared hero data is removed
		/// here for both sides, whereas soldier entries are removed inside the On*Killed methods.
		/// The hero's quality selects the tombstone.
		/// </summary>
		private void HeroKilledEventHandler(AbstractBattleMobileUnit pUnitKilled)
		{
			BattleHeroMobileUnit heroUnit = pUnitKilled as BattleHeroMobileUnit;

			if (heroUnit.IsDefender)
			{
				OnDefendingHeroKilled(heroUnit, 0);
				DefenderTombstoneManager.SpawnHeroTombstone(
					heroUnit.SceneObject.transform.position,
					heroUnit.HeroData.Quality);
			}
			else
			{
				OnAttackingHeroKilled(heroUnit, -1); // No basId in battle
				UpdateAttackingArmyCounter(pUnitKilled);
				AttackerTombstoneManager.SpawnHeroTombstone(
					heroUnit.SceneObject.transform.position,
					heroUnit.HeroData.Quality);
			}

			battleSharedData.HeroData.Remove(heroUnit.UniqueUnitId);
			battleSharedDataContainer.ScheduledNotificationRequested = true;
		}

		private void OnDefendingHeroKilled(BattleHeroMobileUnit pHero, int pBaseId)
		{
			if (DefendingHeroKilled != null)
			{
				DefendingHeroKilled(pHero.HeroServerIndexId, pHero.HeroTypeId, pHero.Level, pHero.SkillLevel, pBaseId);
			}

			// Appended after the event, so subscribers see the losses without this death.
			DefendingHeroLosses.Add(new HeroLoss(pHero.HeroTypeId, pHero.Level));
		}

		private void OnAttackingHeroKilled(BattleHeroMobileUnit pHero, int pBaseId)
		{
			if (AttackingHeroKilled != null)
			{
				AttackingHeroKilled(pHero.HeroServerIndexId, pHero.HeroTypeId, pHero.Level, pHero.SkillLevel, pBaseId);
			}

			AttackingHeroLosses.Add(new HeroLoss(pHero.HeroTypeId, pHero.Level));
		}

		/// <summary>
		/// Every hero spawn adds one to AttackingHeroesUsed under its hero type id.
		/// </summary>
		private void OnHeroSpawned(int pServerIndexId, int pHeroId, int pHeroLevel, int pSkillLevel, int pBaseId)
		{
			if (HeroSpawned != null)
			{
				HeroSpawned(pServerIndexId, pHeroId, pHeroLevel, pSkillLevel, pBaseId);
			}

			BattleUtils.IncrementUnitCounter(AttackingHeroesUsed, pHeroId);
		}

		/// <summary>
		/// Only the damage's attacker is forwarded; the hit entity is dropped.
		/// </summary>
		private void EntityHitEventHandler(IAttackableEntity pEntityHit, Damage pDamage)
		{
			OnEntityWasHit(pDamage.AttackerEntity);
		}

		private void OnEntityWasHit(IAttackerEntity attackerUnit)
		{
			if (EntityWasHit != null)
			{
				EntityWasHit(attackerUnit);
			}
		}

		/// <summary>
		/// Records the preload first, then asks the spawner to pre-create pCount soldiers of that
		/// id and level.
		/// </summary>
		public void PreCacheAttackingSoldiers(int pSoldierId, int pSoldierLevel, int pCount)
		{
			BattleController.BattleRecorder.RecordPreloadedAttackingSoldier(pSoldierId, pSoldierLevel, pCount);
			unitSpawner.PreCacheSoldiers(pSoldierId, pSoldierLevel, pCount);
		}

		/// <summary>
		/// Same as the soldier preload, for heroes.
		/// </summary>
		public void PreCacheAttackingHeros(int pHeroId, int pHeroLevel, int pCount)
		{
			BattleController.BattleRecorder.RecordPreloadedAttackingHero(pHeroId, pHeroLevel, pCount);
			unitSpawner.PreCacheHeros(pHeroId, pHeroLevel, pCount);
		}
		#endregion

		#region members

		private BattleSoldierContainer defenderSoldiers;
		private BattleSoldierContainer attackerSoldiers;
		private BattleHeroContainer defenderHeroes;
		private BattleHeroContainer attackerHeroes;

		private BattleMobileUnitSpawner unitSpawner;

		/// <summary>
		/// Goes up on each attacker spawn and each revived attacker hero. Goes down on each
		/// finished attacker death.
		/// </summary>
		private int attackingArmyCounter;

		// incrementing indexer for defending soldiers to preserve ordering
		private int soldierOrderingCounter;
		// incrementing indexer for defending heroes to preserve ordering
		private int heroOrderingCounter;

		// shared battle data with the UI
		private BattleData battleSharedData;
		/// <summary>
		/// Its ScheduledNotificationRequested flag is set after every change to battleSharedData.
		/// </summary>
		private DataContainer<BattleData> battleSharedDataContainer;

		private GameObject AttackerTombstoneManagerGameObject;
		private GameObject DefenderTombstoneManagerGameObject;
		/// <summary>
		/// Protected, so subclasses can reach the tombstone managers directly.
		/// </summary>
		protected TombstoneManager AttackerTombstoneManager;
		protected TombstoneManager DefenderTombstoneManager;
		/// <summary>
		/// Every unit ever passed to DeactivateUnit, kept until DisposeAllUnits.
		/// </summary>
		private List<AbstractBattleMobileUnit> deactivatedMobileUnits;

		#endregion
	}
}
