/*
 * Runs an in-game computer screen built on the SALVAGE_VEHICLE_TARGETS scaleform movie. The movie
 * is loaded while the player is in the interior found at a fixed coordinate, and it is released
 * when they leave. ScaleformRequester is meant to be called every frame. On its first call it
 * loads the movie, clears three vehicle slots and has BusinessComputer fill them. Later calls poll
 * the selection, show instructional buttons while BusinessComputer.OnComputer is set, and draw the
 * movie into the PC render target. All methods share the static ScaleID, where zero means nothing
 * is loaded.
 */
using CruelMasterMC.Common;
using CruelMasterMC.Common.CGraphic;
using CruelMasterMC.Common.CInterior;
using GTA;
using GTA.Math;
using GTA.Native;

namespace TheGoochGarage.GarageBusiness
{
    public class BusinessComputerScaleform
    {
        /// <summary>
        /// Zero means no movie is loaded; ScaleformRequester uses this to choose between loading
        /// and drawing.
        /// </summary>
        public static int ScaleID = 0;
        public static string ScaleformName = "SALVAGE_VEHICLE_TARGETS";
        public static int CurrentSelection = 0;
        /// <summary>
        /// Handle of the pending GET_CURRENT_SELECTION result, which GetSelection polls on later
        /// frames.
        /// </summary>
        public static int ScaleReturnValue = 0;
        /// <summary>
        /// Game time after which GetSelection may send another selection query.
        /// </summary>
        public static int SelectCheckTimer = 0;
        private static Scaleform ComputerButtons;

        /// <summary>
        /// Passed as the state argument of SetVehicle.
        /// </summary>
        public enum SetVehicleState
        {
            VS_AVAILABLE,
            VS_SOLD,
            VS_SALVAGED,
            VS_CLAIMED,
            VS_IN_PROGRESS,
            VS_ACQUIRED,
            VS_SALVAGING,
            VS_GREYED_OUT_AVAILABLE
        }

        public static void DrawComputer()
        {
            ScaleformRequester();
        }

        /// <summary>
        /// Blocks the calling script for the given number of milliseconds and draws every frame.
        /// Script.Wait(0) yields so that Game.GameTime advances; without it the loop would never
        /// end.
        /// </summary>
        public static void DrawComputerTimed(int time)
        {
            int CheckTimer = Game.GameTime + time;

            while (Game.GameTime < CheckTimer)
            {
                ScaleformRequester();
                Script.Wait(0);
            }
        }

        public static unsafe void DeleteScaleform()
        {
            // The native takes a pointer to the handle, so the handle is copied into a local whose
            // address can be taken.
            int handle = ScaleID;
            Function.Call(Hash.SET_SCALEFORM_MOVIE_AS_NO_LONGER_NEEDED, (void*)&handle);
            ScaleID = 0;
        }

        public static void RequestScaleform()
        {
            ScaleID = Function.Call<int>(Hash.REQUEST_SCALEFORM_MOVIE_WITH_IGNORE_SUPER_WIDESCREEN, ScaleformName);

            // Yields one frame at a time and returns only once the movie reports it has loaded.
            while (!Scaleforms.HasScaleformMovieLoaded(ScaleID))
            {
                Script.Wait(0);
            }
        }

        /// <summary>
        /// Each resource is released only if present and is then reset, so a second call does
        /// nothing more.
        /// </summary>
        public static void Cleanup()
        {
            if (ScaleID != 0)
            {
                DeleteScaleform();
            }

            if (ComputerButtons != null)
            {
                ComputerButtons.Dispose();
                ComputerButtons = null;
            }
        }

