// Stand-in for the game's script-hook API: the in-memory world model behind every GTA.* view and native (not part of the game's API).
using System;
using System.Collections.Generic;
using System.Linq;
using GTA.Math;

namespace GTA
{
    internal enum RowKind { Ped, Vehicle, Prop, Pickup, Blip, Camera }

    /// <summary>One thing in the world, by handle: an entity, a blip or a camera.</summary>
    internal sealed class Row
    {
        public int Handle;
        public RowKind Kind;
        public int Model;
        public Vector3 Position, Rotation;
        public int Health, MaxHealth;
        public bool Killed, Visible = true, Frozen;
        public int Alpha = 255;
        public float Speed;
        public int AttachedTo;
        public Vector3 AttachOffset;
        public int BlipHandle;
        public readonly Dictionary<string, object> Settings = new Dictionary<string, object>();

        // ped
        public int Vehicle, Seat;
        public readonly Dictionary<uint, int> Weapons = new Dictionary<uint, int>();
        public uint CurrentWeapon = (uint)WeaponHash.Unarmed;
        public int RelationshipGroup;
        public bool InCover, Stealth;
        public int TaskStart, TaskEnd, SequenceEnd, SequenceStart, SequenceSteps;
        public string TaskName;
        public Action TaskDone;
        public string AnimDict, AnimName;
        public int AnimStart = int.MinValue;
        public bool AnimLoop;

        // vehicle
        public readonly bool[] DoorOpen = new bool[8], DoorBroken = new bool[8];
        public int LockStatus = 1;

        // pickup
        public bool Collected;

        // blip
        public int BlipEntity;
        public string BlipName;

        // camera
        public float Fov = 50f;
        public int InterpEnd;

        public T Get<T>(string key) => Settings.TryGetValue(key, out object v) && v is T t ? t : default(T);
        public void Set(string key, object value) => Settings[key] = value;

        public bool IsEntity => Kind == RowKind.Ped || Kind == RowKind.Vehicle || Kind == RowKind.Prop || Kind == RowKind.Pickup;
        public bool Dead => Killed || Health <= 0;
    }

    /// <summary>The whole stand-in state: clock, rows by handle, input, player, and the small bits of state natives answer from.</summary>
    internal static class State
    {
        internal const int AnimMs = 2000, SceneMs = 2000, SequenceMs = 2000, MoveMs = 1500, CutsceneMs = 3000, SoundMs = 1000, StreamMs = 2000;
        internal static readonly Vector3 PlayerStart = new Vector3(-817.0f, 178.0f, 72.2f);

        internal static int Time;
        internal static readonly Dictionary<int, Row> Rows = new Dictionary<int, Row>();
        internal static int NextHandle = 1;

        internal static int PlayerPed;
        internal static int Money, WantedLevel;
        /// <summary>Where the player was when the wanted level was last raised; the cops are lost LoseCopsDistance m from there.</summary>
        internal static Vector3 WantedAt;
        internal const float LoseCopsDistance = 300f;
        internal static bool PlayerControl = true;

        // input
        internal static readonly HashSet<Control> PendingPress = new HashSet<Control>(), Held = new HashSet<Control>(),
            JustPressed = new HashSet<Control>(), Disabled = new HashSet<Control>();
        internal static bool AllDisabled;

        // screen
        internal static bool FadedOut;
        internal static int FadeEnd;

        // cameras
        internal static int RenderingCam;
        internal static bool ScriptCamsRendering;

