// Stand-in for the game's script-hook API: a vehicle's doors and mods over the world model.
namespace GTA
{
    public sealed class VehicleDoorCollection
    {
        private readonly Vehicle owner;

        internal VehicleDoorCollection(Vehicle owner) { this.owner = owner; }

        public VehicleDoor this[VehicleDoorIndex index] => new VehicleDoor(owner, index);
    }

    public sealed class VehicleDoor
    {
        internal VehicleDoor(Vehicle vehicle, VehicleDoorIndex index) { Vehicle = vehicle; Index = index; }

        public Vehicle Vehicle { get; }
        public VehicleDoorIndex Index { get; }

        private int I => (int)Index & 7;

        public bool IsOpen => Vehicle.Row?.DoorOpen[I] ?? false;
        public bool IsBroken => Vehicle.Row?.DoorBroken[I] ?? false;

        /// <summary>
        /// Both flags are ignored and the door opens at once; the game animates it unless instantly
        /// is set.
        /// </summary>
        public void Open(bool loose = false, bool instantly = false) { Row r = Vehicle.Row; if (r != null && !r.DoorBroken[I]) r.DoorOpen[I] = true; }
        public void Close(bool instantly = false) { Row r = Vehicle.Row; if (r != null) r.DoorOpen[I] = false; }
        public void Break(bool stayInTheWorld = true) { Row r = Vehicle.Row; if (r != null) { r.DoorBroken[I] = true; r.DoorOpen[I] = false; } }
    }

    /// <summary>Mods, colours and plate: not modelled (the mod only sets them).</summary>
    public sealed class VehicleModCollection
    {
        internal VehicleModCollection() { }

        public void InstallModKit() { }

        public VehicleColor PrimaryColor { set { } }
        public VehicleColor SecondaryColor { set { } }
        public VehicleColor PearlescentColor { set { } }
        public string LicensePlate { set { } }
    }
}
