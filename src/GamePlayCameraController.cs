/*
 * Drives a four-level camera rig from swipe and pinch gestures. The immediate parent holds zoom
 * depth and height, the next one up holds the tilt, the next a perspective offset, and the
 * outermost the pan position. A pinch may push the depth past its resting range by pPinchOffset,
 * and a swipe may push the pan past its area by pSwipeOffset. On a gesture release,
 * OnGestureGetRelease raises flags, and Update then eases depth and pan back a fixed step per
 * frame. CurrentCameraPinchPosition is the shared depth from which tilt, offset, swipe speed and
 * pan bounds are all derived.
 */
using UnityEngine;

public class GamePlayCameraController : MonoBehaviour
{

	private Transform TransformZoom;
	private Transform TransformRotation;
	private Transform TransformMovement;
	private Transform TransformPerspectiveOffset;
 


    Vector2 pv2;
    /// <summary>
    /// During pan spring-back, x holds the movement transform's local x and y holds its local z.
    /// </summary>
    Vector2 targetPoint=Vector2.zero;


	/// <summary>
	/// Overwritten on every swipe by a value between pSwipeSpeedMin and pSwipeSpeedMax, so an
	/// inspector value here has no lasting effect.
	/// </summary>
	public float pSwipeSpeed  = 0.1f;
	public float pSwipeOffset = 1;
	public float pSwipeBackRate =0.1f;
	/// <summary>
	/// Scales the tighter pan bound that is applied after release, not the bound used while
	/// dragging.
	/// </summary>
	public float pSwipeSizeMax =40;
	float pSwipeSpeedMax  = 0.1f;
	float pSwipeSpeedMin  = 0.03f;

    /// <summary>
    /// Counts the pan axes that are still outside the bound after this frame's step; zero ends the
    /// spring-back.
    /// </summary>
    private int pSwipePositionCheck=0;
    private bool bSwipePositionNeedUpdate=false;
    float CameraMovementAreaSizeParameter=0.45f;//Down: 20/20+30 = 0.4 , Up: 70/70+30 = 0.7

    float TempMovingX;
    float TempMovingZ;
    float TemppSwipeSizeMax;
    float TempMax;
    float TempMin;

	// Pinch Setting
	float pPinchBackRate =0.5f;
	/// <summary>
	/// Resting depth range on the zoom transform's local z. With the default pPinchOffset of 10, a
	/// pinch can reach -80 to -20, and a release eases the depth back to -70 to -30.
	/// </summary>
	public float pPinchValueMin = -70;
	public float pPinchValueMax = -30;
	public float pPinchCurrentValue = -50;
	public float pPinchSpeed = 50;
    public float pPinchOffset = 10;

    /// <summary>
    /// The depth the rig treats as current; the swipe speed and the release-time pan bound read it.
    /// </summary>
    float CurrentCameraPinchPosition=0;
	/// <summary>
	/// Stays 0 until the first pinch, so InitData places the zoom transform at height 0 rather than
	/// at a derived height.
	/// </summary>
	float TempPinchY=0;

	/// <summary>
	/// Zoom height at the farthest overshoot depth (MaxY) and at the nearest overshoot depth
	/// (MinY), interpolated linearly between them.
	/// </summary>
	public float pPinchValueMaxY;
	public float pPinchValueMinY;


    private bool pPinchPositionNeedUpdate=false;

	void Awake()
	{
        // Requires at least four ancestors; the order fixes which transform receives pan, offset,
        // tilt and zoom.
        TransformMovement = transform.parent.parent.parent.parent;
		TransformPerspectiveOffset = transform.parent.parent.parent;
		TransformRotation = transform.parent.parent;
		TransformZoom = transform.parent;
		FingerGesturesController temp = FingerGesturesController.Instance;
	}

	void OnDestroy()
	{
		// The gesture events are accessed through their types, so they are static; without
		// unsubscribing they would keep invoking this destroyed component.
		SetGestureHandlerActive(false);
	}

	void Start()
	{
		SetGestureHandlerActive(true);
		InitData();
	}
    

	public void SetGestureHandlerActive(bool pIsActive)
	{
		if (pIsActive)
		{
            SwipeGesture.SwipeDetectedCallback += SwipeGestureDetectedHandler;
			PinchGesture.PinchDetectedCallback += OnPinchGestureDetectedHandler;
            FingerGesturesController.GestureReleased+=OnGestureGetRelease;
		}
		else 
		{
            SwipeGesture.SwipeDetectedCallback -= SwipeGestureDetectedHandler;
			PinchGesture.PinchDetectedCallback -= OnPinchGestureDetectedHandler;
            FingerGesturesController.GestureReleased-=OnGestureGetRelease;
		}
	}

