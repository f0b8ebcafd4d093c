using System;

namespace JALVEDOR.UI
{
	/// <summary>
	/// Inteface for objects that can move in and out of the screen. This is usually a dark texture used when opening modal windows in order to occlude the background
	/// </summary>
	public interface IScreenOverlay
	{
		// Hides the overlay immediatelly
		void HideOverlayImmediately();

		// Makes the overlay visible immediatelly
		void ShowOverlayImmediately();

		// Performs the animation to hide the overlay
		void HideOverlay(Action callbackWhenDone);

		// Performs the animation to show the overlay
		void ShowOverlay(Action callbackWhenDone);
	}

}
