namespace JALVEDOR.ZenriTia.Magic
{
	/// <summary>
	/// Enumeration for the ids of magic spells (battle heroes and gang heroes).
	/// </summary>
	public enum MagicID
	{
		// Battle Heroes

		DRIVE_BY = 0,
		/// <summary>
		/// Battle hero magic ids run in sequence from 0.
		/// </summary>
		NURSE_PATCH = 1,
		STEROID_RAGE = 2,
		RIOT_STORM = 3,
		BULLET_PROOF = 4,
		HELI_ASSAULT = 5,
		TANK_ASSAULT = 6,
		ADRENALINE = 7,
		EMT = 8,
		ANGEL_MIST = 9,

		// Gang Heroes

		GANG_RICHES = 100,
		/// <summary>
		/// Gang hero ids start at 100, which keeps them apart from the battle hero ids.
		/// </summary>
		GANG_PROTECTION = 101
	}
}
