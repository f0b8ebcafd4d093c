// Stand-in for the Unity engine: namespaces the game names in `using` lines without using a type from them.
// A namespace exists in a compiled assembly only through a type, hence the marker classes.
namespace UnityEngine.EventSystems { internal static class NamespaceMarker { } }
namespace UnityEngine.UI { internal static class NamespaceMarker { } }
