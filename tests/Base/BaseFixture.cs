using System;
using System.Collections.Generic;
using System.Reflection;
using JALVEDOR.DC;
using JALVEDOR.Network;
using JALVEDOR.ZenriTia.Asset;
using JALVEDOR.ZenriTia.Authentication;
using JALVEDOR.ZenriTia.Buildings;
using JALVEDOR.ZenriTia.Data;
using JALVEDOR.ZenriTia.Network;
using JALVEDOR.ZenriTia.SharedData;
using JALVEDOR.ZenriTia.Soldier;
using UnityEngine;

namespace Tests.Base
{
    /// <summary>
    /// The player's base as GameSceneContext.InitializeManagers builds it (game data, player data, the training center,
    /// PlayerBaseBuildingManager on an 84 x 84 grid), signed in as one user. Server messages go to the handlers the managers
    /// registered with ZenriTiaServerConnection, as its Update hands them on.
    /// </summary>
    public sealed class BaseFixture : IDisposable
    {
        public const long USER = 4242;
        private static readonly object loadLock = new object();

        public PlayerBaseBuildingManager Manager { get; private set; }
        public PlayerData Player { get; private set; }

        public BaseFixture()
        {
            EngineLoop.Reset();
            lock (loadLock)
            {
                GameData.Instance.LoadAsynchronous();
            }
            SeedBuildingModels();
            SignIn(USER);
            Player = new PlayerData();
            DataCenter.Instance.CreateData<PlayerData>(PlayerData.PLAYER_DATA_ID, Player);
            // HeroManager publishes the towers' garrison data; the towers read it when their model arrives.
            DataCenter.Instance.CreateData<BuildingBindHeroesData>("JALVEDOR.ZenriTia.SharedData.BuildingBindHerosData.Player.BUILDING_BIND_HERO",
                new BuildingBindHeroesData("JALVEDOR.ZenriTia.SharedData.PlayerHeroData.PLAYER_HERO_INFO_LIST"));
            TrainingCenterManager.Create();
            TrainingCenterManager.Instance.Clear();
            Manager = new PlayerBaseBuildingManager(new Grid(new Point2D(84, 84), new Vector2(0.5f, 0.5f), Vector3.zero), new GameObject("Base"));
        }

        /// <summary>
        /// The art is not shipped: each building level's model, as the asset bundle would hand it to BuildingAssetManager,
        /// is a blank object with the components the building code looks up on it (the host's start path does the same).
        /// </summary>
        private static void SeedBuildingModels()
        {
            var cache = (Dictionary<string, GameObject>)typeof(BuildingAssetManager)
                .GetField("cachedPrefabs", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(BuildingAssetManager.Instance);
            BuildingDataBag data = GameData.Instance.BuildingData;
            foreach (int id in data.GetBuildingIds())
            {
                for (int level = 0; level < data.GetBuildingLevelCount(id); level++)
                {
                    GameObject model = GameHost.Placeholders.Root("model");
                    GameHost.Placeholders.Add<BuildingEntityGraphics>(model);
                    GameHost.Placeholders.Add<BuildingEntityInput>(model);
                    BuildingDataBag.BuildingType type = BuildingDataBag.GetBuildingType(id);
                    if (type == BuildingDataBag.BuildingType.GoldMine || type == BuildingDataBag.BuildingType.ManaMine)
                    {
                        GameHost.Placeholders.Add<FactoryReadyToCollectNotificationGraphics>(model);
                    }
                    model.SetActive(true);
                    cache[BuildingAssetManager.Instance.GetBuildingPrefabName(id, level, GameAssetContext.Base)] = model;
                }
            }
        }

        /// <summary>The login server's validation is what sets the user id; here it is set as that handler would.</summary>
        private static void SignIn(long pUserId)
        {
            var data = (AuthManager.AuthData)Activator.CreateInstance(typeof(AuthManager.AuthData), true);
            typeof(AuthManager.AuthData).GetProperty("UserId").SetValue(data, pUserId);
            typeof(AuthManager).GetField("authenticationData", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(AuthManager.Instance, data);
        }

        /// <summary>Hands a game-server message to the delegate registered for its type id, as ZenriTiaServerConnection.Update does.</summary>
        public static void Receive(IMessage pMessage)
        {
            var map = (Dictionary<Type, Action<IMessage>>[])typeof(ZenriTiaServerConnection)
                .GetField("msgReceivedDelegateMap", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(ZenriTiaServerConnection.Instance);
            Type type = MsgRegistry.GetType((ushort)pMessage.GetTypeId());
            Action<IMessage> handler;
            if (map[ZenriTiaServerConnection.StateGame.Id].TryGetValue(type, out handler) && handler != null)
            {
                handler(pMessage);
            }
        }

        /// <summary>Sends the base's buildings: (type id, level, index id, remaining seconds, storage) at spread-out positions.</summary>
        public void LoadBase(params int[][] pBuildings)
        {
            var msg = new MSG_RESP_BUILDINFO();
            msg.UserId = USER;
            msg.DataLen = (short)pBuildings.Length;
            for (int i = 0; i < pBuildings.Length; i++)
            {
                int[] b = pBuildings[i];
                msg.Data[i] = new MSG_RESP_BUILDINFO_TEMP { BuildingId = b[0], LevelId = b[1], IndexId = b[2], SpareTime = b[3], Storage = b[4],
                    PosX = (ushort)(4 + (i % 8) * 9), PosY = (ushort)(4 + (i / 8) * 9) };
            }
            Receive(msg);
            EngineLoop.RunFrames(2, 0.02f);
        }

        public static int[] B(int pType, int pLevel, int pIndex, int pRemaining = 0, int pStorage = 0)
        {
            return new[] { pType, pLevel, pIndex, pRemaining, pStorage };
        }

        public T Building<T>(int pIndexId) where T : BuildingEntity
        {
            return (T)Manager.GetAllBuildings()[pIndexId];
        }

        public static T Shared<T>(string pKey)
        {
            return DataCenter.Instance.GetData<T>(pKey).Data;
        }

        public void Dispose()
        {
            Manager.Clear();
            Manager.Dispose();
            EngineLoop.Reset();
        }
    }
}
