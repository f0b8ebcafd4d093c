/*
 * Shows a 3D building model under BuildingRoot in the UI and replaces any model shown before. It
 * can swap the listed shaders for grayscale versions. SetCallback fires when the new model arrives
 * through the load callback.
 */
using UnityEngine;
using System.Collections.Generic;
using JALVEDOR.GameContext;
using JALVEDOR.UI;
using JALVEDOR.ZenriTia.Data;

namespace JALVEDOR.ZenriTia.UI
{
    public class BuildingUI3DItem : MonoBehaviour 
    {
        [SerializeField]
        private GameObject  BuildingRoot;

        [SerializeField]
        private float       UIScale;

        [SerializeField]
        private int         renderQueue;

        private GameObject  item;
        
        public System.Action   SetCallback;
        

        public void SetBuilding(int pType, int pLevel, bool isGrayscaled = false)
        {
            if (item != null)
            {
                // The old model is removed at once, so nothing stale shows while the new one
                // loads.
                GameObject.Destroy(item);
            }

            // Maps each source shader name to its replacement; when grayscale is off, an empty map
            // is passed.
            Dictionary<string, string> replacementShaderLookup = new Dictionary<string, string> ();
            if (isGrayscaled)
            {
                replacementShaderLookup.Add("Unlit/Texture", "Custom/CC_Unlit Single Texture Diffuse Grayscale");
                replacementShaderLookup.Add("Custom/CC_Unlit Single Texture Diffuse", "Custom/CC_Unlit Single Texture Diffuse Grayscale");
                replacementShaderLookup.Add("Custom/CC_GroundPlane_Reflection_Lightmap_Transparent", "Custom/CC_GroundPlane_Reflection_Lightmap_Transparent_Greyscale");
            }

            // item is set only in this callback. If two calls overlap, the model that arrives
            // later destroys the earlier one, so only one remains.
            UIUtil.Add3dBuildingToRootInUI(pType, pLevel, renderQueue, BuildingRoot, (obj) =>
            {
                if (item != null)
                {
                    GameObject.Destroy(item);
                }
                item = obj;
                if (SetCallback != null)
                {
                    SetCallback();
                }

            }, UIScale, replacementShaderLookup );
        }
    }
}
