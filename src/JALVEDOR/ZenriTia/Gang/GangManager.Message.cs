/*
 * Builds and sends the player's gang requests, and applies the server's gang responses to the
 * shared gang state. Each Request method takes a message from MsgFactory, stamps it with the
 * player's UserID from AuthManager and sends it through ZenriTiaServerConnection. Each
 * OnMessageReceived handler casts the incoming message and usually drops it unless its UserId is
 * the current player. It then either writes into gangSharedData and calls
 * gangSharedDataContainer.NotifyChange, or forwards the result under a NotificationCenter string
 * key. Fixed-size byte fields are sent as UTF-8 copies and read back up to Text.GetCStringSize. A
 * few requests change local state before any reply arrives, and a later response may undo that
 * change.
 */
using System;
using System.Text;

using JALVEDOR.ZenriTia.SharedData;
using JALVEDOR.ZenriTia.Authentication;
using JALVEDOR.ZenriTia.Network;
using JALVEDOR.ZenriTia.Data;
using JALVEDOR.ZenriTia.UI;
using JALVEDOR.NC;
using JALVEDOR.Network;
using JALVEDOR.Util;

namespace JALVEDOR.ZenriTia.Gang
{
    public partial class GangManager
    {
        //!< 请求工会公告（GANG_REQ_CONSORTIAPROCLAIM）
        public void RequestGangNotice()
        {
            // The gang ID comes from PlayerGangInfo as last set by the create or CONSORTIAMYSELF
            // handlers. Before either has run, it holds whatever GangSharedData starts with.
            MSG_REQUEST_CONSORTIAPROCLAIM pMessage = MsgFactory.Create<MSG_REQUEST_CONSORTIAPROCLAIM>();
            pMessage.UserId = AuthManager.Instance.UserID;
            pMessage.ConsortiaId = gangSharedData.PlayerGangInfo.GangID;
            ZenriTiaServerConnection.Instance.SendMessage(pMessage);
        }

        //!< 请求工会公告回应消息（GANG_RESP_CONSORTIAPROCLAIM）
        public void OnMessageReceived_MSG_RESP_CONSORTIAPROCLAIM(IMessage pMessage)
        {
            MSG_RESP_CONSORTIAPROCLAIM pResponseMessage = NetMsg.Cast<MSG_RESP_CONSORTIAPROCLAIM>(pMessage);

            if (pResponseMessage != null)
            {
                // A notice sent to another user is ignored; only the player's own is stored.
                if (pResponseMessage.UserId == AuthManager.Instance.UserID)
                {
                    // Proclaim is a fixed byte field. Only the bytes up to the length from
                    // Text.GetCStringSize are decoded, so bytes past that length are not part of
                    // the notice.
                    gangSharedData.PlayerGangInfo.Notice = Encoding.UTF8.GetString(pResponseMessage.Proclaim, 0, Text.GetCStringSize(pResponseMessage.Proclaim));

                    // Listeners of the shared gang data see the new notice only after this call.
                    gangSharedDataContainer.NotifyChange();
                }
            }
        }


        //!< 工会创建（GANG_REQ_CREATECONSORTIA）
        public void RequestCreateGang(SharedData.GangSharedData.GangInfo pGangInfo)
        {
            MSG_REQUEST_CREATECONSORTIA pMessage = MsgFactory.Create<MSG_REQUEST_CREATECONSORTIA>();
            pMessage.UserId = AuthManager.Instance.UserID;

            // Name and notice are copied into fixed byte fields without a length check. An encoded
            // string longer than the field makes Buffer.BlockCopy throw, and a null Name or Notice
            // makes GetBytes throw.
            byte[] arBytes = Encoding.UTF8.GetBytes(pGangInfo.Name);
            Buffer.BlockCopy(arBytes, 0, pMessage.Name, 0, arBytes.Length);

            arBytes = Encoding.UTF8.GetBytes(pGangInfo.Notice);
            Buffer.BlockCopy(arBytes, 0, pMessage.Proclaim, 0, arBytes.Length);

            pMessage.LimitBattlePower = pGangInfo.MinBattlePowerRequirement;

            // HeadId is a byte, so the int IconID keeps only its low 8 bits; for example, 257 goes
            // out as 1.
            pMessage.HeadId = (byte)pGangInfo.IconID;
            ZenriTiaServerConnection.Instance.SendMessage(pMessage);
        }

