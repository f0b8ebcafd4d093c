/*
 * Shows a paged tutorial info popup. OpenWindow packs the tutorial step, that step's first page
 * ID, a finish callback and an optional follow-up dialog into a parameter dictionary and pushes
 * the window scene. SetupDialog unpacks them and fills the texts, the page image and the progress
 * label. Each Next press either pushes a fresh window for the following page, carrying the same
 * callback and follow-up data, or, on the step's end page, opens the follow-up dialog or pops
 * every dialog and then invokes the callback.
 */
using System;
using JALVEDOR.ZenriTia.Data;
using JALVEDOR.ZenriTia.Tutorial;
using JALVEDOR.UI;

using System.Collections.Generic;
using UnityEngine;
using TutorialManager = JALVEDOR.ZenriTia.Tutorial.TutorialManager;

namespace JALVEDOR.ZenriTia.UI
{
        public class TutorialInfoWindow : PopupWindowSceneController
        {
                private const string WINDOW_SCENE_NAME = "TutorialInfoWindow";
                /// <summary>
                /// Keys of the parameter dictionary shared by the open methods and SetupDialog.
                /// Both open methods set all five keys, and SetupDialog reads all five with the
                /// indexer, so a dictionary that lacks any of them throws there.
                /// </summary>
                private const string PARAM_TUTORIAL_STEP = "__tutorial_step__";
                private const string PARAM_CURRENT_PAGE_ID = "__current_page_id__";
                private const string PARAM_CALLBACK = "__callback__";
                private const string PARAM_NEXT_DIALOG_SCENE_NAME = "__next_dialog_scene_name__";
                private const string PARAM_NEXT_SCENE_PARAMS = "__next_scene_params__";

                //callback happens after player has clicked on final "Finish" button
                public delegate void TutorialInfoFinishedCallback(TutorialManager.GameTutorial pStep);
                /// <summary>
                /// Invoked with the step once the end page's Next press has been handled; it may be
                /// null.
                /// </summary>
                private TutorialInfoFinishedCallback finishedCallback;
                
                public UILabel topText;
                public UILabel bottomText;
                public UILabel progressText;
                public GameObject[] PageImages;
                
                TutorialManager.GameTutorial currentStep;
                int currentPageID;
                string nextDialogSceneName;
                Dictionary<string, object> nextParams;
                
                /// <summary>
                /// Stays false until this instance's first show animation completes.
                /// </summary>
                private bool hasShown = false;
                
                #region PopupWindowSceneController
                
                public override void SetupDialog(Dictionary<string, object> parameters, Action onSetupDone)
                {
                        currentStep = (TutorialManager.GameTutorial)parameters[PARAM_TUTORIAL_STEP];
                        // Page IDs start at 1, which matches the image index offset below.
                        currentPageID = (int)parameters[PARAM_CURRENT_PAGE_ID];
                        
                        finishedCallback = (TutorialInfoFinishedCallback)parameters[PARAM_CALLBACK];
                        nextDialogSceneName = (string)parameters[PARAM_NEXT_DIALOG_SCENE_NAME];
                        nextParams = (Dictionary<string, object>)parameters[PARAM_NEXT_SCENE_PARAMS];
                        
                        //Setup current Data
                        TutorialInfoData currentData = TutorialManager.Instance.GetTutorialPageData(currentPageID);

                        // A TopTextID of zero or less leaves the top label empty; the bottom text
                        // ID is always looked up.
                        topText.text = ( currentData.TopTextID > 0) ? GameData.Instance.Textdata.GetTextEntry(currentData.TopTextID).Text : string.Empty;
                        bottomText.text = GameData.Instance.Textdata.GetTextEntry(currentData.BottomTextID).Text;
                        // At most one page image is active: for page 3 only PageImages[2] is
                        // shown, and a page ID beyond the array leaves every image inactive.
                        for ( int i = 0 ; i < PageImages.Length ; i++ )
                                NGUITools.SetActive(PageImages[i], (i == (currentPageID - 1) ) );
                        // The total comes from the manager without a step argument, while the
                        // current value is the page ID itself.
                        progressText.text = TextHelper.GetDividedText(currentPageID, TutorialManager.Instance.GetTotalPagesCount());
                        
                        // The base setup runs only after the labels and images are filled.
                        base.SetupDialog(parameters, onSetupDone);
                }
                
