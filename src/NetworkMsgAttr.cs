using System;

/// <summary>
/// What a message class's attribute tells: its id on the wire and whether a weak reconnection
/// leaves it out of the resend buffer. MsgRegistry looks it up by this name.
/// </summary>
public interface NetworkMsgAttr
{
    ushort ZenriTiaMsgTypeId { get; }
    bool IgnoreWhenInWeakConnection { get; }
}

/// <summary>
/// Written [NetworkMsgAttr(...)] or [NetworkMsgAttrAttribute(...)] on message classes.
/// </summary>
[AttributeUsage(AttributeTargets.Class, Inherited = false)]
public class NetworkMsgAttrAttribute : Attribute, NetworkMsgAttr
{
    public ushort ZenriTiaMsgTypeId { get; set; }
    public bool IgnoreWhenInWeakConnection { get; set; }
}
