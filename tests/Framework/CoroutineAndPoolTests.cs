/*
 * Tests the engine-free coroutine processor and the generic stack pool. A manual clock replaces
 * frame time, so a pause ends only when the test moves Time, and a parent that yields a child
 * handle stays suspended until that child finishes. The pool test checks that a recycled element
 * comes back before a new one is allocated, and that disposing hands the pooled elements to the
 * destroy callback.
 */
using System.Collections;
using System.Collections.Generic;
using JALVEDOR;
using JALVEDOR.Pool.Generic;
using Xunit;

namespace Tests.Framework
{
    /// <summary>The engine-free coroutine processor and the generic stack pool.</summary>
    public class CoroutineAndPoolTests
    {
        /// <summary>
        /// Nothing advances this clock; the pause in Child ends only after the test sets Time to 1.
        /// </summary>
        private sealed class ManualTime : ITime
        {
            public int CurrentFrame { get; set; }
            public float DeltaTime { get; set; }
            public float Time { get; set; }
        }

        /// <summary>The parent waits whether it starts the child itself or yields a child already parked on its pause.</summary>
        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void ParentWaitsForChildCoroutineAndPause(bool pChildParkedFirst)
        {
            var time = new ManualTime();
            var processor = new CoroutineProcessor();
            var log = new List<string>();

            IEnumerator Child()
            {
                log.Add("child");
                yield return new PauseForSeconds(1f, time);
                log.Add("child done");
            }
            JalvedorCoroutine child = null;
            IEnumerator Parent()
            {
                // With child null the parent starts the child itself; otherwise it yields the
                // handle of a child already waiting on its pause.
                yield return child ?? processor.StartCoroutine(Child());
                log.Add("parent resumed");
            }
            if (pChildParkedFirst)
            {
                child = processor.StartCoroutine(Child());
                // One update runs the child to its pause before the parent exists.
                processor.Update();
            }

            JalvedorCoroutine parent = processor.StartCoroutine(Parent());
            // Time is still 0, so the pause holds: only "child" is logged and the parent keeps
            // running.
            for (int frame = 0; frame < 3; frame++) processor.Update();
            Assert.Equal(new[] { "child" }, log);
            Assert.True(processor.IsCoroutineStillRuning(parent.Id));

            time.Time = 1f;
            // Time 1 reaches the one-second pause, so the child finishes and the parent resumes
            // within these updates.
            for (int frame = 0; frame < 3; frame++) processor.Update();
            Assert.Equal(new[] { "child", "child done", "parent resumed" }, log);
            Assert.False(processor.IsCoroutineStillRuning(parent.Id));
        }

        [Fact]
        public void StackPoolReusesRecycledElementsAndDestroysOnClear()
        {
            int allocated = 0;
            var destroyed = new List<List<int>>();
            var pool = new StackPool<List<int>>(() => { allocated++; return new List<int>(); }, destroyed.Add);

            List<int> first = pool.Acquire();
            pool.Recycle(first);
            // The recycled list is returned instead of a new one, so the factory has run once.
            Assert.Same(first, pool.Acquire());
            Assert.Equal(1, allocated);

            // The pool is empty, so this allocates a second list; it is never recycled, so Dispose
            // destroys only first.
            Assert.NotSame(first, pool.Acquire());
            pool.Recycle(first);
            pool.Dispose();
            Assert.Equal(new[] { first }, destroyed);
        }
    }
}
