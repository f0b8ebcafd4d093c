using JALVEDOR.Network;

/// <summary>
/// Casts received messages to their class.
/// </summary>
public static class NetMsg
{
    /// <summary>
    /// pMessage as T, or null when it is another class.
    /// </summary>
    public static T Cast<T>(this IMessage pMessage) where T : class
    {
        return pMessage as T;
    }
}