        // misc state the natives answer from
        internal sealed class Scene { public int Start; public float Base; public float Rate = 1f; }
        internal static readonly Dictionary<int, Scene> Scenes = new Dictionary<int, Scene>();
        internal static readonly Dictionary<int, List<Action<Row>>> Sequences = new Dictionary<int, List<Action<Row>>>();
        internal static int OpenSequence;
        /// <summary>Sequences whose last step is a looped anim: once reached, that step stays current until the ped's tasks are cleared.</summary>
        internal static readonly HashSet<int> LoopingSequences = new HashSet<int>();
        internal static readonly Dictionary<int, int> SoundEnds = new Dictionary<int, int>();
        internal static int StreamEnd = int.MinValue;
        internal static int CutsceneStart = int.MinValue, CutsceneEnd = int.MinValue;
        internal static readonly HashSet<int> RelationshipGroups = new HashSet<int>();
        internal static readonly HashSet<string> RemovedIpls = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        internal static readonly HashSet<string> RenderTargets = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        internal static readonly List<string> ScaleformCalls = new List<string>();
        internal static readonly List<string> SoundsPlayed = new List<string>();
        internal static int ScaleformValue;
        internal static int NextId = 1;
        internal static int FakeWantedLevel;
        internal static readonly HashSet<int> TaskNames = new HashSet<int>();
        internal static readonly Dictionary<int, int> ScaleformTokens = new Dictionary<int, int>();
        /// <summary>Movie names by handle; the movie method call being built (BEGIN, PUSH_..., END); the celebration wall being built.</summary>
        internal sealed class MovieCall { public int Movie; public string Method; public readonly List<object> Params = new List<object>(); }
        internal sealed class WallRow { public string Title = "", Mission = "", Rep = ""; public readonly List<string> Rows = new List<string>(); }
        internal static readonly Dictionary<int, string> Movies = new Dictionary<int, string>();
        internal static MovieCall Method;
        internal static WallRow Wall;
        internal sealed class DoorRow { public int Model; public Vector3 Position; public int State; }
        internal static readonly Dictionary<int, DoorRow> Doors = new Dictionary<int, DoorRow>();
        internal static readonly HashSet<int> Ropes = new HashSet<int>(), LoopedFx = new HashSet<int>();
        internal static readonly HashSet<string> AudioScenes = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

        // text shown
        internal static bool TextOpen;
        internal static string LastHelp, LastText, LastSubtitle;
        internal static int LastTextTime = int.MinValue, LastHelpTime = int.MinValue, LastSubtitleEnd = int.MinValue, HelpDuration;
        internal static readonly List<string> TextParts = new List<string>();

        static State() { Reset(); }

        internal static void Reset()
        {
            Time = 0;
            Rows.Clear(); NextHandle = 1;
            Money = 2000000; WantedLevel = 0; PlayerControl = true;
            PendingPress.Clear(); Held.Clear(); JustPressed.Clear(); Disabled.Clear(); AllDisabled = false;
            FadedOut = false; FadeEnd = 0;
            RenderingCam = 0; ScriptCamsRendering = false;
            Scenes.Clear(); Sequences.Clear(); LoopingSequences.Clear(); OpenSequence = 0; SoundEnds.Clear(); StreamEnd = int.MinValue;
            CutsceneStart = CutsceneEnd = int.MinValue;
            RelationshipGroups.Clear(); RemovedIpls.Clear(); RenderTargets.Clear();
            ScaleformCalls.Clear(); SoundsPlayed.Clear(); ScaleformValue = 0; NextId = 1;
            Movies.Clear(); Method = null; Wall = null;
            FakeWantedLevel = 0; ScaleformTokens.Clear(); Doors.Clear(); Ropes.Clear(); LoopedFx.Clear(); AudioScenes.Clear();
            TextOpen = false; LastHelp = LastText = LastSubtitle = null; LastTextTime = LastHelpTime = LastSubtitleEnd = int.MinValue; TextParts.Clear();
            foreach (string g in new[] { "PLAYER", "CIVMALE", "CIVFEMALE", "COP", "SECURITY_GUARD", "ARMY", "GANG_1" })
                RelationshipGroups.Add(Joaat(g));
            Row p = Create(RowKind.Ped, (int)PedHash.Michael, PlayerStart, 0f);
            p.RelationshipGroup = Joaat("PLAYER");
            PlayerPed = p.Handle;
            foreach (var m in MapProps) Create(RowKind.Prop, Joaat(m.Model), m.Position, m.Heading);
        }

        /// <summary>Props of the game's map that the mod looks up by model near a point (World.GetClosestProp/GetNearbyProps): there with the world.</summary>
        internal static readonly (string Model, Vector3 Position, float Heading)[] MapProps =
        {
            ("prop_ld_keypad_01b", new Vector3(824.6399f, -2210.141f, -48.74f), 0f),  // the casino podium garage's entrance keypad
            ("hei_heist_apart2_door", new Vector3(-24.97746f, -598.1375f, 80.18041f), 0f),  // the 4 Integrity Way apartment's front door
            ("hei_heist_apart2_door", new Vector3(-1455.77f, -534.4214f, 74.19384f), 0f),   // the Del Perro Heights apartment's front door
            ("apa_p_mp_door_apartfrt_door", new Vector3(-778.5566f, 340.2328f, 196.8354f), 0f),  // the Eclipse Towers apartment's front door
        };

