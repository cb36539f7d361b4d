// Stand-in for the game's script-hook API: the native table. One handler per native hash; natives the code waits or branches on
// answer from the world model, loading queries answer true (Generic), every other native does nothing and returns the default.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using GTA.Math;
using TextOut = GTA.UI.Text;

namespace GTA.Native
{
    internal static class NativeTable
    {
        private static readonly Dictionary<Hash, Func<NativeArgs, object>> table = new Dictionary<Hash, Func<NativeArgs, object>>();

        /// <summary>
        /// A hash with no handler returns null here and does nothing else, whereas in the game
        /// every native runs its own code, so setters the table omits change nothing and getters it
        /// omits give the type's default.
        /// </summary>
        internal static object Invoke(Hash hash, InputArgument[] arguments) =>
            table.TryGetValue(hash, out var handler) ? handler(new NativeArgs(arguments)) : null;

        private static void On(Hash hash, Func<NativeArgs, object> handler) => table[hash] = handler;
        private static void Do(Hash hash, Action<NativeArgs> handler) => table[hash] = a => { handler(a); return null; };

        private static Row E(NativeArgs a, int i) => State.Entity(a.Int(i));
        private static Row P(NativeArgs a, int i) => State.Of(RowKind.Ped, a.Int(i));
        private static Row V(NativeArgs a, int i) => State.Of(RowKind.Vehicle, a.Int(i));
        private static Row B(NativeArgs a, int i) => State.Of(RowKind.Blip, a.Int(i));
        private static Row C(NativeArgs a, int i) => State.Of(RowKind.Camera, a.Int(i));
        private static WeaponCollection W(NativeArgs a) => P(a, 0) is Row p ? new Ped(p.Handle).Weapons : null;
        private static int Now => State.Time;

        static NativeTable()
        {
            Entities();
            PedsAndVehicles();
            Tasks();
            Weapons();
            Player();
            Blips();
            Cameras();
            Streaming();
            Scenes();
            Input();
            Text();
            Scaleforms();
            Audio();
            Misc();
            Generic();
        }

        private static void Entities()
        {
            On(Hash.CREATE_VEHICLE, a => State.Create(RowKind.Vehicle, a.Int(0), a.Vec(1), a.Float(4)).Handle);
            On(Hash.CREATE_OBJECT_NO_OFFSET, a => State.Create(RowKind.Prop, a.Int(0), a.Vec(1), 0f).Handle);

            On(Hash.IS_ENTITY_DEAD, a => E(a, 0)?.Dead ?? true);
            On(Hash.IS_PED_INJURED, a => E(a, 0)?.Dead ?? true);
            On(Hash.HAS_ENTITY_BEEN_DAMAGED_BY_ENTITY, a => E(a, 0) is Row r && r.Get<int>("DamagedBy") != 0 && r.Get<int>("DamagedBy") == a.Int(1));
            Do(Hash.CLEAR_ENTITY_LAST_DAMAGE_ENTITY, a => E(a, 0)?.Settings.Remove("DamagedBy"));
            On(Hash.GET_ENTITY_MODEL, a => E(a, 0)?.Model ?? 0);
            On(Hash.GET_ENTITY_COORDS, a => E(a, 0) is Row r ? State.Pos(r) : Vector3.Zero);
            Do(Hash.SET_ENTITY_COORDS, a => { Row r = E(a, 0); if (r != null) r.Position = a.Vec(1); });
            Do(Hash.SET_ENTITY_HEADING, a => { Row r = E(a, 0); if (r != null) r.Rotation = new Vector3(r.Rotation.X, r.Rotation.Y, a.Float(1)); });
            Do(Hash.SET_ENTITY_ROTATION, a => { Row r = E(a, 0); if (r != null) r.Rotation = a.Vec(1); });
            On(Hash.GET_ENTITY_SPEED, a => E(a, 0)?.Speed ?? 0f);
            On(Hash.GET_ENTITY_HEALTH, a => E(a, 0)?.Health ?? 0);
            Do(Hash.SET_ENTITY_HEALTH, a => { Row r = E(a, 0); if (r != null) r.Health = a.Int(1); });
            Do(Hash.SET_ENTITY_MAX_HEALTH, a => { Row r = E(a, 0); if (r != null) r.MaxHealth = a.Int(1); });
            Do(Hash.ATTACH_ENTITY_TO_ENTITY, a => State.Attach(E(a, 0), E(a, 1), a.Vec(3)));
            Do(Hash.DETACH_ENTITY, a => { Row r = E(a, 0); if (r != null) r.AttachedTo = 0; });
            On(Hash.GET_OFFSET_FROM_ENTITY_IN_WORLD_COORDS, a => State.Offset(E(a, 0), a.Vec(1)));
            On(Hash.IS_ENTITY_IN_ANGLED_AREA, a => E(a, 0) is Row r && State.InAngledArea(r.Position, a.Vec(1), a.Vec(4), a.Float(7), a.Bool(9)));
            On(Hash.GET_ENTITY_MATRIX, a =>
            {
                Row r = E(a, 0);
                // In the game the up vector comes from the entity's full rotation, but here it is
                // always world up (0, 0, 1), so pitch and roll never tilt the matrix.
                a.Out(1, State.Offset(r, new Vector3(0f, 1f, 0f)) - (r?.Position ?? Vector3.Zero));
                a.Out(2, State.Offset(r, new Vector3(1f, 0f, 0f)) - (r?.Position ?? Vector3.Zero));
                a.Out(3, new Vector3(0f, 0f, 1f));
                a.Out(4, r?.Position ?? Vector3.Zero);
                return null;
            });
            // Every model gets the same 2 m cube here, whereas the game returns each model's own
            // bounding box.
            On(Hash.GET_MODEL_DIMENSIONS, a => { a.Out(1, new Vector3(-1f, -1f, -1f)); a.Out(2, new Vector3(1f, 1f, 1f)); return null; });
            On(Hash.PLACE_OBJECT_ON_GROUND_PROPERLY, a => E(a, 0) != null);
            On(Hash.SET_VEHICLE_ON_GROUND_PROPERLY, a => E(a, 0) != null);
            On(Hash.SLIDE_OBJECT, a => { Row r = E(a, 0); if (r != null) r.Position = a.Vec(1); return true; });
            On(Hash.GET_PED_BONE_COORDS, a => State.Offset(E(a, 0), a.Vec(2)));
            // The bone id comes back unchanged as the index, whereas the game maps it to the
            // bone's slot in that ped's skeleton; GET_PED_BONE_COORDS here ignores the bone and
            // uses only the offset.
            On(Hash.GET_PED_BONE_INDEX, a => a.Int(1));
            On(Hash.GET_ROOM_KEY_FROM_ENTITY, a => E(a, 0) is Row r ? State.RoomAt(State.Pos(r)) : 0);

            // entity animations: play ~2 s of game time
            On(Hash.IS_ENTITY_PLAYING_ANIM, a => State.PlayingAnim(E(a, 0), a.Str(1), a.Str(2)));
            On(Hash.GET_ENTITY_ANIM_CURRENT_TIME, a => State.AnimTime(E(a, 0)));
        }

