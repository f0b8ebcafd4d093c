namespace JALVEDOR.ZenriTia.Skill
{
    /// <summary>
    /// Represents an entity who has the capability to support attribute modifers
    /// </summary>
    public interface IAttributeModifiableEntity
    {
        /// <summary>
        /// Retrieves the attribute modifier compliant object
        /// </summary>
        IAttributeModifier AttributeModifier
        {
            // This returns the attribute modifier that belongs to this entity.
            get;
        }
    }
}
