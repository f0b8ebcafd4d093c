/*
 * Sets the player's gang job by delivering a MSG_RESP_CONSORTIAMYSELF to GangManager. It then
 * builds placeholder gang screens and reads which menus and buttons are active for each job. Start
 * must open every test: it resets the engine loop, loads game data, signs the player in, and
 * stores ChatFriendSharedData before GangManager.Create. Only after that does it deliver the job
 * and build the screens. A second test delivers a handover broadcast and checks that the leader's
 * buttons shrink to Leave.
 */
using GameHost;
using JALVEDOR.DC;
using JALVEDOR.ZenriTia.Data;
using JALVEDOR.ZenriTia.Gang;
using JALVEDOR.ZenriTia.SharedData;
using JALVEDOR.ZenriTia.UI;
using UnityEngine;
using Xunit;
using GangJob = JALVEDOR.ZenriTia.SharedData.GangSharedData.GangJob;

namespace Tests.Platform
{
    /// <summary>
    /// What a gang member may do by job, as the gang screens decide from the job GangManager keeps from the
    /// server (2207 own gang info, 2257 gang broadcasts).
    /// </summary>
    [Collection("Engine")]
    public class GangJobTests
    {
        private const long UserId = 7001;
        private const long OtherId = 7002;
        private const int GangId = 31;

        private static GameObject Start(GangJob pJob)
        {
            EngineLoop.Reset();
            GameData.Instance.LoadAsynchronous();
            GameLink.SignIn(UserId);
            DataCenter.Instance.CreateData(ChatFriendSharedData.SHARED_DATA, new ChatFriendSharedData());
            GangManager.Create();
            MSG_RESP_CONSORTIAMYSELF mine = MsgFactory.Create<MSG_RESP_CONSORTIAMYSELF>();
            mine.UserId = UserId;
            mine.ConsortiaId = GangId;
            // ConsortiaUserId names the player only for Leader; every other job puts OtherId
            // there.
            mine.ConsortiaUserId = pJob == GangJob.Leader ? UserId : OtherId;
            mine.HeadId = 1;
            mine.Job = (byte)pJob;
            GameLink.Deliver(GangManager.Instance, mine);

            GameObject root = Placeholders.Root("GangManagementSection");
            Placeholders.Add<GangInformation>(Placeholders.Child(root, "Information"));
            Placeholders.Add<GangMemberMenu>(Placeholders.Child(root, "Menu"));
            Placeholders.Add<GangApplicantItem>(Placeholders.Child(root, "Applicant"));
            // The root is activated only after all three components are added.
            root.SetActive(true);
            return root;
        }

        private static bool Shown(GameObject pRoot, string pPath)
        {
            // activeSelf reads the object's own flag, not its parents'. A missing path makes Find
            // return null and this line throw.
            return pRoot.transform.Find(pPath).gameObject.activeSelf;
        }

        /// <summary>Which of Edit, Disband and Leave the own gang screen offers.</summary>
        private static string GangButtons(GameObject pRoot)
        {
            // Letters come in a fixed order, for example "ED" for a leader and "EL" for a vice
            // leader.
            return (Shown(pRoot, "Information/EditButton") ? "E" : "") + (Shown(pRoot, "Information/DisbandButton") ? "D" : "") + (Shown(pRoot, "Information/LeaveButton") ? "L" : "");
        }

        /// <summary>The member menu that opened, with the leader's Promote or Demote.</summary>
        private static string MemberMenu(GameObject pRoot)
        {
            string menu = "";
            foreach (string name in new[] { "LeaderMenu", "ViceLeaderMenu", "RegularMenu" })
                menu += Shown(pRoot, "Menu/" + name) ? name : "";
            // Promote and Demote are checked only when the leader menu alone is open, giving for
            // example "LeaderMenu+Demote".
            if (menu == "LeaderMenu")
                menu += (Shown(pRoot, "Menu/PromoteButton") ? "+Promote" : "") + (Shown(pRoot, "Menu/DemoteButton") ? "+Demote" : "");
            return menu;
        }

        /// <summary>
        /// A leader gets Demote for a vice leader and Promote for an elite. A vice leader gets only
        /// the regular menu for another vice leader. Of these jobs, only Member cannot accept an
        /// applicant.
        /// </summary>
        [Theory]
        [InlineData(GangJob.Leader, GangJob.ViceLeader, "LeaderMenu+Demote", true, "ED")]
        [InlineData(GangJob.Leader, GangJob.Elite, "LeaderMenu+Promote", true, "ED")]
        [InlineData(GangJob.ViceLeader, GangJob.Member, "ViceLeaderMenu", true, "EL")]
        [InlineData(GangJob.ViceLeader, GangJob.ViceLeader, "RegularMenu", true, "EL")]
        [InlineData(GangJob.Elite, GangJob.Member, "RegularMenu", true, "L")]
        [InlineData(GangJob.Member, GangJob.Elite, "RegularMenu", false, "L")]
        public void WhatTheScreensOfferFollowsThePlayersJob(GangJob pJob, GangJob pOtherJob, string pMenu, bool pAdmits, string pButtons)
        {
            GameObject root = Start(pJob);

            root.transform.Find("Menu").GetComponent<GangMemberMenu>().Show(OtherId, "other", pOtherJob, root.transform);
            GangApplicantItem applicant = root.transform.Find("Applicant").GetComponent<GangApplicantItem>();
            // OtherId + 1 keeps the applicant distinct from the member whose menu was opened.
            applicant.SetData(OtherId + 1, "applicant", 10, false);

            Assert.Equal(pMenu, MemberMenu(root));
            Assert.Equal(pAdmits, Shown(applicant.gameObject, "AcceptButton"));
            Assert.Equal(pButtons, GangButtons(root));
        }

        [Fact]
        public void ALeaderWhoHandsTheGangOverBecomesAPlainMember()
        {
            GameObject root = Start(GangJob.Leader);
            MSG_RESP_CONSORTIACHATBRO handover = MsgFactory.Create<MSG_RESP_CONSORTIACHATBRO>();
            handover.ConsortiaId = GangId;
            // A Type 4 broadcast naming OtherId as leader and giving OtherId the Leader job moves
            // the gang away from the player.
            handover.Type = 4;
            handover.UserId = OtherId;
            handover.ConsortiaLeaderId = OtherId;
            handover.Job = (byte)GangJob.Leader;

            GameLink.Deliver(GangManager.Instance, handover);

            // Edit and Disband vanish, leaving only Leave, as for a plain member.
            Assert.Equal("L", GangButtons(root));
        }
    }
}
