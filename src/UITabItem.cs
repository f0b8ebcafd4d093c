/*
 * A single tab that passes its click to whoever subscribed to OnClick. Select and Deselect show or
 * hide its content, sub-content and selected/unselected visuals together.
 */
using UnityEngine;

public class UITabItem : MonoBehaviour
{
    public delegate void VoidDelegate(UITabItem tabItem);
    public UITabItem.VoidDelegate OnClick;

    public GameObject TabContent;
    public GameObject TabSubContent;
    [SerializeField] private GameObject selected;
    [SerializeField] private GameObject unselected;

    public void OnItemClick()
    {
        // If nothing has subscribed, for example before UITabController's Start has run, a click
        // does nothing.
        if(OnClick != null)
        {
            OnClick(this);
        }
    }

    public void Select()
    {
        NGUITools.SetActive(TabContent, true);
        NGUITools.SetActive(TabSubContent, true);
        NGUITools.SetActive(selected, true);
        NGUITools.SetActive(unselected, false);
    }

    public void Deselect()
    {
        NGUITools.SetActive(TabContent, false);
        NGUITools.SetActive(TabSubContent, false);
        NGUITools.SetActive(selected, false);
        NGUITools.SetActive(unselected, true);
    }
}
