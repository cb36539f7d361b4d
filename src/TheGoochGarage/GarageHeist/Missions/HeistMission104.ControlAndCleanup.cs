/*
 * Runs the live control of one heist mission, driven by the shared MissionCase stage counter.
 * UpdateStats picks the respawn point for the current stage and checks the fail conditions. It
 * then reapplies the per-frame density and wanted settings, records the player's group members,
 * checks the guards and opens the podium garage gates once later stages are reached. When
 * FailControl finds a fail reason, it shows a failure shard, fades the screen and calls
 * EndMission. It then moves the player back into the garage interior. EndMission runs
 * MissionCleanup first, which restores the global game settings and deletes the sounds, ropes,
 * relationship group and entities the mission created.
 */
using System.Collections.Generic;
using CruelMasterMC.Common;
using GTA;
using GTA.Math;
using GTA.Native;
using GTA.UI;
using CruelMasterMC.Common.CPed;
using CruelMasterMC.Common.CGraphic;
using CruelMasterMC.Common.CAudio;
using CruelMasterMC.Common.CPlayer;
using CruelMasterMC.Common.CObject;
using CruelMasterMC.Common.CTask;
using CruelMasterMC.Common.CVehicle;
using CruelMasterMC.Common.CCutscene;
using CruelMasterMC.Common.CPhysics;
using TheGoochGarage.GarageBusiness;
using static CruelMasterMC.Common.CMath.Maths;
using CPed = CruelMasterMC.Common.CPed;
using CPlayer = CruelMasterMC.Common.CPlayer;
using CVehicle = CruelMasterMC.Common.CVehicle;
using CMath = CruelMasterMC.Common.CMath;

namespace TheGoochGarage.GarageHeist.Missions
{
    public partial class HeistMission104 : Mission
    {
        /// <summary>
        /// Stage counter read by SpawnControl, FailControl and the gate checks in UpdateStats; the
        /// switches here handle stages 0 to 13.
        /// </summary>
        public int MissionCase = 0;
        public int AnimID = 0;
        /// <summary>
        /// Field initializers run when the instance is built, so the random location is chosen once
        /// per mission object.
        /// </summary>
        public int RandomLocation = GetRandomIntInRange(0, 3);
        /// <summary>
        /// A relationship group is created when the instance is built, and its hash is kept here;
        /// MissionCleanup removes the group if it still exists.
        /// </summary>
        public int AiTeam = World.AddRelationshipGroup("aiteam").Hash;
        public int playersTeam = Function.Call<int>(Hash.GET_HASH_KEY, "PLAYER");
        /// <summary>
        /// Sound ids use -1 to mean none held; MissionCleanup stops and releases only ids other
        /// than -1 and resets them to -1, so a second cleanup skips them.
        /// </summary>
        public int DoorSID = -1;
        public int DoorSID2 = -1;
        public int AlarmSID = -1;
        public string YetiClipSet = "move_characters@orleans@core@";
        public bool GuardsAlerted = false;
        public bool TripSkipped = false;
        /// <summary>
        /// Props placed for the mission, all deleted as one list in MissionCleanup.
        /// </summary>
        public List<Prop> Scenery = new List<Prop>();
        /// <summary>
        /// Guards checked each update; entries that are null or have a null handle are skipped
        /// there.
        /// </summary>
        public List<StealthPed> Guards = new List<StealthPed>();
        public MissionShard missionShard = null;
        public MissionShardWall missionShardWall = null;
        public CutsceneCreation missionCutscene = null;
        public SoundPlayerEx missionAudio = null;
        public int RappelCamCase = 0;

