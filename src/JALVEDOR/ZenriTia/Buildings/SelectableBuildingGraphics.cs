/*
 * Gives a building its selected look. Init collects renderers, taking the custom set if it is
 * non-empty and otherwise all child mesh renderers. For each eligible renderer it keeps the
 * default material and makes a highlight copy with an opaque or transparent selection shader.
 * UpdateSelection swaps these materials on every call and, when the selected state changes, starts
 * a scale pop on a shared coroutine runner. Init must run first, because it fills the renderer
 * array and both material dictionaries.
 */
using JALVEDOR.Animation;
using JALVEDOR.Util;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace JALVEDOR.ZenriTia.Buildings
{
	/// <summary>
	/// Selectable building graphics.
	/// </summary>
	public class SelectableBuildingGraphics : MonoBehaviour
	{
		#region Properties
        /// <summary>
        /// Gets or sets the cached transform.
        /// </summary>
        /// <value>
        /// The cached transform.
        /// </value>
		public Transform CachedTransform
		{
			get
			{
				// ReferenceEquals skips Unity's overloaded null check, so the transform is fetched
				// once and then kept.
				if (object.ReferenceEquals(cachedTransform, null))
				{
					cachedTransform = transform;
				}
				return cachedTransform; 
			}
		}

        /// <summary>
        /// Gets the size of the building.
        /// </summary>
        /// <value>
        /// The size.
        /// </value>
		public Point2D Size
		{
			get;
			private set;
        }
        #endregion

        #region Private Vars
        /// <summary>
        /// Only renderers that pass ShouldSwapSelectionShader get entries here.
        /// </summary>
        private Dictionary<MeshRenderer, Material> defaultMaterials = new Dictionary<MeshRenderer, Material>();
		private Dictionary<MeshRenderer, Material> highlightMaterials = new Dictionary<MeshRenderer, Material>();
		
		private Transform cachedTransform;
		
		private bool isSelected;
		private Transform groundPlaneTransform;
		
		private MeshRenderer[] buildingRenderers;

        [SerializeField]
        private List<MeshRenderer> CustomHighlightableSet;

		/// <summary>
		/// Both shaders are static, looked up once with Shader.Find and shared by all instances.
		/// </summary>
		private static Shader opaqueSelectionShader = null;
		private static Shader transparentSelectionShader;
		#endregion Private Vars
		
		#region Public Methods
		public virtual void Init(Point2D pSize) 
		{
			Size = pSize;
			isSelected = false;

            if(CustomHighlightableSet.Count > 0)
            {
                buildingRenderers = CustomHighlightableSet.ToArray();
            }
            else
            {
                buildingRenderers = gameObject.GetComponentsInChildren<MeshRenderer>(true);
            }
			if (opaqueSelectionShader == null)
			{
				opaqueSelectionShader = Shader.Find("Custom/CC_Opaque_Selected");
				if (opaqueSelectionShader == null)
				{
				}
			}
			if (transparentSelectionShader == null)
			{
				transparentSelectionShader = Shader.Find("Custom/CC_Transparent_Selected");
				if (transparentSelectionShader == null)
				{
				}
			}
			foreach (var renderer in buildingRenderers)
			{
				if (ShouldSwapSelectionShader(renderer))
				{
					defaultMaterials[renderer] = renderer.sharedMaterial;
					// The highlight is a new copy of the material, and its shader is replaced only
					// when it differs from the selection shader.
					Material highlightMaterial = new Material(renderer.sharedMaterial);
					Shader selectionShader = ChooseAppropriateSelectionShader(renderer.sharedMaterial);
					if (renderer.sharedMaterial.shader != selectionShader)
					{
						highlightMaterial.shader = selectionShader;
					}
					highlightMaterials[renderer] = highlightMaterial;
				}
			}

			// Only direct children are searched, and the first whose name starts with
			// "GroundPlane" is kept.
			foreach (Transform t in CachedTransform)
			{
				if (t.name.StartsWith("GroundPlane"))
				{
					groundPlaneTransform = t;
					break;
				}
			}
			isPlaying = false;
		}

        bool ShouldSwapSelectionShader(MeshRenderer pRenderer)
        {
            // Range indicators, ground planes, renderers without a material or shader, and shaders
            // whose name contains "additive" in any case are left unchanged.
            return
                    !pRenderer.gameObject.name.StartsWith("RangeIndicator") &&
                    !pRenderer.gameObject.name.StartsWith("GroundPlane") &&
                    pRenderer.sharedMaterial != null &&
                    pRenderer.sharedMaterial.shader != null &&
                    !pRenderer.sharedMaterial.shader.name.ToLower().Contains("additive");
        }


		Shader ChooseAppropriateSelectionShader(Material pMaterial)
		{
			// A render queue of 3000 or above is Unity's transparent range and gets the
			// transparent shader. Example: a material at queue 2000 gets the opaque shader.
			if (pMaterial.renderQueue >= 3000)
			{
				return transparentSelectionShader;
			}
			return opaqueSelectionShader;
		}

		public virtual void UpdateSelection(bool pIsSelected, bool pIsValidPosition)
		{
            // Materials are set on every call; only the animation depends on a change of state.
            HightLightGridBorders(pIsSelected, pIsValidPosition);

			if (isSelected == pIsSelected)
			{
				//no change in building's state. don't animate selection
				return;
			}

            if (pIsSelected)
            {
				MonoBehaviourUtility.Instance.StartCoroutine(StartSelectionAnimation());
            }
            else
            {
				MonoBehaviourUtility.Instance.StartCoroutine(StartDeselectionAnimation());
            }
			isSelected = pIsSelected;
		}

        public void HightLightGridBorders(bool pIsSelected, bool pIsValidPosition)
        {
			foreach (var renderer in buildingRenderers)
			{
				// This uses the same test as Init, which decided which renderers got dictionary
				// entries. Inactive renderers are skipped.
				if (ShouldSwapSelectionShader(renderer) && renderer.gameObject.activeSelf)
				{
					renderer.sharedMaterial = pIsSelected ? highlightMaterials[renderer] : defaultMaterials[renderer];
				}
			}
        }

        private bool isPlaying = false;
        public virtual IEnumerator StartSelectionAnimation()
        {
            // isPlaying stops a second pop from overlapping one already running.
            if (isPlaying)
            {
                yield break;
            }
            isPlaying = true;

            if (CachedTransform == null)
            {
                yield break;
            }

            if (groundPlaneTransform != null)
            {
                // The ground plane is moved to the parent so it does not scale with the building
                // during the pop.
                groundPlaneTransform.parent = CachedTransform.parent;
            }

            // The building scales to 1.3 over 0.15 s and then back to 1 over another 0.15 s.
            TweenScale.Begin(CachedTransform.gameObject, 0.15f, new Vector3(1.3f, 1.3f, 1.3f));

            yield return new WaitForSeconds(0.15f);

            if (CachedTransform != null)
            {
                TweenScale.Begin(CachedTransform.gameObject, 0.15f, new Vector3(1.0f, 1.0f, 1.0f));
                yield return new WaitForSeconds(0.15f);
            }

            if (groundPlaneTransform != null)
            {
                if (CachedTransform != null)
                {
                    // Once the pop ends, the ground plane is reattached and re-centred under the
                    // building.
                    groundPlaneTransform.parent = CachedTransform;
                    groundPlaneTransform.localPosition = Vector3.zero;
                }
                else
                {
                    Destroy(groundPlaneTransform);
                }
            }

            isPlaying = false;
        }

        public virtual IEnumerator StartDeselectionAnimation()
        {
            yield break;
        }

        void OnDestroy()
        {
            if (groundPlaneTransform != null)
            {
                // The ground plane may sit outside the building during a pop, so it is destroyed
                // separately here.
                Destroy(groundPlaneTransform.gameObject);
            }
        }
		#endregion
	}
}
