/*
 * Runs a one-shot trap in battle: while ready, it looks for living enemies near it about every 1.2
 * time units and triggers as soon as any are found. Triggering marks it Triggered, which stops
 * further Update checks, reports to TrapsManager, plays sound and graphics, and starts a coroutine
 * that detonates after the animation's damage delay. Detonation damages enemies within the area
 * radius, mixing a fixed amount with a share of current health that falls off with distance.
 * TargetBuffer carries the closest-first list from the trigger to the detonation, so both steps
 * share it.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using JALVEDOR.Util;
using JALVEDOR.Util.ListExtensions;
using JALVEDOR.AI;
using JALVEDOR.Data;
using JALVEDOR.ZenriTia.Battle;
using JALVEDOR.ZenriTia.Buildings;
using JALVEDOR.ZenriTia.Data;
using JALVEDOR.ZenriTia.SharedData;

namespace JALVEDOR.ZenriTia.Buildings
{
	public class BattleTrapBuildingEntity : BattleBuildingEntity, IUpdatableBattleBuilding
	{
		protected const float TARGET_CHECK_INTERVAL = 1.2f;
		/// <summary>
		/// Base time for the staggered checks; stays at 0 until the first check sets it.
		/// </summary>
		private float lastCheckedForTargetsTime;

		protected float TargetAcquisitionRadius
		{
			get
			{
				const float defaultRadius = 2.0f;

				return defaultRadius;
			}
		}

		protected TargetingHelper TargetingHelper;
		protected TrapBuildingLevelData LevelData;
		protected TrapState CurrentTrapState;

		protected BattleMobileUnitManager MobileUnitManager { get; private set; }

		private GameObject groundPlaneRenderer;
		private TrapAnimationPlayer animationPlayer;
		/// <summary>
		/// Shared by CheckForTargets and OnDetonate: detonation reuses the trigger's closest-first
		/// list when the trap has not moved.
		/// </summary>
		protected AStarList<IAttackableEntity> TargetBuffer = new AStarList<IAttackableEntity>(500);
		/// <summary>
		/// Template copied into each detonation Damage together with the real amount; its own
		/// amount is 0.
		/// </summary>
		protected Damage DamageTemplate = new Damage(0, DamageSourceCategory.DefenseBuilding, AttackType.Hero, DamageType.Explosion, null);

		private JalvedorRandom random;
		private bool showTrap;

		protected override bool BlocksBattleUnitDeployment { get { return false; } }

		public override Rectangle NonWalkableArea
		{
			//Technically this building can be walked on, but mobiles are expected to move around it while it has
			//not been exploded.
			get { return new Rectangle(EntityData.Lattice2, EntityData.Lattice2, 0, 0); }
		}

		public BattleTrapBuildingEntity(int pIndexId, BattleBuildingManager pBuildingMan, BattleMobileUnitManager pUnitManager, BaseBuildingData pEntityData,
			int pLevel, Point2D pTopLeftCoord, GameObject pInstantiatedObject, int pArmingStatus, bool pShowTrap) :
				base(pIndexId, pBuildingMan, pEntityData, pLevel, pTopLeftCoord, pInstantiatedObject)
		{
			// Arming status 0 means ready; any other value starts the trap already triggered, so
			// Update never checks for targets.
			this.CurrentTrapState = pArmingStatus == 0 ? TrapState.Ready : TrapState.Triggered;

			TrapsManager.Instance.OnBattleTrapBuildingCreated((int)pIndexId, this, this.CurrentTrapState);

			this.random = new JalvedorRandom((pTopLeftCoord.x * pBuildingMan.Grid.Size.y) + pTopLeftCoord.y);
			this.TargetingHelper = new TargetingHelper(pUnitManager, pBuildingMan, false);

			this.MobileUnitManager = pUnitManager;
			this.LevelData = JALVEDOR.ZenriTia.Data.GameData.Instance.BuildingData.GetBuildingLevelData(pEntityData.ID, pLevel) as TrapBuildingLevelData;
			this.MaxHealth = 1;
			this.showTrap = pShowTrap;
		}

		public override void SetSceneObject(GameObject pSceneObject)
		{
			base.SetSceneObject(pSceneObject);

			animationPlayer = pSceneObject.GetComponent<TrapAnimationPlayer>();

			if(animationPlayer != null)
			{
				animationPlayer.LoadAnimationAsync(this.IndexId);
			}

			// A shown trap that is already used plays its used state; a hidden trap is held paused
			// on the first frame of its attack animation.
			if(animationPlayer != null)
			{
				if(showTrap)
				{
					if(CurrentTrapState == TrapState.Triggered)
					{
						animationPlayer.PlayUsedTrapAnimationState();
					}
				}
				else
				{
					animationPlayer.GotoPausedAnimationFrame(animationPlayer.GetAttackAnimationName(), 0.0f);
				}
			}

			BuildingRandomAnimationController animationController = pSceneObject.GetComponent<BuildingRandomAnimationController>();
			if(animationController)
			{
				animationController.enabled = showTrap;
			}

			// The first child whose name starts with GroundPlane is the ground marker; it is
			// visible only when the trap is shown, and OnTrigger also shows it until detonation.
			Transform children = pSceneObject.transform;
			foreach(Transform child in children)
			{
				if(child.name.StartsWith("GroundPlane"))
				{
					groundPlaneRenderer = child.gameObject;
					break;
				}
			}

			if(groundPlaneRenderer)
			{
				groundPlaneRenderer.SetActive(showTrap);
			}
		}

		private void CheckForTargets()
		{
			// The first call sets the base to now plus a random 0 to 1.2, so the first check comes
			// 1.2 to 2.4 later and traps on different cells, seeded differently, spread their
			// checks apart.
			if(this.lastCheckedForTargetsTime <= 0.0f)
			{
				this.lastCheckedForTargetsTime = BattleUtils.Time.Time + random.Range(0, TARGET_CHECK_INTERVAL);
			}

			if(BattleUtils.Time.Time - lastCheckedForTargetsTime > TARGET_CHECK_INTERVAL)
			{
				this.lastCheckedForTargetsTime = BattleUtils.Time.Time;
				// r² + r², the squared diagonal of an r by r square: with r = 2 this is 8, a reach
				// of about 2.83.
				float targetAcquisitionRangeSquared = TargetAcquisitionRadius * TargetAcquisitionRadius + TargetAcquisitionRadius * TargetAcquisitionRadius;

				this.TargetBuffer.Clear();
				this.TargetingHelper.GetAvailableTargetsClosestFirst(this.TargetBuffer, this.LevelData.TargetingFilter, TargetFactionFlags.ENEMIES, EntityLivingStateFlags.ALIVE, this.CurrentPosition, targetAcquisitionRangeSquared);

				if(this.TargetBuffer.Count > 0)
				{
					this.OnTrigger(TargetBuffer);
				}
			}
		}

		/// <summary>
		/// Compares squared distance, so the threshold must already be squared, like the r² + r²
		/// values used here.
		/// </summary>
		private static bool IsCloserThanGridDistance(IAttackableEntity pTarget, Point2D pCurrentPosition, float pGridUnitsDiagonalDistanceSquared)
		{
			return (pTarget.CurrentPosition - pCurrentPosition).MagnitudeSquared < pGridUnitsDiagonalDistanceSquared;
		}

		protected virtual void OnTrigger(AStarList<IAttackableEntity> pEnemiesByDistance)
		{
			CurrentTrapState = TrapState.Triggered;

			TrapsManager.Instance.OnOpponentTrapTriggered(IndexId);

			PlayDetonationSound();
			PlayDetonationGraphics();

			// Position is captured now so OnDetonate can tell whether the trap moved during the
			// delay.
			BattleUtils.CoroutineProcessor.StartCoroutine(DelayedDetonation(this.CurrentPosition));

			if(groundPlaneRenderer != null)
			{
				groundPlaneRenderer.SetActive(true);
			}
		}

		private IEnumerator DelayedDetonation(Point2D pPosition)
		{
			// Without an animation player the delay is 0.75 time units.
			float damageDelay = animationPlayer == null ? 0.75f : animationPlayer.TrapDamageDelaySec;

			yield return new PauseForSeconds(damageDelay, BattleUtils.Time);

			OnDetonate(pPosition);
		}

		protected void OnDetonate(Point2D pPosition)
		{
			if(groundPlaneRenderer != null)
			{
				groundPlaneRenderer.SetActive(false);
			}

			float maxDamageRadius = this.LevelData.AoeDamageRadius;
			// Squared diagonal, as in CheckForTargets: a radius of 3 gives 18.
			maxDamageRadius = maxDamageRadius * maxDamageRadius + maxDamageRadius * maxDamageRadius;

			TargetingFilters.RangeCheckInfo rangeChecker = new TargetingFilters.RangeCheckInfo(this.CurrentPosition, maxDamageRadius);

			// If the trap moved, all available targets are fetched again and filtered by range;
			// otherwise the closest-first list from the trigger is cut at the first entry out of
			// range, since every later entry is farther away.
			if(this.CurrentPosition != pPosition)
			{
				this.TargetBuffer.Clear();
				this.TargetingHelper.GetAvailableTargets(this.TargetBuffer, this.LevelData.TargetingFilter, TargetFactionFlags.ENEMIES, EntityLivingStateFlags.ALIVE);
				TargetBuffer.FastRemoveUnless(TargetingFilters.IsInRange, rangeChecker);
			}
			else
			{
				for(int i = 0; i < TargetBuffer.Count; i++)
				{
					if(!TargetingFilters.IsInRange(this.TargetBuffer[i], rangeChecker))
					{
						this.TargetBuffer.Truncate(i);
						break;
					}
				}
			}

			// Falloff uses the plain radius, not the diagonal, so targets between the radius and
			// the diagonal take the outer percentage.
			float invAoeDamageRadius = 1.0f / this.LevelData.AoeDamageRadius;
			Vector3 myPosition = this.SceneObject != null ? this.SceneObject.transform.position : Vector3.zero;

			foreach(IAttackableEntity target in this.TargetBuffer)
			{
				float distance = (target.CurrentPosition - this.CurrentPosition).Magnitude;
				distance *= invAoeDamageRadius;
				// Example: radius 4 and a target 2 away give 0.5, the midpoint of the inner and
				// outer percentages; 4 or more gives the outer one.
				float percentDamage = Mathf.Lerp(this.LevelData.AoeInnerPercentDamage, this.LevelData.AoeOuterPercentDamage, Mathf.Clamp01(distance));
				float healthDamage = percentDamage * target.CurrentHealth;
				float fixedDamage = this.LevelData.AttackFixedDamage;
				// Heroes have both the health share and the fixed part scaled by
				// BossDamageScaling.
				if(target is BattleHeroMobileUnit)
				{
					healthDamage *= this.LevelData.BossDamageScaling;
					fixedDamage *= this.LevelData.BossDamageScaling;
				}

				float totalDamage = fixedDamage + healthDamage;
				target.ReceiveDamage(new Damage(totalDamage, this.DamageTemplate));

				AbstractBattleMobileUnit targetMobile = target as AbstractBattleMobileUnit;
				// Killed mobiles are turned to face the trap.
				if(targetMobile != null && !targetMobile.IsAlive)
				{
					GameObject unitObject = targetMobile.SceneObject;
					if(unitObject != null && SceneObject != null)
					{
						Transform unitObjectTransform = unitObject.transform;
						Vector3 forwardIsTowardTrap = myPosition - unitObjectTransform.position;
						unitObjectTransform.forward = forwardIsTowardTrap;
					}
				}
			}
		}

		protected void PlayDetonationSound()
		{
			if(this.SceneObject == null)
			{
				return;
			}

			BuildingSoundFXPlayer audioPlayer = this.SceneObject.GetComponent<BuildingSoundFXPlayer>();
			if(audioPlayer != null)
			{
				audioPlayer.PlaySoundForEvent(BuildingInputTrigger.OnAttackEnemy);
			}
		}

		protected void PlayDetonationGraphics()
		{
			if(this.SceneObject == null)
			{
				return;
			}

			BuildingEffectsPlayer buildingEffects = this.SceneObject.GetComponent<BuildingEffectsPlayer>();
			if(buildingEffects != null)
			{
				// The blast reuses the destroyed-building effect.
				buildingEffects.OnBuildingDestroyed();
			}

			BuildingAnimationPlayer animationPlayer = this.SceneObject.GetComponent<BuildingAnimationPlayer>();

			if(animationPlayer != null)
			{
				animationPlayer.PlayAnimation(animationPlayer.GetAttackAnimationName(), false, JALVEDOR.Animation.AnimationPriorityLayer.AutomaticAnimations);
			}
		}

		public void Update()
		{
			// Nothing in this class sets the state back to Ready, so a triggered trap stays idle
			// for the rest of the battle.
			if(this.CurrentTrapState == TrapState.Triggered || this.IsBattleOver())
			{
				return;
			}

			CheckForTargets();
		}
	}
}
