/*
 * Defense setup HUD that lists the player's fight club heroes as deploy tiles and relays the exit,
 * edit and save buttons. On Start it creates the data manager, subscribes to the battle HUD data,
 * selects the first available hero and draws the list once. Each later data change redraws the
 * list through the same handler. Tiles are cached by hero Id, so they are reused rather than
 * recreated.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using JALVEDOR.Core;
using JALVEDOR.DC;
using JALVEDOR.NC;
using JALVEDOR.UI;
using JALVEDOR.Util;
using JALVEDOR.GameContext;
using JALVEDOR.ZenriTia;
using JALVEDOR.ZenriTia.Data;
using JALVEDOR.ZenriTia.Audio;
using JALVEDOR.ZenriTia.SharedData;
using JALVEDOR.ZenriTia.FightClub;
using JALVEDOR.ZenriTia.UnitSelection;

using JALVEDOR.ZenriTia.Net;

namespace JALVEDOR.ZenriTia.UI
{
	public class FightClubDefenseHud : MonoBehaviour
	{
		private DataContainer<FightClubBattleHudData> fightClubBattleHudDataContainer;
		/// <summary>
		/// Maps hero Id to its FightClubDeployItem tile; a tile is added on first sight and never
		/// removed here.
		/// </summary>
		private Hashtable hashtableObject;
		
		public GameObject 		objectBattleHeroPrefab;
		public UIGrid 			gridPanel;
		public UILabel 			labelPlayerName;
		public UIPanel			DelpoyPanel;

		private void Start()
		{
			UIUtil.AdjustPanelClipToScreenWidth(DelpoyPanel);
			
			FightClubDataManager.Create();
			hashtableObject = new Hashtable();
			fightClubBattleHudDataContainer = DataCenter.Instance.GetData<FightClubBattleHudData>("JALVEDOR.SharedData.FightClubBattleHudData");
			// The subscription is made before the first draw, and OnDestroy removes it.
			fightClubBattleHudDataContainer.OnDataChanged += FightClubHudDataGetChanged;
			FightClubBattleHudData lBattleHudData = fightClubBattleHudDataContainer.Data;
			// A hero is selected before the first draw so the selection marker is already shown
			// when the screen appears.
			lBattleHudData.SelectFirstAvailableItem();
			FightClubHudDataGetChanged(lBattleHudData);
		}

		private void OnDestroy()
		{
			hashtableObject.Clear();
			hashtableObject = null;
			fightClubBattleHudDataContainer.OnDataChanged -= FightClubHudDataGetChanged;
			fightClubBattleHudDataContainer = null;
		}

		private void FightClubHudDataGetChanged(FightClubBattleHudData pData)
		{
			UpdateUserInformation(pData);
			List<FightClubBattleHeroEntity> list = pData.GetSortedHeroList();
			
			// Heroes are visited in sorted order, but only newly created tiles are appended to the
			// grid; existing tiles keep their place and are just refreshed.
			for(int i = 0; i < list.Count; i++)
			{
				InstantiateObject(list[i]);
			}
			
			// Reposition lays the grid out again after tiles were added or changed.
			gridPanel.Reposition();
		}
		
		private void InstantiateObject(FightClubBattleHeroEntity pData)
		{
			if(hashtableObject.Contains(pData.Id))
			{
				FightClubDeployItem fightClubItem = hashtableObject[pData.Id] as FightClubDeployItem;
				if(fightClubItem != null)
				{
					fightClubItem.InitData(pData);
				}
			}
			else
			{
				// Without a prefab the hero gets no tile and is not cached, so it is tried again
				// on the next data change.
				if(objectBattleHeroPrefab == null)
				{
					return;
				}
				
				GameObject objectItem = GameObject.Instantiate(objectBattleHeroPrefab) as GameObject;
				objectItem.transform.parent = gridPanel.transform;
				objectItem.transform.localPosition = Vector3.zero;
				objectItem.transform.localScale = Vector3.one;
				
				FightClubDeployItem fightClubItem = objectItem.GetComponent<FightClubDeployItem>();
				if(fightClubItem != null)
				{
					fightClubItem.InitData(pData);
					// The tile is cached only if the prefab carries a FightClubDeployItem
					// component.
					hashtableObject[pData.Id] = fightClubItem;
				}
			}
		}
		
		private void UpdateUserInformation(FightClubBattleHudData pData)
		{
			labelPlayerName.text = pData.PlayerName;
		}
		
		public void ButtonExitGetClick()
		{
			// Stops every coroutine on the shared utility behaviour, not only this HUD's, before
			// leaving the context.
			MonoBehaviourUtility.Instance.StopAllCoroutines();
			GameContextManager.Instance.PopContext();
		}
		
		public void ButtonEditSetupGetClick()
		{
			NotificationCenter.Instance.Notify("JALVEDOR.NC.Context.FightClubContext.CLEAR_DEPLOYMENT");
		}
		
		public void ButtonOKGetClick()
		{
			NotificationCenter.Instance.Notify("JALVEDOR.NC.Context.FightClubContext.SAVE_DEPLOYMENT");
		}
	}
}
