/*
 * Tracks whether each trap is ready or triggered, in one state collection for the player's base
 * and one for an opponent's. Player traps are registered as they are created; ids of triggered
 * ones build up in a list that SetTriggeredTraps later applies to the entities and to the shared
 * building data. Rearming sends one server request per trap, either on demand or for the rearm-all
 * notification, and only a successful reply marks the trap ready again. Opponent traps triggered
 * in battle are marked locally and reported to the server. Create must be called to build the
 * shared instance, whose constructor hooks up both listeners.
 */
using System.Collections.Generic;
using JALVEDOR.ZenriTia.Buildings;
using JALVEDOR.ZenriTia.Network;
using JALVEDOR.ZenriTia.SharedData;
using JALVEDOR.ZenriTia.Data;
using JALVEDOR.DC;
using JALVEDOR.NC;
using JALVEDOR.NC.Manager;
using JALVEDOR.Network;
using JALVEDOR.UI;
using UnityEngine;

public class TrapsManager
{
    /// <summary>
    /// Assigned by Create and null until then.
    /// </summary>
    public static TrapsManager Instance;

    protected TrapStatesData playerTrapsStates = new TrapStatesData();
    protected TrapStatesData opponentTrapStates = new TrapStatesData();

    /// <summary>
    /// Player trap ids waiting to be shown as triggered; each add is guarded against duplicates,
    /// and an id is removed only when the server confirms its reload.
    /// </summary>
    private List<int> playerTrapsTriggered = new List<int>();

    public TrapsManager()
    {
        NotificationCenter.Instance.AddListener("JALVEDOR.NC.Manager.TrapManager.REARM_ALL_TRAPS", RearmAllTraps);
        // The reset-trap reply handler is registered only for the connection's game state.
        ZenriTiaServerConnection.Instance.RegisterOnMessageReceivedDelegate<MSG_RESP_RESET_TRAP>(OnMessageReceived_MSG_RESP_RESET_TRAP,
                                                                       ZenriTiaServerConnection.StateGame);
    }

    /// <summary>
    /// Sends one reload request for each triggered player trap; no local state changes until a
    /// successful reply comes back.
    /// </summary>
    private void RearmAllTraps()
    {
        foreach (var pair in playerTrapsStates.trapStates)
        {
            if (pair.Value.ReadyState == TrapState.Triggered)
            {
                RequestTrapReload(pair.Value.BuildingInstanceId);
            }
        }
    }

    public void SetTriggeredTraps()
    {
        var buildingDatas = DataCenter.Instance.GetData<PlayerBuildingData>("JALVEDOR.ZenriTia.SharedData.PlayerBuildingData.Data").Data;
        TrapStatesData.TrapStateInfo info;
        foreach (int instanceId in playerTrapsTriggered)
        {
            // Ids with no registered state are skipped and stay in the list, and applied ids are
            // not removed either, so a later call applies them again.
            if (playerTrapsStates.trapStates.TryGetValue(instanceId, out info))
            {
                info.ReadyState = TrapState.Triggered;

                PlayerTrapEntity trapEntity = info.Entity as PlayerTrapEntity;
                trapEntity.OnTriggered();

                // Writes info back under the same id; if TrapStateInfo is a struct, the state
                // change made on the local copy would otherwise be lost.
                playerTrapsStates.trapStates[instanceId] = info;
                PlayerBuildingData.BuildingEntity buildingData = buildingDatas.TryGetBuilding(instanceId);
                if (buildingData != null)
                {
                    // The building data's Storage mirrors the armed state: 0 once triggered, 1
                    // once reloaded.
                    buildingData.Storage = 0;
                }

                NotificationCenter.Instance.Notify("JALVEDOR.NC.Manager.Building.BUILDING_COMPLETED", new BuildingManagerNotification.BuildingInfo
                {
                    indexId = trapEntity.IndexId,
                    data = trapEntity.EntityData ,
                    topLeftCoords = trapEntity.TopLeftCoords,
                    transform = trapEntity.SceneObject.transform
                });
            }
        }
    }

    public void SetPlayerTrapTriggeredInBattle(int pIndexID)
    {
        if (!playerTrapsTriggered.Contains(pIndexID))
            playerTrapsTriggered.Add(pIndexID);
    }

