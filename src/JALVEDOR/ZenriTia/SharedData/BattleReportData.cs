/*
 * Keeps the battle report emails of one page in a map from AutoId to record, along with the
 * current page id and an unread-email counter. Both of those start at -1 until set. Choosing a
 * page through SetCurrentEmailPageID empties the map, so that page's records are added afterwards
 * through AddEmailData, which also lowers the counter. Lookups return a fresh Init() record when
 * nothing matches. Two helpers turn a duration in seconds into a short d/h/m/s string and unpack a
 * win-flag byte into a destroyed-building percentage and a star count.
 */
using System.Collections.Generic;

namespace JALVEDOR.ZenriTia.SharedData {
    public class BattleReportData {
        public const string BATTLEREPORT_DATA_ID = "JALVEDOR.SharedData.BattleReportData";

        public BattleReportData() {
            currentEmailPageID = -1;
            newEmailCount = -1;
            EmailMap = new Dictionary<int, MSG_RESP_EMAILINFO_TEMP>();        
        }

        /// <summary>
        /// Returns the live map, so changes made by the caller change this store.
        /// </summary>
        public Dictionary<int, MSG_RESP_EMAILINFO_TEMP> GetCurrentPageEmailInfoMap() {
            return EmailMap;
        }

        public void Clear() {
            currentEmailPageID = -1;
            newEmailCount = -1;
            EmailMap.Clear();
        }

        public MSG_RESP_EMAILINFO_TEMP GetEmailInfoByEmailId(int pEmailId) {
            MSG_RESP_EMAILINFO_TEMP emailInfo = new MSG_RESP_EMAILINFO_TEMP();
            emailInfo.Init();

            if (EmailMap.ContainsKey(pEmailId)) {
                emailInfo = EmailMap[pEmailId];
            }

            return emailInfo;
        }

        public MSG_RESP_EMAILINFO_TEMP GetEmailInfoByReportId(uint pReportId) {
            MSG_RESP_EMAILINFO_TEMP emailInfo = new MSG_RESP_EMAILINFO_TEMP();
            emailInfo.Init();

            Dictionary<int, MSG_RESP_EMAILINFO_TEMP>.Enumerator pEnum = EmailMap.GetEnumerator();
            while (pEnum.MoveNext()) {
                MSG_RESP_EMAILINFO_TEMP data = pEnum.Current.Value;
                
                // The loop doesn't stop at a match, so when several records share a report id the
                // last one visited is returned.
                if (data.ReportId == pReportId) {
                    emailInfo = data;
                }
            }

            return emailInfo;
        }

        public void SetNewMailCount(int pNewMailCount) {
            newEmailCount = pNewMailCount;
        }

        public int GetNewMailCount() {
            return newEmailCount;
        }

        public void AddEmailData(MSG_RESP_EMAILINFO_TEMP pEmailData) {
            // Each unread record lowers the counter once. The clamp below then turns any negative
            // value, including the unset -1, into 0 even when the record was already read.
            if (pEmailData.ReadFlag == 0) {
                newEmailCount--;
            }

            if (newEmailCount < 0) {
                newEmailCount = 0;
            }

            // A record whose AutoId is already present replaces the old one, and an unread record
            // still lowers the counter again.
            EmailMap[pEmailData.AutoId] = pEmailData;
        }

        public int GetCurrentEmailPage() {
            return currentEmailPageID;
        }

        public void SetCurrentEmailPageID(int pPageID) {
            currentEmailPageID = pPageID;
            EmailMap.Clear();
        }

        /// <summary>
        /// The counter starts at 1 and grows with each unit written, so a nonzero length caps the
        /// number of units and length 0 prints all of them. For 90061 seconds with length 2 the
        /// result is "1d1h". Zero units print as "00h", "00m" or "00s", others are not padded, and
        /// time 0 gives an empty string.
        /// </summary>
        public string FormateTimeTrim(long time, int length) {
            long d = time / 3600 / 24;
            long h = (time / 3600) % 24;
            long m = (time / 60) % 60;
            long s = time % 60;

            string sFormat = string.Empty;
            int nFormatCounter = 1;
            
            if (d > 0) {
                sFormat = sFormat + d.ToString() + "d";
                nFormatCounter++;
            }

            if (length != 0 && nFormatCounter > length) return sFormat;

            if (time > 3600) {
                if (h > 0) {
                    sFormat = sFormat + h.ToString() + "h";
                } else {
                    sFormat = sFormat + "00h";
                }
                nFormatCounter++;
            }

            if (length != 0 && nFormatCounter > length) return sFormat;

            if (time > 60) {
                if (m > 0) {
                    sFormat = sFormat + m.ToString() + "m";
                } else {
                    sFormat = sFormat + "00m";
                }
                nFormatCounter++;
            }

            if (length != 0 && nFormatCounter > length) return sFormat;

            if (time > 0) {
                if (s > 0) {
                    sFormat = sFormat + s.ToString() + "s";
                } else {
                    sFormat = sFormat + "00s";
                }
            }

            return sFormat;
        }

        /// <summary>
        /// Values of 128 or more carry the surrender bit, and the rest is the percentage. 100 gives
        /// 3 stars, 90 to 99 gives 2, and 50 to 89 gives 1, or 2 when surrendered. So 183
        /// (surrender, 55) gives 2, 55 gives 1, and anything below 50 stays at 0.
        /// </summary>
        public ReportWinFlag GetWinFlag(byte winFlag) {
            ReportWinFlag report = new ReportWinFlag(0, 0);
            bool bSurrender = false;
            if (winFlag >= 128) {
                bSurrender = true;
                report.DestroyBuildingPer = winFlag - 128;
            }
            else {
                report.DestroyBuildingPer = winFlag;
            }

            if (report.DestroyBuildingPer == 100) {
                report.Star = 3;
            } else if (report.DestroyBuildingPer >= 90) {
                report.Star = 2;
            } else if (report.DestroyBuildingPer >= 50) {
                if (bSurrender) {
                    report.Star = 2;
                } else {
                    report.Star = 1;
                }
            }

            return report;
        }

        private int currentEmailPageID;
        private int newEmailCount;
        private Dictionary<int, MSG_RESP_EMAILINFO_TEMP> EmailMap;
    };

    public struct ReportWinFlag {
        public ReportWinFlag(int pDestroyBuildingPer,int pStar) {
            DestroyBuildingPer = pDestroyBuildingPer;
            Star = pStar;
        }

        public int DestroyBuildingPer;
        public int Star;
    }
}
