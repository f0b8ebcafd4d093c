/*
 * Keeps a stack of game contexts and changes it only through deferred, multi-step transitions that
 * advance once per frame. PushContext, ReplaceContext and PopContext only record the request under
 * a lock. A persistent scene object calls Update from LateUpdate, and Update advances the matching
 * sub-state by at most one case per call. Each step hands a callback to a context's Start, Finish,
 * Activate or Deactivate, and that callback moves the sub-state on, so a context may complete a
 * step in the same frame or many frames later. mainState returns to Idle when a push or replace
 * completes, or when a pop reaches PreviousStateActivated.
 */
using System;
using System.Collections.Generic;
using JALVEDOR.GameContext;
using UnityEngine;
using Object = UnityEngine.Object;

namespace JALVEDOR.GameContext
{
    public class GameContextManager
    {
        /// <summary>
        /// Which transition Update is driving; Idle matches no case in Update, so nothing happens
        /// while idle.
        /// </summary>
        private enum InternalState
        {
            Pushing,
            Popping,
            Replacing,
            Idle
        }

        /// <summary>
        /// Sub-steps of a pop. ProcessPop has cases only for Begin, CurrentStateFinished and
        /// PreviousStateActivated; the other values are waits during which Update does nothing
        /// until a context callback moves the state on.
        /// </summary>
        private enum PopState
        {
            Begin,
            FinishingCurrentState,
            CurrentStateFinished,
            ActivatingPreviousState,
            PreviousStateActivated,
            End
        }

        /// <summary>
        /// Sub-steps of a push; ProcessPush handles only Begin, PreviousStateDeactivated and
        /// StateToBePushedStarted, so the remaining values are waits for a context callback.
        /// </summary>
        private enum PushState
        {
            Begin,
            DeactivatingPreviousState,
            PreviousStateDeactivated,
            StartingStateToBePushed,
            StateToBePushedStarted,
            End
        }

        /// <summary>
        /// Sub-steps of a replace; ProcessReplace handles only Begin, PreviousStateFinished and
        /// StateToBePushedStarted, and the rest are waits for a callback.
        /// </summary>
        private enum ReplaceState
        {
            Begin,
            FinishingPreviousState,
            PreviousStateFinished,
            StartingStateToBePushed,
            StateToBePushedStarted,
            End
        }

        // -----------------------------------------
        // Singleton pattern
        // -----------------------------------------

        // Object used for locking sync
        private object lockObj = new object();

        private static GameContextManager instance;

