/*
 * A plain record for a user in a ranking, with id, name, consortia id and name, battle power,
 * stage rating and small status fields. The constructor sets numbers to zero and strings to empty.
 */
namespace JALVEDOR.ZenriTia.SharedData
{
    //rank user
    public class RankingUserInfo
    {
        public long UserId;

        public string       Name; 
        public int          ConsortiaId;
        public string       ConsortiaName;
        public int          BattlePower;
        public int          MissionStageRating;
        public byte        Status;
        public byte        ConsortiaHeardId;
        public short Reserve2;

        public RankingUserInfo()
        {
            UserId = 0;
            ConsortiaId = 0;
            BattlePower = 0;
            MissionStageRating = 0;
            Status = 0;
            ConsortiaHeardId = 0;
            Reserve2 = 0;
            // Both strings start empty rather than null, so readers can use them without a null
            // check.
            Name = "";
            ConsortiaName = "";
        }
    }
}
