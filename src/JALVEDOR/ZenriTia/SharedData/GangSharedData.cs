/*
 * Holds the player's gang state on the client: the player's own gang and member records, the flag
 * availability, and buffers for the most recent paged member, applicant and gang lists. Most
 * nested record classes have a Clear that restores sentinel values (ids of -1, empty strings, zero
 * counts), and their constructors call it. Flag data is resolved through
 * GameData.Instance.GangData.FlagsData, so that data must be loaded before GangSharedData is
 * built. Leaving a gang is applied locally with ApplyLeave and undone with RevertLeave.
 * RemoveApplicantFromList either edits the applicant buffer in place or asks for a page through
 * NotificationCenter messages.
 */
using System;
using System.Collections.Generic;
using System.Text;

using JALVEDOR.NC;
using JALVEDOR.ZenriTia.Data;

namespace JALVEDOR.ZenriTia.SharedData
{

    public class GangSharedData
    {
	    public const string GANG_SHARED_DATA_ID = "JALVEDOR.SharedData.GangSharedData";

        /// <summary>
        /// Result codes of a join request (the ErrorCode of the join answer).
        /// </summary>
        public enum GangManageResult
        {
            Success = 0,
            TargetHaveAlready = 1,
            NotExist = 2,
            You2Many = 3,
        }

        /// <summary>
        /// GangMemberInfo.Job stores these same numbers as a plain int.
        /// </summary>
        public enum GangJob
        {
            Member = 0,
            Leader = 1,
            ViceLeader = 2,
            Soldier = 3,
            Elite = 4,
        }

        /// <summary>
        /// Tracks, for each flag MagicID, the current level and the number of uses left.
        /// </summary>
        public class GangFlagInfo
        {
            /// <summary>
            /// Keyed by MagicID. Initialize creates one entry per distinct MagicID in the flag
            /// table, and entries are never removed, because Clear only resets their values.
            /// </summary>
            public readonly Dictionary<int, FlagTypeAvailabilityInfo> AvailableFlagsByMagicID =
                new Dictionary<int, FlagTypeAvailabilityInfo>();

            public class FlagTypeAvailabilityInfo
            {
                /// <summary>
                /// Recomputed on every read from the current MagicID and Level, so it follows level
                /// changes. It needs the flag table to hold that MagicID and Level pair.
                /// </summary>
                public int FlagID
                {
                    get { return GameData.Instance.GangData.FlagsData.GetFlagDataByMagicIDandLevel(MagicID, Level).ID; }
                }

                public int MagicID;
                public int Level;
                public int UsesRemaining;
            }

            public GangFlagInfo()
            {
                Initialize();
            }

            /// <summary>
            /// Several table rows can share a MagicID, one per level. The ContainsKey check keeps a
            /// single entry per MagicID, and each entry starts at level 1 with 0 uses.
            /// </summary>
            private void Initialize()
            {
                foreach (var flagData in GameData.Instance.GangData.FlagsData.flagDataMap)
                {
                    if (!AvailableFlagsByMagicID.ContainsKey(flagData.Value.MagicID))
                    {
                        AddNewFlagType(flagData.Value.MagicID, 1, 0);
                    }
                }
            }

            /// <summary>
            /// Replaces any existing entry for the MagicID with a new object.
            /// </summary>
            private void AddNewFlagType(int pMagicID, int pLevel, int pUsesRemaining)
            {
                AvailableFlagsByMagicID[pMagicID] = new FlagTypeAvailabilityInfo()
                {
                    MagicID = pMagicID,
                    Level = pLevel,
                    UsesRemaining = pUsesRemaining
                };
            }


            /// <summary>
            /// Adds up the uses over all flag types and is true only when the total is above zero.
            /// </summary>
            public bool PlayerHasUsableFlag
            {
                get
                {
                    int flagTotal = 0;
                    foreach (var pair in AvailableFlagsByMagicID)
                    {
                        flagTotal += pair.Value.UsesRemaining;
                    }
                    return flagTotal > 0;
                }
            }

