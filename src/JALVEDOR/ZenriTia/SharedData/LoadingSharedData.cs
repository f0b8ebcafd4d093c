/*
 * Counts asset loading progress for each LoadingAssetType. AddItem raises a type's expected total,
 * and RemoveItem raises its finished count, capped at that total. Queries return 0 for types never
 * added. A RemoveItem for a type with no earlier AddItem does nothing.
 */
using System.Collections.Generic;

namespace JALVEDOR.ZenriTia.SharedData
{
	public class LoadingSharedData
	{
		public const string LOADING_DATA_ID				= "JALVEDOR.SharedData.LoadingSharedData" ;
		
		private Dictionary<LoadingAssetType, LoadingAssetData> loadingDataDict;

		public LoadingSharedData()
		{
			loadingDataDict = new Dictionary<LoadingAssetType, LoadingAssetData>();
		}
		
		public void Clear()
		{
			loadingDataDict.Clear();
		}
		
		public int GetCount(LoadingAssetType pType)
		{
			if(loadingDataDict.ContainsKey(pType))
				return loadingDataDict[pType].currentCount;
			else
				return 0;
		}
		
		public int GetMaxCount(LoadingAssetType pType)
		{
			if(loadingDataDict.ContainsKey(pType))
				return loadingDataDict[pType].maxCount;
			else
				return 0;
		}
		
		public void AddItem(LoadingAssetType pType)
		{
			// The entry is created on first AddItem with both counts at 0.
			if(!loadingDataDict.ContainsKey(pType))
				loadingDataDict.Add(pType, new LoadingAssetData(pType));
			
			loadingDataDict[pType].maxCount ++;
		}
		
		public void RemoveItem(LoadingAssetType pType)
		{
			if(loadingDataDict.ContainsKey(pType))
			{
				loadingDataDict[pType].currentCount ++;
				
				// Cap example: after two AddItem calls and three RemoveItem calls, currentCount
				// stays 2, not 3.
				if(loadingDataDict[pType].currentCount > loadingDataDict[pType].maxCount)
					loadingDataDict[pType].currentCount = loadingDataDict[pType].maxCount;
			}
		}
	}
	
	public class LoadingAssetData
	{ 
		public LoadingAssetType type;
		public int maxCount;
		public int currentCount;

		public LoadingAssetData(LoadingAssetType pType) 
		{ 
			type = pType; 
			maxCount = 0;
			currentCount = 0;
		}
	}
}
