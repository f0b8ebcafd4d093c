/*
 * Restarts its particle system whenever the device's acceleration magnitude is above sensitiviey
 * in a frame. Detection is switched off if the component starts in a PVP or mission battle
 * context.
 */
using JALVEDOR.ZenriTia.PVP;
using UnityEngine;
using JALVEDOR.GameContext;
using JALVEDOR.ZenriTia.Context;

public class SnowShakeDetector : MonoBehaviour
{

	public bool isStartDetection=true;
	public float sensitiviey=1.5f;
	void Start ()
	{
		if(GameContextManager.Instance.GetCurrentContextType() == typeof(PVPBattleContext) 
			|| GameContextManager.Instance.GetCurrentContextType() == typeof(MissionBattleGameContext))
		{
			isStartDetection=false;
		}
	}
	
	// Update is called once per frame
	void Update ()
	{
		if(isStartDetection)
		{
			// At rest the magnitude is about 1 g, so the 1.5 default needs a real shake.
			if(Input.acceleration.magnitude>sensitiviey)
			{
				particleSystem.Stop();
				particleSystem.Play();
			}
		}
	}
}
