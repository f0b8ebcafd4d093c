using UnityEngine;

/// <summary>
/// A simple hook script; we use a tweener to show / hide, so we just need to hear
/// the tween finished event and then we can turn off & reset.<br>
/// Hook up a tween finished event to the tweener to the OnTweenFinishedHandler
/// on this object and script will handle the rest.
/// </summary>
public class OverScreenTextLine : MonoBehaviour
{
    /// <summary>
    /// Must be wired to the tweener's finish event; Initialize does this for pooled lines.
    /// </summary>
    public void OnTweenFinishedHandler()
    {
        OverScreenText.DeactivateLine(this);
    }
}
