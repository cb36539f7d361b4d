/*
 * Runs one vehicle-theft mission as a staged state machine: MissionCase decides what UpdateMission
 * does on each call, taking the player from the business computer to a tower, through a hacking
 * panel and a circuit minigame, into a garage interior loaded from XML, and back out to deliver
 * the vehicle. StartMission copies the selected vehicle record into VehicleData, and
 * VehicleDamageControl raises its DamagedValue, which feeds the value HUD, the fail check and the
 * payout. UpdateStats keeps spawn points, fail checks, density settings and door freezing in step
 * with the same stage number. Completion and failure both end through EndMission, which runs
 * MissionCleanup to delete what was spawned and undo StartMission's settings.
 */
using CruelMasterMC.Common;
using CruelMasterMC.Common.CAudio;
using CruelMasterMC.Common.CCutscene;
using CruelMasterMC.Common.CDEBUG;
using CruelMasterMC.Common.CEntity;
using CruelMasterMC.Common.CGraphic;
using CruelMasterMC.Common.CHackingMinigames;
using CruelMasterMC.Common.CMath;
using CruelMasterMC.Common.CPed;
using CruelMasterMC.Common.CPlayer;
using CruelMasterMC.Common.CTask;
using CruelMasterMC.Common.CVehicle;
using CruelMasterMC.Common.XmlClasses;
using GTA;
using GTA.Math;
using GTA.Native;
using LemonUI;
using LemonUI.Menus;
using LemonUI.Scaleform;
using System;
using System.Drawing;
using System.Windows.Forms;
using static CruelMasterMC.Common.CGraphic.HudHandler;
using static CruelMasterMC.Common.CMath.Maths;
using static CruelMasterMC.Common.CPed.Peds;
using static CruelMasterMC.Common.CPlayer.Players;
using static CruelMasterMC.Common.CTask.Tasks;
using static CruelMasterMC.Common.CEntity.Entities;
using static CruelMasterMC.Common.CVehicle.Vehicles;
using static TheGoochGarage.GarageBusiness.BusinessComputer;
using static TheGoochGarage.GarageBusiness.BusinessComputerScaleform;
using static TheGoochGarage.GarageBusiness.Respawn;
using static TheGoochGarage.GarageBusiness.GarageBusinessInterior;
using Control = GTA.Control;
using Font = System.Drawing.Font;
using Screen = GTA.UI.Screen;
using UI = GTA.UI;
using CGraphic = CruelMasterMC.Common.CGraphic;
using CAudio = CruelMasterMC.Common.CAudio;
using CPed = CruelMasterMC.Common.CPed;
using CVehicle = CruelMasterMC.Common.CVehicle;

namespace TheGoochGarage.GarageBusiness.Missions
{
    /// <summary>
    /// Stages run in order 0 through 6, and each stage sets MissionCase to the next one when its
    /// goal is met; stages 2, 3 and 6 block inside a single UpdateMission call while their scripted
    /// sequences play.
    /// </summary>
    public class BusinessMission10 : Mission
    {
        /// <summary>
        /// Current stage, 0 to 6; UpdateMission, SpawnControl, FailControl and
        /// GarageDoorLockControl all switch on it, so changing the numbering means changing all
        /// four.
        /// </summary>
        public int MissionCase = 0;
        /// <summary>
        /// Id of the latest synchronized scene in the hack sequence; 0 means none, which is what
        /// MissionCleanup checks before releasing it.
        /// </summary>
        public int AnimID = 0;
        public int RandomLocation = GetRandomIntInRange(0, 3);

        public int AiTeam = World.AddRelationshipGroup("aiteam").Hash;
        public int playersTeam = Function.Call<int>(Hash.GET_HASH_KEY, "PLAYER");

        /// <summary>
        /// Set in StartMission from SelectedVehicle; because this is a reference, the DamagedValue
        /// increments below land on that same object.
        /// </summary>
        public VehicleComputerData VehicleData = null;

        /// <summary>
        /// At most one stage blip exists at a time; every stage deletes it and sets it to null when
        /// leaving, so the next stage's null check creates its own blip on the following call.
        /// </summary>
        public Blip missionBlip = null;

        public Vehicle missionVehicle;

        public CruelMasterMC.Common.CGraphic.MissionShard missionShard = null;

        public CruelMasterMC.Common.CGraphic.MissionShardWall missionShardWall = null;

        public CruelMasterMC.Common.CCutscene.CutsceneCreation missionCutscene = null;

        public CruelMasterMC.Common.CAudio.SoundPlayerEx missionAudio = null;

        public Camera CutsceneCam = null;
        public Camera CutsceneCam2 = null;

        /// <summary>
        /// Spawned in stage 1 when the player nears the tower; its position and heading anchor the
        /// stage 2 blip, the slide target and all three hack scenes.
        /// </summary>
        public Prop HackPanel;

        /// <summary>
        /// Hidden phone prop attached to the right hand during the hack animations, made visible
        /// partway through the intro clip and deleted after the outro.
        /// </summary>
        public Prop HackPhone;

        public Vector3 EclipsePos = new Vector3(-793.3414f, 304.6995f, 85.70165f);

        /// <summary>
        /// Animation dictionary shared by the intro, loop and outro clips; LoadDict is called on it
        /// before the first scene starts.
        /// </summary>
        public const string HackAD = "anim@heists@humane_labs@emp@hack_door";

        /// <summary>
        /// Non-null only while the minigame is running in stage 2, so MissionCleanup only tears it
        /// down if the mission ends mid-hack.
        /// </summary>
        public CruelMasterMC.Common.CHackingMinigames.CircuitBreaker PanelHack;

        /// <summary>
        /// Game time in milliseconds until which the value HUD is drawn in red; each counted hit
        /// sets it 500 ms ahead.
        /// </summary>
        public int redTimer = 0;

