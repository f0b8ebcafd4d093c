using UnityEngine;

/// <summary>
/// Placeholder with no behaviour.
/// </summary>
public class FxCamTool : MonoBehaviour {
	
	// Use this for initialization
	void Start () {
	
	}
}
