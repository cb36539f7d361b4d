/*
 * Spawns a frozen dryer prop with a money prop attached and a short-range map blip, then runs a
 * two-stage cash-grab interaction each time WashMachMethod is called from a per-frame loop. In
 * stage 0 the script waits for the player to stand in front of the dryer and press the context
 * control. It then locks control, slides the character into place, spawns a bag and a loose-money
 * prop, plays the "enter" synchronized scene and starts "grab". In stage 1 the grab scene's
 * playback rate rises with repeated taps; when the scene ends, "exit" plays, the dryer is replaced
 * by another model, player state is restored and CanGrab is cleared so later calls do nothing.
 * CleanupWashMach releases whatever props, cameras, blip and scene handle are still held, at any
 * point in this flow.
 */
using GTA;
using GTA.Math;
using GTA.Native;
using CruelMasterMC.Common.CPed;
using CruelMasterMC.Common.CCamera;
using CruelMasterMC.Common.CGraphic;
using CruelMasterMC.Common.CMath;
using CruelMasterMC.Common.CDEBUG;
using CruelMasterMC.Common.CEntity;
using CruelMasterMC.Common.CTask;
using CruelMasterMC.Common.CPlayer;
using CruelMasterMC.Common.CPad;
using System.Drawing;

namespace TheGoochGarage.CashGrabs
{
    /// <summary>
    /// One instance per dryer; every entity and camera it creates is kept in a field so
    /// CleanupWashMach can release it if the sequence is abandoned partway.
    /// </summary>
    public class WashMachCashGrab
    {
        public Blip WashMachBlip = null;
        public Camera CutsceneCam = null, CutsceneCam2 = null;
        /// <summary>
        /// WashMach is deleted and recreated with a different model after the grab, and
        /// WashMachDryerMoney is attached to the first one. LooseMoney and Bag exist only from the
        /// context press until the exit scene finishes.
        /// </summary>
        public Prop WashMach = null, WashMachDryerMoney = null, LooseMoney = null, Bag = null;

        /// <summary>
        /// All three scenes (enter, grab, exit) use this dictionary; each scene clip has matching
        /// prop clips with the suffixes _dryer, _bag and _dryermoney.
        /// </summary>
        private const string AnimDict = "anim@scripted@cbr1@ig1_washmach_grab_cash@male@";

        /// <summary>
        /// X, Y and Z give the dryer position and H its heading, used as the Z rotation; both dryer
        /// models are created from it, so the replacement lands exactly where the first one stood.
        /// </summary>
        public Vector4 Pos;
        /// <summary>
        /// 0 means waiting at the prompt, 1 means the grab scene is running; it returns to 0 after
        /// the exit, but CanGrab is false by then.
        /// </summary>
        public int WashMachCase = 0;
        /// <summary>
        /// Once false, WashMachMethod returns immediately on every call; nothing in this class sets
        /// it back to true.
        /// </summary>
        public bool CanGrab = true;
        public int ReturnValue = 0;
        /// <summary>
        /// Handle of the current synchronized scene, reused for enter, grab and exit in turn; 0
        /// means no scene is held, which CleanupWashMach checks.
        /// </summary>
        public int AnimID = 0;
        public float AnimPhase = 0.0f;

        /// <summary>
        /// clickyint counts recent taps, from 0 to 7, and picks the grab rate; clickytimer is the
        /// game time in milliseconds after which one tap decays.
        /// </summary>
        public int clickytimer = 0;
        public int clickyint = 0;

