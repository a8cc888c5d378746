// Part of the stand-in for the Unity engine: the value types and their math (vectors, quaternion, matrix, colors, rectangles, curves).
namespace UnityEngine
{
    using System;
    using System.Collections.Generic;

    public static partial class Mathf
    {
        public const float PI = (float)Math.PI;
        public const float Infinity = float.PositiveInfinity;
        public const float Deg2Rad = PI / 180f;
        public const float Rad2Deg = 180f / PI;

        public static float Abs(float f) { return Math.Abs(f); }
        public static float Sin(float f) { return (float)Math.Sin(f); }
        public static float Cos(float f) { return (float)Math.Cos(f); }
        public static float Acos(float f) { return (float)Math.Acos(f); }
        public static float Atan2(float y, float x) { return (float)Math.Atan2(y, x); }
        public static float Sqrt(float f) { return (float)Math.Sqrt(f); }
        public static float Pow(float f, float p) { return (float)Math.Pow(f, p); }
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
        public static float Repeat(float t, float length) { return Clamp(t - (Floor(t / length) * length), 0f, length); }

        public static float DeltaAngle(float current, float target)
        {
            float delta = Repeat(target - current, 360f);
            return delta > 180f ? delta - 360f : delta;
        }
    }

    public static partial class Random
    {
        private static System.Random generator = new System.Random();

        public static float value
        {
            get { return (float)generator.NextDouble(); }
        }

        /// <summary>Integer range: min included, max excluded.</summary>
        public static int Range(int min, int max) { return max > min ? generator.Next(min, max) : min; }

        /// <summary>Float range: both ends included.</summary>
        public static float Range(float min, float max) { return min + ((float)generator.NextDouble() * (max - min)); }
    }

    [Serializable]
    public partial struct Vector2
    {
        public float x;
        public float y;

        public Vector2(float x, float y) { this.x = x; this.y = y; }

        public static Vector2 zero { get { return new Vector2(0f, 0f); } }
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

        public static Vector3 zero { get { return new Vector3(0f, 0f, 0f); } }
        public static Vector3 one { get { return new Vector3(1f, 1f, 1f); } }
        public static Vector3 up { get { return new Vector3(0f, 1f, 0f); } }
        public static Vector3 right { get { return new Vector3(1f, 0f, 0f); } }
        public static Vector3 forward { get { return new Vector3(0f, 0f, 1f); } }

        public float sqrMagnitude { get { return Dot(this, this); } }
        public float magnitude { get { return Mathf.Sqrt(this.sqrMagnitude); } }
        public Vector3 normalized { get { return Normalize(this); } }

        public static Vector3 Normalize(Vector3 value)
        {
            float length = value.magnitude;
            return length > 1E-05f ? value / length : zero;
        }

        public static float Dot(Vector3 a, Vector3 b) { return (a.x * b.x) + (a.y * b.y) + (a.z * b.z); }
        public static Vector3 Cross(Vector3 a, Vector3 b) { return new Vector3((a.y * b.z) - (a.z * b.y), (a.z * b.x) - (a.x * b.z), (a.x * b.y) - (a.y * b.x)); }
        public static float Distance(Vector3 a, Vector3 b) { return (a - b).magnitude; }

        /// <summary>The angle between the two, in degrees.</summary>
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

        public override bool Equals(object other) { return other is Vector3 && this.x.Equals(((Vector3)other).x) && this.y.Equals(((Vector3)other).y) && this.z.Equals(((Vector3)other).z); }
        public override int GetHashCode() { return this.x.GetHashCode() ^ (this.y.GetHashCode() << 2) ^ (this.z.GetHashCode() >> 2); }
        public override string ToString() { return string.Format("({0:F1}, {1:F1}, {2:F1})", this.x, this.y, this.z); }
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

        /// <summary>The rotation that turns the z axis to <paramref name="forward"/>, the y axis as near to <paramref name="upwards"/> as it can.</summary>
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
                axisX = Vector3.Cross(Mathf.Abs(axisZ.y) < 0.9f ? Vector3.up : Vector3.forward, axisZ).normalized;
            }

            Vector3 axisY = Vector3.Cross(axisZ, axisX);

            // The quaternion of the rotation matrix whose columns are the three axes.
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

        /// <summary>Spherical interpolation along the shorter arc; t is clamped to [0, 1].</summary>
        public static Quaternion Slerp(Quaternion a, Quaternion b, float t)
        {
            t = Mathf.Clamp01(t);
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
                float sine = Mathf.Sqrt(1f - (cosine * cosine));
                weightA = Mathf.Sin((1f - t) * angle) / sine;
                weightB = Mathf.Sin(t * angle) / sine;
            }

            return Normalize(new Quaternion((a.x * weightA) + (b.x * weightB), (a.y * weightA) + (b.y * weightB), (a.z * weightA) + (b.z * weightB), (a.w * weightA) + (b.w * weightB)));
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

