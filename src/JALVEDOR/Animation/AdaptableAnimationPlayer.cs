/*
 * Plays named animations through one of three back ends, chosen by animationFormat.
 * LoadAnimationAsync creates the matching adapter once and starts loading. Play or pause requests
 * made before loading completes are remembered, only the last one, and OnAnimationLoaded replays
 * that request or else falls back to the subclass's default animation. After loading, requests go
 * straight to the adapter. MoveTo hands the adapter and its state to a new component on another
 * object, and OnDestroy disposes whatever adapter this component still owns.
 */
using System;
using UnityEngine;
using Object = UnityEngine.Object;
namespace JALVEDOR.Animation
{
	
	public abstract class AdaptableAnimationPlayer : MonoBehaviourBase
	{
		/// <summary>
		/// Gates play and pause requests: NotStarted and Started defer them, Complete forwards them
		/// to the adapter.
		/// </summary>
		protected AdaptableAnimationPlayer.LoadState LoadingState;
		[SerializeField]
		protected AdaptableAnimationPlayer.AnimationFormat animationFormat;
		[SerializeField]
		protected AdaptableAnimationPlayer.BuildingAnimationSourceData animationSource = new AdaptableAnimationPlayer.BuildingAnimationSourceData();
		protected AbstractAnimationPlaybackAdapter playbackAdapter;
		protected int bakedMeshAnimationId;
		/// <summary>
		/// The deferred request is captured here before loading completes; a later call overwrites
		/// an earlier one.
		/// </summary>
		private AnimationPlaybackInfo onLoadPlayInfo;
		private float onLoadPauseNormalizedTime;
		private AdaptableAnimationPlayer.PlayRequest onLoadPlayRequested;
		protected readonly AnimationPlaybackInfo NullAnimation = new AnimationPlaybackInfo
		{
			AnimationName = string.Empty
		};
		protected AnimationPlaybackInfo CurrentAnimation;
		protected AnimationPlaybackInfo NextAnimation;
		protected AbstractAnimationPlaybackAdapter CreateAdapter(AdaptableAnimationPlayer.AnimationFormat pAnimationFormat)
		{
			// Each format uses its matching field of animationSource; an unrecognised value gets
			// an Animator adapter with no Animator.
			switch (pAnimationFormat)
			{
			case AdaptableAnimationPlayer.AnimationFormat.BakedMeshAnimation:
				return new BakedMeshAnimationPlaybackAdapter(base.gameObject, this.animationSource.meshAnimator, this.animationSource.meshAnimationData);
			case AdaptableAnimationPlayer.AnimationFormat.SkinnedAnimationClips:
				return new AnimationClipsPlaybackAdapter(base.gameObject, this.animationSource.animationComponent);
			case AdaptableAnimationPlayer.AnimationFormat.Animator:
				return new AnimatorPlaybackAdapter(base.gameObject, this.animationSource.animatorComponent);
			default:
				return new AnimatorPlaybackAdapter(base.gameObject, null);
			}
		}
		public virtual void LoadAnimationAsync(int pAnimationId)
		{

			// Only the first call does anything; later calls, even with another id, are ignored.
			if (this.LoadingState == AdaptableAnimationPlayer.LoadState.NotStarted)
			{
				// This must come before the load call: the clip and Animator adapters run the
				// callback immediately, and setting Started afterwards would undo the Complete
				// that the callback sets.
				this.LoadingState = AdaptableAnimationPlayer.LoadState.Started;
				this.bakedMeshAnimationId = pAnimationId;
				this.playbackAdapter = this.CreateAdapter(this.animationFormat);
				this.playbackAdapter.LoadAnimationAsync(pAnimationId, new Action(this.OnAnimationLoaded));
			}
		}
		protected virtual void OnAnimationLoaded()
		{
			// Complete is set first so the replayed request below goes to the adapter instead of
			// being deferred again.
			this.LoadingState = AdaptableAnimationPlayer.LoadState.Complete;
			if (this.onLoadPlayRequested == AdaptableAnimationPlayer.PlayRequest.Play)
			{
				this.PlayAnimation(this.onLoadPlayInfo);
			}
			else if (this.onLoadPlayRequested == AdaptableAnimationPlayer.PlayRequest.ShowAndPause)
			{
				this.GotoPausedAnimationFrame(this.onLoadPlayInfo.AnimationName, this.onLoadPauseNormalizedTime);
			}
			else
			{
				this.PlayDefaultAnimation();
			}
			this.onLoadPlayRequested = AdaptableAnimationPlayer.PlayRequest.None;
		}
		public virtual AdaptableAnimationPlayer MoveTo(GameObject pTarget)
		{
			// AddComponent with the runtime type creates the same subclass on the target, so
			// overrides keep working there.
			AdaptableAnimationPlayer adaptableAnimationPlayer = pTarget.AddComponent(base.GetType()) as AdaptableAnimationPlayer;
			adaptableAnimationPlayer.animationSource = this.animationSource;
			adaptableAnimationPlayer.animationFormat = this.animationFormat;
			adaptableAnimationPlayer.bakedMeshAnimationId = this.bakedMeshAnimationId;
			this.MoveTo(adaptableAnimationPlayer);
			if (this.playbackAdapter != null)
			{
				adaptableAnimationPlayer.playbackAdapter = this.playbackAdapter;
				adaptableAnimationPlayer.LoadingState = this.LoadingState;
				adaptableAnimationPlayer.playbackAdapter.MovedTo(pTarget);
			}
			// Dropping the reference keeps this component's OnDestroy from disposing the adapter
			// that the new component now owns.
			this.playbackAdapter = null;
			return adaptableAnimationPlayer;
		}
		protected virtual void MoveTo(AdaptableAnimationPlayer pNewComponent)
		{
		}
		protected void PlayAnimation(AnimationPlaybackInfo pPlaybackInfo)
		{
			// Before loading completes, the request is stored, replacing any earlier Play or
			// ShowAndPause request.
			if ((this.LoadingState == AdaptableAnimationPlayer.LoadState.NotStarted || this.LoadingState == AdaptableAnimationPlayer.LoadState.Started))
			{
				this.onLoadPlayInfo = pPlaybackInfo;
				this.onLoadPlayRequested = AdaptableAnimationPlayer.PlayRequest.Play;
			}
			else
			{
				
				if (!string.IsNullOrEmpty(pPlaybackInfo.AnimationName))
				{
					this.playbackAdapter.PlayAnimation(pPlaybackInfo);
				}
				else
				{
					// An empty name falls back to the default animation, which is itself skipped
					// if it has no name either.
					this.PlayDefaultAnimation();
				}
			}
		}
		public void PlayDefaultAnimation()
		{
			var temp = this.GetDefaultAnimation();
			if(!string.IsNullOrEmpty(temp.AnimationName))
			{
				this.PlayAnimation(temp);
			}
			else{
				
			}
		}
		public abstract AnimationPlaybackInfo GetDefaultAnimation();

