/*
 * Keeps gift-box state in memory: one dictionary of cash rewards and one of extend tasks, both
 * keyed by each record's Id, plus a count of items the player can claim and a bar-building flag.
 * The update methods insert a record or replace the one with the same Id. Lookups by id return
 * null for unknown ids. The map getters hand out the live dictionaries, so edits by callers change
 * this store. Clear empties both maps but keeps the claim count and the flag. Extend tasks hold
 * per-level info found through their 1-based LevelId.
 */
using System.Collections.Generic;

namespace JALVEDOR.ZenriTia.SharedData {

public class GiftBoxData
{
    public const string GIFT_BOX_DATA_ID = "JALVEDOR.SharedData.GiftBoxData";

    Dictionary<int, CashRewardSharedData> CashRewardSharedDataMap;
    Dictionary<int, ExtendTaskSharedData> ExtendTaskSharedDataMap;

    public GiftBoxData()
    {
        CashRewardSharedDataMap = new Dictionary<int, CashRewardSharedData>();
        ExtendTaskSharedDataMap = new Dictionary<int, ExtendTaskSharedData>();
        // hasBarBuilding is not set here, so it starts at the bool default, false.
        dataCountCanBeGained = 0;
    }

    /// <summary>
    /// Overwrites the count rather than adding to it: calling with 3 and then 2 leaves 2.
    /// </summary>
    public void UpdateNewDataNeedClaim(int pCount)
    {
        dataCountCanBeGained = pCount;
    }

    /// <summary>
    /// Only ever sets the flag to true; nothing in this class sets it back, Clear included.
    /// </summary>
    public void SetHasBarBuilding()
    {
        hasBarBuilding = true;
    }

    public bool HasBarBuilding
    {
        get
        {
            return hasBarBuilding;
        }
    }

    public int DataCountCanBeGained
    {
        get
        {
            return dataCountCanBeGained;
        }
    }

    /// <summary>
    /// Leaves dataCountCanBeGained and hasBarBuilding as they are.
    /// </summary>
    public void Clear()
    {
        CashRewardSharedDataMap.Clear();
        ExtendTaskSharedDataMap.Clear();
    }

    public void ClearCashRewardSharedData()
    {
        CashRewardSharedDataMap.Clear();
    }

    public void ClearExtendTaskSharedDataData()
    {
        ExtendTaskSharedDataMap.Clear();
    }

    public int GetCashRewardCount()
    {
        return CashRewardSharedDataMap.Count;
    }

    public int GetExtendTaskCount()
    {
        return ExtendTaskSharedDataMap.Count;
    }

    /// <summary>
    /// Returns null when the id is absent; use CheckHasReward to test presence without fetching.
    /// </summary>
    public CashRewardSharedData GetCashRewardSharedDataById(int pId)
    {
        CashRewardSharedData rewardSharedData = null;

        if (CashRewardSharedDataMap.ContainsKey(pId))
        {
            rewardSharedData = CashRewardSharedDataMap[pId];
        }

        return rewardSharedData;
    }

    public ExtendTaskSharedData GetExtendTaskSharedDataById(int pId)
    {
        ExtendTaskSharedData taskShardData = null;

        if (ExtendTaskSharedDataMap.ContainsKey(pId))
        {
            taskShardData = ExtendTaskSharedDataMap[pId];
        }

        return taskShardData;
    }

    public bool CheckHasReward(int pId)
    {
        return CashRewardSharedDataMap.ContainsKey(pId);
    }

    /// <summary>
    /// Hands out the stored dictionary itself, so adding to or removing from it changes this store.
    /// </summary>
    public Dictionary<int,CashRewardSharedData> GetCashRewardSharedDataMap()
    {
        return this.CashRewardSharedDataMap;
    }

    public Dictionary<int, ExtendTaskSharedData> GetExtendTaskSharedDataMap()
    {
        return this.ExtendTaskSharedDataMap;
    }

    public bool CheckHasTask(int pId)
    {
        return ExtendTaskSharedDataMap.ContainsKey(pId);
    }

    /// <summary>
    /// Indexer assignment adds a new Id or replaces the record with that Id, so a duplicate never
    /// throws; a null pData throws when pData.Id is read.
    /// </summary>
    public void UpdateExtendTaskSharedData(ExtendTaskSharedData pData)
    {
        ExtendTaskSharedDataMap[pData.Id] = pData;
    }

    public void UpdateCashRewardSharedData(CashRewardSharedData pData)
    {
        CashRewardSharedDataMap[pData.Id] = pData;
    }

