namespace JALVEDOR.ZenriTia.Tutorial
{
	/// <summary>
	/// One page of a tutorial step's info window: the text above the picture (0 for none) and below it.
	/// </summary>
	public class TutorialInfoData
	{
		public TutorialInfoData(int pTopTextID, int pBottomTextID)
		{
			TopTextID = pTopTextID;
			BottomTextID = pBottomTextID;
		}

		public int TopTextID { get; set; }
		public int BottomTextID { get; set; }
	}
}
