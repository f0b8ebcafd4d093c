/*
 * Drives an orthographic camera over a fixed square world. It picks one of five preset rotations,
 * projects the corners of the world box onto the ground along the view direction to find how far
 * the look point may travel, and places the camera a fixed distance back from that point. Swipe,
 * pinch and tilt callbacks, hooked up in Start and removed in OnDestroy, pan, zoom or pitch the
 * view. Pinch and tilt recompute the bounds before clamping the point, because the limits depend
 * on rotation and zoom. Every reposition raises CameraUpdated.
 */
using UnityEngine;

public class CameraControllerOrtho : MonoBehaviour
{
    public enum CameraDirection { CD315 = 0, CD225 = 1, CD135 = 2, CD045 = 3, CDTop = 4, Count = 5 }
    public delegate void CameraUpdatedDelegate();
    /// <summary>
    /// The empty delegate lets CameraUpdated be invoked with no subscribers without a null check.
    /// </summary>
    public static event CameraUpdatedDelegate CameraUpdated = delegate {};
	
  	public float distanceToFloor = 300.0f;
  	public float environmentHeight = 30.0f;
  	public Vector2 offset;
  	public float cameraSizeMin = 70.0f;
  	public float cameraSizeMax = 120.0f;
  	
  	static CameraControllerOrtho instance;
  	/// <summary>
  	/// Stays null until Start has run; the most recently started instance wins.
  	/// </summary>
  	public static CameraControllerOrtho Instance { get { if (instance == null) { } return instance; } }
  	
  	/// <summary>
  	/// Indexed by CameraDirection: the four diagonal views share a 30.5 degree pitch 90 degrees
  	/// apart in yaw, and CDTop looks straight down.
  	/// </summary>
  	private Vector3[] eulerAngles = new Vector3[5]{
  		new Vector3(30.5f, 315, 0),
		new Vector3(30.5f, 225, 0),
		new Vector3(30.5f, 135, 0),
		new Vector3(30.5f, 45, 0),
		new Vector3(90, 0, 0),
    };
    
    [HideInInspector] public CameraDirection currentDirection;
	private Vector3 currentEuler = new Vector3();

    /// <summary>
    /// The bounds start inverted so the first Max and Min in UpdateBoundsForPointOnPlane replace
    /// them.
    /// </summary>
    private Vector2 projectedBoundsMax = new Vector2(float.MinValue, float.MinValue);
    private Vector2 projectedBoundsMin = new Vector2(float.MaxValue, float.MaxValue);
    /// <summary>
    /// Look point in ground coordinates: x runs along the flattened camera right, y along the
    /// flattened heading.
    /// </summary>
    private Vector2 currentPoint = new Vector2(0, 0);

	void Awake()
	{
		FingerGesturesController controller = FingerGesturesController.Instance;
	}
	
	// Use this for initialization
	void Start()
	{	
		instance = this;

		currentEuler = eulerAngles[(int)currentDirection];
		CalculateBounds();
		
		InitStartPoint();
		UpdateCameraPosition();
		
		SwipeGesture.SwipeDetectedCallback += SwipeGestureDetected;
		PinchGesture.PinchDetectedCallback += PinchGestureDetected;
		TiltGesture.TiltDetectedCallback += TiltGestureDetected;
	}

    public void OnDestroy()
    {
		SwipeGesture.SwipeDetectedCallback -= SwipeGestureDetected;
		PinchGesture.PinchDetectedCallback -= PinchGestureDetected;
		TiltGesture.TiltDetectedCallback -= TiltGestureDetected;
    }
	
	/// <summary>
	/// Centers the point in the current bounds, so CalculateBounds must run first.
	/// </summary>
	void InitStartPoint()
	{
        currentPoint.x = (projectedBoundsMax.x + projectedBoundsMin.x) * 0.5f;
        currentPoint.y = (projectedBoundsMax.y + projectedBoundsMin.y) * 0.5f;
	}
	
