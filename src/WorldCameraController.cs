/*
 * Moves a camera by driving four stacked ancestor transforms: movement on the world plane, a
 * perspective offset, rotation, then zoom along local z. Swipe, pinch and tilt gesture callbacks
 * only store input values. Update then applies friction, the zoom spring, rotation, perspective
 * offset and movement clamping in that order each frame. TweenTo starts a coroutine that lerps the
 * same state toward a WorldCameraSetup, SetupCamera applies a setup at once, and CopyCameraSetup
 * reads one back. Awake must resolve the transforms before any of this runs, so SetupCamera and
 * CopyCameraSetup call it themselves and a flag keeps it to one pass.
 */
using System.Collections;
using JALVEDOR.Util;
using UnityEngine;
using Time = UnityEngine.Time;

public class WorldCameraController : MonoBehaviour
{
	[SerializeField] private float movementSpeed = 0.001f;
	[SerializeField] private float zoomSmoothTime = 0.1f;

	/// <summary>
	/// Lower bound of the tilt-gesture clamp; it is zero unless set in the inspector.
	/// </summary>
	[SerializeField] private float CameraTiltMin;
	[SerializeField] private float cameraTiltTime = 0.1f;
	/// <summary>
	/// Zoom values are local z positions and are negative, so nearer means larger. The soft limits
	/// are where the zoom spring pulls back, and the hard limits are an absolute clamp.
	/// </summary>
	[SerializeField] private float cameraSoftLimitFar = -75.5f;
	[SerializeField] private float cameraSoftLimitNear = -25f;
	[SerializeField] private float cameraHardLimitFar = -80f;
	[SerializeField] private float cameraHardLimitNear = -20f;
	
	[SerializeField] private float cameraHorizontalRotation;

	[SerializeField] private float MouseRotationParameter = 0.823f;
	[SerializeField] private float MousePerspectiveOffsetParameter = 0.043f;
	[SerializeField] private float CameraMovementAreaSizeParameter = 0.45f;

	[SerializeField] private float CameraTiltMax = 45f;
	[SerializeField] private float CameraTiltFactor = 75f;

	public bool ShouldLimitMovement = true;

	/// <summary>
	/// Tilt-gesture weight at the soft far and soft near limits; UpdateCameraRotate blends between
	/// them by zoom.
	/// </summary>
	private float CameraTiltInterpolationZoomOut = 0.3f;
	private float CameraTiltInterpolationZoomIn = 1f;

	protected Transform TransformZoom;
	protected Transform TransformRotation;
	protected Transform TransformMovement;
	protected Transform TransformPerspectiveOffset;

	protected float movementFriction = 2f;
	protected float movementInputMax = 30f;
	protected float movementInputMin = 1.5f;

	/// <summary>
	/// Gesture tilt in degrees before the zoom weighting. The current value is smoothed toward the
	/// target, so neither value is the final pitch.
	/// </summary>
	private float cameraTiltCurrentValue;
	private float cameraTiltTargetValue;
	private float cameraTiltInterpolationCurrentValue;

	private float cameraTiltVelocity;
	private float cameraTiltInterpolationVelocity;

	protected float movementInputX;
	protected float movementInputY;
	protected Vector3 zoomVelocity;
	/// <summary>
	/// zoomInput is a one-shot delta that UpdateCameraZoomSpring consumes. zoomInputAccumulated is
	/// the target z, and the cooldown delays the soft-limit spring after a pinch.
	/// </summary>
	protected float zoomInput;
	protected float zoomInputAccumulated;
	protected float zoomCooldownTimer;

	protected bool IsListeningToGestures;

	protected float MovementX;
	protected float MovementZ;

	[SerializeField]
	private WorldCameraSetup cameraSetup;

	/// <summary>
	/// Lets Awake be re-entered from SetupCamera and CopyCameraSetup without subscribing again or
	/// re-reading the hierarchy.
	/// </summary>
	private bool wasCameraAwakened;

	public bool IsTweening
	{
		get
		{
			return tweeningInfo != null && tweeningInfo.isTweening;
		}
	}

	private class TweeningInfo
	{
		public WorldCameraSetup setup;
		public float duration;
		public System.Action<WorldCameraController> callback;
		/// <summary>
		/// The running coroutine polls this flag; clearing it ends the loop on its next resume.
		/// </summary>
		public bool isTweening;
	}
	private TweeningInfo tweeningInfo;

