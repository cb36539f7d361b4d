/*
 * Runs the business computer inside the garage interior. Each tick, once StoryProgress passes 1,
 * it spawns a monitor prop with a blip and a render target while the player is in the same
 * interior as a fixed point, and tears them down when the player leaves. While inside, it rerolls
 * a three-vehicle offer list on a timer and pushes it to BusinessComputerScaleform. It plays
 * synchronized enter and exit scenes that block the script until they finish, and reads accept and
 * left/right input once the player is seated. Accepting stores the highlighted vehicle in
 * SelectedVehicle and starts one of ten business missions at random.
 */
using System;
using System.Collections.Generic;
using CruelMasterMC.Common.CAudio;
using CruelMasterMC.Common.CCamera;
using CruelMasterMC.Common.CDEBUG;
using CruelMasterMC.Common.CGraphic;
using CruelMasterMC.Common.CInterior;
using CruelMasterMC.Common.CMath;
using CruelMasterMC.Common.CPed;
using CruelMasterMC.Common.CPlayer;
using CruelMasterMC.Common.CTask;
using GTA;
using GTA.Math;
using GTA.Native;

namespace TheGoochGarage.GarageBusiness
{
    public class BusinessComputer
    {
        //Computer Stuff
        public static Prop Moniter = null;
        /// <summary>
        /// Created lazily on the first tick inside the interior, and disposed either when the
        /// player leaves or in Cleanup.
        /// </summary>
        public static RenderTarget PCRender = null;
        /// <summary>
        /// Zero means no synchronized scene is running; otherwise it holds the id of the current
        /// enter or exit scene. The exit path and Cleanup hand the scene back with
        /// TakeOwnershipOfSynchronizedScene before resetting this to 0.
        /// </summary>
        public static int AnimID = 0;
        /// <summary>
        /// The three offers currently shown; index 0 to 2 matches both the scaleform slot and
        /// CurrentSelection.
        /// </summary>
        public static List<VehicleComputerData> VehicleList = new List<VehicleComputerData>();
        /// <summary>
        /// Game time in milliseconds after which VehicleListControl rerolls. Starting at the
        /// current game time means the first reroll happens as soon as GameTime moves past it.
        /// </summary>
        public static int VehicleListRefreshTimer = Game.GameTime;
        /// <summary>
        /// Set from VehicleList when accept is pressed, just before StartRandomMission runs.
        /// </summary>
        public static VehicleComputerData SelectedVehicle;

        /// <summary>
        /// The numeric values 0, 1 and 2 matter, because VehicleListControl casts its weighted int
        /// straight to this enum.
        /// </summary>
        public enum VehicleGroup
        {
            VG_LOW = 0,
            VG_MEDIUM,
            VG_HIGH
        }

        /// <summary>
        /// Replaced with fresh instances on every reroll, and null until the first one.
        /// </summary>
        public static Dictionary<VehicleGroup, List<VehicleComputerData>> VehicleData;


        /// <summary>
        /// True only after a scene has reached phase 1. During the blocking enter loop the phase is
        /// still below 1, so ComputerControl ignores input until the player is seated.
        /// </summary>
        public static bool OnComputer => AnimID != 0 && Peds.GetSynchronizedScenePhase(AnimID) >= 1f;

        /// <summary>
        /// Called every tick by GarageBusinessControl. The handler runs before drawing, so the
        /// monitor, render target and any list pushed by SetVehicles exist before DrawComputer runs
        /// this tick.
        /// </summary>
        public static void Control()
        {
            if(Story.StoryProgress > 1)
            {
                //Moniter Control
                ComputerHandler();

                //UI Control
                BusinessComputerScaleform.DrawComputer();
            }
        }

