/*
 * Keeps a stored amount for each building, keyed by building id, with set, existence check,
 * lookup, reset and a debug dump. Callers check HasBuildingStoredAmount before
 * GetBuildingStoredAmount, because the lookup throws for an unknown id.
 */
using System.Collections.Generic;

namespace JALVEDOR.ZenriTia.SharedData
{
    public class ResourcesBuildingSharedData
    {
        public const string SHARED_DATA = "JALVEDOR.SharedData.ResourcesBuildingSharedData.Data";

        Dictionary<int, int> storedAmount;

        public ResourcesBuildingSharedData()
        {
            storedAmount = new Dictionary<int, int>();
        }

        public bool HasBuildingStoredAmount(int pBuildingId)
        {
            return storedAmount.ContainsKey(pBuildingId);
        }

        public int GetBuildingStoredAmount(int pBuildingId)
        {
            // The indexer throws KeyNotFoundException for an id that was never set, or any id
            // after ResetData.
            return storedAmount[pBuildingId];
        }

        public void SetBuildingStoredAmount(int pBuildingId, int pStoredAmount)
        {
            // Indexer assignment adds a new id or overwrites an existing one, so setting the same
            // id twice keeps only the last amount.
            storedAmount[pBuildingId] = pStoredAmount;
        }

        public void ResetData()
        {
            storedAmount.Clear();
        }

        public string GetDebugString()
        {
            string outString = "Building Storage [Id, Stored]: ";
            foreach (KeyValuePair<int, int> keyValue in storedAmount)
            {
                // Each pair adds "[id, amount], ", so the text ends with a trailing comma; {3: 50}
                // gives "Building Storage [Id, Stored]: [3, 50], ".
                outString += "[" + keyValue.Key + ", " + keyValue.Value + "], ";
            }
            return outString;
        }
    }
}
