/*
 * Places battle units on the grid and hands each one back to its caller wrapped in a mobile-unit
 * object. Each spawn method first picks a tile: a random walkable tile inside the home building
 * for defenders, or the given position for attackers and fight-club heroes. It then asks the
 * shared unit pool to load the soldier or hero model. In the load callback the object is
 * positioned and parented, the dispatch effect plays, the grid is wired into its PathFollower, and
 * the matching unit type is built and passed on. Loading finishes through callbacks, and a null
 * parentObject marks a torn-down battle: pending results are destroyed and no unit is reported.
 */
using System;
using JALVEDOR.ZenriTia.Asset;
using JALVEDOR.ZenriTia.Buildings;
using JALVEDOR.ZenriTia.FightClub;
using JALVEDOR.ZenriTia.Units;
using UnityEngine;
using Object = UnityEngine.Object;

namespace JALVEDOR.ZenriTia.Battle
{
    public class BattleMobileUnitSpawner
    {
        /// <summary>
        /// Shared by every unit created here; it feeds world-position conversion and each unit's
        /// PathFollower.
        /// </summary>
        private Grid grid;
        /// <summary>
        /// Parent for every loaded unit; a null value is also checked as the sign that the battle
        /// is gone.
        /// </summary>
        private GameObject parentObject;
        private BattleController battleController;
        /// <summary>
        /// Built on the controller's ParentObject rather than parentObject, and the same pool
        /// serves soldier loads, hero loads and both precache methods.
        /// </summary>
        private MobileUnitGameObjectPool unitPool;

        private readonly string spawnEffectPath = "Prefabs/FXs/soldier_dispatching_fx";
        /// <summary>
        /// Stays null if the resource is missing; it is then neither registered with BattlePool nor
        /// guarded again at play time.
        /// </summary>
        private ParticleSystem spawnEffect;

        /// <summary>
        /// Soldier and hero placement each use their own randomizer, created once here with a fixed
        /// seed and reused by every later defender spawn of that kind.
        /// </summary>
        private JalvedorRandom soldierRandomizer;
        private JalvedorRandom heroRandomizer;

        public BattleMobileUnitSpawner(BattleController pController, Grid pGrid, GameObject pParentObject)
        {
            grid = pGrid;
            parentObject = pParentObject;
            battleController = pController;

            unitPool = new MobileUnitGameObjectPool(pController.ParentObject, GameAssetContext.Battle);
            spawnEffect = Resources.Load<ParticleSystem>(spawnEffectPath);
            // Registration with 20 instances happens only when both the prefab loaded and a
            // BattlePool already exists at construction.
            if (spawnEffect != null && BattlePool.Instance != null)
            {
                BattlePool.Instance.RegisterPrefab(spawnEffect.gameObject, 20);
            }

            soldierRandomizer = new JalvedorRandom(195948557);
            heroRandomizer = new JalvedorRandom(195944173);
        }

        public bool IsPreloadingUnits
        {
            get
            {
                // In the loading phase of the battle, if there are loaded FX or 3D models, the count won't be zero
                return unitPool.TotalCount > 0;
            }
        }

        /// <summary>
        /// Drops a defending soldier on a random walkable tile of its army camp. The callback runs
        /// only after the model loads, and it never runs if the battle is torn down first.
        /// </summary>
        public void SpawnDefenderSoldier(int pSoldierId, int pSoldierLevel, bool pIsPlayer, BattleArmyCampBuildingEntity pArmyCampEntity,
            Action<BattleSoldierDefenderMobileUnit> pOnUnitSpawnedCallback)
        {
            Point2D tileCoords = GridUtil.GetRandomBuildingWalkableTile(pArmyCampEntity, soldierRandomizer);
            CreateSoldierUnitGameObject(pSoldierId, pSoldierLevel, tileCoords, false, pSoldierGameObject =>
            {
                var battleSoldierDefenderMobileUnit = new BattleSoldierDefenderMobileUnit(battleController, pSoldierGameObject, grid,
                    pArmyCampEntity, pSoldierId, pSoldierLevel, pIsPlayer);

                pOnUnitSpawnedCallback(battleSoldierDefenderMobileUnit);
            });
        }

