/*
 * Represents one menu button that shows an icon, optional primary and secondary cost labels and a
 * name, and forwards clicks to a stored callback. The callback can be switched off without
 * removing it. A setup method must run before a click does anything, because the callback starts
 * unset.
 */
namespace JALVEDOR.ZenriTia.UI
{
	using System;
	using UnityEngine;

	/// <summary>
	/// TargetFollowingMenuButton Contains all ui elements and helpers to produce
	/// a TargetFollowingMenuButton based on the button prefab. This class should be
	/// attached to the root of the button prefab
	/// </summary>
	public class TargetFollowingMenuButton : MonoBehaviour
	{
		private Action ButtonClickedCallback;
		/// <summary>
		/// When false, ButtonClicked ignores clicks but keeps the stored callback.
		/// </summary>
		[SerializeField]
		private bool isPlayingCallback = true;

		[SerializeField]
		private UISprite ButtonIcon;

		[SerializeField]
		private UISprite CurrencyIcon;
		[SerializeField]
		private UILabel CurrencyLabel;

		[SerializeField]
		private UISprite SecondaryCurrencyIcon;
		[SerializeField]
		private UILabel SecondaryCurrencyLabel;

		[SerializeField]
		private UILabel NameLabel;

		[SerializeField]
		private GameObject UIFXroot;
		[SerializeField]
		private GameObject UIFXprefab;

		/// <summary>
		/// Setup for a button with no cost: both currency icons are hidden and their labels
		/// emptied.
		/// </summary>
		public void SetupButton(string pIconSpriteName, Action ClickCallback)
		{
			this.ButtonIcon.spriteName = pIconSpriteName;

			NGUITools.SetActive(this.CurrencyIcon.gameObject, false);
			this.CurrencyLabel.text = string.Empty;
			NGUITools.SetActive(this.SecondaryCurrencyIcon.gameObject, false);
			this.SecondaryCurrencyLabel.text = string.Empty;

			this.ButtonClickedCallback = ClickCallback;
		}

		/// <summary>
		/// Each currency icon is shown only when its sprite name is non-empty. Amounts use N0
		/// formatting, so 12500 shows with group separators and no decimals. Each call with
		/// pUifxIsOn adds another effect instance under UIFXroot.
		/// </summary>
		public void SetupButton(string pIconSpriteName, string pCurrencySpriteName, int pCurrencyAmount, Action ClickCallback, bool pUifxIsOn = false, string pSecondaryCurrencySpriteName = "", int pSecondaryCurrencyAmount = 0)
		{
			this.ButtonIcon.spriteName = pIconSpriteName;

			this.CurrencyIcon.spriteName = pCurrencySpriteName;
			this.CurrencyIcon.MakePixelPerfect();
			NGUITools.SetActive(this.CurrencyIcon.gameObject, pCurrencySpriteName != string.Empty);
			this.CurrencyLabel.text = pCurrencyAmount.ToString("N0");

			this.SecondaryCurrencyIcon.spriteName = pSecondaryCurrencySpriteName;
			this.SecondaryCurrencyIcon.MakePixelPerfect();
			NGUITools.SetActive(this.SecondaryCurrencyIcon.gameObject, pSecondaryCurrencySpriteName != string.Empty);
			this.SecondaryCurrencyLabel.text = (pSecondaryCurrencySpriteName == string.Empty ? string.Empty : pSecondaryCurrencyAmount.ToString("N0"));

			this.ButtonClickedCallback = ClickCallback;

			if (pUifxIsOn)
			{
				NGUITools.AddChild(this.UIFXroot, this.UIFXprefab);
			}
		}

		public void SetName(string pName)
		{
			this.NameLabel.text = pName;
		}

		/// <summary>
		/// A null callback, such as the one the menu passes to its upgrade cancel button, makes
		/// clicks do nothing.
		/// </summary>
		public void ButtonClicked()
		{
			if (this.ButtonClickedCallback != null && this.isPlayingCallback)
			{
				this.ButtonClickedCallback.Invoke();
			}
		}

		public void EnableCallback()
		{
			this.isPlayingCallback = true;
		}

		public void DisableCallback()
		{
			this.isPlayingCallback = false;
		}

		/// <summary>
		/// Drops the callback reference so it no longer holds the objects its closure captured.
		/// </summary>
		private void OnDestroy()
		{
			this.ButtonClickedCallback = null;
		}
	}
}
