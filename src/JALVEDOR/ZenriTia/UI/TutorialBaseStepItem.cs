/*
 * Base component for UI the player must use during a tutorial step. On Start it runs the subclass
 * Init hook and then registers with the active TutorialUICollector, which decides whether ItemRoot
 * is highlighted or dimmed. Subclasses call Trigger when the player acts on the item. Trigger
 * reports the click to the collector and then runs OnTrigger, which disposes the current tracer.
 * Nothing is registered or reported while no collector exists.
 */
using JALVEDOR.ZenriTia.Tutorial;
using UnityEngine;

namespace JALVEDOR.ZenriTia.UI
{
        public class TutorialBaseStepItem : MonoBehaviour
        {
                /// <summary>
                /// The object the collector dims, restores and highlights for this item; it can
                /// differ from the component's own gameObject.
                /// </summary>
                public GameObject ItemRoot;

                public TutorialManager.GameTutorial TutorialStep;
                /// <summary>
                /// Position of this item within TutorialStep; the collector highlights it only when
                /// this equals its current guide step.
                /// </summary>
                public int GuideStep;

                public float TracerXOffset;
                public float TracerYOffset;

                public float TracerWidth;
                public float TracerHeight;

                public bool isRectangularTracer = false;
                public string CameraName;

                protected void Start()
                {
                        Init();
                        Register();
                }

                protected virtual void Init()
                {
                }

                public virtual void SetGuideStep(TutorialManager.GameTutorial pStep, int pGuideStep)
                {
                        TutorialStep = pStep;
                        GuideStep = pGuideStep;
                        // Registering again makes the collector re-evaluate the item under its new
                        // step and guide step.
                        Register();
                }

                protected virtual void Register()
                {
                        if (TutorialUICollector.Instance != null)
                        {
                                TutorialUICollector.Instance.RegisterTutorialStepItem(this);
                                OnRegister();
                        }
                }

                protected virtual void OnRegister()
                {
                }

                protected virtual void Trigger()
                {
                        if (TutorialUICollector.Instance != null)
                        {
                                TutorialUICollector.Instance.ReportTutorialStepItemClicked(this);
                                OnTrigger();
                        }
                }

                protected virtual void OnTrigger()
                {
                        if (TutorialUITracer.Instance != null)
                        {
                                TutorialUITracer.Instance.Dispose();
                        }
                }
        }
}
