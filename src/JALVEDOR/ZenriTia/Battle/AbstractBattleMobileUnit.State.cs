/*
 * Gives the battle unit's state machine named int ids, each cast from a BattleState attacker or
 * defender value so the ids match those enums. It also adds protected State-prefixed copies for
 * subclasses.
 */
namespace JALVEDOR.ZenriTia.Battle
{
	public abstract partial class AbstractBattleMobileUnit
	{
		/// <summary>
		/// State ids of a battle unit's machine, with the values of BattleState.AttackerState and
		/// BattleState.DefenderState (Deployed and WaitingOrders share 0).
		/// </summary>
		public static class State
		{
			public const int Deployed         = (int) BattleState.AttackerState.Deployed;
			public const int WaitingOrders    = (int) BattleState.DefenderState.WaitingOrders;
			public const int MovingToBuilding = (int) BattleState.AttackerState.MovingToBuilding;
			public const int MovingToUnit     = (int) BattleState.AttackerState.MovingToUnit;
			/// <summary>
			/// Moving takes the same value as MovingToUnit, so the two read as one state.
			/// </summary>
			public const int Moving           = (int) BattleState.AttackerState.MovingToUnit;
			public const int MovingToWaypoint = (int) BattleState.AttackerState.MovingToWaypoint;
			/// <summary>
			/// The Hitting names map to the enum's AttackingBuilding and AttackingUnit values.
			/// </summary>
			public const int HittingBuilding  = (int) BattleState.AttackerState.AttackingBuilding;
			public const int Hitting          = (int) BattleState.AttackerState.AttackingUnit;
			public const int Dying            = (int) BattleState.AttackerState.Dying;
			public const int Dead             = (int) BattleState.AttackerState.Dead;
			public const int Idle             = (int) BattleState.AttackerState.Idle;
			public const int Coma             = (int) BattleState.AttackerState.Coma;
			public const int Zombie           = (int) BattleState.AttackerState.Zombie;
		}

		/// <summary>
		/// The ids a hero's machine is switched to from outside (a revive goes to Idle).
		/// </summary>
		public static class HeroStateType
		{
			/// <summary>
			/// Equal to State.Idle, so a hero switched here lands in the ordinary idle state.
			/// </summary>
			public const int Idle = State.Idle;
		}

		/// <summary>
		/// Each shorthand equals the State member of the same name, except StateHittingUnit, which
		/// takes State.Hitting. Being const, they can serve as switch case labels.
		/// </summary>
		protected const int StateDeployed         = State.Deployed;
		protected const int StateMovingToBuilding = State.MovingToBuilding;
		protected const int StateHittingBuilding  = State.HittingBuilding;
		protected const int StateMovingToUnit     = State.MovingToUnit;
		protected const int StateHittingUnit      = State.Hitting;
		protected const int StateDying            = State.Dying;
		protected const int StateDead             = State.Dead;
		protected const int StateIdle             = State.Idle;
		protected const int StateComa             = State.Coma;
	}
}
