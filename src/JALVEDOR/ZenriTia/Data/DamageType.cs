namespace JALVEDOR.ZenriTia.Data
{
    /// <summary>
    /// Kinds of damage an attack can inflict
    /// </summary>
    public enum DamageType
    {
        /// <summary>
        /// None is -1 so that Impact gets 0, and the remaining members count on from there.
        /// </summary>
        None = -1,
        Impact,
        Knife,
        Gun,
        MachineGun,
        Shotgun,
        Fire,
        Explosion,
        Chemical,
        Coma,
        Zombie,
        Reflected,
        Skill
    }
}
