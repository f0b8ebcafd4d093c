/*
 * Cycles two sets of traffic light objects with two coroutines that start on enable and stop on
 * disable. Light 1 shows green for 10 s, yellow for 1 s, then red for 10 s. Light 2 shows red for
 * 11 s, green for 9 s, then yellow for 1 s. Both cycles last 21 seconds, so light 2 stays red
 * while light 1 is green or yellow, and light 2 turns green just as light 1 turns red.
 */
using UnityEngine;
using System.Collections;

public class TrafficLightController : MonoBehaviour
{
	[SerializeField]
	private GameObject[] trafficLight1_red;
	[SerializeField]
	private GameObject[] trafficLight1_green;
	[SerializeField]
	private GameObject[] trafficLight1_yellow;

	[SerializeField]
	private GameObject[] trafficLight2_red;
	[SerializeField]
	private GameObject[] trafficLight2_green;
	[SerializeField]
	private GameObject[] trafficLight2_yellow;

	void OnEnable()
	{
		// Both cycles start in the same frame from their first phase, which keeps the two lights
		// in step.
		StartCoroutine(Light1Up());
		StartCoroutine(Light2Up());
	}

	void OnDisable()
	{
		StopAllCoroutines();
	}

	IEnumerator Light1Up()
	{
		// Loops while NGUITools reports the component active, and OnDisable also stops it.
		while(NGUITools.GetActive(this))
		{
			for(int i=0; i<trafficLight1_green.Length;i++)
			{
				trafficLight1_green[i].SetActive(true);
			}

			yield return new WaitForSeconds(10);

			for(int i=0; i<trafficLight1_green.Length;i++)
			{
				trafficLight1_green[i].SetActive(false);
			}

			for(int i=0; i<trafficLight1_yellow.Length;i++)
			{
				trafficLight1_yellow[i].SetActive(true);
			}

			yield return new WaitForSeconds(1);

			for(int i=0; i<trafficLight1_yellow.Length;i++)
			{
				trafficLight1_yellow[i].SetActive(false);
			}

			for(int i=0; i<trafficLight1_red.Length;i++)
			{
				trafficLight1_red[i].SetActive(true);
			}
			
			yield return new WaitForSeconds(10);

			// The cycle turns each color off before turning the next one on.
			for(int i=0; i<trafficLight1_red.Length;i++)
			{
				trafficLight1_red[i].SetActive(false);
			}
		}
	}

	IEnumerator Light2Up()
	{
		while(NGUITools.GetActive(this))
		{
			for(int i=0; i<trafficLight2_red.Length;i++)
			{
				trafficLight2_red[i].SetActive(true);
			}
			
			yield return new WaitForSeconds(11);
			
			for(int i=0; i<trafficLight2_red.Length;i++)
			{
				trafficLight2_red[i].SetActive(false);
			}
			
			for(int i=0; i<trafficLight2_green.Length;i++)
			{
				trafficLight2_green[i].SetActive(true);
			}
			
			yield return new WaitForSeconds(9);
			
			for(int i=0; i<trafficLight2_green.Length;i++)
			{
				trafficLight2_green[i].SetActive(false);
			}
			
			for(int i=0; i<trafficLight2_yellow.Length;i++)
			{
				trafficLight2_yellow[i].SetActive(true);
			}
			
			yield return new WaitForSeconds(1);
			
			for(int i=0; i<trafficLight2_yellow.Length;i++)
			{
				trafficLight2_yellow[i].SetActive(false);
			}
		}
	}
}
