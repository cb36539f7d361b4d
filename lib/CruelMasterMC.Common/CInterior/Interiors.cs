using GTA;
using GTA.Math;
using GTA.Native;

namespace CruelMasterMC.Common.CInterior
{
    /// <summary>Interiors (ids are the game's interior ids, 0 = outside), their entity sets, rooms and IPLs.</summary>
    public static class Interiors
    {
        public static uint GetInteriorFromEntity(Entity entity) => unchecked((uint)Function.Call<int>(Hash.GET_INTERIOR_FROM_ENTITY, entity.Handle));

        public static uint GetInteriorFromCoords(Vector3 pos) => unchecked((uint)Function.Call<int>(Hash.GET_INTERIOR_AT_COORDS, pos.X, pos.Y, pos.Z));

        /// <summary>True when the entity is inside the interior <paramref name="interior"/>.</summary>
        public static bool IsEntityInInterior(Entity entity, uint interior) => interior != 0 && GetInteriorFromEntity(entity) == interior;

        public static bool IsInteriorReady(uint interior) => Function.Call<bool>(Hash.IS_INTERIOR_READY, unchecked((int)interior));

        /// <summary>Hash key of the interior room the entity is in (0 outside).</summary>
        public static uint GetRoomKeyFromEntity(Entity entity) => unchecked((uint)Function.Call<int>(Hash.GET_ROOM_KEY_FROM_ENTITY, entity.Handle));

        public static void ActivateInteriorEntitySet(uint interior, string entitySet) => Function.Call(Hash.ACTIVATE_INTERIOR_ENTITY_SET, unchecked((int)interior), entitySet);

        public static void DeactivateInteriorEntitySet(uint interior, string entitySet) => Function.Call(Hash.DEACTIVATE_INTERIOR_ENTITY_SET, unchecked((int)interior), entitySet);

        public static void SetInteriorEntitySetTintIndex(uint interior, string entitySet, int color)
            => Function.Call(Hash.SET_INTERIOR_ENTITY_SET_TINT_INDEX, unchecked((int)interior), entitySet, color);

        /// <summary>Reloads the interior so entity-set changes show.</summary>
        public static void RefreshInterior(uint interior) => Function.Call(Hash.REFRESH_INTERIOR, unchecked((int)interior));

        /// <summary>Keeps the entity in the interior (it is not dropped when the interior streams).</summary>
        public static void RetainEntityInInterior(Entity entity, uint interior) => Function.Call(Hash.RETAIN_ENTITY_IN_INTERIOR, entity.Handle, unchecked((int)interior));

        /// <summary>Requests an IPL (callers wait on IsIplActive themselves, with their own deadline).</summary>
        public static void RequestIpl(string ipl) => Function.Call(Hash.REQUEST_IPL, ipl);

        public static void RemoveIpl(string ipl) => Function.Call(Hash.REMOVE_IPL, ipl);

        public static bool IsIplActive(string ipl) => Function.Call<bool>(Hash.IS_IPL_ACTIVE, ipl);
    }
}
