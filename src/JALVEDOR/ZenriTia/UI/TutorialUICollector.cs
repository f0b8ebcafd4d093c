/*
 * Dims and disables the UI for one tutorial step and highlights the items the player must use, in
 * guide-step order. A single instance made by Create darkens every widget and disables every
 * collider under the screen root and the player base root, recording their original colors and
 * enabled flags. It then registers step items, restoring and tracing the one whose guide step is
 * current. Each reported click dims that item, advances the guide step and highlights the next
 * registered item. A complete-step notification for this step, or a skip-all notification, reverts
 * what was recorded, unsubscribes, disposes the tracer and clears the instance.
 */
using System.Collections.Generic;

using JALVEDOR.ZenriTia;
using JALVEDOR.ZenriTia.Buildings;
using JALVEDOR.ZenriTia.Context;
using JALVEDOR.ZenriTia.Net;
using JALVEDOR.ZenriTia.Tutorial;
using JALVEDOR.ZenriTia.UI;
using JALVEDOR.GameContext;
using JALVEDOR.NC;

using UnityEngine;

namespace JALVEDOR.ZenriTia.UI
{
        public class TutorialUICollector
        {
                private static TutorialUICollector instance = null;

                /// <summary>
                /// Widgets are lerped 60 percent toward opaque black: white (1,1,1,1) becomes
                /// (0.4,0.4,0.4,1), and an alpha of 0.5 becomes 0.8.
                /// </summary>
                private readonly Color tutorialLerpColor = new Color( 0, 0, 0 );
                private readonly float tutorialLerpAmount = 0.6f;
                
                private TutorialManager.GameTutorial currentStep;
                private int currentGuideStep;

                /// <summary>
                /// Original color and collider enabled flag, stored only on first capture so
                /// repeated darkening never replaces an original with a darkened value, and removed
                /// again when restored.
                /// </summary>
                private Dictionary<UIWidget, Color> collectedUIWidgets;
                private Dictionary<Collider, bool> collectedColliders;
                
                /// <summary>
                /// Maps a guide step number to its item for the current step; a later registration
                /// with the same number replaces the earlier one.
                /// </summary>
                private Dictionary<int, TutorialBaseStepItem> guideStepItems;

                #region Constructor

                public TutorialUICollector(TutorialManager.GameTutorial pTutorialStep, int pCurrentStartStep, GameObject pScreenRoot, GameObject pPlayerBaseRootOverride)
                {
                        currentStep = pTutorialStep;
                        currentGuideStep = pCurrentStartStep;

                        collectedUIWidgets = new Dictionary<UIWidget, Color>();
                        collectedColliders = new Dictionary<Collider, bool>();
                        guideStepItems = new Dictionary<int, TutorialBaseStepItem>();

                        List<GameObject> roots = new List<GameObject>();
                        
                        // add our base root (we need this override because the popups are parented to the basecontext RootObject and not the perma root)
                        GameObject root = pPlayerBaseRootOverride;
                        // Without an override, the current ZenriTiaContext's ParentObject is used;
                        // if neither exists, only the screen root is processed.
                        if ( root == null )
                        {
                                ZenriTiaContext pContext = GameContextManager.Instance.GetCurrentContext<ZenriTiaContext>();
                                if ( pContext != null )
                                {
                                        root = pContext.ParentObject;
                                }
                        }
                        if ( root != null )
                                roots.Add(root);
                        // add the screen root
                        if ( pScreenRoot != null )
                                roots.Add(pScreenRoot);

                        for ( int i = 0 ; i < roots.Count ; i++ )
                        {
                                // Darkening first means the registrations below need to restore
                                // only the current item.
                                DisableAndDarkenRecursively ( roots[i] );

                                // Passing true includes inactive children, so items hidden now are
                                // still registered.
                                TutorialBaseStepItem[] items = roots[i].GetComponentsInChildren<TutorialBaseStepItem>(true);
                                foreach ( var item in items )
                                {
                                        RegisterTutorialStepItem ( item );
                                }
                        }

                        NotificationCenter.Instance.AddListener<TutorialManager.GameTutorial>("JALVEDOR.NC.Manager.Tutorial.TUTORIAL_COMPLETE_STEP", TutorialCompleteStepNotificationHandler);
                        NotificationCenter.Instance.AddListener("JALVEDOR.NC.Manager.Tutorial.TUTORIAL_SKIP_ALL", TutorialSkipNotificationHandler);
                }
                #endregion
                #region Static Methods
                
