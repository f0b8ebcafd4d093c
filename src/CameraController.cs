/*
 * Drives a camera that looks down at a flat ground from touch gestures. Pinch moves it along its
 * view ray within a distance range and narrows the field of view when it is close. Swipe pans it
 * across the ground, turned by a tracked yaw, and tilt pitches it around the point it looks at.
 * Each handler finds that point by casting the view ray onto a horizontal plane at height zero.
 * Start caches the transform and camera and subscribes the handlers, so it must run before any
 * gesture arrives; OnDestroy unsubscribes them.
 */
using UnityEngine;

public class CameraController : MonoBehaviour
{
    Vector3 m_vTouchDownPoint;
    /// <summary>
    /// Yaw in degrees used to turn swipe input. It is read in Start and advanced by
    /// RotateGestureDelegate, but Reset does not update it.
    /// </summary>
    private float rotationY;

    private Camera m_cameraCached;
    private Transform m_transformCached;
    public Vector2 m_HeightMinMax = new Vector2(5f, 18f);
    public float m_fovTransitionHeight = 15f;
    /// <summary>
    /// Horizontal plane through the world origin; every ground point and ground distance is
    /// measured against it.
    /// </summary>
    Plane groundPlane = new Plane(Vector3.up, 0);
    public float m_StartAngleX = 45f;

    public float m_StartDistance = 50f;
    public float m_StartFov = 60f;
    public Vector2 m_fovMinMax = new Vector2(40f, 60f);
    public Vector2 m_DistanceMinMax = new Vector2(10f, 100f);
    public Vector2 m_AngleMinMax = new Vector2(20, 90f);
    public float m_StartDistanceFovInterpolation = 30f;

    public float m_ScrollSpeed = 10f;
    public float m_ZoomSpeed = 10f;
    public float m_RotationSpeed = 10f;


    // Use this for initialization
    void Awake()
    {
        FingerGesturesController fgc = FingerGesturesController.Instance;// just to init gestures
    }

    void Start()
    {
        // listen to some events
        PinchGesture.PinchDetectedCallback += PinchGestureDelegate;
        SwipeGesture.SwipeDetectedCallback += SwipeGestureDelegate;
        TiltGesture.TiltDetectedCallback += TiltGestureDelegate;

        m_transformCached = transform;
        m_cameraCached = camera;

        Reset();
        // Read after Reset, which keeps the existing yaw, so rotationY matches the camera's actual
        // heading.
        rotationY = m_transformCached.rotation.eulerAngles.y;
    }

    void OnDestroy()
    {
        PinchGesture.PinchDetectedCallback -= PinchGestureDelegate;
        SwipeGesture.SwipeDetectedCallback -= SwipeGestureDelegate;
        TiltGesture.TiltDetectedCallback -= TiltGestureDelegate;
    }

    void Reset()
    {
        m_transformCached.rotation = Quaternion.Euler(m_StartAngleX, m_transformCached.rotation.eulerAngles.y, m_transformCached.rotation.eulerAngles.z);
        // Puts the camera m_StartDistance back along its forward from the origin, so with the
        // default of 50 it looks at the origin from 50 units away.
        m_transformCached.position = -m_StartDistance * m_transformCached.forward;
        m_cameraCached.fieldOfView = m_StartFov;
    }

    public void SwipeGestureDelegate(Vector2 swipe)
    {
        Vector3 desiredSwipeDir = Vector3.zero;
        desiredSwipeDir.x = swipe.x;
        // Swipe y goes to world z, so a vertical swipe moves the camera across the ground, not up.
        desiredSwipeDir.z = swipe.y;

        // Turning by the yaw makes swipes follow the camera's heading, not world axes.
        desiredSwipeDir = Quaternion.AngleAxis(rotationY, Vector3.up) * desiredSwipeDir;
        m_transformCached.position += desiredSwipeDir * m_ScrollSpeed * Time.deltaTime;
    }

    public void PinchGestureDelegate(float amount)
    {
        Vector3 pointOnGround = new Vector3();
        float dist = GetGroundPointAndDistance(ref pointOnGround);

        // The clamp keeps the new distance inside m_DistanceMinMax: with dist 40 and range 10–100,
        // the change is limited to -30..60. A positive amount moves the camera back.
        float distanceChange = Mathf.Clamp((amount * m_ZoomSpeed * Time.deltaTime), m_DistanceMinMax.x - dist, m_DistanceMinMax.y - dist);
        Debug.Log("Current dist: " + dist + " new dist: " + (dist + distanceChange));

        m_transformCached.Translate((-m_transformCached.forward) * distanceChange, Space.World);

        // Check if we should interpolate FOV also
        if ((distanceChange+dist) < m_StartDistanceFovInterpolation)
        {
            // Example: with a threshold of 30, a minimum of 10 and a new distance of 20, l is 0.5,
            // so the FOV becomes 50 with the default 40–60.
            float l = Mathf.InverseLerp(m_StartDistanceFovInterpolation, m_DistanceMinMax.x, distanceChange+dist);
            m_cameraCached.fieldOfView = Mathf.Lerp(m_fovMinMax.y, m_fovMinMax.x, l);
        }
        else
        {
            m_cameraCached.fieldOfView = m_fovMinMax.y;
        }
    }

    public void RotateGestureDelegate(float amount)
    {
        // rotate in a fixed world space direction around look vector
        Ray r = new Ray(m_transformCached.position, m_transformCached.forward);
        float enter;
        groundPlane.Raycast(r, out enter);
        Vector3 groundPoint = r.GetPoint(enter);

        // Kept in step with the orbit so later swipes stay aligned with the new heading.
        rotationY += amount * Time.deltaTime * m_RotationSpeed;
        m_transformCached.RotateAround(groundPoint, Vector3.up, amount * Time.deltaTime * m_RotationSpeed);

        Debug.DrawLine(m_transformCached.position, groundPoint, Color.blue);
    }

    public void TiltGestureDelegate(float amount)
    {
        // Limits the change so the resulting pitch stays in m_AngleMinMax: from 45 with range
        // 20–90, the change is clamped to -25..45.
        float changeAmount = Mathf.Clamp((amount * Time.deltaTime * m_RotationSpeed), m_AngleMinMax.x - m_transformCached.eulerAngles.x, m_AngleMinMax.y - m_transformCached.eulerAngles.x);

        //rotate around look vector, while maintaining distance to ground
        Vector3 groundPoint = new Vector3();
        GetGroundPointAndDistance(ref groundPoint);
        // Rotating about the camera's right axis through the ground point keeps the distance to
        // that point unchanged.
        m_transformCached.RotateAround(groundPoint, m_transformCached.right, changeAmount);
    }

    float GetGroundPointAndDistance(ref Vector3 pPointOUT)
    {
        Ray r = new Ray(m_transformCached.position, m_transformCached.forward);
        float enter;
        groundPlane.Raycast(r, out enter);
        pPointOUT = r.GetPoint(enter);
        // Because forward is unit length, enter is the distance along the view ray to the ground.
        return enter;
    }

    void OnGUI()
    {
        Ray r = new Ray(m_transformCached.position, m_transformCached.forward);
        float enter;
        groundPlane.Raycast(r, out enter);

        // The raycast above is repeated here only to display the current ground distance.
        GUI.Button(new Rect(10, 390, 200.0f, 100), "Current AngleX: " + m_transformCached.eulerAngles.x + "\n Current Ground dist: " + enter + "\n Current Fov: " + m_cameraCached.fieldOfView);

        if (GUI.Button(new Rect(10, 500, 200.0f, 50), "RESET CAM"))
        {
            Reset();
        }
    }




}
