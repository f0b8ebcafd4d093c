/*
 * Turns the selection of a building into a tutorial trigger. Init subscribes to the
 * BuildingEntityInput on ItemRoot, and the first selection calls Trigger, after which the handler
 * is removed.
 */
using JALVEDOR.ZenriTia.Buildings;
using UnityEngine;

namespace JALVEDOR.ZenriTia.UI
{
        public class TutorialBuildingStepItem : TutorialBaseStepItem
        {
                private BuildingEntityInput BuildingInput;
                /// <summary>
                /// Tracks the subscription so the handler is removed once, whether by a trigger or
                /// by destruction.
                /// </summary>
                private bool hasListener = false;

                protected override void Init()
                {
                        // ItemRoot must carry a BuildingEntityInput, or the subscription on the
                        // next line fails.
                        BuildingInput = ItemRoot.GetComponent<BuildingEntityInput>();
                        BuildingInput.OnEntitySelected += OnBuildingSelected;
                        hasListener = true;
                }

                private void OnBuildingSelected(Point2D pPoint)
                {
                        Trigger();
                }

                protected override void OnTrigger()
                {
                        if (hasListener)
                        {
                                // Unsubscribing before the base call means later selections no
                                // longer report clicks.
                                BuildingInput.OnEntitySelected -= OnBuildingSelected;
                                hasListener = false;
                        }
                        base.OnTrigger();
                }

                #region MonoBehaviour

                private void OnDestroy()
                {
                        if (hasListener)
                        {
                                BuildingInput.OnEntitySelected -= OnBuildingSelected;
                                hasListener = false;
                        }
                }

                #endregion
        }
}
