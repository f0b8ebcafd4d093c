using System;
using System.Collections.Generic;
using System.Linq;
using GameHost;
using JALVEDOR.NC;
using JALVEDOR.ZenriTia.Authentication;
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
            Servers.Start();
            foreach (string key in Boot.Milestones)
            {
                string milestone = key;
                NotificationCenter.Instance.AddListener(milestone, () => Milestones.Add(milestone));
            }
            Boot.Start(Servers, null);
            Program.Run(60, false, () => Milestones.Contains("GAME_LOAD_SCREEN_UNLOADED"));
        }

        public long UserId { get { return AuthManager.Instance.UserID; } }

        /// <summary>The player's save on the stand-in game server.</summary>
        public PlayerSave Save { get { return Servers.Players.Find(UserId); } }

        /// <summary>Runs the program's frames, at the wall clock's pace, until pCondition holds (true) or pSeconds pass (false).</summary>
        public bool RunUntil(Func<bool> pCondition, double pSeconds = 10)
        {
            return Program.Run(pSeconds, false, pCondition);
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
