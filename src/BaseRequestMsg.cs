using System.Runtime.InteropServices;

/// <summary>
/// A message the client sends as a request. seqId follows the frame header on the wire;
/// ZenriTiaServerConnection numbers every request so a weak reconnection can resend those the
/// server has not processed.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 1)]
public class BaseRequestMsg : BaseMsg
{
    public int seqId;
}
