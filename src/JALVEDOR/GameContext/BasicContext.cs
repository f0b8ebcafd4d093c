/*
 * A base IGameContext in which each of the four lifecycle calls stores the caller's callback and
 * then runs an overridable hook. By default each hook completes at once through its matching Done
 * method, which invokes the stored callback with this context and then clears it. Subclasses that
 * do asynchronous work override a hook and call the Done method later. Only one pending callback
 * is held, so a lifecycle call should not be made before the previous one has reported done.
 */
namespace JALVEDOR.GameContext
{
	using System;

	using UnityEngine;

	public class BasicContext : IGameContext
	{
        #region Constructor

        public BasicContext()
        {
        }

        #endregion

        #region Game related
        public void Start( System.Action<IGameContext> pCallback )
        {
            contextCallback = pCallback;
            OnStart();
        }

        public void Finish( System.Action<IGameContext> pCallback )
        {
            contextCallback = pCallback;
            OnFinish();
        }

        public void Activate( System.Action<IGameContext> pCallback )
        {
            contextCallback = pCallback;
            OnActivate();
        }

        public void Deactivate( System.Action<IGameContext> pCallback )
        {
            contextCallback = pCallback;
            OnDeactivate();
        }

        protected virtual void OnStart()
        {
            OnStartDone();
        }

        protected void OnStartDone()
        {
            // Start and activate completions ask Unity to unload unreferenced assets before
            // reporting back; deactivate and finish completions skip this step.
            Resources.UnloadUnusedAssets();

            // The callback is cleared only after it returns, so each Done method must run exactly
            // once per lifecycle call, and only after that call has stored a callback.
            contextCallback( this );
            contextCallback = null;
        }

        protected virtual void OnActivate()
        {
            OnActivateDone();
        }

        protected void OnActivateDone()
        {
            Resources.UnloadUnusedAssets();

            contextCallback( this );
            contextCallback = null;
        }

        protected virtual void OnDeactivate()
        {
            OnDeactivateDone();
        }

        protected void OnDeactivateDone()
        {
            contextCallback( this );
            contextCallback = null;
        }

        protected virtual void OnFinish()
        {
            OnFinishDone();
        }

        protected void OnFinishDone()
        {
            contextCallback( this );
            contextCallback = null;
        }

        #endregion

        System.Action<IGameContext> contextCallback;
    }
}
