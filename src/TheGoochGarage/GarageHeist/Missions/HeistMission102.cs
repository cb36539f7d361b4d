/*
 * Runs a scripted casino prep mission as a staged state machine. Each UpdateMission call runs the
 * branch for MissionCase, and a branch only moves MissionCase forward once its own condition is
 * met: the player reaches a blip, crosses a height, or finishes the re-route minigame. The
 * Enter/Exit helpers wrap each move between areas in a fade or synchronized-scene cutscene and a
 * teleport. Guards are added to the shared Guards list, and UpdateStats ticks them each call;
 * FailControl ends the run if any guard is Alerted. EndMission runs MissionCleanup, which undoes
 * the world, audio and respawn settings and deletes every spawned object.
 */
using CruelMasterMC.Common.CAudio;
using CruelMasterMC.Common.CCamera;
using CruelMasterMC.Common.CCutscene;
using CruelMasterMC.Common.CDEBUG;
using CruelMasterMC.Common.CEntity;
using CruelMasterMC.Common.CGraphic;
using CruelMasterMC.Common.CInterior;
using CruelMasterMC.Common.CMath;
using CruelMasterMC.Common.CPad;
using CruelMasterMC.Common.CPed;
using CruelMasterMC.Common.CPlayer;
using CruelMasterMC.Common.CTask;
using CruelMasterMC.Common.CVehicle;
using CruelMasterMC.Common.CWeapon;
using GTA;
using GTA.Math;
using GTA.Native;
using GTA.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Media;
using TheGoochGarage.GarageBusiness;

namespace TheGoochGarage.GarageHeist.Missions
{
    /// <summary>
    /// One mission object carries all stage state in its fields, so stage branches, the Enter
    /// helpers and MissionCleanup all read and reset the same blip, camera, scene id and prop.
    /// </summary>
    public class HeistMission102 : Mission
    {
        /// <summary>
        /// Current stage, from 0 to 12; UpdateMission, SpawnControl and FailControl all switch on
        /// it, so renumbering a stage means changing all three switches.
        /// </summary>
        public int MissionCase = 0;
        /// <summary>
        /// Id of the synchronized scene currently playing, or 0 when none is held; MissionCleanup
        /// only takes ownership of a scene when this is non-zero.
        /// </summary>
        public int AnimID = 0;

        /// <summary>
        /// Single route blip reused by every stage; branches create it when it is null and delete
        /// it and null it before changing stage, so the next stage builds its own.
        /// </summary>
        public Blip missionBlip;
        /// <summary>
        /// Junction box prop spawned in stage 5 at one of four random spots; stage 6 and 7
        /// proximity checks and the re-route scene are anchored to it.
        /// </summary>
        public Prop JunctionBox;

        public int RandomLocation = Maths.GetRandomIntInRange(0, 3);
        /// <summary>
        /// Relationship group created when the mission object is built; the spawn methods set it to
        /// hate the player group both ways, and MissionCleanup removes it if it still exists.
        /// </summary>
        public int AiTeam = World.AddRelationshipGroup("aiteam").Hash;
        /// <summary>
        /// Hash of the player relationship group name, used as the other side of the hate
        /// relationships set against AiTeam.
        /// </summary>
        public int playersTeam = Function.Call<int>(Hash.GET_HASH_KEY, "PLAYER");

        /// <summary>
        /// Held in a field rather than a local so MissionCleanup can delete it if the mission ends
        /// while a cutscene camera is active.
        /// </summary>
        public Camera CutsceneCam;

        public MissionShard missionShard = null; public CutsceneCreation missionCutscene = null; public SoundPlayerEx missionAudio = null;

        /// <summary>
        /// Every spawned StealthPed from both guard areas; UpdateStats calls CheckPed on each, and
        /// FailControl scans them for Alerted.
        /// </summary>
        public List<StealthPed> Guards = new List<StealthPed>();

