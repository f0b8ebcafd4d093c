/*
 * Drives a set of guns, each with optional horizontal and vertical joints, toward a target, or
 * through slow random idle sweeps when targeting stops. UpdateAim aims every gun and pokes an idle
 * detector. UpdateTurret does nothing until Init has run; after that it runs idle motion only when
 * no UpdateAim call came since its previous call. canFire turns true once any single gun reports
 * aimed.
 */
using UnityEngine;
using JALVEDOR;
using System;
using System.Linq;
using System.Xml.Serialization;
using System.Xml.Schema; 

[DisallowMultipleComponent]
public class MultiTurretAimController : MonoBehaviour, ITurretedAimer 
{
	[Serializable]
	public class TurretAimerData : IGunTip
	{
		public TurretHorizontalJointRotator HorizontalRotationJoint;
		public TurretVerticalJointRotator VerticalRotationJoint;
		public Transform GunTip;
		[NonSerialized]
		public bool isAimed;
		[NonSerialized]
		public bool IsIgnoringTarget;
		[NonSerialized]
		public Vector3 IdleAimPoint;

		public bool IsAimed
		{
			get
			{
				return isAimed;
			}
		}

		public Transform ProjectileLaunchTransform
		{
			get
			{
				return GunTip;
			}
		}

	}

	/// <summary>
	/// Starts poked, so the first IdleCheckUpdate never reports idle.
	/// </summary>
	private class IdleDetector
	{
		bool poked = true;
		public IdleDetector() { }
		
		public bool IsIdle {get; private set;}

		public void Poke()
		{
			IsIdle = false;
			poked = true;
		}

		/// <summary>
		/// Reports idle only if Poke was not called since the previous check, then clears the flag
		/// for the next check.
		/// </summary>
		public void IdleCheckUpdate()
		{
			IsIdle = !poked;
			poked = false;
		}
	}


	[SerializeField]
	private TurretAimerData[] GunTurrets = new TurretAimerData[1];


	[SerializeField]
	private float additionalTargetTrackingAngle = 15f;

	[SerializeField]
	[Range(0f, 1f)]
	private float averageIdleMovementsPerSecond;


	[SerializeField]
	[Range(0.05f, 1f)]
	private float idleRotationSpeedScale = 0.25f;


	private JalvedorRandom random;
	private IdleDetector idleDetector = new IdleDetector();

	private bool isInitialized = false;
	private bool canFire = false;


	public IGunTip[] GetTurrets() { return GunTurrets; }
	
	/// <summary>
	/// Uses the horizontal joint's position and neutral pose, or the vertical joint's if there is
	/// no horizontal one. With neither joint it uses this object's position plus world forward.
	/// </summary>
	private Vector3 GetNeutralAimPoint(TurretAimerData pGun)
	{
		TurretJointRotator horizontalJoint = pGun.HorizontalRotationJoint;
		var jointRotator = horizontalJoint ?? pGun.VerticalRotationJoint;
		var neutralAimOrientation = jointRotator != null ? jointRotator.NeutralAimPose() : Vector3.forward;
		return (jointRotator != null ? jointRotator.transform.position : transform.position) + neutralAimOrientation;
	}

	/// <summary>
	/// Must run before UpdateTurret, which otherwise returns early; IdleUpdate draws from the
	/// random source set here.
	/// </summary>
	public void Init(JalvedorRandom pRandom)
	{
		isInitialized = true;
		random = pRandom;
		foreach (TurretAimerData gun in GunTurrets)
		{
			gun.IdleAimPoint = GetNeutralAimPoint(gun);

		}
	}
	
	
	public bool CanFire()
	{
		return canFire;
	}

	/// <summary>
	/// pTarget is not used. Returns true as soon as any one gun is aimed.
	/// </summary>
	protected bool CheckIfReadyToFireAt(Vector3 pTarget)
	{
		foreach (TurretAimerData gun in GunTurrets)
		{
			if (gun.isAimed)
				return true;
		}
		return false;
	}

