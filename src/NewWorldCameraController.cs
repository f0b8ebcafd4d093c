/*
 * Drives a camera rig from the static swipe and pinch events. Swipes pan the camera's
 * great-grandparent on its local x and z. Pinches move the camera along its local z, and the
 * camera's local y and its parent's pitch are derived from that z. While a gesture is held, pan
 * and zoom may overshoot their normal limits by pSwipeOffset and pPinchOffset. Once the controller
 * reports no active gesture, the release handler raises flags that Update uses to step the values
 * back inside the limits each frame, and any new gesture clears those flags.
 */
using UnityEngine;

public class NewWorldCameraController : MonoBehaviour
{
	public float pSwipeSpeed = 0.1f;
	public float pSwipeOffset = 1;
	public float pSwipeBackRate = 0.1f;
	public float pSwipeSizeMax = 40;
	private float pSwipeSpeedMax = 0.1f;
	private float pSwipeSpeedMin = 0.03f;
	private Transform TransformCamera;
	private Transform TransformCameraRotationPoint;
	private Transform TransformCameraParent;
	private Vector2 targetPoint = Vector2.zero;
	private Vector2 pv2;
	private int pSwipePositionCheck;
	private bool bSwipePositionNeedUpdate = false;
	private float TempMovingX = 0;
	private float TempMovingZ = 0;
	private float TemppSwipeSizeMax = 0;
	private float TempMax = 0;
	private float TempMin = 0;
	private float pPinchBackRate = 0.5f;
	private bool pPinchPositionNeedUpdate = false;
	public float pPinchValueMin = -80;
	public float pPinchValueMax = -30;
	public float pPinchCurrentValue = -50;
	public float pPinchSpeed = 50;
	private float CurrentCameraPinchPosition;
	private float TempPinchY;
	public float pPinchOffset = 10;
	public float pPinchValueMaxY;
	public float pPinchValueMinY;
	private float TempPinchRate = 10;
	public float CameraTiltAngleMax = 375;
	public float CameraTiltAngleMin = 330;
	private bool pRoateCameraNeedUpdate = true;
	private float pTempRotateValue;
	public float pRotateOffset = 15;
	public float pRotateEuler = 90;
	public float pRotateRate = 1;
	public float pRotateBackRate = 1;
	void Awake()
	{
		TransformCamera = transform;
		TransformCameraRotationPoint = transform.parent;
		// The rig must be at least three levels deep: the parent is tilted and the
		// great-grandparent is panned.
		TransformCameraParent = transform.parent.parent.parent;
		// Touching Instance makes sure the gesture controller exists before Start hooks the
		// handlers.
		FingerGesturesController gestureController = FingerGesturesController.Instance;
	}

	void OnDestroy()
	{
		// The handlers sit on static events, so they must be removed here or the delegates keep
		// referencing this destroyed component.
		SetGestureHandlerActive(false);
	}

