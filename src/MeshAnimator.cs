/*
 * Plays frame-by-frame mesh animations by setting the MeshFilter's mesh to the current frame of an
 * animation from the assigned group. It also moves one child Transform per named bone to that
 * frame's recorded position and rotation. SetAnimationGroup must be called before Play, PlayRange
 * or GetAnimationFrameCount, because those read AnimationGroup directly and it starts null.
 * Playback advances only when an outside caller drives UpdateMonoBehaviour with an ITime, and
 * OnDestroy unregisters the component from MeshAnimatorController. Listeners hear about starts,
 * loops and finishes through the four Action fields.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using JALVEDOR;
using JALVEDOR.Animation;
using JALVEDOR.Util;

[RequireComponent(typeof(MeshFilter))]
[RequireComponent(typeof(MeshRenderer))]
[DisallowMultipleComponent]
public class MeshAnimator : MonoBehaviour, IUpdatableJalvedorBehaviour
{
	public JALVEDOR.Animation.MeshAnimationGroup AnimationGroup { get; protected set; }

	public JALVEDOR.Animation.MeshAnimation CurrentAnimation { get; protected set; }
	public bool IsRepeatPlay { get; protected set; }
	public bool IsPlaying { get; protected set; }

	public int CurrentFrame { get; protected set; } 
	/// <summary>
	/// Multiplies the per-frame interval, so values above 1 slow playback and values below 1 speed
	/// it up; Awake sets it to 1.
	/// </summary>
	public float SpeedFactor { get; set; }
	/// <summary>
	/// Reciprocal of the factor registered for the playing animation, set by PlayRange. A
	/// registered factor of 2 gives 0.5, which halves the frame interval and doubles that
	/// animation's speed.
	/// </summary>
	protected float animationSpecificSpeedFactor = 1f;
	[SerializeField]
	protected float walkSpeedScale = 1f;
	/// <summary>
	/// Per-animation speed factors keyed by animation name; names not present play at factor 1.
	/// Awake seeds the "Walk" entry from walkSpeedScale, and changes take effect on the next
	/// PlayRange of that name.
	/// </summary>
	protected Dictionary<string, float> animationsSpeedFactor = new Dictionary<string, float>();

	public float NormalizedTime
	{
		get 
		{
			return normalizedTime;
		}
	}

	public Action<JALVEDOR.Animation.MeshAnimation> AnimationStarted;
	public Action<JALVEDOR.Animation.MeshAnimation> AnimationWillStart;
	public Action<JALVEDOR.Animation.MeshAnimation> AnimationFinished;
	public Action<JALVEDOR.Animation.MeshAnimation> AnimationLooped;

	protected float normalizedTime;				// normalized (0-1 representing all frames) animation time
	/// <summary>
	/// One over the current animation's frame count, or 0 when it has no frames, so
	/// SetNormalizedTime needs no division.
	/// </summary>
	protected float normalizedRatio;
	protected float frameInterval;
	/// <summary>
	/// Absolute time, on the ITime clock, after which the next frame step is taken.
	/// </summary>
	protected float nextUpdate;
	/// <summary>
	/// False until the first UpdateMonoBehaviour after PlayRange, which then anchors the timing
	/// fields to the previous frame's time.
	/// </summary>
	private bool wasUpdateSincePlay;
	/// <summary>
	/// Time up to which whole frame intervals have been consumed; frame steps are counted from
	/// here.
	/// </summary>
	protected float lastUsedAnimationTime;

	protected int startFrame;
	protected int endFrame;

	protected MeshFilter meshFilter;
	protected MeshRenderer meshRenderer;

	protected List<string> particleBoneNames;
	/// <summary>
	/// Parallel to particleBoneNames: the same index holds a bone's name and its Transform.
	/// </summary>
	protected List<Transform> particleBoneTransforms;
	protected Transform cachedTransform;

	protected void Awake()
	{
		cachedTransform = transform;

		meshFilter = gameObject.GetComponent<MeshFilter>();
		meshRenderer = gameObject.GetComponent<MeshRenderer>();

		particleBoneNames = new List<string>();
		particleBoneTransforms = new List<Transform>();
		
		this.SpeedFactor = 1f;

		animationsSpeedFactor["Walk"] = walkSpeedScale;
	}

	void OnDestroy()
	{
		MeshAnimatorController.RemoveAnimator(this);
	}

	/// <summary>
	/// Creates one empty child GameObject per bone name in the group. Each call appends new bones
	/// without removing earlier ones, so after a repeated name GetParticleBone returns the first
	/// match.
	/// </summary>
	public void SetAnimationGroup(JALVEDOR.Animation.MeshAnimationGroup pGroup)
	{
		AnimationGroup = pGroup;

		if (pGroup.BoneNames != null) 
		{
			foreach (string particle_name in pGroup.BoneNames)
			{
				GameObject tBone = new GameObject(particle_name);
				tBone.transform.parent = cachedTransform;
				
				particleBoneNames.Add(particle_name);
				particleBoneTransforms.Add(tBone.transform);
			}
		}
	}

	public int GetAnimationFrameCount(string pAnimName)
	{
		int frame_count = 0;
		JALVEDOR.Animation.MeshAnimation animation = AnimationGroup.GetAnimation(pAnimName);

		if (animation != null)
		{
			frame_count = animation.FrameCount;
		}

		return frame_count;
	}

	public float GetAnimationSpeedFactor(string pAnimationName)
	{
		if (animationsSpeedFactor.ContainsKey(pAnimationName))
		{
			return animationsSpeedFactor[pAnimationName];
		}
		
		return 1f;
	}
	
	public void SetAnimationSpeedFactor(string pAnimationName, float pFactor)
	{
		animationsSpeedFactor[pAnimationName] = pFactor;
	}
	
	/// <summary>
	/// Calls PlayRange only when the name is found, so an unknown name leaves the current animation
	/// running, unlike PlayRange, which stops it first.
	/// </summary>
	public void Play(string pAnimName, bool pRepeat = false)
	{
		JALVEDOR.Animation.MeshAnimation animation = AnimationGroup.GetAnimation(pAnimName);

		if (animation != null) 
		{
			int start_frame = 0;
			PlayRange(pAnimName, pRepeat, start_frame, -1);
		}
	}

	public void PlayRandomSequence(string[] pAnimNames)
	{
		if (IsPlaying && CurrentAnimation != null)
		{
			Stop();
		}
	}

	/// <summary>
	/// Stops any current animation, firing AnimationFinished, before the lookup; an unknown name
	/// then leaves CurrentAnimation null and nothing playing. A pEnd of -1 means the last frame.
	/// Example: 10 frames at 20 Fps with SpeedFactor 1 and no registered factor gives frameInterval
	/// 0.05 and normalizedRatio 0.1.
	/// </summary>
	public void PlayRange(string pAnimName, bool pRepeat = false, int pStart = 0, int pEnd = -1)
	{
		if (IsPlaying && CurrentAnimation != null) 
		{
			Stop();
		}
		
		CurrentAnimation = AnimationGroup.GetAnimation(pAnimName);
		IsRepeatPlay = pRepeat;
		
		if (CurrentAnimation != null) 
		{
			if (AnimationWillStart != null)
			{
				AnimationWillStart(CurrentAnimation);
			}
			
			startFrame = Mathf.Clamp(pStart, 0, CurrentAnimation.FrameCount - 1);
			
			if (pEnd == -1) 
			{
				endFrame = CurrentAnimation.FrameCount - 1;
			} 
			else 
			{
				endFrame = Mathf.Clamp(pEnd, 0, CurrentAnimation.FrameCount - 1);
			}
			
			animationSpecificSpeedFactor = 1f / GetAnimationSpeedFactor(pAnimName);
			frameInterval = 1f / AnimationGroup.Fps;
			// Still relative here; the first UpdateMonoBehaviour adds the previous frame's time to
			// make it absolute.
			nextUpdate = this.frameInterval * this.SpeedFactor * animationSpecificSpeedFactor;
			CurrentFrame = startFrame;
			wasUpdateSincePlay = false;

			if (CurrentAnimation.FrameCount == 0)
			{
				normalizedRatio = 0f;
			}
			else
			{
				normalizedRatio = 1f / CurrentAnimation.FrameCount;
			}
			SetNormalizedTime();

			IsPlaying = true;
			
			if (AnimationStarted != null)
			{
				AnimationStarted(CurrentAnimation);
			}
		}
	}

	/// <summary>
	/// CurrentAnimation is cleared before AnimationFinished fires, so handlers see a stopped
	/// animator but still receive the animation that was playing.
	/// </summary>
	public void Stop()
	{
		IsPlaying = false;
		
		JALVEDOR.Animation.MeshAnimation animation = CurrentAnimation;
		CurrentAnimation = null;
		
		if (AnimationFinished != null)
		{
			AnimationFinished(animation);
		}
	}
	
	public bool ContainsBone(string pBoneName)
	{
		return particleBoneNames.Contains(pBoneName);
	}
	
	public Transform GetParticleBone(string pBoneName)
	{
		int index = particleBoneNames.IndexOf(pBoneName);
		if (index >= 0)
		{
			return particleBoneTransforms[index];
		}
		
		return null;
	}

	/// <summary>
	/// With 10 frames the last frame reads 0.9. The value reaches 1 only in an update whose step
	/// carries CurrentFrame to the frame count, since it is computed before wrapping or clamping.
	/// </summary>
	protected void SetNormalizedTime()
	{
		normalizedTime = CurrentFrame * normalizedRatio;
		normalizedTime = Mathf.Clamp(normalizedTime, 0f, 1f);
	}
	
	protected void UpdateParticleTransforms(int pFrame)
	{
		for (int i = 0; i < particleBoneNames.Count; i++)
		{
			string particle_name = particleBoneNames[i];
			Transform particle_transform = particleBoneTransforms[i];
			
			particle_transform.localPosition = CurrentAnimation.GetBonePosition(pFrame, particle_name);
			particle_transform.localRotation = CurrentAnimation.GetBoneRotation(pFrame, particle_name);
		}
	}

	public bool IsEnabled
	{
		get
		{
			return gameObject.activeInHierarchy && this.enabled;
		}
	}
	
	/// <summary>
	/// Displays CurrentFrame before advancing, so a newly reached frame is shown on the next call,
	/// and a frame past endFrame is wrapped or clamped before it can be shown.
	/// </summary>
	public void UpdateMonoBehaviour(ITime pTime)
	{
		if (IsPlaying) 
		{
			if (CurrentAnimation != null)
			{		
				if(wasUpdateSincePlay == false)
				{
					// Turns the relative nextUpdate from PlayRange into an absolute time, measured
					// from the previous frame's time (Time - DeltaTime).
					nextUpdate += pTime.Time - pTime.DeltaTime;
					lastUsedAnimationTime = pTime.Time - pTime.DeltaTime;
					wasUpdateSincePlay = true;
				}

				meshFilter.mesh = CurrentAnimation.GetFrame(CurrentFrame);
				UpdateParticleTransforms(CurrentFrame);
				
				//increment the current frame after the the appropriate delay
				float lastTimeRunningAnimation = pTime.Time;
				if (lastTimeRunningAnimation > nextUpdate)
				{
					float animationFrameInterval = frameInterval * SpeedFactor * animationSpecificSpeedFactor;
					// Counts every whole interval since lastUsedAnimationTime, so a long frame
					// advances several frames at once. Example: interval 0.1,
					// lastUsedAnimationTime 1.0 and Time 1.25 give 2 frames, then nextUpdate 1.3
					// and lastUsedAnimationTime 1.2.
					int framesToIncrement = (int)((lastTimeRunningAnimation - lastUsedAnimationTime)/animationFrameInterval);
					if(framesToIncrement > 0)
					{
						CurrentFrame += framesToIncrement;
						SetNormalizedTime();
						
						// This must be taken before nextUpdate is overwritten. Two lines down
						// lastUsedAnimationTime moves by whole consumed intervals, so lateness
						// does not add up across frames.
						float elapsedTime = lastTimeRunningAnimation - nextUpdate;
						
						nextUpdate = lastUsedAnimationTime + (framesToIncrement + 1)*animationFrameInterval;
						lastUsedAnimationTime = lastUsedAnimationTime + framesToIncrement*animationFrameInterval;
					}
				}
				
				if (CurrentFrame > endFrame)
				{
					if (IsRepeatPlay)
					{
						if (AnimationLooped != null)
						{
							AnimationLooped(CurrentAnimation);
						}

						// A range ending at frame 0 simply stays on frame 0.
						if(endFrame == 0)
						{
							CurrentFrame = endFrame;
						} 
						else 
						{
							// Wraps within the range counting from startFrame. Example: with
							// frames 0 to 9, frame 11 becomes 1.
							CurrentFrame = startFrame + (CurrentFrame - startFrame) % (endFrame - startFrame + 1);
						}
						
					} 
					else
					{
						// A non-repeating animation holds its last frame; after Stop, later
						// updates do nothing until the next PlayRange.
						CurrentFrame = endFrame;
						Stop();
					}
				}
			}
		}
	}
}
