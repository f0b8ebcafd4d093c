using JALVEDOR.NC;

namespace JALVEDOR.GameConfiguration
{
	/// <summary>
	/// Player view keys as the debug menu names them; each holds the literal that
	/// PlayerViewGameSceneContextManager listens to.
	/// </summary>
	[NotificationKeyContainer]
	public static class PlayerViewContext
	{
		public const string REQUEST_ATTACK_PLAYER_BASE_FROM_OWN_BASE = "JALVEDOR.NC.Context.PlayerViewContext.PLAYERVIEW_CONTEXT_REQUEST_ATTACK_PLAYER_BASE_FROM_OWN_BASE";
	}
}
