/*
 * Fills a scrolling grid with casualty items for one side at a time and animates them in, for
 * either a regular battle or an arena fight. Each public populate call stores both sides' losses
 * and then shows the local side. ToggleCasualties switches to the other stored side and rebuilds
 * the grid. Play grows the backing and staggers the items in, and item colliders turn on only
 * after every item reports arriving.
 */
using System;
using System.Collections.Generic;

using JALVEDOR.ZenriTia.Battle;
using JALVEDOR.UI;
using UnityEngine;

namespace JALVEDOR.ZenriTia.UI.ResultsFX
{
	[Serializable]
	public class ResultsCasualtyDisplay
	{
		[SerializeField]
		private UIScrollView CasualtyPanel;
		[SerializeField]
		private UIGrid CasualtyItemRoot;
		[SerializeField]
		private GameObject CasualtyPrefab;
		[SerializeField]
		private TweenScale BackingTween;
		[SerializeField]
		private UILabel TextLabel;

		/// <summary>
		/// Rebuilt on every populate through UIUtil.TrimList and UIUtil.GetItem, indexed in fill
		/// order.
		/// </summary>
		private List<CasualtyItem> CasualtyItems = new List<CasualtyItem>();

		private const int ITEM_WIDTH = 200;
		private const int UI_HEIGHT = 1080;

		private const float INITIAL_DELAY = 4f;
		private const float DELAY_INC = 0.15f;
		/// <summary>
		/// Number of items that fit across the screen at the 1080 reference height. For example,
		/// 1920x1080 gives 1.777 * 1080 / 200 = 9.6, which truncates to 9.
		/// </summary>
		private int maxFit;
		/// <summary>
		/// Counts the items whose tween-in has finished; PlayItemsIn resets it to zero.
		/// </summary>
		private int inPlace;

		private bool isMyLoses = true;
		private bool isArena = false;

		private Dictionary<int, int> MyHeroLoses;
		private Dictionary<int, int> MySoldierLoses;
		private List<int> MyMagicLoses;

		private Dictionary<int, int> EnemyHeroLoses;
		private Dictionary<int, int> EnemySoldierLoses;
		private List<int> EnemyMagicLoses;

		public void PopulateCausultyList(BattleResultData pData)
		{
			// A Defender finish flag means the local player defended. The defender side has no
			// magic list, so magic losses appear only for the attacker, whether that is "mine" or
			// the enemy.
			MyHeroLoses = pData.FinishFlag == BattleResultData.Finishing.Defender ? pData.DefenderHeroLost : pData.AttackerHeroLost;
			MySoldierLoses = pData.FinishFlag == BattleResultData.Finishing.Defender ? pData.DefenderSoldierLost : pData.AttackerSoldierLost;
			MyMagicLoses = pData.FinishFlag == BattleResultData.Finishing.Defender ? null : pData.AttackerMagicLost;
			EnemyHeroLoses = pData.FinishFlag == BattleResultData.Finishing.Defender ? pData.AttackerHeroLost : pData.DefenderHeroLost;
			EnemySoldierLoses = pData.FinishFlag == BattleResultData.Finishing.Defender ? pData.AttackerSoldierLost : pData.DefenderSoldierLost;
			EnemyMagicLoses = pData.FinishFlag == BattleResultData.Finishing.Defender ? pData.AttackerMagicLost : null;

			isArena = false;
			isMyLoses = true;
			TextLabel.text = TextHelper.GetText(1505);
			UIUtil.AdjustPanelClipToScreenWidth(CasualtyPanel.panel);

			PopulateCausultyList(MyHeroLoses, MySoldierLoses, MyMagicLoses);
		}

		public void PopulateCausultyList(Dictionary<int, int> pHeroList, Dictionary<int, int> pEnemyHeroList)
		{
			MyHeroLoses = pHeroList;
			MySoldierLoses = null;
			MyMagicLoses = null;
			EnemyHeroLoses = pEnemyHeroList;
			EnemySoldierLoses = null;
			EnemyMagicLoses = null;
			isArena = true;
			isMyLoses = true;
			TextLabel.text = TextHelper.GetText(2511);
			UIUtil.AdjustPanelClipToScreenWidth(CasualtyPanel.panel);

			PopulateCausultyList(MyHeroLoses, MySoldierLoses, MyMagicLoses);
		}

