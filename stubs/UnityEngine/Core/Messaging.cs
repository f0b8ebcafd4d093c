// Stand-in for the Unity engine: finding and calling script methods by name (lifecycle messages, SendMessage, Invoke).
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public enum SendMessageOptions
	{
		RequireReceiver = 0,
		DontRequireReceiver = 1,
	}

	internal static class Messaging
	{
		const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		static readonly Dictionary<(Type, string, int), MethodInfo> s_Cache = new Dictionary<(Type, string, int), MethodInfo>();

		/// <summary>
		/// The named instance method of the type or its bases (private ones too, most derived first) taking
		/// the given number of parameters; paramCount -1 takes a 0- or 1-parameter method.
		/// </summary>
		internal static MethodInfo FindMethod(Type type, string name, int paramCount)
		{
			var key = (type, name, paramCount);
			MethodInfo found;
			lock (s_Cache)
			{
				if (s_Cache.TryGetValue(key, out found)) return found;
			}
			for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
			{
				foreach (MethodInfo m in t.GetMethods(Flags))
				{
					if (m.Name != name || m.IsGenericMethodDefinition) continue;
					int n = m.GetParameters().Length;
					if (paramCount == -1 ? n <= 1 : n == paramCount) { found = m; break; }
				}
				if (found != null) break;
			}
			lock (s_Cache) { s_Cache[key] = found; }
			return found;
		}

		/// <summary>Calls a lifecycle method if the script has it; exceptions are logged. Returns what it returned.</summary>
		internal static object CallLifecycle(MonoBehaviour target, string name, params object[] args)
		{
			MethodInfo m = FindMethod(target.GetType(), name, args.Length);
			if (m == null) return null;
			try { return m.Invoke(target, args.Length == 0 ? null : args); }
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e, target); }
			catch (Exception e) { Debug.LogException(e, target); }
			return null;
		}

		internal static bool HasMethod(MonoBehaviour target, string name) { return FindMethod(target.GetType(), name, 0) != null; }

		/// <summary>Calls a 0- or 1-parameter method by name; false when the script has none.</summary>
		internal static bool Invoke(MonoBehaviour target, string name, object value, bool passValue)
		{
			MethodInfo m = FindMethod(target.GetType(), name, -1);
			if (m == null) return false;
			ParameterInfo[] ps = m.GetParameters();
			object[] args = null;
			if (ps.Length == 1)
			{
				object v = value;
				if (v == null && ps[0].ParameterType.IsValueType) v = Activator.CreateInstance(ps[0].ParameterType);
				args = new[] { v };
			}
			try { m.Invoke(target, args); }
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e, target); }
			catch (ArgumentException e) { Debug.LogException(e, target); }
			return true;
		}

		/// <summary>SendMessage to one active object: every MonoBehaviour with the method gets the call.</summary>
		internal static bool Send(GameObject go, string name, object value)
		{
			if (go.m_Destroyed || !go.activeInHierarchy) return false;
			bool received = false;
			foreach (Component c in go.m_Components.ToArray())
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if ((object)mb == null || mb.m_Destroyed) continue;
				received |= Invoke(mb, name, value, true);
			}
			return received;
		}
	}
}
