/*
 * Sets the sprite shown by Trophy from a given sprite name.
 */
using UnityEngine;

public class TrophyItem : MonoBehaviour
{
    public UISprite Trophy;
	
    public void SetIcon(string pIcon)
    {
        Trophy.spriteName = pIcon;
    }

}
