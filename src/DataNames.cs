/// <summary>
/// DataCenter keys of the player's and training center's shared data, the same strings as the
/// constants in PlayerData and TrainingCenterSharedData that the screens read them by.
/// </summary>
public static class DataNames
{
	public const string PlayerSharedData = "JALVEDOR.SharedData.PlayerData";
	public const string PlayerWorkers = "JALVEDOR.SharedData.PLAYER_WORKERS_ID";
	public const string PlayerProtection = "JALVEDOR.SharedData.PLAYER_PROTECTION";
	public const string PlayerHonorHire = "JALVEDOR.SharedData.PPLAYER_HONOR_HIRE";
	public const string TrainingCenterData = "JALVEDOR.SharedData.TrainingCenterSharedData.Data";
	public const string TrainingCenterSoldierUpgradedData = "JALVEDOR.SharedData.TrainingCenterSharedData.SoldierUpgradedData";
}
