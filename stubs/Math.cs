// Stand-in for the paint platform's math library: vectors, matrices, rotations and frames.
namespace DRAVEVIO.Robotics.Paint.Math
{
    public class Vector
    {
        public double X { get; set; }
        public double Y { get; set; }
        public double Z { get; set; }

        public Vector(double x, double y, double z)
        {
            X = x; Y = y; Z = z;
        }

        public Vector(Vector v) : this(v.X, v.Y, v.Z) { }

        public double Length
        {
            get { return System.Math.Sqrt(X * X + Y * Y + Z * Z); }
        }

        public void Normalize()
        {
            double length = Length;
            if (length > 0)
            {
                X /= length; Y /= length; Z /= length;
            }
        }

        public void SetFrom(Vector v)
        {
            X = v.X; Y = v.Y; Z = v.Z;
        }

        public static Vector CrossProduct(Vector a, Vector b)
        {
            return new Vector(a.Y * b.Z - a.Z * b.Y, a.Z * b.X - a.X * b.Z, a.X * b.Y - a.Y * b.X);
        }

        public static Vector operator -(Vector a, Vector b)
        {
            return new Vector(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
        }

        public static Vector operator -(Vector a)
        {
            return new Vector(-a.X, -a.Y, -a.Z);
        }
    }

    public class Matrix
    {
        private readonly double[,] m_Values;

        public Matrix(int rows, int cols)
        {
            m_Values = new double[rows, cols];
        }

        public double this[int row, int col]
        {
            get { return m_Values[row, col]; }
            set { m_Values[row, col] = value; }
        }
    }

    /// <summary>An orientation as a unit quaternion (qw, qx, qy, qz).</summary>
    public class Rotation
    {
        public double qw { get; set; }
        public double qx { get; set; }
        public double qy { get; set; }
        public double qz { get; set; }

        public Rotation() : this(1, 0, 0, 0) { }

        public Rotation(double qw, double qx, double qy, double qz)
        {
            this.qw = qw; this.qx = qx; this.qy = qy; this.qz = qz;
        }

        /// <summary>
        /// Takes a 3x3 matrix whose rows are the frame's X, Y and Z axes in reference coordinates,
        /// so the rotation matrix is its transpose: r(i, j) = m[j, i].
        /// </summary>
        public void SetFrom(Matrix m)
        {
            double r00 = m[0, 0], r11 = m[1, 1], r22 = m[2, 2];
            double r01 = m[1, 0], r10 = m[0, 1], r02 = m[2, 0], r20 = m[0, 2], r12 = m[2, 1], r21 = m[1, 2];
            double trace = r00 + r11 + r22;
            double s;
            if (trace > 0)
            {
                s = System.Math.Sqrt(trace + 1) * 2;
                qw = s / 4; qx = (r21 - r12) / s; qy = (r02 - r20) / s; qz = (r10 - r01) / s;
            }
            else if (r00 > r11 && r00 > r22)
            {
                s = System.Math.Sqrt(1 + r00 - r11 - r22) * 2;
                qw = (r21 - r12) / s; qx = s / 4; qy = (r01 + r10) / s; qz = (r02 + r20) / s;
            }
            else if (r11 > r22)
            {
                s = System.Math.Sqrt(1 + r11 - r00 - r22) * 2;
                qw = (r02 - r20) / s; qx = (r01 + r10) / s; qy = s / 4; qz = (r12 + r21) / s;
            }
            else
            {
                s = System.Math.Sqrt(1 + r22 - r00 - r11) * 2;
                qw = (r10 - r01) / s; qx = (r02 + r20) / s; qy = (r12 + r21) / s; qz = s / 4;
            }
        }

        /// <summary>Euler angles in radians, Z-Y-X order: R = Rz * Ry * Rx.</summary>
        public void ToEulerAngles(out double rx, out double ry, out double rz)
        {
            rx = System.Math.Atan2(2 * (qw * qx + qy * qz), 1 - 2 * (qx * qx + qy * qy));
            double sinY = 2 * (qw * qy - qz * qx);
            ry = System.Math.Asin(System.Math.Max(-1, System.Math.Min(1, sinY)));
            rz = System.Math.Atan2(2 * (qw * qz + qx * qy), 1 - 2 * (qy * qy + qz * qz));
        }
    }

    public class Transformation
    {
        private readonly Vector m_Translation = new Vector(0, 0, 0);
        private Rotation m_Rotation = new Rotation();

        public Vector Translation
        {
            get { return m_Translation; }
        }

        public Rotation Rotation
        {
            get { return m_Rotation; }
            set { m_Rotation = value ?? new Rotation(); }
        }
    }

    public static class Math
    {
        public static double RadToDeg(double rad)
        {
            return rad * 180.0 / System.Math.PI;
        }
    }
}