		public bool IsPaused
		{ get; private set; }
		
		public void PlayAnimation(string pAnimationName, bool pLooping = false, AnimationPriorityLayer pPriorityLayer = AnimationPriorityLayer.AutomaticAnimations)
		{
			// Requests on a layer that compares lower than the current animation's layer are
			// dropped.
			if (pPriorityLayer < this.CurrentAnimation.PriorityLayer)
			{
				return;
			}
			if (!string.IsNullOrEmpty(pAnimationName))
			{
				this.PlayAnimation(new AnimationPlaybackInfo
				{
					AnimationName = pAnimationName,
					Looping = pLooping,
					PriorityLayer = pPriorityLayer
				});
				// This is cleared even when the request was only deferred.
				this.IsPaused = false;
			}
			else
			{
				
			}
		}
		public void GotoPausedAnimationFrame(string pAnimationName, float pNormalizedFrameTime)
		{
			// Deferred like PlayAnimation; IsPaused is set only when the pause is applied, which
			// OnAnimationLoaded does by calling this method again.
			if ((this.LoadingState == AdaptableAnimationPlayer.LoadState.NotStarted || this.LoadingState == AdaptableAnimationPlayer.LoadState.Started))
			{
				this.onLoadPlayInfo = new AnimationPlaybackInfo
				{
					AnimationName = pAnimationName
				};
				this.onLoadPlayRequested = AdaptableAnimationPlayer.PlayRequest.ShowAndPause;
				this.onLoadPauseNormalizedTime = pNormalizedFrameTime;
			}
			else
			{
				
				if (!string.IsNullOrEmpty(pAnimationName))
				{
					this.playbackAdapter.GoToPausedFrame(pAnimationName, pNormalizedFrameTime);
					this.IsPaused = true;
				}
				else
				{
					
				}
			}
		}
		protected virtual void SetNextAnimation(string pAnimationName, bool pLooping = false, AnimationPriorityLayer pPriorityLayer = AnimationPriorityLayer.AutomaticAnimations)
		{
			// Only records the animation; nothing here starts playback.
			this.NextAnimation = new AnimationPlaybackInfo
			{
				AnimationName = pAnimationName,
				Looping = pLooping,
				PriorityLayer = pPriorityLayer
			};
		}
		protected void PlayAnimationByName(string pName, bool pLooping = false)
		{
			this.PlayAnimation(new AnimationPlaybackInfo
			{
				AnimationName = pName,
				Looping = pLooping
			});
		}
		public void QueueAnimation(AnimationPlaybackInfo pPlaybackInfo)
		{
			// Needs the adapter that LoadAnimationAsync creates; queued requests are not deferred.
			this.playbackAdapter.QueueAnimation(pPlaybackInfo);
		}
		protected virtual void OnDestroy()
		{
			// Disposing lets adapters unhook from the shared update event.
			if (this.playbackAdapter != null)
			{
				this.playbackAdapter.Dispose();
				this.playbackAdapter = null;
			}
		}
		public enum AnimationFormat
		{
			BakedMeshAnimation,
			SkinnedAnimationClips,
			Animator
		}
		protected enum LoadState
		{
			NotStarted,
			Started,
			Complete
		}
		private enum PlayRequest
		{
			None,
			Play,
			ShowAndPause
		}
		/// <summary>
		/// meshAnimator and meshAnimationData serve BakedMeshAnimation, animationComponent serves
		/// SkinnedAnimationClips, and animatorComponent serves Animator.
		/// </summary>
		[Serializable]
		public class BuildingAnimationSourceData
		{
			public TextAsset meshAnimationData;
			public MeshAnimator meshAnimator;
			public UnityEngine.Animation animationComponent;
			public Animator animatorComponent;
		}
	}
}