        /// <summary>
        /// The base update runs first, then the respawn and fail checks, so a failure found here
        /// ends the mission before the density and guard logic below runs in this call.
        /// </summary>
        public override void UpdateStats()
        {
            base.UpdateStats();
            SpawnControl();
            FailControl();

            // These setters only last for the current frame, so they are reapplied on every update
            // rather than once.
            CPlayer.Players.SetMaxWantedLevel(MaxWantedLevel);
            CPed.Peds.SetPedDensityMultiplierThisFrame(PedDensityMultiplier);
            CVehicle.Vehicles.SetVehicleDensityMultiplierThisFrame(VehicleDensityMultiplier);
            CVehicle.Vehicles.SetRandomVehicleDensityMultiplierThisFrame(RandomVehicleDensityMultiplier);
            CVehicle.Vehicles.SetParkedVehicleDensityMultiplierThisFrame(ParkedVehicleDensityMultiplier);
            CVehicle.Vehicles.SetAmbientVehicleRangeMultiplierThisFrame(AmbientVehicleDensityMultiplier);

            // Slots 0 to 2 of the player's group are copied into GroupPed01 to GroupPed03; an
            // empty slot leaves the earlier reference in place instead of clearing it.
            var groupIndex = CPed.Peds.GetPedGroupIndex(Game.Player.Character);

            if (CPed.Peds.GetPedAsGroupMember(groupIndex, 0).Exists())
            {
                GroupPed01 = CPed.Peds.GetPedAsGroupMember(groupIndex, 0);
            }
            if (CPed.Peds.GetPedAsGroupMember(groupIndex, 1).Exists())
            {
                GroupPed02 = CPed.Peds.GetPedAsGroupMember(groupIndex, 1);
            }
            if (CPed.Peds.GetPedAsGroupMember(groupIndex, 2).Exists())
            {
                GroupPed03 = CPed.Peds.GetPedAsGroupMember(groupIndex, 2);
            }

            CasinoAlertControl();

            if (Guards.Count > 0)
            {
                for (int i = 0; i < Guards.Count; i++)
                {
                    if (Guards[i] != null && Guards[i].handle != null)
                    {
                        Guards[i].CheckPed();
                    }
                }
            }

            // The gate checks use >=, so the open calls repeat on every later stage; stage 12 and
            // 13 call both gates.
            if (MissionCase >= 11)
            {
                OpenPodiumGarageGate01();
            }

            if (MissionCase >= 12)
            {
                OpenPodiumGarageGate02();
            }

            YetiController();
        }

        /// <summary>
        /// Maps the current stage to one respawn spot, given as X, Y, Z and heading in the fourth
        /// component; stages outside 0 to 13 leave playerSpawn unchanged.
        /// </summary>
        public void SpawnControl()
        {
            switch (MissionCase)
            {
                case 0:
                case 1:case 2:
                case 3:case 4:
                    Respawn.playerSpawn = Respawn.SpawnHere(new CMath.Vector4[] {
                        new CMath.Vector4(-1290.512f, -796.658f, 16.59339f, 132.5893f) });
                    break;
                case 5:case 6:
                    Respawn.playerSpawn = Respawn.SpawnHere(new CMath.Vector4[] {
                        new CMath.Vector4(2517.646f, -289.7349f, -40.12288f, 266.0681f) });
                    break;
                case 7:case 8:
                    Respawn.playerSpawn = Respawn.SpawnHere(new CMath.Vector4[] {
                        new CMath.Vector4(819.7981f, -2204.852f, 29.95455f, 258.7993f) });
                    break;
                case 9:case 10:
                case 11:case 12:
                    Respawn.playerSpawn = Respawn.SpawnHere(new CMath.Vector4[] {
                        new CMath.Vector4(822.1823f, -2205.417f, -50.74105f, 267.6147f) });
                    break;
                // The final stage has no fixed spot; it spawns near the DR1 if present, else near
                // the player.
                case 13:
                    if (DR1 != null)
                    {
                        // Picks a point within 20 units of the DR1; Z is replaced with the ground
                        // height at that X,Y so the spawn sits on the terrain, and the DR1's
                        // heading is reused.
                        var spawnPos = DR1.Position.Around(20f);
                        Respawn.playerSpawn = Respawn.SpawnHere(new CMath.Vector4[] {
                            new CMath.Vector4(spawnPos.X, spawnPos.Y, World.GetGroundHeight(new Vector2(spawnPos.X, spawnPos.Y)), DR1.Heading) });
                    }else
                    {
                        var spawnPos = Game.Player.Character.Position.Around(20f);
                        Respawn.playerSpawn = Respawn.SpawnHere(new CMath.Vector4[] {
                            new CMath.Vector4(spawnPos.X, spawnPos.Y, World.GetGroundHeight(new Vector2(spawnPos.X, spawnPos.Y)), 0f) });
                    }
                    break;
            }
        }

