using System;
using System.Collections.Generic;
using System.Linq;
using GameHost;
using JALVEDOR.DC;
using JALVEDOR.GameContext;
using JALVEDOR.NC;
using JALVEDOR.ZenriTia.Authentication;
using JALVEDOR.ZenriTia.Context;
using JALVEDOR.ZenriTia.Network;
using JALVEDOR.ZenriTia.SharedData;
using StandInServer;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

[assembly: TestCollectionOrderer("Tests.EndToEnd.LastCollectionLast", "EndToEndTests")]

namespace Tests.EndToEnd
{
    /// <summary>
    /// The program started as the host starts it, against stand-in servers on free ports, once for every end-to-end test
    /// of this process; each test goes on from the state the ones before it left.
    /// </summary>
    public sealed class StartedGame
    {
        /// <summary>The collection that runs after every other one.</summary>
        public const string LAST = "Last";

        private static StartedGame instance;

        public readonly StandInServers Servers = new StandInServers(new StandInServerOptions { LoginPort = 0, GamePort = 0, HttpPort = 0 });
        public readonly List<string> Milestones = new List<string>();

        public static StartedGame Instance
        {
            get { return instance ?? (instance = new StartedGame()); }
        }

        private StartedGame()
        {
            EngineLoop.Reset();
            // The platform offers the free-gold offer wall (the gift box lists its reward).
            Servers.Http.OffersOpen = true;
            Servers.Start();
            foreach (string key in Boot.Milestones)
            {
                string milestone = key;
                NotificationCenter.Instance.AddListener(milestone, () => Milestones.Add(milestone));
            }
            Boot.Start(Servers, null);
            Program.Run(60, () => Milestones.Contains("GAME_LOAD_SCREEN_UNLOADED"));
        }

        public long UserId { get { return AuthManager.Instance.UserID; } }

        /// <summary>The player's save on the stand-in game server.</summary>
        public PlayerSave Save { get { return Servers.Players.Find(UserId); } }

        /// <summary>The player's data as the client holds it.</summary>
        public static PlayerData Player
        {
            get { return DataCenter.Instance.GetData<PlayerData>(PlayerData.PLAYER_DATA_ID).Data; }
        }

        /// <summary>Runs the program's frames, at the wall clock's pace, until pCondition holds (true) or pSeconds pass (false).</summary>
        public bool RunUntil(Func<bool> pCondition, double pSeconds = 10)
        {
            return Program.Run(pSeconds, pCondition);
        }

        /// <summary>
        /// The server changes the save's money of pType (a gift, a reward, a loss) and announces it with 1006; runs until
        /// the client holds the save's amount.
        /// </summary>
        public void ServerSetsMoney(GameServer.MoneyType pType, Action<PlayerSave> pChange)
        {
            long total;
            lock (Save)
            {
                pChange(Save);
                total = GameServer.Money(Save, pType);
                foreach (MessageConnection connection in Servers.Game.ConnectionsOf(UserId))
                {
                    GameServer.SendMoney(connection, Save, pType);
                }
            }
            Assert.True(RunUntil(() => ClientMoney(pType) == total));
        }

        private static long ClientMoney(GameServer.MoneyType pType)
        {
            switch (pType)
            {
                case GameServer.MoneyType.Gold: return Player.Gold;
                case GameServer.MoneyType.Mana: return Player.Mana;
                case GameServer.MoneyType.Honor: return Player.Honor;
                case GameServer.MoneyType.Gems: return Player.Gems;
                case GameServer.MoneyType.Shards: return Player.Shards;
                case GameServer.MoneyType.Might: return Player.Might;
                default: return -1;
            }
        }

        /// <summary>A tap at the world point pWorld as the player's finger gives it: pressed over it for a frame, then lifted.</summary>
        public void Tap(Vector3 pWorld)
        {
            Drag(pWorld, pWorld, 0);
        }

        /// <summary>A drag as the player's finger gives it: pressed over pFrom for a frame, moved to pTo over pSteps frames, then lifted.</summary>
        public void Drag(Vector3 pFrom, Vector3 pTo, int pSteps = 10)
        {
            Input.mousePosition = Camera.main.WorldToScreenPoint(pFrom);
            Input.SimulateMouseButtonDown(0);
            Frame();
            for (int step = 1; step <= pSteps; step++)
            {
                Input.mousePosition = Camera.main.WorldToScreenPoint(Vector3.Lerp(pFrom, pTo, (float)step / pSteps));
                Frame();
            }
            Input.SimulateMouseButtonUp(0);
            Frame();
        }

        /// <summary>Runs one frame.</summary>
        private void Frame()
        {
            int frames = 0;
            RunUntil(() => frames++ > 0);
        }

        /// <summary>Runs until the base is shown again (GameSceneContext started), then checks the connection was kept.</summary>
        public void BackAtBase(double pSeconds = 20)
        {
            Assert.True(RunUntil(() => GameContextManager.Instance.GetCurrentContext<GameSceneContext>() != null && GameSceneContext.IsStarted, pSeconds));
            Assert.True(ZenriTiaServerConnection.Instance.IsConnected());
        }
    }

    /// <summary>Runs the collections by name, the one named StartedGame.LAST after the rest.</summary>
    public sealed class LastCollectionLast : ITestCollectionOrderer
    {
        public IEnumerable<ITestCollection> OrderTestCollections(IEnumerable<ITestCollection> pCollections)
        {
            return pCollections.OrderBy(c => c.DisplayName == StartedGame.LAST).ThenBy(c => c.DisplayName, StringComparer.Ordinal);
        }
    }
}
