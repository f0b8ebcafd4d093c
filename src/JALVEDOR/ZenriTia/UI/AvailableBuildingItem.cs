/*
 * Shows one buildable type with its 3D preview, localized name and count. For example, type 42
 * with count 3 names the object "item_00042" and shows "x3".
 */
using JALVEDOR.ZenriTia.Data;
using JALVEDOR.ZenriTia.SharedData;
using JALVEDOR.NC;
using UnityEngine;

namespace JALVEDOR.ZenriTia.UI
{
    public class AvailableBuildingItem : MonoBehaviour
    {
        public BuildingUI3DItem BuildingUI3D;
        public UILabel CountLabel;
        public UILabel TempNameLabel;

        public void SetData(int pBuildingTypeID, int pCount)
        {
            this.name = "item_" + pBuildingTypeID.ToString("D5");

            BaseBuildingData baseData = GameData.Instance.BuildingData.GetBaseBuildingDataById(pBuildingTypeID);

            BuildingUI3D.SetBuilding(pBuildingTypeID, 0, false);
            TempNameLabel.text = GameData.Instance.Textdata.GetTextEntry(baseData.NameId).Text;
            CountLabel.text = "x" + pCount;
        }
    }
}
