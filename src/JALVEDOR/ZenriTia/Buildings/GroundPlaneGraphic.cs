/*
 * Changes the material on a building's ground plane renderer to show its state. It uses green when
 * highlighted at a valid position, red for an invalid position, orange while the area is shown and
 * the default material otherwise. Init finds the renderer if none was assigned in the inspector.
 * Each method does nothing when no renderer is found.
 */
using UnityEngine;

namespace JALVEDOR.ZenriTia.Buildings
{
    [DisallowMultipleComponent()]
    [RequireComponent(typeof(BuildingEntityGraphics))]
    public class GroundPlaneGraphic:MonoBehaviour
    {
        public Material defaultGroundPlaneMaterial;
        public Material selectedGroundPlaneMaterialGreen;
        public Material selectedGroundPlaneMaterialRed;
        public Material selectedGroundPlaneMaterialOrange;

        [SerializeField]
        private MeshRenderer groundPlaneRenderer;

        public MeshRenderer GroundPlaneRenderer
        {
            get
            {
                return groundPlaneRenderer;
            }
            private set
            {
                groundPlaneRenderer = value;
            }
        }
        public void Init(BuildingEntityGraphics pEntityGraphics)
        {
            // When red and orange share a render queue, red is moved one queue later so it draws
            // after orange. This changes the material assets that are referenced here.
            if (selectedGroundPlaneMaterialRed.renderQueue == selectedGroundPlaneMaterialOrange.renderQueue)
            {
                selectedGroundPlaneMaterialRed.renderQueue += 1;
            }

            if (GroundPlaneRenderer == null)
            {
                GroundPlaneRenderer = SearchForGroundPlaneRenderer();
            }
        }

        MeshRenderer SearchForGroundPlaneRenderer()
        {
            // Inactive children are included; the first renderer whose name starts with
            // "GroundPlane" is used, or null if there is none.
            MeshRenderer[] renderers = gameObject.GetComponentsInChildren<MeshRenderer>(true);
            foreach (MeshRenderer r in renderers)
            {
                if (r.name.StartsWith("GroundPlane"))
                {
                    return r;
                }
            }
            return null;
        }

        public void HightLightGroundPlane(bool pIsHightLight, bool pIsValidPosition)
        {
            if (GroundPlaneRenderer==null)
            {
                return;
            }

            // An invalid position shows red whatever the value of pIsHightLight.
            if (pIsValidPosition)
            {
                if (pIsHightLight)
                {
                    GroundPlaneRenderer.material = selectedGroundPlaneMaterialGreen;
                }
                else
                {
                    GroundPlaneRenderer.material = defaultGroundPlaneMaterial;
                }
            }
            else
            {
                GroundPlaneRenderer.material = selectedGroundPlaneMaterialRed;
            }
        }

        public void ShowArea(bool pIsShowArea)
        {
            if (GroundPlaneRenderer != null)
            {
                if (pIsShowArea)
                {
                    GroundPlaneRenderer.material = selectedGroundPlaneMaterialOrange;
                }
                else
                {
                    GroundPlaneRenderer.material = defaultGroundPlaneMaterial;
                }
            }
        }

    }
}
