// Part of the stand-in for the Unity engine: the value types and their math (vectors, quaternion, matrix, colors, rectangles, curves).
namespace UnityEngine
{
    using System;
    using System.Collections.Generic;

    public static partial class Mathf
    {
        public const float PI = (float)Math.PI;
        public const float Infinity = float.PositiveInfinity;
        public const float NegativeInfinity = float.NegativeInfinity;
        public const float Deg2Rad = PI / 180f;
        public const float Rad2Deg = 180f / PI;
        public const float Epsilon = float.Epsilon;

        public static float Abs(float f) { return Math.Abs(f); }
        public static int Abs(int value) { return Math.Abs(value); }
        public static float Sin(float f) { return (float)Math.Sin(f); }
        public static float Cos(float f) { return (float)Math.Cos(f); }
        public static float Tan(float f) { return (float)Math.Tan(f); }
        public static float Asin(float f) { return (float)Math.Asin(f); }
        public static float Acos(float f) { return (float)Math.Acos(f); }
        public static float Atan(float f) { return (float)Math.Atan(f); }
        public static float Atan2(float y, float x) { return (float)Math.Atan2(y, x); }
        public static float Sqrt(float f) { return (float)Math.Sqrt(f); }
        public static float Pow(float f, float p) { return (float)Math.Pow(f, p); }
        public static float Exp(float power) { return (float)Math.Exp(power); }
        public static float Log(float f) { return (float)Math.Log(f); }
        public static float Log(float f, float p) { return (float)Math.Log(f, p); }
        public static float Log10(float f) { return (float)Math.Log10(f); }
        public static float Sign(float f) { return f >= 0f ? 1f : -1f; }
        public static float Floor(float f) { return (float)Math.Floor(f); }
        public static float Ceil(float f) { return (float)Math.Ceiling(f); }
        public static float Round(float f) { return (float)Math.Round(f); }
        public static int FloorToInt(float f) { return (int)Math.Floor(f); }
        public static int CeilToInt(float f) { return (int)Math.Ceiling(f); }
        public static int RoundToInt(float f) { return (int)Math.Round(f); }
        public static float Min(float a, float b) { return a < b ? a : b; }
        public static int Min(int a, int b) { return a < b ? a : b; }
        public static float Min(params float[] values)
        {
            float result = values.Length > 0 ? values[0] : 0f;
            for (int index = 1; index < values.Length; index++)
            {
                result = Min(result, values[index]);
            }

            return result;
        }

        public static float Max(float a, float b) { return a > b ? a : b; }
        public static int Max(int a, int b) { return a > b ? a : b; }
        public static float Max(params float[] values)
        {
            float result = values.Length > 0 ? values[0] : 0f;
            for (int index = 1; index < values.Length; index++)
            {
                result = Max(result, values[index]);
            }

            return result;
        }

        public static float Clamp(float value, float min, float max) { return value < min ? min : (value > max ? max : value); }
        public static int Clamp(int value, int min, int max) { return value < min ? min : (value > max ? max : value); }
        public static float Clamp01(float value) { return Clamp(value, 0f, 1f); }
        public static float Lerp(float a, float b, float t) { return a + ((b - a) * Clamp01(t)); }
        public static float InverseLerp(float a, float b, float value) { return a != b ? Clamp01((value - a) / (b - a)) : 0f; }
        public static float Repeat(float t, float length) { return Clamp(t - (Floor(t / length) * length), 0f, length); }
        public static float PingPong(float t, float length) { t = Repeat(t, length * 2f); return length - Abs(t - length); }
        public static bool Approximately(float a, float b) { return Abs(b - a) < Max(1E-06f * Max(Abs(a), Abs(b)), 1E-45f * 8f); }

        public static float DeltaAngle(float current, float target)
        {
            float delta = Repeat(target - current, 360f);
            return delta > 180f ? delta - 360f : delta;
        }

        public static float LerpAngle(float a, float b, float t) { return a + (DeltaAngle(a, b) * Clamp01(t)); }

        public static float MoveTowards(float current, float target, float maxDelta)
        {
            return Abs(target - current) <= maxDelta ? target : current + (Sign(target - current) * maxDelta);
        }

        public static float SmoothStep(float from, float to, float t)
        {
            t = Clamp01(t);
            t = (-2f * t * t * t) + (3f * t * t);
            return (to * t) + (from * (1f - t));
        }

        public static bool IsPowerOfTwo(int value) { return value > 0 && (value & (value - 1)) == 0; }

        public static int NextPowerOfTwo(int value)
        {
            int result = 1;
            while (result < value)
            {
                result <<= 1;
            }

            return result;
        }
    }

    public static partial class Random
    {
        private static System.Random generator = new System.Random();

        public static int seed
        {
            // Seeding creates a new System.Random, so a seed gives the .NET generator's sequence
            // rather than the one Unity's own generator would give for the same seed.
            set { generator = new System.Random(value); }
        }

        public static float value
        {
            get { return (float)generator.NextDouble(); }
        }

        /// <summary>Integer range: min included, max excluded.</summary>
        public static int Range(int min, int max) { return max > min ? generator.Next(min, max) : min; }

        /// <summary>Float range: both ends included.</summary>
        public static float Range(float min, float max) { return min + ((float)generator.NextDouble() * (max - min)); }

        public static Vector2 insideUnitCircle
        {
            get
            {
                float angle = Range(0f, 2f * Mathf.PI);
                float radius = Mathf.Sqrt(value);
                return new Vector2(Mathf.Cos(angle) * radius, Mathf.Sin(angle) * radius);
            }
        }
    }

    [Serializable]
    public partial struct Vector2
    {
        public float x;
        public float y;

        public Vector2(float x, float y) { this.x = x; this.y = y; }

        public static Vector2 zero { get { return new Vector2(0f, 0f); } }
        public static Vector2 one { get { return new Vector2(1f, 1f); } }
        public static Vector2 up { get { return new Vector2(0f, 1f); } }
        public static Vector2 right { get { return new Vector2(1f, 0f); } }

