namespace JALVEDOR.ZenriTia.Battle
{
    /// <summary>
    /// Camera of the battle world
    /// </summary>
    public interface IBattleWorldCamera
    {
        /// <summary>
        /// Enables or disables the gesture handler
        /// </summary>
        /// <param name="pEnable">True to enable</param>
        void EnableGestureHandler(bool pEnable);
    }
}
