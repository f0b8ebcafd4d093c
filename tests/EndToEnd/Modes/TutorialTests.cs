using JALVEDOR.GameContext;
using JALVEDOR.NC;
using JALVEDOR.ZenriTia.Context;
using JALVEDOR.ZenriTia.Mission;
using JALVEDOR.ZenriTia.Tutorial;
using JALVEDOR.ZenriTia.UI;
using Xunit;

namespace Tests.EndToEnd.Modes
{
	/// <summary>P24: a new save's tutorial, from the mascot's greeting through its pages to the tutorial battle and back.</summary>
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
			for (int page = 0; page < 3; page++)
			{
				Assert.True(game.RunUntil(() => UnityEngine.Object.FindObjectOfType<TutorialInfoWindow>() != null));
				UnityEngine.Object.FindObjectOfType<TutorialInfoWindow>().OnNextButtonPress();
				game.RunUntil(() => false, 0.3);
			}
			System.Func<MissionBattleGameContext> battle = () => GameContextManager.Instance.GetCurrentContext<MissionBattleGameContext>();
			Assert.True(game.RunUntil(() => battle() != null && battle().BattleManager is TutorialBattleManager
				&& battle().BattleManager.GetState() == MissionBattleManager.InternalState.Preparing, 20));

			MissionTests.EndWhilePreparing(game);

			// The step is stored on the server (1021) as its bit of the guide flags.
			Assert.True(TutorialManager.Instance.IsStepCompleted(TutorialManager.GameTutorial.TROOPS));
			Assert.True(game.RunUntil(() => (game.Save.Guide & 1 << (int)TutorialManager.GameTutorial.TROOPS) != 0));
		}
	}
}