        //!< 工会创建回应（GANG_RESP_CREATECONSORTIA）
        public void OnMessageReceived_MSG_RESP_CREATECONSORTIA(IMessage pMessage)
        {
            MSG_RESP_CREATECONSORTIA pResponseMessage = NetMsg.Cast<MSG_RESP_CREATECONSORTIA>(pMessage);

            // Success needs a non-null message, addressed to this player, with ErrorCode 0. Every
            // other case, including a reply meant for another user, goes to the error branch.
            if (pResponseMessage != null && pResponseMessage.UserId == AuthManager.Instance.UserID && pResponseMessage.ErrorCode == 0)
            {
                //!< 已保存玩家工会属性数据
                gangSharedData.PlayerGangInfo.GangID = pResponseMessage.ConsortiaId;
                // The creator becomes leader, so LeaderID is set from the player's own ID rather
                // than read from the response.
                gangSharedData.PlayerGangInfo.LeaderID = AuthManager.Instance.UserID;
                gangSharedData.PlayerGangInfo.MinBattlePowerRequirement = pResponseMessage.LimitBattlePower;
                gangSharedData.PlayerGangInfo.IconID = pResponseMessage.HeadId;

                gangSharedData.PlayerGangInfo.Name = Encoding.UTF8.GetString(pResponseMessage.Name, 0, Text.GetCStringSize(pResponseMessage.Name));
                gangSharedData.PlayerGangInfo.Notice = Encoding.UTF8.GetString(pResponseMessage.Proclaim, 0, Text.GetCStringSize(pResponseMessage.Proclaim));

                // A new gang starts with the creator as its only member. The member cap comes from
                // table level 1 while Level is stored as 0. The level-up broadcast uses the same
                // offset when it looks up Level + 1.
                gangSharedData.PlayerGangInfo.MemberCount = 1;
                GangDataBag.GangLevelData dataLevelForCreate = GameData.Instance.GangData.LevelsData.GetLevelDataByLevel(1);
                gangSharedData.PlayerGangInfo.MaxMemberCount = dataLevelForCreate.LeaguerNum;
                gangSharedData.PlayerGangInfo.Level = 0;
                gangSharedData.PlayerGangMemberInfo.Job = (int)SharedData.GangSharedData.GangJob.Leader;

                gangSharedDataContainer.NotifyChange();
            }
            else
            {
                // Error codes map to text IDs, and codes 2 and 3 share one text. Any code outside
                // 1 to 6 leaves sContent empty, and that empty notice is still pushed.
                string sContent = string.Empty;
                switch (pResponseMessage.ErrorCode)
                {
                    case 1:
                        {
                            sContent = TextHelper.GetText(2552);
                            break;
                        }
                    case 2:
                        {
                            sContent = TextHelper.GetText(2573);
                            break;
                        }
                    case 3:
                        {
                            sContent = TextHelper.GetText(2573);
                            break;
                        }
                    case 4:
                        {
                            sContent = TextHelper.GetText(2576);
                            break;
                        }
                    case 5:
                        {
                            sContent = TextHelper.GetText(2575);
                            break;
                        }
                    case 6:
                        {
                            sContent = TextHelper.GetText(2574);
                            break;
                        }
                }
                //!< 推送错误状态码对应的提示Text，以提示创建失败
                OverScreenText.Push(sContent, OverScreenText.Intention.Notice);
            }
        }

        //!< 请求玩家自己工会属性改变（GANG_RESP_CONSORTIAMYSELF）
        public void OnMessageReceived_MSG_RESP_CONSORTIAMYSELF(IMessage pMessage)
        {
            MSG_RESP_CONSORTIAMYSELF pResponseMessage = NetMsg.Cast<MSG_RESP_CONSORTIAMYSELF>(pMessage);

            // Only the player's own snapshot is applied.
            if (pResponseMessage != null && pResponseMessage.UserId == AuthManager.Instance.UserID)
            {
                // A positive ConsortiaId means the player is in a gang, and every listed field is
                // overwritten from the response. Zero or below means no gang, so all gang state is
                // cleared instead.
                if (pResponseMessage.ConsortiaId > 0)
                {
                    gangSharedData.PlayerGangInfo.GangID = pResponseMessage.ConsortiaId;
                    gangSharedData.PlayerGangInfo.LeaderID = pResponseMessage.ConsortiaUserId;
                    gangSharedData.PlayerGangInfo.BattlePower = pResponseMessage.BattlePower;
                    gangSharedData.PlayerGangInfo.Name = Encoding.UTF8.GetString(pResponseMessage.Name, 0, Text.GetCStringSize(pResponseMessage.Name));
                    gangSharedData.PlayerGangInfo.Notice = Encoding.UTF8.GetString(pResponseMessage.Proclaim, 0, Text.GetCStringSize(pResponseMessage.Proclaim));
                    gangSharedData.PlayerGangInfo.LeaderName = Encoding.UTF8.GetString(pResponseMessage.ConsortiaLead, 0, Text.GetCStringSize(pResponseMessage.ConsortiaLead));
                    gangSharedData.PlayerGangInfo.Wealth = (uint)pResponseMessage.Wealth;
                    gangSharedData.PlayerGangInfo.MinBattlePowerRequirement = pResponseMessage.LimitBattlePower;
                    gangSharedData.PlayerGangInfo.MemberCount = pResponseMessage.MemberCount;
                    gangSharedData.PlayerGangInfo.MaxMemberCount = pResponseMessage.MaxMemberCount;
                    gangSharedData.PlayerGangInfo.IconID = pResponseMessage.HeadId;
                    gangSharedData.PlayerGangInfo.Level = pResponseMessage.Level;

                    gangSharedData.PlayerGangInfo.RankID = pResponseMessage.BattlePowerSortId;

                    gangSharedData.PlayerGangMemberInfo.Job = pResponseMessage.Job;

                    // BufferLen says how many BufferInfo entries are valid, and each one is passed
                    // to LevelUpFlag in order.
                    for (int i = 0; i < pResponseMessage.BufferLen; i++)
                    {
                        gangSharedData.LevelUpFlag(pResponseMessage.BufferInfo[i]);
                    }
                }
                else
                {
                    gangSharedData.Clear();
                }
                // This fires in both branches, so listeners also learn when the player has no
                // gang.
                gangSharedDataContainer.NotifyChange();
            }
        }

