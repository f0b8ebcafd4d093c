/*
 * Asset holding one set of scene names for each of four themes: regular, Halloween, Christmas and
 * Valentine's. Each set names the scenes for player base, player view, PvP, mission and arena, and
 * callers pick a set and read its properties.
 */
namespace JALVEDOR.ZenriTia {
    using UnityEngine;

    public class EnvironmentSceneDefinition: ScriptableObject {
        public Definition RegularScenes;
        public Definition HalloweenScenes;
        public Definition ChristmasScenes;
        public Definition ValentinesScenes;

        [System.Serializable]
        public class Definition {
            /// <summary>
            /// The fields are private but serialized, so they are set in the editor and exposed
            /// only as read-only getters.
            /// </summary>
            [ScenesList(false)] [SerializeField] private string playerBase;
            [ScenesList(false)] [SerializeField] private string playerView;
            [ScenesList(false)] [SerializeField] private string pvp;
            [ScenesList(false)] [SerializeField] private string mission;
            [ScenesList(false)] [SerializeField] private string arena;

            public string PlayerBase { get { return playerBase; } }
            public string PlayerView { get { return playerView; } }
            public string PvP { get { return pvp; } }
            public string Mission { get { return mission; } }
            public string Arena { get { return arena; } }
        }
    }
}
