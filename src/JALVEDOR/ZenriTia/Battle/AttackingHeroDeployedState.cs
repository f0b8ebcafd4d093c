/*
 * Battle state that picks one attack target for a deployed attacking hero when it is entered. A
 * dead unit switches the machine to UnitDead; otherwise, unless the base battle-finished check
 * returns true, SelectTarget runs once. It first looks for the nearest defender unit or defensive
 * building within the HeroPriorityTargetRange setting, then falls back to the nearest defender
 * building or unit at any distance. The pick goes to OnBuildingTargetSelected or
 * OnMobileUnitTargetSelected, and the machine switches to Idle when nothing is found. Distances
 * are squared throughout, so ranges are compared against their square.
 */
using JALVEDOR.ZenriTia.Buildings;
using JALVEDOR.ZenriTia.Data;
using JALVEDOR.ZenriTia.SharedData;
using JALVEDOR.ZenriTia.StateMachine;
using JALVEDOR.DC;
using JALVEDOR.StateMachine;

namespace JALVEDOR.ZenriTia.Battle
{
	public class AttackingHeroDeployedState: BattleState
	{
	    /// <summary>
	    /// Read from the DataCenter battle settings once at construction; SelectTarget uses its
	    /// HeroPriorityTargetRange.
	    /// </summary>
	    private BattleSettingsData settingsData;
        /// <summary>
        /// Null when the unit passed to the constructor is not a BattleHeroMobileUnit, because of
        /// the as cast.
        /// </summary>
        private BattleHeroMobileUnit heroUnit;
        /// <summary>
        /// Only the constructor assigns this, so FillDebugStateData always reports Favorite.
        /// </summary>
        private TargetLevel targetLevel;

		public AttackingHeroDeployedState(BattleController pController, AbstractBattleMobileUnit pMobileUnit, StateMachine<int> pMachine)
            : base(pController, pMobileUnit, pMachine)
		{
		    heroUnit = pMobileUnit as BattleHeroMobileUnit;
		    targetLevel = TargetLevel.Favorite;

            DataContainer<BattleSettingsData> settingsData = DataCenter.Instance.GetData<BattleSettingsData>(BattleSettingsData.BATTLE_SETTINGS);
            this.settingsData = settingsData.Data;
		}

		#region IState implementation

