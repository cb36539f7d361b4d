/*
 * Runs a vehicle-import business mission on top of the Mission base class. StartMission picks an
 * Adder as the vehicle and sets the respawn point. It also clears and caps the wanted level, turns
 * off gang hassle and two music flags, and starts one of three random intro music events.
 * UpdateMission step 0 fades out, leaves the business computer, walks the player out and shows the
 * mission shard. UpdateStats runs the spawn and fail checks and applies the density multipliers
 * each frame. EndMission cleans up and restores what StartMission changed before handing over to
 * the base.
 */
using CruelMasterMC.Common.CAudio;
using CruelMasterMC.Common.CCutscene;
using CruelMasterMC.Common.CGraphic;
using CruelMasterMC.Common.CMath;
using CruelMasterMC.Common.CVehicle;
using GTA;
using GTA.Native;
using GTA.UI;

namespace TheGoochGarage.GarageBusiness.Missions
{
    public class BusinessMissionTemplate : Mission
    {
        /// <summary>
        /// Step index read by UpdateMission, SpawnControl and FailControl.
        /// </summary>
        public int MissionCase = 0;
        public int AnimID = 0;
        /// <summary>
        /// Picked once when the mission object is constructed.
        /// </summary>
        public int RandomLocation = Maths.GetRandomIntInRange(0, 3);

        /// <summary>
        /// Relationship group for AI, created at construction; playersTeam holds the hash of the
        /// PLAYER group name.
        /// </summary>
        public int AiTeam = World.AddRelationshipGroup("aiteam").Hash;
        public int playersTeam = Function.Call<int>(Hash.GET_HASH_KEY, "PLAYER");

        public VehicleComputerData VehicleData = null;

        public Blip missionBlip;
        public Vehicle missionVehicle;
        public Camera CutsceneCam;
        public Camera CutsceneCam2;

        public MissionShard missionShard = null;
        public MissionShardWall missionShardWall = null;
        public CutsceneCreation missionCutscene = null;
        public SoundPlayerEx missionAudio = null;

        public override void StartMission()
        {
            base.StartMission();

            // Describes the import vehicle; its Name is used in the mission shard text.
            VehicleData = new VehicleComputerData("Adder", 500000, "", "", 0, BusinessComputerScaleform.SetVehicleState.VS_ACQUIRED, false, VehicleHash.Adder);

            Respawn.playerSpawn = Respawn.SpawnHere(new Vector4[] { new Vector4(-1290.512f, -796.658f, 16.59339f, 132.5893f) });
            Game.Player.WantedLevel = 0;
            MaxWantedLevel = 0;
            Audio.SetAudioFlag(AudioFlags.WantedMusicDisabled, true);
            Audio.SetAudioFlag(AudioFlags.DisableFlightMusic, true);
            Mission.GangHassle(false);
            Respawn.SetRespawnStat(false);

            // One of three intro music events is chosen at random, then the idle and
            // medium-intensity events follow.
            switch (Maths.GetRandomIntInRange(0, 3))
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
            }
            Audios.TRIGGER_MUSIC_EVENT("MPSUM2_EXEC_IDLE");
            Audios.TRIGGER_MUSIC_EVENT("MPSUM2_EXEC_MED_INTENSITY");
        }

        public override void UpdateMission()
        {
            base.UpdateMission();
            switch (MissionCase)
            {
                case 0:
                    // Screen goes dark before the computer is closed and the player moved, so the
                    // teleport is hidden.
                    Screen.FadeOut(1000);
                    BusinessComputerScaleform.DrawComputerTimed(1000);
                    BusinessComputer.ExitComputer();
                    Function.Call(Hash.PLAY_SOUND_FRONTEND, -1, "Garage_Door_Close", "GTAO_Script_Doors_Faded_Screen_Sounds", true);

                    Wait(5000);
                    // The player is placed just outside and made to walk forward for 2000 ms, so
                    // he is already walking as the screen fades back in.
                    CruelMasterMC.Common.CPlayer.Players.SetPlayerPos(-1286.606f, -793.6342f, 16.59347f, 128.8591f);
                    CruelMasterMC.Common.CPlayer.Players.ResetPlayerInputGait();
                    CruelMasterMC.Common.CPlayer.Players.SimulatePlayerInputGait(1f, 2000, 0f, true, false);
                    CruelMasterMC.Common.CPed.Peds.ForcePedMotionState(Game.Player.Character, CruelMasterMC.Common.CPed.Peds.MotionStates.MotionState_Walk, false, CruelMasterMC.Common.CPed.Peds.ExitStates.NoExit);

                    Screen.FadeIn(1000);

                    Wait(1000);
                    missionShard = new MissionShard();
                    missionShard.Shard_In("VEHICLE IMPORT", $"Import the {VehicleData.Name}.", 0, 0.3f);
                    // The shard reference is dropped once shown, so MissionCleanup only touches a
                    // shard that is still held.
                    missionShard = null;
                    // Moving to step 1 ensures this one-time exit block does not run again.
                    MissionCase = 1;
                    break;
            }
        }