        /// <summary>
        /// Freezes the garage door props within 20 units of the tower entrance during stage 2 and
        /// releases them in stage 3, after the hack; other stages leave them as they are. Because
        /// UpdateStats calls this on every update, door props that stream in later are also caught.
        /// </summary>
        public void GarageDoorLockControl()
        {
            if (MissionCase == 2)
            {
                var bGarageEastDoor = World.GetNearbyProps(new Vector3(-795.5529f, 313.8399f, 85.7013f), 20.0f, new Model[1] { "apa_prop_ss1_mpint_garage2" });
                for (var b = 0; b < bGarageEastDoor.Length; b++)
                {
                    if (bGarageEastDoor[b] != null)
                    {
                        bGarageEastDoor[b].IsPositionFrozen = true;
                    }
                }
            }

            if (MissionCase == 3)
            {
                var bGarageEastDoor = World.GetNearbyProps(new Vector3(-795.5529f, 313.8399f, 85.7013f), 20.0f, new Model[1] { "apa_prop_ss1_mpint_garage2" });
                for (var b = 0; b < bGarageEastDoor.Length; b++)
                {
                    if (bGarageEastDoor[b] != null)
                    {
                        bGarageEastDoor[b].IsPositionFrozen = false;
                    }
                }
            }

        }

        /// <summary>
        /// Fades out, teleports the player into the interior near the spot where SetupGarage parked
        /// the mission vehicle, and fades back in, with one-second waits so the move happens while
        /// the screen is dark.
        /// </summary>
        public void EnterGarage()
        {
            Screen.FadeOut(1000);
            Wait(1000);

            SetPlayerPos(231.9983f, -1005.464f, -100.0f, 358.9959f);

            Wait(1000);
            Screen.FadeIn(1000);
        }

        /// <summary>
        /// Moves the mission vehicle, rather than the player, to the street outside the tower;
        /// stage 5 calls this only while the player is seated in it.
        /// </summary>
        public void ExitGarage()
        {
            Screen.FadeOut(1000);
            Wait(1000);

            SetEntityCoords(missionVehicle, new Vector3(-796.2107f, 304.2787f, 85.29076f), false, false, false, true);
            SetEntityHeading(missionVehicle, 184.4377f);

            Wait(1000);
            Screen.FadeIn(1000);
        }

        public CruelMasterMC.Common.XmlClasses.XmlMapConverter Garage;
        /// <summary>
        /// Loads the garage scene from XML, freezes its props, locks its decor vehicles and spawns
        /// the mission vehicle inside the interior with a blue blip. Needs VehicleData to be set
        /// already, and stage 3 calls it before EnterGarage so everything exists before the player
        /// arrives.
        /// </summary>
        public void SetupGarage()
        {
            Garage = new XmlMapConverter(@"scripts\TGGAssets\LevelDesign\BM_10\Garage.xml");

            while (Garage == null) { Wait(0); }

            // Scenery and Vehs are read only after the converter reports the scene built; before
            // that the lists may be incomplete.
            while (!Garage.SceneCreated) { Wait(0); }

            var garageObjects = Garage.Scenery;
            if (garageObjects.Count > 0)
            {
                for (int i = 0; i < garageObjects.Count; i++)
                {
                    if (garageObjects[i] != null)
                    {
                        garageObjects[i].IsPositionFrozen = true;
                    }
                }
            }

            var garageVehs = Garage.Vehs;
            if (garageVehs.Count > 0)
            {
                for (int i = 0; i < garageVehs.Count; i++)
                {
                    if (garageVehs[i] != null)
                    {
                        // Decor vehicles are fully locked so the mission vehicle is the only one
                        // the player can take.
                        garageVehs[i].LockStatus = VehicleLockStatus.Locked;
                    }
                }
            }

            missionVehicle = World.CreateVehicle(VehicleData.vehicleHash, new GTA.Math.Vector3(225.3549f, -983.5006f, -99.67297f), 182.3648f);

            // Creation is retried once per frame until it returns a vehicle, so this blocks until
            // the model can be spawned.
            while (missionVehicle == null) { Wait(0); missionVehicle = World.CreateVehicle(VehicleData.vehicleHash, new GTA.Math.Vector3(225.3549f, -983.5006f, -99.67297f), 182.3648f); }

            // Unlike the locked decor cars, this one can be broken into, which is how stage 4
            // expects the player to get in.
            missionVehicle.LockStatus = VehicleLockStatus.CanBeBrokenInto;

            missionVehicle.AddBlip();

            // The blip is created through AddBlip, and its properties are set only once
            // AttachedBlip is available.
            while (missionVehicle.AttachedBlip == null) { Wait(0); }

            missionVehicle.AttachedBlip.Sprite = BlipSprite.GetawayCar;
            missionVehicle.AttachedBlip.Color = BlipColor.Blue;
            missionVehicle.AttachedBlip.Name = VehicleData.Name;
            missionVehicle.AttachedBlip.Alpha = 255;
        }

