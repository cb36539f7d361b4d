/*
 * Runs one scripted delivery mission as a state machine that UpdateMission steps through, with
 * MissionCase choosing the stage. The stages are an intro with fade, teleport and voice line;
 * travel to a pickup point; spawning the truck; and driving it to a drop-off. UpdateStats
 * re-applies the respawn point, wanted cap and traffic densities on each call. EndMission runs
 * MissionCleanup before the base class, so global settings are restored and leftover entities
 * removed on both success and failure. The fields carry blips, the truck, cameras and the current
 * sound between calls, so later stages and cleanup can find and release what earlier ones created.
 */
using System.Drawing;
using GTA;
using GTA.Math;
using GTA.UI;
using GTA.Native;
using GTA.NaturalMotion;
using System.CodeDom;
using CruelMasterMC.Common.CAudio;
using CruelMasterMC.Common.CGraphic;
using CruelMasterMC.Common.CMath;
using static CruelMasterMC.Common.CGraphic.HudHandler;
using static CruelMasterMC.Common.CPlayer.Players;
using static CruelMasterMC.Common.CPed.Peds;
using static CruelMasterMC.Common.CVehicle.Vehicles;
using static CruelMasterMC.Common.CAudio.Audios;
using static GTA.World;
using TheGoochGarage.GarageBusiness;

namespace TheGoochGarage.Missions
{
    public class TggGarInt : Mission
    {
        /// <summary>
        /// Holds the pickup blip in stage 1 and the drop-off blip in stage 3; each release also
        /// clears the GPS route.
        /// </summary>
        public Blip missionBlip = null;
        public Vehicle missionVehicle = null;
        public Camera CutsceneCam1;
        public Camera CutsceneCam2;

        /// <summary>
        /// Stage index: 0 intro, 1 travel to pickup, 2 spawn truck, 3 drive and deliver; each stage
        /// sets the next value itself.
        /// </summary>
        public int MissionCase = 0;
        public MissionShard missionShard = null;
        public SoundPlayerEx TggGarIntAudio = null;

        /// <summary>
        /// Ensures the second voice line plays only the first time the player sits in the truck;
        /// MissionCleanup clears it so a later run hears it again.
        /// </summary>
        public bool VL1 = false;

