/// <summary>
/// Building ids that gift boxes name.
/// </summary>
public enum BuT
{
	BuTIcMafia = 23,
}
