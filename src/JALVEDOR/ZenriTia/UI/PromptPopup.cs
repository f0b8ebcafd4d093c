/*
 * Shows a one-button prompt dialog, and provides static helpers that open it with preset texts and
 * follow-up actions. Each helper passes a title, body, button text and up to two callbacks to
 * OpenWindow. OpenWindow packs them into a parameter dictionary and pushes the dialog scene, and
 * SetupDialog unpacks them onto the labels and fields. Helpers whose confirm action needs extra
 * data first store it in a shared static Hashtable, so the confirm handler reads whatever the
 * latest helper call stored.
 */
using JALVEDOR.NC;
using JALVEDOR.NC.Manager;
using JALVEDOR.UI;
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using System;

namespace JALVEDOR.ZenriTia.UI
{
    public class PromptPopup : PopupWindowSceneController
    {
        private const string WINDOW_SCENE_NAME = "PromptPopup";

        private const string PARAM_PROMPT_TITLE = "__prompt_title__";
        private const string PARAM_PROMPT_CONTENTS = "__prompt_contents__";
        private const string PARAM_PROMPT_CONFIRM_TITLE = "__prompt_confirm_title__";
        private const string PARAM_PROMPT_CONFIRM_CALLBACK = "__prompt_confirm_callback__";
        private const string PARAM_PROMPT_NAVIGATION_CALLBACK = "__prompt_navigation_callback__";

        /// <summary>
        /// Static, so shared by every prompt. Each helper overwrites its keys, so a confirm acts on
        /// the values of the most recent matching call.
        /// </summary>
        private static Hashtable dataCache = new Hashtable();
        private const string DATA_SELL_ID = "__sell_id__";
        private const string DATA_EXTRA_PVP_CASH_NEEDED = "__extra_pvp_cash_needed__";
        private const string DATA_PVP_TARGET = "__pvp_target__";
        private const string DATA_PVP_CALLBACK = "__pvp_callback__";
        public delegate void ClickCallback();
        ClickCallback confirmCallback;
        ClickCallback navigationCallbackCallback;
        public PromptBackWindow PopupFrame;
        public UILabel ContentsLabel;
        public UILabel ConfirmLabel;
        
        private bool isPopAll = false;

        public void OnConfirmButton()
        {
            // With a navigation callback set, PopDialog is not called here, so the dialog is only
            // closed if that callback closes it.
            if (navigationCallbackCallback != null)
            {
                navigationCallbackCallback();
            }
            else
            {
               WindowManager.Instance.PopDialog();
            }
		    	
			// Runs after the pop or navigation step, so an action that opens another window, such
			// as the shop or the cost prompt, lands on the resulting stack.
			if(confirmCallback != null)
			    confirmCallback();
        }

        /// <summary>
        /// Callback of setting up dialog, you are requested to change appearance and content in this method.
        /// </summary>
        /// <param name="parameters">Parameters.</param>
        public override void SetupDialog(Dictionary<string, object> parameters, Action onSetupDone)
        {
            // Each key is read with the indexer, so a parameter dictionary missing a key throws.
            // OpenWindow always sets all five keys, storing absent callbacks as null.
            PopupFrame.SetTitle((string)parameters[PARAM_PROMPT_TITLE]);
			ContentsLabel.text = (string) parameters[PARAM_PROMPT_CONTENTS];
			ConfirmLabel.text = (string) parameters[PARAM_PROMPT_CONFIRM_TITLE];
            confirmCallback = (ClickCallback)parameters[PARAM_PROMPT_CONFIRM_CALLBACK];
            navigationCallbackCallback = (ClickCallback)parameters[PARAM_PROMPT_NAVIGATION_CALLBACK];

            // Called after the labels and callbacks are filled, passing on the same parameters and
            // onSetupDone.
            base.SetupDialog(parameters, onSetupDone);
        }

        public static void OpenWindow(string pTitle, string pContents, string pConfirmTitle, ClickCallback pCallback = null, ClickCallback pNavCallback = null)
        {
            var paraDictionary = new Dictionary<string, object>();
            paraDictionary[PARAM_PROMPT_TITLE] = pTitle;
            paraDictionary[PARAM_PROMPT_CONTENTS] = pContents;
            paraDictionary[PARAM_PROMPT_CONFIRM_TITLE] = pConfirmTitle;            
            paraDictionary[PARAM_PROMPT_CONFIRM_CALLBACK] = pCallback;
            paraDictionary[PARAM_PROMPT_NAVIGATION_CALLBACK] = pNavCallback;

            WindowManager.Instance.PushDialog(WindowSceneLoader.Loader(WINDOW_SCENE_NAME), paraDictionary, null);
        }