        private static void PedsAndVehicles()
        {
            // Engine health is a fixed 1000 for any existing vehicle, with no damage tracking,
            // unlike the game, where it drops as the engine is hurt.
            On(Hash.GET_VEHICLE_ENGINE_HEALTH, a => V(a, 0) != null ? 1000f : 0f);
            On(Hash.IS_VEHICLE_DRIVEABLE, a => V(a, 0) is Row v && new Vehicle(v.Handle).IsDriveable);
            Do(Hash.SET_PED_STEALTH_MOVEMENT, a => { Row p = P(a, 0); if (p != null) p.Stealth = a.Bool(1); });
            On(Hash.GET_PED_STEALTH_MOVEMENT, a => P(a, 0)?.Stealth ?? false);

            // clothes: what is set is what is read back
            Do(Hash.SET_PED_COMPONENT_VARIATION, a => P(a, 0)?.Set("Comp" + a.Int(1), new[] { a.Int(2), a.Int(3), a.Int(4) }));
            On(Hash.GET_PED_DRAWABLE_VARIATION, a => P(a, 0)?.Get<int[]>("Comp" + a.Int(1))?[0] ?? 0);
            On(Hash.GET_PED_TEXTURE_VARIATION, a => P(a, 0)?.Get<int[]>("Comp" + a.Int(1))?[1] ?? 0);
            On(Hash.GET_PED_PALETTE_VARIATION, a => P(a, 0)?.Get<int[]>("Comp" + a.Int(1))?[2] ?? 0);
            Do(Hash.SET_PED_PROP_INDEX, a => P(a, 0)?.Set("Prop" + a.Int(1), new[] { a.Int(2), a.Int(3) }));
            On(Hash.GET_PED_PROP_INDEX, a => P(a, 0)?.Get<int[]>("Prop" + a.Int(1))?[0] ?? -1);
            On(Hash.GET_PED_PROP_TEXTURE_INDEX, a => P(a, 0)?.Get<int[]>("Prop" + a.Int(1))?[1] ?? -1);
            Do(Hash.CLEAR_PED_PROP, a => P(a, 0)?.Settings.Remove("Prop" + a.Int(1)));
            Do(Hash.CLEAR_ALL_PED_PROPS, a => { Row p = P(a, 0); if (p != null) foreach (string k in p.Settings.Keys.Where(k => k.StartsWith("Prop")).ToList()) p.Settings.Remove(k); });

            // relationship groups
            On(Hash.ADD_RELATIONSHIP_GROUP, a =>
            {
                int hash = World.AddRelationshipGroup(a.Str(0)).Hash;
                a.Out(1, hash);
                return hash;
            });
            Do(Hash.REMOVE_RELATIONSHIP_GROUP, a => State.RelationshipGroups.Remove(a.Int(0)));
            On(Hash.DOES_RELATIONSHIP_GROUP_EXIST, a => State.RelationshipGroups.Contains(a.Int(0)));
            Do(Hash.SET_PED_RELATIONSHIP_GROUP_HASH, a => { Row p = P(a, 0); if (p != null) p.RelationshipGroup = a.Int(1); });
        }

