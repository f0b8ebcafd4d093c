using System.Collections.Generic;

namespace JALVEDOR.ZenriTia.SharedData
{
    /// <summary>
    /// The soldiers of one army camp: those ready (completed) and the training queue (creating),
    /// in queue order. A camp shares one instance under two ids, one for each list.
    /// </summary>
    public class ArmyCampSharedData
    {
        private const string COMPLETED_SOLDIER_SHARED_DATA = "JALVEDOR.SharedData.ArmyCampSharedData.CompletedSoldiers.";
        private const string CREATING_SOLDIER_SHARED_DATA = "JALVEDOR.SharedData.ArmyCampSharedData.CreatingSoldiers.";

        /// <summary>
        /// Soldiers of one kind ready in the camp. OverrideLevel is -1 when the soldier has the
        /// level the training center gives it.
        /// </summary>
        public struct SoldierCompleted
        {
            public SoldierCompleted(int pSoldierId, int pQuantity, int pOverrideLevel)
                : this()
            {
                SoldierId = pSoldierId;
                Quantity = pQuantity;
                OverrideLevel = pOverrideLevel;
            }

            public int SoldierId { get; private set; }
            public int Quantity { get; private set; }
            public int OverrideLevel { get; private set; }
        }

        /// <summary>
        /// One entry of the training queue: NextCreationTime is the time stamp (seconds) at which
        /// the next of these soldiers is done, SoldierBuildTime the seconds each one takes.
        /// </summary>
        public struct SoldierCreating
        {
            public SoldierCreating(int pSoldierId, int pQuantity, int pNextCreationTime, int pSoldierBuildTime)
                : this()
            {
                SoldierId = pSoldierId;
                Quantity = pQuantity;
                NextCreationTime = pNextCreationTime;
                SoldierBuildTime = pSoldierBuildTime;
            }

            public int SoldierId { get; private set; }
            public int Quantity { get; private set; }
            public int NextCreationTime { get; private set; }
            public int SoldierBuildTime { get; private set; }
        }

        private List<SoldierCompleted> completedSoldiers = new List<SoldierCompleted>();
        private List<SoldierCreating> creatingSoldiers = new List<SoldierCreating>();

        public static string GetCompletedSoldierSharedDataId(int pArmyCampIndexId)
        {
            return COMPLETED_SOLDIER_SHARED_DATA + pArmyCampIndexId;
        }

        public static string GetCreatingSoldierSharedDataId(int pArmyCampIndexId)
        {
            return CREATING_SOLDIER_SHARED_DATA + pArmyCampIndexId;
        }

        public ICollection<SoldierCompleted> GetCompletedSoldiers()
        {
            return completedSoldiers;
        }

        public IList<SoldierCreating> GetCreatingSoldiers()
        {
            return creatingSoldiers;
        }

        public void AddCompletedSoldier(ref SoldierCompleted pSoldier)
        {
            completedSoldiers.Add(pSoldier);
        }

        public void AddCreatingSoldier(ref SoldierCreating pSoldier)
        {
            creatingSoldiers.Add(pSoldier);
        }

        public void ResetCompletedSoldiers()
        {
            completedSoldiers.Clear();
        }

        public void ResetCreatingSoldiers()
        {
            creatingSoldiers.Clear();
        }
    }
}
