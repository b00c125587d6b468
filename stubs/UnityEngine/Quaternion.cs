// Stand-in for the Unity engine: plain data and maths types used by the game's scripts (Quaternion).
// Unity conventions: left-handed axes, y up, z forward; Euler angles in degrees, applied Z, then X, then Y.
// Maths is done in double precision and rounded to float so that multiples of 90 degrees come out exact.
using System;
using System.Globalization;

namespace UnityEngine
{
    [Serializable]
    public struct Quaternion
    {
        public float x;
        public float y;
        public float z;
        public float w;

        public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }

        public static Quaternion identity { get { return new Quaternion(0f, 0f, 0f, 1f); } }

        const double Deg = 180.0 / Math.PI;
        const double Rad = Math.PI / 180.0;

        public Vector3 eulerAngles
        {
            get { return ToEuler(this); }
            set { this = Euler(value); }
        }

        public static Quaternion Euler(float x, float y, float z)
        {
            HalfSinCos(x, out double sx, out double cx);
            HalfSinCos(y, out double sy, out double cy);
            HalfSinCos(z, out double sz, out double cz);
            // q = qY * qX * qZ
            double qx = cy * sx * cz + sy * cx * sz;
            double qy = sy * cx * cz - cy * sx * sz;
            double qz = cy * cx * sz - sy * sx * cz;
            double qw = cy * cx * cz + sy * sx * sz;
            return Make(qx, qy, qz, qw);
        }

        public static Quaternion Euler(Vector3 euler) { return Euler(euler.x, euler.y, euler.z); }

        public static Quaternion AngleAxis(float angle, Vector3 axis)
        {
            double ax = axis.x, ay = axis.y, az = axis.z;
            double len = Math.Sqrt(ax * ax + ay * ay + az * az);
            if (len < 1e-12) return identity;
            HalfSinCos(angle, out double s, out double c);
            s /= len;
            return Make(ax * s, ay * s, az * s, c);
        }

        public static Quaternion LookRotation(Vector3 forward) { return LookRotation(forward, Vector3.up); }

        public static Quaternion LookRotation(Vector3 forward, Vector3 upwards)
        {
            double fx = forward.x, fy = forward.y, fz = forward.z;
            double fl = Math.Sqrt(fx * fx + fy * fy + fz * fz);
            // A zero forward gives the identity here with no message, whereas Unity also logs that
            // the look rotation viewing vector is zero.
            if (fl < 1e-12) return identity;
            fx /= fl; fy /= fl; fz /= fl;
            // right = up x forward
            double rx = upwards.y * fz - upwards.z * fy;
            double ry = upwards.z * fx - upwards.x * fz;
            double rz = upwards.x * fy - upwards.y * fx;
            double rl = Math.Sqrt(rx * rx + ry * ry + rz * rz);
            if (rl < 1e-9)
            {
                // Up is parallel to forward (or zero): just turn the z axis onto forward.
                return FromToRotation(Vector3.forward, forward);
            }
            rx /= rl; ry /= rl; rz /= rl;
            // up = forward x right
            double ux = fy * rz - fz * ry;
            double uy = fz * rx - fx * rz;
            double uz = fx * ry - fy * rx;
            return FromMatrix(rx, ux, fx, ry, uy, fy, rz, uz, fz);
        }

        public static Quaternion FromToRotation(Vector3 fromDirection, Vector3 toDirection)
        {
            double ax = fromDirection.x, ay = fromDirection.y, az = fromDirection.z;
            double bx = toDirection.x, by = toDirection.y, bz = toDirection.z;
            double al = Math.Sqrt(ax * ax + ay * ay + az * az), bl = Math.Sqrt(bx * bx + by * by + bz * bz);
            if (al < 1e-12 || bl < 1e-12) return identity;
            ax /= al; ay /= al; az /= al; bx /= bl; by /= bl; bz /= bl;
            double d = ax * bx + ay * by + az * bz;
            if (d < -1.0 + 1e-12)
            {
                // Opposite directions: half turn about any axis perpendicular to 'from'.
                double px = 0, py = -az, pz = ay;                 // from x (1,0,0)
                if (py * py + pz * pz < 1e-6) { px = az; py = 0; pz = -ax; } // from x (0,1,0)
                double pl = Math.Sqrt(px * px + py * py + pz * pz);
                return Make(px / pl, py / pl, pz / pl, 0);
            }
            // Half-way quaternion: (a x b, 1 + a.b), normalised.
            return Make(ay * bz - az * by, az * bx - ax * bz, ax * by - ay * bx, 1.0 + d);
        }

