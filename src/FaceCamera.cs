using UnityEngine;

public class FaceCamera : MonoBehaviour {
	public Camera cam;
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		// The rotation copy below overrides LookAt, so the sprite stays parallel to the view plane
		// rather than turned toward the camera position.
		transform.LookAt(cam.transform);
		transform.rotation = cam.transform.rotation;
	}
}