        /// <summary>
        /// An empty failReason means no failure; checks run in order, so in stages 2 and 3 a dead
        /// Vivian overwrites the van message when both happen.
        /// </summary>
        public void FailControl()
        {
            string failReason = "";

            switch (MissionCase)
            {
                case 2:case 3:
                    if (PostOpVan != null)
                    {
                        // Removing the blip of a destroyed entity keeps its marker off the map
                        // while the failure plays out.
                        if (PostOpVan != null && PostOpVan.IsDead)
                        {
                            if (PostOpVan.AttachedBlip != null)
                            {
                                PostOpVan.AttachedBlip.Delete();
                            }
                            failReason = "The Post Op Van Was Destroyed";
                        }
                    }
                    if (Vivian != null)
                    {
                        if (Vivian != null && Vivian.IsDead)
                        {
                            if (Vivian.AttachedBlip != null)
                            {
                                Vivian.AttachedBlip.Delete();
                            }
                            failReason = "The Rock Was Killed";

                            // Any voiceline still playing is stopped and dropped before the death
                            // line starts, so the two never overlap.
                            if (missionAudio != null)
                            {
                                missionAudio.Stop();
                                missionAudio = null;
                            }
                            missionAudio = new SoundPlayerEx("./scripts/TGGAssets/Voicelines/HeistMission104/HM104_RockDied.wav");
                            missionAudio.PlayAsync();
                        }
                    }
                    break;
                case 10:case 11:
                case 12:case 13:
                    if (DR1 != null)
                    {
                        if (DR1 != null && DR1.IsDead)
                        {
                            if (DR1.AttachedBlip != null)
                            {
                                DR1.AttachedBlip.Delete();
                            }
                            failReason = "The DR1 Was Destroyed";
                        }
                    }
                    break;
            }

            // Everything below runs only when some failure was detected this update.
            if (failReason != "")
            {
                if (missionBlip != null)
                {
                    missionBlip.Delete();
                    missionBlip = null;
                    CruelMasterMC.Common.CGraphic.HudHandler.CLEAR_GPS_ROUTE();
                }
                // The death voiceline is left running through the fade; any other clip is stopped
                // and cleared.
                if (missionAudio != null && missionAudio.SoundLocation != "./scripts/TGGAssets/Voicelines/HeistMission104/HM104_RockDied.wav")
                {
                    if (missionAudio != null)
                    {
                        missionAudio.Stop();
                        missionAudio = null;
                    }
                }

                Audios.Stop_Music_Event();

                // The shard object is only needed to show the message, so the reference is dropped
                // right after Shard_In.
                missionShard = new MissionShard(false);
                missionShard.Shard_In("THE PODIUM GIFT LIFT", failReason, 0, 0.3f);
                missionShard = null;
                // The fade and one-second wait complete before EndMission, so cleanup deletes
                // entities on a black screen.
                Screen.FadeOut(1000);
                Wait(1000);
                // Failed is set before EndMission so the base mission sees the failure when it
                // ends.
                Failed = true;
                EndMission(true);

                // Garage door sounds with a 2.5 second gap play while the screen is dark, followed
                // by a simulated forward walk.
                Audios.PlaySoundFrontend(-1, "Garage_Door_Open", "GTAO_Script_Doors_Faded_Screen_Sounds", true);
                Wait(2500);
                Audios.PlaySoundFrontend(-1, "Garage_Door_Close", "GTAO_Script_Doors_Faded_Screen_Sounds", true);
                Players.ResetPlayerInputGait();
                Players.SimulatePlayerInputGait(1.0f, 2000, 0f, true, false);
                Peds.ForcePedMotionState(Game.Player.Character, Peds.MotionStates.Walk, false, 0, false);

                // make garage interior present again
                GarageBusinessInterior.LoadGarageInterior();

                // The duffel bag and movement clipset from the mission are removed before the
                // player reappears.
                Peds.GetPedDuffelBagOff(Game.Player.Character);
                Peds.ResetPedMovementClipset(Game.Player.Character, 0f);

                Wait(4000);
                Screen.FadeIn(1000);
                // Puts the player at the fixed garage position and heading, then repeats the
                // simulated walk so they appear to step in.
                Players.SetPlayerPos(1211.244f, -3252.333f, -49.99777f, 87.21058f);
                Players.ResetPlayerInputGait();
                Players.SimulatePlayerInputGait(1.0f, 2000, 0f, true, false);
                Peds.ForcePedMotionState(Game.Player.Character, Peds.MotionStates.Walk, false, 0, false);

                Wait(1000);
                Screen.FadeIn(1000);
            }
        }

        /// <summary>
        /// Cleanup runs before Complete is set and before the base EndMission, so the mission's own
        /// objects are gone by the time the base logic runs.
        /// </summary>
        public override void EndMission(bool complete)
        {
            MissionCleanup();
            Complete = complete;
            base.EndMission(complete);
        }

        #region Custom Methods
        // wait
        public void Wait(int waitTime)
        {
            // Blocks this script for the given milliseconds while the game keeps running;
            // FailControl uses it to pace its fades and sounds.
            Script.Wait(waitTime);
        }

