/*
 * Spawns a frozen radar prop, draws a hacking scaleform onto the prop's screen while the player is
 * within 50 units, and runs a two-step hack once CanHack is set. Update must be called every tick.
 * It builds its display lazily: the first nearby call creates the render target and the next one
 * loads the scaleform. Both are torn down when the player walks away. HackCase 0 waits for a
 * context press at a marker and plays the enter animation. HackCase 1 runs the timed code screen
 * and exit animation, restores the player and sets Hacked, so Update skips the hack afterwards.
 */
using CruelMasterMC.Common.CAudio;
using CruelMasterMC.Common.CDEBUG;
using CruelMasterMC.Common.CEntity;
using CruelMasterMC.Common.CGraphic;
using CruelMasterMC.Common.CMath;
using CruelMasterMC.Common.CPed;
using CruelMasterMC.Common.CPlayer;
using CruelMasterMC.Common.CTask;
using GTA;
using GTA.Math;
using GTA.Native;
using GTA.UI;
using System.Drawing;

namespace TheGoochGarage.CashGrabs
{
    public class IAARadar
    {
        /// <summary>
        /// Prop that every other member draws on or animates; once it is null, Update and
        /// SetRadarBlip do nothing.
        /// </summary>
        public Prop Radar;
        public Blip RadarBlip;
        /// <summary>
        /// Render target bound to the prop's screen; it exists only while the player is within 50
        /// units.
        /// </summary>
        public RenderTarget RadarRender;
        /// <summary>
        /// Set from outside to enable the hack prompt; cleared in the same step that sets Hacked.
        /// </summary>
        public bool CanHack = false;
        public bool Hacked = false;
        /// <summary>
        /// Handle of the synchronized scene now playing; 0 means there is none to release.
        /// </summary>
        public int AnimID = 0;
        public string RadarHackAD = "anim@scripted@cayo_v2@ig1_hack_radar@male@";

        /// <summary>
        /// Handle of the loaded scaleform movie; 0 means not loaded, which is what makes Update
        /// request it.
        /// </summary>
        public int ScaleID = 0;
        public string ScaleformName = "IAA_HACK";
        /// <summary>
        /// Sound id of the running hack loop; -1 means no sound is held.
        /// </summary>
        public int HackSID = -1;

        /// <summary>
        /// 0 means waiting at the marker and playing the entry, 1 means running the hack and exit;
        /// reset to 0 when the hack completes.
        /// </summary>
        public int HackCase = 0;

        /// <summary>
        /// Places the prop at pos with pos.H as its Z rotation, retrying each tick until a prop
        /// comes back, then freezes it so the synchronized scenes play at a fixed spot.
        /// </summary>
        public IAARadar(Vector4 pos)
        {
            Radar = World.CreatePropNoOffset(GTA5DEBUG.RequestModel("m23_1_prop_m31_radar_01a"), new Vector3(pos.X, pos.Y, pos.Z), new Vector3(0, 0, pos.H), false);
            while (Radar == null) { Script.Wait(0); Radar = World.CreatePropNoOffset(GTA5DEBUG.RequestModel("m23_1_prop_m31_radar_01a"), new Vector3(pos.X, pos.Y, pos.Z), new Vector3(0, 0, pos.H), false); }
            Radar.IsPositionFrozen = true;
        }

        /// <summary>
        /// Same as the Vector4 constructor but takes a full rotation instead of only a heading.
        /// </summary>
        public IAARadar(Vector3 pos, Vector3 rot)
        {
            Radar = World.CreatePropNoOffset(GTA5DEBUG.RequestModel("m23_1_prop_m31_radar_01a"), pos, rot, false);
            while (Radar == null) { Script.Wait(0); Radar = World.CreatePropNoOffset(GTA5DEBUG.RequestModel("m23_1_prop_m31_radar_01a"), pos, rot, false); }
            Radar.IsPositionFrozen = true;
        }

        /// <summary>
        /// Adds the blip on the first call and restyles it on every call, so it can be called again
        /// to change its look.
        /// </summary>
        public void SetRadarBlip(
            BlipSprite blipSprite,
            BlipColor blipColor,
            string blipName,
            float blipScale = 0.7f,
            bool isShortRange = true,
            BlipDisplayType displayType = BlipDisplayType.MiniMapOnly)
        {
            if (Radar != null)
            {
                if (RadarBlip == null)
                {
                    RadarBlip = Radar.AddBlip();
                    while (RadarBlip == null) { Script.Wait(0); }
                }

                if (RadarBlip != null)
                {
                    RadarBlip.Sprite = blipSprite;
                    RadarBlip.Color = blipColor;
                    RadarBlip.Name = blipName;
                    RadarBlip.Scale = blipScale;
                    RadarBlip.IsShortRange = isShortRange;
                    RadarBlip.DisplayType = displayType;
                }
            }
        }

