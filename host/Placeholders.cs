using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using JALVEDOR.ZenriTia.Data;
using JALVEDOR.ZenriTia.SharedData;
using JALVEDOR.ZenriTia.UI;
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
			{ "ReportsSection.gameObjectReportItemPrefab", typeof(BattleReportItem) },
			{ "GangJoinItem.ButtonApply", typeof(BoxCollider) },
		};

		/// <summary>The text a label holds in its scene where the code reads it back (the gang create page's reputation).</summary>
		private static readonly Dictionary<string, string> LabelTexts = new Dictionary<string, string>
		{
			{ "GangJoinSection.labelReputation", "0" },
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
			{ "TargetFollowingMenu.MenuButtonPrefab", new[] { typeof(JALVEDOR.ZenriTia.UI.TargetFollowingMenuButton), typeof(ButtonPressScale), typeof(TutorialStepItem) } },
			{ "BuildingMenu.MenuButtonPrefab", new[] { typeof(JALVEDOR.ZenriTia.UI.BuildingMenuButton) } },
			{ "ChatSection.gangChatPrefab", new[] { typeof(JALVEDOR.ZenriTia.UI.GangChatTab) } },
			{ "ChatSection.worldChatPrefab", new[] { typeof(JALVEDOR.ZenriTia.UI.WorldChatTab) } },
			{ "ChatSection.privateChatPrefab", new[] { typeof(JALVEDOR.ZenriTia.UI.PrivateChatTab) } },
			{ "ChatSection.friendsListPrefab", new[] { typeof(JALVEDOR.ZenriTia.UI.FriendsTab) } },
			{ "FriendsTab.removeConfirmPrefab", new[] { typeof(RemoveFriendConfirm) } },
			{ "FriendsTab.friendItem", new[] { typeof(JALVEDOR.ZenriTia.UI.FriendItem) } },
			{ "GangChatTab.chatInfoBoxPrefab", new[] { typeof(JALVEDOR.ZenriTia.UI.ChatUserInfo) } },
			{ "WorldChatTab.chatInfoBoxPrefab", new[] { typeof(JALVEDOR.ZenriTia.UI.ChatUserInfo) } },
			{ "SettingSection.LoginItemPrefab", new[] { typeof(SettingLoginItem) } },
			{ "ShopSection.PurchaseItemPrefab", new[] { typeof(JALVEDOR.ZenriTia.UI.ShopPurchaseItem) } },
			{ "ShopSection.BuildingItemPrefab", new[] { typeof(JALVEDOR.ZenriTia.UI.AvailableBuildingItem) } },
			{ "GiftBoxSection.GiftItemPrefab", new[] { typeof(UILabel) } },
			{ "GiftBoxSection.MailItemPrefab", new[] { typeof(UILabel) } },
			{ "GiftBoxSection.EventItemPrefab", new[] { typeof(EventCarnivalItem) } },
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
					string key = type.Name + "." + field.Name;
					Type[] parts;
					if (Templates.TryGetValue(key, out parts) || (parts = ItemPrefabParts(pTarget.GetType(), key, field)) != null)
					{
						int depth = pDepth;
						EngineLoop.RegisterPrefab(TemplatePath(type, field.Name), pPrefab => Array.ForEach(parts, pPart => Fill(pPrefab.AddComponent(pPart), depth + 1)));
						GameObject template = Resources.Load<GameObject>(TemplatePath(type, field.Name));
						field.SetValue(pTarget, field.FieldType == typeof(GameObject) ? (object)template : template.GetComponent(field.FieldType));
						continue;
					}
					Func<IList> values;
					object value = ItemArrays.TryGetValue(key, out values) ? MakeItems(pObject, field.Name, field.FieldType.GetElementType(), values(), pDepth) : Make(pObject, field.Name, field.FieldType, pDepth);
					if (value == null)
					{
						continue;
					}
					field.SetValue(pTarget, value);
					string text;
					if (LabelTexts.TryGetValue(key, out text))
					{
						((UILabel)value).text = text;
					}
					Type item;
					if (FieldComponents.TryGetValue(key, out item) && pDepth + 1 < MAX_DEPTH)
					{
						Fill(((value as Component)?.gameObject ?? (GameObject)value).AddComponent(item), pDepth + 1);
					}
				}
			}
		}

		/// <summary>
		/// An item prefab (a field named for a prefab) is a template outside the scene carrying the item component the code
		/// takes from each copy: the field's own component type, else the one FieldComponents or the list it fills names.
		/// </summary>
		private static Type[] ItemPrefabParts(Type pOwner, string pKey, FieldInfo pField)
		{
			if (pField.Name.IndexOf("prefab", StringComparison.OrdinalIgnoreCase) < 0)
			{
				return null;
			}
			if (typeof(Component).IsAssignableFrom(pField.FieldType) && IsGameType(pField.FieldType) && !pField.FieldType.IsAbstract)
			{
				return new[] { pField.FieldType };
			}
			Type item;
			if (pField.FieldType != typeof(GameObject) || !FieldComponents.TryGetValue(pKey, out item) && (item = PrefabItemType(pOwner, pField.Name)) == null)
			{
				return null;
			}
			return new[] { item };
		}

		/// <summary>
		/// The items an item array holds, where the scene would list them: one per value, each value given to the item's
		/// serialized field of its type (an enum, a slot's number), a value's component type added to the item's content root.
		/// </summary>
		private static readonly Dictionary<string, Func<IList>> ItemArrays = new Dictionary<string, Func<IList>>
		{
			// A unit button per soldier kind; a magic slot per owned-magic slot, opening at the relic hall's first level that holds it.
			{ "HireUnitSection.AvailableUnitItemArray", () => GameData.Instance.SoldierData.SoldierData },
			{ "MagicSection.OwnedMagicArray", () => Enumerable.Range(0, MagicSharedData.MAX_OWNED_SLOTS).Select(pSlot => Array.FindIndex(GameData.Instance.BuildingData.GetRelicHallhData().Levels, pLevel => pLevel.MaxBuyMagicKind > pSlot) + 1).ToList() },
			// A hero slot per hero the bind message holds; a swap item per tower type.
			{ "GarrisonSection.HeroBindingItem", () => new object[typeof(MSG_BUILDINGBINDHERO).GetField("HeroIndexId").GetCustomAttribute<MarshalAsAttribute>().SizeConst] },
			{ "TowerTypeSwapSection.Towers", () => Enum.GetValues(typeof(TowerTypeSwapSection.TowerType)) },
			// A report row's three stars.
			{ "BattleReportItem.gameObjectWinnerStar", () => new object[3] },
			// The gang windows: a row per gang of a page (pages of ten), the four tabs with their contents, a slot (numbered from 1) per flag kind.
			{ "GangJoinSection.GangItemList", () => new object[10] },
			{ "GangManagementSection.Tabs", () => new[] { (GangManagementSection.GangManagementTabType.GuildInfo, typeof(GangInformation)), (GangManagementSection.GangManagementTabType.Donation, typeof(GangDonation)),
				(GangManagementSection.GangManagementTabType.Study, typeof(GangStudy)), (GangManagementSection.GangManagementTabType.MemberApplications, typeof(GangApplicants)) } },
			// The study tab's rows: the gang's level, the riches flag, the protection flag (GangStudy fills three).
			{ "GangStudy.GangStudyItemList", () => new object[3] },
			{ "GangFlagsSection.GangFlagItems", () => GameData.Instance.GangData.FlagsData.flagDataMap.Values.Select(pFlag => pFlag.MagicID).Distinct().Select((pMagic, pSlot) => pSlot + 1).ToList() },
			// The member menu's name label in each of its menus (regular, vice leader, leader).
			{ "GangMemberMenu.NameLabels", () => new object[3] },
			// The web view's edge marks: top, bottom, left, right.
			{ "WebViewSection.WebLimit", () => new object[4] },
		};

		private static Array MakeItems(GameObject pParent, string pName, Type pElement, IList pValues, int pDepth)
		{
			Array items = Array.CreateInstance(pElement, pValues.Count);
			for (int i = 0; i < pValues.Count; i++)
			{
				object item = Make(pParent, pName + i, pElement, pDepth);
				foreach (object value in pValues[i] is ITuple tuple ? Enumerable.Range(0, tuple.Length).Select(t => tuple[t]) : new[] { pValues[i] })
				{
					Give(item, value, pDepth);
				}
				items.SetValue(item, i);
			}
			return items;
		}

		private static void Give(object pItem, object pValue, int pDepth)
		{
			for (Type type = pItem.GetType(); pValue != null && type != typeof(MonoBehaviour) && type != typeof(object); type = type.BaseType)
			{
				foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly).Where(f => f.IsPublic || f.GetCustomAttribute<SerializeField>() != null))
				{
					if (field.FieldType == pValue.GetType())
					{
						field.SetValue(pItem, pValue);
					}
					else if (pValue is Type part && field.FieldType == typeof(GameObject) && field.Name.EndsWith("Root"))
					{
						Fill(((GameObject)field.GetValue(pItem)).AddComponent(part), pDepth + 1);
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
			if (typeof(Component).IsAssignableFrom(pType) && (!pType.IsAbstract || pType == typeof(Collider)))
			{
				// A widget's collider is the box NGUI gives it.
				Component component = Child(pParent, pName).AddComponent(pType == typeof(Collider) ? typeof(BoxCollider) : pType);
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
				// Serialized inline in its component, so filled at its component's depth.
				object plain = Activator.CreateInstance(pType);
				FillFields(plain, Child(pParent, pName), pDepth);
				return plain;
			}
			return null;
		}

		/// <summary>Sets pOwner's array field pField to pCount placeholder elements (a scene's fixed row of widgets).</summary>
		public static void Items(Component pOwner, string pField, int pCount)
		{
			FieldInfo field = pOwner.GetType().GetField(pField, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			field.SetValue(pOwner, MakeItems(pOwner.gameObject, pField, field.FieldType.GetElementType(), new object[pCount], 0));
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
