/*
 * A singleton that reacts to notifications to enter and leave the fight club. An enter request is
 * accepted only when nothing is loading and the player has heroes. It stores the opponent and
 * report ids, closes the top dialog and opens a loading window. When that window opens, a
 * FightClubContext is built from the stored ids and pushed. When the window's hide animation ends,
 * VISIBLE is notified. LOADED clears the loading flag and EXIT pops the context. Listeners are
 * registered only in the constructor, so Instance or Create must run before these notifications
 * are sent.
 */
using JALVEDOR.UI;
using JALVEDOR.NC;
using JALVEDOR.ZenriTia.FightClub;
using JALVEDOR.GameContext;

namespace JALVEDOR.ZenriTia.Context
{
    /// <summary>
    /// FightClubContextManager
    /// 
    /// Manages starting the FightClub functionality in the game.
    /// </summary>
    public class FightClubContextManager
    {
        private long opponentId;

        private uint reportId;

        private bool isLoading;

        /// <summary>
        /// Set only when null, by Instance or Create, so the constructor runs once and the
        /// listeners are added once.
        /// </summary>
        private static FightClubContextManager instance;

        private FightClubContextManager()
        {
            Init();
        }

        public static FightClubContextManager Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new FightClubContextManager();
                }

                return instance;
            }
        }

        public static void Create()
        {
            if (instance == null)
            {
                instance = new FightClubContextManager();
            }
        }

        /// <summary>
        /// Resets the ids and the loading flag but leaves the notification listeners registered.
        /// </summary>
        public void Clear()
        {
            opponentId = 0L;

            reportId = 0;

            isLoading = false;
        }

        private void Init()
        {
            NotificationCenter.Instance.AddListener<long, uint>(FightClubContextNotifications.ENTER, OnEnterNotification);

            NotificationCenter.Instance.AddListener(FightClubContextNotifications.EXIT, OnExitNotification);

            NotificationCenter.Instance.AddListener(FightClubContextNotifications.LOADED, OnLoaded);
        }

        private void OnEnterNotification(long pOpponentID, uint pReportId)
        {
            // Repeated enter requests are ignored until LOADED or Clear resets the flag.
            if (isLoading)
            {
                return;
            }

            // Unable to enter FightClub if player has no heroes
            bool fPlayerHasSufficientHeroes = UIUtil.DoesPlayerHaveHeroes(true, true);
            
            if (fPlayerHasSufficientHeroes)
            {
                // The ids are kept in fields because the context is only constructed later, in
                // OnLoadingWindowOpened.
                opponentId = pOpponentID;

                reportId = pReportId;

                WindowManager.Instance.PopDialog();

                ZenriTia.UI.LoadingSection.OpenWindow(OnLoadingWindowOpened, OnLoadingWindowClosed);

                isLoading = true;
            }
            else
            {
                UI.PromptPopup.OpenNeedHeroesWindow();
            }
        }

        private void OnLoadingWindowOpened()
        {
            FightClubContext context = new FightClubContext(opponentId, reportId);

            GameContextManager.Instance.PushContext(context);
        }
        
        /// <summary>
        /// Every dialog state other than HideAnimationFinished is ignored.
        /// </summary>
        private static void OnLoadingWindowClosed(DialogInfo info)
        {
            // Make sure we open FightClub only after the Loading screen has disappeared
            if (info.state == DialogInfo.DialogState.HideAnimationFinished)
            {
                NotificationCenter.Instance.Notify(FightClubContextNotifications.VISIBLE);
            }
        }

        private void OnExitNotification()
        {
            GameContextManager.Instance.PopContext();
        }

        private void OnLoaded()
        {
            isLoading = false;
        }
    }
}
