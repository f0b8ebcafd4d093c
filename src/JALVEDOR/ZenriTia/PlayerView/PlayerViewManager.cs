/*
 * Builds a view of another player's base from server replies. The constructor publishes
 * PlayerViewData in DataCenter, registers five message handlers, creates the grid, building
 * manager and unit spawner, and only then sends the choose-player request. The replies depend on
 * order: hero info fills heroIndexMap before building info uses it to spawn heroes at hero bases.
 * Soldier levels and registered buildings must exist before soldier info spawns soldiers in
 * barracks. Role info fills in name and currencies and tells LoadingManager everything arrived.
 * Every handler ignores replies for other user ids, and Dispose undoes the registrations.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;

using JALVEDOR.ZenriTia.Buildings;
using JALVEDOR.ZenriTia.Asset;

using JALVEDOR.ZenriTia.Data;
using JALVEDOR.ZenriTia.SharedData;
using JALVEDOR.ZenriTia.SharedDataDefine;

using JALVEDOR.ZenriTia.Network;
using JALVEDOR.NC;
using JALVEDOR.Network;
using JALVEDOR.DC;
using JALVEDOR.GameContext;

using JALVEDOR.ZenriTia.Units;
using JALVEDOR.ZenriTia.Hero;

namespace JALVEDOR.ZenriTia.PlayerView
{
	public class PlayerViewManager
	{
		/// <summary>
		/// Holds the viewed user id that every handler compares replies against.
		/// </summary>
		JALVEDOR.ZenriTia.SharedData.PlayerViewData playerViewData;

		/// <summary>
		/// Container returned by DataCenter for playerViewData; NotifyChange on it tells observers
		/// the info changed.
		/// </summary>
		JALVEDOR.DC.DataContainer<JALVEDOR.ZenriTia.SharedData.PlayerViewData> playerViewedDataContainer;


		/// <summary>
		/// Soldier id to level as sent by the server; SOLDIERINFO adds one to it.
		/// </summary>
		Dictionary<int, int> soldierLevelMap;
		/// <summary>
		/// Hero index id to hero record; a hero base's Storage value selects an entry.
		/// </summary>
		Dictionary<int, MSG_RESP_HEROINFO_TEMP> heroIndexMap;

		/// <summary>
		/// The request is sent last, after every handler and manager exists, so no reply can arrive
		/// before it can be handled.
		/// </summary>
		public PlayerViewManager(long pViewedUserId, byte pPlayerStatus, GameObject pParentObject)
		{
			ParentObject = pParentObject;

			playerViewData = new PlayerViewData(pViewedUserId, pPlayerStatus);

			playerViewedDataContainer = DataCenter.Instance.CreateData<JALVEDOR.ZenriTia.SharedData.PlayerViewData>("JALVEDOR.SharedData.PLAYER_VIEWED_DATA_ID",
				playerViewData);

			// Register and Request MSG_RESP
			ZenriTiaServerConnection.Instance.RegisterOnMessageReceivedDelegate<MSG_RESP_HEROINFO>(OnMessageReceived_MSG_RESP_HEROINFO, ZenriTiaServerConnection.StateGame);
			ZenriTiaServerConnection.Instance.RegisterOnMessageReceivedDelegate<MSG_RESP_BUILDINFO>(OnMessageReceived_MSG_RESP_BUILDINFO, ZenriTiaServerConnection.StateGame);
			ZenriTiaServerConnection.Instance.RegisterOnMessageReceivedDelegate<MSG_RESP_SOLDIERINFO>(OnMessageReceived_MSG_RESP_SOLDIERINFO, ZenriTiaServerConnection.StateGame);
			ZenriTiaServerConnection.Instance.RegisterOnMessageReceivedDelegate<MSG_RESP_SOLDIERLEVEL>(OnMessageReceived_MSG_RESP_SOLDIERLEVEL, ZenriTiaServerConnection.StateGame);
			ZenriTiaServerConnection.Instance.RegisterOnMessageReceivedDelegate<MSG_DBSERVER_ROLEINFO>(OnMessageReceived_MSG_DBSERVER_ROLEINFO, ZenriTiaServerConnection.StateGame);

			// Ground of 84 by 84 tiles shared by the building manager and every spawned unit.
			GroundGrid = new Grid(new Point2D(84, 84), new Vector2(0.5f, 0.5f), Vector3.zero);
			BuildingManager = new PlayerViewBuildingManager(GroundGrid, ParentObject);
			UnitSpawner = new PlayerViewUnitSpawner();

			soldierLevelMap = new Dictionary<int, int>();
			heroIndexMap = new Dictionary<int, MSG_RESP_HEROINFO_TEMP>();

			RequestChoosePlayer(pViewedUserId);
		}

		public Grid GroundGrid
		{
			get;
			private set;
		}

		public GameObject ParentObject
		{
			get;
			private set;
		}

		public PlayerViewBuildingManager BuildingManager
		{
			get;
			private set;
		}

		public PlayerViewUnitSpawner UnitSpawner
		{
			get;
			private set;
		}

		/// <summary>
		/// Handlers are removed first so a late reply cannot reach the disposed managers; the
		/// shared data entry is removed under the same key it was created with.
		/// </summary>
		public void Dispose()
		{
			ZenriTiaServerConnection.Instance.UnregisterOnMessageReceivedDelegate<MSG_RESP_HEROINFO>(OnMessageReceived_MSG_RESP_HEROINFO);
			ZenriTiaServerConnection.Instance.UnregisterOnMessageReceivedDelegate<MSG_RESP_BUILDINFO>(OnMessageReceived_MSG_RESP_BUILDINFO);
			ZenriTiaServerConnection.Instance.UnregisterOnMessageReceivedDelegate<MSG_RESP_SOLDIERINFO>(OnMessageReceived_MSG_RESP_SOLDIERINFO);
			ZenriTiaServerConnection.Instance.UnregisterOnMessageReceivedDelegate<MSG_RESP_SOLDIERLEVEL>(OnMessageReceived_MSG_RESP_SOLDIERLEVEL);
			ZenriTiaServerConnection.Instance.UnregisterOnMessageReceivedDelegate<MSG_DBSERVER_ROLEINFO>(OnMessageReceived_MSG_DBSERVER_ROLEINFO);

			DataCenter.Instance.Remove("JALVEDOR.SharedData.PLAYER_VIEWED_DATA_ID");
			playerViewedDataContainer = null;

			BuildingManager.Dispose();
			BuildingManager = null;

			UnitSpawner.Dispose();

			soldierLevelMap.Clear();
			heroIndexMap.Clear();
		}

		void RequestChoosePlayer(long pUserId)
		{
			MSG_REQUEST_CHOOSEPLAYER requestChoosePlayer = MsgFactory.Create<MSG_REQUEST_CHOOSEPLAYER>();
			requestChoosePlayer.UserId = pUserId;

			ZenriTiaServerConnection.Instance.SendMessage(requestChoosePlayer);
		}

		/// <summary>
		/// The first reply for the viewed user is taken as the signal that loading is complete.
		/// </summary>
		void OnMessageReceived_MSG_DBSERVER_ROLEINFO(IMessage pMessage)
		{
			var resp = NetMsg.Cast<MSG_DBSERVER_ROLEINFO>(pMessage);
			
			if (resp.UserId == playerViewData.ViewedUserId) 
			{
				// Name arrives as a byte array and is decoded as UTF-8 over the length given by
				// Text.GetCStringSize.
				string name = Encoding.UTF8.GetString(resp.Name, 0, Text.GetCStringSize(resp.Name));
				playerViewedDataContainer.Data.UpdatePlayerInfo(name,resp.Money,resp.Crystal,resp.HonorPoint);
				playerViewedDataContainer.NotifyChange();
                LoadingManager.Instance.SetAllInfoReceived();
			}
		}

		void OnMessageReceived_MSG_RESP_SOLDIERLEVEL(IMessage pMessage)
		{
			var resp = NetMsg.Cast<MSG_RESP_SOLDIERLEVEL>(pMessage);

			// Cleared before the user check, so a reply for another user still empties the map.
			soldierLevelMap.Clear();

			if(resp.UserId == playerViewData.ViewedUserId)
			{
				for (int i = 0; i < resp.DataLen; ++i)
			    {
					var data = resp.Data[i];

					int soldierId = data.SoldierId;
			        // With duplicate soldier ids the first level wins.
			        if (!soldierLevelMap.ContainsKey(soldierId))
			        {
			            soldierLevelMap.Add(soldierId,(int)data.Level);
			        }
			    }
			}
		}

		/// <summary>
		/// Every entry spawns in the building named by resp.BuildingIndexId; if it is unregistered
		/// or not a barrack, the whole message spawns nothing.
		/// </summary>
		void OnMessageReceived_MSG_RESP_SOLDIERINFO(IMessage pMessage)
		{
			var resp = NetMsg.Cast<MSG_RESP_SOLDIERINFO>(pMessage);

			if (resp.UserId == playerViewData.ViewedUserId)
			{
				for (int i = 0; i < resp.DataLen; i++)
			    {
					// Get soldier level
					int soldierLevel = 1;
					int soldierId = resp.Data[i].Id;

					if (soldierLevelMap.ContainsKey(soldierId))
					{
						// Stored level 0 gives soldierLevel 1, and stored 2 gives 3; ids without a
						// level entry also get 1.
						soldierLevel = soldierLevelMap[soldierId] + 1;
					}

					BuildingEntity building = BuildingManager.GetRegisteredBuildingEntity(resp.BuildingIndexId);

					if (building != null && BuildingDataBag.GetBuildingType(building.EntityData.ID) == BuildingDataBag.BuildingType.Barrack)
					{
						UnitSpawner.SpawnNewSoldier(building, soldierId, soldierLevel, resp.Data[i].Num);
					}
			    }
			}
		}

		public void OnMessageReceived_MSG_RESP_BUILDINFO(IMessage pMessage)
		{

			var resp = NetMsg.Cast<MSG_RESP_BUILDINFO>(pMessage);

			if (resp.UserId == playerViewData.ViewedUserId)
			{
				// Buildings may arrive over several messages; EndFlag above zero marks the last
				// one and finishes loading.
				BuildingManager.PrepareToLoadBuildings(resp.DataLen);

				for (int i = 0; i < resp.DataLen; ++i)
				{

					var data = resp.Data[i];

					BuildingEntity buildingEntity = BuildingManager.InstantiateBuilding(data.BuildingId, data.LevelId, data.IndexId, data.Storage, data.PosX, data.PosY);

					// For hero bases Storage holds the hero index id; the hero spawns only if
					// HEROINFO already filled that entry.
					if(BuildingDataBag.GetBuildingType(data.BuildingId) == BuildingDataBag.BuildingType.HeroBase)
					{
						int heroIndexId = data.Storage;
						if(heroIndexMap.ContainsKey(heroIndexId)){
							var heroData = heroIndexMap[heroIndexId];
                            UnitSpawner.SpawnNewHero(buildingEntity, heroData.HeroId);
						}
					}
				}

				if (resp.EndFlag > 0)
				{
					BuildingManager.FinishBuildingLoading();
				}
			}

		}

		void OnMessageReceived_MSG_RESP_HEROINFO(IMessage pMessage)
		{
			var resp = NetMsg.Cast<MSG_RESP_HEROINFO>(pMessage);

			// Cleared before the user check, like soldierLevelMap.
			heroIndexMap.Clear();

			if (resp.UserId == playerViewData.ViewedUserId)
			{
				for(int i = 0; i < resp.DataLen; ++i)
				{
					var data = resp.Data[i];

					// Heroes whose type HeroManager does not know are dropped, and for duplicate
					// index ids the first record wins.
					bool isLegit = HeroManager.Instance.DoesHeroTypeExist(data.HeroId);

					if(isLegit)
					{
						if(!heroIndexMap.ContainsKey((int)data.IndexId))
						{
							heroIndexMap.Add((int)data.IndexId, data);
						}
					}
				}
			}
		}

	}
}
