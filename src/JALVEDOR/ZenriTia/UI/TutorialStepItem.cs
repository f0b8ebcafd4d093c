/*
 * Step item for clickable UI: while it is registered with the collector, the object's
 * UIDragScrollView is disabled, and a click triggers the step and re-enables it.
 */
using JALVEDOR.ZenriTia.Tutorial;
using UnityEngine;

namespace JALVEDOR.ZenriTia.UI
{
        public class TutorialStepItem : TutorialBaseStepItem
        {
                private UIDragScrollView dragScript;

                protected override void Init()
                {
                        if (TutorialStep != TutorialManager.GameTutorial.NONE)
                        {
                                // Only items that already have a step look up the drag component
                                // during Start.
                                dragScript = GetComponent<UIDragScrollView>();
                        }
                }

                public override void SetGuideStep(TutorialManager.GameTutorial pStep, int pGuideStep)
                {
                        // Looked up before the base call, because base.SetGuideStep registers and
                        // OnRegister needs dragScript.
                        dragScript = GetComponent<UIDragScrollView>();
                        base.SetGuideStep(pStep, pGuideStep);
                }

                protected override void OnRegister()
                {
                        if (dragScript != null)
                        {
                                dragScript.enabled = false;
                        }
                }

                private void OnClick()
                {
                        Trigger();
                }

                protected override void OnTrigger()
                {
                        if (dragScript != null)
                        {
                                // Re-enabled before the base handling disposes the tracer.
                                dragScript.enabled = true;
                        }
                        base.OnTrigger();
                }
        }
}
