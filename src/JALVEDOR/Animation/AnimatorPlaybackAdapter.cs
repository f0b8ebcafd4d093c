using System;
using UnityEngine;

namespace JALVEDOR.Animation
{
    /// <summary>
    /// Drives Animator state names. Pausing freezes the Animator (speed 0); queueing does nothing and
    /// looping is always reported false.
    /// </summary>
    public class AnimatorPlaybackAdapter: AbstractAnimationPlaybackAdapter
    {
        private bool isPaused;
        private Animator animator;

        public AnimatorPlaybackAdapter(GameObject pGameObject, Animator pAnimator): base(pGameObject)
        {
            this.animator = pAnimator;
        }

        public override void LoadAnimationAsync(int pAnimationId, Action pOnLoadedCallback)
        {
            if (this.animator == null) {
            }

            // Nothing to load, so the callback runs synchronously.
            pOnLoadedCallback();
        }

        public override void PlayAnimation(AnimationPlaybackInfo pPlaybackInfo)
        {
            // Restore the speed first so the animator advances normally again.
            if (this.isPaused) {
                this.animator.speed = 1f;
                this.isPaused = false;
            }

            this.animator.Play(pPlaybackInfo.AnimationName);
        }

        public override void GoToPausedFrame(string pAnimationName, float pNormalizedFrameTime)
        {
            // The animator is frozen once (speed 0); repeated pauses only change the state and time.
            if (!this.isPaused) {
                this.animator.speed = 0f;
                this.isPaused = true;
            }

            this.animator.Play(pAnimationName, -1, pNormalizedFrameTime);
            this.animator.Update(0f);
        }
        #region AbstractAnimationPlaybackAdapter implementation

        protected override void SetQueuedAnimation(AnimationPlaybackInfo pPlaybackInfo)
        {
            
        }

        protected override bool IsCurrentAnimationLooping()
        {
            return false;
        }
        #endregion
    }
}
