using System.Linq;
using JALVEDOR.DC;
using JALVEDOR.NC;
using JALVEDOR.ZenriTia.Data;
using JALVEDOR.ZenriTia.SharedData;
using JALVEDOR.ZenriTia.UI;
using StandInServer;
using Xunit;

namespace Tests.EndToEnd
{
	/// <summary>Buying a spell at the Relic Hall and upgrading it (with the speed-up).</summary>
	// Run after the battles: the heroes and the spell left behind join the attacking army, whose HUD the host cannot show yet.
	[Collection("Zz army, hero and magic jobs")]
	public class MagicJobsTests
	{
		private readonly StartedGame game = StartedGame.Instance;

		[Fact]
		public void BoughtSpellFillsASlotAndItsUpgradeEndsOneLevelUp()
		{
			BuildingState hall = ArmyJobSetup.Building(game, BuildingDataBag.BuildingType.RelicHall);
			ArmyJobSetup.Grant(game, GameServer.MoneyType.Gold, 21000);
			ArmyJobSetup.Grant(game, GameServer.MoneyType.Gems, 1000);
			MagicSharedData shown = DataCenter.Instance.GetData<MagicSharedData>(MagicSharedData.SHARED_DATA).Data;
			// The spells the hall opened reach the client in the magic info (1604) that its build brings.
			Assert.True(game.RunUntil(() => shown.GetMagicLevel(1) > 0));
			int owned = game.Save.MagicSlots.Count;

			// The hall's magic button: a slot per owned spell (as many as the hall's levels open), a button per spell.
			MagicSection window = Screens.Open<MagicSection>(game, () => MagicSection.OpenWindow(hall.Level));
			Assert.Equal(MagicSharedData.MAX_OWNED_SLOTS, window.OwnedMagicArray.Length);
			Assert.True(window.OwnedMagicArray[owned].GetIsFree());
			MagicItem spell = window.ItemRoot.GetComponentsInChildren<MagicItem>().Single(i => i.GetID() == 1);
			spell.OnBodyButtonPress();
			Assert.True(game.RunUntil(() => shown.GetSlotMagic(owned) == 1));
			Assert.Equal(1, game.Save.MagicSlots[owned]);
			Assert.True(game.RunUntil(() => window.OwnedMagicArray[owned].IconSprite.spriteName == GameData.Instance.MagicData.GetMagicData(1).ImageIcon));

			// Its info (the button's top part), the upgrade button, then the finish button's gem prompt.
			int level = shown.GetMagicLevel(1);
			spell.OnTopButtonPress();
			Assert.True(window.MagicInfoUI.gameObject.activeSelf);
			window.MagicInfoUI.OnUpgradeButtonPress();
			Assert.True(game.RunUntil(() => shown.MagicBeingUpgraded == 1));
			window.MagicInfoUI.OnFinishButtonPress();
			Screens.Open<CostPromptPopup>(game, () => { }).OnConfirmButton();
			Assert.True(game.RunUntil(() => shown.GetMagicLevel(1) == level + 1));
			Screens.Close(game);
			// The server counts levels from 0, the client from 1.
			Assert.Equal(level, game.Save.MagicLevels[1]);
		}
	}
}
