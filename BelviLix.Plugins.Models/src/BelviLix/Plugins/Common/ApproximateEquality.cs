/*
 * Tests doubles and 3D points for equality within a tolerance; the point test applies the scalar
 * test to each axis with PointTolerance, so all three coordinates must agree.
 */
using System;
using System.Windows.Media.Media3D;

namespace BelviLix.Plugins.Common
{
    public static class ApproximateEquality
    {
        /// <summary>
        /// Points closer than this on every axis count as equal.
        /// </summary>
        public const double PointTolerance = 1e-6;

        public static bool IsApproximatelyEqualTo(this double value, double other, double tolerance)
        {
            // The bound is inclusive: a difference exactly equal to tolerance still counts as
            // equal.
            return Math.Abs(value - other) <= tolerance;
        }

        public static bool IsApproximatelyEqualPoints(this Point3D point, Point3D other)
        {
            return point.X.IsApproximatelyEqualTo(other.X, PointTolerance)
                && point.Y.IsApproximatelyEqualTo(other.Y, PointTolerance)
                && point.Z.IsApproximatelyEqualTo(other.Z, PointTolerance);
        }
    }
}
