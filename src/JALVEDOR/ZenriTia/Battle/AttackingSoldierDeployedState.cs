/*
 * Battle state that chooses a target for a deployed attacking soldier once on entry, trying three
 * tiers in order: the soldier data's Range_Target priority, then its Attack_Favorite priority,
 * then the nearest defender building, soldier or hero at any distance. Each priority tier checks
 * buildings before units, and units found by priority must pass BattleUtils.CanReachUnitTarget. A
 * found target goes to OnBuildingTargetSelected or OnMobileUnitTargetSelected; if every tier fails
 * the machine switches to Idle, and a dead unit switches to UnitDead instead. targetLevelDebug
 * records the last tier tried.
 */
using JALVEDOR.ZenriTia.Buildings;
using JALVEDOR.ZenriTia.Data;
using JALVEDOR.ZenriTia.StateMachine;
using JALVEDOR.StateMachine;

namespace JALVEDOR.ZenriTia.Battle
{
	public class AttackingSoldierDeployedState: BattleState
	{
        /// <summary>
        /// Null when the unit passed in is not a BattleSoldierMobileUnit; SelectTarget reads its
        /// SoldierData, so this state needs a soldier unit.
        /// </summary>
        private BattleSoldierMobileUnit soldierUnit;
        private TargetLevel targetLevelDebug;

		public AttackingSoldierDeployedState(BattleController pController, AbstractBattleMobileUnit pMobileUnit, StateMachine<int> pMachine)
            : base(pController, pMobileUnit, pMachine)
		{
		    soldierUnit = pMobileUnit as BattleSoldierMobileUnit;
		}

		#region IState implementation

		public override void OnEnter ()
		{
		    if (Unit.IsAlive == false)
		        OnUnitDead();
		    else if (!CheckOnBattleFinished())
                SelectTarget();
		}
	
		public override void OnProcess ()
		{
		}
	
		public override void OnExit ()
		{
		}

		#endregion

        #region Target

        private void SelectTarget()
        {
            bool targetFound = false;

            // Set before the first attempt but after the later ones; either way it ends up naming
            // the last tier tried, e.g. Favorite when Range_Target fails and Attack_Favorite
            // succeeds.
            targetLevelDebug = TargetLevel.RangeTarget;
            targetFound = SelectTarget(soldierUnit.SoldierData.Range_Target);
			
            if (!targetFound)
            {
                targetFound = SelectTarget(soldierUnit.SoldierData.Attack_Favorite);
                targetLevelDebug = TargetLevel.Favorite;
            }
            
            if (!targetFound)
            {
                targetFound = SelectClosestTarget();
                targetLevelDebug = TargetLevel.Any;
            }
            
            if (!targetFound)
            {
                OnTargetNotFound();
            }
        }
		
		// returns true if selected any target, false otherwise.
		private bool SelectTarget(AttackPriority pPriority)
        {
            // The building and unit lookups handle disjoint sets of priorities, so at most one of
            // them can return a result; AttackPriority.Any matches neither and always yields false
            // here, leaving the choice to the next tier.
            bool result = false;
			
			BattleBuildingEntity building = CheckBuildingTargets(pPriority);
            if (building != null)
			{
				result = true;
				OnBuildingTargetSelected(building);
			}
			else
            {
                AbstractBattleMobileUnit unit = CheckUnitTargets(pPriority);
                if (unit != null)
				{
					result = true;
					OnMobileUnitTargetSelected(unit);
				}
            }

			return result;
        }
        
        private BattleBuildingEntity CheckBuildingTargets(AttackPriority pPriority)
        {
            BattleBuildingEntity entity = null;

            float distanceToUnit;
            // Only building priorities are handled; unit priorities and Any return null, and the
            // distance is discarded.
            switch (pPriority)
            {
                case AttackPriority.DefenceBuilding:
                    entity = Controller.BuildingManager.GetClosestDefensiveBuilding(Unit.CurrentPosition, out distanceToUnit);
                    break;
                case AttackPriority.ResourceBuilding:
                    entity = Controller.BuildingManager.GetClosestResourcesBuilding(Unit.CurrentPosition, out distanceToUnit);
                    break;
                case AttackPriority.AnyBuilding:
                    entity = Controller.BuildingManager.GetClosestDefenderBuilding(Unit.CurrentPosition, out distanceToUnit);
                    break;
            }
            return entity;
        }
        
