/*
 * Plays an inspector-named clip on the object's legacy Animation component whenever the sibling
 * building input reports a select, a pickup or a drop. Start caches both components and subscribes
 * three handlers, and OnDestroy removes the same three.
 */
using UnityEngine;

namespace JALVEDOR.ZenriTia.Buildings
{
	/// <summary>
	/// Both required components are added along with this one, so the GetComponent calls in Start
	/// find them.
	/// </summary>
	[RequireComponent(typeof(BuildingEntityInput))]
	[RequireComponent(typeof(UnityEngine.Animation))]
	public class BuildingAnimationInputBindings : MonoBehaviour
	{
		[SerializeField]
		private string OnSelectAnimation;
		
		[SerializeField]
		private string OnPickupAnimation;
		
		[SerializeField]
		private string OnDropAnimation;
		
		private UnityEngine.Animation animationComponent;
		private BuildingEntityInput inputComponent;
		
		// Use this for initialization
		void Start()
		{
			this.animationComponent = GetComponent<UnityEngine.Animation>();	
			
			inputComponent = GetComponent<BuildingEntityInput>();
			inputComponent.OnEntitySelected += entitySelectedCallback;
			inputComponent.OnEntityPicked += entityPickedCallback;
			inputComponent.OnEntityDropped += entityDroppedCallback;
		}
		
		private void entityDroppedCallback ()
		{
			// Only a null name skips playback; any other string goes to Animation.Play exactly as
			// it was set.
			if (this.OnDropAnimation != null)
			{
				this.animationComponent.Play(OnDropAnimation);
			}
		}
		
		private void entityPickedCallback ()
		{
			if (this.OnPickupAnimation != null)
			{
				this.animationComponent.Play(OnPickupAnimation);
			}
		}
		
		private void entitySelectedCallback (Point2D obj)
		{
			if (this.OnSelectAnimation != null)
			{
				this.animationComponent.Play(OnSelectAnimation);
			}
		}

		void OnDestroy()
		{
			inputComponent.OnEntitySelected -= entitySelectedCallback;
			inputComponent.OnEntityPicked -= entityPickedCallback;
			inputComponent.OnEntityDropped -= entityDroppedCallback;
		}
	}
}
