/*
 * Drives TutorialManager only through NotificationCenter notices and checks its step state. A
 * start notice puts TROOPS in progress, and a complete notice marks it done and leaves no step in
 * progress. One engine frame later the main-guide check notice fires. A skip-all notice then marks
 * BASE completed and raises TutorialCompletely once with true. The singleton is created at the
 * start and cleared and unset in finally.
 */
using System.Collections.Generic;
using JALVEDOR.NC;
using JALVEDOR.ZenriTia.Tutorial;
using UnityEngine;
using Xunit;

namespace Tests.UI
{
    /// <summary>The tutorial's steps start, complete and are skipped through their notices.</summary>
    public class TutorialManagerTests
    {
        /// <summary>
        /// Both notices carry the step they refer to as their argument.
        /// </summary>
        private const string START = "JALVEDOR.NC.Manager.Tutorial.TUTORIAL_START_STEP";
        private const string COMPLETE = "JALVEDOR.NC.Manager.Tutorial.TUTORIAL_COMPLETE_STEP";

        [Fact]
        public void StepsAdvanceAndSkipAllFinishesTheTutorial()
        {
            TutorialManager.Create();
            TutorialManager tutorial = TutorialManager.Instance;
            var checks = new List<string>();
            var completely = new List<bool>();
            NotificationCenter.Instance.AddListener("JALVEDOR.NC.Manager.Tutorial.TUTORIAL_CHECK_MAIN_GUIDE", () => checks.Add("check"));
            // Collects every TutorialCompletely argument, so the test can see that completing one
            // step raised nothing and skipping raised it once.
            tutorial.TutorialCompletely += pDone => completely.Add(pDone);
            try
            {
                NotificationCenter.Instance.Notify(START, TutorialManager.GameTutorial.TROOPS);
                Assert.True(tutorial.IsTutorialInProgress(TutorialManager.GameTutorial.TROOPS));
                Assert.False(tutorial.IsStepCompleted(TutorialManager.GameTutorial.TROOPS));

                NotificationCenter.Instance.Notify(COMPLETE, TutorialManager.GameTutorial.TROOPS);
                Assert.True(tutorial.IsStepCompleted(TutorialManager.GameTutorial.TROOPS));
                // The overload without a step asks whether any step is in progress.
                Assert.False(tutorial.IsTutorialInProgress());
                // The next step is asked for once the step's end has reached every listener, on the next frame.
                Assert.Empty(checks);
                // One 0.02 second frame is enough for the deferred check notice to arrive exactly
                // once.
                EngineLoop.Frame(0.02f);
                Assert.Single(checks);
                Assert.Empty(completely);

                // Pages of a step run from its first page to its end page.
                int first = tutorial.GetTutorialFirstPageID(TutorialManager.GameTutorial.HIRE);
                Assert.False(tutorial.IsEndPage(TutorialManager.GameTutorial.HIRE, first));
                // HIRE has two pages, so the page after its first is already its end page.
                Assert.True(tutorial.IsEndPage(TutorialManager.GameTutorial.HIRE, first + 1));

                NotificationCenter.Instance.Notify("JALVEDOR.NC.Manager.Tutorial.TUTORIAL_SKIP_ALL");
                Assert.True(tutorial.IsStepCompleted(TutorialManager.GameTutorial.BASE));
                // The list holds exactly one true, which also shows the earlier single-step
                // completion added nothing.
                Assert.Equal(new[] { true }, completely);
            }
            finally
            {
                // Runs even when an assertion fails, so no manager or step state is left for later
                // tests.
                tutorial.Clear();
                TutorialManager.Instance = null;
            }
        }
    }
}
