// Stand-in for the game's script-hook API (GTA.Math.Vector2): a plain 2D vector.
using System;
using System.Globalization;

namespace GTA.Math
{
    /// <summary>
    /// Unlike ScriptHookVDotNet's Vector2, this has no arithmetic operators or Length.
    /// </summary>
    public struct Vector2 : IEquatable<Vector2>
    {
        public float X;
        public float Y;

        public Vector2(float x, float y) { X = x; Y = y; }

        public static explicit operator Vector3(Vector2 v) => new Vector3(v.X, v.Y, 0f);

        public bool Equals(Vector2 other) => X == other.X && Y == other.Y;
        public override bool Equals(object obj) => obj is Vector2 v && Equals(v);
        public override int GetHashCode() => X.GetHashCode() ^ (Y.GetHashCode() * 397);
        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "X:{0} Y:{1}", X, Y);
    }
}
