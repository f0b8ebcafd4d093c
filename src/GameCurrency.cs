/// <summary>
/// The store currency of the player's platform account.
/// </summary>
public enum GameCurrency
{
	USD,
	CAD,
	TWD,
	EUR,
	RUB,
}
