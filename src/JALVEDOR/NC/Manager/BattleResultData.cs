/*
 * Turns a server battle-result payload into loss tables for each side, and gives a soldier level
 * for either side. ParseContents creates the loss dictionaries and the magic list fresh on each
 * call, so they are only filled after it runs. The level getters use FinishFlag to decide which
 * side is the local player.
 */
using System;
using System.Collections.Generic;

using JALVEDOR.ZenriTia.SharedData;
using JALVEDOR.DC;

namespace JALVEDOR.NC.Manager
{
	/// <summary>
	/// Holds Data As Returned By The Server For A Particular Battle Event.
	/// </summary>
	public class BattleResultData
	{
		#region ENUMERATIONS
		public enum Finishing
		{
			Normal = 0,
			Forced = 1,
			Defender = 2
		}
		#endregion
		
		#region PROPERTIES
		public Int32 StarsEarned {get;set;}
		public Finishing FinishFlag {get;set;}
		public Int32 DeadHeroCount{get;set;}
		public Int32 EarnedHeroExperience {get;set;}
		public Int32 EarnedShards {get;set;}
		public Int32 EarnedMoney {get;set;}
		public Int32 EarnedCrystal {get;set;}
		public Int32 EarnedHonorPoints {get;set;}
		public Dictionary<Int32, Int32> AttackerSoldierLost {get;set;}
		public Dictionary<Int32, Int32> AttackerHeroLost {get;set;}
		public Dictionary<Int32, Int32> DefenderSoldierLost {get;set;}
		public Dictionary<Int32, Int32> DefenderHeroLost {get;set;}
		public List<Int32> AttackerMagicLost {get;set;}
		#endregion
		
		#region PUBLIC_METHODS
		/// <summary>
		/// When FinishFlag is Defender the local player defended, so defender soldiers take the
		/// player's training level; otherwise they take the opponent level.
		/// </summary>
		public Int32 GetDefenderSoldierLevel (Int32 pSoldierId)
		{
			if (this.FinishFlag == BattleResultData.Finishing.Defender )
			{
				return this.GetPlayerSoldierLevel (pSoldierId);
			}
			else
			{
				return this.GetOpponentSoldierLevel (pSoldierId);
			}
		}

		public Int32 GetAttackerSoldierLevel (Int32 pSoldierId)
		{
			if (FinishFlag == BattleResultData.Finishing.Defender )
			{
				return this.GetOpponentSoldierLevel (pSoldierId);
			}
			else
			{
				return this.GetPlayerSoldierLevel (pSoldierId);
			}
		}
		#endregion
		
		#region PRIVATE_METHODS
		Int32 GetPlayerSoldierLevel( Int32 pSoldierID )
		{
			TrainingCenterSharedData aData = DataCenter.Instance.GetData<TrainingCenterSharedData>("JALVEDOR.SharedData.TrainingCenterSharedData.Data").Data;
			// Adds one to the training-center value, so a stored value of 0 is reported as level
			// 1.
			return aData.GetLevelForSoldier(pSoldierID) + 1;
		}
		
		Int32 GetOpponentSoldierLevel( Int32 pSoldierID )
		{
			// Every opponent soldier gets level 1, whatever its id.
			return 1;
		}
		#endregion
		
		#region PUBLIC_METHODS
		    
		/// <summary>
		/// Bytes are read as characters up to the first NUL, then split on ';' into sections and
		/// each section on '#' into entries of the form id or id,count; for example "5,3#201;7;12"
		/// records defender soldier 5 lost 3, defender hero 201 lost 1, attacker soldier 7 lost 1
		/// and magic 12.
		/// </summary>
		public void ParseContents ( SByte[] pContents )
		{
			string aContentStr = string.Empty;
		
			this.DefenderSoldierLost = new Dictionary<int, int>();
			this.AttackerSoldierLost = new Dictionary<int, int>();
			this.DefenderHeroLost =new Dictionary<int, int>();
			this.AttackerHeroLost = new Dictionary<int, int>();
			this.AttackerMagicLost = new List<int>();
		
			foreach( SByte aText in pContents )
			{
				if( ( char ) aText == '\0' ) break;
				
				aContentStr += (char)aText;
			}
			
			string[] aFullContents = aContentStr.Split(";".ToCharArray());
			
			int aId = 0;
			int aNum = 0;
			
			for( int i = 0; i < aFullContents.Length; i++ )
			{
				// An empty section is skipped but still uses up its index, so ";7" puts 7 in the
				// attacker tables.
				if( aFullContents[i] == string.Empty) continue;
				
				string[] aSegments = aFullContents[i].Split("#".ToCharArray());
				
				foreach (string pSegment in aSegments)
				{
					if (pSegment == string.Empty) continue;
					string[] aParams = pSegment.Split (",".ToCharArray ());
					
					Boolean aSuccess = int.TryParse (aParams[0], out aId);
					
					// Count defaults to 1 when the entry has no comma part.
					aNum = 1;
					if (aParams.Length > 1)
					{
						aSuccess = aSuccess && int.TryParse(aParams[1], out aNum);
					}
					
					switch (i)
					{
					case 0:
						// Ids below 200 are soldiers, and 200 or above are heroes; a repeated id
						// overwrites its earlier count.
						if (aId < 200)
						{
							this.DefenderSoldierLost[aId] = aNum;
						}
						else
						{
							this.DefenderHeroLost[aId] = aNum;
						}
						break;
						
					case 1:
						if (aId < 200)
						{
							this.AttackerSoldierLost[aId] = aNum;
						}
						else
						{
							this.AttackerHeroLost[aId] = aNum;
						}
						break;
						
					case 2:
						// Only the id is kept for magic, so any count is ignored.
						this.AttackerMagicLost.Add (aId);
						break;

					case 3:
						break;
						
					case 4:
						break;
						
					default:
						break;
					}

				}
			}
		}
		#endregion
	}
}
