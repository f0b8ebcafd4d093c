using System.Collections.Generic;
using GameHost;
using UnityEngine;
using Xunit;

namespace Tests.DebugTools
{
    /// <summary>
    /// D6, D8, D10: each test scene, booted as `--scene NAME` boots it, runs to its end on its own with no exception or
    /// error logged (D11's scene: BattleTests).
    /// </summary>
    [Collection("Engine")]
    public class TestScenesTests
    {
        [Theory]
        [InlineData("AssetManagerTest")]
        [InlineData("SkillTestScene")]
        [InlineData("FXsCharactersTestTool")]
        public void TestSceneRunsToItsEnd(string pScene)
        {
            EngineLoop.Reset();
            List<string> logged = new List<string>();
            Application.LogCallback log = (pText, pTrace, pType) => logged.Add(pType + " " + pText);
            Application.logMessageReceived += log;
            try
            {
                Boot.Start(null, pScene);
                Assert.True(Program.Run(10, () => Ended(pScene, logged)));
                Program.Run(1, null);
            }
            finally
            {
                Application.logMessageReceived -= log;
            }
            Assert.DoesNotContain(logged, l => l.StartsWith("Exception") || l.StartsWith("Error"));
        }

        private static bool Ended(string pScene, List<string> pLogged)
        {
            switch (pScene)
            {
                case "AssetManagerTest":
                    // The prefab the index names, loaded from its bundle and copied into the scene.
                    return pLogged.Exists(l => l.StartsWith("Log Instantiating 001_crib_1_base_prefab")) && GameObject.Find("001_crib_1_base_prefab(Clone)") != null;
                case "SkillTestScene":
                    // The scene's prefab spawned at once, and the skills' target, soldier 10, loaded and placed.
                    SkillTestScene skills = Object.FindObjectOfType<SkillTestScene>();
                    GameObject target = skills == null ? null : (GameObject)typeof(SkillTestScene).GetField("_targetUnit", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(skills);
                    return target != null && target.transform.position == new Vector3(0f, 0f, 5f);
                default:
                    // Attack is ticked: its clip plays and its effect, on its bone, plays in the first half of each loop.
                    FXsCharactersTestTool fx = Object.FindObjectOfType<FXsCharactersTestTool>();
                    ParticleSystem effect = fx == null ? null : fx.BoneForAttack[0].GetComponentInChildren<ParticleSystem>();
                    return effect != null && effect.isPlaying && fx.animation.IsPlaying("Attack");
            }
        }
    }
}
