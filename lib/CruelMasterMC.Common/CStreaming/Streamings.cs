using GTA;
using GTA.Math;
using GTA.Native;

namespace CruelMasterMC.Common.CStreaming
{
    /// <summary>Streaming of anim dictionaries, particle-effect assets, models and collision, and particle effects themselves.</summary>
    public static class Streamings
    {
        public static bool DoesAnimDictExist(string animDict) => Function.Call<bool>(Hash.DOES_ANIM_DICT_EXIST, animDict);

        public static bool HasAnimDictLoaded(string animDict) => Function.Call<bool>(Hash.HAS_ANIM_DICT_LOADED, animDict);

        /// <summary>Requests an anim dictionary and waits until it is loaded.</summary>
        public static void RequestAnimDict(string animDict)
        {
            Function.Call(Hash.REQUEST_ANIM_DICT, animDict);
            while (!HasAnimDictLoaded(animDict))
            {
                Script.Wait(0);
            }
        }

        public static bool HasNamedPtfxAssetLoaded(string asset) => Function.Call<bool>(Hash.HAS_NAMED_PTFX_ASSET_LOADED, asset);

        /// <summary>Requests a particle-effect asset and waits until it is loaded.</summary>
        public static void RequestNamedPtfxAsset(string asset)
        {
            Function.Call(Hash.REQUEST_NAMED_PTFX_ASSET, asset);
            while (!HasNamedPtfxAssetLoaded(asset))
            {
                Script.Wait(0);
            }
        }

        public static void RemoveNamedPtfxAsset(string asset) => Function.Call(Hash.REMOVE_NAMED_PTFX_ASSET, asset);

        /// <summary>Makes the next particle effect started come from this asset.</summary>
        public static void UseParticleFxAsset(string asset) => Function.Call(Hash.USE_PARTICLE_FX_ASSET, asset);

        /// <summary>Starts a looped effect on an entity bone; the effect's handle, 0 when it did not start.</summary>
        public static int StartParticleFxLoopedOnEntityBone(string effectName, Entity entity, Vector3 offset, Vector3 rot, int boneIndex, float scale,
            bool xAxis, bool yAxis, bool zAxis)
            => Function.Call<int>(Hash.START_PARTICLE_FX_LOOPED_ON_ENTITY_BONE, effectName, entity.Handle, offset.X, offset.Y, offset.Z,
                rot.X, rot.Y, rot.Z, boneIndex, scale, xAxis, yAxis, zAxis);

        /// <summary>Plays a one-shot effect on an entity; true when it started.</summary>
        public static bool StartParticleFxNonLoopedOnEntity(string effectName, Entity entity, Vector3 offset, Vector3 rot, float scale,
            bool xAxis, bool yAxis, bool zAxis)
            => Function.Call<bool>(Hash.START_PARTICLE_FX_NON_LOOPED_ON_ENTITY, effectName, entity.Handle, offset.X, offset.Y, offset.Z,
                rot.X, rot.Y, rot.Z, scale, xAxis, yAxis, zAxis);

        public static bool DoesParticleFxLoopedExist(int handle) => Function.Call<bool>(Hash.DOES_PARTICLE_FX_LOOPED_EXIST, handle);

        public static void SetParticleFxLoopedEvolution(int handle, string propertyName, float amount, bool noNetwork)
            => Function.Call(Hash.SET_PARTICLE_FX_LOOPED_EVOLUTION, handle, propertyName, amount, noNetwork);

        public static void StopParticleFxLooped(int handle, bool p1 = false) => Function.Call(Hash.STOP_PARTICLE_FX_LOOPED, handle, p1);

        public static void RequestCollisionAtCoord(Vector3 pos) => Function.Call(Hash.REQUEST_COLLISION_AT_COORD, pos.X, pos.Y, pos.Z);

        /// <summary>Requests a model and waits (up to 5 s of game time) until it is loaded.</summary>
        internal static void LoadModel(int model)
        {
            Function.Call(Hash.REQUEST_MODEL, model);
            int end = Game.GameTime + 5000;
            while (!Function.Call<bool>(Hash.HAS_MODEL_LOADED, model) && Game.GameTime < end)
            {
                Script.Wait(0);
            }
        }
    }
}
