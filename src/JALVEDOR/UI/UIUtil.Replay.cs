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
            EnterReplay<PlayerBaseReplayData>(pReportId, pClosePopups, ReplayConstants.BattleType.PvP, pData => new BattleReplayContext(pData));
        }

        /// <summary>
        /// As EnterBattleReplay, for a fight club battle (FightClubReplayContext).
        /// </summary>
        public static void EnterFightClubReplay(uint pReportId, bool pClosePopups)
        {
            EnterReplay<FightClubReplayData>(pReportId, pClosePopups, ReplayConstants.BattleType.FightClub, pData => new FightClubReplayContext(pData));
        }

        /// <summary>
        /// Downloads replay pReportId as a T and pushes the context pMakeContext makes of it. The screens that offer
        /// replays (report rows, the fight club window) hear the try, the start (before the popups close) and the end of entering.
        /// </summary>
        private static void EnterReplay<T>(uint pReportId, bool pClosePopups, ReplayConstants.BattleType pType, System.Func<T, IGameContext> pMakeContext) where T : class
        {
            NotificationCenter.Instance.Notify<uint>(BattleReplayContextNotification.TRY_ENTER_REPLAY, pReportId);
            ReplayUtils.DownloadReplay(pReportId, (pData, pResult) =>
            {
                T data = pData as T;
                bool ok = pResult == ReplayUtils.DownloadResult.Ok && data != null;
                if (ok)
                {
                    NotificationCenter.Instance.Notify<ReplayConstants.BattleType>(BattleReplayContextNotification.REPLAY_ENTER_START, pType);
                }
                NotificationCenter.Instance.Notify<bool, ReplayConstants.BattleType>(BattleReplayContextNotification.REPLAY_ENTER_COMPLETE, ok, pType);
                if (!ok)
                {
                    ShowReplayError(pResult);
                    return;
                }
                if (pClosePopups)
                {
                    WindowManager.Instance.PopAllDialogs();
                }
                LoadingSection.OpenWindow(() => GameContextManager.Instance.PushContext(pMakeContext(data)));
            });
        }

        private static void ShowReplayError(ReplayUtils.DownloadResult pResult)
        {
            OverScreenText.Push("Replay unavailable: " + pResult, OverScreenText.Intention.Error);
        }
    }
}
