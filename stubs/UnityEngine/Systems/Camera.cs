// Stand-in for the Unity engine: Camera (a real perspective/orthographic projection from the camera's transform onto
// the Screen or its target texture; rendering is a no-op) and CameraClearFlags.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum CameraClearFlags
	{
		Skybox = 1,
		Color = 2,
		SolidColor = 2,
		Depth = 3,
		Nothing = 4,
	}

	/// <summary>
	/// A camera: projects world points to viewport (0..1) and screen (pixel) points and back. View space is the
	/// camera's position and rotation (scale ignored), looking along its forward (+z) axis. Viewport/screen z is the
	/// distance in front of the camera in world units.
	/// </summary>
	public class Camera : Behaviour
	{
		private static Camera mainCamera;

		private float aspectValue;
		private bool aspectSet;

		public float fieldOfView { get; set; } = 60f;
		public float nearClipPlane { get; set; } = 0.3f;
		public float farClipPlane { get; set; } = 1000f;
		public bool orthographic { get; set; }
		public float orthographicSize { get; set; } = 5f;
		public float depth { get; set; }
		public int cullingMask { get; set; } = -1;
		public int eventMask { get; set; } = -1;
		public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
		public Color backgroundColor { get; set; } = new Color(0.19f, 0.3f, 0.47f, 0f);
		/// <summary>The part of the screen drawn to, in viewport units (0..1).</summary>
		public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);
		public RenderTexture targetTexture { get; set; }

		/// <summary>
		/// The camera set as main, else the first enabled camera tagged "MainCamera", else the first enabled camera; null
		/// when none.
		/// </summary>
		public static Camera main
		{
			get {
				if (IsLive(mainCamera)) {
					return mainCamera;
				}
				List<Camera> live = Live();
				foreach (Camera camera in live) {
					if (camera.CompareTag("MainCamera")) {
						return camera;
					}
				}
				return live.Count > 0 ? live[0] : null;
			}
			set { mainCamera = value; }
		}

		/// <summary>The enabled cameras in active objects.</summary>
		public static Camera[] allCameras { get { return Live().ToArray(); } }

		public static int allCamerasCount { get { return Live().Count; } }

		/// <summary>The pixel rectangle drawn to: rect scaled by the screen (or target texture) size.</summary>
		public Rect pixelRect
		{
			get {
				float targetWidth = targetTexture != null ? targetTexture.width : Screen.width;
				float targetHeight = targetTexture != null ? targetTexture.height : Screen.height;
				Rect r = rect;
				return new Rect(r.x * targetWidth, r.y * targetHeight, r.width * targetWidth, r.height * targetHeight);
			}
		}

		public float pixelWidth { get { return pixelRect.width; } }
		public float pixelHeight { get { return pixelRect.height; } }

		/// <summary>Width over height: the pixel rectangle's unless set.</summary>
		public float aspect
		{
			get {
				if (aspectSet) {
					return aspectValue;
				}
				float h = pixelHeight;
				return h > 0f ? pixelWidth / h : 1f;
			}
			set {
				aspectValue = value;
				aspectSet = true;
			}
		}

		public void ResetAspect() { aspectSet = false; }

		/// <summary>Nothing is drawn.</summary>
		public void Render() { }

		public Vector3 WorldToViewportPoint(Vector3 pPosition)
		{
			Vector3 local = Quaternion.Inverse(transform.rotation) * (pPosition - transform.position);
			float halfHeight;
			float halfWidth;
			HalfExtentsAt(local.z, out halfWidth, out halfHeight);
			return new Vector3(0.5f + 0.5f * local.x / halfWidth, 0.5f + 0.5f * local.y / halfHeight, local.z);
		}

		public Vector3 ViewportToWorldPoint(Vector3 pPosition)
		{
			float halfHeight;
			float halfWidth;
			HalfExtentsAt(pPosition.z, out halfWidth, out halfHeight);
			Vector3 local = new Vector3((pPosition.x - 0.5f) * 2f * halfWidth, (pPosition.y - 0.5f) * 2f * halfHeight, pPosition.z);
			return transform.position + transform.rotation * local;
		}

		public Vector3 WorldToScreenPoint(Vector3 pPosition) { return ViewportToScreenPoint(WorldToViewportPoint(pPosition)); }

		public Vector3 ScreenToWorldPoint(Vector3 pPosition) { return ViewportToWorldPoint(ScreenToViewportPoint(pPosition)); }

		public Vector3 ViewportToScreenPoint(Vector3 pPosition)
		{
			Rect r = pixelRect;
			return new Vector3(r.x + pPosition.x * r.width, r.y + pPosition.y * r.height, pPosition.z);
		}

		public Vector3 ScreenToViewportPoint(Vector3 pPosition)
		{
			Rect r = pixelRect;
			return new Vector3((pPosition.x - r.x) / r.width, (pPosition.y - r.y) / r.height, pPosition.z);
		}

		/// <summary>The ray from the near clip plane through a viewport point (perspective: from the eye's direction).</summary>
		public Ray ViewportPointToRay(Vector3 pPosition)
		{
			Vector3 onNear = ViewportToWorldPoint(new Vector3(pPosition.x, pPosition.y, nearClipPlane));
			if (orthographic) {
				return new Ray(onNear, transform.rotation * Vector3.forward);
			}
			return new Ray(onNear, (onNear - transform.position).normalized);
		}

		public Ray ScreenPointToRay(Vector3 pPosition) { return ViewportPointToRay(ScreenToViewportPoint(pPosition)); }

		/// <summary>Half the view's width and height at a distance in front of the camera.</summary>
		private void HalfExtentsAt(float pDistance, out float pHalfWidth, out float pHalfHeight)
		{
			if (orthographic) {
				pHalfHeight = orthographicSize;
			} else {
				pHalfHeight = Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad) * pDistance;
			}
			pHalfWidth = pHalfHeight * aspect;
		}

		private static bool IsLive(Camera pCamera)
		{
			return pCamera != null && pCamera.isActiveAndEnabled;
		}

		/// <summary>The enabled cameras on active scene objects (not prefab templates), in creation order.</summary>
		private static List<Camera> Live()
		{
			List<Camera> live = new List<Camera>();
			foreach (Camera camera in FindObjectsOfType<Camera>()) {
				if (camera.enabled) {
					live.Add(camera);
				}
			}
			return live;
		}
	}
}
