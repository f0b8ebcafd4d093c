// Stand-in for the UniWebView plugin's web view component: keeps the page address and margins it is
// given; Load only records the address, no page is shown.
using UnityEngine;

/// <summary>
/// A web view over part of the screen.
/// </summary>
public class UniWebView : MonoBehaviour
{
	public string url { get; set; }

	public UniWebViewEdgeInsets insets { get; set; }

	/// <summary>The address of the last Load, or null before the first.</summary>
	public string loadedUrl { get; private set; }

	public void Load()
	{
		loadedUrl = url;
	}
}
