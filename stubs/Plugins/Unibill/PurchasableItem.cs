// Stand-in for Unibill's PurchasableItem: a store item known by its id.
/// <summary>
/// One item of the store inventory.
/// </summary>
public class PurchasableItem
{
	public PurchasableItem(string pId)
	{
		Id = pId;
		name = pId;
	}

	public string Id { get; private set; }

	/// <summary>The shown name; the id until the store says otherwise.</summary>
	public string name { get; set; }
}