        /// <summary>
        /// Each prop creation is retried every frame until it returns non-null, so the constructor
        /// blocks the calling script with Script.Wait until the models are available.
        /// </summary>
        public WashMachCashGrab(Vector4 pos, int returnValue = 0)
        {
            Pos = pos;
            ReturnValue = returnValue;
            WashMach = World.CreatePropNoOffset(GTA5DEBUG.RequestModel("m23_2_prop_m32_prtmachine_dryer_op"), new Vector3(Pos.X, Pos.Y, Pos.Z), new Vector3(0f, 0f, Pos.H), false);
            while (WashMach == null)
            {
                Script.Wait(0);
                WashMach = World.CreatePropNoOffset(GTA5DEBUG.RequestModel("m23_2_prop_m32_prtmachine_dryer_op"), new Vector3(Pos.X, Pos.Y, Pos.Z), new Vector3(0f, 0f, Pos.H), false);
            }
            WashMach.IsPositionFrozen = true;
            Entities.SetCanClimbOnEntity(WashMach, false);
            WashMachBlip = WashMach.AddBlip();
            while (WashMachBlip == null)
            {
                Script.Wait(0);
            }
            // The blip shows only nearby because IsShortRange is set, and it is deleted when the
            // grab completes.
            WashMachBlip.Sprite = (BlipSprite)814;
            WashMachBlip.Color = BlipColor.Green;
            WashMachBlip.Name = "Washing Machine";
            WashMachBlip.IsShortRange = true;
            WashMachBlip.Scale = 0.7f;

            WashMachDryerMoney = World.CreatePropNoOffset(GTA5DEBUG.RequestModel("m23_2_prop_m32_money_dry_01a"), new Vector3(Pos.X, Pos.Y, Pos.Z), new Vector3(0f, 0f, Pos.H), false);
            while (WashMachDryerMoney == null)
            {
                Script.Wait(0);
                WashMachDryerMoney = World.CreatePropNoOffset(GTA5DEBUG.RequestModel("m23_2_prop_m32_money_dry_01a"), new Vector3(Pos.X, Pos.Y, Pos.Z), new Vector3(0f, 0f, Pos.H), false);
            }
            // The money is attached in the dryer's local space, 0.2 on negative Y and 0.7 up;
            // negative Y is the side the player approaches, as the prompt point below also uses
            // it.
            WashMachDryerMoney.AttachTo(WashMach, new Vector3(0f, -0.2f, 0.7f), new Vector3(0f, 0f, 0f));
            WashMachDryerMoney.IsPositionFrozen = true;
            Entities.SetCanClimbOnEntity(WashMachDryerMoney, false);
        }

