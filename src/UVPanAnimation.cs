/*
 * Scrolls the renderer's main texture by setting its offset each frame to elapsed time multiplied
 * by a per-axis speed.
 */
using UnityEngine;

public class UVPanAnimation : MonoBehaviour 
{
	private float Uoffset;
	private float Voffset;
	
	public float Uspeed = 0.33f;
	public float Vspeed = 0.33f;
	
	private void Update()
	{
		//Check we have a valid renderer
		if(!renderer)
		{
			return;
		}
		
		// An axis with zero speed keeps its last offset rather than resetting to 0.
		if(Uspeed != 0f)
		{
			Uoffset = Time.time * Uspeed;
		}
		
		if(Vspeed != 0f)
		{
			Voffset = Time.time * Vspeed;
		}
		
		this.renderer.material.mainTextureOffset = new Vector2 (Uoffset, Voffset);
	}
}
