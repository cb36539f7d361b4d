/*
 * Runs the heist planning table in one interior. While the player's character is in the same
 * interior as the point (1200, -3250, -50), it spawns a frozen, blipped table prop and a render
 * target, then runs three per-tick steps in order: entering and leaving the table, the scripted
 * camera, and menu input. Leaving that interior deletes the prop, its blip and the render target.
 * All state sits in static fields shared between ticks. OnTable, which is true while the character
 * plays the looping idle animation, gates the camera and the menu, and the menu starts one of four
 * missions based on the Prep flags.
 */
using CruelMasterMC.Common;
using CruelMasterMC.Common.CAudio;
using CruelMasterMC.Common.CCamera;
using CruelMasterMC.Common.CDEBUG;
using CruelMasterMC.Common.CEntity;
using CruelMasterMC.Common.CGraphic;
using CruelMasterMC.Common.CInterior;
using CruelMasterMC.Common.CMath;
using CruelMasterMC.Common.CPad;
using CruelMasterMC.Common.CPed;
using CruelMasterMC.Common.CPlayer;
using CruelMasterMC.Common.CTask;
using GTA;
using GTA.Math;
using GTA.Native;
using System;
using TheGoochGarage.GarageBusiness;
using TheGoochGarage.GarageHeist.Missions;

namespace TheGoochGarage.GarageHeist
{
    /// <summary>
    /// Every member is static, so there is one table per script, and its state lasts across ticks
    /// until Cleanup, ExitTable or leaving the interior clears it.
    /// </summary>
    public class HeistTable
    {

        // Props
        public static Prop TableRT;

        // Cameras
        public static Camera CutsceneCam;
        public static Camera CutsceneCam2;

        // Rendertarget
        public static RenderTarget TableRender;

        // Public Int
        public static int AnimID;

        // Public Bool
        public static bool OnTable { get => Entities.IsEntityPlayingAnim(Game.Player.Character, "anim@scripted@submarine@ig18_sub_screen@male@", "idle_b_male", 3); }
        /// <summary>
        /// Each Prep flag that is true blocks its own mission in TableControl (Prep1 for 101, Prep2
        /// for 102, Prep3 for 106). All three must be true to start 104, and they also change which
        /// items give the error sound when moving down.
        /// </summary>
        public static bool Prep1;
        public static bool Prep2;
        public static bool Prep3;

        /// <summary>
        /// Meant to be called every tick. Nothing runs until Story.StoryProgress is above 1, so at
        /// progress 0 or 1 the table prop is never spawned and the scaleform is never driven.
        /// </summary>
        public static void Control()
        {
            if (Story.StoryProgress > 1)
            {
                HeistTableHandler();
                HeistTableScaleform.Control();
            }
        }

