/*
 * Attaches particle effects to MeshAnimator bones and drives them from the current clip's
 * normalized time. Start spawns each configured prefab once under its named bone. It then files
 * one start/end container per timing entry under that entry's animation name, so a single instance
 * can serve several clips. Update starts or stops the current clip's containers each frame, and
 * the AnimationFinished handler stops a clip's effects when that clip ends.
 */
using UnityEngine;
using System.Collections.Generic;


[RequireComponent(typeof(MeshAnimator))]
public class FXxMeshAnimationParticle : MonoBehaviour
{
	[System.Serializable]
	public class ParticleBoneInfo
	{
		public string boneName;
		public ParticleSystem particle;
		public ParticleSystemTiming[] timing;
	}
	
	[System.Serializable]
	public class ParticleSystemTiming
	{
		public float startTime;
		public float endTime;
		public string animationName;
	}
	
	/// <summary>
	/// Runtime pairing of one timing window with the shared spawned instance.
	/// </summary>
	public class ParticleContainer
	{
		public float startTime;
		public float endTime;
		public ParticleSystem particle;
	}
	
	public ParticleBoneInfo[] particleBoneInfos;
	
	private string animationName;
	
	private float time;
	
	/// <summary>
	/// Filled only in Start, so Update and the finish handler depend on Start having run first.
	/// </summary>
	private Dictionary<string, List<ParticleContainer>> particles;
	
	private MeshAnimator animator;
	
	void Start()
	{
		particles = new Dictionary<string, List<ParticleContainer>>();
		
		
		animator = gameObject.GetComponent<MeshAnimator>();
		// Removed again in OnDisable.
		animator.AnimationFinished += OnAnimationFinished;
		
		
		foreach (var particleBoneInfo in particleBoneInfos)
		{
			string boneName = particleBoneInfo.boneName;
			
			Transform bone = animator.GetParticleBone(boneName);
			
			ParticleSystem particleObject = Instantiate (particleBoneInfo.particle) as ParticleSystem;
			
			particleObject.transform.parent = bone;
			
			particleObject.transform.localPosition = Vector3.zero;
			particleObject.transform.localRotation = Quaternion.identity;
			
			foreach (var timing in particleBoneInfo.timing)
			{
				ParticleContainer container = new ParticleContainer();
				
				container.startTime = timing.startTime;
				container.endTime = timing.endTime;
				
				container.particle = particleObject;
				
				// Creates the list on the first use of an animation name; later entries for the
				// same name are appended.
				if (!particles.ContainsKey(timing.animationName))
				{
					particles[timing.animationName] = new List<ParticleContainer>();
				}
				
				particles[timing.animationName].Add(container);
			}
		}
	}

	void OnDisable()
	{
		if (animator != null)
			animator.AnimationFinished -= OnAnimationFinished;
	}
	
	private void OnAnimationFinished(JALVEDOR.Animation.MeshAnimation animation)
	{
		if (particles.ContainsKey(animation.Name))
		{
			try
			{
				foreach (var container in particles[animation.Name])
				{
					container.particle.Stop();
				}
			}
			catch
			{
				Debug.Log("Key not found: " + animation.Name);
			}
		}
	}
	
	void Update ()
	{
		if (animator.CurrentAnimation == null)
			return;

		animationName = animator.CurrentAnimation.Name;
		time = animator.NormalizedTime;
		
		if (particles.ContainsKey(animationName))
		{
			try 
			{
				foreach (var container in particles[animationName])
				{
					// Start window is 0.1 wide, e.g. start 0.2 fires between 0.2 and 0.3. Because
					// of the else, an effect is never stopped while time is inside its start
					// window, even when endTime falls there.
					if (time >= container.startTime && time <= container.startTime+0.1f)
					{
						if (container.particle.isStopped)
						{
							container.particle.Play();
						}
					}
					else if (time >= container.endTime) {
						container.particle.Stop();
					}
				}
			}
			catch
			{
				Debug.Log("Key not found: " + animationName);
			}
			
		}
		
	}
	
	/// <summary>
	/// Walks every clip's list, so an instance shared by several clips gets Stop once per entry.
	/// </summary>
	public void StopAllParticleEffects() {
		foreach(KeyValuePair<string, List<ParticleContainer>> entry in particles) {
			string key = entry.Key;
			List<ParticleContainer> containers = entry.Value;
			
			Debug.LogWarning("FXxMeshAnimationParticle.StopParticleEffects()>>> got ParticleSystemTiming: " + key);
			
			foreach(ParticleContainer container in containers) {
				container.particle.Stop();
				Debug.LogWarning ("FXxMeshAnimationParticle.StopParticleEffects()>>> stop ParticleSystemTiming: " + key + ", container is " + container);
			}
		}
	}
}