        public static void OpenYouNeedMoreGemsWindow()
        {
            OpenWindow(TextHelper.GetText(68),
                TextHelper.GetText(1630, 1633),
                TextHelper.GetText(1611), OpenGemsShop);
        }

        static void OpenGemsShop()
        {
            ShopSection.OpenWindowToCatagory(ShopSection.ShopCatagoryType.Stash);
        }

        public static void OpenSellWindow(int pBuildingId)
        {
            // ClickCallback takes no arguments, so the building id waits in the cache until
            // SellDecoration reads it on confirm.
            dataCache[DATA_SELL_ID] = pBuildingId;   
            OpenWindow(TextHelper.GetText(68),
                TextHelper.GetText(1833),
                TextHelper.GetText(15), SellDecoration);
        }

        private static void SellDecoration()
        {
            BuildingManagerNotification.TransactionInfo transactionInfo = new BuildingManagerNotification.TransactionInfo();
            // Unboxes the cached int. If no sell prompt was opened first, the Hashtable returns
            // null and the cast throws.
            transactionInfo.buildingId = (int)dataCache[DATA_SELL_ID];
            transactionInfo.useGems = false;
            NotificationCenter.Instance.Notify("JALVEDOR.NC.Manager.Building.DO_SELL_BUILDING", transactionInfo);
        }

        public static void OpenRedirectToTrainingCenterWindow()
        {
            OpenWindow(TextHelper.GetText(68),
                TextHelper.GetText(60503),
                TextHelper.GetText(1), OpenTrainingCenter);
        }

        static void OpenTrainingCenter()
        {
            UnitUpgradeSection.OpenWindow();
        }

        public static void OpenHeroBagIsFullWindow()
        {
            int textIndex = UIUtil.GetTextIndexForNotEnoughHeroSlots();
            OpenWindow(TextHelper.GetText(68),
                TextHelper.GetText(textIndex),
                TextHelper.GetText(1), null, delegate() { HeroBagSection.OpenWindowToRoot(1); });
        }
        
        
        public static void OpenNeedFightersWindow()
        {
            OpenWindow(TextHelper.GetText(68),
                TextHelper.GetText(1509),
                TextHelper.GetText(1), null);
        }
  
        public static void OpenNeedHeroesWindow()
        {
            OpenWindow(TextHelper.GetText(68),
                TextHelper.GetText(1520),
                TextHelper.GetText(1), null);
        }
        
        public static void OpenLosingProtectionWindow(int pMissingCash, long pPvpTarget, Action pOnConfirmCallback)
        {
            // All three values are cached for OnLosingProtectionConfirm, since the confirm
            // callback receives none of them.
            dataCache[DATA_EXTRA_PVP_CASH_NEEDED] = pMissingCash;
            dataCache[DATA_PVP_TARGET] = pPvpTarget;
            dataCache[DATA_PVP_CALLBACK] = pOnConfirmCallback;
            OpenWindow(TextHelper.GetText(68),
                TextHelper.GetText(1519),
                TextHelper.GetText(1),  OnLosingProtectionConfirm);
        }

        private static void OnLosingProtectionConfirm()
        {
            // Sent before the cash check, so it fires in both branches.
            NotificationCenter.Instance.Notify("PLAYERVIEW_PLAYER_CHOSE_TO_DEACTIVATE_SHIELD");
            int pMissingCash = (int) dataCache[DATA_EXTRA_PVP_CASH_NEEDED];
            long pPvpTarget = (long) dataCache[DATA_PVP_TARGET];
            Action pOnConfirmCallback = (Action) dataCache[DATA_PVP_CALLBACK];
            
            // A missing cash of 0 or less runs the caller's action directly. A missing cash of 50
            // instead opens the gold cost prompt for 50, passing on the same target and action.
            if (pMissingCash <= 0)
            {
                if (pOnConfirmCallback != null)
                    pOnConfirmCallback ();
            }
            else
            {
                CostPromptPopup.OpenPVPwithGoldWindow (pMissingCash, pPvpTarget, pOnConfirmCallback);
            }
        }
    }
}
