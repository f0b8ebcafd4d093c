/*
 * Places a building's scene object on the grid and gathers its optional graphics helpers. Init
 * must run first: it stores the size, grid origin and corner offset that UpdatePosition uses,
 * looks up the ground plane, effect, sound and animation components, starts loading the animation
 * and then raises GraphicsInitialized.
 */
using System;

using UnityEngine;

using JALVEDOR.ZenriTia.SharedData;
using JALVEDOR.ZenriTia.Data;

namespace JALVEDOR.ZenriTia.Buildings
{
	/// <summary>
	/// A class containing the Unity3d specific form of a building entity. The position is updated 
	/// according to the given coordinate.
	/// </summary>
	public class BuildingEntityGraphics : MonoBehaviour
	{
		private Vector3 topLeftOffset;
		private Vector3 worldOrigin;
		
		private Transform cachedTransform;
		
		public event Action<BuildingEntityGraphics> GraphicsInitialized;
		
		public Point2D Size
		{
			get;
			private set;
		}
		
		public Grid Grid
		{
			get;
			private set;
		}
		
		public GroundPlaneGraphic GroundPlane { get; private set; }
		public BuildingEffectsPlayer EffectPlayer { get; private set; }
		public BuildingSoundFXPlayer SoundFXPlayer { get; private set; }
		public BuildingAnimationPlayer AnimationPlayer { get; private set; }
		public bool IsInitialized { get; private set; }
		
		/// <summary>
		/// Unity3d transform accessor.
		/// </summary>
		public Transform CachedTransform
		{
			get
			{
				// The transform is looked up once and reused on later calls.
				if (cachedTransform == null)
				{
					cachedTransform = transform;
				}
				return cachedTransform;
			}
		}
		
		/// <summary>
		/// Updates the unity3d transforms in accordance with the current logical position.
		/// </summary>
		/// <param name="pGridPosition">Current logical position.</param>
		public void UpdatePosition(Point2D pGridPosition)
		{
			Vector3 now = CachedTransform.position;
			// Each grid step is half a world unit on x and z, and y is kept: origin x 10, offset
			// -1 and grid x 4 give 10 - 1 + 2 = 11.
			now.x = worldOrigin.x + topLeftOffset.x + pGridPosition.x * 0.5f;
			now.z = worldOrigin.z + topLeftOffset.z + pGridPosition.y * 0.5f;
			CachedTransform.position = now;
		}

		public void UpdateGroundPlane(bool pIsPicked, bool pIsValidPosition)
		{
			if (GroundPlane != null)
			{
				GroundPlane.HightLightGroundPlane(pIsPicked, pIsValidPosition);
			}
		}
		
		/// <summary>
		/// Init the instance given the specific size.
		/// </summary>
		/// <param name="pSize">Size dimensions.</param>
		public void Init(int pID, Point2D pSize, Grid pGrid)
		{
			Size = pSize;
			
			topLeftOffset = GridUtil.TopLeftOffsetFromCenter(Vector3.zero, Size.x, Size.y, 0.5f, 0.5f);
			worldOrigin = pGrid.WorldOrigin;
			
			Grid = pGrid;
			
			// Each helper is optional and stays null when its component is absent;
			// UpdateGroundPlane checks for that.
			GroundPlane = this.gameObject.GetComponent<GroundPlaneGraphic>();
			if (GroundPlane != null)
			{
				GroundPlane.Init(this);
			}
			
			EffectPlayer = this.gameObject.GetComponent<BuildingEffectsPlayer>();
			SoundFXPlayer = this.gameObject.GetComponent<BuildingSoundFXPlayer>();
			AnimationPlayer = this.gameObject.GetComponent<BuildingAnimationPlayer>();
			if (AnimationPlayer != null)
			{
				AnimationPlayer.LoadAnimationAsync(pID);
			}

			// Handlers of GraphicsInitialized run before IsInitialized is set, so they still read
			// it as false.
			OnGraphicsInit();
			IsInitialized = true;
		}
		
		public static int BuildingIdToAnimationId(int pBuildingId)
		{
			// This is the same offset that BuildingAnimationPlayer applies in LoadAnimationAsync.
			return 65535 + pBuildingId;
		}
		
		private void OnGraphicsInit()
		{
			if (GraphicsInitialized != null)
			{
				GraphicsInitialized(this);
			}
		}

		public void OnDeleteBuilding()
		{
			// Only objects that carry the gold effect react; for others this does nothing.
			DebrisCollectGoldEffectPlayer goldFx = this.gameObject.GetComponent<DebrisCollectGoldEffectPlayer>();
			if (goldFx != null)
			{
				goldFx.OnGoldCollect();
			}
		}
	}
}