        /// <summary>
        /// Each step is guarded by a zero or null check, so a step with nothing to release does
        /// nothing. The scaleform is cleaned up last, after the scene, prop and render target.
        /// </summary>
        public static void Cleanup()
        {
            if(AnimID != 0)
            {
                Peds.TakeOwnershipOfSynchronizedScene(AnimID);
                AnimID = 0;
            }

            if(Moniter != null)
            {
                Moniter.Delete();
                Moniter = null;    
            }

            if (PCRender != null)
            {
                PCRender.Dispose();
                PCRender = null;
            }

            BusinessComputerScaleform.Cleanup();
        }

        public static void ComputerHandler()
        {
            // The player counts as inside only when their interior id equals that of the interior
            // containing this fixed point.
            if(Interiors.GetInteriorFromEntity(Game.Player.Character) == Interiors.GetInteriorFromCoords(new Vector3(1200f, -3250f, -50f)))
            {
                //Create Monitor
                if(Moniter == null)
                {
                    // Spawned only while Moniter is null, so the prop and its blip are created
                    // once per visit to the interior.
                    Moniter = World.CreatePropNoOffset(GTA5DEBUG.RequestModel(-1492862692), new Vector3(1176.867f, -3252.781f, -49.18041f), new Vector3(0f, 0f, 90.39905f), false);
                    // Returns until the prop handle exists, so creation is tried again next tick;
                    // the blip setup below needs a live prop.
                    if(Moniter == null)
                    {
                        return;
                    }
                    Moniter.IsPositionFrozen = true;    
                    Moniter.AddBlip();
                    // Waits for the blip, because setting the sprite, colour and name on a
                    // null blip would throw.
                    while(Moniter.AttachedBlip == null)
                    {
                        Script.Wait(0);
                    }
                    Moniter.AttachedBlip.Sprite = (BlipSprite)606;
                    Moniter.AttachedBlip.Color = BlipColor.Blue;
                    Moniter.AttachedBlip.Name = "Business Computer";
                }

                if (PCRender == null)
                {
                    // Kept for the whole visit and only disposed in the leaving branch or in
                    // Cleanup.
                    PCRender = new RenderTarget("m32_crtscreen_01a", new Model("m23_2_prop_m32_crt_mon_01a"), true);

                }

                // The list reroll runs first, so slots are filled before the player can sit down.
                // ComputerAnimControl may then block for a whole enter or exit scene, and input is
                // read last.
                VehicleListControl();
                ComputerAnimControl();
                ComputerControl();

            }
            else
            {
                // On leaving, the blip is deleted before its prop, and Moniter is nulled so the
                // next visit creates both again.
                if(Moniter != null)
                {
                    if(Moniter.AttachedBlip != null)
                    {
                        Moniter.AttachedBlip.Delete();
                    }

                    Moniter.Delete();
                    Moniter = null;
                }

                if(PCRender != null)
                {
                    PCRender.Dispose();
                    PCRender = null;
                }

                // After Dispose, the named target is released only if it is still registered.
                if(Function.Call<bool>(Hash.IS_NAMED_RENDERTARGET_REGISTERED, "m32_crtscreen_01a"))
                {
                    Function.Call(Hash.RELEASE_NAMED_RENDERTARGET, "m32_crtscreen_01a");
                }
            }
        }

