/*
 * Serializable per-effect settings read by MobileUnitSkillEffectPlayer: where and how a skill
 * particle spawns, and how long the callback waits.
 */
using System;
using UnityEngine;

[Serializable]
public class SkillEffectTargetingInfo
{
	public TargetingType targetType = TargetingType.OnTarget;

	public Subtarget subtarget = Subtarget.GroundEffectsAnchor;

	public ParticleSystem particle;

	public bool isParentTarget = true;

	public bool isLockRotation;

	public float damageDelayTime;
}
