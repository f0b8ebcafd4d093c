/*
 * Fixed PvP limits: preparation and total battle durations, and caps on deployable troops and
 * heroes.
 */
namespace JALVEDOR.ZenriTia.PVP {
	public class PVPConsts{
		
		public const int PVP_PREPARATION_DURATION = 30;
		public const int PVP_BATTLE_TOTAL_DURATION = 240;
		public const int PVP_MAX_DEPLOYABLE_TROOPS = 240;
		public const int PVP_MAX_DEPLOYABLE_HEROS = 6;

        
    }
}
