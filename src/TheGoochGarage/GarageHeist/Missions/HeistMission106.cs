/*
 * Runs a single heist-prep mission as a state machine on MissionCase. Case 0 moves the player out
 * of the heist table, and case 1 waits for the Mirror Park zone before SpawnSwatZone places three
 * SWAT vans and hides the bag and card props on one randomly chosen van. Cases 2 to 5 then lead
 * the player to search the area, check the vans, steal the chosen one under a wanted level and
 * deliver it to the garage. UpdateMission, SpawnControl and FailControl all share the SwatVans
 * list and the RandomSwatVan index, and FailControl ends the mission if that van is destroyed.
 * EndMission always runs MissionCleanup before handing over to the base class.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using CruelMasterMC.Common.CAudio;
using CruelMasterMC.Common.CCutscene;
using CruelMasterMC.Common.CDEBUG;
using CruelMasterMC.Common.CGraphic;
using CruelMasterMC.Common.CMath;
using CruelMasterMC.Common.CPed;
using CruelMasterMC.Common.CPlayer;
using CruelMasterMC.Common.CVehicle;
using CruelMasterMC.Common.CWeapon;
using CruelMasterMC.Common.CZone;
using GTA;
using GTA.Math;
using GTA.Native;
using GTA.UI;
using LemonUI.TimerBars;
using TheGoochGarage.CashGrabs;
using TheGoochGarage.GarageBusiness;

namespace TheGoochGarage.GarageHeist.Missions
{
    public class HeistMission106 : Mission
    {
        #region Variables
        //-Mission Specific Variables-//
        public int MissionCase = 0;
        /// <summary>
        /// MissionCleanup takes ownership of the synchronized scene with this id only when it is
        /// non-zero, then resets it to 0.
        /// </summary>
        public int AnimID = 0;
        /// <summary>
        /// Picked once when the mission object is built; SpawnSwatZone has van sets only for 0, 1
        /// and 2, and any other value leaves SwatVans empty.
        /// </summary>
        public int RandomLocation = Maths.GetRandomIntInRange(0, 3);
        /// <summary>
        /// Re-rolled in SpawnSwatZone against the real list size, after which it is the index of
        /// the van carrying the card for cases 2 to 5, SpawnControl and FailControl.
        /// </summary>
        public int RandomSwatVan = Maths.GetRandomIntInRange(0, 3);
        /// <summary>
        /// Relationship group created with the mission object; MissionCleanup removes it if it
        /// still exists.
        /// </summary>
        public int AiTeam = World.AddRelationshipGroup("aiteam").Hash;
        /// <summary>
        /// Hash of the "PLAYER" name computed through the GET_HASH_KEY native.
        /// </summary>
        public int playersTeam = Function.Call<int>(Hash.GET_HASH_KEY, "PLAYER");
        /// <summary>
        /// Filled by SpawnSwatZone and emptied by ClearSwatVanList; RandomSwatVan is only
        /// meaningful while this list holds the vans it was rolled against.
        /// </summary>
        public List<SwatVanCheck> SwatVans = new List<SwatVanCheck>();
        /// <summary>
        /// Each of these is set back to null right after use, so MissionCleanup only stops or
        /// cleans up what is still active.
        /// </summary>
        public MissionShard missionShard = null;
        public CutsceneCreation missionCutscene = null;
        public SoundPlayerEx missionAudio = null;

        //-Entities-/
        public Prop ValetBag;
        /// <summary>
        /// Both props are attached to the chosen van in SpawnSwatZone and deleted in
        /// MissionCleanup.
        /// </summary>
        public Prop AccessCard;

        //-Blips-//
        public Blip missionBlip;

        //-Cameras-//
        public Camera CutsceneCam;
        #endregion

        #region Functions
        /// <summary>
        /// Disposes every non-null entry before clearing, so a respawn or cleanup never leaves vans
        /// from an earlier spawn behind; on an empty list it does nothing.
        /// </summary>
        public void ClearSwatVanList()
        {
            if (SwatVans.Count > 0)
            {
                foreach (SwatVanCheck Vehicle in SwatVans)
                {
                    if (Vehicle != null) { Vehicle.Dispose(); }
                }
                SwatVans.Clear();
            }
        }
        /// <summary>
        /// The Vector4 is handed to SwatVanCheck unchanged; the W values in SpawnSwatZone range
        /// from about 33 to 175.
        /// </summary>
        public void AddSwatVanToList(Vector4 pos)
        {
            SwatVanCheck Vehicle = new SwatVanCheck(pos);
            SwatVans.Add(Vehicle);
        }
        /// <summary>
        /// Rebuilds the van set for RandomLocation and marks one van as the correct one; it blocks
        /// with Wait(0) until both props exist, so it must run from the script thread.
        /// </summary>
        public void SpawnSwatZone()
        {
            //-Cleanup List- //
            ClearSwatVanList();
            //-Add Entities To List-//
            #region Loot Spawns
            switch (RandomLocation)
            {
                // Each location spawns exactly three vans, so the re-roll below always picks from
                // three entries when a location matches.
                case 0:
                    AddSwatVanToList(new Vector4(1007.095f, -562.6351f, 58.85462f, 83.20363f));
                    AddSwatVanToList(new Vector4(1025.361f, -570.2699f, 58.13448f, 33.96333f));
                    AddSwatVanToList(new Vector4(1022.757f, -559.7426f, 58.55165f, 116.4331f));
                    break;
                case 1:
                    AddSwatVanToList(new Vector4(1274.822f, -657.5374f, 66.34327f, 115.5044f));
                    AddSwatVanToList(new Vector4(1284.102f, -658.5035f, 65.82397f, 45.90782f));
                    AddSwatVanToList(new Vector4(1278.03f, -645.1181f, 66.67005f, 135.7486f));
                    break;
                case 2:
                    AddSwatVanToList(new Vector4(875.674f, -596.8919f, 56.78281f, 141.9672f));
                    AddSwatVanToList(new Vector4(879.8508f, -585.9102f, 56.05822f, 174.9746f));
                    AddSwatVanToList(new Vector4(891.6829f, -591.947f, 56.09214f, 128.6672f));
                    break;
            }

            // Guards the empty case: with no vans, no correct van is marked and no props are
            // created.
            if (SwatVans.Count > 0)
            {
                // The chosen entry alone gets CorrectVan = true; the other two act as decoys to be
                // searched.
                RandomSwatVan = Maths.GetRandomIntInRange(0, SwatVans.Count);
                SwatVans[RandomSwatVan].CorrectVan = true; 
                // Prop creation is retried once per frame until it returns non-null, because the
                // model may still be loading on the first attempt.
                ValetBag = World.CreatePropNoOffset(GTA5DEBUG.RequestModel(-782846900), SwatVans[RandomSwatVan].SwatVan.Position, false);
                while (ValetBag == null) { Wait(0); ValetBag = World.CreatePropNoOffset(GTA5DEBUG.RequestModel(-782846900), SwatVans[RandomSwatVan].SwatVan.Position, false); }
                // The offset is in the van's local space, so the bag sits 2.75 units back along
                // the van's Y axis and 0.42 up, and it moves with the van.
                ValetBag.AttachTo(SwatVans[RandomSwatVan].SwatVan, new Vector3(0, -2.75f, 0.42f), new Vector3(0f, 0f, 0f));

                AccessCard = World.CreatePropNoOffset(GTA5DEBUG.RequestModel("m23_2_prop_m32_accesscard_01a"), SwatVans[RandomSwatVan].SwatVan.Position, false);
                while (AccessCard == null) { Wait(0); AccessCard = World.CreatePropNoOffset(GTA5DEBUG.RequestModel("m23_2_prop_m32_accesscard_01a"), SwatVans[RandomSwatVan].SwatVan.Position, false); }
                // The card is placed 0.25 to the side and slightly further back and higher than
                // the bag, so the two sit together in the same spot.
                AccessCard.AttachTo(SwatVans[RandomSwatVan].SwatVan, new Vector3(0.25f, -2.93f, 0.44f), new Vector3(0f, 0f, 0f));
            }
            #endregion
        }
        #endregion
        #region Mission Start
        public override void StartMission()
        {
            base.StartMission();
        }
        #endregion
        #region Mission Update 
        /// <summary>
        /// Each case either finishes a blocking sequence and sets the next MissionCase, or checks a
        /// condition and returns so it can be checked again on the next update.
        /// </summary>
        public override void UpdateMission()
        {
            base.UpdateMission();
            switch (MissionCase)
            {
                #region Case 0
                // This case runs in one pass, with five seconds spent behind a black screen while
                // the player is moved outside the garage.
                case 0:
                    Screen.FadeOut(1000);
                    HeistTableScaleform.DrawTableTimed(1000);
                    HeistTable.ExitTable();
                    // MaxWantedLevel is reapplied in every UpdateStats, so police stay off until
                    // case 4 raises the cap to 4.
                    Game.Player.WantedLevel = 0;
                    MaxWantedLevel = 0;
                    Audio.SetAudioFlag(AudioFlags.WantedMusicDisabled, true);
                    Audio.SetAudioFlag(AudioFlags.DisableFlightMusic, true);
                    Mission.GangHassle(false);
                    // Respawns and gang hassle are switched off for the mission and switched back
                    // on only in MissionCleanup.
                    Respawn.SetRespawnStat(false);
                    Audios.PlaySoundFrontend(-1, "Garage_Door_Close", "GTAO_Script_Doors_Faded_Screen_Sounds");
                    Audios.TRIGGER_MUSIC_EVENT("CH_IDLE_START");
                    Audios.TRIGGER_MUSIC_EVENT("MPSUM2_EXEC_MED_INTENSITY");
                    Wait(5000);
                    Peds.GetPedDuffelBagOff(Game.Player.Character);
                    Players.SetPlayerPos(-1286.606f, -793.6342f, 16.59347f, 128.8591f);
                    Players.ResetPlayerInputGait();
                    Players.SimulatePlayerInputGait(1.0f, 2000, 0, true, false);
                    Peds.ForcePedMotionState(Game.Player.Character, Peds.MotionStates.MotionState_Walk);
                    Screen.FadeIn(1000);
                    Wait(1000);
                    missionShard = new MissionShard(false);
                    missionShard.Shard_In("HEIST PREP", "Access Card", 0, 0.3f);
                    // The shard is dropped straight after Shard_In, so MissionCleanup has no shard
                    // left to clean up.
                    missionShard = null;
                    missionAudio = new SoundPlayerEx("./scripts/TGGAssets/Voicelines/HeistMission106/HM106_01.wav");
                    missionAudio.PlayAsync();
                    // Blocks the mission until the voice line ends; it is then stopped and cleared
                    // so that MissionCleanup or FailControl does not stop it again.
                    while (!missionAudio.Finished) { Wait(0); }
                    if (missionAudio != null)
                    {
                        missionAudio.Stop();
                        missionAudio = null;
                    }
                    MissionCase = 1;
                    break;
                #endregion
                #region Case 1
                case 1:
                    // The first update only creates the blip; the subtitle and zone check start on
                    // the following update.
                    if (missionBlip == null) { missionBlip = HudHandler.CreateMissionBlip(new Vector3(1144.051f, -512.5031f, 64.67245f), BlipSprite.Standard, BlipColor.Yellow); }
                    else
                    {
                        HudHandler.ShowSubtitle("Go to ~y~Mirror Park.~w~");
                        // The check needs an exact zone-name match of "MIRR"; the vans spawn only
                        // here, once the player is inside that zone.
                        if (Zones.GetNameOfZone(Game.Player.Character.Position) == "MIRR")
                        {
                            missionBlip.Delete();
                            missionBlip = null;
                            HudHandler.CLEAR_GPS_ROUTE();
                            SpawnSwatZone();
                            missionAudio = new SoundPlayerEx("./scripts/TGGAssets/Voicelines/HeistMission106/HM106_02.wav");
                            missionAudio.PlayAsync();
                            while (!missionAudio.Finished) { Wait(0); }
                            if (missionAudio != null)
                            {
                                missionAudio.Stop();
                                missionAudio = null;
                            }
                            MissionCase = 2;
                        }
                        else { }
                    }
                    break;
                #endregion
                #region Case 2
                // As in case 1, the area blip is created on one update and the distance check
                // starts on the next.
                case 2:
                    if (missionBlip == null)
                    {
                        // Around(50f) offsets the centre 50 units from the chosen van in a random
                        // direction, so the van falls inside the 100-unit circle without marking
                        // its exact spot.
                        missionBlip = HudHandler.AddBlipForRadius(SwatVans[RandomSwatVan].SwatVan.Position.Around(50f), 100f);
                        while (missionBlip == null) { Wait(0); }
                        missionBlip.Color = BlipColor.Yellow;
                        missionBlip.Name = "Search Area";
                        missionBlip.IsShortRange = true;
                        missionBlip.IsHiddenOnLegend = true;
                        missionBlip.DisplayType = BlipDisplayType.BothMapNoSelectable;
                    }
                    else
                    {
                        HudHandler.ShowSubtitle("Find the ~y~Valet's Home.~w~");
                        HudHandler.BlipRadiusControl(missionBlip, 100f);
                        // Only the distance to the correct van counts; getting within 30 units of
                        // a decoy does not advance the mission.
                        if (Game.Player.Character.Position.DistanceTo(SwatVans[RandomSwatVan].SwatVan.Position) < 30f)
                        {
                            missionBlip.Delete();
                            missionBlip = null;
                            HudHandler.CLEAR_GPS_ROUTE();
                            if (SwatVans.Count > 0)
                            {
                                // Every van gets the same blue blip, so the player cannot tell
                                // from the map which one holds the card.
                                foreach (SwatVanCheck Vehicle in SwatVans.ToList())
                                {
                                    if (Vehicle != null && Vehicle.SwatVan != null)
                                    {
                                        Vehicle.SetVanBlip((BlipSprite)800, BlipColor.Blue, "Swat Van", 1f, true, BlipDisplayType.Default);
                                    }
                                }
                            }
                            Audios.TRIGGER_MUSIC_EVENT("MP_MC_TUNER_DRIVING");
                            MissionCase = 3;
                        }
                        else { }
                    }
                    break;
                #endregion
                #region Case 3
                // Every van is updated on each pass, but only the correct van's CanCheck turning
                // false moves the mission on, whatever the decoys report.
                case 3:
                    HudHandler.ShowSubtitle("Search the ~b~Swat Vans~w~ for the ~g~Access Card.~w~");
                    if (SwatVans.Count > 0)
                    {
                        foreach (SwatVanCheck Vehicle in SwatVans.ToList())
                        {
                            if (Vehicle != null)
                            {
                                Vehicle.Update();
                            }
                        }
                        if (SwatVans[RandomSwatVan].SwatVan != null && !SwatVans[RandomSwatVan].CanCheck)
                        {
                            // All van blips are removed first, so the green card blip below is the
                            // only van marker left.
                            foreach (SwatVanCheck Vehicle in SwatVans.ToList())
                            {
                                if (Vehicle != null)
                                {
                                    if (Vehicle.SwatVan != null)
                                    {
                                        if (Vehicle.SwatVanBlip != null)
                                        {
                                            Vehicle.SwatVanBlip.Delete();
                                            Vehicle.SwatVanBlip = null;
                                        }
                                    }
                                }
                            }
                            SwatVans[RandomSwatVan].SetVanBlip((BlipSprite)850, BlipColor.Green, "Access Card", 1f, false, BlipDisplayType.Default);
                            // The blip flashes every 250 ms and stops after 4000 ms.
                            HudHandler.SetBlipFlashes(SwatVans[RandomSwatVan].SwatVanBlip, true);
                            HudHandler.SetBlipFlashInterval(SwatVans[RandomSwatVan].SwatVanBlip, 250);
                            HudHandler.SetBlipFlashTimer(SwatVans[RandomSwatVan].SwatVanBlip, 4000);
                            HudHandler.FlashMinimapDisplay();
                            missionAudio = new SoundPlayerEx("./scripts/TGGAssets/Voicelines/HeistMission106/HM106_03.wav");
                            missionAudio.PlayAsync();
                            while (!missionAudio.Finished) { Wait(0); }
                            if (missionAudio != null)
                            {
                                missionAudio.Stop();
                                missionAudio = null;
                            }
                            // The van is made enterable and its sirens are unmuted only after the
                            // voice line has finished.
                            SwatVans[RandomSwatVan].SwatVan.LockStatus = VehicleLockStatus.CanBeBrokenInto;
                            Audios.SetVehicleHasMutedSirens(SwatVans[RandomSwatVan].SwatVan, false);
                            MissionCase = 4;
                        }
                        else { }
                    }
                    else { }
                    break;
                #endregion
                #region Case 4
                // Nothing happens until the player sits in the correct van; any other vehicle is
                // ignored.
                case 4:
                    if (SwatVans[RandomSwatVan].SwatVan != null)
                    {
                        HudHandler.ShowSubtitle("Steal the ~b~Swat Van.~w~");
                        if (Game.Player.Character.CurrentVehicle != null)
                        {
                            if (Game.Player.Character.CurrentVehicle == SwatVans[RandomSwatVan].SwatVan)
                            {
                                // The field and the live cap are both set to 4, because
                                // UpdateStats reapplies MaxWantedLevel every time and would
                                // otherwise undo this.
                                MaxWantedLevel = 4;
                                Players.SetMaxWantedLevel(4);
                                Players.SetPlayerWantedLevel(4);
                                Players.SetPlayerWantedLevelNow();
                                Audios.TRIGGER_MUSIC_EVENT("MP_MC_TUNER_ACTION");
                                MissionCase = 5;
                            }
                            else { }
                        }
                        else { }
                    }
                    else { }
                    break;
                #endregion
                #region Case 5
                // There are three branches: in the van with no wanted level the player delivers;
                // in the van while wanted the player must lose the cops; out of the van the player
                // must re-enter it.
                case 5:
                    if (SwatVans[RandomSwatVan].SwatVan != null)
                    {
                        if (Game.Player.Character.CurrentVehicle != null)
                        {
                            if (Game.Player.Character.CurrentVehicle == SwatVans[RandomSwatVan].SwatVan)
                            {
                                if (Game.Player.WantedLevel == 0)
                                {
                                    // If the music event reports false, it is triggered a second
                                    // time; this runs on every update while in this branch.
                                    if (!Audios.TRIGGER_MUSIC_EVENT("FIXER_MED_INTENSITY")) { Audios.TRIGGER_MUSIC_EVENT("FIXER_MED_INTENSITY"); }
                                    HudHandler.ShowSubtitle("Deliver the ~b~Swat Van~w~ to the ~y~Gooch Garage.~w~");
                                    // The van's own blip is hidden with alpha 0 while the player
                                    // drives it, and the branches below show it again at 255 once
                                    // the player leaves the van.
                                    if (SwatVans[RandomSwatVan].SwatVanBlip != null)
                                    {
                                        SwatVans[RandomSwatVan].SwatVanBlip.Alpha = 0;
                                    }
                                    // The marker is drawn on every update because the draw call
                                    // does not persist between frames.
                                    HudHandler.DrawMissionMarker(new Vector3(-1286.902f, -793.8145f, 16.59329f), 30f, new Vector3(2.5f, 2.5f, 0.5f), Color.Yellow);
                                    // The blip is rebuilt here whenever it is null, which covers
                                    // the times the wanted or on-foot branches removed it.
                                    if (missionBlip == null)
                                    {
                                        missionBlip = HudHandler.CreateMissionBlip(new Vector3(-1286.902f, -793.8145f, 17.59329f), (BlipSprite)830, BlipColor.Yellow);
                                        missionBlip.Name = "The Gooch Garage";
                                    }
                                    // Delivery counts only when the vehicle is within 3 units of
                                    // the blip point, which lies 1 unit above the marker's Z.
                                    if (Game.Player.Character.CurrentVehicle.Position.DistanceTo(new Vector3(-1286.902f, -793.8145f, 17.59329f)) < 3.0f)
                                    {
                                        Audios.Stop_Music_Event();
                                        if (missionBlip != null)
                                        {
                                            missionBlip.Delete();
                                            missionBlip = null;
                                            HudHandler.CLEAR_GPS_ROUTE();
                                        }
                                        if (Game.Player.Character.CurrentVehicle != null)
                                        {
                                            // Stops the van over 5 units, waits out the 2000 ms
                                            // halt, and only then has the player leave it.
                                            Game.Player.Character.CurrentVehicle.BringToHalt(5.0f, 2000);
                                            Wait(2000);
                                            Game.Player.Character.Task.LeaveVehicle();
                                            Wait(1000);
                                        }
                                        missionShard = new MissionShard(false);
                                        missionShard.Shard_In("HEIST PREP COMPLETE", "Access Card Acquired.", 0, 0.3f);
                                        missionShard = null;
                                        // While the screen is faded out, the garage doors are
                                        // played, the interior is loaded, and the bag and clipset
                                        // are reset before the player is placed inside.
                                        Screen.FadeOut(1000);
                                        Wait(1000);
                                        Audios.PlaySoundFrontend(-1, "Garage_Door_Open", "GTAO_Script_Doors_Faded_Screen_Sounds");
                                        Wait(2500);
                                        Audios.PlaySoundFrontend(-1, "Garage_Door_Close", "GTAO_Script_Doors_Faded_Screen_Sounds");
                                        Players.ResetPlayerInputGait();
                                        Players.SimulatePlayerInputGait(1.0f, 2000, 0, true, false);
                                        Peds.ForcePedMotionState(Game.Player.Character, Peds.MotionStates.MotionState_Walk);
                                        GarageBusiness.GarageBusinessInterior.LoadGarageInterior();
                                        Peds.GetPedDuffelBagOff(Game.Player.Character);
                                        Peds.ResetPedMovementClipset(Game.Player.Character, 0f);
                                        Wait(4000);
                                        Screen.FadeIn(1000);
                                        Players.SetPlayerPos(1211.244f, -3252.333f, -49.99777f, 87.21058f);
                                        Players.ResetPlayerInputGait();
                                        Players.SimulatePlayerInputGait(1.0f, 2000, 0, true, false);
                                        Peds.ForcePedMotionState(Game.Player.Character, Peds.MotionStates.MotionState_Walk);
                                        // Marks this prep as done on the heist table and advances
                                        // the story before the mission ends as complete.
                                        HeistTable.Prep3 = true;
                                        Story.SetProgress();
                                        EndMission(true);
                                    }
                                    else { }
                                }
                                else
                                {
                                    // Removing the delivery blip while the player is wanted means
                                    // the route reappears, through the null check above, only
                                    // after the cops are lost.
                                    if (missionBlip != null)
                                    {
                                        missionBlip.Delete();
                                        missionBlip = null;
                                         HudHandler.CLEAR_GPS_ROUTE();
                                    }
                                    if (!Audios.TRIGGER_MUSIC_EVENT("FIXER_VEHICLE_ACTION")) { Audios.TRIGGER_MUSIC_EVENT("FIXER_VEHICLE_ACTION"); }
                                    HudHandler.ShowSubtitle("Lose the Cops.");
                                    if (SwatVans[RandomSwatVan].SwatVanBlip != null)
                                    {
                                        SwatVans[RandomSwatVan].SwatVanBlip.Alpha = 0;
                                    }
                                }
                            }
                            else
                            {
                                // The player is in a vehicle, but not the SWAT van.
                                if (!Audios.TRIGGER_MUSIC_EVENT("FIXER_VEHICLE_ACTION")) { Audios.TRIGGER_MUSIC_EVENT("FIXER_VEHICLE_ACTION"); }
                                HudHandler.ShowSubtitle("Enter the ~b~Swat Van.~w~");
                                if (missionBlip != null)
                                {
                                    missionBlip.Delete();
                                    missionBlip = null;
                                    HudHandler.CLEAR_GPS_ROUTE();
                                }
                                if (SwatVans[RandomSwatVan].SwatVanBlip != null)
                                {
                                    SwatVans[RandomSwatVan].SwatVanBlip.Alpha = 255;
                                }
                            }
                        }
                        else
                        {
                            // The player is on foot.
                            if (!Audios.TRIGGER_MUSIC_EVENT("FIXER_GUNFIGHT")) { Audios.TRIGGER_MUSIC_EVENT("FIXER_GUNFIGHT"); }
                            HudHandler.ShowSubtitle("Enter the ~b~Swat Van.~w~");
                            if (missionBlip != null)
                            {
                                missionBlip.Delete();
                                missionBlip = null;
                                HudHandler.CLEAR_GPS_ROUTE();
                            }
                            if (SwatVans[RandomSwatVan].SwatVanBlip != null)
                            {
                                SwatVans[RandomSwatVan].SwatVanBlip.Alpha = 255;
                            }
                        }
                    }
                    else { }
                    break;
                    #endregion
            }
        }
        #endregion
        #region Mission Stats
        /// <summary>
        /// The cap and the density multipliers go through per-frame natives, so they are reapplied
        /// on every call; the checks in SpawnControl and FailControl run first.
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
        }
        /// <summary>
        /// Chooses the respawn point from the current MissionCase; when SwatVans is empty in cases
        /// 3 to 5, no new point is set.
        /// </summary>
        public void SpawnControl()
        {
            switch (MissionCase)
            {
                case 0:
                    // Before the vans exist, the player respawns at a fixed point beside the
                    // garage.
                    Respawn.playerSpawn = Respawn.SpawnHere(new Vector4 { X = -1290.512f, Y = -796.658f, Z = 16.59339f, W = 132.5893f });
                    break;
                case 1:
                case 2:
                {
                    Vector3 SpawnPos = Game.Player.Character.Position.Around(20f);
                    // A random point 20 units from the player, with Z taken from the ground height
                    // at that X and Y and a heading of 0.
                    Respawn.playerSpawn = Respawn.SpawnHere(new Vector4 { X = SpawnPos.X, Y = SpawnPos.Y, Z = World.GetGroundHeight(new Vector2(SpawnPos.X, SpawnPos.Y)), W = 0f });
                    break;
                }
                case 3:
                case 4:
                case 5:
                    if (SwatVans.Count > 0)
                    {
                        if (SwatVans[RandomSwatVan] != null && SwatVans[RandomSwatVan].SwatVan != null)
                        {
                            // Once the vans exist, the respawn is placed 20 units from the correct
                            // van and faces the same way as the van.
                            Vector3 SpawnPos2 = SwatVans[RandomSwatVan].SwatVan.Position.Around(20f);
                            Respawn.playerSpawn = Respawn.SpawnHere(new Vector4 { X = SpawnPos2.X, Y = SpawnPos2.Y, Z = World.GetGroundHeight(new Vector2(SpawnPos2.X, SpawnPos2.Y)), W = SwatVans[RandomSwatVan].SwatVan.Heading });
                        } 
                        else
                        {
                            // If the chosen van entry or its vehicle is null, the respawn falls
                            // back to a point around the player.
                            Vector3 SpawnPos = Game.Player.Character.Position.Around(20f);
                            Respawn.playerSpawn = Respawn.SpawnHere(new Vector4 { X = SpawnPos.X, Y = SpawnPos.Y, Z = World.GetGroundHeight(new Vector2(SpawnPos.X, SpawnPos.Y)), W = 0f });
                        }
                    }
                    break;
            }
        }
        /// <summary>
        /// From case 2 onward, the mission fails if the chosen van is dead; the decoy vans do not
        /// count.
        /// </summary>
        public void FailControl()
        {
            switch (MissionCase)
            {
                case 2:
                case 3:
                case 4:
                case 5:
                    if (SwatVans.Count > 0)
                    {
                        if (SwatVans[RandomSwatVan] != null)
                        {
                            if (SwatVans[RandomSwatVan].SwatVan != null && SwatVans[RandomSwatVan].SwatVan.IsDead)
                            {
                                if (missionBlip != null)
                                {
                                    missionBlip.Delete();
                                    missionBlip = null;
                                    HudHandler.CLEAR_GPS_ROUTE();
                                }
                                if (missionAudio != null)
                                {
                                    missionAudio.Stop();
                                    missionAudio = null;
                                }
                                // Removes the card blip here, before ClearSwatVanList disposes the
                                // van entries during cleanup.
                                if (SwatVans[RandomSwatVan].SwatVanBlip != null)
                                {
                                    SwatVans[RandomSwatVan].SwatVanBlip.Delete();
                                }
                                Audios.Stop_Music_Event();
                                missionShard = new MissionShard(false);
                                missionShard.Shard_In("HEIST PREP FAILED", "The Swat Van Was Destroyed", 0, 0.3f);
                                missionShard = null;
                                Screen.FadeOut(1000);
                                Wait(1000);
                                // Failed records the failure, and EndMission is still called with
                                // true, which becomes Complete.
                                Failed = true;
                                EndMission(true);
                                Wait(1000);
                                Screen.FadeIn(1000);
                            }
                        }
                    }
                    break;
            }
        }
        #endregion
        #region Mission End
        /// <summary>
        /// Cleanup runs before Complete is set and before the base class ends the mission, so every
        /// entity is already gone when the base class runs.
        /// </summary>
        public override void EndMission(bool complete)
        {
            MissionCleanup();
            Complete = complete;
            base.EndMission(complete);
        }

        /// <summary>
        /// Every blocking loop in this class yields through Script.Wait, letting the game keep
        /// running while the mission waits.
        /// </summary>
        public void Wait(int waitTime) => Script.Wait(waitTime);
        #endregion

        #region Mission Cleanup
        /// <summary>
        /// Restores the wanted cap to 5 and turns respawn, gang hassle and the music flags back on.
        /// Each owned resource is null-checked first, so cleanup works from any MissionCase,
        /// including before any vans have spawned.
        /// </summary>
        public void MissionCleanup()
        {
            MaxWantedLevel = 5;
            Mission.GangHassle(true);
            Respawn.SetRespawnStat(true);
            Audio.SetAudioFlag(AudioFlags.WantedMusicDisabled, false);
            Audio.SetAudioFlag(AudioFlags.DisableFlightMusic, false);

            // Removes the relationship group only if it still exists, so repeated cleanup does not
            // remove it twice.
            if (Peds.DoesRelationshipGroupExist((Hash)AiTeam)) { Peds.RemoveRelationshipGroup((Hash)AiTeam); }
            // Disposes the van entries before the props attached to them are deleted below.
            ClearSwatVanList();
            if (AnimID != 0)
            {
                Peds.TakeOwnershipOfSynchronizedScene(AnimID);
                AnimID = 0;
            }
            if (ValetBag != null)
            {
                ValetBag.Delete();
                ValetBag = null;
            }
            if (AccessCard != null)
            {
                AccessCard.Delete();
                AccessCard = null;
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
            // A shard or cutscene left here is cleaned up without its field being set to null.
            if (missionShard != null)
            {
                missionShard.Cleanup();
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