        private static void Tasks()
        {
            // A task given to ped 0 while a sequence is open becomes a step of it (State.Task).
            Do(Hash.OPEN_SEQUENCE_TASK, a =>
            {
                State.OpenSequence = State.CreateSequence();
                a.Out(0, State.OpenSequence);
            });
            Do(Hash.CLOSE_SEQUENCE_TASK, a => State.OpenSequence = 0);
            Do(Hash.CLEAR_SEQUENCE_TASK, a => { State.Sequences.Remove(a.Int(0)); State.LoopingSequences.Remove(a.Int(0)); a.Out(0, 0); });
            Do(Hash.TASK_PERFORM_SEQUENCE, a => State.PerformSequence(P(a, 0), a.Int(1)));
            // the index of the step running: the steps share the sequence's time; a looped last step stays current
            On(Hash.GET_SEQUENCE_PROGRESS, a => P(a, 0) is Row p && Now < p.SequenceEnd
                ? System.Math.Min(p.SequenceSteps - 1, (int)((long)(Now - p.SequenceStart) * p.SequenceSteps / State.SequenceMs)) : -1);
            On(Hash.GET_SCRIPT_TASK_STATUS, a => State.TaskStatus(P(a, 0), a.Int(1)));

            Do(Hash.TASK_GO_STRAIGHT_TO_COORD, a => { Vector3 t = a.Vec(1); float h = a.Float(6); State.Task(a.Int(0), State.MoveMs, p => State.MoveTo(p, t, h), "SCRIPT_TASK_GO_STRAIGHT_TO_COORD"); });
            Do(Hash.TASK_FOLLOW_NAV_MESH_TO_COORD, a => { Vector3 t = a.Vec(1); State.Task(a.Int(0), State.MoveMs, p => State.MoveTo(p, t), "SCRIPT_TASK_FOLLOW_NAV_MESH_TO_COORD"); });
            Do(Hash.TASK_PED_SLIDE_TO_COORD, a => { Vector3 t = a.Vec(1); float h = a.Float(4); State.Task(a.Int(0), State.MoveMs, p => State.MoveTo(p, t, h), "SCRIPT_TASK_PED_SLIDE_TO_COORD"); });
            Do(Hash.TASK_PUT_PED_DIRECTLY_INTO_COVER, a => { Row p = P(a, 0); if (p != null) { State.ClearTasks(p); p.Position = a.Vec(1); p.InCover = true; } });
            Do(Hash.TASK_PLAY_ANIM, a =>
            {
                string d = a.Str(1), n = a.Str(2);
                bool loop = (a.Int(6) & 1) != 0;
                if (a.Int(0) == 0 && State.OpenSequence != 0)
                {
                    State.Task(0, 0, p => State.PlayAnim(p, d, n, loop));
                    if (loop) State.LoopingSequences.Add(State.OpenSequence);
                }
                else State.PlayAnim(P(a, 0), d, n, loop);
            });
            Do(Hash.TASK_PLAY_ANIM_ADVANCED, a => { string d = a.Str(1), n = a.Str(2); if (a.Int(0) == 0 && State.OpenSequence != 0) State.Task(0, 0, p => State.PlayAnim(p, d, n)); else State.PlayAnim(P(a, 0), d, n, (a.Int(12) & 1) != 0); });
            Do(Hash.TASK_START_SCENARIO_AT_POSITION, a =>
            {
                Vector3 t = a.Vec(2); float h = a.Float(5);
                State.Task(a.Int(0), a.Bool(8) ? 0 : State.MoveMs, p => State.MoveTo(p, t, h), "SCRIPT_TASK_START_SCENARIO_AT_POSITION");
            });
            // rappel: ~3 s; state 1 (start), 2 (going down), 4 (at the bottom, for the last 0.5 s); ends at minZ
            Do(Hash.TASK_RAPPEL_DOWN_WALL_USING_CLIPSET_OVERRIDE, a =>
            {
                Vector3 end = a.Vec(4); float minZ = a.Float(7);
                State.Task(a.Int(0), 3000, p => p.Position = new Vector3(end.X, end.Y, minZ + 1f), "SCRIPT_TASK_RAPPEL_DOWN_WALL");
            });
            On(Hash.GET_TASK_RAPPEL_DOWN_WALL_STATE, a =>
            {
                Row p = P(a, 0);
                if (!State.Running(p, "SCRIPT_TASK_RAPPEL_DOWN_WALL")) return 0;
                int t = Now - p.TaskStart;
                return t < 300 ? 1 : t < 2500 ? 2 : 4;
            });
            On(Hash.GET_VEHICLE_PED_IS_TRYING_TO_ENTER, a => P(a, 0) is Row p && State.Running(p, "SCRIPT_TASK_ENTER_VEHICLE") ? p.Get<int>("Entering") : 0);
            Do(Hash.TASK_SYNCHRONIZED_SCENE, a => State.PlayAnim(P(a, 0), a.Str(2), a.Str(3)));
            Do(Hash.PLAY_SYNCHRONIZED_ENTITY_ANIM, a => State.PlayAnim(E(a, 0), a.Str(4), a.Str(3)));
            Do(Hash.STOP_SYNCHRONIZED_ENTITY_ANIM, a => { Row r = E(a, 0); if (r != null) r.AnimStart = int.MinValue; });
        }

