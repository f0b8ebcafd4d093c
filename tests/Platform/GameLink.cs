using System;
using System.Collections.Generic;
using System.Reflection;
using JALVEDOR.Network;
using JALVEDOR.ZenriTia.Authentication;
using JALVEDOR.ZenriTia.Network;
using UnityEngine;

namespace Tests.Platform
{
    /// <summary>
    /// The test's side of the game server link: hands a message to the handler a manager registered on
    /// ZenriTiaServerConnection, reads back the requests the game wrote to its send queue (decoded by the
    /// game's own ZenriTiaMessageProcessor), and gives the player the user id a login would.
    /// </summary>
    internal static class GameLink
    {
        private const BindingFlags Private = BindingFlags.Instance | BindingFlags.NonPublic;

        /// <summary>As the login's MSG_LOGINSERVER_VALIDATE does: AuthManager.UserID becomes pUserId.</summary>
        public static void SignIn(long pUserId)
        {
            var data = new AuthManager.AuthData();
            typeof(AuthManager.AuthData).GetProperty("UserId").SetValue(data, pUserId);
            typeof(AuthManager).GetField("authenticationData", Private).SetValue(AuthManager.Instance, data);
        }

        /// <summary>Runs the game-server handlers that pManager registered for the message's type.</summary>
        public static void Deliver(object pManager, BaseMsg pMessage)
        {
            var map = (Dictionary<Type, Action<IMessage>>[])typeof(ZenriTiaServerConnection)
                .GetField("msgReceivedDelegateMap", Private).GetValue(ZenriTiaServerConnection.Instance);
            Action<IMessage> handlers;
            map[ZenriTiaServerConnection.StateGame.Id].TryGetValue(pMessage.GetType(), out handlers);
            int called = 0;
            foreach (Action<IMessage> handler in handlers?.GetInvocationList() ?? new Delegate[0])
            {
                if (ReferenceEquals(handler.Target, pManager))
                {
                    handler(pMessage);
                    called++;
                }
            }
            if (called == 0)
                throw new InvalidOperationException(pManager.GetType().Name + " has no handler for " + pMessage.GetType().Name);
        }

        /// <summary>Takes every frame the game has written to the game connection since the last call.</summary>
        public static List<IMessage> TakeSent()
        {
            object connection = typeof(ZenriTiaServerConnection).GetField("connection", Private).GetValue(ZenriTiaServerConnection.Instance);
            var queue = (ByteQueue)connection.GetType().GetField("sendBuffer", Private).GetValue(connection);
            var sent = new List<IMessage>();
            var processor = new ZenriTiaMessageProcessor();
            lock (queue)
            {
                while (processor.HasMessage(queue))
                    sent.Add(processor.ReadMessageFromQueue(queue));
            }
            return sent;
        }

        /// <summary>A fresh instance of a singleton manager, its Init run when it has one (the instance its statics hold is left alone).</summary>
        public static T NewManager<T>() where T : class
        {
            var manager = (T)Activator.CreateInstance(typeof(T), true);
            typeof(T).GetMethod("Init")?.Invoke(manager, null);
            return manager;
        }

        /// <summary>
        /// The two prefabs OverScreenText builds its lines from (a root holding a UICamera; a line with a label and a
        /// tween, kept hidden until shown), as the project's prefabs would have them.
        /// </summary>
        public static void RegisterOverScreenText()
        {
            EngineLoop.RegisterPrefab("Prefabs/UIPrefabs/Popups/OverText", pRoot => new GameObject("Camera").AddComponent<UICamera>().transform.parent = pRoot.transform);
            EngineLoop.RegisterPrefab("Prefabs/UIPrefabs/Popups/OverTextLine", pLine =>
            {
                pLine.AddComponent<UILabel>();
                pLine.AddComponent<TweenAlpha>();
                pLine.SetActive(false);
            });
        }

        /// <summary>The texts of the over-screen lines now shown.</summary>
        public static List<string> OverScreenLines()
        {
            var texts = new List<string>();
            foreach (OverScreenTextLine line in UnityEngine.Object.FindObjectsOfType<OverScreenTextLine>())
                texts.Add(line.GetComponent<UILabel>().text);
            return texts;
        }
    }
}
