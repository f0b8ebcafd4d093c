/// <summary>
/// What GameConnectPop is showing: the connection, maintenance, update and quit prompts of the
/// start-up and the game server login.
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