    private void OnMessageReceived_MSG_RESP_RESET_TRAP(IMessage pMessage)
    {
        MSG_RESP_RESET_TRAP rearmMsg = NetMsg.Cast<MSG_RESP_RESET_TRAP>(pMessage);
        // Success updates the trap and then broadcasts TRAP_REARMED; any result other than success
        // or the balance code is ignored.
        if (rearmMsg.Result == (int)ERROR_CODE_BUILDING_OP_RESULT.ERROR_BUILDING_OP_RESULT_SUCCESS)
        {
            OnReceiveTrapReloaded(rearmMsg.idPlayerBldg);
            NotificationCenter.Instance.Notify("JALVEDOR.NC.Manager.TrapManager.TRAP_REARMED");
        }
        else if (rearmMsg.Result == (int)ERROR_CODE_BUILDING_OP_RESULT.ERROR_CODE_BALANCE)
        {
            ShowResetTrapRequestFailedMessage();
        }
    }

    private void ShowResetTrapRequestFailedMessage()
    {
    }

    public static void Create()
    {
        Instance = new TrapsManager();
    }

    private void OnOpponentLoadingBegin()
    {
        opponentTrapStates.Clear();
    }

    private void OnPlayerBaseLoadingBegin()
    {
        playerTrapsStates.Clear();
    }

    private void OnReceiveTrapReloaded(int pInstanceId)
    {
        var buildingDatas = DataCenter.Instance.GetData<PlayerBuildingData>("JALVEDOR.ZenriTia.SharedData.PlayerBuildingData.Data").Data;

        TrapStatesData.TrapStateInfo info;
        // Replies for traps that are not registered are ignored, so their ids also stay in the
        // triggered list.
        if (playerTrapsStates.trapStates.TryGetValue(pInstanceId, out info))
        {
            info.ReadyState = TrapState.Ready;
            PlayerTrapEntity trapEntity = info.Entity as PlayerTrapEntity;
            trapEntity.OnConfirmedReload();
            
            playerTrapsStates.trapStates[pInstanceId] = info;
            playerTrapsTriggered.Remove(pInstanceId);
            PlayerBuildingData.BuildingEntity buildingData = buildingDatas.TryGetBuilding(pInstanceId);
            if (buildingData != null)
            {
                buildingData.Storage = 1;
            }
            NotificationCenter.Instance.Notify("JALVEDOR.NC.Manager.Building.BUILDING_COMPLETED", new BuildingManagerNotification.BuildingInfo
            {
                indexId = trapEntity.IndexId,
                data = trapEntity.EntityData,
                topLeftCoords = trapEntity.TopLeftCoords,
                transform = trapEntity.SceneObject.transform
            });
        }
    }
    /// <summary>
    /// Records the state the trap was created with; a trap that already arrives triggered is queued
    /// so SetTriggeredTraps shows it.
    /// </summary>
    public void OnPlayerTrapBuildingCreated(int pInstanceId, BuildingEntity pEntity, TrapState pState)
    {
        playerTrapsStates.RegisterTrapState(pInstanceId, pEntity, pState);
        if (pState == TrapState.Triggered && !playerTrapsTriggered.Contains(pInstanceId))
            playerTrapsTriggered.Add(pInstanceId);
    }
    /// <summary>
    /// Opponent traps are only recorded; they never enter the player's triggered list.
    /// </summary>
    public void OnBattleTrapBuildingCreated(int pInstanceId, BuildingEntity pEntity, TrapState pState)
    {
        opponentTrapStates.RegisterTrapState(pInstanceId, pEntity, pState);
    }

    public void OnOpponentTrapTriggered(int pInstanceId)
    {
        opponentTrapStates.ChangeState(pInstanceId, TrapState.Triggered);

        // The server is told before the local battle notification goes out.
        NotifyServerTrapTriggered(pInstanceId);

        NotificationCenter.Instance.Notify<int>("JALVEDOR.NC.Manager.TrapManager.BATTLE_TRAP_TRIGGERED", pInstanceId);
    }
    public TrapState GetPlayerTrapState(int pInstanceId)
    {
        return playerTrapsStates.GetStateByBuildingId(pInstanceId);
    }

