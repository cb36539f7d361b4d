/*
 * Runs a vehicle-import mission as a numbered stage machine. The player reaches a spawned
 * submarine and enters it through one of three scripted entrances, gets a server laptop past armed
 * crew, and leaves. They then break into one of three random warehouses, shoot a shutter lock,
 * steal the selected car and deliver it for a payout reduced by the damage it took. UpdateMission
 * advances MissionCase one stage at a time, while UpdateStats handles respawn points, failure
 * checks, radar overrides and alarms on each call. Entry and exit helpers block on Wait loops
 * while synchronized scenes play, then teleport the player and rebuild or unload the interior.
 * Every created entity, sound id, blip, model hide and water quad is kept in a field so
 * MissionCleanup can release it when EndMission runs.
 */
using GTA;
using GTA.Math;
using GTA.Native;
using GTA.UI;
using LemonUI.Menus;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using CruelMasterMC.Common.CAudio;
using CruelMasterMC.Common.CCamera;
using CruelMasterMC.Common.CCutscene;
using CruelMasterMC.Common.CDEBUG;
using CruelMasterMC.Common.CEntity;
using CruelMasterMC.Common.CMath;
using CruelMasterMC.Common.CInterior;
using CruelMasterMC.Common.CMisc;
using CruelMasterMC.Common.CObject;
using CruelMasterMC.Common.CPed;
using CruelMasterMC.Common.CPlayer;
using CruelMasterMC.Common.XmlClasses;
using CruelMasterMC.Common.CVehicle;
using CruelMasterMC.Common.CWater;
using CruelMasterMC.Common.CGraphic;
using CruelMasterMC.Common.CTask;
using CruelMasterMC.Common.CWeapon;
using CruelMasterMC.Common.CStreaming;
using TheGoochGarage.CashGrabs;

namespace TheGoochGarage.GarageBusiness.Missions
{
    /// <summary>
    /// Overrides StartMission, UpdateMission, UpdateStats and EndMission from Mission. All progress
    /// is kept in the public fields below, so each call picks up where the previous one stopped.
    /// </summary>
    public class BusinessMission06 : Mission
    {
        /// <summary>
        /// Stage index read by UpdateMission, SpawnControl, FailControl and
        /// KosSubExteriorRadarControl. It starts at 0 and only changes through the ++ at the end of
        /// each stage, so stages run strictly in order from 0 to 11. Inserting a stage means
        /// renumbering the cases in every one of those switches and checks.
        /// </summary>
        public int MissionCase;
        /// <summary>
        /// Handle of the synchronized scene currently playing, or 0 when none. Every transition
        /// routine takes ownership of its scene and resets this to 0 once the clip is done. A
        /// nonzero value seen by MissionCleanup therefore means a scene was interrupted and still
        /// needs releasing.
        /// </summary>
        public int AnimID;
        /// <summary>
        /// Warehouse choice, drawn once per mission in the constructor. It indexes
        /// WarehouseEntLocations and WarehouseExtLocations and selects the case in EnterWarehouse.
        /// Those three must stay in the same order and each must cover the values 0, 1 and 2.
        /// </summary>
        public int RandomLocation;
        /// <summary>
        /// Hash of the relationship group created in the constructor. Every submarine guard and
        /// warehouse NPC is put into it, and it is paired with playersTeam so the two groups hate
        /// each other in both directions.
        /// </summary>
        public int AiTeam;
        /// <summary>
        /// Hash of the name "PLAYER", computed with GET_HASH_KEY rather than read from the player
        /// ped. It is only used as the other side of the hostile relationship with AiTeam.
        /// </summary>
        public int playersTeam;

        /// <summary>
        /// Crew peds inside the submarine. SetupKosSubInside empties and refills it on every entry,
        /// UpdateStats scans it to raise the interior alarm, and stage 6 and MissionCleanup delete
        /// it.
        /// </summary>
        public List<Ped> Guards = new List<Ped>();
        /// <summary>
        /// Props placed inside the submarine by SetupKosSubInside, deleted on re-entry, on leaving
        /// in stage 6 and in MissionCleanup. Warehouse props stay in Warehouse.Scenery, which
        /// SetupRandomWarehouse reads into a local of the same name, so they never land in this
        /// list.
        /// </summary>
        public List<Prop> Scenery = new List<Prop>();

        /// <summary>
        /// Details of the car to steal, taken from BusinessComputer.SelectedVehicle in
        /// StartMission. Its model hash spawns missionVehicle and its Name fills subtitles and
        /// shards. Its DamagedValue is raised by VehicleDamageControl and subtracted from the
        /// payout. Most stages dereference it without a null check, so StartMission must run before
        /// UpdateMission.
        /// </summary>
        public VehicleComputerData VehicleData = null;

        /// <summary>
        /// Objective blip shared by stages 1, 2, 7, 8, 9 and 11. A stage creates it when null and
        /// tests distance on later calls, so each of those stages takes at least two updates. Every
        /// stage deletes and nulls it before advancing, which lets the next stage create its own.
        /// </summary>
        public Blip missionBlip;
        /// <summary>
        /// The car to steal. SetupRandomWarehouse spawns it locked with a hidden blip, and stage 9
        /// reveals the blip and lets it be broken into. Stage 10 moves it outside with the player,
        /// and stage 11 tracks its damage and delivery.
        /// </summary>
        public Vehicle missionVehicle;

        /// <summary>
        /// Shard and cutscene helpers that MissionCleanup releases if still set. Stage 0 and
        /// FailControl create missionShard, show it and null it again within one step.
        /// </summary>
        public MissionShard missionShard = null;
        public MissionShardWall missionShardWall = null;
        public CutsceneCreation missionCutscene = null;
        public SoundPlayerEx missionAudio = null;

        /// <summary>
        /// Target of the stage 1 and 2 blips. The submarine is created at a nearby hard-coded point
        /// in SetupKosSubOutside. The 1500 and 100 unit checks measure distance to this blip, not
        /// to the hull.
        /// </summary>
        public Vector3 KosSubPos = new Vector3(2810.827f, -1783.165f, -1.3984231f);
        /// <summary>
        /// Ped model hash used for all 27 crew peds created in SetupKosSubInside.
        /// </summary>
        public const uint SubCrewPH = 0xDED5E96B;

        /// <summary>
        /// The submarine vehicle, created in stage 1 and deleted in stage 7 or by MissionCleanup.
        /// Its position, rotation and heading anchor the entry scenes, the entrance triggers, the
        /// exit landing points and the exterior radar.
        /// </summary>
        public Vehicle KosSub;
        public Prop KosSubLadLid;
        /// <summary>
        /// Three blips, one per way in. Index 0 pairs with EnterKosSubDoor and ExitKosSubDoor,
        /// index 1 with the HatchF pair and index 2 with the HatchB pair. Stage 2 fills them as
        /// entrances on the hull, stage 3 deletes them, stage 5 refills them as exits inside and
        /// stage 6 deletes them again. A null slot disables that trigger in KosSubEntControl and
        /// KosSubExtControl.
        /// </summary>
        public Blip[] EntBlips = new Blip[3];
        /// <summary>
        /// Hash of the interior name, passed as the map identifier to SetRadarAsInteriorThisFrame
        /// by both radar methods.
        /// </summary>
        public uint KosSubIntID = (uint)GTA5DEBUG.joaat("h4_int_sub_h4");
        /// <summary>
        /// Interior handle resolved once from a point inside the submarine interior. Stages 3 and 6
        /// compare it with the player's current interior to detect entering and leaving. The
        /// entity-set calls in KosSubIntUnload and KosSubIntLoad also target it.
        /// </summary>
        public uint KosSubInteriorID = Interiors.GetInteriorFromCoords(new Vector3(1561.562f, 410.45f, -48f));

        /// <summary>
        /// Id of the water-calming quad around the submarine, or -1 when none exists. Whoever
        /// removes the quad also sets the calmed wave scaler back to 1.0 and resets this to -1.
        /// That reset keeps stage 7 and MissionCleanup from removing it twice.
        /// </summary>
        public int KosSubQuad = -1;

        /// <summary>
        /// Animation dictionaries for the side-door entry and the hatch entry. Both hatch routines
        /// share the hatch dictionary.
        /// </summary>
        public string KosSubDoorAD = "anim@scripted@submarine@ig_27_submarine_door@male@";
        public string KosSubHatchAD = "anim@scripted@submarine@ig26_submarine_enter@male@";

        /// <summary>
        /// Sound ids for alarm loops, with -1 meaning no sound is held. The Trigger methods only
        /// allocate when a slot is -1, so calling them every frame does not stack sounds.
        /// ClearSubAlarms and MissionCleanup stop, release and reset each slot to -1.
        /// </summary>
        public int SubAlarmSID = -1;
        public int AlarmSID1 = -1;
        public int AlarmSID2 = -1;
        public int AlarmSID3 = -1;

        /// <summary>
        /// Replacement door objects inside the submarine. SetupKosSubInside rebuilds them,
        /// CheckSubDoors updates them in stages 4 to 6, and ClearSubDoorList disposes them.
        /// </summary>
        public List<SubDoor> SubDoors = new List<SubDoor>();

        /// <summary>
        /// Animation dictionary shared by all three submarine exit routines.
        /// </summary>
        public string KosExtAD = "anim@scripted@submarine@ig24_submarine_exit@male@";

        /// <summary>
        /// Street-side entry points for the three warehouse locations, indexed by RandomLocation.
        /// Stages 7 and 8 put the objective blip here, and EnterWarehouse teleports the player to
        /// the same point before the door clip.
        /// </summary>
        public List<Vector3> WarehouseEntLocations = new List<Vector3>()
        {
            new Vector3(909.1961f, -1491.799f, 29.18323f),
            new Vector3(839.4612f, 2176.615f, 51.2892f),
            new Vector3(438.3795f, 3570.569f, 32.89077f),
        };

        /// <summary>
        /// Exterior points for the three locations as X, Y, Z and heading H. ExitWarehouse moves
        /// the stolen car here, and FailControl drops the player here after a failure.
        /// </summary>
        public List<Vector4> WarehouseExtLocations = new List<Vector4>()
        {
            new Vector4(906.9166f, -1518.206f, 30.03027f, 181.8228f),
            new Vector4(823.3061f, 2192.573f, 51.94954f, 67.89375f),
            new Vector4(434.5874f, 3576.552f, 32.82628f, 345.7501f),
        };

        /// <summary>
        /// Loaded warehouse interior layout with its props, NPCs and vehicles. SetupRandomWarehouse
        /// sets it, and stage 10 or MissionCleanup disposes and nulls it. While it is non-null,
        /// UpdateStats passes its NPC and vehicle lists to the shared check helpers.
        /// </summary>
        public XmlMapConverter Warehouse = null;

        /// <summary>
        /// Camera shared by every scripted transition. Each routine deletes and nulls it before
        /// handing the view back, so it is null between transitions.
        /// </summary>
        public Camera CutsceneCam;
        public Camera CutsceneCam2;

        /// <summary>
        /// GameTime until which DisplayVehicleValue draws the value panel in red. Every value loss
        /// sets it 500 ms ahead.
        /// </summary>
        public int redTimer = 0;
        /// <summary>
        /// GameTime before which general impact damage is not charged again. A general hit pushes
        /// it 1000 ms ahead, and the door and tyre checks also wait until it has passed.
        /// </summary>
        public int VehicleDamageTimer = 0;

        /// <summary>
        /// One flag per door index 0 to 5 and per tyre index 0 to 47. Each broken door or burst
        /// tyre therefore lowers the value once, however many calls it stays broken.
        /// </summary>
        public bool[] DoorsDamaged = new bool[6];
        public bool[] TiresDamaged = new bool[48];

        /// <summary>
        /// Server laptop inside the submarine, created by SetupKosSubInside. CanLoad stays false
        /// until stage 4 sees the server close and on screen. Its Loaded flag is what moves stage 5
        /// on.
        /// </summary>
        public ServerLaptop Laptop = null;

        /// <summary>
        /// Fixes the warehouse choice and the relationship hashes at construction, so they stay the
        /// same for the whole run.
        /// </summary>
        public BusinessMission06()
        {
            MissionCase = 0;
            AnimID = 0;

            // Draws the warehouse index once. The EnterWarehouse switch has cases for 0, 1 and 2.
            RandomLocation = Maths.GetRandomIntInRange(0, 3);

            // Creates the hostile group by name each time a mission object is constructed and
            // keeps only its hash.
            AiTeam = World.AddRelationshipGroup("aiteam").Hash;
            playersTeam = Function.Call<int>(Hash.GET_HASH_KEY, "PLAYER");
        }

        /// <summary>
        /// Creates the submarine, retrying CreateVehicle every frame until it returns a vehicle,
        /// then settles it on the surface. It attaches a blip that stays invisible until stage 2,
        /// fades the hull in and calms the sea around it. The calling update is blocked until the
        /// hull and its blip exist and the fade has finished.
        /// </summary>
        public void SetupKosSubOutside()
        {
            KosSub = World.CreateVehicle((Model)1336872304, new Vector3(2811.179f, -1783.252f, -1.0473173f), 75.99918f);
            while (KosSub == null)
            {
                Wait(0);
                KosSub = World.CreateVehicle((Model)1336872304, new Vector3(2811.179f, -1783.252f, -1.0473173f), 75.99918f);
            }
            KosSub.IsInvincible = true;
            KosSub.Mods.InstallModKit();
            KosSub.Mods.PrimaryColor = VehicleColor.MetallicBlazeRed;
            KosSub.Mods.SecondaryColor = VehicleColor.MetallicBlazeRed;
            Vehicles.SetVehicleOnGroundProperly(KosSub);
            // Gives the hull a small push along negative Z right after it is settled, with a zero
            // offset so the force acts at its origin.
            Entities.ApplyForceToEntity(KosSub, Entities.eCommandApplyForceTypes.MinForceType, new Vector3(0, 0, -0.1f), Vector3.Zero);
            KosSub.AddBlip();
            // The lines below dereference AttachedBlip, so this loop waits frame by frame until
            // the blip is set.
            while (KosSub.AttachedBlip == null)
            {
                Wait(0);
            }
            KosSub.AttachedBlip.Sprite = (BlipSprite)760;
            KosSub.AttachedBlip.Color = BlipColor.Yellow;
            KosSub.AttachedBlip.Name = "S.S. Joe Momma";
            KosSub.AttachedBlip.DisplayType = BlipDisplayType.BothMapSelectable;
            // Turns the blip to match the hull's heading; the int cast truncates it to whole
            // degrees.
            KosSub.AttachedBlip.Rotation = (int)KosSub.Heading;
            // Alpha 0 keeps the blip hidden. Stage 2 raises it to 255 once the player is within
            // 100 units, and the exterior radar method toggles it after that.
            KosSub.AttachedBlip.Alpha = 0;
            KosSub.Opacity = 0;
            // This fades the submarine in by 5 alpha per frame. Because the loop only stops once
            // opacity reaches 255, it runs about 51 frames before the opacity is reset.
            while (KosSub.Opacity < 255)
            {
                KosSub.Opacity += 5;
                Wait(0);
            }
            KosSub.ResetOpacity();

            Vector3 kosSubPos = KosSub.Position;
            // Adds a 500 by 500 unit calming quad centred on the hull, extending 250 units each
            // way. With the hull at X 2811 and Y -1783 it spans about X 2561 to 3061 and Y -2033
            // to -1533. The id is kept so stage 7 or MissionCleanup can remove it.
            KosSubQuad = Waters.AddExtraCalmingQuad(kosSubPos.X - 250, kosSubPos.Y - 250, kosSubPos.X + 250, kosSubPos.Y + 250, 0.02f);

            // Sets the global calmed wave height scaler. The code that removes the quad also sets
            // this back to 1.0.
            Waters.SetCalmedWaveHeightScaler(0.02f);
        }

