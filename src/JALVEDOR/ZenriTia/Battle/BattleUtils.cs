
namespace JALVEDOR.ZenriTia.Battle
{
    /// <summary>
    /// Static container for commonly-used functions while inside the battle scene
    /// </summary>
    public static class BattleUtils
    {
        /// <summary>
        /// Determines what is the minimum flying unit range that acts as if it can attack any ground unit
        /// </summary>
        public const int MIN_RANGE_FOR_REACH_ANY_TARGET = 4;

        /// <summary>
        /// MP a unit gains per attack it makes, passed to GetMpGain as the base value before
        /// multipliers.
        /// </summary>
        public const int BASE_MP_GAIN_FOR_ATTACKING = 15;

        /// <summary>
        /// MP a unit gains each time it is hit, passed to GetMpGain as the base value before
        /// multipliers.
        /// </summary>
        public const int BASE_MP_GAIN_FOR_BEING_ATTACKED = 15;

        #region Helper Structs
        /// <summary>
        /// Generic comparer for comparing two entities to each other based on distance from an origin point
        /// </summary>
        /// <typeparam name="T">A type that implements <see cref="IAttackableEntity"/></typeparam>
        public class SortUnitsByDistance<T> : System.Collections.Generic.Comparer<T> where T: IAttackableEntity
        {
            public Point2D origin;

            public SortUnitsByDistance()
            {
                // This constructor intentionally does nothing
            }

            public SortUnitsByDistance(Point2D pOrigin)
            {
                origin = pOrigin;
            }

            public override int Compare(T pA, T pB)
            {
                // Squared distances keep the comparison in integers and avoid a square root; the
                // ordering is the same as for true distances.
                int a = (pA.CurrentPosition - origin).MagnitudeSquared;
                int b = (pB.CurrentPosition - origin).MagnitudeSquared;
                return a.CompareTo(b);
            }
        }

        /// <summary>
        /// Contains two important parameters used to find the distance between
        /// a unit and a certain point. Saves us from having to create new comparers
        /// or have functions with more than six parameters.
        /// </summary>
        public struct UnitPointDistanceParams
        {
            /// <summary>
            /// Represents a point we wish to compare or evaluate
            /// </summary>
            public Point2D Point;

            /// <summary>
            /// In in-engine grid units
            /// </summary>
            public float GridDistance;

            public UnitPointDistanceParams(Point2D pPoint, float pGridDistance)
            {
                Point = pPoint;
                GridDistance = pGridDistance;
            }
        } 
        #endregion


        /// <summary>
        /// Assigning null restores the default clock, so Time is never null after the static
        /// constructor has run.
        /// </summary>
        public static ITime Time
        {   
            get { return battleTime; }
            set
            {
                if (value == null)
                {
                    battleTime = JALVEDOR.Time.Default;
                }
                else
                {
                    battleTime = value;
                }
            }
        }
        private static ITime battleTime;

        public static IBattleInput Input { get; set; }
        public static IBattleWorldCamera WorldCamera { get; set; }
        public static CoroutineProcessor CoroutineProcessor { get; private set; }
        /// <summary>
        /// Shared scratch array reused by GetRandomTargetOnClosestSide so no array is allocated per
        /// call; this makes that method unsafe to call from more than one thread at once.
        /// </summary>
        static Point2D[] arrayOfCorners = new Point2D[4];

        /// <summary>
        /// Maps the damage multiplier based on what kind of attack type, and what kind of unit defense type
        /// A attack type coefficient of 1.25 means the damage bonus is +25%, while 0.5 means the damage is at -50%, etc.
        /// </summary>
        static private System.Collections.Generic.Dictionary<Data.AttackType, System.Collections.Generic.Dictionary<Data.DefenseType, float>> damageCoefficient;

