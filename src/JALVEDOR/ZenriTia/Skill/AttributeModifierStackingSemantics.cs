namespace JALVEDOR.ZenriTia.Skill
{
	/// <summary>
	/// Stacking semantics is how stacked modifiers contributes to the target attribute.
	/// </summary>
	public enum AttributeModifierStackingSemantics
	{
		/// <summary>
		/// Multiplies a value from the source buildings/equipments sum, the result of the multiplication will be added to the source sub-total value.
		///
		/// (source_buildings/equipments_sum * modifier_value) + source_sub_total.
		/// </summary>
		PreMultiply,

		/// <summary>
		/// Adds modifier to source buildings/equipments sum before any other operations, the result of the sum will be added to the source sub-total value. 
		///
		/// (source_buildings/equipments_sum + modifier_value) + source_sub_total.
		/// </summary>
		Add,

		/// <summary>
		/// Adds modifier to source's sub-total sum the result will be multiplied together with the source sub totals, being the sum after the multiplications.
		///
		/// (source_buildings/equipments_sum * source_sub_total) + (source_buildings/equipments_sum * modifier_value).
		/// </summary>
		PostMultiply
	}
}