        /// <summary>
        /// Shared soldier path: converts the tile to a world point up front, so the lambda captures
        /// a fixed position. It then starts the load and finishes setup in the callback.
        /// </summary>
        private void CreateSoldierUnitGameObject(int pSoldierId, int pSoldierLevel, Point2D pTileCoords, bool pIsAttacker, Action<GameObject> pOnGameObjectCreatedCallback)
        {
            // Returning here skips the load entirely, so the caller's spawn callback is never
            // invoked.
            if (parentObject == null)
            {
                // Battle was likely destroyed and no longer has a parent object
                return;
            }

            Vector3 worldPos = GridUtil.TileCoordToWorldPoint(pTileCoords, grid, false);
            Action<GameObject, MobileUnitAssetManager.LoadedUnitInfo> onLoadCompleted = (pResult, pInfo) =>
            {
                // Check if the battle was destroyed while the unit was loading
                if (parentObject == null)
                {
                    // The load can finish after teardown, so the orphaned object is destroyed
                    // instead of being parented to nothing.
                    Object.Destroy(pResult);
                    return;
                }

                GameObject unitGameObject = pResult;
                unitGameObject.transform.position = worldPos;
                unitGameObject.transform.parent = parentObject.transform;
                BattlePool.Instance.SpawnAndPlayEmitter(spawnEffect, worldPos);

                // Connect grid to path finder
                var pathFollower = unitGameObject.GetComponentInChildren<PathFollower>();
                // Set before the callback so the unit constructor built on top of this object
                // already has a grid for pathing.
                pathFollower.Grid = grid;

                pOnGameObjectCreatedCallback(unitGameObject);
            };

            // Defenders pass true as the last argument and attackers pass false.
            unitPool.LoadSoldier(pSoldierId, pSoldierLevel, onLoadCompleted, !pIsAttacker);
        }

        /// <summary>
        /// Uses pPosition directly with no walkable-tile lookup, so the caller is responsible for
        /// choosing the tile.
        /// </summary>
        public void SpawnAttackerSoldier(Point2D pPosition, int pSoldierId, int pSoldierLevel, int pArmyCampBaseId, bool pIsPlayer,
            Action<BattleSoldierAttackerMobileUnit> pOnUnitSpawnedCallback)
        {
            Point2D validTilePosition = pPosition;
            CreateSoldierUnitGameObject(pSoldierId, pSoldierLevel, validTilePosition, true, pSoldierGameObject =>
            {
                var battleSoldierAttackerMobileUnit = new BattleSoldierAttackerMobileUnit(battleController, pSoldierGameObject, grid, pSoldierId, pSoldierLevel, pArmyCampBaseId, pIsPlayer);
                pOnUnitSpawnedCallback(battleSoldierAttackerMobileUnit);
            });
        }

        /// <summary>
        /// Hero counterpart of SpawnDefenderSoldier: it picks a random walkable tile of the hero
        /// base from the hero randomizer and forwards the server index, skill and talent data to
        /// the unit.
        /// </summary>
        public void SpawnDefenderHero(int pHeroId, int pServerIndexId, int pHeroLevel, int pHeroSkillLevel, int pTalentId, bool pIsPlayer,
            BattleHeroBaseBuildingEntity pHeroBaseEntity, Action<BattleHeroDefenderMobileUnit> pOnUnitSpawnedCallback)
        {
            Point2D tileCoords = GridUtil.GetRandomBuildingWalkableTile(pHeroBaseEntity, heroRandomizer);
            CreateHeroUnitGameObject(pHeroId, pHeroLevel, tileCoords, false, pHeroGameObject =>
            {
                var battleHeroDefenderMobileUnit = new BattleHeroDefenderMobileUnit(battleController, pHeroGameObject, grid,
                    pHeroBaseEntity, pHeroId, pServerIndexId, pHeroLevel, pHeroSkillLevel, pTalentId, pIsPlayer);
                pOnUnitSpawnedCallback(battleHeroDefenderMobileUnit);
            });
        }

