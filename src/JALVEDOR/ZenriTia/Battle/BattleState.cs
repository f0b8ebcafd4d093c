/*
 * Base class for the unit battle states, each run by an int-keyed StateMachine. Every state keeps
 * the controller, its unit and the machine, and subclasses implement OnEnter, OnProcess and
 * OnExit. Each protected helper switches the machine to a moving state for the chosen target,
 * fetches that state instance by the same key and passes it the target. The nested enums supply
 * the int keys. AttackerState, DefenderState and GeneralState give their shared states the same
 * numbers, so Dying, for example, is key 300 in all three.
 */
namespace JALVEDOR.ZenriTia.Battle
{
    using JALVEDOR.ZenriTia.Buildings;
    using JALVEDOR.ZenriTia.StateMachine;
    using JALVEDOR.StateMachine;

    public abstract partial class BattleState : IDebugState, IState
    {
        /// <summary>
        /// The unit this state drives, set once in the constructor and used by every helper below.
        /// </summary>
        protected AbstractBattleMobileUnit Unit { get; private set; }
        protected BattleController Controller { get; private set; }
        /// <summary>
        /// Keys are the int values of the nested enums below.
        /// </summary>
        protected StateMachine<int> Machine { get; private set; }

        public BattleState(BattleController pController, AbstractBattleMobileUnit pMobileUnit, StateMachine<int> pMachine)
        {
            Controller = pController;
            Unit = pMobileUnit;
            Machine = pMachine;
        }
        
        public virtual void Dispose()
        {
            // override if you need to dispose some data related to the state    
        }

        public abstract void OnEnter();
        public abstract void OnProcess();
        public abstract void OnExit();

        public virtual void FillDebugStateData(StateDebugData pDebugData)
        {
            
        }

        // UNITS OR STRUCTURES behaviors
        protected void OnBuildingTargetSelected(BattleBuildingEntity pBuilding)
        {
            // The machine is switched first, and the moving state is then set up by calling
            // Initialize on the instance registered under the same key.
            Machine.ChangeToState((int) AttackerState.MovingToBuilding);
            UnitMovingToBuildingState nextState = Machine.GetState((int) AttackerState.MovingToBuilding) as UnitMovingToBuildingState;

            nextState.Initialize(pBuilding);

            // The unit turns toward the building's center at once, before the moving state runs.
            FaceBuilding(pBuilding);
        }
        
        /// <summary>
        /// In the wall variant the moving state keeps the wall, the tile aimed at in it and the
        /// target the unit really wants, so it can go on to that target once the wall is destroyed.
        /// </summary>
        protected void OnWallTargetSelected(BattleBuildingEntity pWallBuilding, Point2D pWallAimedTile, IAttackableEntity pDesiredTarget)
        {
            Machine.ChangeToState((int) AttackerState.MovingToBuilding);
            UnitMovingToBuildingState nextState = Machine.GetState((int) AttackerState.MovingToBuilding) as UnitMovingToBuildingState;

            nextState.InitializeWithWall(pWallBuilding, pDesiredTarget, pWallAimedTile);

            FaceBuilding(pWallBuilding);
        }

        protected void FaceBuilding(BattleBuildingEntity pBuilding)
        {
            // The center is the top-left corner plus half the size, halved by a shift and rounded
            // down: top-left (10,4) with size (3,3) gives (11,5).
            Unit.FacePoint(new Point2D(pBuilding.TopLeftCoords.x + (pBuilding.Size.x >> 1), pBuilding.TopLeftCoords.y + (pBuilding.Size.y >> 1)));
        }

        protected void OnMobileUnitTargetSelected(AbstractBattleMobileUnit pUnit)
        {
            Machine.ChangeToState((int) AttackerState.MovingToUnit);
            UnitMovingToUnitState nextState = Machine.GetState((int) AttackerState.MovingToUnit) as UnitMovingToUnitState;

            nextState.Initialize(pUnit);

            Unit.FacePoint(pUnit.CurrentPosition);
        }

        /// <summary>
        /// Unlike the other helpers, this one makes no facing call.
        /// </summary>
        protected void OnWaypointTargetSelected(Point2D pWaypoint)
        {
            Machine.ChangeToState((int) AttackerState.MovingToWaypoint);
            UnitMovingToWaypointState nextState = Machine.GetState((int) AttackerState.MovingToWaypoint) as UnitMovingToWaypointState;

            nextState.Initialize(pWaypoint);
        }

        // Useful method
        protected bool CheckOnBattleFinished()
        {
            // Whenever Controller.IsBattleStarted is false the battle counts as over, so the unit
            // is sent to Idle and true is returned.
            bool battleIsOver = !Controller.IsBattleStarted;
            if (battleIsOver)
            {
                Machine.ChangeToState((int) AttackerState.Idle);
            }

            return battleIsOver;
        }
        
        // Constant state defines
        public enum AttackerState
        {
            Deployed          = 0,
            MovingToBuilding  = 1,
            MovingToUnit      = 100,
            MovingToWaypoint  = 101,
            AttackingBuilding = 102,
            AttackingUnit     = 200,
            Dying             = 300,
            Dead              = 400,
            Idle              = 500,
            Coma              = 600,
            Zombie            = 700
        }

        public enum DefenderState
        {
            WaitingOrders = 0,
            MovingToUnit  = 100,
            AttackingUnit = 200,
            Dying         = 300,
            Dead          = 400,
            Idle          = 500,
            Coma          = 600,
            Zombie        = 700
        }

        public enum GeneralState
        {
            Waiting         = 0,
            MovingToUnit    = 100,
            AttackingUnit   = 200,
            
            Dying   = 300,
            Dead    = 400,
            Idle    = 500,
            Coma    = 600,
            Zombie  = 700
        }
    }
}
