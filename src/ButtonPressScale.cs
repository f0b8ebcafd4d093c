/*
 * Scales the target up by ten percent while it is pressed and puts back the scale saved in Awake
 * when released or disabled.
 */
using UnityEngine;

//
// 按下按钮，伸缩动画
//

public class ButtonPressScale : MonoBehaviour {
    const float PRESS_SCALE = 1.1f;


    public Transform target;

    Vector3 originalScale;


	void Awake () {
        RefreshOriginalScale();
	}

    public void RefreshOriginalScale() {
        originalScale = target.localScale;
    }

    void OnPress(bool isPress) {
        if (isPress && enabled) {
            target.localScale = new Vector3(originalScale.x * PRESS_SCALE, originalScale.y * PRESS_SCALE, originalScale.z * PRESS_SCALE);
        } else {
            target.localScale = originalScale;
        }
    }

    void OnDisable() {
        // A zero saved scale is never written back, so disabling cannot collapse the target to
        // nothing.
        if (originalScale != Vector3.zero) {
            target.localScale = originalScale;
        }
    }
}