            /// <summary>
            /// Keeps every MagicID key and puts each entry back to level 1 with 0 uses, the same
            /// state Initialize creates.
            /// </summary>
            public void Clear()
            {
                foreach (var pair in AvailableFlagsByMagicID)
                {
                    pair.Value.Level = 1;
                    pair.Value.UsesRemaining = 0;
                }
            }

            /// <summary>
            /// Turns a flag ID into its MagicID and level. The indexer throws KeyNotFoundException
            /// if that MagicID was not in the table when this object was built.
            /// </summary>
            public void UpdateLevelByFlagId(int pBestAvailableFlagIdForSomeFlag)
            {
                GangDataBag.GangFlagLevelData data = GameData.Instance.GangData.FlagsData.GetFlagDataByID(pBestAvailableFlagIdForSomeFlag);
                AvailableFlagsByMagicID[data.MagicID].Level = data.Level;
            }

            /// <summary>
            /// Overwrites the count rather than adding to it; the MagicID lookup can throw in the
            /// same way as in UpdateLevelByFlagId.
            /// </summary>
            public void UpdateQuantityByFlagId(int pFlagId, int pQuantity)
            {
                GangDataBag.GangFlagLevelData data = GameData.Instance.GangData.FlagsData.GetFlagDataByID(pFlagId);
                AvailableFlagsByMagicID[ data.MagicID ].UsesRemaining = pQuantity;
            }


            /// <summary>
            ///  Subtracts one use from the flag with the given Magic ID.
            /// </summary>
            public void ConsumeFlagByMagicID(int pMagicId)
            {
                // Throws KeyNotFoundException for an unknown MagicID; otherwise it lowers the
                // shared entry's count by one in place.
                var flag = AvailableFlagsByMagicID[pMagicId];
                if (--flag.UsesRemaining < 0)
                {
                }
            }

            /// <summary>
            ///  Debug use: prints out the available flags and the quantity of each flag that the player possess.
            /// </summary>
            public override string ToString()
            {
                // totalFlags counts the flag types that have uses left, not the sum of their uses.
                var sb = new StringBuilder();
                int totalFlags = 0;
                foreach (var pair in AvailableFlagsByMagicID)
                {
                    var flagAvailability = pair.Value;
                    if (flagAvailability.UsesRemaining <= 0) continue;
                    totalFlags++;
                    sb.Append("[FlagMagicID: " + flagAvailability.MagicID + ", Count: " + flagAvailability.UsesRemaining + "].  ");
                }
                sb.Append("Total Flag Types Available: " + totalFlags);
                return sb.ToString();
            }

        }

        /// <summary>
        /// Gang membership record for one player; PlayerGangMemberInfo holds the player's own
        /// record.
        /// </summary>
        public class GangMemberInfo
        {
            //              Type                Name                    Value
            public long UserID;//                int64                  玩家ID
            public string Name;//                 结构体CS_StringInfo     玩家名字
            public int BattlePower;//             int32                  战力
            public int HeroChipDonation;//        int32                  已捐献彩蛋
            public int CreditDonation;//          int32                  已捐献Credit
            public int LogoutDay;//               int32                   下线天数
            public int SortGameServerId;//        int32                   游戏服务器排序用ID
            public int GameServerId;//            int32                   游戏服务器ID
            public int Job;//                     int32                   0.成员,1.帮主,2.副帮主,3.先锋,4.精锐

            /// <summary>
            /// Calls Clear, so a new record starts with the same sentinel values as a cleared one.
            /// </summary>
            public GangMemberInfo()
            {
                Clear();
            }

            /// <summary>
            /// UserID and both server ids use -1 for "not set"; Job 0 matches GangJob.Member.
            /// </summary>
            public void Clear()
            {
                UserID = -1;
                Name = string.Empty;
                BattlePower = 0;
                HeroChipDonation = 0;
                CreditDonation = 0;
                LogoutDay = 0;
                SortGameServerId = -1;
                GameServerId = -1;//ZoneId in UI
                Job = 0;
            }

