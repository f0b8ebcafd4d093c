namespace JALVEDOR.StateMachine
{
	/// <summary>
	/// Interface that defines a game state.
	/// </summary>
	public interface IState
	{

		/// <summary>
		/// Raises the enter event.
		/// </summary>
		void OnEnter();


		/// <summary>
		/// Raises the process event.
		/// </summary>
		void OnProcess();


		/// <summary>
		/// Raises the exit event.
		/// </summary>
		void OnExit();


		/// <summary>
		/// Cleanup when the state dies. Note that this usually corresponds to when the state is removed
		/// from the current user scope. It's not necessarily the OnExit method (which is called whenever the
		/// state changes). There are other situations like when the player profile has been swapped. This is
		/// triggered by UserScopeChange. 
		/// </summary>
		void Dispose();
	}

}