        public static void ScaleformRequester()
        {
            // The interior at this fixed coordinate marks the garage; anywhere else, the movie is
            // released.
            if (Interiors.GetInteriorFromEntity(Game.Player.Character) == Interiors.GetInteriorFromCoords(new Vector3(1200.0f, -3250.0f, -50.0f)))
            {
                if (ScaleID == 0)
                {
                    DeleteScaleform();
                    RequestScaleform();
                    SetupScaleform();
                }
                else
                {
                    GetSelection();

                    if (BusinessComputer.OnComputer)
                    {
                        if (ComputerButtons == null)
                        {
                            ComputerButtons = new Scaleform("instructional_buttons");
                        }

                        // The button bar is rebuilt from scratch every frame: cleared, filled with
                        // slots, then drawn.
                        ComputerButtons.CallFunction("CLEAR_ALL");
                        ComputerButtons.CallFunction("TOGGLE_MOUSE_BUTTONS", 0);
                        ComputerButtons.CallFunction("CREATE_CONTAINER");
                        // Control numbers are turned into button glyph strings; slot 0 is labelled
                        // Source Car and slot 2 pairs two controls under Navigate.
                        ComputerButtons.CallFunction("SET_DATA_SLOT", 0, Function.Call<string>(Hash.GET_CONTROL_INSTRUCTIONAL_BUTTONS_STRING, 0, 201, 0), "Source Car");
                        ComputerButtons.CallFunction("SET_DATA_SLOT", 2, Function.Call<string>(Hash.GET_CONTROL_INSTRUCTIONAL_BUTTONS_STRING, 0, 35, 0), Function.Call<string>(Hash.GET_CONTROL_INSTRUCTIONAL_BUTTONS_STRING, 0, 34, 0), "Navigate");
                        ComputerButtons.CallFunction("DRAW_INSTRUCTIONAL_BUTTONS", -1);
                        ComputerButtons.Render2D();
                    }

                    Function.Call(Hash.SET_SCALEFORM_MOVIE_TO_USE_SUPER_LARGE_RT, ScaleID, 2);

                    // When a PC render target exists, the movie is drawn into it instead of the
                    // screen. The default target is restored after the draw so that later script
                    // drawing is unaffected.
                    if (BusinessComputer.PCRender != null)
                        Function.Call(Hash.SET_TEXT_RENDER_ID, BusinessComputer.PCRender.Handle);

                    Function.Call(Hash.SET_SCRIPT_GFX_DRAW_ORDER, 4);
                    Function.Call(Hash.SET_SCRIPT_GFX_DRAW_BEHIND_PAUSEMENU, 1);
                    Function.Call(Hash.DRAW_SCALEFORM_MOVIE, ScaleID, 0.25f, 0.5f, 0.5f, 1.0f, 255, 255, 255, 255, 0);
                    Function.Call(Hash.SET_TEXT_RENDER_ID, Function.Call<int>(Hash.GET_DEFAULT_SCRIPT_RENDERTARGET_RENDER_ID));
                }
            }
            else
            {
                if (ScaleID != 0)
                {
                    DeleteScaleform();
                }
            }
        }

        /// <summary>
        /// Must run after RequestScaleform, because every call here targets ScaleID.
        /// </summary>
        public static void SetupScaleform()
        {
            Enable();
            HideOverlay();

            ClearVehicle(0);
            ClearVehicle(1);
            ClearVehicle(2);

            BusinessComputer.SetVehicles();
        }

        public static void GetSelection()
        {
            // Queries are limited to one per 100 ms. For example, a query at GameTime 5000 sets
            // the timer to 5100. CurrentSelection keeps its old value until the latest result is
            // ready.
            if (Game.GameTime > SelectCheckTimer)
            {
                Scaleforms.BeginScaleformMovieMethod(ScaleID, "GET_CURRENT_SELECTION");
                ScaleReturnValue = Scaleforms.EndScaleformMovieMethodReturnValue();

                SelectCheckTimer = Game.GameTime + 100;
            }

            if (Scaleforms.IsScaleformMovieMethodReturnValueReady(ScaleReturnValue))
            {
                CurrentSelection = Scaleforms.GetScaleformMovieMethodReturnValueInt(ScaleReturnValue);
            }
        }

        public static void Enable() { Scaleforms.CallFunction(ScaleID, "ENABLE"); }
        public static void Disable() { Scaleforms.CallFunction(ScaleID, "DISABLE"); }
        /// <summary>
        /// Arguments are forwarded in order to SET_VEHICLE; SetupScaleform clears slot indexes 0 to
        /// 2 before the vehicles are set.
        /// </summary>
        public static void SetVehicle(int index, string name, int value, string txn, string txd, int salvageValue, SetVehicleState state, bool ownable) { Scaleforms.CallFunction(ScaleID, "SET_VEHICLE", index, name, value, txn, txd, salvageValue, state, ownable); }
        public static void ClearVehicle(int index) { Scaleforms.CallFunction(ScaleID, "CLEAR_VEHICLE", index); }
        public static void ShowOverlay(string message, bool showCancelButton, bool isWarning) { Scaleforms.CallFunction(ScaleID, "SHOW_OVERLAY", message, showCancelButton, isWarning); }
        public static void HideOverlay() { Scaleforms.CallFunction(ScaleID, "HIDE_OVERLAY"); }
        public static int GetCurrentSelection() { return Scaleforms.CallFunctionInt(ScaleID, "GET_CURRENT_SELECTION"); }
        public static void SetCurrentSelection(int id) { Scaleforms.CallFunction(ScaleID, "SET_CURRENT_SELECTION", id); }
        public static int GetCurrentRollover() { return Scaleforms.CallFunctionInt(ScaleID, "GET_CURRENT_ROLLOVER"); }
        public static void SetInputEvent(int inputID) { Scaleforms.CallFunction(ScaleID, "SET_INPUT_EVENT", inputID); }
    }
}
