using System;
using GTA.Math;
using GTA.Native;

namespace CruelMasterMC.Common.CMath
{
    /// <summary>Numbers: the game's random generator and frame time, plus small float/vector helpers (plain arithmetic).</summary>
    public static class Maths
    {
        /// <summary>A random int from <paramref name="min"/> up to but not including <paramref name="max"/>, from the game's generator.</summary>
        public static int GetRandomIntInRange(int min, int max) => Function.Call<int>(Hash.GET_RANDOM_INT_IN_RANGE, min, max);

        public static float ToFloat(int value) => value;

        public static float Absf(float value) => Math.Abs(value);

        public static int Floor(float value) => (int)Math.Floor(value);

        /// <summary>A vector with all three components equal to <paramref name="value"/>.</summary>
        public static Vector3 FtoV(float value) => new Vector3(value, value, value);

        /// <summary>Length of the last frame in seconds.</summary>
        public static float Timestep() => Function.Call<float>(Hash.GET_FRAME_TIME);

        /// <summary>Length of a vector.</summary>
        public static float VMag(Vector3 v) => (float)Math.Sqrt(v.X * v.X + v.Y * v.Y + v.Z * v.Z);
    }
}