        public override bool Equals(object other) { return other is Quaternion && this.x.Equals(((Quaternion)other).x) && this.y.Equals(((Quaternion)other).y) && this.z.Equals(((Quaternion)other).z) && this.w.Equals(((Quaternion)other).w); }
        public override int GetHashCode() { return this.x.GetHashCode() ^ (this.y.GetHashCode() << 2) ^ (this.z.GetHashCode() >> 2) ^ (this.w.GetHashCode() >> 1); }
        public override string ToString() { return string.Format("({0:F1}, {1:F1}, {2:F1}, {3:F1})", this.x, this.y, this.z, this.w); }

        internal static Quaternion Inverse(Quaternion rotation)
        {
            float square = Dot(rotation, rotation);
            return square > 0f ? new Quaternion(-rotation.x / square, -rotation.y / square, -rotation.z / square, rotation.w / square) : identity;
        }

        private static float Dot(Quaternion a, Quaternion b) { return (a.x * b.x) + (a.y * b.y) + (a.z * b.z) + (a.w * b.w); }

        private static Quaternion Normalize(Quaternion value)
        {
            float length = Mathf.Sqrt(Dot(value, value));
            return length > 0f ? new Quaternion(value.x / length, value.y / length, value.z / length, value.w / length) : identity;
        }
    }

    /// <summary>A 4x4 matrix: this[row, column].</summary>
    [Serializable]
    public partial struct Matrix4x4
    {
        public float m00, m10, m20, m30;
        public float m01, m11, m21, m31;
        public float m02, m12, m22, m32;
        public float m03, m13, m23, m33;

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
            get
            {
                switch (row + (column * 4))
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
                switch (row + (column * 4))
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

        /// <summary>The inverse by cofactors; the zero matrix where this one is singular.</summary>
        public Matrix4x4 inverse
        {
            get
            {
                Matrix4x4 cofactors = new Matrix4x4();
                for (int row = 0; row < 4; row++)
                {
                    for (int column = 0; column < 4; column++)
                    {
                        float minor = this.Minor(row, column);
                        cofactors[row, column] = ((row + column) % 2 == 0) ? minor : -minor;
                    }
                }

                float determinant = 0f;
                for (int column = 0; column < 4; column++)
                {
                    determinant += this[0, column] * cofactors[0, column];
                }

                Matrix4x4 result = new Matrix4x4();
                for (int row = 0; row < 4 && determinant != 0f; row++)
                {
                    for (int column = 0; column < 4; column++)
                    {
                        result[row, column] = cofactors[column, row] / determinant;
                    }
                }

                return result;
            }
        }

        /// <summary>Scales, then rotates, then translates.</summary>
        public static Matrix4x4 TRS(Vector3 position, Quaternion rotation, Vector3 scale)
        {
            Vector3[] axes = { rotation * new Vector3(scale.x, 0f, 0f), rotation * new Vector3(0f, scale.y, 0f), rotation * new Vector3(0f, 0f, scale.z), position };
            Matrix4x4 result = identity;
            for (int column = 0; column < 4; column++)
            {
                result[0, column] = axes[column].x;
                result[1, column] = axes[column].y;
                result[2, column] = axes[column].z;
            }

            return result;
        }

        public Vector3 MultiplyPoint3x4(Vector3 point)
        {
            return new Vector3(
                (this.m00 * point.x) + (this.m01 * point.y) + (this.m02 * point.z) + this.m03,
                (this.m10 * point.x) + (this.m11 * point.y) + (this.m12 * point.z) + this.m13,
                (this.m20 * point.x) + (this.m21 * point.y) + (this.m22 * point.z) + this.m23);
        }

        public static Matrix4x4 operator *(Matrix4x4 a, Matrix4x4 b)
        {
            Matrix4x4 result = new Matrix4x4();
            for (int row = 0; row < 4; row++)
            {
                for (int column = 0; column < 4; column++)
                {
                    for (int k = 0; k < 4; k++)
                    {
                        result[row, column] += a[row, k] * b[k, column];
                    }
                }
            }

            return result;
        }

        public override bool Equals(object other)
        {
            for (int index = 0; other is Matrix4x4 && index < 16; index++)
            {
                if (this[index % 4, index / 4] != ((Matrix4x4)other)[index % 4, index / 4])
                {
                    return false;
                }
            }

            return other is Matrix4x4;
        }

        public override int GetHashCode() { return this.m00.GetHashCode() ^ (this.m11.GetHashCode() << 2) ^ (this.m22.GetHashCode() >> 2) ^ (this.m03.GetHashCode() >> 1); }

        /// <summary>The determinant of the 3x3 matrix left when the row and the column are struck out.</summary>
        private float Minor(int skipRow, int skipColumn)
        {
            float[] sub = new float[9];
            int index = 0;
            for (int row = 0; row < 4; row++)
            {
                for (int column = 0; column < 4 && row != skipRow; column++)
                {
                    if (column != skipColumn)
                    {
                        sub[index++] = this[row, column];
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
        public static Color clear { get { return new Color(0f, 0f, 0f, 0f); } }

        public static bool operator ==(Color a, Color b) { return a.r == b.r && a.g == b.g && a.b == b.b && a.a == b.a; }
        public static bool operator !=(Color a, Color b) { return !(a == b); }

        public override bool Equals(object other) { return other is Color && this == (Color)other; }
        public override int GetHashCode() { return this.r.GetHashCode() ^ (this.g.GetHashCode() << 2) ^ (this.b.GetHashCode() >> 2) ^ (this.a.GetHashCode() >> 1); }
        public override string ToString() { return string.Format("RGBA({0:F3}, {1:F3}, {2:F3}, {3:F3})", this.r, this.g, this.b, this.a); }
    }

    /// <summary>A color of four bytes; it converts to and from Color.</summary>
    [Serializable]
    public partial struct Color32
    {
        public byte r;
        public byte g;
        public byte b;
        public byte a;

        public Color32(byte r, byte g, byte b, byte a) { this.r = r; this.g = g; this.b = b; this.a = a; }

        public static implicit operator Color32(Color c) { return new Color32(ToByte(c.r), ToByte(c.g), ToByte(c.b), ToByte(c.a)); }
        public static implicit operator Color(Color32 c) { return new Color(c.r / 255f, c.g / 255f, c.b / 255f, c.a / 255f); }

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

        public float x { get { return this.left; } set { this.left = value; } }
        public float y { get { return this.top; } set { this.top = value; } }
        public float width { get { return this.rectWidth; } set { this.rectWidth = value; } }
        public float height { get { return this.rectHeight; } set { this.rectHeight = value; } }

        /// <summary>Setting a minimum edge moves it and keeps the maximum edge where it was.</summary>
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

        public override bool Equals(object other)
        {
            return other is Rect && this.x == ((Rect)other).x && this.y == ((Rect)other).y && this.width == ((Rect)other).width && this.height == ((Rect)other).height;
        }

        public override int GetHashCode() { return this.x.GetHashCode() ^ (this.width.GetHashCode() << 2) ^ (this.y.GetHashCode() >> 2) ^ (this.height.GetHashCode() >> 1); }
        public override string ToString() { return string.Format("(x:{0}, y:{1}, width:{2}, height:{3})", this.x, this.y, this.width, this.height); }
    }

    [Serializable]
    public partial class RectOffset
    {
        [field: SerializeField]
        public int left { get; set; }

        [field: SerializeField]
        public int right { get; set; }

        [field: SerializeField]
        public int top { get; set; }

        [field: SerializeField]
        public int bottom { get; set; }
    }

    [Serializable]
    public partial struct Keyframe
    {
        public Keyframe(float time, float value) : this(time, value, 0f, 0f) { }

        public Keyframe(float time, float value, float inTangent, float outTangent)
            : this()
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

        /// <summary>How the editor smooths the tangents; evaluation reads the tangents alone.</summary>
        public int tangentMode { get; set; }
    }

    /// <summary>Keys kept sorted by time; evaluated by cubic Hermite segments with the keys' tangents, clamped at both ends.</summary>
    [Serializable]
    public partial class AnimationCurve
    {
        [SerializeField]
        private List<Keyframe> keyList = new List<Keyframe>();

        /// <summary>An empty curve; XML serialization needs this constructor.</summary>
        public AnimationCurve()
        {
        }

        public AnimationCurve(params Keyframe[] keys)
        {
            this.keys = keys;
        }

        public Keyframe[] keys
        {
            get
            {
                return this.keyList.ToArray();
            }

            set
            {
                this.keyList = new List<Keyframe>(value ?? new Keyframe[0]);
                this.keyList.Sort((left, right) => left.time.CompareTo(right.time));
            }
        }

        public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            float tangent = timeEnd != timeStart ? (valueEnd - valueStart) / (timeEnd - timeStart) : 0f;
            return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, tangent), new Keyframe(timeEnd, valueEnd, tangent, 0f));
        }

        /// <summary>Replaces the key at that index; the keys are sorted again. Returns the key's new index.</summary>
        public int MoveKey(int index, Keyframe key)
        {
            this.keyList[index] = key;
            this.keys = this.keyList.ToArray();
            return this.keyList.IndexOf(key);
        }

        public float Evaluate(float time)
        {
            int count = this.keyList.Count;
            if (count == 0)
            {
                return 0f;
            }

            if (count == 1 || time <= this.keyList[0].time)
            {
                return this.keyList[0].value;
            }

            if (time >= this.keyList[count - 1].time)
            {
                return this.keyList[count - 1].value;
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