        private static void Weapons()
        {
            Do(Hash.GIVE_WEAPON_TO_PED, a => W(a)?.Give((WeaponHash)a.UInt(1), a.Int(2), a.Bool(4), false));
            On(Hash.HAS_PED_GOT_WEAPON, a => W(a)?.HasWeapon((WeaponHash)a.UInt(1)) ?? false);
            Do(Hash.SET_CURRENT_PED_WEAPON, a => W(a)?.Select((WeaponHash)a.UInt(1)));
            On(Hash.GET_CURRENT_PED_WEAPON, a =>
            {
                Row p = P(a, 0);
                a.Out(1, unchecked((int)(p?.CurrentWeapon ?? (uint)WeaponHash.Unarmed)));
                return p != null;
            });
            Do(Hash.REMOVE_WEAPON_FROM_PED, a => W(a)?.Remove((WeaponHash)a.UInt(1)));
            On(Hash.GET_AMMO_IN_CLIP, a =>
            {
                Row p = P(a, 0);
                int n = p != null && p.Weapons.TryGetValue(a.UInt(1), out int ammo) ? ammo : 0;
                if (p != null && p.Settings.TryGetValue("Clip" + a.UInt(1), out object clip)) n = System.Math.Min(n, (int)clip);
                a.Out(2, n);
                return p != null && p.Weapons.ContainsKey(a.UInt(1));
            });
            // a clip set by hand holds until the ped reloads
            Do(Hash.SET_AMMO_IN_CLIP, a => P(a, 0)?.Set("Clip" + a.UInt(1), a.Int(2)));
            On(Hash.MAKE_PED_RELOAD, a =>
            {
                Row p = P(a, 0);
                if (p == null) return false;
                p.Settings.Remove("Clip" + p.CurrentWeapon);
                return true;
            });
        }

        private static void Player()
        {
            Do(Hash.SET_PLAYER_CONTROL, a => State.PlayerControl = a.Bool(1));
            On(Hash.IS_PLAYER_CONTROL_ON, a => State.PlayerControl);
            Do(Hash.SET_PLAYER_MODEL, a => { Row p = State.Player; if (p != null) p.Model = a.Int(1); });
            On(Hash.GET_PLAYER_WANTED_LEVEL, a => State.WantedLevel);
            Do(Hash.SET_PLAYER_WANTED_LEVEL, a => State.SetWanted(a.Int(1)));
            Do(Hash.SET_PLAYER_WANTED_LEVEL_NO_DROP, a => State.SetWanted(a.Int(1)));
            Do(Hash.SET_FAKE_WANTED_LEVEL, a => State.FakeWantedLevel = a.Int(0));
            On(Hash.GET_FAKE_WANTED_LEVEL, a => State.FakeWantedLevel);
        }

        private static void Blips()
        {
            On(Hash.ADD_BLIP_FOR_COORD, a => State.CreateBlip(0, a.Vec(0)).Handle);
            On(Hash.ADD_BLIP_FOR_RADIUS, a => State.CreateBlip(0, a.Vec(0)).Handle);
            On(Hash.ADD_BLIP_FOR_AREA, a => State.CreateBlip(0, a.Vec(0)).Handle);
            On(Hash.DOES_BLIP_EXIST, a => B(a, 0) != null);
            Do(Hash.SET_BLIP_ALPHA, a => B(a, 0)?.Set("Alpha", a.Int(1)));
        }

        private static void Cameras()
        {
            On(Hash.CREATE_CAM, a => State.CreateCamera(Vector3.Zero, Vector3.Zero, 50f).Handle);
            On(Hash.CREATE_CAM_WITH_PARAMS, a => State.CreateCamera(a.Vec(1), a.Vec(4), a.Float(7)).Handle);
            Do(Hash.SET_CAM_ACTIVE, a =>
            {
                Row c = C(a, 0);
                if (c == null) return;
                if (a.Bool(1)) State.RenderingCam = c.Handle;
                else if (State.RenderingCam == c.Handle) State.RenderingCam = 0;
            });
            Do(Hash.SET_CAM_ACTIVE_WITH_INTERP, a =>
            {
                Row to = C(a, 0), from = C(a, 1);
                if (to == null) return;
                to.InterpEnd = Now + a.Int(2);
                if (from != null) from.InterpEnd = to.InterpEnd;
                State.RenderingCam = to.Handle;
            });
            On(Hash.IS_CAM_INTERPOLATING, a => C(a, 0) is Row c && Now < c.InterpEnd);
            Do(Hash.RENDER_SCRIPT_CAMS, a => State.ScriptCamsRendering = a.Bool(0));
            Do(Hash.SET_CAM_COORD, a => { Row c = C(a, 0); if (c != null) c.Position = a.Vec(1); });
            Do(Hash.SET_CAM_ROT, a => { Row c = C(a, 0); if (c != null) c.Rotation = a.Vec(1); });
            Do(Hash.SET_CAM_FOV, a => { Row c = C(a, 0); if (c != null) c.Fov = a.Float(1); });
            On(Hash.GET_FINAL_RENDERED_CAM_ROT, a => State.ScriptCamsRendering && State.Of(RowKind.Camera, State.RenderingCam) is Row c ? c.Rotation : GameplayCamera.Rotation);
            Do(Hash.SET_CAM_VIEW_MODE_FOR_CONTEXT, a => State.Player?.Set("ViewMode" + a.Int(0), a.Int(1)));
            On(Hash.GET_CAM_VIEW_MODE_FOR_CONTEXT, a => State.Player?.Get<int>("ViewMode" + a.Int(0)) ?? 0);
            Do(Hash.SET_GAMEPLAY_CAM_RELATIVE_HEADING, a => GameplayCamera.RelativeHeading = a.Float(0));
            Do(Hash.SET_GAMEPLAY_CAM_RELATIVE_PITCH, a => GameplayCamera.RelativePitch = a.Float(0));
        }