        #region Methods
        /// <summary>
        /// Disposes each non-null guard and then empties the list; calling it on an empty list does
        /// nothing, so it is safe to repeat from several stages and from cleanup.
        /// </summary>
        public void ClearGuardsList()
        {
            if (Guards.Count > 0)
            {
                foreach (var el in Guards)
                {
                    if (el != null)
                        el.Dispose();
                }

                Guards.Clear();
            }
        }
        /// <summary>
        /// Builds one StealthPed from the model, position and perception ranges and appends it to
        /// Guards; blips, weapons and scenarios are applied afterwards by the spawn methods.
        /// </summary>
        public void AddGuardToList(PedHash pedModel, Vector4 pos, float seeingRange, float hearingRange, float peripheralRange, bool isHighlyPerceptive, int relationGroup)
        {
            StealthPed StealthPed = new StealthPed(pedModel, pos, seeingRange, hearingRange, peripheralRange, isHighlyPerceptive, relationGroup);

            Guards.Add(StealthPed);
        }
        /// <summary>
        /// Plays a kneel-down cutscene at the garage entrance, fades out over door sounds, then
        /// teleports the player inside and makes them walk forward before fading back in. This
        /// blocks the script for several seconds inside one UpdateMission call.
        /// </summary>
        public void EnterCasinoGarage()
        {
            // Stealth and action mode are switched off first so the scripted animation starts from
            // a plain standing pose.
            Peds.SetPedStealthMovement(Game.Player.Character, false, "DEFAULT_ACTION");
            Peds.SetPedUsingActionMode(Game.Player.Character, false, -1, "DEFAULT_ACTION");

            Game.Player.Character.Weapons.Select(WeaponHash.Unarmed);
            HudHandler.HudandRadar(false, false);

            // Picks the variant number used to build both the player clip name and the matching
            // camera clip name, so player and camera stay in sync.
            int AnimNumber = Maths.GetRandomIntInRange(1, 4);

            Tasks.LoadDict("anim@scripted@ulp_missions@garageopen@male@");
            // Short pause after requesting the dictionary before the clips are used.
            Script.Wait(50);

            CutsceneCam = Cameras.CreateCam("DEFAULT_ANIMATED_CAMERA", true);
            // Spins a frame at a time until the camera object exists, because the scene camera
            // animation needs a valid camera.
            while (CutsceneCam == null)
            {
                Script.Wait(0);
            }

            // Player and camera are both driven by this one scene id, so their clips play on the
            // same timeline and origin.
            AnimID = Peds.CreateSynchronizedScene(new Vector3(936.0957f, 1.580163f, 77.76401f), new Vector3(0f, 0f, 338.9909f));

            Tasks.TaskSynchronizedScene(Game.Player.Character, AnimID, "anim@scripted@ulp_missions@garageopen@male@", $"kneel_down_0{AnimNumber}", 1000f, 1000f, 0, 0, 1000f, 0);
            Cameras.PlaySynchronizedCamAnim(CutsceneCam, AnimID, $"kneel_down_0{AnimNumber}_cam", "anim@scripted@ulp_missions@garageopen@male@");

            World.RenderingCamera = CutsceneCam;

            // Waits until the scene is 80% through instead of letting it finish, then fades out;
            // the HUD is hidden again every frame because something else may turn it back on.
            while (Peds.GetSynchronizedScenePhase(AnimID) < 0.8f)
            {
                HudHandler.HudandRadar(false, false);
                Script.Wait(0);
            }

            Screen.FadeOut(500);
            Script.Wait(1000);

            // The door open and close sounds play while the screen is black, so the teleport
            // happens out of sight.
            Function.Call(Hash.PLAY_SOUND_FRONTEND, -1, "Garage_Door_Open", "GTAO_Script_Doors_Faded_Screen_Sounds", true);

            Script.Wait(3000);

            Function.Call(Hash.PLAY_SOUND_FRONTEND, -1, "Garage_Door_Close", "GTAO_Script_Doors_Faded_Screen_Sounds", true);

            Script.Wait(1500);
            // The camera is deleted and rendering is handed back to the gameplay camera before the
            // scene is released and the player moved.
            if (CutsceneCam != null)
            {
                CutsceneCam.Delete();
                CutsceneCam = null;
            }

            World.RenderingCamera = null;

            HudHandler.HudandRadar(true, true);
            Game.Player.Character.Task.ClearAll();

            // Releases the script's hold on the finished scene; AnimID goes back to 0 so
            // MissionCleanup will not touch it again.
            Peds.TakeOwnershipOfSynchronizedScene(AnimID);
            AnimID = 0;

            Players.SetPlayerPos(1337.708f, 183.5012f, -48.87616f, 271.3826f);
            // Resetting and then simulating forward input for 2000 makes the player walk into the
            // garage as the fade-in plays, and the forced walk motion state keeps them from
            // starting in an idle pose.
            Players.ResetPlayerInputGait(); Players.SimulatePlayerInputGait(1f, 2000, 0.0f, true, false);
            Peds.ForcePedMotionState(Game.Player.Character, Peds.MotionStates.MS_ON_FOOT_WALK, false, 0, false);

            Script.Wait(1500);
            Screen.FadeIn(1000);
        }
        /// <summary>
        /// Same cutscene-then-teleport pattern as the garage entry, using the elevator walk clip
        /// and camera, and moving the player up to the roof terrace. No door sounds play, and the
        /// black screen is held for 2500 instead.
        /// </summary>
        public void EnterCasinoRoofTerrace()
        {
            Peds.SetPedStealthMovement(Game.Player.Character, false, "DEFAULT_ACTION");
            Peds.SetPedUsingActionMode(Game.Player.Character, false, -1, "DEFAULT_ACTION");

            Game.Player.Character.Weapons.Select(WeaponHash.Unarmed);
            HudHandler.HudandRadar(false, false);

            Tasks.LoadDict("anim@door_trans@elevator@");
            Script.Wait(50);

            CutsceneCam = Cameras.CreateCam("DEFAULT_ANIMATED_CAMERA", true);
            while (CutsceneCam == null)
            {
                Script.Wait(0);
            }

            AnimID = Peds.CreateSynchronizedScene(new Vector3(1380.524f, 181.081f, -48.59541f), new Vector3(0f, 0f, 182.3169f));

            Tasks.TaskSynchronizedScene(Game.Player.Character, AnimID, "anim@door_trans@elevator@", "walk_left_player1", 1000f, 1000f, 0, 0, 1000f, 0);
            Cameras.PlaySynchronizedCamAnim(CutsceneCam, AnimID, "walk_left_cam", "anim@door_trans@elevator@");

            World.RenderingCamera = CutsceneCam;

            while (Peds.GetSynchronizedScenePhase(AnimID) < 0.8f)
            {
                HudHandler.HudandRadar(false, false);
                Script.Wait(0);
            }

            Screen.FadeOut(500);
            Script.Wait(2500);
            if (CutsceneCam != null)
            {
                CutsceneCam.Delete();
                CutsceneCam = null;
            }

            World.RenderingCamera = null;

            HudHandler.HudandRadar(true, true);
            Game.Player.Character.Task.ClearAll();

            Peds.TakeOwnershipOfSynchronizedScene(AnimID);
            AnimID = 0;

            // The fourth argument of SetPlayerPos is used as the facing once the player arrives.
            Players.SetPlayerPos(963.5861f, 59.54296f, 111.553f, 59.6344f);

            Script.Wait(1500);
            Screen.FadeIn(1000);
        }
        /// <summary>
        /// Same cutscene-then-teleport pattern, using the gate sneak clip, and moving the player
        /// into the utility room interior. Stages 6 and 7 also call it to re-enter the room; it
        /// does not spawn guards.
        /// </summary>
        public void EnterCasinoUtilityRoom()
        {
            Peds.SetPedStealthMovement(Game.Player.Character, false, "DEFAULT_ACTION");
            Peds.SetPedUsingActionMode(Game.Player.Character, false, -1, "DEFAULT_ACTION");

            Game.Player.Character.Weapons.Select(WeaponHash.Unarmed);
            HudHandler.HudandRadar(false, false);

            // The side index only changes which camera clip plays (sneak_caml or sneak_camr); the
            // player clip is always sneak_player1.
            string[] doorSide = { "l", "r" };
            int doorChoice = Maths.GetRandomIntInRange(0, doorSide.Length);

            Tasks.LoadDict("anim@door_trans@gates@hinge_l@");
            Script.Wait(50);

            CutsceneCam = Cameras.CreateCam("DEFAULT_ANIMATED_CAMERA", true);
            while (CutsceneCam == null)
            {
                Script.Wait(0);
            }

            AnimID = Peds.CreateSynchronizedScene(new Vector3(957.427f, 33.67181f, 120.2259f), new Vector3(0f, 0f, 327.9855f));

            Tasks.TaskSynchronizedScene(Game.Player.Character, AnimID, "anim@door_trans@gates@hinge_l@", "sneak_player1", 1000f, 1000f, 0, 0, 1000f, 0);
            Cameras.PlaySynchronizedCamAnim(CutsceneCam, AnimID, $"sneak_cam{doorSide[doorChoice]}", "anim@door_trans@gates@hinge_l@");

            World.RenderingCamera = CutsceneCam;

            while (Peds.GetSynchronizedScenePhase(AnimID) < 0.8f)
            {
                HudHandler.HudandRadar(false, false);
                Script.Wait(0);
            }

            Screen.FadeOut(500);
            Script.Wait(2500);
            if (CutsceneCam != null)
            {
                CutsceneCam.Delete();
                CutsceneCam = null;
            }

            World.RenderingCamera = null;

            HudHandler.HudandRadar(true, true);
            Game.Player.Character.Task.ClearAll();

            Peds.TakeOwnershipOfSynchronizedScene(AnimID);
            AnimID = 0;

            Players.SetPlayerPos(2521.835f, -264.124f, -25.1149f, 3.079107f);

            Script.Wait(1500);
            Screen.FadeIn(1000);
        }
        /// <summary>
        /// Replaces Guards with the seven roof terrace guards, all with range 10 on each sense.
        /// Each one that has a handle gets a red Security blip, a vision cone, a pistol and a
        /// stand-guard scenario.
        /// </summary>
        public void SpawnRoofTerraceGuards()
        {
            // Clearing first drops any earlier guards, so running this twice cannot duplicate the
            // roof set.
            ClearGuardsList();

            AddGuardToList((PedHash)0xBEC82CA5, new Vector4(940.9641f, -2.499073f, 110.2336f, 64.00104f), 10f, 10f, 10f, false, AiTeam);
            AddGuardToList((PedHash)0xBEC82CA5, new Vector4(952.8497f, 2.770885f, 110.3587f, -121.3737f), 10f, 10f, 10f, false, AiTeam);
            AddGuardToList((PedHash)0xBEC82CA5, new Vector4(954.5942f, 5.568086f, 110.3575f, -122.0389f), 10f, 10f, 10f, false, AiTeam);

            AddGuardToList((PedHash)0xBEC82CA5, new Vector4(980.0568f, 45.74103f, 110.3439f, -122.2839f), 10f, 10f, 10f, false, AiTeam);
            AddGuardToList((PedHash)0xBEC82CA5, new Vector4(987.2266f, 76.31886f, 110.2472f, -33.93673f), 10f, 10f, 10f, false, AiTeam);

            AddGuardToList((PedHash)0xBEC82CA5, new Vector4(978.0667f, 54.92483f, 122.2776f, 56.18265f), 10f, 10f, 10f, false, AiTeam);
            AddGuardToList((PedHash)0xBEC82CA5, new Vector4(958.2245f, 32.67863f, 119.2191f, 147.7472f), 10f, 10f, 10f, false, AiTeam);

            if (Guards.Count > 0)
            {
                // Iterates over a copy of the list, so the list itself is not enumerated while
                // each guard is set up.
                foreach (var el in Guards.ToList())
                {
                    // Guards whose handle is null are skipped, so they get no blip, weapon or
                    // scenario.
                    if (el.handle != null)
                    {
                        el.SetPedBlip((BlipSprite)270, BlipColor.Red, "Security", 0.7f, true, BlipDisplayType.Default);
                        el.SetPedCone(true, 11);

                        el.GivePedWeapon(WeaponHash.Pistol, true, true);

                        // The scenario starts at the ped's current heading so each guard keeps the
                        // facing given at spawn.
                        el.handle.Task.StartScenario("WORLD_HUMAN_GUARD_STAND", el.handle.Heading);
                    }
                }
            }

            // Hate is set in both directions so the guards and the player treat each other as
            // enemies.
            Peds.SetRelationshipBetweenGroups(Peds.RelationshipTypes.Hate, AiTeam, playersTeam);
            Peds.SetRelationshipBetweenGroups(Peds.RelationshipTypes.Hate, playersTeam, AiTeam);
        }
        /// <summary>
        /// Adds the three utility room guards to the guards already in the list rather than
        /// replacing them, so the roof guards stay active and are cleared with them later. These
        /// use a range of 5 and pass -1 for the hearing range.
        /// </summary>
        public void SpawnUtilityRoomGuards()
        {
            AddGuardToList((PedHash)0xBEC82CA5, new Vector4(2521.358f, -258.0932f, -25.09862f, 6.065362f), 5f, -1, 5f, false, AiTeam);
            AddGuardToList((PedHash)0xBEC82CA5, new Vector4(2527.922f, -260.8269f, -25.12852f, 76.65442f), 5f, -1, 5f, false, AiTeam);
            AddGuardToList((PedHash)0xBEC82CA5, new Vector4(2529.484f, -251.0687f, -34.13481f, 179.1791f), 5f, -1, 5f, false, AiTeam);

            if (Guards.Count > 0)
            {
                foreach (var el in Guards.ToList())
                {
                    if (el != null)
                    {
                        if (el.handle != null)
                        {
                            el.SetPedBlip((BlipSprite)270, BlipColor.Red, "Security", 0.7f, true, BlipDisplayType.Default);
                            el.SetPedCone(true, 11);

                            el.GivePedWeapon(WeaponHash.Pistol, true, true);

                            el.handle.Task.StartScenario("WORLD_HUMAN_GUARD_STAND", el.handle.Heading);
                        }
                    }
                }
            }

            Peds.SetRelationshipBetweenGroups(Peds.RelationshipTypes.Hate, AiTeam, playersTeam);
            Peds.SetRelationshipBetweenGroups(Peds.RelationshipTypes.Hate, playersTeam, AiTeam);
        }
        /// <summary>
        /// Fades out, clears the player's tasks and teleports them back outside the utility room
        /// door, then fades in; no cutscene plays on the way out.
        /// </summary>
        public void ExitCasinoUtilityRoom()
        {
            Screen.FadeOut(500);
            Script.Wait(2500);
            Game.Player.Character.Task.ClearAll();

            Players.SetPlayerPos(958.641f, 31.07214f, 119.2259f, 139.6909f);

            Script.Wait(1500);
            Screen.FadeIn(1000);
        }
        /// <summary>
        /// Fade-and-teleport exit from the roof terrace back down to the garage elevator.
        /// </summary>
        public void ExitCasinoRoofTerrace()
        {
            Screen.FadeOut(500);
            Script.Wait(2500);
            Game.Player.Character.Task.ClearAll();

            Players.SetPlayerPos(1380.14f, 181.338f, -49.99541f, 15.91915f);

            Script.Wait(1500);
            Screen.FadeIn(1000);
        }
        /// <summary>
        /// Fade-and-teleport exit from the garage interior to the street by the garage entrance.
        /// </summary>
        public void ExitCasinoGarage()
        {
            Screen.FadeOut(500);
            Script.Wait(2500);
            Game.Player.Character.Task.ClearAll();

            Players.SetPlayerPos(935.0507f, -0.2483727f, 77.76408f, 144.88f);

            Script.Wait(1500);
            Screen.FadeIn(1000);
        }
        /// <summary>
        /// Draws the Re-Route timer bar: a fixed dark background and label, then a full-width dark
        /// track and a lighter fill whose width is the progress ratio capped at 1. The fill is
        /// centred at barx plus half its width minus 0.0395, which keeps its left edge near the
        /// track's left edge. With barx 0.935, barwidth 0.08 and ratio 0.5, width is 0.04 and the
        /// fill is centred at 0.9155, so it spans about 0.8955 to 0.9355 against a track of 0.895
        /// to 0.975.
        /// </summary>
        public static void DisplayRerouteProgress(float barx, float bary, float barwidth, float barheight, float healthpercent, float maxhealthpercent)
        {
            HudHandler.drawSprite2("timerbars", "all_black_bg", 0.88f, 0.86f, 0.2f, 0.035f, 255, 255, 255, 130);
            HudHandler.drawText("Re-Route", 0.8f, 0.845f, 0.4f, 255, 255, 255);

            float get = healthpercent / maxhealthpercent;
            // Math.Min caps the fill at the full bar width once progress passes the maximum.
            float width = barwidth * Math.Min(get, 1.0f);
            float x = barx + width / 2.0f;

            HudHandler.drawSprite2("timerbars", "damagebarfill_128", barx, bary, barwidth, barheight, 28, 64, 122, 255);
            HudHandler.drawSprite2("timerbars", "damagebarfill_128", x - 0.0395f, bary, width, barheight, 43, 124, 255, 255);
        }
        #endregion

