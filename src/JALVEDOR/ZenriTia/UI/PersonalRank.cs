/*
 * Shows the local player's own entry above a ranking list, switching among individual, arena and
 * gang layouts by toggling root objects. Outside code calls one of the Set methods.
 * SetToIndividual and SetToArena toggle roots and fill labels directly. SetToMember and SetToGang
 * first store the ranking type and gang flag in UIState and IsHavingGang, and UpdateUIState
 * derives every gang-related root from those two fields before the gang labels are filled. The
 * join button sends a request carrying GangId, and the reply arrives through a listener that
 * exists only between Start and OnDestroy.
 */
using UnityEngine;
using JALVEDOR.DC;
using JALVEDOR.UI;
using JALVEDOR.ZenriTia.SharedData;
using JALVEDOR.ZenriTia.Data;
using JALVEDOR.ZenriTia.UI;
using JALVEDOR.NC;
using JALVEDOR.ZenriTia.Authentication;

namespace JALVEDOR.ZenriTia.UI
{
    public class PersonalRank : MonoBehaviour
    {
        /// <summary>
        /// Ranking type from the last SetToMember or SetToGang call; only UpdateUIState reads it.
        /// </summary>
        private RankingDataType UIState;
        private bool IsHavingGang = false;
        [SerializeField]
        private GameObject IndividualRoot;
        [SerializeField]
        private GameObject ArenaRoot;
        [SerializeField]
        private GameObject GangRoot;
        [SerializeField]
        private GameObject GangInfoRoot;
        [SerializeField]
        private GameObject ButtonReputationRoot;
        [SerializeField]
        private GameObject RankRoot;
        [SerializeField]
        private GameObject RankMemberRoot;

        [SerializeField]
        private UILabel RankLabel;
        [SerializeField]
        private UILabel NameLabel;
        [SerializeField]
        private UILabel RepLabel;
        [SerializeField]
        private UILabel FlameLabel;
        [SerializeField]
        private UISprite ArenaRankIcon;
        [SerializeField]
        private UILabel RewardLabel;
        [SerializeField]
        private UILabel ButtonText;
        [SerializeField]
        private UISprite GangFlag;
        [SerializeField]
        private UILabel LabelGangName;
        [SerializeField]
        private UILabel LabelGangRankId;
        [SerializeField]
        private UILabel LabelWealth;
        [SerializeField]
        private UILabel LabelMemberCount;
        [SerializeField]
        private UISprite IconValue;

        /// <summary>
        /// Gang targeted by the join request. SetToMember and UpdateGangInfoUI set it from
        /// PersonalRankData.ID, so after SetToGang for a player without a gang it keeps its earlier
        /// value.
        /// </summary>
        private int GangId;

        public void OnButtonApplyGetClick()
        {
            // The reply is handled by OnGangResponseJoin, which is registered in Start.
            NotificationCenter.Instance.Notify<int>("JALVEDOR.NC.Manager.GangManager.GANG_REQUEST_JOIN2", GangId);
        }

        public void OnButtonGangRankCallBack()
        {
            NotificationCenter.Instance.Notify("JALVEDOR.NC.Manager.Ranking.RANKING_REQUEST_GANG_LIST");
        }

        /// <summary>
        /// Hides the gang info panel and shows the reputation button, whatever UIState holds.
        /// </summary>
        public void SetBackToGang()
        {
            UIUtil.SetActive(GangInfoRoot, false);
            UIUtil.SetActive(ButtonReputationRoot, true);
        }

        /// <summary>
        /// Unlike SetToGang, this fills the gang labels whether or not the player has a gang.
        /// </summary>
        public void SetToMember(RankingDataType pType, PersonalRankData pData)
        {
            UIState = pType;
            IsHavingGang = pData.IsHavingGang;
            GangId = pData.ID;

            UpdateUIState();
            UpdateGangInfoUI(pData);
        }

        /// <summary>
        /// Example: GuildMember without a gang shows RankMemberRoot, GangRoot and GangInfoRoot and
        /// hides RankRoot and the reputation button. GuildWealth with a gang shows GangRoot, the
        /// button and GangInfoRoot. Any non-guild type shows RankRoot and shows GangInfoRoot only
        /// if IsHavingGang.
        /// </summary>
        private void UpdateUIState()
        {
            UIUtil.SetActive(RankRoot, UIState != RankingDataType.GuildBattlePower && UIState != RankingDataType.GuildWealth 
                && UIState != RankingDataType.GuildMember);
            UIUtil.SetActive(RankMemberRoot, UIState == RankingDataType.GuildMember && !IsHavingGang);
            UIUtil.SetActive(GangRoot, UIState == RankingDataType.GuildBattlePower || UIState == RankingDataType.GuildWealth
                || UIState == RankingDataType.GuildMember);

            UIUtil.SetActive(ButtonReputationRoot, UIState == RankingDataType.GuildBattlePower || UIState == RankingDataType.GuildWealth);
            UIUtil.SetActive(GangInfoRoot, IsHavingGang || UIState == RankingDataType.GuildMember);
        }

