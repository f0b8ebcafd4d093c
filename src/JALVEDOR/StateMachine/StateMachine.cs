using System.Collections.Generic;
using UnityEngine;

namespace JALVEDOR.StateMachine {
    /// <summary>
    /// Usage Guide:
    /// 
    /// - Sometimes we transition from one state to another, but instead of directly
    /// transitioning we also do something before or after the transition
    /// 
    /// - The benefit of using EnterState and ExitState instead of just having PerformAction
    /// is to avoid repeated code before or after we perform an action.
    /// 
    /// - For example:
    /// 
    /// public enum GameState
    /// {
    ///     BeforeGame,
    ///     DuringGame,
    ///     PostGame
    /// }
    /// 
    /// public class GameContext
    /// {
    ///     StateMachine machine <GameState>;
    /// 
    ///     public void Init()
    ///     {
    ///         machine=new StateMachine<GameState>();
    ///         machine.AddState (GameState.BeforeGame, new GameState_Pre (this.gameObject, machine));
    ///         machine.AddState (GameState.DuringGame, new GameState_In (this.gameObject, machine));
    ///         machine.AddState (GameState.PostGame, new GameState_Post (this.gameObject, machine));
    ///
    ///         machine.StateEntered += OnStateEntered;
    ///         machine.StateLeft += OnStateLeft;
    /// 
    ///         machine.StartMachine (GameState.BeforeGame);
    /// 
    ///         StartCoroutine (BattleMaster ());
    ///     }
    ///     
    ///     private void OnStateEntered(IState pState)
    ///     {
    ///         // This is called right after a state is entered ((eg) on the first frame after entering a state)
    ///         // So this code will be executed only on the first frame the state is entered, and not for the rest of the states lifetime (this is usefull for eg playing an animation)
    ///     }
    ///     
    ///     private void OnStateLeft(IState pState)
    ///     {
    ///         // This is called right before a state is exited ((eg) on the last frame before exiting a state)
    ///         // So this code will be executed only on the last frame before a state is exited, and not for the rest of the states lifetime (this is usefull for eg stopping animations)
    ///     }
    ///     
    ///     public void ChangeMachineState(GameState pState)
    ///     {
    ///         machine.ChangeToState (pState);
    ///     }
    /// 
    ///     IEnumerator BattleMaster()
    ///     {
    ///         yield return StartCoroutine("BeforeGameExit");
    /// 
    ///         yield break;
    ///     }
    /// 
    ///     // This coroutine will end and be ready for further processing when the render thread is finished with the asset
    ///     //IEnumerator that = StartCoroutine(AssetBundleLoader.LoadCoroutine(this));
    ///     //yield return that;
    ///     public IEnumerator BeforeGameExit()
    ///     {
    ///         // processing ...
    ///         yield return StartCoroutine (ExecuteOnLoadComplete ());
    ///     }
    /// 
    ///     private IEnumerator ExecuteOnLoadComplete()
    ///     {
    ///         yield return StartCoroutine (OnLoadComplete ());
    ///     }
    /// 
    ///     private IEnumerator OnLoadComplete()
    ///     {
    ///         // processing ...
    ///         yield break;
    /// 
    ///     }
    /// }
    /// 
    /// public class GameState_Pre : IState
    /// {
    ///     private StateMachine<GameState> sm;
    ///     private GameObject gameObject;
    /// 
    ///     public void OnEnter()
    ///     {
    ///         // Play scene entering animation
    ///     }
    /// 
    ///     public void OnProcess()
    ///     {
    ///         if(ControlsAreEnabled())
    ///         {
    ///             if(TimeBeforeEntering()<=0f)
    ///             {
    ///                 sm.ChangeToState(BattleState.DuringGame);
    ///             }
    ///         }
    ///     }
    /// 
    ///     public void OnExit()
    ///     {
    ///         // stop scene entering animation
    ///     }
    /// 
    ///     public void Dispose()
    ///     {
    ///     }
    /// }
    /// 
    /// public class GameState_In : IState
    /// {
    ///     private StateMachine<GameState> sm;
    ///     private GameObject gameObject;
    /// 
    ///     private const float ExitTimeLimit=120f;
    /// 
    ///     public void OnEnter()
    ///     {
    ///         // Enable battle controls
    ///         // Run the battle timer
    ///     }
    /// 
    ///     public void OnProcess()
    ///     {
    ///         if(BattleTimer()<=0f || EnemyIsDestroyed())
    ///         {
    ///             sm.ChangeToState(GameState.AfterGame);
    ///         }
    ///     }
    /// 
    ///     public void OnExit()
    ///     {
    ///         // Disable battle controls
    ///         // Freeze the battle timer
    ///     }
    /// 
    ///     public void Dispose()
    ///     {
    ///     }
    /// }
    /// 
    /// public class GameState_Post : IState
    /// {
    ///     private StateMachine<GameState> sm;
    ///     private GameObject gameObject;
    /// 
    ///     public void OnEnter()
    ///     {
    ///         // Play end gui animation
    ///     }
    /// 
    ///     public void OnProcess()
    ///     {
    ///         OnLoadComplete(); 
    ///         // gracefully return to initial state etcetera
    ///     }
    /// 
    ///     public void OnExit()
    ///     {
    ///         // reset everything
    ///     }
    /// 
    ///     public void Dispose()
    ///     {
    ///     }
    /// }
    /// 
    /// </summary>