        #region Startup
        public override void StartMission()
        {
            base.StartMission();
        }
        #endregion

        #region Update
        /// <summary>
        /// Declared unsafe because stage 7 passes the address of a local to native calls. Each
        /// stage that creates its blip on one call only checks arrival on a later call, since the
        /// distance test sits in the else branch.
        /// </summary>
        public override unsafe void UpdateMission()
        {
            base.UpdateMission();

            switch(MissionCase)
            {
                case 0:
                    // Stage 0 runs once as a blocking intro: it closes the heist table, clears and
                    // caps the wanted level, mutes wanted and flight music, disables gang hassle
                    // and respawn stats, and moves the player to the start point. It then shows
                    // the shard and plays the first voiceline to the end before moving to stage 1.
                    Screen.FadeOut(1000);
                    HeistTableScaleform.DrawTableTimed(1000);
                    HeistTable.ExitTable();

                    // MaxWantedLevel is applied every frame by UpdateStats, so setting it to 0
                    // keeps the wanted level capped for the whole mission until cleanup restores
                    // 5.
                    Game.Player.WantedLevel = 0; MaxWantedLevel = 0;
                    Audio.SetAudioFlag(AudioFlags.WantedMusicDisabled, true);
                    Audio.SetAudioFlag(AudioFlags.DisableFlightMusic, true);

                    Mission.GangHassle(false);
                    Respawn.SetRespawnStat(false);

                    Audios.PlaySoundFrontend(-1, "Garage_Door_Close", "GTAO_Script_Doors_Faded_Screen_Sounds", true);

                    Audios.TRIGGER_MUSIC_EVENT("CH_IDLE_START");
                    Audios.TRIGGER_MUSIC_EVENT("MPSUM2_EXEC_MED_INTENSITY");

                    Wait(5000);
                    Peds.GetPedDuffelBagOff(Game.Player.Character);

                    Players.SetPlayerPos(-1286.606f, -793.6342f, 16.59347f, 128.8591f);
                    Players.ResetPlayerInputGait(); Players.SimulatePlayerInputGait(1f, 2000, 0.0f, true, false);
                    Peds.ForcePedMotionState(Game.Player.Character, Peds.MotionStates.MS_ON_FOOT_WALK, false, 0, false);

                    Screen.FadeIn(1000);

                    Wait(1000);
                    missionShard = new MissionShard(false);
                    missionShard.Shard_In("HEIST PREP", "Sabotage Casino Service", 0, 0.3f);
                    missionShard = null;

                    missionAudio = new SoundPlayerEx("./scripts/TGGAssets/Voicelines/HeistMission102/HM102_01.wav");
                    missionAudio.PlayAsync();
                    // Blocks frame by frame until the voiceline finishes, so the objective text
                    // does not appear under the dialogue.
                    while (!missionAudio.Finished)
                        Wait(0);

                    if (missionAudio != null)
                    { missionAudio.Stop(); missionAudio = null; }

                    MissionCase = 1;
                    break;
                case 1:
                    if (missionBlip == null)
                    {
                        missionBlip = HudHandler.CreateMissionBlip(new Vector3(936.4537f, 1.549147f, 78.76392f), BlipSprite.Standard, (BlipColor)66);
                    }
                    else
                    {
                        HudHandler.ShowSubtitle("Go to the ~y~Casino.~w~", 2500, true);
                        // A loose 50-unit radius completes the drive stage; the blip is then
                        // removed and the next stage places its own blip at the same spot.
                        if (Game.Player.Character.Position.DistanceTo(missionBlip.Position) < 50f)
                        {
                            missionBlip.Delete();
                            missionBlip = null;
                            HudHandler.CLEAR_GPS_ROUTE();

                            missionAudio = new SoundPlayerEx("./scripts/TGGAssets/Voicelines/HeistMission102/HM102_02.wav");
                            missionAudio.PlayAsync();
                            while (!missionAudio.Finished)
                                Wait(0);

                            if (missionAudio != null)
                            { missionAudio.Stop(); missionAudio = null; }

                            Audios.TRIGGER_MUSIC_EVENT("CH_SUSPENSE");
                            MissionCase = 2;
                        }
                    }
                    break;
                case 2:
                    if (missionBlip == null)
                    {
                        missionBlip = HudHandler.CreateMissionBlip(new Vector3(936.4537f, 1.549147f, 78.76392f), BlipSprite.Standard, (BlipColor)66);
                        missionBlip.Scale = 0.7f;
                        HudHandler.CLEAR_GPS_ROUTE();
                    }
                    else
                    {
                        HudHandler.ShowSubtitle("Enter the ~y~Casino's Parking Garage.~w~", 2500, true);
                        // The marker is drawn one unit below the blip position; arrival is a
                        // 1.5-unit 3D distance to the blip, so the player must be on the marker.
                        HudHandler.DrawMissionMarker(new Vector3(936.2407f, 1.298092f, 77.76398f), 15f, new Vector3(1.2f, 1.2f, 0.5f), System.Drawing.Color.Yellow);

                        if (Game.Player.Character.Position.DistanceTo(missionBlip.Position) < 1.5f)
                        {
                            missionBlip.Delete();
                            missionBlip = null;
                            HudHandler.CLEAR_GPS_ROUTE();

                            // The cutscene, teleport and fades all finish inside this call before
                            // the stage moves to 3.
                            EnterCasinoGarage();

                            Audios.TRIGGER_MUSIC_EVENT("MP_MC_TUNER_DRIVING");

                            MissionCase = 3;
                        }
                    }
                    break;
                case 3:
                    if (missionBlip == null)
                    {
                        missionBlip = HudHandler.CreateMissionBlip(new Vector3(1380.129f, 180.9577f, -48.99547f), BlipSprite.Standard, (BlipColor)66);
                        missionBlip.Scale = 0.7f;
                        HudHandler.CLEAR_GPS_ROUTE();
                    }
                    else
                    {
                        HudHandler.ShowSubtitle("Take the elevator to the ~y~Roof Terrace.~w~", 2500, true);
                        HudHandler.DrawMissionMarker(new Vector3(1380.129f, 180.9577f, -49.99547f), 15f, new Vector3(1.2f, 1.2f, 0.5f), System.Drawing.Color.Yellow);

                        if (Game.Player.Character.Position.DistanceTo(missionBlip.Position) < 1.5f)
                        {
                            missionBlip.Delete();
                            missionBlip = null;
                            HudHandler.CLEAR_GPS_ROUTE();

                            EnterCasinoRoofTerrace();
                            // The roof guards are spawned only after the teleport, while the
                            // player is already on the terrace.
                            SpawnRoofTerraceGuards();

                            Audios.TRIGGER_MUSIC_EVENT("MP_MC_TUNER_DRIVING");

                            MissionCase = 4;
                        }
                    }
                    break;
                case 4:
                    HudHandler.ShowSubtitle("Climb up to the ~y~Roof.~w~", 2500, true);

                    // Reaching a height of 123.1 or more counts as having climbed to the roof;
                    // there is no blip for this stage.
                    if (Game.Player.Character.Position.Z >= 123.1f)
                    {
                        Audios.TRIGGER_MUSIC_EVENT("MP_MC_TUNER_DRIVING");

                        MissionCase = 5;
                    }
                    break;
                case 5:
                    if (missionBlip == null)
                    {
                        missionBlip = HudHandler.CreateMissionBlip(new Vector3(959.3558f, 31.83356f, 120.2259f), BlipSprite.Standard, (BlipColor)66);
                        missionBlip.Scale = 0.7f;
                        HudHandler.CLEAR_GPS_ROUTE();
                    }
                    else
                    {
                        HudHandler.ShowSubtitle("Enter the ~y~Casino's Utility Room.~w~", 2500, true);
                        HudHandler.DrawMissionMarker(new Vector3(959.3558f, 31.83356f, 119.2259f), 15f, new Vector3(1.2f, 1.2f, 0.5f), System.Drawing.Color.Yellow);

                        if (Game.Player.Character.Position.DistanceTo(missionBlip.Position) < 1.5f)
                        {
                            missionBlip.Delete();
                            missionBlip = null;
                            HudHandler.CLEAR_GPS_ROUTE();

                            // Entering the room runs a long blocking setup: teleport, guard spawn,
                            // locking three staff doors, placing the junction box and playing a
                            // voiceline during which the box can already be found.
                            EnterCasinoUtilityRoom();
                            SpawnUtilityRoomGuards();

                            Door door = new Door((uint)GTA5DEBUG.joaat("ch_chint07_casino_staff_door_03"), new Vector3(2525.18f, -265.6222f, -38.965f));
                            // Each door is waited on until it exists before being locked, because
                            // setting the lock needs the door to be registered.
                            while (!door.Exists)
                                Wait(0);

                            door.IsLocked = true;

                            Door door1 = new Door((uint)GTA5DEBUG.joaat("ch_chint07_casino_staff_door_04"), new Vector3(2525.18f, -253.6376f, -38.9735f));
                            while (!door1.Exists)
                                Wait(0);

                            door1.IsLocked = true;

                            Door door2 = new Door((uint)GTA5DEBUG.joaat("ch_chint07_casino_staff_door_05"), new Vector3(2525.18f, -251.7382f, -38.9735f));
                            while (!door2.Exists)
                                Wait(0);

                            door2.IsLocked = true;

                            // One of the four placements below is chosen for the box on each run,
                            // so the player has to search for it.
                            int junctionSpawnLoc = Maths.GetRandomIntInRange(0, 4);
                            switch(junctionSpawnLoc)
                            {
                                case 0: JunctionBox = World.CreatePropNoOffset(GTA5DEBUG.RequestModel("h4_prop_h4_elecbox_01a"), new Vector3(2525.491f, -257.022f, -40.12276f), new Vector3(0f, 0f, 89.92568f), false); break;
                                case 1: JunctionBox = World.CreatePropNoOffset(GTA5DEBUG.RequestModel("h4_prop_h4_elecbox_01a"), new Vector3(2526.139f, -245.3081f, -34.11466f), new Vector3(0f, 0f, 89.32191f), false); break;
                                case 2: JunctionBox = World.CreatePropNoOffset(GTA5DEBUG.RequestModel("h4_prop_h4_elecbox_01a"), new Vector3(2520.156f, -253.1262f, -25.11491f), new Vector3(-3.896179E-13f, 1.112388E-06f, -179.545f), false); break;
                                case 3: JunctionBox = World.CreatePropNoOffset(GTA5DEBUG.RequestModel("h4_prop_h4_elecbox_01a"), new Vector3(2527.795f, -249.9605f, -25.11498f), new Vector3(-4.591926E-14f, 1.420471E-07f, -89.13789f), false); break;
                            }

                            // Waits frame by frame until the prop has been created, then freezes
                            // it so bumping into it cannot move the interaction point.
                            while (JunctionBox == null)
                                Wait(0);

                            JunctionBox.IsPositionFrozen = true;

                            bool spawned = false;
                            missionAudio = new SoundPlayerEx("./scripts/TGGAssets/Voicelines/HeistMission102/HM102_03_01.wav");
                            missionAudio.PlayAsync();
                            // While the voiceline plays, each frame checks whether the player is
                            // within 3 units of the box and has it on screen. If so, the first
                            // line is cut, the discovery line starts without being waited on, the
                            // box gets its flashing blip, and the stage jumps straight to 7.
                            while (!missionAudio.Finished)
                            {
                                if (JunctionBox != null && Game.Player.Character.Position.DistanceTo(JunctionBox.Position) < 3f && JunctionBox.IsOnScreen)
                                {
                                    spawned = true;
                                    if (missionAudio != null)
                                    { missionAudio.Stop(); missionAudio = null; }

                                    missionAudio = new SoundPlayerEx("./scripts/TGGAssets/Voicelines/HeistMission102/HM102_03_02.wav");
                                    missionAudio.PlayAsync();

                                    JunctionBox.AddBlip();

                                    while (JunctionBox.AttachedBlip == null)
                                        Wait(0);

                                    JunctionBox.AttachedBlip.Sprite = (BlipSprite)769;
                                    JunctionBox.AttachedBlip.Color = BlipColor.Green;
                                    JunctionBox.AttachedBlip.Name = "Junction Box";
                                    HudHandler.SetBlipFlashes(JunctionBox.AttachedBlip, true);
                                    HudHandler.SetBlipFlashInterval(JunctionBox.AttachedBlip, 250);
                                    HudHandler.SetBlipFlashTimer(JunctionBox.AttachedBlip, 4000);
                                    HudHandler.FlashMinimapDisplay();

                                    MissionCase = 7;
                                    // This break only leaves the voiceline loop; the spawned flag
                                    // then breaks out of the switch so the code below does not
                                    // overwrite stage 7 with 6.
                                    break;
                                }

                                Wait(0);
                            }

                            if (spawned)
                                break;

                            if (missionAudio != null)
                            { missionAudio.Stop(); missionAudio = null; }

                            Audios.TRIGGER_MUSIC_EVENT("MP_MC_TUNER_DRIVING");
                            // Reached only when the voiceline ended without the box being found;
                            // stage 6 then handles the search.
                            MissionCase = 6;
                        }
                    }
                    break;
                case 6:
                    // The player counts as inside the utility room when their interior matches the
                    // one at this fixed point. Outside it, the route blip back to the door is
                    // restored unless the mission has Failed, and walking onto the door marker
                    // re-enters the room.
                    if (Interiors.GetInteriorFromEntity(Game.Player.Character) != Interiors.GetInteriorFromCoords(new Vector3(2519.9f, -255.3f, -24.1f)))
                    {
                        if (missionBlip == null && !Failed)
                        {
                            missionBlip = HudHandler.CreateMissionBlip(new Vector3(959.3558f, 31.83356f, 120.2259f), BlipSprite.Standard, (BlipColor)66);
                            missionBlip.Scale = 0.7f;
                            HudHandler.CLEAR_GPS_ROUTE();
                        }

                        HudHandler.ShowSubtitle("Enter the ~y~Casino's Utility Room.~w~", 2500, true);
                        HudHandler.DrawMissionMarker(new Vector3(959.3558f, 31.83356f, 119.2259f), 10f, new Vector3(0.5f, 0.5f, 0.5f), System.Drawing.Color.Yellow);

                        if (Game.Player.Character.Position.DistanceTo(new Vector3(959.3558f, 31.83356f, 120.2259f)) < 1.5f)
                        {
                            EnterCasinoUtilityRoom();
                        }
                    }
                    else
                    {
                        // Inside the room the route blip is removed and only the objective text is
                        // shown.
                        if (missionBlip != null)
                        {
                            missionBlip.Delete();
                            missionBlip = null;
                        }

                        HudHandler.ShowSubtitle("Find the ~g~Junction Box.~w~", 2500, true);
                    }

                    // The same 3-unit, on-screen discovery test used during the stage 5 voiceline;
                    // it marks the box with a green flashing blip and moves to stage 7.
                    if (JunctionBox != null && Game.Player.Character.Position.DistanceTo(JunctionBox.Position) < 3f && JunctionBox.IsOnScreen)
                    {
                        JunctionBox.AddBlip();

                        // Waits until the blip attached to the box exists before styling it, since
                        // styling a blip that is not yet there would be lost.
                        while (JunctionBox.AttachedBlip == null)
                            Wait(0);

                        JunctionBox.AttachedBlip.Sprite = (BlipSprite)769;
                        JunctionBox.AttachedBlip.Color = BlipColor.Green;
                        JunctionBox.AttachedBlip.Name = "Junction Box";
                        HudHandler.SetBlipFlashes(JunctionBox.AttachedBlip, true);
                        HudHandler.SetBlipFlashInterval(JunctionBox.AttachedBlip, 250);
                        HudHandler.SetBlipFlashTimer(JunctionBox.AttachedBlip, 4000);
                        HudHandler.FlashMinimapDisplay();

                        MissionCase = 7;
                    }
                    break;
                case 7:
                    // Same outside-the-room handling as stage 6, so the player can leave and come
                    // back before completing the re-route.
                    if (Interiors.GetInteriorFromEntity(Game.Player.Character) != Interiors.GetInteriorFromCoords(new Vector3(2519.9f, -255.3f, -24.1f)))
                    {
                        if (missionBlip == null && !Failed)
                        {
                            missionBlip = HudHandler.CreateMissionBlip(new Vector3(959.3558f, 31.83356f, 120.2259f), BlipSprite.Standard, (BlipColor)66);
                            missionBlip.Scale = 0.7f;
                            HudHandler.CLEAR_GPS_ROUTE();
                        }

                        HudHandler.ShowSubtitle("Enter the ~y~Casino's Utility Room.~w~", 2500, true);
                        HudHandler.DrawMissionMarker(new Vector3(959.3558f, 31.83356f, 119.2259f), 10f, new Vector3(0.5f, 0.5f, 0.5f), System.Drawing.Color.Yellow);

                        if (Game.Player.Character.Position.DistanceTo(new Vector3(959.3558f, 31.83356f, 120.2259f)) < 1.5f)
                        {
                            EnterCasinoUtilityRoom();
                        }
                    }
                    else
                    {
                        if (missionBlip != null)
                        {
                            missionBlip.Delete();
                            missionBlip = null;
                        }

                        HudHandler.ShowSubtitle("Re-Route the ~g~Phone Line.~w~", 2500, true);
                    }

                    if (JunctionBox != null)
                    {
                        // Within 1.5 units of the box a context prompt shows. A press starts a
                        // blocking sequence: align with the box, play the enter clip, run the tap
                        // minigame in a looping clip, play the exit clip, restore control, play
                        // the completion voiceline, and move to stage 8.
                        if (Game.Player.Character.Position.DistanceTo(JunctionBox.Position) < 1.5f)
                        {
                            HudHandler.DisplayHelpTextFrame("Press ~INPUT_CONTEXT~ to re-route the phone lines.");
                            if (Game.IsControlJustPressed(Control.Context))
                            {
                                Peds.SetPedStealthMovement(Game.Player.Character, false, "DEFAULT_ACTION");
                                Peds.SetPedUsingActionMode(Game.Player.Character, false, -1, "DEFAULT_ACTION");

                                HudHandler.ClearHelp(true);
                                HudHandler.HudandRadar(false, false);
                                // Player control is taken away but camera control is left on, so
                                // the player can still look around during the scene.
                                Players.SetPlayerControl(false, Players.PlayerControlFlags.SPC_LEAVE_CAMERA_CONTROL_ON);

                                string animDict = "anim@scripted@heist@ig9_control_tower@male@";

                                Tasks.LoadDict(animDict);
                                // The bank is released before it is requested so the request
                                // starts from a freshly loaded bank.
                                Audios.ReleaseNamedScriptAudioBank("DLC_HEI4/DLCHEI4_GENERIC_01");
                                Audios.RequestScriptAudioBank("DLC_HEI4/DLCHEI4_GENERIC_01", false, -1);
                                Script.Wait(50);

                                // Gets the start position and rotation of the enter clip relative
                                // to the box; the next raw-hash call uses the position and only
                                // the Z of the rotation.
                                Vector3 dict1 = Function.Call<Vector3>(Hash.GET_ANIM_INITIAL_OFFSET_POSITION, animDict, "enter", JunctionBox.Position.X, JunctionBox.Position.Y, JunctionBox.Position.Z, JunctionBox.Rotation.X, JunctionBox.Rotation.Y, JunctionBox.Rotation.Z, 0f, 2);
                                Vector3 dict2 = Function.Call<Vector3>(Hash.GET_ANIM_INITIAL_OFFSET_ROTATION, animDict, "enter", JunctionBox.Position.X, JunctionBox.Position.Y, JunctionBox.Position.Z, JunctionBox.Rotation.X, JunctionBox.Rotation.Y, JunctionBox.Rotation.Z, 0f, 2);

                                int sNetScene = 0;
                                // These raw-hash natives are handed the address of sNetScene,
                                // which is why the method needs its unsafe context.
                                Function.Call(unchecked((Hash)(-1691864432734772949L)), &sNetScene);

                                Function.Call(unchecked((Hash)(-3436274594609559034L)), 0, dict1.X, dict1.Y, dict1.Z, dict2.Z, 8f);

                                Function.Call((Hash)4172351724727787723L, sNetScene);
                                Function.Call((Hash)6537601060411640379L, Game.Player.Character, sNetScene);
                                Function.Call((Hash)4053593907568086412L, &sNetScene);

                                Script.Wait(500);

                                // Blocks until the raw-hash query on the player returns -1 before
                                // the synchronized scene is built.
                                while (!(Function.Call<int>((Hash)47570426378728755L, Game.Player.Character) == -1))
                                {
                                    Script.Wait(0);
                                }

                                // Hides the current weapon so it does not clip through the hands
                                // during the box animation.
                                Weapons.SetPedCurrentWeaponVisible(Game.Player.Character, false, false, true, false);

                                // The enter scene is rooted on the box's own position and
                                // rotation, so the player and the box clips line up wherever the
                                // box spawned.
                                AnimID = Peds.CreateSynchronizedScene(JunctionBox.Position, JunctionBox.Rotation);

                                Tasks.TaskSynchronizedScene(Game.Player.Character, AnimID, animDict, "enter", 8f, 8f, 2, 0, 8f, 0);
                                Entities.PlaySynchronizedEntityAnim(JunctionBox, AnimID, "enter_electric_box", animDict, 8f, 8f, 2, 8f);

                                while (Peds.GetSynchronizedScenePhase(AnimID) < 1f)
                                {
                                    Script.Wait(0);
                                }

                                AnimID = Peds.CreateSynchronizedScene(JunctionBox.Position, JunctionBox.Rotation);

                                // The loop clip is set to repeat, so the player keeps working at
                                // the box for as long as the minigame lasts.
                                Tasks.TaskSynchronizedScene(Game.Player.Character, AnimID, animDict, "loop", 8f, 8f, 1, 0, 1000f, 8192);
                                Entities.PlaySynchronizedEntityAnim(JunctionBox, AnimID, "loop_electric_box", animDict, 8f, 8f, 1, 1000f);
                                Peds.SetSynchronizedSceneLooped(AnimID, true);

                                float power = 0;
                                // Each frame, a fresh press adds 0.05 and a frame without one
                                // drains 0.0008 while power is above 0; the loop exits once power
                                // exceeds 1. That takes about twenty presses, plus about one more
                                // for every 60 frames without a press, since 60 × 0.0008 = 0.048.
                                while (power <= 1f)
                                {
                                    DisplayRerouteProgress(0.935f, 0.86f, 0.08f, 0.025f, power, 1f);
                                    // The input mode decides both the prompt text and which
                                    // control is read: Attack on keyboard and mouse,
                                    // FrontendAccept otherwise.
                                    if (Pads.IsUsingKeyboardAndMouse(2))
                                    {
                                        HudHandler.DisplayHelpText("Repeatedly tap ~INPUT_ATTACK~ to Re-Route the Phone Line.", 0, true, true, -1);

                                        if (Game.IsControlJustPressed(Control.Attack))
                                        {
                                            power = power + 0.05f;
                                        }
                                        else
                                        {
                                            if (power > 0)
                                                power = power - 0.0008f;
                                        }
                                    }
                                    else
                                    {
                                        HudHandler.DisplayHelpText("Repeatedly tap ~INPUT_FRONTEND_ACCEPT~ to Re-Route the Phone Line.", 0, true, true, -1);

                                        if (Game.IsControlJustPressed(Control.FrontendAccept))
                                        {
                                            power = power + 0.05f;
                                        }
                                        else
                                        {
                                            if (power > 0)
                                                power = power - 0.0008f;
                                        }
                                    }

                                    Wait(0);
                                }

                                HudHandler.ClearHelp(true);

                                // A new scene plays the exit clips to full phase before the box
                                // animation is stopped and everything is handed back to the
                                // player.
                                AnimID = Peds.CreateSynchronizedScene(JunctionBox.Position, JunctionBox.Rotation);

                                Tasks.TaskSynchronizedScene(Game.Player.Character, AnimID, animDict, "exit", 8f, 8f, 1, 0, 1000f, 8192);
                                Entities.PlaySynchronizedEntityAnim(JunctionBox, AnimID, "exit_electric_box", animDict, 8f, 8f, 1, 1000f);
                                Peds.SetSynchronizedSceneLooped(AnimID, false);

                                while (Peds.GetSynchronizedScenePhase(AnimID) < 1f)
                                {
                                    Wait(0);
                                }

                                Entities.StopSyncronizedEntityAnim(JunctionBox, 8f, true);

                                if (JunctionBox.AttachedBlip != null)
                                {
                                    JunctionBox.AttachedBlip.Delete();
                                }

                                // The box is frozen again after its animation is stopped so it
                                // stays where the clip left it.
                                JunctionBox.IsPositionFrozen = true;

                                Audios.ReleaseNamedScriptAudioBank("DLC_HEI4/DLCHEI4_GENERIC_01");
                                Peds.TakeOwnershipOfSynchronizedScene(AnimID);
                                AnimID = 0;
                                Game.Player.Character.Task.ClearAll();
                                HudHandler.HudandRadar(true, true);
                                // Control, HUD and weapon visibility are restored only after the
                                // scene is released and tasks are cleared, so the player is not
                                // handed control mid-animation.
                                Players.SetPlayerControl(true, Players.PlayerControlFlags.SPC_LEAVE_CAMERA_CONTROL_ON);
                                Weapons.SetPedCurrentWeaponVisible(Game.Player.Character, true, false, true, false);

                                missionAudio = new SoundPlayerEx("./scripts/TGGAssets/Voicelines/HeistMission102/HM102_04.wav");
                                missionAudio.PlayAsync();
                                while (!missionAudio.Finished)
                                    Wait(0);

                                if (missionAudio != null)
                                { missionAudio.Stop(); missionAudio = null; }

                                MissionCase = 8;
                            }
                        }
                    }
                    break;
                case 8:
                    if (missionBlip == null)
                    {
                        // Stage 8 has two ways out: reaching the exit marker runs
                        // ExitCasinoUtilityRoom, while leaving by any other route is caught by the
                        // interior check below. Both delete the junction box and move to stage 9.
                        missionBlip = HudHandler.CreateMissionBlip(new Vector3(2521.782f, -264.2897f, -24.11492f), BlipSprite.Standard, (BlipColor)66);
                        missionBlip.Scale = 0.7f;
                        HudHandler.CLEAR_GPS_ROUTE();
                    }
                    else
                    {
                        HudHandler.ShowSubtitle("Exit the ~y~Casino's Utility Room.~w~", 2500, true);
                        HudHandler.DrawMissionMarker(new Vector3(2521.782f, -264.2897f, -25.11492f), 15f, new Vector3(1.2f, 1.2f, 0.5f), System.Drawing.Color.Yellow);

                        if (Game.Player.Character.Position.DistanceTo(missionBlip.Position) < 1.5f)
                        {
                            missionBlip.Delete();
                            missionBlip = null;
                            HudHandler.CLEAR_GPS_ROUTE();

                            ExitCasinoUtilityRoom();

                            if (JunctionBox != null)
                            {
                                JunctionBox.Delete();
                                JunctionBox = null;
                            }

                            Audios.TRIGGER_MUSIC_EVENT("MP_MC_TUNER_DRIVING");
                            MissionCase = 9;
                            // Leaves the switch at once so the interior test below does not run
                            // again on the teleported player.
                            break;
                        }
                    }

                    // An interior id of 0 means the player is in no interior, so they have already
                    // left the room without using the marker.
                    if (Interiors.GetInteriorFromEntity(Game.Player.Character) == 0)
                    {
                        if (missionBlip != null)
                        {
                            missionBlip.Delete();
                            missionBlip = null;
                            HudHandler.CLEAR_GPS_ROUTE();
                        }

                        if (JunctionBox != null)
                        {
                            JunctionBox.Delete();
                            JunctionBox = null;
                        }

                        Audios.TRIGGER_MUSIC_EVENT("MP_MC_TUNER_DRIVING");
                        MissionCase = 9;
                    }
                    break;
                case 9:
                    if (missionBlip == null)
                    {
                        // Stage 9 routes the player back to the roof terrace exit. Arriving there
                        // leads through the garage (stage 10); dropping to a height between 77 and
                        // 81 skips straight to stage 11, clearing the guards.
                        missionBlip = HudHandler.CreateMissionBlip(new Vector3(964.3853f, 58.81112f, 112.5531f), BlipSprite.Standard, (BlipColor)66);
                        missionBlip.Scale = 0.7f;
                        HudHandler.CLEAR_GPS_ROUTE();
                    }
                    else
                    {
                        HudHandler.ShowSubtitle("Exit the ~y~Roof Terrace.~w~", 2500, true);
                        HudHandler.DrawMissionMarker(new Vector3(964.3853f, 58.81112f, 111.5531f), 15f, new Vector3(1.2f, 1.2f, 0.5f), System.Drawing.Color.Yellow);

                        if (Game.Player.Character.Position.DistanceTo(missionBlip.Position) < 1.5f)
                        {
                            missionBlip.Delete();
                            missionBlip = null;
                            HudHandler.CLEAR_GPS_ROUTE();

                            ExitCasinoRoofTerrace();
                            // Guards are cleared once the terrace is left, so FailControl, which
                            // only scans stages 4 and 6 to 9, cannot fail the player on the way
                            // out.
                            ClearGuardsList();

                            Audios.TRIGGER_MUSIC_EVENT("MP_MC_TUNER_DRIVING");
                            MissionCase = 10;
                            break;
                        }
                    }

                    // A height between 77 and 81 is taken to mean the player is already down at
                    // street level, so the garage stage is skipped.
                    if (Game.Player.Character.Position.Z < 81f && Game.Player.Character.Position.Z > 77f)
                    {
                        if (missionBlip != null)
                        {
                            missionBlip.Delete();
                            missionBlip = null;
                            HudHandler.CLEAR_GPS_ROUTE();
                        }

                        ClearGuardsList();

                        Audios.TRIGGER_MUSIC_EVENT("MP_MC_TUNER_DRIVING");
                        MissionCase = 11;
                    }
                    break;
                case 10:
                    if (missionBlip == null)
                    {
                        // Stage 10 routes to the garage exit; the exit helper or the same
                        // street-height test both lead to stage 11.
                        missionBlip = HudHandler.CreateMissionBlip(new Vector3(1335.518f, 183.7928f, -47.87616f), BlipSprite.Standard, (BlipColor)66);
                        missionBlip.Scale = 0.7f;
                        HudHandler.CLEAR_GPS_ROUTE();
                    }
                    else
                    {
                        HudHandler.ShowSubtitle("Exit the ~y~Casino's Parking Garage.~w~", 2500, true);
                        HudHandler.DrawMissionMarker(new Vector3(1335.518f, 183.7928f, -48.87616f), 15f, new Vector3(1.2f, 1.2f, 0.5f), System.Drawing.Color.Yellow);

                        if (Game.Player.Character.Position.DistanceTo(missionBlip.Position) < 1.5f)
                        {
                            missionBlip.Delete();
                            missionBlip = null;
                            HudHandler.CLEAR_GPS_ROUTE();

                            ExitCasinoGarage();

                            Audios.TRIGGER_MUSIC_EVENT("MP_MC_TUNER_DRIVING");
                            MissionCase = 11;
                            break;
                        }
                    }

                    if (Game.Player.Character.Position.Z < 81f && Game.Player.Character.Position.Z > 77f)
                    {
                        if (missionBlip != null)
                        {
                            missionBlip.Delete();
                            missionBlip = null;
                            HudHandler.CLEAR_GPS_ROUTE();
                        }

                        ClearGuardsList();

                        Audios.TRIGGER_MUSIC_EVENT("MP_MC_TUNER_DRIVING");
                        MissionCase = 11;
                    }
                    break;
                case 11:
                    HudHandler.ShowSubtitle("Leave the Area.", 2500, true);

                    // The offset is measured in 2D from this point, so height is ignored; more
                    // than 500 units away ends the escape.
                    if (Game.Player.Character.Position.DistanceTo2D((Vector3)new Vector2(942.6429f, 31.07519f)) > 500f)
                    {
                        Audios.TRIGGER_MUSIC_EVENT("MP_MC_TUNER_DRIVING");
                        MissionCase = 12;
                    }
                    break;
                case 12:
                    // Stage 12 stops the mission music, removes any leftover blip, shows the
                    // completion shard, marks the second prep as done on the heist table, advances
                    // story progress and ends the mission as complete.
                    Audios.Stop_Music_Event();

                    if (missionBlip != null)
                    {
                        missionBlip.Delete();
                        missionBlip = null;
                        HudHandler.CLEAR_GPS_ROUTE();
                    }

                    missionShard = new MissionShard(false);
                    missionShard.Shard_In("HEIST PREP COMPLETE", "Casino Service Sabotaged.", 0, 0.3f);
                    missionShard = null;

                    HeistTable.Prep2 = true;
                    Story.SetProgress();
                    EndMission(true);
                    break;
            }
        }
        #endregion

