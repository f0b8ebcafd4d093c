/*
 * Loads extra scenes additively and, once game data has loaded, builds a list of building, soldier
 * and hero assets. It then spawns either a set prefab or the chosen asset many times in a grid,
 * timing each step. Awake loads the scenes and lays out the list, and the OnEnable load callback
 * fills _assets and _assetNames, which the GUI waits on. Picking a row calls Reload, which
 * destroys the tracked instances and runs SpawnInGrid again. Update rebuilds the on-screen text
 * each frame from the stored timings and the profiler's memory figures.
 */
using UnityEngine;
using System;
using System.Text;
using JALVEDOR.Asset;
using JALVEDOR.ZenriTia.Asset;
using JALVEDOR.ZenriTia.Data;

namespace JALVEDOR
{
    public class PerformanceTestScene : MonoBehaviour
    {
		[SerializeField]
		private string[] _scenesToLoad = null;

		[SerializeField]
		private GameObject _spawnInPrefab = null;
		[SerializeField]
		private AssetEntry _spawnInAsset = null;
		[SerializeField]
		private int _numberToSpawn = 0;

		[SerializeField]
		private GUIText _performanceSummary = null;

		[SerializeField]
		private bool _enableGUI = false;

		/// <summary>
		/// Spawned objects. Asset-manager loads add theirs in callbacks, so the list can grow after
		/// SpawnInGrid returns; the list is created by the first Reload.
		/// </summary>
		private BetterList<GameObject> _instances = null;
		private BetterList<AssetEntry> _assets = null;

		private Rect _buttonRect;
		private Rect _unitListRect;
		private Rect _unitListSizeRect;
		private Vector2 _unitListScrollPosition;

		/// <summary>
		/// Row labels that match _assets index for index. The field stays null until the data
		/// callback runs, and OnGUI draws nothing until then.
		/// </summary>
		private string[] _assetNames = null;

		/// <summary>
		/// Starts at -1, which matches no row, so the first click in the list always counts as a
		/// change.
		/// </summary>
		private int	_selectedAsset	 = -1;
		private bool _showSelectAsset = false;

		/// <summary>
		/// _loadingSummary only grows, by one line per scene and per spawn run; _finalSummary is
		/// rebuilt from it every frame.
		/// </summary>
		private StringBuilder	_loadingSummary = new StringBuilder(1024);
		private StringBuilder	_finalSummary	= new StringBuilder(2048);

		/// <summary>
		/// Raised after the data callback has built the list and run any prefab spawn.
		/// </summary>
		public static event Action Loaded;

		#region Scene Loading

		private void Awake()
		{
			AssetManager.LoadDefaultIndex();

			// Each call is timed with real time, which timeScale does not affect. The format
			// "#.000" prints 0.25 as .250 and 1.2345 as 1.235.
			for (int i = 0; i < _scenesToLoad.Length; ++i)
			{
				float startTime = Time.realtimeSinceStartup;
				Application.LoadLevelAdditive(_scenesToLoad[i]);
				float loadingTime = Time.realtimeSinceStartup - startTime;
				_loadingSummary.Append("Scene '" + _scenesToLoad[i] + "': " + loadingTime.ToString("#.000") + "\n");
			}

			// A 300-pixel column at the right edge, full screen height, used both as the button
			// and as the scroll view.
			_unitListRect = new Rect(Screen.width - 300, 0, 300, Screen.height);
			_unitListScrollPosition = Vector2.zero;

			//Workaround for when GUILayout is called before OnGUI which triggers errors
			//Http://forum.unity3d.com/threads/unity-4-3-gui-changes.227064/#post-1472802
			useGUILayout = false;

			Profiler.enabled = true;
		}