        /// <summary>
        /// Mirrors CreateSoldierUnitGameObject but has no upfront parentObject check, so the load
        /// always starts. Teardown is caught only when it completes.
        /// </summary>
        private void CreateHeroUnitGameObject(int pHeroId, int pHeroLevel, Point2D pTileCoords, bool pIsAttacker, Action<GameObject> pOnGameObjectCreatedCallback)
        {
            Vector3 worldPos = GridUtil.TileCoordToWorldPoint(pTileCoords, grid, false);
            Action<GameObject, MobileUnitAssetManager.LoadedUnitInfo> onLoadCompleted = (pResult, pInfo) =>
            {
                // Check if the battle was destroyed while the unit was loading
                if (parentObject == null)
                {
                    Object.Destroy(pResult);
                    return;
                }

                GameObject unitGameObject = pResult;
                unitGameObject.transform.position = worldPos;
                unitGameObject.transform.parent = parentObject.transform;
                BattlePool.Instance.SpawnAndPlayEmitter(spawnEffect, worldPos);

                // Connect grid to path finder
                var pathFollower = unitGameObject.GetComponentInChildren<PathFollower>();
                pathFollower.Grid = grid;

                pOnGameObjectCreatedCallback(unitGameObject);
            };
            unitPool.LoadHero(pHeroId, pHeroLevel, onLoadCompleted, !pIsAttacker);
        }

        public void SpawnAttackerHero(Point2D pPosition, int pHeroId, int pServerIndexId, int pHeroLevel, int pHeroSkillLevel, int pTalentId, bool pIsPlayer,
            Action<BattleHeroAttackerMobileUnit> pOnUnitSpawnedCallback)
        {
            Point2D validTilePosition = pPosition;

            CreateHeroUnitGameObject(pHeroId, pHeroLevel, validTilePosition, true, pSoldierGameObject =>
            {
                var battleHeroAttackerMobileUnit = new BattleHeroAttackerMobileUnit(battleController, pSoldierGameObject, grid, pHeroId, pServerIndexId, pHeroLevel, pHeroSkillLevel, pTalentId, pIsPlayer);

                pOnUnitSpawnedCallback(battleHeroAttackerMobileUnit);
            });
        }

        /// <summary>
        /// Fight-club heroes use the hero loading path. Only the Attacker team is loaded with the
        /// attacker flag, and every other team loads like a defender.
        /// </summary>
        public void SpawnFightClubHero(Point2D pPosition, int pHeroId, int pServerIndexId, int pHeroLevel, int pHeroSkillLevel, int pTalentId,
            bool pIsPlayer, BattleBuildingEntity pTargetBuilding, FightClubConsts.Team pTeam, Action<FightClubMobileUnit> pOnUnitSpawnedCallback)
        {
            Point2D validTilePosition = pPosition;
            // For example, Team.Attacker makes this true, so LoadHero receives false as its last
            // argument.
            bool isAttacked = pTeam == FightClubConsts.Team.Attacker;
            CreateHeroUnitGameObject(pHeroId, pHeroLevel, validTilePosition, isAttacked, pHeroGameObject =>
            {
                var mobileUnit = new FightClubMobileUnit(battleController, pHeroGameObject, grid, pHeroId, pServerIndexId, pHeroLevel,
                    pHeroSkillLevel, pTalentId, pTargetBuilding, pTeam, pIsPlayer);

                pOnUnitSpawnedCallback(mobileUnit);
            });
        }

        /// <summary>
        /// Preload unit assets before battle starts
        /// </summary>
        public void PreCacheSoldiers(int pSoldierId, int pSoldierLevel, int pCount)
        {
            // Filling the pool here raises its TotalCount, which is what IsPreloadingUnits
            // reports.
            unitPool.PreCacheSoldier(pSoldierId, pSoldierLevel, pCount);
        }

        /// <summary>
        /// Preload unit assets before battle starts
        /// </summary>
        public void PreCacheHeros(int pHeroId, int pHeroLevel, int pCount)
        {
            unitPool.PreCacheHero(pHeroId, pHeroLevel, pCount);
        }
    }
}
