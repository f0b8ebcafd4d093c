// Stand-in for the game's servers: the accounts, login tickets and game sessions shared by the stand-in
// platform sign-in (HTTP), login server and game server.
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;

namespace StandInServer
{
	/// <summary>
	/// Platform accounts (guest id → iggid + access key), the authentication code the login server handed to
	/// each user, and the game-server session (key from 505, last processed request seqId). Thread-safe.
	/// </summary>
	public sealed class AccountRegistry
	{
		/// <summary>Login server answer codes (533).</summary>
		public const int LoginOk = 0;
		public const int LoginBadAccount = 1;
		public const int LoginBadKey = 2;
		public const int LoginNeedsUpdate = 110;

		public const int AuthCodeLength = 25;
		public const int GameKeyLength = 11;
		private const string KeyChars = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789";

		public sealed class Account
		{
			public string Guest;
			public int JalvedorId;
			public string AccessKey;
		}

		public sealed class GameSession
		{
			public long UserId;
			public string Key;
			/// <summary>seqId of the last request the game server finished; the 537 answer.</summary>
			public int LastSeqId;
		}

		private readonly object sync = new object();
		private readonly Dictionary<string, Account> accountsByGuest = new Dictionary<string, Account>();
		private readonly Dictionary<int, Account> accountsById = new Dictionary<int, Account>();
		private readonly Dictionary<string, Account> accountsByKey = new Dictionary<string, Account>();
		private readonly Dictionary<long, byte[]> authCodes = new Dictionary<long, byte[]>();
		private readonly Dictionary<long, GameSession> sessions = new Dictionary<long, GameSession>();
		private int nextJalvedorId = 100001;

		/// <summary>Anonymous platform sign-in: the same guest id always gets the same account.</summary>
		public Account SignInGuest(string pGuest)
		{
			lock (sync)
			{
				Account account;
				if (!accountsByGuest.TryGetValue(pGuest, out account))
				{
					account = new Account();
					account.Guest = pGuest;
					account.JalvedorId = nextJalvedorId++;
					accountsByGuest[pGuest] = account;
					accountsById[account.JalvedorId] = account;
				}
				// Every sign-in hands out a fresh key; the old one stops working.
				if (account.AccessKey != null)
				{
					accountsByKey.Remove(account.AccessKey);
				}
				account.AccessKey = RandomText(32);
				accountsByKey[account.AccessKey] = account;
				return account;
			}
		}

		/// <summary>The account an access key belongs to, or null when the key is unknown or replaced.</summary>
		public Account FindByAccessKey(string pAccessKey)
		{
			lock (sync)
			{
				Account account;
				accountsByKey.TryGetValue(pAccessKey ?? string.Empty, out account);
				return account;
			}
		}

		/// <summary>
		/// Checks a login (502). An account made by the platform sign-in must bring its own access key; an id
		/// the platform never issued is a local account (the client runs with the platform off) and any
		/// non-empty key is taken.
		/// </summary>
		public int CheckLogin(long pUserId, string pAccessKey, uint pVersion, uint pMinimumVersion)
		{
			if (pVersion < pMinimumVersion)
			{
				return LoginNeedsUpdate;
			}
			if (pUserId <= 0 || pUserId > int.MaxValue)
			{
				return LoginBadAccount;
			}
			if (string.IsNullOrEmpty(pAccessKey))
			{
				return LoginBadKey;
			}
			lock (sync)
			{
				Account account;
				if (accountsById.TryGetValue((int)pUserId, out account) && account.AccessKey != pAccessKey)
				{
					return LoginBadKey;
				}
			}
			return LoginOk;
		}

		/// <summary>New random authentication code for the user; it replaces any earlier one.</summary>
		public byte[] IssueAuthCode(long pUserId)
		{
			byte[] code = RandomNumberGenerator.GetBytes(AuthCodeLength);
			lock (sync)
			{
				authCodes[pUserId] = code;
			}
			return (byte[])code.Clone();
		}

		/// <summary>True when the code is the one the login server last handed to this user.</summary>
		public bool CheckAuthCode(long pUserId, byte[] pCode)
		{
			lock (sync)
			{
				byte[] issued;
				if (pCode == null || !authCodes.TryGetValue(pUserId, out issued) || pCode.Length < issued.Length)
				{
					return false;
				}
				for (int i = 0; i < issued.Length; i++)
				{
					if (issued[i] != pCode[i])
					{
						return false;
					}
				}
				return true;
			}
		}

		/// <summary>Opens a new game session for the user with a random 11-character key (505).</summary>
		public GameSession OpenSession(long pUserId)
		{
			GameSession session = new GameSession();
			session.UserId = pUserId;
			session.Key = RandomText(GameKeyLength);
			session.LastSeqId = 0;
			lock (sync)
			{
				sessions[pUserId] = session;
			}
			return session;
		}

		/// <summary>The session a weak reconnect (536) names, or null when the user or key does not match.</summary>
		public GameSession ResumeSession(long pUserId, string pKey)
		{
			lock (sync)
			{
				GameSession session;
				if (sessions.TryGetValue(pUserId, out session) && session.Key == pKey)
				{
					return session;
				}
				return null;
			}
		}

		private static string RandomText(int pLength)
		{
			StringBuilder text = new StringBuilder(pLength);
			for (int i = 0; i < pLength; i++)
			{
				text.Append(KeyChars[RandomNumberGenerator.GetInt32(KeyChars.Length)]);
			}
			return text.ToString();
		}
	}
}
