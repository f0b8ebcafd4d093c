/*
 * Lets code holding a StateMachine<int> read the attacker state ids as properties of the machine
 * itself, such as machine.kSTATE_DEAD, getting the int of the matching BattleState.AttackerState
 * value.
 */
using JALVEDOR.StateMachine;

namespace JALVEDOR.ZenriTia.Battle
{
    /// <summary>
    /// The kSTATE_* ids the soldier units register their states under, read through their
    /// StateMachine&lt;int&gt;; the values are those of BattleState.AttackerState.
    /// </summary>
    public static class BattleStateMachineIndices
    {
        /// <summary>
        /// The receiver pMachine is never read, so each property returns the same constant whatever
        /// machine it is called on.
        /// </summary>
        extension(StateMachine<int> pMachine)
        {
            public int kSTATE_DEPLOYED    { get { return (int) BattleState.AttackerState.Deployed; } }
            public int kSTATE_MOVING      { get { return (int) BattleState.AttackerState.MovingToBuilding; } }
            public int kSTATE_ATTACKING   { get { return (int) BattleState.AttackerState.AttackingBuilding; } }
            public int kSTATE_UNIT_MOVE   { get { return (int) BattleState.AttackerState.MovingToUnit; } }
            public int kSTATE_UNIT_ATTACK { get { return (int) BattleState.AttackerState.AttackingUnit; } }
            // Dying and Dead map to separate AttackerState values, so a unit can be in its dying
            // state before it reaches its dead state.
            public int kSTATE_DYING       { get { return (int) BattleState.AttackerState.Dying; } }
            public int kSTATE_DEAD        { get { return (int) BattleState.AttackerState.Dead; } }
            public int kSTATE_IDLE        { get { return (int) BattleState.AttackerState.Idle; } }
            public int kSTATE_COMA        { get { return (int) BattleState.AttackerState.Coma; } }
        }
    }
}
