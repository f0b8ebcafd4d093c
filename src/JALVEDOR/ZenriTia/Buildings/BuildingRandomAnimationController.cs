/*
 * From time to time plays one of the building's random extra idle clips, waiting a random span
 * between the minimum and maximum interval between plays.
 */
using UnityEngine;

namespace JALVEDOR.ZenriTia.Buildings
{
	[RequireComponent(typeof(BuildingAnimationPlayer))]
	[DisallowMultipleComponent]
	public class BuildingRandomAnimationController : MonoBehaviourBase
	{
		public float RandomAnimationMinimumInterval = 5.0f;
		public float RandomAnimationMaximumInterval = 20.0f;
		
		private float NextRandomAnimationTime;
		private BuildingAnimationPlayer animationPlayer;
		
		// Use this for initialization
		void Start()
		{
			animationPlayer = GetComponent<BuildingAnimationPlayer>();
			DetermineNextRandomAnimationTime();
		}
		
		// Update is called once per frame
		void Update()
		{
			if (Time.GetTimeAtStartOfCurrentFrame() > NextRandomAnimationTime)
			{
				// The next play is scheduled first: at time 100 with bounds 5 and 20, it comes
				// between 105 and 120.
				DetermineNextRandomAnimationTime();
				
				animationPlayer.PlayRandomExtraIdleAnimation();
			}
		}
		
		private void DetermineNextRandomAnimationTime()
		{
			NextRandomAnimationTime = Time.GetTimeAtStartOfCurrentFrame() + UnityEngine.Random.Range(RandomAnimationMinimumInterval, RandomAnimationMaximumInterval);
		}
	}
}
