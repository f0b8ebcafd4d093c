// Stand-in for the Unity engine: ParticleSystem as an inert placeholder holding its play state on the game clock
// (Play/Stop/Pause/Clear/Emit, isPlaying, IsAlive, particleCount); nothing is simulated or drawn.
namespace UnityEngine
{
	/// <summary>
	/// A particle effect. Playing lasts its duration (forever when looping); particles from Emit live startLifetime
	/// seconds. The withChildren forms also act on the systems in child objects. Its renderer comes with it.
	/// </summary>
	[RequireComponent(typeof(ParticleSystemRenderer))]
	public class ParticleSystem : Component
	{
		private bool playing;
		private bool paused;
		private float playStartedAt;
		private float pausedAfter;
		private int emitted;
		private float emittedAt;

		public float duration { get; set; } = 5f;
		public bool loop { get; set; } = true;
		public float startSize { get; set; } = 1f;
		public float startLifetime { get; set; } = 5f;
		public float startDelay { get; set; }
		public bool playOnAwake { get; set; } = true;

		/// <summary>Seconds since Play (within the current loop when looping).</summary>
		public float time
		{
			get {
				if (!playing) {
					return 0f;
				}
				float elapsed = paused ? pausedAfter : System.Math.Max(0f, Time.time - playStartedAt);
				return loop && duration > 0f ? elapsed % duration : System.Math.Min(elapsed, duration);
			}
		}

		public bool isPlaying
		{
			get {
				if (playing && !paused && !loop && Time.time - playStartedAt >= duration) {
					playing = false;
				}
				return playing && !paused;
			}
		}

		public bool isPaused { get { return playing && paused; } }
		public bool isStopped { get { return !isPlaying && !isPaused; } }

		public int particleCount
		{
			get { return emitted > 0 && Time.time - emittedAt < startLifetime ? emitted : 0; }
		}

		public void Play() { Play(true); }

		public void Play(bool pWithChildren)
		{
			if (playing && paused) {
				playStartedAt = Time.time - pausedAfter;
				paused = false;
			} else if (!isPlaying) {
				playing = true;
				paused = false;
				playStartedAt = Time.time + startDelay;
			}
			ForChildren(pWithChildren, child => child.Play(false));
		}

		public void Stop() { Stop(true); }

		public void Stop(bool pWithChildren)
		{
			playing = false;
			paused = false;
			ForChildren(pWithChildren, child => child.Stop(false));
		}

		public void Pause() { Pause(true); }

		public void Pause(bool pWithChildren)
		{
			if (isPlaying) {
				pausedAfter = System.Math.Max(0f, Time.time - playStartedAt);
				paused = true;
			}
			ForChildren(pWithChildren, child => child.Pause(false));
		}

		public void Clear() { Clear(true); }

		public void Clear(bool pWithChildren)
		{
			emitted = 0;
			ForChildren(pWithChildren, child => child.Clear(false));
		}

		public void Emit(int pCount)
		{
			emitted = particleCount + pCount;
			emittedAt = Time.time;
		}

		public bool IsAlive() { return IsAlive(true); }

		/// <summary>Playing, paused, or still holding particles (here or, with children, in a child system).</summary>
		public bool IsAlive(bool pWithChildren)
		{
			if (isPlaying || isPaused || particleCount > 0) {
				return true;
			}
			if (pWithChildren && gameObject != null) {
				foreach (ParticleSystem child in gameObject.GetComponentsInChildren<ParticleSystem>()) {
					if (child != this && child.IsAlive(false)) {
						return true;
					}
				}
			}
			return false;
		}

		private void ForChildren(bool pWithChildren, System.Action<ParticleSystem> pAction)
		{
			if (!pWithChildren || gameObject == null) {
				return;
			}
			foreach (ParticleSystem child in gameObject.GetComponentsInChildren<ParticleSystem>()) {
				if (child != this) {
					pAction(child);
				}
			}
		}
	}
}
