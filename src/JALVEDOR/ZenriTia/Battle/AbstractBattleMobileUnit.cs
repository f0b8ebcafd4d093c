/*
 * Base for battle units that move on a grid. It tracks health and modifiers, drives per-frame
 * movement and animation, and turns coma, zombie and stop requests into state machine changes.
 * Update advances the path follower, mesh animator, animation events and modifier tracker with
 * BattleUtils.Time. Health changes are clamped and then pushed by the subclass's UpdateSharedData
 * into the BattleData container read at construction. StartUnit hooks the animator's loop and
 * finish events, so a stop asked for with RequestStopUnit takes effect when an animation ends.
 */
namespace JALVEDOR.ZenriTia.Battle
{
	using System;
	using JALVEDOR.ZenriTia.AI;
	using JALVEDOR.ZenriTia.Buildings;
	using JALVEDOR.ZenriTia.Data;
	using JALVEDOR.ZenriTia.SharedData;
	using JALVEDOR.ZenriTia.Skill;
	using JALVEDOR.ZenriTia.Skill.SpellEffectModifier;
	using JALVEDOR.ZenriTia.Units;
	using JALVEDOR.StateMachine;
	using JALVEDOR.DC;
	using UnityEngine;

	using Debug = JALVEDOR.Tools.Debug;
	
	public abstract partial class AbstractBattleMobileUnit : MobileUnit, IAttackableEntity, IAttackerEntity, IAttributeModifiableEntity, IComableEntity
	{
		public const float MOVING_SPEED_MULTIPLIER = 0.01f;
		public const float ROTATION_SPEED_MULTIPLIER = 1.8f;
		
		/// <summary>
		/// Shared by all instances; each constructor takes the current value and increments it, so
		/// units get DebugIds 0, 1, 2 in creation order.
		/// </summary>
		private static int debugId = 0;
		
		public event Action<AbstractBattleMobileUnit>	MobileUnitKilled;
		public event EntityDamage						EntityWasHitEvent;
		
		private UnitModifierTracker unitModifiers = new UnitModifierTracker(BattleUtils.Time);
		
		/// <summary>
		/// Set by RequestStopUnit and consumed by OnAnimationComplete.
		/// </summary>
		protected bool stopUnitRequested;
		
		protected BattleData battleSharedData;
		protected DataContainer<BattleData> battleSharedDataContainer;
		
		public AbstractBattleMobileUnit(GameObject pSceneObject, Grid pGroundGrid): base(pSceneObject, pGroundGrid)
		{
			StateMachine = new StateMachine<int>();
			DamagetEffectPlayer = SceneObject.GetComponent<MobileUnitDamageEffectPlayer>();
			if (DamagetEffectPlayer != null)
				DamagetEffectPlayer.Init();

			DebugId = debugId++;
			Logger = new BattleMobileUnitDebugLogger(this);
			
			battleSharedDataContainer = DataCenter.Instance.GetData<BattleData>("JALVEDOR.SharedData.BattleData");
			battleSharedData = battleSharedDataContainer.Data;
		}
		
		#region IAttackableEntity Implementation
		
		public abstract float BaseMaxHealth { get; }
		
		public abstract float Range { get; }
		
		public abstract float DamageAbsorption { get; }
		
		public abstract float AttackInterval { get; }
		
		public abstract UnitType MoveType { get; }
		
		public abstract UnitType AttackTargetType { get; }

		public virtual float CurrentHealth { get; set; }

		public float MaxHealth { get; set; }

		public virtual bool IsAlive
		{ 
			get
			{
				// Health of exactly 0 counts as dead.
				return CurrentHealth > 0f;
			}
		}
		
		public virtual bool IsFinished
		{
			get
			{
				return !IsAlive;
			}
		}
		
		/// <summary>
		/// This is float division: for example, 30 power with a 1.5 interval gives 20, and an
		/// interval of 0 gives infinity rather than an exception.
		/// </summary>
		public float DamagePerSecond { get { return AttackPower / AttackInterval; } }

		Point2D IAttackableEntity.CurrentPosition { get { return CurrentPosition; } }

		#endregion

		#region IAttackerEntity Implementation

		public abstract bool IsDefender { get; }

		public virtual WeaponFireSync WeaponSync { get { return WeaponFireSync.NonSynchronized; } }

		#endregion
		
		public abstract bool IsPlayer { get; protected set; }
		public abstract NavGridEnvironment NavEnvironment { get; }
		public int Level { get; protected set; }
		public abstract float AttackPower { get; }
		public abstract AttackType AttackType { get; }
		public abstract DefenseType DefenseType { get; }
		public abstract string DebugName { get; }
		
