/*
 * A singleton that keeps four shared chat stores (world log, private log, friend list, gang log)
 * in sync with the game server. It registers each store in DataCenter so that UI code can observe
 * it. Outgoing requests come in through NotificationCenter listeners and direct calls, and each
 * one encodes its text with ChatCoder before sending. Server replies arrive through delegates
 * registered for the game connection state; each handler decodes the names and text, updates the
 * matching store, and then calls NotifyChange so that observers refresh. Friend-status replies are
 * read according to the mode set by the most recent status request.
 */
using JALVEDOR.ZenriTia.UI;
namespace JALVEDOR.ZenriTia.Chat
{
	using System;
	using System.Linq;
	using UnityEngine;

	using JALVEDOR.NC;
	using JALVEDOR.DC;

	using JALVEDOR.Network;

	using JALVEDOR.ZenriTia.Network;
	using JALVEDOR.ZenriTia.Utils;
	using JALVEDOR.ZenriTia.Audio;
	using JALVEDOR.ZenriTia.UI;
	using JALVEDOR.ZenriTia.Model;
	using JALVEDOR.ZenriTia.SharedData;
	using JALVEDOR.ZenriTia.Authentication;
	public class ChatManager
	{
		#region Instance
		private static ChatManager instance ;
		public static ChatManager Instance { get { return instance ; } }
		/// <summary>
		/// Create must be called before Instance is used; until then Instance is null, and repeated
		/// calls keep the first instance.
		/// </summary>
		public static void Create( ) { if ( instance == null ) instance = new ChatManager( ) ; }
		#endregion

		//===================
		#region DATA Member
		//Data For World Chat
		private ChatLogSharedData sharedWorldChatData ;
		private DataContainer< ChatLogSharedData > sharedWorldChatDataContainer ;
		//Data For Privatre Chat
		private ChatLogSharedData sharedPrivateChatData ;
		private DataContainer< ChatLogSharedData > sharedPrivateChatDataContainer ;
		//Data For Friend
		private ChatFriendSharedData sharedFriendData;
		private DataContainer< ChatFriendSharedData > sharedFriendDataContainer ;

		//Data For Gang Chat
		private ChatLogSharedData sharedGangData;
		private DataContainer< ChatLogSharedData > sharedGangDataContainer ;

		/// <summary>
		/// Unlike the stores above, the gang data is fetched rather than created, so it must
		/// already be registered under this key before the manager is constructed.
		/// </summary>
		private DataContainer< GangSharedData > sharedGangSharedDataContainer ;
		#endregion

		//===================

		//===================
		#region Member
		private ChatCoder chatCoder ;
		#endregion