            /// <summary>
            /// Debug text; SortGameServerId and GameServerId are left out.
            /// </summary>
            public override string ToString()
            {
                StringBuilder sb = new StringBuilder();
                sb.Append("GangMemberInfo ");
                sb.Append("UserID: ");
                sb.Append(UserID.ToString());
                sb.Append(" Name: ");
                sb.Append(Name);
                sb.Append(" BattlePower: ");
                sb.Append(BattlePower.ToString());
                sb.Append(" HeroChipDonation: ");
                sb.Append(HeroChipDonation.ToString());
                sb.Append(" CreditDonation: ");
                sb.Append(CreditDonation.ToString());
                sb.Append(" LogoutDay: ");
                sb.Append(LogoutDay.ToString());
                sb.Append(" Job: ");
                sb.Append(Job.ToString());

                return sb.ToString();
            }
        }

        /// <summary>
        /// SC_GangMemberList 获取军团成员列表，按照类型排序,成功
        /// </summary>
        /*
         Type                   Name                    Value
         int32                   MemberCount             军团成员数
         int32                   GangId                  军团ID
         int32                   PageId                  页ID
         int32                   SortType                排序类型
         结构体CS_GangMemberInfo MemberInfos             军团成员
                                 UserID                  int64                   玩家ID
                                 Gang_Name.Name          结构体CS_StringInfoutf8 玩家名字
                                 BattlePower             int32                  战力
                                 HeroChipDonation        int32                  已捐献彩蛋
                                 CreditDonation          int32                  已捐献Credit
                                 LogoutDay               int32                   下线天数
                                 SortGameServerId        int32                   游戏服务器排序用ID
                                 GameServerId            int32                   游戏服务器ID
                                 Job                     int32                   0.成员,1.帮主,2.副帮主,3.先锋,4.精锐
        */

        public class GangMemberList
        {
            public int MemberCount;
            public int GangId;
            public int PageId;
            public int SortType;
            public List<GangMemberInfo> MemberInfos;

            /// <summary>
            /// MemberInfos has to exist before Clear runs, because Clear calls MemberInfos.Clear().
            /// </summary>
            public GangMemberList()
            {
                MemberInfos = new List<GangMemberInfo>();
                Clear();
            }

            /// <summary>
            /// Empties the same list object instead of replacing it, so any reference held
            /// elsewhere sees it empty.
            /// </summary>
            public void Clear()
            {
                MemberCount = 0;
                GangId = -1;
                PageId = -1;
                SortType = -1;
                MemberInfos.Clear();
            }
        }

        public class GangApplicantInfo
        {
            //             Type                    Name                    Value
            public long UserID;//    int64                   玩家ID
            public string Name;//    结构体CS_StringInfoutf8 玩家名字
            public int BattlePower;// int32                   战力
            public int Reserve;//     int32                    预备字段

            /// <summary>
            /// Calls Clear, so Reserve starts at -1 and UserID at -1.
            /// </summary>
            public GangApplicantInfo()
            {
                Clear();
            }

            public void Clear()
            {
                UserID = -1;
                Name = string.Empty;
                BattlePower = 0;
                Reserve = -1;
            }

            public override string ToString()
            {
                StringBuilder sb = new StringBuilder();
                sb.Append("GangMemberInfo ");
                sb.Append("UserID: ");
                sb.Append(UserID.ToString());
                sb.Append(" Name: ");
                sb.Append(Name);
                sb.Append(" BattlePower: ");
                sb.Append(BattlePower.ToString());
                sb.Append(" Reserve: ");
                sb.Append(Reserve.ToString());

                return sb.ToString();
            }
        }

        /// <summary>
        /// SC_GangApplicantList 获取申请列表
        /// </summary>
        /*
             Type                       Name                    Value
             int32                      ApplicantsCount         申请人数
             int32                      PageId                  页ID
             结构体CS_ApplicantInfo     ApplicantInfos          申请人信息
                                        UserID                  int64                   玩家ID
                                        Gang_Name.Name          结构体CS_StringInfoutf8 玩家名字
                                        BattlePower             int32                   战力
                                        Reserve int32           预备字段
         */

