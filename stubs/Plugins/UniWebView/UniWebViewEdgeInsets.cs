// Stand-in for the UniWebView plugin's UniWebViewEdgeInsets: the web view's margins from the screen edges.
/// <summary>
/// Margins in points: top, left, bottom, right.
/// </summary>
public struct UniWebViewEdgeInsets
{
	public int top;
	public int left;
	public int bottom;
	public int right;

	public UniWebViewEdgeInsets(int pTop, int pLeft, int pBottom, int pRight)
	{
		top = pTop;
		left = pLeft;
		bottom = pBottom;
		right = pRight;
	}
}
