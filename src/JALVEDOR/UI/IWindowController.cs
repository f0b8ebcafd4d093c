using System;
using System.Collections.Generic;

namespace JALVEDOR.UI
{
	/// <summary>
	/// Base class for windows and dialogs. Contrary to all other behaviours inside the dialog, this one must exist at dialog creation, but is not guaranteed
	/// to be the same instance throughout the dialog's lifetime. Example: a PurchaseRequestDialog's controller might spawn an InAppPurchaseDialog, which has
	/// its own windowcontroller. So, when coming back into the purchase dialog, a different window controller would have to be used. That is why there is a
	/// WindowLoader object.
	/// </summary>
	public interface IWindowController
	{
		/// <summary>
		/// Called when all the visual elements in the menu have been completely loaded and setup.
		/// </summary>
		void SetupDialog(Dictionary<string, object> parameters, Action onSetupDone);

		/// <summary>
		/// Called after the menu has been loaded and all buttons are stable
		/// </summary>
		void BeginShowAnimation(Action onAnimationFinished);

		/// <summary>
		/// Called before the menu is going to be unloaded and all buttons deactivated
		/// </summary>
		void BeginHideAnimation(Action onAnimationFinished);

		/// <summary>
		/// Notify's the dialog if the dialog is allowed to receive input from the user
		/// Example: a popup dialog would have to disable the underlying dialog in order
		/// to block the player from interacting with it
		/// </summary>
		void EnableInput(bool pEnable);

		/// <summary>
		/// Used when the dialog has been dimmed by an overlay behind it. Useful for popup dialogs.
		/// </summary>
		void ActivateWindow(bool pActivate);

		/// <summary>
		/// Sets the clipping plane of the camera used to render this window. This can be useful to
		/// ensure that popup dialog renders in front of the overlay
		/// </summary>
		void SetCameraDepth(int pDepth);

		/// <summary>
		/// Performs cleanup
		/// </summary>
		void DestroyDialog();
	}
}
