using System;
using UnityEngine;

/// <summary>
/// Precomputes an arc from start to end and gives the position at any elapsed time.
/// </summary>
public struct BallisticsEvaluator
{
    /// <summary>
    /// Returned speed when no arc exists at the given angle; meant to exceed any speed actually
    /// needed.
    /// </summary>
    const float LARGE_VALUE = 50;
    Vector3 start;
    Vector3 end;
    float initialSpeed;
    float initialSpeedXZ;
    float initialSpeedY;
    float initialAngle;
    float gravity;

    /// <param name="pStart">start position </param>
    /// <param name="pEnd">target position</param>
    /// <param name="pSpeed"> launch speed</param>
    /// <param name="pGravity">gravity</param>
    /// <param name="indirect">use the "-" root of the launch angle solution</param>
    public void InitializeFixedSpeed(Vector3 pStart, Vector3 pEnd, float pSpeed, float pGravity, bool indirect = true)
    {
        // Gravity is stored as a magnitude; Evaluate applies it downward.
        this.gravity = Mathf.Abs(pGravity);
        this.start = pStart;
        this.end = pEnd;
        this.initialSpeed = pSpeed;

        Vector3 vecDistance = pEnd - pStart;
        float moveY = vecDistance.y;
        vecDistance.y = 0;
        float moveXZ = vecDistance.magnitude;

        // The solver receives pGravity as passed, not its absolute value.
        initialAngle = CalculateRequiredLaunchIncline(pSpeed, pGravity, moveXZ, -moveY, indirect);
        // Splits launch speed into horizontal and vertical parts; at 45 degrees and speed 10 each
        // is about 7.07.
        initialSpeedXZ = Mathf.Cos(Mathf.Deg2Rad * initialAngle) * initialSpeed;
        initialSpeedY = Mathf.Sin(Mathf.Deg2Rad *  initialAngle) * initialSpeed;
    }


    public void InitializeFixedAngle(Vector3 pStart, Vector3 pEnd, 
        float pAngle, float pGravity)
    {
        this.gravity = Mathf.Abs(pGravity);
        this.start = pStart;
        this.end = pEnd;


        Vector3 vecDistance = pEnd - pStart;
        float moveY = vecDistance.y;
        vecDistance.y = 0;
        float moveXZ = vecDistance.magnitude;

        // Speed is solved for the given angle; an unreachable target yields LARGE_VALUE.
        initialSpeed = CalculateRequiredLaunchSpeed(pAngle, pGravity, moveXZ, moveY);
        initialAngle = pAngle;

        initialSpeedXZ = Mathf.Cos(Mathf.Deg2Rad * initialAngle) * initialSpeed;
        initialSpeedY = Mathf.Sin(Mathf.Deg2Rad * initialAngle) * initialSpeed;
    }




    public Vector3 Evaluate(float elapsedTimeSinceLaunch)
    {
        // y = y0 + vy*t - g*t^2/2; with vy 5, g 10 and t 0.5 the height gain is 2.5 - 1.25 = 1.25.
        float y = start.y + initialSpeedY * elapsedTimeSinceLaunch + 0.5f * -Mathf.Abs(gravity) * elapsedTimeSinceLaunch * elapsedTimeSinceLaunch;
        float xz = initialSpeedXZ * elapsedTimeSinceLaunch;

        Vector3 horizDirection = end - start;
        horizDirection.y = 0;
        // If start and end share the same x and z, this direction is zero and the projectile moves
        // only vertically.
        horizDirection.Normalize();

        horizDirection *= xz;

        horizDirection.y = y;

        Vector3 pCurrentPos = start;
        // Start height is zeroed because the computed y already includes start.y.
        pCurrentPos.y = 0;
        return pCurrentPos + horizDirection;
    }