        private void UpdateGangInfoUI(PersonalRankData pData)
        {
            GangId = pData.ID;
            GangFlag.spriteName = pData.Icon;
            LabelGangName.text = pData.Name;
            LabelMemberCount.text = pData.MemberInfo;
            LabelGangRankId.text = pData.RankId.ToString();

            // IsReputation selects which value the wealth label shows and which icon goes with it.
            if (pData.IsReputation)
            {
                LabelWealth.text = pData.BattlePower.ToString();
                IconValue.spriteName = "icon_reputation";
            }
            else
            {
                LabelWealth.text = pData.Wealth.ToString();
                IconValue.spriteName = "icon_gcoin";
            }
        }

        public void SetToGang(RankingDataType pType, PersonalRankData pData)
        {
            UIState = pType;
            IsHavingGang = pData.IsHavingGang;

            UpdateUIState();
            ButtonText.text = !pData.IsReputation ? TextHelper.GetText(164) : "Wealth";

            if (IsHavingGang)
            {
                UpdateGangInfoUI(pData);
            }
        }

        /// <summary>
        /// Only RankRoot and the individual, arena and gang roots are toggled here. RankMemberRoot,
        /// GangInfoRoot and ButtonReputationRoot keep whatever state the last UpdateUIState gave
        /// them.
        /// </summary>
        public void SetToIndividual(string pName, int pRank, int pRep, int pFlames)
        {
            JALVEDOR.UI.UIUtil.SetActive(RankRoot, true);
            JALVEDOR.UI.UIUtil.SetActive(IndividualRoot, true);
            JALVEDOR.UI.UIUtil.SetActive(ArenaRoot, false);
            JALVEDOR.UI.UIUtil.SetActive(GangRoot, false);

            NameLabel.text = pName;
            RankLabel.text = pRank.ToString();
            RepLabel.text = pRep.ToString();
            FlameLabel.text = pFlames.ToString();
        }

        public void SetToArena(string pName, int pRank)
        {
            JALVEDOR.UI.UIUtil.SetActive(RankRoot, true);

            JALVEDOR.UI.UIUtil.SetActive(IndividualRoot, false);
            JALVEDOR.UI.UIUtil.SetActive(ArenaRoot, true);
            JALVEDOR.UI.UIUtil.SetActive(GangRoot, false);

            NameLabel.text = pName;
            RankLabel.text = pRank.ToString();
            // The icon and the reward both come from racing reward data keyed by pRank, and the
            // reward is read from the ARENA entry.
            ArenaRankIcon.spriteName = GameData.Instance.RacingRewardData.GetRankProperties(pRank).Icon;
            int lRewardValue = GameData.Instance.RacingRewardData.GetRacingRewardDataByType((int)RacingType.ARENA).GetRacingAwardValue(pRank);

            // N0 adds group separators and no decimals, so 12500 shows as 12,500 in an English
            // culture.
            RewardLabel.text = TextHelper.GetFormattedText(1857, lRewardValue.ToString("N0"));
        }

        /// <summary>
        /// Turns the join result code into a text entry. Codes outside 0 to 3 keep the initial
        /// text, which is the same one as code 0, and every result is pushed with the Error
        /// intention.
        /// </summary>
        private void OnGangResponseJoin(int pResult)
        {
            string lInfo = TextHelper.GetText(2555);

            switch (pResult)
            {
                case 0:
                    lInfo = TextHelper.GetText(2555);
                    break;

                case 1:
                    lInfo = TextHelper.GetText(2563);
                    break;

                case 2:
                    lInfo = TextHelper.GetText(2564);
                    break;

                case 3:
                    lInfo = TextHelper.GetText(2554);
                    break;

                default:
                    break;
            }

            OverScreenText.Push(lInfo, OverScreenText.Intention.Error);
        }

        void Start()
        {
            // Added here and removed in OnDestroy with the same delegate, so the handler is
            // dropped when this object goes away.
            NotificationCenter.Instance.AddListener<int>("JALVEDOR.NC.Manager.GangManager.GANG_RESP_JOIN2", OnGangResponseJoin);
        }

        void OnDestroy()
        {
            NotificationCenter.Instance.RemoveListener<int>("JALVEDOR.NC.Manager.GangManager.GANG_RESP_JOIN2", OnGangResponseJoin);
        }

        /// <summary>
        /// Resets only the name and rank labels and the individual and arena roots; gang roots and
        /// the other labels stay as they were.
        /// </summary>
        public void Clear()
        {
            NameLabel.text = "---";
            RankLabel.text = "---";

            JALVEDOR.UI.UIUtil.SetActive(IndividualRoot, false);
            JALVEDOR.UI.UIUtil.SetActive(ArenaRoot, false);
        }
    }
}
