/*
 * Drives the same four-level camera rig for a demo: mouse drag and scroll wheel in the editor, and
 * one-finger swipe and two-finger pinch elsewhere. Input only sets movementInputX/Y or zoomInput.
 * Panning then runs under a one-second countdown that scales the last input down each frame, so
 * the camera glides to a stop. Zooming immediately re-derives tilt and perspective offset from the
 * new depth. The pan is clamped in world space to a square whose half-size is zero at the farthest
 * depth and grows as the camera comes nearer.
 */
using UnityEngine;

public class GamePlayCameraControllerDemo : MonoBehaviour {

    /// <summary>
    /// Pan speeds are multiplied by the negated zoom depth, so panning is faster when the camera is
    /// farther out.
    /// </summary>
    float MouseMovementSpeed = 0.01f;
    float TouchMovementSpeed = 0.002f;

    float MouseZoomSpeed = 20.0f;
    float TouchZoomSpeed = 0.5f;

    float MouseRotationParameter = 0.823f;
    float MousePerspectiveOffsetParameter = 0.043f;

    /// <summary>
    /// Depth limits on the zoom transform's local z; the nearest point is the larger value.
    /// </summary>
    float CameraFarthestPoint=-75.5f;
    float CameraNearestPoint=-25.0f; 
    float CameraMovementAreaSizeParameter=0.45f;//Down: 20/20+30 = 0.4 , Up: 70/70+30 = 0.7

    bool isUnityEditorInput = false;

    float movementInputX;
    float movementInputY;
    float zoomInput = 0.0f;

    /// <summary>
    /// Seconds of glide left; any pan input resets it to 1.
    /// </summary>
    float countDownTimer = 0.0f;

    float MovementX;
    float MovementZ;

	//Camera Setting
	private Transform TransformZoom;
	private Transform TransformRotation;
	private Transform TransformMovement;
	private Transform TransformPerspectiveOffset;

	void Awake()
	{
        // Mouse input in the editor; touch gestures everywhere else.
        isUnityEditorInput = Application.isEditor;


        FingerGesturesController temp = FingerGesturesController.Instance;
        SetGestureHandlerActive(true);
        TransformMovement = transform.parent.parent.parent.parent;
		TransformPerspectiveOffset = transform.parent.parent.parent;
		TransformRotation = transform.parent.parent;
		TransformZoom = transform.parent;
	}

	void OnDestroy()
	{
        SetGestureHandlerActive(false);
	}

	// Update is called once per frame
	void Update () 
	{
        // Mouse input runs only in the editor and only while the gesture controller is not set to
        // ignore gestures.
        if (isUnityEditorInput == true && !FingerGesturesController.Instance.IgnoreGestures)
        {
            MouseInput();
        }

        CountDownTimer();
        MovementSlidingAct();
	}

    void MouseInput()
    {
        //---Camera : Movement--------------------------
        if (Input.GetMouseButton(0))
        {
            // Example: an axis value of 1 at depth -50 gives 1 * 0.01 * 50 = 0.5.
            movementInputX = Input.GetAxis("Mouse X") * MouseMovementSpeed * -TransformZoom.localPosition.z;
            movementInputY = Input.GetAxis("Mouse Y") * MouseMovementSpeed * -TransformZoom.localPosition.z;
            
            countDownTimer = 1.0f;

        }
        //----------------------------------------------------

        //---Camera : Zoom--------------------------
        float a = Input.GetAxis("Mouse ScrollWheel") * MouseZoomSpeed;
        // Moves halfway toward the new scroll value each frame, so after a single scroll of 0.1
        // the input goes 1, 0.5, 0.25 and so on, and the zoom keeps easing for a few frames.
        zoomInput = Mathf.Lerp(zoomInput, a, 0.5f);

        UpdateCameraZoom();

        //----------------------------------------------------
    }
    void CountDownTimer()
    {
        // A value of exactly zero means idle. A value that has just dropped below zero is reset to
        // zero on the following frame.
        if (countDownTimer == 0.0f)
        {
            return;
        }

        if (countDownTimer < 0.0f)
        {
            countDownTimer = 0.0f;

            return;
        }

        if (countDownTimer > 0.0f)
        {
            countDownTimer -= Time.deltaTime;
        }
    }




    //== Handler set ===================================================

    public void SetGestureHandlerActive(bool pIsActive)
    {
        if (pIsActive == true)
        {
            SwipeGesture.SwipeDetectedCallback += SwipeGestureDetectedHandler;
            PinchGesture.PinchDetectedCallback += PinchGestureDetectedHandler;
        }
        else
        {
            SwipeGesture.SwipeDetectedCallback -= SwipeGestureDetectedHandler;
            PinchGesture.PinchDetectedCallback -= PinchGestureDetectedHandler;
        }
    }

    void SwipeGestureDetectedHandler(Vector2 swipe)
    {
        // Only a single-finger swipe pans.
        if (!isUnityEditorInput && Input.touchCount == 1)
        {
            TouchInputMovement();
        }
    }

    void PinchGestureDetectedHandler(float amount)
    {
        // Requires exactly two touches, because TouchInputZoom reads touch indices 0 and 1.
        if (!isUnityEditorInput && Input.touchCount == 2)
        {
            TouchInputZoom();
        }
    }
    //======================================================================

