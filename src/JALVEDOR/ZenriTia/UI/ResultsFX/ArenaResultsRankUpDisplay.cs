/*
 * Shows a signed integer as a row of cloned digit sprites, centred and shrunk to fit a width
 * limit, and fades them in on Play. SetDisplay destroys the digits from any earlier call, clones
 * the template once per digit and lays the row out. Play depends on SetDisplay having run first,
 * because the fade tweens come from those clones.
 */
using System;

using UnityEngine;

namespace JALVEDOR.ZenriTia.UI.ResultsFX
{
	[Serializable]
	public class ArenaResultsRankUpDisplay
	{
		private string[] redSpriteNames = {
			"neon__0001_0", "neon__0010_1", "neon__0009_2", "neon__0008_3", "neon__0007_4", "neon__0006_5", "neon__0005_6", "neon__0004_7", "neon__0003_8", "neon__0002_9"
		};

		private const float spacingFactor = 0.5f;

		private const int WIDTH_CLAMP = 540;

		public UISprite DigitSprite;
		private UISprite[] Digits;
		
		private TweenAlpha[] FadeInTweens;

		public void SetDisplay(int pAmount)
		{
			// Recursion divides by ten until one digit remains. For example, 125 becomes 12, then
			// 1, giving 3 digits; -7 and 0 each give 1.
			int amountOfDigits = GetNumericDigitCount(pAmount, 0);

			if(Digits != null)
			{
				foreach(UISprite oldDigit in Digits)
				{
					if(oldDigit != null)
						UnityEngine.Object.Destroy(oldDigit.gameObject);
				}
			}

			Digits = new UISprite[amountOfDigits];
			FadeInTweens = new TweenAlpha[amountOfDigits];

			GameObject parentDigit = DigitSprite.transform.parent.gameObject;

			for(int index = 0; index < amountOfDigits; index ++)
			{
				// Clones the template digit under its parent; digits from an earlier call are
				// destroyed first.
				GameObject gO = NGUITools.AddChild(parentDigit, DigitSprite.gameObject);
				NGUITools.SetActive(gO, true);
				Digits[index] = gO.GetComponent<UISprite>();
				FadeInTweens[index] = gO.GetComponent<TweenAlpha>();
				// Index 0 is the ones digit, and the sprite table is indexed by digit value 0 to
				// 9.
				Digits[index].spriteName = redSpriteNames[GetDigitAt(pAmount, index)];
			}

			SetPositions(Digits);
		}

		public void Play()
		{
			foreach(TweenAlpha fadeIn in FadeInTweens)
			{
				fadeIn.ResetToBeginning();
				fadeIn.enabled = true;
			}
		}

		private int GetNumericDigitCount(int pValue, int pAppend = 0)
		{
			return pValue > 9 || pValue < -9 ? GetNumericDigitCount(pValue / 10, pAppend + 1) : 1 + pAppend;
		}

		private int GetDigitAt(int pAmount, int pPlace)
		{
			int lValue = Mathf.Abs(pAmount);
			
			// For example, 125 at place 1 gives 125 / 10 = 12, and 12 % 10 = 2. The absolute value
			// means a negative amount shows the same digits as its magnitude.
			return (lValue / (int)Mathf.Pow(10, pPlace)) % 10;
		}

		private void SetPositions(UISprite[] pSprites)
		{
			float lWidth = 0;
			float lScale = 1;

			foreach(UISprite sprite in pSprites)
			{
				lWidth += sprite.width * spacingFactor;
			}

			// Clamp example: three sprites 400 wide sum to 600 half-widths, which is more than
			// 270, so the scale becomes 270 / 600 = 0.45 and the row is 270 wide.
			if(lWidth > WIDTH_CLAMP * spacingFactor)
			{
				lScale = WIDTH_CLAMP * spacingFactor / lWidth;
				lWidth = WIDTH_CLAMP * spacingFactor;
			}

			lWidth /= 2;

			foreach(UISprite sprite in pSprites)
			{
				sprite.width = (int)(sprite.width * lScale);
				sprite.height = (int)(sprite.height * lScale);
				// Placement starts at the right edge and moves left, so the ones digit at index 0
				// ends up rightmost.
				sprite.gameObject.transform.localPosition = new Vector3(lWidth - sprite.width * spacingFactor / 2, 0, 0);

				lWidth -= sprite.width * spacingFactor;
			}
		}
	}
}
