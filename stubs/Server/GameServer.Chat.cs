// Stand-in for the game's game server: chat (world log polled with 1013/1014, private and gang lines pushed as
// 1025), friends (1200 add/remove → 1205, 1208 → 1209 online status) and the player rankings (1010 → 1011).
using System;
using System.Collections.Generic;
using JALVEDOR.Network;

namespace StandInServer
{
	public sealed partial class GameServer
	{
		/// <summary>MSG_REQUEST_CHAT.Type as ChatManager sends it: 0 world, 1 private, 2 gang.</summary>
		public const int ChatWorld = 0, ChatPrivate = 1, ChatGang = 2;
		private const int WorldChatKept = 100;
		private const int RankPageSize = 10;
		/// <summary>MSG_RESP_FRIENDSTATUS_TEMP.GameServerId for a player who is not connected (ChatManager).</summary>
		private const byte OfflineServerId = 255;

		private sealed class ChatLine
		{
			public int Id;
			public long UserId;
			public string Name;
			public string Content;
			public long Time;
		}

		private readonly List<ChatLine> worldChat = new List<ChatLine>();
		private int nextChatId = 1;

		private void RegisterChat()
		{
			RegisterPlayerRequest<MSG_REQUEST_CHAT>(OnChat);
			RegisterPlayerRequest<MSG_REQUEST_GETWORLDCHAT>(OnGetWorldChat);
			RegisterPlayerRequest<MSG_REQUEST_ADDFRIEND>(OnAddFriend);
			RegisterPlayerRequest<MSG_REQUEST_FRIENDSTATUS>(OnFriendStatus);
			RegisterPlayerRequest<MSG_REQUEST_RANKINFO>(OnRankInfo);
		}

		public bool IsOnline(long pUserId)
		{
			return ConnectionsOf(pUserId).Count > 0;
		}

		private void OnChat(MessageConnection pConnection, PlayerSave pSave, MSG_REQUEST_CHAT pRequest)
		{
			string content = WireText.Read(pRequest.Content);
			if (content.Length == 0)
			{
				return;
			}
			if (pRequest.Type == ChatPrivate)
			{
				// The sender shows its own line at once; only the receiver gets it.
				SendToUser(pRequest.ObjUserId, BuildChat(pSave, pRequest, ChatPrivate, content));
			}
			else if (pRequest.Type == ChatGang)
			{
				Gang gang = GangOf(pSave);
				if (gang == null)
				{
					return;
				}
				foreach (long member in gang.MemberIds())
				{
					SendToUser(member, BuildChat(pSave, pRequest, ChatGang, content));
				}
			}
			else
			{
				lock (socialLock)
				{
					ChatLine line = new ChatLine();
					line.Id = nextChatId++;
					line.UserId = pSave.UserId;
					line.Name = pSave.Name;
					line.Content = content;
					line.Time = Now();
					worldChat.Add(line);
					if (worldChat.Count > WorldChatKept)
					{
						worldChat.RemoveAt(0);
					}
				}
			}
		}

		private MSG_RESPONSE_CHAT BuildChat(PlayerSave pSave, MSG_REQUEST_CHAT pRequest, int pType, string pContent)
		{
			MSG_RESPONSE_CHAT message = MsgFactory.Create<MSG_RESPONSE_CHAT>();
			message.UserId = pSave.UserId;
			message.ObjUserId = pRequest.ObjUserId;
			message.ConsortiaId = pSave.GangId;
			message.Type = pType;
			WireText.Write(message.Name, pSave.Name);
			WireText.Write(message.Content, pContent);
			return message;
		}

		/// <summary>
		/// 1014: the world lines the player has not had yet, 9 a message, oldest message first; inside one
		/// message the newest line is first (the client appends from the last entry backwards).
		/// </summary>
		private void OnGetWorldChat(MessageConnection pConnection, PlayerSave pSave, MSG_REQUEST_GETWORLDCHAT pRequest)
		{
			SocialState state = SocialOf(pSave.UserId);
			List<ChatLine> fresh;
			lock (socialLock)
			{
				int after = Math.Max(state.LastWorldChatId, pRequest.ChatId);
				fresh = worldChat.FindAll(l => l.Id > after);
				if (fresh.Count > 0)
				{
					state.LastWorldChatId = fresh[fresh.Count - 1].Id;
				}
			}
			int index = 0;
			do
			{
				MSG_RESP_GETWORLDCHAT message = MsgFactory.Create<MSG_RESP_GETWORLDCHAT>();
				int count = Math.Min(message.Data.Length, fresh.Count - index);
				for (int i = 0; i < count; i++)
				{
					ChatLine line = fresh[index + count - 1 - i];
					message.Data[i].UserId = line.UserId;
					message.Data[i].ChatTime = (uint)line.Time;
					WireText.Write(message.Data[i].Name, line.Name);
					WireText.Write(message.Data[i].Content, line.Content);
				}
				message.DataLen = count;
				index += count;
				message.ChatId = state.LastWorldChatId;
				pConnection.Send(message);
			}
			while (index < fresh.Count);
		}

