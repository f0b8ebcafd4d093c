namespace JALVEDOR.ZenriTia.Skill
{
    /// <summary>
    /// Interface for the entity who has the target to be put into a coma by a spell
    /// </summary>
    public interface IComableEntity
    {
        /// <summary>
        /// Gives the coma spell to the entity
        /// </summary>
        /// <param name="pDuration">The time the entity should stay in coma</param>
        void ReceiveComaSpell(float pDuration);
    }
}