        public float this[int index]
        {
            get { return index == 0 ? this.x : (index == 1 ? this.y : throw new IndexOutOfRangeException()); }
            set { if (index == 0) { this.x = value; } else if (index == 1) { this.y = value; } else { throw new IndexOutOfRangeException(); } }
        }

        public float sqrMagnitude { get { return (this.x * this.x) + (this.y * this.y); } }
        public float magnitude { get { return Mathf.Sqrt(this.sqrMagnitude); } }

        public Vector2 normalized
        {
            get
            {
                float length = this.magnitude;
                return length > 1E-05f ? this / length : zero;
            }
        }

        public void Normalize() { this = this.normalized; }
        public void Set(float x, float y) { this.x = x; this.y = y; }

        public static float Dot(Vector2 a, Vector2 b) { return (a.x * b.x) + (a.y * b.y); }
        public static float Distance(Vector2 a, Vector2 b) { return (a - b).magnitude; }
        public static Vector2 Lerp(Vector2 a, Vector2 b, float t) { t = Mathf.Clamp01(t); return a + ((b - a) * t); }
        public static Vector2 Scale(Vector2 a, Vector2 b) { return new Vector2(a.x * b.x, a.y * b.y); }
        public static Vector2 Min(Vector2 a, Vector2 b) { return new Vector2(Mathf.Min(a.x, b.x), Mathf.Min(a.y, b.y)); }
        public static Vector2 Max(Vector2 a, Vector2 b) { return new Vector2(Mathf.Max(a.x, b.x), Mathf.Max(a.y, b.y)); }

        public static float Angle(Vector2 from, Vector2 to)
        {
            float denominator = Mathf.Sqrt(from.sqrMagnitude * to.sqrMagnitude);
            return denominator < 1E-15f ? 0f : Mathf.Acos(Mathf.Clamp(Dot(from, to) / denominator, -1f, 1f)) * Mathf.Rad2Deg;
        }

        public static Vector2 operator +(Vector2 a, Vector2 b) { return new Vector2(a.x + b.x, a.y + b.y); }
        public static Vector2 operator -(Vector2 a, Vector2 b) { return new Vector2(a.x - b.x, a.y - b.y); }
        public static Vector2 operator -(Vector2 a) { return new Vector2(-a.x, -a.y); }
        public static Vector2 operator *(Vector2 a, float d) { return new Vector2(a.x * d, a.y * d); }
        public static Vector2 operator *(float d, Vector2 a) { return new Vector2(a.x * d, a.y * d); }
        public static Vector2 operator /(Vector2 a, float d) { return new Vector2(a.x / d, a.y / d); }
        public static bool operator ==(Vector2 a, Vector2 b) { return (a - b).sqrMagnitude < 1E-10f; }
        public static bool operator !=(Vector2 a, Vector2 b) { return !(a == b); }
        public static implicit operator Vector2(Vector3 v) { return new Vector2(v.x, v.y); }
        public static implicit operator Vector3(Vector2 v) { return new Vector3(v.x, v.y, 0f); }

        public override bool Equals(object other) { return other is Vector2 && this.x.Equals(((Vector2)other).x) && this.y.Equals(((Vector2)other).y); }
        public override int GetHashCode() { return this.x.GetHashCode() ^ (this.y.GetHashCode() << 2); }
        public override string ToString() { return string.Format("({0:F1}, {1:F1})", this.x, this.y); }
    }

    [Serializable]
    public partial struct Vector3
    {
        public float x;
        public float y;
        public float z;

        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        public Vector3(float x, float y) { this.x = x; this.y = y; this.z = 0f; }

        public static Vector3 zero { get { return new Vector3(0f, 0f, 0f); } }
        public static Vector3 one { get { return new Vector3(1f, 1f, 1f); } }
        public static Vector3 up { get { return new Vector3(0f, 1f, 0f); } }
        public static Vector3 down { get { return new Vector3(0f, -1f, 0f); } }
        public static Vector3 right { get { return new Vector3(1f, 0f, 0f); } }
        public static Vector3 left { get { return new Vector3(-1f, 0f, 0f); } }
        public static Vector3 forward { get { return new Vector3(0f, 0f, 1f); } }
        public static Vector3 back { get { return new Vector3(0f, 0f, -1f); } }

        public float this[int index]
        {
            get
            {
                switch (index)
                {
                    case 0: return this.x;
                    case 1: return this.y;
                    case 2: return this.z;
                    default: throw new IndexOutOfRangeException();
                }
            }

            set
            {
                switch (index)
                {
                    case 0: this.x = value; break;
                    case 1: this.y = value; break;
                    case 2: this.z = value; break;
                    default: throw new IndexOutOfRangeException();
                }
            }
        }

        public float sqrMagnitude { get { return (this.x * this.x) + (this.y * this.y) + (this.z * this.z); } }
        public float magnitude { get { return Mathf.Sqrt(this.sqrMagnitude); } }
        public Vector3 normalized { get { return Normalize(this); } }

        public void Normalize() { this = Normalize(this); }
        public void Set(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }

        public static Vector3 Normalize(Vector3 value)
        {
            float length = value.magnitude;
            return length > 1E-05f ? value / length : zero;
        }

        public static float Dot(Vector3 a, Vector3 b) { return (a.x * b.x) + (a.y * b.y) + (a.z * b.z); }
        public static Vector3 Cross(Vector3 a, Vector3 b) { return new Vector3((a.y * b.z) - (a.z * b.y), (a.z * b.x) - (a.x * b.z), (a.x * b.y) - (a.y * b.x)); }
        public static float Distance(Vector3 a, Vector3 b) { return (a - b).magnitude; }
        public static float Magnitude(Vector3 a) { return a.magnitude; }
        public static float SqrMagnitude(Vector3 a) { return a.sqrMagnitude; }
        public static Vector3 Scale(Vector3 a, Vector3 b) { return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z); }
        public static Vector3 Lerp(Vector3 a, Vector3 b, float t) { t = Mathf.Clamp01(t); return a + ((b - a) * t); }
        public static Vector3 Min(Vector3 a, Vector3 b) { return new Vector3(Mathf.Min(a.x, b.x), Mathf.Min(a.y, b.y), Mathf.Min(a.z, b.z)); }
        public static Vector3 Max(Vector3 a, Vector3 b) { return new Vector3(Mathf.Max(a.x, b.x), Mathf.Max(a.y, b.y), Mathf.Max(a.z, b.z)); }
        public static Vector3 Project(Vector3 vector, Vector3 onNormal)
        {
            float square = Dot(onNormal, onNormal);
            return square < Mathf.Epsilon ? zero : onNormal * (Dot(vector, onNormal) / square);
        }