		/// <summary>1200 Type 0 adds ObjUserId, Type 1 removes it; the new list goes out as 1205.</summary>
		private void OnAddFriend(MessageConnection pConnection, PlayerSave pSave, MSG_REQUEST_ADDFRIEND pRequest)
		{
			if (pRequest.Type == 1)
			{
				pSave.Friends.Remove(pRequest.ObjUserId);
			}
			else if (pRequest.ObjUserId != pSave.UserId && players.Find(pRequest.ObjUserId) != null
				&& !pSave.Friends.Contains(pRequest.ObjUserId) && pSave.Friends.Count < MsgFactory.Create<MSG_RESP_FRIENDLIST>().Data.Length)
			{
				pSave.Friends.Add(pRequest.ObjUserId);
			}
			pConnection.Send(BuildFriendList(pSave));
		}

		/// <summary>1209: each asked id with GameServerId 1 when connected, 255 when not.</summary>
		private void OnFriendStatus(MessageConnection pConnection, PlayerSave pSave, MSG_REQUEST_FRIENDSTATUS pRequest)
		{
			MSG_RESP_FRIENDSTATUS message = MsgFactory.Create<MSG_RESP_FRIENDSTATUS>();
			for (int i = 0; i < message.Friend.Length; i++)
			{
				message.Friend[i].Reseve = new byte[6];
			}
			int count = Math.Min(Math.Max(0, pRequest.FriendLen), message.Friend.Length);
			for (int i = 0; i < count; i++)
			{
				long id = pRequest.Friend[i];
				message.Friend[i].Friend = id;
				message.Friend[i].GameServerId = IsOnline(id) ? 1 : OfflineServerId;
			}
			message.FriendLen = (short)count;
			message.Type = (short)pRequest.Type;
			message.UserId = pSave.UserId;
			pConnection.Send(message);
		}

		/// <summary>Players by might (Type 0) or by arena order (Type 1).</summary>
		public List<PlayerSave> RankedPlayers(int pType)
		{
			List<PlayerSave> all = players.All();
			if (pType == 0)
			{
				all.Sort((a, b) => b.Might != a.Might ? b.Might.CompareTo(a.Might) : a.UserId.CompareTo(b.UserId));
			}
			return all;
		}

		/// <summary>1011: one page of 10; PageId -1 asks for the page the player is on.</summary>
		private void OnRankInfo(MessageConnection pConnection, PlayerSave pSave, MSG_REQUEST_RANKINFO pRequest)
		{
			List<PlayerSave> ranked = RankedPlayers(pRequest.Type);
			int page = pRequest.PageId;
			if (page < 0)
			{
				page = Math.Max(0, ranked.FindIndex(p => p.UserId == pSave.UserId)) / RankPageSize;
			}
			MSG_RESP_RANKINFO message = MsgFactory.Create<MSG_RESP_RANKINFO>();
			message.Type = pRequest.Type;
			message.UserId = pSave.UserId;
			message.PageId = page;
			message.UserCount = ranked.Count;
			int count = 0;
			for (int i = page * RankPageSize; i < ranked.Count && count < message.Data.Length; i++, count++)
			{
				PlayerSave other = ranked[i];
				message.Data[count].UserId = other.UserId;
				message.Data[count].BattlePower = (int)other.Might;
				WireText.Write(message.Data[count].Name, other.Name);
				Gang gang = FindGang(other.GangId);
				message.Data[count].ConsortiaId = gang != null ? gang.Id : 0;
				if (gang != null)
				{
					WireText.Write(message.Data[count].ConsortiaName, gang.Name);
					message.Data[count].ConsortiaHeardId = (byte)gang.HeadId;
				}
				int stars = 0;
				foreach (int s in SocialOf(other.UserId).MissionStars.Values)
				{
					stars += s;
				}
				message.Data[count].MissionStageRating = stars;
				message.Data[count].Status = (byte)(other.ProtectEndTime > Now() ? JALVEDOR.CC.PLAYER_STATUS.NONATTACKABLE : 0);
			}
			message.DataLen = count;
			pConnection.Send(message);
		}
	}
}
