/*
 * Shows one battle report entry in a list and lets the user open its result or replay.
 * InitReportData fills the labels and star icons from a report record, and clicks go to the owner
 * through pDelegateItemGetClick. From Awake until OnDestroy the entry listens for two replay
 * notifications: a replay attempt greys it out and disables input, and completion restores it and
 * stops the loading animation. InitReportData must run after Awake, because Awake replaces the
 * record with an empty placeholder.
 */
using System.Collections;
using System.Text;
using JALVEDOR.ZenriTia.Replay;
using JALVEDOR.ZenriTia.SharedData;
using JALVEDOR.NC;
using JALVEDOR.NC.Context;
using JALVEDOR.UI;
using JALVEDOR.Utility;
using MiscData;
using UnityEngine;

namespace JALVEDOR.ZenriTia.UI
{
    public class BattleReportItem : MonoBehaviour
    {
        private const int TEXT_ID_LOADING = 22;
        
        private MSG_RESP_EMAILINFO_TEMP Data;
        private ReportWinFlag DataWinFlag;
        private string strBattleTime;
        
        public GameObject gameObjectWinnerLabel;
        public GameObject gameObjectLoserLabel;
        
        public GameObject[] gameObjectWinnerStar;

        public UILabel labelDestroyBuildingPer;
        public UILabel labelName;
        public UILabel labelMoney;
        public UILabel labelMana;
        public UILabel labelTime;
        public UILabel labelLoadingReplay;
        public UISprite ReplayIcon;
        public ButtonPressScale PressScale;
        public UISprite ReportIcon;
        public BoxCollider ReportCollider;
        
        /// <summary>
        /// Set in OnDestroy and checked by UpdateLabelLoading, so the loading loop ends once this
        /// entry is torn down.
        /// </summary>
        private bool IsDisposed;
        /// <summary>
        /// Set when this entry requests a replay and cleared by OnReplayEntered; the loading
        /// animation runs while it is true.
        /// </summary>
        private bool IsLoadingReplay;

        private void Awake()
        {
            IsDisposed = false;
            DataWinFlag = new ReportWinFlag(0,0);
            strBattleTime = string.Empty;
            bClicked = false;
            
            // Gives GetUserID and GetEmailID a record to read before InitReportData supplies the
            // real one.
            this.Data = new MSG_RESP_EMAILINFO_TEMP();
            this.Data.Init();
            
            NotificationCenter.Instance.AddListener<uint>(BattleReplayContextNotification.TRY_ENTER_REPLAY, OnTryEnterReplay);
            NotificationCenter.Instance.AddListener<bool, ReplayConstants.BattleType>(BattleReplayContextNotification.REPLAY_ENTER_COMPLETE, OnReplayEntered);
            
            // An entry created while a replay download is already running starts greyed out, as if
            // it had received the try-enter notification. The handler ignores the id, so 0 is only
            // a filler.
            if (ReplayUtils.IsDownloading)
            {
                OnTryEnterReplay(0);
            }
        }

        public long GetUserID()
        {
            return Data.SrcUserId;
        }

        public int GetEmailID()
        {
            return Data.AutoId;
        }

        public void ResetSelected()
        {
            bClicked = false;
        }
        
        public void InitReportData(MSG_RESP_EMAILINFO_TEMP pData, ReportWinFlag pReportWinFlag, string pStringTime)
        {
            Data = pData;
            DataWinFlag = pReportWinFlag;
            strBattleTime = pStringTime;
            UpdateUI();
        }

        public delegate void DelegateBattleItemGetClick(BattleReportItem pBattleReportItem, ReportUIClickType pReportUIClickType);
        public DelegateBattleItemGetClick pDelegateItemGetClick;
        private bool bClicked;
        private void OnClick()
        {
            // The flag flips on each click, so the first click reports OnClickUp and the next
            // reports OnClickDown. ResetSelected makes the next click report OnClickUp again.
            bClicked = !bClicked;
            ReportUIClickType clickType = (bClicked ? ReportUIClickType.OnClickUp : ReportUIClickType.OnClickDown);
            if(pDelegateItemGetClick != null)
            {
                pDelegateItemGetClick(this, clickType);
            }
        }

