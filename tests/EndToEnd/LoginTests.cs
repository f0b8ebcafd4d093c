/*
 * Checks login on the shared started game: the boot reaches the base, the buildings on the ground
 * grid match the server save, and a weak reconnect resends a request kept while offline on the
 * same session. RefusedLoginTests runs last, pointing the client at a local fake login server that
 * answers with a random auth code. It expects the game-server failure popup, and pressing OK on
 * that popup must reload the base. DeclarationOrder makes both classes run their tests in written
 * order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using GameHost;
using JALVEDOR.DC;
using JALVEDOR.GameContext;
using JALVEDOR.NC;
using JALVEDOR.NC.Manager;
using JALVEDOR.Network;
using JALVEDOR.ZenriTia.Authentication;
using JALVEDOR.ZenriTia.Buildings;
using JALVEDOR.ZenriTia.Context;
using JALVEDOR.ZenriTia.Network;
using JALVEDOR.ZenriTia.SharedData;
using JALVEDOR.ZenriTia.UI;
using StandInServer;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;
using Xunit.Sdk;

namespace Tests.EndToEnd
{
    /// <summary>
    /// Login from the start to the player's base, the weak reconnect and a refused login, in this order on one started
    /// game (the refused login leaves it without a game connection).
    /// </summary>
    [TestCaseOrderer("Tests.EndToEnd.DeclarationOrder", "EndToEndTests")]
    public class LoginTests
    {
        /// <summary>
        /// The started game is shared, so these tests depend on what earlier tests left in it.
        /// </summary>
        private readonly StartedGame game = StartedGame.Instance;

        [Fact]
        public void StartLogsInAndShowsTheServersBase()
        {
            // The boot's milestones must be the first milestones the game recorded, in the same
            // order.
            Assert.Equal(Boot.Milestones, game.Milestones.Take(Boot.Milestones.Length));
            GameSceneContext context = GameContextManager.Instance.GetCurrentContext<GameSceneContext>();
            Assert.True(context != null && GameSceneContext.IsStarted);
            Assert.NotNull(UnityEngine.Object.FindObjectOfType<MainMenu>());

            PlayerSave save = game.Servers.Players.Find(game.UserId);
            Assert.Equal(save.Gold, StartedGame.Player.Gold);
            // Each building's grid corner plus Lattice2 is compared with the save's position:
            // top-left (10,12) with Lattice2 1 gives (11,13). Both sides are ordered by IndexId,
            // so list order does not matter.
            var onGrid = context.GroundGrid.EntityList.OfType<BuildingEntity>()
                .Select(b => (b.IndexId, b.EntityData.ID, b.TopLeftCoords.x + b.EntityData.Lattice2, b.TopLeftCoords.y + b.EntityData.Lattice2));
            Assert.Equal(save.Buildings.Select(b => (b.IndexId, b.BuildingId, b.PosX, b.PosY)).OrderBy(b => b.IndexId), onGrid.OrderBy(b => b.IndexId));
        }

        [Fact]
        public void WeakReconnectResumesTheSessionAndResendsKeptRequests()
        {
            // Single requires exactly one game connection for the user before the drop.
            MessageConnection before = game.Servers.Game.ConnectionsOf(game.UserId).Single();
            int resent = -1;
            // The listener keeps the resent count that the recovery notification reports.
            NotifyDelegate<int, string> onRecovered = (pCount, pContext) => resent = pCount;
            NotificationCenter.Instance.AddListener("JALVEDOR.NC.Manager.GameConnectManagerNotification.MSG_WEAK_CONNECTION_RECOVERED", onRecovered);

            // The server side of the connection is closed first, so the request sent next is made
            // while disconnected and must be kept.
            before.Close();
            MSG_REQUEST_GOODSEMAILINFO kept = MsgFactory.Create<MSG_REQUEST_GOODSEMAILINFO>();
            ZenriTiaServerConnection.Instance.SendMessage(kept);

            Func<MessageConnection> after = () => game.Servers.Game.ConnectionsOf(game.UserId).FirstOrDefault();
            // Within 30 seconds at least one request must be resent over a new connection, and its
            // last sequence id must be the kept request's.
            Assert.True(game.RunUntil(() => resent >= 1 && after() != null && after().LastSeqId == kept.seqId, 30));
            NotificationCenter.Instance.RemoveListener("JALVEDOR.NC.Manager.GameConnectManagerNotification.MSG_WEAK_CONNECTION_RECOVERED", onRecovered);
            // Only the weak login (536) takes up the session the first login opened.
            Assert.Same(before.Session, after().Session);
        }
    }

    /// <summary>
    /// A refused login leaves the game without its game connection, so these run after every other end-to-end test:
    /// the refusal's popup, then its reload back to the base.
    /// </summary>
    [Collection(StartedGame.LAST)]
    [TestCaseOrderer("Tests.EndToEnd.DeclarationOrder", "EndToEndTests")]
    public class RefusedLoginTests
    {
        private readonly StartedGame game = StartedGame.Instance;

        [Fact]
        public void RefusedAuthCodeEndsInConnectionFailed()
        {
            // A login server that hands out a code the game server never issued.
            TcpListener fakeLogin = new TcpListener(IPAddress.Loopback, 0);
            // Port 0 lets the system pick a free port, which is read back from LocalEndpoint.
            fakeLogin.Start();
            Task.Run(() => AnswerWithUnknownCode(fakeLogin));
            // The real login list is copied so it can be restored after the fake one is used.
            List<SopLoginServerData> realLogin = new List<SopLoginServerData>(SopGameProperty.Instance.LoginServerList);
            SopGameProperty.Instance.LoginServerList.Clear();
            SopGameProperty.Instance.AddServerData(new SopLoginServerData("127.0.0.1", ((IPEndPoint)fakeLogin.LocalEndpoint).Port));
            NetworkManagerNotification.ConnectionFailedInfo? failed = null;
            NotifyDelegate<NetworkManagerNotification.ConnectionFailedInfo> onFailed = pInfo => failed = pInfo;
            NotificationCenter.Instance.AddListener(NetworkManagerNotification.CONNECTION_FAILED, onFailed);

            NetworkManager.Instance.InitConnection();
            // ended is true only if the failure notification and the popup both arrive within 20
            // seconds.
            bool ended = game.RunUntil(() => failed != null && GameConnectPop.IsActive(), 20);
            // Cleanup runs before the asserts, so the real login list comes back even when an
            // assert fails.
            NotificationCenter.Instance.RemoveListener(NetworkManagerNotification.CONNECTION_FAILED, onFailed);
            fakeLogin.Stop();
            SopGameProperty.Instance.LoginServerList.Clear();
            SopGameProperty.Instance.LoginServerList.AddRange(realLogin);

            Assert.True(ended);
            Assert.Equal(NetworkManagerNotification.ConnectionFailedInfo.OnGameServer, failed);
            Assert.Equal(GameConnectPopType.GameServerLoginFailed, GameConnectPop.GetPopupType());
        }

        [Fact]
        public void PopupOkReloadsTheGameToTheBase()
        {
            bool loaded = false;
            // The army-camps-loaded notification marks the reloaded base.
            NotificationCenter.Instance.AddListener("JALVEDOR.NC.Manager.Building.PLAYER_BASE_ARMY_CAMPS_LOADED", () => loaded = true);

            UnityEngine.Object.FindObjectOfType<GameConnectPop>().OnOkButtonClick();

            // The reload counts as done when the base is loaded, the connection is up and no
            // loading screen remains.
            Assert.True(game.RunUntil(() => loaded && ZenriTiaServerConnection.Instance.IsConnected() && UnityEngine.Object.FindObjectOfType<LoadingSection>() == null, 20));
            Assert.False(GameConnectPop.IsActive());
            GameSceneContext context = GameContextManager.Instance.GetCurrentContext<GameSceneContext>();
            // Every saved building must be back on the grid.
            Assert.Equal(game.Save.Buildings.Count, context.GroundGrid.EntityList.OfType<BuildingEntity>().Count());
        }

        private void AnswerWithUnknownCode(TcpListener pListener)
        {
            using (TcpClient client = pListener.AcceptTcpClient())
            {
                NetworkStream stream = client.GetStream();
                byte[] buffer = new byte[1024];
                int read = 0;
                // The first two bytes, read as a UInt16, give the request's length; reading
                // continues until that many bytes have arrived.
                while (read < 2 || read < BitConverter.ToUInt16(buffer, 0))
                {
                    read += stream.Read(buffer, read, buffer.Length - read);
                }
                MSG_LOGINSERVER_VALIDATE answer = MsgFactory.Create<MSG_LOGINSERVER_VALIDATE>();
                answer.UserId = game.UserId;
                answer.Port = game.Servers.GamePort;
                // The answer points at the real game server's address and port, so only the auth
                // code is wrong.
                System.Text.Encoding.ASCII.GetBytes("127.0.0.1").CopyTo(answer.Ip, 0);
                // A random auth code, one the game server never issued.
                new System.Random().NextBytes(answer.AuthenticationCode);
                ByteQueue queue = new ByteQueue();
                answer.WriteToByteQueue(queue);
                // The serialized answer is moved into the buffer, and its length sets how much is
                // written.
                int length = queue.Dequeue(buffer, 0, buffer.Length);
                stream.Write(buffer, 0, length);
                // The client closes the login connection itself.
                while (stream.Read(buffer, 0, buffer.Length) > 0)
                {
                }
            }
        }
    }

    /// <summary>Runs a class's tests in the order they are written.</summary>
    public sealed class DeclarationOrder : ITestCaseOrderer
    {
        public IEnumerable<T> OrderTestCases<T>(IEnumerable<T> pTestCases) where T : ITestCase
        {
            // Metadata tokens follow declaration order, so sorting by them runs tests as written.
            return pTestCases.OrderBy(c => ((IReflectionMethodInfo)c.TestMethod.Method).MethodInfo.MetadataToken);
        }
    }
}
