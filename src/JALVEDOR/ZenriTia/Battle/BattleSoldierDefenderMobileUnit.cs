/*
 * A defending soldier tied to the army camp building it comes from. It chooses defence or flying
 * pathing and keeps the camp, which also supplies ArmyCampBaseId through its IndexId. Several
 * states receive the camp. Unlike the attacker, it registers no building-attack or building-move
 * states, so it only waits for orders and fights units.
 */
using UnityEngine;

using JALVEDOR.ZenriTia.AI;
using JALVEDOR.ZenriTia.Data;
using JALVEDOR.ZenriTia.GameConfiguration;
using JALVEDOR.ZenriTia.Buildings;

namespace JALVEDOR.ZenriTia.Battle
{
public class BattleSoldierDefenderMobileUnit : BattleSoldierMobileUnit
{
    public override string DebugName{ get{ return "Defending Soldier " + this.SoldierData.Name; } } 
    public override NavGridEnvironment NavEnvironment{ get{ return this.navGridEnv; } }

    public override bool IsDefender{ get{ return true; } }
    public override int ArmyCampBaseId{ get{ return this.BuildingEntity.IndexId; } }

    public BattleSoldierDefenderMobileUnit(BattleController pController, 
                                           GameObject pSceneObject, 
                                           Grid pGroundGrid,
                                           BattleArmyCampBuildingEntity pArmyCampEntity,
                                           int pSoldierType, 
                                           int pLevel, 
                                           bool pIsPlayer)
        : base(pController, pSceneObject, pGroundGrid, pSoldierType, pLevel, pIsPlayer)
    {
        // Air units switch to Flying; all other move types keep Defence mode.
        NavGridEnvironment.Mode navMode = NavGridEnvironment.Mode.Defence;
        if (MoveType == UnitType.Air)
        {
            navMode = NavGridEnvironment.Mode.Flying;
        }

        this.navGridEnv = new RangedNavGridEnvironment(pGroundGrid, navMode, this.pathFollower.Speed, this.Range, this.DamagePerSecond);

        // This must be set before the AddState calls below, because the waiting and moving states
        // receive BuildingEntity as an argument.
        this.BuildingEntity = pArmyCampEntity;

        // The deployed key maps to a state that waits for orders, not to an attack state, so
        // StartUnit leaves a defender idle at its camp.
        this.StateMachine.AddState(StateMachine.kSTATE_DEPLOYED,    new DefenderWaitingOrdersState(this.BuildingEntity, this.BattleController, this, this.StateMachine) );
        this.StateMachine.AddState(StateMachine.kSTATE_DEAD,        new UnitDeadState(this.BattleController, this, this.StateMachine) );
        this.StateMachine.AddState(StateMachine.kSTATE_IDLE,        new IdleState(this.BattleController, this, this.StateMachine) );
        this.StateMachine.AddState(StateMachine.kSTATE_DYING,       new UnitDyingState(this.BattleController, this, this.StateMachine) );
        // Moving to a unit also gets the camp, so defender movement can depend on where its camp
        // is.
        this.StateMachine.AddState(StateMachine.kSTATE_UNIT_MOVE,   new DefenderMovingToUnitState(this.BuildingEntity, this.BattleController, this, this.StateMachine) );
        this.StateMachine.AddState(StateMachine.kSTATE_UNIT_ATTACK, new UnitHittingUnitState(this.BattleController, this, this.StateMachine) );
        this.StateMachine.AddState(StateMachine.kSTATE_COMA,        new ComaState(this.BattleController, this, this.StateMachine) );
    }

    public override void StartUnit()
    {
        base.StartUnit();
        // Starting in the deployed state means the machine begins in DefenderWaitingOrdersState.
        this.StateMachine.StartMachine(StateMachine.kSTATE_DEPLOYED);
    }

    public override void Update()
    {
        base.Update();
        this.StateMachine.UpdateMachine();
    }

    public BattleArmyCampBuildingEntity BuildingEntity{ get; private set; }   
    private NavGridEnvironment navGridEnv;
}
}
