namespace JALVEDOR
{
	/// <summary>
	/// Provides frame and time information.
	/// </summary>
	public interface ITime
	{
		/// <summary>
		/// The current frame number.
		/// </summary>
		int CurrentFrame
		{
			// This increases by one each frame, so it can tell whether two calls came in the same
			// frame.
			get;
		}

		/// <summary>
		/// Time elapsed since the last frame.
		/// </summary>
		float DeltaTime
		{
			// This is in seconds, and it is the length of the previous frame.
			get;
		}

		/// <summary>
		/// The current time.
		/// </summary>
		float Time
		{
			get;
		}
	}
}
