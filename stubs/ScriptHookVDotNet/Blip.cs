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

        public int Alpha { get => Row?.Get<int>("Alpha") ?? 0; set => Row?.Set("Alpha", value); }
        public int Priority { get => Row?.Get<int>("Priority") ?? 0; set => Row?.Set("Priority", value); }

        // looks: not modelled (the mod only sets them)
        public BlipSprite Sprite { set { } }
        /// <summary>
        /// This and the setters below drop their value; in ScriptHookVDotNet each changes how the
        /// blip is shown.
        /// </summary>
        public BlipColor Color { set { } }
        public BlipDisplayType DisplayType { set { } }
        public float Scale { set { } }
        public int Rotation { set { } }
        public float RotationFloat { set { } }
        public bool IsShortRange { set { } }
        public bool IsHiddenOnLegend { set { } }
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

        /// <summary>
        /// Empty here; ScriptHookVDotNet stops the camera pointing where it was aimed.
        /// </summary>
        public void StopPointing() { }
    }
}
