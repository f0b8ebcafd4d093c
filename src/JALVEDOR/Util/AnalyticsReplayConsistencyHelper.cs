/*
 * Compares a battle's recorded results against the state produced by replaying it, for base
 * battles and fight club battles. The GetSuspicousBehaviour overloads build a readable report of
 * specific mismatch patterns, while AreBattleResultsConsistent gives a yes/no verdict on losses
 * plus stars or winner. The replayed side comes from the unit manager's loss collections and from
 * the shared BattleData in the DataCenter. The recorded side comes from the replay data objects.
 * Hero losses on both sides are normalised into hero-key to level dictionaries and compared by
 * mutual subset checks.
 */
using System.Collections.Generic;

namespace JALVEDOR.Util
{
    public static class AnalyticsReplayConsistencyHelper
    {
        /// <summary>
        /// Appends one fixed sentence per failed check, each ending in a space, so the order of the
        /// checks sets the order of the text; an empty string means neither base-battle pattern was
        /// found.
        /// </summary>
        public static string GetSuspicousBehaviour(JALVEDOR.ZenriTia.Battle.BattleMobileUnitManager pMobileUnitManager, JALVEDOR.ZenriTia.Replay.PlayerBaseReplayData pReplayData)
        {
            string suspiciousString = string.Empty;

            // Flags a recording where every deployed hero survived although the replay lost every
            // hero it used.
            bool hasInvincibilityWhileAllDeadBeenRecorded = IsSuspectedInvincibilityCheat(pMobileUnitManager, pReplayData);
            if (hasInvincibilityWhileAllDeadBeenRecorded)
            {
                suspiciousString += "Recorded attacker invincibility instead of replayed annihilation. ";
            }

            // Uses the replayed stars read from shared BattleData, so the replay must already have
            // stored its result there.
            bool hasBuildingDamageCheatBeenRecorded = IsSuspectedBuildingDamageCheat(pMobileUnitManager, pReplayData);
            if (hasBuildingDamageCheatBeenRecorded)
            {
                suspiciousString += "Recorded defender base annihilation instead of replayed barely damaged. ";
            }
            
            return suspiciousString;
        }

        /// <summary>
        /// The fight club report runs the duration check first, then hero survival, then a
        /// zero-deployment victory; pReplayedResult is accepted but not read here.
        /// </summary>
        public static string GetSuspicousBehaviour(JALVEDOR.ZenriTia.Battle.BattleMobileUnitManager pMobileUnitManager, JALVEDOR.ZenriTia.Replay.FightClubReplayData pReplayData, JALVEDOR.ZenriTia.FightClub.FightClubBattleResult pReplayedResult)
        {
            string suspiciousString = string.Empty;

            if (!IsBattleDurationPlausible(pReplayData))
            {
                suspiciousString += "Recorded battle duration is impossibly short. ";
            }

            bool hasInvincibilityWhileAllDeadBeenRecorded = IsSuspectedInvincibilityCheat(pMobileUnitManager, pReplayData);
            if (hasInvincibilityWhileAllDeadBeenRecorded)
            {
                suspiciousString += "Recorded attacker invincibility instead of replayed annihilation. ";
            }

            bool hasMyHeroAttackedBenAndLostWhileAllSurvivedBeenRecorded = false;
            if (hasMyHeroAttackedBenAndLostWhileAllSurvivedBeenRecorded)
            {
                suspiciousString += "Recorded all heroes had opponent in lane yet no one died. ";
            }

            // Only the recording is inspected here; the replay state plays no part in this check.
            bool hasAttackerWonWithoutDeployingUnitsBeenRecorded = IsAttackerVictoryWithoutUnits(pReplayData);
            if (hasAttackerWonWithoutDeployingUnitsBeenRecorded)
            {
                suspiciousString += "Recorded attacker won without deploying heroes. ";
            }
            
            return suspiciousString;
        }

        /// <summary>
        /// Compares only counts, not identities: three heroes used and three losses gives true,
        /// while zero heroes used gives false even though both counts match.
        /// </summary>
        public static bool AreAllAttackerHeroesDead(JALVEDOR.ZenriTia.Battle.BattleMobileUnitManager pMobileUnitManager)
        {
            return (pMobileUnitManager.AttackingHeroesUsed.Count > 0 && pMobileUnitManager.AttackingHeroesUsed.Count == pMobileUnitManager.AttackingHeroLosses.Count);
        }
        
