using JALVEDOR.ZenriTia.Battle;
using Xunit;

namespace Tests.Modes
{
    /// <summary>The combat log of a battle result (defender losses; attacker losses; spells lost).</summary>
    public class BattleResultDataTests
    {
        private static BattleResultData Parse(string pLog)
        {
            sbyte[] bytes = new sbyte[pLog.Length + 3];
            for (int i = 0; i < pLog.Length; i++)
            {
                bytes[i] = (sbyte)pLog[i];
            }
            // Bytes after the terminator are ignored.
            bytes[pLog.Length + 1] = (sbyte)'9';
            BattleResultData result = new BattleResultData();
            result.ParseContents(bytes);
            return result;
        }

        [Fact]
        public void ParseContents_SplitsSidesSoldiersHeroesAndSpells()
        {
            BattleResultData result = Parse("5,3#201#5,4;;8#8,2;x;y");

            // Ids below 200 are soldiers, a missing count is one, a repeated id keeps the last count.
            Assert.Equal(4, result.DefenderSoldierLost[5]);
            Assert.Equal(1, result.DefenderHeroLost[201]);
            // The empty second section leaves the attacker side empty.
            Assert.Empty(result.AttackerSoldierLost);
            Assert.Empty(result.AttackerHeroLost);
            // Spells are listed one per entry, counts ignored.
            Assert.Equal(new[] { 8, 8 }, result.AttackerMagicLost);
        }
    }
}