        /// <summary>
        /// Applies the flag stock and personal donation progress carried in the role info message,
        /// for the current player only.
        /// </summary>
        void OnMessageReceived_MSG_DBSERVER_ROLEINFO(IMessage pMessage)
        {
            MSG_DBSERVER_ROLEINFO pResponseMessage = NetMsg.Cast<MSG_DBSERVER_ROLEINFO>(pMessage);

            if (pResponseMessage != null && pResponseMessage.UserId == AuthManager.Instance.UserID)
            {
                //!< 设置玩家的旗帜Buffer
                gangSharedData.PlayerGangFlagInfo.Clear();
                // The message carries exactly four flag slots. A slot whose ID is 0 is skipped, so
                // after the Clear above only occupied slots hold a quantity.
                for (int i = 0; i < 4; i++)
                {
                    if (pResponseMessage.ConsortiaBufId[i] > 0)
                    {
                        gangSharedData.PlayerGangFlagInfo.UpdateQuantityByFlagId(pResponseMessage.ConsortiaBufId[i], pResponseMessage.ConsortiaBufNum[i]);
                    }
                }

                //!< 设置玩家的捐献进度
                gangSharedData.PlayerGangMemberInfo.HeroChipDonation = pResponseMessage.ConsortiaWealth;

                // Flag quantities and donation are published together in one change notification.
                gangSharedDataContainer.NotifyChange();
            }
        }

        //!< （GANG_RESP_CONSORTIACHATBRO）
        public void OnMessageReceived_MSG_RESP_CONSORTIACHATBRO(IMessage pMessage)
        {
            MSG_RESP_CONSORTIACHATBRO pResponseMessage = NetMsg.Cast<MSG_RESP_CONSORTIACHATBRO>(pMessage);

            // Broadcasts are filtered by gang, not by user. Any event for the player's current
            // gang is applied, whichever member caused it.
            if (pResponseMessage != null && pResponseMessage.ConsortiaId == gangSharedData.PlayerGangInfo.GangID)
            {
                // Type selects the event, and each case updates only the fields that event
                // changes. NotifyChange runs once after the switch for every type, including 7, 8
                // and unknown values that change nothing.
                switch (pResponseMessage.Type)
                {
                    //!< b.6	0-增加成员
                    case 0:
                        {
                            gangSharedData.PlayerGangInfo.MemberCount += 1;
                            break;
                        }

                    //!< b.6	1-删减成员
                    case 1:
                        {
                            // If the removed member is the player, all gang state is cleared and
                            // no member list is requested again.
                            if (pResponseMessage.UserId == AuthManager.Instance.UserID)
                            {
                                //!< 玩家已经被踢出公会
                                gangSharedData.Clear();
                            }
                            else
                            {
                                gangSharedData.PlayerGangInfo.MemberCount -= 1;

                                // A non-negative PageId is treated as a loaded member list page,
                                // and only then is the list fetched again.
                                if (gangSharedData.MemberListBuffer.PageId >= 0)
                                {
                                    // A page other than page 0 that held at most one entry may be
                                    // empty after the removal, so the previous page is requested.
                                    // For example, page 3 with one entry requests page 2, while
                                    // page 3 with five entries or page 0 with one entry requests
                                    // the same page.
                                    int iRequestPageId = gangSharedData.MemberListBuffer.MemberInfos.Count > 1 || gangSharedData.MemberListBuffer.PageId == 0 ? gangSharedData.MemberListBuffer.PageId : gangSharedData.MemberListBuffer.PageId - 1;
                                    RequestGangMember(gangSharedData.PlayerGangInfo.GangID, iRequestPageId, gangSharedData.MemberListBuffer.SortType);
                                }
                            }
                            break;
                        }

                    //!< b.6	2-捐献
                    case 2:
                        {
                            // Only the player's own donation total grows by ThrowWealth. The
                            // gang's wealth is replaced whoever donated.
                            if (pResponseMessage.UserId == AuthManager.Instance.UserID)
                            {
                                gangSharedData.PlayerGangMemberInfo.HeroChipDonation += pResponseMessage.ThrowWealth;
                            }
                            gangSharedData.PlayerGangInfo.Wealth = (uint)pResponseMessage.Wealth;
                            break;
                        }

                    //!< b.6	3-更改公会属性
                    case 3:
                        {
                            //!< b.6	公会公告
                            //!< b.6	加入门槛
                            gangSharedData.PlayerGangInfo.Notice = Encoding.UTF8.GetString(pResponseMessage.Proclaim, 0, Text.GetCStringSize(pResponseMessage.Proclaim));
                            // An edit broadcast carries all editable fields, so notice, threshold,
                            // icon and wealth are overwritten together.
                            gangSharedData.PlayerGangInfo.MinBattlePowerRequirement = (int)pResponseMessage.LimitBattlePower;
                            gangSharedData.PlayerGangInfo.IconID = pResponseMessage.HeadId;
                            gangSharedData.PlayerGangInfo.Wealth = (uint)pResponseMessage.Wealth;
                            break;
                        }

                    //!< b.6	4-公会长变化
                    case 4:
                        {
                            //!< 自己公会长变动的话需要清理自己的公会职位信息
                            if (gangSharedData.PlayerGangInfo.LeaderID == AuthManager.Instance.UserID)
                            {
                                gangSharedData.PlayerGangMemberInfo.Job = (int)GangSharedData.GangJob.Member;
                            }

                            //!< 设置自己现在的公会职位
                            if (pResponseMessage.UserId == AuthManager.Instance.UserID)
                            {
                                gangSharedData.PlayerGangMemberInfo.Job = pResponseMessage.Job;
                            }
                            // LeaderID is overwritten only after the check above, which must see
                            // the old leader. Moving this line earlier would stop a former leader
                            // from being demoted to Member.
                            gangSharedData.PlayerGangInfo.LeaderID = pResponseMessage.ConsortiaLeaderId;
                            gangSharedData.PlayerGangInfo.LeaderName = Encoding.UTF8.GetString(pResponseMessage.ConsortiaLeader, 0, Text.GetCStringSize(pResponseMessage.ConsortiaLeader));

                            if (gangSharedData.MemberListBuffer.PageId >= 0)
                            {
                                // The loaded page is fetched again so its members' Job values
                                // reflect the new leader.
                                RequestGangMember(gangSharedData.PlayerGangInfo.GangID, gangSharedData.MemberListBuffer.PageId, gangSharedData.MemberListBuffer.SortType);
                            }
                            break;
                        }

                    case 5:
                        {
                            //!< b.6	 5-公会升级
                            gangSharedData.PlayerGangInfo.Level = pResponseMessage.Level;
                            gangSharedData.PlayerGangInfo.Wealth = (uint)pResponseMessage.Wealth;

                            //!< 更新公会的成员数
                            GangDataBag.GangLevelData dataLevel = GameData.Instance.GangData.LevelsData.GetLevelDataByLevel(gangSharedData.PlayerGangInfo.Level + 1);
                            // The cap is read from table level Level + 1. For example, a gang now
                            // at Level 2 takes LeaguerNum from table level 3.
                            gangSharedData.PlayerGangInfo.MaxMemberCount = dataLevel.LeaguerNum;
                            break;
                        }

                    case 6:
                        {
                            //!< b.6	6-购买旗帜 
                            gangSharedData.LevelUpFlag(pResponseMessage.BufferId);
                            break;
                        }
                        
                    case 7:
                        {
                            //!< b.6	7-使用旗帜清空
                            break;
                        }

                    case 8:
                        {
                            //!< b.6	8 战争结束清理时间
                            break;
                        }

                    // A single member's job changed. The player's own Job is updated only when
                    // they are the target, and the loaded member page is fetched again either way.
                    case 9:
                        {
                            if (pResponseMessage.UserId == AuthManager.Instance.UserID)
                            {
                                gangSharedData.PlayerGangMemberInfo.Job = pResponseMessage.Job;
                            }

                            if (gangSharedData.MemberListBuffer.PageId >= 0)
                            {
                                RequestGangMember(gangSharedData.PlayerGangInfo.GangID, gangSharedData.MemberListBuffer.PageId, gangSharedData.MemberListBuffer.SortType);
                            }
                            break;
                        }
                    default:break;
                }

                gangSharedDataContainer.NotifyChange();
            }
        }