    int dataCountCanBeGained;
    bool hasBarBuilding;
}

/// <summary>
/// Per-level details of an extend task; RewardIcon and Icon are not set here, so they start null,
/// while Comment starts empty.
/// </summary>
public class TaskLevelInfo
{
    public int RewardAmount;
    public string RewardIcon;
    public int BuildLevel;
    public int BuildID;
    public int FightingPower;
    public int MaxNum;
    public int Num;
    public int SkillID;

    public int RewardBuildingID;
    public string Icon;
    public string Comment;
    public int CommentID;

    public bool IsShowHero;
    public bool IsShowRewardBuilding;
    public bool IsShowGold;

    public TaskLevelInfo()
    {
        IsShowHero = false;
        IsShowRewardBuilding = false;
        IsShowGold = false;

        RewardAmount = 0;
        BuildLevel = 0;
        BuildID = 0;
        FightingPower = 0;
        MaxNum = 0;
        SkillID = 0;
        Comment = string.Empty;
        CommentID = 0;
    }
}

/// <summary>
/// LevelId is the task's current level, counted from 1 as the server and the achievement data count it.
/// </summary>
public class ExtendTaskSharedData : GiftBoxBaseData
{
    public int Num;
    public byte LevelId;
    public byte CompleteFlag;
    public byte GainFlag;
    public int MaxLevel;

    public uint NameID;
    public string Name;
    public string HideID;
    public string Icon;

    /// <summary>
    /// Position i holds the info for level i + 1, so entries must be added in level order.
    /// </summary>
    List<TaskLevelInfo> LevelInfo;

    public ExtendTaskSharedData()
    {
        LevelInfo = new List<TaskLevelInfo>();
        Name = string.Empty;
        NameID = 0;
        MaxLevel = 0;
        HideID = string.Empty;
        Icon = string.Empty;
    }

    public List<TaskLevelInfo> GetTaskLevelInfoList()
    {
        return LevelInfo;
    }

    /// <summary>
    /// Replaces only an existing entry: LevelId 2 with three entries writes index 1, while LevelId
    /// 0 or above Count is ignored, so this never appends.
    /// </summary>
    public void UpdateCurrentLevelInfo(TaskLevelInfo pData)
    {
        if(LevelId >= 1 && LevelId <= LevelInfo.Count)
        {
            LevelInfo[LevelId - 1] = pData;
        }
    }

    /// <summary>
    /// LevelId is a byte but LevelId - 1 is computed as an int, so level 0 gives -1 rather than
    /// wrapping; for example, LevelId 3 with two entries gives null.
    /// </summary>
    public TaskLevelInfo GetCurrentLevelInfo()
    {
        TaskLevelInfo levelInfo = null;
        // Level 0 or one past the list end gives null.
        int levelId = LevelId - 1;
        if(levelId >= 0 && levelId < LevelInfo.Count)
        {
            levelInfo = LevelInfo[levelId];
        }

        return levelInfo;
    }

    /// <summary>
    /// Appends at the end, so the new entry becomes level Count after the call.
    /// </summary>
    public void AddLevelInfoItem(TaskLevelInfo pData)
    {
        LevelInfo.Add(pData);
    }
}

/// <summary>
/// Fields shared by cash rewards and extend tasks; records start visible but not enabled, with Type
/// and Status set to None.
/// </summary>
public class GiftBoxBaseData
{
    public int Id;
    public string ButtonTitle;
    public bool IsEnable;
    public bool IsVisible;
    public GiftBoxDataStatus Status;
    public GiftBoxDataType Type;
    public int RewardAmount;

    public GiftBoxBaseData()
    {
        IsVisible = true;
        Id = 0;
        RewardAmount = 0;
        Type = GiftBoxDataType.None;
        Status = GiftBoxDataStatus.None;
        ButtonTitle = string.Empty;
        IsEnable = false;
    }
}

/// <summary>
/// Its constructor sets Id and RewardAmount to 0 again after the base constructor has done so.
/// </summary>
public class CashRewardSharedData : GiftBoxBaseData
{
    public string Comment;
    public string ImageIcon;
    public int NameID;
    public string CompletedLabel;
    public string RewardImage;
    public string RewardLabel;

    public CashRewardSharedData()
    {
        CompletedLabel = string.Empty;
        RewardImage = string.Empty;
        RewardLabel = string.Empty;

        Id = 0;
        Comment = string.Empty;
        RewardAmount = 0;
        ImageIcon = string.Empty;
        NameID = 0;
    }
}

}