        /// <summary>
        /// Performs one-time initialization of the static values contained in this class
        /// </summary>
        static BattleUtils()
        {
            // Set before any caller can read Time, since the Time getter returns battleTime
            // without a null check.
            battleTime = JALVEDOR.Time.Default;
            CoroutineProcessor = new CoroutineProcessor();

            damageCoefficient = new System.Collections.Generic.Dictionary<Data.AttackType, System.Collections.Generic.Dictionary<Data.DefenseType, float>>();

            // Each inner table must exist before its entries are set below, otherwise the indexer
            // assignment throws on a missing key.
            damageCoefficient[Data.AttackType.Melee] = new System.Collections.Generic.Dictionary<Data.DefenseType, float>();
            damageCoefficient[Data.AttackType.Ranged] = new System.Collections.Generic.Dictionary<Data.DefenseType, float>();
            damageCoefficient[Data.AttackType.Magic] = new System.Collections.Generic.Dictionary<Data.DefenseType, float>();
            damageCoefficient[Data.AttackType.Destructive] = new System.Collections.Generic.Dictionary<Data.DefenseType, float>();
            damageCoefficient[Data.AttackType.Hero] = new System.Collections.Generic.Dictionary<Data.DefenseType, float>();

            // setup melee damage table
            damageCoefficient[Data.AttackType.Melee][Data.DefenseType.Thin]  = 1f;
            damageCoefficient[Data.AttackType.Melee][Data.DefenseType.Medium]  = 1.5f;
            damageCoefficient[Data.AttackType.Melee][Data.DefenseType.Heavy]  = .75f;
            damageCoefficient[Data.AttackType.Melee][Data.DefenseType.BuildingArmor]  = 0.7f;
            damageCoefficient[Data.AttackType.Melee][Data.DefenseType.Hero] = 0.65f;

            // setup ranged damage table
            damageCoefficient[Data.AttackType.Ranged][Data.DefenseType.Thin] = 1.5f;
            damageCoefficient[Data.AttackType.Ranged][Data.DefenseType.Medium] = .75f;
            damageCoefficient[Data.AttackType.Ranged][Data.DefenseType.Heavy] = 1f;
            damageCoefficient[Data.AttackType.Ranged][Data.DefenseType.BuildingArmor] = 0.7f;
            damageCoefficient[Data.AttackType.Ranged][Data.DefenseType.Hero] = 0.65f;

            // setup magic damage table
            damageCoefficient[Data.AttackType.Magic][Data.DefenseType.Thin] = .75f;
            damageCoefficient[Data.AttackType.Magic][Data.DefenseType.Medium] = 1f;
            damageCoefficient[Data.AttackType.Magic][Data.DefenseType.Heavy] = 1.5f;
            damageCoefficient[Data.AttackType.Magic][Data.DefenseType.BuildingArmor] = 0.7f;
            damageCoefficient[Data.AttackType.Magic][Data.DefenseType.Hero] = 0.65f;

            // setup destructive damage table
            damageCoefficient[Data.AttackType.Destructive][Data.DefenseType.Thin] = .5f;
            damageCoefficient[Data.AttackType.Destructive][Data.DefenseType.Medium] = .5f;
            damageCoefficient[Data.AttackType.Destructive][Data.DefenseType.Heavy] = .5f;
            damageCoefficient[Data.AttackType.Destructive][Data.DefenseType.BuildingArmor] = 2.5f;
            damageCoefficient[Data.AttackType.Destructive][Data.DefenseType.Hero] = 0.65f;

            damageCoefficient[Data.AttackType.Hero][Data.DefenseType.Thin] = 1.25f;
            damageCoefficient[Data.AttackType.Hero][Data.DefenseType.Medium] = 1.25f;
            damageCoefficient[Data.AttackType.Hero][Data.DefenseType.Heavy] = 1.25f;
            damageCoefficient[Data.AttackType.Hero][Data.DefenseType.BuildingArmor] = 1f;
            damageCoefficient[Data.AttackType.Hero][Data.DefenseType.Hero] = 1f;
         }

        /// <summary>
        /// Clears per-battle state; Time = null goes through the setter and falls back to the
        /// default clock.
        /// </summary>
        public static void Reset()
        {
            WorldCamera = null;
            Input = null;
            Time = null;

            CoroutineProcessor.Clear();
        }

        /// <summary>
        /// Gets the combat coefficient given a source attack type and target defense type
        /// </summary>
        /// <returns>The damage coefficient</returns>
        /// <param name="attackType">The source attack type</param>
        /// <param name="defType">The target defense type</param>
        public static float GetDamageCoefficient(Data.AttackType attackType, Data.DefenseType defType)
        {
            // Throws KeyNotFoundException for any attack or defence type not filled in by the
            // static constructor. Example: Destructive against BuildingArmor gives 2.5, so 100
            // base damage becomes 250.
            return damageCoefficient[attackType][defType];
        }

        /// <summary>
        /// Gets the closest corner position relative to the given point
        /// </summary>
        /// <returns>The point of the closest corner</returns>
        /// <param name="pPoint">What point to measure distance from</param>
        /// <param name="pArea">The area containing the corners</param>
        /// <param name="pSquaredDistanceResult">The squared distance</param>
        public static Point2D GetClosestCorner(Point2D pPoint, Rectangle pArea, out int pSquaredDistanceResult)
        {
            Point2D result = new Point2D();
            // Starting at int.MaxValue makes the first corner always win, so result is always one
            // of the four corners.
            pSquaredDistanceResult = int.MaxValue;

            Point2D delta = pArea.TopLeft - pPoint;
            int distance = delta.MagnitudeSquared;
            if (distance < pSquaredDistanceResult)
            {
                pSquaredDistanceResult = distance;
                result = pArea.TopLeft;
            }

            delta = pArea.TopRight - pPoint;
            distance = delta.MagnitudeSquared;
            if (distance < pSquaredDistanceResult)
            {
                pSquaredDistanceResult = distance;
                result = pArea.TopRight;
            }

            delta = pArea.BottomLeft - pPoint;
            distance = delta.MagnitudeSquared;
            if (distance < pSquaredDistanceResult)
            {
                pSquaredDistanceResult = distance;
                result = pArea.BottomLeft;
            }

            delta = pArea.BottomRight - pPoint;
            distance = delta.MagnitudeSquared;
            if (distance < pSquaredDistanceResult)
            {
                pSquaredDistanceResult = distance;
                result = pArea.BottomRight;
            }

            return result;
        }

