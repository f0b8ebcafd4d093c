// Stand-in: namespaces of outside libraries (Chartboost, CodeStage Anti-Cheat, Photon, TNetSdk, Spine UI)
// that the game names in `using` lines without using a type from them. An empty namespace leaves no
// trace in the assembly, so each holds one internal marker class to exist for the game's using lines.
namespace Chartboost { internal static class NamespaceMarker { } }
namespace CodeStage.AntiCheat.Common { internal static class NamespaceMarker { } }
namespace ExitGames.Client.Photon { internal static class NamespaceMarker { } }
namespace TNetSdk { internal static class NamespaceMarker { } }
namespace UISpine { internal static class NamespaceMarker { } }