        /// <summary>
        /// Created lazily on first access; constructing the manager also creates the scene object
        /// that drives Update, so no request advances until something has touched Instance.
        /// </summary>
        public static GameContextManager Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new GameContextManager();
                }
                return instance;
            }
        }

        private GameContextManager()
        {
            contextStack = new Stack<IGameContext>();

            mainState = InternalState.Idle;

            // Creates the object whose LateUpdate calls Update every frame.
            GameContextManagerProcessor.Create();
        }

        /// <summary>
        /// The top of the stack is the current context; a pushed context is added only after its
        /// Start callback has fired, so a context that is still starting is not yet visible here.
        /// </summary>
        private Stack<IGameContext> contextStack;
        public int ContextCount 
        {
            get
            {
                return contextStack.Count;
            }
        }

        /// <summary>
        /// Returns null when the stack is empty or when the top context is not a ContextType,
        /// because the as cast yields null instead of throwing.
        /// </summary>
        public ContextType GetCurrentContext<ContextType>() where ContextType : class
        {
            ContextType context = null;

            if(contextStack != null && contextStack.Count > 0)
            {
                context = contextStack.Peek() as ContextType;
            }

            return context;
        }

        /// <summary>
        /// Returns the runtime type of the top context, or null for an empty stack.
        /// </summary>
        public Type GetCurrentContextType()
        {
            Type currentType = null;

            if (contextStack.Count > 0)
            {
                currentType = contextStack.Peek().GetType();
            }

            return currentType;
        }

        /// <summary>
        /// Falls back to the fixed text when no context has been pushed yet.
        /// </summary>
        public string GetCurrentContentName()
        {
            Type currentType = GetCurrentContextType();
            string result = currentType != null ? currentType.ToString() : "Before first context";
            return result;
        }

        // -----------------------------------------
        // Helper variables
        // -----------------------------------------
        private InternalState mainState;
        private PopState popState;
        private PushState pushState;
        private IGameContext contextToPush;
        private ReplaceState replaceState;

        // -----------------------------------------
        // Methods
        // -----------------------------------------

        public void PushContext(IGameContext pContext)
        {
            // Only records the request; the work happens in later Update calls. A request made
            // while another transition is still running overwrites mainState, restarts from Begin
            // and replaces contextToPush.
            lock (lockObj)
            {
                contextToPush = pContext;
                mainState = InternalState.Pushing;
                pushState = PushState.Begin;
            }
        }

        /// <summary>
        /// Like PushContext, but the top context is finished instead of deactivated, and it is
        /// swapped out only after the new context has started.
        /// </summary>
        public void ReplaceContext(IGameContext pContext)
        {
            lock(lockObj)
            {
                contextToPush = pContext;
                mainState = InternalState.Replacing;
                replaceState = ReplaceState.Begin;
            }
        }

        public void PopContext()
        {
            // Deferred like the other requests; with an empty stack the pop completes without
            // calling any context.
            lock(lockObj)
            {
                mainState = InternalState.Popping;
                popState = PopState.Begin;
            }
        }

        /// <summary>
        /// Unlike PopContext this runs at once, outside the lock and the Update cycle: it pops
        /// every context and calls Finish on each, top first, without waiting for one callback
        /// before popping the next.
        /// </summary>
        public void ForcePopAll()
        {
            while (contextStack.Count > 0)
            {
                IGameContext currentContext = contextStack.Pop();

                currentContext.Finish((obj) => 
                        { popState = PopState.CurrentStateFinished; });
            }
        }

        /// <summary>
        /// Runs under the same lock as the request methods, so a request cannot change the state
        /// mid-step. The lock is re-entrant, so a context whose callback fires synchronously sets
        /// the sub-state inside this call, but that new state is handled only on the next Update.
        /// Example: pushing a context that answers at once takes three Updates: Begin,
        /// PreviousStateDeactivated, then StateToBePushedStarted.
        /// </summary>
        internal void Update()
        {
            lock(lockObj)
            {
                switch (mainState)
                {
                    case InternalState.Popping:
                        ProcessPop();
                        break;

                    case InternalState.Pushing:
                        ProcessPush();
                        break;

                    case InternalState.Replacing:
                        ProcessReplace();
                        break;
                }
            }
        }

        /// <summary>
        /// The outgoing context is removed from the stack before Finish is called, so during its
        /// Finish the current context is already the one below it.
        /// </summary>
        private void ProcessPop()
        {
            switch (popState)
            {
                case PopState.Begin:

                    // An empty stack goes straight to End without calling any context.
                    if (contextStack.Count <= 0)
                    {
                        popState = PopState.End;
                    }
                    else
                    {
                        if (contextStack.Count > 0)
                        {
                            IGameContext currentContext = contextStack.Pop();

                            popState = PopState.FinishingCurrentState;

                            // The state is set to FinishingCurrentState before Finish is called,
                            // so a Finish that calls back immediately still leaves
                            // CurrentStateFinished as the final value.
                            currentContext.Finish((obj) => { popState = PopState.CurrentStateFinished; });
                        }
                        break;
                    }
                    break;

                // Last step of a pop: returns the manager to Idle.
                case PopState.PreviousStateActivated:
                    popState = PopState.End;

                    mainState = InternalState.Idle;
                    break;

                case PopState.CurrentStateFinished:
                    // Reactivates the context now on top; when the stack has become empty, the
                    // activation step is skipped.
                    if (contextStack.Count > 0)
                    {
                        IGameContext ctx = contextStack.Peek();
                        popState = PopState.ActivatingPreviousState;
                        ctx.Activate((obj) => { popState = PopState.PreviousStateActivated; });
                    }
                    else
                    {
                        popState = PopState.PreviousStateActivated;
                    }
                    break;
            }
        }

        /// <summary>
        /// The previous context stays on top through its own Deactivate and through the new
        /// context's Start, because the push happens only in the final step.
        /// </summary>
        private void ProcessPush()
        {
            switch (pushState)
            {
                case PushState.Begin:
                    // With no previous context, deactivation is skipped.
                    if (contextStack.Count > 0)
                    {
                        IGameContext ctx = contextStack.Peek();
                        pushState = PushState.DeactivatingPreviousState;
                        ctx.Deactivate((obj) => { pushState = PushState.PreviousStateDeactivated; });
                    }
                    else
                    {
                        pushState = PushState.PreviousStateDeactivated;
                    }
                    break;

                case PushState.StateToBePushedStarted:
                    contextStack.Push(contextToPush);
                    // Cleared once the context is on the stack, so the pending slot does not keep
                    // holding it.
                    contextToPush = null;
                    pushState = PushState.End;
                    mainState = InternalState.Idle;
                    break;

                case PushState.PreviousStateDeactivated:
                    pushState = PushState.StartingStateToBePushed;
                    contextToPush.Start((obj) => 
                            {
                                pushState = PushState.StateToBePushedStarted;
                            });
                    break;

            }
        }

        /// <summary>
        /// The old top stays on the stack while it finishes and while the new context starts; it is
        /// popped and the new one pushed together in a single step.
        /// </summary>
        private void ProcessReplace()
        {
            switch (replaceState)
            {
                case ReplaceState.Begin:
                    if (contextStack.Count > 0)
                    {
                        IGameContext ctx = contextStack.Peek();
                        replaceState = ReplaceState.FinishingPreviousState;
                        ctx.Finish((obj) => { replaceState = ReplaceState.PreviousStateFinished; });
                    }
                    else
                    {
                        replaceState = ReplaceState.PreviousStateFinished;
                    }
                    break;
                case ReplaceState.StateToBePushedStarted:
                    // The Count check lets a replace on an empty stack behave as a plain push.
                    if(contextStack.Count > 0)
                    {
                        contextStack.Pop();
                    }
                    contextStack.Push(contextToPush);
                    contextToPush = null;
                    replaceState = ReplaceState.End;
                    mainState = InternalState.Idle;
                    break;

                case ReplaceState.PreviousStateFinished:
                    replaceState = ReplaceState.StartingStateToBePushed;
                    contextToPush.Start((obj) => 
                            {
                                replaceState = ReplaceState.StateToBePushedStarted;
                            });
                    break;
            }
        }
    }

    // This takes care of putting a little object in the Unity 
    // scene to start the ContextManager.
    internal class GameContextManagerProcessor : MonoBehaviour
    {
        /// <summary>
        /// Builds a GameObject that survives scene loads, carries this component, and is placed
        /// under the holder's permanent parent.
        /// </summary>
        public static void Create()
        {
            GameObject go = new GameObject("_GameContextManager");
            go.AddComponent<GameContextManagerProcessor>();
            GameObject.DontDestroyOnLoad(go);
            go.transform.parent = JALVEDOR.Singleton.SingletonHolder.PermanentGameObjectParent;
        }

        /// <summary>
        /// LateUpdate runs after every Update of the frame, so requests made during Update are
        /// processed in that same frame.
        /// </summary>
        private void LateUpdate()
        {
            // Force updating of the context manager
            GameContextManager.Instance.Update();
        }
    }
}
