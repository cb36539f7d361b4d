using GTA.Math;
using GTA.Native;

namespace CruelMasterMC.Common.CZone
{
    /// <summary>Map zones.</summary>
    public static class Zones
    {
        /// <summary>The short name of the zone at the position (e.g. "MIRR" for Mirror Park).</summary>
        public static string GetNameOfZone(Vector3 pos) => Function.Call<string>(Hash.GET_NAME_OF_ZONE, pos.X, pos.Y, pos.Z);
    }
}
