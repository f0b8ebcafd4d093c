/*
 * Tapjoy display ad sizes, each with a Description giving its size as text, and Tapjoy view kinds.
 */
using System.ComponentModel;

public enum TapjoyDisplayAdSize
{
	[Description("320x50")]
	SIZE_320X50 = 0,

	[Description("640x100")]
	SIZE_640X100 = 1,

	[Description("768x90")]
	SIZE_768X90 = 2
}

public enum TapjoyViewType
{
	OFFERWALL = 0,
	FULL_SCREEN_AD = 1,
	VIDEO_AD = 2
}