        internal static int Joaat(string s)
        {
            uint h = 0;
            foreach (char c in (s ?? "").ToLowerInvariant())
            {
                h += c; h += h << 10; h ^= h >> 6;
            }
            h += h << 3; h ^= h >> 11; h += h << 15;
            return unchecked((int)h);
        }

        internal static Row Get(int handle) => handle != 0 && Rows.TryGetValue(handle, out Row r) ? r : null;
        internal static Row Entity(int handle) { Row r = Get(handle); return r != null && r.IsEntity ? r : null; }
        internal static Row Of(RowKind kind, int handle) { Row r = Get(handle); return r != null && r.Kind == kind ? r : null; }

        internal static Row Create(RowKind kind, int model, Vector3 position, float heading)
        {
            var r = new Row { Handle = NextHandle++, Kind = kind, Model = model, Position = position, Rotation = new Vector3(0f, 0f, heading) };
            r.Health = r.MaxHealth = kind == RowKind.Ped ? 200 : kind == RowKind.Vehicle ? 1000 : 100;
            Rows[r.Handle] = r;
            return r;
        }

        internal static void Delete(int handle)
        {
            Row r = Get(handle);
            if (r == null) return;
            Rows.Remove(handle);
            if (RenderingCam == handle) RenderingCam = 0;
            foreach (Row o in Rows.Values.ToList())
            {
                if (o.AttachedTo == handle) o.AttachedTo = 0;
                if (o.Vehicle == handle) o.Vehicle = 0;
                if (o.Kind == RowKind.Blip && o.BlipEntity == handle) Rows.Remove(o.Handle);
            }
        }

        internal static Row CreateBlip(int entity, Vector3 position)
        {
            Row e = Entity(entity);
            var b = new Row { Handle = NextHandle++, Kind = RowKind.Blip, BlipEntity = e != null ? entity : 0, Position = position };
            b.Set("Alpha", 255);
            Rows[b.Handle] = b;
            if (e != null) e.BlipHandle = b.Handle;
            return b;
        }

        internal static Vector3 BlipPosition(Row b)
        {
            Row e = Entity(b.BlipEntity);
            return e != null ? Pos(e) : b.Position;
        }

        internal static Row CreateCamera(Vector3 position, Vector3 rotation, float fov)
        {
            var c = new Row { Handle = NextHandle++, Kind = RowKind.Camera, Position = position, Rotation = rotation, Fov = fov <= 0f ? 50f : fov };
            Rows[c.Handle] = c;
            return c;
        }

        internal static Row Player => Get(PlayerPed);

        // ---- offsets (heading only, which is enough for the stand-in) ----
        internal static Vector3 Offset(Row r, Vector3 offset) => r == null ? offset : Offset(Pos(r), r.Rotation.Z, offset);

        private static Vector3 Offset(Vector3 at, float heading, Vector3 offset)
        {
            double h = heading * System.Math.PI / 180.0;
            float c = (float)System.Math.Cos(h), s = (float)System.Math.Sin(h);
            return new Vector3(at.X + offset.X * c - offset.Y * s, at.Y + offset.X * s + offset.Y * c, at.Z + offset.Z);
        }

        /// <summary>Where an entity is now: a ped in a vehicle is where the vehicle is; an attached entity is at its parent's offset.</summary>
        internal static Vector3 Pos(Row r, int depth = 0)
        {
            if (depth < 4)
            {
                if (r.Kind == RowKind.Ped && Entity(r.Vehicle) is Row v) return Pos(v, depth + 1);
                if (r.AttachedTo != 0 && Entity(r.AttachedTo) is Row p && p != r) return Offset(Pos(p, depth + 1), p.Rotation.Z, r.AttachOffset);
            }
            return r.Position;
        }

