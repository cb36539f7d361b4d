// Stand-in for the game's script-hook API: Blip and Camera, thin views on the world model by handle.
using GTA.Math;

namespace GTA
{
    public sealed class Blip : PoolObject
    {
        public Blip(int handle) : base(handle) { }

        internal Row Row => State.Of(RowKind.Blip, Handle);

        public override bool Exists() => Row != null;
        public override void Delete() => State.Delete(Handle);

        public Vector3 Position
        {
            get { Row r = Row; return r == null ? Vector3.Zero : State.BlipPosition(r); }
            set { Row r = Row; if (r != null) r.Position = value; }
        }

        public string Name
        {
            get => Row?.BlipName ?? "";
            set { Row r = Row; if (r != null) r.BlipName = value; }
        }

        public BlipSprite Sprite { get => (BlipSprite)(Row?.Get<int>("Sprite") ?? 0); set => Row?.Set("Sprite", (int)value); }
        public BlipColor Color { get => (BlipColor)(Row?.Get<int>("Color") ?? 0); set => Row?.Set("Color", (int)value); }
        public BlipDisplayType DisplayType { get => (BlipDisplayType)(Row?.Get<int>("DisplayType") ?? 0); set => Row?.Set("DisplayType", (int)value); }
        public int Alpha { get => Row?.Get<int>("Alpha") ?? 0; set => Row?.Set("Alpha", value); }
        public float Scale { get => Row?.Get<float>("Scale") ?? 0f; set => Row?.Set("Scale", value); }
        public int Priority { get => Row?.Get<int>("Priority") ?? 0; set => Row?.Set("Priority", value); }
        public int Rotation { get => Row?.Get<int>("Rotation") ?? 0; set => Row?.Set("Rotation", value); }
        public float RotationFloat { get => Row?.Get<float>("RotationFloat") ?? 0f; set => Row?.Set("RotationFloat", value); }
        public bool IsShortRange { get => Row?.Get<bool>("IsShortRange") ?? false; set => Row?.Set("IsShortRange", value); }
        public bool IsHiddenOnLegend { get => Row?.Get<bool>("IsHiddenOnLegend") ?? false; set => Row?.Set("IsHiddenOnLegend", value); }
    }

    public sealed class Camera : PoolObject
    {
        public Camera(int handle) : base(handle) { }

        internal Row Row => State.Of(RowKind.Camera, Handle);

        public override bool Exists() => Row != null;
        public override void Delete() => State.Delete(Handle);

        public Vector3 Position
        {
            get => Row?.Position ?? Vector3.Zero;
            set { Row r = Row; if (r != null) r.Position = value; }
        }

        public Vector3 Rotation
        {
            get => Row?.Rotation ?? Vector3.Zero;
            set { Row r = Row; if (r != null) r.Rotation = value; }
        }

        public float FieldOfView
        {
            get => Row?.Fov ?? 0f;
            set { Row r = Row; if (r != null) r.Fov = value; }
        }

        public void StopPointing() { }
    }
}