        /// <summary>
        /// Two states keyed on AnimID. At zero it offers to sit down; otherwise, once the scene has
        /// finished, it offers to stand up. Both transitions block inside this call until their
        /// scene reaches phase 1.
        /// </summary>
        public static void ComputerAnimControl()
        {
            if(AnimID == 0)
            {
                // The prompt appears only within 1 unit of the chair point and while no mission is
                // active.
                if(Game.Player.Character.Position.DistanceTo(new Vector3(1177.939f, -3252.726f, -48.96331f)) < 1f && !Story.OnMission())
                {
                    HudHandler.DisplayHelpTextFrame("Press ~INPUT_CONTEXT~ to enter computer.");
                if(Game.IsControlJustPressed(GTA.Control.Context))
                        {
                            Tasks.LoadDict("anim@scripted@freemode@ig12_use_computer@male@");

                            BusinessComputerScaleform.DrawComputerTimed(50);
                            AnimID = Peds.CreateSynchronizedScene(new Vector3(1177.308f, -3252.784f, -49.562893f), new Vector3(0f, 0f, -0.05921936f));
                            Tasks.TaskSynchronizedScene(Game.Player.Character, AnimID, "anim@scripted@freemode@ig12_use_computer@male@", "enter", -1f, -1f, 2, 0, -1000f, 0);
                            // Player control is removed while camera control is left on, and the
                            // HUD and radar are hidden for the whole seated period.
                            Players.SetPlayerControl(false, Players.PlayerControlFlags.SPC_LEAVE_CAMERA_CONTROL_ON);
                            HudHandler.HudandRadar(false, false);
    
                            // Script.Wait(0) yields one frame per pass, so nothing else in this
                            // script's tick runs until the enter scene ends. The camera view and
                            // computer screen are re-applied each frame.
                            while(Peds.GetSynchronizedScenePhase(AnimID) < 1f)
                            {
                                Cameras.SetFollowPedCamViewNode(4);
                                BusinessComputerScaleform.DrawComputer();
                                Script.Wait(0);
                            }

                            // Sends 190 then 189, the same codes ComputerControl uses for right
                            // and left, then reads the selection back. This makes CurrentSelection
                            // match the highlighted slot from the first seated frame.
                            BusinessComputerScaleform.SetInputEvent(190);
                            BusinessComputerScaleform.SetInputEvent(189);
                            BusinessComputerScaleform.CurrentSelection = BusinessComputerScaleform.GetCurrentSelection();

                        }
                }
            }
            else
            {
                // Only acts once the current scene has finished, i.e. when the player is seated.
                if(Peds.GetSynchronizedScenePhase(AnimID) >= 1f)
                {
                    Cameras.SetFollowPedCamViewNode(4);
                    HudHandler.DisplayHelpTextFrame("Press ~INPUT_CELLPHONE_CANCEL~ to exit computer.");

                    if(Game.IsControlJustPressed(GTA.Control.PhoneCancel))
                    {
                        Audios.PlaySoundFrontend(-1, "Click_Back", "DLC_23_2_Salvage_Yard_Computer_Sounds", true);
                        Tasks.LoadDict("anim@scripted@freemode@ig12_use_computer@male@");

                        BusinessComputerScaleform.DrawComputerTimed(50);
                        // AnimID now refers to the exit scene, played at the same position and
                        // rotation as the enter scene.
                        AnimID = Peds.CreateSynchronizedScene(new Vector3(1177.308f, -3252.784f, -49.562893f), new Vector3(0f, 0f, -0.05921936f));
                        Tasks.TaskSynchronizedScene(Game.Player.Character, AnimID, "anim@scripted@freemode@ig12_use_computer@male@", "exit", -1f, -1f, 536870912, 0, 1000f, 0);


                        // Camera and HUD are restored before the exit scene plays, but control is
                        // only returned after it ends.
                        Cameras.SetFollowPedCamViewNode(0);
                        HudHandler.HudandRadar(true, true);

                        while(Peds.GetSynchronizedScenePhase(AnimID) < 1f)
                        {
                            BusinessComputerScaleform.DrawComputer();
                            Script.Wait(0);
                        }

                        // Control comes back after the exit scene reaches phase 1. The scene is
                        // then released and AnimID reset to 0, so the enter prompt can show again.
                        Players.SetPlayerControl(true, Players.PlayerControlFlags.SPC_LEAVE_CAMERA_CONTROL_ON);
                        Game.Player.Character.Task.ClearAll();
                        Peds.TakeOwnershipOfSynchronizedScene(AnimID);
                        AnimID = 0;

                    }
                }

            }
        }