        /// <summary>
        /// True only when at least one hero was deployed and the recorded hero-loss list is empty.
        /// </summary>
        public static bool AreAllAttackerHeroesAlive(JALVEDOR.ZenriTia.Replay.PlayerBaseReplayData pReplayData)
        {
            return pReplayData.AttackingArmyData.DeployedHeros.Count > 0 && pReplayData.BattleResults.AttackerHeroLost.Count == 0;
        }

        /// <summary>
        /// Recorded losses are derived from the isDead flags, so any dead attacking hero makes the
        /// dictionary non-empty and the result false.
        /// </summary>
        public static bool AreAllAttackerHeroesAlive(JALVEDOR.ZenriTia.Replay.FightClubReplayData pReplayData)
        {
            Dictionary<int, int> losses = GetLossDictionary(pReplayData.FightClubResults.AttackerHeroes);
            return pReplayData.FightClubData.FightClubDeployedHeroes.Count > 0 && losses.Count == 0;
        }
        
        /// <summary>
        /// Both checks are evaluated before combining, so the shared BattleData is read even when
        /// the losses already disagree.
        /// </summary>
        public static bool AreBattleResultsConsistent(JALVEDOR.ZenriTia.Battle.BattleMobileUnitManager pMobileUnitManager, JALVEDOR.ZenriTia.Battle.BattleResultData pBattleResultData)
        {
            bool unitLossesConsistent = AreUnitLossesConsistent(pMobileUnitManager, pBattleResultData);
            bool starsEarnedConsistent = AreStarsEarnedConsistent(pBattleResultData);
            
            return (unitLossesConsistent && starsEarnedConsistent);
        }

        /// <summary>
        /// Fight club battles have no stars, so the recorded winner flag is compared with the
        /// replayed result instead.
        /// </summary>
        public static bool AreBattleResultsConsistent(JALVEDOR.ZenriTia.Battle.BattleMobileUnitManager pMobileUnitManager, JALVEDOR.ZenriTia.FightClub.FightClubResultsData pFightClubResultData, JALVEDOR.ZenriTia.FightClub.FightClubBattleResult pReplayedResult)
        {
            bool unitLossesConsistent = AreUnitLossesConsistent(pMobileUnitManager, pFightClubResultData);
            bool winnerConsistent = IsWinnerConsistent(pFightClubResultData, pReplayedResult);

            return (unitLossesConsistent && winnerConsistent);
        }

        /// <summary>
        /// Reads whatever BattleData the DataCenter holds under this key at call time, so it
        /// reflects the most recently stored battle rather than a value passed in.
        /// </summary>
        public static int GetReplayedStarsEarned()
        {
            JALVEDOR.DC.DataContainer<JALVEDOR.ZenriTia.SharedData.BattleData> container = JALVEDOR.DC.DataCenter.Instance.GetData<JALVEDOR.ZenriTia.SharedData.BattleData>("JALVEDOR.SharedData.BattleData");
            JALVEDOR.ZenriTia.SharedData.BattleData battleData = container.Data;
            return battleData.WinFlags;
        }

        /// <summary>
        /// Starts from the attacking team, so any result value outside the three named cases leaves
        /// the attacking team as winner; Invalid is counted as a defending win, the same as Lost.
        /// </summary>
        public static JALVEDOR.ZenriTia.FightClub.FightClubConsts.Team GetWinningTeam(JALVEDOR.ZenriTia.FightClub.FightClubBattleResult pBattleResult)
        {
            JALVEDOR.ZenriTia.FightClub.FightClubConsts.Team replayedWinner = JALVEDOR.ZenriTia.FightClub.FightClubConsts.Team.Attacker;
            switch (pBattleResult)
            {
                case JALVEDOR.ZenriTia.FightClub.FightClubBattleResult.Invalid:
                    replayedWinner = JALVEDOR.ZenriTia.FightClub.FightClubConsts.Team.Defender;
                    break;
                
                case JALVEDOR.ZenriTia.FightClub.FightClubBattleResult.Won:
                    replayedWinner = JALVEDOR.ZenriTia.FightClub.FightClubConsts.Team.Attacker;
                    break;
                
                case JALVEDOR.ZenriTia.FightClub.FightClubBattleResult.Lost:
                    replayedWinner = JALVEDOR.ZenriTia.FightClub.FightClubConsts.Team.Defender;
                    break;
                
                default:
                    break;
            }
            
            return replayedWinner;
        }

