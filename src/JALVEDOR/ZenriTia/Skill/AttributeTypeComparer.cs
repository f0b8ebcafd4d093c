using System.Collections.Generic;

namespace JALVEDOR.ZenriTia.Skill
{
	/// <summary>
	/// Equality comparer for AttributeType dictionary keys that compares the enum values directly.
	/// </summary>
	public class AttributeTypeComparer : IEqualityComparer<AttributeType>
	{
		public static readonly AttributeTypeComparer Instance = new AttributeTypeComparer();

		public bool Equals(AttributeType pLeft, AttributeType pRight)
		{
			return pLeft == pRight;
		}

		public int GetHashCode(AttributeType pAttributeType)
		{
			return (int) pAttributeType;
		}
	}
}
