/*
 * Attaches particle and trail effects to a MeshAnimator's bones and turns them on and off inside
 * windows of the current animation's normalized time. Start instantiates each configured prefab
 * once, wraps it in one container per timing entry and files the containers by animation name. The
 * animator's start, loop and finish events advance a token and enable or disable this component.
 * Update compares NormalizedTime against each window, so an effect starts at most once per pass of
 * the animation.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using JALVEDOR.Animation;

[DisallowMultipleComponent]
[RequireComponent(typeof(MeshAnimator))]
public class MeshAnimatorEffectPlayer : MonoBehaviour
{	
	/// <summary>
	/// startTime and endTime are in normalized animation time (0 to 1); the window includes
	/// startTime and excludes endTime.
	/// </summary>
	[Serializable]
	public class EffectsTiming 
	{
		public float startTime;
		public float endTime;
		public string animationName;
	}
	
	[Serializable]
	public class EffectsBoneInfo
	{
		public string boneName;
		public GameObject effectPrefab;
		public EffectsTiming[] timing;
	}
	
	/// <summary>
	/// animationToken starts at -1, a value the player's token never takes, so a new container can
	/// always play on its first pass.
	/// </summary>
	abstract class EffectsContainer
	{
		public float startTime;
		public float endTime;
		public sbyte animationToken;
		
		public abstract void Play();
		public abstract void Stop();
		public abstract bool IsPlaying();
		
		public EffectsContainer(float pStartTime, float pEndTime)
		{
			startTime = pStartTime;
			endTime = pEndTime;
			animationToken = -1;
		}
	}
	
	/// <summary>
	/// Plays and stops the system together with its child systems.
	/// </summary>
	class ParticlesContainer : EffectsContainer
	{
		public ParticleSystem particle;
		
		public ParticlesContainer(ParticleSystem pParticle, float pStartTime, float pEndTime)
			: base(pStartTime, pEndTime)
		{
			particle = pParticle;
		}
		
		public override void Play()
		{
			particle.Play(true);
		}
		
		public override void Stop()
		{
			particle.Stop(true);
		}
		
		public override bool IsPlaying()
		{
			return particle.isPlaying;
		}
	}
	
	/// <summary>
	/// A trail is switched by enabling its renderer, so IsPlaying reports that flag.
	/// </summary>
	class TrailContainer : EffectsContainer
	{
		public TrailRenderer trail;
		
		public TrailContainer(TrailRenderer pTrail, float pStartTime, float pEndTime)
			: base(pStartTime, pEndTime)
		{
			trail = pTrail;
		}
		
		public override void Play()
		{
			trail.enabled = true;
		}
		
		public override void Stop()
		{
			trail.enabled = false;
		}
		
		public override bool IsPlaying()
		{
			return trail.enabled;
		}
	}
	
	public EffectsBoneInfo[] particleBoneInfos;
	
	private string lastPlayedAnimationName;
	private float time;
	private Dictionary<string, List<EffectsContainer> > animationEffectMap; // animation name : pre-instantiated effects
	/// <summary>
	/// Every container across all animations, used by StopAllEffects.
	/// </summary>
	private List<EffectsContainer> animationEffectList;
	private MeshAnimator animator;
	/// <summary>
	/// Advanced on every animation start and loop and kept between 0 and 127.
	/// </summary>
	private sbyte animationToken;
	
	private void Start() 
	{
		animationEffectMap = new Dictionary<string, List<EffectsContainer> >();
		
		animator = gameObject.GetComponent<MeshAnimator>();
		animator.AnimationFinished += OnAnimationFinished;
		animator.AnimationWillStart += OnAnimationWillStart;
		animator.AnimationLooped += OnAnimationWillStart;
		
		animationEffectList = new List<EffectsContainer>();
		foreach (EffectsBoneInfo a_particle_bone_info in particleBoneInfos)
		{
			string a_particle_bone_name = a_particle_bone_info.boneName;
			// This finds the animator's bone objects only if SetAnimationGroup has already run;
			// otherwise lookup falls back to a child of this object with that name.
			Transform particleBoneTransform = animator.GetParticleBone(a_particle_bone_name);
			if (particleBoneTransform == null)
			{
				particleBoneTransform = this.transform.FindChild(a_particle_bone_name);
			}

			// Reset for each bone entry, so all timing entries of one prefab share a single
			// instance created on the first entry.
			GameObject temp_particle_object = null;
			
			foreach (EffectsTiming effect_timing in a_particle_bone_info.timing)
			{
				EffectsContainer effect = InstantiateEffect(a_particle_bone_info.effectPrefab, particleBoneTransform, effect_timing, ref temp_particle_object);
				// With no particle system or trail on the instance, the timing entry is skipped,
				// though the instance stays under the bone.
				if (effect == null)
				{
					continue;
				}

				if (!animationEffectMap.ContainsKey(effect_timing.animationName))
				{	
					animationEffectMap[effect_timing.animationName] = new List<EffectsContainer>();
				}
				
				animationEffectMap[effect_timing.animationName].Add(effect);
				animationEffectList.Add(effect);
			}
		}
	}
	
	private void OnDestroy()
	{
		if (animator != null)
		{
			animator.AnimationFinished -= OnAnimationFinished;
			animator.AnimationWillStart -= OnAnimationWillStart;
			animator.AnimationLooped -= OnAnimationWillStart;
		}
	}
	
	/// <summary>
	/// Disabling stops Update until the next start or loop re-enables the component.
	/// </summary>
	void OnAnimationFinished(MeshAnimation animation) 
	{
		StopAnimationEffects(animation.Name);
		enabled = false;
	}
	
	/// <summary>
	/// Also handles AnimationLooped: a loop reports the same name, so effects keep running and only
	/// the token advances, letting each window fire again. The 7-bit mask wraps 127 to 0.
	/// </summary>
	void OnAnimationWillStart(MeshAnimation animation) 
	{
		enabled = true;
		
		// stop all effects of a previous animation, but only if the animation changed, because if it just got looped, we would not want to stop the effects
		if (lastPlayedAnimationName != null && !animation.Name.Equals(lastPlayedAnimationName))
		{
			StopAnimationEffects(lastPlayedAnimationName);
		}
		
		// next effect can then be played
		animationToken = (sbyte) ((animationToken+1) & 0x7F);
	}
	
	// Update is called once per frame
	private void Update () 
	{
		// The animator has stopped, so the last animation's effects are stopped and Update stops
		// running.
		if (animator.CurrentAnimation == null)
		{
			if (lastPlayedAnimationName != null)
			{
				StopAnimationEffects(lastPlayedAnimationName);
			}
			
			enabled = false;
		}
		else 
		{
			lastPlayedAnimationName = animator.CurrentAnimation.Name;
			
			time = animator.NormalizedTime;
			if (animationEffectMap.ContainsKey(lastPlayedAnimationName))
			{
				List<EffectsContainer> effects = animationEffectMap[lastPlayedAnimationName];
				
				for (int i = 0; i < effects.Count; ++i)
				{
					// Example: with a window of 0.2 to 0.5, time 0.3 plays the effect once under
					// the current token, and from 0.5 on it is stopped on every update. Before
					// startTime the effect is left untouched.
					EffectsContainer effect = effects[i];
					
					// searching for the stoppers with the appropriate animation token avoids playing multiple effects simultaneously if 
					// the animation gets replayed quickly
					if (time >= effect.startTime && time < effect.endTime && effect.animationToken != animationToken)
					{
						// don't start if it's already running - this could happen because the same effect gets interpreted by the updates as often as the game objects gets frame rendered
						if (!effect.IsPlaying())
						{
							effect.Play();
							effect.animationToken = animationToken;
						}
					}
					else if (time >= effect.endTime)
					{
						effect.Stop();
					}
				}
			}
		}
	}
	
	private void StopAnimationEffects(string pAnimationName)
	{
		if (animationEffectMap.ContainsKey(pAnimationName))
		{
			List<EffectsContainer> effects = animationEffectMap[pAnimationName];
			if (effects.Count > 0)
			{
				for (int i = 0; i < effects.Count; ++i)
				{
					EffectsContainer effect = effects[i];
					effect.Stop();
				}
			}
		}
	}
	
	public void StopAllEffects()
	{
		// The null check covers calls made before Start.
		if (animationEffectList != null)
		{
			for (int i = 0; i < animationEffectList.Count; ++i)
			{
				EffectsContainer effect = animationEffectList[i];
				effect.Stop();
			}
		}
	}
	
	/// <summary>
	/// Instantiates the prefab under the bone with zero local offset only while pEffectInstance is
	/// null. A ParticleSystem on the instance's root takes priority; otherwise the first
	/// TrailRenderer among its children, inactive ones included, is used. Returns null when neither
	/// exists.
	/// </summary>
	private EffectsContainer InstantiateEffect(GameObject pEffectObject, Transform pParentBone, EffectsTiming pTiming, 
		ref GameObject pEffectInstance)
	{
		EffectsContainer stopper = null; 
		
		if (pEffectInstance == null)
		{
			pEffectInstance = Instantiate(pEffectObject) as GameObject;
			
			pEffectInstance.transform.parent = pParentBone;
			pEffectInstance.transform.localPosition = Vector3.zero;
			pEffectInstance.transform.localRotation = Quaternion.identity;
		}
		
		// Get particle emitters
		ParticleSystem ps = pEffectInstance.GetComponent<ParticleSystem>();
		if (ps != null)
		{
			stopper = new ParticlesContainer(ps, pTiming.startTime, pTiming.endTime);
		}
		
		if (stopper == null)
		{
			// Get trail renderer
			TrailRenderer[] trails = pEffectInstance.GetComponentsInChildren<TrailRenderer>(true);
			if (trails != null && trails.Length > 0)
			{
				stopper = new TrailContainer(trails[0], pTiming.startTime, pTiming.endTime);			
			}
		}
		
		return stopper;
	}
}