        /// <summary>
        /// Gets a random target on the two closest sides relative to a provided point.
        /// The random index can also return the two corners as well.
        /// </summary>
        /// <returns>The random target on closest side.</returns>
        /// <param name="pPoint">What point to measure distance from.</param>
        /// <param name="pArea">The area containing the corners.</param>
        /// <param name="pRandomizer">An initialized Randomizer object.</param>
        public static Point2D GetRandomTargetOnClosestSide(Point2D pPoint, Rectangle pArea, JalvedorRandom pRandomizer)
        {
            Point2D top = new Point2D();
            Point2D bottom = new Point2D();
            int topDistance = int.MaxValue;
            int bottomDistance = int.MaxValue;

            arrayOfCorners[0] = pArea.TopLeft;
            arrayOfCorners[1] = pArea.TopRight;
            arrayOfCorners[2] = pArea.BottomLeft;
            arrayOfCorners[3] = pArea.BottomRight;

            Point2D delta = new Point2D();
            foreach (var corner in arrayOfCorners)
            {
                delta = corner - pPoint;
                int distance = delta.MagnitudeSquared;
                // Keeps the two nearest corners: a new nearest pushes the previous nearest down to
                // second place. On ties the earlier corner in TopLeft, TopRight, BottomLeft,
                // BottomRight order is kept.
                if (distance < topDistance)
                {
                    bottom = top;
                    bottomDistance = topDistance;

                    topDistance = distance;
                    top = corner;
                }
                else if (distance < bottomDistance)
                {
                    bottomDistance = distance;
                    bottom = corner;
                }
            }

            Point2D result = new Point2D();
            // The two nearest corners share either a row or a column, so only one of x or y
            // differs and the random offset is taken along that side.
            Point2D deltaExtremes = bottom - top;
            if (deltaExtremes.x != 0)
            {
                int sign = deltaExtremes.x < 0 ? -1 : 1;
                // Example: top at (2,5), bottom at (8,5) gives deltaExtremes.x = 6, so the result
                // is (2 + Range(0,6), 5), a point on the edge between them. Whether the upper
                // bound 6 can be returned depends on Range.
                result.x = sign * pRandomizer.Range(0, UnityEngine.Mathf.Abs(deltaExtremes.x));
            }
            else
            {
                int sign = deltaExtremes.y < 0 ? -1 : 1;
                // Reached also when both corners coincide; deltaExtremes.y is then 0 and the
                // result is the nearest corner itself.
                result.y = sign * pRandomizer.Range(0, UnityEngine.Mathf.Abs(deltaExtremes.y));
            }

            result += top;
            return result;
        }

        /// <summary>
        /// Returns the point closest to the origin out of eight surrounding points around the target point.
        /// </summary>
        /// <returns>
        /// The appropriate closest surrounding point.
        /// </returns>
        /// <param name="pPoint">
        /// The target point of interest.
        /// </param>
        /// <param name="pOrigin">
        /// The origin point.
        /// </param>
        /// <param name="pDistance">A way to get the surrounding point's world distance value</param>
        public static Point2D GetClosestSurroundingPoint(Point2D pPoint, Point2D pOrigin, out float pDistance)
        {
            Point2D result = pPoint;
            // If no neighbour is tested, pPoint is returned with pDistance left at float.MaxValue.
            // The value is a squared distance, not a world distance.
            pDistance = float.MaxValue;

            // The eight neighbours are tried in a fixed order; on equal distance the first one
            // tested is kept, because TestPoint needs a strictly smaller distance to replace it.
            Point2D test = new Point2D(pPoint.x + 1, pPoint.y);
            TestPoint(test, pOrigin, ref pDistance, ref result);

            test = new Point2D(pPoint.x, pPoint.y + 1);
            TestPoint(test, pOrigin, ref pDistance, ref result);

            test = new Point2D(pPoint.x + 1, pPoint.y + 1);
            TestPoint(test, pOrigin, ref pDistance, ref result);

            test = new Point2D(pPoint.x - 1, pPoint.y);
            TestPoint(test, pOrigin, ref pDistance, ref result);

            test = new Point2D(pPoint.x, pPoint.y - 1);
            TestPoint(test, pOrigin, ref pDistance, ref result);

            test = new Point2D(pPoint.x - 1, pPoint.y - 1);
            TestPoint(test, pOrigin, ref pDistance, ref result);

            test = new Point2D(pPoint.x + 1, pPoint.y - 1);
            TestPoint(test, pOrigin, ref pDistance, ref result);

            test = new Point2D(pPoint.x - 1, pPoint.y + 1);
            TestPoint(test, pOrigin, ref pDistance, ref result);

            return result;
        }

