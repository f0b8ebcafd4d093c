/*
 * Runs a group of tabs. Start subscribes to each item's click and OnDestroy unsubscribes. A click
 * or SetTab deselects every item, selects the chosen one, and reports its array index through
 * OnTabClick.
 */
using UnityEngine;
using System;
using JALVEDOR.uFSM;
using JALVEDOR.ZenriTia.Gameplay;

public class UITabController : MonoBehaviour
{
    public delegate void IntDelegate(int index);
    public UITabController.IntDelegate OnTabClick;

    public UITabItem[] tabItems;
	
	void Start()
	{
		RegisterEvent();
	}
	
	void OnDestroy()
	{
		DeregisterEvent();
	}

    public void SetTab(int pTabIndex)
    {
        if(null != tabItems)
        {
            // An out-of-range index is ignored, and no event is raised.
            if(pTabIndex >= 0 && pTabIndex < tabItems.Length)
            {
                OnTabItemClick(tabItems[pTabIndex]);
		    }
        }
    }
	
	private void RegisterEvent()
	{
		if(null != tabItems)
		{
			for(int i = 0; i < tabItems.Length; i++)
			{
				tabItems[i].OnClick += OnTabItemClick;
			}
		}
	}
	
	private void DeregisterEvent()
	{
		if(null != tabItems)
		{
			for(int i = 0; i < tabItems.Length; i++)
			{
				tabItems[i].OnClick -= OnTabItemClick;
			}
		}
	}
	
	private void OnTabItemClick(UITabItem pTabItem)
	{
		if(null != tabItems)
		{
			int count = tabItems.Length;
			for(int i = 0; i < count; i++)
			{
				tabItems[i].Deselect();
			}
		}

        pTabItem.Select();

        // Array.IndexOf returns -1 if the item is not in tabItems.
        if( OnTabClick != null && tabItems != null )
            OnTabClick(Array.IndexOf(tabItems, pTabItem));
    }
}
