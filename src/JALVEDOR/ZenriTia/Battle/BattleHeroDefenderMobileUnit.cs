/*
 * Builds a defending hero bound to a hero-base building. Like the attacker, it loads its data and
 * then picks Defence, or Flying for air units, as its nav mode. The building's
 * HeroHealthBonusPercent raises MaxHealth once at construction, and its HeroDamageBonusPercent
 * scales AttackPower on every read. The waiting and moving states receive the building. The
 * machine starts in WaitingOrders.
 */
using System;
using UnityEngine;
using JALVEDOR.ZenriTia.Data;
using JALVEDOR.ZenriTia.Asset;
using JALVEDOR.ZenriTia.Skill;
using JALVEDOR.ZenriTia.SharedData;
using JALVEDOR.ZenriTia.AI;
using JALVEDOR.ZenriTia.Buildings;
using JALVEDOR.ZenriTia.UI;
namespace JALVEDOR.ZenriTia.Battle
{
	/// <summary>
	/// Entity representing a player's defender unit that can attack soldiers.
	/// </summary>
	public class BattleHeroDefenderMobileUnit : BattleHeroMobileUnit
	{
		public BattleHeroDefenderMobileUnit(BattleController pController, GameObject pSceneObject, Grid pGroundGrid, 
			BattleHeroBaseBuildingEntity pHeroBaseEntity, int pHeroType,
			int pIndexID, int pLevel, int pSkillLevel, int pTalentId, bool pIsPlayer)
			: base(pController, pSceneObject, pGroundGrid, pHeroType, pIndexID, pLevel, pSkillLevel, pTalentId, pIsPlayer)
		{
			this.ConstructInitialize();
			
			// Set before the health scaling and the state registrations, both of which read it.
			BuildingEntity = pHeroBaseEntity;
			
			NavGridEnvironment.Mode navMode = NavGridEnvironment.Mode.Defence;
			if (MoveType == UnitType.Air)
			{
				navMode = NavGridEnvironment.Mode.Flying;
			}
			
			navGridEnv = new RangedNavGridEnvironment(pGroundGrid, navMode, this.pathFollower.Speed, this.Range, this.DamagePerSecond);

			// Example: a bonus of 25 gives 1.25, so a MaxHealth of 800 becomes 1000. RefillHealth
			// comes after the scaling so it works from the raised maximum.
			float healthPercent = 1f + BuildingEntity.HeroHealthBonusPercent / 100f;
			this.MaxHealth = this.MaxHealth * healthPercent;
			this.RefillHealth();
			
			// Both DefenderWaitingOrdersState and DefenderMovingToUnitState are given the base
			// building.
			this.StateMachine.AddState((int) BattleHeroMobileUnit.State.WaitingOrders, 
				new DefenderWaitingOrdersState(BuildingEntity, this.BattleController, this, this.StateMachine));
			this.StateMachine.AddState((int) BattleHeroMobileUnit.State.Dead,
				new UnitDeadState(this.BattleController, this, this.StateMachine));
			this.StateMachine.AddState((int) BattleHeroMobileUnit.State.Idle,
				new IdleState(this.BattleController, this, this.StateMachine));
			this.StateMachine.AddState((int) BattleHeroMobileUnit.State.Dying,
				new UnitDyingState(this.BattleController, this, this.StateMachine));
			this.StateMachine.AddState((int) BattleHeroMobileUnit.State.Moving, 
				new DefenderMovingToUnitState(BuildingEntity, this.BattleController, this, this.StateMachine));
			this.StateMachine.AddState((int) BattleHeroMobileUnit.State.Hitting, 
				new UnitHittingUnitState(this.BattleController, this, this.StateMachine));
			this.StateMachine.AddState((int) BattleHeroMobileUnit.State.Coma,
				new ComaState(this.BattleController, this, this.StateMachine));
			this.StateMachine.AddState((int) BattleHeroMobileUnit.State.Zombie,
				new ZombieState(this.BattleController, this, this.StateMachine));
		}

		public override string DebugName
		{
			get { return "Defending Hero " + HeroData.Name; }
		}
		
		public BattleHeroBaseBuildingEntity BuildingEntity { get; private set; }

		public override JALVEDOR.ZenriTia.AI.NavGridEnvironment NavEnvironment
		{
			get { return this.navGridEnv; }
		}
		
		public override bool IsDefender
		{
			get { return true; }
		}

		public override void StartUnit()
		{
			base.StartUnit();
			// Defenders start idle-waiting instead of Deployed.
			this.StateMachine.StartMachine((int) BattleHeroMobileUnit.State.WaitingOrders);
		}

		public override void Update()
		{
			base.Update();
			this.StateMachine.UpdateMachine();
		}
		
		public override float AttackPower
		{
			get 
			{ 
				float attackPower = base.AttackPower;
				// Example: a base power of 100 and a bonus of 20 give 120. The building's bonus is
				// read on each access, not cached.
				float damageIncreasePercent = 1f + BuildingEntity.HeroDamageBonusPercent / 100f;
				attackPower *= damageIncreasePercent;
				return attackPower;
			}
		}

		private NavGridEnvironment navGridEnv;
	}
}
