/*
 * Drives a player-steered tank effect in two phases. During pre-start it takes over ground input:
 * pressing and dragging turns the tank toward the finger. Releasing restores camera and deployment
 * input and reports the release point as the target. After OnStartMagic, the PerformMagic
 * coroutine, which has run since pre-start, moves the tank forward each frame. Movement halts and
 * the attack effect plays while the corner box overlaps a building footprint or leaves the grid.
 * graphic must be set through SetGraphic first, because movement reads graphic.Grid.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using JALVEDOR.ZenriTia.Battle;
using JALVEDOR.ZenriTia.Buildings;

namespace JALVEDOR.ZenriTia.Magic
{
	public class TankAssaultInputEffectItem : BaseMagicEffectItem
	{
		#region Const Fields
		
		/// <summary>
		/// PerformMagic simulates at most 0.1 s per frame, split into steps of at most 0.03 s, so a
		/// long frame cannot move the tank far in one jump.
		/// </summary>
		private const float DELTA_TIME_MAX = 0.1f;
		private const float CURRENT_DELTA_MAX = 0.03f;
		
		#endregion
		
		#region Fields
		
		[SerializeField]
		private GameObject arrowEffect;
		
		/// <summary>
		/// Last press or release point; after release it is the target passed to the pre-start
		/// callback.
		/// </summary>
		private Vector3 groundClickPosition;
		
		private Vector3 lastRecordedPosition;
		
		/// <summary>
		/// Set only on release; OnPreStartMagic polls it each frame before reporting the target.
		/// </summary>
		private bool isReceiveSecondInput;
		
		private bool isStartFollowingDirection;
		private bool isStartMoving;
		private bool isAttacking;
		private bool hasMagicEnded;
		
		[SerializeField]
		private float movingSpeed;
		[SerializeField]
		private Animator animator;
		[SerializeField]
		private ParticleSystem attackEffect;
		
		[SerializeField]
		private Transform[] corners;
		
		/// <summary>
		/// Box in corners[0]'s local space, with local z mapped onto y; built in OnStartMagic and
		/// used by IsPointInsideCollider.
		/// </summary>
		private Rect collisionRect;
		
		/// <summary>
		/// Refilled on every collision check, so it holds the buildings found under the box on the
		/// latest step.
		/// </summary>
		private HashSet<BattleBuildingEntity> buildingCollection;
		
		private TankMagicGraphic graphic;
		
		#endregion
		
		#region Public Methods
		
		public void SetGraphic(TankMagicGraphic pGraphic)
		{
			graphic = pGraphic;
		}
		
		public HashSet<BattleBuildingEntity> GetAffectedBuildingCollection()
		{
			return buildingCollection;
		}
		
		#endregion
		
		#region Required Implementation
		
		/// <summary>
		/// The flags are reset here so a reused instance starts idle. Camera gestures and attack
		/// deployment are suspended until OnGroundPressedCallback sees the press released.
		/// </summary>
		public override IEnumerator OnPreStartMagic (Vector3 pPosition, int pRadius, PreStartCallback pOnPreStartCallback, Vector3 pTargetPosition)
		{
			CachedTransform.position = pPosition;
			
			isStartFollowingDirection = false;
			isReceiveSecondInput = false;
			isStartMoving = false;
			hasMagicEnded = false;

            JALVEDOR.ZenriTia.Battle.BattleUtils.WorldCamera.EnableGestureHandler(false);
			JALVEDOR.ZenriTia.Battle.BattleUtils.Input.SuspendAttackDeployment(true);
            
            JALVEDOR.ZenriTia.Battle.BattleUtils.Input.OnGroundPressed += OnGroundPressedCallback;
            JALVEDOR.ZenriTia.Battle.BattleUtils.Input.OnGroundDragged += OnGroundDraggedEventHandler;
			
			// Started now so the tank already turns toward the drag while aiming; it moves only
			// once OnStartMagic sets isStartMoving.
			JALVEDOR.ZenriTia.Battle.BattleUtils.CoroutineProcessor.StartCoroutine(PerformMagic());
			
			// halt magic until graphic processes all player input
			while(!isReceiveSecondInput)
			{
				yield return null;
			}
			
			pOnPreStartCallback(groundClickPosition);
		}
		
		/// <summary>
		/// A press starts turning toward the finger. A release stops turning, unsubscribes both
		/// input handlers, re-enables deployment and camera gestures, and frees the waiting
		/// pre-start.
		/// </summary>
		private void OnGroundPressedCallback(bool pIsDown, Vector3 pPosition)
		{
			groundClickPosition = pPosition;
			lastRecordedPosition = pPosition;
			
			if (pIsDown)
			{
				isStartFollowingDirection = true;
			}
			else
			{
				isStartFollowingDirection = false;
				
				// cleanup
				JALVEDOR.ZenriTia.Battle.BattleUtils.Input.OnGroundPressed -= OnGroundPressedCallback;
				JALVEDOR.ZenriTia.Battle.BattleUtils.Input.OnGroundDragged -= OnGroundDraggedEventHandler;

				JALVEDOR.ZenriTia.Battle.BattleUtils.Input.SuspendAttackDeployment(false);
				JALVEDOR.ZenriTia.Battle.BattleUtils.WorldCamera.EnableGestureHandler(true);

				isReceiveSecondInput = true;
			}
		}
		
		private void OnGroundDraggedEventHandler(Vector3 pPosition)
		{
			lastRecordedPosition = pPosition;
		}
		
        public override void OnStartMagic(Vector3 pPosition, int pRadius, float pDuration)
		{
			isStartMoving = true;
			isAttacking = false;
			
			animator.SetFloat("Speed", movingSpeed);
			arrowEffect.SetActive(false);
			
			if(ReferenceEquals(buildingCollection, null))
			{
				buildingCollection = new HashSet<BattleBuildingEntity>();
			}
			
			// setup collision box
			collisionRect = new Rect(0f, 0f, (corners[1].position - corners[0].position).magnitude, (corners[2].position - corners[0].position).magnitude);
		}
		
		/// <summary>
		/// hasMagicEnded makes PerformMagic leave its loop on its next frame.
		/// </summary>
		public override void OnEndMagic()
		{
			hasMagicEnded = true;
			isStartMoving = false;
			isAttacking = false;
			animator.SetTrigger ("EndMagic");
		}
		
		private IEnumerator PerformMagic()
		{
			while(!hasMagicEnded)
			{
				// Example: a 0.25 s frame is cut to 0.1. Steps run with 0.03, 0.03, 0.03 and then
				// about 0.01, until timedDelta falls to zero or below.
				float timedDelta = Mathf.Min(JALVEDOR.ZenriTia.Battle.BattleUtils.Time.DeltaTime, DELTA_TIME_MAX);
				while (timedDelta > 0f)
				{
					float currentDelta = Mathf.Min(timedDelta, CURRENT_DELTA_MAX);
					
					if (isStartFollowingDirection)
					{
						Vector3 delta = lastRecordedPosition - CachedTransform.position;
						// The tank faces the vector from itself to the latest drag point,
						// including any height difference.
						CachedTransform.forward = delta;
					}

					if(isStartMoving)
					{
						if(graphic.Grid != null)
						{
							// Attack starts once, on the first colliding step, and movement
							// resumes once the box is clear again.
							if(IsCollisionWithBuilding())
							{
								// attack
								if(isAttacking == false)
								{
									animator.SetFloat("Speed", 0f);
									attackEffect.Play();
									isAttacking = true;
								}
							}
							else
							{
								// move
								if(isAttacking)
								{
									animator.SetFloat("Speed", movingSpeed);
									attackEffect.Stop();
									isAttacking = false;
								}
								// Moves along the tank's own forward axis by movingSpeed units per
								// second of sub-step time.
								CachedTransform.position += CachedTransform.TransformDirection(Vector3.forward) * movingSpeed * currentDelta;
							}
						}
					}
					
					timedDelta -= CURRENT_DELTA_MAX;
				}
				
				yield return null;
			}
		}
		
		/// <summary>
		/// Checks every tile under the box's world-space bounds. A tile outside the grid counts as
		/// a collision: it also stops movement and flags the graphic as ending. Each building on a
		/// non-walkable tile is added once. A building counts as a hit only when its data ID is
		/// below 201 or equals 1000 and a corner of its non-walkable area lies inside the rotated
		/// box. The scan then stops early, so later tiles' buildings are not collected.
		/// </summary>
		private bool IsCollisionWithBuilding()
		{
			Rectangle gridRect = GridUtil.GetRectangle(GetCollisionWorldRect(), graphic.Grid);

			buildingCollection.Clear();
			
			for(int i=gridRect.TopLeft.x; i < gridRect.TopLeft.x + gridRect.Size.x; ++i)
			{
				for(int j=gridRect.TopLeft.y; j < gridRect.TopLeft.y + gridRect.Size.y; ++j)
				{
					Point2D point = new Point2D(i, j);
					
					if(!graphic.Grid.IsInsideGrid(point))
					{
						isStartMoving = false;
						graphic.IsEndingMagic = true;
						return true;
					}
					
					if(!graphic.Grid.IsTileWalkable(point))
					{
						// The scan assumes that any entity on a non-walkable tile is a
						// BattleBuildingEntity.
						BattleBuildingEntity building = (BattleBuildingEntity) graphic.Grid.GetEntityAtPosition(point);
						
						if(building != null && !buildingCollection.Contains(building))
						{
							buildingCollection.Add(building);
							if(building.EntityData.ID < 201 || building.EntityData.ID == 1000)
							{
								Rectangle area = building.NonWalkableArea;
								if(IsPointInsideCollider(building.TopLeftCoords + area.TopLeft) ||
								   IsPointInsideCollider(building.TopLeftCoords + area.TopRight) ||
								   IsPointInsideCollider(building.TopLeftCoords + area.BottomLeft) ||
								   IsPointInsideCollider(building.TopLeftCoords + area.BottomRight))
								{
									return true;
								}
							}
						}
					}
				}
			}
			
			return false;
		}
		
		/// <summary>
		/// Moves the tile's world point into corners[0]'s local space and tests its x and z against
		/// collisionRect. The test matches the real box only if corners[1] and corners[2] lie along
		/// corners[0]'s local x and z axes.
		/// </summary>
		private bool IsPointInsideCollider(Point2D pPoint)
		{
			Vector3 worldPosition = GridUtil.TileCoordToWorldPoint(pPoint, graphic.Grid);
			worldPosition = corners[0].InverseTransformPoint(worldPosition);
			worldPosition.y = worldPosition.z;
			worldPosition.z = 0f;
			bool result = collisionRect.Contains(worldPosition);
			return result;
		}
		
		/// <summary>
		/// Axis-aligned bounds of the corners on the XZ plane. For example, corners spanning x 1 to
		/// 3 and z 2 to 5 give Rect(1, 2, 2, 3).
		/// </summary>
		private Rect GetCollisionWorldRect()
		{
			Vector2 min = new Vector2(float.PositiveInfinity, float.PositiveInfinity);
			Vector2 max = new Vector2(float.NegativeInfinity, float.NegativeInfinity);
			
			foreach(Transform t in corners)
			{
				if(t.position.x < min.x)
				{
					min.x = t.position.x;
				}
				if(t.position.x > max.x)
				{
					max.x = t.position.x;
				}
				if(t.position.z < min.y)
				{
					min.y = t.position.z;
				}
				if(t.position.z > max.y)
				{
					max.y = t.position.z;
				}
			}
			
			return new Rect(min.x, min.y, max.x - min.x, max.y - min.y);
		}
		
		#endregion
	}
}
