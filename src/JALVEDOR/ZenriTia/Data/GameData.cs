/*
 * Holds the single GameData instance, created on first access, whose table properties stay null
 * until LoadAsynchronous fills them. LoadAsynchronous reads every table in a fixed order through
 * ReadText, assigning each bag and then loading it. It loads the texts through LanguageSystem
 * unless LoadText has already run, and only then sets IsLoaded. A missing file makes ReadText
 * throw out of LoadAsynchronous, leaving IsLoaded false and the tables read so far in place. Other
 * code, such as ConsortiaAllData.Create, reads these bags and so must run after loading.
 */
using System;
using UnityEngine;
using JALVEDOR.ZenriTia.Language;
using JALVEDOR.ZenriTia.Managers;

namespace JALVEDOR.ZenriTia.Data
{
	/// <summary>
	/// Every table of game data. Each table is one plain XML file (JSON for the sound channels)
	/// under Resources/GameData, read as a TextAsset. Loading runs to the end inside
	/// LoadAsynchronous, so IsLoaded is true and the callback has run when it returns.
	/// </summary>
	public class GameData
	{
		/// <summary>
		/// A path inside a Resources folder, used as a prefix for Resources.Load. It needs the
		/// trailing slash because file names are appended to it directly.
		/// </summary>
		public const string DATA_FOLDER = "GameData/";

		private static GameData instance;

		public static GameData Instance
		{
			get
			{
				// Creating the instance loads nothing; tables arrive only through
				// LoadAsynchronous.
				if (instance == null)
				{
					instance = new GameData();
				}
				return instance;
			}
		}

		/// <summary>
		/// HasLoadingStarted becomes true on entry to LoadAsynchronous even if loading then throws,
		/// while IsLoaded stays false until everything has loaded.
		/// </summary>
		public bool IsLoaded { get; private set; }
		public bool HasLoadingStarted { get; private set; }

		public BuildingDataBag BuildingData { get; private set; }
		public SoldierDataBag SoldierData { get; private set; }
		public HeroDataBag HeroData { get; private set; }
		public HeroSkillDataBag HeroSkillData { get; private set; }
		public HeroSkillLevelsDataBag HeroSkillLevelsData { get; private set; }
		public HeroLevelsDataBag HeroLevelsData { get; private set; }
		public HeroTalentDataBag HeroTalentData { get; private set; }
		public TalentIndexingDataBag TalentIndexingData { get; private set; }
		public HeroHonorLotteryDataBag HeroHonorLotteryData { get; private set; }
		public MagicDataBag MagicData { get; private set; }
		public BuildingBindHeroDataBag BuildingBindHeroData { get; private set; }
		public DestroyedBuildingBag DestroyedBuildingdata { get; private set; }
		public DungenDataBag DungenData { get; private set; }
		public DefensiveBattleDataBag DefensiveBattleData { get; private set; }
		public HeroInvadeDataBag HeroInvadeData { get; private set; }
		public ArenaRoadDataBag ArenaRoadData { get; private set; }
		public NewGuideDataBag NewGuideData { get; private set; }
		public GangDataBag GangData { get; private set; }
		public CorpsDataBag CorpsData { get; private set; }
		public ReputationRankDataBag ReputationRankData { get; private set; }
		public RacingRewardDataBag RacingRewardData { get; private set; }
		public AchievementDataBag AchievementData { get; private set; }
		public AttackRatioTable AttackRatio { get; private set; }
		public ShopDataBag ShopData { get; private set; }
		public CashRewardDataBag CashRewardData { get; private set; }
		public DailyLoginDataBag DailyLoginData { get; private set; }
		public ExchangeChipDataBag ExchangeChipData { get; private set; }
		public SoundFXChannelData soundFXChannelData { get; private set; }
		/// <summary>
		/// The texts of the current language; null until LoadText or LoadAsynchronous has run.
		/// </summary>
		public TextDataBag Textdata { get; private set; }