    void OnGestureGetRelease(GenericGesture gesture)
    {
        // While the gesture controller reports CurrentGestureStatus, a release does not trigger
        // spring-back.
        if(FingerGesturesController.Instance.CurrentGestureStatus)
            return;

        OnCheckPinchLimit();
        OnCheckSwipeLimit();
    }

    void InitData()
    {
        CurrentCameraPinchPosition = pPinchCurrentValue;
        TransformZoom.transform.localPosition = new Vector3(TransformZoom.transform.localPosition.x, TempPinchY, CurrentCameraPinchPosition);

        // Tilt and offset are set here, but the pan is not re-clamped at startup.
        CheckRotatePosition(CurrentCameraPinchPosition);
        UpdateCameraPerspectiveOffset(CurrentCameraPinchPosition);
    }

	
    void UpdateCameraPosition()
    {
        
    }
 
	void Update ()
	{
        UpdateMouse ();
        UpdateCameraSwipePosition();
		UpdateCameraPinchPosition ();
	}



    void UpdateMouse()
    {
    }

    /// <summary>
    /// Eases the pan back inside the release-time bound by pSwipeBackRate per axis per frame,
    /// snapping to the bound once it is crossed.
    /// </summary>
    void UpdateCameraSwipePosition()
    {
        if(bSwipePositionNeedUpdate)
        {
            // A new gesture cancels the easing, and a later release re-arms it.
            if(FingerGesturesController.Instance.CurrentGestureStatus)
            {
                bSwipePositionNeedUpdate=false;
                return;
            }

            pSwipePositionCheck=0;
            // With defaults at depth -50: 40 * 0.4 * 20 / 40 = 8. This is tighter than the drag
            // bound of 10 at the same depth, so after a drag the pan springs back from 10 to 8 in
            // 20 frames. Because it is recomputed each frame, it follows a depth that is itself
            // springing back.
            TemppSwipeSizeMax = pSwipeSizeMax*0.4f*(CurrentCameraPinchPosition - pPinchValueMin) / (pPinchValueMax-pPinchValueMin);
            targetPoint.x = TransformMovement.localPosition.x;
            targetPoint.y = TransformMovement.localPosition.z;

            if(targetPoint.x < -TemppSwipeSizeMax)
            {
                targetPoint.x+= pSwipeBackRate;
                pSwipePositionCheck++;
                if(targetPoint.x >=-TemppSwipeSizeMax)
                {
                    targetPoint.x = -TemppSwipeSizeMax;
                    pSwipePositionCheck--;
                }
            }

            if(targetPoint.y < -TemppSwipeSizeMax)
            {
                targetPoint.y+= pSwipeBackRate;
                pSwipePositionCheck++;
                if(targetPoint.y >= -TemppSwipeSizeMax)
                {
                    targetPoint.y = -TemppSwipeSizeMax;
                    pSwipePositionCheck--;
                }
            }

            if(targetPoint.x > TemppSwipeSizeMax)
            {
                pSwipePositionCheck++;
                targetPoint.x-= pSwipeBackRate;
                if(targetPoint.x <= TemppSwipeSizeMax)
                {
                    targetPoint.x = TemppSwipeSizeMax;
                    pSwipePositionCheck--;
                }
            }

            if(targetPoint.y > TemppSwipeSizeMax)
            {
                targetPoint.y-= pSwipeBackRate;
                pSwipePositionCheck++;
                if(targetPoint.y <= TemppSwipeSizeMax)
                {
                    targetPoint.y = TemppSwipeSizeMax;
                    pSwipePositionCheck--;
                }
            }

            // Each out-of-range axis adds one and removes it again only if this step reached the
            // bound, so the counter is zero exactly when every axis is back in range.
            if(pSwipePositionCheck <= 0)
            {
                bSwipePositionNeedUpdate=false;
            }

            TransformMovement.localPosition = new Vector3(targetPoint.x , TransformMovement.localPosition.y, targetPoint.y);
        }
    }