        public override void StartMission()
        {
            base.StartMission();
        }
        public override void UpdateMission()
        {
            base.UpdateMission();
            // Stages 0 and 2 complete within one call and advance, while stages 1 and 3 are
            // re-entered on every call until their exit condition holds.
            switch (MissionCase)
            {
                case 0:
                    // Stage 0 blocks the script: 1000 ms fade out, 5000 ms hold and 1000 ms fade
                    // in make about 7 seconds, plus the length of the voice line.
                    Screen.FadeOut(1000);
                    Wait(1000);
                    // The zero wanted level and cap are kept in force by UpdateStats and undone by
                    // MissionCleanup, which sets the cap back to 5.
                    Game.Player.WantedLevel = 0;
                    MaxWantedLevel = 0;
                    Audio.SetAudioFlag(AudioFlags.WantedMusicDisabled, true);
                    Audio.SetAudioFlag(AudioFlags.DisableFlightMusic, true);
                    GangHassle(false);
                    Respawn.SetRespawnStat(false);

                    Function.Call(Hash.PLAY_SOUND_FRONTEND, -1, "Garage_Door_Close", "GTAO_Script_Doors_Faded_Screen_Sounds", true);
                    TRIGGER_MUSIC_EVENT("MPSUM2_EXEC_IDLE_START");
                    TRIGGER_MUSIC_EVENT("MPSUM2_EXEC_IDLE");
                    TRIGGER_MUSIC_EVENT("MPSUM2_EXEC_MED_INTENSITY");
                    Wait(5000);
                    // The teleport and scripted walking happen while the screen is black, so the
                    // player is already moving when the fade-in starts.
                    SetPlayerPos(-1286.606f, -793.6342f, 16.59347f, 128.8591f);
                    ResetPlayerInputGait();
                    SimulatePlayerInputGait(1, 2000, 0, true, false);
                    ForcePedMotionState(Game.Player.Character, MotionStates.Walk, false);

                    Screen.FadeIn(1000);
                    Wait(1000);

                    missionShard = new MissionShard(false);
                    missionShard.Shard_In("GARAGE SETUP", "Setup the Garage.", 0, 0.3f);
                    missionShard = null;

                    TggGarIntAudio = new SoundPlayerEx("./scripts/TGGAssets/Voicelines/TGGGarInt/TGGGarInt_1.wav");
                    TggGarIntAudio.PlayAsync();
                    // Polls with Wait(0) so the game keeps running frame by frame while the voice
                    // line plays; stage 1 starts only after it finishes.
                    while (!TggGarIntAudio.Finished)
                    {
                        Wait(0);
                    }
                    if (TggGarIntAudio != null)
                    {
                        TggGarIntAudio.Stop();
                        TggGarIntAudio = null;
                    }

                    MissionCase = 1;
                    break;
                case 1:
                    // The first pass only creates the blip; the subtitle and distance check begin
                    // on the next call, once missionBlip is set.
                    if (missionBlip == null)
                    {
                        missionBlip = CreateMissionBlip(new Vector3(494.3062f, -1509.095f, 29.28899f), BlipSprite.Standard, BlipColor.Yellow);
                    }
                    else
                    {
                        Screen.ShowSubtitle("Go to the ~b~Pounder's Position.~w~", 2500);
                        // Uses a 100-unit radius, so the truck is spawned in stage 2 while the
                        // player may still be up to 100 units from the pickup point.
                        if (Game.Player.Character.Position.DistanceTo(missionBlip.Position) < 100)
                        {
                            missionBlip.Delete();
                            missionBlip = null;
                            CLEAR_GPS_ROUTE();
                            TRIGGER_MUSIC_EVENT("MPSUM2_EXEC_VEHICLE_ACTION");
                            MissionCase = 2;
                        }
                    }
                    break;
                case 2:
                    missionVehicle = CreateVehicle(VehicleHash.Pounder2, new Vector3(499.6366f, -1517.467f, 28.38943f), 47.38148f);
                    // Retries creation every frame until a vehicle comes back, so stage 3 never
                    // starts without the truck existing.
                    while (missionVehicle == null)
                    {
                        Wait(0);
                        missionVehicle = CreateVehicle(VehicleHash.Pounder2, new Vector3(499.6366f, -1517.467f, 28.38943f), 47.38148f);
                    }
                    missionVehicle.AddBlip();
                    // Waits for the attached blip to exist before setting its sprite, colour and
                    // name.
                    while (missionVehicle.AttachedBlip == null)
                    {
                        Wait(0);
                    }
                    missionVehicle.AttachedBlip.Sprite = (BlipSprite)850;
                    missionVehicle.AttachedBlip.Color = BlipColor.Blue;
                    missionVehicle.AttachedBlip.Name = "Garage Gear";

                    MissionCase = 3;
                    break;
                case 3:
                    // Checked on every call: a destroyed truck fails the mission; otherwise the
                    // guidance depends on whether the player is sitting in the truck.
                    if (missionVehicle != null)
                    {
                        if (missionVehicle.IsDead)
                        {
                            if(missionBlip != null)
                            {
                                missionBlip.Delete();
                                missionBlip = null;
                                CLEAR_GPS_ROUTE();
                            }
                            if (missionVehicle.AttachedBlip != null)
                            {
                                missionVehicle.AttachedBlip.Delete();
                            }
                            // The truck is only released and its field nulled, so the
                            // MissionCleanup run by EndMission skips deleting the wreck.
                            missionVehicle.MarkAsNoLongerNeeded();
                            missionVehicle = null;
                            Stop_Music_Event();

                            missionShard = new MissionShard(false);
                            missionShard.Shard_In("GARAGE SETUP FAILED", "The Garage Gear was Destroyed.", 0, 0.3f);
                            missionShard = null;
                            Screen.FadeOut(1000);
                            Wait(1000);
                            Failed = true;
                            EndMission(true);
                            Wait(1000);
                            Screen.FadeIn(1000);

                            TggGarIntAudio = new SoundPlayerEx("./scripts/TGGAssets/Voicelines/TGGGarInt/TGGGarInt_Fail.wav");
                            TggGarIntAudio.PlayAsync();
                            while (!TggGarIntAudio.Finished)
                            {
                                Wait(0);
                            }
                            if (TggGarIntAudio != null)
                            {
                                TggGarIntAudio.Stop();
                                TggGarIntAudio = null;
                            }
                            // Leaves the switch, skipping the rest of stage 3, which would
                            // dereference the now-null missionVehicle.
                            break;
                        }
                        // If the player is in the truck, the delivery guidance runs; if they are
                        // in any other vehicle or on foot, the drop-off blip is removed and the
                        // truck blip is shown again.
                        if (Game.Player.Character.CurrentVehicle != null)
                        {
                            if (Game.Player.Character.CurrentVehicle == missionVehicle)
                            {
                                Screen.ShowSubtitle("Deliver the ~b~Garage Gear.~w~", 2500);
                                if (missionVehicle.AttachedBlip != null)
                                {
                                    // Alpha 0 hides the truck's own blip while the player drives
                                    // it, so only the drop-off blip shows; it is set back to 255
                                    // when they get out.
                                    missionVehicle.AttachedBlip.Alpha = 0;
                                }
                                if (!VL1)
                                {
                                    TggGarIntAudio = new SoundPlayerEx("./scripts/TGGAssets/Voicelines/TGGGarInt/TGGGarInt_2.wav");
                                    TggGarIntAudio.PlayAsync();
                                    while (!TggGarIntAudio.Finished)
                                    {
                                        // A destroyed truck ends the wait early; the failure
                                        // itself is handled on the next call by the IsDead check
                                        // above.
                                        if (missionVehicle.IsDead)
                                        {
                                            break;
                                        }
                                        Wait(0);
                                    }
                                    if (TggGarIntAudio != null)
                                    {
                                        TggGarIntAudio.Stop();
                                        TggGarIntAudio = null;
                                    }
                                    // Set even when the line was cut short, so the line never
                                    // restarts.
                                    VL1 = true;
                                }
                                DrawMissionMarker(new Vector3(-1294.183f, -800.0358f, 16.59510f), 30, new Vector3(2.5f, 2.5f, 0.5f), Color.Yellow);
                                if (missionBlip == null)
                                {
                                    missionBlip = CreateMissionBlip(new Vector3(-1294.183f, -800.0358f, 17.59510f), BlipSprite.Standard, BlipColor.Yellow);
                                }
                                // Arrival is measured from the vehicle's position with a 10-unit
                                // radius. The truck is then halted and locked, and the player is
                                // made to get out.
                                if (Game.Player.Character.CurrentVehicle.Position.DistanceTo(new Vector3(-1294.183f, -800.0358f, 17.59510f)) < 10)
                                {
                                    if (missionBlip != null)
                                    {
                                        missionBlip.Delete();
                                        missionBlip = null;
                                        CLEAR_GPS_ROUTE();
                                    }
                                    Stop_Music_Event();
                                    missionVehicle.BringToHalt(5, 2000, false);
                                    missionVehicle.LockStatus = VehicleLockStatus.Locked;
                                    Wait(2000);
                                    Game.Player.Character.Task.LeaveVehicle();
                                    Wait(1000);

                                    missionShard = new MissionShard(false);
                                    missionShard.Shard_In("GARAGE SETUP COMPLETE", "Garage Gear Delivered.", 0, 0.3f);
                                    missionShard = null;
                                    Screen.FadeOut(1000);
                                    Wait(1000);

                                    // The business flag and story progress are set, and the
                                    // interior loaded, before the player is moved to the interior
                                    // coordinates and EndMission runs.
                                    TheGoochGarage.GarageBusiness.GarageBusinessControl.BusinessTutComplete = true;
                                    Story.SetProgress();
                                    TheGoochGarage.GarageBusiness.GarageBusinessInterior.LoadGarageInterior();

                                    SetPlayerPos(1211.244f, -3252.333f, -49.99777f, 87.21058f);
                                    Wait(4000);
                                    // The truck is still set here, so the MissionCleanup inside
                                    // EndMission deletes it after delivery.
                                    EndMission(true);
                                }
                            }
                            else
                            {
                                Screen.ShowSubtitle("Enter the ~b~Pounder.~w~", 2500);
                                if (missionBlip != null)
                                {
                                    missionBlip.Delete();
                                    missionBlip = null;
                                    CLEAR_GPS_ROUTE();
                                }
                                if (missionVehicle.AttachedBlip != null)
                                {
                                    missionVehicle.AttachedBlip.Alpha = 255;
                                }
                            }
                        }
                        else
                        {
                            Screen.ShowSubtitle("Enter the ~b~Pounder.~w~", 2500);
                            if (missionBlip != null)
                            {
                                missionBlip.Delete();
                                missionBlip = null;
                                CLEAR_GPS_ROUTE();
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
        /// While the truck exists, the respawn point is a safe ped spot near it; otherwise a fixed
        /// pair of points near the pickup area is used.
        /// </summary>
        public override void UpdateStats()
        {
            base.UpdateStats();

            if (missionVehicle != null)
            {
                Vector3 places = World.GetSafeCoordForPed(missionVehicle.Position);
                Respawn.playerSpawn = Respawn.SpawnHere(new Vector4(places.X, places.Y, places.Z, missionVehicle.Heading - missionVehicle.Heading));
            }
            else
            {
                Respawn.playerSpawn = Respawn.SpawnHere(new Vector4(500.0247f, -1451.842f, 28.29119f, 267.4783f), new Vector4(489.4779f, -1544.38f, 28.27143f, 238.5356f));
            }
            // Applying MaxWantedLevel on each call lets the 0 from stage 0 and the 5 from
            // MissionCleanup take effect.
            SetMaxWantedLevel(MaxWantedLevel);

            // These ThisFrame setters last a single frame, so they are issued on every call to
            // keep the densities in force.
            SetPedDensityMultiplierThisFrame(PedDensityMultiplier);
            SetVehicleDensityMultiplierThisFrame(VehicleDensityMultiplier);
            SetRandomVehicleDensityMultiplierThisFrame(RandomVehicleDensityMultiplier);
            SetParkedVehicleDensityMultiplierThisFrame(ParkedVehicleDensityMultiplier);
            SetAmbientVehicleRangeMultiplierThisFrame(AmbientVehicleDensityMultiplier);
        }
        /// <summary>
        /// Cleanup runs first, so entities and global settings are restored before the base class
        /// handles completion.
        /// </summary>
        public override void EndMission(bool complete)
        {
            MissionCleanup();
            Complete = complete;
            base.EndMission(complete);
        }
        /// <summary>
        /// Lets stage code call Wait directly; Script.Wait yields the script for the given
        /// milliseconds, and 0 yields a single frame.
        /// </summary>
        public void Wait(int waitTime)
        {
            Script.Wait(waitTime);
        }
        /// <summary>
        /// Restores the global settings changed in stage 0 and releases anything the stages left
        /// behind. Each released field is nulled, so repeated calls only re-apply the settings.
        /// </summary>
        public void MissionCleanup()
        {
            MaxWantedLevel = 5;
            Mission.GangHassle(true);
            Respawn.SetRespawnStat(true);
            Audio.SetAudioFlag(AudioFlags.WantedMusicDisabled, false);
            Audio.SetAudioFlag(AudioFlags.DisableFlightMusic, false);

            VL1 = false;

            if (missionShard != null)
            {
                // A scaleID of 0 is treated as meaning no scaleform was loaded, so deletion is
                // skipped.
                if (missionShard.scaleID != 0)
                {
                    missionShard.DeleteScaleformID();
                }
            }
            if (CutsceneCam1 != null)
            {
                CutsceneCam1.Delete();
                CutsceneCam1 = null;
            }
            if (CutsceneCam2 != null)
            {
                CutsceneCam2.Delete();
                CutsceneCam2 = null;
            }
            if (missionBlip != null)
            {
                missionBlip.Delete();
                missionBlip = null;
                CLEAR_GPS_ROUTE();
            }
            if (missionVehicle != null)
            {
                missionVehicle.Delete();
                missionVehicle = null;
            }
            if (TggGarIntAudio != null)
            {
                TggGarIntAudio.Stop();
                TggGarIntAudio = null;
            }
        }
    }
}