        public static Quaternion Inverse(Quaternion q)
        {
            double n = (double)q.x * q.x + (double)q.y * q.y + (double)q.z * q.z + (double)q.w * q.w;
            if (n < 1e-30) return q;
            return new Quaternion((float)(-q.x / n), (float)(-q.y / n), (float)(-q.z / n), (float)(q.w / n));
        }

        public static float Dot(Quaternion a, Quaternion b)
        {
            return (float)((double)a.x * b.x + (double)a.y * b.y + (double)a.z * b.z + (double)a.w * b.w);
        }

        // Angle in degrees between two rotations.
        public static float Angle(Quaternion a, Quaternion b)
        {
            double d = Math.Abs((double)Dot(a, b));
            if (d > 1.0 - 1e-6) return 0f;
            return (float)(2.0 * Math.Acos(d) * Deg);
        }

        // Spherical interpolation along the shorter arc; t is clamped to [0, 1].
        public static Quaternion Slerp(Quaternion a, Quaternion b, float t)
        {
            double tt = t < 0f ? 0.0 : (t > 1f ? 1.0 : t);
            double bx = b.x, by = b.y, bz = b.z, bw = b.w;
            double cos = (double)a.x * bx + (double)a.y * by + (double)a.z * bz + (double)a.w * bw;
            if (cos < 0) { cos = -cos; bx = -bx; by = -by; bz = -bz; bw = -bw; }
            double wa, wb;
            if (cos > 1.0 - 1e-6)
            {
                wa = 1.0 - tt; wb = tt;
            }
            else
            {
                double theta = Math.Acos(cos);
                double sin = Math.Sin(theta);
                wa = Math.Sin((1.0 - tt) * theta) / sin;
                wb = Math.Sin(tt * theta) / sin;
            }
            return Make(wa * a.x + wb * bx, wa * a.y + wb * by, wa * a.z + wb * bz, wa * a.w + wb * bw);
        }

        public static Quaternion operator *(Quaternion a, Quaternion b)
        {
            double ax = a.x, ay = a.y, az = a.z, aw = a.w, bx = b.x, by = b.y, bz = b.z, bw = b.w;
            return new Quaternion(
                (float)(aw * bx + ax * bw + ay * bz - az * by),
                (float)(aw * by + ay * bw + az * bx - ax * bz),
                (float)(aw * bz + az * bw + ax * by - ay * bx),
                (float)(aw * bw - ax * bx - ay * by - az * bz));
        }

        public static Vector3 operator *(Quaternion q, Vector3 v)
        {
            // Unity's own operator assumes a unit quaternion and does not zero small terms; here
            // ToMatrix divides by the squared length and sets entries below 1e-6 to 0, so a
            // non-unit quaternion still only rotates the vector, and results can differ from
            // Unity's in the last float digits.
            double[] m = q.ToMatrix();
            double vx = v.x, vy = v.y, vz = v.z;
            return new Vector3(
                (float)(m[0] * vx + m[1] * vy + m[2] * vz + 0.0),
                (float)(m[3] * vx + m[4] * vy + m[5] * vz + 0.0),
                (float)(m[6] * vx + m[7] * vy + m[8] * vz + 0.0));
        }

        // Approximate, as in Unity; Equals below is exact.
        public static bool operator ==(Quaternion a, Quaternion b) { return Dot(a, b) > 1f - 1e-6f; }
        public static bool operator !=(Quaternion a, Quaternion b) { return !(a == b); }

        public override bool Equals(object other) { return other is Quaternion q && Equals(q); }
        public bool Equals(Quaternion o) { return x.Equals(o.x) && y.Equals(o.y) && z.Equals(o.z) && w.Equals(o.w); }