        private static bool IsWinnerConsistent(JALVEDOR.ZenriTia.FightClub.FightClubResultsData pFightClubResultData, JALVEDOR.ZenriTia.FightClub.FightClubBattleResult pReplayedResult)
        {
            // Example: a replayed Lost maps to the defending team, and a recording with
            // IsAttackerVictorious true maps to the attacking team, giving false.
            JALVEDOR.ZenriTia.FightClub.FightClubConsts.Team replayedWinner = GetWinningTeam(pReplayedResult);
            JALVEDOR.ZenriTia.FightClub.FightClubConsts.Team recordedWinner = pFightClubResultData.IsAttackerVictorious ? JALVEDOR.ZenriTia.FightClub.FightClubConsts.Team.Attacker : JALVEDOR.ZenriTia.FightClub.FightClubConsts.Team.Defender;
            return (replayedWinner == recordedWinner);
        }

        private static bool IsSuspectedInvincibilityCheat(JALVEDOR.ZenriTia.Battle.BattleMobileUnitManager pMobileUnitManager, JALVEDOR.ZenriTia.Replay.PlayerBaseReplayData pReplayData)
        {
            // Recorded side: heroes deployed and none recorded as lost.
            bool allHeroesExceptBenSurvived = AreAllAttackerHeroesAlive(pReplayData);
            // Replayed side: every hero used was lost.
            bool allHeroesActuallyDied = AreAllAttackerHeroesDead(pMobileUnitManager);
            return (allHeroesExceptBenSurvived && allHeroesActuallyDied);
        }

        private static bool IsSuspectedInvincibilityCheat(JALVEDOR.ZenriTia.Battle.BattleMobileUnitManager pMobileUnitManager, JALVEDOR.ZenriTia.Replay.FightClubReplayData pReplayData)
        {
            bool allHeroesExceptBenSurvived = AreAllAttackerHeroesAlive(pReplayData);
            bool allHeroesActuallyDied = AreAllAttackerHeroesDead(pMobileUnitManager);
            return (allHeroesExceptBenSurvived && allHeroesActuallyDied);
        }

        /// <summary>
        /// Example: the replay yields 1 and the recorded StarsEarned converts to 3 flames, so this
        /// returns true; a replayed 2 returns false whatever was recorded.
        /// </summary>
        private static bool IsSuspectedBuildingDamageCheat(JALVEDOR.ZenriTia.Battle.BattleMobileUnitManager pMobileUnitManager, JALVEDOR.ZenriTia.Replay.PlayerBaseReplayData pReplayData)
        {
            int replayedStars = GetReplayedStarsEarned();
            bool badlyDamagedInReplay = replayedStars <= 1;
            int recordedStars = JALVEDOR.UI.UIUtil.GetFlameCount(pReplayData.BattleResults.StarsEarned);
            bool annihilatedInRecord = (recordedStars == 3);
            return badlyDamagedInReplay && annihilatedInRecord;
        }

        private static bool AreStarsEarnedConsistent(JALVEDOR.ZenriTia.Battle.BattleResultData pBattleResultData)
        {
            int replayedStars = GetReplayedStarsEarned();
            // The recorded value passes through GetFlameCount before comparison, while the
            // replayed WinFlags value is compared as read.
            int recordedStars = JALVEDOR.UI.UIUtil.GetFlameCount(pBattleResultData.StarsEarned);
            return (replayedStars == recordedStars);
        }

