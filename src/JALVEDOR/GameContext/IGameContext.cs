using System;

using UnityEngine;

namespace JALVEDOR.GameContext
{
    /// <summary>
    /// Interface for a game conext
    /// </summary>
    public interface IGameContext
    {
        /// <summary>
        /// Starts the game-context
        /// </summary>
        /// <param name="pCallback">Callback to be called when the context has started</param>
        void Start(Action<IGameContext> pCallback);

        /// <summary>
        /// Stops the game-context
        /// </summary>
        /// <param name="pCallback">Callback to be called when the context has finished</param>
        void Finish(Action<IGameContext> pCallback);

        /// <summary>
        /// Puts the game-context in an active state
        /// </summary>
        /// <param name="pCallback">Callback to be called when the context has activated</param>
        void Activate(Action<IGameContext> pCallback);

        /// <summary>
        /// Puts the game-context in a deactive state
        /// </summary>
        /// <param name="pCallback">Callback to be called when the context has deactivated</param>
        void Deactivate(Action<IGameContext> pCallback);
    }
}