        #region Stats
        /// <summary>
        /// Runs alongside UpdateMission: keeps the respawn point matched to the stage, checks for
        /// failure, and re-applies the wanted cap and density multipliers. The ThisFrame setters
        /// only last one frame, so they must be called every time.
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

            // FailControl runs first; if it ended the mission, MissionCleanup has already emptied
            // Guards, so this loop then does nothing.
            if (Guards.Count > 0)
            {
                for (int i = 0; i < Guards.Count; i++)
                {
                    // Only guards with a live handle are updated; CheckPed is what advances their
                    // detection state, which FailControl then reads.
                    if (Guards[i] != null && Guards[i].handle != null)
                    {
                        Guards[i].CheckPed();
                    }
                }
            }
        }

        #region Respawn
        /// <summary>
        /// Sets the respawn point to match how far the player has got, so a death puts them near
        /// the current objective. Stages 1 and 2 pass two points; other stages pass one, and any
        /// unlisted stage leaves the previous point in place.
        /// </summary>
        public void SpawnControl()
        {
            switch (MissionCase)
            {
                case 0:
                case 12:
                    Respawn.playerSpawn = Respawn.SpawnHere(new Vector4(-1290.512f, -796.658f, 16.59339f, 132.5893f));
                    break;
                case 1:
                case 2:
                    Respawn.playerSpawn = Respawn.SpawnHere(
                        new Vector4(895.5349f, 1.329729f, 77.90432f, 301.2033f),
                        new Vector4(919.6276f, -16.47074f, 77.76412f, 316.7393f));
                    break;
                case 3:
                    Respawn.playerSpawn = Respawn.SpawnHere(new Vector4(1370.984f, 183.8345f, -49.99537f, 250.2271f));
                    break;
                case 4:
                case 5:
                    Respawn.playerSpawn = Respawn.SpawnHere(new Vector4(963.662f, 59.31343f, 111.553f, 58.34575f));
                    break;
                case 6:
                case 7:
                    Respawn.playerSpawn = Respawn.SpawnHere(new Vector4(954.8815f, 29.36953f, 119.2259f, 306.3214f));
                    break;
                case 8:
                    Respawn.playerSpawn = Respawn.SpawnHere(new Vector4(959.2127f, 31.62876f, 119.2259f, 142.5625f));
                    break;
                case 9:
                case 10:
                case 11:
                    Respawn.playerSpawn = Respawn.SpawnHere(new Vector4(934.1436f, -2.151849f, 77.76398f, 140.6123f));
                    break;
                default:
                    break;
            }
        }
        #endregion