                /// <summary>
                /// Null while no tutorial UI collector is active.
                /// </summary>
                public static TutorialUICollector Instance
                {
                        get
                        {
                                return instance;
                        }
                }


                public static void Create(TutorialManager.GameTutorial pTutorialStep, GameObject pScreenRoot, GameObject pPlayerBaseRoot = null)
                {
                        // Starts at guide step 1.
                        TutorialUICollector.Create(pTutorialStep, 1, pScreenRoot, pPlayerBaseRoot);
                }
                
                public static void Create(TutorialManager.GameTutorial pTutorialStep, int pStartStep, GameObject screenRoot, GameObject pPlayerBaseRoot = null)
                {
                        // A Create call while an instance exists is ignored, even for a different
                        // step.
                        if (instance == null)
                        {
                                instance = new TutorialUICollector(pTutorialStep, pStartStep, screenRoot, pPlayerBaseRoot);
                        }
                }

                #endregion
                
                #region Helper Methods
                
                void LerpWidget (UIWidget pWidget)
                {
                        pWidget.color = Color.Lerp (pWidget.color, tutorialLerpColor, tutorialLerpAmount);
                }
                
                #endregion

                #region Public Methods

                public void RegisterTutorialStepItem(TutorialBaseStepItem pItem)
                {
                        //if this is a regular tutorial step item (not an attached auxillary one) and the correct step, add it to dictionary so it can be revisited
                        if ( pItem.TutorialStep == currentStep )
                        {
                                guideStepItems[pItem.GuideStep] = pItem;

                                //highlighting the first object of this step                                
                                if (currentGuideStep == pItem.GuideStep)
                                {
                                        //restore the state of the highlighted object...
                                        RestoreOriginalStateRecursively(pItem.ItemRoot);
                                        
                                        //... and put a highlight on the object
                                        TutorialUITracer.Create(pItem);
                                }
                                else
                                {
                                        // Items of the current step that are not yet due stay
                                        // dimmed until ReportTutorialStepItemClicked reaches their
                                        // guide step.
                                        DisableAndDarkenRecursively(pItem.ItemRoot);
                                }
                        }
                        else
                        {
                                // For an item of another step, all step components on the same
                                // gameObject are checked.
                                List<TutorialBaseStepItem> items = new List<TutorialBaseStepItem>();
                                items.AddRange(pItem.gameObject.GetComponents<TutorialBaseStepItem>());

                                // The root is left untouched only when that gameObject also
                                // carries a component for the current step, whose own registration
                                // then decides its state.
                                if ( items.Count == 1 || items.Find ( x => x.TutorialStep == currentStep ) == null )
                                {
                                        DisableAndDarkenRecursively(pItem.ItemRoot);
                                }
                        }
                }
                
                public void ReportTutorialStepItemClicked(TutorialBaseStepItem pItem)
                {
                        // Clicks from other steps, or for a guide step other than the current one,
                        // are ignored.
                        if (currentStep == pItem.TutorialStep && currentGuideStep == pItem.GuideStep)
                        {
                                DisableAndDarkenRecursively(pItem.ItemRoot);
                                
                                // After guide step 2 is clicked, step 3 is highlighted if an item
                                // for it is registered; otherwise nothing is highlighted until an
                                // item with GuideStep 3 registers, and RegisterTutorialStepItem
                                // highlights it then.
                                currentGuideStep++;
                                
                                if (guideStepItems.ContainsKey(currentGuideStep))
                                {
                                        RestoreOriginalStateRecursively(guideStepItems[currentGuideStep].ItemRoot);
                                        TutorialUITracer.Create(guideStepItems[currentGuideStep]);
                                }
                        }
                }
                

