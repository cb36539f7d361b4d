// Stand-in for the game's script-hook API: PoolObject, Entity, Ped, Vehicle, Prop, Pickup and bones, thin views on the world model by handle.
using System;
using System.Collections.Generic;
using System.Linq;
using GTA.Math;

namespace GTA
{
    public abstract class PoolObject : IEquatable<PoolObject>
    {
        protected PoolObject(int handle) { Handle = handle; }

        public int Handle { get; protected set; }

        public abstract bool Exists();
        public abstract void Delete();

        public bool Equals(PoolObject other) => !(other is null) && other.Handle == Handle;
        public override bool Equals(object obj) => obj is PoolObject o && Equals(o);
        public override int GetHashCode() => Handle;

        public static bool operator ==(PoolObject left, PoolObject right) => left is null ? right is null : left.Equals(right);
        public static bool operator !=(PoolObject left, PoolObject right) => !(left == right);
    }

    public abstract class Entity : PoolObject
    {
        protected Entity(int handle) : base(handle) { }

        internal Row Row => State.Entity(Handle);

        /// <summary>The view of the right kind (Ped, Vehicle, Prop, Pickup) for a handle, or null if nothing has it.</summary>
        public static Entity FromHandle(int handle)
        {
            Row r = State.Entity(handle);
            if (r == null) return null;
            switch (r.Kind)
            {
                case RowKind.Ped: return new Ped(handle);
                case RowKind.Vehicle: return new Vehicle(handle);
                default: return new Prop(handle);
            }
        }

        public override bool Exists() => Row != null;
        public override void Delete() => State.Delete(Handle);
        public void MarkAsNoLongerNeeded() { Row r = Row; if (r != null) r.Persistent = false; }

        public Model Model => new Model(Row?.Model ?? 0);

        public Vector3 Position
        {
            get { Row r = Row; return r == null ? Vector3.Zero : State.Pos(r); }
            set { Row r = Row; if (r != null) r.Position = value; }
        }

        public Vector3 Rotation
        {
            get => Row?.Rotation ?? Vector3.Zero;
            set { Row r = Row; if (r != null) r.Rotation = value; }
        }

        public float Heading
        {
            get => Row?.Rotation.Z ?? 0f;
            set { Row r = Row; if (r != null) r.Rotation = new Vector3(r.Rotation.X, r.Rotation.Y, value); }
        }

        public Vector3 Velocity
        {
            get => Row?.Velocity ?? Vector3.Zero;
            set { Row r = Row; if (r != null) r.Velocity = value; }
        }

        public float Speed
        {
            get => Row?.Speed ?? 0f;
            set { Row r = Row; if (r != null) r.Speed = value; }
        }

        public int Health
        {
            get => Row?.Health ?? 0;
            set { Row r = Row; if (r != null) r.Health = value; }
        }

        public int MaxHealth
        {
            get => Row?.MaxHealth ?? 0;
            set { Row r = Row; if (r != null) r.MaxHealth = value; }
        }

        public bool IsDead => Row?.Dead ?? false;
        public bool IsAlive => Row != null && !Row.Dead;

        public bool IsVisible
        {
            get => Row?.Visible ?? false;
            set { Row r = Row; if (r != null) r.Visible = value; }
        }

        public bool IsPositionFrozen
        {
            get => Row?.Frozen ?? false;
            set { Row r = Row; if (r != null) r.Frozen = value; }
        }

        public bool IsCollisionEnabled
        {
            get => Row?.Collision ?? false;
            set { Row r = Row; if (r != null) r.Collision = value; }
        }

        public bool IsInvincible
        {
            get => Row?.Invincible ?? false;
            set { Row r = Row; if (r != null) r.Invincible = value; }
        }

        public bool IsPersistent
        {
            get => Row?.Persistent ?? false;
            set { Row r = Row; if (r != null) r.Persistent = value; }
        }

        /// <summary>Alpha as set, not clamped (the mod fades with `while (X.Opacity &lt; 256) X.Opacity += 5`).</summary>
        public int Opacity
        {
            get => Row?.Alpha ?? 0;
            set { Row r = Row; if (r != null) r.Alpha = value; }
        }

        public void ResetOpacity() { Row r = Row; if (r != null) r.Alpha = 255; }

        /// <summary>Visible, and within 150 m of the player.</summary>
        public bool IsOnScreen
        {
            get
            {
                Row r = Row, p = State.Player;
                return r != null && r.Visible && p != null && State.Pos(r).DistanceTo(State.Pos(p)) < 150f;
            }
        }