        public class GangApplicantList
        {
            public int ApplicantsCount;
            public int PageId;
            public List<GangApplicantInfo> ApplicantInfos;

            /// <summary>
            /// The list is created before Clear for the same reason as in GangMemberList.
            /// </summary>
            public GangApplicantList()
            {
                ApplicantInfos = new List<GangApplicantInfo>();
                Clear();
            }

            /// <summary>
            /// PageId -1 means no page is loaded. RemoveApplicantFromList adds 1 to PageId to get a
            /// page number counted from 1.
            /// </summary>
            public void Clear()
            {
                ApplicantsCount = 0;
                PageId = -1;
                ApplicantInfos.Clear();
            }
        }

        /// <summary>
        /// SC_GangList 获取军团列表，按照类型排序
        /// </summary>
        /*
             Type           Name                            Value
             int32          SortType                        排序类型
             int32          PageId                          页ID
             int32          GangCount                       军团数
             结构体CS_Gang  GangInfos                       军团信息
                            GangID                          int32               军团ID
                            LeaderID                        int64               军团长ID
                            Gang_LeaderName.LeaderName      结构体CS_StringInfo 军团长名字
                            Gang_Name.Name                  结构体CS_StringInfo 军团名
                            Gang_Notice.Notice              结构体CS_StringInfo 军团公告
                            Reputation                      int32               军团信誉
                            IconID                          int32               军团图标ID
                            MinBattlePowerRequirement       int32               最低战力需求
                            Wealth                          uint32              军团财富
                            BattlePower                     int64               总战力
                            MemberCount                     int32               当前军团成员数
                            MaxMemberCount                  int32               最大成员数
                            Level                           int32               军团等级
                            ActivatedFlagID                 int32               膜拜开启旗帜ID
                            ActivatedFlagNum                int32               膜拜开启旗帜数量
                            RankID                          int32               砖石军团排名，1开始，依次递增
         */

        public class GangInfo
        {
            public int GangID;
            public int RankID;
            public long LeaderID;
            public string LeaderName;
            public string Name;
            public string Notice;
            public int Reputation;
            public int IconID;
            public int MinBattlePowerRequirement;
            public uint Wealth;
            public long BattlePower;
            public int MemberCount;
            public int MaxMemberCount;
            public int Level;
            public int ActivatedFlagID;
            public int ActivatedFlagNum;

            /// <summary>
            /// Calls Clear; GangID starts at -1, which IsPlayerHaveGang reads as having no gang.
            /// </summary>
            public GangInfo()
            {
                Clear();
            }

            public void Clear()
            {
                GangID = -1;
                RankID = -1;
                LeaderID = -1;
                LeaderName = string.Empty;
                Name = string.Empty;
                Notice = string.Empty;
                Reputation = 0;
                IconID = -1;
                MinBattlePowerRequirement = 0;
                Wealth = 0;
                BattlePower = 0;
                MemberCount = 0;
                MaxMemberCount = 0;
                Level = 0;
                ActivatedFlagID = -1;
                ActivatedFlagNum = 0;
            }

            public override string ToString()
            {
                StringBuilder sb = new StringBuilder();
                sb.Append("GangInfo ");
                sb.Append("GangID: ");
                sb.Append(GangID.ToString());
                sb.Append(" LeaderID: ");
                sb.Append(LeaderID.ToString());
                sb.Append(" LeaderName: ");
                sb.Append(LeaderName);
                sb.Append(" Name: ");
                sb.Append(Name);
                sb.Append(" Notice: ");
                sb.Append(Notice);
                sb.Append(" Reputation: ");
                sb.Append(Reputation.ToString());
                sb.Append(" IconID: ");
                sb.Append(IconID.ToString());
                sb.Append(" MinBattlePowerRequirement: ");
                sb.Append(MinBattlePowerRequirement.ToString());
                sb.Append(" Wealth: ");
                sb.Append(Wealth.ToString());
                sb.Append(" BattlePower: ");
                sb.Append(BattlePower.ToString());
                sb.Append(" MemberCount: ");
                sb.Append(MemberCount.ToString());
                sb.Append(" MaxMemberCount: ");
                sb.Append(MaxMemberCount.ToString());
                sb.Append(" Level: ");
                sb.Append(Level.ToString());
                sb.Append(" ActivatedFlagID: ");
                sb.Append(ActivatedFlagID.ToString());
                sb.Append(" ActivatedFlagNum: ");
                sb.Append(ActivatedFlagNum.ToString());

                return sb.ToString();
            }
        }

