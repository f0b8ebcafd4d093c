/*
 * Adds building-specific clips to the adaptable player: a looping continuous idle that serves as
 * the default, a reload clip, random extra idles and click clips. Clicks come from a selection
 * provider found on the same object in Start. After a click clip or a random idle clip, the
 * looping idle is queued so the building goes back to it.
 */
using System.Collections.Generic;

using UnityEngine;

using JALVEDOR.Animation;
using JALVEDOR.Util;
using JALVEDOR.Extensions;
using System;

namespace JALVEDOR.ZenriTia.Buildings
{
	/// <summary>
	/// Extension of the Adaptable animation player for buildings.
	/// </summary>
	public class BuildingAnimationPlayer : AdaptableAnimationPlayer
	{
		[SerializeField]
		protected string ReloadAnimationName;

		[SerializeField]
		protected string ContinuousIdleAnimationName;
		
		[SerializeField]
		protected string AttackAnimationName;
		
		[SerializeField]
		protected List<string> RandomIdleAnimationNames = new List<string>();

		[SerializeField]
		protected List<string> ClickAnimationNames = new List<string>();
		
		private IEntitySelectionInputProvider selectionInputProvder;

		public override void LoadAnimationAsync(int pAnimationId)
		{
			// Offsets the id before loading, using the same mapping as
			// BuildingEntityGraphics.BuildingIdToAnimationId: id 3 loads 65538.
			base.LoadAnimationAsync(65535 + pAnimationId);
		}

		protected override void MoveTo(AdaptableAnimationPlayer pNewComponent)
		{
			// Expects the new component to be a BuildingAnimationPlayer; the lists are passed by
			// reference, so both players share them.
			BuildingAnimationPlayer newAnimationPlayer = pNewComponent as BuildingAnimationPlayer;
			newAnimationPlayer.ContinuousIdleAnimationName = ContinuousIdleAnimationName;
			newAnimationPlayer.ReloadAnimationName = ReloadAnimationName;
			newAnimationPlayer.RandomIdleAnimationNames = RandomIdleAnimationNames;
			newAnimationPlayer.AttackAnimationName = AttackAnimationName;
			newAnimationPlayer.ClickAnimationNames = ClickAnimationNames;
		}
		
		void Start()
		{
			this.selectionInputProvder = gameObject.GetComponentWithInterface<IEntitySelectionInputProvider>();
			// The provider is optional; without one, no click animations play.
			if (this.selectionInputProvder != null)
			{
				this.selectionInputProvder.OnEntitySelected += HandleEntitySelected;
			}
		}

		private void HandleEntitySelected (Point2D pObj)
		{
			if (ClickAnimationNames.Count > 0)
			{
				// The int overload excludes the upper bound, so with 3 names the index is 0, 1 or
				// 2.
				int randomIndex = UnityEngine.Random.Range(0, ClickAnimationNames.Count);
				PlayAnimation(ClickAnimationNames[randomIndex], false, AnimationPriorityLayer.PlayerInteraction);				
				QueueAnimation(GetDefaultAnimation());
			}
		}
		
		public string GetAttackAnimationName()
		{
			return AttackAnimationName;
		}
		
		public override AnimationPlaybackInfo GetDefaultAnimation()
		{
			return new AnimationPlaybackInfo() { AnimationName = ContinuousIdleAnimationName, Looping = true };
		}
		
		public void PlayReloadAnimation()
		{
			// Null or empty names skip playback, and unlike the other clips nothing is queued
			// after it.
			if (!string.IsNullOrEmpty(ReloadAnimationName))
			{
				PlayAnimationByName(ReloadAnimationName, false);
			}
		}

		public void PlayRandomExtraIdleAnimation()
		{
			if (RandomIdleAnimationNames.Count > 0)
			{
				PlayAnimationByName(RandomIdleAnimationNames[UnityEngine.Random.Range(0, RandomIdleAnimationNames.Count)], false);
				QueueAnimation(new AnimationPlaybackInfo() { AnimationName = ContinuousIdleAnimationName, Looping = true });
			}
		}

		protected override void OnDestroy()
		{
			if (!ReferenceEquals(this.selectionInputProvder,null))
			{
				this.selectionInputProvder.OnEntitySelected -= HandleEntitySelected;
			}
			base.OnDestroy();
		}
	}
}