        /// <summary>
        /// Replaces the best candidate only on a strictly smaller squared distance, so earlier
        /// candidates win ties.
        /// </summary>
        private static void TestPoint(Point2D pTestPoint, Point2D pOrigin, ref float pDistance, ref Point2D pResult)
        {
            float distance = (pTestPoint - pOrigin).MagnitudeSquared;
            if (distance < pDistance)
            {
                pResult = pTestPoint;
                pDistance = distance;
            }
        }

        /// <summary>
        /// Returns the point closest to the origin out of eight surrounding points around the target point.
        /// </summary>
        /// <returns>
        /// The appropriate closest surrounding point.
        /// </returns>
        /// <param name="pPoint">
        /// The target point of interest.
        /// </param>
        /// <param name="pOrigin">
        /// The origin point.
        /// </param>
        /// <param name="pGrid">
        /// The app domain for these points.
        /// </param>
        /// <param name="pDistance">
        /// Gets the world distance value of this surrounding point.
        /// </param>
        public static Point2D GetClosestWalkableSurroundingPoint(Point2D pPoint, Point2D pOrigin, Grid pGrid, out float pDistance)
        {
            Point2D result = pPoint;
            pDistance = float.MaxValue;

            Point2D test = new Point2D(pPoint.x + 1, pPoint.y);
			// Only walkable tiles count; if none of the eight is walkable, pPoint itself comes
			// back with pDistance at float.MaxValue, which callers can check for.
			if (pGrid.IsTileWalkable(test))
			{
            	TestPoint(test, pOrigin, ref pDistance, ref result);
			}

            test = new Point2D(pPoint.x, pPoint.y + 1);
			if (pGrid.IsTileWalkable(test))
			{
            	TestPoint(test, pOrigin, ref pDistance, ref result);
			}

            test = new Point2D(pPoint.x + 1, pPoint.y + 1);
			if (pGrid.IsTileWalkable(test))
			{
            	TestPoint(test, pOrigin, ref pDistance, ref result);
			}

            test = new Point2D(pPoint.x - 1, pPoint.y);
			if (pGrid.IsTileWalkable(test))
			{
            	TestPoint(test, pOrigin, ref pDistance, ref result);
			}

            test = new Point2D(pPoint.x, pPoint.y - 1);
			if (pGrid.IsTileWalkable(test))
			{
            	TestPoint(test, pOrigin, ref pDistance, ref result);
			}

            test = new Point2D(pPoint.x - 1, pPoint.y - 1);
			if (pGrid.IsTileWalkable(test))
			{
            	TestPoint(test, pOrigin, ref pDistance, ref result);
			}

            test = new Point2D(pPoint.x + 1, pPoint.y - 1);
			if (pGrid.IsTileWalkable(test))
			{
            	TestPoint(test, pOrigin, ref pDistance, ref result);
			}

            test = new Point2D(pPoint.x - 1, pPoint.y + 1);
			if (pGrid.IsTileWalkable(test))
			{
            	TestPoint(test, pOrigin, ref pDistance, ref result);
			}
            return result;
        }

        /// <summary>
        /// Checks if the provided two provided unit types overlap in a bitwise manner.
        /// </summary>
        /// <returns>if set to <c>true</c>, the first unit type bit mask will overlap the second.</returns>
        /// <param name="pMoveType1">First bit mask.</param>
        /// <param name="pMoveType2">Second bit mask.</param>
        public static bool IsMatchingMoveType(Data.UnitType pMoveType1, Data.UnitType pMoveType2)
        {
            // True if the masks share any bit. Example: Air against a mask holding Air and Ground
            // gives true.
            return (pMoveType1 & pMoveType2) != 0;
        }


        /// <summary>
        /// Gets the closest unit relative to a provided point in the world.
        /// This can also consider a set of overlap move types to filter this search.
        /// </summary>
        /// <returns>The closest unit to the provided point.</returns>
        /// <param name="pUnits">The unit pool.</param>
        /// <param name="pPosition">What point to measure distance from.</param>
        /// <param name="pMoveType">Move type overlap, this can be used to specify if you wish to search for flying if not all units.</param>
        /// <param name="pMinDistance">Minimum distance. What is the avoid radius before finding the closest unit (this is in meters).</param>
        public static AbstractBattleMobileUnit GetClosestUnit(System.Collections.Generic.ICollection<AbstractBattleMobileUnit> pUnits, Point2D pPosition, Data.UnitType pMoveType = Data.UnitType.Any, float pMinDistance = -1)
        {
            // A negative pMinDistance turns into -1 so that a unit at distance 0 still passes the
            // strict "distance > minDistanceSquared" test.
            float minDistanceSquared = pMinDistance < 0 ? -1 : pMinDistance * pMinDistance;

            float closestDistance = float.MaxValue;
            AbstractBattleMobileUnit closestUnit = null;
            foreach (var unit in pUnits)
            {
                // Requires an exact MoveType match unless Any is passed; unlike
                // IsMatchingMoveType, a combined mask does not match its parts.
                if (pMoveType == unit.MoveType || pMoveType == Data.UnitType.Any) // Allow Any
                {
                    float distance = (unit.CurrentPosition - pPosition).MagnitudeSquared;
                    // The minimum is exclusive, so units exactly at pMinDistance are skipped.
                    // GetClosestUnits depends on this to step past the last unit found.
                    if (distance < closestDistance && distance > minDistanceSquared)
                    {
                        closestDistance = distance;
                        closestUnit = unit;
                    }
                }
            }
            return closestUnit;
        }

