// Stand-in for the game's script-hook API (GTA.Math.Vector3): a plain 3D vector with real math.
using System;
using System.Globalization;

namespace GTA.Math
{
    public struct Vector3 : IEquatable<Vector3>
    {
        public float X;
        public float Y;
        public float Z;

        public Vector3(float x, float y, float z) { X = x; Y = y; Z = z; }

        public static Vector3 Zero => new Vector3(0f, 0f, 0f);

        public float Length() => (float)System.Math.Sqrt(X * X + Y * Y + Z * Z);
        public float LengthSquared() => X * X + Y * Y + Z * Z;

        public float DistanceTo(Vector3 position) => (position - this).Length();
        public float DistanceToSquared(Vector3 position) => (position - this).LengthSquared();
        public float DistanceTo2D(Vector3 position) { float dx = position.X - X, dy = position.Y - Y; return (float)System.Math.Sqrt(dx * dx + dy * dy); }
        public float DistanceToSquared2D(Vector3 position) { float dx = position.X - X, dy = position.Y - Y; return dx * dx + dy * dy; }

        public static Vector3 Multiply(Vector3 a, Vector3 b) => new Vector3(a.X * b.X, a.Y * b.Y, a.Z * b.Z);

        /// <summary>A point at the given distance from this one, in a random direction on the XY plane (uses the game's random generator).</summary>
        public Vector3 Around(float distance)
        {
            // The angle is drawn from StandIn.Random, so StandIn.Seed or StandIn.Reset makes the
            // same sequence of points come back; the library's Around draws its angle from its own
            // generator instead, which no script can seed.
            double a = StandIn.Random.NextDouble() * 2.0 * System.Math.PI;
            return new Vector3(X + (float)System.Math.Cos(a) * distance, Y + (float)System.Math.Sin(a) * distance, Z);
        }

        /// <summary>Heading in degrees (0 = north, counter-clockwise), as the game measures it.</summary>
        public float ToHeading() => ToHeading(this);
        public static float ToHeading(Vector3 direction)
        {
            float h = (float)(System.Math.Atan2(-direction.X, direction.Y) * 180.0 / System.Math.PI);
            return h < 0f ? h + 360f : h;
        }

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.X + b.X, a.Y + b.Y, a.Z + b.Z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.X - b.X, a.Y - b.Y, a.Z - b.Z);

        public bool Equals(Vector3 other) => X == other.X && Y == other.Y && Z == other.Z;
        public override bool Equals(object obj) => obj is Vector3 v && Equals(v);
        public override int GetHashCode() => X.GetHashCode() ^ (Y.GetHashCode() * 397) ^ (Z.GetHashCode() * 7919);
        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "X:{0} Y:{1} Z:{2}", X, Y, Z);
    }
}
