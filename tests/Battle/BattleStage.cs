using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using UnityEngine;

namespace Tests.Battle
{
    /// <summary>
    /// What the game's asset bundles and scenes give a battle, for the tests: an Assets folder holding the shipped game data,
    /// an asset index naming every art asset the data names, and one bundle folder (StreamingAssets) with an entry for each,
    /// so AssetManager hands out the engine stand-in's blank templates.
    /// </summary>
    internal sealed class BattleStage : IDisposable
    {
        private readonly string dir = Path.Combine(Path.GetTempPath(), "battle-" + Guid.NewGuid().ToString("N"));
        private readonly string oldAssets = Environment.GetEnvironmentVariable("GAME_ASSETS_DIR");

        /// <summary>pPatchData may change the copied game data files (by file name, text in, text out); GameData then
        /// reloads from the copy.</summary>
        public BattleStage(Func<string, string, string> pPatchData = null)
        {
            EngineLoop.Reset();
            string shipped = Path.Combine(FindAssets(), "Resources");
            string resources = Path.Combine(dir, "Assets", "Resources");
            string bundle = Path.Combine(dir, "Assets", "StreamingAssets", "battle");
            Directory.CreateDirectory(bundle);
            foreach (string file in Directory.GetFiles(shipped, "*", SearchOption.AllDirectories))
            {
                string target = Path.Combine(resources, Path.GetRelativePath(shipped, file));
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                File.WriteAllText(target, pPatchData == null ? File.ReadAllText(file) : pPatchData(Path.GetFileName(file), File.ReadAllText(file)));
            }
            HashSet<string> names = new HashSet<string>();
            HashSet<string> buildings = new HashSet<string>();
            foreach (string xml in Directory.GetFiles(Path.Combine(shipped, "GameData"), "*.xml"))
            {
                foreach (Match m in Regex.Matches(File.ReadAllText(xml), "\\b\\w*Asset\\w*=\"([^\"]+)\""))
                {
                    names.Add(m.Groups[1].Value);
                    if (xml.EndsWith("Buildings.xml"))
                    {
                        buildings.Add(m.Groups[1].Value);
                    }
                }
            }
            EngineLoop.RegisterPrefab("Prefabs/FXs/soldier_dispatching_fx", pPrefab => pPrefab.AddComponent<ParticleSystem>());
            byte[] animation = UnitAnimation();
            foreach (string asset in names.ToArray())
            {
                File.WriteAllBytes(Path.Combine(bundle, asset + "_animation.bytes"), animation);
                names.Add(asset + "_animation");
                foreach (string suffix in new[] { "_base_prefab", "_battle_prefab", "_loading_prefab" })
                {
                    names.Add(asset + suffix);
                    EngineLoop.RegisterPrefab(asset + suffix, !buildings.Contains(asset) ? UnitPrefab : asset.StartsWith("wall") ? WallPrefab : BuildingPrefab);
                }
                for (int level = 1; level <= 20; level++)
                {
                    names.Add(asset + "_" + level + "_material");
                }
            }
            foreach (string name in names.Where(n => !n.EndsWith("_animation")))
            {
                File.WriteAllText(Path.Combine(bundle, name + (name.EndsWith("_material") ? ".mat" : ".prefab")), "");
            }
            string assets = string.Join(",", names.Select(n => "{\"name\":\"" + n + "\",\"bundle_name\":\"battle\",\"asset_path\":\"" + n + "\"}"));
            File.WriteAllText(Path.Combine(resources, "asset_manager_index.json"),
                "{\"core_bundles\":[\"battle\"],\"bundle_info\":[{\"name\":\"battle\",\"path\":\"battle\",\"version\":1,\"crc\":0}],\"asset_info\":[" + assets + "]}");
            Environment.SetEnvironmentVariable("GAME_ASSETS_DIR", Path.Combine(dir, "Assets"));
            ForgetGameData();
        }

        /// <summary>Runs frames until pCondition holds; the bundle files are read on another thread, so it waits for them.</summary>
        public static bool Run(Func<bool> pCondition, int pMaxFrames, float pDeltaSeconds)
        {
            for (int i = 0; i < pMaxFrames; i++)
            {
                if (pCondition())
                {
                    return true;
                }
                EngineLoop.Frame(pDeltaSeconds);
                if (JALVEDOR.Asset.AssetManager.Instance == null || !JALVEDOR.Asset.AssetManager.Instance.IsCoreBundleLoaded)
                {
                    System.Threading.Thread.Sleep(1);
                }
            }
            return pCondition();
        }

        /// <summary>GameData is loaded once per process; the stage's data needs a fresh load, and so does the shipped data after.</summary>
        private static void ForgetGameData()
        {
            typeof(JALVEDOR.ZenriTia.Data.GameData).GetField("instance", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).SetValue(null, null);
        }