        /// <summary>
        /// Called from UpdateStats; it keeps collision requested around the hull. In stages 3 and
        /// 7, while the player stands on the hull, it hides the submarine blip, shows the entrance
        /// blips and draws the interior map aligned with the hull. Otherwise it shows the submarine
        /// blip and hides the entrance blips, skipping any null slot.
        /// </summary>
        public void KosSubExteriorRadarControl()
        {
            if (KosSub != null)
            {
                Streamings.RequestCollisionAtCoord(KosSub.Position);
                if (MissionCase == 3 || MissionCase == 7)
                {
                    // Counts as standing on the hull only when the player touches it and is at or
                    // above the vehicle's origin height. Touching it from below therefore does not
                    // switch the radar.
                    if (Game.Player.Character.IsTouching(KosSub) && Game.Player.Character.Position.Z >= KosSub.Position.Z)
                    {
                        if (KosSub.AttachedBlip != null)
                        {
                            KosSub.AttachedBlip.Alpha = 0;
                        }
                        for (int x = 0; x < EntBlips.Length; x++)
                        {
                            if (EntBlips[x] != null)
                            {
                                EntBlips[x].Alpha = 255;
                            }
                        }
                        // The ThisFrame override has to be re-issued on every call. The last
                        // argument selects level 3 of the interior map, centred on the hull's X
                        // and Y and rotated by its heading.
                        HudHandler.SetRadarAsInteriorThisFrame(KosSubIntID, new Vector2(KosSub.Position.X, KosSub.Position.Y), (int)KosSub.Heading, 3);
                    }
                    else
                    {
                        if (KosSub.AttachedBlip != null)
                        {
                            KosSub.AttachedBlip.Alpha = 255;
                        }
                        for (int x = 0; x < EntBlips.Length; x++)
                        {
                            if (EntBlips[x] != null)
                            {
                                EntBlips[x].Alpha = 0;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Called from UpdateStats. While the player is in the submarine interior it draws the
        /// interior radar at a fixed centre with heading 0, picking the map level from the player's
        /// height.
        /// </summary>
        public void KosSubInteriorRadarControl()
        {
            if (Interiors.GetInteriorFromEntity(Game.Player.Character) == KosSubInteriorID)
            {
                Vector3 plyrCoords = Entities.GetEntityCoords(Game.Player.Character);
                int version = 0;
                // Level thresholds on Z: -54.5 or lower gives 0, above -54.5 but below -51 gives
                // 1, and -51 or higher gives 2. For example, the HatchB landing at Z -54.25 shows
                // level 1, and the door landing at Z -50.69 shows level 2.
                if (plyrCoords.Z <= -54.5f)
                {
                    version = 0;
                }
                else if (plyrCoords.Z < -51f)
                {
                    version = 1;
                }
                else
                {
                    version = 2;
                }
                HudHandler.SetRadarAsInteriorThisFrame(KosSubIntID, new Vector2(1560, 400), 0, version);
            }
        }

        /// <summary>
        /// Called only in stage 3. It checks three trigger points fixed relative to the hull: 30.5
        /// and 38 units forward and 54.75 back. Within 2 units of one it shows a prompt and starts
        /// that entry on the context control, but only while the matching EntBlips slot exists.
        /// When GTADEBUG is set, a marker is drawn on each point.
        /// </summary>
        public void KosSubEntControl()
        {
            if (KosSub != null)
            {
                // The offset is taken from the hull's current position and heading, recomputed on
                // every call.
                Vector3 pos = KosSub.GetOffsetPosition(new Vector3(0, 30.5f, 2.2f));
                if (GTA5DEBUG.GTADEBUG) HudHandler.DrawMissionMarker(pos, 100, new Vector3(0.5f, 0.5f, 1.0f), Color.Yellow);
                if (EntBlips[0] != null)
                {
                    if (Game.Player.Character.Position.DistanceTo(pos) < 2f)
                    {
                        HudHandler.DisplayHelpTextFrame("Press ~INPUT_CONTEXT~ to enter the S.S. Joe Momma.");
                        if (Game.IsControlJustPressed(Control.Context))
                        {
                            EnterKosSubDoor();
                        }

                    }
                }

                Vector3 pos1 = KosSub.GetOffsetPosition(new Vector3(0, 38f, 2.2f));
                if (GTA5DEBUG.GTADEBUG) HudHandler.DrawMissionMarker(pos1, 100, new Vector3(0.5f, 0.5f, 1.0f), Color.Yellow);
                if (EntBlips[1] != null)
                {
                    if (Game.Player.Character.Position.DistanceTo(pos1) < 2f)
                    {
                        HudHandler.DisplayHelpTextFrame("Press ~INPUT_CONTEXT~ to enter the S.S. Joe Momma.");
                        if (Game.IsControlJustPressed(Control.Context))
                        {
                            EnterKosSubHatchF();
                        }
                    }
                }

                Vector3 pos2 = KosSub.GetOffsetPosition(new Vector3(-0, -54.75f, 3.5f));
                if (GTA5DEBUG.GTADEBUG) HudHandler.DrawMissionMarker(pos2, 100, new Vector3(0.5f, 0.5f, 1.0f), Color.Yellow);
                if (EntBlips[2] != null)
                {
                    if (Game.Player.Character.Position.DistanceTo(pos2) < 2f)
                    {
                        HudHandler.DisplayHelpTextFrame("Press ~INPUT_CONTEXT~ to enter the S.S. Joe Momma.");
                        if (Game.IsControlJustPressed(Control.Context))
                        {
                            EnterKosSubHatchB();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Enters through the side door. One synchronized scene animates the player, the hull and
        /// the camera together, and the routine waits for it to finish. Under a black screen it
        /// then teleports the player inside, resets the interior's entity sets and rebuilds its
        /// contents. After the clip it blocks for a further 2000 + 2000 + 1000 + 3000 ms before the
        /// fade-in.
        /// </summary>
        public void EnterKosSubDoor()
        {
            Audios.RequestScriptAudioBank("DLC_HEI4/DLC_HEI4_Submarine");
            Audios.RequestScriptAudioBank("DLC_HEI4/DLC_HEI4_SUB_ENTRY");
            CutsceneCam = Cameras.CreateCam("DEFAULT_ANIMATED_CAMERA", true);
            while(CutsceneCam == null)
            {
                Wait(0);
            }
            Tasks.LoadDict(KosSubDoorAD);
            Weapons.SetCurrentPedWeapon(Game.Player.Character, WeaponHash.Unarmed, true);
            HudHandler.HudandRadar(false, false);
            // Anchoring the scene at the hull's position and rotation gives the player, hull and
            // camera clips one shared origin, so they line up wherever the submarine sits.
            AnimID = Peds.CreateSynchronizedScene(KosSub.Position, KosSub.Rotation);
            Tasks.TaskSynchronizedScene(Game.Player.Character, AnimID, KosSubDoorAD, "action", 1000, 1000, 0, 0, 1000);
            Entities.PlaySynchronizedEntityAnim(KosSub, AnimID, "action_kosatka", KosSubDoorAD, 1000, 1000, 0, 1000);
            Cameras.PlaySynchronizedCamAnim(CutsceneCam, AnimID, "action_cam", KosSubDoorAD);
            Cameras.RenderScriptCams(true, false, 1000, true, false);
            // Blocks frame by frame until the scene phase reaches 1.0, meaning the clip has played
            // fully.
            while (Peds.GetSynchronizedScenePhase(AnimID) < 1.0f)
            {
                Wait(0);
            }
            Screen.FadeOut(200);
            GTA.Script.Wait(2000);
            Audios.PlaySoundFrontend(-1, "Enter_Door_Transition", "dlc_hei4_anims_submarine_enter_exit_sounds");
            Entities.StopSyncronizedEntityAnim(KosSub);
            Peds.TakeOwnershipOfSynchronizedScene(AnimID);
            // Zeroing AnimID after taking ownership tells MissionCleanup this scene no longer
            // needs releasing.
            AnimID = 0;
            if (CutsceneCam != null)
            {
                CutsceneCam.Delete();
                CutsceneCam = null;
            }
            Cameras.RenderScriptCams(false, false, 1000, true, false);
            // Landing point inside the interior for the door entrance; at Z -50.69 the interior
            // radar shows level 2.
            Players.SetPlayerPos(1561.436f, 390.8012f, -50.68624f, 176.0984f);
            GTA.Script.Wait(2000);
            HudHandler.HudandRadar(true, true);
            // Unloading before loading leaves exactly the acetylene, brig and hatch-lights-off
            // sets active, whatever was active before.
            KosSubIntUnload();
            KosSubIntLoad();
            Wait(1000);
            // Rebuilds doors, props, guards and the laptop while the screen is still black. One
            // second is allowed after the interior refresh and three more before the fade-in.
            SetupKosSubInside();
            Wait(3000);
            Screen.FadeIn(200);
            // The banks are released at the end of every transition; MissionCleanup releases both
            // again.
            Audios.ReleaseNamedScriptAudioBank("DLC_HEI4/DLC_HEI4_Submarine");
            Audios.ReleaseNamedScriptAudioBank("DLC_HEI4/DLC_HEI4_SUB_ENTRY");
        }

        /// <summary>
        /// Same sequence as EnterKosSubDoor, but with the hatch dictionary and clips, an extra flag
        /// argument on the player's scene task and the hatch transition sound. The player lands at
        /// a different interior point at Z -50.69, which is radar level 2.
        /// </summary>
        public void EnterKosSubHatchF()
        {
            Audios.RequestScriptAudioBank("DLC_HEI4/DLC_HEI4_Submarine");
            Audios.RequestScriptAudioBank("DLC_HEI4/DLC_HEI4_SUB_ENTRY");
            CutsceneCam = Cameras.CreateCam("DEFAULT_ANIMATED_CAMERA", true);
            while (CutsceneCam == null)
            {
                Wait(0);
            }
            Tasks.LoadDict(KosSubHatchAD);
            Weapons.SetCurrentPedWeapon(Game.Player.Character, WeaponHash.Unarmed, true);
            HudHandler.HudandRadar(false, false);
            AnimID = Peds.CreateSynchronizedScene(KosSub.Position, KosSub.Rotation);
            Tasks.TaskSynchronizedScene(Game.Player.Character, AnimID, KosSubHatchAD, "submarine_enter", 1000, 1000, 0, 0, 1000, 8192);
            Entities.PlaySynchronizedEntityAnim(KosSub, AnimID, "submarine_enter_kosatka", KosSubHatchAD, 1000, 1000, 0, 1000);
            Cameras.PlaySynchronizedCamAnim(CutsceneCam, AnimID, "submarine_enter_cam", KosSubHatchAD);
            Cameras.RenderScriptCams(true, false, 1000, true, false);
            while (Peds.GetSynchronizedScenePhase(AnimID) < 1.0f)
            {
                Wait(0);
            }
            Screen.FadeOut(200);
            GTA.Script.Wait(2000);
            Audios.PlaySoundFrontend(-1, "Enter_Hatch_Transition", "dlc_hei4_anims_submarine_enter_exit_sounds");
            Entities.StopSyncronizedEntityAnim(KosSub);
            Peds.TakeOwnershipOfSynchronizedScene(AnimID);
            AnimID = 0;
            if (CutsceneCam != null)
            {
                CutsceneCam.Delete();
                CutsceneCam = null;
            }
            Cameras.RenderScriptCams(false, false, 1000, true, false);
            Players.SetPlayerPos(1563.652f, 371.9029f, -50.68535f, 354.5608f);
            GTA.Script.Wait(2000);
            HudHandler.HudandRadar(true, true);
            KosSubIntUnload();
            KosSubIntLoad();
            Wait(1000);
            SetupKosSubInside();
            Wait(3000);
            Screen.FadeIn(200);
            Audios.ReleaseNamedScriptAudioBank("DLC_HEI4/DLC_HEI4_Submarine");
            Audios.ReleaseNamedScriptAudioBank("DLC_HEI4/DLC_HEI4_SUB_ENTRY");
        }

        /// <summary>
        /// Identical to EnterKosSubHatchF apart from the landing point. It is lower, at Z -54.25,
        /// so the interior radar opens on level 1.
        /// </summary>
        public void EnterKosSubHatchB()
        {
            Audios.RequestScriptAudioBank("DLC_HEI4/DLC_HEI4_Submarine");
            Audios.RequestScriptAudioBank("DLC_HEI4/DLC_HEI4_SUB_ENTRY");
            CutsceneCam = Cameras.CreateCam("DEFAULT_ANIMATED_CAMERA", true);
            while (CutsceneCam == null)
            {
                Wait(0);
            }
            Tasks.LoadDict(KosSubHatchAD);
            Weapons.SetCurrentPedWeapon(Game.Player.Character, WeaponHash.Unarmed, true);
            HudHandler.HudandRadar(false, false);
            AnimID = Peds.CreateSynchronizedScene(KosSub.Position, KosSub.Rotation);
            Tasks.TaskSynchronizedScene(Game.Player.Character, AnimID, KosSubHatchAD, "submarine_enter", 1000, 1000, 0, 0, 1000, 8192);
            Entities.PlaySynchronizedEntityAnim(KosSub, AnimID, "submarine_enter_kosatka", KosSubHatchAD, 1000, 1000, 0, 1000);
            Cameras.PlaySynchronizedCamAnim(CutsceneCam, AnimID, "submarine_enter_cam", KosSubHatchAD);
            Cameras.RenderScriptCams(true, false, 1000, true, false);
            while (Peds.GetSynchronizedScenePhase(AnimID) < 1.0f)
            {
                Wait(0);
            }
            Screen.FadeOut(200);
            GTA.Script.Wait(2000);
            Audios.PlaySoundFrontend(-1, "Enter_Hatch_Transition", "dlc_hei4_anims_submarine_enter_exit_sounds");
            Entities.StopSyncronizedEntityAnim(KosSub);
            Peds.TakeOwnershipOfSynchronizedScene(AnimID);
            AnimID = 0;
            if (CutsceneCam != null)
            {
                CutsceneCam.Delete();
                CutsceneCam = null;
            }
            Cameras.RenderScriptCams(false, false, 1000, true, false);
            Players.SetPlayerPos(1564.644f, 446.2098f, -54.2457f, 173.1515f);
            GTA.Script.Wait(2000);
            HudHandler.HudandRadar(true, true);
            KosSubIntUnload();
            KosSubIntLoad();
            Wait(1000);
            SetupKosSubInside();
            Wait(3000);
            Screen.FadeIn(200);
            Audios.ReleaseNamedScriptAudioBank("DLC_HEI4/DLC_HEI4_Submarine");
            Audios.ReleaseNamedScriptAudioBank("DLC_HEI4/DLC_HEI4_SUB_ENTRY");
        }

        /// <summary>
        /// Disposes every SubDoor and empties the list. It loops over a ToList snapshot, so the
        /// loop does not depend on the list staying unchanged while doors are disposed, and it
        /// skips null entries.
        /// </summary>
        public void ClearSubDoorList()
        {
            if (SubDoors.Count > 0)
            {
                foreach (SubDoor sd in SubDoors.ToList())
                {
                    if (sd != null)
                    {
                        sd.Dispose();
                    }
                }

                SubDoors.Clear();
            }
        }

        /// <summary>
        /// Creates a SubDoor from a position-with-heading and a model name, and keeps it for
        /// CheckSubDoors and ClearSubDoorList.
        /// </summary>
        public void AddSubDoorToList(Vector4 pos, string doorType)
        {
            SubDoor sd = new SubDoor(pos, doorType);
            SubDoors.Add(sd);
        }

        /// <summary>
        /// Called every update in stages 4 to 6 to run each door's Update. It iterates a snapshot,
        /// like ClearSubDoorList.
        /// </summary>
        public void CheckSubDoors()
        {
            if (SubDoors.Count > 0)
            {
                foreach (SubDoor sd in SubDoors.ToList())
                {
                    if (sd != null)
                    {
                        sd.Update();
                    }
                }
            }
        }

        /// <summary>
        /// Per-update tick for the laptop in stages 4 to 6; it does nothing before the laptop
        /// exists.
        /// </summary>
        public void CheckServerLaptop()
        {
            if (Laptop != null)
            {
                Laptop.Update();
            }
        }

        /// <summary>
        /// Strips the interior's built-in doors before the SubDoor replacements are placed. Stock
        /// left and right door props within 2 units of three points are deleted, and those at a
        /// fourth point are turned to heading 180. Model hides are then registered for further
        /// fixtures, and MissionCleanup lifts them.
        /// </summary>
        public void ClearAllRegSubDoors()
        {
            Prop[] props = World.GetNearbyProps(new Vector3(1564.035f, 374.5006f, -49.68487f), 2f, new Model[] { "h4_int_lev_sub_doorl", "h4_int_lev_sub_doorr" });
            foreach (Prop p in props)
            {
                if (p != null)
                {
                    p.Delete();
                }
            }

            props = World.GetNearbyProps(new Vector3(1564.595f, 443.9347f, -54.23926f), 2f, new Model[] { "h4_int_lev_sub_doorl", "h4_int_lev_sub_doorr" });
            foreach (Prop p in props)
            {
                if (p != null)
                {
                    p.Delete();
                }
            }

            props = World.GetNearbyProps(new Vector3(1565.072f, 427.4397f, -54.24083f), 2f, new Model[] { "h4_int_lev_sub_doorl", "h4_int_lev_sub_doorr" });
            foreach (Prop p in props)
            {
                if (p != null)
                {
                    p.Heading = 180;
                }
            }

            props = World.GetNearbyProps(new Vector3(1561.453f, 426.3008f, -57.10701f), 2f, new Model[] { "h4_int_lev_sub_doorl", "h4_int_lev_sub_doorr" });
            foreach (Prop p in props)
            {
                if (p != null)
                {
                    p.Delete();
                }
            }

            // Each hide suppresses the given model within 2 units of its point until a matching
            // RemoveModelHide call.
            Entities.CreateModelHide(new Vector3(1562.238f, 403.609f, -55.969f), 2f, GTA5DEBUG.joaat("h4_int_sub_int_door_collpsd"), false);
            Entities.CreateModelHide(new Vector3(1557.422f, 426.957f, -53.216f), 2f, GTA5DEBUG.joaat("h4_int_lev_sub_doorl"), false);
            Entities.CreateModelHide(new Vector3(1559.554f, 379.115f, -56.01f), 2f, GTA5DEBUG.joaat("h4_int_lev_sub_doorl"), false);
            Entities.CreateModelHide(new Vector3(1563.987f, 422.694f, -49.723f), 2f, GTA5DEBUG.joaat("h4_int_lev_sub_doorl"), false);
            Entities.CreateModelHide(new Vector3(1564.992f, 444.144f, -53.121f), 2f, GTA5DEBUG.joaat("h4_int_lev_sub_doorl"), false);
            Entities.CreateModelHide(new Vector3(1560.817f, 426.69f, -55.957f), 2f, GTA5DEBUG.joaat("h4_int_lev_sub_doorr"), false);
            Entities.CreateModelHide(new Vector3(1564.155f, 446.565f, -52.847f), 2f, 0x3F4914AB, false);
            Entities.CreateModelHide(new Vector3(1557.761f, 422.015f, -50.954f), 2f, GTA5DEBUG.joaat("v_ret_ta_stool"), false);
            Entities.CreateModelHide(new Vector3(1561.156f, 384.788f, -50.253f), 2f, GTA5DEBUG.joaat("h4_int_sub_command_table"), false);
        }

        /// <summary>
        /// Deactivates every entity set this mission touches, then refreshes the interior so the
        /// change shows. It runs on each entry before KosSubIntLoad and after each exit.
        /// </summary>
        public void KosSubIntUnload()
        {
            Interiors.DeactivateInteriorEntitySet(KosSubInteriorID, "entity_set_acetylene");
            Interiors.DeactivateInteriorEntitySet(KosSubInteriorID, "entity_set_brig");
            Interiors.DeactivateInteriorEntitySet(KosSubInteriorID, "entity_set_demolition");
            Interiors.DeactivateInteriorEntitySet(KosSubInteriorID, "entity_set_fingerprint");
            Interiors.DeactivateInteriorEntitySet(KosSubInteriorID, "entity_set_guide");
            Interiors.DeactivateInteriorEntitySet(KosSubInteriorID, "entity_set_hatch_lights_off");
            Interiors.DeactivateInteriorEntitySet(KosSubInteriorID, "entity_set_hatch_lights_on");
            Interiors.DeactivateInteriorEntitySet(KosSubInteriorID, "entity_set_jammer");
            Interiors.DeactivateInteriorEntitySet(KosSubInteriorID, "entity_set_plasma");
            Interiors.DeactivateInteriorEntitySet(KosSubInteriorID, "entity_set_suppressors");
            Interiors.DeactivateInteriorEntitySet(KosSubInteriorID, "entity_set_weapons");
            Interiors.RefreshInterior(KosSubInteriorID);
        }

        /// <summary>
        /// Activates the three wanted sets and refreshes the interior. It relies on KosSubIntUnload
        /// having cleared the other sets first.
        /// </summary>
        public void KosSubIntLoad()
        {
            Interiors.ActivateInteriorEntitySet(KosSubInteriorID, "entity_set_acetylene");
            Interiors.ActivateInteriorEntitySet(KosSubInteriorID, "entity_set_brig");
            Interiors.ActivateInteriorEntitySet(KosSubInteriorID, "entity_set_hatch_lights_off");
            Interiors.RefreshInterior(KosSubInteriorID);
        }

        /// <summary>
        /// Rebuilds the interior contents from scratch, so it can run on every entry without
        /// duplicates. It removes the built-in doors and places seven SubDoors, then creates and
        /// freezes two props. It spawns and arms 27 crew peds, creates the laptop with its blip
        /// hidden and deletes the submarine's exterior blip.
        /// </summary>
        public void SetupKosSubInside()
        {
            ClearAllRegSubDoors();
            ClearSubDoorList();
            AddSubDoorToList(new Vector4(1564.555f, 373.9371f, -49.6116f, -180), "m23_2_prop_m32_sub_doorl_open_a");
            AddSubDoorToList(new Vector4(1563.55f, 444.354f, -53.12077f, 0), "m23_2_prop_m32_sub_doorl_open_a");
            AddSubDoorToList(new Vector4(1557.422f, 426.9569f, -53.21557f, 0), "m23_2_prop_m32_sub_doorl_open_a");
            AddSubDoorToList(new Vector4(1562.259f, 426.7456f, -55.99593f, -180), "m23_2_prop_m32_sub_doorl_open_b");
            AddSubDoorToList(new Vector4(1562.238f, 403.609f, -55.969f, 0), "m23_2_prop_m32_sub_doorl_open_d");
            AddSubDoorToList(new Vector4(1559.554f, 379.115f, -56.01f, 0), "m23_2_prop_m32_sub_doorl_open_a");
            AddSubDoorToList(new Vector4(1562.4971f, 422.974f, -49.803f, 0), "m23_2_prop_m32_sub_doorl_open_a");

            // Old props and old guards are deleted before new ones are created, so a second entry
            // replaces rather than adds to them.
            Objects.DeletePropsList(Scenery);
            Objects.CreatePropForList(Scenery, GTA5DEBUG.RequestModel(-625311882), new Vector3(1561.102f, 384.7781f, -50.71547f), new Vector3(0, 0, -180f));
            Objects.CreatePropForList(Scenery, GTA5DEBUG.RequestModel(-625311882), new Vector3(1561.096f, 386.3602f, -50.73532f), new Vector3(0, 0, -89.89777f));
            if (Scenery.Count > 0)
            {
                for (int sc = 0; sc < Scenery.Count; sc++)
                {
                    if (Scenery[sc] != null)
                    {
                        Scenery[sc].IsPositionFrozen = true;
                    }
                }
            }

            Peds.DeletePedsList(Guards);
            // Guards are spawned in this order. With one ped added per call, Guards[16] is the
            // 17th created, at X 1558.96 and Y 381.95. The clipboard scenario further down depends
            // on this order and on there being at least 17 entries.
            Peds.CreatePedForList(Guards, unchecked((PedHash)SubCrewPH), new Vector4(1560.814f, 375.1883f, -50.68544f, 269.8109f));
            Peds.CreatePedForList(Guards, unchecked((PedHash)SubCrewPH), new Vector4(1564.447f, 374.728f, -54.28427f, 35.68842f));
            Peds.CreatePedForList(Guards, unchecked((PedHash)SubCrewPH), new Vector4(1563.522f, 375.4981f, -54.28427f, 234.5766f));
            Peds.CreatePedForList(Guards, unchecked((PedHash)SubCrewPH), new Vector4(1558.156f, 383.1721f, -54.28431f, 235.0707f));
            Peds.CreatePedForList(Guards, unchecked((PedHash)SubCrewPH), new Vector4(1564.407f, 384.069f, -54.28426f, 184.3955f));
            Peds.CreatePedForList(Guards, unchecked((PedHash)SubCrewPH), new Vector4(1564.383f, 382.325f, -54.28426f, 1.169367f));
            Peds.CreatePedForList(Guards, unchecked((PedHash)SubCrewPH), new Vector4(1558.695f, 388.3087f, -54.28587f, 346.9862f));
            Peds.CreatePedForList(Guards, unchecked((PedHash)SubCrewPH), new Vector4(1563.208f, 386.2055f, -54.28793f, 25.25706f));
            Peds.CreatePedForList(Guards, unchecked((PedHash)SubCrewPH), new Vector4(1560.314f, 381.2348f, -57.08692f, 356.8773f));
            Peds.CreatePedForList(Guards, unchecked((PedHash)SubCrewPH), new Vector4(1561.828f, 383.874f, -57.08759f, 61.34462f));
            Peds.CreatePedForList(Guards, unchecked((PedHash)SubCrewPH), new Vector4(1558.209f, 402.4414f, -54.09377f, 271.2586f));
            Peds.CreatePedForList(Guards, unchecked((PedHash)SubCrewPH), new Vector4(1560.153f, 400.8456f, -57.10691f, 272.0431f));
            Peds.CreatePedForList(Guards, unchecked((PedHash)SubCrewPH), new Vector4(1558.028f, 421.3352f, -50.93129f, 270.329f));
            Peds.CreatePedForList(Guards, unchecked((PedHash)SubCrewPH), new Vector4(1558.689f, 406.2356f, -50.66685f, 315.4175f));
            Peds.CreatePedForList(Guards, unchecked((PedHash)SubCrewPH), new Vector4(1561.749f, 396.6903f, -50.68631f, 123.9769f));
            Peds.CreatePedForList(Guards, unchecked((PedHash)SubCrewPH), new Vector4(1560.559f, 395.6977f, -50.68631f, 309.376f));
            Peds.CreatePedForList(Guards, unchecked((PedHash)SubCrewPH), new Vector4(1558.964f, 381.9466f, -50.68546f, 123.7976f));
            Peds.CreatePedForList(Guards, unchecked((PedHash)SubCrewPH), new Vector4(1557.808f, 405.3122f, -55.17625f, 318.3116f));
            Peds.CreatePedForList(Guards, unchecked((PedHash)SubCrewPH), new Vector4(1558.833f, 406.2798f, -55.17621f, 132.3857f));
            Peds.CreatePedForList(Guards, unchecked((PedHash)SubCrewPH), new Vector4(1558.11f, 412.7332f, -55.1762f, 88.18996f));
            Peds.CreatePedForList(Guards, unchecked((PedHash)SubCrewPH), new Vector4(1564.95f, 418.541f, -55.17619f, 28.85576f));
            Peds.CreatePedForList(Guards, unchecked((PedHash)SubCrewPH), new Vector4(1564.377f, 419.8159f, -55.17619f, 206.1883f));
            Peds.CreatePedForList(Guards, unchecked((PedHash)SubCrewPH), new Vector4(1564.912f, 427.7547f, -54.24082f, 88.70525f));
            Peds.CreatePedForList(Guards, unchecked((PedHash)SubCrewPH), new Vector4(1563.324f, 427.6558f, -54.24081f, 270.3829f));
            Peds.CreatePedForList(Guards, unchecked((PedHash)SubCrewPH), new Vector4(1558.327f, 432.3474f, -54.24065f, 213.2494f));
            Peds.CreatePedForList(Guards, unchecked((PedHash)SubCrewPH), new Vector4(1561.057f, 438.1774f, -53.87057f, 200.5004f));
            Peds.CreatePedForList(Guards, unchecked((PedHash)SubCrewPH), new Vector4(1561.536f, 428.3907f, -57.10049f, 203.8513f));

            Peds.BlipPedsList(Guards, 270, BlipColor.Red, "Guard");
            if (Guards.Count > 0)
            {
                for (int g = 0; g < Guards.Count; g++)
                {
                    if (Guards[g] != null)
                    {
                        // Armour 200, plus seeing, hearing and peripheral ranges of 10 units, so a
                        // guard only notices the player at close range.
                        Guards[g].Armor = 200;
                        Peds.SetPedSeeingRange(Guards[g], 10f);
                        Peds.SetPedHearingRange(Guards[g], 10f);
                        Peds.SetPedVisualFieldPeripheralRange(Guards[g], 10f);
                        Guards[g].ShootRate = 15;
                        Guards[g].Accuracy = 20;
                        Guards[g].FiringPattern = FiringPattern.SingleShot;
                        Peds.SetPedCombatAttributes(Guards[g], Peds.CombatAttributes.BF_CanDoDrivebys, true);
                        Peds.SetPedCombatAttributes(Guards[g], Peds.CombatAttributes.BF_CanUseVehicles, false);
                        Peds.SetPedConfigFlag(Guards[g], Peds.PedConfigFlags.CFGF_ALLOW_HURT_COMBAT_FOR_AI_PEDS, true);
                        Peds.SetPedAsCop(Guards[g], true);
                        Peds.SetPedCombatAbility(Guards[g], Peds.CombatAbilityLevel.Professional);
                        int randcombmove = 0;
                        // Picks a combat movement style for each guard from a roll of 0 to 3.
                        switch (Maths.GetRandomIntInRange(0, 4))
                        {
                            case 0:
                                randcombmove = (int)Peds.CombatMovements.Stationary;
                                break;
                            case 1:
                                randcombmove = (int)Peds.CombatMovements.Defensive;
                                break;
                            case 3:
                                randcombmove = (int)Peds.CombatMovements.WillRetreat;
                                break;
                        }
                        Peds.SetPedCombatMovement(Guards[g], randcombmove);
                        WeaponHash randWep = WeaponHash.Pistol;
                        // Gives each guard one of three weapons with 10000 rounds; Pistol is only
                        // the starting value before the switch overwrites it.
                        switch (Maths.GetRandomIntInRange(0, 3))
                        {
                            case 0:
                                randWep = WeaponHash.APPistol;
                                break;
                            case 1:
                                randWep = WeaponHash.AssaultShotgun;
                                break;
                            case 2:
                                randWep = WeaponHash.MilitaryRifle;
                                break;
                        }
                        Weapons.GiveWeaponToPed(Guards[g], randWep, 10000, false, true);
                        Weapons.SetCurrentPedWeapon(Guards[g], randWep, true);
                        Guards[g].RelationshipGroup = (RelationshipGroup)AiTeam;
                        // Sets hatred in both directions so either side attacks the other.
                        // Repeating this for each guard sets the same values again.
                        Peds.SetRelationshipBetweenGroups(Peds.RelationshipTypes.Hate, AiTeam, playersTeam);
                        Peds.SetRelationshipBetweenGroups(Peds.RelationshipTypes.Hate, playersTeam, AiTeam);
                        // Starts one of five ambient scenarios for each guard and puts its weapon
                        // away by switching to unarmed.
                        switch (Maths.GetRandomIntInRange(0, 5))
                        {
                            case 0:
                                Guards[g].Task.StartScenario("WORLD_HUMAN_SMOKING", Guards[g].Heading);
                                Weapons.SetCurrentPedWeapon(Guards[g], WeaponHash.Unarmed, true);
                                break;
                            case 1:
                                Guards[g].Task.StartScenario("WORLD_HUMAN_GUARD_STAND", Guards[g].Heading);
                                Weapons.SetCurrentPedWeapon(Guards[g], WeaponHash.Unarmed, true);
                                break;
                            case 2:
                                Guards[g].Task.StartScenario("WORLD_HUMAN_STAND_MOBILE", Guards[g].Heading);
                                Weapons.SetCurrentPedWeapon(Guards[g], WeaponHash.Unarmed, true);
                                break;
                            case 3:
                                Guards[g].Task.StartScenario("WORLD_HUMAN_DRINKING", Guards[g].Heading);
                                Weapons.SetCurrentPedWeapon(Guards[g], WeaponHash.Unarmed, true);
                                break;
                            case 4:
                                Guards[g].Task.StartScenario("WORLD_HUMAN_HANG_OUT_STREET", Guards[g].Heading);
                                Weapons.SetCurrentPedWeapon(Guards[g], WeaponHash.Unarmed, true);
                                break;
                        }
                    }
                }

                // Clears Guards[16]'s tasks and replaces its random scenario with the clipboard
                // scenario.
                Guards[16].Task.ClearAll();
                Guards[16].Task.StartScenario("WORLD_HUMAN_CLIPBOARD", Guards[16].Heading);
            }
            // Places the laptop at a fixed spot, with CanLoad false and the server blip hidden
            // until stage 4 reveals them.
            Laptop = new ServerLaptop(new Vector4(1565.074f, 410.6014f, -55.17622f, -88.63883f));
            if (Laptop != null)
            {
                Laptop.CanLoad = false;
                if (Laptop.Server.AttachedBlip != null)
                {
                    Laptop.Server.AttachedBlip.Alpha = 0;
                }
            }
            if (KosSub != null)
            {
                if (KosSub.AttachedBlip != null)
                {
                    KosSub.AttachedBlip.Delete();
                }
            }
        }

        /// <summary>
        /// Starts the looping depth alarm on the hull once; the -1 check makes later calls do
        /// nothing while the sound is held. Stage 6 calls it once the player is back outside.
        /// </summary>
        public void TriggerAlarmOutside()
        {
            if (KosSub != null)
            {
                if (SubAlarmSID == -1)
                {
                    SubAlarmSID = Audios.GetSoundId();
                    Audios.PlaySoundFromEntity(SubAlarmSID, "Depth_Alarm_Loop", KosSub, "Submarine_Robbery_Finale_Sounds");
                }
            }
        }

        /// <summary>
        /// Starts the depth alarm and a second alarm loop at fixed interior points, each only once.
        /// It fires the action music cue and tries it one more time if the first call returns
        /// false. UpdateStats calls this on every pass while any guard is dead or fighting the
        /// player.
        /// </summary>
        public void TriggerAlarmInside()
        {
            if (SubAlarmSID == -1)
            {
                SubAlarmSID = Audios.GetSoundId();
                Audios.PlaySoundFromCoord(SubAlarmSID, "Depth_Alarm_Loop", new Vector3(1562.112f, 402.9451f, -49.65502f), "Submarine_Robbery_Finale_Sounds");
            }
            if (AlarmSID1 == -1)
            {
                AlarmSID1 = Audios.GetSoundId();
                Audios.PlaySoundFromCoord(AlarmSID1, "Alarm_Loop_01", new Vector3(1564.318f, 410.7912f, -54.17626f), "Submarine_Robbery_Finale_Sounds", false, 3);
            }
            if (!Audios.TRIGGER_MUSIC_EVENT("MP_MC_FIXER_ACTION"))
            {
                Audios.TRIGGER_MUSIC_EVENT("MP_MC_FIXER_ACTION");
            }
        }

        /// <summary>
        /// Stops and releases every held alarm sound and marks its slot -1 so the Trigger methods
        /// can start it again. Stage 6 calls it before starting the exterior alarm, and stage 7
        /// calls it when the player nears the warehouse.
        /// </summary>
        public void ClearSubAlarms()
        {
            if (SubAlarmSID != -1)
            {
                Audios.StopSound(SubAlarmSID);
                Audios.ReleaseSoundId(SubAlarmSID);
                SubAlarmSID = -1;
            }
            if (AlarmSID1 != -1)
            {
                Audios.StopSound(AlarmSID1);
                Audios.ReleaseSoundId(AlarmSID1);
                AlarmSID1 = -1;
            }
            if (AlarmSID2 != -1)
            {
                Audios.StopSound(AlarmSID2);
                Audios.ReleaseSoundId(AlarmSID2);
                AlarmSID2 = -1;
            }
            if (AlarmSID3 != -1)
            {
                Audios.StopSound(AlarmSID3);
                Audios.ReleaseSoundId(AlarmSID3);
                AlarmSID3 = -1;
            }
        }

        /// <summary>
        /// Called every update in stage 6. Landing points fall back to one fixed position when the
        /// hull is gone. Otherwise the two forward ones sit one unit beyond the entry triggers
        /// (31.5 and 39 against 30.5 and 38), and the heading follows the hull. Coming within 1
        /// unit of an exit blip starts that exit with no button press.
        /// </summary>
        public void KosSubExtControl()
        {
            Vector3 posk1 = new Vector3(2672.131f, -1719.612f, 1.340621f);
            Vector3 posk2 = new Vector3(2672.131f, -1719.612f, 1.340621f);
            Vector3 posk3 = new Vector3(2672.131f, -1719.612f, 1.340621f);
            float subheading = 53.77591f;
            if (KosSub != null)
            {
                posk1 = KosSub.GetOffsetPosition(new Vector3(0, 31.5f, 2.2f));
                posk2 = KosSub.GetOffsetPosition(new Vector3(0, 39f, 2.2f));
                posk3 = KosSub.GetOffsetPosition(new Vector3(-0, -54.75f, 3.5f));
                subheading = KosSub.Heading;
            }
            if (EntBlips[0] != null)
            {
                if (Game.Player.Character.Position.DistanceTo(EntBlips[0].Position) < 1.0f)
                {
                    ExitKosSubDoor(posk1, subheading);
                }
            }
            if (EntBlips[1] != null)
            {
                if (Game.Player.Character.Position.DistanceTo(EntBlips[1].Position) < 1.0f)
                {
                    ExitKosSubHatchF(posk2, subheading);
                }
            }
            if (EntBlips[2] != null)
            {
                if (Game.Player.Character.Position.DistanceTo(EntBlips[2].Position) < 1.0f)
                {
                    ExitKosSubHatchB(posk3, subheading);
                }
            }
        }

        /// <summary>
        /// Exits through the door clip. The scene is anchored at a fixed interior point with zero
        /// rotation and animates only the player and camera, so there is no hull clip to stop.
        /// After the fade the player is placed at extPos facing heading and the entity sets are
        /// unloaded. Nothing is rebuilt, because stage 6 deletes the interior contents once it sees
        /// the player outside.
        /// </summary>
        public void ExitKosSubDoor(Vector3 extPos, float heading)
        {
            Audios.RequestScriptAudioBank("DLC_HEI4/DLC_HEI4_Submarine");
            Audios.RequestScriptAudioBank("DLC_HEI4/DLC_HEI4_SUB_ENTRY");
            CutsceneCam = Cameras.CreateCam("DEFAULT_ANIMATED_CAMERA", true);
            while (CutsceneCam == null)
            {
                Wait(0);
            }
            Tasks.LoadDict(KosExtAD);
            Weapons.SetCurrentPedWeapon(Game.Player.Character, WeaponHash.Unarmed, true);
            HudHandler.HudandRadar(false, false);
            AnimID = Peds.CreateSynchronizedScene(new Vector3(1564.621f, 448.563f, -54.237f), new Vector3(0, 0, 0));
            Tasks.TaskSynchronizedScene(Game.Player.Character, AnimID, KosExtAD, "action_male", 1000, 1000, 0, 0, 1000);
            Cameras.PlaySynchronizedCamAnim(CutsceneCam, AnimID, "action_cam", KosExtAD);
            Cameras.RenderScriptCams(true, false, 1000, true, false);
            while (Peds.GetSynchronizedScenePhase(AnimID) < 1.0f)
            {
                Wait(0);
            }
            Screen.FadeOut(200);
            GTA.Script.Wait(2000);
            Audios.PlaySoundFrontend(-1, "Exit_Door_Transition", "dlc_hei4_anims_submarine_enter_exit_sounds");
            Peds.TakeOwnershipOfSynchronizedScene(AnimID);
            AnimID = 0;
            if (CutsceneCam != null)
            {
                CutsceneCam.Delete();
                CutsceneCam = null;
            }
            Cameras.RenderScriptCams(false, false, 1000, true, false);
            Players.SetPlayerPos(extPos.X, extPos.Y, extPos.Z, heading);
            GTA.Script.Wait(2000);
            HudHandler.HudandRadar(true, true);
            KosSubIntUnload();
            Wait(3000);
            Screen.FadeIn(200);
            Audios.ReleaseNamedScriptAudioBank("DLC_HEI4/DLC_HEI4_Submarine");
            Audios.ReleaseNamedScriptAudioBank("DLC_HEI4/DLC_HEI4_SUB_ENTRY");
        }

        /// <summary>
        /// Same as ExitKosSubDoor, with a different scene anchor rotated by -180 and the hatch
        /// transition sound.
        /// </summary>
        public void ExitKosSubHatchF(Vector3 extPos, float heading)
        {
            Audios.RequestScriptAudioBank("DLC_HEI4/DLC_HEI4_Submarine");
            Audios.RequestScriptAudioBank("DLC_HEI4/DLC_HEI4_SUB_ENTRY");
            CutsceneCam = Cameras.CreateCam("DEFAULT_ANIMATED_CAMERA", true);
            while (CutsceneCam == null)
            {
                Wait(0);
            }
            Tasks.LoadDict(KosExtAD);
            Weapons.SetCurrentPedWeapon(Game.Player.Character, WeaponHash.Unarmed, true);
            HudHandler.HudandRadar(false, false);
            AnimID = Peds.CreateSynchronizedScene(new Vector3(1563.448f, 369.754f, -50.679f), new Vector3(0, 0, -180f));
            Tasks.TaskSynchronizedScene(Game.Player.Character, AnimID, KosExtAD, "action_male", 1000, 1000, 0, 0, 1000);
            Cameras.PlaySynchronizedCamAnim(CutsceneCam, AnimID, "action_cam", KosExtAD);
            Cameras.RenderScriptCams(true, false, 1000, true, false);
            while (Peds.GetSynchronizedScenePhase(AnimID) < 1.0f)
            {
                Wait(0);
            }
            Screen.FadeOut(200);
            GTA.Script.Wait(2000);
            Audios.PlaySoundFrontend(-1, "Exit_Hatch_Transition", "dlc_hei4_anims_submarine_enter_exit_sounds");
            Peds.TakeOwnershipOfSynchronizedScene(AnimID);
            AnimID = 0;
            if (CutsceneCam != null)
            {
                CutsceneCam.Delete();
                CutsceneCam = null;
            }
            Cameras.RenderScriptCams(false, false, 1000, true, false);
            Players.SetPlayerPos(extPos.X, extPos.Y, extPos.Z, heading);
            GTA.Script.Wait(2000);
            HudHandler.HudandRadar(true, true);
            KosSubIntUnload();
            Wait(3000);
            Screen.FadeIn(200);
            Audios.ReleaseNamedScriptAudioBank("DLC_HEI4/DLC_HEI4_Submarine");
            Audios.ReleaseNamedScriptAudioBank("DLC_HEI4/DLC_HEI4_SUB_ENTRY");
        }

        /// <summary>
        /// Same as ExitKosSubHatchF, with its own anchor point and zero rotation.
        /// </summary>
        public void ExitKosSubHatchB(Vector3 extPos, float heading)
        {
            Audios.RequestScriptAudioBank("DLC_HEI4/DLC_HEI4_Submarine");
            Audios.RequestScriptAudioBank("DLC_HEI4/DLC_HEI4_SUB_ENTRY");
            CutsceneCam = Cameras.CreateCam("DEFAULT_ANIMATED_CAMERA", true);
            while (CutsceneCam == null)
            {
                Wait(0);
            }
            Tasks.LoadDict(KosExtAD);
            Weapons.SetCurrentPedWeapon(Game.Player.Character, WeaponHash.Unarmed, true);
            HudHandler.HudandRadar(false, false);
            AnimID = Peds.CreateSynchronizedScene(new Vector3(1561.502f, 392.491f, -50.679f), new Vector3(0, 0, 0));
            Tasks.TaskSynchronizedScene(Game.Player.Character, AnimID, KosExtAD, "action_male", 1000, 1000, 0, 0, 1000);
            Cameras.PlaySynchronizedCamAnim(CutsceneCam, AnimID, "action_cam", KosExtAD);
            Cameras.RenderScriptCams(true, false, 1000, true, false);
            while (Peds.GetSynchronizedScenePhase(AnimID) < 1.0f)
            {
                Wait(0);
            }
            Screen.FadeOut(200);
            GTA.Script.Wait(2000);
            Audios.PlaySoundFrontend(-1, "Exit_Hatch_Transition", "dlc_hei4_anims_submarine_enter_exit_sounds");
            Peds.TakeOwnershipOfSynchronizedScene(AnimID);
            AnimID = 0;
            if (CutsceneCam != null)
            {
                CutsceneCam.Delete();
                CutsceneCam = null;
            }
            Cameras.RenderScriptCams(false, false, 1000, true, false);
            Players.SetPlayerPos(extPos.X, extPos.Y, extPos.Z, heading);
            GTA.Script.Wait(2000);
            HudHandler.HudandRadar(true, true);
            KosSubIntUnload();
            Wait(3000);
            Screen.FadeIn(200);
            Audios.ReleaseNamedScriptAudioBank("DLC_HEI4/DLC_HEI4_Submarine");
            Audios.ReleaseNamedScriptAudioBank("DLC_HEI4/DLC_HEI4_SUB_ENTRY");
        }

        /// <summary>
        /// Breaks into the chosen warehouse. It clears stealth and action mode, holsters, teleports
        /// the player to the entry point for RandomLocation and plays a door-charge clip with a
        /// left or right camera picked at random. At 80% of the clip it fades out and restores the
        /// view. It then moves the player to one interior point shared by all three locations and
        /// builds a random layout before fading in.
        /// </summary>
        public void EnterWarehouse()
        {
            Peds.SetPedStealthMovement(Game.Player.Character, false, "DEFAULT_ACTION");
            Peds.SetPedUsingActionMode(Game.Player.Character, false, -1, "DEFAULT_ACTION");
            Game.Player.Character.Weapons.Select(WeaponHash.Unarmed);
            HudHandler.HudandRadar(false, false);
            string animDictionary = "anim@door_trans@hinge_l@";
            Tasks.LoadDict(animDictionary);
            // Waits 50 ms after requesting the door dictionary before the camera and scene are
            // created.
            Wait(50);
            CutsceneCam = Cameras.CreateCam("DEFAULT_ANIMATED_CAMERA", true);
            while (CutsceneCam == null)
            {
                Wait(0);
            }
            // Each case pairs the teleport to the entry point with a scene anchor next to it at
            // the same heading, so the clip plays where the player stands.
            switch(RandomLocation)
            {
                case 0:
                    Players.SetPlayerPos(WarehouseEntLocations[RandomLocation].X, WarehouseEntLocations[RandomLocation].Y, WarehouseEntLocations[RandomLocation].Z, 270.5105f);
                    AnimID = Peds.CreateSynchronizedScene(new Vector3(909.7228f, -1491.339f, 30.68328f), new Vector3(0, 0, 270.5105f));
                    break;
                case 1:
                    Players.SetPlayerPos(WarehouseEntLocations[RandomLocation].X, WarehouseEntLocations[RandomLocation].Y, WarehouseEntLocations[RandomLocation].Z, 331.4826f);
                    AnimID = Peds.CreateSynchronizedScene(new Vector3(838.9682f, 2177.038f, 52.78991f), new Vector3(0, 0, 331.4826f));
                    break;
                case 2:
                    Players.SetPlayerPos(WarehouseEntLocations[RandomLocation].X, WarehouseEntLocations[RandomLocation].Y, WarehouseEntLocations[RandomLocation].Z, 166.273f);
                    AnimID = Peds.CreateSynchronizedScene(new Vector3(439.2543f, 3571.637f, 34.37962f), new Vector3(0, 0, 166.273f));
                    break;
            }
            Tasks.TaskSynchronizedScene(Game.Player.Character, AnimID, animDictionary, "charge_player1", 1000, 1000, 2, 0, 1000);
            switch (Maths.GetRandomIntInRange(0, 2))
            {
                case 0:
                    Cameras.PlaySynchronizedCamAnim(CutsceneCam, AnimID, "charge_cam_left", animDictionary);
                    break;
                case 1:
                    Cameras.PlaySynchronizedCamAnim(CutsceneCam, AnimID, "charge_cam_right", animDictionary);
                    break;
            }
            // Unlike the submarine transitions, this one shows the camera by setting
            // World.RenderingCamera and later sets it back to null.
            World.RenderingCamera = CutsceneCam;
            Audios.PlaySoundFromEntity(-1, "Barge_Door", Game.Player.Character, "dlc_h4_Prep_FC_Sounds");
            // Stops waiting at phase 0.8 rather than 1.0, so the fade begins while the charge clip
            // is still playing.
            while (Peds.GetSynchronizedScenePhase(AnimID) < 0.8f)
            {
                Wait(0);
            }
            Screen.FadeOut(1000);
            Wait(1000);
            HudHandler.HudandRadar(true, true);
            if (CutsceneCam != null)
            {
                CutsceneCam.Delete();
                CutsceneCam = null;
            }
            World.RenderingCamera = null;
            Peds.TakeOwnershipOfSynchronizedScene(AnimID);
            AnimID = 0;
            // Clearing the player's tasks ends the scene task before the teleport into the
            // interior.
            Game.Player.Character.Task.ClearAll();
            Players.SetPlayerPos(991.4557f, -2187.771f, -50.01678f, 222.3919f);
            Wait(2000);
            SetupRandomWarehouse();
            Wait(3000);
            Screen.FadeIn(1000);
        }

        /// <summary>
        /// Under a 1 s fade, moves the stolen car with the player inside to the exterior point and
        /// heading for RandomLocation, then resets the gameplay camera.
        /// </summary>
        public void ExitWarehouse()
        {
            Screen.FadeOut(1000);
            Wait(1000);
            Entities.SetEntityCoords(missionVehicle, new Vector3(WarehouseExtLocations[RandomLocation].X, WarehouseExtLocations[RandomLocation].Y, WarehouseExtLocations[RandomLocation].Z), false, false, false, false);
            Entities.SetEntityHeading(missionVehicle, WarehouseExtLocations[RandomLocation].H);
            Cameras.ResetGamplayCam();
            Wait(1000);
            Screen.FadeIn(1000);
        }

        /// <summary>
        /// Loads one of three interior layouts, chosen separately from RandomLocation, and waits
        /// until its scene is built. It freezes the props, configures the NPCs much like the
        /// submarine crew and locks the vehicles. It then locks both shutter doors and spawns the
        /// locked target car with a hidden blip.
        /// </summary>
        public void SetupRandomWarehouse()
        {
            // The file index is a fresh roll; a roll of 1 loads ...\BM_06\WarehouseVar01.xml, so
            // files WarehouseVar00 to WarehouseVar02 are needed.
            Warehouse = new XmlMapConverter("scripts\\TGGAssets\\LevelDesign\\BM_06\\WarehouseVar0" + Maths.GetRandomIntInRange(0, 3) + ".xml");
            while (Warehouse == null)
            {
                Wait(0);
            }
            // Blocks until the converter reports SceneCreated, because the prop, NPC and vehicle
            // lists read below come from that scene.
            while (Warehouse.SceneCreated == false)
            {
                Wait(0);
            }
            List<Prop> Scenery = Warehouse.Scenery;
            if (Scenery.Count > 0)
            {
                for (int sc = 0; sc < Scenery.Count; sc++)
                {
                    if (Scenery[sc] != null)
                    {
                        Scenery[sc].IsPositionFrozen = true;
                        // Props are frozen in place and marked as not climbable.
                        Entities.SetCanClimbOnEntity(Scenery[sc], false);
                    }
                }
            }

            // NPC setup mirrors the submarine guards, except for burst fire, a pistol, pump
            // shotgun or military rifle loadout, and no reduced perception ranges.
            List<Ped> Ceds = Warehouse.NPCs;
            Peds.BlipPedsList(Ceds, 270, BlipColor.Red, "Guard");
            if (Ceds.Count > 0)
            {
                for (int g = 0; g < Ceds.Count; g++)
                {
                    if (Ceds[g] != null)
                    {
                        Ceds[g].Armor = 200;
                        Ceds[g].ShootRate = 15;
                        Ceds[g].Accuracy = 20;
                        Ceds[g].FiringPattern = FiringPattern.BurstFire;
                        Peds.SetPedCombatAttributes(Ceds[g], Peds.CombatAttributes.BF_CanDoDrivebys, true);
                        Peds.SetPedCombatAttributes(Ceds[g], Peds.CombatAttributes.BF_CanUseVehicles, false);
                        Peds.SetPedConfigFlag(Ceds[g], Peds.PedConfigFlags.CFGF_ALLOW_HURT_COMBAT_FOR_AI_PEDS, true);
                        Peds.SetPedAsCop(Ceds[g], true);
                        Peds.SetPedCombatAbility(Ceds[g], Peds.CombatAbilityLevel.Professional);
                        int randcombmove = 0;
                        switch (Maths.GetRandomIntInRange(0, 4))
                        {
                            case 0:
                                randcombmove = (int)Peds.CombatMovements.Stationary;
                                break;
                            case 1:
                                randcombmove = (int)Peds.CombatMovements.Defensive;
                                break;
                            case 3:
                                randcombmove = (int)Peds.CombatMovements.WillRetreat;
                                break;
                        }
                        Peds.SetPedCombatMovement(Ceds[g], randcombmove);
                        WeaponHash randWep = WeaponHash.Pistol;
                        switch (Maths.GetRandomIntInRange(0, 3))
                        {
                            case 0:
                                randWep = WeaponHash.Pistol;
                                break;
                            case 1:
                                randWep = WeaponHash.PumpShotgun;
                                break;
                            case 2:
                                randWep = WeaponHash.MilitaryRifle;
                                break;
                        }
                        Weapons.GiveWeaponToPed(Ceds[g], randWep, 10000, false, true);
                        Weapons.SetCurrentPedWeapon(Ceds[g], randWep, true);
                        Ceds[g].RelationshipGroup = (RelationshipGroup)AiTeam;
                        Peds.SetRelationshipBetweenGroups(Peds.RelationshipTypes.Hate, AiTeam, playersTeam);
                        Peds.SetRelationshipBetweenGroups(Peds.RelationshipTypes.Hate, playersTeam, AiTeam);
                        switch (Maths.GetRandomIntInRange(0, 5))
                        {
                            case 0:
                                Ceds[g].Task.StartScenario("WORLD_HUMAN_SMOKING", Ceds[g].Heading);
                                Weapons.SetCurrentPedWeapon(Ceds[g], WeaponHash.Unarmed, true);
                                break;
                            case 1:
                                Ceds[g].Task.StartScenario("WORLD_HUMAN_GUARD_STAND", Ceds[g].Heading);
                                Weapons.SetCurrentPedWeapon(Ceds[g], WeaponHash.Unarmed, true);
                                break;
                            case 2:
                                Ceds[g].Task.StartScenario("WORLD_HUMAN_STAND_MOBILE", Ceds[g].Heading);
                                Weapons.SetCurrentPedWeapon(Ceds[g], WeaponHash.Unarmed, true);
                                break;
                            case 3:
                                Ceds[g].Task.StartScenario("WORLD_HUMAN_DRINKING", Ceds[g].Heading);
                                Weapons.SetCurrentPedWeapon(Ceds[g], WeaponHash.Unarmed, true);
                                break;
                            case 4:
                                Ceds[g].Task.StartScenario("WORLD_HUMAN_HANG_OUT_STREET", Ceds[g].Heading);
                                Weapons.SetCurrentPedWeapon(Ceds[g], WeaponHash.Unarmed, true);
                                break;
                        }
                    }
                }
            }

            List<Vehicle> Vehs = Warehouse.Vehs;
            if (Vehs.Count > 0)
            {
                for (int vs = 0; vs < Vehs.Count; vs++)
                {
                    if (Vehs[vs] != null)
                    {
                        Vehs[vs].LockStatus = VehicleLockStatus.Locked;
                    }
                }
            }

            // Registers each shutter as a locked Door on a model requested through
            // GTA5DEBUG.RequestModel and waits until it reports locked. Stage 9 later unfreezes
            // props of this model near the second shutter.
            Door shutterLeft = new Door((uint)GTA5DEBUG.RequestModel(-2023754432).Hash, new Vector3(1010.587f, -2197.079f, -48.85f))
            {
                IsLocked = true
            };
            while (shutterLeft.IsLocked == false)
            {
                Wait(0);
            }

            Door shutterRight = new Door((uint)GTA5DEBUG.RequestModel(-2023754432).Hash, new Vector3(995.7401f, -2190.518f, -48.85f))
            {
                IsLocked = true
            };
            while (shutterRight.IsLocked == false)
            {
                Wait(0);
            }

            // CreateVehicle is retried every frame until it returns the car.
            missionVehicle = World.CreateVehicle(VehicleData.vehicleHash, new Vector3(1007.38f, -2199.464f, -49.41611f), 270.1861f);
            while (missionVehicle == null)
            {
                Wait(0);
                missionVehicle = World.CreateVehicle(VehicleData.vehicleHash, new Vector3(1007.38f, -2199.464f, -49.41611f), 270.1861f);
            }
            // The car stays locked, with its blip invisible, until stage 9 opens the shutter.
            missionVehicle.LockStatus = VehicleLockStatus.Locked;
            missionVehicle.AddBlip();
            while (missionVehicle.AttachedBlip == null)
            {
                Wait(0);
            }
            missionVehicle.AttachedBlip.Sprite = (BlipSprite)811;
            missionVehicle.AttachedBlip.Color = BlipColor.Blue;
            missionVehicle.AttachedBlip.Name = VehicleData.Name;
            missionVehicle.AttachedBlip.Alpha = 0;
        }

        /// <summary>
        /// Draws the car's current worth, Value minus DamagedValue with thousands separators; Value
        /// 250000 with DamagedValue 12500 shows $237,500. While GameTime is before redTimer it adds
        /// the red background layer and draws the figure in red, so each loss flashes for 500 ms.
        /// </summary>
        public void DisplayVehicleValue()
        {
            if (Game.GameTime < redTimer)
            {
                HudHandler.drawSprite2("timerbars", "all_red_bg", 0.88f, 0.906f, 0.2f, 0.04f, 255, 255, 255, 130);
                HudHandler.drawSprite2("timerbars", "all_black_bg", 0.88f, 0.906f, 0.2f, 0.04f, 255, 255, 255, 130);
                HudHandler.drawText3(VehicleData.Name + "'s Value", 0.78f, 0.89f, 0.4f, 255, 255, 255, 2, 0f, 0.87f);
                // The figure goes through the text command natives, right-justified in the wrap
                // window from 0.88 to 0.975 and anchored at 0.87, 0.885.
                Function.Call(Hash.BEGIN_TEXT_COMMAND_DISPLAY_TEXT, "STRING");
                Function.Call(Hash.ADD_TEXT_COMPONENT_SUBSTRING_PLAYER_NAME, "$" + (VehicleData.Value - VehicleData.DamagedValue).ToString("#,###"));
                Function.Call(Hash.SET_TEXT_COLOUR, 255, 0, 0, 255);
                Function.Call(Hash.SET_TEXT_SCALE, 0f, 0.56f);
                Function.Call(Hash.SET_TEXT_RIGHT_JUSTIFY, true);
                Function.Call(Hash.SET_TEXT_WRAP, 0.88f, 0.975f);
                Function.Call(Hash.END_TEXT_COMMAND_DISPLAY_TEXT, 0.87f, 0.885f, 0.1f);
            }
            else
            {
                HudHandler.drawSprite2("timerbars", "all_black_bg", 0.88f, 0.906f, 0.2f, 0.04f, 255, 255, 255, 130);
                HudHandler.drawText3(VehicleData.Name + "'s Value", 0.78f, 0.89f, 0.4f, 255, 255, 255, 2, 0f, 0.87f);
                Function.Call(Hash.BEGIN_TEXT_COMMAND_DISPLAY_TEXT, "STRING");
                Function.Call(Hash.ADD_TEXT_COMPONENT_SUBSTRING_PLAYER_NAME, "$" + (VehicleData.Value - VehicleData.DamagedValue).ToString("#,###"));
                Function.Call(Hash.SET_TEXT_COLOUR, 255, 255, 255, 255);
                Function.Call(Hash.SET_TEXT_SCALE, 0f, 0.56f);
                Function.Call(Hash.SET_TEXT_RIGHT_JUSTIFY, true);
                Function.Call(Hash.SET_TEXT_WRAP, 0.88f, 0.975f);
                Function.Call(Hash.END_TEXT_COMMAND_DISPLAY_TEXT, 0.87f, 0.885f, 0.1f);
            }
        }

        /// <summary>
        /// Called every update in stage 11. General impact damage costs a random 1000 to 5000, at
        /// most once per second. Each newly broken door costs 6000 to 10000 and each newly burst
        /// tyre 6000 to 8000, each counted once through the flag arrays.
        /// </summary>
        public void VehicleDamageControl()
        {
            // The panel only shows while DamagedValue is below Value, so the figure is always
            // positive. FailControl ends the mission once the damage reaches Value.
            if (VehicleData.DamagedValue < VehicleData.Value)
            {
                DisplayVehicleValue();
            }
            // The door and tyre checks sit inside this branch too. A door broken during the
            // cooldown is still charged on the first call after it expires, because IsBroken stays
            // true.
            if (Game.GameTime > VehicleDamageTimer)
            {
                if (Entities.HasEntityBeenDamagedByAnyObject(missionVehicle) || Entities.HasEntityBeenDamagedByAnyPed(missionVehicle) || Entities.HasEntityBeenDamagedByAnyVehicle(missionVehicle))
                {
                    VehicleData.DamagedValue += Maths.GetRandomIntInRange(1000, 5000);
                    // Clearing the last-damage record stops the same hit from being charged again
                    // on the next call.
                    Entities.ClearEntityLastDamageEntity(missionVehicle);
                    if (GTA5DEBUG.GTADEBUG) Notification.Show("Vehicle Damaged", false);
                    // For example, a hit at GameTime 60000 might cost 3200. It paints the panel
                    // red until 60500 and blocks further impact charges until 61000.
                    redTimer = Game.GameTime + 500;
                    VehicleDamageTimer = Game.GameTime + 1000;
                }
                for (int i = 0; i < DoorsDamaged.Length; i++)
                {
                    if (!DoorsDamaged[i])
                    {
                        // The loop index is cast straight to VehicleDoorIndex, so indices 0 to 5
                        // map to the enum members with those numeric values.
                        if (missionVehicle.Doors[(VehicleDoorIndex)i].IsBroken)
                        {
                            VehicleData.DamagedValue += Maths.GetRandomIntInRange(6000, 10000);
                            Entities.ClearEntityLastDamageEntity(missionVehicle);
                            if (GTA5DEBUG.GTADEBUG) Notification.Show($"Door Damaged {i}", false);
                            redTimer = Game.GameTime + 500;
                            DoorsDamaged[i] = true;
                        }
                    }
                }
                for (int i = 0; i < TiresDamaged.Length; i++)
                {
                    if (!TiresDamaged[i])
                    {
                        // Probes tyre indices 0 to 47, whatever the car's wheel count.
                        if (Vehicles.IsVehicleTyreBurst(missionVehicle, i, false))
                        {
                            VehicleData.DamagedValue += Maths.GetRandomIntInRange(6000, 8000);
                            Entities.ClearEntityLastDamageEntity(missionVehicle);
                            if (GTA5DEBUG.GTADEBUG) Notification.Show($"Tire Damaged", false);
                            redTimer = Game.GameTime + 500;
                            TiresDamaged[i] = true;
                        }
                    }
                }
            }
            else
            {
                // During the cooldown the damage record is still cleared, so hits in that second
                // are dropped rather than charged when it ends.
                if (Entities.HasEntityBeenDamagedByAnyObject(missionVehicle) || Entities.HasEntityBeenDamagedByAnyPed(missionVehicle) || Entities.HasEntityBeenDamagedByAnyVehicle(missionVehicle))
                {
                    Entities.ClearEntityLastDamageEntity(missionVehicle);
                }
            }
        }

        /// <summary>
        /// Captures the selected car and sets the respawn point near the garage. It clears and caps
        /// the wanted level at 0, silences wanted and flight music, and turns off gang hassle and
        /// respawn stats. It then starts one of four intro music cues, followed by the idle and
        /// medium-intensity cues. MissionCleanup reverts the global settings changed here.
        /// </summary>
        public override void StartMission()
        {
            base.StartMission();
            VehicleData = BusinessComputer.SelectedVehicle;

            Respawn.playerSpawn = Respawn.SpawnHere(new Vector4(-1290.512f, -796.658f, 16.59339f, 132.5893f));
            Game.Player.WantedLevel = 0;
            // UpdateStats re-applies this cap on every call through SetMaxWantedLevel until
            // MissionCleanup sets it back to 5.
            MaxWantedLevel = 0;
            Audio.SetAudioFlag(AudioFlags.WantedMusicDisabled, true);
            Audio.SetAudioFlag(AudioFlags.DisableFlightMusic, true);
            Mission.GangHassle(false);
            Respawn.SetRespawnStat(false);
            switch (Maths.GetRandomIntInRange(0, 4))
            {
                case 0:
                    Audios.TRIGGER_MUSIC_EVENT("MPSUM2_EXEC_IDLE_START");
                    break;
                case 1:
                    Audios.TRIGGER_MUSIC_EVENT("MP_MC_TUNER_START_MUSIC");
                    break;
                case 2:
                    Audios.TRIGGER_MUSIC_EVENT("MP_MC_FIXER_START_MUSIC");
                    break;
                case 3:
                    Audios.TRIGGER_MUSIC_EVENT("MP_MC_CMH_SUB_FINALE_START");
                    break;
            }
            Audios.TRIGGER_MUSIC_EVENT("MPSUM2_EXEC_IDLE");
            Audios.TRIGGER_MUSIC_EVENT("MPSUM2_EXEC_MED_INTENSITY");
        }

        /// <summary>
        /// Runs one step of the current stage per call. Stages 0 to 2 brief the player and bring up
        /// the submarine, and 3 to 6 cover entering, hacking and leaving it. Stages 7 to 10 handle
        /// the warehouse break-in and theft, and 11 the delivery and payout. Several stages call
        /// routines that wait for seconds inside a single update.
        /// </summary>
        public override void UpdateMission()
        {
            base.UpdateMission();

            switch (MissionCase)
            {
                case 0:
                    //cutscene
                    Screen.FadeOut(1000);
                    // Stage 0 runs once. Under a fade it closes the business computer and holds
                    // black for 5 seconds. It then places the player outside the garage, walks
                    // them forward for 2 seconds and shows the mission shard and briefing
                    // messages.
                    BusinessComputerScaleform.DrawComputerTimed(1000);
                    BusinessComputer.ExitComputer();
                    Function.Call(Hash.PLAY_SOUND_FRONTEND, -1, "Garage_Door_Close", "GTAO_Script_Doors_Faded_Screen_Sounds", true);
                    Wait(5000);
                    Players.SetPlayerPos(-1286.606f, -793.6342f, 16.59347f, 128.8591f);
                    Players.ResetPlayerInputGait();
                    Players.SimulatePlayerInputGait(1.0f, 2000, 0.0f, true, false);
                    Peds.ForcePedMotionState(Game.Player.Character, Peds.MotionStates.EXIT_TO_WALK_SHALLOW_WATER, false, Peds.ExitStates.MaintainCurStateAndDuration);
                    Screen.FadeIn(1000);
                    Wait(1000);
                    missionShard = new MissionShard(false);
                    missionShard.Shard_In("VEHICLE IMPORT", "Import the " + VehicleData.Name + ".", 0, 0.3f);
                    missionShard = null;
                    HudHandler.ShowNotificationExtra("char_gooch", "char_gooch", "The Gooch", "", false, new string[] { "Got wind of a submarine off the coast of the pacific that is storing some highly unique data, inclu", "ding the position of the " + VehicleData.Name + " so go and break into it." });
                    Notification.Show("Equipment added:\nCutting Torch\nUSB Hacking Software", false);
                    MissionCase++;
                    break;
                case 1:
                    // Stage 1 only spawns the submarine once the player is within 1500 units of
                    // the blip. SetupKosSubOutside blocks until the hull and its blip exist and
                    // the fade-in has finished.
                    if (missionBlip == null)
                    {
                        missionBlip = HudHandler.CreateMissionBlip(KosSubPos, BlipSprite.Standard, BlipColor.Yellow);
                    }
                    else
                    {
                        HudHandler.ShowSubtitle("Go to the ~y~S.S. Joe Momma.~w~", 2500);
                        if (Game.Player.Character.Position.DistanceTo(missionBlip.Position) < 1500f)
                        {
                            missionBlip.Delete();
                            missionBlip = null;
                            HudHandler.CLEAR_GPS_ROUTE();
                            SetupKosSubOutside();
                            Audios.TRIGGER_MUSIC_EVENT("MP_MC_CMH_ADV_SUSPENSE");
                            MissionCase++;
                        }
                    }
                    break;
                case 2:
                    // Stage 2 uses the same destination with a closer 100 unit threshold. It then
                    // reveals the submarine blip, flashing every 600 ms for 7 seconds, and places
                    // the three entrance blips.
                    if (missionBlip == null)
                    {
                        missionBlip = HudHandler.CreateMissionBlip(KosSubPos, BlipSprite.Standard, BlipColor.Yellow);
                    }
                    else
                    {
                        HudHandler.ShowSubtitle("Go to the ~y~S.S. Joe Momma.~w~", 2500);
                        if (Game.Player.Character.Position.DistanceTo(missionBlip.Position) < 100f)
                        {
                            missionBlip.Delete();
                            missionBlip = null;
                            HudHandler.CLEAR_GPS_ROUTE();
                            if (KosSub != null)
                            {
                                if (KosSub.AttachedBlip != null)
                                {
                                    KosSub.AttachedBlip.Alpha = 255;
                                    HudHandler.SetBlipFlashes(KosSub.AttachedBlip, true);
                                    HudHandler.SetBlipFlashInterval(KosSub.AttachedBlip, 600);
                                    HudHandler.SetBlipFlashTimer(KosSub.AttachedBlip, 7000);
                                    HudHandler.FlashMinimapDisplay();
                                    HudHandler.DisplayHelpText("You can enter the ~y~S.S Joe Momma~w~ from any of it's 3 entrances.", 0, false, true, 7000);
                                }
                            }
                            // Entrance blips sit at the same forward and back distances as the
                            // triggers in KosSubEntControl, with small sideways offsets and a
                            // lower height for the rear one. The array order must match what each
                            // EntBlips index means.
                            Vector3 posk1 = KosSub.GetOffsetPosition(new Vector3(0.4f, 30.5f, 2.2f));
                            Vector3 posk2 = KosSub.GetOffsetPosition(new Vector3(0.5f, 38f, 2.2f));
                            Vector3 posk3 = KosSub.GetOffsetPosition(new Vector3(-1.1f, -54.75f, 2.2f));
                            Vector3[] positions = new Vector3[]
                            {
                                posk1,
                                posk2,
                                posk3
                            };
                            for (int x = 0; x < EntBlips.Length; x++)
                            {
                                EntBlips[x] = HudHandler.AddBlipForCoord(positions[x]);
                                while(EntBlips[x] == null)
                                {
                                    Wait(0);
                                }
                                EntBlips[x].Sprite = BlipSprite.Standard;
                                EntBlips[x].Color = BlipColor.White;
                                EntBlips[x].Name = "Entrance";
                                EntBlips[x].Scale = 0.7f;
                                EntBlips[x].IsShortRange = true;
                                // Short-range, minimap-only blips stay off the pause map.
                                // KosSubExteriorRadarControl then switches their alpha as the
                                // player steps on and off the hull.
                                EntBlips[x].DisplayType = BlipDisplayType.MiniMapOnly;
                                HudHandler.ShowHeightOnBlip(EntBlips[x], false);
                            }
                            Audios.TRIGGER_MUSIC_EVENT("MP_MC_CMH_ADV_SUSPENSE");
                            MissionCase++;
                        }
                    }
                    break;
                case 3:
                    // Stage 3 ends as soon as the player's interior is the submarine's, which
                    // follows any of the three entry cutscenes. The entrance blips are deleted so
                    // no entry can trigger again.
                    HudHandler.ShowSubtitle("Enter the ~y~S.S. Joe Momma.~w~", 2500);
                    KosSubEntControl();
                    if (Interiors.GetInteriorFromEntity(Game.Player.Character) == KosSubInteriorID)
                    {
                        if (KosSub != null)
                        {
                            if (KosSub.AttachedBlip != null)
                            {
                                KosSub.AttachedBlip.Alpha = 0;
                            }
                        }
                        for (int x = 0; x < EntBlips.Length; x++)
                        {
                            if (EntBlips[x] != null)
                            {
                                EntBlips[x].Delete();
                                EntBlips[x] = null;
                            }
                        }
                        HudHandler.ShowNotificationExtra("char_gooch", "char_gooch", "The Gooch", "", false, new string[] { "There should be a server where they keep all of the data, like in a mainframe, you'll want to get t", "he data from that." });
                        MissionCase++;
                    }
                    break;
                case 4:
                    // In stage 4 the server must be within 5 units and on screen before the laptop
                    // may load. Its blip then flashes every 700 ms for 7 seconds.
                    CheckSubDoors();
                    CheckServerLaptop();
                    HudHandler.ShowSubtitle("Find the ~g~Submarine's Mainframe.~w~", 2500);
                    if (Laptop != null)
                    {
                        if (Laptop.Server != null)
                        {
                            if (Game.Player.Character.Position.DistanceTo(Laptop.Server.Position) < 5f)
                            {
                                if (Laptop.Server.IsOnScreen)
                                {
                                    Laptop.CanLoad = true;
                                    if (Laptop.Server.AttachedBlip != null)
                                    {
                                        Laptop.Server.AttachedBlip.Alpha = 255;
                                        HudHandler.SetBlipFlashes(Laptop.Server.AttachedBlip, true);
                                        HudHandler.SetBlipFlashInterval(Laptop.Server.AttachedBlip, 700);
                                        HudHandler.SetBlipFlashTimer(Laptop.Server.AttachedBlip, 7000);
                                    }
                                    HudHandler.FlashMinimapDisplay();
                                    MissionCase++;
                                }
                            }
                        }
                    }
                    break;
                case 5:
                    CheckSubDoors();
                    CheckServerLaptop();
                    HudHandler.ShowSubtitle("Hack into the ~g~Submarine's Mainframe.~w~", 2500);
                    if (Laptop != null)
                    {
                        // Stage 5 waits for the laptop's Loaded flag, then turns EntBlips into
                        // exit markers at three fixed interior points that KosSubExtControl
                        // watches.
                        if (Laptop.Loaded)
                        {
                            Vector3 posk1 = new Vector3(1561.476f, 391.9794f, -49.68731f);
                            Vector3 posk2 = new Vector3(1563.477f, 370.14f, -49.68529f);
                            Vector3 posk3 = new Vector3(1564.672f, 448.011f, -53.2457f);
                            Vector3[] positions = new Vector3[]
                            {
                                posk1,
                                posk2,
                                posk3
                            };
                            for (int x = 0; x < EntBlips.Length; x++)
                            {
                                EntBlips[x] = HudHandler.AddBlipForCoord(positions[x]);
                                while (EntBlips[x] == null)
                                {
                                    Wait(0);
                                }
                                EntBlips[x].Sprite = BlipSprite.Standard;
                                EntBlips[x].Color = BlipColor.Yellow;
                                EntBlips[x].Name = "Exit";
                                EntBlips[x].Scale = 0.7f;
                                // Unlike the entrance blips, these exit blips are long-range.
                                EntBlips[x].IsShortRange = false;
                                EntBlips[x].DisplayType = BlipDisplayType.MiniMapOnly;
                            }
                            HudHandler.ShowNotificationExtra("char_gooch", "char_gooch", "The Gooch", "", false, new string[] { "Got it. Leave the sub whilst I look for the car." });
                            MissionCase++;
                        }
                    }
                    break;


                case 6:
                    CheckSubDoors();
                    CheckServerLaptop();
                    KosSubExtControl();
                    HudHandler.ShowSubtitle("Leave the ~y~S.S. Joe Momma.~w~", 2500);
                    // Stage 6 ends once the player's interior is no longer the submarine, which
                    // happens after any exit teleport. It swaps the interior alarms for the
                    // looping alarm on the hull and deletes the crew, props, doors and laptop. It
                    // also removes the exit blips.
                    if (Interiors.GetInteriorFromEntity(Game.Player.Character) != KosSubInteriorID)
                    {
                        ClearSubAlarms();
                        TriggerAlarmOutside();
                        //object cleanup in sub
                        Peds.DeletePedsList(Guards);
                        Objects.DeletePropsList(Scenery);
                        ClearSubDoorList();
                        //Laptop dispose i.e. server etc
                        if (Laptop != null)
                        {
                            Laptop.Dispose();
                        }

                        for (int x = 0; x < EntBlips.Length; x++)
                        {
                            if (EntBlips[x] != null)
                            {
                                EntBlips[x].Delete();
                                EntBlips[x] = null;
                            }
                        }
                        HudHandler.ShowNotificationExtra("char_gooch", "char_gooch", "The Gooch", "", false, new string[] { "Sent the location to your GPS now. Go and retrieve it then." });
                        MissionCase++;
                    }
                    break;
                case 7:
                    // Stage 7 points at the warehouse entry chosen in the constructor. Within 50
                    // units it silences the alarms, deletes the submarine and removes the water
                    // quad along with the wave scaler.
                    if (missionBlip == null)
                    {
                        missionBlip = HudHandler.CreateMissionBlip(WarehouseEntLocations[RandomLocation], BlipSprite.Standard, BlipColor.Yellow);
                    }
                    else
                    {
                        HudHandler.ShowSubtitle("Go to the ~y~Warehouse.~w~", 2500);
                        if (Game.Player.Character.Position.DistanceTo(missionBlip.Position) < 50f)
                        {
                            missionBlip.Delete();
                            missionBlip = null;
                            HudHandler.CLEAR_GPS_ROUTE();
                            ClearSubAlarms();
                            if (KosSub != null)
                            {
                                KosSub.Delete();
                                KosSub = null;
                            }
                            if (KosSubQuad != -1)
                            {
                                Waters.RemoveExtraCalmingQuad(KosSubQuad);
                                Waters.SetCalmedWaveHeightScaler(1.0f);
                                KosSubQuad = -1;
                            }
                            Audios.TRIGGER_MUSIC_EVENT("MP_MC_CMH_ADV_SUSPENSE");
                            MissionCase++;
                        }
                    }
                    break;
                case 8:
                    // Stage 8 reissues the same blip at 0.7 scale and starts the break-in once the
                    // player is within 1.5 units. EnterWarehouse blocks until the interior is
                    // built and the fade-in has begun.
                    if (missionBlip == null)
                    {
                        missionBlip = HudHandler.CreateMissionBlip(WarehouseEntLocations[RandomLocation], BlipSprite.Standard, BlipColor.Yellow);
                        missionBlip.Scale = 0.7f;
                        HudHandler.CLEAR_GPS_ROUTE();
                    }
                    else
                    {
                        HudHandler.ShowSubtitle("Enter the ~y~Warehouse.~w~", 2500);
                        if (Game.Player.Character.Position.DistanceTo(missionBlip.Position) < 1.5f)
                        {
                            missionBlip.Delete();
                            missionBlip = null;
                            HudHandler.CLEAR_GPS_ROUTE();
                            EnterWarehouse();
                            Audios.TRIGGER_MUSIC_EVENT("MP_MC_CMH_ADV_SUSPENSE");
                            MissionCase++;
                        }
                    }
                    break;
                case 9:
                    // Stage 9 marks the shutter lock and completes when a bullet lands within 0.1
                    // units of the lock point. That frees and nudges the second shutter's props
                    // and plays a break sound. It also reveals the car's blip, flashing every 250
                    // ms for 4 seconds, and lets the car be broken into.
                    if (missionBlip == null)
                    {
                        missionBlip = HudHandler.CreateMissionBlip(new Vector3(994.665f, -2190.116f, -48.99995f), BlipSprite.Standard, BlipColor.Red);
                        missionBlip.Scale = 0.7f;
                        HudHandler.CLEAR_GPS_ROUTE();
                    }
                    else
                    {
                        HudHandler.ShowSubtitle("Shoot the ~r~Door's Lock.~w~", 2500);
                        if (Miscs.HasBulletImpactedInArea(new Vector3(994.56793f, -2190.408f, -48.899952f), 0.1f, true))
                        {
                            Prop[] props = World.GetNearbyProps(new Vector3(995.7401f, -2190.518f, -48.85f), 5f, new Model[] { (Model)(-2023754432) });
                            foreach (Prop p in props)
                            {
                                if (p != null)
                                {
                                    p.IsPositionFrozen = false;
                                    // Waits frame by frame until the prop reports it is unfrozen,
                                    // then applies the upward push.
                                    while(p.IsPositionFrozen)
                                    {
                                        Wait(0);
                                    }
                                    p.ApplyForceRelative(new Vector3(0.0f, 0.0f, 0.5f), new Vector3(0.0f, 0.0f, 0.5f), ForceType.MinForce2);
                                    Audios.PlaySoundFromEntity(-1, "Drill_Pin_Break", p, "DLC_HEIST_FLEECA_SOUNDSET");
                                }
                            }
                            missionBlip.Delete();
                            missionBlip = null;
                            HudHandler.CLEAR_GPS_ROUTE();
                            if (missionVehicle != null)
                            {
                                if (missionVehicle.AttachedBlip != null)
                                {
                                    missionVehicle.AttachedBlip.Alpha = 255;
                                    HudHandler.SetBlipFlashes(missionVehicle.AttachedBlip, true);
                                    HudHandler.SetBlipFlashInterval(missionVehicle.AttachedBlip, 250);
                                    HudHandler.SetBlipFlashTimer(missionVehicle.AttachedBlip, 4000);
                                    HudHandler.FlashMinimapDisplay();
                                }
                                missionVehicle.LockStatus = VehicleLockStatus.CanBeBrokenInto;
                            }
                            Audios.TRIGGER_MUSIC_EVENT("MP_MC_FIXER_ACTION");
                            MissionCase++;
                        }
                    }
                    break;
                case 10:
                    // Stage 10 waits for the player to sit in the car, then moves it outside and
                    // disposes the warehouse layout. It clears the car's damage record so
                    // warehouse damage is not charged once stage 11 starts.
                    HudHandler.ShowSubtitle("Steal the ~b~" + VehicleData.Name + ".~w~", 2500);
                    if (missionVehicle != null)
                    {
                        if (Game.Player.Character.CurrentVehicle == missionVehicle)
                        {
                            Notification.Show("You collected the " + VehicleData.Name + ".", false);
                            ExitWarehouse();
                            if (Warehouse != null)
                            {
                                Warehouse.DisposeScene();
                                Warehouse = null;
                            }
                            Entities.ClearEntityLastDamageEntity(missionVehicle);
                            MissionCase++;
                        }
                    }
                    break;
                case 11:
                    if (missionVehicle != null)
                    {
                        // Stage 11 charges damage every update, whether or not the player is in
                        // the car. In the car it hides the car's blip and guides the player to the
                        // garage marker. Out of the car it removes the garage blip and shows the
                        // car's blip again.
                        VehicleDamageControl();
                        if (Game.Player.Character.CurrentVehicle == missionVehicle)
                        {
                            if (!Audios.TRIGGER_MUSIC_EVENT("FIXER_MED_INTENSITY"))
                            {
                                Audios.TRIGGER_MUSIC_EVENT("FIXER_MED_INTENSITY");
                            }
                            HudHandler.ShowSubtitle("Deliver the ~b~" + VehicleData.Name + "~w~ to the ~y~Gooch Garage.~w~", 2500);
                            if (missionVehicle.AttachedBlip != null)
                            {
                                missionVehicle.AttachedBlip.Alpha = 0;
                            }
                            HudHandler.DrawMissionMarker(new Vector3(-1286.902f, -793.8145f, 16.59329f), 30, new Vector3(2.5f, 2.5f, 0.5f), Color.Yellow);
                            if (missionBlip == null)
                            {
                                missionBlip = HudHandler.CreateMissionBlip(new Vector3(-1286.902f, -793.8145f, 17.59329f), (BlipSprite)830, BlipColor.Yellow);
                                missionBlip.Name = "The Gooch Garage";
                            }
                            // Delivery triggers within 3 units of the garage point. The car is
                            // made invincible, the player is taken out after 2 seconds with
                            // control locked, and the car is locked.
                            if (Game.Player.Character.CurrentVehicle.Position.DistanceTo(new Vector3(-1286.902f, -793.8145f, 17.59329f)) < 3f)
                            {
                                Audios.Stop_Music_Event();
                                if (missionBlip != null)
                                {
                                    missionBlip.Delete();
                                    missionBlip = null;
                                    HudHandler.CLEAR_GPS_ROUTE();
                                }
                                missionVehicle.IsInvincible = true;
                                if (Game.Player.Character.CurrentVehicle != null)
                                {
                                    Players.SetPlayerControl(false, Players.PlayerControlFlags.ClearTasksAndWanted);
                                    Wait(2000);
                                    Game.Player.Character.Task.LeaveVehicle(LeaveVehicleFlags.None);
                                    Wait(1000);
                                    Players.SetPlayerControl(true, Players.PlayerControlFlags.ClearTasksAndWanted);
                                }
                                missionVehicle.LockStatus = VehicleLockStatus.Locked;
                                int Totalpcnt = VehicleData.Value;
                                // Splits Value 25/25/50 with Math.Round, which rounds halves to
                                // even; Value 250000 gives 62500, 62500 and 125000. The player's
                                // take is their 50% minus DamagedValue, so 12500 of damage leaves
                                // 112500. Totalpcnt ends at 0 or a rounding remainder.
                                int Splitpcnt = (int)Math.Round((double)25 * VehicleData.Value / 100);
                                int Splitpcnt1 = (int)Math.Round((double)25 * VehicleData.Value / 100);
                                int Splitpcnt2 = (int)Math.Round((double)50 * VehicleData.Value / 100);
                                Totalpcnt -= Splitpcnt;
                                Totalpcnt -= Splitpcnt1;
                                Totalpcnt -= Splitpcnt2;
                                int amount = Splitpcnt2 - VehicleData.DamagedValue;
                                MissionShardWall missionShard = new MissionShardWall("~w~Vehicle Sold~w~", VehicleData.Name ?? "", 1000, 100, 0, 4, 0, 13000, true, "Your Final Take", "$" + amount.ToString("#,###"));
                                missionShard.AddShardChunk("Value", "$" + VehicleData.Value.ToString("#,###"));
                                missionShard.AddShardChunk("Vivian's Cut", "-$" + Splitpcnt.ToString("#,###"));
                                missionShard.AddShardChunk("Gooch's Cut", "-$" + Splitpcnt1.ToString("#,###"));
                                // Zero damage is interpolated directly as -$0, because the "#,###"
                                // custom format prints no digits for zero.
                                if (VehicleData.DamagedValue == 0)
                                {
                                    missionShard.AddShardChunk("Vehicle Damage", $"-${VehicleData.DamagedValue}");
                                }
                                else
                                {
                                    missionShard.AddShardChunk("Vehicle Damage", "-$" + VehicleData.DamagedValue.ToString("#,###"));
                                }
                                missionShard.AddShardChunk(Game.Player.Name + "'s Cut", "$" + Splitpcnt2.ToString("#,###"));
                                missionShard.DisplayShardWall();
                                Screen.FadeOut(1000);
                                Wait(1000);
                                // After the shard wall the player is faded into the garage
                                // interior and walked forward for 2 seconds. The take is then
                                // added to their money and the mission ends as complete.
                                GarageBusinessInterior.LoadGarageInterior();
                                Players.SetPlayerPos(1211.244f, -3252.333f, -49.99777f, 87.21058f);
                                Wait(4000);
                                Screen.FadeIn(1000);
                                Players.ResetPlayerInputGait();
                                Players.SimulatePlayerInputGait(1.0f, 2000, 0.0f, true, false);
                                Peds.ForcePedMotionState(Game.Player.Character, Peds.MotionStates.EXIT_TO_WALK_SHALLOW_WATER, false, Peds.ExitStates.MaintainCurStateAndDuration);
                                if (GTA5DEBUG.GTADEBUG) Notification.Show("$" + amount.ToString("#,###"), false);
                                Game.Player.Money += amount;
                                EndMission(true);
                            }
                        }
                        else
                        {
                            if (!Audios.TRIGGER_MUSIC_EVENT("FIXER_VEHICLE_ACTION"))
                            {
                                Audios.TRIGGER_MUSIC_EVENT("FIXER_VEHICLE_ACTION");
                            }
                            HudHandler.ShowSubtitle("Enter the ~b~" + VehicleData.Name + ".~w~", 2500);
                            if (missionBlip != null)
                            {
                                missionBlip.Delete();
                                missionBlip = null;
                                HudHandler.CLEAR_GPS_ROUTE();
                            }
                            if (missionVehicle.AttachedBlip != null)
                            {
                                missionVehicle.AttachedBlip.Alpha = 255;
                            }
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Bookkeeping run alongside UpdateMission. It updates the respawn point and failure checks
        /// for the current stage and re-applies the wanted cap and density multipliers, whose
        /// ThisFrame setters only hold for the current frame. It also draws the submarine radars
        /// and passes the guard, warehouse NPC and vehicle lists to the shared check helpers.
        /// Finally it raises the interior alarm when any guard is dead or fighting the player.
        /// </summary>
        public override void UpdateStats()
        {
            base.UpdateStats();
            SpawnControl();
            FailControl();
            Players.SetMaxWantedLevel(MaxWantedLevel);
            Peds.SetPedDensityMultiplierThisFrame(PedDensityMultiplier);
            Vehicles.SetVehicleDensityMultiplierThisFrame(VehicleDensityMultiplier);
            Vehicles.SetRandomVehicleDensityMultiplierThisFrame(RandomVehicleDensityMultiplier);
            Vehicles.SetParkedVehicleDensityMultiplierThisFrame(ParkedVehicleDensityMultiplier);
            Vehicles.SetAmbientVehicleRangeMultiplierThisFrame(AmbientVehicleDensityMultiplier);

            KosSubExteriorRadarControl();
            KosSubInteriorRadarControl();

            Peds.CheckPedsList(Guards);
            if (Guards.Count > 0)
            {
                // Iterates a snapshot of Guards. The -1 checks in TriggerAlarmInside stop repeated
                // hits on later calls from restarting the alarm sounds.
                foreach (Ped p in Guards.ToList())
                {
                    if (p != null)
                    {
                        if (p.IsDead || p.IsInCombatAgainst(Game.Player.Character))
                        {
                            TriggerAlarmInside();
                        }
                    }
                }
            }

            if (Warehouse != null)
            {
                Peds.CheckPedsList(Warehouse.NPCs);
                Vehicles.CheckVehsList(Warehouse.Vehs);
            }
        }

        /// <summary>
        /// Sets the respawn point for each stage. Before entry it is a fixed outdoor point, inside
        /// the submarine one of two interior points, and after leaving another fixed outdoor point.
        /// While heading to the warehouse it is a random ground point 20 units from the player, and
        /// during the break-in a fixed warehouse point. During delivery it is 20 units from the
        /// car, facing its heading. Stage 0 keeps the garage point from StartMission.
        /// </summary>
        public void SpawnControl()
        {
            switch (MissionCase)
            {
                case 1:
                case 2:
                case 3:
                    Respawn.playerSpawn = Respawn.SpawnHere(new Vector4(2642.168f, -1774.68f, 0.457891f, 264.6494f));
                    break;
                case 4:
                case 5:
                    Respawn.playerSpawn = Respawn.SpawnHere(new Vector4(1563.401f, 372.3013f, -50.68532f, 0.1458753f), new Vector4(1564.472f, 445.9848f, -54.24575f, 180.3609f));
                    break;
                case 6:
                    Respawn.playerSpawn = Respawn.SpawnHere(new Vector4(2664.167f, -1713.175f, 2.135351f, 57.36008f));
                    break;
                case 7:
                case 8:
                    // Takes a random point 20 units around the player and replaces its height with
                    // the ground height at that X and Y.
                    Vector3 spawPos = Game.Player.Character.Position.Around(20.0f);
                    Respawn.playerSpawn = Respawn.SpawnHere(new Vector4(spawPos.X, spawPos.Y, World.GetGroundHeight(new Vector2(spawPos.X, spawPos.Y)), 0));
                    break;
                case 9:
                case 10:
                    Respawn.playerSpawn = Respawn.SpawnHere(new Vector4(991.0303f, -2188.21f, -49.99994f, 264.0298f));
                    break;
                case 11:
                    if (missionVehicle != null)
                    {
                        Vector3 spawPos1 = missionVehicle.Position.Around(20.0f);
                        Respawn.playerSpawn = Respawn.SpawnHere(new Vector4(spawPos1.X, spawPos1.Y, World.GetGroundHeight(new Vector2(spawPos1.X, spawPos1.Y)), missionVehicle.Heading));
                    }
                    else
                    {
                        Vector3 spawPos1 = Game.Player.Character.Position.Around(20.0f);
                        Respawn.playerSpawn = Respawn.SpawnHere(new Vector4(spawPos1.X, spawPos1.Y, World.GetGroundHeight(new Vector2(spawPos1.X, spawPos1.Y)), 0));
                    }
                    break;
            }
        }

        /// <summary>
        /// Checks failure only in stages 9 to 11 and only while the car exists. A destroyed,
        /// undriveable or engine-dead car fails the mission, and so does damage reaching the full
        /// Value; the value message is set second, so it wins when both hold. On failure it removes
        /// the blip, stops the music, shows the failed shard and ends the mission with Failed set.
        /// After cleanup it places the player at the warehouse exterior point.
        /// </summary>
        public void FailControl()
        {
            string failStr = "";
            switch (MissionCase)
            {
                case 9:
                case 10:
                case 11:
                    if (missionVehicle != null)
                    {
                        if (missionVehicle.IsDead || !Vehicles.IsVehicleDriveable(missionVehicle, true) || !Vehicles.IsVehicleDriveable(missionVehicle, false) || Vehicles.GetVehicleEngineHealth(missionVehicle) <= 0)
                        {
                            failStr = "The " + VehicleData.Name + " was Destroyed.";
                        }
                        if (VehicleData.DamagedValue >= VehicleData.Value)
                        {
                            failStr = "The " + VehicleData.Name + " lost it's value.";
                        }
                    }
                    break;
            }

            // An empty failStr means no failure condition matched on this call.
            if (failStr != "")
            {
                if (missionBlip != null)
                {
                    missionBlip.Delete();
                    missionBlip = null;
                    HudHandler.CLEAR_GPS_ROUTE();
                }
                Audios.Stop_Music_Event();
                missionShard = new MissionShard(false);
                missionShard.Shard_In("VEHICLE IMPORT FAILED", failStr, 0, 0.3f);
                missionShard = null;
                Screen.FadeOut(1000);
                Wait(1000);
                Failed = true;
                EndMission(true);
                Players.SetPlayerPos(WarehouseExtLocations[RandomLocation].X, WarehouseExtLocations[RandomLocation].Y, WarehouseExtLocations[RandomLocation].Z, WarehouseExtLocations[RandomLocation].H);
                Wait(1000);
                Screen.FadeIn(1000);
            }
        }

        /// <summary>
        /// Cleanup runs before Complete is set and the base class is told, so entities and global
        /// settings are released whichever way the mission ends.
        /// </summary>
        public override void EndMission(bool complete)
        {
            MissionCleanup();
            Complete = complete;
            base.EndMission(complete);
        }

        /// <summary>
        /// Shorthand for Script.Wait. Wait(0) yields for one frame, which every polling loop in
        /// this class relies on.
        /// </summary>
        public void Wait(int waitTime)
        {
            GTA.Script.Wait(waitTime);
        }

        /// <summary>
        /// Undoes what the mission changed: the wanted cap returns to 5, gang hassle, respawn stats
        /// and music flags are restored, the water quad is removed and the model hides are lifted.
        /// It releases the audio banks and disposes the SubDoors, guards, props, warehouse,
        /// submarine, car, scene, sounds, blips, cameras, laptop and shard helpers. Each release is
        /// guarded by a null or -1 check, so it can run from any stage. Finally it refreshes the
        /// business computer's car list.
        /// </summary>
        public void MissionCleanup()
        {
            MaxWantedLevel = 5;
            Mission.GangHassle(true);
            Respawn.SetRespawnStat(true);
            Audio.SetAudioFlag(AudioFlags.WantedMusicDisabled, false);
            Audio.SetAudioFlag(AudioFlags.DisableFlightMusic, false);
            if (KosSubQuad != -1)
            {
                Waters.RemoveExtraCalmingQuad(KosSubQuad);
                Waters.SetCalmedWaveHeightScaler(1.0f);
                KosSubQuad = -1;
            }

            // Lifts the model hides so the interior shows its own fixtures again after the
            // mission.
            Entities.RemoveModelHide(new Vector3(1562.238f, 403.609f, -55.969f), 2f, GTA5DEBUG.joaat("h4_int_sub_int_door_collpsd"), false);
            Entities.RemoveModelHide(new Vector3(1557.422f, 426.957f, -53.216f), 2f, GTA5DEBUG.joaat("h4_int_lev_sub_doorl"), false);
            Entities.RemoveModelHide(new Vector3(1559.554f, 379.115f, -56.01f), 2f, GTA5DEBUG.joaat("h4_int_lev_sub_doorl"), false);
            Entities.RemoveModelHide(new Vector3(1562.476f, 403.632f, -49.515f), 2f, GTA5DEBUG.joaat("h4_int_lev_sub_doorl"), false);
            Entities.RemoveModelHide(new Vector3(1563.987f, 422.694f, -49.723f), 2f, GTA5DEBUG.joaat("h4_int_lev_sub_doorl"), false);
            Entities.RemoveModelHide(new Vector3(1564.992f, 444.144f, -53.121f), 2f, GTA5DEBUG.joaat("h4_int_lev_sub_doorl"), false);
            Entities.RemoveModelHide(new Vector3(1565.325f, 426.957f, -53.218f), 2f, GTA5DEBUG.joaat("h4_int_lev_sub_doorr"), false);
            Entities.RemoveModelHide(new Vector3(1560.817f, 426.69f, -55.957f), 2f, GTA5DEBUG.joaat("h4_int_lev_sub_doorr"), false);
            Entities.RemoveModelHide(new Vector3(1564.842f, 406.859f, -49.933f), 2f, -723028595, false);
            Entities.RemoveModelHide(new Vector3(1564.155f, 446.565f, -52.847f), 2f, 0x3F4914AB, false);
            Entities.RemoveModelHide(new Vector3(1557.761f, 422.015f, -50.954f), 2f, GTA5DEBUG.joaat("v_ret_ta_stool"), false);
            Entities.RemoveModelHide(new Vector3(1561.156f, 384.788f, -50.253f), 2f, GTA5DEBUG.joaat("h4_int_sub_command_table"), false);

            Audios.ReleaseNamedScriptAudioBank("DLC_HEI4/DLC_HEI4_Submarine");
            Audios.ReleaseNamedScriptAudioBank("DLC_HEI4/DLC_HEI4_SUB_ENTRY");
            ClearSubDoorList();
            Peds.DeletePedsList(Guards);
            Objects.DeletePropsList(Scenery);
            if (Warehouse != null)
            {
                Warehouse.DisposeScene();
                Warehouse = null;
            }
            if (KosSubLadLid != null)
            {
                KosSubLadLid.Delete();
                KosSubLadLid = null;
            }
            if (KosSub != null)
            {
                KosSub.Delete();
                KosSub = null;
            }
            if (missionVehicle != null)
            {
                missionVehicle.Delete();
                missionVehicle = null;
            }
            if (AnimID != 0)
            {
                Peds.TakeOwnershipOfSynchronizedScene(AnimID);
                AnimID = 0;
            }
            if (SubAlarmSID != -1)
            {
                Audios.StopSound(SubAlarmSID);
                Audios.ReleaseSoundId(SubAlarmSID);
                SubAlarmSID = -1;
            }
            if (AlarmSID1 != -1)
            {
                Audios.StopSound(AlarmSID1);
                Audios.ReleaseSoundId(AlarmSID1);
                AlarmSID1 = -1;
            }
            if (AlarmSID2 != -1)
            {
                Audios.StopSound(AlarmSID2);
                Audios.ReleaseSoundId(AlarmSID2);
                AlarmSID2 = -1;
            }
            if (AlarmSID3 != -1)
            {
                Audios.StopSound(AlarmSID3);
                Audios.ReleaseSoundId(AlarmSID3);
                AlarmSID3 = -1;
            }
            if (missionBlip != null)
            {
                missionBlip.Delete();
                missionBlip = null;
                HudHandler.CLEAR_GPS_ROUTE();
            }
            for (int eb = 0; eb < EntBlips.Length; eb++)
            {
                if (EntBlips[eb] != null)
                {
                    EntBlips[eb].Delete();
                    EntBlips[eb] = null;
                }
            }
            if (CutsceneCam != null)
            {
                CutsceneCam.Delete();
                CutsceneCam = null;
            }
            if (CutsceneCam2 != null)
            {
                CutsceneCam2.Delete();
                CutsceneCam2 = null;
            }
            if (Laptop != null)
            {
                Laptop.Dispose();
            }
            if (missionShard != null)
            {
                missionShard.Cleanup();
            }
            if (missionShardWall != null)
            {
                missionShardWall.Cleanup();
            }
            if (missionCutscene != null)
            {
                missionCutscene.Cleanup();
            }
            if (missionAudio != null)
            {
                missionAudio.Stop();
                missionAudio = null;
            }
            BusinessComputer.RefreshCarList();
        }
    }
}
