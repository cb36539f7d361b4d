/*
 * Wraps the ADD_EXPLOSION native behind a typed tag enum.
 */
using GTA.Math;
using GTA.Native;

namespace CruelMasterMC.Common.CFire
{
    /// <summary>Explosions.</summary>
    public static class Fires
    {
        /// <summary>Explosion types (the game's eExplosionTag values).</summary>
        public enum ExplosionTag
        {
            Tanker = 31,
        }

        /// <summary>
        /// The tag is cast to int and every other argument is passed through in the native's order.
        /// </summary>
        public static void AddExplosion(Vector3 pos, ExplosionTag type, float damageScale, bool isAudible, bool isInvisible, float cameraShake, bool noDamage)
            => Function.Call(Hash.ADD_EXPLOSION, pos.X, pos.Y, pos.Z, (int)type, damageScale, isAudible, isInvisible, cameraShake, noDamage);
    }
}