	private void Awake()
	{
		if (!wasCameraAwakened)
		{
			FingerGesturesController.Instance.IgnoreGestures = false;
			SetGestureHandlerActive(true);

			// Needs four ancestors above this object, or the parent chain throws.
			TransformMovement = transform.parent.parent.parent.parent;
			TransformPerspectiveOffset = transform.parent.parent.parent;
			TransformRotation = transform.parent.parent;
			TransformZoom = transform.parent;
			// Seeds the target from the current zoom so the first spring update does not jump.
			zoomInputAccumulated = TransformZoom.localPosition.z;
			wasCameraAwakened = true;

			// SetupCamera calls Awake again, but the flag is already set, so this does not
			// recurse.
			if (cameraSetup != null)
			{
				SetupCamera(cameraSetup);
			}
		}
	}

	private bool DoReferenceObjectsExist()
	{
		bool succeed = (TransformZoom != null) && (TransformRotation != null) && (TransformMovement != null)
			&& (TransformPerspectiveOffset != null);
		return succeed;
	}

	/// <summary>
	/// Called every frame to constrain camera movements.
	/// Should only be called after controller is done calculating motion.
	/// returns if the view constraint has changed the current view
	/// </summary>
	public bool ApplyExtraViewConstraints(float pMinTilt, float pClosestZoom, float pFarthestZoom)
	{
		// The target tilt is tested because the current value still lags behind it. Example: with
		// pClosestZoom -30, a zoom of -27 is reset to -30 and the method returns true.
		bool hasClosedOff =  false; // used to see if any view constraint has changed current view

		// view constraint check for angles/tilt
		if (cameraTiltTargetValue < pMinTilt)
		{
			hasClosedOff = true;
			// tilt is too close to horizontal thus we need to correct it
			// BEWARE, tiltCurrentValue does not represent the actual angle and should not be used in comparison!
			cameraTiltTargetValue = pMinTilt;
		}

		// view constraint check for zoom
		if (zoomInputAccumulated > pClosestZoom) // too close is greater
		{
			zoomInputAccumulated = pClosestZoom;
			zoomInput = 0f; // momentum may have changed prior to constraint application thus will cause issue if not reset
			hasClosedOff = true;
		}
		if (zoomInputAccumulated < pFarthestZoom) // too far is a smaller magnitude
		{
			zoomInputAccumulated = pFarthestZoom;
			zoomInput = 0f; // momentum may have changed prior to constraint application thus will cause issue if not reset
			hasClosedOff = true;
		}

		return hasClosedOff;
	}

	/// <summary>
	/// Used to cancel out tweening if we have to
	/// </summary>
	public void CancelTweening(bool pIgnoreCallback = true)
	{
		// The coroutine holds the same TweeningInfo, so it sees the cleared flag and leaves its
		// loop. If pIgnoreCallback is false, the callback stays set and still runs when the
		// coroutine finishes.
		if (IsTweening)
		{
			tweeningInfo.isTweening = false;
			if (pIgnoreCallback)
			{
				tweeningInfo.callback = null;
			}
			tweeningInfo = null;
		}
	}

	public void TweenTo(WorldCameraSetup pSetup, float pDuration, System.Action<WorldCameraController> pCallback)
	{
		// first make sure all reference objects are kosher
		bool succeed = DoReferenceObjectsExist();
		// If any transform is missing the tween is skipped and the callback never runs.
		if (succeed)
		{
			// if we were tweening before we now cancel without running a callback!
			CancelTweening(true);

			// now tween
			if (!IsTweening)
			{
				tweeningInfo = new TweeningInfo();
				tweeningInfo.setup = pSetup;
				tweeningInfo.callback = pCallback;
				tweeningInfo.duration = pDuration;

				// The coroutine runs on a different object, so it lives past this component.
				// OnDestroy cancels it for that reason.
				MonoBehaviourUtility.Instance.StartCoroutine(TweenCameraTo(tweeningInfo));
			}
		}
	}

