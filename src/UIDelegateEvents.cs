/*
 * Turns NGUI's input messages into C# events, so other scripts can subscribe instead of
 * implementing the message methods themselves. Each handler raises its event only when at least
 * one subscriber is attached.
 */
using UnityEngine;
using System;
using JALVEDOR.ZenriTia.UI;

[AddComponentMenu("NGUI/Interaction/Delegated Events")]
public class UIDelegateEvents : MonoBehaviour
{
    public event Action<bool> OnHoverEvent;
    public event Action<bool> OnPressEvent;
    public event Action OnClickEvent;
    public event Action OnDoubleClickEvent;
    public event Action<bool> OnSelectEvent;
    public event Action<Vector2> OnDragEvent;
    public event Action<GameObject> OnDropEvent;
    public event Action<string> OnInputEvent;
    public event Action OnSubmitEvent;
    public event Action<float> OnScrollEvent;

    /// <summary>
    /// These methods are called by name through message dispatch, so renaming them stops the events
    /// firing.
    /// </summary>
    void OnHover(bool isOver)
    {
        if (OnHoverEvent != null) OnHoverEvent(isOver);
    }

    void OnPress(bool pressed)
    {
        if (OnPressEvent != null) OnPressEvent(pressed);
    }

    void OnClick()
    {
        if (OnClickEvent != null) OnClickEvent();
    }

    void OnDoubleClick()
    {
        if (OnDoubleClickEvent != null) OnDoubleClickEvent();
    }

    void OnSelect(bool selected)
    {
        if (OnSelectEvent != null) OnSelectEvent(selected);
    }

    void OnDrag(Vector2 delta)
    {
        if (OnDragEvent != null) OnDragEvent(delta);
    }

    /// <summary>
    /// The argument is the object that was dropped onto this one.
    /// </summary>
    void OnDrop(GameObject go)
    {
        if (OnDropEvent != null) OnDropEvent(go);
    }

    void OnInput(string text)
    {
        if (OnInputEvent != null) OnInputEvent(text);
    }

    void OnSubmit()
    {
        if (OnSubmitEvent != null) OnSubmitEvent();
    }

    void OnScroll(float delta)
    {
        if (OnScrollEvent != null) OnScrollEvent(delta);
    }
}
