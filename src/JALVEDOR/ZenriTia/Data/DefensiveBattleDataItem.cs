using System;
using System.Xml;

namespace JALVEDOR.ZenriTia.Data
{
    /// <summary>
    /// One defensive battle level: a contiguous range of wave ids plus time-goal trophies, read
    /// from one XML element.
    /// </summary>
    public class DefensiveBattleDataItem
    {
        public DefensiveBattleDataItem()
        {
        }

        public int Level { get; protected set; }
        public int LevelNameID { get; protected set; }
        public int BeginID { get; protected set; }
        public int EndID { get; protected set; }
        public int StoryID { get; protected set; }
        public DefensiveBattleChallengeGoal[] Goals { get; protected set; }

        /// <summary>
        /// Returns the first goal whose Level matches, or null when none does; Goals must already
        /// be loaded.
        /// </summary>
        public DefensiveBattleChallengeGoal GetChallengeGoal(int pGoalLevel)
        {
            DefensiveBattleChallengeGoal goal = null;
            foreach (DefensiveBattleChallengeGoal g in Goals)
            {
                if (pGoalLevel == g.Level)
                {
                    goal = g;
                    break;
                }
            }            
            return goal;
        }

        /// <summary>
        /// Gets the wave count based on this data item definition.
        /// </summary>
        /// <returns>The wave count based on this data item definition.</returns>
        public int GetWaveCount()
        {
            // Both ends are inclusive, so BeginID 3 and EndID 7 give 5 waves.
            return (EndID - BeginID) + 1;
        }

        /// <summary>
        /// Returns the trophy key based on the time of completion. Returns "Blank" if not met the time goal.
        /// </summary>
        /// <returns>The trophy key.</returns>
        /// <param name="pTime">Time in seconds.</param>
        public string GetTrophyKey(uint pTime)
        {
            // "Blank" is the key returned when no time goal has been reached, including a time of
            // zero.
            string trophy = "Blank";
            DefensiveBattleChallengeGoal goal = GetReachedGoal(pTime);
            if (null != goal)
            {
                trophy = goal.Trophy;
            }
            return trophy;
        }

        /// <summary>
        /// Returns an empty string, not "Blank", when there is no next trophy or its level has no
        /// matching goal.
        /// </summary>
        public string GetNextTrophyKey(uint pTime)
        {
            string trophy = String.Empty;
            int tLevel = GetNextTrophyLevel(pTime);
            if (0 < tLevel)
            {
                DefensiveBattleChallengeGoal goal = GetChallengeGoal(tLevel);
                if (null != goal)
                {
                    trophy = goal.Trophy;
                }
            }
            return trophy;
        }

        /// <summary>
        /// Returns -1 when no goal has been reached.
        /// </summary>
        public int GetTrophyLevel(uint pTime)
        {
            int level = -1;
            DefensiveBattleChallengeGoal goal = GetReachedGoal(pTime);
            if (null != goal)
            {
                level = goal.Level;
            }
            return level;
        }

        public int GetNextTrophyLevel(uint pTime)
        {
            // With no time left, the first goal in document order is the next target, or -1 when
            // there are no goals.
            if (pTime <= 0)
            {
                return (Goals.Length > 0)
                    ? Goals[0].Level
                    : -1;
            }

            int curLevel = GetTrophyLevel(pTime);
            // Assumes goal levels run 1..Goals.Length; with 3 goals, level 2 reached gives 3,
            // level 3 reached gives 0.
            int cLevel = (curLevel + 1);
            if (0 >= cLevel)
            {
                // A current level of -1 (nothing reached) maps to level 1.
                cLevel = 1;
            }
            else if (cLevel > Goals.Length)
            {
                // Zero means every trophy is already held, so callers treat 0 and below as "no
                // next trophy".
                cLevel = 0;
            }
            return cLevel;
        }

        /// <summary>
        /// Gets the time available on this battle to obtain the next trophy.
        /// </summary>
        /// <returns>Seconds available to obtain the next trophy.</returns>
        /// <param name="pTime">Current time available.</param>
        public uint GetNextTrophyTime(uint pTime)
        {
            // Stays 0 when there is no next trophy to chase.
            uint time = 0;
            int tLevel = GetNextTrophyLevel(pTime);
            if (0 < tLevel)
            {
                DefensiveBattleChallengeGoal goal = GetChallengeGoal(tLevel);
                if (null != goal)
                {
                    time = goal.TimeLimit;
                }
            }
            return time;
        }

        /// <summary>
        /// Gets the reached goal. Since time is decreasing we need to keep track the last achieved time (trophy).
        /// </summary>
        /// <returns>The reached trophy/level.</returns>
        /// <param name="pTime">Time on second.</param>
        private DefensiveBattleChallengeGoal GetReachedGoal(uint pTime)
        {
            DefensiveBattleChallengeGoal goal = null;
            // Zero time never reaches any goal.
            if (0 < pTime)
            {
                // Goals are walked in document order and the walk stops at the first limit below
                // the time, so the result is only correct when TimeLimit decreases along the list.
                // With limits 60, 30, 10 and a time of 45, the result is the 60 goal.
                foreach (DefensiveBattleChallengeGoal tGoal in Goals)
                {
                    if (pTime > tGoal.TimeLimit)
                    {
                        break;
                    }
                    goal = tGoal;
                }
            }
            return goal;
        }

        public void Load(System.Xml.XmlElement pXmlElem)
        {
            this.Level = XmlHelper.ReadIntegerAttribute(pXmlElem, "Level");
            this.LevelNameID = XmlHelper.ReadIntegerAttribute(pXmlElem, "LevelNameID");
            this.BeginID = XmlHelper.ReadIntegerAttribute(pXmlElem, "BeginID");
            this.EndID = XmlHelper.ReadIntegerAttribute(pXmlElem, "EndID");
            this.StoryID = XmlHelper.ReadIntegerAttribute(pXmlElem, "StoryID");

            // The array is sized by the same prefix match as the loop below, one slot per "Goal" child.
            int goalCount = XmlHelper.CountChildElements(pXmlElem, "Goal", XmlHelper.NameComparison.StartsWith);
            this.Goals = new DefensiveBattleChallengeGoal[goalCount];
            int goalIndex = 0;
            XmlNodeList childList = pXmlElem.ChildNodes;
            foreach (XmlNode node in childList)
            {
                if (node is XmlElement)
                {
                    XmlElement childElm = (node as XmlElement);
                    if (childElm.Name.StartsWith("Goal"))
                    {
                        DefensiveBattleChallengeGoal reward = new DefensiveBattleChallengeGoal();
                        reward.Load(childElm);
                        this.Goals[goalIndex] = reward;
                        goalIndex++;
                    }
                }
            }
        }
    }

    public class DefensiveBattleChallengeGoal
    {
        public DefensiveBattleChallengeGoal() {}

        public int Level { get; protected set; }
        public System.UInt32 TimeLimit { get; protected set; }
        public string Trophy { get; protected set; }

        public void Load(System.Xml.XmlElement pXmlElem)
        {
            this.Level = XmlHelper.ReadIntegerAttribute(pXmlElem, "Level");
            // Defaults to 0 when the attribute is absent; Convert.ToUInt32 throws
            // OverflowException on a negative value.
            this.TimeLimit = Convert.ToUInt32(XmlHelper.ReadIntegerAttribute(pXmlElem, "TimeLimit", 0));
            this.Trophy = XmlHelper.ReadStringAttribute(pXmlElem, "Trophy");
        }
    }
}