    #region Static helpers
    /// <summary>
    /// Solves for velocity: 
    /// Given a gravity, a launch angle, an X (horizontal) displacement, and a Y (vertical) displacement, solve for the velocity required.
    /// </summary>
    /// <param name="pIncline">angle from horizon</param>
    /// <param name="pGravity">gravity acceleration</param>
    /// <param name="pMoveXZ">horizontal displacement</param>
    /// <param name="pMoveY">vertical displacement</param>
    /// <returns>launch velocity</returns>
    public static float CalculateRequiredLaunchSpeed(float pIncline, float pGravity, float pMoveXZ, float pMoveY)
    {
        float gravity = -Mathf.Abs(pGravity);
        float incline = pIncline * Mathf.Deg2Rad;
        float cosIncline = Mathf.Cos(incline);
        float cosIncline2 = Mathf.Pow(cosIncline, 2);

        float tanIncline = Mathf.Tan(incline);
        float horizComponent = tanIncline * pMoveXZ;
        float verticalComponent = pMoveY - horizComponent;
        // Stays negative only when the straight line at this incline passes above the target.
        float unsquaredDenominator = cosIncline2 * (2f) * verticalComponent;

        // Zero or positive here means the arc cannot reach the target; this also avoids dividing
        // by zero.
        if (unsquaredDenominator > -0.0001)
        {
            //no solution at this incline, give a speed well above any we would need.
            return LARGE_VALUE;
        }
        // v^2 = -g x^2 / (2 cos^2θ (y - x tanθ)); with g negative and the denominator negative,
        // the quotient is positive.
        float unsquaredQuotient = gravity * (pMoveXZ * pMoveXZ) / unsquaredDenominator;

        return Mathf.Sqrt(Mathf.Abs(unsquaredQuotient));
    }

    /// <summary>
    /// <para>Given a speed, gravity, a straight horizontal distance, and a vertical distance, solve for the required trajectory angle.</para>
    /// Motion trajectory formula for projectiles follows the formula
    ///                         g x^2
    ///  y = x tanθ - -------------------
    ///                   2 v^2 cos^2θ
    /// 
    /// Solving for θ given v, y, x and g gives:
    /// 
    ///            v^2 ± (v^4 - g(gx^2 + 2yv^2))^.5
    ///  θ = atan ----------------------------------
    ///                          gx
    /// 
    /// where pIndirect selects the "-" root, otherwise the "+" root is used.
    /// </summary>
    /// <param name="pSpeed">launch speed</param>
    /// <param name="pGravity">gravity acceleration</param>
    /// <param name="pMoveXZ">horizontal displacement</param>
    /// <param name="pMoveY">vertical displacement</param>
    /// <param name="pIndirect">use the "-" root</param>
    /// <returns>Angle in degrees</returns>
    public static float CalculateRequiredLaunchIncline(float pSpeed, float pGravity, float pMoveXZ, float pMoveY, bool pIndirect = true)
    {
        // The vertical displacement is negated, so callers pass origin height minus target height.
        float moveY = -pMoveY;
        float gravity = pGravity;

        //v^4 - g(gx^2 + 2yv^2)
        float unsquaredDiscriminant = Mathf.Pow(pSpeed, 4) - gravity * (gravity * pMoveXZ * pMoveXZ + 2 * moveY * pSpeed * pSpeed);

        // A negative discriminant means the target is out of reach at this speed.
        if (unsquaredDiscriminant < 0)
        {
            //if discriminant is negative, the target is out of reach at this speed,
            //so give 45 degrees, the angle of maximum range.
            return 45f;
        }

        float discriminant = Mathf.Sqrt(unsquaredDiscriminant);




        if (pIndirect)
        {
            discriminant = -discriminant;
        }

        // 57.29578 converts radians to degrees; Atan2 also handles gravity * pMoveXZ being zero.
        return 57.29578f * Mathf.Atan2((pSpeed * pSpeed + discriminant) , gravity * pMoveXZ);
    }
    #endregion
}
