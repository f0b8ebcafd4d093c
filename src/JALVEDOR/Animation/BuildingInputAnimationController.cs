using UnityEngine;
using JALVEDOR.Util;
using JALVEDOR.Extensions;

using System.Collections.Generic;

namespace JALVEDOR.Animation
{
	/// <summary>
	/// In Start, takes the selection provider on its own object and subscribes to its selection event.
	/// OnDestroy unsubscribes only when the provider is set.
	/// </summary>
	public class BuildingInputAnimationController : MonoBehaviourBase
	{
		[SerializeField]
		protected List<string> ClickAnimationNames = new List<string>();

		private IEntitySelectionInputProvider selectionInputProvder;
		protected IEntitySelectionInputProvider provider;

		#region MonoBehaviourBase overrides
		// Use this for initialization
		void Start()
		{
			provider = gameObject.GetComponentWithInterface<IEntitySelectionInputProvider>();
			provider.OnEntitySelected += HandleAction;
		}
		
		private void HandleAction (Point2D obj)
		{
		}
		
		void OnLoad()
		{
		}

		void OnDestroy()
		{
			if(provider != null)
			{
				provider.OnEntitySelected -= HandleAction;
			}
		}
		#endregion
	}
}
