namespace JALVEDOR.ZenriTia.Audio
{
	/// <summary>
	/// Channels on which battle sounds can be enqueued.
	/// </summary>
    public enum BattleSoundEffectsChannel
    {
        /// <summary>
        /// Each channel is queued on its own, so sounds on different channels do not hold each
        /// other up.
        /// </summary>
        GunShot,
        Death,
        Punch,
        Missile,
        Explosion
    }
}
