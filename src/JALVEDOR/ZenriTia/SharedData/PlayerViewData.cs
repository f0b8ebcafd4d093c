namespace JALVEDOR.ZenriTia.SharedData
{
	/// <summary>
	/// Player view data.
	/// </summary>
	public class PlayerViewData
	{
		#region Public constants
		public const string PLAYER_VIEWED_DATA_ID = "JALVEDOR.SharedData.PLAYER_VIEWED_DATA_ID";
		#endregion

		public long ViewedUserId;
		#region Private fields
		public int Gold;
		public int Mana;
		public int Honor;
		public string PlayerName;
		public byte PlayerStatus;

		#endregion

		#region Public properties

		#endregion

		#region Constructors and Initialization

		/// <summary>
		/// Initializes a new instance of the <see cref="JALVEDOR.ZenriTia.SharedData.PlayerViewData"/> class.
		/// </summary>
		/// <param name="pViewedUserID">P view user I.</param>
		/// <param name="pStatus">P status.</param>
		public PlayerViewData(long pViewedUserID, byte pStatus)		
		{
			ViewedUserId = pViewedUserID;
			PlayerStatus = pStatus;
			// Name starts empty and resources start at 0 until UpdatePlayerInfo fills them.
			PlayerName = string.Empty;
			Gold = 0;
			Mana = 0;
			Honor = 0;
		}
		#endregion

		#region Public functions

		/// <summary>
		/// Gets a value indicating whether this instance is attack.
		/// </summary>
		/// <value><c>true</c> if this instance is attack; otherwise, <c>false</c>.</value>
		public bool IsAttack
		{
			get 
			{
				// A status of 0 means an attack. Every other value means it is not an attack.
				return PlayerStatus == 0 ? true : false;
			}

		}

		/// <summary>
		/// Updates the player info.
		/// </summary>
		/// <param name="pPlayerName">P player name.</param>
		/// <param name="pGold">P gold.</param>
		/// <param name="pMana">P mana.</param>
		/// <param name="pHonor">P honor.</param>
		public void UpdatePlayerInfo(string pPlayerName, int pGold, int pMana, int pHonor)
		{
			PlayerName = pPlayerName;
			Gold = pGold;
			Mana = pMana;
			Honor = pHonor;
		}
		#endregion		
	}
}
