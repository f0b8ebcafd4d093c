// Stand-in for the Unity engine: Animation, AnimationClip, AnimationState, Animator, QueueMode and WrapMode. Clips are
// placeholders with a length; playing keeps the state (which clip, its time on the game clock, the queue) and samples
// nothing.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum QueueMode
	{
		CompleteOthers = 0,
		PlayNow = 5,
	}

	public enum WrapMode
	{
		Default = 0,
		Once = 1,
		Loop = 2,
		PingPong = 4,
		ClampForever = 8,
	}

	/// <summary>A clip: a name and a length in seconds.</summary>
	public class AnimationClip : Object
	{
		public float length { get; set; }
		public WrapMode wrapMode { get; set; }
	}

	/// <summary>One clip's playing state on an Animation. Time runs on Time.time while the state is enabled.</summary>
	public class AnimationState
	{
		private float timeAtMark;
		private float markedAt;
		private bool isEnabled;

		internal AnimationState(AnimationClip pClip, string pName)
		{
			clip = pClip;
			name = pName;
			wrapMode = pClip.wrapMode;
		}

		public AnimationClip clip { get; private set; }
		public string name { get; private set; }
		public float weight { get; set; }
		public float speed { get; set; } = 1f;
		public WrapMode wrapMode { get; set; }
		public float length { get { return clip.length; } }

		public bool enabled
		{
			get { return isEnabled; }
			set {
				timeAtMark = time;
				markedAt = Time.time;
				isEnabled = value;
			}
		}

		public float time
		{
			get { return isEnabled ? timeAtMark + (Time.time - markedAt) * speed : timeAtMark; }
			set {
				timeAtMark = value;
				markedAt = Time.time;
			}
		}

		public float normalizedTime
		{
			get { return length > 0f ? time / length : 0f; }
			set { time = value * length; }
		}

		internal bool Loops { get { return wrapMode == WrapMode.Loop || wrapMode == WrapMode.PingPong || wrapMode == WrapMode.ClampForever; } }

		/// <summary>A non-looping state that is enabled and has run its length is finished.</summary>
		internal bool Finished { get { return isEnabled && !Loops && time >= length; } }
	}

	/// <summary>
	/// Legacy animation: clips by name, Play/Stop/PlayQueued. A non-looping clip stops once its length has passed on
	/// the game clock; a clip queued with CompleteOthers then starts.
	/// </summary>
	public class Animation : Behaviour, IEnumerable
	{
		// The clips and their names are what a copy (Instantiate) carries; the states are made from them.
		[SerializeField] private List<AnimationClip> clips = new List<AnimationClip>();
		[SerializeField] private List<string> clipNames = new List<string>();
		private readonly List<AnimationState> stateList = new List<AnimationState>();
		private readonly Queue<AnimationState> queued = new Queue<AnimationState>();

		private List<AnimationState> states
		{
			get {
				if (stateList.Count != clips.Count) {
					stateList.Clear();
					for (int i = 0; i < clips.Count; i++) {
						stateList.Add(new AnimationState(clips[i], clipNames[i]));
					}
				}
				return stateList;
			}
		}

		/// <summary>The default clip, played by Play().</summary>
		public AnimationClip clip { get; set; }
		public bool playAutomatically { get; set; } = true;
		public WrapMode wrapMode { get; set; }

		public AnimationState this[string pName]
		{
			get {
				Advance();
				return Find(pName);
			}
		}

		public bool isPlaying
		{
			get {
				Advance();
				foreach (AnimationState state in states) {
					if (state.enabled) {
						return true;
					}
				}
				return false;
			}
		}

		public void AddClip(AnimationClip pClip, string pName)
		{
			List<AnimationState> current = states;
			int index = clipNames.IndexOf(pName);
			if (index >= 0) {
				clips.RemoveAt(index);
				clipNames.RemoveAt(index);
				current.RemoveAt(index);
			}
			clips.Add(pClip);
			clipNames.Add(pName);
			current.Add(new AnimationState(pClip, pName));
			if (clip == null) {
				clip = pClip;
			}
		}

		public AnimationClip GetClip(string pName)
		{
			AnimationState state = Find(pName);
			return state != null ? state.clip : null;
		}

		public int GetClipCount() { return clips.Count; }

		public bool IsPlaying(string pName)
		{
			Advance();
			AnimationState state = Find(pName);
			return state != null && state.enabled;
		}

		/// <summary>Plays the default clip.</summary>
		public bool Play()
		{
			if (clip == null) {
				return false;
			}
			foreach (AnimationState state in states) {
				if (state.clip == clip) {
					return Play(state.name);
				}
			}
			return false;
		}

		/// <summary>Stops the others and plays the named clip from its start.</summary>
		public bool Play(string pName)
		{
			AnimationState state = Find(pName);
			if (state == null) {
				return false;
			}
			Stop();
			Start(state, 0f);
			return true;
		}

		/// <summary>Plays the clip after the others finish (CompleteOthers) or now (PlayNow).</summary>
		public AnimationState PlayQueued(string pName, QueueMode pQueue)
		{
			AnimationState state = Find(pName);
			if (state == null) {
				return null;
			}
			Advance();
			if (pQueue == QueueMode.PlayNow || !isPlaying) {
				Start(state, 0f);
			} else {
				queued.Enqueue(state);
			}
			return state;
		}

		public void Stop()
		{
			queued.Clear();
			foreach (AnimationState state in states) {
				Halt(state);
			}
		}

		public void Stop(string pName)
		{
			AnimationState state = Find(pName);
			if (state != null) {
				Halt(state);
			}
		}

		/// <summary>Nothing to pose: there is no skeleton.</summary>
		public void Sample() { }

		public IEnumerator GetEnumerator()
		{
			return states.ToArray().GetEnumerator();
		}

		private AnimationState Find(string pName)
		{
			foreach (AnimationState state in states) {
				if (state.name == pName) {
					return state;
				}
			}
			return null;
		}

		private static void Start(AnimationState pState, float pTime)
		{
			pState.time = pTime;
			pState.weight = 1f;
			pState.enabled = true;
		}

		private static void Halt(AnimationState pState)
		{
			pState.enabled = false;
			pState.time = 0f;
			pState.weight = 0f;
		}

		/// <summary>Stops finished clips; when none plays any more, starts the next queued clip from when the last ended.</summary>
		private void Advance()
		{
			float overrun = 0f;
			bool anyPlaying = false;
			foreach (AnimationState state in states) {
				if (state.Finished) {
					overrun = System.Math.Max(overrun, state.time - state.length);
					Halt(state);
				} else if (state.enabled) {
					anyPlaying = true;
				}
			}
			if (!anyPlaying && queued.Count > 0) {
				Start(queued.Dequeue(), overrun);
				Advance();
			}
		}
	}

	/// <summary>Mecanim animator: holds the state played, its normalised time, parameters, speed and playback mode.</summary>
	public class Animator : Behaviour
	{
		private readonly Dictionary<string, float> floats = new Dictionary<string, float>();
		private readonly HashSet<string> triggers = new HashSet<string>();

		public float speed { get; set; } = 1f;
		public float playbackTime { get; set; }
		/// <summary>Not Unity API: the state last played, for tests and the host.</summary>
		public string CurrentStateName { get; private set; }
		public float CurrentNormalizedTime { get; private set; }
		public bool InPlayback { get; private set; }

		public void Play(string pStateName) { Play(pStateName, -1, 0f); }

		public void Play(string pStateName, int pLayer, float pNormalizedTime)
		{
			CurrentStateName = pStateName;
			CurrentNormalizedTime = pNormalizedTime;
		}

		public void SetFloat(string pName, float pValue) { floats[pName] = pValue; }
		/// <summary>Evaluates the pose at the current time; the stand-in holds no pose to evaluate.</summary>
		public void Update(float pDeltaTime) { }
		public void SetTrigger(string pName) { triggers.Add(pName); }
		public void StartPlayback() { InPlayback = true; }
		public void StopPlayback() { InPlayback = false; }
	}
}