    void TouchInputMovement() 
    {
        if (Input.touchCount > 0)
        {
            // Only a moving finger supplies a new delta; a stationary one leaves the previous
            // input to glide out.
            if (Input.GetTouch(0).phase == TouchPhase.Moved)
            {
                Vector2 touchDeltaPosition = Input.GetTouch(0).deltaPosition;

                countDownTimer = 1.0f;

                movementInputX = touchDeltaPosition.x * TouchMovementSpeed * -TransformZoom.localPosition.z;
                movementInputY = touchDeltaPosition.y * TouchMovementSpeed * -TransformZoom.localPosition.z;
            }
        }
    }

    void TouchInputZoom()
    {
        Touch touchZero = Input.GetTouch(0);
        Touch touchOne = Input.GetTouch(1);

        Vector2 touchZeroPrevPos = touchZero.position - touchZero.deltaPosition;
        Vector2 touchOnePrevPos = touchOne.position - touchOne.deltaPosition;

        float prevTouchDeltaMag = (touchZeroPrevPos - touchOnePrevPos).magnitude;
        float touchDeltaMag = (touchZero.position - touchOne.position).magnitude;

        // Positive when the fingers close together and negative when they spread apart.
        float deltaMagnitudeDiff = prevTouchDeltaMag - touchDeltaMag;


        // Spreading the fingers raises the depth toward CameraNearestPoint. Example: a 10-pixel
        // spread gives +5.
        zoomInput = (-deltaMagnitudeDiff * TouchZoomSpeed);


        UpdateCameraZoom();


        // While spreading, the last pan input is applied once more as well.
        if (deltaMagnitudeDiff < 0)
        {
            UpdateCameraMove(movementInputX, movementInputY);
        }
    }


    void MovementSlidingAct()
    {
        if (countDownTimer > 0.0f)
        {
            // Compounds each frame: an input of 1 with the timer at 0.98 and then 0.96 becomes
            // 0.98 and then about 0.94. While the mouse is held the input is reset every frame, so
            // decay only shows after release.
            movementInputX = movementInputX * countDownTimer;
            movementInputY = movementInputY * countDownTimer;

            UpdateCameraMove(movementInputX, movementInputY);
        }
    }

    void UpdateCameraMove(float x, float y)
    {
        Vector3 movement = Vector3.zero;

        // Screen axes map diagonally onto the ground: x = 1, y = 0 moves (1, 0, 1).
        movement += new Vector3(x - y , 0, x + y); 

        // This uses world position, unlike the controller component, which pans in local space.
        TransformMovement.position += movement;

        MovementLimitCheck();
    }

    void MovementLimitCheck()
    {
        // At the nearest depth, -25: (-25 + 75.5) * 0.45 = 22.725. At the farthest depth the size
        // is 0 and the pan is pinned to the origin.
        float TemppMovementAreaSize = (TransformZoom.localPosition.z - CameraFarthestPoint) * CameraMovementAreaSizeParameter;

        //--- X Check--------------------------
        if (TransformMovement.position.x > TemppMovementAreaSize)
        {
            TransformMovement.position = new Vector3(TemppMovementAreaSize, TransformMovement.position.y, TransformMovement.position.z);
        }
        else if (TransformMovement.position.x < -TemppMovementAreaSize)
        {
            TransformMovement.position = new Vector3(-TemppMovementAreaSize, TransformMovement.position.y, TransformMovement.position.z);
        }
        //--- X Check--------------------------

        //--- Z Check--------------------------
        if (TransformMovement.position.z > TemppMovementAreaSize)
        {
            TransformMovement.position = new Vector3(TransformMovement.position.x, TransformMovement.position.y, TemppMovementAreaSize);
        }
        else if (TransformMovement.position.z < -TemppMovementAreaSize)
        {
            TransformMovement.position = new Vector3(TransformMovement.position.x, TransformMovement.position.y, -TemppMovementAreaSize);
        }
        //--- Z Check--------------------------
    }

    void UpdateCameraZoom()
    {
        // Zoom x and y are forced to 0, so depth is the zoom transform's only free coordinate.
        TransformZoom.localPosition = new Vector3(0, 0, TransformZoom.localPosition.z + zoomInput);

        ZoomLimitCheck();
        UpdateCameraRotate();
        UpdateCameraPerspectiveOffset();
    }

    
    /// <summary>
    /// Clamps depth to [CameraFarthestPoint, CameraNearestPoint] before tilt and offset read it.
    /// </summary>
    void ZoomLimitCheck()
    {
        if (TransformZoom.localPosition.z < CameraFarthestPoint)//zoom out max.
        {
            TransformZoom.localPosition = new Vector3(0, 0, CameraFarthestPoint);

            return;
        }
        else if (TransformZoom.localPosition.z > CameraNearestPoint)//zoom in max.
        {
            TransformZoom.localPosition = new Vector3(0, 0, CameraNearestPoint);

            return;
        }
    }

    void UpdateCameraRotate()
    {

        // At -25 the tilt is 20.575 degrees, and at -75.5 it is about 62.14.
        float TemppNumber = -TransformZoom.localPosition.z * MouseRotationParameter;
        TransformRotation.localEulerAngles = new Vector3(TemppNumber,0,0);

    }

    void UpdateCameraPerspectiveOffset()
    {

        // At -25: -25 * 0.043 = -1.075, giving an offset of (-1.075, 0, 1.075).
        float TemppNumber = TransformZoom.localPosition.z * MousePerspectiveOffsetParameter;
        TransformPerspectiveOffset.localPosition =  new Vector3(TemppNumber,0, -TemppNumber);


    }
}