		/// <summary>
		/// Loads every table once (later calls only run the callback), then calls pOnLoaded.
		/// The texts are loaded too, in the language system's language (its default when none was
		/// set), when it has not loaded them yet.
		/// </summary>
		public void LoadAsynchronous(Action pOnLoaded = null)
		{
			// Set before any reading, so it stays true even when a file read below throws.
			HasLoadingStarted = true;
			// Prevents repeated calls from reloading; they just run the callback.
			if (!IsLoaded)
			{
				// Each bag is assigned before its file is read, so a throwing read leaves that bag
				// set but empty and every later bag null.
				BuildingData = new BuildingDataBag();
				BuildingData.LoadFromXML(ReadText("Buildings"));
				SoldierData = new SoldierDataBag();
				SoldierData.LoadFromXML(ReadText("Soldiers"));
				HeroData = new HeroDataBag();
				HeroData.LoadFromXML(ReadText("Heroes"));
				HeroSkillData = new HeroSkillDataBag();
				HeroSkillData.LoadFromXML(ReadText("HeroSkills"));
				HeroSkillLevelsData = new HeroSkillLevelsDataBag();
				HeroSkillLevelsData.LoadFromXML(ReadText("HeroSkillLevels"));
				HeroLevelsData = new HeroLevelsDataBag();
				HeroLevelsData.LoadFromXML(ReadText("HeroLevels"));
				HeroTalentData = new HeroTalentDataBag();
				HeroTalentData.LoadFromXML(ReadText("HeroTalents"));
				TalentIndexingData = new TalentIndexingDataBag();
				TalentIndexingData.LoadFromXML(ReadText("TalentIndexing"));
				HeroHonorLotteryData = new HeroHonorLotteryDataBag();
				HeroHonorLotteryData.LoadFromXML(ReadText("HeroHonorLottery"));
				MagicData = new MagicDataBag();
				MagicData.LoadFromXML(ReadText("Magic"));
				BuildingBindHeroData = new BuildingBindHeroDataBag();
				BuildingBindHeroData.LoadFromXML(ReadText("BuildingBindHero"));
				DestroyedBuildingdata = new DestroyedBuildingBag();
				DestroyedBuildingdata.LoadFromXML(ReadText("DestroyedBuildings"));
				DungenData = new DungenDataBag();
				DungenData.LoadFromXML(ReadText("Dungeons"));
				DefensiveBattleData = new DefensiveBattleDataBag();
				DefensiveBattleData.LoadFromXML(ReadText("DefensiveBattle"));
				HeroInvadeData = new HeroInvadeDataBag();
				HeroInvadeData.LoadFromXML(ReadText("HeroInvade"));
				ArenaRoadData = new ArenaRoadDataBag();
				ArenaRoadData.LoadFromXML(ReadText("ArenaRoads"));
				NewGuideData = new NewGuideDataBag();
				NewGuideData.LoadFromXML(ReadText("NewGuide"));
				GangData = new GangDataBag();
				GangData.LoadFromXML(ReadText("Gang"));
				// ConsortiaAllData.Create reads this bag, so it must run after this point.
				CorpsData = new CorpsDataBag();
				CorpsData.LoadFromXML(ReadText("Corps"));
				// ReputationTitleBufferProcessor looks up reputation ranks in this bag by battle
				// power.
				ReputationRankData = new ReputationRankDataBag();
				ReputationRankData.LoadFromXML(ReadText("ReputationRank"));
				RacingRewardData = new RacingRewardDataBag();
				RacingRewardData.LoadFromXML(ReadText("RacingReward"));
				AchievementData = new AchievementDataBag();
				AchievementData.LoadFromXML(ReadText("Achievements"));
				AttackRatio = new AttackRatioTable();
				AttackRatio.LoadFromXML(ReadText("AttackRatio"));
				ShopData = new ShopDataBag();
				ShopData.LoadFromXML(ReadText("Shop"));
				CashRewardData = new CashRewardDataBag();
				CashRewardData.LoadFromXML(ReadText("CashReward"));
				DailyLoginData = new DailyLoginDataBag();
				DailyLoginData.LoadFromXML(ReadText("DailyLogin"));
				ExchangeChipData = new ExchangeChipDataBag();
				ExchangeChipData.LoadFromXML(ReadText("ExchangeChip"));
				// Unlike the other tables, this one is built by a static Deserialize call instead
				// of being created and then loaded.
				soundFXChannelData = SoundFXChannelData.Deserialize(ReadText("SoundFXChannels"));
				// Skipped when LoadText has already run, so a language loaded earlier is kept.
				if (Textdata == null)
				{
					LanguageSystem.Instance.SetDefaultLanguage();
					LoadText(LanguageSystem.Instance.Language);
				}
				// Set only after every table and the texts have loaded; after an exception it
				// stays false, so the next call retries the whole load.
				IsLoaded = true;
			}
			// Runs on every call, including calls made after loading has already finished.
			if (pOnLoaded != null)
			{
				pOnLoaded();
			}
		}

		/// <summary>
		/// Replaces the texts with those of pLanguage (file Text_&lt;language&gt;).
		/// </summary>
		public void LoadText(string pLanguage)
		{
			// The texts are built in a local first, so a missing file throws before anything is
			// assigned and the previous Textdata stays in place.
			TextDataBag lTexts = new TextDataBag();
			// Example: pLanguage "en" reads Resources/GameData/Text_en.
			lTexts.LoadFromXML(ReadText("Text_" + pLanguage));
			Textdata = lTexts;
		}

		/// <summary>
		/// The text of Resources/GameData/pName. A missing file throws FileNotFoundException.
		/// </summary>
		public static string ReadText(string pName)
		{
			// The null check covers both a missing file, for which Resources.Load returns null,
			// and an asset that is not a TextAsset, for which the as cast gives null.
			TextAsset lAsset = Resources.Load(DATA_FOLDER + pName) as TextAsset;
			if (lAsset == null)
			{
				throw new System.IO.FileNotFoundException("Game data file missing: Resources/" + DATA_FOLDER + pName);
			}
			return lAsset.text;
		}
	}
}
