// Stand-in for the Unity engine: Object, the base of every engine object (instance ids, names, destroyed-equals-null, Instantiate/Destroy/Find).
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Threading;

namespace UnityEngine
{
	public enum HideFlags
	{
		None = 0,
		HideInHierarchy = 1,
		HideInInspector = 2,
		DontSaveInEditor = 4,
		NotEditable = 8,
		DontSaveInBuild = 16,
		DontUnloadUnusedAsset = 32,
		DontSave = 52,
		HideAndDontSave = 61,
	}

	public partial class Object
	{
		static int s_NextInstanceID;
		/// <summary>Every live object, weakly held, for Resources.FindObjectsOfTypeAll.</summary>
		internal static readonly ConditionalWeakTable<Object, object> s_AllObjects = new ConditionalWeakTable<Object, object>();

		int m_InstanceID;
		string m_Name = "";
		internal bool m_Destroyed;

		public Object()
		{
			Register();
		}

		void Register()
		{
			m_InstanceID = Interlocked.Increment(ref s_NextInstanceID);
			s_AllObjects.AddOrUpdate(this, null);
		}

		public string name
		{
			get { return GetName(); }
			set { SetName(value); }
		}

		internal virtual string GetName() { return m_Name; }
		internal virtual void SetName(string pName) { m_Name = pName ?? ""; }

		public HideFlags hideFlags { get; set; }

		public int GetInstanceID() { return m_InstanceID; }

		public override int GetHashCode() { return m_InstanceID; }

		public override bool Equals(object other)
		{
			Object o = other as Object;
			if ((object)o == null && other != null) return false;
			return this == o;
		}

		public override string ToString() { return name + " (" + GetType().FullName + ")"; }

		/// <summary>True while the object exists (not destroyed); null and destroyed objects are false.</summary>
		public static implicit operator bool(Object exists) { return IsAlive(exists); }

		internal static bool IsAlive(Object o) { return (object)o != null && !o.m_Destroyed; }

		public static bool operator ==(Object x, Object y)
		{
			bool xNull = (object)x == null, yNull = (object)y == null;
			if (xNull && yNull) return true;
			if (yNull) return x.m_Destroyed;
			if (xNull) return y.m_Destroyed;
			return ReferenceEquals(x, y);
		}

		public static bool operator !=(Object x, Object y) { return !(x == y); }

		// ---- creation and destruction ----

		public static Object Instantiate(Object original)
		{
			if ((object)original == null) throw new ArgumentException("The Object you want to instantiate is null.");
			return Cloner.Clone(original, null, null);
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			if ((object)original == null) throw new ArgumentException("The Object you want to instantiate is null.");
			return Cloner.Clone(original, position, rotation);
		}

		/// <summary>A field-by-field copy registered as a new object (for assets that are not GameObjects or components).</summary>
		internal Object CloneShallow()
		{
			Object copy = (Object)MemberwiseClone();
			copy.Register();
			copy.m_Destroyed = false;
			return copy;
		}

		/// <summary>Destroys the object at the end of the frame (GameObjects with children and components; OnDisable, OnDestroy).</summary>
		public static void Destroy(Object obj) { Destroy(obj, 0f); }

		public static void Destroy(Object obj, float t)
		{
			if (!IsAlive(obj)) return;
			EngineLoop.QueueDestroy(obj, t);
		}

		public static void DestroyImmediate(Object obj) { DestroyImmediate(obj, false); }

		public static void DestroyImmediate(Object obj, bool allowDestroyingAssets)
		{
			// The allowDestroyingAssets flag is ignored here, so any live object is destroyed at
			// once, whereas Unity refuses to destroy an asset unless that flag is true.
			if (!IsAlive(obj)) return;
			EngineLoop.DestroyNow(obj);
		}

		public static void DestroyObject(Object obj) { Destroy(obj, 0f); }
		public static void DestroyObject(Object obj, float t) { Destroy(obj, t); }

		/// <summary>Keeps the object's root GameObject through Application.LoadLevel.</summary>
		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject;
			if ((object)go == null && target is Component) go = ((Component)target).gameObject;
			if ((object)go == null) return;
			go.transform.root.gameObject.m_DontDestroyOnLoad = true;
		}

		// ---- lookup ----

		public static Object FindObjectOfType(Type type)
		{
			foreach (Object o in EngineLoop.FindLiveObjects(type, false)) return o;
			return null;
		}

		public static Object[] FindObjectsOfType(Type type) { return EngineLoop.FindLiveObjects(type, false).ToArray(); }

		public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }

		public static T[] FindObjectsOfType<T>() where T : Object
		{
			List<Object> found = EngineLoop.FindLiveObjects(typeof(T), false);
			T[] result = new T[found.Count];
			for (int i = 0; i < result.Length; i++) result[i] = (T)found[i];
			return result;
		}
	}
}
