/*
 * Keeps mailbox items as a list of MailBoxItemData structs and a new-message count set from
 * outside. Items are added by value. Removal and lookup by ItemId scan the list in order, and
 * removal stops at the first match. Static helpers test one item: expired when ExpireDate is at or
 * before local now, and claimable by asset type, judged from hero data or player data read from
 * DataCenter. Clear resets both the list and the count.
 */
using System;
using System.Runtime.InteropServices;
using System.Collections.Generic;
using JALVEDOR.DC;

namespace JALVEDOR.ZenriTia.SharedData
{
	public class MailBoxData
	{
		public enum MessageAssetType
		{
			/// <summary>
			/// Invalid is -1, so Boss is 0 and each later member counts up by one.
			/// </summary>
			Invalid = -1,
			Boss,
			Gold,
			Cash,
			Juice,
			Shards,
			StreetCred,
			StartPack,
			SpecificBoss
		}
		
		[StructLayout(LayoutKind.Sequential)]
		public struct MailBoxItemData
		{
			/// <summary>
			/// Chaining to this() zeroes the struct first, which C# requires before the
			/// auto-property setters can be called inside a struct constructor.
			/// </summary>
			public MailBoxItemData(int pItemId, MessageAssetType pAssetType, int pAssetValue, string pMessage, DateTime pExpireDate) : this()
			{
				ItemId = pItemId;
				AssetType = pAssetType;
				AssetValue = pAssetValue;
				Message = pMessage;
				ExpireDate = pExpireDate;
			}
			
			public MessageAssetType AssetType {get; private set;}
			public int ItemId {get; private set;}
			public int AssetValue {get; private set;}
			public string Message {get; private set;}
			public DateTime ExpireDate {get; private set;}
		}
		
		public const string MAIL_BOX_DATA_ID = "JALVEDOR.SharedData.MailBoxData" ;
		
		public int NewMessageCount { get; private set;}
		
		private List<MailBoxItemData> mailBoxItemList;
		
		public MailBoxData()
		{
			NewMessageCount = 0;
			mailBoxItemList = new List<MailBoxItemData>();
		}
		
		public void SetNewMessageCount(int pCount)
		{
			NewMessageCount = pCount;
		}
				
		public void Clear()
		{
			mailBoxItemList.Clear();
			NewMessageCount = 0;
		}
		
		/// <summary>
		/// Returns the stored list typed as ICollection, so callers can add or remove items through
		/// it.
		/// </summary>
		public ICollection<MailBoxItemData> GetList()
		{
			return mailBoxItemList;
		}
		
		/// <summary>
		/// The list stores a copy of the struct, so later changes to the caller's variable do not
		/// reach the stored item.
		/// </summary>
		public void AddMailBoxItem(ref MailBoxItemData pMailBoxItemData)
		{
			mailBoxItemList.Add(pMailBoxItemData);
		}
		
		/// <summary>
		/// Removes only the first item with that id and reports whether one was found.
		/// </summary>
		public bool RemoveMailBoxItem(int pItemId)
		{
			bool result = false;
			for(int i = 0; i < mailBoxItemList.Count; ++i)
			{
				if(mailBoxItemList[i].ItemId == pItemId)
				{
					mailBoxItemList.RemoveAt(i);
					result = true;
					break;
				}
			}
			
			return result;
		}
		
		public bool ContainsMailBoxItem(int pItemId)
		{
			for(int i = 0; i < mailBoxItemList.Count; ++i)
			{
				if(mailBoxItemList[i].ItemId == pItemId)
				{
					return true;
				}
			}
			
			return false;
		}
		
		public static bool IsMailBoxItemExpired(ref MailBoxItemData pItemData)
		{
			bool result = false;
			// Compares against local time, and DateTime comparison ignores Kind; an item whose
			// ExpireDate equals now counts as expired.
			if(pItemData.ExpireDate <= DateTime.Now)
			{
				result = true;
			}
			
			return result;
		}
		
		public static bool CanClaimMailBoxItem(ref MailBoxItemData pItemData)
		{
			// Gold, Shards, StreetCred, StartPack and Invalid have no case, so they stay
			// claimable.
			bool result = true;
			switch(pItemData.AssetType)
			{
				case MailBoxData.MessageAssetType.Boss:
				case MailBoxData.MessageAssetType.SpecificBoss:
					result = CanClaimBoss(pItemData.AssetValue);
					break;
				case MailBoxData.MessageAssetType.Cash:
					result = CanClaimCash(pItemData.AssetValue);
					break;
				case MailBoxData.MessageAssetType.Juice:
					result = CanClaimJuice(pItemData.AssetValue);
					break;
			}
			
			return result;
		}
		
		private static bool CanClaimBoss(int pBossId)
		{
			var playerHeroData = DataCenter.Instance.GetData<PlayerHeroData>("JALVEDOR.ZenriTia.SharedData.PlayerHeroData.PLAYER_HERO_INFO_LIST");
			bool result = false;
			var heroData = playerHeroData.Data;
			if(heroData != null)
			{
				// Example: 5 heroes with 5 usable slots gives false; missing hero data also gives
				// false.
				result = heroData.GetHeroCount() < heroData.GetCurrentUsableHeroSlotCount();
			}
			
			return result;
		}
		
		private static bool CanClaimCash(int pCashAmount)
		{
			var playerData = DataCenter.Instance.GetData<PlayerData>("JALVEDOR.SharedData.PlayerData");
			PlayerData data = playerData.Data;
			bool result = false;
			if(data != null)
			{
				// Cash is checked against Gold and MaxGold: MaxGold 1000 with Gold 900 allows 100
				// but not 101.
				result = data.MaxGold >= (data.Gold + pCashAmount);
			}
			
			return result;
		}
		
		private static bool CanClaimJuice(int pJuiceAmount)
		{
			var playerData = DataCenter.Instance.GetData<PlayerData>("JALVEDOR.SharedData.PlayerData");
			PlayerData data = playerData.Data;
			bool result = false;
			if(data != null)
			{
				// Juice is checked against Mana and MaxMana in the same way, and missing player
				// data gives false.
				result = data.MaxMana >= (data.Mana + pJuiceAmount);
			}
			
			return result;
		}
	}
}