	public void UpdateAim(Vector3 pTarget, AimingAlgorithm pAimAlgorithm, ITime pTime)
	{
		idleDetector.Poke();
		if (pAimAlgorithm == null)
			pAimAlgorithm = TurretJointRotator.DirectAimAlgorithm;

		var dt = pTime.DeltaTime;
		foreach (TurretAimerData gun in GunTurrets)
		{
			var target = pTarget;
			gun.IdleAimPoint = GetNeutralAimPoint(gun);
			var aimedHorizontally = true;
			if (gun.HorizontalRotationJoint != null)
			{
				// The direction is measured from this object's position, not the joint's. A gun is
				// skipped and marked not aimed past max deflection plus
				// additionalTargetTrackingAngle. For example, with max 60 and extra 15, a target
				// 80 degrees off neutral is skipped.
				var targetNormal = Vector3.Normalize(pTarget - transform.position);
				var angle = Vector3.Angle(targetNormal, gun.HorizontalRotationJoint.NeutralAimPose());
				if (angle > gun.HorizontalRotationJoint.GetMaxDeflectionAngleDegrees() + additionalTargetTrackingAngle)
				{
					gun.isAimed = false;
					continue;
				}
				// The horizontal joint always aims directly; only the vertical joint uses
				// pAimAlgorithm. A gun counts as aimed when every joint it has is ready, so a gun
				// with no joints counts as aimed.
				gun.HorizontalRotationJoint.UpdateAim(target, dt, 1f, TurretJointRotator.DirectAimAlgorithm);
				aimedHorizontally = aimedHorizontally && gun.HorizontalRotationJoint.IsReadyToFire();
			}
			if (gun.VerticalRotationJoint != null)
			{
				gun.VerticalRotationJoint.UpdateAim(target, dt, 1f, pAimAlgorithm);
				aimedHorizontally = aimedHorizontally && gun.VerticalRotationJoint.IsReadyToFire();
			}
			gun.isAimed = aimedHorizontally;
		}
		canFire = CheckIfReadyToFireAt(pTarget);
	}



	public void UpdateTurret(ITime pTime)
	{
		if (!isInitialized)
			return;
		
		idleDetector.IdleCheckUpdate();
		if (idleDetector.IsIdle)
		{
			IdleUpdate(pTime);
		}
		
	}
	
	private void IdleUpdate(ITime pTime)
	{
		var dt = pTime.DeltaTime;
		// UpdateAim should take around a frames time to work. We're scaling the idle movements incase it takes longer.
		var idleMovementScale = Mathf.Min(dt, 1f);
		foreach (TurretAimerData gun in GunTurrets)
		{
			gun.isAimed = false;
			var horizontalJoint = gun.HorizontalRotationJoint;
			if (horizontalJoint != null && !Mathf.Approximately(0f, averageIdleMovementsPerSecond))
			{
				// Turns the per-second rate into a per-frame chance. With a rate of 0.5 and dt
				// 0.1, the chance is 1 - 0.5^0.1 ≈ 0.067, and ten such frames still give about 0.5
				// odds of at least one move.
				var idleMovementChance = 1f - Mathf.Pow(1f - averageIdleMovementsPerSecond, idleMovementScale);
				if (random.Range(0f, 1f) <= idleMovementChance)
				{
					var deflectionAngle = horizontalJoint.GetMaxDeflectionAngleDegrees();
					// Rotates the neutral pose about world up by a random angle within plus or
					// minus the joint's max deflection.
					var movement = Quaternion.AngleAxis(random.Range(-deflectionAngle, deflectionAngle), Vector3.up);
					gun.IdleAimPoint = horizontalJoint.transform.position + movement * horizontalJoint.NeutralAimPose();	
				}
			}
			// Both joints aim at the same idle point, slowed by idleRotationSpeedScale.
			if (gun.HorizontalRotationJoint != null)
				gun.HorizontalRotationJoint.UpdateAim(gun.IdleAimPoint, dt, idleRotationSpeedScale, TurretJointRotator.DirectAimAlgorithm);
			
			if (gun.VerticalRotationJoint != null)
				gun.VerticalRotationJoint.UpdateAim(gun.IdleAimPoint, dt, idleRotationSpeedScale, TurretJointRotator.DirectAimAlgorithm);
		}
		
	}


}
