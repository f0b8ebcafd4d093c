using JALVEDOR.ZenriTia.SharedData;
using JALVEDOR.ZenriTia.Tutorial;
using JALVEDOR.DC;
using JALVEDOR.NC;
using UnityEngine;

public class AwailableReward : MonoBehaviour {
  /// <summary>
  /// UILabel.
  /// </summary>
  public UILabel labelNumber;

  /// <summary>
  /// GameObject: Background.
  /// </summary>
  public GameObject pObjectBackground;

  /// <summary>
  /// Gift box data container.
  /// </summary>
  private DataContainer<GiftBoxData> giftBoxDataContainer;

  /// <summary>
  /// MailBox data container.
  /// </summary>
  private DataContainer<MailBoxData> mailBoxDataContainer;

  /// <summary>
  /// Daily login.
  /// </summary>
  private DataContainer<DailyLoginSharedData> DailyLoginSharedDataContainer;

  /// <summary>
  /// GiftBox number of rewards.
  /// </summary>
  private int rewardCount = 0;

  /// <summary>
  /// Email number.
  /// </summary>
  private int emailCount = 0;

  /// <summary>
  /// DailyLogin number.
  /// </summary>
  private int dailyLoginCount = 0;

  // Use this for initialization.
  private void Start() {
    NotificationCenter.Instance.AddListener<DailyLoginItemInfo>("JALVEDOR.NC.Manager.DailyLoginManagerNotification.DAILYLOGIN_RESPONSE_CLAIM", OnResponseClaim);

    DailyLoginSharedDataContainer = DataCenter.Instance.GetData<DailyLoginSharedData>("JALVEDOR.SharedData.DailyLoginSharedData");
    DailyLoginSharedDataContainer.OnDataChanged += OnDailyLoginDataChanged;
    // Pushes the current daily login state at once, so the badge is right before any change event
    // arrives.
    OnDailyLoginDataChanged(DailyLoginSharedDataContainer.Data);

    TutorialManager.Instance.TutorialCompletely += OnTutorialCompletely;
    giftBoxDataContainer = DataCenter.Instance.GetData<GiftBoxData>("JALVEDOR.SharedData.GiftBoxData");
    // Gift box count is read now only if the container is initialized; otherwise its first change
    // event sets it.
    giftBoxDataContainer.OnDataChanged += OnGiftBoxDataGetChanged;
    if (giftBoxDataContainer.IsInitialized) {
      OnGiftBoxDataGetChanged(giftBoxDataContainer.Data);
    }
    mailBoxDataContainer = DataCenter.Instance.GetData<MailBoxData>("JALVEDOR.SharedData.MailBoxData");
    mailBoxDataContainer.OnDataChanged += OnMailBoxDataGetChanged;
    // Mail count is read now only if the container is initialized; otherwise its first change
    // event sets it.
    if (mailBoxDataContainer.IsInitialized) {
      OnMailBoxDataGetChanged(mailBoxDataContainer.Data);
    }
  }

  private void OnResponseClaim(DailyLoginItemInfo pData) {
    // The claim payload is ignored; the count is re-read from the shared container, which drives
    // IsClaiming.
    OnDailyLoginDataChanged(DailyLoginSharedDataContainer.Data);
  }

  /// <summary>
  /// Called when [dailyLogin data changed].
  /// </summary>
  /// <param name="pData">The p data.</param>
  private void OnDailyLoginDataChanged(DailyLoginSharedData pData) {
    // An open daily bonus adds at most 1 to the total.
    this.dailyLoginCount = pData.IsClaiming ? 1 : 0;
    UpdateCounterLabel();
  }

  /// <summary>
  /// Called when [gift box data get changed].
  /// </summary>
  /// <param name="pData">The p data.</param>
  private void OnGiftBoxDataGetChanged(GiftBoxData pData) {
    this.rewardCount = pData.DataCountCanBeGained;
    UpdateCounterLabel();
  }

  /// <summary>
  /// Called when [mail box data get changed].
  /// </summary>
  /// <param name="pData">The p data.</param>
  private void OnMailBoxDataGetChanged(MailBoxData pData) {
    this.emailCount = pData.GetList().Count;
    UpdateCounterLabel();
  }

  /// <summary>
  /// Gets the count of the total.
  /// </summary>
  /// <returns>The total count.</returns>
  private int GetTotalCount() {
    // Example: 2 claimable gift boxes, 3 mails and an open daily bonus give 6.
    return this.rewardCount + this.emailCount + this.dailyLoginCount;
  }

  /// <summary>
  /// Updates the counter label.
  /// </summary>
  private void UpdateCounterLabel() {
    var count = this.GetTotalCount();

    if (count> 0) {
      this.labelNumber.text = count.ToString();

      NGUITools.SetActive(this.pObjectBackground, true);
    } else {
      this.labelNumber.text = string.Empty;

      NGUITools.SetActive(this.pObjectBackground, false);
    }
  }

  /// <summary>
  /// Called when [tutorial completely].
  /// </summary>
  /// <param name="pCompletely">if set to <c>true</c> [p completely].</param>
  private void OnTutorialCompletely(bool pCompletely) {
    // This sets the background without regard to the count; the next count update overrides it.
    if (pCompletely) {
      NGUITools.SetActive(this.pObjectBackground, true);
    } else {
      NGUITools.SetActive(this.pObjectBackground, false);
    }
  }

  /// <summary>
  /// Raises the destroy event.
  /// </summary>
  private void OnDestroy() {
    NotificationCenter.Instance.RemoveListener<DailyLoginItemInfo>("JALVEDOR.NC.Manager.DailyLoginManagerNotification.DAILYLOGIN_RESPONSE_CLAIM", OnResponseClaim);
    TutorialManager.Instance.TutorialCompletely -= OnTutorialCompletely;

    // Containers are null if Start has not run, so they are checked before unsubscribing.
    if (giftBoxDataContainer != null) {
      giftBoxDataContainer.OnDataChanged -= OnGiftBoxDataGetChanged;
    }
    
    if (mailBoxDataContainer != null) {
      mailBoxDataContainer.OnDataChanged -= OnMailBoxDataGetChanged;
    }

    if (DailyLoginSharedDataContainer != null) {
      DailyLoginSharedDataContainer.OnDataChanged -= OnDailyLoginDataChanged;
    }
  }
}
