using System;
using UnityEngine;

namespace JALVEDOR.Animation
{
	/// <summary>
	/// Base of the adapters through which an AdaptableAnimationPlayer drives one animation format
	/// (baked meshes, legacy clips or an Animator) on a scene object.
	/// </summary>
	public abstract class AbstractAnimationPlaybackAdapter : IDisposable
	{
		protected AbstractAnimationPlaybackAdapter(GameObject pGameObject)
		{
			this.gameObject = pGameObject;
			this.NullAnimation = new AnimationPlaybackInfo { AnimationName = string.Empty };
		}

		/// <summary>
		/// The object whose animation this adapter plays; null once disposed.
		/// </summary>
		public GameObject gameObject { get; protected set; }

		/// <summary>
		/// The empty playback request (no animation name).
		/// </summary>
		public AnimationPlaybackInfo NullAnimation { get; protected set; }

		/// <summary>
		/// Hands the adapter over to another object, after its player moved there.
		/// </summary>
		public void MovedTo(GameObject pGameObject)
		{
			this.gameObject = pGameObject;
		}

		/// <summary>
		/// Plays pPlaybackInfo once the current animation is done. A looping animation never ends,
		/// so then the new one plays at once.
		/// </summary>
		public void QueueAnimation(AnimationPlaybackInfo pPlaybackInfo)
		{
			if (this.IsCurrentAnimationLooping())
			{
				this.PlayAnimation(pPlaybackInfo);
			}
			else
			{
				this.SetQueuedAnimation(pPlaybackInfo);
			}
		}

		public abstract void LoadAnimationAsync(int pAnimationId, Action pOnLoadedCallback);

		public abstract void PlayAnimation(AnimationPlaybackInfo pPlaybackInfo);

		public abstract void GoToPausedFrame(string pAnimationName, float pNormalizedFrameTime);

		protected abstract void SetQueuedAnimation(AnimationPlaybackInfo pPlaybackInfo);

		protected abstract bool IsCurrentAnimationLooping();

		public virtual void Dispose()
		{
			this.gameObject = null;
		}
	}
}
