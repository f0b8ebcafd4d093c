using System;

namespace JALVEDOR.ZenriTia.Skill
{
	/// <summary>
	/// For every modification, Applied is raised when it starts and Expired when its duration ends.
	/// </summary>
	public interface IAttributeModifier
	{
		/// <summary>
		/// Event to be triggered when a attribute modification is applied
		/// </summary>
		event Action<float /* total */, float /* delta */, AttributeType /* attribute */, float /* duration */> AttributeModificationApplied;

		/// <summary>
		/// Event to be triggered when a attribute modification finishes
		/// </summary>
		event Action<float /* total */, float /* delta */, AttributeType /* attribute */> AttributeModificationExpired;

		/// <summary>
		/// Function that allows to modify an attribute
		/// </summary>
		/// <param name="pAttributeType">The attribute that will be modified</param>
		/// <param name="pPercentage">The value that the attribute will be modified with</param>
		/// <param name="pDuration">The time the modification will stay in effect</param>
		/// <param name="pNonStackSourceID">A source identifier that guarantees that a modifier won't stack by the same source</param>
		/// <returns>An identifier of the modifier instance (so that we can dispose of it if we need to)</returns>
		uint ModifyAttribute(AttributeType pAttributeType, float pPercentage, float pDuration, int pNonStackSourceID = 0);

		/// <summary>
		/// Modifies the given attribute by 'pPercentage'. If duration is zero (0) or negative, won't fire timer event, and won't remove modifier instance.
		/// </summary>
		/// <param name="pAttributeType">Attribute's kind to be modified.</param>
		/// <param name="pPercentage">Percentage value to modify attribute.</param>
		/// <param name="pDuration">Duration (in seconds) to revert modification. If negative or zero, won't apply duration.</param>
		/// <returns>An identifier of the modifier instance</returns>
		uint ModifyAttributeMultiplicatively(AttributeType pAttributeType, float pPercentage, float pDuration, int pNonStackSourceID = 0);

		/// <summary>
		/// Allows to remove the attribute modifier from the merged list of attributes
		/// </summary>
		/// <param name="pAttributeType">The attribute to be removed</param>
		/// <param name="pModifierInstanceIdentifier">The attribute identifier instance that will be modified</param>
		/// <param name="pSemantics">The stacking sematnics of the attribute</param>
		void RemoveAttributeModifier(AttributeType pAttributeType, uint pModifierInstanceIdentifier, AttributeModifierStackingSemantics pSemantics = AttributeModifierStackingSemantics.Add);

		/// <summary>
		/// Retrieves the information if the attribute can be modified
		/// </summary>
		/// <param name="pAttributeType">The attribute type to be queried</param>
		bool CanModifyAttribute(AttributeType pAttributeType);

		/// <summary>
		/// Queries an attribute and retrieves it's value plus the modification
		/// </summary>
		/// <param name="pAttributeType">The attribute type to be queried</param>
		float GetModifiedAttribute(AttributeType pAttributeType);

		/// <summary>
		/// Retrieves the attribute interface
		/// </summary>
		IAttributeProvider AttributeProvider
		{
			// This is the base source whose values GetModifiedAttribute changes.
			get;
		}
	}
}
