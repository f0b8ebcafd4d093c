using System;
using JALVEDOR.UI;
using UnityEngine;

/// <summary>
/// Gameplay overlay handler.
/// Handles the fading to and fro between the gameplay view and the UI.
/// </summary>
public class GameplayOverlayHandler : MonoBehaviour, IScreenOverlay
{
	static readonly float FADE_TIME = 0.5f;

	static readonly Color DEFAULT_START_COLOR = Color.white;
	static readonly Color DEFAULT_TARGET_COLOR = new Color(0.35f, 0.35f, 0.35f);

	public Camera overlayCamera;
	public GameObject layerSprite;
	public UITexture screenTextureWidget;

	RenderTexture screenTexture = null;

	GameObject root;

	Color targetColor;
	Color currentColor;

	float lerpTime;

	Action callback;

	// ----------------------------

	void Awake()
	{
		if (root == null)
		{
			root = UIUtil.FindRootObject(overlayCamera.gameObject);
			root.SetActive(false);
		}

		enabled = false;
	}

	public void Update()
	{
		lerpTime += Time.deltaTime;

		// lerpTime grows each frame and is used as the blend factor while currentColor is also the
		// start, so the fade converges faster than linear and ends no later than FADE_TIME.
		currentColor = Color.Lerp(currentColor, targetColor, lerpTime);

		screenTextureWidget.color = currentColor;

		// Once FADE_TIME is reached the component disables itself so Update stops; the callback
		// runs only once per fade.
		if (lerpTime >= FADE_TIME)
		{
			enabled = false;

			screenTextureWidget.panel.Refresh();

			if (callback != null)
			{
				callback();
			}
		}
	}

	public void SetCameraDepth(int pDepth)
	{
		camera.depth = pDepth;
	}

	public void CaptureScreenTexture()
	{
		screenTextureWidget.mainTexture = GetScreenTexture();
	}

	public Texture GetScreenTexture()
	{
		if (screenTexture == null)
		{
			// The width and height of the texture does not really matter much, since it shows up as fullscreen anyway.
			// It's mostly a matter of performance.
			screenTexture = new RenderTexture(Screen.width, Screen.height, 16);
			screenTexture.filterMode = FilterMode.Point;
			screenTexture.useMipMap = false;
			screenTexture.Create();
		}

		// Every active camera renders into the same texture in turn, so the capture is a composite
		// of all cameras; targetTexture is reset so they draw to the screen again.
		foreach (Camera camera in Camera.allCameras)
		{
			camera.targetTexture = screenTexture;
			camera.Render();
			camera.targetTexture = null;
		}

		if (Camera.main != null)
		{
			Camera.main.targetTexture = null;
		}

		// Clearing the active render texture keeps later rendering from going into the capture.
		RenderTexture.active = null;

		return screenTexture;
	}

	public bool AreColorsEqual(Color c1, Color c2)
	{
		const float ERROR_MARGIN = 0.05f;

		if (Mathf.Abs(c1.r - c2.r) < ERROR_MARGIN
		    && Mathf.Abs(c1.g - c2.g) < ERROR_MARGIN
		    && Mathf.Abs(c1.b - c2.b) < ERROR_MARGIN)
		{
			return true;
		}
		return false;
	}

	public void ShowOverlay(Action callbackWhenDone)
	{
		// Anti-aliasing is turned off before the capture; nothing here turns it back on.
		QualitySettings.antiAliasing = 0;

		callback = callbackWhenDone;

		// Screenshots appear to be asynchronous.
		// It needs at least one frame to be rendered on capable machines and
		// up to 4 frames on slower ones
		Invoke("ShowOverlayAuxiliar", 0.01f); 
	}

	void ShowOverlayAuxiliar()
	{
		// Find correct camera
		if (root == null)
		{
			root = UIUtil.FindRootObject(overlayCamera.gameObject);
		}

		CaptureScreenTexture();

		root.SetActive(true);

		targetColor = DEFAULT_TARGET_COLOR;
		currentColor = DEFAULT_START_COLOR;
		screenTextureWidget.color = currentColor;
		screenTextureWidget.panel.Refresh();

		this.enabled = true;
		lerpTime = 0;
	}

	public void HideOverlay(Action callbackWhenDone)
	{
		// Find correct camera
		if (root == null)
		{
			root = UIUtil.FindRootObject(overlayCamera.gameObject);
		}

		root.SetActive(true);

		targetColor = DEFAULT_START_COLOR;
		currentColor = DEFAULT_TARGET_COLOR;
		screenTextureWidget.color = currentColor;

		// The overlay root stays active until the fade back to white ends; it is then deactivated
		// on a short delay, after the caller has been told.
		callback = () => 
		{ 
			Invoke("HideOverlayImmediately", 0.01f); 
			callbackWhenDone(); 
		};

		this.enabled = true;
		lerpTime = 0;
	}

	public void HideOverlayImmediately()
	{
		// Find correct camera
		if (root == null)
		{
			root = UIUtil.FindRootObject(overlayCamera.gameObject);
		}

		root.SetActive(false);
		this.enabled = false;
	}

	public void ShowOverlayImmediately()
	{
		// Find correct camera
		if (root == null)
		{
			root = UIUtil.FindRootObject(overlayCamera.gameObject);
		}

		root.SetActive(true);
		this.enabled = false;
	}
}
