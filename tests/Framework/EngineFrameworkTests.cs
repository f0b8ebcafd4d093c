/*
 * Drives framework pieces that run on engine frames through a simulated EngineLoop and checks the
 * order and count of their callbacks. The tests share the Engine collection, so xUnit does not run
 * them in parallel with each other, and each one starts from a reset loop with a
 * MonoBehaviourUtility on the test thread so notifications arrive synchronously. Keys carry a
 * fresh GUID so listeners from one test never see another's notifications. Tests that need time to
 * pass advance frames with a fixed delta through RunFrames or wait with RunUntil.
 */
using System.Collections.Generic;
using JALVEDOR.DC;
using JALVEDOR.GameContext;
using JALVEDOR.NC;
using JALVEDOR.Pool;
using JALVEDOR.StateMachine;
using JALVEDOR.Timers;
using JALVEDOR.Util;
using UnityEngine;
using Xunit;

namespace Tests.Framework
{
    /// <summary>The framework parts that run on the engine's frames.</summary>
    [Collection("Engine")]
    public class EngineFrameworkTests
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so this reset runs before every test.
        /// </summary>
        public EngineFrameworkTests()
        {
            // The game delivers notifications synchronously only on its main thread (the thread
            // that woke a MonoBehaviourUtility); make this test's thread that thread.
            EngineLoop.Reset();
            new GameObject("main thread").AddComponent<MonoBehaviourUtility>();
        }

        /// <summary>
        /// A new GUID per call makes every key unique even when a test name repeats.
        /// </summary>
        private static string Key(string pName) => "Tests.Framework." + pName + "." + System.Guid.NewGuid();

        [Fact]
        public void NotificationsReachOnlyListenersOfMatchingArgumentTypes()
        {
            string key = Key("typed");
            var got = new List<string>();
            // Kept in a variable so RemoveListener later receives the same delegate instance.
            NotifyDelegate<int, string> typed = (n, s) => got.Add(s + n);
            NotificationCenter.Instance.AddListener(key, typed);
            NotificationCenter.Instance.AddListener<int>(key, n => got.Add("int " + n));
            NotificationCenter.Instance.AddSingleListener(key, () => got.Add("plain"));

            // Arguments (int, string) reach only the typed listener, giving "seven 7"; the
            // int-only listener's signature differs and is skipped.
            NotificationCenter.Instance.Notify(key, 7, "seven ");
            NotificationCenter.Instance.Notify(key);
            // The single listener already fired on the previous Notify, so the expected list shows
            // "plain" once.
            NotificationCenter.Instance.Notify(key);
            NotificationCenter.Instance.RemoveListener(key, typed);
            // With the typed listener removed and the int listener not matching, this adds
            // nothing.
            NotificationCenter.Instance.Notify(key, 8, "eight ");

            Assert.Equal(new[] { "seven 7", "plain" }, got);
        }

        [Fact]
        public void AListenerThatThrowsLeavesItsKeyWorking()
        {
            string key = Key("throws");
            var got = new List<int>();
            bool thrown = false;
            // The flag makes the listener throw only on its first call.
            NotificationCenter.Instance.AddListener<int>(key, n => { if (!thrown) { thrown = true; throw new System.InvalidOperationException(); } });
            NotificationCenter.Instance.AddListener<int>(key, n => got.Add(n));

            // The exception reaches the caller of Notify.
            Assert.Throws<System.InvalidOperationException>(() => NotificationCenter.Instance.Notify(key, 1));
            NotificationCenter.Instance.Notify(key, 2);

            // Only the second notification is checked: whether value 1 reached the other listener
            // after the throw is left open.
            Assert.Contains(2, got);
        }

        [Fact]
        public void JointNotificationFiresOnceAfterAllKeys()
        {
            string a = Key("a"), b = Key("b");
            int fired = 0;
            var joint = new JointNotification();
            joint.ListenTo(a);
            // Key b counts only when it carries a GameObject argument.
            joint.ListenTo<GameObject>(b);
            joint.Callback += () => fired++;

            NotificationCenter.Instance.Notify(a);
            NotificationCenter.Instance.Notify(a);
            // Repeating key a does not complete the joint wait while b is still outstanding.
            Assert.Equal(0, fired);
            NotificationCenter.Instance.Notify(b); // no GameObject argument: not the awaited notification
            Assert.Equal(0, fired);
            NotificationCenter.Instance.Notify(b, new GameObject("loaded"));
            NotificationCenter.Instance.Notify(b, new GameObject("again"));
            // Both keys arrived by the first GameObject notification on b; the second adds no
            // further call.
            Assert.Equal(1, fired);
        }

        [Fact]
        public void DataBoundBeforeCreationReceivesCreatedDataAndScheduledChanges()
        {
            string key = Key("data");
            // Fetching before creation returns a container that is not yet initialized, and
            // CreateData fills that same container.
            DataContainer<string> bound = DataCenter.Instance.GetData<string>(key);
            var seen = new List<string>();
            bound.OnDataChanged += seen.Add;
            Assert.False(bound.IsInitialized);

            Assert.Same(bound, DataCenter.Instance.CreateData(key, "created"));
            bound.ScheduledNotificationRequested = true;
            bound.ExecuteScheduledNotification();
            bound.ExecuteScheduledNotification();
            // Two entries come from CreateData plus one scheduled request executed twice, so a
            // request is consumed by its first execution.
            Assert.Equal(new[] { "created", "created" }, seen);

            Assert.True(DataCenter.Instance.Remove(key));
            // Removal disposes the container, and a later GetData builds a new one.
            Assert.True(bound.IsDisposed);
            Assert.NotSame(bound, DataCenter.Instance.GetData<string>(key));
        }