        private static void Streaming()
        {
            // loading: everything is there at once (the loading queries themselves answer true through Generic)
            On(Hash.DOES_ANIM_DICT_EXIST, a => true);
            // Every dictionary and clip gets the same length here, whereas the game returns the
            // length of the named clip.
            On(Hash.GET_ANIM_DURATION, a => State.AnimMs / 1000f);
            On(Hash.CAN_REQUEST_ASSETS_FOR_CUTSCENE_ENTITY, a => true);
            On(Hash.START_PARTICLE_FX_NON_LOOPED_ON_ENTITY, a => true);
            On(Hash.START_PARTICLE_FX_LOOPED_ON_ENTITY_BONE, a => { int id = State.NextId++; State.LoopedFx.Add(id); return id; });
            On(Hash.DOES_PARTICLE_FX_LOOPED_EXIST, a => State.LoopedFx.Contains(a.Int(0)));
            Do(Hash.STOP_PARTICLE_FX_LOOPED, a => State.LoopedFx.Remove(a.Int(0)));

            // ropes
            On(Hash.ROPE_ARE_TEXTURES_LOADED, a => true);
            On(Hash.ADD_ROPE, a => { int id = State.NextId++; State.Ropes.Add(id); return id; });
            On(Hash.DOES_ROPE_EXIST, a => State.Ropes.Contains(a.Int(0)));
            Do(Hash.DELETE_ROPE, a => { State.Ropes.Remove(a.Int(0)); a.Out(0, 0); });
            // Any existing rope reports 16 vertices, whatever its length, whereas the game's count
            // depends on the rope.
            On(Hash.GET_ROPE_VERTEX_COUNT, a => State.Ropes.Contains(a.Int(0)) ? 16 : 0);

            // doors registered with the door system, by door hash
            Do(Hash.ADD_DOOR_TO_SYSTEM, a => State.Doors[a.Int(0)] = new State.DoorRow { Model = a.Int(1), Position = a.Vec(2) });
            On(Hash.IS_DOOR_REGISTERED_WITH_SYSTEM, a => State.Doors.ContainsKey(a.Int(0)));
            On(Hash.DOOR_SYSTEM_FIND_EXISTING_DOOR, a =>
            {
                Vector3 p = a.Vec(0); int model = a.Int(3);
                var found = State.Doors.FirstOrDefault(d => d.Value.Model == model && d.Value.Position.DistanceTo(p) < 1f);
                a.Out(4, found.Key);
                return found.Value != null;
            });
            On(Hash.DOOR_SYSTEM_GET_DOOR_STATE, a => State.Doors.TryGetValue(a.Int(0), out var d) ? d.State : 0);
            Do(Hash.DOOR_SYSTEM_SET_DOOR_STATE, a => { if (State.Doors.TryGetValue(a.Int(0), out var d)) d.State = a.Int(1); });

            Do(Hash.REQUEST_IPL, a => State.RemovedIpls.Remove(a.Str(0) ?? ""));
            Do(Hash.REMOVE_IPL, a => State.RemovedIpls.Add(a.Str(0) ?? ""));
            On(Hash.IS_IPL_ACTIVE, a => !State.RemovedIpls.Contains(a.Str(0) ?? ""));

            // interiors: the modelled interiors' boxes, elsewhere a stable non-zero id per 100 m cell
            On(Hash.GET_INTERIOR_AT_COORDS, a => State.InteriorAt(a.Vec(0)));
            On(Hash.GET_INTERIOR_FROM_ENTITY, a => E(a, 0) is Row r ? State.InteriorAt(r.Position) : 0);

            // render targets
            On(Hash.REGISTER_NAMED_RENDERTARGET, a => State.RenderTargets.Add(a.Str(0) ?? ""));
            On(Hash.IS_NAMED_RENDERTARGET_REGISTERED, a => State.RenderTargets.Contains(a.Str(0) ?? ""));
            On(Hash.RELEASE_NAMED_RENDERTARGET, a => State.RenderTargets.Remove(a.Str(0) ?? ""));
            // This always answers true, even for a target that was never linked to a model.
            On(Hash.IS_NAMED_RENDERTARGET_LINKED, a => true);
            On(Hash.GET_NAMED_RENDERTARGET_RENDER_ID, a => 2 + (State.Joaat(a.Str(0)) & 0xFFFF));
            On(Hash.GET_DEFAULT_SCRIPT_RENDERTARGET_RENDER_ID, a => 1);
        }

