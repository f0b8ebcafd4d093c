/*
 * A freshly deployed unit checks on entry whether it is still alive and goes straight to the dead
 * state if not. Otherwise it picks a target once: the first live hero added through AddTargetHero,
 * or failing that the building passed to the constructor. Choosing the building hands the building
 * and the waypoint from InitTargetWaypoint to the moving-to-building state. Heroes and the
 * waypoint therefore have to be supplied before this state is entered. OnProcess and OnExit are
 * empty, so all the work happens in OnEnter.
 */
namespace JALVEDOR.ZenriTia.FightClub
{
    using System.Collections.Generic;
    using JALVEDOR.ZenriTia.Battle;
    using JALVEDOR.ZenriTia.Buildings;
    using JALVEDOR.StateMachine;

    /// <summary>
    /// The state of a unit right after being deployed.
    /// This state selects the first target for a building, and switches to a movement or an attack state.
    /// </summary>
    public class FightClubUnitDeployedState : BattleState
    {
        public FightClubUnitDeployedState(BattleController pController,
            AbstractBattleMobileUnit pMobileUnit,
            StateMachine<int> pMachine,
            BattleBuildingEntity pTargetBuilding)
            : base(pController, pMobileUnit, pMachine)
        {
            this.TargetBuilding = pTargetBuilding;
            TargetHeros = new List<FightClubMobileUnit>();
        }

        /// <summary>
        /// Forwarded to the moving state as the point the unit paths through before reaching the
        /// building.
        /// </summary>
        public Point2D TargetWaypoint { get; private set; }

        public BattleBuildingEntity TargetBuilding { get; private set; }

        public List<FightClubMobileUnit> TargetHeros { get; private set; } 
        
        #region State Interface
        public override void OnEnter()
        {
            if (!this.Unit.IsAlive)
            {
                this.OnUnitDead();
            }
            else
            {
                this.SelectTarget();
            }
        }

        public override void OnProcess()
        {
        }

        public override void OnExit()
        {
        }
        #endregion
        
        private void SelectTarget()
        {
            // Heroes are checked in the order they were added, and null or dead entries are
            // skipped; the building is the fallback only when no live hero is found.
            if ((null != TargetHeros) && (TargetHeros.Count > 0))
            {
                foreach (FightClubMobileUnit target in TargetHeros)
                {
                    if ((null != target) && target.IsAlive)
                    {
                        this.OnMobileUnitTargetSelected(target);
                        return;
                    }
                }
            }

            this.OnBuildingTargetSelected(this.TargetBuilding, TargetWaypoint);
        }

        protected void OnBuildingTargetSelected(BattleBuildingEntity pBuilding, Point2D pWaypoint)
        {
            this.Machine.ChangeToState((int)BattleUnitStateIndices.MOVING_TO_BUILDING);
            // The state registered at MOVING_TO_BUILDING must be a FightClubMovingToBuildingState;
            // if it is not, the as-cast yields null and the next call throws.
            FightClubMovingToBuildingState movingToBuilding = this.Machine.GetState((int)BattleUnitStateIndices.MOVING_TO_BUILDING) as FightClubMovingToBuildingState;
            movingToBuilding.InitializeWithWaypoint(pBuilding, pWaypoint);

            this.FaceBuilding(pBuilding);
        }

        private void OnUnitDead()
        {
            // The hero list is emptied before the switch, so this state keeps no hero references
            // once the unit is dead.
            TargetHeros.Clear();
            this.Machine.ChangeToState((int)BattleUnitStateIndices.DEAD);
        }

        public void AddTargetHero(FightClubMobileUnit pHero)
        {
            this.TargetHeros.Add(pHero);
        }

        public void InitTargetWaypoint(Point2D pWaypoint)
        {
            TargetWaypoint = pWaypoint;
        }
    }
}
