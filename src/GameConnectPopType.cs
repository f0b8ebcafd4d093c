/// <summary>
/// Which message the connection popup (GameConnectPop) shows, and so which buttons it offers.
/// </summary>
public enum GameConnectPopType
{
	None,
	NoInternet,
	Reconnect,
	Maintenance,
	ForceUpdate,
	RecommendUpdate,
	Advertising,
	QuitGame,
	GameServerLoginFailed,
}