        /// <summary>
        /// Restores the global settings changed by the mission, then releases sounds, routes, audio
        /// banks, ropes, the relationship group, props and entities. Each field is checked before
        /// release and reset after, so calling it again finds nothing left to free.
        /// </summary>
        public unsafe void MissionCleanup()
        {
            // Five is the highest wanted level, so this lifts the mission's wanted cap.
            MaxWantedLevel = 5;

            GangHassle(true);
            Respawn.SetRespawnStat(true);
            Audio.SetAudioFlag(AudioFlags.WantedMusicDisabled, false);
            Audio.SetAudioFlag(AudioFlags.DisableFlightMusic, false);
            HudHandler.Set_Fake_Wanted_Level(0);
            Players.SetPoliceRadarBlips(true);
            Players.SetDispatchCopsForPlayer(true);
            Graphics.TogglePausedRenderphases(true);
            Graphics.ForceGroundSnowPass(false);
            // Remove face
            if (PedOutfit.FaceGrabbed)
            {
                // The mask and outfit are removed only if the outfit helper recorded grabbing
                // them.
                PedOutfit.MaskOFF(Game.Player.Character);
            }
            if (PedOutfit.OutfitGrabbed)
            {
                PedOutfit.OutfitOFF(Game.Player.Character);
            }

            // Turns off the persistent casino alarm ambient zone.
            Audios.SetAmbientZoneStatePersistent("AZ_H3_Casino_Alarm_Zone_02_Interior", false, true);

            if (DoorSID != -1)
            {
                Audios.StopSound(DoorSID);
                Audios.ReleaseSoundId(DoorSID);
                DoorSID = -1;
            }

            if (DoorSID2 != -1)
            {
                Audios.StopSound(DoorSID2);
                Audios.ReleaseSoundId(DoorSID2);
                DoorSID2 = -1;
            }

            if (AlarmSID != -1)
            {
                Audios.StopSound(AlarmSID);
                Audios.ReleaseSoundId(AlarmSID);
                AlarmSID = -1;
            }

            // Patrol routes are deleted by name, one for each of the three guard routes.
            Tasks.DeletePatrolRoute("miss_Guard01");
            Tasks.DeletePatrolRoute("miss_Guard02");
            Tasks.DeletePatrolRoute("miss_Guard03");
            Audios.ReleaseNamedScriptAudioBank("DLC_CM2022/CM2022_FREEMODE_01");
            Audios.ReleaseNamedScriptAudioBank("SCRIPT/ALARM_KLAXON_05");

            // Each of the four rappel ropes is deleted only if it still exists, and rope textures
            // are unloaded after each deletion.
            if (Physics.DoesRopeExist(RappelRope))
            {
                Physics.DeleteRope(RappelRope);
                Physics.RopeUnloadTextures();
            }
            if (Physics.DoesRopeExist(RappelRope2))
            {
                Physics.DeleteRope(RappelRope2);
                Physics.RopeUnloadTextures();
            }
            if (Physics.DoesRopeExist(RappelRope3))
            {
                Physics.DeleteRope(RappelRope3);
                Physics.RopeUnloadTextures();
            }
            if (Physics.DoesRopeExist(RappelRope4))
            {
                Physics.DeleteRope(RappelRope4);
                Physics.RopeUnloadTextures();
            }

            // Delete Relationship Group
            if (Peds.DoesRelationshipGroupExist((Hash)AiTeam))
            {
                // The group hash from AiTeam is removed only if the group still exists.
                Peds.RemoveRelationshipGroup((Hash)AiTeam);
            }

            ClearGuardsList();
            Objects.DeletePropsList(Scenery);

            // Delete Animation ID
            if (AnimID != 0)
            {
                // A nonzero AnimID marks a synchronized scene still held; ownership is taken and
                // the id reset to 0.
                Peds.TakeOwnershipOfSynchronizedScene(AnimID);
                AnimID = 0;
            }

            // Each mission entity is deleted and its field nulled, so later null checks, such as
            // those in FailControl and SpawnControl, treat it as gone.
            if (Vivian != null)
            {
                Vivian.Delete();
                Vivian = null;
            }
            if (Yeti != null)
            {
                Yeti.Delete();
                Yeti = null;
            }
            if (Gooch != null)
            {
                Gooch.Delete();
                Gooch = null;
            }
            if (Cruel != null)
            {
                Cruel.Delete();
                Cruel = null;
            }
            if (Crate != null)
            {
                Crate.Delete();
                Crate = null;
            }
            if (accessCard != null)
            {
                accessCard.Delete();
                accessCard = null;
            }
            if (PostOpVan != null)
            {
                PostOpVan.Delete();
                PostOpVan = null;
            }
            if (DR1 != null)
            {
                DR1.Delete();
                DR1 = null;
            }
            if (missionBlip != null)
            {
                missionBlip.Delete();
                missionBlip = null;
                HudHandler.CLEAR_GPS_ROUTE();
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

            // The shard, shard wall and cutscene helpers each get Cleanup when present; the
            // voiceline is stopped and its field cleared.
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
        }
        #endregion
    }
}
