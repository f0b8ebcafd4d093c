/*
 * Drives the daily-login calendar by binding the grid's DailyLoginItem slots and the detail panel
 * to the shared DailyLoginSharedData. While enabled, it refreshes every slot and the detail panel
 * on each data change. On a claim response, it refreshes the claiming indicator and only the slot
 * for the claimed ID. On enable, it also scrolls the panel to one of two positions based on the
 * login streak.
 */
using UnityEngine;
using System.Collections.Generic;
using JALVEDOR.ZenriTia.SharedData;
using JALVEDOR.ZenriTia.UI;
using JALVEDOR.NC;
using JALVEDOR.DC;
using JALVEDOR.UI;


public class DailyLoginSubSection : MonoBehaviour
{
	[SerializeField]
	UIGrid gridDailyLoginItemGrid;

	[SerializeField]
	DailyLoginItem[] DailyLoginItemList;
	DataContainer<DailyLoginSharedData> DailyLoginSharedDataContainer;
	
	[SerializeField]
	DailyLoginItemDetail DailyLoginItemSelected;

    [SerializeField]
    GameObject DailyLoginCountOn;
    [SerializeField]
    GameObject DailyLoginCountOff;
	
	Transform TransformPanel;

	Vector3[] PanelPosition = {
		new Vector3(0.15f, 0,0),
		new Vector3(0.15f, 339.7f,0),
	};

	void Awake()
	{
		// The grid's parent is the panel that ResetUI moves.
		TransformPanel = gridDailyLoginItemGrid.transform.parent.transform;
        // Replaces the serialized array with the grid's children, so slot i shows item i of the
        // current list.
        DailyLoginItemList = gridDailyLoginItemGrid.GetComponentsInChildren<DailyLoginItem>();
        DailyLoginSharedDataContainer = DataCenter.Instance.GetData<DailyLoginSharedData>("JALVEDOR.SharedData.DailyLoginSharedData");

        NotificationCenter.Instance.AddListener<DailyLoginItemInfo>("JALVEDOR.NC.Manager.DailyLoginManagerNotification.DAILYLOGIN_RESPONSE_CLAIM", OnResponseClaim);
	}

    void OnResponseClaim(DailyLoginItemInfo pData)
    {
        UIUtil.SetActive(DailyLoginCountOn, DailyLoginSharedDataContainer.Data.IsClaiming);
        UIUtil.SetActive(DailyLoginCountOff, !DailyLoginSharedDataContainer.Data.IsClaiming);

        List<DailyLoginItemInfo> ItemList = DailyLoginSharedDataContainer.Data.GetCurrentDailyLoginItemList();

        for (int i = 0; i < ItemList.Count ; i++)
            if (ItemList[i].ID == pData.ID && i < DailyLoginItemList.Length)
                DailyLoginItemList[i].InitData(ItemList[i]);

    }

	void OnDestroy()
	{
        NotificationCenter.Instance.RemoveListener<DailyLoginItemInfo>("JALVEDOR.NC.Manager.DailyLoginManagerNotification.DAILYLOGIN_RESPONSE_CLAIM", OnResponseClaim);
		DailyLoginItemList = null;
		DailyLoginSharedDataContainer = null;
	}
	
	void OnEnable()
	{
		// Awake has already set the container. The handler runs once here so the view is filled
		// before any change arrives.
		DailyLoginSharedDataContainer.OnDataChanged += OnDailyLoginDataChanged;
		OnDailyLoginDataChanged(DailyLoginSharedDataContainer.Data);
		ResetUI(DailyLoginSharedDataContainer.Data);
	}

	void OnDisable()
	{
		DailyLoginSharedDataContainer.OnDataChanged -= OnDailyLoginDataChanged;
	}

	void ResetUI(DailyLoginSharedData pData)
	{
		// Shows the second position (y 339.7) for days 21–29 and 51–59, and for day 30 or 60 when
		// LoginGainAward is 1. For example, day 30 with LoginGainAward 0 stays at the top, and so
		// does day 45.
		if (((pData.ContinueLoginDay == 30 || pData.ContinueLoginDay == 60) && pData.LoginGainAward == 1) 
			|| ((pData.ContinueLoginDay > 20 && pData.ContinueLoginDay < 30) || (pData.ContinueLoginDay > 50 && pData.ContinueLoginDay < 60)))
		{
			ScrollPanelHelper.UpdatePos(TransformPanel.gameObject, PanelPosition[1]);
		}
		else
		{
			ScrollPanelHelper.UpdatePos(TransformPanel.gameObject, PanelPosition[0]);
		}

	}

	void OnDailyLoginDataChanged(DailyLoginSharedData pData)
	{
        UIUtil.SetActive(DailyLoginCountOn, DailyLoginSharedDataContainer.Data.IsClaiming);
        UIUtil.SetActive(DailyLoginCountOff, !DailyLoginSharedDataContainer.Data.IsClaiming);

        List<DailyLoginItemInfo> ItemList = pData.GetCurrentDailyLoginItemList();
		
		for (int i = 0; i < ItemList.Count; i++)
		{
			// Items beyond the number of slots are not shown.
			if (i < DailyLoginItemList.Length)
			{
				DailyLoginItemList[i].InitData(ItemList[i]);
				
			}
		}
		
		DailyLoginItemSelected.InitData(pData.SelectedItemInfo);
	}
}
