/*
 * Builds an attacking hero unit and runs it through a state machine. The constructor loads the
 * hero's data through ConstructInitialize. It then picks the Attack navigation mode, or Flying for
 * air units, and builds a ranged nav environment from the unit's speed, range and damage per
 * second. Last, it registers every state the unit can enter, keyed by the State enum. StartUnit
 * begins in Deployed, and Update runs the base logic and then one state-machine step each frame.
 */
using System;
using UnityEngine;
using JALVEDOR.ZenriTia.Data;
using JALVEDOR.ZenriTia.Asset;
using JALVEDOR.ZenriTia.Skill;
using JALVEDOR.ZenriTia.AI;
using JALVEDOR.ZenriTia.SharedData;
using JALVEDOR.ZenriTia.Buildings;
using JALVEDOR.ZenriTia.UI;

namespace JALVEDOR.ZenriTia.Battle
{
	/// <summary>
	/// Entity representing a player's controlled unit that can attack the enemy's units.
	/// </summary>
	public class BattleHeroAttackerMobileUnit : BattleHeroMobileUnit
	{
		public BattleHeroAttackerMobileUnit(BattleController pController, GameObject pSceneObject, Grid pGroundGrid,
			int pHeroType, int pUniqueIndexId, int pLevel, int pSkillLevel, int pTalentId, bool pIsPlayer)
			: base(pController, pSceneObject, pGroundGrid, pHeroType, pUniqueIndexId, pLevel, pSkillLevel, pTalentId, pIsPlayer)
		{
			// Must run first: it loads HeroData, which MoveType and Range read, and it sets
			// pathFollower.Speed, which is passed to the nav environment below.
			this.ConstructInitialize();
			
			NavGridEnvironment.Mode navMode = NavGridEnvironment.Mode.Attack;
			
			// Air units path with Flying mode, so walkability is ignored when searching.
			if (MoveType == UnitType.Air)
			{
				navMode = NavGridEnvironment.Mode.Flying;
			}
			
			navGridEnv = new RangedNavGridEnvironment(pGroundGrid, navMode, this.pathFollower.Speed, this.Range, this.DamagePerSecond);
			
			// Unlike the defender, attackers get building-related states (HittingBuilding,
			// MovingToBuilding) and a Deployed state, but no WaitingOrders state.
			this.StateMachine.AddState((int) BattleHeroMobileUnit.State.Deployed, 
				new AttackingHeroDeployedState(this.BattleController, this, this.StateMachine));
			this.StateMachine.AddState((int) BattleHeroMobileUnit.State.Dead,
				new UnitDeadState(this.BattleController, this, this.StateMachine));
			this.StateMachine.AddState((int) BattleHeroMobileUnit.State.Idle,
				new IdleState(this.BattleController, this, this.StateMachine));
			this.StateMachine.AddState((int) BattleHeroMobileUnit.State.Dying,
				new UnitDyingState(this.BattleController, this, this.StateMachine));
			this.StateMachine.AddState((int) BattleHeroMobileUnit.State.HittingBuilding, 
				new UnitHittingBuildingState(this.BattleController, this, this.StateMachine));
			this.StateMachine.AddState((int) BattleHeroMobileUnit.State.MovingToBuilding, 
				new UnitMovingToBuildingState(this.BattleController, this, this.StateMachine));
			this.StateMachine.AddState((int) BattleHeroMobileUnit.State.Hitting, 
				new UnitHittingUnitState(this.BattleController, this, this.StateMachine));
			this.StateMachine.AddState((int) BattleHeroMobileUnit.State.Moving, 
				new UnitMovingToUnitState(this.BattleController, this, this.StateMachine));
			this.StateMachine.AddState((int) BattleHeroMobileUnit.State.Coma,
				new ComaState(this.BattleController, this, this.StateMachine));
			this.StateMachine.AddState((int) BattleHeroMobileUnit.State.Zombie,
				new ZombieState(this.BattleController, this, this.StateMachine));
		}

		public override string DebugName
		{
			get { return "Attacking Hero " + HeroData.Name; }
		}

		public override JALVEDOR.ZenriTia.AI.NavGridEnvironment NavEnvironment
		{
			get { return this.navGridEnv; }
		}
		
		public override bool IsDefender
		{
			get { return false; }
		}
		
		public override void StartUnit()
		{
			base.StartUnit();
			// The base start runs before the machine enters Deployed, its first state.
			this.StateMachine.StartMachine((int) BattleHeroMobileUnit.State.Deployed);
		}

		public override void Update()
		{
			base.Update();
			this.StateMachine.UpdateMachine();
		}
		
		/// <summary>
		/// Left empty, so an attacking hero does nothing extra when it steps onto a wall tile.
		/// </summary>
		protected override void WallTileEntered(BuildingEntity wall)
		{
		}
		
		private NavGridEnvironment navGridEnv;
	}
}