        public Vector3 GetOffsetPosition(Vector3 offset) => State.Offset(Row, offset);

        public bool IsTouching(Entity entity)
        {
            Row a = Row, b = entity?.Row;
            return a != null && b != null && State.Pos(a).DistanceTo(State.Pos(b)) < 2f;
        }

        public void ApplyForceRelative(Vector3 direction, Vector3 rotation = default(Vector3), ForceType forceType = ForceType.MaxForceRot2)
        {
            Row r = Row;
            if (r != null && !r.Frozen) r.Velocity += direction;
        }

        public void AttachTo(Entity entity, Vector3 position = default(Vector3), Vector3 rotation = default(Vector3)) => Attach(entity, -1, position, rotation);

        public void AttachTo(EntityBone bone, Vector3 position = default(Vector3), Vector3 rotation = default(Vector3)) => Attach(bone?.Owner, bone?.Index ?? -1, position, rotation);

        private void Attach(Entity parent, int bone, Vector3 position, Vector3 rotation)
        {
            Row r = Row, p = parent?.Row;
            if (r == null || p == null || p == r) return;
            r.AttachedTo = p.Handle; r.AttachBone = bone; r.AttachOffset = position; r.AttachRotation = rotation;
            r.Position = State.Pos(r);
        }

        public void Detach() { Row r = Row; if (r != null) r.AttachedTo = 0; }
        public bool IsAttached() => State.Entity(Row?.AttachedTo ?? 0) != null;
        public bool IsAttachedTo(Entity entity) => entity != null && Row != null && Row.AttachedTo == entity.Handle && entity.Exists();

        public Blip AddBlip()
        {
            Row r = Row;
            if (r == null) return null;
            return new Blip(State.CreateBlip(Handle, State.Pos(r), 0f).Handle);
        }

        /// <summary>The blip AddBlip made for this entity, while it exists; otherwise null.</summary>
        public Blip AttachedBlip
        {
            get
            {
                Row r = Row;
                return r != null && State.Of(RowKind.Blip, r.BlipHandle) != null ? new Blip(r.BlipHandle) : null;
            }
        }

        public override string ToString() => GetType().Name + "#" + Handle;
    }

    public sealed class Ped : Entity
    {
        public Ped(int handle) : base(handle) { }

        private TaskInvoker tasks;
        public TaskInvoker Task => tasks ?? (tasks = new TaskInvoker(this));

        public WeaponCollection Weapons => new WeaponCollection(this);
        public PedBoneCollection Bones => new PedBoneCollection(this);

        public Vehicle CurrentVehicle
        {
            get { Row r = Row; return r != null && State.Of(RowKind.Vehicle, r.Vehicle) != null ? new Vehicle(r.Vehicle) : null; }
        }

        public bool IsInVehicle() => CurrentVehicle != null;
        public bool IsInVehicle(Vehicle vehicle) => vehicle != null && CurrentVehicle == vehicle;

        public void SetIntoVehicle(Vehicle vehicle, VehicleSeat seat) => State.PutIntoVehicle(Row, vehicle?.Row, (int)seat);

        /// <summary>Dead at once; another ped killed this way counts as damaged by the player (the host's and tests' "the player shoots it dead").</summary>
        public void Kill() { Row r = Row; if (r != null) { r.Health = 0; r.Killed = true; if (r.Handle != State.PlayerPed) r.Set("DamagedBy", State.PlayerPed); } }

        public void Resurrect()
        {
            Row r = Row;
            if (r == null) return;
            r.Killed = false; r.Health = r.MaxHealth;
            State.ClearTasks(r);
        }

        public int Armor
        {
            get => Row?.Armor ?? 0;
            set { Row r = Row; if (r != null) r.Armor = value; }
        }

        public RelationshipGroup RelationshipGroup
        {
            get => new RelationshipGroup(Row?.RelationshipGroup ?? 0);
            set { Row r = Row; if (r != null) r.RelationshipGroup = value.Hash; }
        }

        public Gender Gender => Row != null && Row.Model == unchecked((int)(uint)PedHash.FreemodeFemale01) ? Gender.Female : Gender.Male;

        public bool IsInCoverFacingLeft => Row?.InCover ?? false;
        public bool IsRunning => false;
        public bool IsSprinting => false;
        public bool IsInCombatAgainst(Ped target) => false;