        private sealed class LoggingState : IState
        {
            private readonly string name; private readonly List<string> log;
            public LoggingState(string pName, List<string> pLog) { name = pName; log = pLog; }
            public void OnEnter() => log.Add(name + " enter");
            public void OnProcess() => log.Add(name + " process");
            public void OnExit() => log.Add(name + " exit");
            public void Dispose() { }
        }

        [Fact]
        public void StateMachineEntersProcessesAndLeavesOneStepPerUpdate()
        {
            // Four updates give one step each: idle enter, idle process, idle exit, move enter;
            // StartMachine itself logs nothing.
            var log = new List<string>();
            var machine = new StateMachine<int>();
            machine.AddState(1, new LoggingState("idle", log));
            machine.AddState(2, new LoggingState("move", log));
            machine.StateEntered += s => log.Add("entered");

            machine.StartMachine(1);
            machine.UpdateMachine();
            machine.UpdateMachine();
            machine.ChangeToState(2);
            Assert.True(machine.IsChangingState);
            machine.UpdateMachine();
            machine.UpdateMachine();

            Assert.Equal(new[] { "idle enter", "entered", "idle process", "idle exit", "move enter", "entered" }, log);
            Assert.Same(machine.GetState(2), machine.CurrentState);
        }

        /// <summary>
        /// Each hook calls its Done method at once, so every transition finishes without waiting on
        /// later frames.
        /// </summary>
        private sealed class LoggingContext : BasicContext
        {
            private readonly string name; private readonly List<string> log;
            public LoggingContext(string pName, List<string> pLog) { name = pName; log = pLog; }
            protected override void OnStart() { log.Add(name + " start"); OnStartDone(); }
            protected override void OnFinish() { log.Add(name + " finish"); OnFinishDone(); }
            protected override void OnActivate() { log.Add(name + " activate"); OnActivateDone(); }
            protected override void OnDeactivate() { log.Add(name + " deactivate"); OnDeactivateDone(); }
        }

        [Fact]
        public void ContextStackPushReplacePopOverFrames()
        {
            var log = new List<string>();
            GameContextManager manager = GameContextManager.Instance;
            // Clears contexts left by earlier tests; the call at the end leaves the manager empty
            // for the next.
            manager.ForcePopAll();
            var home = new LoggingContext("home", log);
            var battle = new LoggingContext("battle", log);
            var replay = new LoggingContext("replay", log);

            manager.PushContext(home);
            Assert.True(EngineLoop.RunUntil(() => manager.GetCurrentContext<LoggingContext>() == home, 10, 0.02f));
            manager.PushContext(battle);
            Assert.True(EngineLoop.RunUntil(() => manager.GetCurrentContext<LoggingContext>() == battle, 10, 0.02f));
            manager.ReplaceContext(replay);
            Assert.True(EngineLoop.RunUntil(() => manager.GetCurrentContext<LoggingContext>() == replay, 10, 0.02f));
            // Replace swapped battle for replay, so the stack holds home and replay.
            Assert.Equal(2, manager.ContextCount);
            manager.PopContext();
            // Seven entries: home start; home deactivate, battle start; battle finish, replay
            // start; replay finish, home activate.
            Assert.True(EngineLoop.RunUntil(() => log.Count == 7, 10, 0.02f));

            Assert.Equal(new[] { "home start", "home deactivate", "battle start", "battle finish", "replay start",
                                 "replay finish", "home activate" }, log);
            Assert.Same(home, manager.GetCurrentContext<LoggingContext>());
            manager.ForcePopAll();
        }

        [Fact]
        public void TimerFiresEveryIntervalOfFramesUntilStopped()
        {
            var timer = new Timer(0.5f);
            int elapsed = 0;
            timer.Elapsed += t => elapsed++;

            // 10 frames of 0.125 s is 1.25 s, so the 0.5 s interval elapses at 0.5 and 1.0: two
            // calls.
            EngineLoop.RunFrames(10, 0.125f);
            Assert.Equal(2, elapsed);
            timer.Pause();
            EngineLoop.RunFrames(10, 0.125f);
            Assert.Equal(2, elapsed);
            timer.Stop(); // resets the countdown: a full interval again after Start
            timer.Start();
            // After the restart, 3 frames reach only 0.375 s; the fourth reaches 0.5 s and fires.
            EngineLoop.RunFrames(3, 0.125f);
            Assert.Equal(2, elapsed);
            EngineLoop.RunFrames(1, 0.125f);
            Assert.Equal(3, elapsed);
            timer.Dispose();
        }

        [Fact]
        public void GameObjectPoolReusesDespawnedInstances()
        {
            var prefab = new GameObject("bullet");
            PoolManager pools = new GameObject("pools").AddComponent<PoolManager>();
            pools.RegisterPrefab(prefab, 2);

            // Three spawns with none despawned give three distinct instances.
            GameObject first = pools.Spawn(prefab), second = pools.Spawn(prefab), third = pools.Spawn(prefab);
            Assert.NotSame(first, second);
            Assert.NotSame(second, third);
            pools.Despawn(first);
            Assert.False(first.activeSelf);
            // The despawned, deactivated instance is handed out again instead of a new one.
            Assert.Same(first, pools.Spawn(prefab));
        }
    }
}
