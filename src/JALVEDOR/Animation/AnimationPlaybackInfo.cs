namespace JALVEDOR.Animation
{
	/// <summary>
	/// Describes an animation to be played.
	/// </summary>
	public struct AnimationPlaybackInfo
	{
		public string AnimationName;
		public bool Looping;
		/// <summary>
		/// PlayerInteraction is declared after AutomaticAnimations, so it has the higher numeric
		/// value.
		/// </summary>
		public AnimationPriorityLayer PriorityLayer;
	}

	/// <summary>
	/// Priority layers of animations.
	/// </summary>
	public enum AnimationPriorityLayer
	{
		AutomaticAnimations,
		PlayerInteraction
	}
}
