using JALVEDOR.Utility;
using UnityEngine;

namespace JALVEDOR.ZenriTia.SharedData
{
	#region === CLASS PromotionData ==================================================
	//
	// -----------------------------------------------------------------------------
	/// <summary>
	/// This class define a data PromotionData.
	/// </summary> 
	/// 
	// -----------------------------------------------------------------------------
	public class PromotionData
	{
		/// <summary>
		/// Key under which this data is stored in the shared data store.
		/// </summary>
		public const string PROMOTION_DATA_ID = "JALVEDOR.SharedData.PromotionData";
		// METHODS: --------------------------------------------------------

		#region --- CONSTRUCTORS ----------------------------------------------------
		//------------------------------------------------------------------
		/// <summary>
		/// Initializes a new instance of the <see cref="JALVEDOR.ZenriTia.SharedData.PromotionData"/> class.
		/// </summary>
		/// <param name="pPromotionId">P promotion identifier.</param>
		/// <param name="pPromotedAppId">P promoted app identifier.</param>
		/// <param name="pTitle">P title.</param>
		/// <param name="pText">P text.</param>
		/// <param name="pBackgroundImageUrl">P background image URL.</param>
		/// <param name="pClickUrl">P click URL.</param>
		/// 
		//------------------------------------------------------------------
		public PromotionData (string pPromotionId, string pPromotedAppId, string pTitle, string pText, Texture2D pBackgroundImageUrl, string pRewardAmount, string pRewardName, string pClickUrl )
		{
			// All values are stored as given. Reward amount is kept as text, and the image is a
			// loaded texture even though the parameter is named as a URL.
			this.PromotionId = pPromotionId;
			this.PromotedAppId = pPromotedAppId;
			this.Title = pTitle;
			this.Text = pText;
			this.BackgroundImage = pBackgroundImageUrl;
			this.RewardAmount = pRewardAmount;
			this.RewardName = pRewardName;
			this.ClickUrl = pClickUrl;
		}
		#endregion // CONSTRUCTORS

		#region --- PROPS -----------------------------------------------------------
		//------------------------------------------------------------------
		/// <summary>
		/// Gets the promotion identifier.
		/// </summary>
		/// <value>The promotion identifier.</value>
		public string PromotionId { get; private set; }
		//------------------------------------------------------------------
		/// <summary>
		/// Gets the promoted app identifier.
		/// </summary>
		/// <value>The promoted app identifier.</value>
		public string PromotedAppId { get; private set; }
		//------------------------------------------------------------------
		/// <summary>
		/// Gets the title.
		/// </summary>
		/// <value>The title.</value>
		public string Title { get; private set; }
		//------------------------------------------------------------------
		/// <summary>
		/// Gets the text.
		/// </summary>
		/// <value>The text.</value>
		public string Text { get; private set; }
		//------------------------------------------------------------------
		/// <summary>
		/// Gets the background image.
		/// </summary>
		/// <value>The background image.</value>
		public Texture2D BackgroundImage { get; private set; }
		//------------------------------------------------------------------
		public string RewardAmount { get; private set; }
		//------------------------------------------------------------------
		public string RewardName { get; private set; }
		//------------------------------------------------------------------
		/// <summary>
		/// Gets the click URL.
		/// </summary>
		/// <value>The click URL.</value>
		public string ClickUrl { get; private set; }
		#endregion // PROPS
	}
	#endregion // CLASS PromotionData
}