        /// <summary>
        /// Marked unsafe because the sequence task handle is passed by pointer. Once the context
        /// press is accepted, case 0 blocks for the length of the slide and the whole enter scene
        /// before returning.
        /// </summary>
        public unsafe void WashMachMethod()
        {
            if (CanGrab)
            {
                switch (WashMachCase)
                {
                    case 0:
                        if (WashMach != null)
                        {
                            // The marker is drawn only in debug mode and shows the trigger spot.
                            if (GTA5DEBUG.GTADEBUG) HudHandler.DrawMissionMarker(WashMach.GetOffsetPosition(new Vector3(0.0f, -1.1f, 0.0f)), 10f, new Vector3(1.5f, 1.5f, 0.5f), Color.Blue);
                            // The trigger spot is 1.1 units in front of the dryer; the player must
                            // be within 1.5 of it to see the prompt and start.
                            if (Game.Player.Character.Position.DistanceTo(WashMach.GetOffsetPosition(new Vector3(0.0f, -1.1f, 0.0f))) < 1.5f)
                            {
                                HudHandler.DisplayHelpTextFrame("Press ~INPUT_CONTEXT~ to begin grabbing the cash.");
                                if (Game.IsControlJustPressed(GTA.Control.Context))
                                {
                                    // Stealth and action mode are turned off before control is
                                    // blocked; other peds are set to ignore the player until the
                                    // end of case 1 reverses it.
                                    Peds.SetPedStealthMovement(Game.Player.Character, false, "DEFAULT_ACTION");
                                    Peds.SetPedUsingActionMode(Game.Player.Character, false, -1, "DEFAULT_ACTION");
                                    Players.SetPlayerControl(false, Players.PlayerControlFlags.BlockAll);
                                    HudHandler.ClearHelp(true);
                                    Function.Call(GTA.Native.Hash.SET_EVERYONE_IGNORE_PLAYER, Game.Player, true);
                                    // The dictionary must be loaded before the two queries below
                                    // read the "enter" clip's initial offset.
                                    Tasks.LoadDict(AnimDict);
                                    Tasks.LoadDict(AnimDict);
                                    Script.Wait(50);

                                    // These are the world position and rotation at which the
                                    // "enter" clip starts, given the dryer's transform as the
                                    // scene origin, so the slide below ends where the scene
                                    // begins.
                                    Vector3 scenePos = Function.Call<Vector3>(GTA.Native.Hash._GET_ANIM_INITIAL_OFFSET_POSITION, AnimDict, "enter", WashMach.Position.X, WashMach.Position.Y, WashMach.Position.Z, WashMach.Rotation.X, WashMach.Rotation.Y, WashMach.Rotation.Z, 0.0f, 2);
                                    Vector3 sceneOr = Function.Call<Vector3>(GTA.Native.Hash._GET_ANIM_INITIAL_OFFSET_ROTATION, AnimDict, "enter", WashMach.Position.X, WashMach.Position.Y, WashMach.Position.Z, WashMach.Rotation.X, WashMach.Rotation.Y, WashMach.Rotation.Z, 0.0f, 2);
                                    int i = 0;
                                    // OPEN_SEQUENCE_TASK writes the new sequence handle into i.
                                    // Inside the sequence, ped 0 refers to whichever ped later
                                    // performs it, which here is the player; it slides to scenePos
                                    // facing sceneOr.Z. The handle is cleared once it has been
                                    // handed to the player.
                                    Function.Call(GTA.Native.Hash.OPEN_SEQUENCE_TASK, (void*)&i);
                                    Function.Call(GTA.Native.Hash.TASK_PED_SLIDE_TO_COORD, 0, scenePos.X, scenePos.Y, scenePos.Z, sceneOr.Z, 8f);
                                    Function.Call(GTA.Native.Hash.CLOSE_SEQUENCE_TASK, i);
                                    Function.Call(GTA.Native.Hash.TASK_PERFORM_SEQUENCE, Game.Player.Character, i);
                                    Function.Call(GTA.Native.Hash.CLEAR_SEQUENCE_TASK, (void*)&i);
                                    Script.Wait(500);
                                    // GET_SEQUENCE_PROGRESS returns -1 when the ped is running no
                                    // sequence. The 500 ms wait above lets the slide start before
                                    // this loop polls for its end.
                                    while (!(Function.Call<int>(GTA.Native.Hash.GET_SEQUENCE_PROGRESS, Game.Player.Character) == -1))
                                    {
                                        Script.Wait(0);
                                    }
                                    Script.Wait(1000);
                                    Game.Player.Character.Weapons.Select(WeaponHash.Unarmed);
                                    HudHandler.HudandRadar(false, false);
                                    // The bag is created hidden, without collision and frozen at
                                    // the player's feet; it is shown only after its scene clip has
                                    // been applied, so it never appears at that spawn spot.
                                    Bag = World.CreateProp(GTA5DEBUG.RequestModel("ch_p_m_bag_var02_arm_s"), Game.Player.Character.Position, false, false);
                                    while (Bag == null)
                                    {
                                        Script.Wait(0);
                                        Bag = World.CreateProp(GTA5DEBUG.RequestModel("ch_p_m_bag_var02_arm_s"), Game.Player.Character.Position, false, false);
                                    }
                                    Bag.IsVisible = false;
                                    Bag.IsCollisionEnabled = false;
                                    Bag.IsPositionFrozen = true;
                                    LooseMoney = World.CreateProp(GTA5DEBUG.RequestModel("m23_2_prop_m32_money_loose_01a"), Game.Player.Character.Position, false, false);
                                    while (LooseMoney == null)
                                    {
                                        Script.Wait(0);
                                        LooseMoney = World.CreateProp(GTA5DEBUG.RequestModel("m23_2_prop_m32_money_loose_01a"), Game.Player.Character.Position, false, false);
                                    }
                                    LooseMoney.IsVisible = true;
                                    LooseMoney.IsCollisionEnabled = false;
                                    LooseMoney.IsPositionFrozen = true;
                                    // The loose money rides the right-hand bone with zero offset,
                                    // and its scene clip moves it from there.
                                    LooseMoney.AttachTo(Game.Player.Character.Bones[Bone.PH_R_Hand], new Vector3(0f, 0f, 0f), new Vector3(0f, 0f, 0f));
                                    // Every scene in this class is created at the dryer's position
                                    // and rotation, so the player and all the props share one
                                    // origin.
                                    AnimID = Peds.CreateSynchronizedScene(new Vector3(WashMach.Position.X, WashMach.Position.Y, WashMach.Position.Z), new Vector3(WashMach.Rotation.X, WashMach.Rotation.Y, WashMach.Rotation.Z));
                                    Tasks.TaskSynchronizedScene(Game.Player.Character, AnimID, AnimDict, "enter", 8.0f, 8.0f, 0, 0, 8.0f, 8192);
                                    Entities.PlaySynchronizedEntityAnim(WashMach, AnimID, "enter_dryer", AnimDict, 1.0f, 1.0f, 0, 1.0f);
                                    Entities.PlaySynchronizedEntityAnim(Bag, AnimID, "enter_bag", AnimDict, 1000.0f, 1000.0f, 0, 1000.0f);
                                    Entities.PlaySynchronizedEntityAnim(LooseMoney, AnimID, "enter_dryermoney", AnimDict, 1000.0f, 1000.0f, 0, 1000.0f);
                                    Bag.IsVisible = true;

                                    // Both cameras sit at the same offset from the dryer but look
                                    // at points 1.0 apart in height. The interpolation over 2000
                                    // ms therefore tilts the view during the enter scene.
                                    CutsceneCam = Cameras.CreateCutsceneCam();
                                    CutsceneCam2 = Cameras.CreateCutsceneCam();
                                    Cameras.SetCutsceneCamAttach(CutsceneCam, WashMach, Game.Player.Character, new Vector3(0f, 0.7f, 1.0f), new Vector3(0f,0f,1.0f), true, true, 30f, CameraShake.Hand, 0.5f);
                                    Cameras.SetCutsceneCamAttach(CutsceneCam2, WashMach, Game.Player.Character, new Vector3(0f, 0.7f, 1.0f), new Vector3(0f, 0f, 0.0f), true, true, 30f, CameraShake.Hand, 0.5f);
                                    Cameras.SetCamActiveWithInterp(CutsceneCam2, CutsceneCam, 2000, Cameras.CamGraphType.bell_shaped, Cameras.CamGraphType.bell_shaped);
                                    Cameras.RenderScriptCams(true, false, 1000, true, false);
                                    // At 10% of the enter scene the player's own duffel bag is
                                    // taken off, leaving the bag prop in view; GetPedDuffelBagOn
                                    // restores it at the end of the exit.
                                    while (Peds.GetSynchronizedScenePhase(AnimID) < 0.1f)
                                    {
                                        Script.Wait(0);
                                    }
                                    Peds.GetPedDuffelBagOff(Game.Player.Character);
                                    while (Peds.GetSynchronizedScenePhase(AnimID) < 1.0f)
                                    {
                                        Script.Wait(0);
                                    }
                                    // The grab scene starts right after enter reaches phase 1.0.
                                    // Case 1 then runs each frame until this scene's phase reaches
                                    // 1.0.
                                    AnimID = Peds.CreateSynchronizedScene(new Vector3(WashMach.Position.X, WashMach.Position.Y, WashMach.Position.Z), new Vector3(WashMach.Rotation.X, WashMach.Rotation.Y, WashMach.Rotation.Z));
                                    Tasks.TaskSynchronizedScene(Game.Player.Character, AnimID, AnimDict, "grab", 8.0f, 8.0f, 0, 0, 8.0f, 8192);
                                    Entities.PlaySynchronizedEntityAnim(WashMach, AnimID, "grab_dryer", AnimDict, 1.0f, 1.0f, 0, 1.0f);
                                    Entities.PlaySynchronizedEntityAnim(Bag, AnimID, "grab_bag", AnimDict, 1000.0f, 1000.0f, 0, 1000.0f);
                                    Entities.PlaySynchronizedEntityAnim(LooseMoney, AnimID, "grab_dryermoney", AnimDict, 1000.0f, 1000.0f, 0, 1000.0f);
                                    WashMachCase = 1;
                                }
                            }
                        }
                        break;
                    case 1:
                        // The prompt names the mouse button or the controller accept button,
                        // depending on which input is in use; the tap check below follows the same
                        // split.
                        if (Pads.IsUsingKeyboardAndMouse(2))
                        {
                            HudHandler.DisplayHelpTextFrame("Repeatedly tap ~INPUT_ATTACK~ to quickly grab the cash.");
                        }
                        else
                        {
                            HudHandler.DisplayHelpTextFrame("Repeatedly tap ~INPUT_FRONTEND_ACCEPT~ to quickly grab the cash.");
                        }
                        // Taps count and the rate is adjusted only while the player is actually
                        // playing the "grab" clip.
                        if (Entities.IsEntityPlayingAnim(Game.Player.Character, AnimDict, "grab", 3))
                        {
                            // Each new press raises clickyint by one, but only while it is below
                            // 7, so it never exceeds 7. Each press also pushes the decay deadline
                            // 500 ms ahead.
                            if (clickyint < 7)
                            {
                                if (Pads.IsUsingKeyboardAndMouse(2))
                                {
                                    if (Function.Call<bool>(GTA.Native.Hash.IS_CONTROL_JUST_PRESSED, 2, GTA.Control.CursorAccept))
                                    {
                                        clickyint++;
                                        clickytimer = Game.GameTime + 500;
                                    }
                                }
                                else
                                {
                                    if (Function.Call<bool>(GTA.Native.Hash.IS_CONTROL_JUST_PRESSED, 2, GTA.Control.FrontendAccept))
                                    {
                                        clickyint++;
                                        clickytimer = Game.GameTime + 500;
                                    }
                                }
                            }
                            // One tap is lost every 500 ms without a new press. Example: three
                            // quick taps give 3 (rate 0.90); with no more taps the count falls to
                            // 2 after 500 ms (0.75), 1 after 1000 ms (0.60) and 0 after 1500 ms
                            // (0.55). In the frame of a press, the deadline was just moved
                            // forward, so no decay happens then.
                            if (clickyint > 0)
                            {
                                if (Game.GameTime > clickytimer)
                                {
                                    clickyint--;
                                    clickytimer = Game.GameTime + 500;
                                }
                            }
                            // The count maps to the scene rate: 0→0.55, 1→0.60, 2→0.75, 3→0.90,
                            // 4→1.0, 5→1.05, 6→1.12, 7→1.32. The set call is skipped when the rate
                            // already matches, so it runs only when the count changes.
                            switch (clickyint)
                            {
                                case 0:
                                    if (!(Function.Call<float>(GTA.Native.Hash.GET_SYNCHRONIZED_SCENE_RATE, AnimID) == 0.55f))
                                    {
                                        Function.Call(GTA.Native.Hash.SET_SYNCHRONIZED_SCENE_RATE, AnimID, 0.55f);
                                    }
                                    break;
                                case 1:
                                    if (!(Function.Call<float>(GTA.Native.Hash.GET_SYNCHRONIZED_SCENE_RATE, AnimID) == 0.60f))
                                    {
                                        Function.Call(GTA.Native.Hash.SET_SYNCHRONIZED_SCENE_RATE, AnimID, 0.60f);
                                    }
                                    break;
                                case 2:
                                    if (!(Function.Call<float>(GTA.Native.Hash.GET_SYNCHRONIZED_SCENE_RATE, AnimID) == 0.75f))
                                    {
                                        Function.Call(GTA.Native.Hash.SET_SYNCHRONIZED_SCENE_RATE, AnimID, 0.75f);
                                    }
                                    break;
                                case 3:
                                    if (!(Function.Call<float>(GTA.Native.Hash.GET_SYNCHRONIZED_SCENE_RATE, AnimID) == 0.90f))
                                    {
                                        Function.Call(GTA.Native.Hash.SET_SYNCHRONIZED_SCENE_RATE, AnimID, 0.90f);
                                    }
                                    break;
                                case 4:
                                    if (!(Function.Call<float>(GTA.Native.Hash.GET_SYNCHRONIZED_SCENE_RATE, AnimID) == 1.0f))
                                    {
                                        Function.Call(GTA.Native.Hash.SET_SYNCHRONIZED_SCENE_RATE, AnimID, 1.0f);
                                    }
                                    break;
                                case 5:
                                    if (!(Function.Call<float>(GTA.Native.Hash.GET_SYNCHRONIZED_SCENE_RATE, AnimID) == 1.05f))
                                    {
                                        Function.Call(GTA.Native.Hash.SET_SYNCHRONIZED_SCENE_RATE, AnimID, 1.05f);
                                    }
                                    break;
                                case 6:
                                    if (!(Function.Call<float>(GTA.Native.Hash.GET_SYNCHRONIZED_SCENE_RATE, AnimID) == 1.12f))
                                    {
                                        Function.Call(GTA.Native.Hash.SET_SYNCHRONIZED_SCENE_RATE, AnimID, 1.12f);
                                    }
                                    break;
                                case 7:
                                    if (!(Function.Call<float>(GTA.Native.Hash.GET_SYNCHRONIZED_SCENE_RATE, AnimID) == 1.32f))
                                    {
                                        Function.Call(GTA.Native.Hash.SET_SYNCHRONIZED_SCENE_RATE, AnimID, 1.32f);
                                    }
                                    break;
                            }
                        }
                        // When the grab scene completes, the money stack in the dryer is removed
                        // and the exit scene starts from the same origin.
                        if (Peds.GetSynchronizedScenePhase(AnimID) >= 1.0f)
                        {
                            WashMachDryerMoney.Delete();
                            WashMachDryerMoney = null;
                            AnimID = Peds.CreateSynchronizedScene(new Vector3(WashMach.Position.X, WashMach.Position.Y, WashMach.Position.Z), new Vector3(WashMach.Rotation.X, WashMach.Rotation.Y, WashMach.Rotation.Z));
                            Tasks.TaskSynchronizedScene(Game.Player.Character, AnimID, AnimDict, "exit", 8.0f, 8.0f, 0, 0, 8.0f, 8192);
                            Entities.PlaySynchronizedEntityAnim(WashMach, AnimID, "exit_dryer", AnimDict, 1.0f, 1.0f, 0, 1.0f);
                            Entities.PlaySynchronizedEntityAnim(Bag, AnimID, "exit_bag", AnimDict, 1000.0f, 1000.0f, 0, 1000.0f);
                            Entities.PlaySynchronizedEntityAnim(LooseMoney, AnimID, "exit_dryermoney", AnimDict, 1000.0f, 1000.0f, 0, 1000.0f);
                            // Heading minus itself is zero, so both the relative heading and the
                            // pitch become zero. This puts the gameplay camera straight behind the
                            // player before CutsceneCam2 copies its pose below.
                            GameplayCamera.RelativeHeading = Game.Player.Character.Heading - Game.Player.Character.Heading;
                            GameplayCamera.RelativePitch = 0.0f;
                            Script.Wait(50);
                            // CutsceneCam is re-attached 1.5 behind and 0.6 above the player with
                            // a 45° field of view. CutsceneCam2 takes the gameplay camera's pose,
                            // and the two are blended over 3000 ms.
                            Cameras.SetCutsceneCamAttach(CutsceneCam, Game.Player.Character, Game.Player.Character, new Vector3(0.0f, -1.5f, 0.6f), new Vector3(0.0f, 0.0f, 0.6f), true, true, 45f, CameraShake.Hand, 0.5f);
                            Cameras.SetCutsceneCam(CutsceneCam2, GameplayCamera.Position, GameplayCamera.Rotation, GameplayCamera.FieldOfView, CameraShake.Hand, 0f);
                            Cameras.SetCamActiveWithInterp(CutsceneCam2, CutsceneCam, 3000, Cameras.CamGraphType.bell_shaped, Cameras.CamGraphType.bell_shaped);
                            Cameras.RenderScriptCams(true, false, 1000, true, false);
                            Script.Wait(50);
                            // The cameras are deleted after 50 ms, and script rendering is then
                            // switched off with an eased 1500 ms return to the gameplay camera.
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
                            Cameras.RenderScriptCams(false, true, 1500, true, false);
                            // This blocks until the exit scene finishes, so the props it animates
                            // must still exist until then.
                            while (Peds.GetSynchronizedScenePhase(AnimID) < 1.0f)
                            {
                                Script.Wait(0);
                            }
                            // The dryer is recreated at Pos with a different model, frozen and
                            // made unclimbable like the first one; the blip stays on the deleted
                            // entity until it is removed below.
                            WashMach.Delete();
                            WashMach = null;
                            WashMach = World.CreatePropNoOffset(GTA5DEBUG.RequestModel("m23_2_prop_m32_dryer_op_01a"), new Vector3(Pos.X, Pos.Y, Pos.Z), new Vector3(0f, 0f, Pos.H), false);
                            while (WashMach == null)
                            {
                                Script.Wait(0);
                                WashMach = World.CreatePropNoOffset(GTA5DEBUG.RequestModel("m23_2_prop_m32_dryer_op_01a"), new Vector3(Pos.X, Pos.Y, Pos.Z), new Vector3(0f, 0f, Pos.H), false);
                            }
                            WashMach.IsPositionFrozen = true;
                            Entities.SetCanClimbOnEntity(WashMach, false);
                            LooseMoney.Delete();
                            LooseMoney = null;
                            Peds.GetPedDuffelBagOn(Game.Player.Character, 82, 0);
                            Bag.Delete();
                            Bag = null;
                            // After the scene handle is released, AnimID is set to 0 so
                            // CleanupWashMach will not release it a second time.
                            Peds.TakeOwnershipOfSynchronizedScene(AnimID);
                            AnimID = 0;
                            if (WashMachBlip != null)
                            {
                                WashMachBlip.Delete();
                                WashMachBlip = null;
                            }
                            // These calls undo, in turn, the ignore flag, the control block, the
                            // scripted tasks and the hidden HUD set when the interaction began.
                            Function.Call(GTA.Native.Hash.SET_EVERYONE_IGNORE_PLAYER, Game.Player, false);
                            Players.SetPlayerControl(true, Players.PlayerControlFlags.BlockAll);
                            Game.Player.Character.Task.ClearAll();
                            HudHandler.HudandRadar(true, true);
                            // From here on WashMachMethod does nothing for this instance, although
                            // the replacement dryer prop stays in the world until CleanupWashMach
                            // runs.
                            CanGrab = false;
                            WashMachCase = 0;
                        }
                        break;
                }
            }
        }
        /// <summary>
        /// Each handle is checked and nulled after release, so this can run at any stage and more
        /// than once. It only releases resources; the player control, ignore flag and HUD changed
        /// in case 0 are restored only at the end of case 1.
        /// </summary>
        public void CleanupWashMach()
        {
            if (WashMach != null)
            {
                WashMach.Delete();
                WashMach = null;
            }
            if (WashMachDryerMoney != null)
            {
                WashMachDryerMoney.Delete();
                WashMachDryerMoney = null;
            }
            if (LooseMoney != null)
            {
                LooseMoney.Delete();
                LooseMoney = null;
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
            if (WashMachBlip != null)
            {
                WashMachBlip.Delete();
                WashMachBlip = null;
            }
            if (AnimID != 0)
            {
                Peds.TakeOwnershipOfSynchronizedScene(AnimID);
                AnimID = 0;
            }
            if (Bag != null)
            {
                Bag.Delete();
                Bag = null;
            }
        }
    }
}