        private AbstractBattleMobileUnit CheckUnitTargets(AttackPriority pPriority)
        {
            AbstractBattleMobileUnit entity = null;
            float distance;
            switch (pPriority)
            {
                case AttackPriority.AirUnit:
                    if (Unit.AttackTargetType == UnitType.Air || Unit.AttackTargetType == UnitType.Any)
                        entity = Controller.MobileUnitManager.GetClosestDefenderSoldier(Unit.CurrentPosition, UnitType.Air, out distance);
                    break;
                case AttackPriority.GroundSoldier:
                    entity = Controller.MobileUnitManager.GetClosestDefenderSoldier(Unit.CurrentPosition, UnitType.Ground, out distance);
                    break;
                case AttackPriority.Hero:
                    entity = Controller.MobileUnitManager.GetClosestDefenderHero(Unit.CurrentPosition, Unit.AttackTargetType, out distance);
                    break;
            }

            // A unit found by priority is dropped when it cannot be reached, so the tier fails and
            // the next one is tried; buildings and the closest-target tier get no such check.
            if (entity != null && !BattleUtils.CanReachUnitTarget(Unit, entity))
            {
                entity = null;
            }
            return entity;
        }
        
        /// <summary>
        /// Picks the nearer of the closest soldier and hero, the hero winning only when strictly
        /// nearer, then takes the building only if it is strictly nearer than that unit. Example:
        /// soldier at 9, hero at 4, building at 4 selects the hero, since the building is not below
        /// 4. With no soldier or hero, d stays float.MaxValue and any building found below it is
        /// selected.
        /// </summary>
        private bool SelectClosestTarget()
        {
            float distanceBuilding = float.MaxValue;
            float distanceUnit = float.MaxValue;
            float distanceHero = float.MaxValue;
            bool result = false;
            BattleBuildingEntity building = GetClosestBuilding(out distanceBuilding);
            AbstractBattleMobileUnit unit = GetClosestUnit(out distanceUnit);
            AbstractBattleMobileUnit hero = GetClosestHero(out distanceHero);

            float d = float.MaxValue;
            AbstractBattleMobileUnit closestUnit = null;
            if (distanceUnit < d && unit != null)
            {
                closestUnit = unit;
                d = distanceUnit;
            }
            
            if (distanceHero < d && hero != null)
            {
                closestUnit = hero;
                d = distanceHero;
            }
            
            if (distanceBuilding < d && building != null)
            {
                OnBuildingTargetSelected(building);
                result = true;
            }
            else if (closestUnit != null)
            {
                OnMobileUnitTargetSelected(closestUnit);
                result = true;
            }
            return result;
        }
        
        private BattleBuildingEntity GetClosestBuilding(out float pDistance)
        {
            // return type need not be cached here as the variable is out (i.e. made to Heap) on the caller stack.
            return Controller.BuildingManager.GetClosestDefenderBuilding(Unit.CurrentPosition, out pDistance);
        }
        
        /// <summary>
        /// Soldiers only; heroes come from GetClosestHero.
        /// </summary>
        private AbstractBattleMobileUnit GetClosestUnit(out float pDistance)
        {
            AbstractBattleMobileUnit target = Controller.MobileUnitManager.GetClosestDefenderSoldier(Unit.CurrentPosition, Unit.AttackTargetType, out pDistance);
            return target;
        }
        
        private AbstractBattleMobileUnit GetClosestHero(out float pDistance)
        {
            // return type need not be cached here as the variable is out (i.e. made to Heap) on the caller stack.
            return Controller.MobileUnitManager.GetClosestDefenderHero(Unit.CurrentPosition, Unit.AttackTargetType, out pDistance);
        }

        #endregion

        #region Events

        private void OnUnitDead()
        {
            Machine.ChangeToState((int)BattleState.State.UnitDead);
        }

        private void OnTargetNotFound()
        {
            Machine.ChangeToState((int)BattleState.State.Idle);
        }

        #endregion

        #region Debug

        private enum TargetLevel {Favorite, RangeTarget, Any, Invalid}
        public override void FillDebugStateData (JALVEDOR.ZenriTia.StateMachine.StateDebugData pDebugData)
        {
            pDebugData.AddData("TargetLevel", targetLevelDebug.ToString());
        }

        #endregion
	}
}
