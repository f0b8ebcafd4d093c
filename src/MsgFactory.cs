/// <summary>
/// Creates messages to send; the constructor of BaseMsg sets the message id.
/// </summary>
public static class MsgFactory
{
    public static T Create<T>() where T : BaseMsg, new()
    {
        return new T();
    }
}