        private static bool AreUnitLossesConsistent(JALVEDOR.ZenriTia.Battle.BattleMobileUnitManager pMobileUnitManager, JALVEDOR.ZenriTia.Battle.BattleResultData pBattleResultData)
        {
            // All four loss categories must match in both hero key and level; a single extra or
            // missing entry on either side fails the whole check.
            bool defenderHeroesLostConsistent = IsEqual(pMobileUnitManager.DefendingHeroLosses, pBattleResultData.DefenderHeroLost);
            bool attackerHeroesLostConsistent = IsEqual(pMobileUnitManager.AttackingHeroLosses, pBattleResultData.AttackerHeroLost);
            bool defenderSoldiersLostConsistent = IsEqual(pMobileUnitManager.DefendingSoldierLosses, pBattleResultData.DefenderSoldierLost);
            bool attackerSoldiersLostConsistent = IsEqual(pMobileUnitManager.AttackingSoldierLosses, pBattleResultData.AttackerSoldierLost);
            
            return (defenderHeroesLostConsistent && attackerHeroesLostConsistent && defenderSoldiersLostConsistent && attackerSoldiersLostConsistent);
        }

        private static bool AreUnitLossesConsistent(JALVEDOR.ZenriTia.Battle.BattleMobileUnitManager pMobileUnitManager, JALVEDOR.ZenriTia.FightClub.FightClubResultsData pFightClubResultData)
        {
            // The fight club results store one entry per hero with a death flag, so they are
            // converted into loss dictionaries before comparing with the replay.
            Dictionary<int, int> recordedDefenderHeroesLost = GetLossDictionary(pFightClubResultData.DefenderHeroes);
            bool defenderHeroesLostConsistent = IsEqual(pMobileUnitManager.DefendingHeroLosses, recordedDefenderHeroesLost);
            
            Dictionary<int, int> recordedAttackerHeroesLost = GetLossDictionary(pFightClubResultData.AttackerHeroes);
            bool attackerHeroesLostConsistent = IsEqual(pMobileUnitManager.AttackingHeroLosses, recordedAttackerHeroesLost);
            return (defenderHeroesLostConsistent && attackerHeroesLostConsistent);
        }

        /// <summary>
        /// Keeps only heroes flagged dead, keyed by ID with Level as value; when an ID repeats, the
        /// first dead entry wins and later ones are skipped.
        /// </summary>
        public static Dictionary<int, int> GetLossDictionary(List<JALVEDOR.ZenriTia.FightClub.FightClubResultsData.FightClubResultHero> pHeroes)
        {
            Dictionary<int, int> lossDictionary = new Dictionary<int, int>();
            for (int i = 0; i < pHeroes.Count; i++)
            {
                if (pHeroes[i].isDead)
                {
                    bool containsIndex = lossDictionary.ContainsKey(pHeroes[i].ID);
                    if (containsIndex)
                        continue;
                    
                    lossDictionary.Add(pHeroes[i].ID, pHeroes[i].Level);
                }
            }
            
            return lossDictionary;
        }

        /// <summary>
        /// Includes every entry, keyed by heroType with level as value; Dictionary.Add throws
        /// ArgumentException if two entries share a heroType.
        /// </summary>
        public static Dictionary<int, int> GetLossDictionary(IList<JALVEDOR.ZenriTia.Battle.HeroLoss> pHeroes)
        {
            Dictionary<int, int> lossDictionary = new Dictionary<int, int>();
            for (int i = 0; i < pHeroes.Count; i++)
            {
                lossDictionary.Add(pHeroes[i].heroType, pHeroes[i].level);
            }
            
            return lossDictionary;
        }

        /// <summary>
        /// Mutual subsets mean both dictionaries hold exactly the same keys with the same values;
        /// two empty dictionaries count as equal.
        /// </summary>
        private static bool IsEqual(Dictionary<int, int> pLosses1, Dictionary<int, int> pLosses2)
        {
            bool isASubsetOfB = IsSubset(pLosses1, pLosses2);
            bool isBSubsetOfA = IsSubset(pLosses2, pLosses1);
            return (isASubsetOfB && isBSubsetOfA);
        }

        /// <summary>
        /// Converts the list side first, so the duplicate-key behaviour of GetLossDictionary
        /// applies to pLosses1 here as well.
        /// </summary>
        private static bool IsEqual(IList<JALVEDOR.ZenriTia.Battle.HeroLoss> pLosses1, Dictionary<int, int> pLosses2)
        {
            Dictionary<int, int> testDictionary1 = GetLossDictionary(pLosses1);
            bool isASubsetOfB = IsSubset(testDictionary1, pLosses2);
            bool isBSubsetOfA = IsSubset(pLosses2, testDictionary1);
            return (isASubsetOfB && isBSubsetOfA);
        }