        private static void Scenes()
        {
            On(Hash.CREATE_SYNCHRONIZED_SCENE, a => State.CreateScene());
            On(Hash.GET_SYNCHRONIZED_SCENE_PHASE, a => State.ScenePhase(a.Int(0)));
            Do(Hash.SET_SYNCHRONIZED_SCENE_PHASE, a => State.SetScenePhase(a.Int(0), a.Float(1)));
            On(Hash.GET_SYNCHRONIZED_SCENE_RATE, a => State.Scenes.TryGetValue(a.Int(0), out var s) ? s.Rate : 0f);
            Do(Hash.SET_SYNCHRONIZED_SCENE_RATE, a => State.SetSceneRate(a.Int(0), a.Float(1)));

            // the offset of an animation's start is the scene origin given
            On(Hash.GET_ANIM_INITIAL_OFFSET_POSITION, a => a.Vec(2));
            On(Hash._GET_ANIM_INITIAL_OFFSET_POSITION, a => a.Vec(2));
            On(Hash.GET_ANIM_INITIAL_OFFSET_ROTATION, a => a.Vec(5));
            On(Hash._GET_ANIM_INITIAL_OFFSET_ROTATION, a => a.Vec(5));

            // cutscenes: play ~3 s of game time from START_CUTSCENE
            Do(Hash.START_CUTSCENE, a => { State.CutsceneStart = Now; State.CutsceneEnd = Now + State.CutsceneMs; });
            On(Hash.IS_CUTSCENE_PLAYING, a => Now < State.CutsceneEnd);
            On(Hash.IS_CUTSCENE_ACTIVE, a => Now < State.CutsceneEnd);
            On(Hash.HAS_CUTSCENE_FINISHED, a => Now >= State.CutsceneEnd);
            On(Hash.GET_CUTSCENE_TIME, a => State.CutsceneStart == int.MinValue ? 0 : Now - State.CutsceneStart);
            Do(Hash.STOP_CUTSCENE_IMMEDIATELY, a => State.CutsceneEnd = System.Math.Min(State.CutsceneEnd, Now));
        }

        private static void Input()
        {
            // (pad index, control)
            On(Hash.IS_CONTROL_JUST_PRESSED, a => Game.IsControlJustPressed((Control)a.Int(1)));
            On(Hash.IS_DISABLED_CONTROL_JUST_PRESSED, a => Game.IsDisabledControlJustPressed((Control)a.Int(1)));
            On(Hash.GET_CONTROL_NORMAL, a => Game.IsControlPressed((Control)a.Int(1)) ? 1f : 0f);
            On(Hash.GET_CONTROL_UNBOUND_NORMAL, a => a.Int(1) == (int)Control.CursorX || a.Int(1) == (int)Control.CursorY ? 0.5f : Game.IsDisabledControlPressed((Control)a.Int(1)) ? 1f : 0f);
            // Both input-mode queries always answer true, so code meant for a gamepad never runs
            // here.
            On(Hash.IS_USING_KEYBOARD_AND_MOUSE, a => true);
            On(Hash.IS_USING_CURSOR, a => true);
            Do(Hash.DISABLE_CONTROL_ACTION, a => Game.DisableControlThisFrame((Control)a.Int(1)));
            Do(Hash.DISABLE_ALL_CONTROL_ACTIONS, a => State.AllDisabled = true);
            On(Hash.GET_CONTROL_INSTRUCTIONAL_BUTTONS_STRING, a => ButtonString(a.Int(1)));
        }

        /// <summary>"~INPUT_CONTEXT~" for Control.Context, "~INPUT_FRONTEND_ACCEPT~" for Control.FrontendAccept, ...</summary>
        private static string ButtonString(int control)
        {
            string name = Enum.IsDefined(typeof(Control), control) ? ((Control)control).ToString() : control.ToString();
            var sb = new StringBuilder("~INPUT_");
            for (int i = 0; i < name.Length; i++)
            {
                if (i > 0 && char.IsUpper(name[i]) && !char.IsUpper(name[i - 1])) sb.Append('_');
                sb.Append(char.ToUpperInvariant(name[i]));
            }
            return sb.Append('~').ToString();
        }

        private static void Text()
        {
            Do(Hash.BEGIN_TEXT_COMMAND_DISPLAY_HELP, a => Begin(a.Str(0)));
            Do(Hash.BEGIN_TEXT_COMMAND_PRINT, a => Begin(a.Str(0)));
            Do(Hash.BEGIN_TEXT_COMMAND_THEFEED_POST, a => Begin(a.Str(0)));
            Do(Hash.BEGIN_TEXT_COMMAND_DISPLAY_TEXT, a => Begin(a.Str(0)));
            Do(Hash.ADD_TEXT_COMPONENT_SUBSTRING_PLAYER_NAME, a => State.TextParts.Add(a.Str(0) ?? ""));
            Do(Hash.END_TEXT_COMMAND_DISPLAY_HELP, a => { string t = End(); if (t != null) TextOut.Help(t, a.Int(3)); });
            Do(Hash.END_TEXT_COMMAND_PRINT, a => { string t = End(); if (t != null) TextOut.Subtitle(t, a.Int(0)); });
            On(Hash.END_TEXT_COMMAND_THEFEED_POST_TICKER, a => { string t = End(); return t != null ? TextOut.Notification(t) : 0; });
            On(Hash.END_TEXT_COMMAND_THEFEED_POST_MESSAGETEXT, a =>
            {
                string t = End();
                return t != null ? TextOut.Notification(a.Str(4), a.Str(5), t) : 0;
            });
            Do(Hash.END_TEXT_COMMAND_DISPLAY_TEXT, a => { string t = End(); if (t != null) TextOut.Draw(t); });
            Do(Hash.CLEAR_ALL_HELP_MESSAGES, a => State.LastHelp = null);
            Do(Hash.CLEAR_HELP, a => State.LastHelp = null);
        }