    public class StateMachine<TStateId>
    {
        public delegate void StateChangeEventCallback(IState pState);
        private Dictionary<TStateId, IState> stateMap;
        public event StateChangeEventCallback EnteringState;
        public event StateChangeEventCallback StateEntered;
        public event StateChangeEventCallback LeavingState;
        public event StateChangeEventCallback StateLeft;
        public IState CurrentState { get{ return currentState; } }
        public float StartTimestamp { get; private set; }
        
        public StateMachine()
        {
            stateMap=new Dictionary<TStateId, IState>();
            internalState=InternalState.None;
            currentState=null;
            nextState=null;
        }
        /// <summary>
        /// Disposes every registered state, whether or not it was ever entered. A state registered
        /// under two ids is disposed twice.
        /// </summary>
        public void Dispose()
        {
            foreach (IState state in stateMap.Values)
            {
                state.Dispose();
            }
        }

        public bool IsEnteringState
        {
            get
            {
                return internalState==InternalState.Entering;
            }
        }

        public bool IsLeavingState
        {
            get
            {
                return internalState==InternalState.Leaving;
            }
        }

        /// <summary>
        /// Also true before StartMachine (None), not only during a transition.
        /// </summary>
        public bool IsChangingState
        {
            get
            {
                return internalState!=InternalState.Processing;
            }
        }

        private enum InternalState
        {
            None,
            Processing,
            Entering,
            Leaving,
        }
        private InternalState internalState;

        private IState currentState;
        private IState nextState;

        /// <summary>
        /// A repeated id replaces the earlier state, and Dispose no longer reaches the replaced
        /// one.
        /// </summary>
        public void AddState(TStateId pStateId, IState pState)
        {
            stateMap[pStateId]=pState;
        }

        /// <summary>
        /// Throws KeyNotFoundException for an unregistered id. Nothing runs here; OnEnter happens
        /// on the next UpdateMachine call.
        /// </summary>
        public void StartMachine(TStateId pStateId)
        {
            currentState=stateMap[pStateId];

            internalState=InternalState.Entering;
            // Unscaled real time, unaffected by Time.timeScale.
            StartTimestamp=Time.realtimeSinceStartup;
        }

        public IState GetState(TStateId pStateId)
        {
            if (stateMap.ContainsKey(pStateId))
            {
                return stateMap[pStateId];
            }
            return null;
        }

        /// <summary>
        /// Only records the target, and the exit runs on the next UpdateMachine. If this is called
        /// several times before then, the last call wins. An unregistered id throws.
        /// </summary>
        public void ChangeToState(TStateId pStateId)
        {
            nextState=stateMap[pStateId];

            internalState=InternalState.Leaving;
        }

        /// <summary>
        /// Drive this once per frame. A change takes two calls: one runs the exit, the next runs
        /// the enter, and the new state's OnProcess starts on the call after that.
        /// </summary>
        public void UpdateMachine()
        {
            switch (internalState)
            {
                case InternalState.Entering:
                    // Set before the callbacks, so a ChangeToState made from OnEnter or a handler
                    // is not overwritten.
                    internalState=InternalState.Processing;

                    // Callback order is EnteringState, OnEnter, StateEntered. Leaving mirrors it
                    // with LeavingState, OnExit, StateLeft.
                    if (null!=currentState)
                    {
                        OnEnteringState(currentState);
                        currentState.OnEnter();
                        OnStateEntered(currentState);
                    }
                    break;
                case InternalState.Processing:
                    if (null!=currentState)
                    {
                        currentState.OnProcess();
                    }
                    break;
                case InternalState.Leaving:
                    if (null!=currentState)
                    {
                        OnLeavingState(currentState);
                        currentState.OnExit();
                        OnStateLeft(currentState);
                    }
                    // The new state becomes current before its OnEnter runs, so CurrentState
                    // already reports it between the two calls.
                    currentState=nextState;
                    nextState=null;
                    internalState=InternalState.Entering;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// The null check skips raising the event when nobody subscribed.
        /// </summary>
        private void OnEnteringState(IState pState)
        {
            if (EnteringState!=null)
            {
                EnteringState(pState);
            }
        }

        private void OnStateEntered(IState pState)
        {
            if (StateEntered!=null)
            {
                StateEntered(pState);
            }
        }

        private void OnLeavingState(IState pState)
        {
            if (LeavingState!=null)
            {
                LeavingState(pState);
            }
        }

        private void OnStateLeft(IState pState)
        {
            if (StateLeft!=null)
            {
                StateLeft(pState);
            }
        }
    }
    
}
