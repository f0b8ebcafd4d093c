using UnityEngine;

namespace JALVEDOR.Extensions
{
	/// <summary>
	/// Component lookups by interface on a GameObject.
	/// </summary>
	public static class GameObjectExtensions
	{
		/// <summary>
		/// The first component on pGameObject that implements T, or null (default) when none does.
		/// </summary>
		public static T GetComponentWithInterface<T>(this GameObject pGameObject) where T : class
		{
			foreach (Component component in pGameObject.GetComponents<Component>())
			{
				T match = component as T;
				if (match != null)
				{
					return match;
				}
			}
			return null;
		}
	}
}
