/*
 * Runs the story as a tick-driven state machine keyed on StoryProgress. Stage 0 runs the intro
 * mission until it completes. Stage 1 waits for the garage business to be owned, then shows a
 * blip, marker and prompt that start the garage mission, which can be retried after a failure.
 * Stage 2 plays a blocking camera tour, and stage 3 only refreshes mission stats. Every stage
 * change is written to the save file through SetProgress, and the shutdown handler releases the
 * cameras, blip and mission held in the shared static fields.
 */
namespace TheGoochGarage
{
    using CruelMasterMC.Common.CGraphic;
    using GTA;
    using GTA.Math;
    using GTA.UI;
    using System;
    using TheGoochGarage.Missions;

    /// <summary>
    /// Everything it tracks is static, so OnTick, SetProgress and the shutdown handler all share
    /// one copy of the story state.
    /// </summary>
    public class Story : Script
    {
        /// <summary>
        /// Stage index read by OnTick: 0 intro mission, 1 garage setup, 2 tour cutscene, 3 idle.
        /// Any other value makes OnTick do nothing.
        /// </summary>
        public static int StoryProgress = 0;

        /// <summary>
        /// The one mission being driven, or null between missions. A stage treats null as the cue
        /// to create or offer the next mission.
        /// </summary>
        public static Mission ActiveMission;

        public static InGamePhone phone;

        /// <summary>
        /// Created lazily in stage 1, then deleted and set to null when the garage mission starts
        /// or the script is aborted, so a later stage-1 tick can create it again.
        /// </summary>
        public static Blip StoryBlip;

        /// <summary>
        /// Used as the two ends of each camera move in the stage-2 tour. They stay set only while
        /// the tour runs, unless the script is aborted mid-tour, when the shutdown handler deletes
        /// them.
        /// </summary>
        public static Camera CutsceneCam;
        public static Camera CutsceneCam2;

        /// <summary>
        /// True whenever a mission object is held, whether it is running, complete or failed.
        /// </summary>
        public static bool OnMission() => ActiveMission != null | ActiveMission != null;

        public Story()
        {
            Tick += OnTick;
            Aborted += onShutdown;
        }

