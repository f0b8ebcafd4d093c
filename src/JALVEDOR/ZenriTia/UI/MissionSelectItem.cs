using UnityEngine;
using JALVEDOR.ZenriTia.Data;
using JALVEDOR.DC;

namespace JALVEDOR.ZenriTia.UI
{
    /// <summary>
    /// A mission entry in the picker; reports its id, name and progress text through the callback
    /// when an unlocked entry is chosen.
    /// </summary>
    public class MissionSelectItem : MonoBehaviour
    {
        public delegate void SelectMission(int pMissionID, string pName, string pCompletedString);

        /// the object representing an unlocked mission
        public GameObject UnlockedSprite;
        /// the count of battles completed in this mission
        public UILabel CompletedCountLabel;
        /// the name of this mission
        public UILabel NameLabel;
        [SerializeField]
        private GameObject NewMissionUIFX;

        /// the id of this mission
        private int missionID;
        /// the number of battles completed in this mission
        private int completedBattles;
        /// the max number of battles in this mission
        private int maxBattles;
        /// is this mission unlocked?
        private bool isUnlocked;
        /// delegate for being selected
        private SelectMission callback;    

        [SerializeField]
        private bool showUIFX;
        /// <summary>
        /// Highest mission id whose new-mission effect has played; shared by all items so each
        /// effect plays once, and only for ids greater than any already shown.
        /// </summary>
        static private int shownUIFXforID = -1;
        
        /// <summary>
        /// initialize this item with the specified data
        /// </summary>
        public void SetData(int pMissionID, int pNameID, int pCompletedBattles, int pMaxBattles, bool pIsUnlocked, SelectMission pCallback)
        {
            missionID = pMissionID;
            NameLabel.text = GameData.Instance.Textdata.GetTextEntry(pNameID).Text;
            CompletedCountLabel.text = TextHelper.GetDividedText(pCompletedBattles + " ", " " + pMaxBattles);
            isUnlocked = pIsUnlocked;

            // set the graphics
            NGUITools.SetActive(UnlockedSprite, isUnlocked);
            // The new-mission effect is wanted only for an unlocked mission with no completed
            // battles.
            showUIFX = isUnlocked && pCompletedBattles == 0;

            // store delegate
            callback = pCallback;
        }

        void Update()
        {
            if(showUIFX)
            {
                // Waits until the label is actually visible before spawning the effect, so it is
                // not played offscreen.
                if (NameLabel.isVisible)
                {
                    
                    if (shownUIFXforID < missionID)
                    {
                        NGUITools.AddChild(gameObject, NewMissionUIFX);

                        shownUIFXforID = missionID;
                    }

                    // Cleared even when a higher id already played, so the check runs only once
                    // per SetData.
                    showUIFX = false;
                }
            }
        }

        private void OnClick()
        {
            Select();
        }

        /// <summary>
        /// select this mission
        /// </summary>
        public void Select()
        {
            // Selection is ignored for locked missions or when no callback was set.
            if (callback != null && isUnlocked)
            {
                callback(missionID, NameLabel.text, CompletedCountLabel.text);
            }
        }
    }
}
