// Stand-in for the Unity engine: plain data and maths types used by the game's scripts (Matrix4x4).
// Fields are named m<row><column>; vectors are columns (M * v), as in Unity.
using System;

namespace UnityEngine
{
    [Serializable]
    public struct Matrix4x4
    {
        public float m00, m01, m02, m03;
        public float m10, m11, m12, m13;
        public float m20, m21, m22, m23;
        public float m30, m31, m32, m33;

        public static Matrix4x4 zero { get { return new Matrix4x4(); } }

        public static Matrix4x4 identity
        {
            get { Matrix4x4 m = new Matrix4x4(); m.m00 = 1f; m.m11 = 1f; m.m22 = 1f; m.m33 = 1f; return m; }
        }

        public float this[int row, int column]
        {
            get
            {
                switch (row * 4 + column)
                {
                    case 0: return m00; case 1: return m01; case 2: return m02; case 3: return m03;
                    case 4: return m10; case 5: return m11; case 6: return m12; case 7: return m13;
                    case 8: return m20; case 9: return m21; case 10: return m22; case 11: return m23;
                    case 12: return m30; case 13: return m31; case 14: return m32; case 15: return m33;
                    default: throw new IndexOutOfRangeException("Invalid matrix index!");
                }
            }
            set
            {
                if (row < 0 || row > 3 || column < 0 || column > 3) throw new IndexOutOfRangeException("Invalid matrix index!");
                switch (row * 4 + column)
                {
                    case 0: m00 = value; break; case 1: m01 = value; break; case 2: m02 = value; break; case 3: m03 = value; break;
                    case 4: m10 = value; break; case 5: m11 = value; break; case 6: m12 = value; break; case 7: m13 = value; break;
                    case 8: m20 = value; break; case 9: m21 = value; break; case 10: m22 = value; break; case 11: m23 = value; break;
                    case 12: m30 = value; break; case 13: m31 = value; break; case 14: m32 = value; break; default: m33 = value; break;
                }
            }
        }

        public Vector4 GetColumn(int index) { return new Vector4(this[0, index], this[1, index], this[2, index], this[3, index]); }
        public Vector4 GetRow(int index) { return new Vector4(this[index, 0], this[index, 1], this[index, 2], this[index, 3]); }

        // Translation * Rotation * Scale.
        public static Matrix4x4 TRS(Vector3 pos, Quaternion q, Vector3 s)
        {
            double[] r = q.ToMatrix();
            Matrix4x4 m = new Matrix4x4();
            m.m00 = (float)(r[0] * s.x); m.m01 = (float)(r[1] * s.y); m.m02 = (float)(r[2] * s.z); m.m03 = pos.x;
            m.m10 = (float)(r[3] * s.x); m.m11 = (float)(r[4] * s.y); m.m12 = (float)(r[5] * s.z); m.m13 = pos.y;
            m.m20 = (float)(r[6] * s.x); m.m21 = (float)(r[7] * s.y); m.m22 = (float)(r[8] * s.z); m.m23 = pos.z;
            m.m33 = 1f;
            return m;
        }

        // OpenGL-style projection (camera looks down -z in view space, clip z in [-w, w]).
        public static Matrix4x4 Perspective(float fov, float aspect, float zNear, float zFar)
        {
            double f = 1.0 / Math.Tan(fov * Math.PI / 360.0);
            double nf = 1.0 / ((double)zNear - zFar);
            Matrix4x4 m = new Matrix4x4();
            m.m00 = (float)(f / aspect);
            m.m11 = (float)f;
            m.m22 = (float)(((double)zFar + zNear) * nf);
            m.m23 = (float)(2.0 * zFar * zNear * nf);
            m.m32 = -1f;
            return m;
        }

