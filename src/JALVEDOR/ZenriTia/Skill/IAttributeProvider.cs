namespace JALVEDOR.ZenriTia.Skill
{
	/// <summary>
	/// Represents a type that holds attributes.
	/// </summary>
	public interface IAttributeProvider
	{
		/// <summary>
		/// Queries an attribute and retrieves it's value
		/// </summary>
		/// <param name="pAttributeType">The attribute type to be queried</param>
		float GetAttribute(AttributeType pAttributeType);

		/// <summary>
		/// Queries the attribute provider for all available attributes
		/// </summary>
		AttributeType[] GetAvailableAttributes();
	}
}