        public static Vector3 MoveTowards(Vector3 current, Vector3 target, float maxDistanceDelta)
        {
            Vector3 delta = target - current;
            float length = delta.magnitude;
            return (length <= maxDistanceDelta || length == 0f) ? target : current + (delta / length * maxDistanceDelta);
        }

        public static float Angle(Vector3 from, Vector3 to)
        {
            float denominator = Mathf.Sqrt(from.sqrMagnitude * to.sqrMagnitude);
            return denominator < 1E-15f ? 0f : Mathf.Acos(Mathf.Clamp(Dot(from, to) / denominator, -1f, 1f)) * Mathf.Rad2Deg;
        }

        public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
        public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
        public static Vector3 operator -(Vector3 a) { return new Vector3(-a.x, -a.y, -a.z); }
        public static Vector3 operator *(Vector3 a, float d) { return new Vector3(a.x * d, a.y * d, a.z * d); }
        public static Vector3 operator *(float d, Vector3 a) { return new Vector3(a.x * d, a.y * d, a.z * d); }
        public static Vector3 operator /(Vector3 a, float d) { return new Vector3(a.x / d, a.y / d, a.z / d); }
        public static bool operator ==(Vector3 a, Vector3 b) { return (a - b).sqrMagnitude < 1E-10f; }
        public static bool operator !=(Vector3 a, Vector3 b) { return !(a == b); }

        public override bool Equals(object other)
        {
            if (!(other is Vector3))
            {
                return false;
            }

            Vector3 vector = (Vector3)other;
            return this.x.Equals(vector.x) && this.y.Equals(vector.y) && this.z.Equals(vector.z);
        }

