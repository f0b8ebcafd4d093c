// Stand-in for the Unity engine: AudioClip, AudioListener, AudioSource and AudioRolloffMode. No sound is made; a source
// keeps its settings and whether it plays, on the game clock (a non-looping clip ends after its length).
namespace UnityEngine
{
	public enum AudioRolloffMode
	{
		Logarithmic,
		Linear,
		Custom,
	}

	/// <summary>A sound: a name and a length in seconds.</summary>
	public class AudioClip : Object
	{
		public float length { get; set; }
	}

	public class AudioListener : Behaviour
	{
	}

	/// <summary>Plays a clip: Play/PlayDelayed/Pause/Stop change isPlaying; the game clock (Time.time) ends a clip.</summary>
	public class AudioSource : Behaviour
	{
		private bool started;
		private bool paused;
		private float startsAt;
		private float pausedAfter;

		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1f;
		public float pitch { get; set; } = 1f;
		public bool loop { get; set; }
		public bool mute { get; set; }
		public int priority { get; set; } = 128;
		public float dopplerLevel { get; set; } = 1f;
		public float panLevel { get; set; } = 1f;
		public AudioRolloffMode rolloffMode { get; set; }

		/// <summary>Seconds into the clip.</summary>
		public float time
		{
			get {
				if (!started) {
					return 0f;
				}
				float played = paused ? pausedAfter : System.Math.Max(0f, Time.time - startsAt);
				return loop && clip != null && clip.length > 0f ? played % clip.length : played;
			}
		}

		public bool isPlaying
		{
			get {
				if (!started || paused || clip == null) {
					return false;
				}
				if (!loop && Time.time - startsAt >= clip.length) {
					started = false;
					return false;
				}
				return true;
			}
		}

		/// <summary>Plays from the start, or resumes where a Pause left off.</summary>
		public void Play()
		{
			if (started && paused) {
				startsAt = Time.time - pausedAfter;
				paused = false;
				return;
			}
			PlayDelayed(0f);
		}

		public void PlayDelayed(float pDelay)
		{
			started = true;
			paused = false;
			startsAt = Time.time + pDelay;
		}

		public void Pause()
		{
			if (started && !paused) {
				pausedAfter = System.Math.Max(0f, Time.time - startsAt);
				paused = true;
			}
		}

		public void Stop()
		{
			started = false;
			paused = false;
		}
	}
}