        /// <summary>Attaches an entity to another at an offset from it (ATTACH_ENTITY_TO_ENTITY, Entity.AttachTo).</summary>
        internal static void Attach(Row r, Row parent, Vector3 offset)
        {
            if (r == null || parent == null || r == parent) return;
            r.AttachedTo = parent.Handle; r.AttachOffset = offset;
            r.Position = Pos(r);
        }

        internal static float HeadingTo(Vector3 from, Vector3 to) => Vector3.ToHeading(to - from);

        // ---- peds, vehicles, tasks ----
        internal static void PutIntoVehicle(Row ped, Row veh, int seat)
        {
            if (ped == null || veh == null) return;
            if (seat < -1)
            {
                seat = -1;
                while (PedOnSeat(veh, seat) != null && seat < 8) seat++;
            }
            Row other = PedOnSeat(veh, seat);
            if (other != null && other != ped) other.Vehicle = 0;
            ped.Vehicle = veh.Handle; ped.Seat = seat; ped.Position = veh.Position; ped.InCover = false;
        }

        internal static void LeaveVehicle(Row ped)
        {
            Row veh = Entity(ped?.Vehicle ?? 0);
            if (ped == null || veh == null) { if (ped != null) ped.Vehicle = 0; return; }
            ped.Vehicle = 0;
            ped.Position = Offset(veh, new Vector3(ped.Seat % 2 == 0 ? 2f : -2f, 0f, 0f));
        }

        internal static Row PedOnSeat(Row veh, int seat) =>
            veh == null ? null : Rows.Values.FirstOrDefault(p => p.Kind == RowKind.Ped && p.Vehicle == veh.Handle && p.Seat == seat);

        /// <summary>Starts a timed task on a ped: after ms of game time, done runs (arrival, getting in, ...).</summary>
        internal static void StartTask(Row ped, int ms, Action<Row> done, string name = null)
        {
            if (ped == null) return;
            ped.InCover = false;
            ped.TaskName = name;
            if (name != null) TaskNames.Add(Joaat(name));
            ped.TaskStart = Time;
            ped.SequenceEnd = 0;
            ped.TaskEnd = Time + System.Math.Max(1, ms);
            ped.TaskDone = done == null ? (Action)null : () => { if (Rows.ContainsKey(ped.Handle)) done(ped); };
        }

        /// <summary>A task given to ped 0 while a sequence is open becomes a step of that sequence; otherwise it starts on the ped.</summary>
        internal static void Task(int pedHandle, int ms, Action<Row> done, string name = null)
        {
            if (pedHandle == 0 && OpenSequence != 0) AddStep(OpenSequence, done);
            else StartTask(Entity(pedHandle), ms, done, name);
        }

        internal static int CreateSequence()
        {
            int id = NextId++;
            Sequences[id] = new List<Action<Row>>();
            return id;
        }

        /// <summary>Adds a step to a sequence (a step after a looped anim ends the loop).</summary>
        internal static void AddStep(int sequence, Action<Row> done)
        {
            Sequences[sequence].Add(done ?? (p => { }));
            LoopingSequences.Remove(sequence);
        }

        /// <summary>GET_SCRIPT_TASK_STATUS: 1 while a task runs (of that name, or any task if the name is not one the stand-in gives), else 7.</summary>
        internal static int TaskStatus(Row ped, int taskHash)
        {
            if (ped == null || Time >= ped.TaskEnd) return 7;
            if (ped.TaskName != null && Joaat(ped.TaskName) == taskHash) return 1;
            return TaskNames.Contains(taskHash) ? 7 : 1;
        }

        internal static bool Running(Row ped, string name) => ped != null && Time < ped.TaskEnd && ped.TaskName == name;

        internal static void PerformSequence(Row ped, int sequence)
        {
            if (ped == null) return;
            List<Action<Row>> steps = Sequences.TryGetValue(sequence, out var s) ? s.ToList() : new List<Action<Row>>();
            StartTask(ped, SequenceMs, p => steps.ForEach(step => step(p)), "SCRIPT_TASK_PERFORM_SEQUENCE");
            ped.SequenceStart = Time;
            ped.SequenceSteps = System.Math.Max(1, steps.Count);
            ped.SequenceEnd = LoopingSequences.Contains(sequence) ? int.MaxValue : ped.TaskEnd;
        }

