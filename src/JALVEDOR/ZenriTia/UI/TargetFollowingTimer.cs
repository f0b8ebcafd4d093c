/*
 * Shows a countdown with a progress bar and icon over a building under construction or repair, or
 * over a hero waiting to revive. SetData starts the countdown and sets the level-up icon. The
 * caller then picks what ends it early with setBuildingCompletion, setRepairCompletion or
 * setHeroRespawn. OnUpdate refreshes the label and bar each frame. Remove takes off every listener
 * and destroys the object when time runs out, a matching building or hero event arrives, or the
 * game reloads.
 */
using UnityEngine;
using JALVEDOR.ZenriTia.SharedData;
using JALVEDOR.UI;
using JALVEDOR.NC.Manager;

namespace JALVEDOR.ZenriTia.UI
{
    public class TargetFollowingTimer : TargetFollowingUI
    {

        private const string LEVEL_UP_ICON = "button_menu_levelup";
        private const string REVIVE_ICON = "button_menu_revive";

        /// <summary>
        /// Revive timers sit at 94 - 60 = 34 instead of 94.
        /// </summary>
        private const int NORMAL_Y_OFFSET = 94;
        private const int REVIVE_Y_OFFSET_ADD = -60;

        [SerializeField]
        UIProgressBar ProgressBar;

        [SerializeField]
        UILabel TimeLabel;

        [SerializeField]
        UISprite Icon;

        int time;
        float startTime;
        int baseHeightOffset;
        int buildingIndex = -1;
        /// <summary>
        /// The default of 1 keeps the division in SetProgress non-zero until SetData sets the real
        /// total.
        /// </summary>
        int totalTime = 1;
        int heroId = -1;

        DC.DataContainer<SharedData.PlayerHeroData> playerHeroDataContainer;

        void Awake()
        {
            SpaceOffsetY = 1.0f;

            // Subscribed for the object's whole life; Remove is where it is taken off.
            NC.NotificationCenter.Instance.AddListener("JALVEDOR.NC.Manager.GameConnectManagerNotification.MSG_REQUEST_RELOAD_GAME", GameReloadHandler);
        }

        void GameReloadHandler()
        {
            Remove();
        }

        protected override void OnUpdate()
        {
            SetProgress();
        }

        public void SetData( int pID, int pTime, int pTotalTime )
        {
            buildingIndex = pID;
            time = pTime;
            // Real time since startup is used, so the countdown keeps running when Time.timeScale
            // is zero.
            startTime = Time.realtimeSinceStartup;
            totalTime = pTotalTime;

            SetProgress();

            // SetData always sets the level-up icon and the normal offset; a setHeroRespawn call
            // made after it replaces both.
            Icon.spriteName = LEVEL_UP_ICON;

            baseHeightOffset = NORMAL_Y_OFFSET;
            ScreenOffsetY = baseHeightOffset;
        }

        public void setBuildingCompletion()
        {
            NC.NotificationCenter.Instance.AddListener<NC.Manager.BuildingManagerNotification.BuildingInfo>("JALVEDOR.NC.Manager.Building.BUILDING_CANCELLED", 
                BuildFinishHandler);

            NC.NotificationCenter.Instance.AddListener<NC.Manager.BuildingManagerNotification.BuildingInfo>("JALVEDOR.NC.Manager.Building.BUILDING_COMPLETED",
                BuildFinishHandler);

            NC.NotificationCenter.Instance.AddListener<NC.Manager.BuildingManagerNotification.BuildingInfo>("JALVEDOR.NC.Manager.Building.BUILDING_DELETED",
                BuildFinishHandler);
        }

        public void setRepairCompletion()
        {
            NC.NotificationCenter.Instance.AddListener<NC.Manager.BuildingManagerNotification.BuildingInfo>("JALVEDOR.NC.Manager.Building.REQUEST_REPAIR_COMPLETED_BUILDING",
                BuildFinishHandler);
        }

