using UnityEngine;
using JALVEDOR.ZenriTia.Battle;

/// <summary>
/// Utility script can attached to any controllable joint that needs to be 
/// aimed along the vertical rotation axis.
/// Note - This script can only be used by attaching to a child object of the mesh so that the mesh animations do not interfere with the turret rotation.
/// For example - This cannot be attached to the actual origin of the character mesh. Instead any one of the child nodes may be used as the turrets.
/// </summary>
[DisallowMultipleComponent]
public abstract class TurretVerticalJointRotator : TurretJointRotator
{
}
