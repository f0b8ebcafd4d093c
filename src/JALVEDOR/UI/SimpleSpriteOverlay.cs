/*
 * Overlay that shows a UI sprite over gameplay and disables gesture input while it is visible.
 * ShowOverlay fades the sprite from transparent to half alpha over 0.2 seconds. The other methods
 * just toggle the sprite and input, and the base class delivers any callback at the end of the
 * frame.
 */
namespace JALVEDOR.UI
{
	public class SimpleSpriteOverlay : SimpleGameplayOverlay
	{
		UISprite mOverlaySprite;

		public SimpleSpriteOverlay(UISprite pOverlaySprite)
		{
			mOverlaySprite = pOverlaySprite;
			NGUITools.SetActive(mOverlaySprite.gameObject, false);
		}

		public override void HideOverlay(System.Action callbackWhenDone)
		{
			NGUITools.SetActive(mOverlaySprite.gameObject, false);
			FingerGesturesController.Instance.enabled = true;
			base.HideOverlay(callbackWhenDone);
		}

		public override void ShowOverlay(System.Action callbackWhenDone)
		{
			NGUITools.SetActive(mOverlaySprite.gameObject, true);
			// Reset to 0 so every show fades from fully transparent, even after an earlier tween.
			mOverlaySprite.alpha = 0;
			TweenAlpha.Begin(mOverlaySprite.gameObject, 0.2f, 0.5f);
			FingerGesturesController.Instance.enabled = false;
			base.ShowOverlay(callbackWhenDone);
		}

		public override void HideOverlayImmediately()
		{
			NGUITools.SetActive(mOverlaySprite.gameObject, false);
			FingerGesturesController.Instance.enabled = true;
			base.HideOverlayImmediately();
		}

		public override void ShowOverlayImmediately()
		{
			NGUITools.SetActive(mOverlaySprite.gameObject, true);
			FingerGesturesController.Instance.enabled = false;
			base.ShowOverlayImmediately();
		}
	}
}
