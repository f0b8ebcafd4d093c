/*
 * Shows a 3D building model through a separate perspective camera placed over the UI. SetBuilding
 * first fits that camera's viewport to the screen rectangle between the TopLeft and BottomRight
 * markers. It then puts the camera above the UI camera and loads the model, replacing any earlier
 * one when the load callback runs.
 */
using UnityEngine;
using JALVEDOR.ZenriTia.Data;
using JALVEDOR.UI;

namespace JALVEDOR.ZenriTia.UI
{
    public class BuildingUI3DPerspectiveItem : MonoBehaviour 
    {
        [SerializeField]
        private GameObject      BuildingRoot;
        
        [SerializeField]
        private float           UIScale;

        [SerializeField]
        private Camera          UIOrthoCamera;
        
        [SerializeField]
        private Camera          PerspectiveCamera;

        [SerializeField]
        private GameObject      TopLeft;
        
        [SerializeField]
        private GameObject      BottomRight;
        
        private GameObject item;
        

        public void SetBuilding(int pType, int pLevel)
        {
            // apply the viewport to the 3d scene camera
            AdjustViewPort();

            // One depth step above the UI camera makes the building draw after the UI.
            PerspectiveCamera.depth = UIOrthoCamera.depth + 1;

            if (item != null)
            {
                GameObject.Destroy(item);
            }
            
            UIUtil.Add3dBuildingToRootInUIPerspective(pType, pLevel, BuildingRoot, (obj) =>
            {
                if (item != null)
                {
                    GameObject.Destroy(item);
                }
                item = obj;

            }, UIScale);
        }


        /// <summary>
        /// Assumes the marker positions span minus aspect to plus aspect horizontally and minus 1
        /// to plus 1 vertically in world units.
        /// </summary>
        public void AdjustViewPort()
        {
            // the viewport is normalized in domain [0 ; 1]
            // so we have to deal with the bounds

            float left      = TopLeft.transform.position.x;
            float bottom    = BottomRight.transform.position.y;
            float right     = BottomRight.transform.position.x;
            float top       = TopLeft.transform.position.y;

            // This is the aspect ratio, for example 1.78 on a 1920 by 1080 screen.
            float width = (float)Screen.width / (float)Screen.height;

            // adjust the X
            left            = (left + width) / (width * 2.0f);
            // left maps to a 0-to-1 value, and right becomes the width: with aspect 2, x from -0.5
            // to 0.5 gives left 0.375 and width 0.25.
            right           = (right + width) / (width * 2.0f) - left;

            // adjust the Y
            bottom          = (bottom + 1.0f) / 2.0f;
            // Same for the vertical axis: bottom becomes a 0-to-1 value and top becomes the
            // height, so y from -1 to 1 gives 0 and 1.
            top             = (top + 1.0f) / 2.0f - bottom;

            PerspectiveCamera.rect = new Rect(left, bottom, right, top);
        }
    }
}
