/*
 * Wraps the game's weapon natives for giving, removing, equipping and checking weapons on peds,
 * and for asking whether an entity was damaged by a weapon. A weapon comes in either as WeaponHash
 * or as Hash. Each overload turns it into the int the natives take: WeaponHash goes through Id and
 * Hash goes through Shared.Id, and both keep the low 32 bits. Each method ends in a single native
 * call.
 */
using GTA;
using GTA.Native;

namespace CruelMasterMC.Common.CWeapon
{
    /// <summary>Weapon helpers: wrappers over the game's weapon natives. Weapons are given as WeaponHash or as a joaat Hash.</summary>
    public static class Weapons
    {
        /// <summary>
        /// The unchecked cast through long keeps only the low 32 bits, so a value above
        /// int.MaxValue wraps to a negative int. For example, 0xFFFFFFFF becomes -1.
        /// </summary>
        static int Id(WeaponHash weapon) => unchecked((int)(long)weapon);

        /// <summary>
        /// By default the weapon is shown and equipped at once; pass isHidden or equipNow to change
        /// that.
        /// </summary>
        public static void GiveWeaponToPed(Ped ped, WeaponHash weapon, int ammo, bool isHidden = false, bool equipNow = true)
            => Give(ped, Id(weapon), ammo, isHidden, equipNow);

        public static void GiveWeaponToPed(Ped ped, Hash weapon, int ammo, bool isHidden = false, bool equipNow = true)
            => Give(ped, Shared.Id(weapon), ammo, isHidden, equipNow);

        /// <summary>
        /// Both GiveWeaponToPed overloads end here once the weapon is an int, passing ammo and
        /// flags unchanged.
        /// </summary>
        static void Give(Ped ped, int weapon, int ammo, bool isHidden, bool equipNow)
            => Function.Call(Hash.GIVE_WEAPON_TO_PED, ped, weapon, ammo, isHidden, equipNow);

        public static void RemoveWeaponFromPed(Ped ped, Hash weapon) => Function.Call(Hash.REMOVE_WEAPON_FROM_PED, ped, Shared.Id(weapon));

        public static void SetCurrentPedWeapon(Ped ped, WeaponHash weapon, bool equipNow)
            => Function.Call(Hash.SET_CURRENT_PED_WEAPON, ped, Id(weapon), equipNow);

        public static void SetCurrentPedWeapon(Ped ped, Hash weapon, bool equipNow)
            => Function.Call(Hash.SET_CURRENT_PED_WEAPON, ped, Shared.Id(weapon), equipNow);

        /// <summary>True when the ped holds a weapon; its hash goes to weapon.</summary>
        public static bool GetCurrentPedWeapon(Ped ped, OutputArgument weapon, bool p2)
            => Function.Call<bool>(Hash.GET_CURRENT_PED_WEAPON, ped, weapon, p2);

        public static bool HasPedGotWeapon(Ped ped, WeaponHash weapon, bool p2)
            => Function.Call<bool>(Hash.HAS_PED_GOT_WEAPON, ped, Id(weapon), p2);

        public static void SetPedCurrentWeaponVisible(Ped ped, bool visible, bool deselectWeapon, bool p3, bool p4)
            => Function.Call(Hash.SET_PED_CURRENT_WEAPON_VISIBLE, ped, visible, deselectWeapon, p3, p4);

        public static void SetPedDropsWeaponsWhenDead(Ped ped, bool toggle) => Function.Call(Hash.SET_PED_DROPS_WEAPONS_WHEN_DEAD, ped, toggle);

        public static void GetPedLastWeaponImpactCoord(Ped ped, OutputArgument coords)
            => Function.Call<bool>(Hash.GET_PED_LAST_WEAPON_IMPACT_COORD, ped, coords);

        /// <summary>weaponType 0 checks the given weapon; 1 any melee weapon and 2 any weapon (weapon is then 0).</summary>
        public static bool HasEntityBeenDamagedByWeapon(Entity entity, int weapon, int weaponType)
            => Function.Call<bool>(Hash.HAS_ENTITY_BEEN_DAMAGED_BY_WEAPON, entity, weapon, weaponType);

        /// <summary>
        /// Converts the Hash with Shared.Id and defers to the int overload, so weaponType keeps the
        /// same meaning.
        /// </summary>
        public static bool HasEntityBeenDamagedByWeapon(Entity entity, Hash weapon, int weaponType)
            => HasEntityBeenDamagedByWeapon(entity, Shared.Id(weapon), weaponType);

        /// <summary>
        /// The clip count is written through the pointer, so the caller must be in an unsafe
        /// context and pass the address of a live int.
        /// </summary>
        public static unsafe bool GetAmmoInClip(Ped ped, WeaponHash weapon, int* ammo)
            => Function.Call<bool>(Hash.GET_AMMO_IN_CLIP, ped, Id(weapon), ammo);

        public static void SetAmmoInClip(Ped ped, WeaponHash weapon, int ammo) => Function.Call(Hash.SET_AMMO_IN_CLIP, ped, Id(weapon), ammo);

        public static bool MakePedReload(Ped ped) => Function.Call<bool>(Hash.MAKE_PED_RELOAD, ped);
    }
}
