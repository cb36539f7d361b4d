// Stand-in for the game's script-hook API: a ped's weapons (WeaponCollection, Weapon) over the world model.
namespace GTA
{
    public sealed class WeaponCollection
    {
        private readonly Ped owner;

        internal WeaponCollection(Ped owner) { this.owner = owner; }

        private Row Row => owner.Row;

        public Weapon Current => new Weapon((WeaponHash)(Row?.CurrentWeapon ?? (uint)WeaponHash.Unarmed));

        public bool HasWeapon(WeaponHash hash) => hash == WeaponHash.Unarmed || (Row?.Weapons.ContainsKey((uint)hash) ?? false);

        public Weapon Give(WeaponHash hash, int ammoCount, bool equipNow, bool isAmmoLoaded)
        {
            Row r = Row;
            if (r == null) return null;
            // Ammo adds up with no cap here; the game limits it to the weapon's maximum.
            r.Weapons[(uint)hash] = (r.Weapons.TryGetValue((uint)hash, out int ammo) ? ammo : 0) + ammoCount;
            if (equipNow) r.CurrentWeapon = (uint)hash;
            return new Weapon(hash);
        }

        public bool Select(WeaponHash hash)
        {
            Row r = Row;
            if (r == null || !HasWeapon(hash)) return false;
            r.CurrentWeapon = (uint)hash;
            return true;
        }

        public void Remove(WeaponHash hash)
        {
            Row r = Row;
            if (r == null) return;
            r.Weapons.Remove((uint)hash);
            if (r.CurrentWeapon == (uint)hash) r.CurrentWeapon = (uint)WeaponHash.Unarmed;
        }
    }

    public sealed class Weapon
    {
        internal Weapon(WeaponHash hash) { Hash = hash; }

        public WeaponHash Hash { get; }

        public static implicit operator WeaponHash(Weapon weapon) => weapon?.Hash ?? WeaponHash.Unarmed;
    }
}
