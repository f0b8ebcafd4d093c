using System;

namespace JALVEDOR
{
	/// <summary>
	/// Base class for the action proxy. It makes the action callable only if it enabled.
	/// </summary>
	/// <typeparam name="T">The type of the action to call.</typeparam>
	public abstract class ActionProxyBase<T>
	{
		public ActionProxyBase(T pActionToCall)
		{
			// Proxies start enabled.
			IsEnabled = true;
			actionToCall = pActionToCall;
		}

		public bool IsEnabled { get; set; }

		protected T actionToCall;
	}

	/// <summary>
	/// An action that can be safely invoked only if enabled, thus supporting undo / redo functionalities.
	/// </summary>
	public class ActionProxy : ActionProxyBase<System.Action>
	{
		public ActionProxy(System.Action pAction) : base (pAction)
		{
		}

		public void Invoke()
		{
			// While disabled the call is dropped, not deferred; enabling later does not replay it.
			if (IsEnabled)
			{
				actionToCall();
			}
		}
	}

	/// <summary>
	/// An action that can be safely invoked only if enabled, thus supporting undo / redo functionalities.
	/// </summary>
	public class ActionProxy<T> : ActionProxyBase<System.Action<T>>
	{
		public ActionProxy(System.Action<T> pAction) : base (pAction)
		{
		}

		public void Invoke(T pParam)
		{
			if (IsEnabled)
			{
				actionToCall(pParam);
			}
		}
	}

	/// <summary>
	/// An action that can be safely invoked only if enabled, thus supporting undo / redo functionalities.
	/// </summary>
	public class ActionProxy<T0, T1> : ActionProxyBase<System.Action<T0, T1>>
	{
		public ActionProxy(System.Action<T0, T1> pAction) : base (pAction)
		{
		}

		public void Invoke(T0 pParam0, T1 pParam1)
		{
			if (IsEnabled)
			{
				actionToCall(pParam0, pParam1);
			}
		}
	}

	/// <summary>
	/// An action that can be safely invoked only if enabled, thus supporting undo / redo functionalities.
	/// </summary>
	public class ActionProxy<T0, T1, T2> : ActionProxyBase<System.Action<T0, T1, T2>>
	{
		public ActionProxy(System.Action<T0, T1, T2> pAction) : base (pAction)
		{
		}

		public void Invoke(T0 pParam0, T1 pParam1, T2 pParam2)
		{
			if (IsEnabled)
			{
				actionToCall(pParam0, pParam1, pParam2);
			}
		}
	}
}