	// meant to be called as a coroutine
	private IEnumerator TweenCameraTo(TweeningInfo pTweeningInfo)
	{
		// Snapshot of the starting values that every frame lerps from.
		WorldCameraSetup originalSetup = ScriptableObject.CreateInstance<WorldCameraSetup>();

		float startTime = Time.time;
		var localTweeningInfo = pTweeningInfo;
		localTweeningInfo.isTweening = true;

		// reset these as despite lerps still continues!
		movementInputX = 0f;
		movementInputY = 0f;
		zoomInput = 0f;

		// harvest current camera values
		CopyCameraSetup(originalSetup);

		Vector3 positionVelocity = Vector3.zero;

		// The loop ends when cancelled, when IsCameraSetup finds every value within tolerance, or
		// at the clamp break below.
		while (localTweeningInfo.isTweening && !IsCameraSetup(localTweeningInfo.setup))
		{
			// Mathf.Lerp clamps t to 1, so values hold at the target once the duration has passed.
			// Example: a 2 s tween after 0.5 s gives 0.25, and a zero duration snaps on the first
			// frame.
			float lerpTime = localTweeningInfo.duration > 0f ? (Time.time - startTime) / localTweeningInfo.duration : 1f;
			
			// lerp zoom
			zoomInputAccumulated = Mathf.Lerp(originalSetup.zoomInputAccumulated, localTweeningInfo.setup.zoomInputAccumulated, lerpTime);
			Vector3 newZoomPosition = new Vector3(0f, 0f, zoomInputAccumulated);
			TransformZoom.localPosition = newZoomPosition;
			
			// lerp tilt
			cameraTiltCurrentValue = Mathf.Lerp(originalSetup.cameraTiltCurrentValue, localTweeningInfo.setup.cameraTiltCurrentValue, lerpTime);
			// Matching the target keeps UpdateCameraRotate's SmoothDamp from pulling the lerped
			// tilt back toward an old target.
			cameraTiltTargetValue = cameraTiltCurrentValue;
			
			// lerp horizontal angle
			cameraHorizontalRotation = Mathf.Lerp(originalSetup.cameraHorizontalRotation, 
			                                      localTweeningInfo.setup.cameraHorizontalRotation, 
			                                      lerpTime);
			
			// update camera tilt
			UpdateCameraRotate();
			
			// offset perspective
			UpdateCameraPerspectiveOffset();
			
			// smooth position
			TransformMovement.position = Vector3.SmoothDamp(TransformMovement.position, 
			                                                localTweeningInfo.setup.transformMovementPosition, 
			                                                ref positionVelocity, 
			                                                (localTweeningInfo.duration) * 0.5f);

			bool clampX, clampY;
			// Clamping each frame can keep the position outside the target, so once the duration
			// has passed a clamped position ends the loop.
			MovementLimitCheck(out clampX, out clampY);
			if (lerpTime >= 1f && (clampX || clampY))
			{
				break;
			}
			
			yield return null;
		}

		// make sure we've ended correctly
		localTweeningInfo.isTweening = false;
		
		if (localTweeningInfo.callback != null)
		{
			localTweeningInfo.callback(this);
		}
	}

	// helper method to check to see if we're done tweening or not
	private bool IsCameraSetup(WorldCameraSetup pSetup)
	{
		// The position tolerance is a squared distance, so 0.01 allows 0.1 units.
		bool succeed = (Mathf.Abs(pSetup.cameraTiltCurrentValue - cameraTiltCurrentValue) < 0.001f)
			&& ((pSetup.transformMovementPosition - TransformMovement.position).sqrMagnitude < 0.01f)
				&& (Mathf.Abs(pSetup.zoomInputAccumulated - zoomInputAccumulated) < 0.001f) 
					&& (Mathf.Abs(pSetup.cameraHorizontalRotation - cameraHorizontalRotation) < 0.001f);

		return succeed;
	}

