namespace JALVEDOR.ZenriTia.Audio
{
	/// <summary>
	/// Sound categories a SoundFXAttribute can restrict its sound id to; ALL is no restriction,
	/// the same as giving no channel.
	/// </summary>
	public static class AudioCategory
	{
		public const string ALL = null;
	}
}