        /// <summary>
        /// Returns true for an empty pSubset; otherwise stops at the first key that is absent from
        /// pSet or present with a different value.
        /// </summary>
        private static bool IsSubset(Dictionary<int, int> pSubset, Dictionary<int, int> pSet)
        {
            bool isSubset = true;
            foreach (KeyValuePair<int, int> pair in pSubset)
            {
                bool containsKey = pSet.ContainsKey(pair.Key);
                if (containsKey)
                {
                    bool equalValue = pSet[pair.Key] == pair.Value;
                    if (!equalValue)
                    {
                        isSubset = false;
                        break;
                    }
                }
                else
                {
                    isSubset = false;
                    break;
                }
            }

            return isSubset;
        }

        private static bool IsBattleDurationPlausible(JALVEDOR.ZenriTia.Replay.FightClubReplayData pFightReplayData)
        {
            // Integer division truncates, so 299 frames gives 9 and fails, while 300 frames gives
            // exactly 10 and passes.
            int durationInSeconds = pFightReplayData.TimeData.FrameCount / 30;
            bool isBattleDurationPlausible = durationInSeconds >= 10;
            return isBattleDurationPlausible;
        }

        /// <summary>
        /// Checks whether each lane's occupancy is matched on both sides and whether hero deaths
        /// are recorded, and returns true for matched lanes with no qualifying deaths.
        /// </summary>
        private static bool IsSuspiciousLackOfDeath(JALVEDOR.ZenriTia.Replay.FightClubReplayData pReplayData)
        {
            int laneCount = JALVEDOR.ZenriTia.FightClub.FightClubConsts.DEPLOYMENT_POSITION_COUNT;
            bool heroHasOpponentInLane = true;
            // A lane counts as matched when both sides have a hero there or neither does; the
            // first lane occupied on only one side ends the scan with a false result.
            for (int laneIndex = 0; laneIndex < laneCount; laneIndex++)
            {
                bool attackerDeployedHeroInLane = false;
                for (int i = 0; i < pReplayData.FightClubData.FightClubDeployedHeroes.Count; i++)
                {
                    if ((int)pReplayData.FightClubData.FightClubDeployedHeroes[i].Lane == laneIndex)
                    {
                        attackerDeployedHeroInLane = true;
                        break;
                    }
                }
                bool defenderDeployedHeroInLane = false;
                for (int i = 0; i < pReplayData.FightClubData.FightClubDefendingHeroData.Count; i++)
                {
                    if ((int)pReplayData.FightClubData.FightClubDefendingHeroData[i].Lane == laneIndex)
                    {
                        defenderDeployedHeroInLane = true;
                        break;
                    }
                }
                if (attackerDeployedHeroInLane != defenderDeployedHeroInLane)
                {
                    heroHasOpponentInLane = false;
                    break;
                }
            }
            bool aHeroDied = false;
            Dictionary<int, int> attackerHeroesLost = GetLossDictionary(pReplayData.FightClubResults.AttackerHeroes);
            Dictionary<int, int> defenderHeroesLost = GetLossDictionary(pReplayData.FightClubResults.DefenderHeroes);
            // aHeroDied is set only when both the attacking and defending loss dictionaries are
            // non-empty, so deaths on one side alone leave it false.
            if (attackerHeroesLost.Count > 0 && defenderHeroesLost.Count > 0)
                aHeroDied = true;

            bool potentiallyProblemtaic = (heroHasOpponentInLane && !aHeroDied);
            return potentiallyProblemtaic;
        }

        private static bool IsAttackerVictoryWithoutUnits(JALVEDOR.ZenriTia.Replay.FightClubReplayData pReplayData)
        {
            // Relies only on the recording: an empty deployed-hero list combined with a recorded
            // victory.
            bool didAttackerWithoutUnits = (pReplayData.FightClubData.FightClubDeployedHeroes.Count == 0 && pReplayData.FightClubResults.IsAttackerVictorious);
            return didAttackerWithoutUnits;
        }
    }
}
