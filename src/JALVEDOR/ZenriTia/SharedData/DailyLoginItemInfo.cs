/*
 * Display record for one daily-login reward slot. The constructor starts State at Redeemed, so
 * IsChecked reads true until State changes, and sets ResourceType to -1. Fields it leaves out,
 * such as GoldString, StarString and WeaponIcon, stay null. NumberString gives "X5" for HeroNumber
 * 5, and IsHero holds when HeroID is above 0.
 */
namespace JALVEDOR.ZenriTia.SharedData
{
	public class DailyLoginItemInfo
	{
	    public int ID;
	    public string GoldString;
	    public int HeroID;
	    public int HeroNumber;
	    public string HeroName;
	    public string Number;
		public string StateString;
	    public string Icon;
	    public bool IsSelected;
	    public bool IsQuestionMark;
	    public bool IsHeroItem;
	    public string BackgroundImage;
	    public int IndexAtlas;
	    public DailyLoginItemState State;
        public string ColoredBacking;
        public string StarString;
        public string WeaponIcon;
        public bool CanClaim;
        public int QualityIndex;
        public int ResourceType;


        public DailyLoginItemInfo()
        {
            ResourceType = -1;
            QualityIndex = 0;
            CanClaim = false;
            IsHeroItem = false;
            IsQuestionMark = false;
            IndexAtlas = 0;
            BackgroundImage = string.Empty;
            State = DailyLoginItemState.Redeemed;
            Number = string.Empty;
            ID = 0;
            Icon = string.Empty;
            HeroName = string.Empty;
            IsSelected = false;

            HeroID = 0;
            HeroNumber = 0;
        }

        public string NumberString
        {
            get
            {
                return string.Format("X{0}", HeroNumber);
            }
        }

        public bool IsChecked
        {
            get
            {
                return State == DailyLoginItemState.Redeemed;
            }
        }

        public bool IsHero
        {
            get
            {
                return HeroID > 0;
            }
        }

        /// <summary>
        /// Two-digit day label: ID 7 gives "07" and ID 35 gives "05". The empty setter discards
        /// writes.
        /// </summary>
        public string IDString
        {
            get
            {
                //If logined session over 30 days, use 1~30 again
                if (ID <= 30)
                {
                    return ID.ToString("00");
                }
                else
                {
                    return (ID - 30).ToString("00");
                }
            }
            private set { }
        }
    }
}
