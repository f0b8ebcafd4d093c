/*
 * Fixed 80-byte, padding-free layout of a friend chat user record, for marshalling to and from raw
 * bytes.
 */
using System;
using System.Runtime.InteropServices;
using UnityEngine;

[StructLayout(LayoutKind.Sequential, Pack=1)]
public struct FriendChatUserInfo
{
	/// <summary>
	/// Each array is marshalled as exactly 32 bytes.
	/// </summary>
	[MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
	public byte[] Name;
	[MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
	public byte[] ConsortiaName;
	public Int64	UserId;
	public Int32	BattlePower;
	public Int32	ConsortiaId;
}
