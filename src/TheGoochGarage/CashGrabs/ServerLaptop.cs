/*
 * Places a mainframe prop with a green laptop blip and runs a scripted hacking minigame on it,
 * drawn through the HACKING_PC scaleform movie. Update is meant to be called repeatedly. While the
 * player is within 20 units, it creates a render target on the prop and loads the movie. Farther
 * away, it releases both. Pressing the context control at the marker starts a blocking sequence:
 * walk into place, enter and idle scenes with a USB prop, one ScaleUpdate per frame through
 * HackControl until HackComplete is set, then the exit scene. ScaleUpdate is a state machine
 * driven by CurrentHack and the selection values the movie returns. Dispose releases every prop,
 * sound, scene, render target and movie still held.
 */
using System;
using System.Threading.Tasks;
using System.Drawing;

using GTA;
using GTA.Math;
using GTA.Native;
using GTA.UI;

using CruelMasterMC.Common.CAudio;
using CruelMasterMC.Common.CDEBUG;
using static CruelMasterMC.Common.CDEBUG.GTA5DEBUG;
using CruelMasterMC.Common.CEntity;
using CruelMasterMC.Common.CGraphic;
using CruelMasterMC.Common.CMath;
using CruelMasterMC.Common.CPad;
using CruelMasterMC.Common.CPed;
using CruelMasterMC.Common.CPlayer;
using CruelMasterMC.Common.CStreaming;
using CruelMasterMC.Common.CTask;
using CruelMasterMC.Common.CVehicle;
using CruelMasterMC.Common.CWeapon;

using Graphics = CruelMasterMC.Common.CGraphic.Graphics;

namespace TheGoochGarage.CashGrabs
{
    public class ServerLaptop
    {
        /// <summary>
        /// Values passed to SET_BACKGROUND through SetBackround; SetupScaleform uses only
        /// DefaultDesktop.
        /// </summary>
        public enum DesktopBGs
        {
            FIB = 0,
            PacificStandard = 1,
            HumaneLabs = 2,
            LSPD = 3,
            DefaultDesktop = 4,
            MerryWeather = 5,
            DefaultDesktop2 = 6,
            EmptyDesktop = 7,
        }

        /// <summary>
        /// Icon ids given to ADD_PROGRAM; RedLock, BruteForce and RedChain equal the selection
        /// values 82, 83 and 93 that ScaleUpdate handles.
        /// </summary>
        public enum DesktopIcons
        {
            MyComputer = 4,
            PowerButton = 6,


            RedLock = 82,
            BruteForce = 83,

            RedChain = 93,
        }

        /// <summary>
        /// The mainframe prop; its position, offsets and rotation anchor the trigger point, the
        /// walk target and every synchronized scene.
        /// </summary>
        public Prop Server;
        /// <summary>
        /// Created only during the load sequence and animated as the second entity of each scene;
        /// deleted after the exit scene and again checked in Dispose.
        /// </summary>
        public Prop USB;

        /// <summary>
        /// Non-null only while the player is within 20 units; DrawSubPC skips drawing when it is
        /// null.
        /// </summary>
        public RenderTarget SubRender;

        /// <summary>
        /// HackTimer is created with 60000 for the brute force game and LoadTimer with 11000 for
        /// the download; their Counter is read as milliseconds.
        /// </summary>
        public VariableTimer HackTimer;
        public VariableTimer LoadTimer;

        public bool CanLoad = true;
        /// <summary>
        /// Set true once the whole sequence has finished, which hides the marker and prompt so the
        /// hack runs only once per instance.
        /// </summary>
        public bool Loaded = false;
        /// <summary>
        /// Handle of the current synchronized scene, 0 when none; Dispose takes ownership of any
        /// nonzero handle.
        /// </summary>
        public int AnimID = 0;

        /// <summary>
        /// In each clip array, index 0 is played by the player and index 1 by the USB prop.
        /// </summary>
        public string LoadAD = "anim@gangops@morgue@office@laptop@";
        public string[] LoadANEnter = new string[]{"enter", "enter_usb", "enter_laptop"};
        public string[] LoadANIdle = new string[] { "idle", "idle_usb", "idle_laptop" };
        public string[] LoadANExit = new string[] { "exit", "exit_usb", "exit_laptop" };

        public int HackCase = 0;
        /// <summary>
        /// Set only in state 103 of ScaleUpdate; ends the per-frame HackControl loop in Update.
        /// </summary>
        public bool HackComplete = false;

        /// <summary>
        /// 0 means no movie is held; Update treats 0 while in range as the signal to load and set
        /// up the movie.
        /// </summary>
        public int ScaleID = 0;
        public string ScaleformName = "HACKING_PC";

        /// <summary>
        /// Handle of the pending return value of SET_INPUT_EVENT_SELECT, polled every frame until
        /// the movie has answered.
        /// </summary>
        public int GetCurrentSelect = 0;

        /// <summary>
        /// CurrentSelect is the last value returned by the movie, -1 for none. CurrentHack is -1 on
        /// the desktop, 1 during brute force, 100 on the failure screen, 101 on the success screen,
        /// 102 while downloading and 103 when the download is done.
        /// </summary>
        public int CurrentSelect = -1;
        public int CurrentHack = -1;

