/*
 * Shows how many shop buildings in one category can still be built, as a number label with a
 * backing sprite. Awake fetches the available-store-buildings container from the data center,
 * subscribes to its change event and runs the handler once on the current data, so the badge is
 * right before any change arrives. OnDestroy drops that subscription and the tutorial one added in
 * Start. The tutorial event hides the badge, and when the tutorial completes it shows the badge
 * again only if the label holds a count.
 */
using System.Collections.Generic;
using static JALVEDOR.ZenriTia.SharedData.BuildingManagerData;
using JALVEDOR.ZenriTia.Tutorial;
using JALVEDOR.DC;
using JALVEDOR.ZenriTia.Data;
using UnityEngine;

namespace JALVEDOR.ZenriTia.UI
{
	public class AvailibleBuildingIcon : MonoBehaviour
	{
		/// <summary>
		/// Selects which shop category IDs the badge counts; All counts Resource, Offence and
		/// Defence together.
		/// </summary>
		public enum ShopCatagory
		{
			All,
			Resource,
			Offence,
			Defence
		}

		public UILabel AmountLabel;
		public GameObject BackSprite;
		public ShopCatagory Catagory;

		private DataContainer<Dictionary<int, ShopBuildingInfo>> buildingsDataContainer;

		private void Awake()
		{
			this.buildingsDataContainer = DataCenter.Instance.GetData<Dictionary<int, ShopBuildingInfo>>(
				"JALVEDOR.ZenriTia.SharedData.BuildingManagerData.AVAILABLE_STORE_BUILDINGS");
			this.buildingsDataContainer.OnDataChanged += this.AvailibleBuildingDataChangeHandler;
			this.AvailibleBuildingDataChangeHandler(this.buildingsDataContainer.Data);
		}

		private void Start(){
			TutorialManager.Instance.TutorialCompletely += this.OnTutorialCompletely;
		}

		private void AvailibleBuildingDataChangeHandler(Dictionary<int, ShopBuildingInfo> pAvailibleBuildingDictionary)
		{
			// A building counts only while builtCount is below buildingMax, e.g. 2 built of a max
			// of 3 counts, 3 of 3 does not.
			int buildableCount = 0;
			foreach (KeyValuePair<int, ShopBuildingInfo> info in pAvailibleBuildingDictionary)
			{
				if (this.IsInCatagory(info.Key) && info.Value.builtCount < info.Value.buildingMax)
						buildableCount++;
			}

			if (buildableCount > 0)
			{
				this.AmountLabel.text = buildableCount.ToString();
				NGUITools.SetActive(this.BackSprite, true);
			}
			else
			{
				// An empty label marks zero buildable buildings, which OnTutorialCompletely checks
				// when deciding whether to show the badge again.
				this.AmountLabel.text = string.Empty;
				NGUITools.SetActive(this.BackSprite, false);
			}
		}

		private void OnTutorialCompletely(bool pCompletely){
			if(pCompletely){
				if(!string.IsNullOrEmpty(this.AmountLabel.text)){
					NGUITools.SetActive(this.BackSprite,true);
					NGUITools.SetActive(this.AmountLabel.gameObject,true);
				}
			}else{
				NGUITools.SetActive(this.AmountLabel.gameObject,false);
				NGUITools.SetActive(this.BackSprite,false);
			}
		}

		private bool IsInCatagory(int pID)
		{
			// Gathers the shop IDs of each category this icon covers, then returns true on the
			// first one equal to pID, or false if none match.
			List<int> validIDs = new List<int>();
			if(this.Catagory == ShopCatagory.Resource||this.Catagory == ShopCatagory.All){
				validIDs.AddRange(GameData.Instance.ShopData.getBuildingCategoryBuildingIDs(
					(int)ShopSection.ShopCatagoryType.Resource));
			}
			if(this.Catagory == ShopCatagory.Offence||this.Catagory == ShopCatagory.All){
				validIDs.AddRange(GameData.Instance.ShopData.getBuildingCategoryBuildingIDs(
					(int)ShopSection.ShopCatagoryType.Offence));
			}
			if(this.Catagory == ShopCatagory.Defence||this.Catagory == ShopCatagory.All){
				validIDs.AddRange(GameData.Instance.ShopData.getBuildingCategoryBuildingIDs(
					(int)ShopSection.ShopCatagoryType.Defence));
			}
			IEnumerator<int> enumerator = validIDs.GetEnumerator();
			while(enumerator.MoveNext()){
				if(enumerator.Current==pID){
					return true;
				}
			}
			return false;
		}

		private void OnDestroy()
		{
			TutorialManager.Instance.TutorialCompletely -= this.OnTutorialCompletely;
			this.buildingsDataContainer.OnDataChanged -= this.AvailibleBuildingDataChangeHandler;
		}
	}
}