		public StateMachine<int> StateMachine { get; private set; }

		public UnitModifierTracker UnitModifiers { get { return unitModifiers; } }
		
		public abstract IAttributeModifier AttributeModifier { get; }
		
		public MobileUnitDamageEffectPlayer DamagetEffectPlayer { get; private set; }

		public AttributeChangeEffectPlayer AttributeChangeEffectPlayer { get; private set; }

		public BattleController BattleController { get; protected set; }
		
		public int DebugId { get; private set; }

		public BattleMobileUnitDebugLogger Logger { get; private set; }
		
		/// <summary>
		/// Passes AttributeModifier to the component, so the subclass's modifier must exist before
		/// this runs; if the component is missing, the step is skipped.
		/// </summary>
		protected virtual void InitializeAttributeModifierCallback()
		{
			AttributeChangeEffectPlayer = SceneObject.GetComponent<AttributeChangeEffectPlayer>();
			if (AttributeChangeEffectPlayer != null)
				AttributeChangeEffectPlayer.Init(AttributeModifier);
		}

		public virtual void Update()
		{
			PathFollower.UpdateMonoBehaviour(BattleUtils.Time);
			MeshAnimator.UpdateMonoBehaviour(BattleUtils.Time);
			MeshAnimatorEvent.UpdateMonoBehaviour(BattleUtils.Time);
			
			UnitModifiers.Update(BattleUtils.Time);
		}
		
		public abstract void HideUnit();
		
		public abstract void HitTarget(IAttackableEntity pEntity);

		public abstract void ReceiveDamage(Damage pDamage);
		
		protected virtual void OnUnitKilled()
		{
			if (MobileUnitKilled != null)
				MobileUnitKilled(this);
		}

		public void ReceiveComaSpell(float pDuration)
		{
			IState currentState = StateMachine.CurrentState;
			
			if (currentState is UnitDeadState || currentState is UnitDyingState)
				return;

			var comaState = StateMachine.GetState(600) as ComaState;
			
			// If the unit is already in coma and not leaving it, only its remaining duration is
			// reset. Otherwise, including while the coma state is being left, the duration is
			// stored for the next entry, the state is entered and the effect is played. Dead or
			// dying units are turned away before this point.
			if (comaState == currentState && !StateMachine.IsLeavingState)
			{
				comaState.SetCurrentComaDuration(pDuration);
			}
			else
			{
				comaState.MaxNextComaDuration = pDuration;
				StateMachine.ChangeToState(600);
	
				if (DamagetEffectPlayer != null)
					DamagetEffectPlayer.PlayDamageEffect(DamageType.Coma, pDuration, Vector3.zero);
			}
		}

		public void ReceiveZombieSpell(float pDuration)
		{
			IState currentState = StateMachine.CurrentState;
			
			if (currentState is UnitDeadState || currentState is UnitDyingState)
				return;

			var zombieState = StateMachine.GetState(700) as ZombieState;
			
			// Same rule as coma: an active zombie state only gets a new duration, and any other
			// state re-enters state 700.
			if (zombieState == currentState && !StateMachine.IsLeavingState)
			{
				zombieState.SetCurrentZombieDuration(pDuration);
			}
			else
			{
				zombieState.MaxNextZombieDuration = pDuration;
				StateMachine.ChangeToState(700);
	
				if (DamagetEffectPlayer != null)
					DamagetEffectPlayer.PlayDamageEffect(DamageType.Zombie, pDuration, Vector3.zero);
			}
		}
		
		public void RequestStopUnit()
		{
			stopUnitRequested = true;
		}

		protected void OnEntityWasHit(Damage pDamage)
		{
			if (EntityWasHitEvent != null)
				EntityWasHitEvent(this, pDamage);
		}
		
		protected void OnAnimationComplete(JALVEDOR.Animation.MeshAnimation anim)
		{
			// The stop waits for the current animation to loop or finish. Dead or dying units keep
			// their state, but the flag is still cleared and both handlers are removed, so one
			// StartUnit yields at most one stop.
			if (stopUnitRequested)
			{
				IState currentState = StateMachine.CurrentState;
				
				if (!(currentState is UnitDeadState) && !(currentState is UnitDyingState))
				{
					StateMachine.ChangeToState(500);
				}
				
				stopUnitRequested = false;
				
				MeshAnimator.AnimationLooped -= OnAnimationComplete;
				MeshAnimator.AnimationFinished -= OnAnimationComplete;
			}
		}

