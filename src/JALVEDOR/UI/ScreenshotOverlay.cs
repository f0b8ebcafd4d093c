/*
 * Gameplay overlay that freezes the view by showing a screenshot in a UI texture placed and
 * anchored like the overlay sprite. While it is shown, the main camera is switched off and gesture
 * input is disabled. Showing starts a coroutine that captures the finished frame and only then
 * swaps the texture in and turns the camera off. Hiding reverses this and destroys the screenshot.
 * The timed Show and Hide variants make the immediate switch, then let the base class run the
 * callback at the end of the frame.
 */
using System.Collections;
using UnityEngine;

namespace JALVEDOR.UI
{
	public class ScreenshotOverlay : SimpleGameplayOverlay
	{
		UITexture mOverlayDisplayer;
		Texture2D mScreenshot;

		Camera mGameplayCamera; //Not to be confused with ourGameplayOverlayDisplayerCamera

		public ScreenshotOverlay(UISprite pOverlaySprite)
		{
			var lScreenshotTextureObject = new GameObject("ScreenshotOverlay");
			lScreenshotTextureObject.transform.parent = pOverlaySprite.cachedTransform.parent;
			lScreenshotTextureObject.transform.localPosition = pOverlaySprite.cachedTransform.localPosition;
			lScreenshotTextureObject.transform.localEulerAngles = pOverlaySprite.cachedTransform.localEulerAngles;
			lScreenshotTextureObject.transform.localScale = pOverlaySprite.cachedTransform.localScale;

			mOverlayDisplayer = lScreenshotTextureObject.AddComponent<UITexture>();
			mOverlayDisplayer.shader = Shader.Find("Custom/CC_Unlit Single Texture Diffuse");
			mOverlayDisplayer.depth = 20;
			mOverlayDisplayer.topAnchor = pOverlaySprite.topAnchor;
			mOverlayDisplayer.bottomAnchor = pOverlaySprite.bottomAnchor;
			mOverlayDisplayer.leftAnchor = pOverlaySprite.leftAnchor;
			mOverlayDisplayer.rightAnchor = pOverlaySprite.rightAnchor;

			// The sprite stays hidden for good; the new texture takes its place and its anchors.
			NGUITools.SetActive(pOverlaySprite.gameObject, false);
			NGUITools.SetActive(mOverlayDisplayer.gameObject, false);

			// Captured once, so the camera that is main at construction is the one toggled later.
			mGameplayCamera = Camera.main;
		}

		public override void HideOverlay(System.Action callbackWhenDone)
		{
			HideOverlayImmediately();
			base.HideOverlay(callbackWhenDone);
		}

		public override void ShowOverlay(System.Action callbackWhenDone)
		{
			ShowOverlayImmediately();
			base.ShowOverlay(callbackWhenDone);
		}

		public override void HideOverlayImmediately()
		{
			NGUITools.SetActive(mOverlayDisplayer.gameObject, false);
			if (mScreenshot != null) UnityEngine.Object.Destroy(mScreenshot);
			mScreenshot = null;
			mGameplayCamera.gameObject.SetActive(true);
			FingerGesturesController.Instance.enabled = true;
			base.HideOverlayImmediately();
		}

		public override void ShowOverlayImmediately()
		{
			if (mScreenshot == null)
			{
				// Created on first show and reused until HideOverlayImmediately destroys it; its
				// size is fixed by the screen size at creation.
				mScreenshot = new Texture2D(Screen.width, Screen.height);
			}
			JALVEDOR.Util.MonoBehaviourUtility.Instance.StartCoroutine(RefreshScreenshot());
			FingerGesturesController.Instance.enabled = false;
			base.ShowOverlayImmediately();
		}

		IEnumerator RefreshScreenshot()
		{
			// Reading pixels needs the frame to be fully rendered, so the capture waits for the
			// end of the frame.
			yield return new WaitForEndOfFrame();
			mScreenshot.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);
			mScreenshot.Apply();

			NGUITools.SetActive(mOverlayDisplayer.gameObject, true);
			mOverlayDisplayer.mainTexture = mScreenshot;
			mGameplayCamera.gameObject.SetActive(false);
		}
	}
}
