// Stand-in for the game's script-hook API: PoolObject, Entity, Ped, Vehicle, Prop, Pickup and bones, thin views on the world model by handle.
using System;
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

        public override bool Exists() => Row != null;
        public override void Delete() => State.Delete(Handle);
        /// <summary>
        /// Empty here; ScriptHookVDotNet lets the game clean the entity up later.
        /// </summary>
        public void MarkAsNoLongerNeeded() { }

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

        /// <summary>
        /// Both setters keep nothing here; ScriptHookVDotNet changes collision and invincibility in
        /// the game.
        /// </summary>
        public bool IsCollisionEnabled { set { } }
        public bool IsInvincible { set { } }

        /// <summary>Alpha, kept from 0 to 255 as in the game.</summary>
        public int Opacity
        {
            get => Row?.Alpha ?? 0;
            set { Row r = Row; if (r != null) r.Alpha = System.Math.Max(0, System.Math.Min(255, value)); }
        }

        public void ResetOpacity() { Row r = Row; if (r != null) r.Alpha = 255; }

        /// <summary>Visible, and within 150 m of the player.</summary>
        public bool IsOnScreen
        {
            // ScriptHookVDotNet asks the game whether the entity is drawn on screen; here the
            // camera plays no part.
            get
            {
                Row r = Row, p = State.Player;
                return r != null && r.Visible && p != null && State.Pos(r).DistanceTo(State.Pos(p)) < 150f;
            }
        }

        public Vector3 GetOffsetPosition(Vector3 offset) => State.Offset(Row, offset);

        /// <summary>
        /// ScriptHookVDotNet checks for physical contact; here any two entities within 2 m count as
        /// touching.
        /// </summary>
        public bool IsTouching(Entity entity)
        {
            Row a = Row, b = entity?.Row;
            return a != null && b != null && State.Pos(a).DistanceTo(State.Pos(b)) < 2f;
        }

        /// <summary>
        /// Empty here; ScriptHookVDotNet pushes the entity.
        /// </summary>
        public void ApplyForceRelative(Vector3 direction, Vector3 rotation = default(Vector3), ForceType forceType = ForceType.MaxForceRot2) { }

        /// <summary>
        /// The rotation is ignored here, in both overloads; ScriptHookVDotNet attaches with it too.
        /// </summary>
        public void AttachTo(Entity entity, Vector3 position = default(Vector3), Vector3 rotation = default(Vector3)) => State.Attach(Row, entity?.Row, position);

        public void AttachTo(EntityBone bone, Vector3 position = default(Vector3), Vector3 rotation = default(Vector3)) => State.Attach(Row, bone?.Owner?.Row, position);

        public void Detach() { Row r = Row; if (r != null) r.AttachedTo = 0; }
        public bool IsAttached() => State.Entity(Row?.AttachedTo ?? 0) != null;
        public bool IsAttachedTo(Entity entity) => entity != null && Row != null && Row.AttachedTo == entity.Handle && entity.Exists();

        public Blip AddBlip()
        {
            Row r = Row;
            if (r == null) return null;
            return new Blip(State.CreateBlip(Handle, State.Pos(r)).Handle);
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

        public RelationshipGroup RelationshipGroup
        {
            get => new RelationshipGroup(Row?.RelationshipGroup ?? 0);
            set { Row r = Row; if (r != null) r.RelationshipGroup = value.Hash; }
        }

        /// <summary>
        /// Only FreemodeFemale01 counts as female here; ScriptHookVDotNet asks the game, so other
        /// female models give a different answer.
        /// </summary>
        public Gender Gender => Row != null && Row.Model == unchecked((int)(uint)PedHash.FreemodeFemale01) ? Gender.Female : Gender.Male;

        public bool IsInCoverFacingLeft => Row?.InCover ?? false;
        /// <summary>
        /// These give false whatever the ped does; ScriptHookVDotNet asks the game.
        /// </summary>
        public bool IsRunning => false;
        public bool IsSprinting => false;
        public bool IsInCombatAgainst(Ped target) => false;

        // armour, combat and senses: not modelled (the mod only sets them)
        public int Armor { set { } }
        public FiringPattern FiringPattern { set { } }
        public bool AlwaysKeepTask { set { } }
        public bool BlockPermanentEvents { set { } }
        public bool CanRagdoll { set { } }
        public float HearingRange { set { } }
        public float SeeingRange { set { } }
        public float VisualFieldPeripheralRange { set { } }
        public int Accuracy { set { } }
        public int ShootRate { set { } }
    }

    public sealed class Vehicle : Entity
    {
        public Vehicle(int handle) : base(handle) { }

        public VehicleDoorCollection Doors => new VehicleDoorCollection(this);
        public VehicleModCollection Mods => new VehicleModCollection();

        public VehicleLockStatus LockStatus
        {
            get => (VehicleLockStatus)(Row?.LockStatus ?? 0);
            set { Row r = Row; if (r != null) r.LockStatus = (int)value; }
        }

        /// <summary>Can be driven: true unless set false or destroyed.</summary>
        public bool IsDriveable
        {
            get { Row r = Row; return r != null && !r.Dead && !r.Get<bool>("Undriveable"); }
            set => Row?.Set("Undriveable", !value);
        }

        public bool IsSirenActive { set { } }

        public float ForwardSpeed
        {
            get => Row?.Speed ?? 0f;
            set => State.SetForwardSpeed(Row, value);
        }

        /// <summary>
        /// Distance and duration are ignored and the speed drops to zero at once; in
        /// ScriptHookVDotNet the vehicle slows to a halt.
        /// </summary>
        public void BringToHalt(float distance, int duration, bool controlVerticalVelocity = false) { Row r = Row; if (r != null) r.Speed = 0f; }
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

    /// <summary>A bone is where its entity is (attaching to a bone attaches to the entity).</summary>
    public class EntityBone
    {
        internal EntityBone(Entity owner) { Owner = owner; }

        public Entity Owner { get; }
    }

    public class PedBone : EntityBone
    {
        internal PedBone(Ped owner) : base(owner) { }
    }

    public class PedBoneCollection
    {
        private readonly Ped owner;

        internal PedBoneCollection(Ped owner) { this.owner = owner; }

        public PedBone this[Bone bone] => new PedBone(owner);
    }
}