        public override int GetHashCode()
        {
            unchecked { return ((x.GetHashCode() * 397 ^ y.GetHashCode()) * 397 ^ z.GetHashCode()) * 397 ^ w.GetHashCode(); }
        }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "({0:F1}, {1:F1}, {2:F1}, {3:F1})", x, y, z, w);
        }

        // Row-major 3x3 rotation matrix (normalised by the quaternion's length), tiny entries snapped to 0.
        internal double[] ToMatrix()
        {
            double qx = x, qy = y, qz = z, qw = w;
            double n = qx * qx + qy * qy + qz * qz + qw * qw;
            double s = n > 1e-30 ? 2.0 / n : 0.0;
            double[] m =
            {
                1 - s * (qy * qy + qz * qz), s * (qx * qy - qz * qw), s * (qx * qz + qy * qw),
                s * (qx * qy + qz * qw), 1 - s * (qx * qx + qz * qz), s * (qy * qz - qx * qw),
                s * (qx * qz - qy * qw), s * (qy * qz + qx * qw), 1 - s * (qx * qx + qy * qy),
            };
            for (int i = 0; i < 9; i++) if (Math.Abs(m[i]) < 1e-6) m[i] = 0.0;
            return m;
        }

        // Rotation from an orthonormal row-major 3x3 matrix.
        internal static Quaternion FromMatrix(double m00, double m01, double m02, double m10, double m11, double m12,
            double m20, double m21, double m22)
        {
            double trace = m00 + m11 + m22;
            double qx, qy, qz, qw;
            if (trace > 0)
            {
                double s = 2.0 * Math.Sqrt(trace + 1.0);
                qw = 0.25 * s; qx = (m21 - m12) / s; qy = (m02 - m20) / s; qz = (m10 - m01) / s;
            }
            else if (m00 > m11 && m00 > m22)
            {
                double s = 2.0 * Math.Sqrt(1.0 + m00 - m11 - m22);
                qx = 0.25 * s; qw = (m21 - m12) / s; qy = (m01 + m10) / s; qz = (m02 + m20) / s;
            }
            else if (m11 > m22)
            {
                double s = 2.0 * Math.Sqrt(1.0 + m11 - m00 - m22);
                qy = 0.25 * s; qw = (m02 - m20) / s; qx = (m01 + m10) / s; qz = (m12 + m21) / s;
            }
            else
            {
                double s = 2.0 * Math.Sqrt(1.0 + m22 - m00 - m11);
                qz = 0.25 * s; qw = (m10 - m01) / s; qx = (m02 + m20) / s; qy = (m12 + m21) / s;
            }
            return Make(qx, qy, qz, qw);
        }

        static void HalfSinCos(float degrees, out double s, out double c)
        {
            double half = (degrees % 360.0) * 0.5 * Rad;
            s = Math.Sin(half); c = Math.Cos(half);
            if (Math.Abs(s) < 1e-12) s = 0.0;
            if (Math.Abs(c) < 1e-12) c = 0.0;
        }

        // Normalise in double precision, snap tiny components (and -0) to 0, round to float.
        static Quaternion Make(double qx, double qy, double qz, double qw)
        {
            double n = Math.Sqrt(qx * qx + qy * qy + qz * qz + qw * qw);
            if (n < 1e-30) return identity;
            qx /= n; qy /= n; qz /= n; qw /= n;
            if (Math.Abs(qx) < 1e-9) qx = 0.0;
            if (Math.Abs(qy) < 1e-9) qy = 0.0;
            if (Math.Abs(qz) < 1e-9) qz = 0.0;
            if (Math.Abs(qw) < 1e-9) qw = 0.0;
            return new Quaternion((float)(qx + 0.0), (float)(qy + 0.0), (float)(qz + 0.0), (float)(qw + 0.0));
        }

        static Vector3 ToEuler(Quaternion q)
        {
            // R = Ry * Rx * Rz gives m12 = -sin(x), m10 = cos(x) sin(z), m11 = cos(x) cos(z),
            // m02 = sin(y) cos(x), m22 = cos(y) cos(x).
            double[] m = q.ToMatrix();
            double cx = Math.Sqrt(m[3] * m[3] + m[4] * m[4]);
            double ex = Math.Atan2(-m[5], cx);
            double ey, ez;
            if (cx > 1e-6)
            {
                ey = Math.Atan2(m[2], m[8]);
                ez = Math.Atan2(m[3], m[4]);
            }
            else
            {
                // Gimbal lock (x = +/-90): roll folds into yaw; keep z = 0.
                ey = Math.Atan2(-m[6], m[0]);
                ez = 0.0;
            }
            return new Vector3(WrapDegrees(ex * Deg), WrapDegrees(ey * Deg), WrapDegrees(ez * Deg));
        }

        // Into [0, 360), snapping values within float noise of a multiple of 90 onto it.
        static float WrapDegrees(double d)
        {
            double q = Math.Round(d / 90.0) * 90.0;
            if (Math.Abs(d - q) < 5e-5) d = q;
            d = d % 360.0 + 0.0;   // + 0.0 turns -0 into 0
            if (d < 0) d += 360.0;
            float f = (float)d;
            return f >= 360f ? 0f : f;
        }
    }
}
