/*
 * Tracks which soldiers are available and at what level, keyed by soldier id, plus the one soldier
 * being upgraded and its upgrade timestamp. SoldierBeingUpgraded uses -1 to mean none. Clear
 * restores that value, and GetDebugString depends on it to leave out the upgrade line.
 */
using System.Collections.Generic;

namespace JALVEDOR.ZenriTia.SharedData
{
    public class TrainingCenterSharedData
    {
        public const string SHARED_DATA = "JALVEDOR.SharedData.TrainingCenterSharedData.Data";
        public const string SOLDIER_UPGRADED_SHARED_DATA = "JALVEDOR.SharedData.TrainingCenterSharedData.SoldierUpgradedData";

        Dictionary<int, int> availableSoldiersLevel;

        public TrainingCenterSharedData()
        {
            availableSoldiersLevel = new Dictionary<int, int>();
            // -1 marks that no upgrade is in progress; any id of 0 or more makes GetDebugString
            // print the upgrade line.
            SoldierBeingUpgraded = -1;
            SoldierUpgradedTimestamp = 0;
        }

        public int SoldierBeingUpgraded     { get; private set; }
        public int SoldierUpgradedTimestamp { get; private set; }

        public ICollection<int> GetAvailableSoldiers()
        {
            // Returns the dictionary's live key collection, so later SetSoldierLevel or Clear
            // calls change what the caller sees. Changing the dictionary while the caller
            // enumerates the keys throws.
            return availableSoldiersLevel.Keys;
        }

        public void SetSoldierLevel(int pSoldierId, int pLevel)
        {
            availableSoldiersLevel[pSoldierId] = pLevel;
        }

        public int GetLevelForSoldier(int pSoldierId)
        {
            // Throws KeyNotFoundException for a soldier that is not available; check
            // IsSoldierAvailable first.
            return availableSoldiersLevel[pSoldierId];
        }

        public bool IsSoldierAvailable(int pSoldierId)
        {
            return availableSoldiersLevel.ContainsKey(pSoldierId);
        }

        public void Clear()
        {
            // Clear resets both the levels and the upgrade info; ResetAvailableSoldiersData alone
            // leaves the upgrade info in place.
            ResetAvailableSoldiersData();
            this.SoldierBeingUpgraded = -1;
            this.SoldierUpgradedTimestamp = 0;
        }

        public void ResetAvailableSoldiersData()
        {
            availableSoldiersLevel.Clear();
        }

        /// <summary>
        /// Only one upgrade is tracked, so a second call replaces the first soldier and timestamp.
        /// </summary>
        public void SetSoldierUpgradingInfo(int pSoldierId, int pUpgradeTimestamp)
        {
            SoldierBeingUpgraded = pSoldierId;
            SoldierUpgradedTimestamp = pUpgradeTimestamp;
        }

        public string GetDebugString()
        {
            string outString = "Soldiers [Id, Level]: ";
            foreach (KeyValuePair<int, int> keyValue in availableSoldiersLevel)
            {
                outString += "[" + keyValue.Key + ", " + keyValue.Value + "], ";
            }
            // With levels {2: 3} and soldier 2 upgrading at 500, the output is "Soldiers [Id,
            // Level]: [2, 3], " followed by a new line saying upgrade 2 finishes at timestamp 500.
            if (SoldierBeingUpgraded >= 0)
            {
                outString += "\n Upgrading: " + SoldierBeingUpgraded + ". Finished at timestamp " + SoldierUpgradedTimestamp;
            }
            return outString;
        }

    }


}
