/*
 * Shows move arrows around the selected building or wall row, and range indicators for defensive
 * and trap buildings. Init subscribes to the editable manager's select and deselect events and
 * creates the arrows and both indicators. While something is selected, a LateUpdate handler
 * repositions them each frame so they follow the entity as it moves. Ghost buildings take the same
 * path through SelectGhostBuilding and CancelGhostBuilding, and Dispose removes the subscriptions.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using JALVEDOR.UI;

using JALVEDOR.Util;

using JALVEDOR.ZenriTia.Data;

namespace JALVEDOR.ZenriTia.Buildings
{
	public class BuildingSelectManager
	{
		private const string moveBuildingLeftPrefabPath = "Prefabs/Widgets/SelectionMoveArrow/SelectionMoveArrow";
		
		private const float ARROW_OFFSET = 0.5f;

		/// <summary>
		/// Lifts the indicators 0.04 above the building's position on y.
		/// </summary>
		private static readonly Vector3 RANGE_INDICATOR_OFFSET = new Vector3(0, 0.04f, 0);

		private EditableBuildingManager buildingManager;
		
		private IGridEntity selectedEntity;
		private List<GameObject> arrowGroup;
		
		private GameObject rangeIndicatorInstance;
		private GameObject rangeIndicatorInstance2;
		/// <summary>
		/// Initializes a new instance of the <see cref="JALVEDOR.ZenriTia.Buildings.BuildingSelectManager"/> class.
		/// </summary>
		/// <param name="pBuildingManager">Manager to register for building selection events.</param>
		public BuildingSelectManager(EditableBuildingManager pBuildingManager)
		{
			buildingManager = pBuildingManager;
			selectedEntity = null;
		}
		
		/// <summary>
		/// Call after construction. Instantiates prefabs and holds object references for visibility toggling.
		/// </summary>
		public void Init()
		{
			buildingManager.BuildingSelectedEvent += OnBuildingSelected;
			buildingManager.BuildingDeselectedEvent += OnBuildingDeselected;
			
			GameObject arrow_prefab = (GameObject)Resources.Load(moveBuildingLeftPrefabPath);
			arrowGroup = new List<GameObject>();
			
			// Creates one arrow per Direction value before NONE, each turned 90 degrees further
			// around y than the last and hidden until selection.
			for (int i = 0; i < (int)Direction.NONE; i++)
			{
				arrowGroup.Add((GameObject) GameObject.Instantiate(arrow_prefab));
				arrowGroup[i].transform.parent = buildingManager.ParentObject.transform;
				arrowGroup[i].transform.localEulerAngles = new Vector3(0, 90 * i, 0);
				
				arrowGroup[i].transform.localPosition = Vector3.zero;
				arrowGroup[i].transform.localScale = Vector3.one;
				
				arrowGroup[i].SetActive(false);
			}
			
			InitRangeIndicators();
		}

		private void InitRangeIndicators()
		{
			var givPrefab = (GameObject)Resources.Load("Prefabs/Widgets/SelectionMoveArrow/RangeIndicator");
			rangeIndicatorInstance = (GameObject)GameObject.Instantiate(givPrefab);

			var trapPrefab = (GameObject)Resources.Load("Prefabs/Widgets/SelectionMoveArrow/DamageRadiusIndicator");
			rangeIndicatorInstance2 = (GameObject)GameObject.Instantiate(trapPrefab);
			
			// Newly made indicators start hidden under the manager's parent object.
			HideRangeIndicators();
		}
		
		/// <summary>
		/// Move to handle ghost entities (sumobot)
		/// </summary>
		/// <param name="ghostEntity">Ghost entity.</param>
		public void SelectGhostBuilding(BuildingGhostEntity ghostEntity)
		{
			// The ghost is tracked like a selection; CancelGhostBuilding removes its LateUpdate
			// subscription.
			selectedEntity = ghostEntity as IGridEntity;
			MonoBehaviourUtility.Instance.OnLateUpdateEvent += OnGridEntityMoved;
			
			UpdateArrowPosition();
			
			foreach (GameObject g in arrowGroup)
			{
				g.SetActive(true);
			}
			
			ShowRangeIndicators(ghostEntity);
		}
		
		public void CancelGhostBuilding(BuildingGhostEntity ghostEntity)
		{
			selectedEntity = null;
			MonoBehaviourUtility.Instance.OnLateUpdateEvent -= OnGridEntityMoved;
			
			foreach(GameObject g in arrowGroup)
			{
				g.SetActive(false);
			}
			
			HideRangeIndicators();
		}

		private void HideRangeIndicators()
		{
			// With no parent object, nothing is reparented or hidden.
			if (buildingManager.ParentObject != null)
			{
				if (rangeIndicatorInstance != null)
				{
					rangeIndicatorInstance.transform.parent = buildingManager.ParentObject.transform;
					rangeIndicatorInstance.SetActive(false);
				}
				if (rangeIndicatorInstance2 != null)
				{
					rangeIndicatorInstance2.transform.parent = buildingManager.ParentObject.transform;
					rangeIndicatorInstance2.SetActive(false);
				}
			}
		}

		private void OnBuildingSelected(object pSender, BuildingSelectionEventArgs pEventArgs)
		{
			// Player buildings whose input says they cannot move get no arrows; other entity types
			// count as movable.
			if (!IsEntityMovable(pEventArgs.Entity))
			{
				return;
			}
			
			BuildingEntity buildingEntity = pEventArgs.Entity as BuildingEntity;
			if (buildingEntity != null)
			{
				// Only building and wall row entities are tracked and followed on each LateUpdate.
				selectedEntity = buildingEntity as IGridEntity;
				MonoBehaviourUtility.Instance.OnLateUpdateEvent += OnGridEntityMoved;
			}
			else
			{
				WallRowEntity wallEntity = pEventArgs.Entity as WallRowEntity;
				if (wallEntity != null)
				{
					selectedEntity = wallEntity as IGridEntity;
					MonoBehaviourUtility.Instance.OnLateUpdateEvent += OnGridEntityMoved;
				}
			}
			UpdateArrowPosition();
			
			foreach (GameObject g in arrowGroup)
			{
				g.SetActive(true);
			}

			// For a wall row, buildingEntity is null, so no range indicator appears.
			ShowRangeIndicators(buildingEntity);
		}
		
		private void OnBuildingDeselected(object pSender, BuildingSelectionEventArgs pEventArgs)
		{
			if (!IsEntityMovable(pEventArgs.Entity))
			{
				return;
			}
			
			foreach (GameObject g in arrowGroup)
			{
				g.transform.localPosition = Vector3.zero;
				g.SetActive(false);
			}

			// Removing the handler stops the per-frame updates; like the select, the deselect is
			// ignored for unmovable entities.
			MonoBehaviourUtility.Instance.OnLateUpdateEvent -= OnGridEntityMoved;
			this.selectedEntity = null;
		
			HideRangeIndicators();
		}
		
		private void OnGridEntityMoved()
		{
			// Runs on each LateUpdate while something is selected; the range is recomputed every
			// frame, so a change of level or garrison shows while selected.
			UpdateArrowPosition();
			UpdateRangeIndicatorPosition();
			if (selectedEntity is BuildingEntity)
			{
				ShowRangeIndicators(selectedEntity as BuildingEntity);
			}
		}
		
		private void UpdateRangeIndicatorPosition()
		{
			if (selectedEntity != null)
			{
				// The position follows only while the main indicator is shown, and the trap
				// indicator is moved to the same point.
				if (rangeIndicatorInstance.activeSelf)
				{
					BuildingEntity buildingEntity = selectedEntity as BuildingEntity;
					if (buildingEntity != null)
					{
						rangeIndicatorInstance.transform.position = RANGE_INDICATOR_OFFSET + buildingEntity.SceneObject.transform.position;
						rangeIndicatorInstance2.transform.position = rangeIndicatorInstance.transform.position;
					}
				}
			}
		}

		private void UpdateArrowPosition()
		{
			if (selectedEntity != null)
			{
				// The center is the world point of the top-left tile plus half the entity's world
				// size.
				Vector3 newPosition = GridUtil.TileCoordToWorldPoint(selectedEntity.TopLeftCoords, buildingManager.Grid);

				Vector3 worldBoundingBox = GridUtil.TileSizeToWorldSize(selectedEntity.Size, buildingManager.Grid);
				worldBoundingBox *= 0.5f;
				newPosition += worldBoundingBox;
				
				// Arrows sit half the size plus one tile from the center: a 3 by 3 world size with
				// 1 by 1 tiles puts them 2.5 from the center. The tile size y is applied on world
				// z.
				worldBoundingBox += new Vector3(buildingManager.Grid.TileSize.x, 0, buildingManager.Grid.TileSize.y);
				
				for (int i = 0; i < (int)Direction.NONE; i++)
				{
					switch ((Direction) i)
					{
					// UP and DOWN move along z, LEFT and RIGHT along x; UP points toward smaller
					// z.
					case Direction.UP:
						arrowGroup[i].transform.localPosition = new Vector3(newPosition.x,
						                                                    newPosition.y,
						                                                    newPosition.z - worldBoundingBox.z);
						break;
					case Direction.LEFT:
						arrowGroup[i].transform.localPosition = new Vector3(newPosition.x - worldBoundingBox.x,
						                                                    newPosition.y,
						                                                    newPosition.z);
						break;
					case Direction.DOWN:
						arrowGroup[i].transform.localPosition = new Vector3(newPosition.x,
						                                                    newPosition.y,
						                                                    newPosition.z + worldBoundingBox.z);
						break;
					case Direction.RIGHT:
						arrowGroup[i].transform.localPosition = new Vector3(newPosition.x + worldBoundingBox.x,
						                                                    newPosition.y,
						                                                    newPosition.z);
						break;
					}			
				}
			}
		}

		private void ShowRangeIndicators(BuildingEntity pBuildingEntity)
		{
			// Negative levels and null entities show nothing.
			if (pBuildingEntity != null && pBuildingEntity.Level >= 0)
			{
				var levelData = GameData.Instance.BuildingData.GetBuildingLevelData(pBuildingEntity.EntityData.ID, pBuildingEntity.Level);
				 
				DefendableBuildingLevelData defendableLevelData = levelData as DefendableBuildingLevelData;
				TrapBuildingLevelData trapBuildingLevelData = levelData as TrapBuildingLevelData;

				float defensiveRange = -1;
				float trapRange = -1;
				// Casting to int truncates, so a range below 1 counts as none.
				if (defendableLevelData != null && (int)defendableLevelData.Defense.Range > 0)
				{
					defensiveRange = (int)defendableLevelData.Defense.Range;

					PlayerGarrisonableTowerEntity garrisonableTower = pBuildingEntity as PlayerGarrisonableTowerEntity;

					if (garrisonableTower != null)
					{
						BuildingBindHeroLevelData bindHeroQualityAbilityEffect;
						// A garrisonable tower adds the extra attack range tied to its
						// green-quality garrison effect level, when that effect exists.
						bindHeroQualityAbilityEffect = GameData.Instance.BuildingBindHeroData.GetTowerBindHeroEffectByLevel(pBuildingEntity.EntityData.ID, 0, garrisonableTower.GetGarrisonEffectLevel(HeroQuality.Green));
						if (bindHeroQualityAbilityEffect != null)
						{
							int rangeIncrease = bindHeroQualityAbilityEffect.GetIntAttribute(BuildingBindHeroLevelData.IntAttribute.ExtraAttackRange);
							defensiveRange += rangeIncrease;
						}

					}
				}
				else if (trapBuildingLevelData != null)
				{
					// Traps show the AoE radius on the main indicator and the trigger range on the
					// second one.
					trapRange = trapBuildingLevelData.TriggerRange;
					defensiveRange = trapBuildingLevelData.AoeDamageRadius;
				}
				
				// Both ranges start at -1, so a building with neither data type shows nothing;
				// this method only turns indicators on, and HideRangeIndicators turns them off.
				if (defensiveRange >= 0)
				{
					// Recreates both indicators when the main one is gone.
					if (rangeIndicatorInstance == null)
					{
						InitRangeIndicators();
					}
					
					rangeIndicatorInstance.transform.position = RANGE_INDICATOR_OFFSET + pBuildingEntity.SceneObject.transform.position;
					// The range goes into local x and y, while local z stays 1.
					rangeIndicatorInstance.transform.localScale = new Vector3(defensiveRange, defensiveRange, 1);

					rangeIndicatorInstance.SetActive(true);
				}
				
				if (trapRange >= 0)
				{
					rangeIndicatorInstance2.transform.position = RANGE_INDICATOR_OFFSET + pBuildingEntity.SceneObject.transform.position;
					rangeIndicatorInstance2.transform.localScale = new Vector3(trapRange, trapRange, 1);
					
					rangeIndicatorInstance2.SetActive(true);
				}
				
			}
		}
		/// <summary>
		/// Computes the same center as UpdateArrowPosition and needs a selected entity.
		/// </summary>
		private Vector3 GetSelectedEntityCenterPosition() 
		{
			Vector3 position = GridUtil.TileCoordToWorldPoint(selectedEntity.TopLeftCoords, buildingManager.Grid);
			Vector3 worldBoundingBox = GridUtil.TileSizeToWorldSize(selectedEntity.Size, buildingManager.Grid);
			worldBoundingBox *= 0.5f;
			position += worldBoundingBox;
			return position;
		}

		private bool IsEntityMovable(ISelectableBuildingEntity entity)
		{
			// Anything that is not a player building entity, null included, is treated as movable.
			PlayerBuildingEntity playerEntity = entity as PlayerBuildingEntity;
			if (playerEntity != null &&
			    !playerEntity.EntityInput.IsMovable)
			{
				return false;
			}
			return true;
		}
		
		public void Clear()
		{
			selectedEntity = null;
			
			// Hides the arrows and drops the selection; the null check skips arrows that are gone.
			for (int i = 0; i < arrowGroup.Count; i++)
			{
				if (arrowGroup[i] != null)
				{
					arrowGroup[i].gameObject.SetActive(false);
				}
			}
		}
		
		public void Dispose()
		{
			// In C#, removing a handler that was never added does nothing, so this works whether
			// or not something is selected.
			buildingManager.BuildingSelectedEvent -= OnBuildingSelected;
			buildingManager.BuildingDeselectedEvent -= OnBuildingDeselected;
			MonoBehaviourUtility.Instance.OnLateUpdateEvent -= OnGridEntityMoved;
			selectedEntity = null;
			
			arrowGroup.Clear();
			arrowGroup = null;
		}
	}
}