		private void PopulateCausultyList(Dictionary<int, int> pHeroes, Dictionary<int, int> pSoldiers, List<int> pMagics)
		{
			// The list is trimmed to zero before refilling, so the indices start again from 0.
			UIUtil.TrimList(CasualtyItems, 0);

			CasualtyItem item;
			int casualtyIndex = 0;

			if(pHeroes != null)
			{
				foreach(KeyValuePair<int, int> hero in pHeroes)
				{
					item = UIUtil.GetItem<CasualtyItem>(CasualtyItems, casualtyIndex, CasualtyItemRoot.gameObject, CasualtyPrefab);
					casualtyIndex++;

					item.SetHero(hero.Key, hero.Value);
				}
			}

			if(pSoldiers != null)
			{
				foreach(KeyValuePair<int, int> soldier in pSoldiers)
				{
					item = UIUtil.GetItem<CasualtyItem>(CasualtyItems, casualtyIndex, CasualtyItemRoot.gameObject, CasualtyPrefab);
					casualtyIndex++;

					if(isMyLoses)
					{
						// Own soldiers show their trained level, while enemy soldiers always show
						// level 1.
						item.SetSoldier(soldier.Key, GetPlayerSoldierLevel(soldier.Key), soldier.Value);
					}
					else
					{
						item.SetSoldier(soldier.Key, 1, soldier.Value);
					}
				}
			}

			if(pMagics != null)
			{
				foreach(int magicID in pMagics)
				{
					item = UIUtil.GetItem<CasualtyItem>(CasualtyItems, casualtyIndex, CasualtyItemRoot.gameObject, CasualtyPrefab);
					casualtyIndex++;

					item.SetMagic(magicID);
				}
			}
			// Sorting is by GameObject name, so the shown order follows the item names rather than
			// the order heroes, soldiers and magic were added.
			CasualtyItems.Sort
			(
				delegate (CasualtyItem x, CasualtyItem y) 
				{
					return string.Compare(x.name, y.name);
				}
			);

			maxFit = (int)((float)Screen.width / (float)Screen.height * UI_HEIGHT / ITEM_WIDTH);
			// When there are more items than fit, the scroll resets to the left edge; otherwise
			// the row is centred.
			CasualtyPanel.relativePositionOnReset = (CasualtyItems.Count > maxFit) ? new Vector2(0, 0.5f) : new Vector2(0.5f, 0.5f);

			CasualtyItemRoot.Reposition();
			CasualtyPanel.ResetPosition();

			for(int index = 0; index < CasualtyItems.Count; index ++)
			{
				// Items start hidden with colliders off; their tween-in and InPlaceCallback bring
				// them back.
				UIUtil.SetActive(CasualtyItems[index].AnimatedRoot, false);
				CasualtyItems[index].SetCollider(false);
			}
			UpdateSlash();
		}

		private int GetPlayerSoldierLevel(int pSoldierID)
		{
			SharedData.TrainingCenterSharedData lTrainingCenterData = DC.DataCenter.Instance.GetData<SharedData.TrainingCenterSharedData>("JALVEDOR.SharedData.TrainingCenterSharedData.Data").Data;
			bool lIsDiscovered = lTrainingCenterData.IsSoldierAvailable(pSoldierID);
			int lLevel = 1;
			if(lIsDiscovered)
			{
				// Soldiers not yet discovered stay at level 1.
				lLevel = lTrainingCenterData.GetLevelForSoldier(pSoldierID) + 1;	// +1 for the active level.
			}
			return lLevel;
		}

		public void ShowLabel(bool pIsShowing)
		{
			UIUtil.SetActive(TextLabel.gameObject, pIsShowing);
		}

		public void Play()
		{
			BackingTween.ResetToBeginning();
			BackingTween.enabled = true;
			PlayItemsIn(INITIAL_DELAY);
		}

		private void PlayItemsIn(float pStartDelay = 0)
		{
			inPlace = 0;
			float delay;

			for(int index = 0; index < CasualtyItems.Count; index++)
			{
				// Stagger example: with the initial delay of 4, index 0 starts at 4.0 and index 3
				// at 4.45. Indices beyond maxFit share the delay of index maxFit. A toggle passes
				// 0, so its items start without the initial wait.
				delay = pStartDelay + Mathf.Clamp(index, 0, maxFit) * DELAY_INC;
				CasualtyItems[index].SetTweenIn(delay,  InPlaceCallback);
			}
		}

		public void ToggleCasualties()
		{
			// The side flag flips before repopulating, so the soldier levels and the label follow
			// the side now shown.
			isMyLoses = !isMyLoses;
			if(isMyLoses)
			{
				TextLabel.text = isArena ? TextHelper.GetText(2511) : TextHelper.GetText(1505);
				PopulateCausultyList(MyHeroLoses, MySoldierLoses, MyMagicLoses);
			}
			else
			{
				TextLabel.text = isArena ? TextHelper.GetText(2512) : TextHelper.GetText(1506);
				PopulateCausultyList(EnemyHeroLoses, EnemySoldierLoses, EnemyMagicLoses);
			}
			PlayItemsIn();
		}

		private void UpdateSlash()
		{
			for(int i = 0; i < CasualtyItems.Count; i ++)
			{
				// The slash sprite is hidden for arena fights and shown for regular battles.
				UIUtil.SetActive(CasualtyItems[i].SlashSprite, !isArena);
			}
		}

		private void InPlaceCallback()
		{
			inPlace++;
			// Colliders are enabled only when the last item arrives, so items cannot be clicked
			// mid-animation.
			if(inPlace == CasualtyItems.Count)
			{
				for(int i = 0; i < CasualtyItems.Count; i ++)
				{
					CasualtyItems[i].SetCollider(true);
				}
			}
		}
	}
}