		//===================
		#region Constructor
		private ChatManager( )
		{
			this.sharedWorldChatData = new ChatLogSharedData( 16 )  ;
			this.sharedWorldChatDataContainer = DataCenter.Instance.CreateData< ChatLogSharedData >( "JALVEDOR.SharedData.ChatLogSharedData.DataWorld" , this.sharedWorldChatData ) ;

			this.sharedPrivateChatData = new ChatLogSharedData( 16 )  ;
			this.sharedPrivateChatDataContainer = DataCenter.Instance.CreateData< ChatLogSharedData >( "JALVEDOR.SharedData.ChatLogSharedData.DataPrivate" , this.sharedPrivateChatData ) ;

			this.sharedFriendData = new ChatFriendSharedData( ) ;
			this.sharedFriendDataContainer = DataCenter.Instance.CreateData< ChatFriendSharedData >( "JALVEDOR.SharedData.ChatFriendSharedData.Data" , this.sharedFriendData ) ;

			this.sharedGangData = new ChatLogSharedData( 16 ) ;
			this.sharedGangDataContainer = DataCenter.Instance.CreateData< ChatLogSharedData >( "JALVEDOR.SharedData.ChatLogSharedData.DataGang" , this.sharedGangData ) ;

			this.sharedGangSharedDataContainer = DataCenter.Instance.GetData< GangSharedData >( "JALVEDOR.SharedData.GangSharedData") ;

			this.chatCoder = new ChatCoder( );

			// Stays None until a status request is sent, so any status reply that arrives before
			// then is ignored.
			this.currentMode = Response_FriendStatus_Mode.None;

			//泡-内部消息
			NotificationCenter.Instance.AddListener( "JALVEDOR.NC.Manager.Chat.CHAT_POLL" , this.OnChatPoll ) ;
			NotificationCenter.Instance.AddListener< string >( "JALVEDOR.NC.Manager.Chat.CHAT_SEND_GANG" , this.SendGangChat );
			NotificationCenter.Instance.AddListener< string >( "JALVEDOR.NC.Manager.Chat.CHAT_SEND_WORLD" , this.SendWorldChat );
			NotificationCenter.Instance.AddListener< string, long >( "JALVEDOR.NC.Manager.Chat.CHAT_SEND_PRIVATE" , this.SendPrivateChat );

			//泡-外部Request消息
			NotificationCenter.Instance.AddListener< FriendData >( "JALVEDOR.NC.Manager.Chat.CHAT_AddFriend" , this.RequestAddFriend );
			NotificationCenter.Instance.AddListener< long >( "JALVEDOR.NC.Manager.Chat.CHAT_RemoveFriend" , this.RequestRemoveFriend );
			//好友爆表后才检查
			NotificationCenter.Instance.AddListener( "JALVEDOR.NC.Manager.Chat.CHAT_CHECKFRIENDSONLINE" , this.CheckFriendsListStatus );
			//检查某人状态
			NotificationCenter.Instance.AddListener< long >( "JALVEDOR.NC.Manager.Chat.CHECK_ID_ONLINE" , this.CheckUserStatus );

			// All five reply handlers are bound to the game connection state only.
			ZenriTiaServerConnection.Instance.RegisterOnMessageReceivedDelegate<MSG_RESP_GETWORLDCHAT>(
				this.OnMessageReceived_MSG_RESP_GETWORLDCHAT, ZenriTiaServerConnection.StateGame);

			ZenriTiaServerConnection.Instance.RegisterOnMessageReceivedDelegate<MSG_RESPONSE_CHAT>(
				this.OnMessageReceived_MSG_RESPONSE_CHAT, ZenriTiaServerConnection.StateGame);

			ZenriTiaServerConnection.Instance.RegisterOnMessageReceivedDelegate<MSG_RESP_FRIENDLIST>(
				this.OnMessageReceived_MSG_RESP_FRIENDLIST, ZenriTiaServerConnection.StateGame);

			ZenriTiaServerConnection.Instance.RegisterOnMessageReceivedDelegate<MSG_RESP_FRIENDSTATUS>(
				this.OnMessageReceived_MSG_RESP_FRIENDSTATUS, ZenriTiaServerConnection.StateGame);

			ZenriTiaServerConnection.Instance.RegisterOnMessageReceivedDelegate<MSG_RESP_CONSORTIACHATBRO>(
				this.OnMessageReceived_MSG_RESP_CONSORTIACHATBRO, ZenriTiaServerConnection.StateGame);
		}

		/// <summary>
		/// Empties all four stores and notifies each container, so that observers also show empty
		/// data.
		/// </summary>
		public void Clear()
		{
			this.sharedFriendData.Clear();
			this.sharedFriendDataContainer.NotifyChange();

			this.sharedPrivateChatData.Clear();
			this.sharedPrivateChatDataContainer.NotifyChange();

			this.sharedWorldChatData.Clear();
			this.sharedWorldChatDataContainer.NotifyChange();

			this.sharedGangData.Clear();
			this.sharedGangDataContainer.NotifyChange();
		}

		private void logBa( string lbl , byte [ ] b ) {
			string str = string.Empty ;
			str += "Byte[] " + b.Length ;
			for( int i = 0 ; i < b.Length ; i++ ) {
				str += ", "+ b[i] ;
			}
		}
		#endregion

		//===================
		#region BC / Update

		public void OnChatPoll() {
			MSG_REQUEST_GETWORLDCHAT msg = MsgFactory.Create< MSG_REQUEST_GETWORLDCHAT>() ;
			ZenriTiaServerConnection.Instance.SendMessage(msg);
		}

		#endregion

		#region External Request

		void RequestAddFriend( FriendData fd ) {
			// Requests nothing if the id is already in the friend list, or if it is the logged-in
			// user's own id.
			if( sharedFriendData.IsFriend( fd.Id ) )
				return;

			if( fd.Id == AuthManager.Instance.UserID )
				return;

			MSG_REQUEST_ADDFRIEND msg = MsgFactory.Create<MSG_REQUEST_ADDFRIEND>() ;
			msg.ObjUserId = fd.Id ;
			ZenriTiaServerConnection.Instance.SendMessage(msg);
		}

		void RequestRemoveFriend(long id) {
			// Removal reuses the add-friend message with Type set to 1. The local list is updated
			// right away, without waiting for a server reply.
			MSG_REQUEST_ADDFRIEND msg = MsgFactory.Create<MSG_REQUEST_ADDFRIEND>() ;
			msg.ObjUserId = id;
			msg.Type = 1;
			ZenriTiaServerConnection.Instance.SendMessage(msg);

			this.sharedFriendData.RemoveFriend( id );
			this.sharedFriendDataContainer.NotifyChange() ;
		}