	/// <summary>
	/// This is used in some cutting when we've to load or unload the game.
	/// </summary>
	public void SetupCamera(WorldCameraSetup pSetup)
	{
		// Resolves the transforms when this runs before Unity's own Awake.
		Awake();

		// reset
		movementInputX = 0f;
		movementInputY = 0f;
		zoomInput = 0f;

		// set default values (not the "target values" inside functions as these may need some smoothening)
		zoomInputAccumulated = pSetup.zoomInputAccumulated;
		Vector3 newZoomPosition = new Vector3(0f, 0f, zoomInputAccumulated);
		// Writes the zoom position directly, skipping the spring's SmoothDamp, so there is no
		// animated approach.
		TransformZoom.localPosition = newZoomPosition;
		
		cameraTiltCurrentValue = pSetup.cameraTiltCurrentValue;
		cameraTiltTargetValue = cameraTiltCurrentValue;
		
		cameraHorizontalRotation = pSetup.cameraHorizontalRotation;
		
		// update tilt
		UpdateCameraRotate();
		
		// set perspective
		UpdateCameraPerspectiveOffset();
		
		// set position
		TransformMovement.position = pSetup.transformMovementPosition;
		bool clampOnX;
		bool clampOnZ;
		// Clamps the new position to the movement area for the new zoom; the flags are not used.
		MovementLimitCheck(out clampOnX, out clampOnZ);
	}

	/// <summary>
	/// Writes out the four values that SetupCamera and TweenTo consume.
	/// </summary>
	public void CopyCameraSetup(WorldCameraSetup pSetup)
	{
		Awake();

		pSetup.zoomInputAccumulated = zoomInputAccumulated;
		pSetup.transformMovementPosition = TransformMovement.position;
		pSetup.cameraTiltCurrentValue = cameraTiltCurrentValue;
		pSetup.cameraHorizontalRotation = cameraHorizontalRotation;
	}

	private void Update()
	{
		// Order matters: rotation, offset and movement limits all read the zoom transform's z,
		// which the spring has just updated. Holding F freezes the camera.
		if (!IsTweening && !Input.GetKey(KeyCode.F)) {
			ApplyFriction();
			UpdateCameraZoomSpring(false);
			UpdateCameraRotate();
			UpdateCameraPerspectiveOffset();
			UpdateCameraMove();
		}
	}

	private void OnDestroy()
	{
		CancelTweening(true);
		// The gesture delegates are static, so unsubscribing drops their reference to this
		// destroyed controller.
		SetGestureHandlerActive(false);
	}

	public void SetGestureHandlerActive(bool pIsActive)
	{
		// The guard prevents double subscription, which would apply each gesture twice.
		if (IsListeningToGestures != pIsActive)
		{
			if (pIsActive)
			{
				SwipeGesture.SwipeDetectedCallback += SwipeGestureDetectedHandler;
				PinchGesture.PinchDetectedCallback += PinchGestureDetectedHandler;
				TiltGesture.TiltDetectedCallback += TiltGestureDetectedHandler;
			}
			else
			{
				SwipeGesture.SwipeDetectedCallback -= SwipeGestureDetectedHandler;
				PinchGesture.PinchDetectedCallback -= PinchGestureDetectedHandler;
				TiltGesture.TiltDetectedCallback -= TiltGestureDetectedHandler;
			}

			IsListeningToGestures = pIsActive;
		}
	}

	public bool SimulateSwipeGesture(Vector2 pSwipe)
	{
		SwipeGestureDetectedHandler(pSwipe);
		// Reports whether the swipe cleared the dead zone. Example: (1,1) has a squared magnitude
		// of 2, which is below 2.25, so it returns false.
		return pSwipe.sqrMagnitude >= movementInputMin * movementInputMin;
	}
	
	public bool SimulatePincheGesture(float pPinch, bool pClampIfReachLimit)
	{
		PinchGestureDetectedHandler(pPinch);
		UpdateCameraZoomSpring(pClampIfReachLimit);

		// True when the zoom sits at or beyond either soft limit after the update, for example -76
		// or -24.
		return (zoomInputAccumulated <= cameraSoftLimitFar || zoomInputAccumulated >= cameraSoftLimitNear);
	}

	private void SwipeGestureDetectedHandler(Vector2 swipe)
	{
		Vector2 swipeMovement = swipe;

		float swipeMagnitude = swipe.magnitude;
		// Example: (40,30) has a magnitude of 50 and is scaled to (24,18); a magnitude below 1.5
		// becomes zero.
		if (swipeMagnitude > movementInputMax)
		{
			swipeMovement = swipeMovement.normalized * movementInputMax;
		}
		else if (swipeMagnitude < movementInputMin)
		{
			swipeMovement = Vector2.zero;
		}

		// Zoom z is negative, so this flips direction and scales speed with distance. Example: x
		// 24 at z -50 gives 24 × 0.001 × -50 = -1.2.
		movementInputX = swipeMovement.x * movementSpeed * TransformZoom.localPosition.z;
		movementInputY = swipeMovement.y * movementSpeed * TransformZoom.localPosition.z;
	}

