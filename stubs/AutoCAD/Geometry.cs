// Stand-in for the CAD host's managed API (not the real product), kept in memory: 3D points,
// vectors and 4x4 matrices with real math. A Matrix3d is row-major and transforms column
// vectors, p' = M * p, so the translation sits in the fourth column.
using System;
using System.Globalization;

namespace Autodesk.AutoCAD.Geometry
{
    /// <summary>
    /// Points and vectors compare and hash by exact components, with no tolerance. Matrix3d keeps
    /// its own copy of its sixteen elements; a default one has no array and reads as all zeros, so
    /// inverting it throws. Point3d.TransformBy divides by the fourth row's result w unless w is 0
    /// or 1. Rotation moves the center to the origin, rotates and moves back, applied right to left
    /// through Multiply; AlignCoordinateSystem is the "to" frame matrix times the inverse of the
    /// "from" frame matrix. Inverse runs Gauss-Jordan elimination with partial pivoting and throws
    /// InvalidOperationException once a pivot falls below 1e-300.
    /// </summary>
    public struct Point3d : IEquatable<Point3d>
    {
        public Point3d(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public static Point3d Origin => new Point3d(0, 0, 0);

        public double X { get; }
        public double Y { get; }
        public double Z { get; }

        public Point3d TransformBy(Matrix3d m)
        {
            double x = m[0, 0] * X + m[0, 1] * Y + m[0, 2] * Z + m[0, 3];
            double y = m[1, 0] * X + m[1, 1] * Y + m[1, 2] * Z + m[1, 3];
            double z = m[2, 0] * X + m[2, 1] * Y + m[2, 2] * Z + m[2, 3];
            double w = m[3, 0] * X + m[3, 1] * Y + m[3, 2] * Z + m[3, 3];
            return w == 1.0 || w == 0.0 ? new Point3d(x, y, z) : new Point3d(x / w, y / w, z / w);
        }

        public Vector3d GetVectorTo(Point3d point) => point - this;

        public static Vector3d operator -(Point3d a, Point3d b) => new Vector3d(a.X - b.X, a.Y - b.Y, a.Z - b.Z);

        public bool Equals(Point3d other) => X == other.X && Y == other.Y && Z == other.Z;
        public override bool Equals(object obj) => obj is Point3d p && Equals(p);
        public override int GetHashCode() => X.GetHashCode() ^ (Y.GetHashCode() * 397) ^ (Z.GetHashCode() * 7919);
        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "({0},{1},{2})", X, Y, Z);
    }

    public struct Vector3d : IEquatable<Vector3d>
    {
        public Vector3d(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public static Vector3d XAxis => new Vector3d(1, 0, 0);
        public static Vector3d YAxis => new Vector3d(0, 1, 0);
        public static Vector3d ZAxis => new Vector3d(0, 0, 1);

        public double X { get; }
        public double Y { get; }
        public double Z { get; }

        public double Length => Math.Sqrt(X * X + Y * Y + Z * Z);

        /// <summary>The unit vector in the same direction; a zero vector is returned as it is.</summary>
        public Vector3d GetNormal()
        {
            double length = Length;
            return length == 0.0 ? this : new Vector3d(X / length, Y / length, Z / length);
        }

        public Vector3d CrossProduct(Vector3d v) => new Vector3d(Y * v.Z - Z * v.Y, Z * v.X - X * v.Z, X * v.Y - Y * v.X);

        /// <summary>Unsigned angle in radians, in [0, pi].</summary>
        public double GetAngleTo(Vector3d v)
        {
            double lengths = Length * v.Length;
            if (lengths == 0.0)
                return 0.0;
            double cos = (X * v.X + Y * v.Y + Z * v.Z) / lengths;
            return Math.Acos(Math.Max(-1.0, Math.Min(1.0, cos)));
        }

        /// <summary>Right-handed rotation about the axis through the origin.</summary>
        public Vector3d RotateBy(double angle, Vector3d axis) => TransformBy(Matrix3d.Rotation(angle, axis, Point3d.Origin));

        /// <summary>Only the 3x3 part of the matrix applies; translation does not move a vector.</summary>
        public Vector3d TransformBy(Matrix3d m)
        {
            return new Vector3d(
                m[0, 0] * X + m[0, 1] * Y + m[0, 2] * Z,
                m[1, 0] * X + m[1, 1] * Y + m[1, 2] * Z,
                m[2, 0] * X + m[2, 1] * Y + m[2, 2] * Z);
        }

        public bool Equals(Vector3d other) => X == other.X && Y == other.Y && Z == other.Z;
        public override bool Equals(object obj) => obj is Vector3d v && Equals(v);
        public override int GetHashCode() => X.GetHashCode() ^ (Y.GetHashCode() * 397) ^ (Z.GetHashCode() * 7919);
        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "({0},{1},{2})", X, Y, Z);
    }

