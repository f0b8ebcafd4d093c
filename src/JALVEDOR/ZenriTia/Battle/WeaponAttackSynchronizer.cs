/*
 * Links a unit's "Attack" animation to its hits. Init runs only once. For Synchronized weapons, it
 * registers for the attack animation's event so hits land on that event, and it speeds the clip up
 * when the attack interval is shorter than the clip. PerformAttack either plays the clip and hits
 * at once (non-synchronized) or only plays the clip. SetTarget chooses what is hit, a finished
 * attack clip returns to "Idle", and Dispose unregisters the callbacks.
 */
using System;
using UnityEngine;
using JALVEDOR.ZenriTia.AI;
using JALVEDOR.ZenriTia.Skill;
using JALVEDOR.ZenriTia.Data;

namespace JALVEDOR.ZenriTia.Battle
{
	public class WeaponAttackSynchronizer
	{
		private const string ATTACK_WEAPON_ANIMATION = "Attack";

		public WeaponAttackSynchronizer(AbstractBattleMobileUnit pMobileUnit)
		{
			MobileUnit = pMobileUnit;
			isInitialized = false;
			targetEntity = null;
		}
		public AbstractBattleMobileUnit MobileUnit { get; private set; }
		
		public void PerformAttack()
		{
			if (MobileUnit.WeaponSync == WeaponFireSync.NonSynchronized)
			{
				PlayNonSynchronizedAnimation();
			}
			else
			{
				PlaySynchronizedAnimation();
			}
		}
		
		private void PlaySynchronizedAnimation()
		{
			MobileUnit.MeshAnimator.Play(ATTACK_WEAPON_ANIMATION);
		}
		
		private void PlayNonSynchronizedAnimation()
		{
			// The clip restarts only when nothing is playing or a different animation is playing,
			// so repeated attacks do not restart it.
			if (MobileUnit.MeshAnimator.CurrentAnimation == null
				|| (MobileUnit.MeshAnimator.CurrentAnimation != null 
				&& !MobileUnit.MeshAnimator.CurrentAnimation.Name.Equals(ATTACK_WEAPON_ANIMATION)))
			{
				MobileUnit.MeshAnimator.Play(ATTACK_WEAPON_ANIMATION);
			}
			// A hit needs a target set through SetTarget; with none, only the animation plays.
			if (targetEntity != null)
			{
				MobileUnit.HitTarget(targetEntity);
			}	
		}
		public void Init()
		{
			if (isInitialized)
			{
				return;
			}
			if (MobileUnit.WeaponSync == WeaponFireSync.Synchronized)
			{
				// Uses the first MeshAnimator and MeshAnimatorEvent among the scene object's
				// children.
				meshAnimator = MobileUnit.SceneObject.GetComponentsInChildren<MeshAnimator>()[0];
				meshAnimatorEvent = MobileUnit.SceneObject.GetComponentsInChildren<MeshAnimatorEvent>()[0];
				meshAnimatorEvent.RegisterEventCallback(ATTACK_WEAPON_ANIMATION, AttackMeshAnimatorEventHandler);
				float attackAnimationLength = meshAnimator.AnimationGroup.GetAnimationLength(ATTACK_WEAPON_ANIMATION);
				animationSpeedFactor = 1.0f;
				float attackInterval = MobileUnit.AttributeModifier.AttributeProvider.GetAttribute(AttributeType.AttackInterval);
				// Example: a clip length of 1.2 and an interval of 0.8 give a factor of 1.5. This
				// factor is multiplied onto the clip's current speed factor.
				if (attackInterval < attackAnimationLength)
				{
					animationSpeedFactor = attackAnimationLength / attackInterval;	
					float defaultAnimationSpeedFactor = meshAnimator.GetAnimationSpeedFactor(ATTACK_WEAPON_ANIMATION);
					meshAnimator.SetAnimationSpeedFactor(ATTACK_WEAPON_ANIMATION, animationSpeedFactor * defaultAnimationSpeedFactor);
				}
			}
			// Subscribed for every weapon type, so any finished attack clip switches to Idle.
			MobileUnit.MeshAnimator.AnimationFinished += OnAnimationFinished;
			isInitialized = true;
		}

		void OnAnimationFinished (JALVEDOR.Animation.MeshAnimation animation)
		{
			if (animation.Name.Equals(ATTACK_WEAPON_ANIMATION))
			{
				MobileUnit.MeshAnimator.Play("Idle");
			}
		}

		void AttackMeshAnimatorEventHandler (string pEventName, MeshAnimator pAnimator)
		{
			// Synchronized hits land here, when the animation event fires, on the current target
			// if one is set.
			if (targetEntity != null)
			{
				MobileUnit.HitTarget(targetEntity);
			}
		}
		
		public void SetTarget(IAttackableEntity pTarget)
		{
			targetEntity = pTarget;
		}

		private bool isInitialized;
		private float animationSpeedFactor;
		private MeshAnimator meshAnimator;
		private MeshAnimatorEvent meshAnimatorEvent;
		private IAttackableEntity targetEntity;

		public void Dispose()
		{
			if (meshAnimatorEvent != null)
			{
				meshAnimatorEvent.UnregisterEventCallback(ATTACK_WEAPON_ANIMATION, AttackMeshAnimatorEventHandler);
			}
			MobileUnit.MeshAnimator.AnimationFinished -= OnAnimationFinished;
		}
	}
}