        /// <summary>
        /// Forced exit that skips the exit animation. It deletes the monitor and the heist table
        /// render target, then restores camera, HUD and control and releases the scene. Because
        /// Moniter becomes null, ComputerHandler recreates it on its next tick inside the interior.
        /// </summary>
        public static void ExitComputer()
        {
            if (Moniter != null)
            {
                Moniter.Delete();
                Moniter = null;
            }

            if (GarageHeist.HeistTable.TableRT != null)
            {
                GarageHeist.HeistTable.TableRT.Delete();
                GarageHeist.HeistTable.TableRT = null;
            }

            HudHandler.ClearHelp(true);
            Cameras.SetFollowPedCamViewNode(0);
            HudHandler.HudandRadar(true, true);
            Players.SetPlayerControl(true, Players.PlayerControlFlags.SPC_LEAVE_CAMERA_CONTROL_ON);
            Game.Player.Character.Task.ClearAll();
            Peds.TakeOwnershipOfSynchronizedScene(AnimID);
            AnimID = 0;
        }

        public static void ComputerControl()
        {
            // Input is read only when seated and the scaleform is loaded.
            if(OnComputer && BusinessComputerScaleform.ScaleID != 0)
            {
                if(GTA5DEBUG.GTADEBUG) GTA5DEBUG.DisplayUiTextPromptDebug(BusinessComputerScaleform.CurrentSelection);

                if(Game.IsControlJustPressed(GTA.Control.FrontendAccept))
                {
                    // -1 means no slot is highlighted, so accept does nothing.
                    if(BusinessComputerScaleform.CurrentSelection != -1)
                    {
                        Audios.PlaySoundFrontend(-1, "Click_Accept", "DLC_23_2_Salvage_Yard_Computer_Sounds", true);

                        // CurrentSelection indexes VehicleList directly, so it has to stay within
                        // 0 to 2.
                        SelectedVehicle = VehicleList[BusinessComputerScaleform.CurrentSelection];
                        StartRandomMission();

                    }
                }

                if(Game.IsControlJustPressed(GTA.Control.MoveRightOnly))
                {
                    Audios.PlaySoundFrontend(-1, "Click_Navigate", "DLC_23_2_Salvage_Yard_Computer_Sounds", true);
                    BusinessComputerScaleform.SetInputEvent(190);
                }

                if(Game.IsControlJustPressed(GTA.Control.MoveLeftOnly))
                {
                    Audios.PlaySoundFrontend(-1, "Click_Navigate", "DLC_23_2_Salvage_Yard_Computer_Sounds", true);
                    BusinessComputerScaleform.SetInputEvent(189);
                }
            }


        }

