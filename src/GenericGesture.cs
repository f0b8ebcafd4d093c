/// <summary>
/// Contract for polled gestures: WasDetected starts one, ProcessGesture runs it each frame while
/// active, and CancelGesture resets it.
/// </summary>
public abstract class GenericGesture
{
    public bool Enabled
    {
        get;
        set;
    }

    protected int _priority;

    public int Priority
    {
        get { return _priority; }
    }

    public abstract bool WasDetected();

    public abstract bool ProcessGesture();

    public abstract void CancelGesture();
}