        /// <summary>
        /// Add and Remove objects depending on player location
        /// </summary>
        public static void HeistTableHandler()
        {
            // Compares interior identifiers rather than distances, so any position inside the
            // interior that holds the fixed point counts as being at the table's location.
            if (Interiors.GetInteriorFromEntity(Game.Player.Character) == Interiors.GetInteriorFromCoords(new Vector3(1200f, -3250f, -50f)))
            {
                if (TableRT == null)
                {
                    // The null check means creation happens once per visit. Later ticks reuse the
                    // stored prop until leaving the interior or a cleanup nulls it.
                    TableRT = World.CreatePropNoOffset(GTA5DEBUG.RequestModel(1553525713), new Vector3(1190.231f, -3259.771f, -49.18446f), new Vector3(-90.0000f, 179.4697f, 0.0000f), false);
                    // Creation is retried once per frame, yielding with Script.Wait(0), and the
                    // method does not continue until a prop exists.
                    while (TableRT == null) { Script.Wait(0); TableRT = World.CreatePropNoOffset(GTA5DEBUG.RequestModel(1553525713), new Vector3(1190.231f, -3259.771f, -49.18446f), new Vector3(-90.0000f, 179.4697f, 0.0000f), false); }
                    // Frozen in place so the camera offsets and the standing point used later stay
                    // lined up with the table.
                    TableRT.IsPositionFrozen = true;
                    TableRT.AddBlip();
                    // Blocks frame by frame until the blip exists, so the sprite, colour and name
                    // below are applied to a real blip.
                    while (TableRT.AttachedBlip == null) { Script.Wait(0); }
                    TableRT.AttachedBlip.Sprite = (BlipSprite)837;
                    TableRT.AttachedBlip.Color = BlipColor.Blue;
                    TableRT.AttachedBlip.Name = "Heist Planning";
                }
                if (TableRender == null)
                {
                    // Created once per visit, like the prop, and disposed and nulled when the
                    // character leaves the interior, so re-entering builds a fresh one.
                    TableRender = new RenderTarget("m32_yarduv_plan_01a", "m23_2_prop_m32_yarduv_plan_01a", true);
                }

                // Controls
                TableAnimControl();
                // The camera and menu steps both depend on OnTable, which the animation step above
                // turns on by starting the idle loop and turns off by playing the exit animation.
                TableCameraControl();
                TableControl();
            }
            else
            {
                // The blip is deleted before its prop, and the field is nulled so the next visit
                // passes the null check and respawns everything.
                if (TableRT != null)
                {
                    if (TableRT.AttachedBlip != null)
                    {
                        TableRT.AttachedBlip.Delete();
                    }
                    TableRT.Delete();
                    TableRT = null;
                }
                if (TableRender != null)
                {
                    TableRender.Dispose();
                    TableRender = null;
                }
            }
        }