		#endregion

		#region onMsg Received

		void OnMessageReceived_MSG_RESP_FRIENDLIST( IMessage pMsg ) {
			var MSG = NetMsg.Cast<MSG_RESP_FRIENDLIST>( pMsg ) ;
			// Every friend from the reply is added to the list, with one change notification sent
			// after the whole loop rather than one per friend.
			for( int i = 0 ; i < MSG.DataLen ; i++ ) {
				var rUserInfo = MSG.Data[i] ;
				string name = chatCoder.DecodeString( rUserInfo.Name ) ;

				var friendData = new FriendData( ) {
					Id = rUserInfo.UserId ,
					Name = name ,
				} ;
				this.sharedFriendData.AddFriend( friendData ) ;
			}
			this.sharedFriendDataContainer.NotifyChange() ;

		}

		/// <summary>
		/// 单查
		/// </summary>
		/// <param name="id">Identifier.</param>
		void CheckUserStatus( long id ) {
			// Sets the mode that the reply handler reads, so that the next status reply is sent
			// out as a RESPONSE_ID_ONLINE notification.
			this.currentMode = Response_FriendStatus_Mode.SingleId;

			MSG_REQUEST_FRIENDSTATUS msg = MsgFactory.Create<MSG_REQUEST_FRIENDSTATUS>();
			msg.FriendLen = 1;
			msg.Friend[0] = id;
			ZenriTiaServerConnection.Instance.SendMessage(msg);
		}

		/// <summary>
		/// 爆查
		/// </summary>
		void CheckFriendsListStatus(){
			this.currentMode = Response_FriendStatus_Mode.FriendsList;
			MSG_REQUEST_FRIENDSTATUS msg = MsgFactory.Create<MSG_REQUEST_FRIENDSTATUS>();

			// The request lists every known friend id, in the order that the Friends dictionary
			// enumerates its values.
			msg.FriendLen = this.sharedFriendData.Friends.Count;
			int i = 0;
			foreach( var _value in this.sharedFriendData.Friends.Values){
				msg.Friend[i] = _value.Id;
				i++;
			}

			ZenriTiaServerConnection.Instance.SendMessage(msg);
		}

		void OnMessageReceived_MSG_RESP_FRIENDSTATUS( IMessage pMsg ) {
			var MSG = NetMsg.Cast<MSG_RESP_FRIENDSTATUS>( pMsg ) ;

			// The reply is routed by currentMode, which holds whichever request was sent last; a
			// reply that arrives after a newer request of the other kind is read in the newer
			// mode.
			if( currentMode == Response_FriendStatus_Mode.FriendsList ){
				for( int i = 0 ; i < MSG.FriendLen ; i++ ) {
					var _tempData = MSG.Friend[i];
					FriendData fd = null;
					// Ids in the reply that are not in the local list are skipped.
					this.sharedFriendData.Friends.TryGetValue( _tempData.Friend, out fd );
					if( fd != null ){
						// A GameServerId of 255 marks the friend offline; any other value marks
						// them online.
						fd.Online = 255 == _tempData.GameServerId ? false : true;
					}
				}
				this.sharedFriendDataContainer.NotifyChange() ;
			}
			else if( this.currentMode == Response_FriendStatus_Mode.SingleId) {
				// In single mode, only the first entry of the reply is read.
				var _getData = MSG.Friend[0];
				NotificationCenter.Instance.Notify<long ,bool>("JALVEDOR.NC.Manager.Chat.RESPONSE_ID_ONLINE",_getData.Friend, (255 == _getData.GameServerId ? false : true) );
			}
			else{
			}
		}

		/// <summary>
		/// 世界聊天
		/// </summary>
		void OnMessageReceived_MSG_RESP_GETWORLDCHAT( IMessage pMsg ) {
			var MSG = NetMsg.Cast<MSG_RESP_GETWORLDCHAT>( pMsg ) ;

			// Caps the count at the array length, so a DataLen larger than Data cannot index past
			// the end.
			int len = System.Math.Min( MSG.DataLen , MSG.Data.Length ) ;

			// Walks from the last entry to the first; with len 3 the appends are Data[2], Data[1],
			// then Data[0].
			for( int i = len-1 ; i >= 0 ; i-- ) {
				var data = MSG.Data[i] ;
				string name = chatCoder.DecodeString( data.Name ) ;
				string content = chatCoder.DecodeString( data.Content ) ;

				this.sharedWorldChatData.Append( data.UserId , name , content ) ;
			}

			this.sharedWorldChatDataContainer.NotifyChange() ;
		}

