/*
 * Manages fight club buildings during a battle. It registers base buildings, handles their
 * destruction, and answers team-based range and nearest-building queries. Registration links each
 * base's BuildingDestroyed event to the battle controller's OnPreBattleEnd. Both queries admit a
 * building only if it is the team's own base from GetOwnBase, and only if it is not destroyed, is
 * destroyable and is not a wall. Distances are squared throughout. battleController is cast to
 * FightClubBattleController, so it must be one.
 */
namespace JALVEDOR.ZenriTia.FightClub
{
    public class FightClubBuildingManager : JALVEDOR.ZenriTia.Buildings.BattleBuildingManager
    {
        public FightClubBuildingManager(Grid pGrid, UnityEngine.GameObject pParent,
            JALVEDOR.ZenriTia.Battle.BattleController controller,
            JALVEDOR.ZenriTia.SharedData.BattleData battleData,
            JALVEDOR.DC.DataContainer<JALVEDOR.ZenriTia.SharedData.BattleData> dataContainer) : base(pGrid, pParent, controller, battleData, dataContainer)
        {
        }

        /// <summary>
        /// Registers a base building with the given data to the managed base buildings.
        /// </summary>
        public FightClubBuildingEntity RegisterBaseBuilding(int pBuildingId, int pLevel, int pIndexId, int pStorage,
            ushort pPosX, ushort pPosY, UnityEngine.GameObject pSceneObject)
        {
            ZenriTia.Data.BaseBuildingData baseBuildingData = ZenriTia.Data.GameData.Instance.BuildingData.GetBaseBuildingDataById(pBuildingId);

            // The top-left corner is the given position shifted back by Lattice2 on both axes;
            // e.g. position (20, 30) with Lattice2 2 gives (18, 28).
            FightClubBuildingEntity _buildingEntity =
                new FightClubBuildingEntity(pIndexId, this, baseBuildingData, pLevel, new Point2D(pPosX - baseBuildingData.Lattice2, pPosY - baseBuildingData.Lattice2), pSceneObject);

            RegisterBuildingEntity(_buildingEntity);

            _buildingEntity.SceneObject.transform.parent = ParentObject.transform;

            OnBuildingCreated(_buildingEntity);

            // The as cast yields null if battleController is not a FightClubBattleController, and
            // binding the handler then fails.
            _buildingEntity.BuildingDestroyed += new System.Action<JALVEDOR.ZenriTia.Buildings.BattleBuildingEntity>((battleController as FightClubBattleController).OnPreBattleEnd);

            return _buildingEntity;
        }
        
        public void OnBaseDestroyed(JALVEDOR.ZenriTia.Buildings.BattleBuildingEntity pBaseEntity)
        {
            if (pBaseEntity.Graphics.EffectPlayer != null)
            {
                pBaseEntity.Graphics.EffectPlayer.OnBuildingDestroyed();
            }

            if (pBaseEntity.Graphics.SoundFXPlayer != null)
            {
                pBaseEntity.Graphics.SoundFXPlayer.PlaySoundForEvent(BuildingInputTrigger.OnDestroy);
            }

            // Effects and sound play first, then the base destruction handling runs. Attackable
            // buildings are then removed from the shared battle data by IndexId, and the container
            // is flagged with ScheduledNotificationRequested.
            OnBuildingDestroyed(pBaseEntity);

            if (pBaseEntity.IsAttackableBuilding())
            {
                battleSharedData.BuildingData.Remove(pBaseEntity.IndexId);
                battleSharedDataContainer.ScheduledNotificationRequested = true;
            }

            UpdateDestroyableBuilding(pBaseEntity);
        }

        public override void GetDefenderBuildingsInRange(JALVEDOR.ZenriTia.Battle.AbstractBattleMobileUnit pUnit, float pRange, System.Collections.Generic.ICollection<JALVEDOR.ZenriTia.Buildings.BattleBuildingEntity> pOutputList, Point2D? pCenter = null)
        {
            GetTeamBuildingsInRange(pUnit, pRange, FightClubConsts.Team.Defender, pOutputList, pCenter);
        }

        public override void GetAttackerBuildingsInRange(JALVEDOR.ZenriTia.Battle.AbstractBattleMobileUnit pUnit, float pRange, System.Collections.Generic.ICollection<JALVEDOR.ZenriTia.Buildings.BattleBuildingEntity> pOutputList, Point2D? pCenter = null)
        {
            GetTeamBuildingsInRange(pUnit, pRange, FightClubConsts.Team.Attacker, pOutputList, pCenter);
        }

