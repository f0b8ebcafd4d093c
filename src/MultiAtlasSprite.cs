/*
 * Lets a UISprite choose its atlas by sprite name: setting spriteName searches the serialized
 * atlas list and switches to the first atlas that contains the name.
 */
using UnityEngine;
using System;

/// <summary>
/// This class helps to load from multiple atlases that contain disparate sprite sets.
/// </summary>
public class MultiAtlasSprite : UISprite
{
	[SerializeField]
	private UIAtlas[] AtlasList;

	public override string spriteName
	{
		get
		{
			return mSpriteName;
		}
		set
		{
			if (string.IsNullOrEmpty(value))
			{
				if (string.IsNullOrEmpty(mSpriteName)) return;
				mSpriteName = string.Empty;
				mSprite = null;
				mChanged  = true;
				mSpriteSet = false;
			}
			else if (mSpriteName != value)
			{
				if (AtlasList != null)
				{
					bool found = false;
					for (int i = 0; i < AtlasList.Length; i++)
					{
						if (AtlasList[i].GetListOfSprites().Contains(value))
						{
							if (mAtlas != AtlasList[i])
							{
								// When the atlas switches, the widget is removed from its panel
								// first and then marked as changed.
								RemoveFromPanel();
								mAtlas = AtlasList[i];
								mSpriteSet = false;
								mSprite = null;
								MarkAsChanged();	
							}
							found = true;
							break;
						}
					}
				}
				// If no listed atlas has the name, the current atlas stays and only the name
				// changes.
				mSpriteName = value;
				mSprite = null;
				mChanged = true;
				mSpriteSet = false;
			}
		}
	}
}
