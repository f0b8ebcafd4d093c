using JALVEDOR.NC;
using JALVEDOR.SOP;
using JALVEDOR.ZenriTia.Data;
using JALVEDOR.ZenriTia.UI;
using UnityEngine;
using Xunit;

namespace Tests.Platform
{
    /// <summary>A gem purchase goes the game's own way (shop item notice, SopManager, the SDK) and ends unpaid.</summary>
    [Collection("Engine")]
    public class PurchaseTests
    {
        [Fact]
        public void ABuyRequestThroughTheSdkEndsUnpaidWithTheFailedText()
        {
            EngineLoop.Reset();
            GameData.Instance.LoadAsynchronous();
            GameLink.RegisterOverScreenText();
            SopManager.Create();
            int paid = 0;
            NotifyDelegate onPaid = () => paid++;
            NotificationCenter.Instance.AddListener("JALVEDOR.NC.Manager.Sop.MSG_PAYRESULT_SUCCESS", onPaid);

            // As ShopPurchaseItem does when a gem pack is tapped.
            NotificationCenter.Instance.Notify("JALVEDOR.NC.Manager.Sop.MSG_REQUEST_BUY_POINTS", "gems_pack_1");
            EngineLoop.RunFrames(2, 0.02f);
            NotificationCenter.Instance.RemoveListener("JALVEDOR.NC.Manager.Sop.MSG_PAYRESULT_SUCCESS", onPaid);

            Assert.Equal(0, paid);
            Assert.Equal(new[] { TextHelper.GetText(1873) }, GameLink.OverScreenLines());
        }
    }
}
