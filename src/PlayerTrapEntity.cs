/// <summary>
/// Tracks whether a player's trap is ready or triggered and keeps its animations in step with that
/// state. The constructor derives the state from the arming status and registers the trap with
/// TrapsManager, and SetSceneObject then applies the state to the model. OnTriggered and
/// OnConfirmedReload switch states through TransitionToTrapState, which plays the matching
/// animation and then records the new state.
/// </summary>
public class PlayerTrapEntity : JALVEDOR.ZenriTia.Buildings.PlayerBuildingEntity {
    protected JALVEDOR.ZenriTia.SharedData.TrapState CurrentTrapState;
    private JALVEDOR.ZenriTia.Buildings.TrapAnimationPlayer animationPlayer;

    public PlayerTrapEntity(int pIndexId, JALVEDOR.ZenriTia.Buildings.BuildingManager pBuildingMan, JALVEDOR.ZenriTia.Data.BaseBuildingData pEntityData, int pLevel, int pRemainingUpgradeTime, Point2D pTopLeftCoord, UnityEngine.GameObject pInstantiatedObject, int pArmingStatus) : base(pIndexId, pBuildingMan, pEntityData, pLevel, pRemainingUpgradeTime, pTopLeftCoord, pInstantiatedObject) {
        // An arming status of 0 means the trap starts triggered; any other value means ready.
        CurrentTrapState = (pArmingStatus == 0) ? JALVEDOR.ZenriTia.SharedData.TrapState.Triggered : JALVEDOR.ZenriTia.SharedData.TrapState.Ready;

        TrapsManager.Instance.OnPlayerTrapBuildingCreated(pIndexId, this, CurrentTrapState);
    }

    public override void SetSceneObject(UnityEngine.GameObject pSceneObject) {
        base.SetSceneObject(pSceneObject);

        OnEnteredTrapState(CurrentTrapState);

        // The scene object must carry a TrapAnimationPlayer, because the result is used here and
        // in every transition without a null check.
        animationPlayer = pSceneObject.GetComponent<JALVEDOR.ZenriTia.Buildings.TrapAnimationPlayer>();
        animationPlayer.LoadAnimationAsync(IndexId);

        // A trap that starts triggered shows its used pose at once instead of waiting for a
        // transition.
        if(CurrentTrapState == JALVEDOR.ZenriTia.SharedData.TrapState.Triggered) {
            animationPlayer.PlayUsedTrapAnimationState();
        }
    }

    /// <summary>
    /// SetSceneObject must run first, since this needs the animation player and the scene object's
    /// components.
    /// </summary>
    public void OnConfirmedReload() {
        animationPlayer.PlayReloadAnimation();
        TransitionToTrapState(CurrentTrapState, JALVEDOR.ZenriTia.SharedData.TrapState.Ready);
    }

    public void OnTriggered() {
        TransitionToTrapState(CurrentTrapState, JALVEDOR.ZenriTia.SharedData.TrapState.Triggered);
    }

    private void OnEnteredTrapState(JALVEDOR.ZenriTia.SharedData.TrapState pState) {
        CurrentTrapState = pState;

        // Random idle animations are switched off while triggered and back on when ready; any
        // other state leaves the controller as it is.
        if(pState == JALVEDOR.ZenriTia.SharedData.TrapState.Triggered) {
            JALVEDOR.ZenriTia.Buildings.BuildingRandomAnimationController randomAnimController = SceneObject.GetComponent<JALVEDOR.ZenriTia.Buildings.BuildingRandomAnimationController>();
            if(randomAnimController != null) {
                randomAnimController.enabled = false;
            }
        } else if(pState == JALVEDOR.ZenriTia.SharedData.TrapState.Ready) {
            JALVEDOR.ZenriTia.Buildings.BuildingRandomAnimationController randomAnimController = SceneObject.GetComponent<JALVEDOR.ZenriTia.Buildings.BuildingRandomAnimationController>();
            if(randomAnimController != null) {
                randomAnimController.enabled = true;
            }
        }
    }

    private void TransitionToTrapState(JALVEDOR.ZenriTia.SharedData.TrapState pOldState, JALVEDOR.ZenriTia.SharedData.TrapState pNewState) {
        if(pNewState == JALVEDOR.ZenriTia.SharedData.TrapState.Ready) {
            this.animationPlayer.PlayReloadAnimation();
            // Queued after the reload so the trap goes back to its default animation once
            // reloading ends.
            this.animationPlayer.QueueAnimation(animationPlayer.GetDefaultAnimation());
        } else if(pNewState == JALVEDOR.ZenriTia.SharedData.TrapState.Triggered) {
            this.animationPlayer.PlayUsedTrapAnimationState();
        }

        OnEnteredTrapState(pNewState);
    }
}
