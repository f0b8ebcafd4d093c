/*
 * A minimal IGameContext whose Start, Finish, Activate and Deactivate each call the callback at
 * once with itself. GameContextManager therefore leaves each waiting state on its next Update.
 */
using JALVEDOR.GameContext;
using System;

public class PrintContext : JALVEDOR.GameContext.IGameContext
{
    private string contextName;
	public PrintContext(string name)
    {
        contextName = name;

        if (contextName.Length > 0)
        {
        }
    }


    public void Start(Action<JALVEDOR.GameContext.IGameContext> pCallback)
    {
		pCallback(this);
    }

    public void Finish(Action<JALVEDOR.GameContext.IGameContext> pCallback)
    {
		pCallback(this);
    }

    public void Activate(Action<JALVEDOR.GameContext.IGameContext> pCallback)
    {
		pCallback(this);
    }

    public void Deactivate(Action<JALVEDOR.GameContext.IGameContext> pCallback)
    {
		pCallback(this);
    }
}
