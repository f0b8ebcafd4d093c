/*
 * Holds a shared range predicate and its parameters; IsInRange compares an entity's squared
 * distance from a reference point against a squared limit.
 */
namespace JALVEDOR.ZenriTia.Battle
{
    using JALVEDOR.ZenriTia.Buildings;
    using JALVEDOR.ZenriTia.Data;
    using System;

    public static class TargetingFilters
    {
        public static Func<IAttackableEntity, RangeCheckInfo, bool> IsInRange = (entity, parameters) =>
        {
            return (entity.CurrentPosition - parameters.ReferencePoint).MagnitudeSquared <= parameters.MaxDistance;
        };

        public struct RangeCheckInfo
        {
            public Point2D ReferencePoint;
            /// <summary>
            /// Holds the squared limit passed to the constructor, since IsInRange compares it
            /// against MagnitudeSquared.
            /// </summary>
            public float MaxDistance;

            public RangeCheckInfo(Point2D pReferencePoint, float pMaxDistanceSquared)
            {
                ReferencePoint = pReferencePoint;
                MaxDistance = pMaxDistanceSquared;
            }
        }
    }
}
