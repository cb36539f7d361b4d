/*
 * Each method forwards its arguments to one game native and hands back that native's result.
 * Vector3 positions are split into X, Y and Z floats, and no state is kept between calls.
 */
using GTA.Math;
using GTA.Native;

namespace CruelMasterMC.Common.CMisc
{
    /// <summary>Miscellaneous world natives: clearing areas, streaming priority, distances, model sizes and bullet impacts.</summary>
    public static class Miscs
    {
        /// <summary>What the game streams first (SET_INSTANCE_PRIORITY_MODE).</summary>
        public enum InstanceMode
        {
            Default = 0,
            /// <summary>
            /// The enum member is cast to int before it reaches the native.
            /// </summary>
            Interiors = 1,
        }

        public static void ClearArea(Vector3 pos, float radius, bool p4, bool ignoreCopCars, bool ignoreObjects, bool p7)
            => Function.Call(Hash.CLEAR_AREA, pos.X, pos.Y, pos.Z, radius, p4, ignoreCopCars, ignoreObjects, p7);

        public static void SetInstancePriorityMode(InstanceMode mode) => Function.Call(Hash.SET_INSTANCE_PRIORITY_MODE, (int)mode);

        /// <summary>
        /// This one takes six loose floats instead of Vector3s; with useZ false, height is left out
        /// of the distance.
        /// </summary>
        public static float GetDistanceBetweenCoords(float x1, float y1, float z1, float x2, float y2, float z2, bool useZ)
            => Function.Call<float>(Hash.GET_DISTANCE_BETWEEN_COORDS, x1, y1, z1, x2, y2, z2, useZ);

        /// <summary>Fills the model's bounding-box minimum and maximum (Vector3).</summary>
        public static void GetModelDimensions(int model, OutputArgument minimum, OutputArgument maximum)
            => Function.Call(Hash.GET_MODEL_DIMENSIONS, model, minimum, maximum);

        /// <summary>
        /// The last argument is always true here, so callers choose only ownedByPlayer.
        /// </summary>
        public static bool HasBulletImpactedInArea(Vector3 pos, float radius, bool ownedByPlayer)
            => Function.Call<bool>(Hash.HAS_BULLET_IMPACTED_IN_AREA, pos.X, pos.Y, pos.Z, radius, ownedByPlayer, true);
    }
}
