using JALVEDOR.StateMachine;

namespace JALVEDOR.ZenriTia.StateMachine
{
    /// <summary>
    /// Specialization of the IState interface adding a debug method.
    /// </summary>
    public interface IDebugState : IState
    {
        /// <summary>
        /// Fills a State debug data object providing detailed information about a state.
        /// <seealso cref="StateDebugData"/>.
        /// </summary>
        /// <param name="pDebugData">Data to be filled.</param>
        void FillDebugStateData(StateDebugData pDebugData);
    }
}
