using System.Text;
using UnityEngine;
using JALVEDOR.GameContext;
using JALVEDOR.ZenriTia.Buildings;
using JALVEDOR.ZenriTia.Datas;

namespace JALVEDOR.ZenriTia.Tools.MissionEditor
{
	/// <summary>
	/// The mission editor scene's singleton. It reads the dungeon file, checks it, keeps the chosen
	/// group and mission, shows the loaded mission through MissionEditorContext and writes the
	/// dungeon file back on save.
	/// </summary>
	public class MissionEditor : MonoBehaviour
	{
		/// <summary>
		/// The dungeon file under Resources, used when the scene sets no dungenXml.
		/// </summary>
		public const string DUNGEN_XML_PATH = "GameData/Dungeons";

		public static MissionEditor Instance { get; private set; }

		[SerializeField]
		public TextAsset dungenXml;

		[SerializeField]
		public MissionEditorMenu menu;

		private MissionEditorDataParser parser;
		private MissionEditorChecker checker;

		public DungenData DungenData { get; private set; }
		public int GroupId { get; private set; }
		public int MissionId { get; private set; }

		/// <summary>
		/// The mission shown on the map; null until LoadMission finds the chosen one.
		/// </summary>
		public MissionData CurrentMission { get; private set; }

		public MissionEditorContext Context { get; private set; }

		private void Awake()
		{
			Instance = this;

			if (dungenXml == null)
			{
				dungenXml = Resources.Load(DUNGEN_XML_PATH, typeof(TextAsset)) as TextAsset;
			}

			parser = new MissionEditorDataParser(dungenXml);
			DungenData = parser.ParseDungenData();
			checker = new MissionEditorChecker();
			checker.CheckMissions(DungenData);

			// The first group and its first mission are chosen until the menu picks others.
			if (DungenData != null && DungenData.groupDatas.Count > 0)
			{
				SetMissionGroup(DungenData.groupDatas[0].KindID);
			}
		}

		private void Start()
		{
			Context = new MissionEditorContext();
			GameContextManager.Instance.PushContext(Context);

			if (menu != null)
			{
				menu.Init();
			}
		}

		private void OnDestroy()
		{
			if (Instance == this)
			{
				Instance = null;
			}
		}

		public void SetMissionGroup(int pGroupId)
		{
			GroupId = pGroupId;
			MissionGroupData group = DungenData.GetMissionGroupDataById(pGroupId);
			MissionId = (group != null && group.missionDatas.Count > 0) ? group.missionDatas[0].ID : -1;

			if (menu != null)
			{
				menu.UpdateMissionPopup();
			}
		}

		public void SetMission(int pMissionId)
		{
			MissionId = pMissionId;
		}

		/// <summary>
		/// Makes the chosen mission current and puts its buildings on the map.
		/// </summary>
		public void LoadMission()
		{
			MissionGroupData group = DungenData.GetMissionGroupDataById(GroupId);
			CurrentMission = group == null ? null : group.missionDatas.Find(m => m.ID == MissionId);

			if (CurrentMission != null && Context != null && Context.BuildingManager != null)
			{
				Context.ClearContext();
				Context.LoadMission(CurrentMission);
			}
		}

		/// <summary>
		/// Takes the positions of the buildings on the map into the current mission (buildings
		/// deleted on the map leave it), then writes the dungeon file and checks it again.
		/// </summary>
		public void SaveMission()
		{
			if (CurrentMission != null && Context != null && Context.BuildingManager != null)
			{
				var buildings = Context.BuildingManager.GetAllBuildings();
				CurrentMission.buildingDatas.RemoveAll(b => !buildings.ContainsKey(b.IndexId));
				foreach (BuildingData building in CurrentMission.buildingDatas)
				{
					BuildingEntity entity = buildings[building.IndexId];
					building.PosX = (ushort)(entity.TopLeftCoords.x + entity.EntityData.Lattice2);
					building.PosY = (ushort)(entity.TopLeftCoords.y + entity.EntityData.Lattice2);
				}
			}

			parser.SaveDungenData(DungenData, dungenXml);
			checker.CheckMissions(DungenData);
		}

		/// <summary>
		/// The summary the menu shows while no building is selected.
		/// </summary>
		public string GetCurrentMissionInfo()
		{
			MissionData mission = CurrentMission;
			var info = new StringBuilder();
			info.AppendLine("Group " + GroupId + " Mission " + mission.ID + " " + mission.Name);
			info.AppendLine("Type " + mission.Type + " Power " + mission.Fighting_PowerNum + " Honor " + mission.Honor);
			info.AppendLine("Gold " + mission.Gold + " Crystal " + mission.Crystal + " Hero Chip " + mission.HeroChip + " (" + mission.ProbabilityChip + ")");
			info.Append("Buildings " + mission.buildingDatas.Count);
			return info.ToString();
		}
	}
}