        /// <summary>
        /// Density multipliers and the max wanted level only hold for one frame, so they are
        /// reapplied on every stats update.
        /// </summary>
        public override void UpdateStats()
        {
            base.UpdateStats();
            SpawnControl();
            FailControl();
            CruelMasterMC.Common.CPlayer.Players.SetMaxWantedLevel(MaxWantedLevel);
            CruelMasterMC.Common.CPed.Peds.SetPedDensityMultiplierThisFrame(PedDensityMultiplier);
            CruelMasterMC.Common.CVehicle.Vehicles.SetVehicleDensityMultiplierThisFrame(VehicleDensityMultiplier);
            CruelMasterMC.Common.CVehicle.Vehicles.SetRandomVehicleDensityMultiplierThisFrame(RandomVehicleDensityMultiplier);
            CruelMasterMC.Common.CVehicle.Vehicles.SetParkedVehicleDensityMultiplierThisFrame(ParkedVehicleDensityMultiplier);
            CruelMasterMC.Common.CVehicle.Vehicles.SetAmbientVehicleRangeMultiplierThisFrame(AmbientVehicleDensityMultiplier);
        }

        /// <summary>
        /// Keeps the respawn point at the garage while the mission is in step 0.
        /// </summary>
        public void SpawnControl()
        {
            switch (MissionCase)
            {
                case 0:
                    Respawn.playerSpawn = Respawn.SpawnHere(new Vector4[] { new Vector4(-1290.512f, -796.658f, 16.59339f, 132.5893f) });
                    break;
            }
        }

        public void FailControl()
        {
            // Empty means no failure; any case that sets a message sends the mission down the fail
            // path below.
            string failMSG = "";
            switch (MissionCase)
            {
                default:
                case 0:
                    break;
            }

            // Fail path: clears the blip and GPS route, stops the music, shows the failure shard,
            // then ends the mission behind a fade.
            if (failMSG != "")
            {
                if (missionBlip != null) { missionBlip.Delete(); missionBlip = null; HudHandler.CLEAR_GPS_ROUTE(); }
                Audios.Stop_Music_Event();
                missionShard = new MissionShard();
                missionShard.Shard_In("VEHICLE IMPORT FAILED", failMSG, 0, 0.3f);
                missionShard = null;
                Screen.FadeOut(1000);
                Wait(1000);
                Failed = true;
                EndMission(true);
                Wait(1000);
                Screen.FadeIn(1000);
            }
        }

        /// <summary>
        /// Cleanup runs before the base EndMission so mission entities and settings are restored
        /// first.
        /// </summary>
        public override void EndMission(bool complete)
        {
            MissionCleanup();
            Complete = complete;
            base.EndMission(complete);
        }

        public void Wait(int waitTime) => Script.Wait(waitTime);

        /// <summary>
        /// Undoes StartMission's settings, with max wanted level back to 5, and deletes or stops
        /// each mission object that is still held.
        /// </summary>
        public void MissionCleanup()
        {
            MaxWantedLevel = 5;
            Mission.GangHassle(true);
            Respawn.SetRespawnStat(true);
            Audio.SetAudioFlag(AudioFlags.WantedMusicDisabled, false);
            Audio.SetAudioFlag(AudioFlags.DisableFlightMusic, false);
            if (AnimID != 0) { CruelMasterMC.Common.CPed.Peds.TakeOwnershipOfSynchronizedScene(AnimID); AnimID = 0; }
            if (missionBlip != null) { missionBlip.Delete(); missionBlip = null; HudHandler.CLEAR_GPS_ROUTE(); }
            if (missionVehicle != null) { missionVehicle.Delete(); missionVehicle = null; }
            if (CutsceneCam != null) { CutsceneCam.Delete(); CutsceneCam = null; }
            if (CutsceneCam2 != null) { CutsceneCam2.Delete(); CutsceneCam2 = null; }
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
    }
}
