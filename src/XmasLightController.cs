/*
 * Alternates two groups of lights every second by swapping their materials: group 1 on and group 2
 * off, then the reverse. The loop starts on enable and stops on disable.
 */
using UnityEngine;

public class XmasLightController : MonoBehaviour
{
	[SerializeField]
	private GameObject[] xmasLight_1;
	[SerializeField]
	private GameObject[] xmasLight_2;
	
	[SerializeField]
	private Material light_on;
	[SerializeField]
	private Material light_off;
	void OnEnable()
	{
		StartCoroutine(Light1Up());
	}
	
	void OnDisable()
	{
		StopAllCoroutines();
	}
	
	System.Collections.IEnumerator Light1Up()
	{
		while(NGUITools.GetActive(this))
		{
			for(int i=0; i<xmasLight_1.Length;i++)
			{
				// Assigning sharedMaterial points each renderer at the given material without
				// making a copy for each renderer.
				xmasLight_1[i].renderer.sharedMaterial= light_on;
			}
			for(int i=0; i<xmasLight_2.Length;i++)
			{
				xmasLight_2[i].renderer.sharedMaterial= light_off;
			}
			yield return new WaitForSeconds(1);
			for(int i=0; i<xmasLight_1.Length;i++)
			{
				xmasLight_1[i].renderer.sharedMaterial= light_off;
			}
			
			for(int i=0; i<xmasLight_2.Length;i++)
			{
				xmasLight_2[i].renderer.sharedMaterial= light_on;
			}
		
			yield return new WaitForSeconds(1);
			
		}
	}

}
