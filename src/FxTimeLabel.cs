/*
 * Draws the legacy animation progress, rounded to two decimals, beside a point two units below
 * this object. It draws only while that point is in front of the main camera and inside the
 * screen.
 */
using UnityEngine;

public class FxTimeLabel : MonoBehaviour {
	private Animation anim;
	void OnGUI() 
	{
		if (anim != null)
		{
			// Check if the object is onscreen
			Vector3 magicVector = Camera.main.WorldToScreenPoint(transform.position - Vector3.up * 2.0f);
			if (magicVector.z > 0.0f && magicVector.x > 0.0f && magicVector.y > 0.0f
			    && magicVector.x < Screen.width && magicVector.y < Screen.height)
			{
				float t = 0;
				foreach (AnimationState state in anim)
				{
					// The last enabled state with weight over 0.5 wins, e.g. time 1.5 of a
					// 3-second clip shows ":0.5".
					if (state.enabled && state.weight > 0.5f)
					{
						t = state.time / state.length;
					}
				}
				Vector3 release = Camera.main.WorldToScreenPoint(transform.position - Vector3.up * 2.0f);
				GUI.Label(new Rect(release.x + 50.0f, release.y, 60.0f, 20.0f), ":" + Mathf.Round(t * 100) / 100);
			}
		}
	}
	// Use this for initialization
	void Start () 
	{
		anim = GetComponent<Animation>();
	}
}
