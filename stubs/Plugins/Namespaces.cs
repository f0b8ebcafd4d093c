// Stand-in: namespaces of outside libraries (Chartboost, CodeStage Anti-Cheat, Photon, TNetSdk, Spine UI)
// that the game names in `using` lines without using a type from them.
namespace Chartboost { }
namespace CodeStage.AntiCheat.Common { }
namespace ExitGames.Client.Photon { }
namespace TNetSdk { }
namespace UISpine { }
