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

        public void Open(bool loose = false, bool instantly = false) { Row r = Vehicle.Row; if (r != null && !r.DoorBroken[I]) r.DoorOpen[I] = true; }
        public void Close(bool instantly = false) { Row r = Vehicle.Row; if (r != null) r.DoorOpen[I] = false; }
        public void Break(bool stayInTheWorld = true) { Row r = Vehicle.Row; if (r != null) { r.DoorBroken[I] = true; r.DoorOpen[I] = false; } }
    }

    public sealed class VehicleModCollection
    {
        private readonly Vehicle owner;

        internal VehicleModCollection(Vehicle owner) { this.owner = owner; }

        private Row Row => owner.Row;

        public void InstallModKit() => Row?.Set("ModKit", true);

        public VehicleColor PrimaryColor { get => Row?.Get<VehicleColor>("PrimaryColor") ?? 0; set => Row?.Set("PrimaryColor", value); }
        public VehicleColor SecondaryColor { get => Row?.Get<VehicleColor>("SecondaryColor") ?? 0; set => Row?.Set("SecondaryColor", value); }
        public VehicleColor PearlescentColor { get => Row?.Get<VehicleColor>("PearlescentColor") ?? 0; set => Row?.Set("PearlescentColor", value); }
        public string LicensePlate { get => Row?.Get<string>("LicensePlate") ?? ""; set => Row?.Set("LicensePlate", value); }
    }
}
