/// <summary>
/// The name most of the code uses (JALVEDOR.AI's A*, the path followers, the battle lists); the
/// same list as JALVEDOR.ZenriTia.AI.AStarList, so one can be passed where the other is asked for.
/// </summary>
public class AStarList<T> : JALVEDOR.ZenriTia.AI.AStarList<T>
{
	public AStarList()
	{
	}

	public AStarList(int pCapacity) : base(pCapacity)
	{
	}
}
