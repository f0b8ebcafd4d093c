/*
 * Holds shared replay constants: the playback frame rate, the expected battle length in frames,
 * team and battle-type enums, and string keys for synchronized battle data.
 */
namespace JALVEDOR.ZenriTia.Replay
{

    public class ReplayConstants
    {
        public const int FRAMES_PER_SECOND = 30;
        /// <summary>
        /// 3600*2 is 7200 frames, which at 30 frames per second is 240 seconds.
        /// </summary>
        public const int EXPECTED_BATTLE_FRAME_NUMBER = 3600*2;

        public enum Team
        {
            Attacker,
            Defender
        }

        public enum BattleType
        {
            PvP,
            FightClub
        }

        /// <summary>
        /// These are readonly statics rather than consts, so code in other assemblies reads the
        /// value at run time instead of a copy fixed at compile time.
        /// </summary>
        public static readonly string SYNCH_TIME = "SYNCH_TIME";
        public static readonly string SYNCH_DELTA_TIME = "SYNCH_DELTA_TIME";
        public static readonly string SYNCH_MOBILE_UNIT_POSITION = "SYNCH_MOBILE_UNIT_POSITION";
        public static readonly string SYNCH_MOBILE_UNIT_HEALTH = "SYNCH_MOBILE_UNIT_HEALTH";
        public static readonly string SYNCH_MOBILE_UNIT_HIT = "SYNCH_MOBILE_UNIT_HIT";
        public static readonly string SYNCH_MOBILE_UNIT_STATE = "SYNCH_MOBILE_UNIT_HITTING_STATE";
        public static readonly string SYNCH_MOBILE_UNIT_FRAME_UPDATE = "SYNCH_ATTACKERS_FRAME_UPDATE";
        public static readonly string SYNCH_DEFENDERS_ORDERING = "SYNCH_DEFENDERS_ORDERING";
        public static readonly string SYNCH_DEFENDER_TARGET_FOUND = "SYNCH_DEFENDER_TARGET_FOUND";
        public static readonly string SYNCH_BUILDING_HEALTH = "SYNCH_BUILDING_HEALTH";
        public static readonly string SYNCH_MAGIC_PRE_STARTED = "SYNCH_MAGIC_PRE_STARTED";
    }

} //end of JALVEDOR.ZenriTia.Replay
