using System;
using System.Linq;
using GTA;
using GTA.Math;
using TheGoochGarage.GarageBusiness;
using TheGoochGarage.GarageBusiness.Missions;
using TheGoochGarage.GarageHeist;
using TheGoochGarage.GarageHeist.Missions;
using Xunit;

namespace TheGoochGarage.Tests
{
    public class GarageTests
    {
        /// <summary>
        /// Standing here outside makes the mod move the player into the interior, as the first test
        /// shows.
        /// </summary>
        private static readonly Vector3 StreetDoor = new Vector3(-1284.778f, -792.0236f, 17.59287f);
        private static readonly Vector3 Desk = new Vector3(1177.939f, -3252.726f, -48.96331f);
        private static readonly Vector3 TableSpot = new Vector3(1190.037f, -3258.699f, -48.99769f);

        /// <summary>
        /// Any point within 50 units of this centre counts as inside. The desk is about 22 units
        /// from it, the table spot about 13, and the street door far off.
        /// </summary>
        private static bool Inside => Play.Player.Position.DistanceTo(new Vector3(1200f, -3250f, -50f)) < 50f;

        /// <summary>Walks up to a spot inside the garage and presses Context there.</summary>
        private static void UseAt(Play play, Vector3 spot)
        {
            // Five frames pass between the teleport and the press, so the scripts have run with
            // the player already at the spot when Context arrives.
            Play.GoTo(spot);
            play.Frames(5);
            StandIn.Press(Control.Context);
        }

        /// <summary>The player's pick on the open screen: the movie's selection, then accept once the mod has read it.</summary>
        private static void Pick(Play play, int entry, Func<int> selection, int seed = -1)
        {
            // Sets the value the menu movie will report as chosen, then waits at most 30 frames
            // for the mod's own selection to take it up before accepting.
            StandIn.SetScaleformValue(entry);
            play.RunUntil(() => selection() == entry, 30);
            // A negative seed, the default, leaves the random generator alone. Any other seed is
            // set just before the accept, so the mod's next draw is fixed.
            if (seed >= 0)
            {
                StandIn.Seed(seed);
            }
            StandIn.Press(Control.FrontendAccept);
            // Two frames let the mod act on the accept before the caller checks the result.
            play.Frames(2);
        }

        private static void SitAtTable(Play play)
        {
            UseAt(play, TableSpot);
            // Waits at most 400 frames for the mod to report the player at the table.
            play.RunUntil(() => HeistTable.OnTable, 400);
        }

        [Fact]
        public void StreetDoorTakesThePlayerInAndTheExitMenuBackOut()
        {
            using (Play play = new Play(Play.Owned()))
            {
                Play.GoTo(StreetDoor);
                // Waits up to 1000 frames for the position, the spawned props and Gooch together,
                // since each of them is checked below.
                play.RunUntil(() => Inside && GarageBusinessInterior.PropsList.Count > 0 && GarageBusinessInterior.Gooch != null, 1000);
                Assert.True(GarageBusinessInterior.Gooch.Exists());

                // The exit menu shows at this spot with the player facing 270 degrees, so the
                // heading is set as well as the position.
                Play.GoTo(1212.4f, -3252.5f, -49.0f);
                Play.Player.Heading = 270f;
                play.RunUntil(() => play.Printed("[menu] > Exit"), 10);
                StandIn.Press(Control.FrontendAccept);
                play.RunUntil(() => !Inside, 1000);
                // Leaving puts the player within 1 unit of this point by the street door, and the
                // interior's props are all cleared.
                Assert.True(Play.Player.Position.DistanceTo(new Vector3(-1286.606f, -793.6342f, 16.59347f)) < 1f);
                Assert.Empty(GarageBusinessInterior.PropsList);
            }
        }

