/*
 * When the application quits, every game context is popped at once through GameContextManager.
 */
using JALVEDOR.GameContext;
using UnityEngine;

namespace JALVEDOR.ZenriTia
{
	public class ShutDown : MonoBehaviour 
	{
		void OnApplicationQuit ()
		{
			GameContextManager.Instance.ForcePopAll();
		}
	}
}
