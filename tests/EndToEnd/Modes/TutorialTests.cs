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
	/// <summary>P24: a new save's tutorial, from the mascot's greeting through its pages to the tutorial battle and back, then its hire step.</summary>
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
			game.Tap(ArmyJobSetup.OnGrid(ArmyJobSetup.Building(game, BuildingDataBag.BuildingType.Barrack).IndexId).SceneObject.transform.position);
			TargetFollowingMenuButton hire = null;
			Assert.True(game.RunUntil(() => (hire = UnityEngine.Object.FindObjectsOfType<TargetFollowingMenuButton>()
				.FirstOrDefault(b => b.GetComponent<TutorialStepItem>().TutorialStep == TutorialManager.GameTutorial.HIRE)) != null));
			hire.ButtonClicked();
			HireUnitSection window = null;
			Assert.True(game.RunUntil(() => (window = Screens.Top<HireUnitSection>()) != null));
			window.AvailableUnitItemArray.Single(i => i.name == "0_01").OnItemBodyClick();
			Assert.True(game.RunUntil(() => (game.Save.Guide & 1 << (int)TutorialManager.GameTutorial.HIRE) != 0));
			Assert.True(TutorialManager.Instance.IsTutorialInProgress(TutorialManager.GameTutorial.HIRE2));
			// The skip button ends the tutorial: the base is lit and takes taps again.
			UnityEngine.Object.FindObjectOfType<TutorialSkipButton>().SendMessage("OnClick");
			Assert.True(game.RunUntil(() => TutorialUICollector.Instance == null && WindowManager.Instance.GetLoadedDialogsCount() == 0));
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