        /// <summary>A text command: Begin opens it with its entry (a format entry adds nothing), components add parts, End (the kind's END_ native) takes the text.</summary>
        private static void Begin(string entry)
        {
            State.TextOpen = true;
            State.TextParts.Clear();
            if (entry != null && entry != "STRING" && entry != "CELL_EMAIL_BCON" && entry != "THREESTRINGS" && entry != "TWOSTRINGS") State.TextParts.Add(entry);
        }

        private static string End()
        {
            if (!State.TextOpen) return null;
            string t = string.Concat(State.TextParts);
            State.TextOpen = false;
            State.TextParts.Clear();
            return t;
        }

        private static void Scaleforms()
        {
            On(Hash.REQUEST_SCALEFORM_MOVIE, a => Movie(a.Str(0)));
            On(Hash.REQUEST_SCALEFORM_MOVIE_WITH_IGNORE_SUPER_WIDESCREEN, a => Movie(a.Str(0)));
            On(Hash.REQUEST_SCALEFORM_MOVIE_SKIP_RENDER_WHILE_PAUSED, a => Movie(a.Str(0)));
            // Any non-zero movie handle counts as loaded at once, with no streaming delay as in
            // the game.
            On(Hash.HAS_SCALEFORM_MOVIE_LOADED, a => a.Int(0) != 0);
            // a method call: BEGIN opens it, the PUSH_ natives add its parameters, END (or END_..._RETURN_VALUE) makes it
            On(Hash.BEGIN_SCALEFORM_MOVIE_METHOD, a => { State.ScaleformCalls.Add(a.Str(1)); State.Method = new State.MovieCall { Movie = a.Int(0), Method = a.Str(1) }; return true; });
            Do(Hash.PUSH_SCALEFORM_MOVIE_FUNCTION_PARAMETER_STRING, a => State.Method?.Params.Add(a.Str(0) ?? ""));
            Do(Hash.PUSH_SCALEFORM_MOVIE_FUNCTION_PARAMETER_INT, a => State.Method?.Params.Add(a.Int(0)));
            Do(Hash.PUSH_SCALEFORM_MOVIE_FUNCTION_PARAMETER_FLOAT, a => State.Method?.Params.Add(a.Float(0)));
            Do(Hash.PUSH_SCALEFORM_MOVIE_FUNCTION_PARAMETER_BOOL, a => State.Method?.Params.Add(a.Bool(0)));
            Do(Hash.END_SCALEFORM_MOVIE_METHOD, a => MovieMethod());
            Do(Hash.CALL_SCALEFORM_MOVIE_METHOD_WITH_NUMBER, a => State.ScaleformCalls.Add(a.Str(1)));
            // a return value token is ready from the next frame on, and is used up when its value is read
            On(Hash.END_SCALEFORM_MOVIE_METHOD_RETURN_VALUE, a => { MovieMethod(); int id = State.NextId++; State.ScaleformTokens[id] = Now; return id; });
            On(Hash.IS_SCALEFORM_MOVIE_METHOD_RETURN_VALUE_READY, a => State.ScaleformTokens.TryGetValue(a.Int(0), out int made) && Now > made);
            On(Hash.GET_SCALEFORM_MOVIE_METHOD_RETURN_VALUE_INT, a => { State.ScaleformTokens.Remove(a.Int(0)); return State.ScaleformValue; });
            Do(Hash.SET_SCALEFORM_MOVIE_AS_NO_LONGER_NEEDED, a => a.Out(0, 0));
        }

        private static int Movie(string name)
        {
            int id = State.NextId++;
            State.Movies[id] = name ?? "";
            return id;
        }

        /// <summary>A movie method call is made: a SHOW_SHARD_ method shows its (title, message); the MP_CELEBRATION wall
        /// (not its _BG/_FG twins) shows what was added to it when SHOW_STAT_WALL is called. Each is one [shard] line.</summary>
        private static void MovieMethod()
        {
            State.MovieCall c = State.Method;
            State.Method = null;
            if (c?.Method == null) return;
            string P(int i) => i < c.Params.Count ? Convert.ToString(c.Params[i], System.Globalization.CultureInfo.InvariantCulture) : "";
            if (c.Method.StartsWith("SHOW_SHARD_"))
            {
                StandIn.Print("[shard] " + P(0) + " / " + P(1));
                return;
            }
            if (!State.Movies.TryGetValue(c.Movie, out string movie) || movie != "MP_CELEBRATION") return;
            State.WallRow w = State.Wall ?? (State.Wall = new State.WallRow());
            switch (c.Method)
            {
                case "CREATE_STAT_WALL": State.Wall = new State.WallRow(); break;
                case "ADD_MISSION_RESULT_TO_WALL": w.Mission = P(1); w.Title = P(2); break;
                case "ADD_STAT_TO_TABLE": w.Rows.Add(" | " + P(2) + ": " + P(3)); break;
                case "ADD_REP_POINTS_AND_RANK_BAR_TO_WALL": w.Rep = P(1); break;
                case "SHOW_STAT_WALL":
                    StandIn.Print("[shard] " + w.Title + " / " + w.Mission + string.Concat(w.Rows) + " | +" + w.Rep + " RP");
                    State.Wall = null;
                    break;
            }
        }