    void OnCheckSwipeLimit()
    {
        // Same bound as the spring-back step; being outside it on either axis arms
        // UpdateCameraSwipePosition.
        TemppSwipeSizeMax = (pSwipeSizeMax*0.4f) * (CurrentCameraPinchPosition - pPinchValueMin) / (pPinchValueMax-pPinchValueMin);

        if(TransformMovement.localPosition.x < -TemppSwipeSizeMax
           || TransformMovement.localPosition.x > TemppSwipeSizeMax
           || TransformMovement.localPosition.z < -TemppSwipeSizeMax
           || TransformMovement.localPosition.z > TemppSwipeSizeMax)
        {
            bSwipePositionNeedUpdate=true;
        }
    }

	void SwipeGestureDetectedHandler( Vector2 swipe )
	{
        // The speed falls as depth rises toward pPinchValueMax. At -50 with defaults, (20 + 1) /
        // (40 + 2) = 0.5 gives 0.1 - 0.07 * 0.5 = 0.065.
        pSwipeSpeed = pSwipeSpeedMax - (pSwipeSpeedMax-pSwipeSpeedMin) * (CurrentCameraPinchPosition - pPinchValueMin + pSwipeOffset) / (pPinchValueMax-pPinchValueMin + 2*pSwipeOffset);

        // The drag bound is taken from the zoom transform's z. At -50: 20 * 0.45 = 9, widened by
        // pSwipeOffset to ±10.
        TemppSwipeSizeMax = (TransformZoom.localPosition.z - pPinchValueMin) * CameraMovementAreaSizeParameter;
        // Swipe axes map diagonally: x gains half-speed times (swipe.y - swipe.x) and z loses
        // half-speed times (swipe.y + swipe.x), so a pure swipe.y moves the camera along +x/-z.
        TempMovingX = CheckValueInMaxMin(TransformMovement.localPosition.x + 0.5f * swipe.y * pSwipeSpeed -  0.5f * swipe.x * pSwipeSpeed , -TemppSwipeSizeMax-pSwipeOffset, TemppSwipeSizeMax+pSwipeOffset);
        TempMovingZ = CheckValueInMaxMin(TransformMovement.transform.localPosition.z -  0.5f * swipe.y * pSwipeSpeed - 0.5f * swipe.x* pSwipeSpeed , -TemppSwipeSizeMax-pSwipeOffset, TemppSwipeSizeMax+pSwipeOffset);

        TempMax = TemppSwipeSizeMax + pSwipeOffset;
        TempMin = -TemppSwipeSizeMax - pSwipeOffset;

        if(TempMovingX < TempMin)
            TempMovingX = TempMin;

        if(TempMovingZ < TempMin)
            TempMovingZ = TempMin;

        if(TempMovingX > TempMax)
            TempMovingX = TempMax;

        if(TempMovingZ > TempMax)
            TempMovingZ = TempMax;

        TransformMovement.localPosition = new Vector3(TempMovingX , TransformMovement.localPosition.y, TempMovingZ);
	}

    /// <summary>
    /// Eases an overshooting depth back into [pPinchValueMin, pPinchValueMax] by pPinchBackRate per
    /// frame, then re-derives height, tilt, offset and pan bound just as a pinch does.
    /// </summary>
    void UpdateCameraPinchPosition()
    {
        if(pPinchPositionNeedUpdate)
        {
            if(FingerGesturesController.Instance.CurrentGestureStatus)
            {
                pPinchPositionNeedUpdate=false;
                return;
            }

            // With the default 0.5 step, a depth of -75 needs 10 frames to reach -70.
            if(CurrentCameraPinchPosition > pPinchValueMax)
            {
                CurrentCameraPinchPosition-=pPinchBackRate;
                if(CurrentCameraPinchPosition <= pPinchValueMax)
                {
                    CurrentCameraPinchPosition=pPinchValueMax;
                    pPinchPositionNeedUpdate=false;
                }
            }
            else if(CurrentCameraPinchPosition < pPinchValueMin)
            {
                CurrentCameraPinchPosition+=pPinchBackRate;
                if(CurrentCameraPinchPosition >= pPinchValueMin)
                {
                    CurrentCameraPinchPosition=pPinchValueMin;
                    pPinchPositionNeedUpdate=false;
                }
            }
            
            // Maps the overshoot range linearly onto height. With defaults the denominator is 60,
            // so -80 gives pPinchValueMaxY, -20 gives pPinchValueMinY, and -50 gives their
            // midpoint.
            TempPinchY = pPinchValueMaxY - (pPinchValueMaxY-pPinchValueMinY) * (CurrentCameraPinchPosition - pPinchValueMin + pPinchOffset) / (pPinchValueMax-pPinchValueMin + pPinchOffset*2);
            TransformZoom.transform.localPosition = new Vector3(TransformZoom.transform.localPosition.x, TempPinchY, CurrentCameraPinchPosition);


            // Height and depth must be written first, because CheckMovementPosition reads the zoom
            // transform's z.
            CheckRotatePosition(CurrentCameraPinchPosition);
            UpdateCameraPerspectiveOffset(CurrentCameraPinchPosition);
            CheckMovementPosition(CurrentCameraPinchPosition);
        }
    }