	// Use this for initialization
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
			FingerGesturesController.GestureReleased += OnGestureGetRelease;
		}
		else
		{
			SwipeGesture.SwipeDetectedCallback -= SwipeGestureDetectedHandler;
			PinchGesture.PinchDetectedCallback -= OnPinchGestureDetectedHandler;
			FingerGesturesController.GestureReleased -= OnGestureGetRelease;
		}
	}
	private void OnGestureGetRelease(GenericGesture gesture)
	{
		// Returns while any gesture is still active, so limits are enforced only after the last
		// one ends.
		if (FingerGesturesController.Instance.CurrentGestureStatus)
		{
			return;
		}
		OnCheckPinchLimit();
		OnCheckSwipeLimit();
	}
	private void InitData()
	{
		CurrentCameraPinchPosition = pPinchCurrentValue;
		// Maps z linearly onto y across the overshoot range [min - offset, max + offset]: with the
		// defaults, z = -90 gives pPinchValueMaxY, z = -20 gives pPinchValueMinY, and z = -50
		// lands 40/70 of the way from MaxY to MinY.
		TempPinchY = pPinchValueMaxY - (pPinchValueMaxY - pPinchValueMinY) * (CurrentCameraPinchPosition - pPinchValueMin + pPinchOffset) / (pPinchValueMax - pPinchValueMin + pPinchOffset * 2);
		TransformCamera.transform.localPosition = new Vector3(TransformCamera.transform.localPosition.x, TempPinchY, CurrentCameraPinchPosition);
		NewOnCheckTiltGesture(CurrentCameraPinchPosition);
		// TempMovingX and TempMovingZ are still zero here, so the pan parent starts at x = 0, z =
		// 0.
		OnCheckSwipeGesture(CurrentCameraPinchPosition);
	}
	private void UpdateCameraPosition()
	{
		// This pan limit grows with zoom over the overshoot range and adds twice the pinch offset:
		// at z = -50 it is (20 + 16) * 40 / 70 ≈ 20.6, before pSwipeOffset is added.
		TemppSwipeSizeMax = (2 * pPinchOffset + pSwipeSizeMax * 0.4f) * (CurrentCameraPinchPosition - pPinchValueMin + pPinchOffset) / (pPinchValueMax - pPinchValueMin + pPinchOffset * 2);
		TempMovingX = TransformCameraParent.localPosition.x;
		TempMovingZ = TransformCameraParent.localPosition.z;
		if (TransformCameraParent.localPosition.x <= -TemppSwipeSizeMax - pSwipeOffset)
		{
			TempMovingX = -TemppSwipeSizeMax - pSwipeOffset;
		}
		if (TransformCameraParent.localPosition.x >= TemppSwipeSizeMax + pSwipeOffset)
		{
			TempMovingX = TemppSwipeSizeMax + pSwipeOffset;
		}
		if (TransformCameraParent.localPosition.z <= -TemppSwipeSizeMax - pSwipeOffset)
		{
			TempMovingZ = -TemppSwipeSizeMax - pSwipeOffset;
		}
		if (TransformCameraParent.localPosition.z >= TemppSwipeSizeMax + pSwipeOffset)
		{
			TempMovingZ = TemppSwipeSizeMax + pSwipeOffset;
		}
		// Using Time.deltaTime as the Lerp fraction moves only a frame-rate dependent share of the
		// way toward the clamped point on each call, rather than snapping to it.
		TempMovingX = Mathf.Lerp(TransformCameraParent.localPosition.x, TempMovingX, Time.deltaTime);
		TempMovingZ = Mathf.Lerp(TransformCameraParent.localPosition.z, TempMovingZ, Time.deltaTime);
		TransformCameraParent.localPosition = new Vector3(TempMovingX, TransformCameraParent.localPosition.y, TempMovingZ);
	}


	// Update is called once per frame
	void Update()
	{
		UpdateMouse();
		UpdateCameraSwipePosition();
		UpdateCameraPinchPosition();
	}

	void UpdateMouse()
	{
	}
	private void UpdateCameraSwipePosition()
	{
		if (bSwipePositionNeedUpdate)
		{
			// A new gesture cancels the spring-back, and the next release requests it again.
			if (FingerGesturesController.Instance.CurrentGestureStatus)
			{
				bSwipePositionNeedUpdate = false;
				return;
			}
			pSwipePositionCheck = 0;
			// The resting limit ignores the offsets: with the defaults at z = -50 it is 16 * 30 /
			// 50 = 9.6, and it is 0 at z = pPinchValueMin.
			TemppSwipeSizeMax = pSwipeSizeMax * 0.4f * (CurrentCameraPinchPosition - pPinchValueMin) / (pPinchValueMax - pPinchValueMin);

			targetPoint.x = TransformCameraParent.transform.localPosition.x;
			targetPoint.y = TransformCameraParent.transform.localPosition.z;

			// Each coordinate outside the limit moves pSwipeBackRate toward it and snaps to it
			// once crossed, and pSwipePositionCheck ends as the count still outside; for example x
			// = 10.25 with limit 9.6 steps to 10.15, 10.05, … 9.65, then snaps to 9.6 on the
			// seventh frame.
			if (targetPoint.x < -TemppSwipeSizeMax)
			{
				targetPoint.x += pSwipeBackRate;
				pSwipePositionCheck++;
				if (targetPoint.x >= -TemppSwipeSizeMax)
				{
					targetPoint.x = -TemppSwipeSizeMax;
					pSwipePositionCheck--;
				}
			}
			if (targetPoint.y < -TemppSwipeSizeMax)
			{
				targetPoint.y += pSwipeBackRate;
				pSwipePositionCheck++;
				if (targetPoint.y >= -TemppSwipeSizeMax)
				{
					targetPoint.y = -TemppSwipeSizeMax;
					pSwipePositionCheck--;
				}
			}
			if (targetPoint.x > TemppSwipeSizeMax)
			{
				pSwipePositionCheck++;
				targetPoint.x -= pSwipeBackRate;
				if (targetPoint.x <= TemppSwipeSizeMax)
				{
					targetPoint.x = TemppSwipeSizeMax;
					pSwipePositionCheck--;
				}
			}
			if (targetPoint.y > TemppSwipeSizeMax)
			{
				targetPoint.y -= pSwipeBackRate;
				pSwipePositionCheck++;
				if (targetPoint.y <= TemppSwipeSizeMax)
				{
					targetPoint.y = TemppSwipeSizeMax;
					pSwipePositionCheck--;
				}
			}
			// Also stops at once when nothing was out of range.
			if (pSwipePositionCheck <= 0)
			{
				bSwipePositionNeedUpdate = false;
			}

			TransformCameraParent.transform.localPosition = new Vector3(targetPoint.x, TransformCameraParent.transform.localPosition.y, targetPoint.y);
		}
	}
	private void OnCheckSwipeLimit()
	{
		// Uses the same offset-free limit as the spring, so any pan left in the overshoot band
		// after release is pulled back.
		TemppSwipeSizeMax = pSwipeSizeMax * 0.4f * (CurrentCameraPinchPosition - pPinchValueMin) / (pPinchValueMax - pPinchValueMin);
		if (TransformCameraParent.transform.localPosition.x < -TemppSwipeSizeMax ||
			TransformCameraParent.transform.localPosition.x > TemppSwipeSizeMax ||
			TransformCameraParent.transform.localPosition.z < -TemppSwipeSizeMax ||
		    TransformCameraParent.transform.localPosition.z > TemppSwipeSizeMax)
		{
			bSwipePositionNeedUpdate = true;
		}
	}
	void SwipeGestureDetectedHandler(Vector2 swipe)
	{
		// Pan speed falls from pSwipeSpeedMax toward pSwipeSpeedMin as z rises; with the defaults
		// at z = -50 the fraction is 31/52 ≈ 0.60, giving about 0.058 per pixel.
		pSwipeSpeed = pSwipeSpeedMax - (pSwipeSpeedMax - pSwipeSpeedMin) * (CurrentCameraPinchPosition - pPinchValueMin + pSwipeOffset) / (pPinchValueMax - pPinchValueMin + 2 * pSwipeOffset);
		TemppSwipeSizeMax = (CurrentCameraPinchPosition - pPinchValueMin + pSwipeOffset) / (pPinchValueMax - pPinchValueMin + 2 * pSwipeOffset) * pSwipeSizeMax * 0.4f;
		// Screen deltas are turned 45 degrees onto the ground plane: x follows swipe.y - swipe.x
		// and z follows -(swipe.y + swipe.x), each scaled by half the speed. The result is then
		// clamped to the limit plus pSwipeOffset, about ±10.5 at z = -50.
		TempMovingX = CheckValueInMaxMin(TransformCameraParent.localPosition.x + 0.5f * swipe.y * pSwipeSpeed - 0.5f * swipe.x * pSwipeSpeed,
			-TemppSwipeSizeMax - pSwipeOffset, TemppSwipeSizeMax + pSwipeOffset);
		TempMovingZ = CheckValueInMaxMin(TransformCameraParent.transform.localPosition.z - 0.5f * swipe.y * pSwipeSpeed - 0.5f * swipe.x * pSwipeSpeed,
			-TemppSwipeSizeMax - pSwipeOffset, TemppSwipeSizeMax + pSwipeOffset);

		TempMax = TemppSwipeSizeMax + pSwipeOffset;
		TempMin = -TemppSwipeSizeMax - pSwipeOffset;
		if (TempMovingX < TempMin)
		{
			TempMovingX = TempMin;
		}
		if (TempMovingZ < TempMin)
		{
			TempMovingZ = TempMin;
		}
		if (TempMovingX > TempMax)
		{
			TempMovingX = TempMax;
		}
		if (TempMovingZ > TempMax)
		{
			TempMovingZ = TempMax;
		}

		TransformCameraParent.localPosition = new Vector3(TempMovingX, TransformCameraParent.localPosition.y, TempMovingZ);
	}
	private void UpdateCameraPinchPosition()
	{
		if (pPinchPositionNeedUpdate)
		{
			if (FingerGesturesController.Instance.CurrentGestureStatus)
			{
				pPinchPositionNeedUpdate = false;
				return;
			}
			// Steps z back by pPinchBackRate per frame toward the bound it passed and snaps to
			// that bound on crossing; for example -86 reaches -80 after twelve frames.
			if (CurrentCameraPinchPosition > pPinchValueMax)
			{
				CurrentCameraPinchPosition -= pPinchBackRate;
				if (CurrentCameraPinchPosition <= pPinchValueMax)
				{
					CurrentCameraPinchPosition = pPinchValueMax;
					pPinchPositionNeedUpdate = false;
				}
			}
			else if (CurrentCameraPinchPosition < pPinchValueMin)
			{
				CurrentCameraPinchPosition += pPinchBackRate;
				if (CurrentCameraPinchPosition >= pPinchValueMin)
				{
					CurrentCameraPinchPosition = pPinchValueMin;
					pPinchPositionNeedUpdate = false;
				}
			}

			TempPinchY = pPinchValueMaxY - (pPinchValueMaxY - pPinchValueMinY) * (CurrentCameraPinchPosition - pPinchValueMin + pPinchOffset) / (pPinchValueMax - pPinchValueMin + pPinchOffset * 2);

			TransformCamera.transform.localPosition = new Vector3(TransformCamera.transform.localPosition.x,
				                                                  TempPinchY,
				                                                  CurrentCameraPinchPosition);
			// Tilt and the pan limit are refreshed on each step because both depend on z.
			NewOnCheckTiltGesture(CurrentCameraPinchPosition);
			OnCheckSwipeLimit();
		}
	}
	private void OnCheckPinchLimit()
	{
		if (CurrentCameraPinchPosition > pPinchValueMax ||
			CurrentCameraPinchPosition < pPinchValueMin)
		{
			pPinchPositionNeedUpdate = true;
		}
	}
	private float CheckValueInMaxMin(float pValue, float pMin, float pMax)
	{
		// If pMin exceeds pMax the result is pMax, since the upper check runs last.
		if (pValue < pMin)
		{
			pValue = pMin;
		}
		if (pValue > pMax)
		{
			pValue = pMax;
		}
		return pValue;
	}
	void OnPinchGestureDetectedHandler(float amount)
	{
		// The sign is flipped, so spreading fingers or a positive scroll lowers z; the new z
		// starts from the camera's current z and is clamped to the overshoot range, [-90, -20]
		// with the defaults.
		amount *= -pPinchSpeed;
		CurrentCameraPinchPosition = CheckValueInMaxMin(TransformCamera.transform.localPosition.z + amount, pPinchValueMin - pPinchOffset, pPinchValueMax + pPinchOffset);

		TempPinchY = pPinchValueMaxY - (pPinchValueMaxY - pPinchValueMinY) * (CurrentCameraPinchPosition - pPinchValueMin + pPinchOffset) / (pPinchValueMax - pPinchValueMin + pPinchOffset * 2);

		TransformCamera.transform.localPosition = new Vector3(TransformCamera.transform.localPosition.x,
			                                                  TempPinchY,
			                                                  CurrentCameraPinchPosition);
		NewOnCheckTiltGesture(CurrentCameraPinchPosition);
		// Re-clamps the cached pan target to the limit for the new zoom and writes it to the pan
		// parent.
		OnCheckSwipeGesture(CurrentCameraPinchPosition);
	}
	private void OnCheckSwipeGesture(float pPinchPosition)
	{
		// Mathf.Max keeps the limit at zero when z is pushed below pPinchValueMin during
		// overshoot, where the ratio would turn negative; the values clamped are those held in
		// TempMovingX and TempMovingZ, not the parent's current position.
		TemppSwipeSizeMax = Mathf.Max(0f, (pPinchPosition - pPinchValueMin) / (pPinchValueMax - pPinchValueMin) * pSwipeSizeMax * 0.4f);
		if (TempMovingX < -TemppSwipeSizeMax - pSwipeOffset)
		{
			TempMovingX = -TemppSwipeSizeMax - pSwipeOffset;
		}
		if (TempMovingZ < -TemppSwipeSizeMax - pSwipeOffset)
		{
			TempMovingZ = -TemppSwipeSizeMax - pSwipeOffset;
		}
		if (TempMovingX > TemppSwipeSizeMax + pSwipeOffset)
		{
			TempMovingX = TemppSwipeSizeMax + pSwipeOffset;
		}
		if (TempMovingZ > TemppSwipeSizeMax + pSwipeOffset)
		{
			TempMovingZ = TemppSwipeSizeMax + pSwipeOffset;
		}
		TransformCameraParent.localPosition = new Vector3(TempMovingX, TransformCameraParent.localPosition.y, TempMovingZ);
	}
	private void NewOnCheckTiltGesture(float pPinchPosition)
	{
		// Pitch is interpolated over the overshoot range: z = -90 gives CameraTiltAngleMax (375,
		// the same pitch as 15), z = -20 gives 330, and z = -50 gives 375 - (40/70) * 45 ≈ 349.3.
		TempPinchRate = (pPinchPosition - pPinchValueMin + pPinchOffset) / (2 * pPinchOffset + pPinchValueMax - pPinchValueMin);
		TempPinchRate = CameraTiltAngleMax - TempPinchRate * (CameraTiltAngleMax - CameraTiltAngleMin);
		// Only the pitch comes from z; yaw and roll are copied from the camera itself, not from
		// the rotation point.
		TransformCameraRotationPoint.transform.localEulerAngles = new Vector3(TempPinchRate, TransformCamera.localEulerAngles.y, TransformCamera.localEulerAngles.z);
	}
	private void UpdateCameraRotatePosition()
	{
		if (pRoateCameraNeedUpdate)
		{
			// Steps the parent's yaw toward pRotateEuler by pRotateBackRate and snaps on crossing;
			// localEulerAngles.y reads back in 0 to 360, so a yaw of -10 is read as 350 and
			// stepped downward.
			pTempRotateValue = TransformCameraParent.localEulerAngles.y;
			if (pTempRotateValue > pRotateEuler)
			{
				pTempRotateValue -= pRotateBackRate;
				if (pTempRotateValue <= pRotateEuler)
				{
					pTempRotateValue = pRotateEuler;
					pRoateCameraNeedUpdate = false;
				}
			}
			else if (pTempRotateValue < pRotateEuler)
			{
				pTempRotateValue += pRotateBackRate;
				if (pTempRotateValue >= pRotateEuler)
				{
					pTempRotateValue = pRotateEuler;
					pRoateCameraNeedUpdate = false;
				}
			}

			if (pTempRotateValue == pRotateEuler)
			{
				pRoateCameraNeedUpdate = false;
			}
		}
		// The write sits outside the flag check, so every call sets the yaw to pTempRotateValue,
		// even after the spring has finished.
		TransformCameraParent.transform.localEulerAngles = new Vector3(TransformCameraParent.localEulerAngles.x, pTempRotateValue, TransformCameraParent.localEulerAngles.z);
	}
	private void OnCheckRotateLimit()
	{
		// The comparison is exact, so any yaw not exactly equal to pRotateEuler requests a
		// spring-back.
		if (TransformCameraParent.localEulerAngles.y != pRotateEuler)
		{
			pRoateCameraNeedUpdate = true;
		}
	}
	void RotateGestureDetectedHandler(float pAmount)
	{
		pAmount *= pRotateRate;
		// After scaling by pRotateRate, yaw is clamped to pRotateEuler ± pRotateOffset, which is
		// 75 to 105 with the defaults.
		pTempRotateValue = Mathf.Clamp(TransformCameraParent.transform.localEulerAngles.y + pAmount, pRotateEuler - pRotateOffset, pRotateEuler + pRotateOffset);
		TransformCameraParent.transform.localEulerAngles = new Vector3(TransformCameraParent.localEulerAngles.x, pTempRotateValue, TransformCameraParent.localEulerAngles.z);
	}
}