        /// <summary>
        /// Draws the timer-bar style panel with the vehicle's remaining value, Value minus
        /// DamagedValue. Called from VehicleDamageControl each update while that remainder is
        /// positive.
        /// </summary>
        public void DisplayVehicleValue()
        {
                // For 500 ms after a counted hit, a red sprite is drawn under the black one and
                // the figure turns red; otherwise the black panel carries white text. Example:
                // Value 150,000 and DamagedValue 9,000 show $141,000.
                if (Game.GameTime < redTimer)
                {
                    CGraphic.HudHandler.drawSprite2("timerbars", "all_red_bg", 0.88f, (0.818f + 0.088f), 0.2f, 0.040f, 255, 255, 255, 130);
                    CGraphic.HudHandler.drawSprite2("timerbars", "all_black_bg", 0.88f, (0.818f + 0.088f), 0.2f, 0.040f, 255, 255, 255, 130);
                    CGraphic.HudHandler.drawText3(VehicleData.Name + "'s Value", (0.8f - 0.02f), (0.818f + 0.072f), 0.4f, 255, 255, 255, 2, 0, 0.87f);
                    Function.Call(Hash.BEGIN_TEXT_COMMAND_DISPLAY_TEXT, "STRING");
                    Function.Call(Hash.ADD_TEXT_COMPONENT_SUBSTRING_PLAYER_NAME, "$" + (VehicleData.Value - VehicleData.DamagedValue).ToString("#,###"));
                    Function.Call(Hash.SET_TEXT_COLOUR, 255, 0, 0, 255);
                    Function.Call(Hash.SET_TEXT_SCALE, 0.0f, 0.56f);
                    Function.Call(Hash.SET_TEXT_RIGHT_JUSTIFY, true);
                    Function.Call(Hash.SET_TEXT_WRAP, 0.88f, 0.975f);
                    Function.Call(Hash.END_TEXT_COMMAND_DISPLAY_TEXT, 0.87f, 0.885f, 0.1f);
                }
                else
                {
                    CGraphic.HudHandler.drawSprite2("timerbars", "all_black_bg", 0.88f, (0.818f + 0.088f), 0.2f, 0.040f, 255, 255, 255, 130);
                    CGraphic.HudHandler.drawText3(VehicleData.Name + "'s Value", (0.8f - 0.02f), (0.818f + 0.072f), 0.4f, 255, 255, 255, 2, 0, 0.87f);
                    Function.Call(Hash.BEGIN_TEXT_COMMAND_DISPLAY_TEXT, "STRING");
                    Function.Call(Hash.ADD_TEXT_COMPONENT_SUBSTRING_PLAYER_NAME, "$" + (VehicleData.Value - VehicleData.DamagedValue).ToString("#,###"));
                    Function.Call(Hash.SET_TEXT_COLOUR, 255, 255, 255, 255);
                    Function.Call(Hash.SET_TEXT_SCALE, 0.0f, 0.56f);
                    Function.Call(Hash.SET_TEXT_RIGHT_JUSTIFY, true);
                    Function.Call(Hash.SET_TEXT_WRAP, 0.88f, 0.975f);
                    Function.Call(Hash.END_TEXT_COMMAND_DISPLAY_TEXT, 0.87f, 0.885f, 0.1f);
                }
        }

        /// <summary>
        /// Game time before which general hits are not charged again, giving a one-second cooldown
        /// after each one.
        /// </summary>
        public int VehicleDamageTimer = 0;

        /// <summary>
        /// One flag per door index 0 to 5, so each door is charged only the first time it is found
        /// broken.
        /// </summary>
        public bool[] DoorsDamaged = new bool[6];
        /// <summary>
        /// One flag per tyre index checked, so each burst tyre is charged once.
        /// </summary>
        public bool[] TiresDamaged = new bool[48];
        /// <summary>
        /// Charges the vehicle's value for damage during stages 5 and 6. Outside the cooldown, any
        /// hit by an object, ped or vehicle adds 1,000 to 5,000, each newly broken door 6,000 to
        /// 10,000 and each newly burst tyre 6,000 to 8,000, and every charge flashes the HUD red.
        /// </summary>
        public void VehicleDamageControl()
        {

            // Once DamagedValue reaches Value the HUD stops drawing; FailControl ends the mission
            // on that same condition.
            if (VehicleData.DamagedValue < VehicleData.Value)
            {
                DisplayVehicleValue();
            }

            // Only general hits start the cooldown, but the door and tyre scans also sit inside
            // this branch, so during the cooldown they wait for the next call.
            if (Game.GameTime > VehicleDamageTimer)
            {
                // The damage record is cleared after each charge so the same hit is not counted
                // again on the next call.
                if (HasEntityBeenDamagedByAnyObject(missionVehicle) || HasEntityBeenDamagedByAnyPed(missionVehicle) || HasEntityBeenDamagedByAnyVehicle(missionVehicle))
                {
                    VehicleData.DamagedValue += GetRandomIntInRange(1000, 5000);
                    ClearEntityLastDamageEntity(missionVehicle);
                    if (GTA5DEBUG.GTADEBUG) UI.Notification.Show("Vehicle Damaged");
                    redTimer = Game.GameTime + 500;
                    VehicleDamageTimer = Game.GameTime + 1000;
                }

                for (int i = 0; i < DoorsDamaged.Length; i++)
                {
                    if (DoorsDamaged[i] == false)
                    {
                        // Casting i to VehicleDoorIndex covers the first six door indices.
                        if (missionVehicle.Doors[(VehicleDoorIndex)i].IsBroken)
                        {
                            VehicleData.DamagedValue += GetRandomIntInRange(6000, 10000);
                            ClearEntityLastDamageEntity(missionVehicle);
                            if (GTA5DEBUG.GTADEBUG) UI.Notification.Show(String.Format("Door Damaged {0}", i));
                            redTimer = Game.GameTime + 500;
                            DoorsDamaged[i] = true;
                        }
                    }
                }

                for (int i = 0; i < TiresDamaged.Length; i++)
                {
                    if (TiresDamaged[i] == false)
                    {
                        if (IsVehicleTyreBurst(missionVehicle, i, false))
                        {
                            VehicleData.DamagedValue += GetRandomIntInRange(6000, 8000);
                            ClearEntityLastDamageEntity(missionVehicle);
                            if (GTA5DEBUG.GTADEBUG) UI.Notification.Show("Tire Damaged");
                            redTimer = Game.GameTime + 500;
                            TiresDamaged[i] = true;
                        }
                    }
                }
            }
            else
            {
                // During the cooldown, hits are cleared without charge; otherwise a hit landing in
                // the cooldown would be billed as soon as it ended.
                if (HasEntityBeenDamagedByAnyObject(missionVehicle) || HasEntityBeenDamagedByAnyPed(missionVehicle) || HasEntityBeenDamagedByAnyVehicle(missionVehicle))
                {
                    ClearEntityLastDamageEntity(missionVehicle);
                }
            }
        }