        /// <summary>
        /// Gets the closest units relative to a provided point in the world.
        /// This can also consider a set of overlap move types to filter this search.
        /// </summary>
        /// <returns>The number of units found.</returns>
        /// <param name="pUnits">The unit pool.</param>
        /// <param name="pOutputResults">The list of closest unit results, sorted from closest to furthest.</param>
        /// <param name="pNumberOfUnits">The number of closest units to return.</param>
        /// <param name="pPosition">What point to measure distance from.</param>
        /// <param name="pMoveType">Move type overlap, this can be used to specify if you wish to search for flying if not all units.</param>
        /// <param name="pMaxRange">Maximum distance. How far is the anchor point from this radius.</param>
        /// <param name="pMinRange">Minimum distance. What is the avoid radius before finding the closest unit (this is in meters).</param>
        public static int GetClosestUnits(System.Collections.Generic.ICollection<AbstractBattleMobileUnit> pUnits, System.Collections.Generic.IList<AbstractBattleMobileUnit> pOutputResults, int pNumberOfUnits, Point2D pPosition, Data.UnitType pMoveType = Data.UnitType.Any, float pMaxRange = float.PositiveInfinity, float pMinRange = -1)
        {
            int index = 0;
            float minimumDistance = pMinRange;
            // Each pass asks for the closest unit beyond the previous one's distance, giving
            // results sorted near to far at O(n·k) cost. Units at the same distance as one already
            // found are skipped, so ties can drop units.
            for (index = 0; index < pNumberOfUnits; index++)
            {
                AbstractBattleMobileUnit target = GetClosestUnit(pUnits, pPosition, pMoveType, minimumDistance);

                if (target == null)
                {
                    // We've ran out of units to consider.
                    break;
                }

                // Uses the true magnitude because GetClosestUnit squares its minimum.
                minimumDistance = (target.CurrentPosition - pPosition).Magnitude;
                if (minimumDistance > pMaxRange)
                {
                    // Units come near to far, so all remaining ones are out of range too.
                    break;
                }
                pOutputResults.Add(target);
            }
            // index equals the number of units appended; pOutputResults is appended to, not
            // cleared.
            return index;
        }

        /// <summary>
        /// Given a list of potential targets, applies an action to the closest targets until there is no more action or the target type is not a valid one.
        /// </summary>
        /// <param name="pPotentialTargets">
        /// The pool of potential targets, which are to be sorted from close to far.
        /// </param>
        /// <param name="maxTargetCount">
        /// The max amount of targets to affect by the action.
        /// </param>
        /// <param name="pValidTargetTypes">
        /// The list of valid targets. The action will stop affecting targets as soon as it encounters a target whose move type does not belong to the set of valid types.
        /// </param>
        /// <param name="pAction">
        /// The action to apply to the valid targets.
        /// </param>
        public static void AffectFirstMatchingTargets(System.Collections.Generic.List<AbstractBattleMobileUnit> pPotentialTargets, int maxTargetCount, Data.UnitType pValidTargetTypes, System.Action<AbstractBattleMobileUnit> pAction)
        {
            int unitIndex;
            int skippedTargets;
            // The upper bound grows with each skipped target, so maxTargetCount matching targets
            // can still be reached past non-matching ones, within the list's length. Example: max
            // 2 with list types [Air, Ground, Air] and valid Air affects items 0 and 2.
            for (unitIndex = 0, skippedTargets = 0; unitIndex < maxTargetCount + skippedTargets && unitIndex < pPotentialTargets.Count; unitIndex++)
            {
                bool isMatchingType = BattleUtils.IsMatchingMoveType(pPotentialTargets[unitIndex].MoveType, pValidTargetTypes);
                if (isMatchingType)
                {
                    pAction(pPotentialTargets[unitIndex]);
                }
                else
                {
                    ++skippedTargets;
                }
            }
        }

