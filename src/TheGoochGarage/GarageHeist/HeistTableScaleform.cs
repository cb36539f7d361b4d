/*
 * Keeps the SALVAGE_PLANNING planning-board movie loaded and drawn onto the table's render target
 * while the player is inside the interior found at a fixed coordinate, and unloads it when they
 * leave. ScaleformRequester is the per-frame entry point, and DrawTable, Control and
 * DrawTableTimed all route to it. On the first frame inside, it requests the movie, waits for it
 * to load and fills the board through SetupScaleform. Later frames poll the selection, draw
 * instructional buttons while HeistTable.OnTable is set, and then draw the movie. State is shared
 * through static fields, where ScaleID 0 means no movie is loaded, and Cleanup releases the movie,
 * the button scaleform and HeistTable.TableRender.
 */
using GTA;
using GTA.Math;
using GTA.Native;
using GTA.UI;
using System;
using System.Windows.Forms;
using CruelMasterMC.Common;
using CruelMasterMC.Common.CGraphic;
using System.Windows;
using static CruelMasterMC.Common.CGraphic.Scaleforms;
using CruelMasterMC.Common.CPad;
using CruelMasterMC.Common.CInterior;

namespace TheGoochGarage.GarageHeist
{
    public class HeistTableScaleform
    {
        // -------------------------------------------------------
        // Methods
        // -------------------------------------------------------
        public static void DrawTable()
        {
            ScaleformRequester();
        }

        /// <summary>
        /// Blocks the calling script for about `time` ms of game time and draws every frame. For
        /// example, with GameTime 10000 and time 3000 it loops until GameTime reaches 13000,
        /// yielding one frame per pass with Wait(0).
        /// </summary>
        public static void DrawTableTimed(int time)
        {
            int t = Game.GameTime + time;

            while (Game.GameTime < t)
            {
                ScaleformRequester();
                Script.Wait(0);
            }
        }

        public static void DeleteScaleform()
        {
            // The native takes a pointer to the handle, so the static is copied into a local and
            // that local's address is passed, which needs unsafe compilation.
            unsafe
            {
                int tempID = ScaleID;
                Function.Call(Hash.SET_SCALEFORM_MOVIE_AS_NO_LONGER_NEEDED, &tempID);
            }
            
            // Resetting to 0 makes ScaleformRequester treat the movie as unloaded, so it is
            // requested again the next time the player is in the interior.
            ScaleID = 0;
        }

        public static void RequestScaleform()
        {
            // Waits frame by frame until the movie reports loaded, so SetupScaleform, which runs
            // next, can call methods on it.
            ScaleID = Function.Call<int>(Hash.REQUEST_SCALEFORM_MOVIE_WITH_IGNORE_SUPER_WIDESCREEN, ScaleformName);

            while (!Scaleforms.HasScaleformMovieLoaded(ScaleID))
            {
                Script.Wait(0);
            }
        }

        public static void Control()
        {
            ScaleformRequester();
        }