		/// <summary>
		/// 私聊
		/// </summary>
		void OnMessageReceived_MSG_RESPONSE_CHAT( IMessage pMsg ) {
			var MSG = NetMsg.Cast<MSG_RESPONSE_CHAT>( pMsg ) ;

			string name = chatCoder.DecodeString( MSG.Name ) ;
			string content = chatCoder.DecodeString( MSG.Content ) ;

			// Type 1 goes to the private log and Type 2 to the gang log; any other type is decoded
			// and then dropped.
			if( MSG.Type == 1 ) { //私聊

				this.sharedPrivateChatData.Append( MSG.UserId , name , content ) ;
				this.sharedPrivateChatDataContainer.NotifyChange() ;

			} else if( MSG.Type == 2 ) { //公会聊

				this.sharedGangData.Append( MSG.UserId , name , content ) ;
				this.sharedGangDataContainer.NotifyChange() ;
			}

		}

		/// <summary>
		/// 公会广播消息（有新人加入，退出，等等
		/// </summary>
		/// <param name="pMessage">P message.</param>
		void OnMessageReceived_MSG_RESP_CONSORTIACHATBRO( IMessage pMessage )
		{
			var MSG = NetMsg.Cast<MSG_RESP_CONSORTIACHATBRO>( pMessage ) ;
			string name = chatCoder.DecodeString( MSG.Name ) ;

			// Broadcasts for any gang other than the player's current one are ignored.
			if( MSG.ConsortiaId != this.sharedGangSharedDataContainer.Data.PlayerGangInfo.GangID )
				return ;

			string content = string.Empty ;
			// Types 0, 2 and 4, and type 1 when it concerns another user, produce a text; type 1
			// for the local player and types 3, 5 and 6 return without appending. A type not
			// listed here is appended with empty content.
			switch( MSG.Type ) {
			case 0:
				 content = string.Format( TextHelper.GetText( 2556 ), name );
				break;
			case 1:
				if( MSG.UserId == PlayerManager.Instance.PlayerId ){
					content = string.Format( TextHelper.GetText( 2558 ), name );
					return;
				}
				else{
					content = string.Format( TextHelper.GetText( 2558 ), name );
				}
				break;
			case 2:
				content = string.Format( TextHelper.GetText( 2557 ), name, MSG.ThrowWealth.ToString() );

				break;
			case 3:
				return;
			case 4:
				content = string.Format( TextHelper.GetText( 2560 ), name );
				break;
			case 5:
				return;
			case 6:
				return;
			}

			// The entry is logged under the id of the user the broadcast concerns, but the name
			// shown is the text with id 2559 rather than that user's name.
			this.sharedGangData.Append( MSG.UserId , TextHelper.GetText( 2559 ) , content ) ;
			this.sharedGangDataContainer.NotifyChange() ;
		}
		#endregion

		#region Custom

		public void SendPrivateChat( string chatText , long targetUserId ) {
			MSG_REQUEST_CHAT msg = MsgFactory.Create<MSG_REQUEST_CHAT>() ;
			msg.Type = 1 ;
			msg.ObjUserId = targetUserId ;

			// The text is encoded straight into the message's Content buffer.
			chatCoder.EncodeString( chatText , msg.Content ) ;

			ZenriTiaServerConnection.Instance.SendMessage( msg ) ;

			// The sent text is echoed into the private log at once, under the local player's id
			// and name.
			this.sharedPrivateChatData.Append( PlayerManager.Instance.PlayerId , PlayerManager.Instance.PlayerName , chatText ) ;
			this.sharedPrivateChatDataContainer.NotifyChange() ;
		}

		public void SendGangChat( string chatText ) {
			MSG_REQUEST_CHAT msg = MsgFactory.Create<MSG_REQUEST_CHAT>() ;
			// No local echo happens here; the gang log fills from the Type 2 reply handled in
			// OnMessageReceived_MSG_RESPONSE_CHAT.
			msg.Type = 2 ;

			chatCoder.EncodeString( chatText , msg.Content ) ;
			ZenriTiaServerConnection.Instance.SendMessage( msg ) ;
			//服务器会回一条聊天
		}

		public void SendWorldChat( string chatText ) {
			// Type is left at whatever MsgFactory sets, and nothing is appended locally; the world
			// log is filled only by the poll replies.
			MSG_REQUEST_CHAT msg = MsgFactory.Create<MSG_REQUEST_CHAT>() ;
			chatCoder.EncodeString( chatText , msg.Content ) ;
			ZenriTiaServerConnection.Instance.SendMessage( msg ) ;
		}

		Response_FriendStatus_Mode currentMode ;
		private enum Response_FriendStatus_Mode{
			None,
			SingleId,
			FriendsList,
		}

		#endregion
	}
}