        public override int GetHashCode() { return this.x.GetHashCode() ^ (this.y.GetHashCode() << 2) ^ (this.z.GetHashCode() >> 2); }
        public override string ToString() { return string.Format("({0:F1}, {1:F1}, {2:F1})", this.x, this.y, this.z); }
    }

    [Serializable]
    public partial struct Vector4
    {
        public float x;
        public float y;
        public float z;
        public float w;

        public Vector4(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }
        public Vector4(float x, float y, float z) : this(x, y, z, 0f) { }

        public static Vector4 zero { get { return new Vector4(0f, 0f, 0f, 0f); } }
        public static Vector4 one { get { return new Vector4(1f, 1f, 1f, 1f); } }

        public float sqrMagnitude { get { return Dot(this, this); } }
        public float magnitude { get { return Mathf.Sqrt(this.sqrMagnitude); } }

        public static float Dot(Vector4 a, Vector4 b) { return (a.x * b.x) + (a.y * b.y) + (a.z * b.z) + (a.w * b.w); }
        public static Vector4 Lerp(Vector4 a, Vector4 b, float t) { t = Mathf.Clamp01(t); return a + ((b - a) * t); }

        public static Vector4 operator +(Vector4 a, Vector4 b) { return new Vector4(a.x + b.x, a.y + b.y, a.z + b.z, a.w + b.w); }
        public static Vector4 operator -(Vector4 a, Vector4 b) { return new Vector4(a.x - b.x, a.y - b.y, a.z - b.z, a.w - b.w); }
        public static Vector4 operator *(Vector4 a, float d) { return new Vector4(a.x * d, a.y * d, a.z * d, a.w * d); }
        public static Vector4 operator /(Vector4 a, float d) { return new Vector4(a.x / d, a.y / d, a.z / d, a.w / d); }
        public static bool operator ==(Vector4 a, Vector4 b) { return (a - b).sqrMagnitude < 1E-10f; }
        public static bool operator !=(Vector4 a, Vector4 b) { return !(a == b); }
        public static implicit operator Vector4(Vector3 v) { return new Vector4(v.x, v.y, v.z, 0f); }
        public static implicit operator Vector3(Vector4 v) { return new Vector3(v.x, v.y, v.z); }
        public static implicit operator Vector4(Vector2 v) { return new Vector4(v.x, v.y, 0f, 0f); }
        public static implicit operator Vector2(Vector4 v) { return new Vector2(v.x, v.y); }

        /// <summary>
        /// Unity's Vector4.Equals compares each component exactly; in this stub Equals goes through
        /// ==, so vectors whose squared difference is under 1E-10 also count as equal.
        /// </summary>
        public override bool Equals(object other) { return other is Vector4 && this == (Vector4)other; }
        public override int GetHashCode() { return this.x.GetHashCode() ^ (this.y.GetHashCode() << 2) ^ (this.z.GetHashCode() >> 2) ^ (this.w.GetHashCode() >> 1); }
        public override string ToString() { return string.Format("({0:F1}, {1:F1}, {2:F1}, {3:F1})", this.x, this.y, this.z, this.w); }
    }

    [Serializable]
    public partial struct Quaternion
    {
        public float x;
        public float y;
        public float z;
        public float w;

        public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }

        public static Quaternion identity { get { return new Quaternion(0f, 0f, 0f, 1f); } }

        /// <summary>Angles in degrees; applied about z, then x, then y.</summary>
        public Vector3 eulerAngles
        {
            get
            {
                // Rotation matrix terms of this quaternion, then the z-x-y decomposition.
                float sinX = 2f * ((this.w * this.x) - (this.y * this.z));
                float angleX = Mathf.Abs(sinX) >= 1f ? Mathf.PI / 2f * Mathf.Sign(sinX) : Mathf.Asin(sinX);
                float angleY = Mathf.Atan2(2f * ((this.w * this.y) + (this.x * this.z)), 1f - (2f * ((this.x * this.x) + (this.y * this.y))));
                float angleZ = Mathf.Atan2(2f * ((this.w * this.z) + (this.x * this.y)), 1f - (2f * ((this.x * this.x) + (this.z * this.z))));
                return new Vector3(NormalizeAngle(angleX * Mathf.Rad2Deg), NormalizeAngle(angleY * Mathf.Rad2Deg), NormalizeAngle(angleZ * Mathf.Rad2Deg));
            }

            set
            {
                this = Euler(value);
            }
        }

        public static Quaternion Euler(float x, float y, float z)
        {
            return AngleAxis(y, Vector3.up) * AngleAxis(x, Vector3.right) * AngleAxis(z, Vector3.forward);
        }

        public static Quaternion Euler(Vector3 euler) { return Euler(euler.x, euler.y, euler.z); }

        public static Quaternion AngleAxis(float angle, Vector3 axis)
        {
            Vector3 unit = axis.normalized;
            float half = angle * Mathf.Deg2Rad * 0.5f;
            float sine = Mathf.Sin(half);
            return new Quaternion(unit.x * sine, unit.y * sine, unit.z * sine, Mathf.Cos(half));
        }

        public static Quaternion Inverse(Quaternion rotation)
        {
            float square = Dot(rotation, rotation);
            return square > 0f ? new Quaternion(-rotation.x / square, -rotation.y / square, -rotation.z / square, rotation.w / square) : identity;
        }

        public static float Dot(Quaternion a, Quaternion b) { return (a.x * b.x) + (a.y * b.y) + (a.z * b.z) + (a.w * b.w); }

        public static float Angle(Quaternion a, Quaternion b)
        {
            float dot = Mathf.Min(Mathf.Abs(Dot(a, b)), 1f);
            return dot > 0.999999f ? 0f : Mathf.Acos(dot) * 2f * Mathf.Rad2Deg;
        }

        public static Quaternion LookRotation(Vector3 forward) { return LookRotation(forward, Vector3.up); }

        public static Quaternion LookRotation(Vector3 forward, Vector3 upwards)
        {
            Vector3 axisZ = forward.normalized;
            if (axisZ.sqrMagnitude < 1E-10f)
            {
                return identity;
            }

            Vector3 axisX = Vector3.Cross(upwards, axisZ).normalized;
            if (axisX.sqrMagnitude < 1E-10f)
            {
                axisX = Vector3.Cross(Mathf.Abs(axisZ.y) < 0.9f ? Vector3.up : Vector3.right, axisZ).normalized;
            }

            Vector3 axisY = Vector3.Cross(axisZ, axisX);
            return FromAxes(axisX, axisY, axisZ);
        }

        public static Quaternion Slerp(Quaternion a, Quaternion b, float t) { return SlerpUnclamped(a, b, Mathf.Clamp01(t)); }

        public static Quaternion SlerpUnclamped(Quaternion a, Quaternion b, float t)
        {
            float cosine = Dot(a, b);
            if (cosine < 0f)
            {
                cosine = -cosine;
                b = new Quaternion(-b.x, -b.y, -b.z, -b.w);
            }

            float weightA = 1f - t;
            float weightB = t;
            if (cosine < 0.9995f)
            {
                float angle = Mathf.Acos(cosine);
                float sine = Mathf.Sin(angle);
                weightA = Mathf.Sin((1f - t) * angle) / sine;
                weightB = Mathf.Sin(t * angle) / sine;
            }

            return Normalize(new Quaternion((a.x * weightA) + (b.x * weightB), (a.y * weightA) + (b.y * weightB), (a.z * weightA) + (b.z * weightB), (a.w * weightA) + (b.w * weightB)));
        }

        public static Quaternion Lerp(Quaternion a, Quaternion b, float t)
        {
            t = Mathf.Clamp01(t);
            float sign = Dot(a, b) < 0f ? -1f : 1f;
            return Normalize(new Quaternion(a.x + (((sign * b.x) - a.x) * t), a.y + (((sign * b.y) - a.y) * t), a.z + (((sign * b.z) - a.z) * t), a.w + (((sign * b.w) - a.w) * t)));
        }

        public static Quaternion operator *(Quaternion a, Quaternion b)
        {
            return new Quaternion(
                (a.w * b.x) + (a.x * b.w) + (a.y * b.z) - (a.z * b.y),
                (a.w * b.y) + (a.y * b.w) + (a.z * b.x) - (a.x * b.z),
                (a.w * b.z) + (a.z * b.w) + (a.x * b.y) - (a.y * b.x),
                (a.w * b.w) - (a.x * b.x) - (a.y * b.y) - (a.z * b.z));
        }

        public static Vector3 operator *(Quaternion rotation, Vector3 point)
        {
            Vector3 axis = new Vector3(rotation.x, rotation.y, rotation.z);
            Vector3 cross = Vector3.Cross(axis, point) * 2f;
            return point + (cross * rotation.w) + Vector3.Cross(axis, cross);
        }

        public static bool operator ==(Quaternion a, Quaternion b) { return Dot(a, b) > 0.999999f; }
        public static bool operator !=(Quaternion a, Quaternion b) { return !(a == b); }

        public override bool Equals(object other) { return other is Quaternion && this.x.Equals(((Quaternion)other).x) && this.y.Equals(((Quaternion)other).y) && this.z.Equals(((Quaternion)other).z) && this.w.Equals(((Quaternion)other).w); }
        public override int GetHashCode() { return this.x.GetHashCode() ^ (this.y.GetHashCode() << 2) ^ (this.z.GetHashCode() >> 2) ^ (this.w.GetHashCode() >> 1); }
        public override string ToString() { return string.Format("({0:F1}, {1:F1}, {2:F1}, {3:F1})", this.x, this.y, this.z, this.w); }

        private static float NormalizeAngle(float degrees)
        {
            degrees %= 360f;
            return degrees < 0f ? degrees + 360f : degrees;
        }

        private static Quaternion Normalize(Quaternion value)
        {
            float length = Mathf.Sqrt(Dot(value, value));
            return length > 0f ? new Quaternion(value.x / length, value.y / length, value.z / length, value.w / length) : identity;
        }

        /// <summary>The rotation whose matrix has the given orthonormal columns.</summary>
        internal static Quaternion FromAxes(Vector3 axisX, Vector3 axisY, Vector3 axisZ)
        {
            float trace = axisX.x + axisY.y + axisZ.z;
            Quaternion result;
            if (trace > 0f)
            {
                float s = Mathf.Sqrt(trace + 1f) * 2f;
                result = new Quaternion((axisY.z - axisZ.y) / s, (axisZ.x - axisX.z) / s, (axisX.y - axisY.x) / s, 0.25f * s);
            }
            else if (axisX.x > axisY.y && axisX.x > axisZ.z)
            {
                float s = Mathf.Sqrt(1f + axisX.x - axisY.y - axisZ.z) * 2f;
                result = new Quaternion(0.25f * s, (axisY.x + axisX.y) / s, (axisZ.x + axisX.z) / s, (axisY.z - axisZ.y) / s);
            }
            else if (axisY.y > axisZ.z)
            {
                float s = Mathf.Sqrt(1f + axisY.y - axisX.x - axisZ.z) * 2f;
                result = new Quaternion((axisY.x + axisX.y) / s, 0.25f * s, (axisZ.y + axisY.z) / s, (axisZ.x - axisX.z) / s);
            }
            else
            {
                float s = Mathf.Sqrt(1f + axisZ.z - axisX.x - axisY.y) * 2f;
                result = new Quaternion((axisZ.x + axisX.z) / s, (axisZ.y + axisY.z) / s, 0.25f * s, (axisX.y - axisY.x) / s);
            }

            return Normalize(result);
        }
    }

    /// <summary>A column-major 4x4 matrix: mRC is row R, column C.</summary>
    [Serializable]
    public partial struct Matrix4x4
    {
        public float m00, m10, m20, m30;
        public float m01, m11, m21, m31;
        public float m02, m12, m22, m32;
        public float m03, m13, m23, m33;

        public static Matrix4x4 zero { get { return new Matrix4x4(); } }

        public static Matrix4x4 identity
        {
            get
            {
                Matrix4x4 result = new Matrix4x4();
                result.m00 = result.m11 = result.m22 = result.m33 = 1f;
                return result;
            }
        }

        public float this[int row, int column]
        {
            get { return this[row + (column * 4)]; }
            set { this[row + (column * 4)] = value; }
        }

        public float this[int index]
        {
            get
            {
                switch (index)
                {
                    case 0: return this.m00;
                    case 1: return this.m10;
                    case 2: return this.m20;
                    case 3: return this.m30;
                    case 4: return this.m01;
                    case 5: return this.m11;
                    case 6: return this.m21;
                    case 7: return this.m31;
                    case 8: return this.m02;
                    case 9: return this.m12;
                    case 10: return this.m22;
                    case 11: return this.m32;
                    case 12: return this.m03;
                    case 13: return this.m13;
                    case 14: return this.m23;
                    case 15: return this.m33;
                    default: throw new IndexOutOfRangeException();
                }
            }

            set
            {
                switch (index)
                {
                    case 0: this.m00 = value; break;
                    case 1: this.m10 = value; break;
                    case 2: this.m20 = value; break;
                    case 3: this.m30 = value; break;
                    case 4: this.m01 = value; break;
                    case 5: this.m11 = value; break;
                    case 6: this.m21 = value; break;
                    case 7: this.m31 = value; break;
                    case 8: this.m02 = value; break;
                    case 9: this.m12 = value; break;
                    case 10: this.m22 = value; break;
                    case 11: this.m32 = value; break;
                    case 12: this.m03 = value; break;
                    case 13: this.m13 = value; break;
                    case 14: this.m23 = value; break;
                    case 15: this.m33 = value; break;
                    default: throw new IndexOutOfRangeException();
                }
            }
        }

        public Vector4 GetColumn(int column) { return new Vector4(this[0, column], this[1, column], this[2, column], this[3, column]); }
        public Vector4 GetRow(int row) { return new Vector4(this[row, 0], this[row, 1], this[row, 2], this[row, 3]); }

        public void SetColumn(int column, Vector4 value)
        {
            this[0, column] = value.x;
            this[1, column] = value.y;
            this[2, column] = value.z;
            this[3, column] = value.w;
        }

        public void SetRow(int row, Vector4 value)
        {
            this[row, 0] = value.x;
            this[row, 1] = value.y;
            this[row, 2] = value.z;
            this[row, 3] = value.w;
        }

        public Matrix4x4 transpose
        {
            get
            {
                Matrix4x4 result = new Matrix4x4();
                for (int row = 0; row < 4; row++)
                {
                    for (int column = 0; column < 4; column++)
                    {
                        result[row, column] = this[column, row];
                    }
                }

                return result;
            }
        }

        /// <summary>The inverse by cofactors; the zero matrix where this one is singular.</summary>
        public Matrix4x4 inverse
        {
            get
            {
                // m is row-major: m[r * 4 + c] is this[r, c].
                float[] m = new float[16];
                for (int row = 0; row < 4; row++)
                {
                    for (int column = 0; column < 4; column++)
                    {
                        m[(row * 4) + column] = this[row, column];
                    }
                }

                float[] cofactors = new float[16];
                for (int row = 0; row < 4; row++)
                {
                    for (int column = 0; column < 4; column++)
                    {
                        float minor = Minor3(m, row, column);
                        cofactors[(row * 4) + column] = ((row + column) % 2 == 0) ? minor : -minor;
                    }
                }

                float determinant = 0f;
                for (int column = 0; column < 4; column++)
                {
                    determinant += m[column] * cofactors[column];
                }

                Matrix4x4 result = new Matrix4x4();
                if (determinant == 0f)
                {
                    return result;
                }

                for (int row = 0; row < 4; row++)
                {
                    for (int column = 0; column < 4; column++)
                    {
                        // The inverse is the transposed cofactor matrix over the determinant.
                        result[row, column] = cofactors[(column * 4) + row] / determinant;
                    }
                }

                return result;
            }
        }

        public static Matrix4x4 Translate(Vector3 vector)
        {
            Matrix4x4 result = identity;
            result.m03 = vector.x;
            result.m13 = vector.y;
            result.m23 = vector.z;
            return result;
        }

        public static Matrix4x4 Scale(Vector3 vector)
        {
            Matrix4x4 result = identity;
            result.m00 = vector.x;
            result.m11 = vector.y;
            result.m22 = vector.z;
            return result;
        }

        public static Matrix4x4 TRS(Vector3 position, Quaternion rotation, Vector3 scale)
        {
            Vector3 axisX = rotation * new Vector3(scale.x, 0f, 0f);
            Vector3 axisY = rotation * new Vector3(0f, scale.y, 0f);
            Vector3 axisZ = rotation * new Vector3(0f, 0f, scale.z);
            Matrix4x4 result = identity;
            result.SetColumn(0, new Vector4(axisX.x, axisX.y, axisX.z, 0f));
            result.SetColumn(1, new Vector4(axisY.x, axisY.y, axisY.z, 0f));
            result.SetColumn(2, new Vector4(axisZ.x, axisZ.y, axisZ.z, 0f));
            result.SetColumn(3, new Vector4(position.x, position.y, position.z, 1f));
            return result;
        }

        public static Matrix4x4 Ortho(float left, float right, float bottom, float top, float zNear, float zFar)
        {
            Matrix4x4 result = identity;
            result.m00 = 2f / (right - left);
            result.m11 = 2f / (top - bottom);
            result.m22 = -2f / (zFar - zNear);
            result.m03 = -(right + left) / (right - left);
            result.m13 = -(top + bottom) / (top - bottom);
            result.m23 = -(zFar + zNear) / (zFar - zNear);
            return result;
        }

        public Vector3 MultiplyPoint(Vector3 point)
        {
            Vector3 result = this.MultiplyPoint3x4(point);
            float w = (this.m30 * point.x) + (this.m31 * point.y) + (this.m32 * point.z) + this.m33;
            // Unity divides by w without a check, so a point whose w is 0 comes out infinite or
            // NaN there; in this stub such a point is returned undivided.
            return w != 0f ? result / w : result;
        }

        public Vector3 MultiplyPoint3x4(Vector3 point)
        {
            return new Vector3(
                (this.m00 * point.x) + (this.m01 * point.y) + (this.m02 * point.z) + this.m03,
                (this.m10 * point.x) + (this.m11 * point.y) + (this.m12 * point.z) + this.m13,
                (this.m20 * point.x) + (this.m21 * point.y) + (this.m22 * point.z) + this.m23);
        }

        public Vector3 MultiplyVector(Vector3 vector)
        {
            return new Vector3(
                (this.m00 * vector.x) + (this.m01 * vector.y) + (this.m02 * vector.z),
                (this.m10 * vector.x) + (this.m11 * vector.y) + (this.m12 * vector.z),
                (this.m20 * vector.x) + (this.m21 * vector.y) + (this.m22 * vector.z));
        }

        public static Matrix4x4 operator *(Matrix4x4 a, Matrix4x4 b)
        {
            Matrix4x4 result = new Matrix4x4();
            for (int row = 0; row < 4; row++)
            {
                for (int column = 0; column < 4; column++)
                {
                    float sum = 0f;
                    for (int k = 0; k < 4; k++)
                    {
                        sum += a[row, k] * b[k, column];
                    }

                    result[row, column] = sum;
                }
            }

            return result;
        }

        public static Vector4 operator *(Matrix4x4 a, Vector4 v)
        {
            return new Vector4(Vector4.Dot(a.GetRow(0), v), Vector4.Dot(a.GetRow(1), v), Vector4.Dot(a.GetRow(2), v), Vector4.Dot(a.GetRow(3), v));
        }

        /// <summary>
        /// In this stub every element must match exactly; Unity's == compares the four columns with
        /// Vector4's ==, so tiny differences under its tolerance still count as equal.
        /// </summary>
        public static bool operator ==(Matrix4x4 a, Matrix4x4 b)
        {
            for (int index = 0; index < 16; index++)
            {
                if (a[index] != b[index])
                {
                    return false;
                }
            }

            return true;
        }

        public static bool operator !=(Matrix4x4 a, Matrix4x4 b) { return !(a == b); }

        public override bool Equals(object other) { return other is Matrix4x4 && this == (Matrix4x4)other; }
        public override int GetHashCode() { return this.GetColumn(0).GetHashCode() ^ (this.GetColumn(1).GetHashCode() << 2) ^ (this.GetColumn(2).GetHashCode() >> 2) ^ (this.GetColumn(3).GetHashCode() >> 1); }

        public override string ToString()
        {
            return string.Format("{0}\n{1}\n{2}\n{3}", this.GetRow(0), this.GetRow(1), this.GetRow(2), this.GetRow(3));
        }

        private static float Minor3(float[] m, int skipRow, int skipColumn)
        {
            float[] sub = new float[9];
            int index = 0;
            for (int row = 0; row < 4; row++)
            {
                if (row == skipRow)
                {
                    continue;
                }

                for (int column = 0; column < 4; column++)
                {
                    if (column != skipColumn)
                    {
                        sub[index++] = m[(row * 4) + column];
                    }
                }
            }

            return (sub[0] * ((sub[4] * sub[8]) - (sub[5] * sub[7]))) - (sub[1] * ((sub[3] * sub[8]) - (sub[5] * sub[6]))) + (sub[2] * ((sub[3] * sub[7]) - (sub[4] * sub[6])));
        }
    }

    [Serializable]
    public partial struct Color
    {
        public float r;
        public float g;
        public float b;
        public float a;

        public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public Color(float r, float g, float b) : this(r, g, b, 1f) { }

        public static Color white { get { return new Color(1f, 1f, 1f, 1f); } }
        public static Color black { get { return new Color(0f, 0f, 0f, 1f); } }
        public static Color red { get { return new Color(1f, 0f, 0f, 1f); } }
        public static Color green { get { return new Color(0f, 1f, 0f, 1f); } }
        public static Color blue { get { return new Color(0f, 0f, 1f, 1f); } }
        public static Color yellow { get { return new Color(1f, 0.92156863f, 0.015686275f, 1f); } }
        public static Color cyan { get { return new Color(0f, 1f, 1f, 1f); } }
        public static Color magenta { get { return new Color(1f, 0f, 1f, 1f); } }
        public static Color gray { get { return new Color(0.5f, 0.5f, 0.5f, 1f); } }
        public static Color grey { get { return gray; } }
        public static Color clear { get { return new Color(0f, 0f, 0f, 0f); } }

        public float grayscale { get { return (0.299f * this.r) + (0.587f * this.g) + (0.114f * this.b); } }

        public static Color Lerp(Color a, Color b, float t)
        {
            t = Mathf.Clamp01(t);
            return new Color(a.r + ((b.r - a.r) * t), a.g + ((b.g - a.g) * t), a.b + ((b.b - a.b) * t), a.a + ((b.a - a.a) * t));
        }

        public static Color operator +(Color a, Color b) { return new Color(a.r + b.r, a.g + b.g, a.b + b.b, a.a + b.a); }
        public static Color operator -(Color a, Color b) { return new Color(a.r - b.r, a.g - b.g, a.b - b.b, a.a - b.a); }
        public static Color operator *(Color a, Color b) { return new Color(a.r * b.r, a.g * b.g, a.b * b.b, a.a * b.a); }
        public static Color operator *(Color a, float d) { return new Color(a.r * d, a.g * d, a.b * d, a.a * d); }
        public static Color operator *(float d, Color a) { return a * d; }
        public static Color operator /(Color a, float d) { return new Color(a.r / d, a.g / d, a.b / d, a.a / d); }
        public static bool operator ==(Color a, Color b) { return (Vector4)a == (Vector4)b; }
        public static bool operator !=(Color a, Color b) { return !(a == b); }
        public static implicit operator Vector4(Color c) { return new Vector4(c.r, c.g, c.b, c.a); }
        public static implicit operator Color(Vector4 v) { return new Color(v.x, v.y, v.z, v.w); }

        /// <summary>
        /// Through the Vector4 Equals above, colors count as equal here when their squared
        /// difference is under 1E-10; Unity's Color.Equals compares the four channels exactly.
        /// </summary>
        public override bool Equals(object other) { return other is Color && ((Vector4)this).Equals((Vector4)(Color)other); }
        public override int GetHashCode() { return ((Vector4)this).GetHashCode(); }
        public override string ToString() { return string.Format("RGBA({0:F3}, {1:F3}, {2:F3}, {3:F3})", this.r, this.g, this.b, this.a); }
    }

    [Serializable]
    public partial struct Color32
    {
        public byte r;
        public byte g;
        public byte b;
        public byte a;

        public Color32(byte r, byte g, byte b, byte a) { this.r = r; this.g = g; this.b = b; this.a = a; }

        public static implicit operator Color32(Color c)
        {
            return new Color32(ToByte(c.r), ToByte(c.g), ToByte(c.b), ToByte(c.a));
        }

        public static implicit operator Color(Color32 c) { return new Color(c.r / 255f, c.g / 255f, c.b / 255f, c.a / 255f); }

        public static Color32 Lerp(Color32 a, Color32 b, float t)
        {
            t = Mathf.Clamp01(t);
            return new Color32((byte)(a.r + ((b.r - a.r) * t)), (byte)(a.g + ((b.g - a.g) * t)), (byte)(a.b + ((b.b - a.b) * t)), (byte)(a.a + ((b.a - a.a) * t)));
        }

        public override string ToString() { return string.Format("RGBA({0}, {1}, {2}, {3})", this.r, this.g, this.b, this.a); }

        private static byte ToByte(float value) { return (byte)Mathf.RoundToInt(Mathf.Clamp01(value) * 255f); }
    }

    [Serializable]
    public partial struct Rect
    {
        private float left;
        private float top;
        private float rectWidth;
        private float rectHeight;

        public Rect(float x, float y, float width, float height) { this.left = x; this.top = y; this.rectWidth = width; this.rectHeight = height; }
        public Rect(Vector2 position, Vector2 size) : this(position.x, position.y, size.x, size.y) { }
        public Rect(Rect source) : this(source.x, source.y, source.width, source.height) { }

        public static Rect zero { get { return new Rect(0f, 0f, 0f, 0f); } }

        public float x { get { return this.left; } set { this.left = value; } }
        public float y { get { return this.top; } set { this.top = value; } }
        public float width { get { return this.rectWidth; } set { this.rectWidth = value; } }
        public float height { get { return this.rectHeight; } set { this.rectHeight = value; } }

        public Vector2 position { get { return new Vector2(this.left, this.top); } set { this.left = value.x; this.top = value.y; } }
        public Vector2 size { get { return new Vector2(this.rectWidth, this.rectHeight); } set { this.rectWidth = value.x; this.rectHeight = value.y; } }

        public Vector2 center
        {
            get { return new Vector2(this.left + (this.rectWidth / 2f), this.top + (this.rectHeight / 2f)); }
            set { this.left = value.x - (this.rectWidth / 2f); this.top = value.y - (this.rectHeight / 2f); }
        }

        public Vector2 min { get { return new Vector2(this.xMin, this.yMin); } }
        public Vector2 max { get { return new Vector2(this.xMax, this.yMax); } }

        public float xMin { get { return Mathf.Min(this.left, this.left + this.rectWidth); } set { float oldMax = this.xMax; this.left = value; this.rectWidth = oldMax - value; } }
        public float yMin { get { return Mathf.Min(this.top, this.top + this.rectHeight); } set { float oldMax = this.yMax; this.top = value; this.rectHeight = oldMax - value; } }
        public float xMax { get { return Mathf.Max(this.left, this.left + this.rectWidth); } set { this.rectWidth = value - this.left; } }
        public float yMax { get { return Mathf.Max(this.top, this.top + this.rectHeight); } set { this.rectHeight = value - this.top; } }

        public static Rect MinMaxRect(float xmin, float ymin, float xmax, float ymax) { return new Rect(xmin, ymin, xmax - xmin, ymax - ymin); }

        /// <summary>Minimum edges included, maximum edges excluded.</summary>
        public bool Contains(Vector2 point)
        {
            return point.x >= this.xMin && point.x < this.xMax && point.y >= this.yMin && point.y < this.yMax;
        }

        public bool Contains(Vector3 point) { return this.Contains((Vector2)point); }

        public bool Overlaps(Rect other)
        {
            return other.xMax > this.xMin && other.xMin < this.xMax && other.yMax > this.yMin && other.yMin < this.yMax;
        }

        public static bool operator ==(Rect a, Rect b) { return a.x == b.x && a.y == b.y && a.width == b.width && a.height == b.height; }
        public static bool operator !=(Rect a, Rect b) { return !(a == b); }

        public override bool Equals(object other) { return other is Rect && this == (Rect)other; }
        public override int GetHashCode() { return this.x.GetHashCode() ^ (this.width.GetHashCode() << 2) ^ (this.y.GetHashCode() >> 2) ^ (this.height.GetHashCode() >> 1); }
        public override string ToString() { return string.Format("(x:{0:F2}, y:{1:F2}, width:{2:F2}, height:{3:F2})", this.x, this.y, this.width, this.height); }
    }

    [Serializable]
    public partial class RectOffset
    {
        public RectOffset() { }
        public RectOffset(int left, int right, int top, int bottom) { this.left = left; this.right = right; this.top = top; this.bottom = bottom; }

        // Serialized, so that Instantiate copies them.
        [field: SerializeField] public int left { get; set; }
        [field: SerializeField] public int right { get; set; }
        [field: SerializeField] public int top { get; set; }
        [field: SerializeField] public int bottom { get; set; }
        public int horizontal { get { return this.left + this.right; } }
        public int vertical { get { return this.top + this.bottom; } }

        public Rect Add(Rect rect) { return Rect.MinMaxRect(rect.xMin - this.left, rect.yMin - this.top, rect.xMax + this.right, rect.yMax + this.bottom); }
        public Rect Remove(Rect rect) { return Rect.MinMaxRect(rect.xMin + this.left, rect.yMin + this.top, rect.xMax - this.right, rect.yMax - this.bottom); }

        public override string ToString() { return string.Format("RectOffset (l:{0} r:{1} t:{2} b:{3})", this.left, this.right, this.top, this.bottom); }
    }

    [Serializable]
    public partial struct Keyframe
    {
        public Keyframe(float time, float value) : this(time, value, 0f, 0f) { }

        public Keyframe(float time, float value, float inTangent, float outTangent) : this()
        {
            this.time = time;
            this.value = value;
            this.inTangent = inTangent;
            this.outTangent = outTangent;
        }

        public float time { get; set; }
        public float value { get; set; }
        public float inTangent { get; set; }
        public float outTangent { get; set; }
        public int tangentMode { get; set; }
    }

    public enum WrapMode
    {
        Once = 1,
        Loop = 2,
        PingPong = 4,
        Default = 0,
        ClampForever = 8,
        Clamp = 1,
    }

    /// <summary>Keys kept sorted by time; evaluated by cubic Hermite segments with the keys' tangents.</summary>
    [Serializable]
    public partial class AnimationCurve
    {
        [SerializeField]
        private List<Keyframe> keyList = new List<Keyframe>();

        public AnimationCurve(params Keyframe[] keys)
        {
            this.keys = keys;
        }

        public AnimationCurve() { }

        public Keyframe[] keys
        {
            get
            {
                return this.keyList.ToArray();
            }

            set
            {
                this.keyList.Clear();
                if (value != null)
                {
                    this.keyList.AddRange(value);
                    this.keyList.Sort((left, right) => left.time.CompareTo(right.time));
                }
            }
        }

        public int length { get { return this.keyList.Count; } }

        public Keyframe this[int index] { get { return this.keyList[index]; } }

        public WrapMode preWrapMode { get; set; }
        public WrapMode postWrapMode { get; set; }

        public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            float tangent = timeEnd != timeStart ? (valueEnd - valueStart) / (timeEnd - timeStart) : 0f;
            return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, tangent), new Keyframe(timeEnd, valueEnd, tangent, 0f));
        }

        public static AnimationCurve EaseInOut(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, 0f), new Keyframe(timeEnd, valueEnd, 0f, 0f));
        }

        /// <summary>Adds a key unless one already stands at that time; returns its index, or -1.</summary>
        public int AddKey(Keyframe key)
        {
            int index = 0;
            while (index < this.keyList.Count && this.keyList[index].time < key.time)
            {
                index++;
            }

            if (index < this.keyList.Count && this.keyList[index].time == key.time)
            {
                return -1;
            }

            this.keyList.Insert(index, key);
            return index;
        }

        public int AddKey(float time, float value) { return this.AddKey(new Keyframe(time, value)); }

        public void RemoveKey(int index) { this.keyList.RemoveAt(index); }

        public int MoveKey(int index, Keyframe key)
        {
            this.keyList.RemoveAt(index);
            return this.AddKey(key);
        }

        public float Evaluate(float time)
        {
            int count = this.keyList.Count;
            if (count == 0)
            {
                return 0f;
            }

            Keyframe first = this.keyList[0];
            Keyframe last = this.keyList[count - 1];
            // This stub ignores preWrapMode and postWrapMode: any time before the first key gives
            // the first key's value, and any time after the last gives the last key's value. In
            // Unity, Loop and PingPong wrap modes repeat the curve outside its key range.
            if (count == 1 || time <= first.time)
            {
                return first.value;
            }

            if (time >= last.time)
            {
                return last.value;
            }

            int next = 1;
            while (this.keyList[next].time < time)
            {
                next++;
            }

            Keyframe from = this.keyList[next - 1];
            Keyframe to = this.keyList[next];
            float span = to.time - from.time;
            float t = (time - from.time) / span;
            // Hermite spline in Horner form, so a segment whose tangents match its slope stays exactly linear.
            float m0 = span * from.outTangent;
            float m1 = span * to.inTangent;
            float delta = to.value - from.value;
            float c2 = (3f * delta) - (2f * m0) - m1;
            float c3 = m0 + m1 - (2f * delta);
            return from.value + (t * (m0 + (t * (c2 + (t * c3)))));
        }
    }
}