        /// <summary>
        /// Builds new entries on every call, each with a new random value between its two bounds,
        /// so prices change at every reroll. There are three groups of nine vehicles. Low bounds
        /// run from 30,000 to 690,342, medium from 398,123 to 1,947,001, and high from 1,000,000 to
        /// 3,750,001.
        /// </summary>
        public static Dictionary<VehicleGroup, List<VehicleComputerData>> RefreshVehicleDataDictionary()
        {
            return new Dictionary<VehicleGroup, List<VehicleComputerData>>
            {
                {VehicleGroup.VG_LOW, new List<VehicleComputerData>
                    {
                        //Declasse Impaler SZ | impaler5
                        new VehicleComputerData("Declasse Impaler SZ", Maths.GetRandomIntInRange(400000, 568001), "impaler5", "sssa_dlc_2023_2", 0, BusinessComputerScaleform.SetVehicleState.VS_AVAILABLE, false, (VehicleHash)GTA5DEBUG.joaat("impaler5")),
                        //Karin Asterope GZ | asterope2
                        new VehicleComputerData("Karin Asterope GZ", Maths.GetRandomIntInRange(267000, 459001), "asterope2", "sssa_dlc_2023_2", 0, BusinessComputerScaleform.SetVehicleState.VS_AVAILABLE, false, (VehicleHash)GTA5DEBUG.joaat("asterope2")),
                        //Karin Vivanite | vivanite
                        new VehicleComputerData("Karin Vivanite", Maths.GetRandomIntInRange(163000, 269496), "vivanite", "sssa_dlc_2023_2", 0, BusinessComputerScaleform.SetVehicleState.VS_AVAILABLE, false, (VehicleHash)GTA5DEBUG.joaat("vivanite")),
                        //Weeny Issi Rally | issi8
                        new VehicleComputerData("Weeny Issi Rally", Maths.GetRandomIntInRange(223000, 367493), "issi8", "sssa_dlc_xmas2022", 0, BusinessComputerScaleform.SetVehicleState.VS_AVAILABLE, false, (VehicleHash)GTA5DEBUG.joaat("issi8")),
                        //Dinka Postlude | postlude
                        new VehicleComputerData("Dinka Postlude", Maths.GetRandomIntInRange(50000, 245274), "postlude", "sssa_dlc_sum2", 0, BusinessComputerScaleform.SetVehicleState.VS_AVAILABLE, false, (VehicleHash)GTA5DEBUG.joaat("postlude")),
                        //Übermacht Rhinehart | rhinehart
                        new VehicleComputerData("Übermacht Rhinehart", Maths.GetRandomIntInRange(70000, 486273), "rhinehart", "sssa_dlc_sum2", 0, BusinessComputerScaleform.SetVehicleState.VS_AVAILABLE, false, (VehicleHash)GTA5DEBUG.joaat("rhinehart")),
                        //Brioso 300 Widebody | brioso3
                        new VehicleComputerData("Brioso 300 Widebody", Maths.GetRandomIntInRange(30000, 178648), "brioso2", "lsc_dlc_sum2", 0, BusinessComputerScaleform.SetVehicleState.VS_AVAILABLE, false, (VehicleHash)GTA5DEBUG.joaat("brioso3")),
                        //Enus Deity | deity
                        new VehicleComputerData("Enus Deity", Maths.GetRandomIntInRange(80000, 230574), "deity", "lgm_dlc_security", 0, BusinessComputerScaleform.SetVehicleState.VS_AVAILABLE, false, (VehicleHash)GTA5DEBUG.joaat("deity")),
                        //Obey Tailgater S | tailgater2
                        new VehicleComputerData("Obey Tailgater S", Maths.GetRandomIntInRange(329483, 690342), "tailgater2", "lgm_dlc_tuner", 0, BusinessComputerScaleform.SetVehicleState.VS_AVAILABLE, false, (VehicleHash)GTA5DEBUG.joaat("tailgater2")),

                    }
                },
                {VehicleGroup.VG_MEDIUM, new List<VehicleComputerData>
                    {
                        //Vapid Dominator GT | dominator9
                        new VehicleComputerData("Vapid Dominator GT", Maths.GetRandomIntInRange(500000, 948302), "dominator9", "sssa_dlc_2023_2", 0, BusinessComputerScaleform.SetVehicleState.VS_AVAILABLE, false, (VehicleHash)GTA5DEBUG.joaat("dominator9")),
                        //Maibatsu MonstroCiti | monstrociti
                        new VehicleComputerData("Maibatsu MonstroCiti", Maths.GetRandomIntInRange(438050, 1485001), "monstrociti", "sssa_dlc_2023_01", 0, BusinessComputerScaleform.SetVehicleState.VS_AVAILABLE, false, (VehicleHash)GTA5DEBUG.joaat("monstrociti")),
                        //Vapid Ratel | ratel
                        new VehicleComputerData("Vapid Ratel", Maths.GetRandomIntInRange(583201, 1137001), "ratel", "sssa_dlc_2023_01", 0, BusinessComputerScaleform.SetVehicleState.VS_AVAILABLE, false, (VehicleHash)GTA5DEBUG.joaat("ratel")),
                        //Declasse Walton L35 | l35
                        new VehicleComputerData("Declasse Walton L35", Maths.GetRandomIntInRange(489452, 690184), "l35", "sssa_dlc_2023_01", 0, BusinessComputerScaleform.SetVehicleState.VS_AVAILABLE, false, (VehicleHash)GTA5DEBUG.joaat("l35")),
                        //Classique Broadway | broadway
                        new VehicleComputerData("Classique Broadway", Maths.GetRandomIntInRange(598123, 925001), "broadway", "lgm_dlc_xmas2022", 0, BusinessComputerScaleform.SetVehicleState.VS_AVAILABLE, false, (VehicleHash)GTA5DEBUG.joaat("broadway")),
                        //Declasse Draugur | draugur
                        new VehicleComputerData("Declasse Draugur", Maths.GetRandomIntInRange(398123, 825001), "draugur", "sssa_dlc_sum2", 0, BusinessComputerScaleform.SetVehicleState.VS_AVAILABLE, false, (VehicleHash)GTA5DEBUG.joaat("draugur")),
                        //Imponte Ruiner ZZ-8 | ruiner4
                        new VehicleComputerData("Imponte Ruiner ZZ-8", Maths.GetRandomIntInRange(495832, 1745921), "ruiner4", "sssa_dlc_sum2", 0, BusinessComputerScaleform.SetVehicleState.VS_AVAILABLE, false, (VehicleHash)GTA5DEBUG.joaat("ruiner4")),
                        //Declasse Vigero ZX | vigero2
                        new VehicleComputerData("Declasse Vigero ZX", Maths.GetRandomIntInRange(823954, 1947001), "vigero2", "sssa_dlc_sum2", 0, BusinessComputerScaleform.SetVehicleState.VS_AVAILABLE, false, (VehicleHash)GTA5DEBUG.joaat("vigero2")),
                        //Vapid Dominator ASP | dominator7
                        new VehicleComputerData("Vapid Dominator ASP", Maths.GetRandomIntInRange(494309, 1590392), "dominator7", "sssa_dlc_tuner", 0, BusinessComputerScaleform.SetVehicleState.VS_AVAILABLE, false, (VehicleHash)GTA5DEBUG.joaat("dominator7")),

                    }
                },
                {VehicleGroup.VG_HIGH, new List<VehicleComputerData>
                    {
                        //Turismo Omaggio | turismo3
                        new VehicleComputerData("Turismo Omaggio", Maths.GetRandomIntInRange(2000000, 2845001), "turismo3", "lgm_dlc_2023_2", 0, BusinessComputerScaleform.SetVehicleState.VS_AVAILABLE, false, (VehicleHash)GTA5DEBUG.joaat("turismo3")),
                        //Hotring Hellfire | gauntlet6
                        new VehicleComputerData("Hotring Hellfire", Maths.GetRandomIntInRange(1000000, 1810001), "gauntlet6", "sssa_dlc_2023_01", 0, BusinessComputerScaleform.SetVehicleState.VS_AVAILABLE, false, (VehicleHash)GTA5DEBUG.joaat("gauntlet6")),
                        //GTO Stinger TT | stingertt
                        new VehicleComputerData("GTO Stinger TT", Maths.GetRandomIntInRange(1600000, 2380001), "stingertt", "lgm_dlc_2023_01", 0, BusinessComputerScaleform.SetVehicleState.VS_AVAILABLE, false, (VehicleHash)GTA5DEBUG.joaat("stingertt")),
                        //Hotring Everon | everon2
                        new VehicleComputerData("Hotring Everon", Maths.GetRandomIntInRange(1000000, 1790001), "everon2", "sssa_dlc_xmas2022", 0, BusinessComputerScaleform.SetVehicleState.VS_AVAILABLE, false, (VehicleHash)GTA5DEBUG.joaat("everon2")),
                        //Toundra Panthere | panthere
                        new VehicleComputerData("Toundra Panthere", Maths.GetRandomIntInRange(1300000, 2170001), "panthere", "lgm_dlc_xmas2022", 0, BusinessComputerScaleform.SetVehicleState.VS_AVAILABLE, false, (VehicleHash)GTA5DEBUG.joaat("panthere")),
                        //Benefactor SM722 | sm722
                        new VehicleComputerData("Benefactor SM722", Maths.GetRandomIntInRange(1400000, 2115001), "sm722", "lgm_dlc_sum2", 0, BusinessComputerScaleform.SetVehicleState.VS_AVAILABLE, false, (VehicleHash)GTA5DEBUG.joaat("sm722")),
                        //Pegassi Torero XO | torero2
                        new VehicleComputerData("Pegassi Torero XO", Maths.GetRandomIntInRange(2000000, 2890001), "torero2", "lgm_dlc_sum2", 0, BusinessComputerScaleform.SetVehicleState.VS_AVAILABLE, false, (VehicleHash)GTA5DEBUG.joaat("torero2")),
                        //Dewbauchee Champion | champion
                        new VehicleComputerData("Dewbauchee Champion", Maths.GetRandomIntInRange(2800000, 3750001), "champion", "lgm_dlc_security", 0, BusinessComputerScaleform.SetVehicleState.VS_AVAILABLE, false, (VehicleHash)GTA5DEBUG.joaat("champion")),
                        //Penaud La Coureuse | coureur
                        new VehicleComputerData("Penaud La Coureuse", Maths.GetRandomIntInRange(2800000, 3750001), "coureur", "lgm_dlc_2023_01", 0, BusinessComputerScaleform.SetVehicleState.VS_AVAILABLE, false, (VehicleHash)GTA5DEBUG.joaat("coureur")),

                    }
                }
            };
        }