        /// <summary>
        /// Per-tick driver. Both hack cases block the script with waits until their animations
        /// finish, so the call that starts a case does not return until that case is done.
        /// </summary>
        public unsafe void Update()
        {
            if (Radar != null)
            {
                if (Game.Player.Character.Position.DistanceTo(Radar.Position) < 50f)
                {
                    if (RadarRender == null)
                    {
                        RadarRender = new RenderTarget("m31_radar_01a", "m23_1_prop_m31_radar_01a", true);
                    }
                    else
                    {
                        if (ScaleID == 0)
                        {
                            // Clears any old handle before requesting a fresh movie;
                            // RequestScaleform blocks until the movie has loaded.
                            DeleteScaleform();
                            RequestScaleform();
                            SetupScaleform();
                        }
                        else
                        {
                            DrawIAAHack();
                        }
                    }
                }
                else
                {
                    // Out of range: the render target and scaleform are freed so the next approach
                    // rebuilds them from scratch.
                    if (RadarRender != null)
                    {
                        RadarRender.Dispose();
                        RadarRender = null;
                    }
                    if (ScaleID != 0)
                    {
                        DeleteScaleform();
                        ScaleID = 0;
                    }
                }

                if (CanHack && Hacked == false)
                {
                    switch (HackCase)
                    {
                        case 0:
                            // Marker spot in the prop's local space, 1 unit along X and -0.27
                            // along Y; the player must stand within 1.5 units of it.
                            var Marker_Pos = Radar.GetOffsetPosition(new Vector3(1, -0.27f, 0));
                            if (GTA5DEBUG.GTADEBUG) HudHandler.DrawMissionMarker(Marker_Pos, 10f, new Vector3(0.7f, 0.7f, 0.5f), Color.AliceBlue);
                            if (Game.Player.Character.Position.DistanceTo(Marker_Pos) < 1.5f)
                            {
                                HudHandler.DisplayHelpTextFrame("Press ~INPUT_CONTEXT~ to hack the radar.");
                                if (Game.IsControlJustPressed(GTA.Control.Context))
                                {
                                    // Stealth and action mode are removed, and input and AI
                                    // attention are locked, so nothing interrupts the scripted
                                    // slide and scenes.
                                    Peds.SetPedStealthMovement(Game.Player.Character, false, "DEFAULT_ACTION");
                                    Peds.SetPedUsingActionMode(Game.Player.Character, false, -1, "DEFAULT_ACTION");
                                    Players.SetPlayerControl(false, CruelMasterMC.Common.CPlayer.Players.PlayerControlFlags.DisableAimCamera);
                                    Players.SetEveryoneIgnorePlayer(true);

                                    Tasks.LoadDict(RadarHackAD);
                                    Script.Wait(50);
                                    // Start position and rotation of the enter_open clip relative
                                    // to the radar; the player slides there first so the animation
                                    // lines up with the prop.
                                    Vector3 attach_Pos = Function.Call<Vector3>(Hash.GET_ANIM_INITIAL_OFFSET_POSITION, RadarHackAD, "enter_open", Radar.Position.X, Radar.Position.Y, Radar.Position.Z, Radar.Rotation.X, Radar.Rotation.Y, Radar.Rotation.Z, 0f, 2);
                                    Vector3 attach_Rot = Function.Call<Vector3>(Hash.GET_ANIM_INITIAL_OFFSET_ROTATION, RadarHackAD, "enter_open", Radar.Position.X, Radar.Position.Y, Radar.Position.Z, Radar.Rotation.X, Radar.Rotation.Y, Radar.Rotation.Z, 0f, 2);
                                    int Seq = 0;
                                    // The slide is recorded into a sequence and handed to the
                                    // player; the local sequence handle is cleared once the player
                                    // has it.
                                    Tasks.OpenSequenceTask(&Seq);
                                    Tasks.TaskPedSlideToCoord(0, attach_Pos, attach_Rot.Z, 8f);
                                    Tasks.CloseSequenceTask(Seq);
                                    Tasks.TaskPerformSequence(Game.Player.Character, Seq);
                                    Tasks.ClearSequenceTask(&Seq);
                                    Script.Wait(500);
                                    // Waits until the player is no longer running the sequence
                                    // (progress -1); the 500 ms wait before gives the task time to
                                    // start.
                                    while (Function.Call<int>(Hash.GET_SEQUENCE_PROGRESS, Game.Player.Character) != -1)
                                    {
                                        Script.Wait(0);
                                    }
                                    Script.Wait(1000);
                                    Game.Player.Character.Weapons.Select(WeaponHash.Unarmed);
                                    HudHandler.HudandRadar(false, false);

                                    // Player and radar play matching clips in one scene at the
                                    // radar's transform; the screen is drawn every frame until the
                                    // scene phase reaches 1.
                                    AnimID = Peds.CreateSynchronizedScene(Radar.Position, Radar.Rotation);
                                    Tasks.TaskSynchronizedScene(Game.Player.Character, AnimID, RadarHackAD, "enter_open", 8f, 8f, 0, 0, 8f, 0);
                                    Entities.PlaySynchronizedEntityAnim(Radar, AnimID, "enter_open_radar", RadarHackAD, 8f, 8f, 0, 8f);
                                    while (Peds.GetSynchronizedScenePhase(AnimID) < 1.0f)
                                    {
                                        DrawIAAHack();
                                        Script.Wait(0);
                                    }

                                    // The looped scene keeps playing after Update returns; the
                                    // next call runs HackCase 1.
                                    AnimID = Peds.CreateSynchronizedScene(Radar.Position, Radar.Rotation);
                                    Tasks.TaskSynchronizedScene(Game.Player.Character, AnimID, RadarHackAD, "hack_loop", 8f, 8f, 0, 0, 8f, 0);
                                    Entities.PlaySynchronizedEntityAnim(Radar, AnimID, "hack_loop_radar", RadarHackAD, 8f, 8f, 0, 8f);
                                    Peds.SetSynchronizedSceneLooped(AnimID, true);
                                    HackCase = 1;
                                }
                            }
                            break;

                        case 1:
                            Audios.PlaySoundFromEntity(-1, "Hack_Start", Radar, "dlc_xm_deluxos_hacking_Hacking_Sounds");
                            // Any held loop sound is released before a new id is taken, so at most
                            // one is kept.
                            if (HackSID != -1) { Audios.StopSound(HackSID); Audios.ReleaseSoundId(HackSID); HackSID = -1; }
                            if (HackSID == -1)
                            {
                                HackSID = Audios.GetSoundId();
                                Audios.PlaySoundFromEntity(HackSID, "Hack_Loop", Radar, "dlc_xm_deluxos_hacking_Hacking_Sounds");
                            }
                            ShowCodeScreen();
                            // Code screen stays up for a random time of roughly 7 to 14 seconds of
                            // game time.
                            DrawIAAHackTimed(Maths.GetRandomIntInRange(7000, 14001));
                            ShowEndScreen();
                            if (HackSID != -1) { Audios.StopSound(HackSID); Audios.ReleaseSoundId(HackSID); HackSID = -1; }
                            Audios.PlaySoundFromEntity(-1, "Hack_Complete", Radar, "dlc_xm_deluxos_hacking_Hacking_Sounds");

                            AnimID = Peds.CreateSynchronizedScene(Radar.Position, Radar.Rotation);
                            Tasks.TaskSynchronizedScene(Game.Player.Character, AnimID, RadarHackAD, "hack_exit", 8f, 8f, 0, 0, 8f, 0);
                            Entities.PlaySynchronizedEntityAnim(Radar, AnimID, "hack_exit_radar", RadarHackAD, 8f, 8f, 0, 8f);
                            Peds.SetSynchronizedSceneLooped(AnimID, false);
                            while (Peds.GetSynchronizedScenePhase(AnimID) < 1.0f)
                            {
                                DrawIAAHack();
                                Script.Wait(0);
                            }
                            // Scene handle is handed back and AnimID zeroed so Dispose does not
                            // release it a second time.
                            Peds.TakeOwnershipOfSynchronizedScene(AnimID);
                            AnimID = 0;

                            Players.SetPlayerControl(true, CruelMasterMC.Common.CPlayer.Players.PlayerControlFlags.DisableAimCamera);
                            Function.Call(Hash.SET_EVERYONE_IGNORE_PLAYER, Game.Player, false);
                            HudHandler.HudandRadar(true, true);
                            Game.Player.Character.Task.ClearAll();

                            // The blip is removed because a hacked radar can no longer be hacked.
                            if (RadarBlip != null) { RadarBlip.Delete(); RadarBlip = null; }

                            Notification.Show("You hacked a IAA Radar Jammer.", false);
                            CanHack = false;
                            Hacked = true;
                            HackCase = 0;
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Each resource is released only if held and its field reset afterwards, so a second call
        /// finds nothing to release.
        /// </summary>
        public void Dispose()
        {
            if (Radar != null) { Radar.Delete(); Radar = null; }
            if (RadarBlip != null) { RadarBlip.Delete(); RadarBlip = null; }
            if (AnimID != 0) { Peds.TakeOwnershipOfSynchronizedScene(AnimID); AnimID = 0; }
            if (ScaleID != 0) { DeleteScaleform(); ScaleID = 0; }
            if (HackSID != -1) { Audios.StopSound(HackSID); Audios.ReleaseSoundId(HackSID); HackSID = -1; }
            if (RadarRender != null) { RadarRender.Dispose(); RadarRender = null; }
        }

        /// <summary>
        /// The native takes a pointer to a handle, so a local copy's address is passed; ScaleID is
        /// then zeroed.
        /// </summary>
        public unsafe void DeleteScaleform()
        {
            int tempScale = ScaleID;
            Function.Call(Hash.SET_SCALEFORM_MOVIE_AS_NO_LONGER_NEEDED, &tempScale);
            ScaleID = 0;
        }

        /// <summary>
        /// Blocks the script until the movie reports loaded.
        /// </summary>
        public void RequestScaleform()
        {
            ScaleID = Function.Call<int>(Hash.REQUEST_SCALEFORM_MOVIE_WITH_IGNORE_SUPER_WIDESCREEN, ScaleformName);
            while (!Scaleforms.HasScaleformMovieLoaded(ScaleID)) { Script.Wait(0); }
        }

        /// <summary>
        /// Picks the start screen before the hack and the end screen after it, so a hacked radar
        /// reloaded on approach still shows the end screen.
        /// </summary>
        public void SetupScaleform()
        {
            if (ScaleID != 0)
            {
                if (Scaleforms.HasScaleformMovieLoaded(ScaleID))
                {
                    if (Hacked == false)
                    {
                        ShowStartScreen();
                    }
                    else
                    {
                        ShowEndScreen();
                    }
                }
            }
        }

        public void ShowStartScreen() => Scaleforms.CallFunction(ScaleID, "SHOW_START_SCREEN");
        public void ShowCodeScreen() => Scaleforms.CallFunction(ScaleID, "SHOW_CODE_SCREEN");
        public void ShowEndScreen() => Scaleforms.CallFunction(ScaleID, "SHOW_END_SCREEN");

        /// <summary>
        /// Sends drawing to the radar's render target, draws the movie over the area from 0 to 0.25
        /// across and 0 to 0.3 down, then resets to the default target so later script drawing goes
        /// back to the screen.
        /// </summary>
        public void DrawIAAHack()
        {
            if (Scaleforms.HasScaleformMovieLoaded(ScaleID))
            {
                if (RadarRender != null && ScaleID != 0)
                {
                    Function.Call(Hash.SET_SCALEFORM_MOVIE_TO_USE_SUPER_LARGE_RT, ScaleID, 2);
                    Function.Call(Hash.SET_TEXT_RENDER_ID, RadarRender.Handle);
                    Function.Call(Hash.SET_SCRIPT_GFX_DRAW_ORDER, 4);
                    Function.Call(Hash.SET_SCRIPT_GFX_DRAW_BEHIND_PAUSEMENU, 1);
                    Scaleforms.DrawScaleformMove(ScaleID, new Vector2(0.125f, 0.15f), new Vector2(0.25f, 0.3f), 255, 255, 255, 255);
                    Function.Call(Hash.SET_TEXT_RENDER_ID, Function.Call<int>(Hash.GET_DEFAULT_SCRIPT_RENDERTARGET_RENDER_ID));
                }
            }
        }

        /// <summary>
        /// Repeats the DrawIAAHack drawing each frame until the given time has passed. For example,
        /// time 9000 at GameTime 100000 loops until 109000.
        /// </summary>
        public void DrawIAAHackTimed(int time)
        {
            int currentTime = Game.GameTime + time;
            while (Game.GameTime < currentTime)
            {
                if (Scaleforms.HasScaleformMovieLoaded(ScaleID))
                {
                    if (RadarRender != null && ScaleID != 0)
                    {
                        Function.Call(Hash.SET_SCALEFORM_MOVIE_TO_USE_SUPER_LARGE_RT, ScaleID, 2);
                        Function.Call(Hash.SET_TEXT_RENDER_ID, RadarRender.Handle);
                        Function.Call(Hash.SET_SCRIPT_GFX_DRAW_ORDER, 4);
                        Function.Call(Hash.SET_SCRIPT_GFX_DRAW_BEHIND_PAUSEMENU, 1);
                        Scaleforms.DrawScaleformMove(ScaleID, new Vector2(0.125f, 0.15f), new Vector2(0.25f, 0.3f), 255, 255, 255, 255);
                        Function.Call(Hash.SET_TEXT_RENDER_ID, Function.Call<int>(Hash.GET_DEFAULT_SCRIPT_RENDERTARGET_RENDER_ID));
                    }
                }
                Script.Wait(0);
            }
        }
    }
}
