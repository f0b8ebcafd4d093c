/*
 * Switches between two alternative objects. Either slot may be null and is then skipped.
 */
using UnityEngine;

public class GameObjectOnOffCell : MonoBehaviour {
	public GameObject	On;
	public GameObject	Off;

	public void	SetOn(){
		if(On!=null){ On.SetActive(true); }
		if(Off!=null){ Off.SetActive(false); }
	}
	public void SetOff(){
		if(On!=null){ On.SetActive(false); }
		if(Off!=null){ Off.SetActive(true); }
	}
}
