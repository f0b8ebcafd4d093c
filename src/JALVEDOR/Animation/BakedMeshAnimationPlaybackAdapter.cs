/*
 * Plays baked mesh animations with a MeshAnimator whose animation group MeshAnimationLoader loads
 * from the TextAsset's bytes. Once the group arrives, OnAnimationLoaded attaches it, hooks the
 * animator's finished and looped callbacks, and subscribes Update, which ticks the animator
 * manually with BattleUtils.Time. A queued animation waits in nextAnimation until the current one
 * finishes or loops. Dispose unhooks Update.
 */
using System;
using JALVEDOR.ZenriTia.Battle;
using JALVEDOR.Extensions;
using JALVEDOR.Util;
using UnityEngine;

namespace JALVEDOR.Animation
{
    public class BakedMeshAnimationPlaybackAdapter : AbstractAnimationPlaybackAdapter
    {
        #region Fields

        private TextAsset meshAnimationData;
        private MeshAnimator meshAnimator;
        protected bool animationsAreLoaded;    
        private Action onLoadCompleteCallback;
        private AnimationPlaybackInfo currentAnimation;
        private AnimationPlaybackInfo nextAnimation;
        private bool hasQueuedAnimation;
        #endregion

        #region Construction and protected implementation

        public BakedMeshAnimationPlaybackAdapter(GameObject pGameObject, MeshAnimator pMeshAnimator, TextAsset pMeshAnimationData):
            base(pGameObject) {
            this.meshAnimator = pMeshAnimator;   
            this.meshAnimationData = pMeshAnimationData;
        }

        public override void LoadAnimationAsync(int pAnimationId, Action pOnLoadedCallback)
        {
            this.animationsAreLoaded = false;
            this.onLoadCompleteCallback = pOnLoadedCallback;

            // The animation id and raw bytes go to the loader, which is given OnAnimationLoaded as
            // its callback.
            byte[] data = this.meshAnimationData.bytes;
            MeshAnimationLoader.Instance.LoadAnimationGroup(pAnimationId, data, this.OnAnimationLoaded);
        }

        public override void PlayAnimation(AnimationPlaybackInfo pPlaybackInfo)
        {
            this.currentAnimation = pPlaybackInfo;
            // This doesn't clear a queued animation, so one queued earlier still plays when this
            // one finishes or loops.
            this.meshAnimator.Play(pPlaybackInfo.AnimationName, pPlaybackInfo.Looping);
        }
        protected override void SetQueuedAnimation(AnimationPlaybackInfo pPlaybackInfo)
        {
            this.nextAnimation = pPlaybackInfo;
            this.hasQueuedAnimation = true;           
        }
       
        protected override bool IsCurrentAnimationLooping()
        {
            return this.meshAnimator.IsRepeatPlay;
        }

        public override void GoToPausedFrame(string pAnimationName, float pNormalizedFrameTime)
        {
            // The frame index is the floor of frame count times normalized time, e.g. 30 frames at
            // 0.5 gives 15; a range that starts and ends on that frame is then played.
            int frameNumber =
                Mathf.FloorToInt(this.meshAnimator.GetAnimationFrameCount(pAnimationName) * pNormalizedFrameTime);
            this.meshAnimator.PlayRange(pAnimationName, true, frameNumber, frameNumber);
        }

        private void OnAnimationLoaded(MeshAnimationGroup pAnimationGroup)
        {
            // The object was destroyed before loading finished: the callback is dropped and the
            // owner is never told that loading completed.
            if (this.gameObject == null) {
                this.onLoadCompleteCallback = null;
                return;
            }

            if (this.meshAnimator == null) {
                if (this.gameObject != null) {
                    // Without a supplied animator, one is searched for in the children, including
                    // inactive ones.
                    this.meshAnimator = this.gameObject.GetComponentInChildren<MeshAnimator>(true);
                }

                if (this.meshAnimator == null) {
                    this.onLoadCompleteCallback = null;            
                    return;
                }
            }
            this.meshAnimator.SetAnimationGroup(pAnimationGroup);
            this.meshAnimator.AnimationFinished = this.OnAnimationFinished;
            this.meshAnimator.AnimationLooped = this.OnAnimationLooped;    
            // Update is subscribed only after an animator and group are in place, so ticking
            // starts only once an animator is set.
            MonoBehaviourUtility.Instance.OnUpdateEvent += this.Update;           
            this.onLoadCompleteCallback();
            // Cleared after use so the owner's callback runs once per load.
            this.onLoadCompleteCallback = null;
        }

        private void Update()
        {
            this.meshAnimator.UpdateMonoBehaviour(BattleUtils.Time);
        }

        private void OnAnimationFinished(MeshAnimation pAnimation)
        {
            this.PlayQueuedAnimation();
        }

        private void OnAnimationLooped(MeshAnimation pAnimation)
        {
            this.PlayQueuedAnimation();
        }

        private void PlayQueuedAnimation()
        {
            // Only one animation can wait; the flag is cleared so it plays once.
            if (this.hasQueuedAnimation) {
                this.currentAnimation = this.nextAnimation;
                this.hasQueuedAnimation = false;
                this.meshAnimator.Play(this.currentAnimation.AnimationName, this.currentAnimation.Looping);
            }
        }

        #endregion

        #region AbstractAnimationPlaybackAdapter implementation

        public override void Dispose()
        {
            MonoBehaviourUtility.Instance.OnUpdateEvent -= this.Update;
            base.Dispose();
        }
        #endregion
    }
}
