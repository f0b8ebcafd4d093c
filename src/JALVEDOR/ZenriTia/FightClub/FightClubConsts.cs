/*
 * Holds constants shared by fight club code: position and team enums with counts derived from
 * them, sentinel opponent and report ids, hero limits and resource paths.
 */
namespace JALVEDOR.ZenriTia.FightClub
{
    public class FightClubConsts
    {
        public enum DeploymentPosition
        {
            Top,
            Center,
            Bottom,
        };

        /// <summary>
        /// Counts come from the enum names, so DeploymentPosition gives three and each count
        /// follows its enum if members change.
        /// </summary>
        public static readonly int DEPLOYMENT_POSITION_COUNT = System.Enum.GetNames(typeof(DeploymentPosition)).Length;

        public enum SubPosition
        {
            Front,
            Middle,
            Back,
        };

        public static readonly int SUB_POSITION_COUNT = System.Enum.GetNames(typeof(SubPosition)).Length;

        public enum Team
        {
            Attacker,
            Defender,
        };

        public static readonly int TEAM_COUNT = System.Enum.GetNames(typeof(Team)).Length;

        /// <summary>
        /// FightClubContext loads the defense HUD scene instead of the pre-battle HUD when the
        /// opponent id equals this value.
        /// </summary>
        public const long NO_OPPONENT = -1;

        public const long DUMMY_OPPONENT = -2;

        public const uint NO_REPORT = 0;

        public const int HERO_LIMIT_PER_SIDE = 6;

        public const float HERO_HEALTH_MULTIPLIER = 2.0f;

        public const string GRID_DEFINITION_PATH = "FightClub/fight_club_grid_definition";

        /// <summary>
        /// Each camera setup is loaded with Resources.Load as a WorldCameraSetup. The attacker and
        /// defender setups are tweened to after the loading screen hides and when the battle is
        /// about to end; the battle-start setup is used at camera setup and when the battle starts.
        /// </summary>
        public const string CAMERA_SETUP_AS_ATTACKER = "FightClub/camera_setup_attack";
        
        public const string CAMERA_SETUP_AS_DEFENDER = "FightClub/camera_setup_defense";

        public const string CAMERA_SETUP_AT_BATTLE_START = "FightClub/camera_setup_battle_start";
    }
}