	/// <summary>
	/// Recomputes the bounds and repositions the camera but keeps the current look point.
	/// </summary>
	public void ChangeToDirection(CameraDirection nextDirection)
    {
        currentDirection = nextDirection;
        currentEuler = eulerAngles[(int)currentDirection];
    	CalculateBounds();
        UpdateCameraPosition();
    }
    
    void CalculateBounds()
    {
		projectedBoundsMax = new Vector2(float.MinValue, float.MinValue);
		projectedBoundsMin = new Vector2(float.MaxValue, float.MaxValue);
		
		transform.rotation = Quaternion.Euler(currentEuler);
	
        // calculate flat forward camera direction and invert quaternion to create matrix later
        Vector3 f = transform.forward + transform.up;
        // Adding up to forward keeps the heading nonzero at pitch 90, where forward alone is
        // vertical.
        f -= Vector3.Dot(Vector3.up, f)*Vector3.up;

        Plane ground = new Plane(Vector3.up, Vector3.zero);

        // The inverse look rotation maps world points into a frame where the heading is +z and
        // right is +x, matching currentPoint's axes.
        Quaternion inv = Quaternion.Inverse(Quaternion.LookRotation(f, Vector3.up));

        Matrix4x4 planeTransform = Matrix4x4.TRS(Vector3.zero, inv, Vector3.one);

        Rect worldBounds = GetWorldBounds();

		// Each of the eight corners of the 42 by 42 box, from floor to environmentHeight, is slid
		// along the view to the ground; their extremes bound the ground the camera may show.
		UpdateBoundsForWorldPoint(new Vector3(worldBounds.xMin, 0, worldBounds.yMin), planeTransform, ground, transform.forward);
		UpdateBoundsForWorldPoint(new Vector3(worldBounds.xMin, environmentHeight, worldBounds.yMin), planeTransform, ground, transform.forward);
		UpdateBoundsForWorldPoint(new Vector3(worldBounds.xMin, 0, worldBounds.yMax), planeTransform, ground, transform.forward);
		UpdateBoundsForWorldPoint(new Vector3(worldBounds.xMin, environmentHeight, worldBounds.yMax), planeTransform, ground, transform.forward);
		UpdateBoundsForWorldPoint(new Vector3(worldBounds.xMax, 0, worldBounds.yMin), planeTransform, ground, transform.forward);
		UpdateBoundsForWorldPoint(new Vector3(worldBounds.xMax, environmentHeight, worldBounds.yMin), planeTransform, ground, transform.forward);
		UpdateBoundsForWorldPoint(new Vector3(worldBounds.xMax, 0, worldBounds.yMax), planeTransform, ground, transform.forward);
		UpdateBoundsForWorldPoint(new Vector3(worldBounds.xMax, environmentHeight, worldBounds.yMax), planeTransform, ground, transform.forward);
		
		float alpha = Vector3.Angle(transform.forward, f);
		// Half the screen height covers size/sin(alpha) on the ground: at 30.5 degrees and size
		// 120 that is about 236, and at the top view just 120.
		float yOffset = Mathf.Abs(camera.orthographicSize / Mathf.Sin((float)(Mathf.Deg2Rad*alpha)));
		
		// Half the visible width: size 70 on 1920x1080 gives about 124.4.
		float xOffset = camera.orthographicSize * Screen.width / Screen.height;
		
		projectedBoundsMin.x += xOffset;
		projectedBoundsMax.x -= xOffset;
		
		projectedBoundsMin.y += yOffset;
		projectedBoundsMax.y -= yOffset;
		
		// When the view is wider than the area, both limits collapse to the midpoint, pinning the
		// point at the center.
		if (projectedBoundsMax.x < projectedBoundsMin.x) {
			projectedBoundsMax.x = (projectedBoundsMax.x + projectedBoundsMin.x) * 0.5f;
			projectedBoundsMin.x = projectedBoundsMax.x;
		}
		if (projectedBoundsMax.y < projectedBoundsMin.y) {
			projectedBoundsMax.y = (projectedBoundsMax.y + projectedBoundsMin.y) * 0.5f;
			projectedBoundsMin.y = projectedBoundsMax.y;
		}
	}
	
