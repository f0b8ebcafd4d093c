// Stand-in for the Unity engine: Object.Instantiate's copy of a GameObject hierarchy with its components and serialized fields.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	internal static class Cloner
	{
		const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		static readonly Dictionary<Type, FieldInfo[]> s_Fields = new Dictionary<Type, FieldInfo[]>();

		/// <summary>
		/// Copies the original: a GameObject with its whole hierarchy, a component (its GameObject is copied and the matching
		/// component returned), or any other object field by field. References to objects inside the copied hierarchy point to the copies.
		/// </summary>
		internal static Object Clone(Object original, Vector3? position, Quaternion? rotation)
		{
			GameObject go = original as GameObject;
			Component comp = original as Component;
			if ((object)go == null && (object)comp == null)
			{
				Object copy = original.CloneShallow();
				copy.name = original.name + "(Clone)";
				return copy;
			}
			GameObject source = go ?? comp.gameObject;
			Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			GameObject clone;
			EngineLoop.s_SuspendActivation++;
			try
			{
				clone = CopyHierarchy(source, null, map);
				clone.name = source.name + "(Clone)";
				clone.m_IsAsset = false;
				if (position.HasValue) clone.transform.position = position.Value;
				if (rotation.HasValue) clone.transform.rotation = rotation.Value;
				foreach (KeyValuePair<Object, Object> pair in map)
				{
					Component from = pair.Key as Component;
					if ((object)from == null || from is Transform) continue;
					CopyFields(from, pair.Value, from.GetType(), map, 0);
					Behaviour b = from as Behaviour;
					if ((object)b != null) ((Behaviour)pair.Value).m_Enabled = b.m_Enabled;
				}
			}
			finally { EngineLoop.s_SuspendActivation--; }
			foreach (Transform t in clone.transform.SelfAndDescendants()) t.gameObject.m_WasActiveInHierarchy = false;
			EngineLoop.RefreshActivation(clone);
			return (object)go != null ? clone : map[comp];
		}

		static GameObject CopyHierarchy(GameObject src, Transform parent, Dictionary<Object, Object> map)
		{
			GameObject dst = new GameObject(src.name);
			dst.m_IsAsset = false;
			dst.m_ActiveSelf = src.m_ActiveSelf;
			dst.tag = src.tag;
			dst.layer = src.layer;
			dst.isStatic = src.isStatic;
			dst.hideFlags = src.hideFlags;
			Transform st = src.transform, dt = dst.transform;
			if ((object)parent != null) dt.SetParent(parent, false);
			dt.localPosition = st.localPosition;
			dt.localRotation = st.localRotation;
			dt.localScale = st.localScale;
			map[src] = dst;
			map[st] = dt;
			foreach (Component c in src.m_Components)
			{
				if (c is Transform || c.m_Destroyed) continue;
				Component copy = Component.Construct(c.GetType(), dst);
				dst.m_Components.Add(copy);
				MonoBehaviour mb = copy as MonoBehaviour;
				if ((object)mb != null) EngineLoop.RegisterBehaviour(mb);
				map[c] = copy;
			}
			foreach (Transform child in st.m_Children.ToArray()) CopyHierarchy(child.gameObject, dt, map);
			return dst;
		}

		/// <summary>
		/// Fields the engine would serialize: public or [SerializeField] (and auto-property backing fields),
		/// not static, readonly or [NonSerialized], declared below the engine's own base classes.
		/// </summary>
		static FieldInfo[] SerializedFields(Type type)
		{
			lock (s_Fields)
			{
				FieldInfo[] cached;
				if (s_Fields.TryGetValue(type, out cached)) return cached;
				List<FieldInfo> list = new List<FieldInfo>();
				for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Object) && t != typeof(object); t = t.BaseType)
				{
					foreach (FieldInfo f in t.GetFields(Flags))
					{
						if (f.IsInitOnly || f.IsLiteral || f.IsNotSerialized) continue;
						// Auto-property backing fields are copied here even without
						// [SerializeField]; Unity's serializer skips them, so in Unity such a
						// property on a clone keeps the clone's own initial value.
						bool backing = f.IsDefined(typeof(CompilerGeneratedAttribute), false) && f.Name.EndsWith(">k__BackingField");
						if (!f.IsPublic && !backing && !f.IsDefined(typeof(SerializeField), false)) continue;
						if (typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
						list.Add(f);
					}
				}
				cached = list.ToArray();
				s_Fields[type] = cached;
				return cached;
			}
		}

		static void CopyFields(object from, object to, Type type, Dictionary<Object, Object> map, int depth)
		{
			foreach (FieldInfo f in SerializedFields(type))
			{
				object value = f.GetValue(from);
				bool copied;
				object result = CopyValue(value, f.FieldType, map, depth, out copied);
				if (copied) f.SetValue(to, result);
			}
		}

		/// <summary>The value for the copy; copied is false for values the engine would not carry over (the copy keeps its own).</summary>
		static object CopyValue(object value, Type declared, Dictionary<Object, Object> map, int depth, out bool copied)
		{
			copied = true;
			if (value == null) return null;
			Object uo = value as Object;
			if ((object)uo != null)
			{
				Object mapped;
				return map.TryGetValue(uo, out mapped) ? mapped : uo;
			}
			Type vt = value.GetType();
			if (vt.IsPrimitive || vt.IsEnum || value is string || value is decimal) return value;
			if (depth > 7) { copied = false; return null; }
			Array array = value as Array;
			if (array != null)
			{
				Type et = vt.GetElementType();
				Array copy = Array.CreateInstance(et, array.Length);
				for (int i = 0; i < array.Length; i++)
				{
					bool c;
					object v = CopyValue(array.GetValue(i), et, map, depth + 1, out c);
					if (c) copy.SetValue(v, i);
				}
				return copy;
			}
			if (vt.IsGenericType && vt.GetGenericTypeDefinition() == typeof(List<>))
			{
				Type et = vt.GetGenericArguments()[0];
				IList copy = (IList)Activator.CreateInstance(vt);
				foreach (object item in (IList)value)
				{
					bool c;
					object v = CopyValue(item, et, map, depth + 1, out c);
					copy.Add(c ? v : null);
				}
				return copy;
			}
			if (vt.IsValueType) return value;
			if (vt.IsSerializable && !typeof(IDictionary).IsAssignableFrom(vt) && vt.GetConstructor(Type.EmptyTypes) != null)
			{
				object copy = Activator.CreateInstance(vt);
				CopyFields(value, copy, vt, map, depth + 1);
				return copy;
			}
			copied = false;
			return null;
		}
	}
}
