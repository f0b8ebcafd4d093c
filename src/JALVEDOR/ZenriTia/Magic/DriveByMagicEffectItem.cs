using UnityEngine;
using JALVEDOR.ZenriTia.Battle;
using JALVEDOR.Core;

namespace JALVEDOR.ZenriTia.Magic
{
	/// <summary>
	/// Animates a vehicle-based attack. On start the movement animator is frozen, the action
	/// animator gets its StartMagic trigger, the arm is aimed at the cast point and the attack
	/// particles play. On end the destroy particles play and the EndMagic trigger is sent.
	/// </summary>
	public class DriveByMagicEffectItem : BaseMagicEffectItem
	{
		#region Fields
		
		[SerializeField]
		private Animator carMovementAnimator;
		[SerializeField]
		private Animator carActionAnimator;
		[SerializeField]
		private ParticleSystem attackEffect;
		[SerializeField]
		private ParticleSystem destroyEffect;
		[SerializeField]
		private Transform armTransform;
		[SerializeField]
		private Vector3 rotationOffset = Vector3.zero;
		
		#endregion
		
		#region Public Methods
		
		/// <summary>
		/// No preload work is done for this effect.
		/// </summary>
		public override void OnPreload ()
		{
		}
		
        public override void OnStartMagic(Vector3 pPosition, int pRadius, float pDuration)
		{
			carMovementAnimator.speed = 0;
			carActionAnimator.SetTrigger("StartMagic");
			
			armTransform.LookAt(pPosition);
			// Applied after LookAt in local Euler angles, so the offset corrects the aim relative
			// to the looked-at direction.
			armTransform.localEulerAngles += rotationOffset;
			
			attackEffect.Play();
		}
		
		public override void OnEndMagic()
		{
			destroyEffect.Play();
			
			carActionAnimator.SetTrigger("EndMagic");
		}
		
		#endregion
	}
}