        /// <summary>
        /// Determines tile distance to point, and tests it against the provided distance requirement
        /// </summary>
        /// <returns><c>true</c>, if within distance to point was ised, <c>false</c> otherwise.</returns>
        /// <param name="pUnit">The unit.</param>
        /// <param name="pPoint">The position.</param>
        /// <param name="pGridUnits">The distance.</param>
        public static bool IsWithinDistanceToPoint(IAttackableEntity pUnit1, Point2D pPoint, float pGridUnits)
        {
            // Strict comparison: a unit exactly pGridUnits away counts as out of range. Squaring
            // both sides avoids a square root.
            return (pUnit1.CurrentPosition - pPoint).MagnitudeSquared < (pGridUnits * pGridUnits);
        }


        /// <summary>
        /// Determines tile distance to point, and tests it against the provided distance requirement
        /// </summary>
        /// <returns><c>true</c>, if within distance to point was ised, <c>false</c> otherwise.</returns>
        /// <param name="pUnit">The unit.</param>
        /// <param name="pComparisonParameters">Contains the parameters used for comparison</param>
        public static bool IsWithinDistanceToPoint(IAttackableEntity pUnit1, UnitPointDistanceParams pComparisonParameters)
        {
            return (pUnit1.CurrentPosition - pComparisonParameters.Point).MagnitudeSquared < (pComparisonParameters.GridDistance * pComparisonParameters.GridDistance);
        }

        public static bool IsInAttackRange(AbstractBattleMobileUnit pAttacker, AbstractBattleMobileUnit pTarget)
        {
            // Strict: a target exactly at Range is out of range.
            return (pAttacker.CurrentPosition - pTarget.CurrentPosition).MagnitudeSquared < (pAttacker.Range * pAttacker.Range);
        }

        /// <summary>
        /// Determines whether the specified point is in pAttacker's attack range.
        /// </summary>
        /// <returns><c>true</c> if is on attack range the specified pAttacker pTarget; otherwise, <c>false</c>.</returns>
        /// <param name="pAttacker">P attacker.</param>
        /// <param name="pTarget">P target.</param>
        public static bool IsInAttackRange(AbstractBattleMobileUnit pAttacker, Point2D pTarget)
        {
            return (pAttacker.CurrentPosition - pTarget).MagnitudeSquared < (pAttacker.Range * pAttacker.Range);
        }

        public static bool IsDestroyable(Buildings.BuildingEntity pBuilding)
        {
            // Only offensive and defend class buildings are destroyable.
            return pBuilding.EntityData.ClassType == Data.BaseBuildingData.BuildingClass.BC_OFFENSIVE || pBuilding.EntityData.ClassType == Data.BaseBuildingData.BuildingClass.BC_DEFEND;
        }

        /// <summary>
        /// Normalizes the angle in degrees.
        ///
        /// Normally Mathf.DeltaAngle will take these considerations into effect for us, but
        /// we process the difference of the source angle and arbitrary angle before
        /// we generate a Quaternion. Since we're doing this, we require the full
        /// angle from angle A to angle B, but the value is not preserved and it automatically
        /// shortens the angle from A to B.
        /// </summary>
        /// <param name="pAngle">Angle of magnitude representing rotation around specified axis.</param>
        public static float NormalizeAngleDegrees(float pAngle)
        {
            return NormalizeAngleDegrees(pAngle, 0.0f);
        }

        /// <summary>
        /// Normalizes an angle given a "neutral value". You would pass a neutral value to this function
        /// if for some reason the angle space is not abstract to -180, 180, such as a second rotation axis.
        /// </summary>
        /// <param name="pAngle"></param>
        /// <param name="neutralAngle"></param>
        /// <returns></returns>
        public static float NormalizeAngleDegrees(float pAngle, float neutralAngle)
        {
            // C# % keeps the sign of the dividend, so the result lies in (-360, 360) and is then
            // folded into [-180, 180) around neutralAngle. Example: 190 with neutral 0 becomes 190
            // - 360 = -170.
            pAngle = (pAngle - neutralAngle) % 360;
            if (pAngle >= 180)
            {
                pAngle -= 360;
            }
            else
            if (pAngle < -180)
            {
                pAngle += 360;
            }
            return pAngle + neutralAngle;
        }

        public static UnityEngine.Transform GetChildTransform(IAttackableEntity pTarget, string ptransformName)
        {
            UnityEngine.Transform child = null;

            // Ideally, we would make IAttackableEntity support GetTransform
            if (pTarget is AbstractBattleMobileUnit)
            {
                AbstractBattleMobileUnit target = pTarget as AbstractBattleMobileUnit;
                // Transform.Find looks only at the path under this transform and returns null if
                // nothing is found. Any entity that is neither type also returns null.
                child = target.SceneObject.transform.Find(ptransformName);
            }
            else
            if (pTarget is Buildings.BattleBuildingEntity)
            {
                Buildings.BattleBuildingEntity target = pTarget as Buildings.BattleBuildingEntity;
                child = target.SceneObject.transform.Find(ptransformName);
            }

            return child;
        }

