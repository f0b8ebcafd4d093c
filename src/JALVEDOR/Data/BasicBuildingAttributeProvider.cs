using JALVEDOR.ZenriTia.Skill;

namespace JALVEDOR.Data
{
	/// <summary>
	/// Attributes of a building that neither attacks nor moves: only how much damage it takes,
	/// at the plain rate of 1.
	/// </summary>
	public class BasicBuildingAttributeProvider : IAttributeProvider
	{
		static AttributeType[] attributeTypeArray = new AttributeType[]
		{
			AttributeType.DamageSusceptibility
		};

		public float GetAttribute(AttributeType pAttributeType)
		{
			return pAttributeType == AttributeType.DamageSusceptibility ? 1.0f : 0f;
		}

		public AttributeType[] GetAvailableAttributes()
		{
			return attributeTypeArray;
		}
	}
}