		public override void OnEnter ()
		{
		    // A unit that is already dead never selects a target; the machine moves straight to
		    // UnitDead.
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

        // returns true if selected any target, false otherwise.
        private bool SelectTarget()
        {
            // check for target within priority range
            IAttackableEntity entity = CheckAttackerEntitiesInRange(settingsData.HeroPriorityTargetRange);

            bool result = false;

            // No priority target within range, so the closest defender building or unit at any
            // distance is taken; its squared distance is not used here.
            if (entity == null)
            {
                float distanceSquared;
                entity = GetClosestTarget(out distanceSquared);
            }

            if (entity == null)
            {
                OnTargetNotFound();
            }
            else
            {
                // The entity's runtime type decides which handler receives it; result stays false
                // only for an IAttackableEntity that is neither a building nor a mobile unit.
                var building = entity as BattleBuildingEntity;
                if (building != null)
                {
                    OnBuildingTargetSelected(building);
                    result = true;
                }
                if (result == false)
                {
                    var unit = entity as AbstractBattleMobileUnit;
                    if (unit != null)
                    {
                        OnMobileUnitTargetSelected(unit);
                        result = true;
                    }
                }
                if (result == false)
                {
                    // shouldn't you never hit this
                    OnTargetNotFound();
                }
            }

            // OnEnter discards this value; a missing target has already switched the machine to
            // Idle.
            return result;
        }

        /// <summary>
        /// Returns the nearer of the closest defender unit (soldier or hero) and the closest
        /// defensive building, but only within pRange; the unit wins ties. Example with pRange 5
        /// (25 squared): a unit at 16 and a building at 30 keeps the unit, and 16 is within 25 so
        /// it is returned; a unit at 36 and a building at 30 picks the building, but 30 exceeds 25
        /// so null is returned.
        /// </summary>
        private IAttackableEntity CheckAttackerEntitiesInRange(float pRange)
        {
            float distanceSquared;
            float distanceSquared_;
            IAttackableEntity unitTarget = CheckUnitTargets(AttackPriority.Any, out distanceSquared);
            IAttackableEntity buildingTarget = CheckBuildingTargets(AttackPriority.DefenceBuilding, out distanceSquared_);

            if (distanceSquared_ < distanceSquared)
            {
                unitTarget = buildingTarget;
                distanceSquared = distanceSquared_;
            }

            if (unitTarget == null || distanceSquared > pRange * pRange)
            {
                distanceSquared = float.MaxValue;
                unitTarget = null;
            }
            return unitTarget;
        }
		
		/// <summary>
		/// Takes the closest unit matching pPriority, replaces it with the closest defensive
		/// building when that is strictly nearer for Any, AnyBuilding or DefenceBuilding, and if
		/// still empty takes the closest building matching the priority. For DefenceBuilding the
		/// unit lookup leaves float.MaxValue, so any defensive building reported nearer than that
		/// wins.
		/// </summary>
		private IAttackableEntity CheckTargetByPriority(AttackPriority pPriority)
        {
            IAttackableEntity target = null;
            float distanceSquared;
            AbstractBattleMobileUnit unitTarget = CheckUnitTargets(pPriority, out distanceSquared);
            if (unitTarget != null)
            {
                target = unitTarget;
            }
            if (pPriority == AttackPriority.Any || pPriority == AttackPriority.AnyBuilding || pPriority == AttackPriority.DefenceBuilding)
            {
                float distanceToUnit0;
                BattleBuildingEntity defenceBuildingEntity = CheckBuildingTargets(AttackPriority.DefenceBuilding, out distanceToUnit0);
                if (distanceToUnit0 < distanceSquared)
                {
                    target = defenceBuildingEntity;
                }
            }
            if (target == null)
            {
                BattleBuildingEntity buildingTarget = CheckBuildingTargets(pPriority, out distanceSquared);
                if (buildingTarget != null)
                {
                    target = buildingTarget;
                }
            }
            return target;
        }
        
        private BattleBuildingEntity CheckBuildingTargets(AttackPriority pPriority, out float pDistanceToUnitSquared)
        {
            // there is no reason to cache the pDistanceToUnitSquared, since we do not use the outcome.
            BattleBuildingEntity entity = null;
            pDistanceToUnitSquared = float.MaxValue;
            // Unit priorities (AirUnit, GroundSoldier, Hero) match no case and return null with
            // float.MaxValue; Any is treated like AnyBuilding.
            switch (pPriority)
            {
                case AttackPriority.DefenceBuilding:
                    entity = Controller.BuildingManager.GetClosestDefensiveBuilding(Unit.CurrentPosition, out pDistanceToUnitSquared);
                    break;
                case AttackPriority.ResourceBuilding:
                    entity = Controller.BuildingManager.GetClosestResourcesBuilding(Unit.CurrentPosition, out pDistanceToUnitSquared);
                    break;
                case AttackPriority.Any:
                case AttackPriority.AnyBuilding:
                    entity = Controller.BuildingManager.GetClosestDefenderBuilding(Unit.CurrentPosition, out pDistanceToUnitSquared);
                    break;
            }
            return entity;
        }
        
        private AbstractBattleMobileUnit CheckUnitTargets(AttackPriority pPriority, out float pDistanceToUnitSquared)
        {
            AbstractBattleMobileUnit entity = null;
            pDistanceToUnitSquared = float.MaxValue;
            // Building priorities match no case and return null with float.MaxValue.
            switch (pPriority)
            {
                case AttackPriority.AirUnit:
                    // Air soldiers are looked up only when this unit can attack Air or Any;
                    // GroundSoldier below does not check the attack target type.
                    if (Unit.AttackTargetType == UnitType.Air || Unit.AttackTargetType == UnitType.Any)
                        entity = Controller.MobileUnitManager.GetClosestDefenderSoldier(Unit.CurrentPosition, UnitType.Air, out pDistanceToUnitSquared);
                    break;
                case AttackPriority.GroundSoldier:
                    entity = Controller.MobileUnitManager.GetClosestDefenderSoldier(Unit.CurrentPosition, UnitType.Ground, out pDistanceToUnitSquared);
                    break;
                case AttackPriority.Hero:
                    entity = Controller.MobileUnitManager.GetClosestDefenderHero(Unit.CurrentPosition, Unit.AttackTargetType, out pDistanceToUnitSquared);
                    break;
                case AttackPriority.Any:
                    entity = GetClosestUnit(out pDistanceToUnitSquared);
                    break;
            }
            return entity;
        }
        
        /// <summary>
        /// The closest unit replaces the closest building only when it is non-null and strictly
        /// nearer, so ties go to the building. Example: building at 9 and unit at 4 returns the
        /// unit with 4; both at 9 returns the building. The result is null when neither lookup
        /// finds anything.
        /// </summary>
        private IAttackableEntity GetClosestTarget(out float pDistanceSquared)
        {
            float distanceBuildingSquared = float.MaxValue;
            float distanceUnitSquared = float.MaxValue;
            IAttackableEntity building = GetClosestBuilding(out distanceBuildingSquared);
            AbstractBattleMobileUnit unit = GetClosestUnit(out distanceUnitSquared);

            if (unit != null && distanceUnitSquared < distanceBuildingSquared)
            {
                distanceBuildingSquared = distanceUnitSquared;
                building = unit;
            }
            pDistanceSquared = distanceBuildingSquared;
            return building;
        }
        
        private BattleBuildingEntity GetClosestBuilding(out float pDistanceSquared)
        {
            // There is no point to inline call (and GC) as the variable is out (i.e. made to Heap) on the caller stack.
            return Controller.BuildingManager.GetClosestDefenderBuilding(Unit.CurrentPosition, out pDistanceSquared);
        }
        
        /// <summary>
        /// The hero replaces the soldier only when it exists and is strictly nearer, so on ties or
        /// with no hero the soldier and its distance are reported.
        /// </summary>
        private AbstractBattleMobileUnit GetClosestUnit(out float pDistanceSquared)
        {
            float soldierDistanceSquared;
            AbstractBattleMobileUnit soldier = Controller.MobileUnitManager.GetClosestDefenderSoldier(Unit.CurrentPosition, Unit.AttackTargetType, out soldierDistanceSquared);
            float heroDistanceSquared;
            AbstractBattleMobileUnit hero = Controller.MobileUnitManager.GetClosestDefenderHero(Unit.CurrentPosition, Unit.AttackTargetType, out heroDistanceSquared);
            
            AbstractBattleMobileUnit target = soldier;
            pDistanceSquared = soldierDistanceSquared;
            if (hero != null && heroDistanceSquared < pDistanceSquared)
            {
                target = hero;
                pDistanceSquared = heroDistanceSquared;
            }
            
            return target;
        }
        
        private AbstractBattleMobileUnit GetClosestSoldier(out float pDistanceSquared)
        {
            AbstractBattleMobileUnit target = Controller.MobileUnitManager.GetClosestDefenderSoldier(Unit.CurrentPosition, Unit.AttackTargetType, out pDistanceSquared);
            return target;
        }
        
        private AbstractBattleMobileUnit GetClosestHero(out float pDistanceSquared)
        {
            AbstractBattleMobileUnit target = Controller.MobileUnitManager.GetClosestDefenderHero(Unit.CurrentPosition, Unit.AttackTargetType, out pDistanceSquared);
            return target;
        }

        #endregion

        #region Events

        private void OnUnitDead()
        {
            // Death ends targeting; the UnitDead state takes over.
            Machine.ChangeToState((int)BattleState.State.UnitDead);
        }

        private void OnTargetNotFound()
        {
            // With no target the unit falls back to Idle.
            Machine.ChangeToState((int)BattleState.State.Idle);
        }

        #endregion

        #region Debug

        private enum TargetLevel {Favorite, RangeTarget, Any, Invalid}
        /// <summary>
        /// Adds one TargetLevel entry to the debug snapshot.
        /// </summary>
        public override void FillDebugStateData (JALVEDOR.ZenriTia.StateMachine.StateDebugData pDebugData)
        {
            pDebugData.AddData("TargetLevel", targetLevel.ToString());
        }

        #endregion
    }
}
