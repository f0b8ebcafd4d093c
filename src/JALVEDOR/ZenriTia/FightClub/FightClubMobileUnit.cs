/*
 * Arena hero unit built on BattleHeroMobileUnit. The constructor records the team, doubles
 * MaxHealth, runs the talent initialization check and refills health, so the unit starts at its
 * doubled maximum. It then builds a ranged navigation environment and registers every state the
 * machine uses. StartUnit enters the deployed state and Update ticks the machine. AddTargetHero
 * and InitTargetWaypoint forward to specific states and rely on the types registered here.
 */
using System;
using UnityEngine;
using JALVEDOR.ZenriTia.AI;
using JALVEDOR.ZenriTia.Battle;
using JALVEDOR.ZenriTia.Buildings;

namespace JALVEDOR.ZenriTia.FightClub {
	public class FightClubMobileUnit : BattleHeroMobileUnit {
	
		private NavGridEnvironment navGridEnv;
		private bool isDefender;
	
		public FightClubMobileUnit(BattleController pController, GameObject pSceneObject, Grid pGroundGrid, int pHeroType, int pUniqueIndexId, int pLevel, int pSkillLevel, int pTalentId, BattleBuildingEntity pTargetBuilding, FightClubConsts.Team pTeam, bool pIsPlayer = false) : base(pController, pSceneObject, pGroundGrid, pHeroType, pUniqueIndexId, pLevel, pSkillLevel, pTalentId, pIsPlayer) {
			
			// Any team other than Defender is treated as the attacking side.
			isDefender = pTeam == FightClubConsts.Team.Defender;
			
			ConstructInitialize();
			
			// we double the base hero health here
			// this is for FightClubs only and therefore all tests
			// concerning hero health must take into account the doubled amount
			MaxHealth = MaxHealth*2;
			
			// Runs after the health doubling. RefillHealth comes after both, so current health
			// starts at the final maximum.
			TalentController.TalentProcessor.CheckOnInitialization();
			
			RefillHealth();
			
			// Both teams use Attack mode. The environment is built from this unit's speed, range
			// and damage per second.
			NavGridEnvironment.Mode mode = NavGridEnvironment.Mode.Attack;
			
			navGridEnv = new RangedNavGridEnvironment(pGroundGrid, mode, pathFollower.Speed, Range, DamagePerSecond);
			
			// The deployed and building-movement states are FightClub-specific. The casts in
			// AddTargetHero and InitTargetWaypoint depend on these exact registrations.
			StateMachine.AddState(StateDeployed, new FightClubUnitDeployedState(BattleController, this, StateMachine, pTargetBuilding));
			StateMachine.AddState(StateDead, new UnitDeadState(BattleController, this, StateMachine));
			
			StateMachine.AddState(StateIdle, new IdleState(BattleController, this, StateMachine));
			StateMachine.AddState(StateDying, new UnitDyingState(BattleController, this, StateMachine));
			
			StateMachine.AddState(StateHittingBuilding, new FightClubUnitHittingBuildingState(BattleController, this, StateMachine));
			StateMachine.AddState(StateMovingToBuilding, new FightClubMovingToBuildingState(BattleController, this, StateMachine));
			
			StateMachine.AddState(StateHittingUnit, new UnitHittingUnitState(BattleController, this, StateMachine));
			StateMachine.AddState(StateMovingToUnit, new UnitMovingToUnitState(BattleController, this, StateMachine));
			
			StateMachine.AddState(StateComa,  new ComaState(BattleController, this, StateMachine));
		}

		public override string DebugName {
			get {
				string defenderPrefix = IsDefender ? "Defending" : "Attacking";
				return defenderPrefix + " Hero " + HeroData.Name;
			}
		}

		public override NavGridEnvironment NavEnvironment {
			get {
				return navGridEnv;
			}
		}

		public override bool IsDefender {
			get {
				return isDefender;
			}
		}

		// talents are initialized in the constructor 
		protected override void CheckTalentInitialization() { 
			// intentionally empty
		}

		public override void StartUnit() {
			base.StartUnit();
			// The machine is started only here, after base.StartUnit, and always begins in
			// StateDeployed.
			StateMachine.StartMachine(StateDeployed);
		}

		public override void Update() {
			base.Update();
			StateMachine.UpdateMachine();
		}
	
		public void AddTargetHero(FightClubMobileUnit pHero) {
			// This is a hard cast, so it throws if StateDeployed is registered with a different
			// type.
			FightClubUnitDeployedState deployedState = (FightClubUnitDeployedState) StateMachine.GetState(StateDeployed);
			deployedState.AddTargetHero (pHero);
			
			// The same target is also given to the building-movement state, so both states know
			// about it.
			FightClubMovingToBuildingState movingToTargetState = (FightClubMovingToBuildingState) StateMachine.GetState(StateMovingToBuilding);
			movingToTargetState.AddTargetHero (pHero);
		}
	
		public void InitTargetWaypoint(Point2D pWaypoint) {
			FightClubUnitDeployedState deployedState = (FightClubUnitDeployedState) StateMachine.GetState(StateDeployed);
			deployedState.InitTargetWaypoint (pWaypoint);
		}
	}
}
