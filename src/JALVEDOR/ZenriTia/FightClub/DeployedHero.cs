/*
 * Pairs a deployed fight-club unit with its lane and depth position.
 */
namespace JALVEDOR.ZenriTia.FightClub
{
    public struct DeployedHero
    {
        public FightClubMobileUnit hero;
        public FightClubConsts.DeploymentPosition lane;
        public FightClubConsts.SubPosition depth;
    }
}
