/*
 * Plays the splash particle system at random intervals while the component is active, every 1.5 to
 * 6 seconds with the defaults.
 */
using UnityEngine;
using System.Collections;

public class WaterSplashParticle : MonoBehaviour
{
	[SerializeField]
	private ParticleSystem waterSplash; 
	[SerializeField]
	private float minTimeBetweenBursts = 1.5f;
	[SerializeField]
	private float maxTimeBetweenBursts = 6f;

	void OnEnable()
	{
		StartCoroutine(WaitThenDoSplash());
	}

	void OnDisable()
	{
		StopAllCoroutines();
	}

	IEnumerator WaitThenDoSplash()
	{
		while(NGUITools.GetActive(this))
		{
			// A new wait is drawn before every burst, so the gaps keep varying.
			float waitTime = Random.Range(minTimeBetweenBursts, maxTimeBetweenBursts);
			yield return new WaitForSeconds(waitTime);
			waterSplash.Play();
		}
	}
}
