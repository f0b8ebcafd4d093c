// Stand-in for the Unity engine: yield instructions (WaitForSeconds, WaitForEndOfFrame, Coroutine, AsyncOperation) and the coroutine scheduler.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float m_Seconds;
		public WaitForSeconds(float seconds) { m_Seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction { }

	/// <summary>
	/// In this stub, Ready does not handle a yielded WaitForFixedUpdate, so it acts like a null
	/// yield and resumes in the next frame's pass after Update. Unity resumes it after the next
	/// FixedUpdate step.
	/// </summary>
	public sealed class WaitForFixedUpdate : YieldInstruction { }

	/// <summary>An operation that finishes later (level loads, asset requests); a coroutine yielding it waits until isDone.</summary>
	public class AsyncOperation : YieldInstruction
	{
		volatile bool m_IsDone;
		float m_Progress;

		public bool isDone { get { return m_IsDone; } }
		public float progress { get { return m_IsDone ? 1f : m_Progress; } }
		public int priority { get; set; }
		/// <summary>
		/// allowSceneActivation is only stored in this stub, and a load completes whether or not it
		/// is false; Unity holds an async scene load at 0.9 progress until it is set to true.
		/// priority is also only stored, while Unity uses it to order queued async operations.
		/// </summary>
		public bool allowSceneActivation { get; set; } = true;

		internal void SetProgress(float pProgress) { m_Progress = pProgress; }
		internal void Complete() { m_Progress = 1f; m_IsDone = true; }
	}

	/// <summary>A running coroutine: a stack of enumerators (nested IEnumerators run inside it) and what it waits for.</summary>
	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour m_Owner;
		internal IEnumerator m_Routine;
		internal string m_MethodName;
		internal readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
		internal bool m_Done;
		internal object m_Wait;
		internal int m_ResumeFrame;
		internal float m_ResumeTime;
		internal List<Coroutine> m_Waiters;

		internal Coroutine() { }
	}

	internal static class Coroutines
	{
		internal static readonly List<Coroutine> s_Running = new List<Coroutine>();

		internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			if (owner.m_Destroyed || !owner.gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				return null;
			}
			Coroutine co = new Coroutine { m_Owner = owner, m_Routine = routine, m_MethodName = methodName };
			co.m_Stack.Push(routine);
			s_Running.Add(co);
			Step(co);
			return co;
		}

		/// <summary>Advances the coroutine until it yields something to wait for, or ends.</summary>
		internal static void Step(Coroutine co)
		{
			while (!co.m_Done)
			{
				if (co.m_Stack.Count == 0) { Finish(co); return; }
				IEnumerator top = co.m_Stack.Peek();
				bool moved;
				try { moved = top.MoveNext(); }
				catch (Exception e)
				{
					Debug.LogException(e);
					Finish(co);
					return;
				}
				if (co.m_Done) return;
				if (!moved) { co.m_Stack.Pop(); continue; }
				object y = top.Current;
				IEnumerator nested = y as IEnumerator;
				if (nested != null) { co.m_Stack.Push(nested); continue; }
				Coroutine other = y as Coroutine;
				if (other != null)
				{
					if (other.m_Done) continue;
					if (other.m_Waiters == null) other.m_Waiters = new List<Coroutine>();
					other.m_Waiters.Add(co);
				}
				co.m_Wait = y;
				co.m_ResumeFrame = Time.frameCount + 1;
				WaitForSeconds wfs = y as WaitForSeconds;
				if (wfs != null) co.m_ResumeTime = Time.time + wfs.m_Seconds;
				return;
			}
		}

		static void Finish(Coroutine co)
		{
			if (co.m_Done) return;
			co.m_Done = true;
			co.m_Stack.Clear();
			s_Running.Remove(co);
			List<Coroutine> waiters = co.m_Waiters;
			co.m_Waiters = null;
			if (waiters == null) return;
			foreach (Coroutine w in waiters)
			{
				if (w.m_Done || w.m_Wait != co) continue;
				w.m_Wait = null;
				Step(w);
			}
		}

		/// <summary>True when the coroutine may continue in the per-frame pass.</summary>
		static bool Ready(Coroutine co)
		{
			object w = co.m_Wait;
			if (w is WaitForEndOfFrame || w is Coroutine) return false;
			if (Time.frameCount < co.m_ResumeFrame) return false;
			if (w is WaitForSeconds) return Time.time >= co.m_ResumeTime;
			WWW www = w as WWW;
			if (www != null) return www.isDone;
			AsyncOperation op = w as AsyncOperation;
			if (op != null) return op.isDone;
			return true;
		}

		/// <summary>The per-frame pass after Update: resumes coroutines whose wait is over.</summary>
		internal static void RunFrame()
		{
			foreach (Coroutine co in s_Running.ToArray())
			{
				if (co.m_Done || !Ready(co)) continue;
				if (!Object.IsAlive(co.m_Owner)) { Finish(co); continue; }
				co.m_Wait = null;
				Step(co);
			}
		}

		/// <summary>Resumes the coroutines that yielded WaitForEndOfFrame before this pass.</summary>
		internal static void RunEndOfFrame()
		{
			foreach (Coroutine co in s_Running.ToArray())
			{
				if (co.m_Done || !(co.m_Wait is WaitForEndOfFrame)) continue;
				if (!Object.IsAlive(co.m_Owner)) { Finish(co); continue; }
				co.m_Wait = null;
				Step(co);
			}
		}

		internal static void Stop(MonoBehaviour owner, IEnumerator routine)
		{
			foreach (Coroutine co in s_Running.ToArray())
				if (co.m_Owner == owner && co.m_Routine == routine) Finish(co);
		}

		internal static void Stop(MonoBehaviour owner, Coroutine routine)
		{
			if (routine != null && routine.m_Owner == owner) Finish(routine);
		}

		internal static void Stop(MonoBehaviour owner, string methodName)
		{
			foreach (Coroutine co in s_Running.ToArray())
				if (co.m_Owner == owner && co.m_MethodName == methodName) Finish(co);
		}

		internal static void StopAll(MonoBehaviour owner)
		{
			foreach (Coroutine co in s_Running.ToArray())
				if ((object)co.m_Owner == owner) Finish(co);
		}

		internal static void Clear()
		{
			foreach (Coroutine co in s_Running) co.m_Done = true;
			s_Running.Clear();
		}
	}

	internal static class Invokes
	{
		sealed class Entry
		{
			public MonoBehaviour Owner;
			public string Method;
			public float Due;
			public float Repeat;
			public bool Cancelled;
		}

		static readonly List<Entry> s_Entries = new List<Entry>();

		internal static void Add(MonoBehaviour owner, string method, float time, float repeat)
		{
			s_Entries.Add(new Entry { Owner = owner, Method = method, Due = Time.time + time, Repeat = repeat });
		}

		internal static void Cancel(MonoBehaviour owner, string method)
		{
			foreach (Entry e in s_Entries)
				if ((object)e.Owner == owner && (method == null || e.Method == method)) e.Cancelled = true;
			s_Entries.RemoveAll(e => e.Cancelled);
		}

		internal static bool IsInvoking(MonoBehaviour owner, string method)
		{
			foreach (Entry e in s_Entries)
				if ((object)e.Owner == owner && !e.Cancelled && (method == null || e.Method == method)) return true;
			return false;
		}

		/// <summary>Calls every due invoke (on live, active owners) and reschedules repeating ones.</summary>
		internal static void RunFrame()
		{
			float now = Time.time;
			foreach (Entry e in s_Entries.ToArray())
			{
				if (e.Cancelled || e.Due > now) continue;
				if (!Object.IsAlive(e.Owner)) { e.Cancelled = true; continue; }
				if (e.Repeat > 0f) e.Due += e.Repeat;
				else e.Cancelled = true;
				if (!e.Owner.gameObject.activeInHierarchy) continue;
				if (!Messaging.Invoke(e.Owner, e.Method, null, false))
					Debug.LogError("Trying to Invoke method: " + e.Owner.GetType().Name + "." + e.Method + " couldn't be called.");
			}
			s_Entries.RemoveAll(e => e.Cancelled);
		}

		internal static void Clear() { s_Entries.Clear(); }
	}
}
