// Stand-in for the billing plugin's StoreItem: a product as the store lists it (the code only names the type).
/// <summary>
/// A product the store offers.
/// </summary>
public class StoreItem
{
}