        /// <summary>
        /// Acts only when ScaleID is 0. It deletes first, so a stale handle is cleared before the
        /// scaleform is requested and set up again.
        /// </summary>
        public static void RefreshComputer()
        {
            if(BusinessComputerScaleform.ScaleID == 0)
            {
                BusinessComputerScaleform.DeleteScaleform();
                BusinessComputerScaleform.RequestScaleform();
                BusinessComputerScaleform.SetupScaleform();
            }
        }

        /// <summary>
        /// Setting the timer to 0 makes the next VehicleListControl call reroll, because GameTime
        /// is then greater than the timer.
        /// </summary>
        public static void RefreshCarList() => VehicleListRefreshTimer = 0;

        public static void VehicleListControl()
        {
            // Example: a reroll at GameTime 100,000 sets the timer to 2,500,000, and the next
            // reroll happens once GameTime exceeds that.
            if(Game.GameTime > VehicleListRefreshTimer)
            {
                VehicleData = RefreshVehicleDataDictionary();
                VehicleList.Clear();

                for(int i = 0; i < 3; i++)
                {
                    // Cases 0 to 5 fold into groups. Values 0 to 2 give low, 3 to 4 medium, and 5
                    // high, so with an even draw a pick is low half the time, medium a third and
                    // high a sixth.
                    int randomGroup = Maths.GetRandomIntInRange(0, 6);

                    //LOW is weighted higher to keep more expensive cars from popping up as often.
                    switch (randomGroup)
                    {
                        case 0:
                        case 1:
                        case 2:
                            randomGroup = 0;
                            break;
                        case 3:
                        case 4:
                            randomGroup = 1;
                            break;
                        case 5:
                            randomGroup = 2;
                            break;
                    }

                    // The index is drawn with Count as its upper bound, which is the same range
                    // the cases above treat as exclusive.
                    VehicleComputerData Vehicle = VehicleData[(VehicleGroup)randomGroup][Maths.GetRandomIntInRange(0, VehicleData[(VehicleGroup)randomGroup].Count)];

                    // A duplicate is redrawn from the same group, waiting one frame per retry.
                    // Only two earlier picks can clash within a group of nine, so a free entry
                    // always remains and the loop ends.
                    while(VehicleList.Contains(Vehicle))
                    {
                        Vehicle = VehicleData[(VehicleGroup)randomGroup][Maths.GetRandomIntInRange(0, VehicleData[(VehicleGroup)randomGroup].Count)];
                        Script.Wait(0);
                    }

                    VehicleList.Add(Vehicle);
                }

                // 2,400,000 milliseconds is 40 minutes of game time before the next reroll.
                VehicleListRefreshTimer = Game.GameTime + 2400000;
                // In this class SetVehicles is only called here, so a list rolled while ScaleID is
                // 0 is not pushed until the next reroll.
                SetVehicles();
            }
        }