        #region Fail
        /// <summary>
        /// During stages 4 and 6 to 9, one Alerted guard is enough to fail the mission. Failing
        /// removes the blip, stops the music, shows the failure shard, teleports the player outside
        /// the garage under a fade, sets Failed and ends the mission.
        /// </summary>
        public void FailControl()
        {
            string failReason = "";
            switch(MissionCase)
            {
                case 4:
                case 6:
                case 7:
                case 8:
                case 9:
                    for (int i = 0; i < Guards.Count; i++)
                    {
                        if (Guards[i] != null && Guards[i].Alerted)
                        {
                            // The reason is set for every alerted guard, but it is the same
                            // string, so one or many alerts give the same result.
                            failReason = "The Casino Security Was Alerted";
                        }
                    }
                    break;
            }

            if (failReason != "")
            {
                if (missionBlip != null)
                {
                    missionBlip.Delete();
                    missionBlip = null;
                    HudHandler.CLEAR_GPS_ROUTE();
                }

                Audios.Stop_Music_Event();

                missionShard = new MissionShard(false);
                missionShard.Shard_In("VEHICLE IMPORT FAILED", failReason, 0, 0.3f);
                missionShard = null;

                Screen.FadeOut(1000);
                Wait(1000);

                Players.SetPlayerPos(932.4196f, -3.543252f, 77.76402f, 137.7751f);

                // Failed is set before EndMission; the !Failed checks in stages 6 and 7 keep a
                // route blip from being rebuilt after a failure.
                Failed = true;
                
                EndMission(true);

                Wait(1000);
                Screen.FadeIn(1000);
            }
        }
        #endregion

