/*
 * Back button that runs an optional callback on click and then pops the top dialog, unless it is
 * marked internal.
 */
using UnityEngine;
using JALVEDOR.UI;
using JALVEDOR.ZenriTia.Tutorial;

public class SubsectionBackButton : MonoBehaviour
{
    public delegate void BackClickCallback();

    BackClickCallback backCallback = null;

    public bool isInternal = false;

    public void SetCallback(BackClickCallback func)
    {
        backCallback = func;
    }

    void OnClick()
    {
        if (backCallback != null)
        {
            backCallback();
        }

        // Internal buttons run only the callback and pop nothing.
        if (!isInternal)
        {
            WindowManager.Instance.PopDialog();
        }
    }
}
