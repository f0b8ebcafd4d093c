/*
 * Plays legacy Animation clips and, each frame, checks whether the current non-looping clip has
 * ended so the queued clip becomes the current animation. The constructor hooks Update onto the
 * shared update event, and Dispose must run to unhook it. Loading completes immediately. Queued
 * clips go to Unity's own queue; Update only keeps currentAnimation and the expected end time in
 * step with it.
 */
using System;
using UnityEngine;
using JALVEDOR.Util;

namespace JALVEDOR.Animation
{
    public class AnimationClipsPlaybackAdapter : AbstractAnimationPlaybackAdapter
    {
        #region Fields

        private bool currentClipIsLooping;
        private bool currentClipIsPlaying;
        protected AnimationPlaybackInfo currentAnimation;
        protected AnimationPlaybackInfo queuedAnimation;   
        private float clipCompletionTime;
        private UnityEngine.Animation animationComponent;
        #endregion

        #region Public methods

        public AnimationClipsPlaybackAdapter(GameObject pGameObject, UnityEngine.Animation pAnimationComponent): base(pGameObject)
        {
            this.animationComponent = pAnimationComponent;

            if (this.animationComponent == null) {
                // Without a supplied component, the first Animation on the object or its children
                // is used, or a new one is added.
                this.animationComponent = pGameObject.GetComponentInChildren<UnityEngine.Animation>() ?? pGameObject.AddComponent<UnityEngine.Animation>();
            }
            MonoBehaviourUtility.Instance.OnUpdateEvent += this.Update;
        }

        public override void LoadAnimationAsync(int pAnimationId, Action pOnLoadedCallback)
        {
            pOnLoadedCallback();
        }

        public override void PlayAnimation(AnimationPlaybackInfo pPlaybackInfo)
        {
            this.animationComponent.Stop();
            this.animationComponent.Play(pPlaybackInfo.AnimationName);
            var clip = this.animationComponent.GetClip(pPlaybackInfo.AnimationName);
            if (clip != null) {
                // The end time is measured from the start of this frame, e.g. a 2 s clip started
                // at 10 s ends at 12 s.
                this.clipCompletionTime = Time.GetTimeAtStartOfCurrentFrame() + clip.length;
                this.currentClipIsLooping = pPlaybackInfo.Looping;
            } else {
                this.currentClipIsLooping = false;
            }
            this.currentAnimation = pPlaybackInfo;
            this.currentClipIsPlaying = true;
        }

        public override void GoToPausedFrame(string pAnimationName, float pNormalizedFrameTime)
        {
            // Standard sampling sequence: enable the state at the wanted time, Sample to pose the
            // object, then disable the state so the clip doesn't advance.
            this.animationComponent.Stop();
            this.animationComponent[pAnimationName].normalizedTime = pNormalizedFrameTime;
            this.animationComponent[pAnimationName].enabled = true;
            this.animationComponent.Sample();
            this.animationComponent[pAnimationName].enabled = false;
            this.currentAnimation = new AnimationPlaybackInfo { AnimationName = pAnimationName};
            this.currentClipIsLooping = false;
            // Marked as not playing, so Update ignores this paused pose.
            this.currentClipIsPlaying = false;
        }

        #endregion

        #region Private methods

        private void Update()
        {
            if (!this.currentClipIsPlaying) {
                return;
            }

            // Looping clips never finish, so Update leaves them alone.
            if (!this.currentClipIsLooping) {
                float currentAnimTime = Time.GetTimeAtStartOfCurrentFrame();
                if (currentAnimTime >= this.clipCompletionTime) {
                    this.currentAnimation = this.queuedAnimation;
                    if (!string.IsNullOrEmpty(this.queuedAnimation.AnimationName)) {
                        var nextClip = this.animationComponent.GetClip(this.queuedAnimation.AnimationName);
                        // Adds the next clip's length to the old end time, e.g. 12 s plus 1.5 s
                        // gives 13.5 s, because Unity starts the queued clip when the previous one
                        // ends.
                        this.clipCompletionTime += nextClip.length;
                    } else {
                    }
    

                    this.currentAnimation = this.queuedAnimation;
                    this.queuedAnimation = this.NullAnimation;
                }
            }
        }

        #endregion

        #region AbstractAnimationPlaybackAdapter implementation

        public override void Dispose()
        {
            MonoBehaviourUtility.Instance.OnUpdateEvent -= this.Update;
            base.Dispose();
        }

        protected override void SetQueuedAnimation(AnimationPlaybackInfo pPlaybackInfo)
        {
            this.queuedAnimation = pPlaybackInfo;

            // CompleteOthers makes Unity start this clip once the others finish; Update mirrors
            // that switch in currentAnimation.
            this.animationComponent.PlayQueued(pPlaybackInfo.AnimationName, QueueMode.CompleteOthers);
        }

        protected override bool IsCurrentAnimationLooping()
        {
            return this.currentClipIsLooping;
        }
        #endregion
    }
}