        public void setHeroRespawn( int pBaseID )
        {
            playerHeroDataContainer = JALVEDOR.DC.DataCenter.Instance.GetData<PlayerHeroData>("JALVEDOR.ZenriTia.SharedData.PlayerHeroData.PLAYER_HERO_INFO_LIST");
            playerHeroDataContainer.OnDataChanged += HeroDataChangeHanlder;

            // Stores the hero's ID at this moment so the handler can tell whether a different hero
            // now holds the base ID.
            heroId = playerHeroDataContainer.Data.GetHeroInfoByHeroBaseId(pBaseID).HeroID;

            Icon.spriteName = REVIVE_ICON;

            baseHeightOffset = NORMAL_Y_OFFSET + REVIVE_Y_OFFSET_ADD;
            ScreenOffsetY = baseHeightOffset;
        }

        void HeroDataChangeHanlder(SharedData.PlayerHeroData pData)
        {
            // Looks up by buildingIndex, so a respawn timer must have been given the hero's base
            // ID in SetData. The timer ends when the hero is gone, has been replaced, or its death
            // end time has passed.
            HeroEntity tHero = pData.GetHeroInfoByHeroBaseId(buildingIndex);
            if (tHero == null || tHero.HeroID != heroId || tHero.DeathEndTime <= Time.GetCurrentTimeStampSec())
            {
                Remove();
            }
        }

        void SetProgress()
        {
            // Gives the remaining whole seconds, and the cast truncates toward zero. For example,
            // time 60, start 10.0 and now 25.4 give 44 and a bar of 44/60 ≈ 0.73. At now 70.5, the
            // value -0.5 truncates to 0, so the timer is removed only once it is a full second
            // overdue.
            int currTime = (int)(time + startTime - Time.realtimeSinceStartup);
            if (currTime >= 0)
            {
                TimeLabel.text = UIUtil.GetTimeString(currTime);
                ProgressBar.value = (float)currTime / (float)totalTime;
                ProgressBar.ForceUpdate();
            }
            else
            {
                Remove();
            }
        }

        void BuildFinishHandler( NC.Manager.BuildingManagerNotification.BuildingInfo pInfo )
        {
            // Only events for this timer's building index end it.
            if (pInfo.indexId == buildingIndex)
            {
                Remove();
            }
        }

        /// <summary>
        /// Removes all four building listeners whether or not they were added, then the hero
        /// handler if setHeroRespawn ran, and destroys the object rather than returning it to a
        /// pool.
        /// </summary>
        void Remove()
        {
            // Add here all events you want to listen since the need of timers are subjected
            NC.NotificationCenter.Instance.RemoveListener("JALVEDOR.NC.Manager.GameConnectManagerNotification.MSG_REQUEST_RELOAD_GAME", GameReloadHandler);

            NC.NotificationCenter.Instance.RemoveListener<NC.Manager.BuildingManagerNotification.BuildingInfo>("JALVEDOR.NC.Manager.Building.BUILDING_CANCELLED",
                BuildFinishHandler);

            NC.NotificationCenter.Instance.RemoveListener<NC.Manager.BuildingManagerNotification.BuildingInfo>("JALVEDOR.NC.Manager.Building.BUILDING_COMPLETED",
                BuildFinishHandler);

            NC.NotificationCenter.Instance.RemoveListener<NC.Manager.BuildingManagerNotification.BuildingInfo>("JALVEDOR.NC.Manager.Building.BUILDING_DELETED",
                BuildFinishHandler);

            NC.NotificationCenter.Instance.RemoveListener<NC.Manager.BuildingManagerNotification.BuildingInfo>("JALVEDOR.NC.Manager.Building.REQUEST_REPAIR_COMPLETED_BUILDING",
                BuildFinishHandler);

            if (playerHeroDataContainer != null)
            {
                playerHeroDataContainer.OnDataChanged -= HeroDataChangeHanlder;
            }
            

            Destroy(gameObject);
        }
    }

}
