using System;
using System.Collections.Generic;
using System.Reflection;
using JALVEDOR.Animation;
using JALVEDOR.Animation.Model;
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
            JALVEDOR.Asset.AssetManager.LoadDefaultIndex();
            SeedBuildingModels();
            SeedSoldierModels();
            SignIn(USER);
            Player = new PlayerData();
            DataCenter.Instance.CreateData<PlayerData>(PlayerData.PLAYER_DATA_ID, Player);
            // HeroManager publishes the towers' garrison data; the towers read it when their model arrives.
            DataCenter.Instance.CreateData<BuildingBindHeroesData>("JALVEDOR.ZenriTia.SharedData.BuildingBindHerosData.Player.BUILDING_BIND_HERO",
                new BuildingBindHeroesData("JALVEDOR.ZenriTia.SharedData.PlayerHeroData.PLAYER_HERO_INFO_LIST"));
            TrainingCenterManager.Create();
            TrainingCenterManager.Instance.Clear();
            Grid grid = new Grid(new Point2D(84, 84), new Vector2(0.5f, 0.5f), Vector3.zero);
            JALVEDOR.ZenriTia.AI.NavGridPathfinderManager.Instance.Init(grid.Size);
            Manager = new PlayerBaseBuildingManager(grid, new GameObject("Base"));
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

        /// <summary>Each soldier's model: a mesh with an animator, an "Idle" animation group and a material, as the bundles would give them.</summary>
        private static void SeedSoldierModels()
        {
            new GameObject("main thread").AddComponent<JALVEDOR.Util.MonoBehaviourUtility>();
            var stored = new MeshAnimationGroupSerializable { modelName = "soldier", fps = 10 };
            stored.uv.AddRange(new float[] { 0, 0, 1, 0, 0, 1 });
            stored.triangles.AddRange(new[] { 0, 1, 2 });
            var idle = new MeshAnimationSerializable { name = "Idle" };
            var frame = new MeshAnimationFrameSerializable();
            frame.vertices.AddRange(new float[] { 0, 0, 0, 1, 0, 0, 0, 0, 1 });
            idle.frames.Add(frame);
            stored.animations.Add(idle);
            byte[] bytes;
            using (var stream = new System.IO.MemoryStream())
            {
                new MeshAnimationSerializer().Serialize(stream, stored);
                bytes = stream.ToArray();
            }
            SoldierAssetManager soldiers = SoldierAssetManager.Instance;
            Type cacheOwner = typeof(MobileUnitAssetManager);
            var prefabs = (Dictionary<string, GameObject>)cacheOwner.GetField("cachedPrefabs", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(soldiers);
            var materials = (Dictionary<string, Material>)cacheOwner.GetField("cachedMaterials", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(soldiers);
            int loading = 0;
            foreach (SoldierData soldier in GameData.Instance.SoldierData.SoldierData)
            {
                loading++;
                MeshAnimationLoader.Instance.LoadAnimationGroup(soldier.Id, bytes, pGroup => loading--);
                GameObject model = new GameObject("soldier");
                model.AddComponent<MeshFilter>();
                model.AddComponent<MeshRenderer>();
                model.AddComponent<MeshAnimator>();
                GameHost.Placeholders.Add<PathFollower>(model);
                prefabs[soldiers.GetSoldierPrefabName(soldier.Id, GameAssetContext.Base)] = model;
                for (int level = 0; level <= soldier.LevelData.Length + 1; level++)
                {
                    materials[soldiers.GetSoldierMaterialName(soldier.Id, level, GameAssetContext.Base)] = new Material((Shader)null);
                }
            }
            EngineLoop.RunUntil(() => loading == 0, 50, 0.02f);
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
            // The seeded models live in process-wide caches: later tests load their own.
            BindingFlags flags = BindingFlags.NonPublic | BindingFlags.Instance;
            ((System.Collections.IDictionary)typeof(BuildingAssetManager).GetField("cachedPrefabs", flags).GetValue(BuildingAssetManager.Instance)).Clear();
            ((System.Collections.IDictionary)typeof(MobileUnitAssetManager).GetField("cachedPrefabs", flags).GetValue(SoldierAssetManager.Instance)).Clear();
            ((System.Collections.IDictionary)typeof(MobileUnitAssetManager).GetField("cachedMaterials", flags).GetValue(SoldierAssetManager.Instance)).Clear();
            ((System.Collections.IDictionary)typeof(MeshAnimationLoader).GetField("cachedGroups", flags).GetValue(MeshAnimationLoader.Instance)).Clear();
            EngineLoop.Reset();
        }
    }
}
