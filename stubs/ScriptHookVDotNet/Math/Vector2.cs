// Stand-in for the game's script-hook API (GTA.Math.Vector2): a plain 2D vector.
using System;
using System.Globalization;

namespace GTA.Math
{
    public struct Vector2 : IEquatable<Vector2>
    {
        public float X;
        public float Y;

        public Vector2(float x, float y) { X = x; Y = y; }

        public static Vector2 Zero => new Vector2(0f, 0f);

        public float Length() => (float)System.Math.Sqrt(X * X + Y * Y);
        public float LengthSquared() => X * X + Y * Y;
        public float DistanceTo(Vector2 position) => (position - this).Length();
        public static float Distance(Vector2 a, Vector2 b) => (a - b).Length();

        public static Vector2 operator +(Vector2 a, Vector2 b) => new Vector2(a.X + b.X, a.Y + b.Y);
        public static Vector2 operator -(Vector2 a, Vector2 b) => new Vector2(a.X - b.X, a.Y - b.Y);
        public static Vector2 operator *(Vector2 a, float s) => new Vector2(a.X * s, a.Y * s);
        public static bool operator ==(Vector2 a, Vector2 b) => a.Equals(b);
        public static bool operator !=(Vector2 a, Vector2 b) => !a.Equals(b);

        public static explicit operator Vector3(Vector2 v) => new Vector3(v.X, v.Y, 0f);

        public bool Equals(Vector2 other) => X == other.X && Y == other.Y;
        public override bool Equals(object obj) => obj is Vector2 v && Equals(v);
        public override int GetHashCode() => X.GetHashCode() ^ (Y.GetHashCode() * 397);
        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "X:{0} Y:{1}", X, Y);
    }
}
