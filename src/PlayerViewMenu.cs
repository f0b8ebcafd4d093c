/*
 * Drives the overlay shown while viewing another player's base. It shows the viewed player's name
 * and the local player's gold, mana, might and their caps. It also offers return and attack
 * actions. Start subscribes to both shared data containers and runs each handler once, so labels
 * show current values at once. The escape key and the return button send the same return-home
 * request. The attack button runs the same checks as the main menu's random PvP battle, but
 * against the viewed user.
 */
using UnityEngine;
using JALVEDOR.NC;
using JALVEDOR.NC.Manager;
using JALVEDOR.NC.Context;
using JALVEDOR.ZenriTia.UI;
using JALVEDOR.DC;
using JALVEDOR.ZenriTia.SharedData;
using JALVEDOR.Utility;
using JALVEDOR.UI;

public class PlayerViewMenu : MonoBehaviour
{
    public UILabel labelPlayerViewName;
    public UILabel labelPlayerName;
    public UILabel labelPlayerGold;
    public UILabel labelPlayerMaxGold;
    public UILabel labelPlayerMana;
    public UILabel labelPlayerMaxMana;
    public UILabel labelPlayerMight;

    DataContainer<PlayerViewData> playerViewedDataContainer;
    DataContainer<PlayerData> playerDataContainer;

    public GameObject gameobjectAttackButton;

    void Start()
    {
        NotificationCenter.Instance.AddListener("JALVEDOR.NC.Manager.Player.ANDROID_DEVICE_ESCAPE", OnGameMenuEscapeNotificationHandler);

        playerViewedDataContainer = DataCenter.Instance.GetData<PlayerViewData>("JALVEDOR.SharedData.PLAYER_VIEWED_DATA_ID");
        playerViewedDataContainer.OnDataChanged += OnViewedDataChangeHandler;
        // Run once by hand so the labels and attack button reflect the data already present.
        OnViewedDataChangeHandler(playerViewedDataContainer.Data);

        playerDataContainer = DataCenter.Instance.GetData<PlayerData>("JALVEDOR.SharedData.PlayerData");
        playerDataContainer.OnDataChanged += OnPlayerDataChangeHandler;
        OnPlayerDataChangeHandler(playerDataContainer.Data);
    }

    void OnViewedDataChangeHandler(PlayerViewData pNewData)
    {
        labelPlayerViewName.text = pNewData.PlayerName;

        // The attack button shows only when the viewed data allows an attack.
        NGUITools.SetActive(gameobjectAttackButton, pNewData.IsAttack);
    }

    void OnPlayerDataChangeHandler(PlayerData pNewData)
    {
        labelPlayerName.text = PlayerManager.Instance.PlayerName;

        // "N0" gives a whole number with group separators, e.g. 12345 becomes "12,345" in an
        // English culture.
        labelPlayerGold.text = pNewData.Gold.ToString("N0");
        // Caps are shown as localized text 1838, a space, then the formatted maximum.
        labelPlayerMaxGold.text = TextHelper.GetText(1838) + " " + pNewData.MaxGold.ToString("N0");

        labelPlayerMana.text = pNewData.Mana.ToString("N0");
        labelPlayerMaxMana.text = TextHelper.GetText(1838) + " " + pNewData.MaxMana.ToString("N0");

        labelPlayerMight.text = pNewData.Might.ToString("N0");
    }

    /// <summary>
    /// Escape does the same thing as the return button.
    /// </summary>
    void OnGameMenuEscapeNotificationHandler()
    {
        NotificationCenter.Instance.Notify("JALVEDOR.NC.Context.PlayerViewContext.PLAYERVIEW_CONTEXT_REQUEST_RETURN_HOME");
    }

    public void OnButtonReturnGetClick()
    {
        NotificationCenter.Instance.Notify("JALVEDOR.NC.Context.PlayerViewContext.PLAYERVIEW_CONTEXT_REQUEST_RETURN_HOME");
    }

    public void OnButtonAttackGetClick()
    {
        //fight other player button
        int cost = Mathf.Max(0, playerDataContainer.Data.PvpBattleCost - playerDataContainer.Data.Gold);
        // The viewed id is cast to int for the prompts; OnAttackConfirmed sends the long id
        // unchanged.
        int userId = (int)playerViewedDataContainer.Data.ViewedUserId;
        // Checks run in order: fighters, active protection (timestamp in seconds at or after now),
        // gold shortfall, then a direct attack.
        if (!UIUtil.DoesPlayerHaveFighters())
        {
            PromptPopup.OpenNeedFightersWindow();
            return;
        }
        else if (playerDataContainer.Data.ProtectTimeStamp >= JALVEDOR.Time.GetCurrentTimeStampSec())
        {
            PromptPopup.OpenLosingProtectionWindow(cost, userId, OnAttackConfirmed);
        }
        else if (cost > 0)
        {
            CostPromptPopup.OpenPVPwithGoldWindow(cost, userId, OnAttackConfirmed);
        }
        else
        {
            OnAttackConfirmed();
        }
    }

    void OnAttackConfirmed()
    {
        // Asks the player-view context to attack the viewed user. The battle is started by that
        // context, not by this menu.
        NotificationCenter.Instance.Notify<long>("JALVEDOR.NC.Context.PlayerViewContext.PLAYERVIEW_CONTEXT_REQUEST_ATTACK_ANOTHER_PLAYER_FROM_PLAYER_VIEW"
                                                 , playerViewedDataContainer.Data.ViewedUserId);
    }

    /// <summary>
    /// Removes the escape listener and both data subscriptions, then drops the container
    /// references.
    /// </summary>
    void OnDestroy()
    {
        NotificationCenter.Instance.RemoveListener("JALVEDOR.NC.Manager.Player.ANDROID_DEVICE_ESCAPE", OnGameMenuEscapeNotificationHandler);
        playerViewedDataContainer.OnDataChanged -= OnViewedDataChangeHandler;
        playerDataContainer.OnDataChanged -= OnPlayerDataChangeHandler;
        playerViewedDataContainer = null;
        playerDataContainer = null;
    }
}
