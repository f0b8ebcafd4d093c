/*
 * Lists hero assets once game data loads, spawns the chosen hero in a grid next to one target
 * soldier, and offers buttons to fire hero skills at that target and to play attack and die clips.
 * Awake loads the extra scenes, lays out the GUI and creates the battle pool; the data callback
 * builds the list and the sound manager. Reload replaces the spawned heroes and loads the target
 * once. SpawnHeroSkill drives the first spawned unit's skill player with a timer that Update
 * advances, so skill callbacks follow this scene's frames. Update also rebuilds the timing and
 * memory text every frame.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Text;
using JALVEDOR.Asset;
using JALVEDOR.ZenriTia.Asset;
using JALVEDOR.ZenriTia.Battle;
using JALVEDOR.ZenriTia.Skill;
using JALVEDOR.ZenriTia.Data;
using JALVEDOR.ZenriTia.Utilities;
using JALVEDOR.ZenriTia.Audio;

public class SkillTestScene : MonoBehaviour 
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
	
	private BetterList<GameObject> _instances = null;
	private BetterList<AssetEntry> _assets = null;
	
	private Rect _buttonRect;
	private Rect _attackButtonRect;
	private Rect _dieButtonRect;
	private Rect _unitListRect;
	private Rect _unitListSizeRect;
	private Vector2 _unitListScrollPosition;

	private string[] _assetNames = null;
	
	private int	_selectedAsset	 = -1;
	private bool _showSelectAsset = false;

	/// <summary>
	/// Kept from the last SpawnInGrid so SpawnHeroSkill can give the test unit the same grid.
	/// </summary>
	private Grid _grid;

	private StringBuilder	_loadingSummary = new StringBuilder(1024);
	private StringBuilder	_finalSummary	= new StringBuilder(2048);
	
	/// <summary>
	/// The soldier the skills hit. Reload loads it once and keeps it outside _instances, so later
	/// reloads neither destroy nor re-create it.
	/// </summary>
	private GameObject _targetUnit;

	// The skill player's callback timer, as a battle's, advanced in Update.
	private BattleCallbackTimer _callbackTimer = new BattleCallbackTimer();

	#region Scene Loading
	
	private void Awake()
	{
		AssetManager.LoadDefaultIndex();
		
		for (int i = 0; i < _scenesToLoad.Length; ++i)
		{
			float startTime = Time.realtimeSinceStartup;
			Application.LoadLevelAdditive(_scenesToLoad[i]);
			float loadingTime = Time.realtimeSinceStartup - startTime;
			_loadingSummary.Append("Scene '" + _scenesToLoad[i] + "': " + loadingTime.ToString("#.000") + "\n");
		}
		
		_unitListRect = new Rect(Screen.width - 300, 0, 300, Screen.height);
		_unitListScrollPosition = Vector2.zero;

		// Three 100 by 30 buttons in a row at y 600, with 10 pixels between them.
		_buttonRect = new Rect(100, 600, 100, 30);
		_attackButtonRect = new Rect(210, 600, 100, 30);
		_dieButtonRect = new Rect(320, 600, 100, 30);
		
		//Workaround for when GUILayout is called before OnGUI which triggers errors
		//Http://forum.unity3d.com/threads/unity-4-3-gui-changes.227064/#post-1472802
		useGUILayout = false;
		
		Profiler.enabled = true;

		// The battle pool is created in Awake, before any spawn or skill firing can happen.
		BattlePool.Create(gameObject);
	}
	
	private void OnEnable()
	{
		GameData.Instance.LoadAsynchronous(
			() =>
			{
				_assets = new BetterList<AssetEntry>();
				
				// The sound effects manager is created inside the data callback, so it exists only
				// after game data has loaded.
				SoundFXManager.Create();
				
				string prevAssetName = string.Empty;
				foreach (HeroData hero in GameData.Instance.HeroData.GetHeroData())
				{
                    // A hero adds a row only when its asset name differs from the hero before it,
                    // so adjacent heroes sharing a model give one entry.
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
				
				_unitListSizeRect = new Rect(0, 0, _unitListRect.width - 16, _assets.size * 24);
				
				//HACK: If we're supposed to spawn in a custom prefab, reload immediately if we find one in the level. This should prevent any spawning of invalid units before we get assets from the backend
				if (_spawnInPrefab)
				{ 
					Reload();
					_spawnInPrefab = null;
				}
				
				//HACK: Just cap the frame rate
				Application.targetFrameRate = 120;
			});
	}
	
	private void Reload()
	{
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

		// Soldier id 10 at level 2 is requested only while no target exists. The callback expects
		// the soldier to already carry a SubtargetLocator, initialises it, and places the soldier
		// at (0, 0, 5).
		if (_targetUnit == null)
		{
			SoldierAssetManager.Instance.GetSoldier (10, 2, GameAssetContext.Base,  (GameObject result, MobileUnitAssetManager.LoadedUnitInfo info) => {
					_targetUnit = result;
					_targetUnit.GetComponent<SubtargetLocator>().Initialize();
					_targetUnit.transform.position = new Vector3 (0f, 0f, 5f);
				});
		}
	}
	
	#endregion //Scene Loading
	
	private void SpawnInGrid()
	{
		string unitName = string.Empty;
		Vector3 gridExtents = new Vector3(.5f, .5f, 0);
		// Cell extents equal the asset's size in x and y. _grid keeps this vector, while the copy
		// below is moved into x-z for the centring offset.
		gridExtents *= _spawnInAsset.size * 2;
		_grid = new Grid (new Point2D(84, 84), gridExtents, Vector3.zero);
		
		//Calculate the amount to spawn in
		float sqrt = Mathf.Sqrt(_numberToSpawn);
		int width = Mathf.FloorToInt(sqrt);
		// Width is the floored root and height the ceiling. For 10 units, sqrt is 3.16, giving a 3
		// by 4 block, and the loop stops after the tenth cell.
		int height = Mathf.CeilToInt(sqrt);
		gridExtents.z = gridExtents.y;
		gridExtents.y = 0;
		// Negates WorldOrigin plus half the block's side. With 9 units of size 1, the added offset
		// is (1.5, 0, 1.5).
		Vector3 origin = -(_grid.WorldOrigin + gridExtents * sqrt * 0.5f);
		
		//Do the actual spawning
		float startTime = Time.realtimeSinceStartup;
		int numberSpawnedIn = 0;
		for (int i = 0; i < width; ++i)
		{
			for (int j = 0; j < height; ++j)
			{
				Point2D point = new Point2D(i, j);
				Vector3 position = GridUtil.TileCoordToWorldPoint(point, _grid, false, origin);
				
				if (_spawnInPrefab)
				{
					GameObject instance = (GameObject)Instantiate(_spawnInPrefab, position, Quaternion.identity);
					_instances.Add(instance);
				}
				else
				{
					// Each loaded unit is moved to its captured cell, given an initialised
					// SubtargetLocator (added if absent), and tracked. Prefab copies skip the
					// locator.
					Action<GameObject> postLoadCallback = (GameObject gameObj) => 
					{
						gameObj.transform.position = position;
						SubtargetLocator subtargetLocator = NGUITools.AddMissingComponent<SubtargetLocator>(gameObj);
						subtargetLocator.Initialize();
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
		// The text is rebuilt every frame, then the skill timer is advanced once per frame.
		_finalSummary.Clear();

		_finalSummary.Append(_loadingSummary);
		
		_finalSummary.AppendFormat ("MonoHeapSize: {0}\nMonoUsedSize: {1}\nTotalAllocated: {2}\nTotalReserved: {3}\n",
		                            Profiler.GetMonoHeapSize(),
		                            Profiler.GetMonoUsedSize(),
		                            Profiler.GetTotalAllocatedMemory(),
		                            Profiler.GetTotalReservedMemory());

        _performanceSummary.text = _finalSummary.ToString();
		_callbackTimer.Update();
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
		
		if (_showSelectAsset)
		{
			SelectNewAssetGUI();
		}
		else
		{
			_showSelectAsset = GUI.Button(_unitListRect, "Select New Asset");
		}
		
		// Uses the first spawned unit's skill player, so a hero must have loaded and the target
		// soldier must exist.
		if (GUI.Button(_buttonRect, "Spawn Skill")) {
			SpawnHeroSkill ();
		}
		
		if (GUI.Button(_attackButtonRect, "Play Attack")) 
		{
			// Looks for MeshAnimator on each instance's root object only, and skips instances
			// without one. _instances is created by the first Reload.
			foreach (var instance in _instances)
			{
				MeshAnimator animator = instance.GetComponent<MeshAnimator>();
				if(animator != null)
				{
					PlayAttack(animator);
				}
			}
		}
		
		if (GUI.Button(_dieButtonRect, "Play Die")) 
		{
			foreach (var instance in _instances)
			{
				MeshAnimator animator = instance.GetComponent<MeshAnimator>();
				if(animator != null)
				{
					PlayDie(animator);
				}
			}
		}
	}
	
	private void SelectNewAssetGUI()
	{
		_unitListScrollPosition = GUI.BeginScrollView(_unitListRect, _unitListScrollPosition, _unitListSizeRect);
		
		int selectedAsset = GUI.SelectionGrid(_unitListSizeRect, _selectedAsset, _assetNames, 1, GUI.skin.toggle);
		
		GUI.EndScrollView();
		
		// The starting -1 makes the first click a change. Reselecting the current row leaves the
		// list open.
		if (selectedAsset != _selectedAsset)
		{
			_selectedAsset = selectedAsset;
			_spawnInAsset = _assets[selectedAsset];
			_showSelectAsset = false;
			Reload();
		}
	}
	
	/// <summary>
	/// Wraps the target in a battle unit, then through reflection replaces the private
	/// callbackTimer field of the first instance's skill player with _callbackTimer, so that
	/// player's timed callbacks run off this scene's Update. It then fires a default HeroSkillData,
	/// an enhancement skill and a timed damage skill at the one wrapped target, logging when each
	/// hit callback runs.
	/// </summary>
	private void SpawnHeroSkill() 
	{
		BattleMobileTestUnit unit = new BattleMobileTestUnit (_targetUnit, _grid);
		
		MobileUnitSkillEffectPlayer skillPlayer = _instances [0].GetComponent<MobileUnitSkillEffectPlayer> ();
		// The field is found by its name as a string, so it must match the private field in
		// MobileUnitSkillEffectPlayer or GetField returns null.
		typeof(MobileUnitSkillEffectPlayer).GetField("callbackTimer", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(skillPlayer, _callbackTimer);
		skillPlayer.OnSkillFired (new HeroSkillData());
		List<IAttackableEntity> hitTargets = new List<IAttackableEntity> ();
		hitTargets.Add (unit);
		skillPlayer.FireEnhancementSkill (new HeroSkillEnhancementData (), hitTargets, () => Debug.Log("Enhancement skill hit"));
		
		HeroSkillTimedDamageData data = new HeroSkillTimedDamageData ();
		// Only Interval and RepeatCount are set; every other field keeps its default.
		data.Interval = 500;
		data.RepeatCount = 12;
		skillPlayer.FireTimeDamageSkill (data, hitTargets, () => Debug.Log("Timed damage skill hit"));
	}
	
	private void PlayAttack(MeshAnimator pAnimator)
	{
		pAnimator.Play ("Attack",false);
	}
	
	private void PlayDie(MeshAnimator pAnimator)
	{
		pAnimator.Play ("Die",false);
	}
	
	/// <summary>
	/// Battle unit wrapping the target soldier and grid. Every combat member is a no-op or a fixed
	/// value, and only HideUnit acts, by deactivating the scene object.
	/// </summary>
	public class BattleMobileTestUnit : AbstractBattleMobileUnit
	{
		public BattleMobileTestUnit (GameObject pSceneObject, Grid pGroundGrid) : base (pSceneObject, pGroundGrid)
		{
		}
		
		public override void Dispose ()
		{
			base.Dispose ();
		}
		
		public override void HitTarget (IAttackableEntity pEntity)
		{
            
		}

		public override void ReceiveDamage (Damage pDamage)
		{
		}

		public override void FacePoint (Point2D pPoint, Action pCallback)
		{
		}

		#region IBattleMobileUnit implementation
		public override float BaseMaxHealth
		{
			get {
				return 0f;
			}
		}

		public override string DebugName {
			get {
				return string.Empty;
			}
		}
		
		/// <summary>
		/// Range is 100, while health, absorption, interval and attack power are all zero.
		/// </summary>
		public override float Range {
			get {
				return 100;
			}
		}
		
		public override float DamageAbsorption {
			get {
				return 0;
			}
		}
		
		public override float AttackInterval {
			get {
				return 0;
			}
		}
		
		/// <summary>
		/// UnitType.Any is used both for movement and for attack targets.
		/// </summary>
		public override UnitType MoveType {
			get {
				return UnitType.Any;
			}
		}
		
		public override UnitType AttackTargetType {
			get {
				return UnitType.Any;
			}
		}

		public override bool IsDefender {
			get {
				return false;
			}
		}
		#endregion

		#region IAttackerUnit implementation

		/// <summary>
		/// There is no navigation environment or attribute modifier, so callers reading these get
		/// null.
		/// </summary>
		public override JALVEDOR.ZenriTia.AI.NavGridEnvironment NavEnvironment {
			get {
				return null;
			}
		}
		
		public override float AttackPower {
			get {
				return 0;
			}
		}
		
		public override JALVEDOR.ZenriTia.Data.AttackType AttackType {
			get {
				return JALVEDOR.ZenriTia.Data.AttackType.Hero;
			}
		}
		
		public override JALVEDOR.ZenriTia.Data.DefenseType DefenseType {
			get {
				return JALVEDOR.ZenriTia.Data.DefenseType.Hero;
			}
		}

		public override JALVEDOR.ZenriTia.Skill.IAttributeModifier AttributeModifier {
			get {
				return null;
			}
		}
		
		/// <summary>
		/// This auto property is never set here, so it stays false.
		/// </summary>
		public override bool IsPlayer { get; protected set; }
		
		public override void UpdateSharedData ()
		{
		}
		
		#endregion
		public override void HideUnit ()
		{
			this.SceneObject.SetActive (false);
		}
	}
	
	#endregion //GUI
	
	#region Asset
	
	/// <summary>
	/// Holds what a list row needs to request one unit; size scales the grid cell. Rows built in
	/// this scene are always Hero.
	/// </summary>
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