		private void OnEnable()
		{
			GameData.Instance.LoadAsynchronous(
				() =>
				{
					_assets = new BetterList<AssetEntry>();
					foreach (int id in GameData.Instance.BuildingData.GetBuildingIds())
					{
						BaseBuildingData building = GameData.Instance.BuildingData.GetBaseBuildingDataById(id);
						string assetPrefix = building.AssetNamePrefix;
						// Levels start at 1 and stop below LevelCount(), so a count of 5 adds
						// levels 1 to 4. type is not set here and keeps its default, Building.
						for (int i = 1; i < building.LevelCount(); ++i)
						{
							AssetEntry entry = new AssetEntry();
							entry.id = id;
							entry.level = i;
							entry.name = assetPrefix;
							entry.size = building.Size;

							_assets.Add(entry);
						}
					}
				
					foreach (SoldierData soldier in GameData.Instance.SoldierData.SoldierData)
					{
						AssetEntry entry = new AssetEntry();
						entry.type = AssetType.Soldier;
						entry.id = soldier.Id;
						entry.level = 1;
						entry.name = soldier.AssetName;
						entry.size = 1;
						_assets.Add(entry);
					}
				
					string prevAssetName = string.Empty;
					foreach (HeroData hero in GameData.Instance.HeroData.GetHeroData())
					{
						// A hero is added only when its asset name differs from the hero just
						// before it, so adjacent heroes sharing a model give one row. The same
						// name appearing later is added again.
						if (hero.AssetName != prevAssetName)
						{
							AssetEntry entry = new AssetEntry();
							entry.type = AssetType.Hero;
							entry.id = hero.Id;
							entry.level = (int)hero.NeedLvl;
							entry.name = hero.AssetName;
							entry.size = 1;
							_assets.Add(entry);

							prevAssetName = hero.AssetName;
						}
					}

					_assetNames = new string[_assets.size];
					for (int i = 0; i < _assets.size; ++i)
					{
						AssetEntry entry = _assets[i];
						_assetNames[i] = (entry.name + "(" + "Id: " + entry.id + " Lvl: " + entry.level + ")");
					}

					// The content is 24 pixels per row and 16 narrower than the view, so a long
					// list scrolls vertically.
					_unitListSizeRect = new Rect(0, 0, _unitListRect.width - 16, _assets.size * 24);
				
					//HACK: If we're supposed to spawn in a custom prefab, reload immediately if we find one in the level. This should prevent any spawning of invalid units before we get assets from the backend
					if (_spawnInPrefab)
					{ 
						Reload();
						_spawnInPrefab = null;
					}

					//HACK: Just cap the frame rate
					Application.targetFrameRate = 120;
				
					if (Loaded != null)
					{
						Loaded();
					}
				});
		}

		private void Reload()
		{
			// Destroy takes effect later in the frame, while Clear drops the references at once,
			// so the new spawns start from an empty list.
			if (_instances == null)
			{
				_instances = new BetterList<GameObject>();
			}
			
			for (int i = 0; i < _instances.size; ++i)
			{
				//HACK: Dont destroy yet, since the mesh controller may not de-init properly if we destroy them in one frame
				UnityEngine.Object.Destroy(_instances[i].gameObject);
			}
			_instances.Clear();
			
			SpawnInGrid();
		}

		#endregion //Scene Loading

