/*
 * Checks that a mesh animation group survives serialization, loads through MeshAnimationLoader and
 * plays on MeshAnimator and MeshAnimatorEvent, and that AnimationClipsPlaybackAdapter starts a
 * clip queued behind a looping one. StoredGroup builds the bytes of a one-triangle, one-bone group
 * whose Attack frames move with the frame index, so the frame shown can be read back from the
 * bone; Animator loads such a group onto a new unit. Time moves only as each test steps it:
 * EngineLoop.Frame advances the engine clock, then UpdateMonoBehaviour runs with
 * JALVEDOR.Time.Default.
 */
using System.Collections.Generic;
using System.IO;
using JALVEDOR.Animation;
using JALVEDOR.Animation.Model;
using JALVEDOR.Util;
using UnityEngine;
using Xunit;

namespace Tests.Buildings
{
    /// <summary>Timing: a unit's stored animation group loads, plays, and fires its attack event once per swing.</summary>
    [Collection("Engine")]
    public class MeshAnimationTests
    {
        /// <summary>
        /// Each test starts from a reset engine loop, with a MonoBehaviourUtility object in the
        /// scene before anything is loaded or played.
        /// </summary>
        public MeshAnimationTests()
        {
            EngineLoop.Reset();
            new GameObject("main thread").AddComponent<MonoBehaviourUtility>();
        }

        /// <summary>
        /// Frame i sets the vertices' y to i and the muzzle bone's x to i, so a 10-frame Attack
        /// ends with the muzzle at (9, 0, 0), and 10 frames at 10 fps are expected to last 1
        /// second.
        /// </summary>
        private static byte[] StoredGroup(float pFps, int pAttackFrames)
        {
            var stored = new MeshAnimationGroupSerializable { modelName = "unit", fps = pFps };
            stored.boneNames.Add("muzzle");
            // Three vertices: two uv floats each here, three position floats each in every frame,
            // and the identity quaternion as the bone's rotation.
            stored.uv.AddRange(new float[] { 0, 0, 1, 0, 0, 1 });
            stored.triangles.AddRange(new[] { 0, 1, 2 });
            var attack = new MeshAnimationSerializable { name = "Attack" };
            for (int i = 0; i < pAttackFrames; i++)
            {
                var frame = new MeshAnimationFrameSerializable();
                frame.vertices.AddRange(new float[] { 0, i, 0, 1, i, 0, 0, i, 1 });
                frame.bonePositions.AddRange(new float[] { i, 0, 0 });
                frame.boneRotations.AddRange(new float[] { 0, 0, 0, 1 });
                attack.frames.Add(frame);
            }
            stored.animations.Add(attack);
            using (var stream = new MemoryStream())
            {
                // The loader takes the serialized byte form, so the group is written through
                // MeshAnimationSerializer rather than handed over as an object.
                new MeshAnimationSerializer().Serialize(stream, stored);
                return stream.ToArray();
            }
        }

        [Fact]
        public void AStoredGroupLoadsAndItsAttackEventFiresOnceMidSwing()
        {
            MeshAnimationGroup group = null;
            MeshAnimationLoader.Instance.LoadAnimationGroup(7001, StoredGroup(10f, 10), g => group = g);
            // The group arrives through the callback, so the loop runs up to 20 steps of 0.02 s
            // until it is set.
            Assert.True(EngineLoop.RunUntil(() => group != null, 20, 0.02f));
            Assert.Equal(1f, group.GetAnimationLength("Attack"), 3);

            var unit = new GameObject("unit");
            unit.AddComponent<MeshFilter>();
            unit.AddComponent<MeshRenderer>();
            MeshAnimator animator = unit.AddComponent<MeshAnimator>();
            MeshAnimatorEvent animatorEvent = unit.AddComponent<MeshAnimatorEvent>();
            // Normalized time 0.5 of a 10-frame clip is frame 5; the callback records the frame
            // each firing lands on, and exactly one is expected.
            animatorEvent.events = new[] { new MeshAnimatorEvent.AnimationEventDefinition { AnimationName = "Attack", EventName = "Attack", NormalizedTime = 0.5f } };
            var hitFrames = new List<int>();
            animatorEvent.RegisterEventCallback("Attack", (name, a) => hitFrames.Add(a.CurrentFrame));
            bool finished = false;
            animator.SetAnimationGroup(group);
            animator.AnimationFinished += a => finished = true;
            animator.Play("Attack");

            // At 0.05 s a step, the 1-second clip ends after about 20 steps; 100 is only a cap in
            // case it never finishes.
            for (int i = 0; i < 100 && !finished; i++)
            {
                EngineLoop.Frame(0.05f);
                animator.UpdateMonoBehaviour(JALVEDOR.Time.Default);
                animatorEvent.UpdateMonoBehaviour(JALVEDOR.Time.Default);
            }

            Assert.True(finished);
            Assert.Equal(new List<int> { 5 }, hitFrames);
            // The muzzle sits where the last frame (i = 9) put it.
            Assert.Equal(new Vector3(9, 0, 0), animator.GetParticleBone("muzzle").localPosition);
        }

