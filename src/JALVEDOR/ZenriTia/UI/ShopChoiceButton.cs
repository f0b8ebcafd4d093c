/*
 * Forwards a click to the assigned callback with this button's shop category type, doing nothing
 * when no callback is set.
 */
using JALVEDOR.ZenriTia;
using UnityEngine;

namespace JALVEDOR.ZenriTia.UI
{
	public class ShopChoiceButton : MonoBehaviour
	{
		public delegate void ClickCallback(ShopSection.ShopCatagoryType type);

		public ShopChoiceButton.ClickCallback callback;
		public ShopSection.ShopCatagoryType ButtonType;

		private void OnClick()
		{
			if (this.callback != null)
			{
				this.callback.Invoke(this.ButtonType);
			}
		}


	}
}
