// Stand-in for Unibill's UnibillState: the outcome reported by Unibiller.onBillerReady.
public enum UnibillState
{
	SUCCESS,
	CRITICAL_ERROR,
}