        [Fact]
        public void ComputerListsThreeVehiclesLeavesOnBackAndAPickStartsABusinessMission()
        {
            using (Play play = new Play(Play.Owned()))
            {
                UseAt(play, Desk);
                play.RunUntil(() => BusinessComputer.OnComputer, 300);
                play.Frames(3);
                // The list holds three distinct vehicles, and at least three SET_VEHICLE calls
                // reached the screen.
                Assert.Equal(3, BusinessComputer.VehicleList.Distinct().Count());
                Assert.True(StandIn.ScaleformCalls.Count(c => c == "SET_VEHICLE") >= 3);

                StandIn.Press(Control.PhoneCancel);
                // After PhoneCancel the test waits for AnimID to return to 0, then checks that the
                // computer is closed and no mission started.
                play.RunUntil(() => BusinessComputer.AnimID == 0, 300);
                Assert.False(BusinessComputer.OnComputer);
                Assert.Null(Story.ActiveMission);

                // The player is still at the desk, so Context alone opens the computer again.
                StandIn.Press(Control.Context);
                play.RunUntil(() => BusinessComputer.OnComputer, 300);
                // Seeded right before the accept, the pick (GetRandomIntInRange(0, 10)) is the first draw: 14 gives 0.
                Pick(play, 2, () => BusinessComputerScaleform.CurrentSelection, 14);
                Assert.IsType<BusinessMission01>(Story.ActiveMission);
                // The selected vehicle is the same object as slot 2 of the list, the entry picked.
                Assert.Same(BusinessComputer.VehicleList[2], BusinessComputer.SelectedVehicle);
            }
        }

        [Fact]
        public void HeistTableShowsThePrepsAndStartsThePrepPickedOnTheBoard()
        {
            using (Play play = new Play(Play.Owned()))
            {
                SitAtTable(play);
                // Three SET_PREP calls and a to-do list item reach the board's movie before
                // anything is picked.
                Assert.Equal(3, StandIn.ScaleformCalls.Count(c => c == "SET_PREP"));
                Assert.Contains("ADD_TODO_LIST_ITEM", StandIn.ScaleformCalls);
                Pick(play, 102, () => HeistTableScaleform.CurrentSelection);
                Assert.IsType<HeistMission102>(Story.ActiveMission);
            }
        }

        [Fact]
        public void DonePrepAndTheFinaleBeforeAllPrepsGiveTheErrorSoundAndAnOpenPrepStillStarts()
        {
            // The save has preps 1 and 2 done and prep 3 still open.
            using (Play play = new Play(Play.Owned(prep1: true, prep2: true)))
            {
                SitAtTable(play);
                // Entry 101 is a prep already done, so the pick is refused with the error sound
                // and no mission starts.
                Pick(play, 101, () => HeistTableScaleform.CurrentSelection);
                Assert.Null(Story.ActiveMission);
                Assert.Equal("Highlight_Error", StandIn.Sounds.Last());
                // Entry 104 is the finale, refused while prep 3 is still open.
                Pick(play, 104, () => HeistTableScaleform.CurrentSelection);
                Assert.Null(Story.ActiveMission);
                Assert.Equal("Highlight_Error", StandIn.Sounds.Last());
                // After both refusals the player is still at the table, so picking 106 works
                // without sitting down again.
                Assert.True(HeistTable.OnTable);

                Pick(play, 106, () => HeistTableScaleform.CurrentSelection);
                Assert.IsType<HeistMission106>(Story.ActiveMission);
            }
        }

        [Fact]
        public void NothingOpensWhileAMissionIsActive()
        {
            using (Play play = new Play(Play.Owned()))
            {
                SitAtTable(play);
                Pick(play, 101, () => HeistTableScaleform.CurrentSelection);
                Mission mission = Story.ActiveMission;
                Assert.IsType<HeistMission101>(mission);
                // The prep takes the player out to the street first.
                play.RunUntil(() => !Inside, 400);
                // Sixty more frames pass after reaching the street before the checks begin.
                play.Frames(60);

                Play.GoTo(StreetDoor);
                play.Frames(400);
                // The street door, which otherwise takes the player inside, leaves the player
                // where he stands for 400 frames.
                Assert.True(Play.Player.Position.DistanceTo(StreetDoor) < 0.5f);

                // The player is teleported straight in. Context at the table must not open the
                // board, and the player is not moved off the spot.
                UseAt(play, TableSpot);
                play.Frames(250);
                Assert.False(HeistTable.OnTable);
                Assert.True(Play.Player.Position.DistanceTo(TableSpot) < 0.5f);

                UseAt(play, Desk);
                play.Frames(10);
                // At the desk AnimID stays 0, so the computer's sit-down never began.
                Assert.Equal(0, BusinessComputer.AnimID);

                Play.GoTo(1212.4f, -3252.5f, -49.0f);
                Play.Player.Heading = 270f;
                play.Frames(5);
                Assert.False(GarageBusinessInterior.ExtMenu.Visible);
                // The exit menu stays hidden at its spot, and the same mission object is still the
                // active one.
                Assert.Same(mission, Story.ActiveMission);
            }
        }
    }
}
