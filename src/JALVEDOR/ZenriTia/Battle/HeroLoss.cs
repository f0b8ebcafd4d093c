/*
 * An immutable pair of hero type and level, set only through the constructor.
 */
namespace JALVEDOR.ZenriTia.Battle
{
    public struct HeroLoss
    {
        public readonly int heroType;
        public readonly int level;

        public HeroLoss(int pHeroType, int pLevel)
        {
            heroType = pHeroType;
            level = pLevel;
        }
    }
}
