namespace JALVEDOR.ZenriTia.UI
{
	using System.Collections.Generic;
	using UnityEngine;

	/// <summary>
	/// Positions HUD elements over world targets; items must re-register every frame to be moved.
	/// </summary>
	public class TargetFollowingUIManagerBase : MonoBehaviour
	{
		[SerializeField]
		protected Transform HUDRoot;

		protected float uiScale;

		[SerializeField]
		protected Camera HUDCamera;

		/// <summary>
		/// Record for items that are spaced relative to base camera.
		/// Everything in this list gets looped in case it is a group of similar iconInfoRecord.
		/// </summary>
		private List<TargetFollowingUI.TargetFollowingUIData> registeredItems = new List<TargetFollowingUI.TargetFollowingUIData>();

		protected virtual void Awake()
		{
			// Inverse of the HUD root's x scale; a root scale of 0.0025 gives a uiScale of 400. A
			// zero scale would divide by zero.
			this.uiScale = 1f / this.HUDRoot.localScale.x;
		}

		/// <summary>
		/// Updates the scale and screen position of a single item
		/// </summary>
		public void UpdateSingleItem(TargetFollowingUI.TargetFollowingUIData pData)
		{
			float distanceModifier = 1f;
			
			if (pData.zoomProperties != null)
			{
				// Scale falls off with camera distance: a pivot of 10 at distance 20 gives 0.5
				// before clamping and BaseScale.
				distanceModifier = pData.zoomProperties.ScalePivot / Vector3.Distance(pData.targetsCamera.transform.position, pData.target.position);
				distanceModifier = Mathf.Clamp(distanceModifier, pData.zoomProperties.ScaleMinClamp, pData.zoomProperties.ScaleMaxClamp);

				distanceModifier *= pData.zoomProperties.BaseScale;

				pData.cachedTransform.localScale = new UnityEngine.Vector3(distanceModifier, distanceModifier, distanceModifier);
			}
			
			Vector3 viewportSpot = pData.targetsCamera.WorldToViewportPoint(pData.target.position + pData.spaceOffsets);
			
			// Viewport 0..1 is recentred to -0.5..0.5 and scaled by HUD size; x 0.75 on an 800
			// wide HUD gives 200. The screen offset shrinks and grows with the zoom scale.
			float uiPositionX = (viewportSpot.x - 0.5f) * pData.hudWidth + (pData.screenOffsets.x * distanceModifier);
			float uiPositionY = (viewportSpot.y - 0.5f) * pData.hudHeight + (pData.screenOffsets.y * distanceModifier);
			
			pData.cachedTransform.localPosition = new Vector3(uiPositionX, uiPositionY, 0f);

			// Clears the flag so the change is not taken as a new move by whatever checks
			// hasChanged.
			pData.cachedTransform.hasChanged = false;
		}

		/// <summary>
		/// Adds a UI element to a member records list. Any UI elements that are added to this list will be visible on their desired target and properly spaced from that target.
		/// </summary>
		/// <param name="pData"></param>
		public void RegisterForGroupUpdate(TargetFollowingUI.TargetFollowingUIData pData)
		{
			this.registeredItems.Add(pData);
		}

		/// <summary>
		/// Called by Unity each cycle. Spaces the position of all registered UI elements in accordance with their target, then clears the list.
		/// </summary>
		protected virtual void LateUpdate()
		{
			// Drops disposed items and those whose target or transform is destroyed, before any of
			// them is touched.
			registeredItems.RemoveAll(x => x.isDisposed || x.target == null || x.cachedTransform == null);

			for (int indexCount = 0; indexCount < this.registeredItems.Count; indexCount++)
			{	
				// Scaling

				float distance = Vector3.Distance(this.registeredItems[indexCount].targetsCamera.transform.position, this.registeredItems[indexCount].target.position);
				float distanceModifier = 1f;
				
				if (registeredItems[indexCount].zoomProperties != null)
				{
					distanceModifier = registeredItems[indexCount].zoomProperties.ScalePivot / distance;
					distanceModifier = Mathf.Clamp(distanceModifier, registeredItems[indexCount].zoomProperties.ScaleMinClamp, registeredItems[indexCount].zoomProperties.ScaleMaxClamp);

					distanceModifier *= registeredItems[indexCount].zoomProperties.BaseScale;

					registeredItems[indexCount].cachedTransform.localScale = new UnityEngine.Vector3(distanceModifier, distanceModifier, distanceModifier);
				}
				
				// Movement
				
				Vector3 viewportSpot = this.registeredItems[indexCount].targetsCamera.WorldToViewportPoint(this.registeredItems[indexCount].target.position + this.registeredItems[indexCount].spaceOffsets);

				float uiPositionX = (viewportSpot.x - 0.5f) * this.registeredItems[indexCount].hudWidth + (this.registeredItems[indexCount].screenOffsets.x * distanceModifier);
				float uiPositionY = (viewportSpot.y - 0.5f) * this.registeredItems[indexCount].hudHeight + (this.registeredItems[indexCount].screenOffsets.y * distanceModifier);
				
				this.registeredItems[indexCount].cachedTransform.localPosition = new Vector3(uiPositionX, uiPositionY, 0f);
				
				// Mark done
				this.registeredItems[indexCount].ResetChanged();
			}

			// The list is emptied each frame, so an item that does not register again before the
			// next LateUpdate stays where it was.
			this.registeredItems.Clear();

		}
		
		protected virtual void OnDestroy() {}
	}
}
