namespace JALVEDOR
{
	/// <summary>
	/// Time passed between two updates of an object that is not updated every frame (or misses
	/// frames while disabled), capped so one long gap does not make it jump.
	/// </summary>
	public class DeltaTimeTracker
	{
		private readonly float maxDeltaTime;
		private float lastTime;
		private bool hasLastTime;

		/// <param name="pMaxDeltaTime">Longest step, in seconds, one update may report.</param>
		public DeltaTimeTracker(float pMaxDeltaTime)
		{
			maxDeltaTime = pMaxDeltaTime;
		}

		/// <summary>
		/// Seconds between the last two updates; after a Reset, the frame time of the first one.
		/// </summary>
		public float DeltaTime { get; private set; }

		/// <summary>
		/// Forgets the last update time, so the next update does not count the time in between.
		/// </summary>
		public void Reset()
		{
			hasLastTime = false;
			DeltaTime = 0;
		}

		public void Update(ITime pTime)
		{
			float delta = hasLastTime ? pTime.Time - lastTime : pTime.DeltaTime;
			DeltaTime = UnityEngine.Mathf.Clamp(delta, 0, maxDeltaTime);
			lastTime = pTime.Time;
			hasLastTime = true;
		}
	}
}
