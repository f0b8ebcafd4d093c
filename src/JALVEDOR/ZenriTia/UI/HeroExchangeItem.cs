/*
 * Shows one hero that can be exchanged for shards, with its level-1 skill in a toggleable info
 * panel. InitItemData binds the static data and decides whether the player can afford the hero. A
 * click either closes the info panel or, when affordable and the hero bag has room, opens a
 * confirmation whose callback sends the create-hero request.
 */
using UnityEngine;
using JALVEDOR.ZenriTia.Data;
using JALVEDOR.ZenriTia.SharedData;
using JALVEDOR.NC;
using JALVEDOR.NC.Manager;

using JALVEDOR.ZenriTia.Hero;
using JALVEDOR.DC;

namespace JALVEDOR.ZenriTia.UI
{
    public class HeroExchangeItem : MonoBehaviour
    {

        public UISprite WeaponIcon;
        public UISprite HeroIcon;

        public UILabel NameLabel;
        public UILabel CoinNumberLabel;
        public UISprite ColoredBacking;

        public GameObject infoRoot;
        public UISprite ColoredInfoBacking;
        public UILabel SkillNameLabel;
        public UILabel SkillDescriptionLabel;

        string HeroName;
        int HeroID;
        int HeroChipNum;

		int bagCapacity;

        bool hasEnough = false;
        bool isShowingInfo = false;

        public void InitItemData(ExchangeChipData data, int pBagCapacity, int pPlayerShards)
        {
			bagCapacity = pBagCapacity;

            HeroData heroData = JALVEDOR.ZenriTia.Data.GameData.Instance.HeroData.GetHeroData(data.ID);
            HeroSkillData HeroSkill = JALVEDOR.ZenriTia.Data.GameData.Instance.HeroSkillData.GetSkillData(JALVEDOR.ZenriTia.Data.GameData.Instance.HeroSkillData.GetSkillIDByMarkAndLevel(heroData.Skill1, 1));
            SkillNameLabel.text = TextHelper.GetText(HeroSkill.NameId);
            SkillDescriptionLabel.text = TextHelper.GetText(HeroSkill.TextId);

            HeroID = data.ID;
            HeroChipNum = data.HeroChipNum;
            HeroName = GameData.Instance.Textdata.GetTextEntry(heroData.NameId).Text;

            // The hero is affordable when the cost does not exceed the shards passed in.
            // Unaffordable costs are wrapped in NGUI color markup so they show red.
            hasEnough = HeroChipNum <= pPlayerShards;

            HeroIcon.spriteName = heroData.IconS;
            HeroIcon.MakePixelPerfect();

            NameLabel.text = HeroName;
            CoinNumberLabel.text = hasEnough ? HeroChipNum.ToString() :  "[FF0000]"+HeroChipNum+"[-]";
            WeaponIcon.spriteName = JALVEDOR.UI.UIUtil.GetHeroCareerSpriteName(heroData.Career);
            ColoredBacking.spriteName = JALVEDOR.UI.UIUtil.getHeroColorBackingSpriteName(heroData.Quality);
            ColoredInfoBacking.spriteName = JALVEDOR.UI.UIUtil.getHeroColorBackingSpriteName(heroData.Quality);
			
			// Zero-padding the cost to ten digits makes string order match numeric cost. For
			// example, 25 becomes "0000000025_" followed by the name description.
			this.name = HeroChipNum.ToString("D10") + "_" + TextHelper.GetDescription(heroData.NameId);

            // A reused item that had its info open is closed on rebind.
            if (isShowingInfo)
            { ToggleInfo(); }

        }
        /// <summary>
        /// When the info panel is open, a click only closes it.
        /// </summary>
        void OnClick()
        {
            if (isShowingInfo)
            {
                ToggleInfo();
            }
            else
            {
                if (hasEnough)
                {
                    if (HasRoom())
                    {
                        PromptPopup.OpenWindow(TextHelper.GetText(34056), TextHelper.GetFormattedText(34057, HeroChipNum, HeroName), TextHelper.GetText(1), callBackForExchangeHero);
                    }
                    else
                    {
                        PromptPopup.OpenHeroBagIsFullWindow();
                    }
                }
                else
                {
                    OverScreenText.Clear();
                    OverScreenText.Push(TextHelper.GetText(165), OverScreenText.Intention.Error);
                }
            }
        }

        /// <summary>
        /// Hires with the Coin model and the stored hero id; the middle argument is passed as 1.
        /// </summary>
        private void callBackForExchangeHero()
        {
            NotificationCenter.Instance.Notify<HeroConsts.Hero_Hire_Model, int, int>("JALVEDOR.NC.Manager.HeroManager.HERO_MSG_REQUEST_CREATEHERO", HeroConsts.Hero_Hire_Model.Coin, 1, HeroID);
        }

        public void InfoClick()
        {
            ToggleInfo();
        }

        void ToggleInfo()
        {
            isShowingInfo = !isShowingInfo;
            NGUITools.SetActive(infoRoot, isShowingInfo);
        }


        /// <summary>
        /// There is room when the current hero count is below the capacity given to InitItemData.
        /// The hero data is read again on every call.
        /// </summary>
        private bool HasRoom()
        {
			PlayerHeroData playerHeroData = JALVEDOR.DC.DataCenter.Instance.GetData<PlayerHeroData>("JALVEDOR.ZenriTia.SharedData.PlayerHeroData.PLAYER_HERO_INFO_LIST").Data;
			
			int playerHeroNumber = playerHeroData.GetHeroCount();
            return playerHeroNumber < bagCapacity;
        }

    }

}