        public static bool IsFlyingUnit(IAttackableEntity pEntity)
        {
            var mobileUnit = pEntity as AbstractBattleMobileUnit;
            return mobileUnit != null && mobileUnit.MoveType == Data.UnitType.Air;
        }

        public static UnityEngine.Transform GetEffectsRootTransform(AbstractBattleMobileUnit pMobileUnit)
        {
            return pMobileUnit.Subtargets.GetTransform(Subtarget.CommonEffectsAnchor);
        }

        public static UnityEngine.Transform GetGroundEffectsRootTransform(AbstractBattleMobileUnit pMobileUnit)
        {
            return pMobileUnit.Subtargets.GetTransform(Subtarget.GroundEffectsAnchor);
        }

        public static UnityEngine.Transform GetSubtargetTransform(AbstractBattleMobileUnit pMobileUnit, Subtarget pPart)
        {
            return pMobileUnit.Subtargets.GetTransform(pPart);
        }

        public static UnityEngine.Transform GetVisuallyCorrectUnitTransform(AbstractBattleMobileUnit mobileUnit)
        {
            return mobileUnit.Subtargets.GetTransform(Subtarget.CommonEffectsAnchor);
        }

        /// <summary>
        /// Gets an aim vector for a single rocket/projectile.
        /// Given the location where the rocket is being fired from,
        /// tries to give an accurate vector to aim the rocket at the target,
        /// if possible.
        /// </summary>
        /// <param name="pWeaponTipLocation">What world spot to try and fire the rocket from, shortly after instantiating it.</param>
        /// <param name="target">The target being fired at</param>
        /// <returns>The raw aiming vector.</returns>
        public static UnityEngine.Vector3 GetAimVector(UnityEngine.Vector3 pWeaponTipLocation, AbstractBattleMobileUnit target)
        {

            UnityEngine.Transform sibling = BattleUtils.GetVisuallyCorrectUnitTransform(target);
            return sibling.position - pWeaponTipLocation;
        }

        /// <summary>
        /// Gets the unit transform target for any attackable entity.
        /// </summary>
        /// <returns>The transform.</returns>
        /// <param name="pTarget">The target to query.</param>
        public static UnityEngine.Transform GetTransform(IAttackableEntity pTarget)
        {
            // Mobile units give their effects anchor, not their root transform; buildings give
            // their scene object root.
            UnityEngine.Transform result = null;
            if (pTarget is AbstractBattleMobileUnit)
            {
                AbstractBattleMobileUnit target = pTarget as AbstractBattleMobileUnit;
                result = GetVisuallyCorrectUnitTransform(target);
            }
            else if (pTarget is Buildings.BattleBuildingEntity)
            {
                Buildings.BattleBuildingEntity target = pTarget as Buildings.BattleBuildingEntity;
                result = target.SceneObject.transform;
            }

            return result;
        }

        public static string GetAttackableEntityDebugName(IAttackableEntity pEntity)
        {
            return GetEntityDebugName(pEntity);
        }

        public static string GetAttackerEntityDebugName(IAttackerEntity pEntity)
        {
            return GetEntityDebugName(pEntity);
        }

        static private string GetEntityDebugName(object pEntity)
        {
            var mobileUnit = pEntity as AbstractBattleMobileUnit;
            if (mobileUnit != null)
            {
                return mobileUnit.DebugName;
            }
            else
            {
                var building = pEntity as Buildings.BattleBuildingEntity;
                if (building != null)
                {
                    return building.EntityData.Name;
                }
            }

            return "Unknown";
        }

        public static bool CanReachUnitTarget(AbstractBattleMobileUnit pUnit, AbstractBattleMobileUnit pTarget)
        {
            // A unit can reach a target if the target is on the ground, if the unit's range is at
            // least 4, or if the target stands on a walkable tile.
            return pTarget.MoveType == Data.UnitType.Ground ||
            pUnit.Range >= MIN_RANGE_FOR_REACH_ANY_TARGET || // Accounts for aircraft that attack mid-range, but can still attack units on the fence
            pUnit.NavEnvironment.Grid.IsTileWalkable(pTarget.CurrentPosition);
        }

        static public UnityEngine.GameObject GetGameObject(IAttackableEntity pEntity)
        {
            if (pEntity is AbstractBattleMobileUnit)
            {
                return (pEntity as AbstractBattleMobileUnit).SceneObject;
            }
            if (pEntity is Buildings.BattleBuildingEntity)
            {
                return (pEntity as Buildings.BattleBuildingEntity).SceneObject;
            }

            return null;
        }