                /// <summary>
                /// Common API to open window from any place of game code. The app should sufficiently be loaded.
                /// </summary>
                /// <param name="pTutorStep">Tutor step.</param>
                /// <param name="pCallback">P callback.</param>
                public static void OpenWindow(TutorialManager.GameTutorial pTutorStep, TutorialInfoFinishedCallback pCallback)
                {
                        // Passing string.Empty and null means that the end page pops all dialogs
                        // instead of opening a follow-up.
                        OpenWindow(pTutorStep, pCallback, string.Empty, null);
                }
                
                public static void OpenWindow (TutorialManager.GameTutorial pTutorStep, TutorialInfoFinishedCallback pCallback, string pNextDialogSceneName, Dictionary<string, object> pNextParams )
                {
                        Dictionary<string, object> OpenParam = new Dictionary<string, object>();
                        OpenParam[PARAM_TUTORIAL_STEP] = pTutorStep;
                        // A window opened from outside starts at the first page the manager
                        // reports for the step.
                        OpenParam[PARAM_CURRENT_PAGE_ID] = TutorialManager.Instance.GetTutorialFirstPageID(pTutorStep);
                        OpenParam[PARAM_CALLBACK] = pCallback;
                        OpenParam[PARAM_NEXT_DIALOG_SCENE_NAME] = pNextDialogSceneName;
                        OpenParam[PARAM_NEXT_SCENE_PARAMS] = pNextParams;
                                
                        WindowManager.Instance.PushDialog(WindowSceneLoader.Loader(WINDOW_SCENE_NAME), OpenParam, null);
                }
                
                /// <summary>
                /// Same as OpenWindow but with an explicit page ID; used to advance to the next
                /// page.
                /// </summary>
                private static void OpenIntermediateWindow(TutorialManager.GameTutorial pTutorStep, TutorialInfoFinishedCallback pCallback, int pPageID, string pNextDialogSceneName, Dictionary<string, object> pNextParams)
                {
                        Dictionary<string, object> OpenParam = new Dictionary<string, object>();
                        OpenParam[PARAM_TUTORIAL_STEP] = pTutorStep;
                        OpenParam[PARAM_CURRENT_PAGE_ID] = pPageID;
                        OpenParam[PARAM_CALLBACK] = pCallback;
                        OpenParam[PARAM_NEXT_DIALOG_SCENE_NAME] = pNextDialogSceneName;
                        OpenParam[PARAM_NEXT_SCENE_PARAMS] = pNextParams;
                                
                        WindowManager.Instance.PushDialog(WindowSceneLoader.Loader(WINDOW_SCENE_NAME), OpenParam, null);
                }
                
                protected override void ShowAnimationFinished()
                {
                        // The first completion only records hasShown; any later completion on the
                        // same instance pops the top dialog before continuing.
                        if ( hasShown )
                        {
                                WindowManager.Instance.PopDialog();
                        }
                        hasShown = true;
                        base.ShowAnimationFinished();
                }
                
                #endregion

                #region Callbacks

                public void OnNextButtonPress()
                {
                        if (TutorialManager.Instance.IsEndPage(currentStep, currentPageID))
                        {
                                // The follow-up dialog opens only when a scene name other than
                                // string.Empty and a parameter dictionary were both given;
                                // otherwise every dialog is popped. In both paths the callback
                                // runs after the dialog change.
                                if ( nextDialogSceneName != string.Empty && nextParams != null )
                                {
                                        WindowManager.Instance.PushDialog(WindowSceneLoader.Loader(nextDialogSceneName), nextParams, null);
                                        if ( finishedCallback != null )
                                        {
                                                finishedCallback(currentStep);
                                        }
                                }
                                else
                                {
                                        WindowManager.Instance.PopAllDialogs();

                                        if ( finishedCallback != null )
                                        {
                                                finishedCallback(currentStep);
                                        }
                                }
                        }
                        else
                        {
                                // On any page but the last, a new window instance is pushed for
                                // the following page (page 2 leads to page 3), carrying the
                                // callback and follow-up data along.
                                OpenIntermediateWindow (currentStep, finishedCallback, currentPageID + 1, nextDialogSceneName, nextParams);
                        }
                }
                #endregion
        }
}
