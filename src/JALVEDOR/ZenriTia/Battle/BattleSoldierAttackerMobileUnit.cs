/*
 * An attacking soldier for battle: picks how it moves, builds its pathing environment and
 * registers the states that drive its behaviour. The constructor registers the states, StartUnit
 * starts the machine in the deployed state, and each Update runs the base update and then one
 * machine step. Air units fly over the grid and all other units path in attack mode. The army camp
 * id passed to the constructor is kept and exposed unchanged.
 */
using UnityEngine;

using JALVEDOR.AI;

using JALVEDOR.ZenriTia.AI;
using JALVEDOR.ZenriTia.Data;
using JALVEDOR.ZenriTia.GameConfiguration;
using JALVEDOR.ZenriTia.Battle;
using JALVEDOR.ZenriTia.Buildings;

namespace JALVEDOR.ZenriTia.Battle
{
public class BattleSoldierAttackerMobileUnit : BattleSoldierMobileUnit
{
    public override string DebugName{ get{ return "Attacking Soldier " + this.SoldierData.Name; } }
    public override NavGridEnvironment NavEnvironment{ get{ return this.navGridEnv; } }

    public override bool IsDefender{ get{ return false; } }
    public override int ArmyCampBaseId{ get{ return this.armyCampBaseId; } }

    public BattleSoldierAttackerMobileUnit(BattleController pController, 
                                           GameObject pSceneObject, 
                                           Grid pGroundGrid, 
                                           int pSoldierType, 
                                           int pLevel, 
                                           int pArmyCampBaseId, 
                                           bool pIsPlayer)
    : base(pController, pSceneObject, pGroundGrid, pSoldierType, pLevel, pIsPlayer)
    {
        // Only air units change the mode, to Flying; every other move type keeps Attack.
        NavGridEnvironment.Mode navMode = NavGridEnvironment.Mode.Attack;
        if (MoveType == UnitType.Air)
        {
            navMode = NavGridEnvironment.Mode.Flying;
        }

        // The environment reads the path follower's speed, Range and DamagePerSecond, so those
        // must already be set when the base constructor returns.
        this.navGridEnv = new RangedNavGridEnvironment(pGroundGrid, navMode, this.pathFollower.Speed, this.Range, this.DamagePerSecond);

        this.armyCampBaseId = pArmyCampBaseId;
        // All states share the same controller, unit and machine. The attacker has both the
        // building pair (ATTACKING, MOVING) and the unit pair (UNIT_ATTACK, UNIT_MOVE), so it can
        // go after buildings as well as units.
        this.StateMachine.AddState(StateMachine.kSTATE_DEPLOYED,   new AttackingSoldierDeployedState(this.BattleController, this, this.StateMachine) );
        this.StateMachine.AddState(StateMachine.kSTATE_DEAD,       new UnitDeadState(this.BattleController, this, this.StateMachine) );
        this.StateMachine.AddState(StateMachine.kSTATE_IDLE,       new IdleState(this.BattleController, this, this.StateMachine) );
        this.StateMachine.AddState(StateMachine.kSTATE_DYING,      new UnitDyingState(this.BattleController, this, this.StateMachine) );
        this.StateMachine.AddState(StateMachine.kSTATE_ATTACKING,  new UnitHittingBuildingState(this.BattleController, this, this.StateMachine) );
        this.StateMachine.AddState(StateMachine.kSTATE_MOVING,     new UnitMovingToBuildingState(this.BattleController, this, this.StateMachine) );
        this.StateMachine.AddState(StateMachine.kSTATE_UNIT_ATTACK, new UnitHittingUnitState(this.BattleController, this, this.StateMachine) );
        this.StateMachine.AddState(StateMachine.kSTATE_UNIT_MOVE,   new UnitMovingToUnitState(this.BattleController, this, this.StateMachine) );
        this.StateMachine.AddState(StateMachine.kSTATE_COMA,       new ComaState(this.BattleController, this, this.StateMachine) );
    }

    public override void StartUnit()
    {
        base.StartUnit();
        // The base setup runs first, then the machine enters the deployed state, which must be one
        // of the keys registered in the constructor.
        this.StateMachine.StartMachine(StateMachine.kSTATE_DEPLOYED);
    }

    public override void Update()
    {
        base.Update();
        // One machine step runs after the base update in every frame, so states see this frame's
        // base changes.
        this.StateMachine.UpdateMachine();
    }

    /// <summary>
    /// Left empty on purpose: an attacker reacts to nothing when it enters a wall tile.
    /// </summary>
    protected override void WallTileEntered(BuildingEntity wall)
    {
    }

    private NavGridEnvironment navGridEnv;
    private int armyCampBaseId;
}
}
