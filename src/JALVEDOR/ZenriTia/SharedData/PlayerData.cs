/*
 * Holds the player's resources and account flags as plain auto-properties, plus two derived
 * behaviours. Setting Might recomputes PvpBattleCost. Reading HonorHeroHireCount first moves a
 * daily reset timestamp forward and zeroes the count once that boundary has passed. The
 * constructor runs Clear, so every value that Clear lists starts at zero or false.
 */
using JALVEDOR.Facebook.Common;
using System;
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;
using CodeStage.AntiCheat.Common;

namespace JALVEDOR.ZenriTia.SharedData
{
	#region === CLASS PlayerData =====================================================
	//
	// -----------------------------------------------------------------------------
	/// <summary>
	/// This class define the playerdata.
	/// </summary> 
	/// 
	// -----------------------------------------------------------------------------
	public class PlayerData
	{
		// Tables of some PlayerPrefs keys. The key is fragment and is combined with a prefix. 
		// -------------------------------------------------------------------------
		#region --- CONST -----------------------------------------------------------
		public const string PLAYER_DATA_ID = "JALVEDOR.SharedData.PlayerData";
		public const string PLAYER_WORKERS_ID = "JALVEDOR.SharedData.PLAYER_WORKERS_ID";
		public const string PLAYER_PROTECTION = "JALVEDOR.SharedData.PLAYER_PROTECTION";
		public const string PLAYER_HONOR_HIRE = "JALVEDOR.SharedData.PPLAYER_HONOR_HIRE";
		#endregion // CONST

		#region --- VARS ------------------------------------------------------------
		/// <summary>
		/// Backing field for Might, so its setter can also refresh PvpBattleCost.
		/// </summary>
		private uint might;
		#endregion // VARS
		
		// METHODS: --------------------------------------------------------
		
		#region --- CONSTRUCTORS ----------------------------------------------------
		//------------------------------------------------------------------
		/// <summary>
		/// Constructor.
		/// </summary>
		/// 
		//------------------------------------------------------------------
		public PlayerData()
		{ 
			Clear ();
		}
		#endregion // CONSTRUCTORS
		
		#region --- PROPS -----------------------------------------------------------
		//------------------------------------------------------------------
		public int Gems { get; set; }
		//------------------------------------------------------------------
		public int Gold { get; set; }
		//------------------------------------------------------------------
		public int MaxGold { get; set; }
		//------------------------------------------------------------------
		public int Honor { get; set; }
		//------------------------------------------------------------------
		public int Mana { get; set; }
		//------------------------------------------------------------------
		public int MaxMana { get; set; }
		//------------------------------------------------------------------
		public uint Might { 
			get {
				return might;
			} set {
				might = value;
				// The cost is Might / 100 + 50, truncated and capped at 500. Might 12345 gives
				// 123.45 + 50 = 173.45, so 173. Might 45000 or more gives 500. Writing
				// PvpBattleCost directly afterwards overrides this until Might is set again.
				PvpBattleCost = Mathf.Min(500, (int)(Might / 100d + 50d));
			}
		}
		//------------------------------------------------------------------
		public int PvpBattleCost { get; set; }
		//------------------------------------------------------------------
		public int Shards { get; set; }
		//------------------------------------------------------------------
		public int GuildWealth { get; set; }
		//------------------------------------------------------------------
		public int WorkersMax { get; set; }
		//------------------------------------------------------------------
		public int WorkersUsed { get; set; } 
		//------------------------------------------------------------------
		public int ProtectTimeStamp { get; set; }
		//------------------------------------------------------------------
		public int ChargeHeroNumber { get; set; }
		//------------------------------------------------------------------
		public uint CashRewardInfo { get; set; }
		//------------------------------------------------------------------
		public bool IsBanned { get; set; }
		//-------------------------------------------------------------------
		public bool HasNewReputationReward { get; set; }
		//------------------------------------------------------------------
		private const int SECONDS_IN_A_DAY = 24 * 60 * 60; 	//60 seconds x 60 minutes x24 hours
		/// <summary>
		/// Hire count and the local timestamp at which it next drops to zero; both start at 0.
		/// </summary>
		private int honorHeroHireCount;
		private int honorHireResetTimeStamp;
		/// <summary>
		/// Reading has a side effect: it may advance the reset time and zero the count. Writing
		/// skips that check.
		/// </summary>
		public int HonorHeroHireCount 
		{
			get
			{
				CheckHeroHireReset();
				return honorHeroHireCount;
			}
			set{ honorHeroHireCount=value; }
		}				//number of times the player has hired using honor since last reset timestamp
		//-------------------------------------------------------------------
		public void UpdateHireWithHonorTimeStamp(long pServerTime)
		{
			// Adds the seconds left in the current server day to the local timestamp, so the reset
			// follows the server's day boundary rather than the device's. A server time whose
			// remainder is 82800 leaves 3600 seconds, so the reset lands one hour after the
			// current local timestamp.
			this.honorHireResetTimeStamp = SECONDS_IN_A_DAY - (int)(pServerTime % SECONDS_IN_A_DAY) + Time.GetCurrentTimeStampSec ();
		}
		//-------------------------------------------------------------------
		private void CheckHeroHireReset()
		{
			// A loop rather than a single step, so that after several missed days one call still
			// lands the timestamp past now. Before UpdateHireWithHonorTimeStamp has run, the
			// timestamp is 0 and the loop climbs from 0 one day at a time.
			while (Time.GetCurrentTimeStampSec () >= this.honorHireResetTimeStamp) {
				this.honorHireResetTimeStamp += SECONDS_IN_A_DAY;
				this.honorHeroHireCount = 0;
			}
		}
		#endregion // PROPS
		
		#region --- PUBLIC METHODS --------------------------------------------------
		public void                                 Clear ()
		{
			Gems = 0;
			Gold = 0;
			MaxGold = 0;
			Honor = 0;
			Mana = 0;
			MaxMana = 0;
			// Setting Might to 0 makes PvpBattleCost 50 through the setter. The later
			// PvpBattleCost = 0 has to stay after this line, or the cost would remain 50.
			Might = 0;
			Shards = 0;
			GuildWealth = 0;
			ProtectTimeStamp = 0;
			ChargeHeroNumber = 0;
			PvpBattleCost = 0;
			// Goes through the setter, so no reset check runs here.
			HonorHeroHireCount = 0;
			CashRewardInfo = 0;
			IsBanned = false;
			HasNewReputationReward = false;
		}
		//------------------------------------------------------------------
		/// <summary>
		/// Returns a <see cref="System.String"/> that represents the current <see cref="JALVEDOR.ZenriTia.SharedData.PlayerData"/>.
		/// </summary>
		/// <returns>A <see cref="System.String"/> that represents the current <see cref="JALVEDOR.ZenriTia.SharedData.PlayerData"/>.</returns>
		/// 
		//------------------------------------------------------------------
		public override string ToString ()
		{
			return string.Format ("[PlayerData: Gems={0}, Gold={1}, Honor={2}, Mana={3}, Might={4}, Shards={5}, GuildWealth={6}]",
								 Gems, Gold, Honor, Mana, Might, Shards, GuildWealth);
		}
		#endregion // PUBLIC METHODS
	}
	#endregion // CLASS PlayerData
}