    void OnCheckPinchLimit()
    {
        if(CurrentCameraPinchPosition > pPinchValueMax
        || CurrentCameraPinchPosition < pPinchValueMin)
        {
            pPinchPositionNeedUpdate=true;
        }
    }

    /// <summary>
    /// Clamps pValue to [pMin, pMax]. If pMin exceeds pMax, the result is pMax.
    /// </summary>
    float CheckValueInMaxMin(float pValue , float pMin , float pMax)
    {
        if(pValue < pMin)
            pValue = pMin;

        if(pValue > pMax)
            pValue = pMax;


        return pValue;
    }
    	
	void OnPinchGestureDetectedHandler( float amount )
	{
        // The sign is flipped, so a positive amount lowers the depth. With the default speed, 0.1
        // becomes -5 and moves -50 to -55.
        amount *=-pPinchSpeed;

        // Starts from the zoom transform's z rather than the shared depth, and allows an overshoot
        // of pPinchOffset beyond each limit.
        CurrentCameraPinchPosition = CheckValueInMaxMin(TransformZoom.transform.localPosition.z + amount , pPinchValueMin-pPinchOffset, pPinchValueMax+pPinchOffset);

        TempPinchY = pPinchValueMaxY - (pPinchValueMaxY-pPinchValueMinY) * (CurrentCameraPinchPosition - pPinchValueMin + pPinchOffset) / (pPinchValueMax-pPinchValueMin + pPinchOffset*2);
        TransformZoom.transform.localPosition = new Vector3(TransformZoom.transform.localPosition.x, TempPinchY, CurrentCameraPinchPosition);

        CheckRotatePosition(CurrentCameraPinchPosition);
        UpdateCameraPerspectiveOffset(CurrentCameraPinchPosition);
        CheckMovementPosition(CurrentCameraPinchPosition);
	}

    void UpdateCameraPerspectiveOffset(float pPosition)
    {
        // At depth -50: -50 * 0.043 = -2.15, giving an offset of (-2.15, 0, 2.15).
        float TemppNumber = pPosition * MousePerspectiveOffsetParameter;
        TransformPerspectiveOffset.localPosition = new Vector3(TemppNumber,0, -TemppNumber);
    }

    void CheckRotatePosition(float pPosition)
    {
        // Tilt grows as depth falls. At -50: 50 * 0.823 = 41.15 degrees, and at -30 it is 24.69.
        float TemppNumber = -pPosition * MouseRotationParameter;
        TransformRotation.localEulerAngles = new Vector3(TemppNumber, 0 ,0);
    }



    float MouseRotationParameter = 0.823f;
    float MousePerspectiveOffsetParameter = 0.043f;
    


    void CheckMovementPosition(float pPinchPosition)
    {
        // Re-clamps the pan to the drag bound after the depth changes. At the default -70 the
        // bound is 0, so the pan is confined to ±pSwipeOffset.
        TemppSwipeSizeMax = (TransformZoom.localPosition.z - pPinchValueMin) * CameraMovementAreaSizeParameter;
        TempMovingX = TransformMovement.localPosition.x;
        TempMovingZ = TransformMovement.transform.localPosition.z;
        TempMax = TemppSwipeSizeMax + pSwipeOffset;
        TempMin = -TemppSwipeSizeMax - pSwipeOffset;

        if(TempMovingX < TempMin)
            TempMovingX = TempMin;

        if(TempMovingZ < TempMin)
            TempMovingZ = TempMin;

        if(TempMovingX > TempMax)
            TempMovingX = TempMax;

        if(TempMovingZ > TempMax)
            TempMovingZ = TempMax;

        TransformMovement.localPosition = new Vector3(TempMovingX, TransformMovement.localPosition.y, TempMovingZ);
    }
}
