/*
 * Replaces a building's ground plane material with the material for the current season. Each
 * instance waits until the building graphics are initialized. If the season is already known it
 * applies the material at once; otherwise it adds itself to a static callback that runs when the
 * server time update notification arrives. The notification listener is registered at most once,
 * by the first instance, and only if the season is unknown at that moment.
 */
using JALVEDOR.NC;
using System;
using UnityEngine;

namespace JALVEDOR.ZenriTia.Buildings
{
	using Helpers = JALVEDOR.Helpers;
	using Season = JALVEDOR.Helpers.AnnualSeason;
	[RequireComponent(typeof(BuildingEntityGraphics))]
	[RequireComponent(typeof(GroundPlaneGraphic))]
	public class SeasonalGroundPlaneGraphic : MonoBehaviour
	{
		#region Inspector Vars
		[SerializeField]
		private SeasonalMaterialDefinition definition;
		#endregion

		#region Member Vars
		/// <summary>
		/// These statics are shared by all instances; isInitialized is never reset.
		/// </summary>
		private static bool isInitialized;
		private static Action SeasonUpdatedCallback = null;
		#endregion

		#region Public Properties
		public SeasonalMaterialDefinition Definition
		{
			get
			{
				return definition;
			}
		}
		#endregion

		#region Internal Methods
		private static void Initialize()
		{
			if (!isInitialized)
			{
				// Make sure we know what the current season is
				if(!Helpers.IsSeasonKnown())
				{
					NotificationCenter.Instance.AddSingleListener("JALVEDOR.NC.ZenriTia.ServerTimeNotification.SERVER_TIME_UPDATED", ServerTimeUpdatedEventHandler);
				}
				
				isInitialized = true;
			}
		}

		private static void ServerTimeUpdatedEventHandler()
		{
			if (SeasonUpdatedCallback != null)
			{
				SeasonUpdatedCallback();
			}
			// The callback is cleared after it runs, so each queued instance is updated once.
			SeasonUpdatedCallback = null;
		}
		#endregion

		#region Event Handlers
		private void Awake()
		{
			Initialize();

			BuildingEntityGraphics buildingGrafics = GetComponent<BuildingEntityGraphics>();
			if (buildingGrafics.IsInitialized)
			{
				GraphicsInitializedEventHandler(buildingGrafics);
			}
			else
			{
				buildingGrafics.GraphicsInitialized += GraphicsInitializedEventHandler;
			}
		}

		private void OnDestroy()
		{
			// Removes this instance's handler so a destroyed building is not updated later.
			SeasonUpdatedCallback -= UpdateSeasonaGroundPlane;
		}

		private void GraphicsInitializedEventHandler(BuildingEntityGraphics pGraphics)
		{
			// Switch to season specific ground plane materials if we know what the current season is
			if (Helpers.IsSeasonKnown())
			{
				UpdateSeasonaGroundPlane();
			}
			else
			{
				SeasonUpdatedCallback += UpdateSeasonaGroundPlane;
			}
		}

		private void UpdateSeasonaGroundPlane()
		{
			Season currentSeason = Helpers.GetCurrentSeason();
			SeasonalMaterialDefinition.MaterialDefinition newMaterialDefinition = definition.GetDefinition(currentSeason);
			
			// When there is no material for the season, the ground plane keeps its current
			// material.
			if (newMaterialDefinition != null)
			{
				BuildingEntityGraphics buildingGraphics = GetComponent<BuildingEntityGraphics>();
				GroundPlaneGraphic groundPlaneGraphic = buildingGraphics.GroundPlane;
				
				groundPlaneGraphic.GroundPlaneRenderer.material = newMaterialDefinition.Material;
				// The default is replaced too, so GroundPlaneGraphic goes back to the seasonal
				// material after a highlight or area display ends.
				groundPlaneGraphic.defaultGroundPlaneMaterial = newMaterialDefinition.Material;
			}
		}
		#endregion
	}
}