        //!< 方法说明：获取工会成员列表
        public void RequestGangMember(int pGangId, int pPageId, int pType)
        {
            // Fetches one page of a gang's member list. The response echoes pType into
            // MemberListBuffer.SortType, and later refreshes reuse that value.
            MSG_REQUEST_CONSORTIAMEMBER pMessage = MsgFactory.Create<MSG_REQUEST_CONSORTIAMEMBER>();
            pMessage.UserId = AuthManager.Instance.UserID;
            pMessage.PageId = pPageId;
            pMessage.ConsortiaId = pGangId;
            pMessage.Type = pType;
            ZenriTiaServerConnection.Instance.SendMessage(pMessage);
        }

        //!< 回应请求工会成员列表
        public void OnMessageReceived_MSG_RESP_CONSORTIAMEMBER(IMessage pMessage)
        {
            MSG_RESP_CONSORTIAMEMBER pResponseMessage = NetMsg.Cast<MSG_RESP_CONSORTIAMEMBER>(pMessage);

            if (pResponseMessage != null)
            {
                if(pResponseMessage.UserId == AuthManager.Instance.UserID)
                {
                    // The buffer is cleared before filling, so it holds exactly one page: the one
                    // from the latest response for this player.
                    gangSharedData.MemberListBuffer.Clear();
                    gangSharedData.MemberListBuffer.GangId = pResponseMessage.ConsortiaId;
                    gangSharedData.MemberListBuffer.MemberCount = pResponseMessage.MemberCount;
                    gangSharedData.MemberListBuffer.PageId = pResponseMessage.PageId;
                    gangSharedData.MemberListBuffer.SortType = pResponseMessage.Type;

                    if (pResponseMessage.DataLen > 0)
                    {
                        // DataLen gives how many Data entries are valid. Each becomes a new
                        // GangMemberInfo with its name decoded from the byte field.
                        for (int i = 0; i < pResponseMessage.DataLen; i++)
                        {
                            SharedData.GangSharedData.GangMemberInfo tempMemberInfo = new SharedData.GangSharedData.GangMemberInfo();
                            MSG_RESP_CONSORTIAMEMBER_TEMP pTemp = pResponseMessage.Data[i];
                            tempMemberInfo.UserID = pTemp.UserId;
                            tempMemberInfo.Name = Encoding.UTF8.GetString(pTemp.Name, 0, Text.GetCStringSize(pTemp.Name));
                            tempMemberInfo.BattlePower = pTemp.BattlePower;
                            tempMemberInfo.HeroChipDonation = pTemp.ThrowHeroChip;
                            tempMemberInfo.CreditDonation = pTemp.ThrowCredit;
                            tempMemberInfo.LogoutDay = pTemp.LogoutDay;
                            tempMemberInfo.SortGameServerId = pTemp.SortGameServerId;
                            tempMemberInfo.GameServerId = pTemp.GameServerId;
                            tempMemberInfo.Job = pTemp.Job;

                            gangSharedData.MemberListBuffer.MemberInfos.Add(tempMemberInfo);
                        }
                    }
                    // Listeners receive the buffer object itself, which the next member list
                    // response clears and refills.
                    NotificationCenter.Instance.Notify("JALVEDOR.NC.Manager.GangManager.GANG_RESP_MEMBER_LIST", gangSharedData.MemberListBuffer);
                }
            }
        }

