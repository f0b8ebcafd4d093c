/*
 * Callback signatures for notification listeners, taking zero to three typed parameters.
 */
namespace JALVEDOR.NC
{
    public delegate void NotifyDelegate();

    public delegate void NotifyDelegate<Param0>(Param0 pParam0);

    public delegate void NotifyDelegate<Param0, Param1>(Param0 pParam0, Param1 pParam1);

    public delegate void NotifyDelegate<Param0, Param1, Param2>(Param0 pParam0, Param1 pParam1, Param2 pParam2);
}
