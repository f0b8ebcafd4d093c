namespace JALVEDOR.ZenriTia.Skill
{
	/// <summary>
	/// All attribute types.
	/// </summary>
	public enum AttributeType
	{
		/// <summary>
		/// The members after None are percentage modifiers, so 20 means a 20 percent change.
		/// </summary>
		None = -1,
		AttackingPower,     // by (x) % from modifier			
		AttackInterval,     // by (x) % from modifier			
		MovingSpeed,        // by (x) % from modifier	
		DamageSusceptibility, // by (x) % from modifier
		DoubleShot			// by (x) % from modifier
	}
}