        //!< 请求加入工会申请者列表
        public void RequestGangApplicant(int pPageId)
        {
            // No gang ID is sent, only the user and the page.
            MSG_REQUEST_CONSORTIAAUTHUSER pMessage = MsgFactory.Create<MSG_REQUEST_CONSORTIAAUTHUSER>();
            pMessage.UserId = AuthManager.Instance.UserID;
            pMessage.PageId = pPageId;
            ZenriTiaServerConnection.Instance.SendMessage(pMessage);
        }

        //!< 回应请求工会申请者列表
        public void OnMessageReceived_MSG_RESP_CONSORTIAAUTHUSER(IMessage pMessage)
        {
            MSG_RESP_CONSORTIAAUTHUSER pResponseMessage = NetMsg.Cast<MSG_RESP_CONSORTIAAUTHUSER>(pMessage);

            if (pResponseMessage != null &&
                pResponseMessage.UserId == AuthManager.Instance.UserID)
            {
                // As with the member list, this buffer holds a single page and is rebuilt from
                // scratch.
                gangSharedData.ApplicantListBuffer.Clear();
                gangSharedData.ApplicantListBuffer.ApplicantsCount = pResponseMessage.UserCount;
                gangSharedData.ApplicantListBuffer.PageId = pResponseMessage.PageId;

                if (pResponseMessage.DataLen > 0)
                {
                    for (int i = 0; i < pResponseMessage.DataLen; i++)
                    {
                        SharedData.GangSharedData.GangApplicantInfo tempApplicantInfo = new SharedData.GangSharedData.GangApplicantInfo();
                        MSG_RESP_CONSORTIAAUTHUSER_TEMP pTemp = pResponseMessage.Data[i];
                        // A null or empty name field yields an empty string instead of being
                        // decoded.
                        tempApplicantInfo.Name = pTemp.Name == null || pTemp.Name.Length == 0 ? string.Empty : Encoding.UTF8.GetString(pTemp.Name, 0, Text.GetCStringSize(pTemp.Name));
                        tempApplicantInfo.UserID = pTemp.UserId;
                        tempApplicantInfo.BattlePower = (int)pTemp.BattlePower;
                        tempApplicantInfo.Reserve = pTemp.Reserve;

                        gangSharedData.ApplicantListBuffer.ApplicantInfos.Add(tempApplicantInfo);
                    }
                }
                NotificationCenter.Instance.Notify("JALVEDOR.NC.Manager.GangManager.GANG_RESP_APPLICANT_LIST", gangSharedData.ApplicantListBuffer);
            }
        }

        /// <summary>
        /// Accept and reject differ only in the Agree value: 1 accepts and 0 rejects.
        /// </summary>
        void AcceptGangApplicant(long pApplicantID)
        {
            ProcessGangApplicant(pApplicantID, 1);
        }

        void RejectGangApplicant(long pApplicantID)
        {
            ProcessGangApplicant(pApplicantID, 0);
        }

        /// <summary>
        /// Sends the decision and removes the applicant from the local list at once, without
        /// waiting for a reply. The reply handler only forwards ErrorCode and does not put the
        /// applicant back.
        /// </summary>
        void ProcessGangApplicant(long pApplicantID, int pActionID)
        {
            MSG_REQUEST_DEALCONSORTIAAUTHUSER pMessage = MsgFactory.Create<MSG_REQUEST_DEALCONSORTIAAUTHUSER>();
            pMessage.UserId = AuthManager.Instance.UserID;
            pMessage.ObjUserId = pApplicantID;
            pMessage.Agree = pActionID;
            ZenriTiaServerConnection.Instance.SendMessage(pMessage);

            gangSharedData.RemoveApplicantFromList(pApplicantID);
        }

        //!< 回应申请者处理结果
        public void OnMessageReceived_MSG_RESP_DEALCONSORTIAAUTHUSER(IMessage pMessage)
        {
            MSG_RESP_DEALCONSORTIAAUTHUSER pResponseMessage = NetMsg.Cast<MSG_RESP_DEALCONSORTIAAUTHUSER>(pMessage);

            if (pResponseMessage != null &&
                pResponseMessage.UserId == AuthManager.Instance.UserID)
            {
                // Listeners receive only the error code; no shared data changes here.
                NotificationCenter.Instance.Notify<int>("JALVEDOR.NC.Manager.GangManager.GANG_RESP_PROCESS_APPLICANT", pResponseMessage.ErrorCode);
            }
        }

