using System.Runtime.InteropServices;

/// <summary>
/// One achievement or activity task as the server sends it (MSG_RESP_ACHIEVEMENTINFO,
/// MSG_RESP_UPDATEACHIEVEMENT, MSG_RESP_ACTIVETASKINFO, MSG_RESP_UPDATEACTIVETASK): packed, in this
/// field order. A flag is 1 when set.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct AchievementTask
{
    public int TaskId;              //4
    // Num before LevelId keeps it 4-byte aligned in memory: reflection reading a misaligned field
    // of a packed struct faults on ARM64.
    public uint Num;                //4
    public byte LevelId;            //1
    public byte CompleteFlag;       //1
    public byte GainFlag;           //1
}