        /// <summary>
        /// Nothing runs until Main.ContinueTGG is true. Each stage either starts a mission or
        /// updates the current one, and a stage change happens only after the mission's flags are
        /// read on the same tick.
        /// </summary>
        public static void OnTick(object sender, EventArgs e)
        {
            if (Main.ContinueTGG)
            {
                switch (StoryProgress)
                {
                    case 0:
                        // The first tick in stage 0 creates and starts the intro mission, and
                        // later ticks only update it. Failed is never checked in this stage, so
                        // only Complete moves the story on.
                        if (ActiveMission == null)
                        {
                            TggInt tggInt = new TggInt();
                            ActiveMission = tggInt;
                            ActiveMission.StartMission();
                        }
                        else
                        {
                            ActiveMission.UpdateMission();
                            if (ActiveMission.Complete)
                            {
                                ActiveMission = null;
                                StoryProgress = 1;
                                SetProgress();
                            }
                            else
                            {
                                return;
                            }
                        }
                        break;
                    case 1:
                        // Stage 1 stays idle until the business is owned.
                        if (GarageBusiness.GarageBusinessControl.BusinessOwned)
                        {
                            if (ActiveMission == null)
                            {
                                // The blip is created on one tick and styled from the next tick
                                // on. Its alpha makes it visible only while the player is in the
                                // same interior as the point (1200, -3250, -50).
                                if (StoryBlip == null)
                                {
                                    StoryBlip = World.CreateBlip(new Vector3(1186.359f, -3250.823f, -48.99771f));
                                }
                                else
                                {
                                    StoryBlip.Sprite = BlipSprite.GarageForSale;
                                    StoryBlip.Color = BlipColor.Blue;
                                    StoryBlip.Name = "Setup Garage";
                                    StoryBlip.IsShortRange = true;
                                    if (CruelMasterMC.Common.CInterior.Interiors.GetInteriorFromEntity(Game.Player.Character) == CruelMasterMC.Common.CInterior.Interiors.GetInteriorFromCoords(new Vector3(1200f, -3250f, -50f)))
                                    {
                                        StoryBlip.Alpha = 255;
                                    }
                                    else
                                    {
                                        StoryBlip.Alpha = 0;
                                    }
                                }

                                // Both checks measure against the trigger point. The marker
                                // appears within 7 units and is drawn one unit lower so it sits at
                                // floor level, and the prompt appears within 1.2 units.
                                if (Game.Player.Character.Position.DistanceTo(new Vector3(1186.359f, -3250.823f, -48.99771f)) < 7f)
                                {
                                    World.DrawMarker(MarkerType.VerticalCylinder, new Vector3(1186.359f, -3250.823f, -49.99771f), Vector3.Zero, Vector3.Zero, new Vector3(2.5f, 2.5f, 0.5f), System.Drawing.Color.DeepSkyBlue);
                                }
                                if (Game.Player.Character.Position.DistanceTo(new Vector3(1186.359f, -3250.823f, -48.99771f)) < 1.2f)
                                {
                                    CruelMasterMC.Common.CGraphic.HudHandler.DisplayHelpText("Press ~INPUT_CONTEXT~ to setup the Garage.", 0, true, true, -1);
                                    if (Game.IsControlJustPressed(GTA.Control.Context))
                                    {
                                        CruelMasterMC.Common.CGraphic.HudHandler.ClearHelp();
                                        if (StoryBlip != null)
                                        {
                                            // Deleting and nulling the blip here lets it be
                                            // created again if this mission later fails and
                                            // ActiveMission returns to null.
                                            StoryBlip.Delete();
                                            StoryBlip = null;
                                        }
                                        TggGarInt tggInt = new TggGarInt();
                                        ActiveMission = tggInt;
                                        ActiveMission.StartMission();
                                        // Leaving the switch here skips the distance-based help
                                        // clearing below on the tick the mission starts.
                                        break;
                                    }
                                }
                                CruelMasterMC.Common.CGraphic.HudHandler.ClearHelpDistance(new Vector3(1186.359f, -3250.823f, -48.99771f), 2f, 1.2f);
                            }
                            else
                            {
                                ActiveMission.UpdateMission();
                                ActiveMission.UpdateStats();
                                // Success needs Complete without Failed. A failure only drops the
                                // mission and StoryProgress stays 1, so the next tick re-creates
                                // the blip and prompt for a retry.
                                if (ActiveMission.Complete && !ActiveMission.Failed)
                                {
                                    ActiveMission = null;
                                    StoryProgress = 2;
                                    SetProgress();
                                }
                                else if(ActiveMission.Failed)
                                {
                                    ActiveMission = null;
                                }
                                else
                                {
                                    return;
                                }
                            }
                        }
                        break;
                    // The whole tour runs inside a single tick. Each Wait loop holds this method
                    // while the game keeps rendering, so the next stage is reached only after
                    // about 45 seconds of shots plus the fades.
                    case (2):
                        {
                            CruelMasterMC.Common.CPlayer.Players.SetPlayerPos(1209.03f, -3252.742f, -50.01455f, 84.36554f);
                            CruelMasterMC.Common.CPlayer.Players.SetPlayerControl(false);
                            Game.Player.Character.IsVisible = false;
                            HudHandler.HudandRadar(true, false);
                            // Each of the five shots repositions both cameras, interpolates
                            // between them with 10000 passed as the length, and shows a 9000 ms
                            // help message. The next shot therefore starts before the 10000 has
                            // elapsed.
                            CutsceneCam = CruelMasterMC.Common.CCamera.Cameras.CreateCutsceneCam();
                            CruelMasterMC.Common.CCamera.Cameras.SetCutsceneCam(CutsceneCam, new Vector3(1209.711f, -3252.167f, -46.06246f), new Vector3(-10f, 0f, 89.91577f), 50f);
                            CutsceneCam2 = CruelMasterMC.Common.CCamera.Cameras.CreateCutsceneCam();
                            CruelMasterMC.Common.CCamera.Cameras.SetCutsceneCam(CutsceneCam2, new Vector3(1198.718f, -3252.225f, -47.95725f), new Vector3(0f, 0f, 90.86687f), 50f);
                            CruelMasterMC.Common.CCamera.Cameras.SetCamActiveWithInterp(CutsceneCam2, CutsceneCam, 10000, CruelMasterMC.Common.CCamera.Cameras.CamGraphType.Linear, CruelMasterMC.Common.CCamera.Cameras.CamGraphType.Linear);
                            CruelMasterMC.Common.CCamera.Cameras.RenderScriptCams(true, false, 1000, true, false);
                            Screen.FadeIn(1000);
                            CruelMasterMC.Common.CGraphic.HudHandler.ClearHelp();
                            CruelMasterMC.Common.CGraphic.HudHandler.DisplayHelpTextExtra(0, false, true, 9000, "Welcome to the Gooch Garage.");
                            // A deadline rather than a single Wait keeps yielding every frame. For
                            // example, if GameTime is 50000, the loop runs until it reaches 59000.
                            int x = Game.GameTime + 9000;
                            while (Game.GameTime < x)
                            {
                                Wait(0);
                            }
                            CruelMasterMC.Common.CCamera.Cameras.SetCutsceneCam(CutsceneCam, new Vector3(1192.364f, -3252.141f, -48.37808f), new Vector3(0f, 0f, 308.4991f), 50f);
                            CruelMasterMC.Common.CCamera.Cameras.SetCutsceneCam(CutsceneCam2, new Vector3(1194.384f, -3254.558f, -48.37808f), new Vector3(0f, 0f, 321.1454f), 50f);
                            CruelMasterMC.Common.CCamera.Cameras.SetCamActiveWithInterp(CutsceneCam2, CutsceneCam, 10000, CruelMasterMC.Common.CCamera.Cameras.CamGraphType.Linear, CruelMasterMC.Common.CCamera.Cameras.CamGraphType.Linear);
                            CruelMasterMC.Common.CCamera.Cameras.RenderScriptCams(true, false, 1000, true, false);
                            CruelMasterMC.Common.CGraphic.HudHandler.ClearHelp();
                            CruelMasterMC.Common.CGraphic.HudHandler.DisplayHelpTextExtra(0, false, true, 9000, "In this business you will be able to import vehicles for income, and run a side project for the goo", "ch.");
                            x = Game.GameTime + 9000;
                            while (Game.GameTime < x)
                            {
                                Wait(0);
                            }
                            CruelMasterMC.Common.CCamera.Cameras.SetCutsceneCam(CutsceneCam, new Vector3(1194.246f, -3257.519f, -48.31251f), new Vector3(0f, 0f, 117.2436f), 50f);
                            CruelMasterMC.Common.CCamera.Cameras.SetCutsceneCam(CutsceneCam2, new Vector3(1191.455f, -3258.956f, -48.57042f), new Vector3(-15f, 0f, 117.1568f), 50f);
                            CruelMasterMC.Common.CCamera.Cameras.SetCamActiveWithInterp(CutsceneCam2, CutsceneCam, 10000, CruelMasterMC.Common.CCamera.Cameras.CamGraphType.Linear, CruelMasterMC.Common.CCamera.Cameras.CamGraphType.Linear);
                            CruelMasterMC.Common.CCamera.Cameras.RenderScriptCams(true, false, 1000, true, false);
                            CruelMasterMC.Common.CGraphic.HudHandler.ClearHelp();
                            CruelMasterMC.Common.CGraphic.HudHandler.DisplayHelpTextExtra(0, false, true, 9000, "Visit the planning table to view your progress on the gooch's side hustle.");
                            x = Game.GameTime + 9000;
                            while (Game.GameTime < x)
                            {
                                Wait(0);
                            }
                            CruelMasterMC.Common.CCamera.Cameras.SetCutsceneCam(CutsceneCam, new Vector3(1180.876f, -3250.502f, -48.59286f), new Vector3(0f, 0f, 120.4457f), 50f);
                            CruelMasterMC.Common.CCamera.Cameras.SetCutsceneCam(CutsceneCam2, new Vector3(1178.47f, -3251.916f, -48.81368f), new Vector3(0f, 0f, 120.4457f), 50f);
                            CruelMasterMC.Common.CCamera.Cameras.SetCamActiveWithInterp(CutsceneCam2, CutsceneCam, 10000, CruelMasterMC.Common.CCamera.Cameras.CamGraphType.Linear, CruelMasterMC.Common.CCamera.Cameras.CamGraphType.Linear);
                            CruelMasterMC.Common.CCamera.Cameras.RenderScriptCams(true, false, 1000, true, false);
                            CruelMasterMC.Common.CGraphic.HudHandler.ClearHelp();
                            CruelMasterMC.Common.CGraphic.HudHandler.DisplayHelpTextExtra(0, false, true, 9000, "Or if you actually want to run the business, the gooch and vivian can help you with that aswell.");
                            x = Game.GameTime + 9000;
                            while (Game.GameTime < x)
                            {
                                Wait(0);
                            }
                            CruelMasterMC.Common.CCamera.Cameras.SetCutsceneCam(CutsceneCam, new Vector3(1178.708f, -3252.798f, -48.73913f), new Vector3(0f, 0f, 88.98722f), 50f);
                            CruelMasterMC.Common.CCamera.Cameras.SetCutsceneCam(CutsceneCam2, new Vector3(1177.661f, -3252.783f, -48.82072f), new Vector3(-5f, 0f, 89.85303f), 50f);
                            CruelMasterMC.Common.CCamera.Cameras.SetCamActiveWithInterp(CutsceneCam2, CutsceneCam, 10000, CruelMasterMC.Common.CCamera.Cameras.CamGraphType.Linear, CruelMasterMC.Common.CCamera.Cameras.CamGraphType.Linear);
                            CruelMasterMC.Common.CCamera.Cameras.RenderScriptCams(true, false, 1000, true, false);
                            CruelMasterMC.Common.CGraphic.HudHandler.ClearHelp();
                            CruelMasterMC.Common.CGraphic.HudHandler.DisplayHelpTextExtra(0, false, true, 9000, "To run the business just enter the business computer, select a vehicle you'd like to 'Import'", ", and then go out and get it for profits.");
                            x = Game.GameTime + 9000;
                            while (Game.GameTime < x)
                            {
                                Wait(0);
                            }
                            CruelMasterMC.Common.CGraphic.HudHandler.ClearHelp();
                            Screen.FadeOut(1000);
                            Wait(1000);
                            // The null checks keep this teardown consistent with the shutdown
                            // handler, which may already have cleared these fields.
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
                            // Script camera rendering is turned off and control, visibility and
                            // the HUD are restored while the screen is still faded out, so the
                            // switch back to the gameplay camera is hidden.
                            CruelMasterMC.Common.CCamera.Cameras.RenderScriptCams(false, false, 1000, true, false);
                            CruelMasterMC.Common.CPlayer.Players.SetPlayerControl(true);
                            Game.Player.Character.IsVisible = true;
                            HudHandler.HudandRadar(true, true);
                            CruelMasterMC.Common.CCamera.Cameras.ResetGamplayCam();
                            Wait(1000);
                            Screen.FadeIn(1000);
                            // After the fade-in the player is pushed into a short walk, so the
                            // scene resumes with movement instead of a standing start.
                            CruelMasterMC.Common.CPlayer.Players.ResetPlayerInputGait();
                            CruelMasterMC.Common.CPlayer.Players.SimulatePlayerInputGait(1f, 2000, 0f, true);
                            CruelMasterMC.Common.CPed.Peds.ForcePedMotionState(Game.Player.Character, CruelMasterMC.Common.CPed.Peds.MotionStates.Walk);
                            // Moving to stage 3 and saving at once stops the next tick from
                            // replaying the tour.
                            StoryProgress = 3;
                            SetProgress();
                            break;
                        }
                    // The Context check has an empty body. Only UpdateStats runs here, and
                    // UpdateMission is never called in this stage.
                    case 3:
                        if (Game.IsControlJustPressed(GTA.Control.Context))
                        {
                        }
                        if (ActiveMission != null)
                        {
                            ActiveMission.UpdateStats();
                        }
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Handles the script's Aborted event. It deletes whichever camera and blip handles are
        /// still held, then tells any held mission to end as not complete.
        /// </summary>
        public void onShutdown(object sender, EventArgs e)
        {
            bool endActiveMissions = true;
            if (endActiveMissions)
            {
                // Cleanup any stories ending for being restarted.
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
                if (StoryBlip != null)
                {
                    StoryBlip.Delete();
                    StoryBlip = null;
                }
                // Ends active mission
                if (ActiveMission != null)
                {
                    // ActiveMission is not cleared here, so the object stays referenced after
                    // EndMission returns.
                    ActiveMission.EndMission(false);
                }
            }
        }

        /// <summary>
        /// Loads the save named by "TGGAssets" and "SaveData", overwrites its first record with the
        /// current story stage, business flags and heist prep values, and writes the save back. The
        /// first record must already exist because it is indexed directly. It is called right after
        /// every StoryProgress change in OnTick.
        /// </summary>
        public static void SetProgress()
        {
            DataSaver saveData = DataSaver.GetMainSaveData("TGGAssets", "SaveData");
            saveData.SaveData[0].StoryProgress = StoryProgress;
            saveData.SaveData[0].BusinessOwned = GarageBusiness.GarageBusinessControl.BusinessOwned;
            saveData.SaveData[0].BusinessTutComplete = GarageBusiness.GarageBusinessControl.BusinessTutComplete;
            saveData.SaveData[0].Prep1 = GarageHeist.HeistTable.Prep1;
            saveData.SaveData[0].Prep2 = GarageHeist.HeistTable.Prep2;
            saveData.SaveData[0].Prep3 = GarageHeist.HeistTable.Prep3;
            DataSaver.Save(saveData, "TGGAssets", "SaveData");
        }
    }
}
