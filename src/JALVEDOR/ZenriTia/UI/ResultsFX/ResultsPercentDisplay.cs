/*
 * Shows a progress value clamped to 0–100 with up to three digit sprites and a percent sign, green
 * at 100 and red below. The digits are centred as a row, and Play fades them in. SetDisplay
 * chooses which digit slots are used and passes only those sprites to the layout.
 */
using System;

using UnityEngine;

namespace JALVEDOR.ZenriTia.UI.ResultsFX
{
	[Serializable]
	public class ResultsPercentDisplay
	{
		private string[] redSpriteNames = {
			"neon__0001_0", "neon__0010_1", "neon__0009_2", "neon__0008_3", "neon__0007_4", "neon__0006_5", "neon__0005_6", "neon__0004_7", "neon__0003_8", "neon__0002_9"
		};

		private string[] greenSpriteNames = {
			"neongreen__0001_0", "neongreen__0010_1"
		};

		private string redPercentSpriteName = "neon__0000_percent";
		private string greenPercentSpriteName = "neongreen__0000_percent";

		private const float spacingFactor = 0.5f;

		[SerializeField]
		public UISprite PercentSprite;
		[SerializeField]
		public UISprite DigitSpriteOne;
		[SerializeField]
		public UISprite DigitSpriteTwo;
		[SerializeField]
		public UISprite DigitSpriteThree;

		[SerializeField]
		public TweenAlpha[] FadeInTweens;

		public void SetDisplay(int pAmount)
		{
			int lProgress = 0;
			lProgress = Mathf.Clamp(pAmount, 0, 100);
			if(lProgress == 100)
			{
				// A value of 100 uses green digits 1, 0, 0; the green table holds only 0 and 1,
				// which is enough for this case.
				Set(greenPercentSpriteName, greenSpriteNames, 1, 0, 0);
				SetPositions(new UISprite[]{DigitSpriteOne, DigitSpriteTwo, DigitSpriteThree, PercentSprite});
			}
			else if(lProgress >= 10)
			{
				// For example, 47 hides slot one (-1) and shows 4 and 7, then lays out two digits
				// plus the percent sign.
				Set(redPercentSpriteName, redSpriteNames, -1, lProgress / 10, lProgress % 10);
				SetPositions(new UISprite[]{DigitSpriteTwo, DigitSpriteThree, PercentSprite});
			}
			else
			{
				Set(redPercentSpriteName, redSpriteNames, -1, -1, lProgress);
				SetPositions(new UISprite[]{DigitSpriteThree, PercentSprite});
			}
		}

		public void Play()
		{
			foreach(TweenAlpha fadeIn in FadeInTweens)
			{
				fadeIn.ResetToBeginning();
				fadeIn.enabled = true;
			}
		}

		private void Set(string pPercentSpriteName, string[] pSpriteNames, int pValue1, int pValue2, int pValue3)
		{
			PercentSprite.spriteName = pPercentSpriteName;
			PercentSprite.MakePixelPerfect();

			SetNumber(DigitSpriteOne, pSpriteNames, pValue1);
			SetNumber(DigitSpriteTwo, pSpriteNames, pValue2);
			SetNumber(DigitSpriteThree, pSpriteNames, pValue3);
		}

		private void SetNumber(UISprite pNumber, string[] pSpriteNames, int pValue)
		{
			// A negative value marks an unused slot and hides its sprite.
			if(pValue >= 0)
			{
				pNumber.spriteName = pSpriteNames[pValue];
				pNumber.MakePixelPerfect();
				NGUITools.SetActive(pNumber.gameObject, true);
			}
			else
			{
				NGUITools.SetActive(pNumber.gameObject, false);
			}
		}

		private void SetPositions(UISprite[] pSprites)
		{
			float lWidth = 0;

			foreach(UISprite sprite in pSprites)
			{
				lWidth += sprite.width * spacingFactor;
			}

			lWidth /= 2;

			foreach(UISprite sprite in pSprites)
			{
				// The negation places the first sprite leftmost. For example, two sprites 40 wide
				// give a half-row width of 20, so the first sits at -10 and the second at 10.
				sprite.gameObject.transform.localPosition = new Vector3(-(lWidth - sprite.width * spacingFactor / 2), 0, 0);
				lWidth -= sprite.width * spacingFactor;
			}
		}
	}
}
