using UnityEngine;
using JALVEDOR.ZenriTia.SharedData;
using JALVEDOR.ZenriTia.Data;
using JALVEDOR.DC;
using JALVEDOR.UI;

namespace JALVEDOR.ZenriTia.UI
{
    public class MissionSelectBattleItem : MonoBehaviour
    {
        // the sprite name for the icon of a regular battle
        private const string REGULAR_BATTLE_ICON = "icon_mission_normal";
        /// the sprite name for the icon of a boss battle
        private const string BOSS_BATTLE_ICON = "icon_mission_elite";

        /// the sprite that represents a locked mission
        public GameObject LockSprite;
        /// the sprite that represents a selected mission
        public GameObject SelectSprite;
        /// all object representing the different stars
        public GameObject[] FlameSprites;
        /// the icon of the mission
        public UISprite IconSprite;
        /// the id of the mission battle
        public int MissionBattleID;
        /// the collider associated with this battle
        public BoxCollider itemCollider;

        /// is this mission battle unlocked?
        private bool isUnlocked;

        /// <summary>
        /// Only one battle item is marked selected at a time across all instances; this static
        /// holds it so the previous highlight can be cleared.
        /// </summary>
        private static MissionSelectBattleItem selectedItem;

        /// <summary>
        /// Refreshes stars, icon and lock state each time the item is enabled, so progress made
        /// elsewhere shows on return.
        /// </summary>
        private void OnEnable()
        {
            MissionSharedData lShareData = DataCenter.Instance.GetData<MissionSharedData>("JALVEDOR.SharedData.MissionSharedData.Data").Data;
            EctypeItemData lMissionBattleData = GameData.Instance.DungenData.GetDungeonBattle(MissionBattleID);
            isUnlocked = UIUtil.isMissionBattleUnlocked(lShareData, MissionBattleID);

            int lStarCount = lShareData.GetStarCount(MissionBattleID);

            // Any type other than REGULAR gets the boss icon.
            IconSprite.spriteName = lMissionBattleData.GetAttribute<int>(EctypeItemData.EctypeItemAttribute.Type)
                                    == (int)MissionType.REGULAR ? REGULAR_BATTLE_ICON : BOSS_BATTLE_ICON;

            // set the flames
            for (int iFlame = 0; iFlame < FlameSprites.Length; iFlame++)
            {
                // Shows the first lStarCount flames; with 2 stars and 3 sprites, flames 0 and 1
                // are on and 2 is off. A count above the array length just shows all.
                NGUITools.SetActive(FlameSprites[iFlame], iFlame < lStarCount);
            }
            // lock/unlock the mission
            NGUITools.SetActive(LockSprite, !isUnlocked);

            // A locked battle cannot receive clicks at all.
            collider.enabled = isUnlocked;
        }

        /// <summary>
        /// Clears the shared selection; does nothing when nothing is selected.
        /// </summary>
        public static void Deselect()
        {
            if (selectedItem == null)
            {
                return;
            }

            NGUITools.SetActive(selectedItem.SelectSprite, false);
            selectedItem = null;
        }

        public void Select()
        {
            // Locked battles can never become the selection.
            if (!isUnlocked)
            {
                return;
            }

            if(selectedItem != null)
            {
                NGUITools.SetActive(selectedItem.SelectSprite, false);
            }
            NGUITools.SetActive(SelectSprite, true);

            MissionRewardDisplay lRewardDisplay = MissionRewardDisplay.GetDisplay();
            if (lRewardDisplay != null)
            {
                // The reward display is positioned at this item's world position.
                lRewardDisplay.SetData(MissionBattleID, transform.position);
            }
            // Stored last, after the old highlight is hidden, so the previous item is turned off
            // before this one replaces it.
            selectedItem = this;
        }
    }
}
