/*
 * Keeps the app running when unfocused and shows buttons that double, halve or reset the time
 * scale. The value is written to Time.timeScale on every OnGUI call, e.g. two SpeedUp clicks give
 * 4.
 */
using UnityEngine;

public class FXsTimeScaleTool : MonoBehaviour {
	private float _timeScale = 1f;
	void Start ()
	{
		Application.runInBackground = true;
	}

	void OnGUI ()
	{
		GUI.Label(new Rect(10f, 10f, 200f, 20f), "Time Scale: " + _timeScale);
		
		if (GUI.Button(new Rect(10f, 30f, 100f, 30f), "SpeedUp"))
		{
			_timeScale *= 2f;
		}
		
		if (GUI.Button(new Rect(10f, 70f, 100f, 30f), "SlowDown"))
		{
			_timeScale /= 2f;
		}
		
		if (GUI.Button(new Rect(10f, 110f, 100f, 30f), "Reset"))
		{
			_timeScale = 1f;
		}
		
		Time.timeScale = _timeScale;
	}
}
