/*
 * Exercises role creation, world and private chat, friends, rankings and reputation titles end to
 * end. Tests raise manager notifications or press window handlers on the shared started game, then
 * poll with RunUntil until client shared data or the server's player save shows the result.
 * SocialPeer supplies a second player that logs in over its own socket. Peers are cached by
 * number, so every test asking for peer 1 reuses one connection and its server state, such as
 * friendship or gang.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Net.Sockets;
using JALVEDOR.DC;
using JALVEDOR.Network;
using JALVEDOR.NC;
using JALVEDOR.ZenriTia.SharedData;
using JALVEDOR.ZenriTia.UI;
using StandInServer;
using Xunit;

namespace Tests.EndToEnd.Platform
{
    /// <summary>Role, chat, friends, rankings and reputation titles through the managers the started game made.</summary>
    public class SocialTests
    {
        private readonly StartedGame game = StartedGame.Instance;

        [Fact]
        public void CreatingARoleRenamesThePlayer()
        {
            // The user id modulo 100000 keeps the name short; user 1234567 gives "Hero34567".
            string name = "Hero" + (game.UserId % 100000);
            NotificationCenter.Instance.Notify("JALVEDOR.NC.Manager.Player.CREATE_ROLE", name);

            // The client's name is awaited first, then the server save must already match it.
            Assert.True(game.RunUntil(() => PlayerManager.Instance.PlayerName == name));
            Assert.Equal(name, game.Save.Name);
        }

        [Fact]
        public void WorldChatRowsShowAndAFriendIsAddedFromARow()
        {
            using Thrown thrown = new Thrown();
            SocialPeer other = SocialPeer.Get(game, 1);
            ChatFriendSharedData friends = DataCenter.Instance.GetData<ChatFriendSharedData>(ChatFriendSharedData.SHARED_DATA).Data;
            // Peer 1 is shared across tests and may still be a friend from earlier, so it is
            // removed first; the later add then shows a real change.
            NotificationCenter.Instance.Notify("JALVEDOR.NC.Manager.Chat.CHAT_RemoveFriend", other.UserId);
            Assert.True(game.RunUntil(() => !friends.IsFriend(other.UserId)));
            // TickCount makes the line differ from run to run, so the row lookup cannot match an
            // older message.
            string line = "hello world " + Environment.TickCount;
            MSG_REQUEST_CHAT said = MsgFactory.Create<MSG_REQUEST_CHAT>();
            WireText.Write(said.Content, line);
            other.Send(said);

            // The main menu's chat button: the world tab's rows, filled by the window's poll; the player sends a line of the list.
            ChatSection window = Screens.Open<ChatSection>(game, ChatSection.OpenWindow);
            WorldChatTab world = window.GetComponentInChildren<WorldChatTab>();
            Assert.True(game.RunUntil(() => world.chatList.items.Count > 0));
            // The first suggested entry becomes the input value and is kept to find the player's
            // own row.
            string mine = world.chatList.value = world.chatList.items[0];
            world.OnSendClick();
            // Only active rows count, matched by both sender and message text.
            Func<long, string, ChatItem> row = (pUser, pLine) => world.Items.FirstOrDefault(i => i.gameObject.activeSelf && i.ChatData.UserId == pUser && i.ChatData.Message == pLine);
            // Both rows must appear within 15 seconds: the peer's line and the player's own.
            Assert.True(game.RunUntil(() => row(other.UserId, line) != null && row(game.UserId, mine) != null, 15));

            // The other player's row: its pop-up's add-friend button; the friend is kept on the server.
            row(other.UserId, line).OnClick();
            // The row click opened this info pop-up inside the window.
            window.GetComponentInChildren<ChatUserInfo>().OnAddFriend_NGUI();
            Assert.True(game.RunUntil(() => friends.IsFriend(other.UserId)));
            Assert.Contains(other.UserId, game.Save.Friends);

            // The world tab, then the friends tab: the friend's row shows the friend online.
            Tab(window.OnWorldMode_NGUI);
            Tab(window.OnFriendsMode_NGUI);
            Func<FriendItem> friendRow = () => window.GetComponentsInChildren<FriendItem>().FirstOrDefault(f => f.FriendId == other.UserId);
            // Online is awaited first, then chat being enabled on the row, as separate waits.
            Assert.True(game.RunUntil(() => friendRow() != null && friends.Friends[other.UserId].Online));
            Assert.True(game.RunUntil(() => friendRow().ChatEnabled));
            Assert.Equal(other.Name, friendRow().FriendName);
            Screens.Close(game);
            thrown.None();
        }

        /// <summary>A press of the chat window's tab toggle whose handler is pHandler (it acts when its toggle turns on).</summary>
        private static void Tab(Action pHandler)
        {
            // The handlers read UIToggle.current and act only when its value is true, so a
            // throwaway toggle set on stands in for the pressed one.
            UIToggle toggle = new UnityEngine.GameObject("tab").AddComponent<UIToggle>();
            toggle.value = true;
            UIToggle.current = toggle;
            pHandler();
            // Cleared and destroyed afterwards so no later handler sees this toggle as current.
            UIToggle.current = null;
            UnityEngine.Object.Destroy(toggle.gameObject);
        }

        [Fact]
        public void PrivateChatReachesTheOtherPlayerAndTheirAnswerShows()
        {
            SocialPeer other = SocialPeer.Get(game, 1);
            NotificationCenter.Instance.Notify("JALVEDOR.NC.Manager.Chat.CHAT_SEND_PRIVATE", "psst", other.UserId);
            // The peer's inbox is scanned for a type 1 response from the player carrying "psst".
            Assert.True(game.RunUntil(() => other.Got<MSG_RESPONSE_CHAT>(m => m.Type == 1 && m.UserId == game.UserId && WireText.Read(m.Content) == "psst") != null));

            MSG_REQUEST_CHAT answer = MsgFactory.Create<MSG_REQUEST_CHAT>();
            answer.Type = 1;
            answer.ObjUserId = game.UserId;
            WireText.Write(answer.Content, "heard you");
            other.Send(answer);
            // The peer's reply must reach the client's private chat log.
            Assert.True(game.RunUntil(() => Lines(ChatLogSharedData.SHARED_DATA_PRIVATE).Contains("heard you")));
        }

        [Fact]
        public void RankingsListPlayersByMightAndGangsByPower()
        {
            SocialPeer rival = SocialPeer.Get(game, 1);
            // The rival must lead a gang so the gang ranking has an entry with a known leader.
            int gangId = rival.OwnGang();
            // The rival's might is put 100 above the player's (5000 gives 5100), so it must rank
            // ahead.
            game.Servers.Players.Find(rival.UserId).Might = game.Save.Might + 100;
            RankingData ranking = DataCenter.Instance.GetData<RankingData>(RankingData.RANKING_DATA_ID).Data;
            NotificationCenter.Instance.Notify("JALVEDOR.NC.Manager.Ranking.RANKING_REQUEST_RANKINFO", RankingDataPageType.Current, RankingDataType.Ranking);

            // Only the first nDataLen entries of the buffer are valid.
            Func<MSG_RANKUSERINFO[]> shown = () => ranking.Data.Take(ranking.nDataLen).ToArray();
            Assert.True(game.RunUntil(() => shown().Any(d => d.UserId == game.UserId) && shown().Any(d => d.UserId == rival.UserId)));
            // A lower index ranks higher, so the rival's index must be smaller.
            Assert.True(Array.FindIndex(shown(), d => d.UserId == rival.UserId) < Array.FindIndex(shown(), d => d.UserId == game.UserId));
            Assert.Equal((int)game.Save.Might, shown().First(d => d.UserId == game.UserId).BattlePower);

            // A second request, for the first page of gangs by power, fills GangListBuffer.
            NotificationCenter.Instance.Notify("JALVEDOR.NC.Manager.Ranking.RANKING_REQUEST_RANKINFO", RankingDataPageType.First, RankingDataType.GuildBattlePower);
            Assert.True(game.RunUntil(() => ranking.GangListBuffer.GangInfos.Any(g => g.GangID == gangId)));
            Assert.Equal(rival.Name, ranking.GangListBuffer.GangInfos.First(g => g.GangID == gangId).LeaderName);
        }

        [Fact]
        public void ATitleLevelsUpWithMightAndItsRewardIsClaimedOnce()
        {
            var titles = GameServer.SharedGameData().ReputationRankData;
            RepRankingTitleData title = DataCenter.Instance.GetData<RepRankingTitleData>(RepRankingTitleData.REPRANKINGTITLE_DATA_ID).Data;
            // The next title above the might the server holds for the current title.
            var next = titles.GetNextReputation((uint)game.Servers.Game.SocialOf(game.UserId).TitleMight);
            // Might is raised to at least that threshold but never lowered: 800 with a threshold
            // of 1000 becomes 1000, while 1200 stays 1200.
            game.Save.Might = Math.Max(game.Save.Might, (uint)next.Might);

            NotificationCenter.Instance.Notify("JALVEDOR.NC.Manager.Reputation.REQUEST_LEVLE_UP");
            Assert.True(game.RunUntil(() => title.CurrentLevel == next.Might && title.HasNewReward()));
            // Gems are read after the level-up and before the claim, so the claim must add exactly
            // next.Cash.
            int gems = game.Save.Gems;
            NotificationCenter.Instance.Notify("JALVEDOR.NC.Manager.Reputation.REQUEST_GET_REWARD");
            // Once no reward is pending, the server save is checked, then the client is awaited.
            Assert.True(game.RunUntil(() => !title.HasNewReward()));
            Assert.Equal(gems + next.Cash, game.Save.Gems);
            Assert.True(game.RunUntil(() => StartedGame.Player.Gems == game.Save.Gems));
        }

        internal static string[] Lines(string pKey)
        {
            CircularLog<ChatData> log = DataCenter.Instance.GetData<ChatLogSharedData>(pKey).Data.ChatLog;
            // Reads entries 0 to Length-1 through GetItem and keeps only the message texts.
            return Enumerable.Range(0, log.Length).Select(i => log.GetItem(i).Message).ToArray();
        }
    }

    /// <summary>Another player, added on the stand-in server and logged in on a connection of its own.</summary>
    internal sealed class SocialPeer
    {
        /// <summary>
        /// Peers are kept for the whole process, keyed by their number.
        /// </summary>
        private static readonly ConcurrentDictionary<int, SocialPeer> peers = new ConcurrentDictionary<int, SocialPeer>();
        /// <summary>
        /// Every message the connection receives is queued here; Got scans it and only Ask clears
        /// it.
        /// </summary>
        private readonly ConcurrentQueue<IMessage> received = new ConcurrentQueue<IMessage>();
        private readonly MessageConnection connection;
        private readonly StartedGame game;
        public readonly long UserId;
        public readonly string Name;

        private SocialPeer(StartedGame pGame, int pNumber)
        {
            game = pGame;
            // Peer 1 gets id 7700001 and the name "Peer1".
            UserId = 7700000 + pNumber;
            Name = "Peer" + pNumber;
            // The save is created and named on the server before the login refers to it.
            game.Servers.Players.GetOrCreate(UserId).Name = Name;
            connection = new MessageConnection(new TcpClient(game.Servers.Host, game.Servers.GamePort), (c, m) => received.Enqueue(m), null);
            connection.Start();
            MSG_CLIENT_LOGINTOG login = MsgFactory.Create<MSG_CLIENT_LOGINTOG>();
            login.UserId = UserId;
            login.Version = game.Servers.Options.MinimumClientVersion;
            // The server issues an auth code for this id, which is copied into the login request.
            game.Servers.Accounts.IssueAuthCode(UserId).CopyTo(login.AuthenticationCode, 0);
            connection.Send(login);
            // The constructor blocks until any login response arrives.
            Assert.True(game.RunUntil(() => Got<MSG_GAMESERVER_LOGINRESP>(m => true) != null));
        }

        public static SocialPeer Get(StartedGame pGame, int pNumber)
        {
            // The first call with a number creates and logs in the peer; later calls return the
            // cached one and ignore pGame.
            return peers.GetOrAdd(pNumber, n => new SocialPeer(pGame, n));
        }

        public void Send(IMessage pMessage)
        {
            connection.Send(pMessage);
        }

        /// <summary>The last received message of type T that matches.</summary>
        public T Got<T>(Func<T, bool> pMatch) where T : class, IMessage
        {
            // Returns the newest match, or null when none has arrived.
            return received.OfType<T>().LastOrDefault(pMatch);
        }

        /// <summary>Sends pRequest and waits for the answer of type T.</summary>
        public T Ask<T>(IMessage pRequest) where T : class, IMessage
        {
            // Cleared first so that an earlier reply of the same type is not taken as this answer.
            received.Clear();
            Send(pRequest);
            Assert.True(game.RunUntil(() => Got<T>(m => true) != null));
            return Got<T>(m => true);
        }

        /// <summary>The gang this player leads, created on first use.</summary>
        public int OwnGang()
        {
            PlayerSave save = game.Servers.Players.Find(UserId);
            Gang gang = game.Servers.Game.GangOf(save);
            // A gang the peer already leads is reused.
            if (gang != null && gang.LeaderId == UserId)
            {
                return gang.Id;
            }
            // Any current membership is dropped before creating a new gang.
            LeaveGang();
            // Gold is raised by the creation cost, so the create request has the money it needs.
            save.Gold += GameServer.SharedGameData().GangData.CreateMoney;
            MSG_REQUEST_CREATECONSORTIA create = MsgFactory.Create<MSG_REQUEST_CREATECONSORTIA>();
            WireText.Write(create.Name, Name + "Gang");
            create.HeadId = 1;
            MSG_RESP_CREATECONSORTIA created = Ask<MSG_RESP_CREATECONSORTIA>(create);
            // An error code of 0 is expected from the create response.
            Assert.Equal(0, created.ErrorCode);
            return created.ConsortiaId;
        }

        public void LeaveGang()
        {
            MSG_REQUEST_CONSORTIADELMEMBER leave = MsgFactory.Create<MSG_REQUEST_CONSORTIADELMEMBER>();
            leave.DelUserId = UserId;
            Ask<MSG_RESP_CONSORTIADELMEMBER>(leave);
        }
    }
}