        internal static void ClearTasks(Row ped)
        {
            if (ped == null) return;
            ped.TaskEnd = 0; ped.TaskDone = null; ped.TaskName = null; ped.SequenceEnd = 0; ped.InCover = false;
            ped.AnimStart = int.MinValue;
        }

        internal static void MoveTo(Row ped, Vector3 target, float heading = float.NaN)
        {
            Row veh = Entity(ped.Vehicle);
            Row mover = veh ?? ped;
            if (float.IsNaN(heading)) heading = mover.Position.DistanceTo2D(target) > 0.01f ? HeadingTo(mover.Position, target) : mover.Rotation.Z;
            mover.Position = target;
            mover.Rotation = new Vector3(mover.Rotation.X, mover.Rotation.Y, heading);
            if (veh != null) ped.Position = target;
        }

        /// <summary>A ped drives (as driver, if not already inside) the vehicle to the target.</summary>
        internal static void Drive(Row ped, int vehicle, Vector3 target)
        {
            Row v = Of(RowKind.Vehicle, vehicle);
            if (v != null && ped.Vehicle != v.Handle) PutIntoVehicle(ped, v, -1);
            MoveTo(ped, target);
        }

        /// <summary>A vehicle given a forward speed rolls that far ahead in one frame (callers that keep it rolling set it every frame).</summary>
        internal static void SetForwardSpeed(Row v, float speed)
        {
            if (v == null) return;
            v.Speed = speed;
            v.Position = Offset(v, new Vector3(0f, speed * StandIn.FrameMs / 1000f, 0f));
        }

        internal static void PlayAnim(Row r, string dict, string name, bool loop = false)
        {
            if (r == null) return;
            r.AnimDict = dict; r.AnimName = name; r.AnimStart = Time; r.AnimLoop = loop;
        }

        // a looped anim plays until it is stopped, cleared or replaced
        internal static bool PlayingAnim(Row r, string dict, string name) =>
            r != null && r.AnimStart != int.MinValue && (r.AnimLoop || Time - r.AnimStart < AnimMs) && (dict == null || string.Equals(dict, r.AnimDict, StringComparison.OrdinalIgnoreCase))
            && (name == null || string.Equals(name, r.AnimName, StringComparison.OrdinalIgnoreCase));

        internal static float AnimTime(Row r)
        {
            if (r == null || r.AnimStart == int.MinValue) return 0f;
            return System.Math.Min(1f, (Time - r.AnimStart) / (float)AnimMs);
        }

        // ---- synchronized scenes ----
        internal static int CreateScene()
        {
            int id = NextId++;
            Scenes[id] = new Scene { Start = Time };
            return id;
        }

        internal static float ScenePhase(int id)
        {
            if (!Scenes.TryGetValue(id, out Scene s)) return 1f;
            float p = s.Base + (Time - s.Start) / (float)SceneMs * s.Rate;
            return System.Math.Max(0f, System.Math.Min(1f, p));
        }

        internal static void SetScenePhase(int id, float phase)
        {
            if (!Scenes.TryGetValue(id, out Scene s)) return;
            s.Base = phase; s.Start = Time;
        }

        internal static void SetSceneRate(int id, float rate)
        {
            if (!Scenes.TryGetValue(id, out Scene s)) return;
            s.Base = ScenePhase(id); s.Start = Time; s.Rate = rate;
        }

        /// <summary>Is the point inside the angled area: the strip from a to b (on the XY plane) of the given width, between their heights.</summary>
        internal static bool InAngledArea(Vector3 p, Vector3 a, Vector3 b, float width, bool includeZ)
        {
            float dx = b.X - a.X, dy = b.Y - a.Y, len2 = dx * dx + dy * dy;
            float t = len2 == 0f ? 0f : ((p.X - a.X) * dx + (p.Y - a.Y) * dy) / len2;
            if (t < 0f || t > 1f) return false;
            float cx = a.X + t * dx - p.X, cy = a.Y + t * dy - p.Y;
            if (cx * cx + cy * cy > width * width / 4f) return false;
            return !includeZ || (p.Z >= System.Math.Min(a.Z, b.Z) - 1f && p.Z <= System.Math.Max(a.Z, b.Z) + 1f);
        }