        public static void ScaleformRequester()
        {
            // Compares the player ped's interior with the interior at the fixed coordinate.
            // Outside it, any loaded movie is released and nothing is drawn.
            if (Interiors.GetInteriorFromEntity(Game.Player.Character) != Interiors.GetInteriorFromCoords(new Vector3(1200f, -3250, -50)))
            {
                if (ScaleID != 0)
                {
                    DeleteScaleform();
                }
                return;
            }

            // On the first frame inside, the code requests, waits, populates and returns without
            // drawing, so drawing starts on the following call.
            if (ScaleID == 0)
            {
                DeleteScaleform();
                RequestScaleform();
                SetupScaleform();
                return;
            }

            
            // Refreshes CurrentSelection, which decides the prompts built below. New queries start
            // at most every 100 ms.
            GetSelection();

            if (HeistTable.OnTable)
            {
                // Created once on first use and reused every frame; Cleanup disposes it and sets
                // it back to null.
                if (TableButtons == null)
                {
                    TableButtons = new Scaleform("instructional_buttons");
                }
                // Make sure everything is wiped clean
                TableButtons.CallFunction("CLEAR_ALL");

                TableButtons.CallFunction("TOGGLE_MOUSE_BUTTONS", 0);

                TableButtons.CallFunction("CREATE_CONTAINER");

                // Slot index for SET_DATA_SLOT: each prompt uses the current count and then
                // increments it, so slots fill 0, 1, 2 in the order written. For example, with
                // PREP_1 selected, Prep1 unfinished and keyboard input, the slots are 0 Launch
                // Mission, 1 Zoom, 2 Look Around and 3 Navigate.
                int buttonCount = 0;

                // All mission prep has TAB to launch mission, pointless if already complete
                if (CurrentSelection != (int)ButtonIDs.TASK && CurrentSelection != (int)ButtonIDs.PREP_3 && CurrentSelection != (int)ButtonIDs.START)
                {
                    if (CurrentSelection == (int)ButtonIDs.PREP_1 && !HeistTable.Prep1)
                    {
                        TableButtons.CallFunction("SET_DATA_SLOT",
                            buttonCount,
                            Function.Call<string>(Hash.GET_CONTROL_INSTRUCTIONAL_BUTTONS_STRING, 0, 201, 0), "Launch Mission");
                        buttonCount++;
                    }
                    if (CurrentSelection == (int)ButtonIDs.PREP_2 && !HeistTable.Prep2)
                    {
                        TableButtons.CallFunction("SET_DATA_SLOT",
                            buttonCount,
                            Function.Call<string>(Hash.GET_CONTROL_INSTRUCTIONAL_BUTTONS_STRING, 0, 201, 0), "Launch Mission");
                        buttonCount++;
                    }
                    if (CurrentSelection == (int)ButtonIDs.TODO_1 && !HeistTable.Prep3)
                    {
                        TableButtons.CallFunction("SET_DATA_SLOT",
                            buttonCount,
                            Function.Call<string>(Hash.GET_CONTROL_INSTRUCTIONAL_BUTTONS_STRING, 0, 201, 0), "Launch Mission");
                        buttonCount++;
                    }
                }


                // Finale has TAB to launch
                if (CurrentSelection == (int)ButtonIDs.START)
                {
                    // Shown whenever START is selected, whatever the prep flags are.
                    TableButtons.CallFunction("SET_DATA_SLOT",
                        buttonCount,
                        Function.Call<string>(Hash.GET_CONTROL_INSTRUCTIONAL_BUTTONS_STRING, 0, 201, 0), "Launch Finale");
                    buttonCount++;
                }

                // Almost all ways have a zoom function
                TableButtons.CallFunction("SET_DATA_SLOT",
                    buttonCount,
                    Function.Call<string>(Hash.GET_CONTROL_INSTRUCTIONAL_BUTTONS_STRING, 0, 25, 0), "Zoom");
                buttonCount++;

                // The Look Around prompt uses a different control id depending on whether keyboard
                // and mouse are in use.
                if (Pads.IsUsingKeyboardAndMouse(2))
                {
                    TableButtons.CallFunction("SET_DATA_SLOT",
                    buttonCount,
                    Function.Call<string>(Hash.GET_CONTROL_INSTRUCTIONAL_BUTTONS_STRING, 0, 348, 0), "Look Around");
                    buttonCount++;
                }
                else
                {
                    TableButtons.CallFunction("SET_DATA_SLOT",
                    buttonCount,
                    Function.Call<string>(Hash.GET_CONTROL_INSTRUCTIONAL_BUTTONS_STRING, 0, 231, 0), "Look Around");
                    buttonCount++;
                }

                // Four control strings share one slot, so Navigate shows as a single grouped
                // prompt. buttonCount is not advanced because this is the last slot.
                TableButtons.CallFunction("SET_DATA_SLOT",
                    buttonCount,
                    Function.Call<string>(Hash.GET_CONTROL_INSTRUCTIONAL_BUTTONS_STRING, 0, 35, 1),
                    Function.Call<string>(Hash.GET_CONTROL_INSTRUCTIONAL_BUTTONS_STRING, 0, 33, 1),
                    Function.Call<string>(Hash.GET_CONTROL_INSTRUCTIONAL_BUTTONS_STRING, 0, 34, 1),
                    Function.Call<string>(Hash.GET_CONTROL_INSTRUCTIONAL_BUTTONS_STRING, 0, 32, 1),
                    "Navigate");

                // The buttons are rebuilt and rendered full screen on every frame while on the
                // table; once this stops being called they are no longer shown.
                TableButtons.CallFunction("DRAW_INSTRUCTIONAL_BUTTONS", -1);
                TableButtons.Render2D();
            }



            // The movie is drawn into the table's render target: the text render id is pointed at
            // TableRender if one exists, the movie is drawn, and then the default script target is
            // restored so later script drawing is not redirected.
            Function.Call(Hash.SET_SCALEFORM_FIT_RENDERTARGET, ScaleID, 2);

            if (HeistTable.TableRender != null)
            {
                Function.Call(Hash.SET_TEXT_RENDER_ID, HeistTable.TableRender.Handle);
            }
            Function.Call(Hash.SET_SCRIPT_GFX_DRAW_ORDER, 4);
            Function.Call(Hash.SET_SCRIPT_GFX_DRAW_BEHIND_PAUSEMENU, 1);
            Function.Call(Hash.DRAW_SCALEFORM_MOVIE, ScaleID, 0.3f, 0.5f, 0.5f, 1f, 255, 255, 255, 255); //Half screen

            Function.Call(Hash.SET_TEXT_RENDER_ID,
                    Function.Call<int>(Hash.GET_DEFAULT_SCRIPT_RENDERTARGET_RENDER_ID));

        }

