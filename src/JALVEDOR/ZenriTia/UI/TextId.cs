namespace JALVEDOR.ZenriTia.UI
{
	/// <summary>
	/// Text table ids of the stat labels.
	/// </summary>
	public enum TextId
	{
		LabelLevel = 1710,
		LabelHP = 1711,
		LabelRange = 1712,
		LabelDefense = 1713,
		LabelDefenseAdd = 1714,
		LabelDamage = 1715,
		LabelCapacity = 1716,
		LabelGuildCapacity = 1717,
		LabelStorage = 1718,
		LabelProduction = 1719,
		LabelRevivalHPGain = 1720,
		LabelReviveHPGainWithValue = 1721,
		LableHeroesAttack = 1722,
		TEXT_NEWB_GEM_COST_TITLE = 1723,
	}
}
