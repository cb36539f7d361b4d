// Stand-in for the game's script-hook API: World (creating and finding entities, blips, cameras, relationship groups) over the world model.
using System.Drawing;
using System.Linq;
using GTA.Math;

namespace GTA
{
    public static class World
    {
        public static Ped CreatePed(Model model, Vector3 position, float heading = 0f) =>
            new Ped(State.Create(RowKind.Ped, model.Hash, position, heading).Handle);

        public static Vehicle CreateVehicle(Model model, Vector3 position, float heading = 0f) =>
            new Vehicle(State.Create(RowKind.Vehicle, model.Hash, position, heading).Handle);

        public static Prop CreateProp(Model model, Vector3 position, bool dynamic, bool placeOnGround) =>
            CreatePropAt(model, position, Vector3.Zero);

        public static Prop CreatePropNoOffset(Model model, Vector3 position, bool dynamic) =>
            CreatePropAt(model, position, Vector3.Zero);

        public static Prop CreatePropNoOffset(Model model, Vector3 position, Vector3 rotation, bool dynamic) =>
            CreatePropAt(model, position, rotation);

        private static Prop CreatePropAt(Model model, Vector3 position, Vector3 rotation)
        {
            Row r = State.Create(RowKind.Prop, model.Hash, position, 0f);
            r.Rotation = rotation;
            return new Prop(r.Handle);
        }

        public static Pickup CreatePickup(PickupType type, Vector3 position, Vector3 rotation, Model model, int value = 0)
        {
            // The pickup type and value are ignored. The stub only places a row with the model,
            // unlike ScriptHookVDotNet, which creates a pickup of the given type.
            Row r = State.Create(RowKind.Pickup, model.Hash, position, 0f);
            r.Rotation = rotation;
            return new Pickup(r.Handle);
        }

        public static Blip CreateBlip(Vector3 position) => new Blip(State.CreateBlip(0, position).Handle);

        /// <summary>The camera the screen shows (null = the gameplay camera). Setting one renders the script camera.</summary>
        public static Camera RenderingCamera
        {
            get => State.Of(RowKind.Camera, State.RenderingCam) != null ? new Camera(State.RenderingCam) : null;
            set
            {
                Row c = value?.Row;
                State.RenderingCam = c?.Handle ?? 0;
                State.ScriptCamsRendering = c != null;
            }
        }

        public static RelationshipGroup AddRelationshipGroup(string name)
        {
            int hash = State.Joaat(name);
            State.RelationshipGroups.Add(hash);
            return new RelationshipGroup(hash);
        }

        public static Ped[] GetNearbyPeds(Ped ped, float radius, params Model[] models) =>
            Nearby(RowKind.Ped, ped.Position, radius, models).Where(r => r.Handle != ped.Handle).Select(r => new Ped(r.Handle)).ToArray();

        public static Vehicle[] GetNearbyVehicles(Vector3 position, float radius, params Model[] models) =>
            Nearby(RowKind.Vehicle, position, radius, models).Select(r => new Vehicle(r.Handle)).ToArray();

        public static Vehicle[] GetNearbyVehicles(Ped ped, float radius, params Model[] models) =>
            Nearby(RowKind.Vehicle, ped.Position, radius, models).Where(r => r.Handle != ped.Row?.Vehicle).Select(r => new Vehicle(r.Handle)).ToArray();

        public static Prop[] GetNearbyProps(Vector3 position, float radius, params Model[] models) =>
            Nearby(RowKind.Prop, position, radius, models).Select(r => new Prop(r.Handle)).ToArray();

        public static Prop GetClosestProp(Vector3 position, float radius, params Model[] models)
        {
            Row r = Nearby(RowKind.Prop, position, radius, models).FirstOrDefault();
            return r == null ? null : new Prop(r.Handle);
        }

        /// <summary>Rows of a kind within radius of a point (closest first), optionally only of the given models.</summary>
        private static System.Collections.Generic.IEnumerable<Row> Nearby(RowKind kind, Vector3 position, float radius, Model[] models) =>
            State.Rows.Values
                .Where(r => r.Kind == kind && r.Position.DistanceTo(position) <= radius
                    && (models == null || models.Length == 0 || models.Any(m => m.Hash == r.Model)))
                .OrderBy(r => r.Position.DistanceToSquared(position)).ToList();

        /// <summary>No terrain here: the height of the closest ped or vehicle within 100 m (on the XY plane), else 0.</summary>
        public static float GetGroundHeight(Vector2 position) => GroundHeight(position.X, position.Y);

        internal static float GroundHeight(float x, float y)
        {
            var p = new Vector3(x, y, 0f);
            Row r = State.Rows.Values.Where(o => (o.Kind == RowKind.Ped || o.Kind == RowKind.Vehicle) && o.AttachedTo == 0 && o.Position.DistanceTo2D(p) < 100f)
                .OrderBy(o => o.Position.DistanceToSquared2D(p)).FirstOrDefault();
            return r == null ? 0f : r.Position.Z - (r.Kind == RowKind.Ped ? 1f : 0.5f);
        }

        /// <summary>
        /// Returns the position unchanged. ScriptHookVDotNet asks the game for a nearby safe
        /// coordinate and can return a different point.
        /// </summary>
        public static Vector3 GetSafeCoordForPed(Vector3 position, bool sidewalk = true, int flags = 0) => position;

        /// <summary>
        /// Draws nothing in this stub, unlike ScriptHookVDotNet, which draws the marker for the
        /// frame.
        /// </summary>
        public static void DrawMarker(MarkerType type, Vector3 pos, Vector3 dir, Vector3 rot, Vector3 scale, Color color,
            bool bobUpAndDown = false, bool faceCamera = false, bool rotateY = false, string textueDict = null, string textureName = null, bool drawOnEntity = false) { }
    }
}
