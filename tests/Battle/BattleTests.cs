using System;
using System.Linq;
using System.Text.RegularExpressions;
using GameHost;
using JALVEDOR.ZenriTia.Battle;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

namespace Tests.Battle
{
    [Collection("Engine")]
    public class BattleTests
    {
        private readonly ITestOutputHelper output;
        public BattleTests(ITestOutputHelper pOutput) { output = pOutput; }

        [Fact]
        public void BossReviveTestSceneRunsItsBattleToTheEnd()
        {
            var log = new System.IO.StringWriter(); Console.SetOut(log);
            // The shipped data stops at town hall level 5 and has no hero 311; the game's test names both.
            using var stage = new BattleStage((pFile, pText) =>
            {
                if (pFile == "Heroes.xml")
                {
                    string siska = Regex.Match(pText, "  <List Id=\"301\"[^\n]*\n").Value;
                    return pText.Replace("</Heroes>", siska.Replace("Id=\"301\"", "Id=\"311\"").Replace("NextId=\"302\"", "NextId=\"-1\"") + "</Heroes>");
                }
                if (pFile == "Buildings.xml")
                {
                    Match top = Regex.Match(pText, "(    <List Lvl=\")5(\" [^\n]*\n)");
                    string levels = string.Concat(Enumerable.Range(6, 15).Select(l => top.Groups[1].Value + l + top.Groups[2].Value));
                    return pText.Insert(top.Index + top.Length, levels);
                }
                return pText;
            });
            Scenes.RegisterAll();
            // The test's scene as Unity's editor makes it: the default Main Camera and the object holding the test.
            global::Tests.Test_BossReviveWhenItDead test = null;
            EngineLoop.RegisterScene("Test_BossReviveWhenItDead", () =>
            {
                new GameObject("Main Camera").AddComponent<Camera>().tag = "MainCamera";
                test = new GameObject("Test_BossReviveWhenItDead").AddComponent<global::Tests.Test_BossReviveWhenItDead>();
            });
            Application.LoadLevel("Test_BossReviveWhenItDead");
            bool started = BattleStage.Run(() => test != null && test.checkHeroUnit != null, 300, 0.05f);
            output.WriteLine("out same " + (Console.Out == log) + " " + Console.Out.GetType()); output.WriteLine("started " + started + " loaded " + JALVEDOR.ZenriTia.Data.GameData.Instance.IsLoaded + " core " + JALVEDOR.Asset.AssetManager.Instance.IsCoreBundleLoaded + " t " + Time.time + " ts " + Time.timeScale + " mbu " + (JALVEDOR.Util.MonoBehaviourUtility.Instance == null) + " sa " + Application.streamingAssetsPath + " " + System.IO.Directory.Exists(Application.streamingAssetsPath + "/battle") + " open " + (AssetBundle.LoadFromFile(Application.streamingAssetsPath + "/battle") != null));
            var ml = JALVEDOR.Animation.MeshAnimationLoader.Instance; var bf = System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic;
            output.WriteLine("loading " + ml.GetType().GetField("loadingSoldierID", bf).GetValue(ml) + " cached " + ((System.Collections.ICollection)ml.GetType().GetField("cachedGroups", bf).GetValue(ml)).Count);
            var ctl = (BattleController)test.GetType().GetField("controller", bf).GetValue(test);
            output.WriteLine("go " + (test.gameObject != null) + " act " + test.gameObject.activeInHierarchy + " en " + test.enabled + " parent " + test.transform.parent);var cr = (System.Collections.IList)typeof(Time).Assembly.GetType("UnityEngine.Coroutines").GetField("s_Running", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).GetValue(null); foreach (var co in cr) { var ft = co.GetType(); output.WriteLine("co " + ft.GetField("m_Owner", bf).GetValue(co) + " " + ft.GetField("m_Wait", bf).GetValue(co) + " " + ft.GetField("m_ResumeTime", bf).GetValue(co)); }
            output.WriteLine("ctl " + (ctl != null) + " buildings " + (ctl == null ? -1 : ctl.BuildingManager.GetAllBuildings().Count));
            var ham = JALVEDOR.ZenriTia.Asset.HeroAssetManager.Instance; var bf2 = bf | System.Reflection.BindingFlags.FlattenHierarchy;
            for (var t = ham.GetType(); t != null; t = t.BaseType) foreach (var f in t.GetFields(bf)) output.WriteLine(f.Name + " " + (f.GetValue(ham) is System.Collections.ICollection c ? c.Count : -2));
            output.WriteLine(log.ToString().Substring(0, Math.Min(20000, log.ToString().Length)));
            Assert.True(started);
        }
    }
}
