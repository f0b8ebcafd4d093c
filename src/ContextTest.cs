/*
 * Keyboard test driver for GameContextManager: each frame, Q, W and E push a new PrintContext
 * labelled "1", "2" or "3", R replaces the current context with one labelled "4", and P pops the
 * current context.
 */
using UnityEngine;

using JALVEDOR.GameContext;

public class ContextTest : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		if( Input.GetKeyDown( KeyCode.Q ) )
		{
			GameContextManager.Instance.PushContext( new PrintContext( "1" ) );
		}

		if( Input.GetKeyDown( KeyCode.W ) )
		{
			GameContextManager.Instance.PushContext( new PrintContext( "2" ) );
		}

		if( Input.GetKeyDown( KeyCode.E ) )
		{
			GameContextManager.Instance.PushContext( new PrintContext( "3" ) );
		}

		if( Input.GetKeyDown( KeyCode.R ) )
		{
			GameContextManager.Instance.ReplaceContext( new PrintContext( "4" ) );
		}

		if( Input.GetKeyDown( KeyCode.P ) )
		{
			GameContextManager.Instance.PopContext();
		}
	}
}