        /// <summary>
        /// Clears each slot before filling it. Indices 0 to 2 rely on VehicleList holding three
        /// entries, which VehicleListControl always adds after clearing.
        /// </summary>
        public static void SetVehicles()
        {
            if(BusinessComputerScaleform.ScaleID != 0)
            {
                if(VehicleList.Count > 0)
                {
                    for(int i = 0; i < 3; i++)
                    {
                        BusinessComputerScaleform.ClearVehicle(i);
                        BusinessComputerScaleform.SetVehicle(i, VehicleList[i].Name, VehicleList[i].Value, VehicleList[i].Txn, VehicleList[i].Txd, VehicleList[i].SalvageValue, VehicleList[i].State, VehicleList[i].Ownable);
                    }
                }
            }
        }

        /// <summary>
        /// Draws 0 to 9 and starts the matching mission class. ActiveMission is assigned before
        /// StartMission, so it is already set while the mission starts. GarageBusinessControl then
        /// calls UpdateMission on it each tick.
        /// </summary>
        public static void StartRandomMission()
        {
            int random = Maths.GetRandomIntInRange(0, 10);

            switch (random)
            {
                case 0:
                    Missions.BusinessMission01 mission0 = new Missions.BusinessMission01();
                    Story.ActiveMission = mission0; 
                    Story.ActiveMission.StartMission();
                    break;
                case 1:
                    Missions.BusinessMission02 mission1 = new Missions.BusinessMission02();
                    Story.ActiveMission = mission1; 
                    Story.ActiveMission.StartMission();
                    break;
                case 2:
                    Missions.BusinessMission03 mission2 = new Missions.BusinessMission03();
                    Story.ActiveMission = mission2; 
                    Story.ActiveMission.StartMission();
                    break;
                case 3:
                    Missions.BusinessMission04 mission3 = new Missions.BusinessMission04();
                    Story.ActiveMission = mission3; 
                    Story.ActiveMission.StartMission();
                    break;
                case 4:
                    Missions.BusinessMission05 mission4 = new Missions.BusinessMission05();
                    Story.ActiveMission = mission4; 
                    Story.ActiveMission.StartMission();
                    break;
                case 5:
                    Missions.BusinessMission06 mission5 = new Missions.BusinessMission06();
                    Story.ActiveMission = mission5; 
                    Story.ActiveMission.StartMission();
                    break;
                case 6:
                    Missions.BusinessMission07 mission6 = new Missions.BusinessMission07();
                    Story.ActiveMission = mission6; 
                    Story.ActiveMission.StartMission();
                    break;
                case 7:
                    Missions.BusinessMission08 mission7 = new Missions.BusinessMission08();
                    Story.ActiveMission = mission7; 
                    Story.ActiveMission.StartMission();
                    break;
                case 8:
                    Missions.BusinessMission09 mission8 = new Missions.BusinessMission09();
                    Story.ActiveMission = mission8; 
                    Story.ActiveMission.StartMission();
                    break;
                case 9:
                    Missions.BusinessMission10 mission9 = new Missions.BusinessMission10();
                    Story.ActiveMission = mission9; 
                    Story.ActiveMission.StartMission();
                    break;
            }
        }


    }
}
