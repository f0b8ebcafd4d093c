using System.Collections.Generic;
using System.Linq;
using GameHost;
using UnityEngine;
using Xunit;

namespace Tests.DebugTools
{
    /// <summary>
    /// Each test scene, booted as `--scene NAME` boots it, runs to its end on its own (the skill scene then
    /// spawns a skill from its button) with no exception or error logged (the battle scene: BattleTests).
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
                if (pScene == "SkillTestScene")
                {
                    SpawnSkill(logged);
                }
                Program.Run(1, null);
            }
            finally
            {
                Application.logMessageReceived -= log;
            }
            Assert.DoesNotContain(logged, l => l.StartsWith("Exception") || l.StartsWith("Error"));
        }

        /// <summary>
        /// A hero asset picked in the scene's list (one of it spawned), then Spawn Skill: its enhancement and timed-damage
        /// effects play on the target, and their callbacks run as the scene's timer advances.
        /// </summary>
        private static void SpawnSkill(List<string> pLogged)
        {
            SkillTestScene skills = Object.FindObjectOfType<SkillTestScene>();
            GUI.Click("Select New Asset");
            GUI.Click(Field<string[]>(skills, "_assetNames")[0]);
            BetterList<GameObject> instances = Field<BetterList<GameObject>>(skills, "_instances");
            Assert.True(Program.Run(10, () => instances.size == 1 && instances[0].GetComponent<MobileUnitSkillEffectPlayer>() != null));
            GUI.Click("Spawn Skill");
            Assert.True(Program.Run(10, () => pLogged.Contains("Log Enhancement skill hit") && pLogged.Contains("Log Timed damage skill hit")));
            Assert.Equal(2, Field<GameObject>(skills, "_targetUnit").GetComponentsInChildren<ParticleSystem>().Count(p => p.isPlaying));
        }

        /// <summary>The skill scene's own field pName (null before the scene is there).</summary>
        private static T Field<T>(SkillTestScene pScene, string pName) where T : class
        {
            return pScene == null ? null : (T)typeof(SkillTestScene).GetField(pName, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(pScene);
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
                    GameObject target = Field<GameObject>(Object.FindObjectOfType<SkillTestScene>(), "_targetUnit");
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
