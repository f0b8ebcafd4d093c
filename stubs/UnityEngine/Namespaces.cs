// Stand-in for the Unity engine: namespaces the game names in `using` lines without using a type from them.
namespace UnityEngine.EventSystems { }
namespace UnityEngine.UI { }
