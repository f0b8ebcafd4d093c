using System.Collections.Generic;
using System.Linq;
using JALVEDOR.GameContext;
using JALVEDOR.NC;
using JALVEDOR.UI;
using JALVEDOR.ZenriTia.Buildings;
using JALVEDOR.ZenriTia.Context;
using JALVEDOR.ZenriTia.Data;
using JALVEDOR.ZenriTia.Mission;
using JALVEDOR.ZenriTia.Tutorial;
using JALVEDOR.ZenriTia.UI;
using Xunit;

namespace Tests.EndToEnd.Modes
{
	/// <summary>A new save's tutorial, from the mascot's greeting through its pages to the tutorial battle and back, then its hire steps up to the missions step.</summary>
	public class TutorialTests
	{
		private readonly StartedGame game = StartedGame.Instance;

		[Fact]
		public void NewSavesGreetingLeadsThroughTheTutorialBattleAndStoresTheStep()
		{
			Assert.False(TutorialManager.Instance.IsStepCompleted(TutorialManager.GameTutorial.TROOPS));
			// What MainMenu does whenever the server's guide flags arrive.
			NotificationCenter.Instance.Notify("JALVEDOR.NC.Manager.Tutorial.TUTORIAL_PLAYER_DATA_RECEIVED");
			Assert.True(game.RunUntil(() => UnityEngine.Object.FindObjectOfType<MascotGreeting>() != null));
			UnityEngine.Object.FindObjectOfType<MascotGreeting>().GreetingClicked();
			Pages(3);
			System.Func<MissionBattleGameContext> battle = () => GameContextManager.Instance.GetCurrentContext<MissionBattleGameContext>();
			Assert.True(game.RunUntil(() => battle() != null && battle().BattleManager is TutorialBattleManager
				&& battle().BattleManager.GetState() == MissionBattleManager.InternalState.Preparing, 20));

			MissionTests.EndWhilePreparing(game);

			// The step is stored on the server (1021) as its bit of the guide flags.
			Assert.True(TutorialManager.Instance.IsStepCompleted(TutorialManager.GameTutorial.TROOPS));
			Assert.True(game.RunUntil(() => (game.Save.Guide & 1 << (int)TutorialManager.GameTutorial.TROOPS) != 0));

			// The hire step follows: its pages, then the barrack selected by a tap, its hire button (the step's item), a unit.
			using Thrown thrown = new Thrown();
			Pages(2);
			Assert.True(game.RunUntil(() => TutorialUICollector.Instance != null));
			int camp = ArmyJobSetup.Building(game, BuildingDataBag.BuildingType.Barrack).IndexId;
			game.Tap(ArmyJobSetup.OnGrid(camp).SceneObject.transform.position);
			TargetFollowingMenuButton hire = null;
			Assert.True(game.RunUntil(() => (hire = UnityEngine.Object.FindObjectsOfType<TargetFollowingMenuButton>()
				.FirstOrDefault(b => b.GetComponent<TutorialStepItem>().TutorialStep == TutorialManager.GameTutorial.HIRE)) != null));
			hire.ButtonClicked();
			HireUnitSection window = null;
			Assert.True(game.RunUntil(() => (window = Screens.Top<HireUnitSection>()) != null));
			ICollection<NewGuideDataItem> set = GameData.Instance.NewGuideData.GetNewGuideSoldiers().GetItems();
			System.Func<NewGuideDataItem, int> queued = u => game.Save.CampTraining[camp].Where(e => e.SoldierId == u.ID).Sum(e => e.Num);
			Dictionary<NewGuideDataItem, int> before = set.ToDictionary(u => u, queued);
			window.AvailableUnitItemArray.Single(i => i.name == "0_01").OnItemBodyClick();
			Assert.True(TutorialManager.Instance.IsTutorialInProgress(TutorialManager.GameTutorial.HIRE2));
			Assert.True(game.RunUntil(() => (game.Save.Guide & 1 << (int)TutorialManager.GameTutorial.HIRE) != 0));
			// The tap queued the tutorial's starting unit set in the camp; the server's answer ends HIRE2, and MISSIONS starts with its pages.
			Assert.True(game.RunUntil(() => (game.Save.Guide & 1 << (int)TutorialManager.GameTutorial.HIRE2) != 0));
			Assert.All(set, u => Assert.Equal(before[u] + u.Num, queued(u)));
			Assert.True(TutorialManager.Instance.IsTutorialInProgress(TutorialManager.GameTutorial.MISSIONS));
			// Its pages close the windows (the hire screen too) and lead to its guide.
			Pages(2);
			Assert.True(game.RunUntil(() => TutorialUICollector.Instance != null && WindowManager.Instance.GetLoadedDialogsCount() == 0));
			// The skip button (shown again for MISSIONS) ends the tutorial: the base is lit and takes taps again.
			UnityEngine.Object.FindObjectOfType<TutorialSkipButton>().SendMessage("OnClick");
			Assert.True(game.RunUntil(() => TutorialUICollector.Instance == null && WindowManager.Instance.GetLoadedDialogsCount() == 0));
			// The set leaves the queue again (the queue's cancel, a unit a notice): the camp tests after find the camp as it was.
			foreach (NewGuideDataItem unit in set)
			{
				for (int i = 0; i < unit.Num; i++)
				{
					NotificationCenter.Instance.Notify<int, int>("JALVEDOR.NC.Manager.ArmyCamp.ARMY_CAMP_CANCEL_SOLDIER", camp, unit.ID);
				}
			}
			Assert.True(game.RunUntil(() => set.All(u => queued(u) == before[u])));
			thrown.None();
		}

		/// <summary>The step's info window: its next button on each of pCount pages.</summary>
		private void Pages(int pCount)
		{
			for (int page = 0; page < pCount; page++)
			{
				Assert.True(game.RunUntil(() => UnityEngine.Object.FindObjectOfType<TutorialInfoWindow>() != null));
				UnityEngine.Object.FindObjectOfType<TutorialInfoWindow>().OnNextButtonPress();
				game.RunUntil(() => false, 0.3);
			}
		}
	}
}
