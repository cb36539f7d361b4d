/*
 * Runs a two-stage purchase of a garage business, kept in static fields so each call to Control
 * continues where the last one left off. In stage 0 it keeps two map blips and a seller ped near
 * the garage and offers the purchase when the player stands beside the seller. Stage 1 plays a
 * whole cutscene inside a single call, using a synchronized scene that ties the player, the
 * seller, a prop and a camera together. It then moves the player into the interior and marks the
 * business owned. Cleanup deletes whatever entities and scene are still referenced.
 */
using CruelMasterMC.Common.CTask;
using CruelMasterMC.Common.CCamera;
using CruelMasterMC.Common.CPed;
using CruelMasterMC.Common.CGraphic;
using CruelMasterMC.Common.CPlayer;
using CruelMasterMC.Common.CEntity;
using GTA;
using GTA.Math;
using GTA.UI;
using LemonUI;
using System.Drawing;
using System.Threading.Tasks;
using System.Windows.Forms;
using Screen = GTA.UI.Screen;
using CruelMasterMC.Common.CDEBUG;

namespace TheGoochGarage.GarageBusiness
{
    public class PurchaseBusiness
    {
        #region Syncronized Scene Variables

        /// <summary>
        /// Handle of the synchronized scene used by the cutscene; 0 means no scene is held, which
        /// is what Cleanup checks before releasing it.
        /// </summary>
        public static int AnimID1;

        #endregion

        #region Peds

        public static Ped BusinessSeller = null;
        #endregion

        #region Cameras

        public static Camera BusinessCamera = null;
        #endregion

        #region Blips

        public static Blip BusinessBlip = null;

        public static Blip BusinessBlipDollar = null;

        #endregion

        #region Cases

        /// <summary>
        /// Stage selector for Control: 0 offers the purchase, 1 plays the cutscene and sets itself
        /// back to 0 when done.
        /// </summary>
        public static int PurchaseCase;

        #endregion

        #region Control

