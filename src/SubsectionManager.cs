/*
 * Sets up the window manager on Awake, using OverlaySprite as the overlay.
 */
using UnityEngine;
using JALVEDOR.UI;

public class SubsectionManager : MonoBehaviour
{
    public UISprite OverlaySprite;

    void Awake()
    {
        WindowManager.Init(new SimpleSpriteOverlay(OverlaySprite), 20);
    }
}