        //!< 请求工会编辑（GANG_REQ_EDITCONSORTIA）
        public void RequestEditGang(int pMinBattlePowerRequirement, int pIconID, string pNotice)
        {
            MSG_REQUEST_EDITCONSORTIA pMessage = MsgFactory.Create<MSG_REQUEST_EDITCONSORTIA>();
            pMessage.UserId = AuthManager.Instance.UserID;

            // pNotice must be non-null and must encode to no more bytes than Proclaim holds, or
            // GetBytes or BlockCopy throws.
            byte[] arBytes = Encoding.UTF8.GetBytes(pNotice);
            Buffer.BlockCopy(arBytes, 0, pMessage.Proclaim, 0, arBytes.Length);

            // The threshold is sent as uint, so a negative int goes out as a large value; for
            // example, -1 becomes 4294967295.
            pMessage.LimitBattlePower = (uint)pMinBattlePowerRequirement;
            pMessage.HeadId = (byte)pIconID;
            ZenriTiaServerConnection.Instance.SendMessage(pMessage);
        }

        //!< （GANG_RESP_EDITCONSORTIA）
        public void OnMessageReceived_MSG_RESP_EDITCONSORTIA(IMessage pMessage)
        {
            MSG_RESP_EDITCONSORTIA pResponseMessage = NetMsg.Cast<MSG_RESP_EDITCONSORTIA>(pMessage);

            // Shared data is not changed here. The broadcast handler's type 3 case writes notice,
            // threshold and icon; this handler only reports ErrorCode.
            NotificationCenter.Instance.Notify<int>("JALVEDOR.NC.Manager.GangManager.GANG_RESP_EDIT", pResponseMessage.ErrorCode);
        }

        //!< 捐献
        public void RequestDonation(int pType, int pValue)
        {
            // The local donation total is not touched here. The broadcast handler's type 2 case
            // adds ThrowWealth when the donor is this player.
            MSG_REQUEST_CONSORTIAPRESENT pMessage = MsgFactory.Create<MSG_REQUEST_CONSORTIAPRESENT>();
            pMessage.UserId = AuthManager.Instance.UserID;
            pMessage.Type = pType;
            pMessage.Value = pValue;
            ZenriTiaServerConnection.Instance.SendMessage(pMessage);
        }

        //!< 删除成员
        public void RequestDeleteMember(long pDelUserID)
        {
            MSG_REQUEST_CONSORTIADELMEMBER pMessage = MsgFactory.Create<MSG_REQUEST_CONSORTIADELMEMBER>();
            pMessage.UserId = AuthManager.Instance.UserID;
            pMessage.DelUserId = pDelUserID;

            ZenriTiaServerConnection.Instance.SendMessage(pMessage);

            // Deleting oneself means leaving the gang.
            // OnMessageReceived_MSG_RESP_CONSORTIADELMEMBER reverts this local leave when the
            // reply carries error code 2.
            if (pDelUserID == AuthManager.Instance.UserID)
            {
                //!< 请求退出工会时,立马刷新界面
                gangSharedData.ApplyLeave();
                gangSharedDataContainer.NotifyChange();
            }
        }

        //!< 回应删除工会成员数据（GANG_REQ_CONSORTIADELMEMBER）
        public void OnMessageReceived_MSG_RESP_CONSORTIADELMEMBER(IMessage pMessage)
        {
            MSG_RESP_CONSORTIADELMEMBER pResponseMessage = NetMsg.Cast<MSG_RESP_CONSORTIADELMEMBER>(pMessage);

            if (pResponseMessage != null && pResponseMessage.UserId == AuthManager.Instance.UserID)
            {
                //!< 请求退出工会时
                if (pResponseMessage.ErrorCode == 2)
                {
                    // Undoes the ApplyLeave done in RequestDeleteMember. Other error codes keep
                    // local state and are only forwarded.
                    gangSharedData.RevertLeave();
                    gangSharedDataContainer.NotifyChange();
                }

                NotificationCenter.Instance.Notify<int>("JALVEDOR.NC.Manager.GangManager.GANG_RESP_DEL_MEMBER", pResponseMessage.ErrorCode);
            }
        }

        //!< 请求加入工会
        public void RequestJoinGang2(int pGangId)
        {
            MSG_REQUEST_JOINCONSORTIA2 pMessage = MsgFactory.Create<MSG_REQUEST_JOINCONSORTIA2>();
            pMessage.UserId = AuthManager.Instance.UserID;
            pMessage.ConsortiaId = pGangId;

            ZenriTiaServerConnection.Instance.SendMessage(pMessage);
        }

        //!< 回应请求加入工会（GANG_RESP_JOINCONSORTIA2）
        public void OnMessageReceived_MSG_RESP_JOINCONSORTIA2(IMessage pMessage)
        {
            MSG_RESP_JOINCONSORTIA2 pResponseMessage = NetMsg.Cast<MSG_RESP_JOINCONSORTIA2>(pMessage);

            if (pResponseMessage != null && pResponseMessage.UserId == AuthManager.Instance.UserID)
            {
                // Only the error code is forwarded; this handler does not change shared gang data.
                NotificationCenter.Instance.Notify<int>("JALVEDOR.NC.Manager.GangManager.GANG_RESP_JOIN2", pResponseMessage.ErrorCode);
            }
        }

        //!< 请求公会升级或旗帜升级（GANG_REQ_CONSORTIAUPGRADE）
        public void RequestGangUpgrade(int pType, int pBufferId)
        {
            MSG_REQUEST_CONSORTIAUPGRADE pMessage = MsgFactory.Create<MSG_REQUEST_CONSORTIAUPGRADE>();
            pMessage.UserId = AuthManager.Instance.UserID;
            pMessage.BufferId = pBufferId;
            pMessage.Type = pType;
            // No local state changes here. The broadcast handler's type 5 and type 6 cases are
            // where level and flag updates are written.
            ZenriTiaServerConnection.Instance.SendMessage(pMessage);
        }

