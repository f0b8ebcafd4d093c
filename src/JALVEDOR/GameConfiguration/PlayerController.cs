using UnityEngine;

namespace JALVEDOR.GameConfiguration
{
	/// <summary>
	/// Walks the debug menu's first-person rig: the vertical axis moves it along the way it faces,
	/// the horizontal axis sideways, flat on the ground plane. MouseLook turns it.
	/// </summary>
	public class PlayerController : MonoBehaviour
	{
		public float speed = 10f;

		private void Update()
		{
			Vector3 forward = transform.forward;
			forward.y = 0f;
			Vector3 right = transform.right;
			right.y = 0f;

			Vector3 move = forward.normalized * Input.GetAxis("Vertical") + right.normalized * Input.GetAxis("Horizontal");
			transform.position += move * speed * Time.deltaTime;
		}
	}
}