        private static void Audio()
        {
            On(Hash.GET_SOUND_ID, a => State.NextId++);
            Do(Hash.PLAY_SOUND_FRONTEND, a => Sound(a.Int(0), a.Str(1)));
            Do(Hash.PLAY_SOUND_FROM_ENTITY, a => Sound(a.Int(0), a.Str(1)));
            Do(Hash.PLAY_SOUND_FROM_COORD, a => Sound(a.Int(0), a.Str(1)));
            Do(Hash.STOP_SOUND, a => { if (State.SoundEnds.ContainsKey(a.Int(0))) State.SoundEnds[a.Int(0)] = Now; });
            Do(Hash.RELEASE_SOUND_ID, a => State.SoundEnds.Remove(a.Int(0)));
            On(Hash.HAS_SOUND_FINISHED, a => !State.SoundEnds.TryGetValue(a.Int(0), out int end) || Now >= end);
            Do(Hash.PLAY_STREAM_FRONTEND, a => State.StreamEnd = Now + State.StreamMs);
            On(Hash.IS_STREAM_PLAYING, a => Now < State.StreamEnd);
            On(Hash.TRIGGER_MUSIC_EVENT, a => true);
            On(Hash.START_AUDIO_SCENE, a => { State.AudioScenes.Add(a.Str(0) ?? ""); return true; });
            Do(Hash.STOP_AUDIO_SCENE, a => State.AudioScenes.Remove(a.Str(0) ?? ""));
            On(Hash.IS_AUDIO_SCENE_ACTIVE, a => State.AudioScenes.Contains(a.Str(0) ?? ""));
        }

        private static void Sound(int id, string name)
        {
            State.SoundsPlayed.Add(name ?? "");
            if (id > 0) State.SoundEnds[id] = Now + State.SoundMs;
        }

        private static void Misc()
        {
            On(Hash.GET_FRAME_TIME, a => StandIn.FrameMs / 1000f);
            On(Hash.GET_HASH_KEY, a => State.Joaat(a.Str(0)));
            On(Hash.GET_RANDOM_INT_IN_RANGE, a => a.Int(1) <= a.Int(0) ? a.Int(0) : StandIn.Random.Next(a.Int(0), a.Int(1)));
            On(Hash.GET_RANDOM_FLOAT_IN_RANGE, a => a.Float(0) + (float)StandIn.Random.NextDouble() * (a.Float(1) - a.Float(0)));
            On(Hash.GET_DISTANCE_BETWEEN_COORDS, a => a.Bool(6) ? a.Vec(0).DistanceTo(a.Vec(3)) : a.Vec(0).DistanceTo2D(a.Vec(3)));
            // map zones as flat boxes by short name (only those the mod asks for); anywhere else is "SANAND"
            On(Hash.GET_NAME_OF_ZONE, a =>
            {
                Vector3 p = a.Vec(0);
                return p.X >= 850f && p.X <= 1400f && p.Y >= -850f && p.Y <= -400f ? "MIRR" : "SANAND";
            });
            // Every hash gives the same fixed name, whereas the game returns that street's name.
            On(Hash.GET_STREET_NAME_FROM_HASH_KEY, a => "Street");
            On(Hash.ADD_EXTRA_CALMING_QUAD, a => State.NextId++);
            // a bullet lands at the area while the player, armed, holds Attack within 30 m facing it (within 30 degrees)
            On(Hash.HAS_BULLET_IMPACTED_IN_AREA, a =>
            {
                Row p = State.Player;
                if (p == null || p.CurrentWeapon == (uint)WeaponHash.Unarmed || !Game.IsControlPressed(Control.Attack)) return false;
                Vector3 at = State.Pos(p), target = a.Vec(0);
                float turn = System.Math.Abs((State.HeadingTo(at, target) - p.Rotation.Z + 540f) % 360f - 180f);
                return at.DistanceTo(target) < 30f && turn < 30f;
            });
            // the player shoots while, armed, he holds Attack (no other ped shoots here)
            On(Hash.IS_PED_SHOOTING, a => P(a, 0) is Row p && p.Handle == State.PlayerPed && p.CurrentWeapon != (uint)WeaponHash.Unarmed && Game.IsControlPressed(Control.Attack));
        }

        /// <summary>Natives the table has no handler for: loading/readiness queries answer true; everything else stays unanswered (default).</summary>
        private static void Generic()
        {
            // Enum.Parse on each name gives one entry per distinct value. A value reached by two
            // names is handled by whichever name comes first, and the later one is skipped by the
            // ContainsKey check.
            foreach (string name in Enum.GetNames(typeof(Hash)))
            {
                var hash = (Hash)Enum.Parse(typeof(Hash), name);
                if (table.ContainsKey(hash)) continue;
                string n = name.TrimStart('_');
                bool loading = (n.StartsWith("HAS_") && n.Contains("LOADED")) || (n.StartsWith("IS_") && (n.EndsWith("_LOADED") || n.EndsWith("_READY")))
                    || n.StartsWith("REQUEST_") || n.StartsWith("PREPARE_") || n.StartsWith("LOAD_STREAM");
                // Loading queries answer true at once, even for assets never requested. In the
                // game they stay false until the asset has streamed in.
                if (loading) table[hash] = a => true;
            }
        }
    }
}