        /// <summary>A building's art: its collider and graphics.</summary>
        private static void BuildingPrefab(GameObject pPrefab)
        {
            pPrefab.AddComponent<BoxCollider>();
            Parts(pPrefab, typeof(JALVEDOR.ZenriTia.Buildings.BuildingEntityGraphics));
        }

        /// <summary>A wall's art: the post and the south and east segments, each segment a mesh and its shadow.</summary>
        private static void WallPrefab(GameObject pPrefab)
        {
            BuildingPrefab(pPrefab);
            Func<string, int, GameObject> part = (pName, pRenderers) =>
            {
                GameObject segment = GameHost.Placeholders.Child(pPrefab, pName);
                for (int i = 0; i < pRenderers; i++)
                {
                    GameHost.Placeholders.Child(segment, pName + i).AddComponent<MeshRenderer>();
                }
                return segment;
            };
            WallEntityHelper helper = pPrefab.AddComponent<WallEntityHelper>();
            helper.southWall = part("south", 2);
            helper.eastWall = part("east", 2);
            helper.post = part("post", 1);
        }

        /// <summary>A unit's art: a mesh with its renderer and animator, and the unit parts the battle finds on it.</summary>
        private static void UnitPrefab(GameObject pPrefab)
        {
            pPrefab.AddComponent<MeshFilter>();
            pPrefab.AddComponent<MeshRenderer>();
            Parts(pPrefab, typeof(SubtargetLocator), typeof(MeshAnimator), typeof(MeshAnimatorEvent), typeof(MeshAnimatorEffectPlayer), typeof(PathFollower),
                typeof(AttributeChangeEffectPlayer), typeof(MobileUnitDamageEffectPlayer), typeof(MobileUnitSkillEffectPlayer));
        }

        /// <summary>The project's components as a prefab holds them: serialized fields filled, effect definitions empty.</summary>
        private static void Parts(GameObject pPrefab, params Type[] pParts)
        {
            foreach (Type part in pParts)
            {
                Component component = GameHost.Placeholders.Add(pPrefab, part);
                foreach (FieldInfo field in part.GetFields(BindingFlags.Instance | BindingFlags.Public))
                {
                    if (typeof(ScriptableObject).IsAssignableFrom(field.FieldType) && field.GetValue(component) == null)
                    {
                        field.SetValue(component, Definition(field.FieldType));
                    }
                }
            }
        }

        /// <summary>An effect definition as an empty serialized asset loads: its lists empty, then OnEnable.</summary>
        private static ScriptableObject Definition(Type pType)
        {
            ScriptableObject definition = (ScriptableObject)Activator.CreateInstance(pType, true);
            foreach (FieldInfo field in pType.GetFields(BindingFlags.Instance | BindingFlags.Public))
            {
                if (field.FieldType.IsGenericType && field.FieldType.GetGenericTypeDefinition() == typeof(List<>))
                {
                    field.SetValue(definition, Activator.CreateInstance(field.FieldType));
                }
            }
            MethodInfo onEnable = pType.GetMethod("OnEnable", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (onEnable != null)
            {
                onEnable.Invoke(definition, null);
            }
            return definition;
        }

        /// <summary>A stored animation group with the clips units play, one second each.</summary>
        private static byte[] UnitAnimation()
        {
            var stored = new JALVEDOR.Animation.Model.MeshAnimationGroupSerializable { modelName = "unit", fps = 4 };
            stored.uv.AddRange(new float[] { 0, 0, 1, 0, 0, 1 });
            stored.triangles.AddRange(new[] { 0, 1, 2 });
            foreach (string clip in new[] { "Idle", "Walk", "Attack", "Die", "Skill", "Pop" })
            {
                var animation = new JALVEDOR.Animation.Model.MeshAnimationSerializable { name = clip };
                for (int i = 0; i < 4; i++)
                {
                    var frame = new JALVEDOR.Animation.Model.MeshAnimationFrameSerializable();
                    frame.vertices.AddRange(new float[] { 0, 0, 0, 1, 0, 0, 0, 0, 1 });
                    animation.frames.Add(frame);
                }
                stored.animations.Add(animation);
            }
            using (var stream = new MemoryStream())
            {
                new JALVEDOR.Animation.Model.MeshAnimationSerializer().Serialize(stream, stored);
                return stream.ToArray();
            }
        }

        private static string FindAssets()
        {
            for (DirectoryInfo d = new DirectoryInfo(AppContext.BaseDirectory); d != null; d = d.Parent)
            {
                if (Directory.Exists(Path.Combine(d.FullName, "Assets", "Resources", "GameData")))
                {
                    return Path.Combine(d.FullName, "Assets");
                }
            }
            throw new DirectoryNotFoundException("Assets");
        }

        public void Dispose()
        {
            EngineLoop.Reset();
            Environment.SetEnvironmentVariable("GAME_ASSETS_DIR", oldAssets);
            Directory.Delete(dir, true);
            ForgetGameData();
        }
    }
}