        //!< 设置成员职位属性或解雇生效（GANG_REQ_CONSORTIASETJOB）
        public void RequestSetJob(long pObjUserId, int pJob, int pType)
        {
            MSG_REQUEST_CONSORTIASETJOB pMessage = MsgFactory.Create<MSG_REQUEST_CONSORTIASETJOB>();
            pMessage.UserId = AuthManager.Instance.UserID;
            pMessage.ObjUserId = pObjUserId;
            // Job and Type are narrowed to bytes, keeping only the low 8 bits of each int.
            pMessage.Job = (byte)pJob;
            pMessage.Type = (byte)pType;
            ZenriTiaServerConnection.Instance.SendMessage(pMessage);
        }
        
        //!< 回应设置职位属性或解雇生效（GANG_RESP_CONSORTIASETJOB）
        public void OnMessageReceived_MSG_RESP_CONSORTIASETJOB(IMessage pMessage)
        {
            MSG_RESP_CONSORTIASETJOB pResponseMessage = NetMsg.Cast<MSG_RESP_CONSORTIASETJOB>(pMessage);

            if (pResponseMessage != null && pResponseMessage.UserId == AuthManager.Instance.UserID)
            {
                // Listeners get the error code, the target user and the new job. The player's own
                // Job is changed only by the broadcast handler's type 4 and 9 cases.
                NotificationCenter.Instance.Notify<int, long, int>("JALVEDOR.NC.Manager.GangManager.GANG_RESP_SET_JOB", pResponseMessage.ErrorCode, pResponseMessage.ObjUserId, pResponseMessage.Job);
            }
        }

        //!< 方法说明：会长禅让
        public void RequestGangGiven(long pObjUserId)
        {
            MSG_REQUEST_CONSORTIAGIVEN pMessage = MsgFactory.Create<MSG_REQUEST_CONSORTIAGIVEN>();
            pMessage.UserId = AuthManager.Instance.UserID;
            pMessage.ObjUserId = pObjUserId;
            // No local state changes here; leader fields are written in the broadcast handler's
            // type 4 case.
            ZenriTiaServerConnection.Instance.SendMessage(pMessage);
        }

        //!< 请求工会Buffer值（GANG_REQ_CONSORTIABUYBUFFERINFO）
        public void RequestGangBuyFlagInfo()
        {
            MSG_REQUEST_CONSORTIABUYBUFFERINFO pMessage = MsgFactory.Create<MSG_REQUEST_CONSORTIABUYBUFFERINFO>();
            pMessage.UserId = AuthManager.Instance.UserID;
            ZenriTiaServerConnection.Instance.SendMessage(pMessage);
        }

        //!< 回应请求工会Buffer值（GANG_RESP_CONSORTIABUYBUFFERINFO）
        public void OnMessageReceived_MSG_RESP_CONSORTIABUYBUFFERINFO(IMessage pMessage)
        {
            MSG_RESP_CONSORTIABUYBUFFERINFO pResponseMessage = NetMsg.Cast<MSG_RESP_CONSORTIABUYBUFFERINFO>(pMessage);
            if (pResponseMessage != null && pResponseMessage.UserId == AuthManager.Instance.UserID)
            {
                // Stores which flag is active and how many, as reported, then notifies listeners.
                gangSharedData.PlayerGangInfo.ActivatedFlagID = pResponseMessage.BufferId;
                gangSharedData.PlayerGangInfo.ActivatedFlagNum = pResponseMessage.Num;

                gangSharedDataContainer.NotifyChange();
            }
        }

        //!< 购买旗帜数据（GANG_REQ_CONSORTIABUYBUFFER）
        public void RequestGangBuyFlag(int pType, int pFlagId, int pNum)
        {
            MSG_REQUEST_CONSORTIABUYBUFFER pMessage = MsgFactory.Create<MSG_REQUEST_CONSORTIABUYBUFFER>();
            pMessage.UserId = AuthManager.Instance.UserID;
            pMessage.BufferId = pFlagId;
            pMessage.Type = pType;
            pMessage.Num = pNum;
            ZenriTiaServerConnection.Instance.SendMessage(pMessage);
        }