	Rect GetWorldBounds()
    {
		float width = 42.0f;
		float height = 42.0f;
		
		return new Rect(-width/2, -height/2, width, height);
	}
	
	void UpdateBoundsForWorldPoint(Vector3 pt, Matrix4x4 m, Plane pl, Vector3 dir)
    {        
        // Starting 1000 units back lets the ray meet the ground ahead of it; a ray that misses the
        // plane adds nothing.
        Ray ray = new Ray(pt - dir*1000, dir);

        float d = 0;
        if (pl.Raycast(ray, out d))
        {
            Vector3 point = ray.GetPoint(d);

            point = m.MultiplyPoint(point);

            UpdateBoundsForPointOnPlane(point);
        }
		
    }
    
    void UpdateBoundsForPointOnPlane(Vector3 pointOnPlane)
    {
		projectedBoundsMax.x = Mathf.Max(pointOnPlane.x, projectedBoundsMax.x);
		// The transformed z lies along the heading, so it is stored as y.
		projectedBoundsMax.y = Mathf.Max(pointOnPlane.z, projectedBoundsMax.y);
		projectedBoundsMin.x = Mathf.Min(pointOnPlane.x, projectedBoundsMin.x);
		projectedBoundsMin.y = Mathf.Min(pointOnPlane.z, projectedBoundsMin.y);
    }

    void UpdateCameraPosition()
    {
        Vector3 forward = transform.up + transform.forward;
        Vector3 right = transform.right;

        // These flattened axes are the ones CalculateBounds uses, so currentPoint and the bounds
        // share coordinates.
        forward = (forward - Vector3.Dot(forward, Vector3.up)*Vector3.up).normalized;
        right = (right - Vector3.Dot(right, Vector3.up)*Vector3.up).normalized;

        transform.position = -transform.forward * distanceToFloor + currentPoint.x * right + currentPoint.y * forward;
        CameraUpdated();
    }

    public void SwipeGestureDetected(Vector2 swipe)
    {
        // Pan scales with zoom: a 192 px swipe on a 1920 px screen at size 100 moves 0.1*100*3.5 =
        // 35 units.
        MovePoint(swipe / (float)Screen.width * camera.orthographicSize * 3.5f);
    }
    
    public void PinchGestureDetected(float amount)
    {
        // Size 100 with amount 1 gives 130, clamped to 120.
        camera.orthographicSize = Mathf.Clamp(camera.orthographicSize + amount * 30, cameraSizeMin, cameraSizeMax);
        CalculateBounds();
        MovePoint(Vector2.zero);
    }

    public void TiltGestureDetected(float amount)
    {
        float pitch = currentEuler.x + amount * Time.deltaTime * 3000;
        // The frame-scaled pitch change is dropped whenever the result falls outside the open
        // range 0 to 180.
        if (pitch > 0 && pitch < 180) currentEuler.x = pitch;
        CalculateBounds();
        MovePoint(Vector2.zero);
    }
    
    public void MovePoint(Vector2 move)
    {
        // offset shifts the whole allowed range in both axes.
        currentPoint.x = Mathf.Clamp(currentPoint.x + move.x, projectedBoundsMin.x + offset.x, projectedBoundsMax.x + offset.x);
        currentPoint.y = Mathf.Clamp(currentPoint.y + move.y, projectedBoundsMin.y + offset.y, projectedBoundsMax.y + offset.y);
        
        UpdateCameraPosition();
    }


    public void OnGUI()
    {

        GUI.Button(new Rect(10, 390, 200, 100), "Current AngleX: " + currentEuler.x + "\nCurrent dist param: " + camera.orthographicSize);

        if (GUI.Button(new Rect(10, 500, 200, 50), "RESET CAM"))
        {
            Reset();
        }
    }

    /// <summary>
    /// Restores the preset pitch for the current direction, zooms fully out and recenters.
    /// </summary>
    void Reset()
    {
    	currentEuler = eulerAngles[(int)currentDirection];
    	camera.orthographicSize = cameraSizeMax;
        CalculateBounds();
		
        InitStartPoint();
        UpdateCameraPosition();
    }
}
