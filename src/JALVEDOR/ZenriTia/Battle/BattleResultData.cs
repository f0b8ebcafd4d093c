/*
 * Holds a battle's outcome: stars, how it finished, earned rewards and per-side losses.
 * ParseContents rebuilds the loss tables from a raw byte buffer. It keeps the bytes up to the
 * first zero as text and splits it into ';' sections whose position selects the table. Each
 * section is split into '#' entries of the form "id" or "id,count". The soldier-level getters
 * choose between the player's training-center data and a flat level, depending on whether the
 * player was the defender.
 */
using System;
using System.Collections.Generic;
using JALVEDOR.DC;
using JALVEDOR.ZenriTia.SharedData;

namespace JALVEDOR.ZenriTia.Battle
{
    [Serializable()]
    public class BattleResultData
    {
        /// <summary>
        /// Defender marks a result where the local player was the defending side, which flips the
        /// level lookups below.
        /// </summary>
        public enum Finishing
        {
            Normal,
            Forced,
            Defender,
        }

        public BattleResultData()
        {
        }

        public int StarsEarned { get; set; }

        public BattleResultData.Finishing FinishFlag { get; set; }

        public int DeadHeroCount { get; set; }

        public int EarnedHeroExperience { get; set; }

        public int EarnedShards { get; set; }

        public int EarnedMoney { get; set; }

        public int EarnedCrystal { get; set; }

        public int EarnedHonorPoints { get; set; }

        public Dictionary<int, int> AttackerSoldierLost { get; set; }

        public Dictionary<int, int> AttackerHeroLost { get; set; }

        public Dictionary<int, int> DefenderSoldierLost { get; set; }

        public Dictionary<int, int> DefenderHeroLost { get; set; }

        public List<int> AttackerMagicLost { get; set; }

        /// <summary>
        /// When the player defended, defender levels come from the player's own data; otherwise the
        /// opponent's flat value is used.
        /// </summary>
        public int GetDefenderSoldierLevel(int pSoldierId)
        {
            if (FinishFlag == Finishing.Defender)
            {
                return GetPlayerSoldierLevel(pSoldierId);
            }
            else
            {
                return GetOpponentSoldierLevel(pSoldierId);
            }
        }

        public int GetAttackerSoldierLevel(int pSoldierId)
        {
            if (FinishFlag == Finishing.Defender)
            {
                return GetOpponentSoldierLevel(pSoldierId);
            }
            else
            {
                return GetPlayerSoldierLevel(pSoldierId);
            }
        }

        /// <summary>
        /// Adds 1 to the stored value, so a stored 0 gives level 1.
        /// </summary>
        private int GetPlayerSoldierLevel(int pSoldierID)
        {
            TrainingCenterSharedData data = DataCenter.Instance.GetData<TrainingCenterSharedData>("JALVEDOR.SharedData.TrainingCenterSharedData.Data").Data;
            return data.GetLevelForSoldier(pSoldierID) + 1;
        }

        private int GetOpponentSoldierLevel(int pSoldierID)
        {
            return 1;
        }

        /// <summary>
        /// Replaces all five collections on every call, so results from a previous parse never
        /// carry over.
        /// </summary>
        public void ParseContents(sbyte[] pContents)
        {
            string combatLogs = string.Empty;
            DefenderSoldierLost  = new Dictionary<int, int>();
            AttackerSoldierLost  = new Dictionary<int, int>();
            DefenderHeroLost = new Dictionary<int, int>();
            AttackerHeroLost = new Dictionary<int, int>();
            AttackerMagicLost = new List<int>();

            // Each byte becomes one character, and the first zero ends the text even if more bytes
            // follow.
            foreach (sbyte logByte in pContents)
            {
                if (logByte == 0)
                {
                    break;
                }
                combatLogs += (char)logByte;
            }

            string[] dataSet = combatLogs.Split(";".ToCharArray());

            string[] subSet;
            int id = 0;
            int count = 0;

            for (int index = 0; index < dataSet.Length; index++)
            {
                if (dataSet[index] == string.Empty)
                {
                    continue;
                }

                string[] entrySet = dataSet[index].Split("#".ToCharArray());

                foreach (string entry in entrySet)
                {
                    if (entry == string.Empty)
                    {
                        continue;
                    }

                    subSet = entry.Split(",".ToCharArray());
                    // If id fails to parse it becomes 0, the count parse is skipped and count
                    // stays 1. If only the count fails, count becomes 0, and the entry is still
                    // recorded in both cases.
                    bool isParsed = int.TryParse(subSet[0], out id);
                    count = 1;
                    if (subSet.Length > 1)
                    {
                        isParsed = isParsed && int.TryParse(subSet[1], out count);
                    }
                    // The section position picks the table: 0 for defender losses, 1 for attacker
                    // losses and 2 for attacker magic. Sections 3, 4 and beyond are read but not
                    // stored.
                    switch (index)
                    {
                        case 0:
                        // Ids below 200 count as soldiers and the rest as heroes. For example,
                        // "3,2#201" in section 0 sets DefenderSoldierLost[3]=2 and
                        // DefenderHeroLost[201]=1, and a repeated id overwrites the earlier count.
                        if (id < 200)
                        {
                            DefenderSoldierLost[id] = count;
                        }
                        else
                        {
                            DefenderHeroLost [id] = count;
                        }
                        break;
                        case 1:
                        if (id < 200)
                        {
                            AttackerSoldierLost[id] = count;
                        }
                        else
                        {
                            AttackerHeroLost [id] = count;
                        }
                        break;
                        case 2:
                        // Unlike the dictionaries, this list keeps duplicates, and any count given
                        // is ignored.
                        AttackerMagicLost.Add(id);
                        break;
                        case 3:
                        break;
                        case 4:
                        break;
                    }
                }
            }
        }
    }
}