        /// <summary>
        /// Sets the mission's starting conditions: takes the chosen vehicle, sets the first spawn
        /// point, clears and caps the wanted level, silences wanted and flight music, turns off
        /// gang hassle and the respawn setting, and starts the music.
        /// </summary>
        public override void StartMission()
        {
            base.StartMission();
            VehicleData = SelectedVehicle;

            playerSpawn = SpawnHere(new Vector4(-1290.512f, -796.658f, 16.59339f, 132.5893f));

            Game.Player.WantedLevel = 0;
            // MaxWantedLevel is reapplied on each UpdateStats call, so a cap of 0 holds for the
            // whole mission; MissionCleanup puts it back to 5.
            MaxWantedLevel = 0;

            Audio.SetAudioFlag(AudioFlags.WantedMusicDisabled, true);

            Audio.SetAudioFlag(AudioFlags.DisableFlightMusic, true);

            GangHassle(false);
            SetRespawnStat(false);

            // One of three opening music events is picked at random, and then the idle and
            // medium-intensity events are triggered in every case.
            switch (GetRandomIntInRange(0, 3))
            {
                case 0:
                    CAudio.Audios.TRIGGER_MUSIC_EVENT("MPSUM2_EXEC_IDLE_START");
                    break;
                case 1:
                    CAudio.Audios.TRIGGER_MUSIC_EVENT("MP_MC_TUNER_START_MUSIC");
                    break;
                case 2:
                    CAudio.Audios.TRIGGER_MUSIC_EVENT("MP_MC_FIXER_START_MUSIC");
                    break;
            }

            CAudio.Audios.TRIGGER_MUSIC_EVENT("MPSUM2_EXEC_IDLE");
            CAudio.Audios.TRIGGER_MUSIC_EVENT("MPSUM2_EXEC_MED_INTENSITY");
        }

        public Vector3 StartScreenPosition = new Vector3(0, 0, 0);