        #endregion

        #region End
        /// <summary>
        /// Cleanup runs before Complete is set and before the base class ends the mission, so
        /// everything the mission spawned is gone first.
        /// </summary>
        public override void EndMission(bool complete)
        {
            MissionCleanup();
            Complete = complete;

            base.EndMission(complete);
        }
        #endregion

        #region Misc
        /// <summary>
        /// Shorthand for Script.Wait; Wait(0) yields until the next script tick, which is what the
        /// busy-wait loops in this class depend on.
        /// </summary>
        public void Wait(int waitTime) => Script.Wait(waitTime);
        #endregion

        #region Cleanup
        /// <summary>
        /// Reverses the setup done in stage 0 and removes everything the mission created. It checks
        /// each handle before use, so it can run at any stage, including after a failure part way
        /// through a cutscene or the re-route scene.
        /// </summary>
        public void MissionCleanup()
        {
            // Restores the wanted cap that stage 0 set to 0; UpdateStats applies MaxWantedLevel
            // each frame, so this value takes over.
            MaxWantedLevel = 5;

            Mission.GangHassle(true);
            Respawn.SetRespawnStat(true);

            Audio.SetAudioFlag(AudioFlags.WantedMusicDisabled, false);
            Audio.SetAudioFlag(AudioFlags.DisableFlightMusic, false);

            // The relationship group is removed only if it still exists.
            if(Peds.DoesRelationshipGroupExist((Hash)AiTeam))
            {
                Peds.RemoveRelationshipGroup((Hash)AiTeam);
            }

            ClearGuardsList();

            // A non-zero AnimID means the mission ended while a scene was still held, so ownership
            // is taken here to release it.
            if (AnimID != 0)
            {
                Peds.TakeOwnershipOfSynchronizedScene(AnimID);
                AnimID = 0;
            }

            if (JunctionBox != null)
            {
                JunctionBox.Delete();
                JunctionBox = null;
            }

            if (missionBlip != null)
            {
                missionBlip.Delete(); missionBlip = null;
                HudHandler.CLEAR_GPS_ROUTE();
            }

            if (CutsceneCam != null)
            {
                CutsceneCam.Delete();
                CutsceneCam = null;
            }

            if (missionShard != null)
            { missionShard.Cleanup(); }

            if (missionCutscene != null)
            { missionCutscene.Cleanup(); }

            // Stops any voiceline still playing, such as the discovery line that stage 5 starts
            // without waiting on it.
            if (missionAudio != null)
            { missionAudio.Stop(); missionAudio = null; }
        }
        #endregion
    }
}