        /// <summary>
        /// While TryError is true an error popup is showing and cursor and selection input are
        /// ignored; ErrorTimer is the game time after which the popup is closed.
        /// </summary>
        public int ErrorTimer = Game.GameTime + 2000;
        public bool TryError = false;
        /// <summary>
        /// Set after brute force succeeds; afterwards selections 82 and 83 show the "Try
        /// Downloading Data" popup.
        /// </summary>
        public bool BruteHack = false;

        /// <summary>
        /// Id of the countdown or download sound, -1 when none is held.
        /// </summary>
        public int IPSID = -1;

        public int HackLives = 0;

        /// <summary>
        /// Creates the prop at pos with pos.H as its Z rotation and blocks until the prop and its
        /// blip exist. It uses Script.Wait, so it must run on a script thread.
        /// </summary>
        public ServerLaptop(Vector4 pos)
        {
            Server = World.CreatePropNoOffset(
                    GTA5DEBUG.RequestModel("m23_1_prop_m31_mainframe_01a"),
                    new Vector3(pos.X, pos.Y, pos.Z),
                    new Vector3(0, 0, pos.H),
                    false);

            // Prop creation can fail, so it is tried again a frame at a time.
            // Every later call here dereferences Server.
            while (Server == null)
            {
                Script.Wait(0);
                Server = World.CreatePropNoOffset(GTA5DEBUG.RequestModel("m23_1_prop_m31_mainframe_01a"), new Vector3(pos.X, pos.Y, pos.Z), new Vector3(0, 0, pos.H), false);
            }

            Server.AddBlip();

            // Waits frame by frame until AttachedBlip is non-null, because the sprite, colour and
            // name below are set on it.
            while (Server.AttachedBlip == null)
            {
                Script.Wait(0);
            }

            Server.AttachedBlip.Sprite = BlipSprite.Laptop;
            Server.AttachedBlip.Color = BlipColor.Green;
            Server.AttachedBlip.Name = "Server";
        }