        /// <summary>
        /// Object Cleanup on unload
        /// </summary>
        public static void Cleanup()
        {
            // Same teardown as leaving the interior, plus both cameras and the scaleform. Every
            // field is null-checked and then nulled, so a second call finds nothing left to
            // delete.
            if (TableRT != null)
            {
                if (TableRT.AttachedBlip != null)
                {
                    TableRT.AttachedBlip.Delete();
                }
                TableRT.Delete();
                TableRT = null;
            }
            if (TableRender != null)
            {
                TableRender.Dispose();
                TableRender = null;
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
            HeistTableScaleform.Cleanup();
        }

        /// <summary>
        /// Update the Scaleform
        /// </summary>
        public static void RefreshTable()
        {
            // Rebuilds only when ScaleID is 0, in the order delete, request, set up; with a
            // non-zero ID the call does nothing.
            if (HeistTableScaleform.ScaleID == 0)
            {
                HeistTableScaleform.DeleteScaleform();
                HeistTableScaleform.RequestScaleform();
                HeistTableScaleform.SetupScaleform();
            }
        }

        /// <summary>
        /// Exit out of the Table Objects
        /// </summary>
        public static void ExitTable()
        {
            // Tears the table session down from outside the tick loop. It deletes the business
            // computer's monitor, the table prop and both cameras, then restores help text, the
            // follow-camera view, HUD, radar and player control.
            if (BusinessComputer.Moniter != null)
            {
                BusinessComputer.Moniter.Delete();
                BusinessComputer.Moniter = null;
            }

            if (TableRT != null)
            {
                TableRT.Delete();
                TableRT = null;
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

            HudHandler.ClearHelp(true);
            Cameras.SetFollowPedCamViewNode(0);
            HudHandler.HudandRadar(true, true);
            Players.SetPlayerControl(true, Players.PlayerControlFlags.SPC_LEAVE_CAMERA_CONTROL_ON);
        }

        /// <summary>
        /// Control Players interaction with the Table
        /// </summary>
        public static unsafe void TableAnimControl()
        {
            // The entering and idle animations mark the player as at the table. If neither is
            // playing, the first branch offers entry; otherwise the second branch offers leaving.
            if (!Entities.IsEntityPlayingAnim(Game.Player.Character, "anim@scripted@submarine@ig18_sub_screen@male@", "enter_male", 3) && !Entities.IsEntityPlayingAnim(Game.Player.Character, "anim@scripted@submarine@ig18_sub_screen@male@", "idle_b_male", 3))
            {
                // Entry is only offered within 1 unit of the standing point and while no story
                // mission is active.
                if (Game.Player.Character.Position.DistanceTo(new Vector3(1190.037f, -3258.699f, -48.99769f)) < 1f && !Story.OnMission())
                {
                    HudHandler.DisplayHelpTextFrame("Press ~INPUT_CONTEXT~ to look at the table.");
                    if (Game.IsControlJustPressed(GTA.Control.Context))
                    {
                        Cameras.SetFollowPedCamViewNode(0);
                        // Movement control is removed but camera control is kept, which the later
                        // camera step relies on because it copies the gameplay camera's rotation.
                        Players.SetPlayerControl(false, Players.PlayerControlFlags.SPC_LEAVE_CAMERA_CONTROL_ON);
                        Tasks.LoadDict("anim@scripted@submarine@ig18_sub_screen@male@");
                        // This whole entry sequence blocks inside one tick, so the table scaleform
                        // is drawn explicitly between its steps and inside every wait loop.
                        HeistTableScaleform.DrawTableTimed(50);
                        // This local receives an identifier written through its address by the
                        // first native call below. It is separate from the static AnimID field,
                        // which is read later when leaving.
                        int AnimID = 0;
                        // Native calls by raw hash. The first and last take the address of the
                        // local AnimID, the middle ones take its value, and one also takes the
                        // character.
                        Function.Call(unchecked((Hash)(-1691864432734772949L)), new InputArgument[]
                        {
                            (InputArgument)(void*)(&AnimID)
                        });
                        Function.Call(unchecked((Hash)(-3436274594609559034L)), new InputArgument[]
                        {
                            (InputArgument)0,
                            1190.037f,
                            -3258.5989f,
                            -48.99769f,
                            180.7726f,
                            8f
                        });
                        Function.Call((Hash)4172351724727787723, new InputArgument[]
                        {
                            (InputArgument)AnimID
                        });
                        Function.Call((Hash)6537601060411640379, new InputArgument[]
                        {
                            (InputArgument)Game.Player.Character,
                            (InputArgument)AnimID
                        });
                        Function.Call((Hash)4053593907568086412, new InputArgument[]
                        {
                            (InputArgument)(void*)(&AnimID)
                        });
                        HeistTableScaleform.DrawTableTimed(500);
                        // Polls a native on the character once per frame, drawing the table each
                        // time, and continues only when it returns -1.
                        while (Function.Call<int>((Hash)47570426378728755, new InputArgument[]
                        {
                            Game.Player.Character
                        }) != -1)
                        {
                            HeistTableScaleform.DrawTable();
                            Script.Wait(0);
                        }
                        HeistTableScaleform.DrawTableTimed(1000);

                        // Plays the entry animation at the fixed standing point with heading
                        // 180.7726. It holds the end frame and has no fixed duration (-1), so the
                        // wait loop below decides when to move on.
                        Tasks.TaskPlayAnimAdvanced(Game.Player.Character, "anim@scripted@submarine@ig18_sub_screen@male@", "enter_male", new Vector3(1190.037f, -3258.699f, -48.99769f), new Vector3(0f, 0f, 180.7726f), 8f, 8f, -1, (Tasks.AnimFlags)AnimationFlags.StayInEndFrame, -1f, (byte)Tasks.P5.FullBody, 0);
                        Players.SetPlayerControl(false, Players.PlayerControlFlags.SPC_LEAVE_CAMERA_CONTROL_ON);
                        HudHandler.HudandRadar(false, false);

                        // Animation time runs from 0 to 1, so this loop waits for the entry clip
                        // to finish while still drawing the table.
                        while (Entities.GetEntityAnimCurrentTime(Game.Player.Character, "anim@scripted@submarine@ig18_sub_screen@male@", "enter_male") < 1f)
                        {
                            HeistTableScaleform.DrawTable();
                            Script.Wait(0);
                        }

                        // Switches to the looping idle at heading 177.7726, 3 degrees less than
                        // the entry heading. This is the clip OnTable checks, so from here the
                        // camera and menu steps become active.
                        Tasks.TaskPlayAnimAdvanced(Game.Player.Character, "anim@scripted@submarine@ig18_sub_screen@male@", "idle_b_male", new Vector3(1190.037f, -3258.699f, -48.99769f), new Vector3(0f, 0f, 177.7726f), -8f, -8f, -1, (Tasks.AnimFlags)AnimationFlags.Loop, -1f, (byte)Tasks.P5.FullBody, 0);
                        // Reads the current highlight from the scaleform on entry, so TableControl
                        // starts from the item actually shown.
                        HeistTableScaleform.CurrentSelection = HeistTableScaleform.GetCurrentSelection();
                    }
                }
            }
            else
            {
                // This branch runs on every tick while the entry or idle animation plays, so the
                // prompt is redrawn each frame.
                Cameras.SetFollowPedCamViewNode(0);
                // Only the prompt text depends on the input device. The leave check below always
                // tests FrontendRright.
                if (Pads.IsUsingKeyboardAndMouse(2))
                {
                    HudHandler.DisplayHelpTextFrame("Press ~INPUT_FRONTEND_RRIGHT~ to leave the table.");
                }
                else
                {
                    HudHandler.DisplayHelpTextFrame("Press ~INPUT_FRONTEND_CANCEL~ to leave the table.");
                }


                if (Game.IsControlJustPressed(GTA.Control.FrontendRright))
                {
                    // Turns script cameras off with a 1500 ms ease back to the gameplay camera.
                    // Once the idle clip is replaced, OnTable goes false and the camera step
                    // deletes the cutscene camera.
                    Cameras.RenderScriptCams(false, true, 1500, true, false, 0);
                    Audios.PlaySoundFrontend(-1, "Highlight_Cancel", "DLC_HEIST_PLANNING_BOARD_SOUNDS", true);
                    Tasks.TaskPlayAnimAdvanced(Game.Player.Character, "anim@scripted@submarine@ig18_sub_screen@male@", "exit_male", new Vector3(1190.037f, -3258.699f, -48.99769f), new Vector3(0f, 0f, 177.7726f), -8f, -8f, -1, (Tasks.AnimFlags)AnimationFlags.StayInEndFrame, -1f, (byte)Tasks.P5.FullBody, 0);
                    Cameras.SetFollowPedCamViewNode(0);
                    HudHandler.HudandRadar(true, true);
                    // Blocks until the exit clip reaches its end, drawing the table each frame.
                    // Control is restored only after that.
                    while (Entities.GetEntityAnimCurrentTime(Game.Player.Character, "anim@scripted@submarine@ig18_sub_screen@male@", "exit_male") < 1f)
                    {
                        HeistTableScaleform.DrawTable();
                        Script.Wait(0);
                    }
                    Players.SetPlayerControl(true, Players.PlayerControlFlags.SPC_LEAVE_CAMERA_CONTROL_ON);
                    Game.Player.Character.Task.ClearAll();
                    // Ownership is taken using the static AnimID, which is then reset to 0.
                    Peds.TakeOwnershipOfSynchronizedScene(AnimID);
                    AnimID = 0;
                }
            }
        }

        /// <summary>
        /// Control Camera view watching the Table
        /// </summary>
        public static void TableCameraControl()
        {
            // The script camera needs both the idle animation and the prop, because the camera is
            // attached to the prop.
            if (OnTable && TableRT != null)
            {
                if (CutsceneCam == null)
                {
                    CutsceneCam = Cameras.CreateCutsceneCam();
                    // Attaches the camera to the table prop with offsets (0.5, -2, -1) and (0.5,
                    // 0, 0) and a starting field of view of 50.
                    Cameras.SetCutsceneCamAttach(CutsceneCam, TableRT, TableRT, new Vector3(0.5f, -2f, -1f), new Vector3(0.5f, 0f, 0f), true, true, 50f, 0, 0.5f);
                    // Pitch is clamped to -70..-50 and yaw to ±30 because the gameplay camera's
                    // rotation is copied onto the cutscene camera, which keeps the view pointed
                    // down at the table.
                    GameplayCamera.ClampPitch(-70f, -50f);
                    GameplayCamera.ClampYaw(-30f, 30f);
                    // The expression always evaluates to 0, which lines the gameplay camera up
                    // with the character's heading.
                    GameplayCamera.RelativeHeading = (Game.Player.Character.Heading - Game.Player.Character.Heading);
                    GameplayCamera.RelativePitch = 1f;
                    // Pointing is stopped so the Rotation assignment, and not a look-at target,
                    // sets where the camera faces.
                    CutsceneCam.StopPointing();
                    CutsceneCam.Rotation = GameplayCamera.Rotation;
                    Cameras.RenderScriptCams(true, true, 1500, true, false, 0);
                }
                else
                {
                    GameplayCamera.ClampPitch(-70f, -50f);
                    GameplayCamera.ClampYaw(-30f, 30f);
                    // Copying the rotation every tick lets the player's look input steer the
                    // script camera inside the clamps set around it.
                    CutsceneCam.Rotation = GameplayCamera.Rotation;
                    GameplayCamera.ClampPitch(-70f, -50f);
                    GameplayCamera.ClampYaw(-30f, 30f);

                    // Zoom moves 0.5 per tick. Holding Aim keeps reducing while FOV is at least
                    // 30, so from 50 it takes 41 ticks to reach 29.5. Releasing raises it while at
                    // most 50, so it ends at 50.5.
                    if (Game.IsControlPressed(GTA.Control.Aim))
                    {
                        if (CutsceneCam.FieldOfView >= 30f)
                        {
                            CutsceneCam.FieldOfView -= 0.5f;
                        }
                    }
                    else
                    {
                        if (CutsceneCam.FieldOfView <= 50f)
                        {
                            CutsceneCam.FieldOfView += 0.5f;
                        }
                    }
                }
            }
            else
            {
                // When off the table or without the prop, both cameras are deleted and nulled so
                // the next visit creates a new attached camera.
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
            }
        }

        /// <summary>
        /// Control Player interaction with the table objects
        /// </summary>
        public static void TableControl()
        {
            // Menu input is read only while on the table and after the scaleform has a non-zero
            // ScaleID.
            if (OnTable && HeistTableScaleform.ScaleID != 0)
            {
                if(GTA5DEBUG.GTADEBUG) GTA5DEBUG.DisplayUiTextPromptDebug(HeistTableScaleform.CurrentSelection);

                if (Game.IsControlJustPressed(GTA.Control.FrontendAccept))
                {
                    // -1 means no item is highlighted, so accepting does nothing.
                    if (HeistTableScaleform.CurrentSelection != -1)
                    {
                        // Item 101 depends on Prep1, 102 on Prep2 and 106 on Prep3, and 104 needs
                        // all three. Any other value, such as 100 or 103, does nothing on accept.
                        switch (HeistTableScaleform.CurrentSelection)
                        {
                            case 101:
                                // A true flag only plays the error sound, so a finished prep
                                // mission cannot be started again from the table.
                                if (!Prep1)
                                {
                                    Audios.PlaySoundFrontend(-1, "Highlight_Accept", "DLC_HEIST_PLANNING_BOARD_SOUNDS", true);
                                    Cameras.RenderScriptCams(false, true, 1500, true, false, 0);
                                    // Unlike leaving by cancel, there is no wait loop here. The
                                    // exit clip is started and the mission begins in the same
                                    // tick.
                                    Tasks.TaskPlayAnimAdvanced(Game.Player.Character, "anim@scripted@submarine@ig18_sub_screen@male@", "exit_male", new Vector3(1190.037f, -3258.699f, -48.99769f), new Vector3(0f, 0f, 177.7726f), -8f, -8f, -1, Tasks.AnimFlags.WaitForFireEventBeforeBlending, -1f, (byte)Tasks.P5.FullBody, 0);
                                    HeistMission101 Mission = new HeistMission101();
                                    // The mission is stored in Story.ActiveMission before it
                                    // starts, so anything checking Story.OnMission sees it from
                                    // the start.
                                    Story.ActiveMission = Mission;
                                    Story.ActiveMission.StartMission();
                                }    
                                else {Audios.PlaySoundFrontend(-1, "Highlight_Error", "DLC_HEIST_PLANNING_BOARD_SOUNDS", true);}
                            break;

                            case 102:
                                if (!Prep2)
                                {
                                    Audios.PlaySoundFrontend(-1, "Highlight_Accept", "DLC_HEIST_PLANNING_BOARD_SOUNDS", true);
                                    Cameras.RenderScriptCams(false, true, 1500, true, false, 0);
                                    Tasks.TaskPlayAnimAdvanced(Game.Player.Character, "anim@scripted@submarine@ig18_sub_screen@male@", "exit_male", new Vector3(1190.037f, -3258.699f, -48.99769f), new Vector3(0f, 0f, 177.7726f), -8f, -8f, -1, Tasks.AnimFlags.WaitForFireEventBeforeBlending, -1f, (byte)Tasks.P5.FullBody, 0);
                                    HeistMission102 Mission = new HeistMission102();
                                    Story.ActiveMission = Mission;
                                    Story.ActiveMission.StartMission();
                                }
                                else {Audios.PlaySoundFrontend(-1, "Highlight_Error", "DLC_HEIST_PLANNING_BOARD_SOUNDS", true);}
                            break;

                            case 106:
                                if (!Prep3)
                                {
                                    Audios.PlaySoundFrontend(-1, "Highlight_Accept", "DLC_HEIST_PLANNING_BOARD_SOUNDS", true);
                                    Cameras.RenderScriptCams(false, true, 1500, true, false, 0);
                                    Tasks.TaskPlayAnimAdvanced(Game.Player.Character, "anim@scripted@submarine@ig18_sub_screen@male@", "exit_male", new Vector3(1190.037f, -3258.699f, -48.99769f), new Vector3(0f, 0f, 177.7726f), -8f, -8f, -1, Tasks.AnimFlags.WaitForFireEventBeforeBlending, -1f, (byte)Tasks.P5.FullBody, 0);
                                    HeistMission106 Mission = new HeistMission106();
                                    Story.ActiveMission = Mission;
                                    Story.ActiveMission.StartMission();
                                }
                                else {Audios.PlaySoundFrontend(-1, "Highlight_Error", "DLC_HEIST_PLANNING_BOARD_SOUNDS", true);}
                            break;

                            case 104:
                                // The final mission opens only when all three prep flags are true;
                                // otherwise the error sound plays.
                                if(Prep1 && Prep2 && Prep3)
                                {
                                    Audios.PlaySoundFrontend(-1, "Highlight_Accept", "DLC_HEIST_PLANNING_BOARD_SOUNDS", true);
                                    Cameras.RenderScriptCams(false, true, 1500, true, false, 0);
                                    Tasks.TaskPlayAnimAdvanced(Game.Player.Character, "anim@scripted@submarine@ig18_sub_screen@male@", "exit_male", new Vector3(1190.037f, -3258.699f, -48.99769f), new Vector3(0f, 0f, 177.7726f), -8f, -8f, -1, Tasks.AnimFlags.WaitForFireEventBeforeBlending, -1f, (byte)Tasks.P5.FullBody, 0);
                                    HeistMission104 Mission = new HeistMission104();
                                    Story.ActiveMission = Mission;
                                    Story.ActiveMission.StartMission();
                                }
                                else {Audios.PlaySoundFrontend(-1, "Highlight_Error", "DLC_HEIST_PLANNING_BOARD_SOUNDS", true);}
                            break;
                        }
                    }
                }

                if (Game.IsControlJustPressed(GTA.Control.MoveUpOnly))
                {
                    // Each direction sends its input event to the scaleform, then picks a sound
                    // from CurrentSelection. Moving up from 100 or 106 plays the error sound, and
                    // any other item plays the move sound.
                    HeistTableScaleform.SetInputEvent(188);
                    if (HeistTableScaleform.CurrentSelection == 100 || HeistTableScaleform.CurrentSelection == 106)
                    {
                        Audios.PlaySoundFrontend(-1, "Highlight_Error", "DLC_HEIST_PLANNING_BOARD_SOUNDS", true);
                    }
                    else
                    {
                        Audios.PlaySoundFrontend(-1, "Highlight_Move", "DLC_HEIST_PLANNING_BOARD_SOUNDS", true);
                    }
                }

                if (Game.IsControlJustPressed(GTA.Control.MoveDownOnly))
                {
                    HeistTableScaleform.SetInputEvent(187);
                    // The down rule depends on the preps. With all three done, only 104 gives the
                    // error sound. Otherwise 101, 102 and 103 do; for example, with Prep2 false,
                    // moving down from 102 plays the error sound.
                    if(Prep1 && Prep2 && Prep3)
                    {
                        if(HeistTableScaleform.CurrentSelection == 104)
                        {
                            Audios.PlaySoundFrontend(-1, "Highlight_Error", "DLC_HEIST_PLANNING_BOARD_SOUNDS", true);
                        }
                        else
                        {
                            Audios.PlaySoundFrontend(-1, "Highlight_Move", "DLC_HEIST_PLANNING_BOARD_SOUNDS", true);
                        }
                    }
                    else
                    {
                        if(HeistTableScaleform.CurrentSelection == 101 || HeistTableScaleform.CurrentSelection == 102 || HeistTableScaleform.CurrentSelection == 103 )
                        {
                            Audios.PlaySoundFrontend(-1, "Highlight_Error", "DLC_HEIST_PLANNING_BOARD_SOUNDS", true);
                        }
                        else
                        {
                            Audios.PlaySoundFrontend(-1, "Highlight_Move", "DLC_HEIST_PLANNING_BOARD_SOUNDS", true);
                        }
                    }
                }

                if (Game.IsControlJustPressed(GTA.Control.MoveRightOnly))
                {
                    HeistTableScaleform.SetInputEvent(190);
                    // Moving right gives the error sound on 103, 104 or 106.
                    if(HeistTableScaleform.CurrentSelection == 103 || HeistTableScaleform.CurrentSelection == 104 || HeistTableScaleform.CurrentSelection == 106)
                    {
                        Audios.PlaySoundFrontend(-1, "Highlight_Error", "DLC_HEIST_PLANNING_BOARD_SOUNDS", true);
                    }
                    else
                    {
                        Audios.PlaySoundFrontend(-1, "Highlight_Move", "DLC_HEIST_PLANNING_BOARD_SOUNDS", true);
                    }
                }

                if (Game.IsControlJustPressed(GTA.Control.MoveLeftOnly))
                {
                    HeistTableScaleform.SetInputEvent(189);
                    // Moving left gives the error sound only on 101.
                    if(HeistTableScaleform.CurrentSelection == 101)
                    {
                        Audios.PlaySoundFrontend(-1, "Highlight_Error", "DLC_HEIST_PLANNING_BOARD_SOUNDS", true);
                    }
                    else
                    {
                        Audios.PlaySoundFrontend(-1, "Highlight_Move", "DLC_HEIST_PLANNING_BOARD_SOUNDS", true);
                    }
                }
            }
        }
    }
}