    public void RequestTrapReload(int pInstanceId)
    {
        var msg = MsgFactory.Create<MSG_REQUEST_RESET_TRAP>();
        msg.idPlayerBldg = pInstanceId;
        ZenriTiaServerConnection.Instance.SendMessage(msg);
    }

    private void NotifyServerTrapTriggered(int pInstanceId)
    {
        var msg = MsgFactory.Create<MSG_REQUEST_DEFENDERBATTLELOSING>();
        msg.Type = (int)LOSING_REASON_TYPE.LOSING_REASON_TYPE_TRAP;
        msg.BuildingIndexId = pInstanceId;
        int trapTypeId = 0;
        msg.Id = trapTypeId;
        ZenriTiaServerConnection.Instance.SendMessage(msg);
    }

    public bool HasEnoughResourcesToRearmAll()
    {
        // True only when no shortfall had to be converted, meaning current cash and juice cover
        // every triggered trap's rearm cost.
        return GetRearmAllCostData().GoldCost == 0;
    }

    /// <summary>
    /// Starts from the player's current resources and adds the level-0 cost of each triggered trap
    /// one at a time, so shortfalls build up in iteration order.
    /// </summary>
    public RearmAllCostData GetRearmAllCostData()
    {
        var rearmAllCostData = new RearmAllCostData(UIUtil.getPlayerGold(), UIUtil.getPlayerMana());

        foreach(var pair in playerTrapsStates.trapStates)
        {
            if(pair.Value.ReadyState == TrapState.Triggered)
            {
                rearmAllCostData.Add(pair.Value.Entity.EntityData.ID);
            }
        }

        return rearmAllCostData;
    }

    public class RearmAllCostData
    {
        private int PlayerCurrentCash;
        private int PlayerCurrentJuice;

        public RearmAllCostData(int pPlayerCash, int pPlayerJuice)
        {
            PlayerCurrentCash = pPlayerCash;
            PlayerCurrentJuice = pPlayerJuice;
        }

        public int GoldCost { get; private set; }
        public int RearmTrapCashCost { get; private set; }
        public int RearmTrapJuiceCost { get; private set; }

        /// <summary>
        /// Running totals decide how much of this trap is converted. With 100 cash and 80 already
        /// used, a 50-cost trap converts only the 30 beyond the remaining 20; the next 40-cost
        /// trap, now starting at 130 against 100, converts all 40. A trap that still fits converts
        /// nothing.
        /// </summary>
        public void Add(int trapTypeID)
        {
            var cost = UIUtil.GetBuildingUpgradeCost(trapTypeID, 0);

            if(cost.Currency == BuildingUpgradeCost.CurrencyType.Gold)
            {
                if (PlayerCurrentCash < RearmTrapCashCost)
                {
                    GoldCost += UIUtil.ConvertResourceToGems((int)cost.Amount, BuildingUpgradeCost.CurrencyType.Gold);
                }
                else if (PlayerCurrentCash < (RearmTrapCashCost + (int)cost.Amount))
                {
                    GoldCost += UIUtil.ConvertResourceToGems((int)cost.Amount - (PlayerCurrentCash - RearmTrapCashCost), BuildingUpgradeCost.CurrencyType.Gold);
                }

                RearmTrapCashCost += (int)cost.Amount;
            }
            else
            {
                if (PlayerCurrentJuice < RearmTrapJuiceCost)
                {
                    GoldCost += UIUtil.ConvertResourceToGems((int)cost.Amount, BuildingUpgradeCost.CurrencyType.Crystal);
                }
                else if (PlayerCurrentJuice < (RearmTrapJuiceCost + (int)cost.Amount))
                {
                    GoldCost += UIUtil.ConvertResourceToGems((int)cost.Amount - (PlayerCurrentJuice - RearmTrapJuiceCost), BuildingUpgradeCost.CurrencyType.Crystal);
                }

                RearmTrapJuiceCost += (int)cost.Amount;
            }
        }

        public int GetInsufficentCash()
        {
            // Clamped at zero so an affordable total reports no shortage; 170 needed with 100 held
            // gives 70.
            return System.Math.Max(0, RearmTrapCashCost - PlayerCurrentCash);
        }

        public int GetInsufficentJuice()
        {
            // Same clamp for the juice total against the juice the player held when the object was
            // created.
            return System.Math.Max(0, RearmTrapJuiceCost - PlayerCurrentJuice);
        }
    }
}