        /// <summary>
        /// Marked unsafe because the sequence natives take the address of the local SeqID.
        /// </summary>
        public unsafe void Update()
        {

            if (Game.Player.Character.Position.DistanceTo(Server.Position) < 20)
            {
                if (SubRender == null)
                {
                    SubRender = new RenderTarget("m31_mainframe_01a", "m23_1_prop_m31_mainframe_01a", true);

                    while (SubRender == null)
                        Script.Wait(0);
                }
                else
                {
                    // The movie is loaded on the first call after the render target exists, and
                    // drawing starts on later calls. RequestScaleform blocks until the movie is
                    // ready.
                    if (ScaleID == 0)
                    {
                        DeleteScaleform();
                        RequestScaleform();
                        SetupScaleform();
                    }
                    else
                    {
                        DrawSubPC();
                    }
                }
            }
            else
            {
                // Leaving the range frees the render target and movie; ScaleID returns to 0, so
                // both are created again when the player comes back.
                if (SubRender != null)
                {
                    SubRender.Dispose();

                    SubRender = null;
                }

                if (ScaleID != 0)
                {
                    DeleteScaleform();
                }
            }

            if (Server != null)
            {
                if (CanLoad)
                {
                    if (!Loaded)
                    {
                        // The trigger point lies 0.8 along the prop's X axis and 1 unit back along
                        // its Y axis. Its marker is drawn only when GTADEBUG is set.
                        Vector3 BlipPoint = Server.GetOffsetPosition(new Vector3(0.8f, -1f, 0f));
                        if (GTA5DEBUG.GTADEBUG) HudHandler.DrawMissionMarker(BlipPoint, 10f, new Vector3(0.5f, 0.5f, 1f), Color.Yellow);

                        if (Game.Player.Character.Position.DistanceTo(BlipPoint) < 1.5f)
                        {
                            HudHandler.DisplayHelpTextFrame("Press ~INPUT_CONTEXT~ to hack into the mainframe.");

                            if (Game.IsControlJustPressed(GTA.Control.Context))
                            {
                                // Every waiting loop from here on calls DrawSubPC before
                                // Script.Wait, so the prop's screen keeps being drawn while Update
                                // blocks.
                                if (Streamings.DoesAnimDictExist(LoadAD))
                                {
                                    Streamings.RequestAnimDict(LoadAD);

                                    while (!Streamings.HasAnimDictLoaded(LoadAD))
                                    {
                                        DrawSubPC();
                                        Script.Wait(0);
                                    }
                                }

                                // PosToGoTo is the origin of every scene. The entry clip's initial
                                // offset gives the position and heading the player must walk to,
                                // so the enter animation starts without a jump.
                                Vector3 PosToGoTo = Server.GetOffsetPosition(new Vector3(0.8f, -0.43f, 1f));
                                Vector3 InitialOffsetPos = Peds.GetAnimInitialOffsetPosition(LoadAD, LoadANEnter[0], PosToGoTo, Server.Rotation);
                                Vector3 InitialOffsetRot = Peds.GetAnimInitialOffsetRotation(LoadAD, LoadANEnter[0], PosToGoTo, Server.Rotation);

                                // Leaves stealth and action mode, switches to unarmed and takes
                                // player control away before the scripted walk.
                                Peds.SetPedStealthMovement(Game.Player.Character, false, "DEFAULT_ACTION");
                                Peds.SetPedUsingActionMode(Game.Player.Character, false, -1, "DEFAULT_ACTION");

                                Weapons.SetCurrentPedWeapon(Game.Player.Character, WeaponHash.Unarmed, true);

                                Players.SetPlayerControl(false, Players.PlayerControlFlags.NoEvents);

                                // A one-step sequence: walk straight to the start position at
                                // speed 1 with a 5000 ms timeout, ending on the heading taken from
                                // the initial rotation's Z.
                                int SeqID = 0;

                                Tasks.OpenSequenceTask(&SeqID);
                                Tasks.TaskGoStraightToCoord(0, InitialOffsetPos, 1f, 5000, InitialOffsetRot.Z, 0.5f);
                                Tasks.CloseSequenceTask(SeqID);

                                Tasks.TaskPerformSequence(Game.Player.Character, SeqID);
                                Tasks.ClearSequenceTask(&SeqID);

                                // Progress is -1 until the sequence starts and again after it
                                // ends, so the first loop waits for the start and the second for
                                // the finish.
                                while (Tasks.GetSequenceProgress(Game.Player.Character) == -1)
                                {
                                    DrawSubPC();
                                    Script.Wait(0);
                                }

                                while (Tasks.GetSequenceProgress(Game.Player.Character) != -1)
                                {
                                    DrawSubPC();
                                    Script.Wait(0);
                                }

                                // Spawned at the player and then placed by the scene animation;
                                // frozen with collision off so physics does not move it out of the
                                // scene.
                                USB = World.CreatePropNoOffset(
                                    GTA5DEBUG.RequestModel("hei_prop_hst_usb_drive"),
                                    Game.Player.Character.Position,
                                    false);

                                while (USB == null)
                                {
                                    DrawSubPC();
                                    Script.Wait(0);
                                    USB = World.CreatePropNoOffset(GTA5DEBUG.RequestModel("hei_prop_hst_usb_drive"), Game.Player.Character.Position, false);
                                }

                                USB.IsPositionFrozen = true;
                                USB.IsCollisionEnabled = false;

                                DrawSubPC();

                                // Each stage builds a new scene at the same origin and rotation.
                                // The enter stage is waited on until its phase reaches 1.
                                AnimID = Peds.CreateSynchronizedScene(PosToGoTo, Server.Rotation);
                                Tasks.TaskSynchronizedScene(Game.Player.Character, AnimID, LoadAD, LoadANEnter[0], 8f, 8f, 0, 0, 8f, 0);
                                Entities.PlaySynchronizedEntityAnim(USB, AnimID, LoadANEnter[1], LoadAD, 8f, 8f, 0, 1000f);

                                while (Peds.GetSynchronizedScenePhase(AnimID) < 1f)
                                {
                                    DrawSubPC();
                                    Script.Wait(0);
                                }

                                AnimID = Peds.CreateSynchronizedScene(PosToGoTo, Server.Rotation);
                                Tasks.TaskSynchronizedScene(Game.Player.Character, AnimID, LoadAD, LoadANIdle[0], 8f, 8f, 0, 0, 8f, 0);
                                Entities.PlaySynchronizedEntityAnim(USB, AnimID, LoadANIdle[1], LoadAD, 8f, 8f, 0, 1000f);
                                // The idle scene loops so the pose holds for however long the
                                // minigame takes.
                                Peds.SetSynchronizedSceneLooped(AnimID, true);

                                Audios.StartAudioScene("AH_3B_HACKING_MG");

                                // During the minigame ScaleUpdate draws the movie fullscreen
                                // instead of onto the prop.
                                while (!HackComplete)
                                {
                                    HackControl();
                                    Script.Wait(0);
                                }

                                Audios.StopAudioScene("AH_3B_HACKING_MG");

                                // The exit scene plays once and is waited on until its phase
                                // reaches 1, just like the enter scene.
                                AnimID = Peds.CreateSynchronizedScene(PosToGoTo, Server.Rotation); 
                                Tasks.TaskSynchronizedScene(Game.Player.Character, AnimID, LoadAD, LoadANExit[0], 8f, 8f, 0, 0, 8f, 0);
                                Entities.PlaySynchronizedEntityAnim(USB, AnimID, LoadANExit[1], LoadAD, 8f, 8f, 0, 1000f);

                                Peds.SetSynchronizedSceneLooped(AnimID, false);

                                while (Peds.GetSynchronizedScenePhase(AnimID) < 1f)
                                {
                                    DrawSubPC();
                                    Script.Wait(0);
                                }

                                if (USB != null)
                                {
                                    USB.Delete();

                                    USB = null;
                                }

                                // Removing the blip takes the finished server off the map.
                                if (Server.AttachedBlip != null)
                                {
                                    Server.AttachedBlip.Delete();
                                }

                                Peds.TakeOwnershipOfSynchronizedScene(AnimID);
                                // Reset to 0 so Dispose does not take ownership of this scene
                                // again.
                                AnimID = 0;

                                Players.SetPlayerControl(true, Players.PlayerControlFlags.NoEvents);
                                Game.Player.Character.Task.ClearAll();

                                Loaded = true;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Called once per frame from the minigame loop in Update.
        /// </summary>
        public void HackControl()
        {
            ScaleUpdate();
        }

        /// <summary>
        /// The native takes a pointer, so the handle is copied to a local and its address is
        /// passed. Zeroing ScaleID makes the next Update call in range load the movie again.
        /// </summary>
        public unsafe void DeleteScaleform()
        {
            int scaleId = ScaleID;
            Function.Call(Hash.SET_SCALEFORM_MOVIE_AS_NO_LONGER_NEEDED, (void*)&scaleId);
            ScaleID = 0;
        }

        /// <summary>
        /// Requests the movie named by ScaleformName and blocks frame by frame until it has loaded;
        /// it never returns if loading never completes.
        /// </summary>
        public void RequestScaleform()
        {
            ScaleID = Function.Call<int>((Hash)0xBD06C611BB9048C2, ScaleformName);

            while (!Scaleforms.HasScaleformMovieLoaded(ScaleID))
            {
                Script.Wait(0);
            }
        }

        /// <summary>
        /// Builds the start desktop with the default background, a My Computer icon in slot 1 and
        /// the labels. It does nothing unless the movie is loaded.
        /// </summary>
        public void SetupScaleform()
        {
            if (ScaleID != 0 && Scaleforms.HasScaleformMovieLoaded(ScaleID))
            {
                SetBackround((int)DesktopBGs.DefaultDesktop);

                AddProgram(1, (int)DesktopIcons.MyComputer, "My Computer");

                SetLabels(
                    "Local (C:)", 
                    "Global Network", 
                    "External Device (J:)", 
                    "HackConnect.exe",
                    "BruteForce.exe", 
                    "DownloadData.exe");
            }
        }

        /// <summary>
        /// Each wrapper forwards its arguments to the movie method of the same name on the current
        /// ScaleID, so it only has an effect while a movie is loaded.
        /// </summary>
        public void SetBackround(int bgEnum)
            => Scaleforms.CallFunction(ScaleID, "SET_BACKGROUND", bgEnum);

        public void RunProgram(int id)
            => Scaleforms.CallFunction(ScaleID, "RUN_PROGRAM", id);

        public void AddProgram(int iconPos, int programEnum, string iconLabel)
            => Scaleforms.CallFunction(ScaleID, "ADD_PROGRAM", iconPos, programEnum, iconLabel);

        public void RemoveButtons(string id)
            => Scaleforms.CallFunction(ScaleID, "REMOVE_BUTTONS", id);

        public void AddButtons(string id)
            => Scaleforms.CallFunction(ScaleID, "ADD_BUTTONS", id);

        public void SetCursor(float posX, float posY)
            => Scaleforms.CallFunction(ScaleID, "SET_CURSOR", posX, posY);

        public void MoveCursor(float posX, float posY)
            => Scaleforms.CallFunction(ScaleID, "MOVE_CURSOR", posX, posY);

        public void SetLabels(params string[] lbls)
            => Scaleforms.CallFunction(ScaleID, "SET_LABELS", lbls);

        public void ShowMap()
            => Scaleforms.CallFunction(ScaleID, "SHOW_MAP");

        public void HideMap()
            => Scaleforms.CallFunction(ScaleID, "HIDE_MAP");

        public void CloseApp()
            => Scaleforms.CallFunction(ScaleID, "CLOSE_APP");

        public void OpenApp(int appID)
            => Scaleforms.CallFunction(ScaleID, "OPEN_APP", appID);

        public void OpenErrorPopup(bool toggle, string msg)
            => Scaleforms.CallFunction(ScaleID, "OPEN_ERROR_POPUP", toggle, msg);

        public void SetCursorVisibility(bool toggle)
            => Scaleforms.CallFunction(ScaleID, "SET_CURSOR_VISIBILITY", toggle);

        public void OpenLoadingProgress(bool toggle)
            => Scaleforms.CallFunction(ScaleID, "OPEN_LOADING_PROGRESS", toggle);

        public void SetLoadingProgress(int percent, bool showPercent)
            => Scaleforms.CallFunction(ScaleID, "SET_LOADING_PROGRESS", percent, showPercent);

        public void SetLoadingTime(int secs, string lbl)
            => Scaleforms.CallFunction(ScaleID, "SET_LOADING_TIME", secs, lbl);

        public void SetLoadingMessage(string msg, int size)
            => Scaleforms.CallFunction(ScaleID, "SET_LOADING_MESSAGE", msg, size);

        public void OpenDownload(bool toggle)
            => Scaleforms.CallFunction(ScaleID, "OPEN_DOWNLOAD", toggle);

        /// <summary>
        /// Draws one frame of the movie onto the prop's screen. Drawing is redirected to
        /// SubRender.Handle, a full white rectangle is drawn as backdrop, and the movie is drawn
        /// centred at 0.13,0.13 with size 0.26. The default script render target is then restored,
        /// so later drawing in the frame goes to the screen again.
        /// </summary>
        public void DrawSubPC()
        {
            if (Scaleforms.HasScaleformMovieLoaded(ScaleID))
            {
                if (SubRender != null && ScaleID != 0)
                {
                    Function.Call((Hash)0xE6A9F00D4240B519, ScaleID, 2);
                    Function.Call((Hash)0x5F15302936E07111, SubRender.Handle);
                    Function.Call((Hash)0x61BB1D9B3A95D802, 4);
                    Function.Call((Hash)0xC6372ECD45D73BCD, 1);
                    Graphics.DrawRect(0.5f, 0.5f, 1f, 1f, 255, 255, 255, 255);
                    Scaleforms.DrawScaleformMove(ScaleID, new Vector2(0.13f, 0.13f), new Vector2(0.26f, 0.26f), 255, 255, 255, 255, 0);
                    Function.Call((Hash)0x5F15302936E07111, Function.Call<int>(Hash.GET_DEFAULT_SCRIPT_RENDERTARGET_RENDER_ID));
                }
            }
        }

        /// <summary>
        /// Blocks for time milliseconds and draws the movie onto the prop each frame, without the
        /// white backdrop. With time 2000 it returns on the first frame at or after the start time
        /// plus 2000.
        /// </summary>
        public void DrawSubPCTimed(int time)
        {
            int timer = Game.GameTime + time;
            while (Game.GameTime < timer)
            {
                if (Scaleforms.HasScaleformMovieLoaded(ScaleID))
                {
                    if (SubRender != null && ScaleID != 0)
                    {
                        Function.Call((Hash)0xE6A9F00D4240B519, ScaleID, 2);
                        Function.Call((Hash)0x5F15302936E07111, SubRender.Handle);
                        Function.Call((Hash)0x61BB1D9B3A95D802, 4);
                        Function.Call((Hash)0xC6372ECD45D73BCD, 1);
                        Scaleforms.DrawScaleformMove(ScaleID, new Vector2(0.13f, 0.13f), new Vector2(0.26f, 0.26f), 255, 255, 255, 255, 0);
                        Function.Call((Hash)0x5F15302936E07111, Function.Call<int>(Hash.GET_DEFAULT_SCRIPT_RENDERTARGET_RENDER_ID));
                    }
                }

                Script.Wait(0);
            }
        }

        /// <summary>
        /// Draws the movie over the whole screen; ScaleUpdate uses this while the player sits at
        /// the laptop.
        /// </summary>
        public void DrawSubPCFull()
        {
            if (Scaleforms.HasScaleformMovieLoaded(ScaleID))
            {
                if (ScaleID != 0)
                {
                    Scaleforms.DrawScaleformMovieFullscreen(ScaleID, 255, 255, 255, 255);
                }
            }
        }

        /// <summary>
        /// The blocking, fullscreen counterpart of DrawSubPCTimed, with the same timing rule.
        /// </summary>
        public void DrawSubPCTimedFull(int time)
        {
            int timer = Game.GameTime + time;
            while (Game.GameTime < timer)
            {
                if (Scaleforms.HasScaleformMovieLoaded(ScaleID))
                {
                    if (ScaleID != 0)
                    {
                        Scaleforms.DrawScaleformMovieFullscreen(ScaleID, 255, 255, 255, 255);
                    }
                }

                Script.Wait(0);
            }
        }

        /// <summary>
        /// The order in each frame is: block some controls, draw, move the cursor, request and read
        /// a selection, run the CurrentHack state, then close an expired error popup.
        /// </summary>
        public void ScaleUpdate()
        {
            Pads.DisableControlAction(2, 27, true);
            Pads.DisableControlAction(2, 19, true);

            Pads.AllowAlternativeScriptControlsLayout(0);
            Pads.AllowAlternativeScriptControlsLayout(2);

            Graphics.SetScriptGfxDrawBehindPauseMenu(true);

            // Hides the HUD and draws the movie only while the pause menu is neither active nor in
            // a nonzero state.
            if (!HudHandler.IsPauseMenuActive())
            {
                HudHandler.HideHudAndRadarThisFrame();
                Graphics.SetScriptGfxDrawOrder(1);

                if (HudHandler.GetPauseMenuState() == 0 && !HudHandler.IsPauseMenuActive())
                {
                    DrawSubPCFull();
                }
            }

            if (!TryError)
            {
                // The download states 102 and 103 take no cursor or selection input.
                if (CurrentHack != 102 && CurrentHack != 103)
                {
                    // A mouse cursor sets an absolute position. Otherwise the stick moves the
                    // cursor relatively.
                    if (Pads.IsUsingCursor(2))
                    {
                        float cursorX = Pads.GetControlUnboundNormal(2, 239);
                        float cursorY = Pads.GetControlUnboundNormal(2, 240);

                        SetCursor(cursorX, cursorY);
                    }
                    else
                    {
                        // Example: a stick normal of 0.5 gives floor(63.5)=63, and the move is
                        // 63*8 times the value of Maths.Timestep().
                        int cursorStickX = Maths.Floor(Pads.GetControlNormal(2, 218) * 127);
                        int cursorStickY = Maths.Floor(Pads.GetControlNormal(2, 219) * 127);

                        float moveX = Maths.ToFloat(cursorStickX) * 8f * Maths.Timestep();
                        float moveY = Maths.ToFloat(cursorStickY) * 8f * Maths.Timestep();

                        MoveCursor(moveX, moveY);
                    }

                    // A new SET_INPUT_EVENT_SELECT is sent on a press only while the previous
                    // return handle is not ready, so presses do not start a second request before
                    // the first answer is read.
                    if (!Scaleforms.IsScaleformMovieMethodReturnValueReady(GetCurrentSelect))
                    {
                        if (Pads.IsUsingCursor(2))
                        {
                            if (Pads.IsControlJustPressed(2, 201) || Pads.IsControlJustPressed(2, 237))
                            {
                                Scaleforms.BeginScaleformMovieMethod(ScaleID, "SET_INPUT_EVENT_SELECT");
                                GetCurrentSelect = Scaleforms.EndScaleformMovieMethodReturnValue();
                            }
                        }
                        else
                        {
                            if (Pads.IsControlJustPressed(2, 201) || Pads.IsControlJustPressed(2, 237))
                            {
                                Scaleforms.BeginScaleformMovieMethod(ScaleID, "SET_INPUT_EVENT_SELECT");
                                GetCurrentSelect = Scaleforms.EndScaleformMovieMethodReturnValue();
                            }
                        }
                    }


                    if (Scaleforms.IsScaleformMovieMethodReturnValueReady(GetCurrentSelect))
                    {
                        // The value returned is the id of whatever the player clicked. The cases
                        // below act on that id.
                        CurrentSelect = Scaleforms.GetScaleformMovieMethodReturnValueInt(GetCurrentSelect);

                        switch (CurrentSelect)
                        {
                            case 0:
                                {
                                    Audios.PlaySoundFrontend(-1, "HACKING_CLICK");
                                }
                                break;

                            case 4:
                                {
                                    Audios.PlaySoundFrontend(-1, "HACKING_CLICK");
                                }
                                break;

                            // Selections 80 and 82, and 83 once BruteHack is set, show a popup for
                            // 3000 ms. TryError then blocks input until the end of ScaleUpdate
                            // closes it.
                            case 80:
                                {
                                    OpenErrorPopup(true, "Access Denied");

                                    TryError = true;
                                    ErrorTimer = Game.GameTime + 3000;

                                    Audios.PlaySoundFrontend(-1, "HACKING_CLICK_BAD");
                                }
                                break;

                            case 81:
                                {
                                    Audios.PlaySoundFrontend(-1, "HACKING_CLICK");
                                }
                                break;

                            case 82:
                                {
                                    if (!BruteHack)
                                    {
                                        OpenErrorPopup(true, "Access Denied\nTry Brute Force");
                                    }
                                    else
                                    {
                                        OpenErrorPopup(true, "Access Denied\nTry Downloading Data");
                                    }

                                    TryError = true;
                                    ErrorTimer = Game.GameTime + 3000;

                                    Audios.PlaySoundFrontend(-1, "HACKING_CLICK_BAD");
                                }
                                break;

                            // Starts brute force: state 1, a 60000 ms timer, a tracked countdown
                            // sound, three lives, and program 83 with a roulette word. Columns 0
                            // to 7 each get a random speed from 70 to 80.
                            case 83:
                                {
                                    if (!BruteHack)
                                    {
                                        Audios.PlaySoundFrontend(-1, "HACKING_CLICK");

                                        CurrentHack = 1;

                                        HackTimer = new VariableTimer(60000);
                                        HackTimer.Start();

                                        IPSID = Audios.GetSoundId();

                                        Audios.PlaySoundFrontend(IPSID, "HACKING_COUNTDOWN_IP_FIND");

                                        HackLives = 3;

                                        RunProgram(83);

                                        Scaleforms.CallFunction(this.ScaleID, "SET_ROULETTE_WORD", "JOEMOMMA");

                                        Scaleforms.CallFunction(this.ScaleID, "SET_LIVES", HackLives);
                                        Scaleforms.CallFunction(this.ScaleID, "SET_COLUMN_SPEED", 0f, Function.Call<float>(Hash.GET_RANDOM_FLOAT_IN_RANGE, 70f, 80f), -1082130432, -1082130432, -1082130432);
                                        Scaleforms.CallFunction(this.ScaleID, "SET_COLUMN_SPEED", 1f, Function.Call<float>(Hash.GET_RANDOM_FLOAT_IN_RANGE, 70f, 80f), -1082130432, -1082130432, -1082130432);
                                        Scaleforms.CallFunction(this.ScaleID, "SET_COLUMN_SPEED", 2f, Function.Call<float>(Hash.GET_RANDOM_FLOAT_IN_RANGE, 70f, 80f), -1082130432, -1082130432, -1082130432);
                                        Scaleforms.CallFunction(this.ScaleID, "SET_COLUMN_SPEED", 3f, Function.Call<float>(Hash.GET_RANDOM_FLOAT_IN_RANGE, 70f, 80f), -1082130432, -1082130432, -1082130432);
                                        Scaleforms.CallFunction(this.ScaleID, "SET_COLUMN_SPEED", 4f, Function.Call<float>(Hash.GET_RANDOM_FLOAT_IN_RANGE, 70f, 80f), -1082130432, -1082130432, -1082130432);
                                        Scaleforms.CallFunction(this.ScaleID, "SET_COLUMN_SPEED", 5f, Function.Call<float>(Hash.GET_RANDOM_FLOAT_IN_RANGE, 70f, 80f), -1082130432, -1082130432, -1082130432);
                                        Scaleforms.CallFunction(this.ScaleID, "SET_COLUMN_SPEED", 6f, Function.Call<float>(Hash.GET_RANDOM_FLOAT_IN_RANGE, 70f, 80f), -1082130432, -1082130432, -1082130432);
                                        Scaleforms.CallFunction(this.ScaleID, "SET_COLUMN_SPEED", 7f, Function.Call<float>(Hash.GET_RANDOM_FLOAT_IN_RANGE, 70f, 80f), -1082130432, -1082130432, -1082130432);
                                    }
                                    else
                                    {
                                        OpenErrorPopup(true, "Access Denied\nTry Downloading Data");

                                        TryError = true;
                                        ErrorTimer = Game.GameTime + 3000;

                                        Audios.PlaySoundFrontend(-1, "HACKING_CLICK_BAD");
                                    }
                                }
                                break;

                            // Starts the download: the cursor is hidden, the loading screen opens
                            // at 0%, an 11000 ms timer and a tracked sound start, and the state
                            // moves to 102.
                            case 93:
                                {
                                    Audios.PlaySoundFrontend(-1, "HACKING_CLICK");

                                    SetCursorVisibility(false);

                                    OpenLoadingProgress(true);
                                    SetLoadingMessage("Downloading", 2);
                                    SetLoadingTime(0, "0%");

                                    LoadTimer = new VariableTimer(11000);
                                    LoadTimer.Start();

                                    IPSID = Audios.GetSoundId();

                                    Audios.PlaySoundFrontend(IPSID, "HACKING_DOWNLOADING");

                                    CurrentHack = 102;
                                }
                                break;
                        }

                        // On the desktop the selection is cleared at once. In state 1 it is kept
                        // so the switch below can act on it.
                        if (CurrentHack == -1)
                            CurrentSelect = -1;
                    }
                }
            }

            switch (CurrentHack)
            {
                // Shows the remaining time as seconds and milliseconds parts; for example, a
                // Counter of 12345 shows 12 and 345. Both parts being zero, as at Counter 0,
                // counts as failure and moves to state 100.
                case 1:
                    {
                        HackTimer.Update(1f);

                        var t = TimeSpan.FromMilliseconds(HackTimer.Counter);

                        Scaleforms.CallFunction(this.ScaleID, "SET_COUNTDOWN", 0f, Maths.ToFloat(t.Seconds), Maths.ToFloat(t.Milliseconds), -1082130432, -1082130432);

                        if (t.Seconds < 1 && t.Milliseconds < 1)
                        {
                            Scaleforms.CallFunction(this.ScaleID, "SET_LIVES", HackLives);

                            Audios.PlaySoundFrontend(-1, "HACKING_FAILURE");

                            Scaleforms.CallFunction(this.ScaleID, "SET_ROULETTE_OUTCOME", false, "Hack Failed");

                            if (!Audios.HasSoundFinished(IPSID))
                            {
                                Audios.StopSound(IPSID);
                                IPSID = -1;
                            }

                            CurrentHack = 100;
                        }

                        switch (CurrentSelect)
                        {
                            // Selection 87 costs one life. From three lives, the first two such
                            // picks reset the roulette and the third shows "Hack Failed" and moves
                            // to state 100.
                            case 87:
                                {
                                    if (HackLives > 0)
                                        HackLives--;

                                    if (HackLives > 0)
                                    {
                                        Scaleforms.CallFunction(this.ScaleID, "SET_LIVES", HackLives);

                                        Audios.PlaySoundFrontend(-1, "HACKING_CLICK_BAD");

                                        Scaleforms.CallFunction(this.ScaleID, "RESET_ROULETTE");
                                    }
                                    if (HackLives <= 0)
                                    {
                                        Scaleforms.CallFunction(this.ScaleID, "SET_LIVES", HackLives);

                                        Audios.PlaySoundFrontend(-1, "HACKING_FAILURE");

                                        Scaleforms.CallFunction(this.ScaleID, "SET_ROULETTE_OUTCOME", false, "Hack Failed");
                                        
                                        if (!Audios.HasSoundFinished(IPSID))
                                        {
                                            Audios.StopSound(IPSID);
                                            IPSID = -1;
                                        }

                                        CurrentHack = 100;
                                    }

                                    CurrentSelect = -1;
                                }
                                break;

                            // Selection 86 is success: the outcome is shown, the countdown sound
                            // is stopped and the state moves to 101.
                            case 86:
                                {
                                    Scaleforms.CallFunction(this.ScaleID, "SET_ROULETTE_OUTCOME", false, "Hack Success"); 

                                    if (!Audios.HasSoundFinished(IPSID))
                                    {
                                        Audios.StopSound(IPSID);
                                        IPSID = -1;
                                    }

                                    Audios.PlaySoundFrontend(-1, "HACKING_SUCCESS");

                                    CurrentSelect = -1;
                                    CurrentHack = 101;
                                }
                                break;

                            case 92:
                                {
                                    Audios.PlaySoundFrontend(-1, "HACKING_CLICK_GOOD"); 
                                    CurrentSelect = -1;
                                }
                                break;
                        }
                    }
                    break;

                // On the failure screen the first control pressed closes the app, reruns program
                // 0, returns to the desktop state and resets the lives to 3. The break stops the
                // loop after that first control.
                case 100:
                    {
                        foreach (GTA.Control c in Enum.GetValues(typeof(GTA.Control)))
                        {
                            if (Game.IsControlJustPressed(c))
                            {
                                this.CloseApp();
                                this.RunProgram(0);

                                CurrentHack = -1;

                                HackLives = 3;
                                Function.Call((Hash)0xD0837058AE2E4BEE, this.ScaleID, "SET_LIVES", HackLives, -1082130432, -1082130432, -1082130432, -1082130432);

                                break;
                            }
                        }
                    }
                    break;

                // On the success screen a press sets BruteHack, resets the lives and opens the
                // download view. The download itself starts when the movie later returns 93.
                case 101:
                    {
                        foreach (GTA.Control c in Enum.GetValues(typeof(GTA.Control)))
                        {
                            if (Game.IsControlJustPressed(c))
                            {
                                this.BruteHack = true;

                                this.CloseApp();

                                HackLives = 3;
                                Scaleforms.CallFunction(this.ScaleID, "SET_LIVES", HackLives);

                                this.OpenDownload(true);
                                break;
                            }
                        }
                    }
                    break;

                // Example: a Counter of 5500 gives 5 whole seconds, so progress is (11-5)*100/11 =
                // 54 with integer division and 5 seconds are shown as remaining. When both parts
                // reach zero the sound stops and the state moves to 103.
                case 102:
                    {
                        LoadTimer.Update(1f);

                        var t = TimeSpan.FromMilliseconds(LoadTimer.Counter);

                        if (t.Seconds < 1 && t.Milliseconds < 1)
                        {
                            if (!Audios.HasSoundFinished(IPSID))
                            {
                                Audios.StopSound(IPSID);
                                IPSID = -1;
                            }

                            Audios.PlaySoundFrontend(-1, "HACKING_DOWNLOADED");

                            CurrentHack = 103;
                        }
                        else
                        {
                            this.SetLoadingMessage("Copying file ''J:/VehicleStorages/valcarstorage.docu''", 1);
                            this.SetLoadingProgress((11 - t.Seconds) * 100 / 11, true);
                            this.SetLoadingTime(t.Seconds, "Time remaining");
                        }
                    }
                    break;

                // After the download, any control press sets HackComplete, which ends the minigame
                // loop in Update and starts the exit scene.
                case 103:
                    {
                        foreach (GTA.Control c in Enum.GetValues(typeof(GTA.Control)))
                        {
                            if (Game.IsControlJustPressed(c))
                            {
                                this.CurrentHack = -1;
                                this.HackComplete = true;
                                break;
                            }
                        }
                    }
                    break;
            }

            // Closes the popup on the first frame after ErrorTimer. TryError makes this happen
            // once per popup.
            if (Game.GameTime > ErrorTimer)
            {
                if (TryError)
                {
                    this.OpenErrorPopup(false, "TRYBRUTE");
                    TryError = false;
                }
            }
        }

        /// <summary>
        /// Each resource is checked before release and then reset to null, -1 or 0, so a second
        /// call finds nothing left to release. The sound id is both stopped and released here.
        /// </summary>
        public void Dispose()
        {
            if (Server != null)
            {
                Server.Delete();
                Server = null;
            }

            if (USB != null)
            {
                USB.Delete();
                USB = null;
            }

            if (Audios.IsAudioSceneActive("AH_3B_HACKING_MG"))
                Audios.StopAudioScene("AH_3B_HACKING_MG");

            if (IPSID != -1)
            {
                Audios.StopSound(IPSID);
                Audios.ReleaseSoundId(IPSID);
                IPSID = -1;
            }

            if (SubRender != null)
            {
                SubRender.Dispose();
                SubRender = null;
            }

            if (ScaleID != 0)
            {
                DeleteScaleform();
            }

            if (AnimID != 0)
            {
                Peds.TakeOwnershipOfSynchronizedScene(AnimID);
                AnimID = 0;
            }
        }
    }
}
