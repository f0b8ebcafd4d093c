/*
 * Holds the local player's role name, id and resource totals in one PlayerData, shared through
 * three DataCenter containers so that protection and honor-hire observers can be notified
 * separately from general player data. The singleton is created lazily and registers its server
 * handlers and notification listeners on first access to Instance. UI notifications become server
 * requests, and server responses write into PlayerData and notify the container whose observers
 * care. The role info message is the main fill: it loads every value, notifies, acknowledges the
 * server and marks loading complete.
 */
using UnityEngine;
using System;
using JALVEDOR.ZenriTia;
using JALVEDOR.ZenriTia.SharedData;
using JALVEDOR.ZenriTia.Network;
using JALVEDOR.ZenriTia.Authentication;
using JALVEDOR.ZenriTia.UI;
using JALVEDOR.Network;
using JALVEDOR.NC;
using JALVEDOR.GameContext;

public class PlayerManager
{
	/// <summary>
	/// The order matches the money type byte read in the update-money handler, from Gold as 0 to
	/// GuildWealth as 6.
	/// </summary>
	private enum MoneyType
	{
		Gold,
		Honor,
		Mana,
		Gems,
		Might,
		Shards,
		GuildWealth,
	}
	
	private static PlayerManager instance;
	private JALVEDOR.DC.DataContainer<PlayerData> playerDataContainer;
	
	private PlayerManager()
	{
		ZenriTiaServerConnection serverConn = ZenriTiaServerConnection.Instance;
		
		serverConn.RegisterOnMessageReceivedDelegate<MSG_DBSERVER_ROLEINFO>(OnMessageReceived_MSG_DBSERVER_ROLEINFO, ZenriTiaServerConnection.StateGame);
		serverConn.RegisterOnMessageReceivedDelegate<MSG_RESP_UPDATE_MONEY>(OnMessageReceived_MSG_RESP_UPDATE_MONEY, ZenriTiaServerConnection.StateGame);
		serverConn.RegisterOnMessageReceivedDelegate<MSG_RESP_ADDBUILDINGQUEUE>(OnMessageReceived_MSG_RESP_ADDBUILDINGQUEUE, ZenriTiaServerConnection.StateGame);
		serverConn.RegisterOnMessageReceivedDelegate<MSG_RESP_BUILDINGSHOPING>(OnMessageReceived_MSG_RESP_BUILDINGSHOPING, ZenriTiaServerConnection.StateGame);
		serverConn.RegisterOnMessageReceivedDelegate<MSG_RESP_CREATEROLE>(OnMessageReceived_MSG_RESP_CREATEROLE, ZenriTiaServerConnection.StateGame);
		// The hero creation handler is registered with null as its state argument, unlike the
		// others, which use StateGame.
		serverConn.RegisterOnMessageReceivedDelegate<MSG_RESP_CREATEHERO>(OnMessageReceived_MSG_RESP_CREATEHERO, null);
		
		NotificationCenter.Instance.AddListener(NotificationNames.NamesPlayer.DO_INCREASE_WORKERS, IncreaseWorkers);
		NotificationCenter.Instance.AddListener<int>(NotificationNames.NamesPlayer.DO_BUY_GOLD_WITH_GEMS, BuyGoldWithGems);
		NotificationCenter.Instance.AddListener<int>(NotificationNames.NamesPlayer.DO_BUY_MANA_WITH_GEMS, BuyManaWithGems);
		NotificationCenter.Instance.AddListener<int>(NotificationNames.NamesPlayer.DO_BUY_PROTECTION, BuyProtection);
		NotificationCenter.Instance.AddListener<string>(NotificationNames.NamesPlayer.CREATE_ROLE, CreateRole);
		
		PlayerData = new PlayerData();
		playerDataContainer = JALVEDOR.DC.DataCenter.Instance.CreateData<PlayerData>(DataNames.PlayerSharedData, PlayerData);
		JALVEDOR.DC.DataCenter.Instance.CreateData<PlayerData>(DataNames.PlayerProtection, playerDataContainer.Data);
		JALVEDOR.DC.DataCenter.Instance.CreateData<PlayerData>(DataNames.PlayerHonorHire, playerDataContainer.Data);
	}
	
