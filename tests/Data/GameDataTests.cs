/*
 * Loads the shipped game data through the GameData singleton and checks that each data bag answers
 * its lookups: texts, buildings, soldiers, heroes, modes, gang and shop. Two tests look for text
 * ids without an entry, by scanning the source tree and the XML tables, and they find the
 * repository root by walking up from the test binaries. XmlParsingTests checks the XmlHelper
 * attribute readers, the XmlAttributeProcessor and the exceptions the parsers throw on malformed
 * tables, using small XML strings parsed in memory. An unknown text id reads as "#" followed by
 * the id, and the text tests detect a missing entry by comparing against that form.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml;
using JALVEDOR.ZenriTia.Data;
using JALVEDOR.ZenriTia.Language;
using JALVEDOR.ZenriTia.UI;
using Xunit;

namespace Tests.Data
{
    /// <summary>The shipped game data loads through GameData and each bag answers its lookups. In the Engine collection: an
    /// engine test points Resources at another folder for a while.</summary>
    [Collection("Engine")]
    public class GameDataTests
    {
        /// <summary>
        /// Static, so every test in this class takes the same lock around LoadAsynchronous.
        /// </summary>
        private static readonly object loadLock = new object();

        /// <summary>
        /// Loads before every lookup and returns the singleton. The tests rely on the load having
        /// finished by the time LoadAsynchronous returns.
        /// </summary>
        private static GameData Data()
        {
            lock (loadLock)
            {
                GameData.Instance.LoadAsynchronous();
            }
            return GameData.Instance;
        }

        [Fact]
        public void LoadingRunsTheCallbackWithEveryBagFilled()
        {
            bool called = false;
            lock (loadLock)
            {
                // The assert that follows shows the callback has already run when the call
                // returns, so this load completes synchronously.
                GameData.Instance.LoadAsynchronous(() => called = true);
            }
            GameData data = GameData.Instance;
            Assert.True(called && data.IsLoaded && data.HasLoadingStarted);
            Assert.Equal("Connecting to the server...", TextHelper.GetText(540));
            // An id with no entry comes back as "#" plus the id. EveryTextIdTheCodeNamesHasAnEntry
            // relies on this form to spot missing entries.
            Assert.Equal("#123456", TextHelper.GetText(123456));
            Assert.Equal("Traps", TextHelper.GetPluralText(10023, 2));
            Assert.Equal("3/5", TextHelper.GetDividedText(3, 5));
            Assert.NotNull(data.soundFXChannelData.GetAllChannels());
            // The coroutine is driven by hand with MoveNext until it ends, so no engine loop is
            // needed. Afterwards the language is "en".
            IEnumerator reload = LanguageSystem.Instance.ReloadLanguageCoroutine(null);
            while (reload.MoveNext()) { }
            Assert.Equal("en", LanguageSystem.Instance.Language);
            Assert.Equal("OK", data.Textdata.GetTextEntry(1).Text);
        }

        /// <summary>
        /// Every text id the code names with a literal (a text call's first argument, a text id constant, the enums that
        /// are text ids) has an entry: a missing one shows as "#id" on its screen.
        /// </summary>
        [Fact]
        public void EveryTextIdTheCodeNamesHasAnEntry()
        {
            TextDataBag texts = Data().Textdata;
            // Group 1 captures a number literal given as the first argument of a text call, as in
            // GetText(540) giving 540. Group 2 captures a literal assigned to an int whose name
            // contains TEXT, TID or MESSAGE_INDEX, or to a name ending in TextID or TitleId. The
            // lookahead drops int names ending in BASE, so "int TEXT_BASE = 1000;" is not taken as
            // an id.
            var literal = new Regex(@"(?:GetText\w*|GetFormattedText|GetPluralText|SetTitleToTextEntry|SetErrorMessage|SetAttributeUI)\s*\(\s*(\d+)"
                + @"|(?:int\s+(?!\w*BASE\b)\w*(?:TEXT|TID|MESSAGE_INDEX)\w*|\w*(?:TextID|TitleId))\s*=\s*(\d+)\s*;");
            // Whichever group matched gives the id. Enum values under 1000 are dropped before they
            // join the list, and Distinct keeps one copy of each id.
            var named = Directory.GetFiles(Path.Combine(Root(), "src"), "*.cs", SearchOption.AllDirectories)
                .SelectMany(f => literal.Matches(File.ReadAllText(f)).Select(m => int.Parse(m.Groups[1].Success ? m.Groups[1].Value : m.Groups[2].Value)))
                .Concat(new[] { typeof(TextId), typeof(TextEvents.EVENT_ZENRITIA_TARGETMENUSECTION), typeof(JALVEDOR.ZenriTia.SharedData.DailyLoginItemState), typeof(MagicDataItem.MagicAttribute) }
                    .SelectMany(t => Enum.GetValues(t).Cast<object>().Select(Convert.ToInt32)).Where(i => i >= 1000))
                .Distinct().ToList();
            // Guards against a regex that silently stops matching: an empty or tiny list would
            // otherwise pass the next check.
            Assert.True(named.Count > 250);
            Assert.Empty(named.Where(i => texts.GetTextEntry(i).Text == "#" + i));
        }

        /// <summary>
        /// The ids the code computes (tutorial page texts, hero career names) and the ids the buildings' and gang's tables
        /// name have an entry each, and no two of these name one id: a shared id reads another screen's meaning.
        /// </summary>
        [Fact]
        public void ComputedAndTableTextIdsEachHaveTheirOwnEntry()
        {
            TextDataBag texts = Data().Textdata;
            string folder = Path.Combine(Root(), "Assets", "Resources", "GameData");
            // Created without running its constructor; only the page count and page data methods
            // are called on it.
            var tutorial = (JALVEDOR.ZenriTia.Tutorial.TutorialManager)System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(typeof(JALVEDOR.ZenriTia.Tutorial.TutorialManager));
            // Each id is paired with a label for its source. A career id is 1600 plus the Career
            // attribute, so Career="3" gives 1603. For Buildings.xml and Gang.xml the label is the
            // file name plus the attribute name (NameId, NameID, TextId or TextID).
            var ids = Enumerable.Range(1, tutorial.GetTotalPagesCount()).Select(tutorial.GetTutorialPageData)
                .SelectMany(p => new[] { ("tutorial top", p.TopTextID), ("tutorial bottom", p.BottomTextID) })
                .Concat(Regex.Matches(File.ReadAllText(Path.Combine(folder, "Heroes.xml")), @"Career=""(\d+)""").Select(m => ("career", 1600 + int.Parse(m.Groups[1].Value))))
                .Concat(new[] { "Buildings.xml", "Gang.xml" }.SelectMany(f => Regex.Matches(File.ReadAllText(Path.Combine(folder, f)), @"((?:Name|Text)I[dD])=""(\d+)""")
                    .Select(m => (f + m.Groups[1].Value, int.Parse(m.Groups[2].Value)))))
                .Distinct().ToList();
            Assert.Empty(ids.Where(i => texts.GetTextEntry(i.Item2).Text == "#" + i.Item2));
            // Any id shared by two labels, for example a tutorial page text also used as a career
            // name, forms a group of two or more and fails the test.
            Assert.Empty(ids.GroupBy(i => i.Item2).Where(g => g.Count() > 1));
        }

        /// <summary>
        /// Walks up from the test binary folder to the first ancestor holding src/JALVEDOR. If no
        /// ancestor holds it, root becomes null past the top folder and reading FullName throws a
        /// NullReferenceException.
        /// </summary>
        private static string Root()
        {
            DirectoryInfo root = new DirectoryInfo(AppContext.BaseDirectory);
            while (!Directory.Exists(Path.Combine(root.FullName, "src", "JALVEDOR")))
            {
                root = root.Parent;
            }
            return root.FullName;
        }

        [Fact]
        public void BuildingsAnswerByIdLevelAndType()
        {
            BuildingDataBag bag = Data().BuildingData;
            Assert.Equal("archertower_2", bag.GetBuildingLevelData(9, 1).AssetName);
            Assert.Equal(20, bag.GetBuildingLevelCount(1));
            Assert.Equal(2, bag.GetTownHallData().Levels[0].GetBuildingQuantity(4));
            Assert.Contains(10, bag.GetNewBuildingsListForNextTownHallLevel(0));
            Assert.Equal(TargetPhysicalTypeFlags.Ground, bag.GetBombTrapData().Levels[0].TargetingFilter);
            Assert.Equal(17, (int)bag.GetArcherTowerData().Levels[1].DefenseAttack);
            Assert.Equal(2, bag.GetDebrisData(201).Levels[0].GemProbabilities.Length);
            Assert.NotNull(bag.GetBaseBuildingDataById(1000));
            Assert.Null(bag.GetBaseBuildingDataById(19));
        }

        [Theory]
        [InlineData(23, BuildingDataBag.BuildingType.HereBeGangsters)]
        [InlineData(150, BuildingDataBag.BuildingType.Decoration)]
        [InlineData(250, BuildingDataBag.BuildingType.Debris)]
        [InlineData(1000, BuildingDataBag.BuildingType.FightClub)]
        [InlineData(300, BuildingDataBag.BuildingType.Unkown)]
        public void BuildingTypeRanges(int pId, BuildingDataBag.BuildingType pType)
        {
            // The type follows from the id alone, with no data loaded: 23, 150, 250, 1000 and 300
            // fall into the five cases listed above.
            Assert.Equal(pType, BuildingDataBag.GetBuildingType(pId));
        }

        [Fact]
        public void SoldierLevelsAreIndexedFromZeroAndClamped()
        {
            SoldierDataBag bag = Data().SoldierData;
            // The level argument counts from zero: index 1 gives level 2, an index past the last
            // (9) returns the last level (3), and an unknown soldier (99) gives null.
            Assert.Equal(2, bag.GetSoldierLevelData(2, 1).Level);
            Assert.Equal(3, bag.GetSoldierLevelData(2, 9).Level);
            Assert.Null(bag.GetSoldierLevelData(99, 0));
            SoldierData bomber = bag.GetSoldierData(3);
            Assert.Equal(2, bomber.SoldierDependency.SoldierId);
            Assert.Equal(UnitType.Ground, bomber.Move_Type);
            Assert.Equal(12, bag.SoldierData.Length);
        }

        [Fact]
        public void HeroesSkillsAndTalents()
        {
            GameData data = Data();
            HeroData candy = data.HeroData.GetHeroData(101);
            Assert.Null(data.HeroData.GetHeroData(999));
            Assert.Equal(102, candy.NextId);
            // Each level above the first adds 40 HP, so level 3 has the base HP plus 80.
            Assert.Equal(candy.HP + 2 * 40, HeroData.AtLevel(candy, 3).HP);
            int skillId = data.HeroSkillData.GetSkillIDByMarkAndLevel(candy.Skill1, 2);
            Assert.Equal(HeroSkillBufferData.BufferType.AttackPower, data.HeroSkillData.GetSkillData(skillId).Buffer.Type[0]);
            Assert.Equal(180, data.HeroSkillData.GetSkillData(202).Enhance.ActionValues[0]);
            // An unknown mark and level pair yields -1 rather than an exception.
            Assert.Equal(-1, data.HeroSkillData.GetSkillIDByMarkAndLevel(1, 9));
            Assert.Equal(5, data.HeroSkillData.GetSkillLevelCountForMark(3));
            // Green heroes level their skill on the base thresholds; blue ones need 1.5 times as much.
            Assert.Equal(3, HeroSkillLevelsDataBag.GetSkillLevel(300, HeroQuality.Green));
            // Green reaches skill level 3 at 300 exp. Blue needs 300 × 1.5 = 450 for level 3, so
            // 300 exp only gets a blue hero to level 2.
            Assert.Equal(2, HeroSkillLevelsDataBag.GetSkillLevel(300, HeroQuality.Blue));
            Assert.Equal(450, HeroSkillLevelsDataBag.GetSkillExpForSkillLevel(3, HeroQuality.Blue));
            Assert.Equal(250, data.HeroLevelsData.GetHeroLevelsData(2).Exp);
            HeroTalentData revive = data.HeroTalentData.GetHeroTalentDataByIdFromServer(1);
            Assert.IsType<ReviveTalentData>(revive);
            Assert.Equal(HeroTalentTrigger.Dying, revive.TriggerMoment);
            Assert.Null(data.HeroTalentData.GetHeroTalentDataByIdFromServer(999));
            Assert.Equal(400, data.HeroHonorLotteryData.GetHireHonorCost(2));
            Assert.Equal(800, data.HeroHonorLotteryData.GetHireHonorCost(50));
        }

        [Fact]
        public void ModesMissionsGangAndGarrison()
        {
            GameData data = Data();
            Assert.Equal(2, data.DefensiveBattleData.GetTopEnterTierLevel(6));
            Assert.Equal(3, data.DefensiveBattleData.DungenNum);
            Assert.Equal(500, data.HeroInvadeData.GetFirstTierData().NeedPower);
            Assert.Equal(3, data.HeroInvadeData.GetTopEnterTierLevel(7));
            // A bag that was never loaded answers -1 for a story id.
            Assert.Equal(-1, new HereBeGangstersDataBag().GetStoryID(1));
            // GetAttribute returns the stored value as the requested type. The mission type is
            // kept as an int, so the enum is cast to compare.
            Assert.Equal((int)MissionType.BOSS, data.DungenData.GetDungeonBattle(3).GetAttribute<int>(EctypeItemData.EctypeItemAttribute.Type));
            // A mission without limit ids reads as an empty array, not null.
            Assert.Empty(data.DungenData.GetDungeonBattle(1).GetAttribute<int[]>(EctypeItemData.EctypeItemAttribute.LimitID));
            Assert.Equal(2, data.GangData.FlagsData.GetFlagDataByMagicIDandLevel(101, 2).ID);
            Assert.Equal(3, data.GangData.FlagsData.GetFlagLevelCount(101));
            Assert.Equal(20, data.GangData.LevelsData.GetLevelDataByLevel(2).LeaguerNum);
            Assert.Equal(2, data.BuildingBindHeroData.GetEffectLevelFromEXP(600));
            Assert.NotNull(data.BuildingBindHeroData.GetTowerBindHeroEffectByLevel(18, 2, 1));
            Assert.Equal(102, data.MagicData.GetMagicDataItem(102).SkillID);
        }

        [Fact]
        public void ShopKeepsHolidayItemsOutWhileTheSeasonIsUnknown()
        {
            Assert.Equal(new[] { 101 }, Data().ShopData.getBuildingCategoryBuildingIDs(3));
            Assert.Equal(8, Data().ShopData.getBuildingCategoryBuildingIDs(1).Length);
        }
    }

    /// <summary>The attribute reading rules the parsers rest on, and the parsers' error paths.</summary>
    public class XmlParsingTests
    {
        /// <summary>
        /// Parses the string as a whole document and returns its root element, which holds the
        /// attributes under test.
        /// </summary>
        private static XmlElement Elem(string pXml)
        {
            var doc = new XmlDocument();
            doc.LoadXml(pXml);
            return doc.DocumentElement;
        }

        [Fact]
        public void AttributesFallBackToDefaultsAndParseLists()
        {
            XmlElement e = Elem("<L A=\"\" B=\"1\" C=\"5,3\" D=\"1,2;3,4\" E=\"1,2,3,4\" F=\"GroundSoldiers, Walls\" G=\"150\"/>");
            // An empty attribute counts as absent, so the default 7 is returned.
            Assert.Equal(7, XmlHelper.ReadIntegerAttribute(e, "A", 7));
            Assert.True(XmlHelper.ReadBooleanAttribute(e, "B", false));
            Assert.Equal(new[] { 5, 3 }, XmlHelper.ReadIntegerArrayAttribute(e, "C"));
            Assert.Null(XmlHelper.ReadIntegerArrayAttribute(e, "Missing"));
            // "1,2;3,4" and the flat "1,2,3,4" both read as the same 2 by 2 array when 2 columns
            // are given; element [1,1] is 4.
            Assert.Equal(XmlHelper.ReadInteger2DArrayAttribute(e, "D", 2), XmlHelper.ReadInteger2DArrayAttribute(e, "E", 2));
            Assert.Equal(4, XmlHelper.ReadInteger2DArrayAttribute(e, "D", 2)[1, 1]);
            Assert.Equal(TargetPhysicalTypeFlags.GroundSoldiers | TargetPhysicalTypeFlags.Walls, XmlHelper.ReadEnumFlagsArrayAttribute<TargetPhysicalTypeFlags>(e, "F"));
            // The stored integer is scaled by the factor: 150 × 0.01 = 1.5.
            Assert.Equal(1.5f, XmlHelper.ReadFixedPointAttribute(e, "G", 0.01f, 0), 3);
            // Two values ("5,3") cannot fill rows of 3 columns, so the read throws a
            // FormatException.
            Assert.Throws<FormatException>(() => XmlHelper.ReadInteger2DArrayAttribute(e, "C", 3));
            Assert.Throws<FormatException>(() => XmlHelper.ReadIntegerAttribute(Elem("<L A=\"x\"/>"), "A"));
        }

        [Fact]
        public void AttributeProcessorBoxesTheRegisteredTypeAndLeavesOutMissingRequired()
        {
            // ID is registered without a default, LimitID with an empty array and P with 0f.
            var processor = new XmlAttributeProcessor<EctypeItemData.EctypeItemAttribute>();
            processor.AddAttributeInfo(EctypeItemData.EctypeItemAttribute.ID, "ID", typeof(int));
            processor.AddAttributeInfo(EctypeItemData.EctypeItemAttribute.LimitID, "LimitID", typeof(int[]), new int[0]);
            processor.AddAttributeInfo(EctypeItemData.EctypeItemAttribute.ProbabilityChip, "P", typeof(float), 0f);
            var values = processor.ProcessXmlElement(Elem("<L LimitID=\"4,5\" P=\"\"/>"));
            // A required attribute that is absent is left out of the result rather than filled
            // with a value.
            Assert.False(values.ContainsKey(EctypeItemData.EctypeItemAttribute.ID));
            Assert.Equal(new[] { 4, 5 }, (int[])values[EctypeItemData.EctypeItemAttribute.LimitID]);
            // An empty P falls back to its default 0f.
            Assert.Equal(0f, (float)values[EctypeItemData.EctypeItemAttribute.ProbabilityChip]);
            // Registering long, a type the processor doesn't read, fails at registration time,
            // before any element is processed.
            Assert.Throws<NotSupportedException>(() => processor.AddAttributeInfo(EctypeItemData.EctypeItemAttribute.Gold, "Gold", typeof(long)));
        }

        [Fact]
        public void ParsersRejectBrokenTables()
        {
            // Each table lacks attributes its parser needs. The test pins the exception type each
            // parser throws for its own malformed table.
            Assert.Throws<IndexOutOfRangeException>(() => new SoldierDataBag().LoadFromXML("<S><List Id=\"2\"/></S>"));
            Assert.Throws<NullReferenceException>(() => new HeroTalentDataBag().LoadFromXML("<T><List Id=\"1\" Talent_Type=\"9\"/></T>"));
            Assert.Throws<ArgumentOutOfRangeException>(() => new HeroSkillLevelsDataBag().LoadFromXML("<H><List Level=\"1\"/></H>"));
            Assert.Throws<FormatException>(() => new BuildingDataBag().LoadFromXML("<B><Building Id=\"9\"><List Lvl=\"1\"/></Building></B>"));
            Assert.Throws<IndexOutOfRangeException>(() => new HeroLevelsDataBag().LoadFromXML("<H><List Level=\"3\" Exp=\"0\"/></H>"));
        }
    }
}