        private void UpdateUI()
        {
            labelDestroyBuildingPer.text = TextHelper.AddPercentSign(DataWinFlag.DestroyBuildingPer);
            labelTime.text = TextHelper.GetFormattedText(1513, strBattleTime);
            // Decodes only the byte count that Text.GetCStringSize returns for the name buffer, so
            // the rest of the buffer is not shown.
            labelName.text = Encoding.UTF8.GetString(Data.Name, 0, Text.GetCStringSize(Data.Name));
            // Money and Crystal are shown negated, so a Money of 500 displays as "-500".
            labelMoney.text = (-Data.Money).ToString();
            labelMana.text = (-Data.Crystal).ToString();
            labelLoadingReplay.enabled = false;

            // A positive Star count shows the loser label and lights that many stars. For Star 2:
            // i=0 and i=1 fail the Star < i+1 test and light up, and i=2 passes it and stays off.
            // gameObjectWinnerStar needs at least three entries.
            if (DataWinFlag.Star > 0)
            {
                gameObjectLoserLabel.SetActive(true);
                gameObjectWinnerLabel.SetActive(false);
                for (int i = 0; i < 3; ++i)
                {
                    if (DataWinFlag.Star < i + 1)
                    {
                        gameObjectWinnerStar[i].SetActive(false);
                    }
                    else
                    {
                        gameObjectWinnerStar[i].SetActive(true);
                    }
                }
            }
            else
            {
                gameObjectLoserLabel.SetActive(false);
                gameObjectWinnerLabel.SetActive(true);
                for(int i = 0; i < 3; ++i)
                {
                    gameObjectWinnerStar[i].SetActive(false);
                }
            }
        }
    
        public void ButtonViewBattleVideoGetClick()
        {
            // While any replay is downloading, this click does nothing.
            if (!ReplayUtils.IsDownloading)
            {
                UIUtil.EnterBattleReplay(Data.ReportId, true);
                // The flag is set before the coroutine starts, or its loop would exit at once.
                IsLoadingReplay = true;
                StartCoroutine(UpdateLabelLoading());
            }
        }
        
        private IEnumerator UpdateLabelLoading()
        {
            labelLoadingReplay.enabled = true;
            var strBuilder = new StringBuilder();
            var loadingStr = TextHelper.GetText(TEXT_ID_LOADING);
            var dotCount = 0;
            strBuilder.Append(loadingStr);
            labelLoadingReplay.text = strBuilder.ToString();
            
            // Every 0.75 s one dot is added. When a fourth dot would appear, the text resets to
            // the bare loading text, so it cycles through text, text., text.., text... about every
            // three seconds.
            while (!IsDisposed && IsLoadingReplay)
            {
                ++dotCount;
                strBuilder.Append(".");
                if (dotCount > 3)
                {
                    strBuilder.Clear();
                    strBuilder.Append(loadingStr);
                    dotCount = 0;
                }
                labelLoadingReplay.text = strBuilder.ToString();
                yield return new WaitForSeconds(0.75f);
            }
            
            labelLoadingReplay.enabled = false;
        }

        private void OnTryEnterReplay(uint pReplayId)
        {
            // The notification is a broadcast, so every listening entry greys out and ignores
            // presses, not only the one that was clicked.
            ReplayIcon.IsGrayscaled = true;
            PressScale.enabled = false;
            ReportIcon.IsGrayscaled = true;
            ReportCollider.enabled = false;
        }

        /// <summary>
        /// Input is restored whether or not pIsSuccessful is true.
        /// </summary>
        private void OnReplayEntered(bool pIsSuccessful, ReplayConstants.BattleType pBattleType)
        {
            ReplayIcon.IsGrayscaled = false;
            PressScale.enabled = true;
            ReportIcon.IsGrayscaled = false;
            ReportCollider.enabled = true;
            IsLoadingReplay = false;
        }

        public void ButtonShowBattleResultGetClick()
        {
            // Viewing the result leaves bClicked unchanged.
            ReportUIClickType clickType = ReportUIClickType.ViewBattleResult;
            if(pDelegateItemGetClick != null)
            {
                pDelegateItemGetClick(this, clickType);
            }
        }

        private void OnDestroy()
        {
            // Removing both listeners stops the notification center from calling handlers on a
            // destroyed component.
            NotificationCenter.Instance.RemoveListener<uint>(BattleReplayContextNotification.TRY_ENTER_REPLAY, OnTryEnterReplay);
            NotificationCenter.Instance.RemoveListener<bool, ReplayConstants.BattleType>(BattleReplayContextNotification.REPLAY_ENTER_COMPLETE, OnReplayEntered);
            
            IsDisposed = true;
        }
    }
}