                #endregion
                
                private void RevertAll()
                {
                        foreach ( var item in collectedUIWidgets )
                        {
                                // Unity's null comparison skips widgets and colliders destroyed
                                // since they were captured.
                                if ( item.Key != null )
                                        item.Key.color = item.Value;
                        }
                        
                        foreach ( var item in collectedColliders )
                        {
                                if ( item.Key != null )
                                        item.Key.enabled = item.Value;
                        }
                        collectedColliders.Clear();
                        guideStepItems.Clear();
                }
                
                public void DisableAndDarkenRecursively(GameObject pRoot)
                {
                        // disable all the ui on the screen
                        UIWidget[] widgets = pRoot.GetComponentsInChildren<UIWidget>(true);
                        foreach (UIWidget widget in widgets)
                        {
                                // A widget already captured is left alone, so it is darkened at
                                // most once until restored.
                                if ( !collectedUIWidgets.ContainsKey ( widget ) )
                                {
                                        collectedUIWidgets.Add(widget, widget.color);
                                        LerpWidget(widget);
                                }
                        }
                        
                        Collider[] colliders = pRoot.GetComponentsInChildren<Collider>(true);
                        foreach (Collider currentCollider in colliders)
                        {
                                if ( !collectedColliders.ContainsKey ( currentCollider ) )
                                {
                                        collectedColliders.Add(currentCollider, currentCollider.enabled);
                                        currentCollider.enabled = false;
                                }
                        }
                        
                        // skip button should always be enabled
                        TutorialSkipButton[] skipButtons = pRoot.GetComponentsInChildren<TutorialSkipButton>(true);
                        foreach ( var skipButton in skipButtons )
                        {
                                // Skip buttons are restored after each pass, so they keep their
                                // colors and colliders even under a darkened root.
                                RestoreOriginalStateRecursively(skipButton.gameObject);
                        }
                }

                public void RestoreOriginalStateRecursively(GameObject pRoot)
                {
                        UIWidget[] widgets = pRoot.GetComponentsInChildren<UIWidget>(true);
                        foreach ( UIWidget widget in widgets )
                        {
                                if ( collectedUIWidgets.ContainsKey ( widget ) )
                                {
                                        // restore original ui state
                                        widget.color = collectedUIWidgets[widget];
                                        // Removing the entry lets a later darkening capture the
                                        // state again.
                                        collectedUIWidgets.Remove(widget);
                                }
                        }

                        Collider[] colliders = pRoot.GetComponentsInChildren<Collider>(true);
                        foreach ( Collider currentCollider in colliders )
                        {
                                if ( collectedColliders.ContainsKey ( currentCollider ) )
                                {
                                        // restore original collider state
                                        currentCollider.enabled = collectedColliders[currentCollider];
                                        collectedColliders.Remove(currentCollider);
                                }
                        }
                }
                private void TutorialCompleteStepNotificationHandler(TutorialManager.GameTutorial pStep)
                {
                        // Completion of a different step leaves this instance in place.
                        if (currentStep == pStep)
                        {
                                OnDestroy();
                                instance = null;
                        }
                }
                
                private void TutorialSkipNotificationHandler()
                {
                        OnDestroy();
                        instance = null;
                }

                /// <summary>
                /// Not a Unity callback, as this class is no MonoBehaviour; only the two
                /// notification handlers call it.
                /// </summary>
                private void OnDestroy()
                {
                        RevertAll();
                        NotificationCenter.Instance.RemoveListener<TutorialManager.GameTutorial>("JALVEDOR.NC.Manager.Tutorial.TUTORIAL_COMPLETE_STEP", TutorialCompleteStepNotificationHandler);
                        NotificationCenter.Instance.RemoveListener("JALVEDOR.NC.Manager.Tutorial.TUTORIAL_SKIP_ALL", TutorialSkipNotificationHandler);
                        
                        if ( TutorialUITracer.Instance != null )
                        {
                                TutorialUITracer.Instance.Dispose();
                        }
                }
        }
}