        /// <summary>An attack first played two seconds into the game starts at its first frames instead of ending at once.</summary>
        [Fact]
        public void AnAttackPlayedLateStartsAtItsFirstFrames()
        {
            MeshAnimator animator = Animator();
            // 40 steps of 0.05 s let 2 seconds of engine time pass without the animator being
            // updated.
            for (int i = 0; i < 40; i++)
            {
                EngineLoop.Frame(0.05f);
            }
            animator.Play("Attack");
            // Three steps are 0.15 s, about 1.5 frames at 10 fps, so the frame must still be
            // between 0 and 2.
            for (int i = 0; i < 3; i++)
            {
                EngineLoop.Frame(0.05f);
                animator.UpdateMonoBehaviour(JALVEDOR.Time.Default);
            }
            Assert.True(animator.IsPlaying);
            Assert.InRange(animator.CurrentFrame, 0, 2);
        }

        /// <summary>A one-frame range played on repeat (a held pose) stays on that frame.</summary>
        [Fact]
        public void AHeldFrameStaysOnItsFrame()
        {
            MeshAnimator animator = Animator();
            // A looping range that starts and ends on frame 4; the 20 steps below cover a full
            // second.
            animator.PlayRange("Attack", true, 4, 4);
            var frames = new List<int>();
            for (int i = 0; i < 20; i++)
            {
                EngineLoop.Frame(0.05f);
                animator.UpdateMonoBehaviour(JALVEDOR.Time.Default);
                frames.Add(animator.CurrentFrame);
            }
            Assert.All(frames, f => Assert.Equal(4, f));
        }

        /// <summary>A clip queued after a looping clip plays at once, since the looping clip never ends.</summary>
        [Fact]
        public void AClipQueuedAfterALoopingClipPlaysAtOnce()
        {
            var building = new GameObject("building");
            UnityEngine.Animation clips = building.AddComponent<UnityEngine.Animation>();
            clips.AddClip(new AnimationClip { length = 1f, wrapMode = WrapMode.Loop }, "Idle");
            clips.AddClip(new AnimationClip { length = 1f }, "Click");
            var adapter = new AnimationClipsPlaybackAdapter(building, clips);
            adapter.PlayAnimation(new AnimationPlaybackInfo { AnimationName = "Idle", Looping = true });
            EngineLoop.Frame(0.05f);

            // Idle loops and never ends, so Click is expected to start at once rather than wait
            // behind it.
            adapter.QueueAnimation(new AnimationPlaybackInfo { AnimationName = "Click" });

            Assert.True(clips.IsPlaying("Click"));
            adapter.Dispose();
        }

        /// <summary>
        /// Uses group id 7002, not the 7001 the first test loads, and leaves the animator without
        /// an event component.
        /// </summary>
        private static MeshAnimator Animator()
        {
            MeshAnimationGroup group = null;
            MeshAnimationLoader.Instance.LoadAnimationGroup(7002, StoredGroup(10f, 10), g => group = g);
            Assert.True(EngineLoop.RunUntil(() => group != null, 20, 0.02f));
            var unit = new GameObject("unit");
            unit.AddComponent<MeshFilter>();
            unit.AddComponent<MeshRenderer>();
            MeshAnimator animator = unit.AddComponent<MeshAnimator>();
            animator.SetAnimationGroup(group);
            return animator;
        }
    }
}