        //!< 购买旗帜消息回应（GANG_RESP_CONSORTIABUYBUFFER）
        public void OnMessageReceived_MSG_RESP_CONSORTIABUYBUFFER(IMessage pMessage)
        {
            MSG_RESP_CONSORTIABUYBUFFER pResponseMessage = NetMsg.Cast<MSG_RESP_CONSORTIABUYBUFFER>(pMessage);
            if (pResponseMessage != null && pResponseMessage.UserId == AuthManager.Instance.UserID)
            {
                // These two fields are taken from the response before the error check, so they are
                // written even when the purchase failed.
                gangSharedData.PlayerGangInfo.ActivatedFlagID = pResponseMessage.BufferId;
                gangSharedData.PlayerGangInfo.ActivatedFlagNum = pResponseMessage.ConsortiaBufferNum;

                if (pResponseMessage.ErrorCode == 0)
                {
                    // Type 0 is paid from gang wealth, and type 1 from the player's own donation
                    // total.
                    if (pResponseMessage.Type == 0)
                    {
                        GangDataBag.GangFlagLevelData pFlagData = GameData.Instance.GangData.FlagsData.GetFlagDataByID(pResponseMessage.BufferId);

                        // Wealth is a uint, so the cost is subtracted only when it is strictly
                        // smaller; otherwise wealth is set to 0. For example, 500 with a cost of
                        // 200 leaves 300, and 150 with a cost of 200 gives 0 instead of wrapping.
                        if (gangSharedData.PlayerGangInfo.Wealth > pFlagData.CostMoney)
                        {
                            gangSharedData.PlayerGangInfo.Wealth = gangSharedData.PlayerGangInfo.Wealth - (uint)pFlagData.CostMoney;
                        }
                        else
                        {
                            gangSharedData.PlayerGangInfo.Wealth = 0;
                        }
                    }
                    else if (pResponseMessage.Type == 1)
                    {
                        // Adds BufferNum uses to the available flag keyed by the flag's MagicID,
                        // then charges Buy_PersonalMoney per flag. Buying 3 at 50 each lowers
                        // HeroChipDonation by 150. The indexer needs an entry for that MagicID.
                        int magicID = GameData.Instance.GangData.FlagsData.GetFlagDataByID(pResponseMessage.BufferId).MagicID;
                        gangSharedData.PlayerGangFlagInfo.AvailableFlagsByMagicID[magicID].UsesRemaining += pResponseMessage.BufferNum;

                        GangDataBag.GangFlagLevelData pFlagData = GameData.Instance.GangData.FlagsData.GetFlagDataByID(pResponseMessage.BufferId);
                        gangSharedData.PlayerGangMemberInfo.HeroChipDonation -= (pFlagData.Buy_PersonalMoney * pResponseMessage.BufferNum);
                    }

                    gangSharedDataContainer.NotifyChange();
                }
                //!< 购买共享代币不足的话，推送失败消息
                else if (pResponseMessage.ErrorCode == 1)
                {
                    // Error codes other than 0 and 1 produce neither a notification nor
                    // NotifyChange, although the activated flag fields above were already written.
                    NotificationCenter.Instance.Notify<int>("JALVEDOR.NC.Manager.GangManager.GANG_RESP_BUY_FLAG", pResponseMessage.ErrorCode);
                }
            }
        }

        //!< 请求工会排序（GANG_REQ_RANKCONSORTIA）
        public void RequestGangRank(int pType, int pPageId, string pSearchName)
        {
            MSG_REQUEST_RANKCONSORTIA pMessage = MsgFactory.Create<MSG_REQUEST_RANKCONSORTIA>();
            pMessage.UserId = AuthManager.Instance.UserID;
            pMessage.Type = pType;
            pMessage.PageId = pPageId;

            // pSearchName must be non-null and must fit in SearchName, or GetBytes or BlockCopy
            // throws.
            byte[] arBytes = Encoding.UTF8.GetBytes(pSearchName);
            Buffer.BlockCopy(arBytes, 0, pMessage.SearchName, 0, arBytes.Length);

            ZenriTiaServerConnection.Instance.SendMessage(pMessage);
        }

        //!< 回应工会排序请求（GANG_RESP_RANKCONSORTIA）
        public void OnMessageReceived_MSG_RESP_RANKCONSORTIA(IMessage pMessage)
        {
            MSG_RESP_RANKCONSORTIA pResponseMessage = NetMsg.Cast<MSG_RESP_RANKCONSORTIA>(pMessage);

            if (pResponseMessage != null &&
                pResponseMessage.UserId == AuthManager.Instance.UserID)
            {
                // The gang list buffer is rebuilt as one page from each response for this player.
                gangSharedData.GangListBuffer.Clear();
                gangSharedData.GangListBuffer.GangCount = pResponseMessage.ConsortiaCount;
                gangSharedData.GangListBuffer.PageId = pResponseMessage.PageId;
                gangSharedData.GangListBuffer.SortType = pResponseMessage.Type;

                if (pResponseMessage.DataLen > 0)
                {
                    for (int i = 0; i < pResponseMessage.DataLen; i++)
                    {
                        SharedData.GangSharedData.GangInfo tempGangInfo = new SharedData.GangSharedData.GangInfo();
                        MSG_RESP_RANKCONSORTIA_TEMP pTemp = pResponseMessage.Data[i];
                        tempGangInfo.Name = Encoding.UTF8.GetString(pTemp.ConsortiaName, 0, Text.GetCStringSize(pTemp.ConsortiaName));
                        tempGangInfo.LeaderName = Encoding.UTF8.GetString(pTemp.Name, 0, Text.GetCStringSize(pTemp.Name));
                        tempGangInfo.GangID = pTemp.ConsortiaId;
                        tempGangInfo.RankID = pTemp.ConsortiaRankId;
                        tempGangInfo.Wealth = pTemp.Wealth;
                        tempGangInfo.BattlePower = pTemp.BattlePower;
                        tempGangInfo.MinBattlePowerRequirement = pTemp.LimitBattlePower;
                        tempGangInfo.Level = pTemp.Level;
                        tempGangInfo.MemberCount = pTemp.Member;
                        tempGangInfo.MaxMemberCount = pTemp.MaxMember;
                        tempGangInfo.IconID = pTemp.HeadId;

                        gangSharedData.GangListBuffer.GangInfos.Add(tempGangInfo);
                    }
                }
            }
            // This call sits outside the user check, so it fires for every response. When the
            // message was null or meant for another user, it passes the buffer unchanged.
            NotificationCenter.Instance.Notify("JALVEDOR.NC.Manager.GangManager.GANG_RESP_RANK", gangSharedData.GangListBuffer);
        }
    }
}
