using UnityEngine;

namespace JALVEDOR.ZenriTia.Battle
{
    /// <summary>
    /// A separate part of a unit's model (a weapon, a rider) that follows one anchor of the unit's
    /// SubtargetLocator every frame; on death its renderers take the unit's death material.
    /// </summary>
    [DisallowMultipleComponent]
    public class SubtargetTrackingUnitPart : MonoBehaviour
    {
        [SerializeField]
        private Subtarget subtarget = Subtarget.Body;

        /// <summary>
        /// The part that follows; this object when not set.
        /// </summary>
        [SerializeField]
        private Transform part;

        private Transform anchor;

        private void Start()
        {
            if (part == null)
            {
                part = transform;
            }

            SubtargetLocator locator = GetComponent<SubtargetLocator>();
            if (locator != null)
            {
                locator.GetTransformAsync(subtarget, (Transform pAnchor) => anchor = pAnchor);
            }
        }

        private void LateUpdate()
        {
            if (anchor != null && part != null && anchor != part)
            {
                part.position = anchor.position;
                part.rotation = anchor.rotation;
            }
        }

        /// <summary>
        /// Gives every renderer of the part its own copy of pMaterial, so it can be changed and
        /// destroyed with the unit without touching the shared one.
        /// </summary>
        public void OnDeathReplaceRendererMaterials(Material pMaterial)
        {
            Transform root = part != null ? part : transform;
            foreach (Renderer partRenderer in root.GetComponentsInChildren<Renderer>(true))
            {
                Material[] materials = new Material[Mathf.Max(1, partRenderer.sharedMaterials.Length)];
                for (int i = 0; i < materials.Length; ++i)
                {
                    materials[i] = new Material(pMaterial);
                }
                partRenderer.sharedMaterials = materials;
            }
        }
    }
}
