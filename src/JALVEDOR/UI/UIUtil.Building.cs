/*
 * Loads a building model asynchronously through BuildingAssetManager, puts it under a UI root
 * object and hands it to the caller's callback. Both public entry points share PlaceUnder for
 * position, scale and layer; only the render-queue variant also rewrites each material's render
 * queue and can swap shaders by name. If the model or the root is null when loading finishes,
 * nothing is placed and the callback is not called.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using JALVEDOR.ZenriTia.Asset;

namespace JALVEDOR.UI
{
    /// <summary>
    /// UIUtil members that show a building model inside a window.
    /// </summary>
    public static partial class UIUtil
    {
        public static void Add3dBuildingToRootInUI(int pBuildingID, int pLevel, int pRenderQueue, GameObject pRoot, Action<GameObject> pCallback, float pScale)
        {
            // Passing no replacement table keeps every shader and only changes the render queues.
            Add3dBuildingToRootInUI(pBuildingID, pLevel, pRenderQueue, pRoot, pCallback, pScale, null);
        }

        /// <summary>
        /// Loads the building model, puts it under pRoot on pRoot's layer at pScale, draws its materials
        /// at pRenderQueue (above the window's widgets), with the shaders named in pShaderReplacements
        /// swapped, then hands it to pCallback.
        /// </summary>
        public static void Add3dBuildingToRootInUI(int pBuildingID, int pLevel, int pRenderQueue, GameObject pRoot, Action<GameObject> pCallback, float pScale, Dictionary<string, string> pShaderReplacements)
        {
            BuildingAssetManager.Instance.GetBuilding(pBuildingID, pLevel, GameAssetContext.Base, (pBuilding) =>
            {
                // Loading finishes later, so the root may have been destroyed by then; Unity's
                // null check also catches that.
                if (pBuilding == null || pRoot == null)
                {
                    return;
                }
                PlaceUnder(pBuilding, pRoot, pScale);
                foreach (Renderer renderer in pBuilding.GetComponentsInChildren<Renderer>(true))
                {
                    // Reading renderer.materials gives this renderer its own material instances,
                    // so the edits below change only this model and not other users of the same
                    // materials.
                    Material[] materials = renderer.materials;
                    foreach (Material material in materials)
                    {
                        if (material == null)
                        {
                            continue;
                        }
                        string replacement;
                        // The lookup key is the material's current shader name; shaders not in the
                        // table are left unchanged.
                        if (pShaderReplacements != null && material.shader != null && pShaderReplacements.TryGetValue(material.shader.name, out replacement))
                        {
                            material.shader = Shader.Find(replacement);
                        }
                        // Every non-null material gets the queue, whether or not its shader was
                        // swapped.
                        material.renderQueue = pRenderQueue;
                    }
                    renderer.materials = materials;
                }
                if (pCallback != null)
                {
                    pCallback(pBuilding);
                }
            });
        }

        /// <summary>
        /// As Add3dBuildingToRootInUI, for a root seen by its own perspective camera: the model keeps
        /// its materials.
        /// </summary>
        public static void Add3dBuildingToRootInUIPerspective(int pBuildingID, int pLevel, GameObject pRoot, Action<GameObject> pCallback, float pScale)
        {
            BuildingAssetManager.Instance.GetBuilding(pBuildingID, pLevel, GameAssetContext.Base, (pBuilding) =>
            {
                if (pBuilding == null || pRoot == null)
                {
                    return;
                }
                PlaceUnder(pBuilding, pRoot, pScale);
                if (pCallback != null)
                {
                    pCallback(pBuilding);
                }
            });
        }

        private static void PlaceUnder(GameObject pBuilding, GameObject pRoot, float pScale)
        {
            Transform t = pBuilding.transform;
            t.parent = pRoot.transform;
            // Resetting local position and rotation puts the model at the root's origin, facing
            // the way the root faces; a pScale of 0.5 makes it half size relative to the root.
            t.localPosition = Vector3.zero;
            t.localRotation = Quaternion.identity;
            t.localScale = Vector3.one * pScale;
            // Inactive children are included, so parts that are switched on later are also on the
            // layer of the camera that draws the root.
            foreach (Transform child in pBuilding.GetComponentsInChildren<Transform>(true))
            {
                child.gameObject.layer = pRoot.layer;
            }
        }
    }
}
