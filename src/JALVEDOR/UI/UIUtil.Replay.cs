using JALVEDOR.GameContext;
using JALVEDOR.NC;
using JALVEDOR.NC.Context;
using JALVEDOR.ZenriTia.Context;
using JALVEDOR.ZenriTia.Replay;
using JALVEDOR.ZenriTia.UI;

namespace JALVEDOR.UI
{
    /// <summary>
    /// UIUtil members that fetch a stored battle and play it back.
    /// </summary>
    public static partial class UIUtil
    {
        /// <summary>
        /// Downloads the replay of report pReportId and, behind the loading screen, pushes a
        /// BattleReplayContext for it. With pClosePopups the open dialogs are closed first. A missing,
        /// corrupt or too old replay shows a notice instead.
        /// </summary>
        public static void EnterBattleReplay(uint pReportId, bool pClosePopups)
        {
            // The screens that offer replays hear the try, the start (before the popups close) and the end of entering.
            NotificationCenter.Instance.Notify<uint>(BattleReplayContextNotification.TRY_ENTER_REPLAY, pReportId);
            ReplayUtils.DownloadReplay(pReportId, (pData, pResult) =>
            {
                PlayerBaseReplayData data = pData as PlayerBaseReplayData;
                bool ok = pResult == ReplayUtils.DownloadResult.Ok && data != null;
                if (ok)
                {
                    NotificationCenter.Instance.Notify<ReplayConstants.BattleType>(BattleReplayContextNotification.REPLAY_ENTER_START, ReplayConstants.BattleType.PvP);
                }
                NotificationCenter.Instance.Notify<bool, ReplayConstants.BattleType>(BattleReplayContextNotification.REPLAY_ENTER_COMPLETE, ok, ReplayConstants.BattleType.PvP);
                if (!ok)
                {
                    ShowReplayError(pResult);
                    return;
                }
                if (pClosePopups)
                {
                    WindowManager.Instance.PopAllDialogs();
                }
                LoadingSection.OpenWindow(() => GameContextManager.Instance.PushContext(new BattleReplayContext(data)));
            });
        }

        /// <summary>
        /// As EnterBattleReplay, for a fight club battle (FightClubReplayContext).
        /// </summary>
        public static void EnterFightClubReplay(uint pReportId, bool pClosePopups)
        {
            ReplayUtils.DownloadReplay(pReportId, (pData, pResult) =>
            {
                FightClubReplayData data = pData as FightClubReplayData;
                if (pResult != ReplayUtils.DownloadResult.Ok || data == null)
                {
                    ShowReplayError(pResult);
                    return;
                }
                if (pClosePopups)
                {
                    WindowManager.Instance.PopAllDialogs();
                }
                LoadingSection.OpenWindow(() => GameContextManager.Instance.PushContext(new FightClubReplayContext(data)));
            });
        }

        private static void ShowReplayError(ReplayUtils.DownloadResult pResult)
        {
            OverScreenText.Push("Replay unavailable: " + pResult, OverScreenText.Intention.Error);
        }
    }
}