        /// <summary>
        /// Fills the board once, right after the movie loads. The first two preps take their state
        /// from HeistTable, while the third always gets 1. The start button gets 1 only when Prep1,
        /// Prep2 and Prep3 are all true, and -1 otherwise.
        /// </summary>
        public static void SetupScaleform()
        {
            ShowScreen(0);
            SetHeading("The Podium Gift Lift");
            SetTargetVehicle("Declasse DR1", 1_698_500, 0);
            SetTask("Prep Work", 0, "dr1_scope_img");
            SetPrep(0, "Rappel Equipment", HeistTable.Prep1, "dr1_rappel_img");
            SetPrep(1, "Sabotage Casino Service", HeistTable.Prep2, "dr1_sab_img");
            SetPrep(2, "There aint no optional boi just do it", 1, "dr1_noop_img");
            SetOptionalFailed(true);
            AddTodoListItem("Access Card", HeistTable.Prep3);
            if (HeistTable.Prep1 && HeistTable.Prep2 && HeistTable.Prep3)
            {
                SetStartButton(1);
            }
            else
            {
                SetStartButton(-1);
            }
            // These input events are sent once, immediately after the board is populated.
            SetInputEvent(187);
            SetInputEvent(188);
        }

        /// <summary>
        /// Queries the movie asynchronously. A new GET_CURRENT_SELECTION call starts only once
        /// GameTime passes SelectCheckTimer, and its return handle is kept. On every call, the
        /// handle is checked and the int is read when ready. For example, at GameTime 5000 with the
        /// timer at 0, a query starts and the timer becomes 5100. Until then, calls only poll
        /// readiness, and CurrentSelection keeps its last value.
        /// </summary>
        public static void GetSelection()
        {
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

        /// <summary>
        /// Each release is guarded by a zero or null check, so repeated calls do nothing further.
        /// It also disposes HeistTable.TableRender, which ScaleformRequester uses as its draw
        /// target.
        /// </summary>
        public static void Cleanup()
        {
            if (ScaleID != 0)
            {
                DeleteScaleform();
            }

            if (TableButtons != null)
            {
                TableButtons.Dispose();
                TableButtons = null;
            }

            if (HeistTable.TableRender != null)
            {
                HeistTable.TableRender.Dispose();
                HeistTable.TableRender = null;
            }
        }

        // -------------------------------------------------------
        // ENUMs
        // -------------------------------------------------------
        public enum ButtonIDs
        {
            /// <summary>
            /// These values are compared against the int that GET_CURRENT_SELECTION returns into
            /// CurrentSelection.
            /// </summary>
            TASK = 100,
            PREP_1 = 101,
            PREP_2 = 102,
            PREP_3 = 103,
            START = 104,
            TODO_1 = 106,
            TODO_2 = 107,
            TODO_3 = 108,
            TODO_4 = 109
        }

        public enum ButtonState
        {
            STATE_INVALID = -1,
            STATE_INCOMPLETE = -1,
            STATE_COMPLETE = -1,
        }

        // -------------------------------------------------------
        // Variables
        // -------------------------------------------------------

        public static int ScaleID = 0;
        /// <summary>
        /// Name passed to REQUEST_SCALEFORM_MOVIE_WITH_IGNORE_SUPER_WIDESCREEN, whose handle is
        /// stored in ScaleID.
        /// </summary>
        public static string ScaleformName = "SALVAGE_PLANNING";

        /// <summary>
        /// Starts at TASK, so before the first query result arrives the prompts are built as if the
        /// task entry were selected.
        /// </summary>
        public static int CurrentSelection = (int)ButtonIDs.TASK;
        /// <summary>
        /// Handle of the pending GET_CURRENT_SELECTION call, read by GetSelection once it is ready.
        /// </summary>
        public static int ScaleReturnValue = 0;
        /// <summary>
        /// Game time in ms after which GetSelection may start the next query.
        /// </summary>
        public static int SelectCheckTimer = 0;
        /// <summary>
        /// Separate instructional-buttons movie, drawn to the screen and not to the table.
        /// </summary>
        private static Scaleform TableButtons;

        #region scaleSnappy

        /// <summary>
        /// Each wrapper calls one named method on the movie held in ScaleID, so it only reaches the
        /// board after RequestScaleform has loaded it. The int and bool overloads pass the state
        /// argument as that type.
        /// </summary>
        public static void ShowScreen(int screenID) => Scaleforms.CallFunction(ScaleID, "SHOW_SCREEN", screenID);
        public static void Enable() => Scaleforms.CallFunction(ScaleID, "ENABLE");
        public static void Disable() => Scaleforms.CallFunction(ScaleID, "DISABLE");
        public static void Reset() => Scaleforms.CallFunction(ScaleID, "RESET");
        public static void SetHeading(string heading) => Scaleforms.CallFunction(ScaleID, "SET_HEADING", heading);
        public static void SetTargetVehicle(string name, int paymentValue, int salvageValue)
            => Scaleforms.CallFunction(ScaleID, "SET_TARGET_VEHICLE", name, paymentValue, salvageValue);
        public static void SetTask(string heading, int state, string txt)
            => Scaleforms.CallFunction(ScaleID, "SET_TASK", heading, state, txt);
        public static void SetTask(string heading, bool state, string txt)
            => Scaleforms.CallFunction(ScaleID, "SET_TASK", heading, state, txt);
        public static void AddTodoListItem(string label, int state) 
            => Scaleforms.CallFunction(ScaleID, "ADD_TODO_LIST_ITEM", label, state);
        public static void AddTodoListItem(string label, bool state)
           => Scaleforms.CallFunction(ScaleID, "ADD_TODO_LIST_ITEM", label, state);
        public static void AddOptionalListItem(string label, int state) 
            => Scaleforms.CallFunction(ScaleID, "ADD_OPTIONAL_LIST_ITEM", label, state);
        public static void AddOptionalListItem (string label, bool state) 
            => Scaleforms.CallFunction(ScaleID, "ADD_OPTIONAL_LIST_ITEM", label, state);
        public static void SetPrep(int index, string heading, int state, string txt)
            => Scaleforms.CallFunction(ScaleID, "SET_PREP", index, heading, state, txt);
        public static void SetPrep(int index, string heading, bool state, string txt) 
            => Scaleforms.CallFunction(ScaleID, "SET_PREP", index, heading, state, txt);
        public static void SetStartButton(int state) => Scaleforms.CallFunction(ScaleID, "SET_START_BUTTON", state);
        public static void SetStartButton(bool state) => Scaleforms.CallFunction(ScaleID, "SET_START_BUTTON", state);
        public static void SetLights(bool lightsOn) => Scaleforms.CallFunction(ScaleID, "SET_LIGHTS", lightsOn);
        public static void SetOptionalFailed(bool hasFailed) => Scaleforms.CallFunction(ScaleID, "SET_OPTIONAL_FAILED", hasFailed);
        /// <summary>
        /// The per-frame path reads the selection through GetSelection's polled call instead of
        /// this wrapper.
        /// </summary>
        public static int GetCurrentSelection() => Scaleforms.CallFunctionInt(ScaleID, "GET_CURRENT_SELECTION");
        public static void SetCurrentSelection(int id) => Scaleforms.CallFunction(ScaleID, "SET_CURRENT_SELECTION", id);
        public static int GetCurrentRollover() => Scaleforms.CallFunctionInt(ScaleID, "GET_CURRENT_ROLLOVER");
        public static void SetInputEvent(int inputID) => Scaleforms.CallFunction(ScaleID, "SET_INPUT_EVENT", inputID);


        #endregion
    }
}