        /// <summary>
        /// Marked unsafe because stage 2 passes the sequence id by pointer to the task natives.
        /// </summary>
        public override unsafe void UpdateMission()
        {
            base.UpdateMission();

            switch (MissionCase)
            {
                // Leaves the business computer, puts the player outside the garage while the
                // screen is dark, shows the mission title and a contact message, and moves to
                // stage 1 in the same call.
                case 0:
                    Screen.FadeOut(1000);
                    DrawComputerTimed(1000);
                    BusinessComputer.ExitComputer();
                    Function.Call(Hash.PLAY_SOUND_FRONTEND, -1, "Garage_Door_Close", "GTAO_Script_Doors_Faded_Screen_Sounds", true);
                    // The five-second wait keeps the screen dark while the door sound plays and
                    // the player is moved.
                    Wait(5000);
                    SetPlayerPos(-1286.606f, -793.6342f, 16.59347f, 128.8591f);
                    ResetPlayerInputGait();
                    SimulatePlayerInputGait(1.0f, 2000, 0f, true, false);
                    ForcePedMotionState(Game.Player.Character, MotionStates.Default);
                    Screen.FadeIn(1000);
                    Wait(1000);

                    missionShard = new CGraphic.MissionShard(false);
                    missionShard.Shard_In("VEHICLE IMPORT", "Import the " + VehicleData.Name + ".", 0, 0.3f);
                    missionShard = null;
                    CGraphic.HudHandler.ShowNotificationExtra("char_gooch", "char_gooch", "The Gooch", "", false, "The " + VehicleData.Name + " is being stored in some guys garage, go fetch it.");
                    UI.Notification.Show("Application Installed:\nCircuit Breaker 2.0");
                    MissionCase = 1;
                    break;
                // The first call in this stage only creates the blip; the distance check runs on
                // later calls.
                case 1:
                    if (missionBlip == null)
                    {
                        missionBlip = CreateMissionBlip(EclipsePos, BlipSprite.Standard, BlipColor.Golf);
                    }
                    else
                    {
                        CGraphic.HudHandler.ShowSubtitle("Go to ~y~Eclipse Towers.~w~");
                        // Within 50 units of the tower the panel prop is spawned and the mission
                        // moves on, so the panel exists only once the player is close by.
                        if (Game.Player.Character.Position.DistanceTo(missionBlip.Position) < 50f)
                        {
                            missionBlip.Delete();
                            missionBlip = null;

                            CGraphic.HudHandler.CLEAR_GPS_ROUTE();
                            // Spawned through the retry loop below and frozen so it cannot be
                            // knocked out of line with the scene offsets used in stage 2.
                            HackPanel = World.CreatePropNoOffset(GTA5DEBUG.RequestModel(-1388847408), new Vector3(-790.2837f, 308.6225f, 86.13261f), new Vector3(0, 0, -0.4848448f), false);

                            while (HackPanel == null) { Wait(0); HackPanel = World.CreatePropNoOffset(GTA5DEBUG.RequestModel(-1388847408), new Vector3(-790.2837f, 308.6225f, 86.13261f), new Vector3(0, 0, -0.4848448f), false); }

                            HackPanel.IsPositionFrozen = true;

                            MissionCase = 2;
                        }
                    }
                    break;
                // Waits for the player to stand within 1.5 units of the panel and press the
                // context key, then plays the whole hack sequence and the minigame inside this one
                // call before moving to stage 3.
                case 2:
                    if (missionBlip == null)
                    {
                        missionBlip = CreateMissionBlip(HackPanel.Position, BlipSprite.Standard, BlipColor.Golf);
                        missionBlip.Scale = 0.7f;
                        missionBlip.Sprite = BlipSprite.SatelliteModeArena; ;
                        missionBlip.Color = BlipColor.Green;

                        CGraphic.HudHandler.CLEAR_GPS_ROUTE();
                    }
                    else
                    {
                        CGraphic.HudHandler.ShowSubtitle("Hack the ~g~Security Panel.~w~");
                        if (Game.Player.Character.Position.DistanceTo(missionBlip.Position) < 1.5f)
                        {
                            CGraphic.HudHandler.DisplayHelpTextFrame("Press ~INPUT_CONTEXT~ to hack the security panel.");

                            if (Game.IsControlJustPressed(Control.Context))
                            {
                                missionBlip.Delete();
                                missionBlip = null;

                                CGraphic.HudHandler.CLEAR_GPS_ROUTE();
                                LoadDict(HackAD);
                                // Player input is off from here until the outro ends, so the slide
                                // and animations cannot be interrupted.
                                SetPlayerControl(false, PlayerControlFlags.AllowPlayerInput);

                                // The slide target is 0.52 units along the panel's negative local
                                // Y axis, and the ped is turned to the panel's heading.
                                var slideTarget = HackPanel.GetOffsetPosition(new Vector3(0f, -0.52f, 0f));

                                int iSeq = 0;

                                // Tasks given to ped 0 between opening and closing are recorded
                                // into the sequence, which is then handed to the player and
                                // released with ClearSequenceTask.
                                OpenSequenceTask(&iSeq);

                                TaskPedSlideToCoord(0, slideTarget, HackPanel.Heading, 8.0f);

                                CloseSequenceTask(iSeq);

                                TaskPerformSequence(Game.Player.Character, iSeq);

                                ClearSequenceTask(&iSeq);

                                // The first loop waits until the sequence starts reporting
                                // progress and the second until it stops, so the scene below
                                // starts only after the slide has finished.
                                while (GetSequenceProgress(Game.Player.Character) == -1) { Wait(0); }

                                while (GetSequenceProgress(Game.Player.Character) != -1) { Wait(0); }

                                // The phone is created at the player, with retries, frozen, made
                                // non-colliding, attached to the right hand and hidden until the
                                // intro clip reaches 10 %.
                                HackPhone = World.CreatePropNoOffset(GTA5DEBUG.RequestModel("prop_amb_phone"), Game.Player.Character.Position, false);

                                while (HackPhone == null) { Wait(0); HackPhone = World.CreatePropNoOffset(GTA5DEBUG.RequestModel("prop_amb_phone"), Game.Player.Character.Position, false); }

                                HackPhone.IsPositionFrozen = true;
                                HackPhone.IsCollisionEnabled = false;
                                HackPhone.AttachTo(Game.Player.Character.Bones[Bone.PHRightHand], new Vector3(0, 0, 0), new Vector3(0, 0, 0));
                                HackPhone.IsVisible = false;

                                // All three scenes use the same origin offset from the panel and a
                                // rotation of panel heading plus 90, so the intro, loop and outro
                                // line up with each other.
                                AnimID = CreateSynchronizedScene(HackPanel.GetOffsetPosition(new Vector3(0.15f, -0.02f, 0.01f)), new Vector3(0, 0, HackPanel.Heading + 90));
                                TaskSynchronizedScene(Game.Player.Character, AnimID, HackAD, "hack_intro", -1f, 8f, 0, 0, 8f, 8192);

                                while (CPed.Peds.GetSynchronizedScenePhase(AnimID) < 0.1f) { Wait(0); }

                                HackPhone.IsVisible = true;

                                // Waits for the intro to reach phase 1.0 before switching to the
                                // looped clip.
                                while (CPed.Peds.GetSynchronizedScenePhase(AnimID) < 1.0f) { Wait(0); }

                                AnimID = CreateSynchronizedScene(HackPanel.GetOffsetPosition(new Vector3(0.15f, -0.02f, 0.01f)), new Vector3(0, 0, HackPanel.Heading + 90));
                                TaskSynchronizedScene(Game.Player.Character, AnimID, HackAD, "hack_loop", 8f, 8f, 0, 0, 8f, 8192);

                                // The loop keeps playing for as long as the minigame runs; the
                                // wait below only lets it reach 20 % before the minigame opens.
                                SetSynchronizedSceneLooped(AnimID, true);

                                while (GetSynchronizedScenePhase(AnimID) < 0.2f) { Wait(0); }

                                //Call Circuit_Breaker Hacking Game
                                PanelHack = new CircuitBreaker(true);

                                while (PanelHack == null) { Wait(0); }
                                PanelHack.Update();

                                // The minigame is driven here with one Update per frame, so the
                                // script stays in this loop until BSC_GameRunning turns false, and
                                // the stage moves on as soon as it does.
                                while (PanelHack.BSC_GameRunning)
                                {
                                    PanelHack.Update();
                                    Wait(0);
                                }

                                // Nulled after cleanup so MissionCleanup does not clean it a
                                // second time.
                                PanelHack.CleanupCircuitMinigame();
                                PanelHack = null;

                                AnimID = CreateSynchronizedScene(HackPanel.GetOffsetPosition(new Vector3(0.15f, -0.02f, 0.01f)), new Vector3(0, 0, HackPanel.Heading + 90));
                                TaskSynchronizedScene(Game.Player.Character, AnimID, HackAD, "hack_outro", 8f, -1f, 0, 0, 8f, 8192);
                                SetSynchronizedSceneLooped(AnimID, false);

                                // Waits for the outro to finish before deleting the phone,
                                // clearing tasks and giving input back.
                                while (GetSynchronizedScenePhase(AnimID) < 1.0f) { Wait(0); }

                                HackPhone.Delete();
                                HackPhone = null;
                                Game.Player.Character.Task.ClearAll();
                                SetPlayerControl(true, PlayerControlFlags.AllowPlayerInput);
                                MissionCase = 3;
                            }
                        }
                    }
                    break;
                // Places a marker and blip at the garage entrance; within 1.5 units it builds the
                // garage, teleports the player inside and flashes the vehicle's blip before moving
                // to stage 4.
                case 3:
                    if (missionBlip == null)
                    {
                        missionBlip = CreateMissionBlip(new Vector3(-791.5665f, 336.8553f, 84.70052f), BlipSprite.Standard, BlipColor.Golf);
                        missionBlip.Scale = 0.7f;

                        CGraphic.HudHandler.CLEAR_GPS_ROUTE();
                    }
                    else
                    {
                        CGraphic.HudHandler.ShowSubtitle("Enter the ~y~Garage.~w~");
                        CGraphic.HudHandler.DrawMissionMarker(missionBlip.Position, 10.0f, new Vector3(0.4f, 0.4f, 0.5f), Color.Yellow);

                        if (Game.Player.Character.Position.DistanceTo(missionBlip.Position) < 1.5f)
                        {
                            missionBlip.Delete();
                            missionBlip = null;

                            CGraphic.HudHandler.CLEAR_GPS_ROUTE();

                            // SetupGarage runs before EnterGarage so the scenery and mission
                            // vehicle are already in place when the screen fades back in.
                            SetupGarage();
                            EnterGarage();

                            // The vehicle's blip flashes at 250 ms intervals for 4000 ms and the
                            // minimap flashes too, to point the player to the car.
                            if (missionVehicle != null && missionVehicle.AttachedBlip != null)
                            {
                                missionVehicle.AttachedBlip.Alpha = 255;
                                CGraphic.HudHandler.SetBlipFlashes(missionVehicle.AttachedBlip, true);
                                CGraphic.HudHandler.SetBlipFlashInterval(missionVehicle.AttachedBlip, 250);
                                CGraphic.HudHandler.SetBlipFlashTimer(missionVehicle.AttachedBlip, 4000);
                                CGraphic.HudHandler.FlashMinimapDisplay();
                            }

                            MissionCase = 4;
                        }
                    }
                    break;
                // Waits only for the player to get into the mission vehicle.
                case 4:
                    CGraphic.HudHandler.ShowSubtitle("Steal the ~b~" + VehicleData.Name + ".~w~");
                    if (missionVehicle != null && Game.Player.Character.CurrentVehicle == missionVehicle)
                    {
                        UI.Notification.Show("You collected the " + VehicleData.Name + ".");
                        // Clearing the damage record here means hits taken before the player got
                        // in are not charged on the first VehicleDamageControl call in stage 5.
                        ClearEntityLastDamageEntity(missionVehicle);
                        MissionCase = 5;
                    }
                    break;
                // Charges damage on each call, shows the exit marker and blip while the player is
                // in the car and the car's own blip while they are out, and moves to stage 6 once
                // the car is within 3 units of the exit point.
                case 5:
                    if (missionVehicle != null)
                    {
                        VehicleDamageControl();

                        if (Game.Player.Character.CurrentVehicle == missionVehicle)
                        {
                            // A second attempt is made when the first trigger returns false; this
                            // runs on every call while the player is in the car.
                            if (!CAudio.Audios.TRIGGER_MUSIC_EVENT("FIXER_MED_INTENSITY"))
                            {
                                CAudio.Audios.TRIGGER_MUSIC_EVENT("FIXER_MED_INTENSITY");
                            }

                            CGraphic.HudHandler.ShowSubtitle("Exit the ~y~Garage.~w~");

                            if (missionVehicle.AttachedBlip != null)
                            {
                                // The car's blip is hidden while the player drives it and shown
                                // again, at alpha 255, when they get out.
                                missionVehicle.AttachedBlip.Alpha = 0;
                            }

                            CGraphic.HudHandler.DrawMissionMarker(new Vector3(231.7426f, -1005.14f, -99.99984f), 30.0f, new Vector3(1.5f, 1.5f, 0.5f), Color.Yellow);

                            if (missionBlip == null)
                            {
                                missionBlip = CreateMissionBlip(new Vector3(231.7426f, -1005.14f, -98.99984f), BlipSprite.Standard, BlipColor.Golf);
                                missionBlip.Scale = 0.7f;

                                CGraphic.HudHandler.CLEAR_GPS_ROUTE();
                            }

                            if (Game.Player.Character.CurrentVehicle.Position.DistanceTo(new Vector3(231.7426f, -1005.14f, -98.99984f)) < 3f)
                            {
                                if (missionBlip != null)
                                {
                                    missionBlip.Delete();
                                    missionBlip = null;
                                    CGraphic.HudHandler.CLEAR_GPS_ROUTE();
                                }

                                ExitGarage();
                                MissionCase = 6;
                            }

                        }
                        else
                        {
                            if (!CAudio.Audios.TRIGGER_MUSIC_EVENT("FIXER_VEHICLE_ACTION"))
                            {
                                CAudio.Audios.TRIGGER_MUSIC_EVENT("FIXER_VEHICLE_ACTION");
                            }

                            CGraphic.HudHandler.ShowSubtitle("Enter the ~b~" + VehicleData.Name + ".~w~");

                            // Leaving the car removes the exit blip, so the null check above makes
                            // a fresh one when the player gets back in.
                            if (missionBlip != null)
                            {
                                missionBlip.Delete();
                                missionBlip = null;
                                CGraphic.HudHandler.CLEAR_GPS_ROUTE();
                            }

                            if (missionVehicle.AttachedBlip != null)
                            {
                                missionVehicle.AttachedBlip.Alpha = 255;
                            }
                        }
                    }
                    break;
                // Same in-car and out-of-car handling as stage 5, with the target moved to the
                // business garage; arrival within 3 units ends the mission with a payout.
                case 6:
                    if (missionVehicle != null)
                    {
                        VehicleDamageControl();

                        if (Game.Player.Character.CurrentVehicle == missionVehicle)
                        {
                            if (!CAudio.Audios.TRIGGER_MUSIC_EVENT("FIXER_MED_INTENSITY"))
                            {
                                CAudio.Audios.TRIGGER_MUSIC_EVENT("FIXER_MED_INTENSITY");
                            }

                            CGraphic.HudHandler.ShowSubtitle("Deliver the ~b~" + VehicleData.Name + "~w~ to the ~y~Gooch Garage.~w~");

                            if (missionVehicle.AttachedBlip != null)
                            {
                                missionVehicle.AttachedBlip.Alpha = 0;
                            }

                            CGraphic.HudHandler.DrawMissionMarker(new Vector3(-1286.902f, -793.8145f, 16.59329f), 30.0f, new Vector3(2.5f, 2.5f, 0.5f), Color.Yellow);

                            if (missionBlip == null)
                            {
                                missionBlip = CreateMissionBlip(new Vector3(-1286.902f, -793.8145f, 17.59329f), BlipSprite.ChopShop, BlipColor.Golf);
                                missionBlip.Name = "The Gooch Garage";
                            }

                            if (Game.Player.Character.CurrentVehicle.Position.DistanceTo(new Vector3(-1286.902f, -793.8145f, 17.59329f)) < 3f)
                            {
                                CAudio.Audios.Stop_Music_Event();

                                if (missionBlip != null)
                                {
                                    missionBlip.Delete();
                                    missionBlip = null;
                                    CGraphic.HudHandler.CLEAR_GPS_ROUTE();
                                }

                                // The car is made invincible and then locked once the player is
                                // out, so nothing can destroy it during the scripted exit and the
                                // sold screen.
                                missionVehicle.IsInvincible = true;
                                if (Game.Player.Character.CurrentVehicle != null)
                                {
                                    SetPlayerControl(false, PlayerControlFlags.AllowPlayerInput);
                                    Wait(2000);
                                    // Input is off for two seconds, the player is told to leave
                                    // the car, and one more second passes before input returns.
                                    Game.Player.Character.Task.LeaveVehicle(LeaveVehicleFlags.None);
                                    Wait(1000);
                                    SetPlayerControl(true, PlayerControlFlags.AllowPlayerInput);
                                }

                                missionVehicle.LockStatus = VehicleLockStatus.Locked;
                                int SoldValue = VehicleData.Value;
                                // The two 25 % cuts and the 50 % cut each come from Value.
                                // Example: Value 120,000 gives 30,000, 30,000 and 60,000, and with
                                // DamagedValue 14,000 the final take is 60,000 minus 14,000, which
                                // is 46,000.
                                var Vivian = (int)Math.Round(25 * VehicleData.Value / 100.0);
                                var Gooch = (int)Math.Round(25 * VehicleData.Value / 100.0);
                                var Elizabeth = (int)Math.Round(50 * VehicleData.Value / 100.0);
                                SoldValue -= Vivian;
                                SoldValue -= Gooch;
                                SoldValue -= Elizabeth;
                                // Damage is taken only out of the player's 50 % share; the two
                                // other cuts are shown on the wall for display.
                                var finalPayout = Elizabeth - VehicleData.DamagedValue;
                                var shardWall = new MissionShardWall("~w~Vehicle Sold~w~", VehicleData.Name ?? "", 1000, 100, 0, 4, 0, 13000, true, "Your Final Take", "$" + finalPayout.ToString("#,###"));
                                shardWall.AddShardChunk("Value", "$" + VehicleData.Value.ToString("#,###"));
                                shardWall.AddShardChunk("Vivian's Cut", "-$" + Vivian.ToString("#,###"));
                                shardWall.AddShardChunk("Gooch's Cut", "-$" + Gooch.ToString("#,###"));
                                // The "#,###" format turns 0 into an empty string, so the zero
                                // case goes through String.Format and shows -$0.
                                if (VehicleData.DamagedValue == 0)
                                {
                                    shardWall.AddShardChunk("Vehicle Damage", String.Format("-${0}", VehicleData.DamagedValue));
                                }
                                else
                                {
                                    shardWall.AddShardChunk("Vehicle Damage", "-$" + VehicleData.DamagedValue.ToString("#,###"));
                                }
                                shardWall.AddShardChunk(Game.Player.Name + "'s Cut", "$" + Elizabeth.ToString("#,###"));
                                shardWall.DisplayShardWall();


                                // The screen stays dark while the garage interior is loaded and
                                // the player is placed inside, with four seconds of wait before
                                // fading back in.
                                Screen.FadeOut(1000);
                                Wait(1000);
                                LoadGarageInterior();
                                SetPlayerPos(1211.244f, -3252.333f, -49.99777f, 87.21058f);
                                Wait(4000);
                                Screen.FadeIn(1000);

                                ResetPlayerInputGait();
                                SimulatePlayerInputGait(1.0f, 2000, 0f, true, false);
                                ForcePedMotionState(Game.Player.Character, MotionStates.Default);

                                if (GTA5DEBUG.GTADEBUG) UI.Notification.Show("$" + finalPayout.ToString("#,###"));
                                // If DamagedValue is more than half of Value, finalPayout is
                                // negative and money is taken away, since FailControl stops the
                                // mission only when damage reaches the full Value.
                                Game.Player.Money = Game.Player.Money + finalPayout;

                                EndMission(true);
                            }

                        }
                        else
                        {
                            if (!CAudio.Audios.TRIGGER_MUSIC_EVENT("FIXER_VEHICLE_ACTION"))
                            {
                                CAudio.Audios.TRIGGER_MUSIC_EVENT("FIXER_VEHICLE_ACTION");
                            }

                            CGraphic.HudHandler.ShowSubtitle("Enter the ~b~" + VehicleData.Name + ".~w~");

                            if (missionBlip != null)
                            {
                                missionBlip.Delete();
                                missionBlip = null;
                                CGraphic.HudHandler.CLEAR_GPS_ROUTE();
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
        /// Per-update upkeep that runs alongside UpdateMission: spawn point, fail check, wanted
        /// cap, traffic and ped densities, door freezing and the garage vehicle list.
        /// </summary>
        public override void UpdateStats()
        {
            base.UpdateStats();

            SpawnControl();
            FailControl();

            // The ThisFrame natives last only for the current frame, so they are reapplied on
            // every call.
            SetMaxWantedLevel(MaxWantedLevel);
            SetPedDensityMultiplierThisFrame(PedDensityMultiplier);
            SetVehicleDensityMultiplierThisFrame(VehicleDensityMultiplier);
            SetRandomVehicleDensityMultiplierThisFrame(RandomVehicleDensityMultiplier);
            SetParkedVehicleDensityMultiplierThisFrame(ParkedVehicleDensityMultiplier);
            SetAmbientVehicleRangeMultiplierThisFrame(AmbientVehicleDensityMultiplier);

            GarageDoorLockControl();

            // Garage exists from SetupGarage in stage 3 until MissionCleanup disposes it, so the
            // XML vehicles are checked only during that span.
            if (Garage != null)
            {
                CVehicle.Vehicles.CheckVehsList(Garage.Vehs);                
            }
        }

        /// <summary>
        /// Picks the respawn point for the current stage: the business garage in stage 0, points by
        /// the tower in stages 1 to 3, the interior in stages 4 and 5, and near the vehicle in
        /// stage 6.
        /// </summary>
        public void SpawnControl()
        {
            switch (MissionCase)
            {
                case 0:
                    playerSpawn = SpawnHere(new Vector4(-1290.512f, -796.658f, 16.59339f, 132.5893f));
                    break;
                case 1:
                    playerSpawn = SpawnHere(new Vector4(-785.5353f, 295.4976f, 84.82373f, 88.09875f), new Vector4(-808.6093f, 300.4142f, 85.0958f, 300.9821f));
                    break;
                case 2:
                    playerSpawn = SpawnHere(new Vector4(-785.5353f, 295.4976f, 84.82373f, 88.09875f), new Vector4(-808.6093f, 300.4142f, 85.0958f, 300.9821f));
                    break;
                case 3:
                    playerSpawn = SpawnHere(new Vector4(-785.5353f, 295.4976f, 84.82373f, 88.09875f), new Vector4(-808.6093f, 300.4142f, 85.0958f, 300.9821f));
                    break;
                case 4:
                    playerSpawn = SpawnHere(new Vector4(240.5544f, -1004.802f, -100.0f, 93.79884f));
                    break;
                case 5:
                    playerSpawn = SpawnHere(new Vector4(240.5544f, -1004.802f, -100.0f, 93.79884f));
                    break;
                case 6:
                    if (missionVehicle != null)
                    {
                        // Takes a point 20 units from the vehicle in a random direction, puts it
                        // on the ground and faces it the same way as the car, so a respawn during
                        // delivery lands beside the vehicle.
                        var temp = missionVehicle.Position.Around(20f);
                        playerSpawn = SpawnHere(new Vector4(temp.X, temp.Y, World.GetGroundHeight(new Vector2(temp.X, temp.Y)), missionVehicle.Heading));
                    }
                    else
                    {
                        var temp = Game.Player.Character.Position.Around(20f);
                        playerSpawn = SpawnHere(new Vector4(temp.X, temp.Y, World.GetGroundHeight(new Vector2(temp.X, temp.Y)), 0));
                    }
                    break;
            }
        }

        /// <summary>
        /// Ends the mission as failed in stages 4 to 6 if the vehicle is destroyed or its value is
        /// used up; earlier stages cannot fail here.
        /// </summary>
        public void FailControl()
        {
            var bCaseReason = "";
            switch (MissionCase)
            {
                case 4:
                case 5:
                case 6:
                    if (missionVehicle != null)
                    {
                        // Counts as destroyed if it is dead, undriveable under either flag, or has
                        // engine health at or below 0.
                        if (missionVehicle.IsDead || !IsVehicleDriveable(missionVehicle, true) || !IsVehicleDriveable(missionVehicle, false) || GetVehicleEngineHealth(missionVehicle) <= 0f)
                        {
                            bCaseReason = "The " + VehicleData.Name + " was Destroyed.";
                        }

                        // Checked second, so when both conditions hold the lost-value message
                        // replaces the destroyed message.
                        if (VehicleData.DamagedValue >= VehicleData.Value)
                        {
                            bCaseReason = "The " + VehicleData.Name + " lost it's value.";
                        }
                    }
                    break;
            }

            // An empty reason means no failure was found on this call.
            if (bCaseReason != "")
            {
                if (missionBlip != null)
                {
                    missionBlip.Delete();
                    missionBlip = null;
                    CGraphic.HudHandler.CLEAR_GPS_ROUTE();
                }

                CAudio.Audios.Stop_Music_Event();
                missionShard = new CGraphic.MissionShard(false);
                missionShard.Shard_In("VEHICLE IMPORT FAILED", bCaseReason, 0, 0.3f);
                missionShard = null;
                Screen.FadeOut(1000);
                Wait(1000);

                // Failed is set before EndMission runs, and the fade back in happens only after
                // cleanup has deleted the mission's entities.
                Failed = true;
                EndMission(true);
                
                Wait(1000);
                Screen.FadeIn(1000);
            }
        }

        /// <summary>
        /// Cleanup runs before Complete is set and before the base class is told the mission ended.
        /// </summary>
        public override void EndMission(bool complete)
        {
            MissionCleanup();
            Complete = complete;
            base.EndMission(complete);
        }

        /// <summary>
        /// Wraps Script.Wait; Wait(0) yields until the next frame, which is how every polling loop
        /// in this class waits.
        /// </summary>
        public void Wait(int waitTime)
        {
            Script.Wait(waitTime);
        }

        /// <summary>
        /// Undoes StartMission's settings and deletes every entity, blip, camera and helper object
        /// the mission may have made. Each item is null-checked, so it can run from any stage,
        /// whether the mission completed or failed.
        /// </summary>
        public void MissionCleanup()
        {
            MaxWantedLevel = 5;
            GangHassle(true);
            SetRespawnStat(true);
            Audio.SetAudioFlag(AudioFlags.WantedMusicDisabled, false);
            Audio.SetAudioFlag(AudioFlags.DisableFlightMusic, false);

            if (Garage != null)
            {
                Garage.DisposeScene();

                Garage = null;
            }

            if (PanelHack != null)
            {
                PanelHack.CleanupCircuitMinigame();
                PanelHack = null;
            }

            // A non-zero AnimID means a hack scene id is still stored; it is released and reset to
            // 0.
            if (AnimID != 0)
            {
                TakeOwnershipOfSynchronizedScene(AnimID);
                AnimID = 0;
            }

            if (missionBlip != null)
            {
                missionBlip.Delete();
                missionBlip = null;
                CGraphic.HudHandler.CLEAR_GPS_ROUTE();
            }

            if (HackPanel != null)
            {
                HackPanel.Delete();
                HackPanel = null;
            }

            if (HackPhone != null)
            {
                HackPhone.Delete();
                HackPhone = null;
            }

            // The stolen vehicle is deleted in every outcome, including after delivery.
            if (missionVehicle != null)
            {
                missionVehicle.Delete();
                missionVehicle = null;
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

            // The shard, wall, cutscene and audio helpers are cleaned only if they are set; the
            // first three stay assigned afterwards.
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

            // Runs last, after the mission vehicle has been deleted.
            RefreshCarList();
        }
    }
}
