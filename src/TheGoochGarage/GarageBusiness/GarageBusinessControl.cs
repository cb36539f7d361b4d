/*
 * A Script whose tick drives the garage business once Main.ContinueTGG is set and the story has
 * started. Before purchase it hands control to PurchaseBusiness. After purchase it keeps the map
 * blip, runs the interior, and from StoryProgress 2 also runs the computer, the heist table and
 * the active mission. On abort it deletes both blips and calls each part's cleanup.
 */
using System;
using CruelMasterMC.Common.CInterior;
using GTA;

namespace TheGoochGarage.GarageBusiness
{
    public class GarageBusinessControl : Script
    {
        //Business Stuff
        public static bool BusinessOwned = false;
        public static bool BusinessTutComplete = false;
        /// <summary>
        /// Created once the business is owned, and deleted on shutdown.
        /// </summary>
        public static Blip BusinessBlip;
        public static Blip BusinessBlipDollar;

        public GarageBusinessControl()
        {
            Tick += OnTick;
            Aborted += onShutdown;
        }

        public static void OnTick(object sender, EventArgs e)
        {
            if(Main.ContinueTGG)
            {
                if(Story.StoryProgress > 0)
                {
                    if(!BusinessOwned)
                    {
                        //Handle Widgets and PurchaseBusiness
                        PurchaseBusiness.Control();
                    }
                    else
                    {
                        //Handle Blip
                        if(BusinessBlip == null)
                        {
                            //Create
                            BusinessBlip = World.CreateBlip(new GTA.Math.Vector3(-1288.328f, -794.9705f, 17.59343f));
                            // Blocks until the blip exists. Its properties are set in the else
                            // branch, so they are first applied on the following tick and then
                            // re-applied every tick.
                            while (BusinessBlip == null)
                                Script.Wait(0);
                        }
                        else
                        {
                            BusinessBlip.Sprite = (BlipSprite)830;
                            BusinessBlip.Color = BlipColor.Green;
                            BusinessBlip.Name = "The Gooch Garage";
                            BusinessBlip.IsShortRange = true;

                            //Hide while a mission is active.
                            if(Story.OnMission())
                                BusinessBlip.Alpha = 0;
                            else
                                BusinessBlip.Alpha = Interiors.GetInteriorFromEntity(Game.Player.Character) == 0 ? 255 : 0;
                        }

                        //Business Interior Control
                        GarageBusinessInterior.Control();

                        if (Story.StoryProgress >= 2)
                        {
                            //Business Computer
                            BusinessComputer.Control();

                            //Heist Table Control
                            GarageHeist.HeistTable.Control();

                            //Story Mission Control
                            if (Story.ActiveMission != null)
                            {
                                // A failed mission has already cleaned up, so it is not updated again.
                                if (!Story.ActiveMission.Failed)
                                    Story.ActiveMission.UpdateMission();
                                // Complete is checked right after the update, so a finished
                                // mission is cleared in the same tick. A failed mission stays
                                // assigned, without updates, until Complete is set.
                                if(Story.ActiveMission.Complete)
                                    Story.ActiveMission = null;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Deletes both blips, then runs each part's cleanup in turn: purchase, interior, computer,
        /// and heist table.
        /// </summary>
        public void onShutdown(object sender, EventArgs e)
        {
            bool CLEANUP = true;

            if(CLEANUP)
            {
                if(BusinessBlip != null)
                {
                    BusinessBlip.Delete();
                    BusinessBlip = null;    
                }

                if(BusinessBlipDollar != null)
                {
                    BusinessBlipDollar.Delete();
                    BusinessBlipDollar = null;
                }

                PurchaseBusiness.Cleanup();
                GarageBusinessInterior.CleanUp();
                BusinessComputer.Cleanup();
                GarageHeist.HeistTable.Cleanup();
            }
        }
    }
}