        public Vector3 MultiplyPoint(Vector3 p)
        {
            // Sums here are formed in double and rounded to float once, so results can differ from
            // Unity's in the last bits, because Unity works in float throughout; the other
            // products and the multiply operators do the same.
            double x = (double)m00 * p.x + (double)m01 * p.y + (double)m02 * p.z + m03;
            double y = (double)m10 * p.x + (double)m11 * p.y + (double)m12 * p.z + m13;
            double z = (double)m20 * p.x + (double)m21 * p.y + (double)m22 * p.z + m23;
            double w = (double)m30 * p.x + (double)m31 * p.y + (double)m32 * p.z + m33;
            w = 1.0 / w;
            return new Vector3((float)(x * w), (float)(y * w), (float)(z * w));
        }

        public Vector3 MultiplyPoint3x4(Vector3 p)
        {
            return new Vector3(
                (float)((double)m00 * p.x + (double)m01 * p.y + (double)m02 * p.z + m03),
                (float)((double)m10 * p.x + (double)m11 * p.y + (double)m12 * p.z + m13),
                (float)((double)m20 * p.x + (double)m21 * p.y + (double)m22 * p.z + m23));
        }

        public Vector3 MultiplyVector(Vector3 v)
        {
            return new Vector3(
                (float)((double)m00 * v.x + (double)m01 * v.y + (double)m02 * v.z),
                (float)((double)m10 * v.x + (double)m11 * v.y + (double)m12 * v.z),
                (float)((double)m20 * v.x + (double)m21 * v.y + (double)m22 * v.z));
        }

        public static Matrix4x4 operator *(Matrix4x4 a, Matrix4x4 b)
        {
            Matrix4x4 m = new Matrix4x4();
            for (int r = 0; r < 4; r++)
                for (int c = 0; c < 4; c++)
                {
                    double sum = 0.0;
                    for (int k = 0; k < 4; k++) sum += (double)a[r, k] * b[k, c];
                    m[r, c] = (float)sum;
                }
            return m;
        }

        public static Vector4 operator *(Matrix4x4 a, Vector4 v)
        {
            return new Vector4(
                (float)((double)a.m00 * v.x + (double)a.m01 * v.y + (double)a.m02 * v.z + (double)a.m03 * v.w),
                (float)((double)a.m10 * v.x + (double)a.m11 * v.y + (double)a.m12 * v.z + (double)a.m13 * v.w),
                (float)((double)a.m20 * v.x + (double)a.m21 * v.y + (double)a.m22 * v.z + (double)a.m23 * v.w),
                (float)((double)a.m30 * v.x + (double)a.m31 * v.y + (double)a.m32 * v.z + (double)a.m33 * v.w));
        }

        // General inverse by Gauss-Jordan elimination with partial pivoting; a singular matrix gives the zero matrix.
        public Matrix4x4 inverse
        {
            get
            {
                double[,] a = new double[4, 8];
                for (int r = 0; r < 4; r++)
                {
                    for (int c = 0; c < 4; c++) a[r, c] = this[r, c];
                    a[r, 4 + r] = 1.0;
                }
                for (int col = 0; col < 4; col++)
                {
                    int pivot = col;
                    for (int r = col + 1; r < 4; r++) if (Math.Abs(a[r, col]) > Math.Abs(a[pivot, col])) pivot = r;
                    if (Math.Abs(a[pivot, col]) < 1e-30 || double.IsNaN(a[pivot, col])) return zero;
                    if (pivot != col)
                        for (int c = 0; c < 8; c++) { double t = a[col, c]; a[col, c] = a[pivot, c]; a[pivot, c] = t; }
                    double inv = 1.0 / a[col, col];
                    for (int c = 0; c < 8; c++) a[col, c] *= inv;
                    for (int r = 0; r < 4; r++)
                    {
                        if (r == col || a[r, col] == 0.0) continue;
                        double f = a[r, col];
                        for (int c = 0; c < 8; c++) a[r, c] -= f * a[col, c];
                    }
                }
                Matrix4x4 m = new Matrix4x4();
                for (int r = 0; r < 4; r++)
                    for (int c = 0; c < 4; c++) m[r, c] = (float)a[r, 4 + c];
                return m;
            }
        }
    }
}