	private void TiltGestureDetectedHandler(float amount)
	{
		// Amount is TiltGesture's screen-height fraction. Example: -0.1 × 75 adds -7.5 degrees to
		// the target.
		cameraTiltTargetValue += amount * CameraTiltFactor;
		if (this.ShouldLimitMovement)
		{
			cameraTiltTargetValue = Mathf.Clamp(cameraTiltTargetValue, this.CameraTiltMin, this.CameraTiltMax);
		}
	}

	private void PinchGestureDetectedHandler(float amount)
	{
		// The 30×deltaTime factor normalises to a 30 fps frame, and the width is capped at 1024.
		// Example: amount 10 at 1/30 s on a 2048-wide screen gives 10 × 500 × 1 / 1024 ≈ 4.9.
		zoomInput = (amount * 500f * (30f * Time.deltaTime)) / Mathf.Min(Screen.width, 1024);
		zoomCooldownTimer = 0.1f;
	}

	private void ApplyFriction()
	{
		if (movementInputX != 0f)
		{
			SpringDampen(ref movementInputX, movementFriction, Time.deltaTime);
			// Snapping to zero ends the decay tail, which would otherwise never reach zero.
			if (Mathf.Abs(movementInputX) <= 0.0075f) {
				movementInputX = 0f;
			}
		}
		if (movementInputY != 0f)
		{
			SpringDampen(ref movementInputY, movementFriction, Time.deltaTime);
			if (Mathf.Abs(movementInputY) <= 0.0075f) {
				movementInputY = 0f;
			}
		}
	}

	/// <summary>
	/// Decays per millisecond by 1 - strength/1000. With strength 2 and 16 ms this gives 0.998^16 ≈
	/// 0.968. The return value is the geometric sum of the decay times 0.06, which ApplyFriction
	/// ignores. deltaTime is capped at 1 s.
	/// </summary>
	public static float SpringDampen(ref float velocity, float strength, float deltaTime)
	{
		if (deltaTime > 1f) deltaTime = 1f;

		float dampeningFactor = 1f - strength * 0.001f;
		int ms = Mathf.RoundToInt(deltaTime * 1000f);
		float totalDampening = Mathf.Pow(dampeningFactor, ms);

		float remainingMomentum = velocity * ((totalDampening - 1f) / Mathf.Log(dampeningFactor));
		velocity = velocity * totalDampening;
		return remainingMomentum * 0.06f;
	}

	protected virtual void UpdateCameraMove()
	{
		float majorAxisMovement = movementInputX;
		float minorAxisMovement = movementInputY;
		// Input is mapped at 45 degrees onto the world axes: x = X - Y and z = X + Y. Example: X
		// 1, Y 0 moves along (1,0,1) × 30×deltaTime.
		Vector3 movement = new Vector3(majorAxisMovement - minorAxisMovement, 0f, majorAxisMovement + minorAxisMovement) * (30f * Time.deltaTime);
		TransformMovement.position += movement;

		// re-clamp localPosition
		bool clampOnX = false, clampOnZ = false;
		MovementLimitCheck(out clampOnX, out clampOnZ);

		// hacky way to stop momentum when reach boundary limit
		if (clampOnX) movementInputX = 0f;
		// A clamped axis loses its momentum, so it stops pushing against the edge.
		if (clampOnZ) movementInputY = 0f;
	}

	protected void MovementLimitCheck(out bool clampOnX, out bool clampOnZ)
	{
		// compute movement area size
		float zoomProgress = Mathf.Max(TransformZoom.localPosition.z - cameraSoftLimitFar, 0f);
		float movementAreaSize = zoomProgress * CameraMovementAreaSizeParameter;

		// compute new position
		float newPositionX = TransformMovement.position.x;
		float newPositionZ = TransformMovement.position.z;

		if (this.ShouldLimitMovement)
		{
			newPositionX = Mathf.Clamp(newPositionX, -movementAreaSize, movementAreaSize);
			newPositionZ = Mathf.Clamp(newPositionZ, -movementAreaSize, movementAreaSize);
		}

		// check if need to clamp
		clampOnX = TransformMovement.position.x != newPositionX;
		clampOnZ = TransformMovement.position.z != newPositionZ;

		// set new position
		TransformMovement.position = new Vector3(newPositionX, TransformMovement.position.y, newPositionZ);
	}

