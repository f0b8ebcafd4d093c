using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace GameHost
{
	/// <summary>
	/// Stands in for what a scene file would have wired in the editor: every serialized field of a game component that
	/// holds a GameObject or a component gets a blank child object (with that component) so the code finds its widgets.
	/// Build under an inactive root and activate it afterwards, so Awake sees the fields set, as in a loaded scene.
	/// </summary>
	public static class Placeholders
	{
		private const int MAX_DEPTH = 3;

		/// <summary>An inactive root object; activate it when its components are filled.</summary>
		public static GameObject Root(string pName)
		{
			GameObject root = new GameObject(pName);
			root.SetActive(false);
			return root;
		}

		/// <summary>Adds a component of pType to pObject and fills its serialized fields with placeholders.</summary>
		public static Component Add(GameObject pObject, Type pType)
		{
			Component component = pObject.GetComponent(pType) ?? pObject.AddComponent(pType);
			Fill(component, 0);
			return component;
		}

		public static T Add<T>(GameObject pObject) where T : Component
		{
			return (T)Add(pObject, typeof(T));
		}

		private static void Fill(Component pComponent, int pDepth)
		{
			if (pDepth >= MAX_DEPTH || pComponent.GetType().Assembly != typeof(Placeholders).Assembly && !IsGameType(pComponent.GetType()))
			{
				return;
			}
			for (Type type = pComponent.GetType(); type != null && type != typeof(MonoBehaviour); type = type.BaseType)
			{
				foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if ((!field.IsPublic && field.GetCustomAttribute<SerializeField>() == null) || field.IsInitOnly || field.GetValue(pComponent) != null)
					{
						continue;
					}
					object value = Make(pComponent.gameObject, field.Name, field.FieldType, pDepth);
					if (value != null)
					{
						field.SetValue(pComponent, value);
					}
				}
			}
		}

		private static object Make(GameObject pParent, string pName, Type pType, int pDepth)
		{
			if (pType == typeof(GameObject) || pType == typeof(Transform))
			{
				GameObject child = Child(pParent, pName);
				return pType == typeof(GameObject) ? (object)child : child.transform;
			}
			if (typeof(Component).IsAssignableFrom(pType) && !pType.IsAbstract)
			{
				Component component = Child(pParent, pName).AddComponent(pType);
				Fill(component, pDepth + 1);
				return component;
			}
			// What Unity's serializer gives every serialized field: empty arrays, lists and strings, new plain objects.
			if (pType.IsArray)
			{
				return Array.CreateInstance(pType.GetElementType(), 0);
			}
			if (pType.IsGenericType && pType.GetGenericTypeDefinition() == typeof(List<>))
			{
				return Activator.CreateInstance(pType);
			}
			if (pType == typeof(string))
			{
				return string.Empty;
			}
			if (pType.IsClass && pType.IsSerializable && !typeof(UnityEngine.Object).IsAssignableFrom(pType) && pType.GetConstructor(Type.EmptyTypes) != null)
			{
				return Activator.CreateInstance(pType);
			}
			return null;
		}

		public static GameObject Child(GameObject pParent, string pName)
		{
			GameObject child = new GameObject(pName);
			child.transform.parent = pParent.transform;
			return child;
		}

		private static bool IsObjectType(Type pType)
		{
			return pType == typeof(GameObject) || typeof(Component).IsAssignableFrom(pType);
		}

		private static bool IsGameType(Type pType)
		{
			return pType.Assembly.GetName().Name == "Game";
		}
	}
}