	private PlayerData PlayerData { get; set; }
	
	public string PlayerName { get; private set; }
	public long PlayerId { get; private set; }
	
	/// <summary>
	/// Stays false until a role info message or a successful role creation sets a non-empty name.
	/// </summary>
	public bool IsPlayerRoleValid
	{
		get { return !string.IsNullOrEmpty(PlayerName); }
	}
	
	public static PlayerManager Instance
	{
		get
		{
			if (instance == null)
			{
				instance = new PlayerManager();
			}
			
			return instance;
		}
	}
	
	/// <summary>
	/// Resets the data and notifies all three containers. PlayerName and PlayerId keep their
	/// values, so IsPlayerRoleValid is unchanged.
	/// </summary>
	public void Clear()
	{
		PlayerData.Clear();
		playerDataContainer.NotifyChange();
		
		JALVEDOR.DC.DataCenter.Instance.GetData<PlayerData>(DataNames.PlayerProtection).NotifyChange();
		JALVEDOR.DC.DataCenter.Instance.GetData<PlayerData>(DataNames.PlayerHonorHire).NotifyChange();
	}
	
	private void logBa(string lbl, byte[] b)
	{
		string s = string.Empty;
		s += "Byte[] " + b.Length;
		for (int i = 0; i < b.Length; i++)
		{
			s += ", " + b[i];
		}
	}
	
	public void CreateRole(string name)
	{
		MSG_REQUEST_CREATEROLE payload = new MSG_REQUEST_CREATEROLE();
		
		// Copies as many whole characters as fit in payload.Name once encoded as UTF-8, so
		// multi-byte characters never need more room than the buffer has.
		int charCount = Math.Min(payload.Name.Length, name.Length);
		// Example: with a 4-byte Name buffer and "héllo", charCount starts at 4. "héll" needs 5
		// bytes, so it drops to 3, and "hél" fits in 4. Stepping back past a trailing high
		// surrogate keeps a surrogate pair from being split.
		while (charCount > 0 && (char.IsHighSurrogate(name[charCount - 1]) || System.Text.Encoding.UTF8.GetByteCount(name.Substring(0, charCount)) > payload.Name.Length))
		{
			charCount--;
		}
		System.Text.Encoding.UTF8.GetBytes(name, 0, charCount, payload.Name, 0);
		
		ZenriTiaServerConnection.Instance.SendMessage(payload);
	}
	
	/// <summary>
	/// Only the local timestamp is zeroed and protection observers notified; no request is sent to
	/// the server.
	/// </summary>
	public void RemoveProtectionClientSide()
	{
		PlayerData.ProtectTimeStamp = 0;
		JALVEDOR.DC.DataContainer<PlayerData> dc = JALVEDOR.DC.DataCenter.Instance.GetData<PlayerData>(DataNames.PlayerProtection);
	
		dc.NotifyChange();
	}
	