        /// <summary>
        /// Each call runs one step of the current stage; case 1 blocks with Script.Wait loops until
        /// the whole cutscene has finished.
        /// </summary>
        public static void Control()
        {
            switch (PurchaseCase)
            {
                case 0:

                    #region Business Blip

                    // Creation and styling happen on separate calls, so a newly created blip keeps
                    // its default look until the next pass reaches the else branch.
                    if (BusinessBlip == null) // CREATE BLIP
                    {
                        BusinessBlip = World.CreateBlip(new Vector3(-1288.328f, -794.9705f, 17.59343f));
                    }
                    else // SET BLIP TO GARAGE
                    {
                        BusinessBlip.Sprite = BlipSprite.MpWeb;
                        BusinessBlip.Color = BlipColor.White;
                        BusinessBlip.Name = "The Gooch Garage";
                        if (BusinessBlipDollar == null) // CREATE BLIP
                        {
                            BusinessBlipDollar = World.CreateBlip(new Vector3(-1288.328f, -794.9705f, 17.59343f));
                        }
                        else //FLASH IT
                        {
                            BusinessBlipDollar.Sprite = BlipSprite.MpDollarFlashing;
                            BusinessBlipDollar.Color = BlipColor.Green;
                            BusinessBlipDollar.DisplayType = BlipDisplayType.BothMapNoSelectable;
                            // The dollar blip sits at the same coordinates as the main blip, so
                            // its priority is set one lower than the main blip's to fix their
                            // order.
                            BusinessBlipDollar.Priority = BusinessBlip.Priority - 1;

                        }
                    }


                    #endregion

                    #region Business Seller

                    //SPAWN SELLER BY DISTANCE
                    if (Game.Player.Character.Position.DistanceTo(new Vector3(-1290.918f, -797.0515f, 17.59364f)) < 150f)
                    {
                        // The seller is created only once per approach; the else branch handles
                        // interaction after that.
                        if (BusinessSeller == null)
                        {
                            BusinessSeller = World.CreatePed(PedHash.MexGang01GMY, new Vector3(-1287.771f, -793.2574f, 16.58925f), 129.5225f);
                            // This retries the spawn frame by frame until the ped handle exists, so
                            // the setup below never runs on null.
                            while (BusinessSeller == null)
                            {
                                Script.Wait(0);
                                BusinessSeller = World.CreatePed(PedHash.MexGang01GMY, new Vector3(-1287.771f, -793.2574f, 16.58925f), 129.5225f);
                            }
                            // These settings keep the seller alive and in place, which matters
                            // because case 1 uses BusinessSeller without a null check.
                            BusinessSeller.IsInvincible = true;
                            BusinessSeller.AlwaysKeepTask = true;
                            BusinessSeller.BlockPermanentEvents = true;
                            BusinessSeller.CanRagdoll = false;
                            Peds.SetPedConfigFlag(BusinessSeller, CruelMasterMC.Common.CPed.Peds.PedConfigFlags.NoCriticalHits | CruelMasterMC.Common.CPed.Peds.PedConfigFlags.DisableHurt | CruelMasterMC.Common.CPed.Peds.PedConfigFlags.DisableExplosionReactions, true);
                            // Putting the seller in the player's relationship group keeps the
                            // seller from treating the player as hostile.
                            BusinessSeller.RelationshipGroup = Game.Player.Character.RelationshipGroup;
                            BusinessSeller.Task.StartScenario("WORLD_HUMAN_GUARD_STAND", BusinessSeller.Heading);
                        }
                        else
                        {
                            // Within 5 units the help text is redrawn on every call, so it stays
                            // visible only while the player remains that close.
                            if (Game.Player.Character.Position.DistanceTo(BusinessSeller.Position) < 5f)
                            {
                                HudHandler.DisplayHelpTextFrame($"Press ~INPUT_CONTEXT~ to Purchase The Gooch Garage. - $1,600,000");
                                if (Game.IsControlJustPressed(GTA.Control.Context))
                                {
                                    // Only Michael, Franklin and Trevor pay; any other model skips
                                    // the money check and goes straight to the cutscene. Example:
                                    // 1,700,000 in cash leaves 100,000 after the purchase.
                                    if (Game.Player.Character.Model == PedHash.Michael || Game.Player.Character.Model == PedHash.Franklin || Game.Player.Character.Model == PedHash.Trevor)
                                    {
                                        if (Game.Player.Money >= 1600000)
                                        {
                                            Game.Player.Money -= 1600000;
                                            // Both blips are deleted and nulled before switching
                                            // stages, so they are gone from the map during the
                                            // cutscene.
                                            if (BusinessBlip != null)
                                            {
                                                BusinessBlip.Delete();
                                                BusinessBlip = null;
                                            }
                                            if (BusinessBlipDollar != null)
                                            {
                                                BusinessBlipDollar.Delete();
                                                BusinessBlipDollar = null;
                                            }

                                            PurchaseCase = 1;
                                        }
                                        else
                                        {
                                            Notification.Show("Not Enough Cash.");
                                        }
                                    }
                                    else
                                    {
                                        if (BusinessBlip != null)
                                        {
                                            BusinessBlip.Delete();
                                            BusinessBlip = null;
                                        }
                                        if (BusinessBlipDollar != null)
                                        {
                                            BusinessBlipDollar.Delete();
                                            BusinessBlipDollar = null;
                                        }
                                        PurchaseCase = 1;
                                    }





                                }
                            }
                        }
                    }
                    else // DISTANCE CHECK
                    {
                        // Beyond 150 units the seller is deleted and nulled, so a fresh ped is
                        // spawned the next time the player comes near.
                        if (BusinessSeller != null)
                        {
                            BusinessSeller.Delete();
                            BusinessSeller = null;
                        }


                    }



                    #endregion

                    break;
                case 1: // PURCHASE THE GARAGE!

                    // The prop is created at the player's position and is then positioned by the
                    // synchronized scene through PlaySynchronizedEntityAnim.
                    Prop KeyHolder = World.CreateProp(GTA5DEBUG.RequestModel("hei_prop_heist_cash_pile"), Game.Player.Character.Position, false, false);
                    // The letter is inserted into the clip names, so a female player uses
                    // "enter_var01_mp_f_freemode_01" and a male player uses the "m" version.
                    string sex = "m";
                    if (Game.Player.Character.Gender == Gender.Female)
                    {
                        sex = "f";
                    }

                    // The var01 dictionary supplies the ped and prop clips and var02 supplies the
                    // camera clip, so both must be loaded before the scene starts.
                    Tasks.LoadDict("anim@amb@casino@valet@enter@var01@");
                    Tasks.LoadDict("anim@amb@casino@valet@enter@var02@");
                    Script.Wait(50);

                    BusinessCamera = Cameras.CreateCam("DEFAULT_ANIMATED_CAMERA", true);
                    while (BusinessCamera == null)
                    {
                        Script.Wait(0);

                    }
                    //DELETE TASKS FROM IT
                    BusinessSeller.Task.ClearAllImmediately();
                    //START SYNC SCENE
                    AnimID1 = Peds.CreateSynchronizedScene(new Vector3(-1287.632f, -793.9281f, 16.59182f), new Vector3(0f, 0f, 124.8243f));

                    //TASK SYNC SCENES
                    Tasks.TaskSynchronizedScene(Game.Player.Character, AnimID1, $"anim@amb@casino@valet@enter@var01@", $"enter_var01_mp_{sex}_freemode_01", 1000f, 1000f, 0, 0, 1000f, 0);
                    Tasks.TaskSynchronizedScene(BusinessSeller, AnimID1, $"anim@amb@casino@valet@enter@var01@", $"enter_var01_valet_male", 1000f, 1000f, 0, 0, 1000f, 0);

                    Entities.PlaySynchronizedEntityAnim(KeyHolder, AnimID1, $"enter_var01_mp_{sex}_lr_prop_carkey_fob", $"anim@amb@casino@valet@enter@var01@", 1000f, 1000f, 0, 1000f);
                    Cameras.PlaySynchronizedCamAnim(BusinessCamera, AnimID1, "enter_var02_cam", "anim@amb@casino@valet@enter@var02@");
                    // The player's view switches to the animated camera for the rest of the scene.
                    World.RenderingCamera = BusinessCamera;

                    // The scene starts at 10% of its length, which skips the opening part of the
                    // clips.
                    Peds.SetSynchronizedScenePhase(AnimID1, 0.1f);

                    // HudandRadar(false, false) is repeated on every frame of the wait so the HUD
                    // and radar stay hidden for the whole playback.
                    while (Peds.GetSynchronizedScenePhase(AnimID1) < 0.84f)
                    {
                        HudHandler.HudandRadar(false, false);

                        Script.Wait(0);
                    }
                    // At 84% phase the prop is removed and a 1-second fade-out begins, so the rest
                    // of the scene plays while the screen goes black.
                    KeyHolder.Delete();
                    Screen.FadeOut(1000);
                    while (Peds.GetSynchronizedScenePhase(AnimID1) < 1f)
                    {
                        HudHandler.HudandRadar(false, false);

                        Script.Wait(0);
                    }
                    // An extra second after the scene ends gives the fade-out time to reach full
                    // black before the teardown below.
                    Script.Wait(1000);


                    // The scene is released and AnimID1 is reset to 0, so Cleanup will not try to
                    // release it a second time.
                    Peds.TakeOwnershipOfSynchronizedScene(AnimID1);

                    AnimID1 = 0;
                    BusinessSeller.Delete();
                    BusinessSeller = null;
                    BusinessCamera.Delete();
                    BusinessCamera = null;
                    World.RenderingCamera = null;
                    Game.Player.Character.Task.ClearAllImmediately();
                    HudHandler.HudandRadar(true, true);
                    // The player is moved into the interior while the screen is still black.
                    Players.SetPlayerPos(1209.969f, -3252.561f, -49.99777f, 88.32783f);

                    GarageBusinessInterior.LoadGarageInterior();

                    // The screen stays black for 3 seconds after the interior is loaded, then
                    // fades in over 1 second.
                    Script.Wait(3000);
                    Screen.FadeIn(1000);
                    // Returning to stage 0 and setting BusinessOwned only happen after the full
                    // sequence has run.
                    PurchaseCase = 0;

                    //SET BUISNESS OWNED
                    GarageBusinessControl.BusinessOwned = true;
                    Story.SetProgress();



                    break;
            }

        }

        #endregion

        #region Cleanup

        /// <summary>
        /// Deletes every entity that is still referenced and sets each field to null, so the null
        /// checks in Control will create them again. The scene is released only when AnimID1 is
        /// nonzero.
        /// </summary>
        public static void Cleanup()
        {

            //PED
            if (BusinessSeller != null)
            {
                BusinessSeller.Delete();
                BusinessSeller = null;
            }
            //CAMERAS
            if (BusinessCamera != null)
            {
                BusinessCamera.Delete();
                BusinessCamera = null;

            }

            //BLIP
            if (BusinessBlip != null)
            {
                BusinessBlip.Delete();
                BusinessBlip = null;

            }
            //BLIP
            if (BusinessBlipDollar != null)
            {
                BusinessBlipDollar.Delete();
                BusinessBlipDollar = null;

            }
            //SYNC SCENES
            if (AnimID1 != 0)
            {
                Peds.TakeOwnershipOfSynchronizedScene(AnimID1);
                AnimID1 = 0;
            }


        }

        #endregion
    }
}
