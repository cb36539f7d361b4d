using System.Linq;
using CruelMasterMC.Common.CMath;
using GTA;
using GTA.Math;
using GTA.Native;

namespace TheGoochGarage.GarageBusiness
{
    /// <summary>
    /// Mission respawns. A mission switches the game's own death respawn off with
    /// SetRespawnStat(false) and back on in its cleanup; meanwhile it keeps playerSpawn set from
    /// SpawnHere. Control (run every tick by Main) puts a player who died while the respawn is off
    /// back at the spawn point nearest to where they died.
    /// </summary>
    public static class Respawn
    {
        public static Vector4[] playerSpawn;

        private static bool respawnEnabled = true;

        public static Vector4[] SpawnHere(params Vector4[] points)
        {
            return points;
        }

        public static void SetRespawnStat(bool enabled)
        {
            respawnEnabled = enabled;
            Function.Call(Hash.PAUSE_DEATH_ARREST_RESTART, !enabled);
            Function.Call(Hash.SET_FADE_IN_AFTER_DEATH_ARREST, enabled);
        }

        public static void Control()
        {
            Ped player = Game.Player.Character;
            if (respawnEnabled || playerSpawn == null || playerSpawn.Length == 0 || !player.IsDead)
            {
                return;
            }
            Vector3 diedAt = player.Position;
            Vector4 point = playerSpawn.OrderBy(p => diedAt.DistanceTo(new Vector3(p.X, p.Y, p.Z))).First();
            player.Resurrect();
            player.Position = new Vector3(point.X, point.Y, point.Z);
            player.Heading = point.H;
            Game.Player.WantedLevel = 0;
        }
    }
}