	private void OnMessageReceived_MSG_RESP_CREATEROLE(IMessage pMessage)
	{
		MSG_RESP_CREATEROLE response = NetMsg.Cast<MSG_RESP_CREATEROLE>(pMessage);
		
		string errorString = string.Empty;
		
		// Any failure shows an on-screen error and returns. CREATE_ROLE_RESPONSE is therefore
		// raised only on success, and the name is left unchanged on failure.
		if (response.ErrorCode != (byte)MSG_RESP_CREATEROLE.Result.SUCCESS)
		{
			if (response.ErrorCode == (byte)MSG_RESP_CREATEROLE.Result.DISALLOWEDWORD)
			{
				errorString = TextHelper.GetText(553);
			}
			else if (response.ErrorCode == (byte)MSG_RESP_CREATEROLE.Result.NAMEREPEAT)
			{
				errorString = TextHelper.GetText(552);
			}
			else
			{
				errorString = TextHelper.GetText(71);
			}
			
			OverScreenText.Push(errorString, OverScreenText.Intention.Error);
			return;
		}
		
		NotificationCenter.Instance.Notify(NotificationNames.NamesPlayer.CREATE_ROLE_RESPONSE, response.ErrorCode);
		
		// The name bytes are decoded as UTF-8 up to the length GetCStringSize reports.
		string playerNameString = System.Text.Encoding.UTF8.GetString(response.Name, 0, JALVEDOR.Text.GetCStringSize(response.Name));
		PlayerName = playerNameString;
		playerDataContainer.NotifyChange();
	}
	
	
	private void IncreaseWorkers()
	{
		MSG_REQUEST_ADDBUILDINGQUEUE r = new MSG_REQUEST_ADDBUILDINGQUEUE();
		ZenriTiaServerConnection.Instance.SendMessage(r);
	}
	
	private void BuyGoldWithGems(int pAmount)
	{
		BuyResourceWithGems((int) PlayerManager.MoneyType.Gold, pAmount);
	}
	
	private void BuyManaWithGems(int pAmount)
	{
		BuyResourceWithGems(1, pAmount);
	}
	
	private void BuyResourceWithGems(int pType, int pAmount)
	{
		MSG_REQUEST_FILLSTORAGECREDIT msg = MsgFactory.Create<MSG_REQUEST_FILLSTORAGECREDIT>();
		msg.Type = pType;
		msg.Value = pAmount;
		
		ZenriTiaServerConnection.Instance.SendMessage(msg);
	}
	
	private void BuyProtection(int pID)
	{
		MSG_REQUEST_BUILDINGSHOPING msg = MsgFactory.Create<MSG_REQUEST_BUILDINGSHOPING>();
		
		msg.Type = 0;
		msg.Id = pID;
		
		ZenriTiaServerConnection.Instance.SendMessage(msg);
	}
	
	private void OnMessageReceived_MSG_DBSERVER_ROLEINFO(IMessage pMessage)
	{
		MSG_DBSERVER_ROLEINFO received = NetMsg.Cast<MSG_DBSERVER_ROLEINFO>(pMessage);
		
		// Role info for any other user id is ignored.
		if (received.UserId != AuthManager.Instance.UserID) return;
		
		PlayerName = System.Text.Encoding.UTF8.GetString(received.Name, 0, JALVEDOR.Text.GetCStringSize(received.Name));
		PlayerId = received.UserId;
		
		PlayerData.Gems = received.Credit;
		PlayerData.Gold = received.Money;
		PlayerData.Honor = received.HonorPoint;
		PlayerData.Mana = received.Crystal;
		PlayerData.Might = received.BattlePower;
		PlayerData.Shards = received.HeroChip;
		// ProtectEndTime is added to the current timestamp to give an absolute protection end:
		// 3600 at timestamp 1000 stores 4600.
		PlayerData.ProtectTimeStamp = (int) received.ProtectEndTime + JALVEDOR.Time.GetCurrentTimeStampSec();
		PlayerData.GuildWealth = received.ConsortiaWealth;
		
		PlayerData.WorkersMax = received.BuildingQueue;
		
		PlayerData.ChargeHeroNumber = received.ChargeHeroNum;
		PlayerData.CashRewardInfo = received.CashRewardInfo;
		
		PlayerData.HonorHeroHireCount = received.HonorHeroNum;
		PlayerData.UpdateHireWithHonorTimeStamp(received.ServerTime);
		PlayerData.IsBanned = received.BanFlag != 0;
		
		// Observers see the filled data before MSG_REQUEST_CLIENTINITOVER is sent and loading is
		// marked complete. When no LoadingManager exists, that last step is skipped.
		playerDataContainer.NotifyChange();
		
		ZenriTiaServerConnection.Instance.SendMessage(new MSG_REQUEST_CLIENTINITOVER());
		
		if (LoadingManager.Instance != null)
		{
			LoadingManager.Instance.SetAllInfoReceived();
		}
	}
	
