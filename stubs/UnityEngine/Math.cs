// Stand-in for Unity's math types (Vector3, Quaternion, Color, Mathf, Random): left-handed, +Z
// forward, +Y up, angles in degrees; System.Numerics does the arithmetic.
using N = System.Numerics;

namespace UnityEngine
{
    /// <summary>
    /// Has no == or != operator, so values compare only through the default field-by-field Equals.
    /// Unity's Vector3 == allows a small tolerance, while its Equals is exact, as here.
    /// </summary>
    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }

        Vector3(N.Vector3 v) : this(v.X, v.Y, v.Z) { }

        N.Vector3 n { get { return new N.Vector3(x, y, z); } }

        public static Vector3 zero { get { return new Vector3(0, 0, 0); } }
        public static Vector3 one { get { return new Vector3(1, 1, 1); } }
        public static Vector3 forward { get { return new Vector3(0, 0, 1); } }
        public static Vector3 up { get { return new Vector3(0, 1, 0); } }
        public static Vector3 right { get { return new Vector3(1, 0, 0); } }

        public float magnitude { get { return n.Length(); } }

        public Vector3 normalized { get { float m = magnitude; return m > 1e-5f ? this / m : zero; } }

        public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.n + b.n); }
        public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.n - b.n); }
        public static Vector3 operator -(Vector3 a) { return new Vector3(-a.n); }
        public static Vector3 operator *(Vector3 a, float d) { return new Vector3(a.n * d); }
        public static Vector3 operator *(float d, Vector3 a) { return new Vector3(a.n * d); }
        public static Vector3 operator /(Vector3 a, float d) { return new Vector3(a.n / d); }

        public static float Distance(Vector3 a, Vector3 b) { return (a - b).magnitude; }

        public static float Dot(Vector3 a, Vector3 b) { return N.Vector3.Dot(a.n, b.n); }

        public static Vector3 Cross(Vector3 a, Vector3 b) { return new Vector3(N.Vector3.Cross(a.n, b.n)); }

        public static Vector3 Scale(Vector3 a, Vector3 b) { return new Vector3(a.n * b.n); }

        public static Vector3 MoveTowards(Vector3 current, Vector3 target, float maxDistanceDelta)
        {
            Vector3 d = target - current;
            float m = d.magnitude;
            return m <= maxDistanceDelta || m == 0 ? target : current + d / m * maxDistanceDelta;
        }

        public override string ToString() { return string.Format("({0:F2}, {1:F2}, {2:F2})", x, y, z); }
    }

    /// <summary>
    /// Likewise there is no == operator here, whereas Unity's Quaternion == treats rotations whose
    /// dot product is within a tiny margin of 1 as equal.
    /// </summary>
    public struct Quaternion
    {
        public float x, y, z, w;

        public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }

        Quaternion(N.Quaternion q) : this(q.X, q.Y, q.Z, q.W) { }

        N.Quaternion n { get { return new N.Quaternion(x, y, z, w); } }

        public static Quaternion identity { get { return new Quaternion(0, 0, 0, 1); } }

        public static Quaternion AngleAxis(float angle, Vector3 axis)
        {
            Vector3 a = axis.normalized;
            return new Quaternion(N.Quaternion.CreateFromAxisAngle(new N.Vector3(a.x, a.y, a.z), angle * Mathf.Deg2Rad));
        }

        // Unity's order: Z first, then X, then Y.
        public static Quaternion Euler(float x, float y, float z)
        {
            return AngleAxis(y, Vector3.up) * AngleAxis(x, Vector3.right) * AngleAxis(z, Vector3.forward);
        }

        // Each angle in 0..360, undoing Euler's order.
        public Vector3 eulerAngles
        {
            get
            {
                float ex = System.MathF.Asin(System.Math.Clamp(2 * (w * x - y * z), -1f, 1f));
                float ey = System.MathF.Atan2(2 * (x * z + w * y), 1 - 2 * (x * x + y * y));
                float ez = System.MathF.Atan2(2 * (x * y + w * z), 1 - 2 * (x * x + z * z));
                return new Vector3(Wrap(ex), Wrap(ey), Wrap(ez));
            }
        }

        static float Wrap(float radians)
        {
            float d = radians * Mathf.Rad2Deg % 360;
            return d < 0 ? d + 360 : d;
        }

        public static Quaternion Inverse(Quaternion q) { return new Quaternion(N.Quaternion.Inverse(q.n)); }

        public static Quaternion LookRotation(Vector3 forward)
        {
            Vector3 f = forward.normalized;
            if (f.magnitude == 0) return identity;
            Vector3 r = Vector3.Cross(Vector3.up, f).normalized;
            if (r.magnitude == 0) r = Vector3.right;
            Vector3 u = Vector3.Cross(f, r);
            var m = new N.Matrix4x4(r.x, r.y, r.z, 0, u.x, u.y, u.z, 0, f.x, f.y, f.z, 0, 0, 0, 0, 1);
            return new Quaternion(N.Quaternion.CreateFromRotationMatrix(m));
        }

        public static Quaternion Slerp(Quaternion a, Quaternion b, float t)
        {
            return new Quaternion(N.Quaternion.Slerp(a.n, b.n, System.Math.Clamp(t, 0f, 1f)));
        }

        public static Quaternion FromToRotation(Vector3 fromDirection, Vector3 toDirection)
        {
            Vector3 a = fromDirection.normalized, b = toDirection.normalized;
            float d = Vector3.Dot(a, b);
            if (d < -0.99999f)
            {
                Vector3 axis = Vector3.Cross(Vector3.right, a);
                return AngleAxis(180, axis.magnitude > 1e-5f ? axis : Vector3.up);
            }
            Vector3 c = Vector3.Cross(a, b);
            return new Quaternion(N.Quaternion.Normalize(new N.Quaternion(c.x, c.y, c.z, 1 + d)));
        }

        public static Quaternion operator *(Quaternion a, Quaternion b) { return new Quaternion(a.n * b.n); }

        public static Vector3 operator *(Quaternion q, Vector3 v)
        {
            N.Vector3 r = N.Vector3.Transform(new N.Vector3(v.x, v.y, v.z), q.n);
            return new Vector3(r.X, r.Y, r.Z);
        }
    }

    public struct Color
    {
        public float r, g, b, a;

        public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
    }

    public static class Mathf
    {
        public const float Deg2Rad = System.MathF.PI / 180, Rad2Deg = 180 / System.MathF.PI;

        public static float Abs(float f) { return System.Math.Abs(f); }
        public static float Sin(float f) { return System.MathF.Sin(f); }
        public static float Cos(float f) { return System.MathF.Cos(f); }
        public static float Sign(float f) { return f >= 0 ? 1 : -1; }
        public static int CeilToInt(float f) { return (int)System.MathF.Ceiling(f); }
        public static int Clamp(int value, int min, int max) { return System.Math.Clamp(value, min, max); }
        public static int Max(int a, int b) { return System.Math.Max(a, b); }
        public static float Max(float a, float b) { return System.Math.Max(a, b); }
    }

    public static class Random
    {
        static System.Random random = new System.Random();

        /// <summary>
        /// A seed gives System.Random's sequence, not the one Unity's generator gives for that
        /// seed, so seeded draws differ from Unity's.
        /// </summary>
        public static void InitState(int seed) { random = new System.Random(seed); }

        // Both ends included.
        public static float Range(float min, float max) { return min + (max - min) * (random.Next(0x1000001) / (float)0x1000000); }

        // The upper end excluded.
        public static int Range(int min, int max) { return max > min ? random.Next(min, max) : min; }
    }
}
