/*
 * Connects ground touches to battle listeners. The constructor subscribes to the ground collider's
 * press and drag callbacks. Each callback takes the collider's current ground hit position,
 * records it with the battle recorder and then raises OnGroundPressed or OnGroundDragged. Dispose
 * unsubscribes both. The class also forwards deployment suspension to the army manager and exposes
 * the device's acceleration.
 */
using System;
using UnityEngine;
using JALVEDOR.ZenriTia.Replay;
using JALVEDOR.ZenriTia.Buildings;
using JALVEDOR.ZenriTia.InputController;

namespace JALVEDOR.ZenriTia.Battle
{
	public class BattleInput : IBattleInput
	{
		public BattleInput(GroundCollider pGround, PlayerAttackingArmyManager pAttackingArmyManager, AbstractBattleRecorder pRecorder)
		{
			groundCollider = pGround;
			attackingArmyManager = pAttackingArmyManager;
			recorder = pRecorder;
			
			groundCollider.GroundPressedCallback += GroundPressedEventHandler;
			groundCollider.GroundDraggedCallback += GroundDraggedEventHandler;
		}
		public event Action<bool, Vector3> OnGroundPressed;
		public event Action<Vector3> OnGroundDragged;
		public void Dispose()
		{
			groundCollider.GroundPressedCallback -= GroundPressedEventHandler;
			groundCollider.GroundDraggedCallback -= GroundDraggedEventHandler;
		}
		
		private void GroundPressedEventHandler(bool pIsDown)
		{
			// With no listener, the event is neither recorded nor raised.
			if (OnGroundPressed != null)
			{
				Vector3 worldPosition = groundCollider.GetGroundHitPosition();
				// Recording comes before listeners run, so the replay keeps the same order of
				// events.
				recorder.RecordGroundPressed(pIsDown, worldPosition);
				OnGroundPressed(pIsDown, worldPosition);
			}
		}

		private void GroundDraggedEventHandler(Vector2 pDrag)
		{
			if (OnGroundDragged != null)
			{
				// The position comes from the collider's current hit point.
				Vector3 worldPosition = groundCollider.GetGroundHitPosition();
				recorder.RecordGroundDragged(worldPosition);
				OnGroundDragged(worldPosition);
			}
		}
		
		public void SuspendAttackDeployment(bool pSuspend)
		{
			attackingArmyManager.SuspendDeployments(pSuspend);
		}

		public Vector3 Acceleration 
		{ 
			get
			{
				return Input.acceleration;
			}
		}

		private GroundCollider groundCollider;
		private PlayerAttackingArmyManager attackingArmyManager;
		private AbstractBattleRecorder recorder;
	}
}