    public struct Vector2d
    {
        public Vector2d(double x, double y)
        {
            X = x;
            Y = y;
        }

        public double X { get; }
        public double Y { get; }

        public double Length => Math.Sqrt(X * X + Y * Y);

        /// <summary>Unsigned angle in radians, in [0, pi].</summary>
        public double GetAngleTo(Vector2d v)
        {
            double lengths = Length * v.Length;
            if (lengths == 0.0)
                return 0.0;
            double cos = (X * v.X + Y * v.Y) / lengths;
            return Math.Acos(Math.Max(-1.0, Math.Min(1.0, cos)));
        }

        /// <summary>Counter-clockwise rotation by the angle in radians.</summary>
        public Vector2d RotateBy(double angle)
        {
            double c = Math.Cos(angle), s = Math.Sin(angle);
            return new Vector2d(X * c - Y * s, X * s + Y * c);
        }

        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "({0},{1})", X, Y);
    }

    /// <summary>
    /// Row-major 4x4 matrix. A default Matrix3d (new Matrix3d()) has all elements zero.
    /// </summary>
    public struct Matrix3d
    {
        private readonly double[] e;

        /// <summary>Sixteen elements, row by row.</summary>
        public Matrix3d(double[] data)
        {
            if (data == null || data.Length != 16)
                throw new ArgumentException("A matrix needs 16 elements.", nameof(data));
            e = (double[])data.Clone();
        }

        internal double this[int row, int column] => e == null ? 0.0 : e[row * 4 + column];

        public static Matrix3d Identity => new Matrix3d(new double[] { 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1 });

        public double get_ElementAt(int row, int column) => this[row, column];

        public double[] ToArray() => e == null ? new double[16] : (double[])e.Clone();

        /// <summary>Origin from the fourth column, axes from the first three columns.</summary>
        public CoordinateSystem3d CoordinateSystem3d =>
            new CoordinateSystem3d(new Point3d(this[0, 3], this[1, 3], this[2, 3]),
                new Vector3d(this[0, 0], this[1, 0], this[2, 0]),
                new Vector3d(this[0, 1], this[1, 1], this[2, 1]),
                new Vector3d(this[0, 2], this[1, 2], this[2, 2]));

        /// <summary>this * right: the right-hand matrix applies first.</summary>
        public Matrix3d PostMultiplyBy(Matrix3d right) => Multiply(this, right);

        public Matrix3d Inverse()
        {
            double[] a = ToArray();
            double[] inv = Identity.ToArray();
            for (int col = 0; col < 4; col++)
            {
                int pivot = col;
                for (int r = col + 1; r < 4; r++)
                    if (Math.Abs(a[r * 4 + col]) > Math.Abs(a[pivot * 4 + col]))
                        pivot = r;
                if (Math.Abs(a[pivot * 4 + col]) < 1e-300)
                    throw new InvalidOperationException("The matrix is singular.");
                if (pivot != col)
                {
                    SwapRows(a, pivot, col);
                    SwapRows(inv, pivot, col);
                }
                double d = a[col * 4 + col];
                for (int c = 0; c < 4; c++)
                {
                    a[col * 4 + c] /= d;
                    inv[col * 4 + c] /= d;
                }
                for (int r = 0; r < 4; r++)
                {
                    if (r == col)
                        continue;
                    double f = a[r * 4 + col];
                    if (f == 0.0)
                        continue;
                    for (int c = 0; c < 4; c++)
                    {
                        a[r * 4 + c] -= f * a[col * 4 + c];
                        inv[r * 4 + c] -= f * inv[col * 4 + c];
                    }
                }
            }
            return new Matrix3d(inv);
        }

        public static Matrix3d Displacement(Vector3d v) =>
            new Matrix3d(new double[] { 1, 0, 0, v.X, 0, 1, 0, v.Y, 0, 0, 1, v.Z, 0, 0, 0, 1 });

        /// <summary>Right-handed rotation by angle (radians) about the axis through center.</summary>
        public static Matrix3d Rotation(double angle, Vector3d axis, Point3d center)
        {
            Vector3d u = axis.GetNormal();
            double c = Math.Cos(angle), s = Math.Sin(angle), t = 1 - c;
            double[] r =
            {
                t * u.X * u.X + c, t * u.X * u.Y - s * u.Z, t * u.X * u.Z + s * u.Y, 0,
                t * u.X * u.Y + s * u.Z, t * u.Y * u.Y + c, t * u.Y * u.Z - s * u.X, 0,
                t * u.X * u.Z - s * u.Y, t * u.Y * u.Z + s * u.X, t * u.Z * u.Z + c, 0,
                0, 0, 0, 1
            };
            Matrix3d toCenter = Displacement(new Vector3d(center.X, center.Y, center.Z));
            Matrix3d fromCenter = Displacement(new Vector3d(-center.X, -center.Y, -center.Z));
            return Multiply(Multiply(toCenter, new Matrix3d(r)), fromCenter);
        }

        /// <summary>
        /// Maps the "from" frame onto the "to" frame: fromOrigin goes to toOrigin and each "from"
        /// axis to the matching "to" axis.
        /// </summary>
        public static Matrix3d AlignCoordinateSystem(Point3d fromOrigin, Vector3d fromXAxis, Vector3d fromYAxis, Vector3d fromZAxis,
            Point3d toOrigin, Vector3d toXAxis, Vector3d toYAxis, Vector3d toZAxis)
        {
            return Multiply(Frame(toOrigin, toXAxis, toYAxis, toZAxis), Frame(fromOrigin, fromXAxis, fromYAxis, fromZAxis).Inverse());
        }

        private static Matrix3d Frame(Point3d o, Vector3d x, Vector3d y, Vector3d z) =>
            new Matrix3d(new double[] { x.X, y.X, z.X, o.X, x.Y, y.Y, z.Y, o.Y, x.Z, y.Z, z.Z, o.Z, 0, 0, 0, 1 });

        private static Matrix3d Multiply(Matrix3d a, Matrix3d b)
        {
            double[] r = new double[16];
            for (int i = 0; i < 4; i++)
                for (int j = 0; j < 4; j++)
                    for (int k = 0; k < 4; k++)
                        r[i * 4 + j] += a[i, k] * b[k, j];
            return new Matrix3d(r);
        }

        private static void SwapRows(double[] m, int r1, int r2)
        {
            for (int c = 0; c < 4; c++)
            {
                double t = m[r1 * 4 + c];
                m[r1 * 4 + c] = m[r2 * 4 + c];
                m[r2 * 4 + c] = t;
            }
        }

        public override string ToString() =>
            "(" + string.Join(",", Array.ConvertAll(ToArray(), d => d.ToString(CultureInfo.InvariantCulture))) + ")";
    }

    public struct CoordinateSystem3d
    {
        internal CoordinateSystem3d(Point3d origin, Vector3d xAxis, Vector3d yAxis, Vector3d zAxis)
        {
            Origin = origin;
            Xaxis = xAxis;
            Yaxis = yAxis;
            Zaxis = zAxis;
        }

        public Point3d Origin { get; }
        public Vector3d Xaxis { get; }
        public Vector3d Yaxis { get; }
        public Vector3d Zaxis { get; }
    }

    public struct Tolerance
    {
        public static Tolerance Global => new Tolerance(1e-10);

        private Tolerance(double equalPoint)
        {
            EqualPoint = equalPoint;
        }

        public double EqualPoint { get; }
    }
}