	private void UpdateCameraZoomSpring(bool pClampToSoftLimit = false)
	{
		zoomInputAccumulated += zoomInput;
		zoomInput = 0f;

		if (this.ShouldLimitMovement)
		{
			// The hard clamp always applies when limited. Beyond the soft range, the caller either
			// snaps to it or, once the pinch cooldown expires, springs back. Example: -78 is drawn
			// toward -75.5.
			zoomInputAccumulated = Mathf.Clamp(zoomInputAccumulated, this.cameraHardLimitFar, this.cameraHardLimitNear);

			if (pClampToSoftLimit)
			{
				zoomInputAccumulated = Mathf.Clamp(zoomInputAccumulated, this.cameraSoftLimitFar, this.cameraSoftLimitNear);
			}
			else
			{
				zoomCooldownTimer = Mathf.Max(zoomCooldownTimer - Time.deltaTime, 0f);
				if (zoomCooldownTimer <= 0f)
				{
					if (zoomInputAccumulated < cameraSoftLimitFar)
					{
						zoomInputAccumulated = NGUIMath.SpringLerp(zoomInputAccumulated, cameraSoftLimitFar, 16f, Time.deltaTime);
					}
					else if (zoomInputAccumulated > cameraSoftLimitNear)
					{
						zoomInputAccumulated = NGUIMath.SpringLerp(zoomInputAccumulated, cameraSoftLimitNear, 16f, Time.deltaTime);
					}
				}
			}
		}

		Vector3 newZoomPosition = new Vector3(0f, 0f, zoomInputAccumulated);
		// zoomInputAccumulated is the target; the transform lags it over zoomSmoothTime.
		TransformZoom.localPosition = Vector3.SmoothDamp(TransformZoom.localPosition, newZoomPosition, ref zoomVelocity, zoomSmoothTime);
	}
	
	private void UpdateCameraRotate()
	{
		cameraTiltCurrentValue = Mathf.SmoothDamp(cameraTiltCurrentValue, cameraTiltTargetValue, ref cameraTiltVelocity, cameraTiltTime);
		// Base pitch comes from zoom. Example: z -50 × 0.823 ≈ 41.2 degrees.
		float newTilt = -TransformZoom.localPosition.z * MouseRotationParameter;

		// lerp tilt factor
		float smoothClampedZoom = Mathf.Clamp(zoomInputAccumulated, this.cameraSoftLimitFar, this.cameraSoftLimitNear);
		// Weight runs linearly from 0.3 at the soft far limit to 1 at the soft near limit.
		// Example: z -50 gives (25.5 × 1 + 25 × 0.3) / 50.5 ≈ 0.65.
		float newTiltInterpolation = ((smoothClampedZoom - this.cameraSoftLimitFar) * CameraTiltInterpolationZoomIn
									  + (this.cameraSoftLimitNear - smoothClampedZoom) * 
		                                  CameraTiltInterpolationZoomOut) / 
			(this.cameraSoftLimitNear - this.cameraSoftLimitFar);
		newTiltInterpolation = cameraTiltInterpolationCurrentValue 
			= Mathf.SmoothDamp(cameraTiltInterpolationCurrentValue, newTiltInterpolation, 
			                   ref this.cameraTiltInterpolationVelocity, this.zoomSmoothTime);
		
		// calculate final angle
		newTilt += cameraTiltCurrentValue * newTiltInterpolation;

		// set as final angle
		TransformRotation.localEulerAngles = new Vector3(newTilt, cameraHorizontalRotation, 0f);
	}

	private void UpdateCameraPerspectiveOffset()
	{
		// Example: z -50 × 0.043 = -2.15, giving an offset of (-2.15, 0, 2.15).
		float perspectiveOffset = TransformZoom.localPosition.z * MousePerspectiveOffsetParameter;
		TransformPerspectiveOffset.localPosition = new Vector3(perspectiveOffset, 0f, -perspectiveOffset);
	}
}
