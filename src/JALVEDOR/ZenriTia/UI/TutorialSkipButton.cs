/*
 * Shows a skip button only while a tutorial is in progress. It is shown on each step-start
 * notification and hidden on step completion or skip-all. Clicking it while a tutorial runs pops
 * every dialog and broadcasts skip-all, which also hides this button and makes TutorialUICollector
 * revert its dimming. Listeners are added in Start and removed with the same handlers in
 * OnDestroy.
 */
using UnityEngine;

using JALVEDOR.ZenriTia;
using JALVEDOR.ZenriTia.Data;
using JALVEDOR.ZenriTia.Net;
using JALVEDOR.ZenriTia.SharedData;
using JALVEDOR.ZenriTia.Tutorial;
using JALVEDOR.GameContext;
using JALVEDOR.NC;
using JALVEDOR.Timers;
using JALVEDOR.UI;

using TutorialManager = JALVEDOR.ZenriTia.Tutorial.TutorialManager;

namespace JALVEDOR.ZenriTia.UI
{
        public class TutorialSkipButton : MonoBehaviour
        {
                void Start ()
                {
                        // Sets the initial visibility; the listeners below are registered either
                        // way.
                        NGUITools.SetActive(gameObject, TutorialManager.Instance != null && TutorialManager.Instance.IsTutorialInProgress());
                        NotificationCenter.Instance.AddListener<TutorialManager.GameTutorial>("JALVEDOR.NC.Manager.Tutorial.TUTORIAL_START_STEP", Show);
                        NotificationCenter.Instance.AddListener<TutorialManager.GameTutorial>("JALVEDOR.NC.Manager.Tutorial.TUTORIAL_COMPLETE_STEP", Hide);
                        NotificationCenter.Instance.AddListener("JALVEDOR.NC.Manager.Tutorial.TUTORIAL_SKIP_ALL", Hide);
                }
                
                /// <summary>
                /// Does nothing when no tutorial is in progress.
                /// </summary>
                void OnClick ()
                {
                        if ( TutorialManager.Instance != null && TutorialManager.Instance.IsTutorialInProgress() )
                        {
                                WindowManager.Instance.PopAllDialogs();
                                NotificationCenter.Instance.Notify ("JALVEDOR.NC.Manager.Tutorial.TUTORIAL_SKIP_ALL");
                        }
                }

                private void Show (TutorialManager.GameTutorial pTutorialStep = TutorialManager.GameTutorial.NONE)
                {
                        NGUITools.SetActive(gameObject, true);
                }

                private void Hide (TutorialManager.GameTutorial pTutorialStep = TutorialManager.GameTutorial.NONE)
                {
                        NGUITools.SetActive(gameObject, false);
                }

                /// <summary>
                /// Parameterless overload for the skip-all notification, which carries no step.
                /// </summary>
                private void Hide ()
                {
                        Hide(TutorialManager.GameTutorial.NONE);
                }

                private void OnDestroy()
                {
                        // Each removal must name the same overload that was added in Start.
                        NotificationCenter.Instance.RemoveListener<TutorialManager.GameTutorial>("JALVEDOR.NC.Manager.Tutorial.TUTORIAL_START_STEP", Show);
                        NotificationCenter.Instance.RemoveListener<TutorialManager.GameTutorial>("JALVEDOR.NC.Manager.Tutorial.TUTORIAL_COMPLETE_STEP", Hide);
                        NotificationCenter.Instance.RemoveListener("JALVEDOR.NC.Manager.Tutorial.TUTORIAL_SKIP_ALL", Hide);
                }
        }
}
