/*
 * Unity component that plays particle and sound effects for a hero's skills and schedules each
 * skill's gameplay callback after a delay. Init wires it to the skill controller and callback
 * timer, preloads the configured particle prefabs into BattlePool and subscribes to SkillFired.
 * Init must therefore run first. Firing plays the self effect on the hero. The Fire methods play
 * per-target or area effects and pass the callback to the timer with damageDelayTime.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using JALVEDOR.ZenriTia.Audio;
using JALVEDOR.ZenriTia.Battle;
using JALVEDOR.ZenriTia.Data;
using JALVEDOR.ZenriTia.Skill;
using UnityEngine;

[DisallowMultipleComponent]
public class MobileUnitSkillEffectPlayer : MonoBehaviour, IHeroSkillFirer
{
	public SkillEffectTargetingInfo selfEffectInfo;

	public SkillEffectTargetingInfo enhanceEffectInfo;

	public SkillEffectTargetingInfo timedDamageEffectInfo;

	[SoundFX]
	public string audioClipId;

	public float audioDelay;

	/// <summary>
	/// Filled by the asynchronous subtarget lookup started in Init; it stays null until that
	/// callback runs.
	/// </summary>
	private Transform cachedSelfEffectParent;

	private HeroSkillBattleController skillController;

	private BattleCallbackTimer callbackTimer;

	public bool isPlayBufferSkillEffects = true;

	public void Init(HeroSkillBattleController pHeroSkillBattleController, BattleCallbackTimer pCallbackTimer)
	{
		skillController = pHeroSkillBattleController;
		callbackTimer = pCallbackTimer;
		// Only prefabs that are set are registered; a null info or particle is skipped.
		if (selfEffectInfo != null && selfEffectInfo.particle != null)
		{
			BattlePool.Instance.RegisterPrefab(selfEffectInfo.particle.gameObject, 1);
		}
		if (enhanceEffectInfo != null && enhanceEffectInfo.particle != null)
		{
			BattlePool.Instance.RegisterPrefab(enhanceEffectInfo.particle.gameObject, 1);
		}
		if (timedDamageEffectInfo != null && timedDamageEffectInfo.particle != null)
		{
			BattlePool.Instance.RegisterPrefab(timedDamageEffectInfo.particle.gameObject, 1);
		}
		skillController.HeroUnit.Subtargets.GetTransformAsync(selfEffectInfo.subtarget, delegate(Transform st)
		{
			cachedSelfEffectParent = st;
		});
		// This subscription makes every firing of the skill play the hero effect through
		// OnSkillFired.
		skillController.SkillFired += OnSkillFired;
	}

	private static int GetBufferTypeKey(HeroSkillBufferData.BufferType pType, float pValue)
	{
		// Packs the buffer type into the bits from 16 up and a positive-value flag into the lowest
		// bit. Type 2 with value 0.5 gives 131073; with value -0.5 it gives 131072.
		int num = (int)pType << 16;
		if (pValue > 0f)
		{
			num++;
		}
		return num;
	}

	public void OnSkillFired(HeroSkillData pSkillData)
	{
		PlaySkillEffectForHero();
	}

	public void FireEnhancementSkill(HeroSkillEnhancementData pEnhancementData, List<IAttackableEntity> pTargetList, Action pFireSkillCallback)
	{
		// With no targets no particle plays, but the callback is still scheduled.
		if (pTargetList.Count > 0 && enhanceEffectInfo != null)
		{
			if (enhanceEffectInfo.targetType == TargetingType.OnTarget)
			{
				PlaySkillEffectForTargets(pTargetList, enhanceEffectInfo);
			}
			else if (enhanceEffectInfo.targetType == TargetingType.OnArea)
			{
				// OnArea plays one effect at the average position of all targets.
				Vector3 position = FindMiddlePoint(pTargetList);
				PlaySkillEffectForArea(position, enhanceEffectInfo.particle);
			}
		}
		// The damage step waits damageDelayTime after the effect starts.
		callbackTimer.AddCallback(pFireSkillCallback, enhanceEffectInfo.damageDelayTime);
	}

	public void FireTimeDamageSkill(HeroSkillTimedDamageData pTimedDamageData, List<IAttackableEntity> pTargetList, Action pFireSkillCallback)
	{
		if (pTargetList.Count > 0 && timedDamageEffectInfo != null)
		{
			// Effect lifetime is Interval times 0.001 times RepeatCount, so Interval 500 with
			// RepeatCount 4 gives 2.
			float num = pTimedDamageData.Interval * 0.001f * (float)pTimedDamageData.RepeatCount;
			if (timedDamageEffectInfo.targetType == TargetingType.OnTarget)
			{
				PlaySkillEffectForTargets(pTargetList, timedDamageEffectInfo, num);
			}
			else if (timedDamageEffectInfo.targetType == TargetingType.OnArea)
			{
				Vector3 position = FindMiddlePoint(pTargetList);
				PlaySkillEffectForArea(position, timedDamageEffectInfo.particle, num);
			}
		}
		callbackTimer.AddCallback(pFireSkillCallback, timedDamageEffectInfo.damageDelayTime);
	}

	public void FireBufferSkill(HeroSkillBufferData pBufferData, List<IAttackableEntity> pTargetList, Action pFireSkillCallback)
	{
		// Buffer skills play no effect here and run the callback at once.
		pFireSkillCallback();
	}

	public void PlaySkillEffectForHero()
	{
		if (selfEffectInfo != null && selfEffectInfo.particle != null)
		{
			BattlePool.Instance.SpawnAndPlayEmitter(selfEffectInfo.particle, cachedSelfEffectParent, Vector3.zero, selfEffectInfo.isParentTarget, selfEffectInfo.isLockRotation);
		}
		// The sound plays even when no self particle is configured.
		SoundFXManager.Instance.PlaySoundFX(audioClipId, audioDelay);
	}

	public void PlaySkillEffectForArea(Vector3 pPosition, ParticleSystem pParticle, float pTime = 0f)
	{
		if (pParticle != null)
		{
			// A positive pTime selects the pool overload that takes a play duration.
			if (pTime > 0f)
			{
				BattlePool.Instance.SpawnAndPlayEmitter(pParticle, pTime, pPosition);
			}
			else
			{
				BattlePool.Instance.SpawnAndPlayEmitter(pParticle, pPosition);
			}
		}
	}

	private Vector3 FindMiddlePoint(IList<IAttackableEntity> pTargetList)
	{
		Vector3 zero = Vector3.zero;
		for (int i = 0; i < pTargetList.Count; i++)
		{
			GameObject gameObject = BattleUtils.GetGameObject(pTargetList[i]);
			zero += gameObject.transform.position;
		}
		// Plain average of target positions: targets at x 0, 3 and 6 give x 3. Both callers reach
		// this only with a non-empty list.
		return zero / pTargetList.Count;
	}

	private Transform DetermineEffectTransform(IAttackableEntity pTarget, GameObject pTargetGameObject, Subtarget pSubtarget)
	{
		// Mobile units resolve the configured subtarget point; any other target uses its root
		// transform.
		AbstractBattleMobileUnit abstractBattleMobileUnit = pTarget as AbstractBattleMobileUnit;
		if (abstractBattleMobileUnit != null)
		{
			return abstractBattleMobileUnit.Subtargets.GetTransform(pSubtarget);
		}
		return pTargetGameObject.transform;
	}

	public void PlayInstantSkillEffectOnTarget(IAttackableEntity pTarget)
	{
		PlaySkillEffectForTarget(pTarget, enhanceEffectInfo);
	}

	public void PlayTimedSkillEffectOnTarget(IAttackableEntity pTarget, float pTime)
	{
		PlaySkillEffectForTarget(pTarget, timedDamageEffectInfo, pTime);
	}

	private void PlaySkillEffectForTarget(IAttackableEntity target, SkillEffectTargetingInfo pInfo, float pTime = 0f)
	{
		// Returns without playing when no particle is set or the target has no GameObject.
		if (!(pInfo.particle != null))
		{
			return;
		}
		GameObject gameObject = BattleUtils.GetGameObject(target);
		if (!(gameObject != null))
		{
			return;
		}
		Transform pParent = DetermineEffectTransform(target, gameObject, pInfo.subtarget);
		if (pTime > 0f)
		{
			BattlePool.Instance.SpawnAndPlayEmitter(pInfo.particle, pTime, pParent, Vector3.zero, pInfo.isParentTarget, pInfo.isLockRotation);
		}
		else
		{
			BattlePool.Instance.SpawnAndPlayEmitter(pInfo.particle, pParent, Vector3.zero, pInfo.isParentTarget, pInfo.isLockRotation);
		}
	}

	public void PlaySkillEffectForTargets(List<IAttackableEntity> pTargets, SkillEffectTargetingInfo pInfo, float pTime = 0f)
	{
		if (!(pInfo.particle != null))
		{
			return;
		}
		// Each target gets its own effect instance with the same settings and duration.
		foreach (IAttackableEntity pTarget in pTargets)
		{
			PlaySkillEffectForTarget(pTarget, pInfo, pTime);
		}
	}

	/// <summary>
	/// Waits pTime seconds of scaled game time, then invokes the callback if it is not null.
	/// </summary>
	private IEnumerator FireSkillCallback(Action pFireSkillCallback, float pTime)
	{
		yield return new WaitForSeconds(pTime);
		if (pFireSkillCallback != null)
		{
			pFireSkillCallback();
		}
	}
}
