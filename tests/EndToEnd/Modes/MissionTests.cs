using System.Collections.Generic;
using System.Linq;
using JALVEDOR.DC;
using JALVEDOR.GameContext;
using JALVEDOR.NC;
using JALVEDOR.ZenriTia.Battle;
using JALVEDOR.ZenriTia.Context;
using JALVEDOR.ZenriTia.Data;
using JALVEDOR.ZenriTia.Datas;
using JALVEDOR.ZenriTia.Mission;
using JALVEDOR.ZenriTia.SharedData;
using JALVEDOR.ZenriTia.UI;
using StandInServer;
using Xunit;

namespace Tests.EndToEnd.Modes
{
	/// <summary>A campaign mission from the attack button to its result and back home, then extra tries bought with gems.</summary>
	public class MissionTests
	{
		private readonly StartedGame game = StartedGame.Instance;

		[Fact]
		public void MissionRunsToItsResultAndExtraTriesAreBought()
		{
			MissionSharedData missions = DataCenter.Instance.GetData<MissionSharedData>(MissionSharedData.SHARED_DATA).Data;
			int missionId = GameServer.MissionLayouts.groupDatas.SelectMany(g => g.missionDatas)
				.First(m => GameServer.IsMissionOpen(m, new Dictionary<int, int>())).ID;
			int triesBefore = game.Servers.Game.MissionTriesLeft(game.UserId);
			Assert.True(triesBefore > 0 && missions.MissionCount == triesBefore);

			// The mission screen: the chapter's button, the mission's battle item in the chapter's set, the attack button.
			using Thrown thrown = new Thrown();
			MissionSection.OpenWindow();
			MissionSection section = null;
			Assert.True(game.RunUntil(() => (section = UnityEngine.Object.FindObjectOfType<MissionSection>()) != null && section.MissionSelectRoot.activeSelf));
			int chapter = GameData.Instance.DungenData.GetDungeonIds().First(c => GameData.Instance.DungenData.GetDungeon(c).GetDungeonBattle(missionId) != null);
			section.MissionSelectArray[chapter].SendMessage("OnClick");
			MissionSelectBattleItem item = null;
			Assert.True(game.RunUntil(() => (item = UnityEngine.Object.FindObjectsOfType<MissionSelectBattleItem>().FirstOrDefault(i => i.MissionBattleID == missionId)) != null));
			item.Select();
			Assert.True(item.SelectSprite.activeSelf && MissionRewardDisplay.GetDisplay().gameObject.activeSelf);
			Assert.Equal(GameData.Instance.DungenData.GetDungeonBattle(missionId).GetAttribute<int>(EctypeItemData.EctypeItemAttribute.Gold).ToString("N0"), MissionRewardDisplay.GetDisplay().MoneyLabel.text);
			MissionRewardDisplay.GetDisplay().OnAttackButtonPress();
			MissionBattleGameContext battle = null;
			Assert.True(game.RunUntil(() => (battle = GameContextManager.Instance.GetCurrentContext<MissionBattleGameContext>()) != null && battle.BattleManager != null && battle.BattleManager.GetState() == MissionBattleManager.InternalState.Preparing, 20));
			Assert.Equal(triesBefore - 1, game.Servers.Game.MissionTriesLeft(game.UserId));
			Assert.Equal(triesBefore - 1, missions.MissionCount);

			Assert.Equal(0, EndWhilePreparing(game).StarsEarned);

			// Extra tries: the prompt's confirm spends Dungeons.xml's Cash gems and gives the used tries back.
			int gems = game.Save.Gems;
			CostPromptPopup.OpenBuyMissionTryWindow();
			Assert.True(game.RunUntil(() => UnityEngine.Object.FindObjectOfType<CostPromptPopup>() != null));
			UnityEngine.Object.FindObjectOfType<CostPromptPopup>().OnConfirmButton();
			Assert.True(game.RunUntil(() => missions.MissionCount == GameServer.MissionLayouts.DungenNum));
			Assert.Equal(gems - GameServer.MissionLayouts.Cash, game.Save.Gems);
			Assert.Equal(GameServer.MissionLayouts.DungenNum, game.Servers.Game.MissionTriesLeft(game.UserId));
			thrown.None();
		}

		/// <summary>
		/// The battle menu's end button pressed while a mission battle is still preparing: its result, then the base. Ended
		/// while preparing, the battle's menu leaves it itself (no results screen).
		/// </summary>
		internal static BattleResultData EndWhilePreparing(StartedGame game)
		{
			BattleResultData result = null;
			NotifyDelegate<BattleResultData> onFinished = pResult => result = pResult;
			NotificationCenter.Instance.AddListener("JALVEDOR.NC.Manager.MissionBattle.MISSION_BATTLE_HAS_FINISHED", onFinished);
			UnityEngine.Object.FindObjectOfType<BattleMenu>().OnEndBattleButtonPress();
			bool finished = game.RunUntil(() => result != null, 15);
			NotificationCenter.Instance.RemoveListener("JALVEDOR.NC.Manager.MissionBattle.MISSION_BATTLE_HAS_FINISHED", onFinished);
			Assert.True(finished);
			game.BackAtBase();
			return result;
		}
	}
}