		/// <summary>
		/// The point faced is the grid centre, found by halving with &gt;&gt; 1; for example, a 44
		/// by 44 grid gives (22, 22).
		/// </summary>
		public virtual void StartUnit()
		{
			// Face any one point such that all rotations take shortest path
			FacePoint(new Point2D(NavEnvironment.Grid.Size.x >> 1, NavEnvironment.Grid.Size.y >> 1), null);
			
			// Prepare virtual callback for being notified of the end of the enter battle animation
			MeshAnimator.AnimationLooped += OnAnimationComplete;
			MeshAnimator.AnimationFinished += OnAnimationComplete;

			// A stop requested before StartUnit is discarded here.
			stopUnitRequested = false;
		}

		protected void PlayDamageEffect(DamageType pDamageType)
		{
			// ReferenceEquals bypasses Unity's overloaded null test, so only a missing reference
			// is skipped, not a destroyed component.
			if (!ReferenceEquals(DamagetEffectPlayer, null))
			{
				DamagetEffectPlayer.PlayDamageEffect(pDamageType);
			}
		}

		protected override void WallTileEntered(BuildingEntity pWall)
		{
			bool isIntactWall = BattleUtils.IsIntactBattleWall(pWall);

			// Only ground units entering an intact wall reach the base handling; every other case
			// is ignored here.
			if (isIntactWall && MoveType == UnitType.Ground)
			{
				base.WallTileEntered(pWall);
			}
		}

		public abstract void FacePoint(Point2D pPoint, System.Action pCallback = null);

		public virtual void Dispose()
		{
			StateMachine.Dispose();
			UnitModifiers.Dispose();
		}
 
		public virtual void UpdateHealth(float pHealthDelta)
		{
			// The sum is clamped to the range 0 to MaxHealth: with 80 of 100, +50 gives 100 and
			// -120 gives 0.
			float clampedHealth = CurrentHealth + pHealthDelta;
			CurrentHealth = Mathf.Clamp(clampedHealth, 0.0f, MaxHealth);

			UpdateSharedData();
		} 
		
		public virtual void UpdateMaxHealth(float pMaxHealthDelta)
		{
			float clampedMaxHealth = MaxHealth + pMaxHealthDelta;
			// Max health never goes below 0, and current health is cut to fit; for example, 90 of
			// 100 with -30 becomes 70 of 70. Raising the maximum leaves current health as it was.
			MaxHealth = Mathf.Max(0.0f, clampedMaxHealth);
			CurrentHealth = Mathf.Clamp(CurrentHealth, 0.0f, MaxHealth);

			UpdateSharedData();
		}

		public abstract void UpdateSharedData();

		protected void AttributeModificationAppliedEventHandler(float pOldValue, float pNewValue, AttributeType pAttributeType, float pDuration)
		{
			// Apply and expire make the same adjustment from the old and new values; the duration
			// is not used.
			AttributeModificationExpiredEventHandler(pOldValue, pNewValue, pAttributeType);
		}

		protected void AttributeModificationExpiredEventHandler(float pOldValue, float pNewValue, AttributeType pAttributeType)
		{
			switch (pAttributeType)
			{
				case AttributeType.AttackInterval:
					float attackSpeedFactor = MeshAnimator.GetAnimationSpeedFactor("Attack");
					// Animation speed scales inversely with the interval: going from 1.0 to 0.5
					// doubles the attack animation speed.
					MeshAnimator.SetAnimationSpeedFactor("Attack", attackSpeedFactor * (pOldValue / pNewValue));
					break;
					
				case AttributeType.MovingSpeed:
					// Path speed and rotation speed are set directly from the new value, while the
					// walk animation is scaled by new over old; for example, going from 200 to 100
					// gives speed 1, rotation 180 and half the walk rate.
					PathFollower.Speed = (pNewValue * MOVING_SPEED_MULTIPLIER);
					PathFollower.RotationSpeed = (pNewValue * ROTATION_SPEED_MULTIPLIER);
					float walkSpeedFactor = MeshAnimator.GetAnimationSpeedFactor("Walk");
					MeshAnimator.SetAnimationSpeedFactor("Walk", walkSpeedFactor * (pNewValue / pOldValue));
					break;
			}
		}

		public void RefillHealth()
		{
			// Unlike UpdateHealth, this does not call UpdateSharedData.
			CurrentHealth = MaxHealth;
		}

		/// <summary>
		/// The Conditional attribute removes calls to this method, including evaluation of their
		/// arguments, unless REPLAY_RECORD_SYNC_DATA is defined where the calls are compiled.
		/// </summary>
		[System.Diagnostics.Conditional("REPLAY_RECORD_SYNC_DATA")]
		public void RecordSynchronizationCheck(string pCheckId, object pData)
		{
		}
	}
}