        public FiringPattern FiringPattern { get => Row?.Get<FiringPattern>("FiringPattern") ?? 0; set => Row?.Set("FiringPattern", value); }
        public bool AlwaysKeepTask { get => Row?.Get<bool>("AlwaysKeepTask") ?? false; set => Row?.Set("AlwaysKeepTask", value); }
        public bool BlockPermanentEvents { get => Row?.Get<bool>("BlockPermanentEvents") ?? false; set => Row?.Set("BlockPermanentEvents", value); }
        public bool CanRagdoll { get => Row?.Get<bool>("CanRagdoll") ?? false; set => Row?.Set("CanRagdoll", value); }
        public float HearingRange { get => Row?.Get<float>("HearingRange") ?? 0f; set => Row?.Set("HearingRange", value); }
        public float SeeingRange { get => Row?.Get<float>("SeeingRange") ?? 0f; set => Row?.Set("SeeingRange", value); }
        public float VisualFieldPeripheralRange { get => Row?.Get<float>("VisualFieldPeripheralRange") ?? 0f; set => Row?.Set("VisualFieldPeripheralRange", value); }
        public int Accuracy { get => Row?.Get<int>("Accuracy") ?? 0; set => Row?.Set("Accuracy", value); }
        public int ShootRate { get => Row?.Get<int>("ShootRate") ?? 0; set => Row?.Set("ShootRate", value); }
    }

    public sealed class Vehicle : Entity
    {
        public Vehicle(int handle) : base(handle) { }

        public VehicleDoorCollection Doors => new VehicleDoorCollection(this);
        public VehicleModCollection Mods => new VehicleModCollection(this);

        public VehicleLockStatus LockStatus
        {
            get => (VehicleLockStatus)(Row?.LockStatus ?? 0);
            set { Row r = Row; if (r != null) r.LockStatus = (int)value; }
        }

        public float EngineHealth
        {
            get => Row?.EngineHealth ?? 0f;
            set { Row r = Row; if (r != null) r.EngineHealth = value; }
        }

        public Ped Driver { get { Row p = State.PedOnSeat(Row, -1); return p == null ? null : new Ped(p.Handle); } }
        public Ped[] Passengers => State.Rows.Values.Where(p => p.Kind == RowKind.Ped && p.Vehicle == Handle && p.Seat != -1).Select(p => new Ped(p.Handle)).ToArray();

        /// <summary>Can be driven: true unless set false, destroyed or the engine is dead.</summary>
        public bool IsDriveable
        {
            get { Row r = Row; return r != null && !r.Dead && r.EngineHealth > 0f && !r.Get<bool>("Undriveable"); }
            set => Row?.Set("Undriveable", !value);
        }

        public bool IsSirenActive { get => Row?.Get<bool>("Siren") ?? false; set => Row?.Set("Siren", value); }

        public float ForwardSpeed
        {
            get => Row?.Speed ?? 0f;
            set => State.SetForwardSpeed(Row, value);
        }

        public void BringToHalt(float distance, int duration, bool controlVerticalVelocity = false) { Row r = Row; if (r != null) { r.Speed = 0f; r.Velocity = Vector3.Zero; } }
    }

    public class Prop : Entity
    {
        public Prop(int handle) : base(handle) { }
    }

    public sealed class Pickup : PoolObject
    {
        public Pickup(int handle) : base(handle) { }

        internal Row Row => State.Of(RowKind.Pickup, Handle);

        public override bool Exists() => Row != null;
        public override void Delete() => State.Delete(Handle);

        /// <summary>True until the player has walked over it (collected) or it is deleted.</summary>
        public bool ObjectExists() => Row != null && !Row.Collected;
    }

    public class EntityBone
    {
        internal EntityBone(Entity owner, int index) { Owner = owner; Index = index; }

        public Entity Owner { get; }
        public int Index { get; }
        public Vector3 Position => Owner?.Position ?? Vector3.Zero;
    }

    public class PedBone : EntityBone
    {
        internal PedBone(Ped owner, int index) : base(owner, index) { }
    }

    public class EntityBoneCollection
    {
        internal EntityBoneCollection(Entity owner) { Owner = owner; }

        protected readonly Entity Owner;
    }

    public class PedBoneCollection : EntityBoneCollection
    {
        internal PedBoneCollection(Ped owner) : base(owner) { }

        public PedBone this[Bone bone] => new PedBone((Ped)Owner, (int)bone);
    }
}