        // ---- interiors ----
        /// <summary>Interiors larger than one 100 m cell or lying across cell edges, as boxes (min, max): every point inside is in one interior.</summary>
        internal static readonly Vector3[][] InteriorBoxes =
        {
            new[] { new Vector3(1160f, -3280f, -60f), new Vector3(1240f, -3220f, -40f) },  // the business garage (under the docks)
            new[] { new Vector3(1545f, 355f, -62f), new Vector3(1580f, 465f, -44f) },      // the submarine's inside
            new[] { new Vector3(500f, -2650f, -55f), new Vector3(545f, -2590f, -44f) },    // the Yeti's garage (a tuner garage under the docks)
            new[] { new Vector3(1040f, -3115f, -45f), new Vector3(1080f, -3090f, -35f) },  // the archive warehouse
            new[] { new Vector3(2715f, -400f, -52f), new Vector3(2760f, -350f, -40f) },    // the arcade's floor
            new[] { new Vector3(2665f, -410f, -60f), new Vector3(2715f, -350f, -52f) },    // the arcade's basement
            new[] { new Vector3(830f, -3020f, -55f), new Vector3(870f, -2980f, -40f) },    // the cash warehouse (laundry)
            new[] { new Vector3(-45f, -610f, 74f), new Vector3(-5f, -575f, 86f) },         // the 4 Integrity Way apartment
            new[] { new Vector3(-1480f, -560f, 68f), new Vector3(-1445f, -518f, 80f) },    // the Del Perro Heights apartment
            new[] { new Vector3(-785f, 310f, 190f), new Vector3(-755f, 350f, 205f) },      // the Eclipse Towers apartment
        };

        internal static int InteriorAt(Vector3 p)
        {
            for (int i = 0; i < InteriorBoxes.Length; i++)
                if (InBox(p, InteriorBoxes[i][0], InteriorBoxes[i][1])) return 0x1000000 + i;
            int x = (int)System.Math.Floor(p.X / 100f), y = (int)System.Math.Floor(p.Y / 100f), z = (int)System.Math.Floor(p.Z / 100f);
            return 1 + (unchecked(x * 73856093 ^ y * 19349663 ^ z * 83492791) & 0xFFFFFF);
        }

        // ---- rooms ----
        /// <summary>The rooms the mod asks for by key (GET_ROOM_KEY_FROM_ENTITY), as boxes (min, max) with the room's key; elsewhere the key is 0.</summary>
        internal static readonly (Vector3 Min, Vector3 Max, uint Key)[] RoomBoxes =
        {
            (new Vector3(2490f, -273f, -42f), new Vector3(2500f, -261f, -36f), 2621531193u),  // the casino hotel's service room
        };

        internal static int RoomAt(Vector3 p)
        {
            foreach (var room in RoomBoxes)
                if (InBox(p, room.Min, room.Max)) return unchecked((int)room.Key);
            return 0;
        }

        private static bool InBox(Vector3 p, Vector3 min, Vector3 max) =>
            p.X >= min.X && p.X <= max.X && p.Y >= min.Y && p.Y <= max.Y && p.Z >= min.Z && p.Z <= max.Z;

        // ---- the per-frame world update ----
        internal static void BeginFrameInput()
        {
            JustPressed.Clear(); Disabled.Clear(); AllDisabled = false;
            JustPressed.UnionWith(PendingPress);
            PendingPress.Clear();
        }

        internal static void Update()
        {
            foreach (Row r in Rows.Values.Where(r => r.TaskDone != null && Time >= r.TaskEnd).ToList())
            {
                Action done = r.TaskDone;
                r.TaskDone = null;
                done();
            }
            foreach (Row r in Rows.Values.Where(r => r.Vehicle != 0 || r.AttachedTo != 0).ToList()) r.Position = Pos(r);
            Row player = Player;
            if (player != null)
                foreach (Row p in Rows.Values.Where(p => p.Kind == RowKind.Pickup && !p.Collected && p.Position.DistanceTo(Pos(player)) < 1.5f).ToList())
                    p.Collected = true;
            if (player != null && WantedLevel > 0 && Pos(player).DistanceTo(WantedAt) > LoseCopsDistance) WantedLevel = 0;
        }

        internal static void SetWanted(int level)
        {
            WantedLevel = level;
            if (level > 0 && Player != null) WantedAt = Pos(Player);
        }

        internal static bool FadingDone => Time >= FadeEnd;
    }
}