        private void GetTeamBuildingsInRange(JALVEDOR.ZenriTia.Battle.AbstractBattleMobileUnit pUnit, float pRange, FightClubConsts.Team pTeam, System.Collections.Generic.ICollection<JALVEDOR.ZenriTia.Buildings.BattleBuildingEntity> pOutputList, Point2D? pCenter)
        {
            // Squaring once lets the check compare against the squared distances from
            // GetClosestCorner; e.g. range 5 is compared against 25.
            pRange *= pRange;
            foreach (System.Collections.Generic.KeyValuePair<int, JALVEDOR.ZenriTia.Buildings.BuildingEntity> current in buildingsTable)
            {
                JALVEDOR.ZenriTia.Buildings.BuildingEntity entity = current.Value;
                int squaredDistance = 0;
                Rectangle nonWalkableArea = entity.NonWalkableArea;
                // Shifts the area by TopLeftCoords so it is in the same coordinates as the unit's
                // position.
                nonWalkableArea.TopLeft = nonWalkableArea.TopLeft + entity.TopLeftCoords;
                JALVEDOR.ZenriTia.Battle.BattleUtils.GetClosestCorner(pCenter ?? pUnit.CurrentPosition, nonWalkableArea, out squaredDistance);
                // The comparison is strict, so a building at exactly the range is left out.
                bool inRange = squaredDistance < pRange;
                if (inRange)
                {
                    JALVEDOR.ZenriTia.Buildings.BattleBuildingEntity battleBuildingEntity = entity as JALVEDOR.ZenriTia.Buildings.BattleBuildingEntity;
                    FightClubBattleController controller = battleController as FightClubBattleController;
                    bool isDestroyable = JALVEDOR.ZenriTia.Battle.BattleUtils.IsDestroyable(battleBuildingEntity);
                    // Only the building GetOwnBase returns for pTeam can pass, so each call adds
                    // at most that one building.
                    bool isOwnBase = battleBuildingEntity == controller.GetOwnBase(pTeam);

                    bool isCandidate = !battleBuildingEntity.IsDestroyed && isDestroyable && !battleBuildingEntity.IsWall() && isOwnBase;
                    if (isCandidate)
                    {
                        pOutputList.Add(battleBuildingEntity);
                    }
                }
            }
        }

        public override JALVEDOR.ZenriTia.Buildings.BattleBuildingEntity GetClosestDefenderBuilding(Point2D pPoint, out float pDistance)
        {
            return GetClosestBuildingOfTeam(pPoint, FightClubConsts.Team.Defender, out pDistance);
        }

        public override JALVEDOR.ZenriTia.Buildings.BattleBuildingEntity GetClosestAttackerBuilding(Point2D pPoint, out float pDistance)
        {
            return GetClosestBuildingOfTeam(pPoint, FightClubConsts.Team.Attacker, out pDistance);
        }

        private JALVEDOR.ZenriTia.Buildings.BattleBuildingEntity GetClosestBuildingOfTeam(Point2D pPoint, FightClubConsts.Team pTeam, out float pDistance)
        {
            JALVEDOR.ZenriTia.Buildings.BattleBuildingEntity result = null;
            // Starting at int.MaxValue lets the first candidate replace it. If nothing qualifies,
            // the result is null and pDistance stays at that value.
            pDistance = int.MaxValue;
            foreach (JALVEDOR.ZenriTia.Buildings.BuildingEntity current in buildingsTable.Values)
            {
                int squaredDistance = 0;
                Rectangle nonWalkableArea = current.NonWalkableArea;
                nonWalkableArea.TopLeft = nonWalkableArea.TopLeft + current.TopLeftCoords;
                JALVEDOR.ZenriTia.Battle.BattleUtils.GetClosestCorner(pPoint, nonWalkableArea, out squaredDistance);
                // The candidate filter runs only for buildings nearer than the current best.
                bool isCloser = squaredDistance < pDistance;
                if (isCloser)
                {
                    JALVEDOR.ZenriTia.Buildings.BattleBuildingEntity battleBuildingEntity = current as JALVEDOR.ZenriTia.Buildings.BattleBuildingEntity;
                    FightClubBattleController controller = battleController as FightClubBattleController;
                    bool isDestroyable = JALVEDOR.ZenriTia.Battle.BattleUtils.IsDestroyable(battleBuildingEntity);
                    bool isOwnBase = battleBuildingEntity == controller.GetOwnBase(pTeam);

                    bool isCandidate = !battleBuildingEntity.IsDestroyed && isDestroyable && !battleBuildingEntity.IsWall() && isOwnBase;
                    if (isCandidate)
                    {
                        // pDistance receives the squared distance, not the distance.
                        pDistance = squaredDistance;
                        result = battleBuildingEntity;
                    }
                }
            }
            return result;
        }
    }
}
