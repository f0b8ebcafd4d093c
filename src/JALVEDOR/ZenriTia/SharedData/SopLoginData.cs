/*
 * Carries a third-party account id and name as settable properties, with no defaults or logic.
 */
using JALVEDOR.DC;

namespace JALVEDOR.ZenriTia.SharedData
{
    //sop 透传参数
	public class SopLoginData
	{
		public const string SHOP_STASH_DATA_ID = "JALVEDOR.SharedData.SopLoginData";

	    public string ThirdPartAccountId { get; set; }

        public string ThirdPartAccountName { get; set; }
	}
}
