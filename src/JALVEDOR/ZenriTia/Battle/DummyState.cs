/*
 * Implements every IDebugState member with an empty body, so entering, processing, exiting,
 * disposing or filling debug data has no effect and adds no entries.
 */
using JALVEDOR.ZenriTia.StateMachine;
using JALVEDOR.StateMachine;
using JALVEDOR.ZenriTia.Battle;

namespace JALVEDOR.ZenriTia.Battle
{
	public class DummyState: IDebugState
	{
		
		#region IState implementation
	
		public DummyState()
		{

		}

		public void OnEnter ()
		{
		}
	
		public void OnProcess ()
		{
		}
	
		public void OnExit ()
		{
		}
	
		#endregion

		#region IDestructible implementation
	
		public void Dispose ()
		{
		}
	
		#endregion
    
        #region IDebugState implementation

        public void FillDebugStateData(StateDebugData pDebugData)
        {
        }

        #endregion

    }
}
