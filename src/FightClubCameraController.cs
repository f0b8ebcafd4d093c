// class FightClubCameraController
using JALVEDOR.GameContext;
using JALVEDOR.ZenriTia.Battle;
using JALVEDOR.ZenriTia.Data;

/// <summary>
/// Moves the camera directly by the current movement input, then stops input on any axis that
/// MovementLimitCheck reports as having reached its limit.
/// </summary>
public class FightClubCameraController : WorldCameraController
{
	public FightClubCameraController()
    {

    }

    /// <summary>
    /// Updates the camera move.
    /// </summary>
    protected override void UpdateCameraMove()
    {
        float fX = movementInputX;
        float fZ = movementInputY;
        UnityEngine.Vector3 fNewPos = new UnityEngine.Vector3(fX, 0, fZ);
        // The inputs are added unscaled as a world-space offset, with input X on the X axis and
        // input Y on the Z axis.
        TransformMovement.position += fNewPos;
        bool fHasReachedHorizontalLimits;
        bool fHasReachedVerticalLimits;
        MovementLimitCheck(out fHasReachedHorizontalLimits, out fHasReachedVerticalLimits);

        // Zeroing an axis's input keeps it from moving further on later updates, though this
        // method does not itself pull the position back.
        if (fHasReachedHorizontalLimits)
        {
            movementInputX = 0;
        }
        if (fHasReachedVerticalLimits)
        {
            movementInputY = 0;
        }
    }
}
