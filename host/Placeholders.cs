using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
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

		/// <summary>The component a field's object carries where neither its name nor an item list of its owner tells it.</summary>
		private static readonly Dictionary<string, Type> FieldComponents = new Dictionary<string, Type>
		{
			{ "HireQueueStatusDisplay.ActiveButton", typeof(UISprite) },
			{ "UnitUpgradeSection.upgradePrefab", typeof(JALVEDOR.ZenriTia.UI.UpgradeUnitItem) },
			{ "GiftBoxSection.EventsRoot", typeof(DailyLoginSubSection) },
		};

		/// <summary>
		/// Prefab fields whose copies are live pieces (they listen to notifications or data, or their OnDestroy needs their
		/// Start): their placeholder is a template outside the scene, as a prefab asset is, carrying these components; only the copies wake.
		/// </summary>
		private static readonly Dictionary<string, Type[]> Templates = new Dictionary<string, Type[]>
		{
			{ "TargetFollowingUIManager.BuildingMenuPrefab", new[] { typeof(JALVEDOR.ZenriTia.UI.TargetFollowingMenu) } },
			{ "TargetFollowingUIManager.BuildButtonsPrefab", new[] { typeof(JALVEDOR.ZenriTia.UI.TargetFollowingBuildButtons) } },
			{ "TargetFollowingUIManager.ResourcesCollectionAnimPrefab", new[] { typeof(JALVEDOR.ZenriTia.UI.HudResourcesCollectionAnim) } },
			{ "TargetFollowingUIManager.TimerBarPrefab", new[] { typeof(JALVEDOR.ZenriTia.UI.TargetFollowingTimer) } },
			{ "TargetFollowingUIManager.MeterPrefab", new[] { typeof(JALVEDOR.ZenriTia.UI.TargetFollowingMeter) } },
			{ "TargetFollowingMenu.MenuButtonPrefab", new[] { typeof(JALVEDOR.ZenriTia.UI.TargetFollowingMenuButton), typeof(ButtonPressScale) } },
			{ "BuildingMenu.MenuButtonPrefab", new[] { typeof(JALVEDOR.ZenriTia.UI.BuildingMenuButton) } },
			{ "ChatSection.gangChatPrefab", new[] { typeof(JALVEDOR.ZenriTia.UI.GangChatTab) } },
			{ "ChatSection.worldChatPrefab", new[] { typeof(JALVEDOR.ZenriTia.UI.WorldChatTab) } },
			{ "ChatSection.privateChatPrefab", new[] { typeof(JALVEDOR.ZenriTia.UI.PrivateChatTab) } },
			{ "ChatSection.friendsListPrefab", new[] { typeof(JALVEDOR.ZenriTia.UI.FriendsTab) } },
			{ "FriendsTab.removeConfirmPrefab", new[] { typeof(RemoveFriendConfirm) } },
			{ "FriendsTab.friendItem", new[] { typeof(JALVEDOR.ZenriTia.UI.FriendItem) } },
			{ "GangChatTab.chatInfoBoxPrefab", new[] { typeof(JALVEDOR.ZenriTia.UI.ChatUserInfo) } },
			{ "WorldChatTab.chatInfoBoxPrefab", new[] { typeof(JALVEDOR.ZenriTia.UI.ChatUserInfo) } },
			{ "HBGSection.WaveItemPrefab", new[] { typeof(HBGTierItem) } },
			{ "SettingSection.LoginItemPrefab", new[] { typeof(SettingLoginItem) } },
			{ "ShopSection.PurchaseItemPrefab", new[] { typeof(JALVEDOR.ZenriTia.UI.ShopPurchaseItem) } },
			{ "ShopSection.BuildingItemPrefab", new[] { typeof(JALVEDOR.ZenriTia.UI.AvailableBuildingItem) } },
			{ "GiftBoxSection.GiftItemPrefab", new[] { typeof(UILabel) } },
			{ "GiftBoxSection.MailItemPrefab", new[] { typeof(UILabel) } },
			{ "GiftBoxSection.EventItemPrefab", new[] { typeof(EventCarnivalItem) } },
			{ "HBGUIReference.TierItemPrefab", new[] { typeof(HBGTierItem) } },
			{ "FightClubSection.pObjectPrefab", new[] { typeof(JALVEDOR.ZenriTia.UI.FightClubItem) } },
			{ "FightClubBattleHud.objectBattleHeroPrefab", new[] { typeof(JALVEDOR.ZenriTia.FightClub.FightClubDeployItem) } },
			{ "TombstoneManager.SoldierTombstonePrefab", new Type[0] },
			{ "TombstoneManager.GreenTombstonePrefab", new Type[0] },
			{ "TombstoneManager.BlueTombstonePrefab", new Type[0] },
			{ "TombstoneManager.PurpleTombstonePrefab", new Type[0] },
		};

		/// <summary>The template Templates gives a field its placeholder from (Resources.Load of this path).</summary>
		public static string TemplatePath(Type pOwner, string pField)
		{
			return "Placeholders/" + pOwner.Name + "." + pField;
		}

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
			FillFields(pComponent, pComponent.gameObject, pDepth);
		}

		/// <summary>Fills the serialized fields of pTarget (a component or a serialized plain object held under pObject).</summary>
		private static void FillFields(object pTarget, GameObject pObject, int pDepth)
		{
			for (Type type = pTarget.GetType(); type != null && type != typeof(MonoBehaviour) && type != typeof(object); type = type.BaseType)
			{
				foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if ((!field.IsPublic && field.GetCustomAttribute<SerializeField>() == null) || field.IsInitOnly || field.GetValue(pTarget) != null)
					{
						continue;
					}
					Type[] parts;
					if (Templates.TryGetValue(type.Name + "." + field.Name, out parts))
					{
						int depth = pDepth;
						EngineLoop.RegisterPrefab(TemplatePath(type, field.Name), pPrefab => Array.ForEach(parts, pPart => Fill(pPrefab.AddComponent(pPart), depth + 1)));
						GameObject template = Resources.Load<GameObject>(TemplatePath(type, field.Name));
						field.SetValue(pTarget, field.FieldType == typeof(GameObject) ? (object)template : template.GetComponent(field.FieldType));
						continue;
					}
					object value = Make(pObject, field.Name, field.FieldType, pDepth);
					if (value == null)
					{
						continue;
					}
					field.SetValue(pTarget, value);
					// An item prefab carries the item component the code takes from each copy (the list it fills names it).
					Type item;
					if (!FieldComponents.TryGetValue(type.Name + "." + field.Name, out item))
					{
						item = field.FieldType == typeof(GameObject) && field.Name.IndexOf("prefab", StringComparison.OrdinalIgnoreCase) >= 0 ? PrefabItemType(pTarget.GetType(), field.Name) : null;
					}
					if (item != null && pDepth + 1 < MAX_DEPTH)
					{
						Fill(((GameObject)value).AddComponent(item), pDepth + 1);
					}
				}
			}
		}

		/// <summary>
		/// The component an item prefab field's copies carry: the element type of the owner's item list whose name the
		/// field holds, else the game component named as the field without "Prefab", else the owner's only item list's.
		/// </summary>
		private static Type PrefabItemType(Type pOwner, string pField)
		{
			List<Type> lists = pOwner.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
				.Select(f => f.FieldType)
				.Where(t => t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) && typeof(Component).IsAssignableFrom(t.GetGenericArguments()[0]) && IsGameType(t.GetGenericArguments()[0]))
				.Select(t => t.GetGenericArguments()[0]).Distinct().ToList();
			string stem = pField.Replace("Prefab", "", StringComparison.OrdinalIgnoreCase);
			return lists.FirstOrDefault(t => pField.IndexOf(t.Name, StringComparison.OrdinalIgnoreCase) >= 0)
				?? pOwner.Assembly.GetTypes().FirstOrDefault(t => typeof(Component).IsAssignableFrom(t) && !t.IsAbstract && string.Equals(t.Name, stem, StringComparison.OrdinalIgnoreCase))
				?? (lists.Count == 1 ? lists[0] : null);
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
			if (pType == typeof(Material))
			{
				return new Material((Shader)null);
			}
			if (pType.IsClass && pType.IsSerializable && !typeof(UnityEngine.Object).IsAssignableFrom(pType) && pType.GetConstructor(Type.EmptyTypes) != null)
			{
				object plain = Activator.CreateInstance(pType);
				if (pDepth + 1 < MAX_DEPTH)
				{
					FillFields(plain, Child(pParent, pName), pDepth + 1);
				}
				return plain;
			}
			return null;
		}

		/// <summary>Sets pOwner's array field pField to pCount placeholder elements (a scene's fixed row of widgets).</summary>
		public static void Items(Component pOwner, string pField, int pCount)
		{
			FieldInfo field = pOwner.GetType().GetField(pField, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			Array items = Array.CreateInstance(field.FieldType.GetElementType(), pCount);
			for (int i = 0; i < pCount; i++)
			{
				items.SetValue(Make(pOwner.gameObject, pField + i, field.FieldType.GetElementType(), 0), i);
			}
			field.SetValue(pOwner, items);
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