        public class GangList
        {
            public int SortType;
            public int PageId;
            public int GangCount;
            public List<GangInfo> GangInfos;

            public GangList()
            {
                // GangInfos is created before Clear, which empties it.
                GangInfos = new List<GangInfo>();
                Clear();
            }

            public void Clear()
            {
                SortType = -1;
                GangCount = 0;
                PageId = -1;
                GangInfos.Clear();
            }
        }

        /// <summary>
        /// Gang id saved by ApplyLeave so that RevertLeave can restore it.
        /// </summary>
        public int tempGangID;
        /// <summary>
        /// Building PlayerGangFlagInfo here reads the flag table from GameData. Every member
        /// created here is later reset by Clear, which calls into each of them.
        /// </summary>
        public GangSharedData()
        {
            PlayerGangInfo = new GangInfo();
            PlayerGangMemberInfo = new GangMemberInfo();
            PlayerGangFlagInfo = new GangFlagInfo();
            MemberListBuffer = new GangMemberList();
            ApplicantListBuffer = new GangApplicantList();
            GangListBuffer = new GangList();
            FlagCurrentLevelData = new List<GangDataBag.GangFlagLevelData>();
        }

        public GangInfo PlayerGangInfo { get; set; }
        public GangMemberInfo PlayerGangMemberInfo { get; set; }
        public GangFlagInfo PlayerGangFlagInfo { get; set; }
        public GangMemberList MemberListBuffer { get; set; }
        public GangApplicantList ApplicantListBuffer { get; set; }
        public GangList GangListBuffer { get; set; }
        /// <summary>
        /// Flag rows raised by LevelUpFlag, at most one per MagicID; empty until the first level-up
        /// and after Clear.
        /// </summary>
        private List<GangDataBag.GangFlagLevelData> FlagCurrentLevelData;

        /// <summary>
        /// Resets the contents of the existing objects rather than creating new ones, so references
        /// held elsewhere stay valid and see the reset. It assumes the publicly settable properties
        /// have not been set to null.
        /// </summary>
        public void Clear()
        {
            PlayerGangInfo.Clear();
            PlayerGangMemberInfo.Clear();
            PlayerGangFlagInfo.Clear();
            MemberListBuffer.Clear();
            ApplicantListBuffer.Clear();
            GangListBuffer.Clear();
            FlagCurrentLevelData.Clear();
        }

        /// <summary>
        /// Only a positive GangID counts, so both the -1 sentinel and 0 mean the player has no
        /// gang.
        /// </summary>
        public bool IsPlayerHaveGang { get { return PlayerGangInfo.GangID > 0; } }

        /// <summary>
        /// Example: with GangID 12, tempGangID becomes 12 and GangID becomes -1, so
        /// IsPlayerHaveGang turns false until RevertLeave puts 12 back. Calling ApplyLeave twice
        /// before reverting saves -1 the second time.
        /// </summary>
        public void ApplyLeave()
        {
            tempGangID = PlayerGangInfo.GangID;
            PlayerGangInfo.GangID = -1;
        }

        public void RevertLeave()
        {
            PlayerGangInfo.GangID = tempGangID;
        }

