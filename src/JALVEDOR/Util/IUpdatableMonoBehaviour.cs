/*
 * Interface for objects that expose an UpdateMonoBehaviour call.
 */
using UnityEngine;

namespace JALVEDOR.Util
{
	public interface IUpdatableMonoBehaviour
	{
		void UpdateMonoBehaviour();
	}
}