		private void SpawnInGrid()
		{
			string unitName = string.Empty;
			Vector3 gridExtents = new Vector3(.5f, .5f, 0);
			// _spawnInAsset.size is read in both modes. Size 1 gives cell extents (1, 1, 0).
			gridExtents *= _spawnInAsset.size * 2;
			Grid grid = new Grid (new Point2D(84, 84), gridExtents, Vector3.zero);
			
			//Calculate the amount to spawn in
			float sqrt = Mathf.Sqrt(_numberToSpawn);
			// Width is the floored root and height the rows needed to hold the count: 10 gives
			// sqrt 3.16, a 3 by 4 block, stopped after 10.
			int width = Mathf.FloorToInt(sqrt);
			int height = (width > 0) ? Mathf.CeilToInt((float)_numberToSpawn / width) : 0;
			// The grid keeps the unswapped vector. This copy is moved into the x-z plane so the
			// centring offset runs along x and z.
			gridExtents.z = gridExtents.y;
			gridExtents.y = 0;
			// Negates WorldOrigin plus half the block's side. With 9 units of size 1, sqrt is 3
			// and the added offset is (1.5, 0, 1.5).
			Vector3 origin = -(grid.WorldOrigin + gridExtents * sqrt * 0.5f);
			
			//Do the actual spawning
			float startTime = Time.realtimeSinceStartup;
			int numberSpawnedIn = 0;
			for (int i = 0; i < width; ++i)
			{
				for (int j = 0; j < height; ++j)
				{
					Point2D point = new Point2D(i, j);
					Vector3 position = GridUtil.TileCoordToWorldPoint(point, grid, false, origin);
					
					if (_spawnInPrefab)
					{
						GameObject instance = (GameObject)Instantiate(_spawnInPrefab, position, Quaternion.identity);
						_instances.Add(instance);
					}
					else
					{
						// Captures this cell's position, so a unit that loads later still lands on
						// its own cell.
						Action<GameObject> postLoadCallback = (GameObject gameObj) => 
						{
							gameObj.transform.position = position;
							_instances.Add(gameObj);
						};

						switch (_spawnInAsset.type)
						{
						case AssetType.Building:
							BuildingAssetManager.Instance.GetBuilding(_spawnInAsset.id, _spawnInAsset.level, GameAssetContext.Base, postLoadCallback);
							break;
						case AssetType.Hero:
							HeroAssetManager.Instance.GetHero(_spawnInAsset.id, _spawnInAsset.level, GameAssetContext.Base, (go, pInfo) => postLoadCallback(go));
							break;
						case AssetType.Soldier:
							SoldierAssetManager.Instance.GetSoldier(_spawnInAsset.id, _spawnInAsset.level, GameAssetContext.Base, (go, pInfo) => postLoadCallback(go));
							break;
						}
					}
					
					numberSpawnedIn++;
					if (numberSpawnedIn >= _numberToSpawn)
					{
						break;
					}
				}
				if (numberSpawnedIn >= _numberToSpawn)
				{
					break;
				}
			}
			
			float elapsedTime = Time.realtimeSinceStartup - startTime;
			
			if (_spawnInPrefab)
			{
				unitName = _spawnInPrefab.name;
			}
			else
			{
				unitName = _spawnInAsset.name;
			}
			
			_loadingSummary.Append("Spawning " + _numberToSpawn + " of '" + unitName + "': " + elapsedTime.ToString("#.000") + "\n");
		}

		#region Performance Gathering

		private void Update()
		{
			// Rebuilt every frame so the memory figures stay current; _performanceSummary must be
			// assigned.
			_finalSummary.Clear();
			
			_finalSummary.Append(_loadingSummary);
			
			_finalSummary.AppendFormat ("MonoHeapSize: {0}\nMonoUsedSize: {1}\nTotalAllocated: {2}\nTotalReserved: {3}\n",
			                            Profiler.GetMonoHeapSize(),
			                            Profiler.GetMonoUsedSize(),
			                            Profiler.GetTotalAllocatedMemory(),
			                            Profiler.GetTotalReservedMemory());

			_performanceSummary.text = _finalSummary.ToString();
		}

		#endregion Performance Gathering

		#region GUI

		private void OnGUI()
		{
			if (!_enableGUI)
			{
				return;
			}
		
			if (_assetNames == null)
			{
				return;
			}
		
			// The list stays open until a different row is chosen. Clicking the already selected
			// row again changes nothing.
			if (_showSelectAsset)
			{
				SelectNewAssetGUI();
			}
			else
			{
				// GUI.Button is true only in the frame of the click, and that is what opens the
				// list.
				_showSelectAsset = GUI.Button(_unitListRect, "Select New Asset");
			}
		}
	
		private void SelectNewAssetGUI()
		{
			_unitListScrollPosition = GUI.BeginScrollView(_unitListRect, _unitListScrollPosition, _unitListSizeRect);
			
			int selectedAsset = GUI.SelectionGrid(_unitListSizeRect, _selectedAsset, _assetNames, 1, GUI.skin.toggle);
			
			GUI.EndScrollView();
			
			if (selectedAsset != _selectedAsset)
			{
				_selectedAsset = selectedAsset;
				// The indexes line up because _assetNames was built from _assets in the same
				// order.
				_spawnInAsset = _assets[selectedAsset];
				_showSelectAsset = false;
				Reload();
			}
		}
		
		#endregion //GUI
		
		#region Asset
		
		[Serializable]
		private class AssetEntry
		{
			public AssetType	type; 
			public int			id;
			public int			level;
			public int			size;
			public string		name;
		}
		
		private enum AssetType
		{
			Building,
			Hero,
			Soldier,
		}
		
		#endregion //Asset
    }
}
