/*
 * Shows a dialog for rerolling a hero's talent. OpenWindow pushes the dialog scene with the hero
 * index. SetupDialog stores its arguments, subscribes to the reroll response and sends a reroll
 * request at once. It defers base.SetupDialog until RerollHandler receives the first type-0
 * response, and later responses only refresh the talent icon, name, description and level.
 * Rerolling again first checks the player's gems against HERO_REROLL_COST. Accepting sends a
 * confirm request and closes the dialog, while forfeiting only closes it. OnDestroy removes the
 * listener.
 */
using JALVEDOR.ZenriTia.Audio;
using JALVEDOR.ZenriTia.Data;
using JALVEDOR.ZenriTia.SharedData;
using JALVEDOR.ZenriTia.UI;
using JALVEDOR.DC;
using JALVEDOR.NC;
using JALVEDOR.UI;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace JALVEDOR.ZenriTia.UI
{
public class HeroReRollConfirmSection : Subsection
{
    private const string WINDOW_SCENE_NAME = "HeroReRollConfirm";
    private const string PARAM_HERO_INDEXID = "__Param_HeroIndexID__";
    public const int HERO_REROLL_COST = 300;

    private int HeroIndexID;
    private int HeroTalentID;
    private bool bSectionOpened;

    public UISprite TalentIcon;
    public UILabel TalentLevel;
    public UILabel TalentName;
    public UILabel TalentComment;
    public PromptBackWindow BackWindow;

    [SerializeField]
    private ParticleSystem UIFX;

    private Dictionary<string, object> setupParameters;
    private Action setupOnSetupDone;

    public override void SetupDialog(Dictionary<string, object> parameters, Action onSetupDone)
    {
        // The value must be the boxed int stored by OpenWindow; a missing key or a value of
        // another type throws here.
        HeroIndexID = (int)parameters[PARAM_HERO_INDEXID];
        // Kept so RerollHandler can finish the base setup later, once the first talent has
        // arrived.
        this.setupParameters = parameters;
        this.setupOnSetupDone = onSetupDone;
        BackWindow.SetTitle(TextHelper.GetText(1832, 1835));
        // Subscribing before the request below lets a response that is delivered during Notify
        // still reach RerollHandler.
        NotificationCenter.Instance.AddListener<int, int, int>("JALVEDOR.NC.Manager.HeroManager.HERO_RESONSE_REROLL_TALENT", this.RerollHandler);
        NotificationCenter.Instance.Notify<int, int>("JALVEDOR.NC.Manager.HeroManager.HERO_REQUEST_REROLL_TALENT", HeroIndexID, 0);
    }

    public static void OpenWindow(int pHeroIndexID)
    {
        Dictionary<string, object> parameters = new Dictionary<string, object>();
        parameters[PARAM_HERO_INDEXID] = pHeroIndexID;

        WindowManager.Instance.PushDialog(WindowSceneLoader.Loader(WINDOW_SCENE_NAME), parameters);
    }

    protected override void ShowAnimationFinished()
    {
        base.ShowAnimationFinished();

        if (SoundFXManager.Instance != null)
        {
            SoundFXManager.Instance.PlaySoundFX("UI_ReRoll");
        }

        playUIFX();
    }

    private void playUIFX()
    {
        // Stopping and clearing first makes the effect restart from its beginning even if a
        // previous reroll's effect is still playing.
        if (UIFX.isPlaying)
        {
            UIFX.Stop();
        }
        UIFX.Clear();
        UIFX.Play();
    }

    private void RerollHandler(int pType, int pHeroIndexID, int pTalentID)
    {
        // Only responses of type 0 change the display; any other type is ignored and leaves the
        // section unopened.
        if (pType == 0)
        {
            HeroTalentID = pTalentID;
            UpdateUI(HeroTalentID);

            // The base setup runs once, on the first type-0 response; later rerolls only update
            // the labels.
            if (!bSectionOpened)
            {
                base.SetupDialog(this.setupParameters, this.setupOnSetupDone);
                bSectionOpened = true;
            }
        }
    }

    private void UpdateUI(int pTalentID)
    {
        HeroTalentData heroTalentData = GameData.Instance.HeroTalentData.GetHeroTalentDataByIdFromServer(pTalentID);
        // An unknown talent id leaves the icon and labels showing the previous talent.
        if (heroTalentData != null)
        {
            TalentIcon.spriteName = heroTalentData.Icon;
            TalentName.text = GameData.Instance.Textdata.GetTextEntry(heroTalentData.NameId).Text;
            TalentComment.text = GameData.Instance.Textdata.GetTextEntry(heroTalentData.TextId).Text;
            TalentLevel.text = TextHelper.GetDividedText(heroTalentData.Level, 5);
        }
    }

    public void OnButtonOKWithThisTalentGetClick()
    {
        NotificationCenter.Instance.Notify<int, int>("JALVEDOR.NC.Manager.HeroManager.HERO_REQUEST_CONFIRM_REROLL_TALENT", HeroIndexID, 1);
        WindowManager.Instance.PopDialog();
    }

    public void OnButtonForfeitTalentGetClick()
    {
        WindowManager.Instance.PopDialog();
    }

    public void OnButtonReRollGetClick()
    {
        DataContainer<PlayerData> playerDataContainer = DataCenter.Instance.GetData<PlayerData>("JALVEDOR.SharedData.PlayerData");
        // This only compares the local gem count with the cost; no gems are subtracted here.
        if (playerDataContainer.Data.Gems < HERO_REROLL_COST)
        {
            PromptPopup.OpenYouNeedMoreGemsWindow();
        }
        else
        {
            NotificationCenter.Instance.Notify<int, int>("JALVEDOR.NC.Manager.HeroManager.HERO_REQUEST_REROLL_TALENT", HeroIndexID, 0);
            playUIFX();
        }
    }

    /// <summary>
    /// Without this removal the notification center would keep calling RerollHandler on a destroyed
    /// section.
    /// </summary>
    private void OnDestroy()
    {
        NotificationCenter.Instance.RemoveListener<int, int, int>("JALVEDOR.NC.Manager.HeroManager.HERO_RESONSE_REROLL_TALENT", this.RerollHandler);
    }
}
}