        /// <summary>
        /// Checks whether a battle unit is occupying a position that's above
        /// an intact battle wall or fortification.
        /// </summary>
        /// <param name="pUnit"></param>
        /// <returns></returns>
        static public bool IsUnitOnWall(AbstractBattleMobileUnit pUnit)
        {
            bool isUnitOnWall = false;

            // We should attempt to get the entity residing cell where the
            // battle unit is, if possible.
            IGridEntity entity = pUnit.PathFollower.Grid.GetEntityAtPosition(pUnit.CurrentPosition);
            Buildings.BuildingEntity building = entity as Buildings.BuildingEntity;

            if (building != null && building.IsWall())
            {
                isUnitOnWall = BattleUtils.IsIntactBattleWall(building);
            }

            return isUnitOnWall;
        }

        static public bool CanStopAtCurrentPosition(AbstractBattleMobileUnit pUnit)
        {
            bool isWall = IsUnitOnWall(pUnit);
            // Air units can always stop; ground units cannot stop on an intact wall.
            return pUnit.MoveType == Data.UnitType.Air || !isWall;
        }

        /// <summary>
        /// Checks whether a battle wall still have some integrity left.
        /// </summary>
        /// <param name="pWall">The <c>BuildingEntity</c> object to evaluate.</param>
        /// <returns><c>true</c> if the wall is a <c>BattleBuildingEntity</c> and
        /// still has some integrity left; otherwise, <c>false</c>.</returns>
        static public bool IsIntactBattleWall(Buildings.BuildingEntity pWall)
        {
            bool result = false;
            Buildings.BattleBuildingEntity battleWall = pWall as Buildings.BattleBuildingEntity;

            if (battleWall != null && battleWall.CurrentHealth > 0)
            {
                result = true;
            }

            return result;
        }

        static public void PrepareToAttackDesiredTarget(JALVEDOR.StateMachine.StateMachine<int> pMachineState, IAttackableEntity pDesiredTarget)
        {
            Buildings.BattleBuildingEntity pBldgTarget = pDesiredTarget as Buildings.BattleBuildingEntity;
            if (pBldgTarget != null)
            {
                // The state is changed before GetState and Initialize; a target that is neither a
                // building nor a unit leaves the state machine as it is.
                pMachineState.ChangeToState(AbstractBattleMobileUnit.State.MovingToBuilding);

                UnitMovingToBuildingState state_MovingToBuilding = pMachineState.GetState(AbstractBattleMobileUnit.State.MovingToBuilding) as UnitMovingToBuildingState;
                state_MovingToBuilding.Initialize(pBldgTarget);
            }
            else
            {
                AbstractBattleMobileUnit pUnitTarget = pDesiredTarget as AbstractBattleMobileUnit;
                if (pUnitTarget != null)
                {
                    pMachineState.ChangeToState(AbstractBattleMobileUnit.State.MovingToUnit);

                    UnitMovingToUnitState state_MovingToUnit = pMachineState.GetState(AbstractBattleMobileUnit.State.MovingToUnit) as UnitMovingToUnitState;
                    state_MovingToUnit.Initialize(pUnitTarget);
                }
            }
        }

        /// <summary>
        /// Calculates the amount of MP a unit gains.
        /// </summary>
        /// <param name="pBaseMpGain">
        /// The base MP gain of the action.
        /// </param>
        /// <param name="pHeroBaseMpGainMultiplier">
        /// The unit's MP gain multiplier, in percent.
        /// </param>
        /// <param name="pStatusEffectMpGainMultiplier">
        /// The multiplier applied by status effects.
        /// </param>
        /// <returns>
        /// The MP to add.
        /// </returns>
        static public int GetMpGain(int pBaseMpGain, int pHeroBaseMpGainMultiplier, float pStatusEffectMpGainMultiplier = 1.0f)
        {
            // Negative status multipliers are clamped to 0, so the MP gain is never negative from
            // that term.
            float upgradedEffectMpGainMultiplier = UnityEngine.Mathf.Max(0, pStatusEffectMpGainMultiplier);
            float mpMagnitude = (0.01f * pHeroBaseMpGainMultiplier) * upgradedEffectMpGainMultiplier;
            // The 1e-07 epsilon keeps float error from flooring an exact result down by one.
            // Example: base 15, hero 100, status 1.0 gives 15.0000001, which floors to 15; hero
            // 150 gives 22.5, which floors to 22.
            float mpCalculation = (pBaseMpGain * mpMagnitude) + 1e-07f;
            int mpValToAdd = (int)System.Math.Floor(mpCalculation);
            return mpValToAdd;
        }

        /// <summary>
        /// Increments the unit counter by one for some unit type identifier.
        /// </summary>
        /// <param name="pCounter"></param>
        /// <param name="pUnitType"></param>
        static public void IncrementUnitCounter(System.Collections.Generic.Dictionary<int, int> pCounter, int pUnitType)
        {
            // Two lookups; the key is already an int, so the casts change nothing.
            bool keyExists = pCounter.ContainsKey((int)pUnitType);
            if (keyExists)
            {
                pCounter[(int)pUnitType]++;
            }
            else
            {
                pCounter.Add((int)pUnitType, 1);
            }
        }
    }
}