	private void OnMessageReceived_MSG_RESP_UPDATE_MONEY(IMessage pMessage)
	{
		MSG_RESP_UPDATE_MONEY response = NetMsg.Cast<MSG_RESP_UPDATE_MONEY>(pMessage);
		
		// A byte outside the enum's range falls to the default case and returns without notifying.
		MoneyType type = (MoneyType) response.btMoneyType;
		
		switch (type)
		{
		case MoneyType.Gold:
			PlayerData.Gold = (int) response.dwMoney;
			break;
		case MoneyType.Honor:
			PlayerData.Honor = (int) response.dwMoney;
			break;
		case MoneyType.Mana:
			PlayerData.Mana = (int) response.dwMoney;
			break;
		case MoneyType.Gems:
			PlayerData.Gems = (int) response.dwMoney;
			break;
		case MoneyType.Might:
			// Might is assigned without the int cast used for the other types.
			PlayerData.Might = response.dwMoney;
			break;
		case MoneyType.Shards:
			PlayerData.Shards = (int) response.dwMoney;
			break;
		case MoneyType.GuildWealth:
			PlayerData.GuildWealth = (int) response.dwMoney;
			break;
		default:
			return;
		}
		
		playerDataContainer.NotifyChange();
	}
	
	private void OnMessageReceived_MSG_RESP_ADDBUILDINGQUEUE(IMessage pMessage)
	{
		MSG_RESP_ADDBUILDINGQUEUE response = NetMsg.Cast<MSG_RESP_ADDBUILDINGQUEUE>(pMessage);
		
		PlayerData.WorkersMax = response.QueueCount;
		
		JALVEDOR.DC.DataContainer<PlayerData> dc = JALVEDOR.DC.DataCenter.Instance.GetData<PlayerData>(DataNames.PlayerWorkers);
	
		// A change in worker count notifies the PlayerWorkers container, not the general player
		// container.
		dc.NotifyChange();
	}
	
	private void OnMessageReceived_MSG_RESP_CREATEHERO(IMessage pMessage)
	{
		MSG_RESP_CREATEHERO response = NetMsg.Cast<MSG_RESP_CREATEHERO>(pMessage);
		
		// Only the two common hire types add to the honor hire count, raising it by the number of
		// heroes in the response. Other types still send the notification.
		if (response.Type == (byte) MSG_REQUEST_CREATEHERO.CreateType.COMMON_EXPENSIVE ||
		    response.Type == (byte) MSG_REQUEST_CREATEHERO.CreateType.COMMON_CHEAP)
		{
			PlayerData.HonorHeroHireCount += response.DataLen;
		}
		
		JALVEDOR.DC.DataContainer<PlayerData> dc = JALVEDOR.DC.DataCenter.Instance.GetData<PlayerData>(DataNames.PlayerHonorHire);
	
		dc.NotifyChange();
	}
	
	private void OnMessageReceived_MSG_RESP_BUILDINGSHOPING(IMessage pMessage)
	{
		MSG_RESP_BUILDINGSHOPING response = NetMsg.Cast<MSG_RESP_BUILDINGSHOPING>(pMessage);
		// As with role info, the protection time is added to the current timestamp to get an
		// absolute end.
		PlayerData.ProtectTimeStamp = (int) (response.ProtectTime + JALVEDOR.Time.GetCurrentTimeStampSec());
		
		JALVEDOR.DC.DataContainer<PlayerData> dc = JALVEDOR.DC.DataCenter.Instance.GetData<PlayerData>(DataNames.PlayerProtection);
	
		dc.NotifyChange();
	}
}
