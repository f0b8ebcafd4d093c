using System;
using UnityEngine;

namespace JALVEDOR.ZenriTia.Battle
{
    /// <summary>
    /// Input events of the battle field
    /// </summary>
    public interface IBattleInput
    {
        /// <summary>
        /// Event when the ground is pressed or released
        /// </summary>
        event Action<bool, Vector3> OnGroundPressed;

        /// <summary>
        /// Event when the ground is dragged
        /// </summary>
        event Action<Vector3> OnGroundDragged;

        /// <summary>
        /// The current acceleration
        /// </summary>
        Vector3 Acceleration
        {
            // This reads the device's accelerometer, which can be used to tilt or shake the
            // battlefield.
            get;
        }

        /// <summary>
        /// Suspends or resumes the deployment of attackers
        /// </summary>
        /// <param name="pSuspend">True to suspend</param>
        void SuspendAttackDeployment(bool pSuspend);
    }
}