        /// <summary>
        /// Used locally to change the flag level.  We must also use the FlagsData to assist in the transaction.
        /// </summary>
        public void LevelUpFlag(int pFlagID)
        {
            // LevelUpFlag looks up the row for the new flag ID and records it as the current level
            // for that MagicID.
            GangDataBag.GangFlagLevelData newData =
                GameData.Instance.GangData.FlagsData.GetFlagDataByID(pFlagID);

            // Removing before adding keeps at most one row per MagicID.
            FlagCurrentLevelData.RemoveAll(x => x.MagicID == newData.MagicID); // First remove the flag by MagicID
            FlagCurrentLevelData.Add(newData); // Then add it back.

            // Keeps the level in PlayerGangFlagInfo in step with FlagCurrentLevelData.
            PlayerGangFlagInfo.UpdateLevelByFlagId(pFlagID);
        }

        /// <summary>
        /// Returns the levelled-up row for the MagicID if LevelUpFlag recorded one; otherwise it
        /// falls back to the table's level-1 row.
        /// </summary>
        public GangDataBag.GangFlagLevelData GetFlagLevelDataFromMagicID(int pMagicID)
        {
            if (FlagCurrentLevelData.Exists(x => x.MagicID == pMagicID))
            {
                return FlagCurrentLevelData.Find(x => x.MagicID == pMagicID);
            }

            return GameData.Instance.GangData.FlagsData.GetFlagDataByMagicIDandLevel(pMagicID, 1);
        }

        /// <summary>
        /// Updates the applicant view after one applicant is handled, assuming pages of 10. It acts
        /// only when ApplicantsCount is above zero. If that was the last applicant, it clears the
        /// buffer and notifies with it. If it was the only entry on a page after the first, it
        /// requests the previous page. If it is on the last page and present there, it is removed
        /// in place. In any other case the current page is requested again. pApplicantID is used
        /// only in the in-place removal case.
        /// </summary>
        public void RemoveApplicantFromList(long pApplicantID)
        {
            if (ApplicantListBuffer.ApplicantsCount > 0)
            {
                // PageId is counted from 0, so pageId is the page number counted from 1.
                int pageId = ApplicantListBuffer.PageId + 1;
                // Rounds up to whole pages of 10: for 23 applicants, (23 + 9) / 10 = 3.
                int totalPageNum = (ApplicantListBuffer.ApplicantsCount + 9) / 10;

                //Empty List.
                if (ApplicantListBuffer.ApplicantsCount == 1)
                {
                    ApplicantListBuffer.Clear();
                    // Sends the emptied buffer (count 0, PageId -1) under the response name, as if
                    // an empty list had come back.
                    NotificationCenter.Instance.Notify("JALVEDOR.NC.Manager.GangManager.GANG_RESP_APPLICANT_LIST", ApplicantListBuffer);
                }

                    //Empty Page, so we request for page - 1.
                else if (pageId > 1 && ApplicantListBuffer.ApplicantInfos.Count == 1)
                {
                    // pageId - 2 equals PageId - 1, the previous page counted from 0: with PageId
                    // 2 it requests page 1.
                    int prevPage = pageId - 2;
                    NotificationCenter.Instance.Notify("JALVEDOR.NC.Manager.GangManager.GANG_REQUEST_APPLICANT_LIST", prevPage);
                }

                    // Remove applicant instantly without asking for new list.
                else if (pageId == totalPageNum && ApplicantListBuffer.ApplicantInfos.Exists(x => x.UserID == pApplicantID))
                {
                    // On the last page nothing moves up from later pages, so the entry can be
                    // removed locally and the count lowered without a new request.
                    ApplicantListBuffer.ApplicantInfos.RemoveAt(ApplicantListBuffer.ApplicantInfos.FindIndex(x => x.UserID == pApplicantID));
                    ApplicantListBuffer.ApplicantsCount--;
                    NotificationCenter.Instance.Notify("JALVEDOR.NC.Manager.GangManager.GANG_RESP_APPLICANT_LIST", ApplicantListBuffer);
                }
                
                    //Player approved applicant in a page in the middle, so we request for the new list.
                else
                {
                    // Requests the same page again, counted from 0, since later entries shift onto
                    // it after the removal.
                    NotificationCenter.Instance.Notify("JALVEDOR.NC.Manager.GangManager.GANG_REQUEST_APPLICANT_LIST", ApplicantListBuffer.PageId);
                }
            }
        }
    }
}
