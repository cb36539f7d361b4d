/*
 * Plays the three heist preps, 101, 102 and 106, from the garage's heist table on a fresh owned
 * save. Each prep is run through to completion and through at least one failure. Private helpers
 * queue the player's steps with Play.When, keyed on objective lines printed so far. Those steps
 * run only when a later RunUntil drives frames, at most one step per frame and in queue order. The
 * tests reach the mission objects through M101, M102 and M106 for blips, vehicles, guards and
 * vans. A pass is checked by the prep flag in HeistTable and in the save file; a fail by the shard
 * line, the mission's Failed flag and the deleted entities.
 */
using System.Linq;
using GTA;
using GTA.Math;
using TheGoochGarage.CashGrabs;
using TheGoochGarage.GarageHeist;
using TheGoochGarage.GarageHeist.Missions;
using Xunit;

namespace TheGoochGarage.Tests
{
    /// <summary>
    /// The three heist preps, each started from the heist table in the garage: 101 (rappel equipment),
    /// 102 (sabotage the casino service) and 106 (access card from the swat vans).
    /// </summary>
    public class HeistPrepTests
    {
        /// <summary>
        /// as gives null while no mission or a different one is active, so step conditions that use
        /// ?. can be polled from the first frame.
        /// </summary>
        private static HeistMission101 M101 => Story.ActiveMission as HeistMission101;
        private static HeistMission102 M102 => Story.ActiveMission as HeistMission102;
        private static HeistMission106 M106 => Story.ActiveMission as HeistMission106;

        /// <summary>Once the objective is on screen, the player heads for the blip it shows.</summary>
        private static void FollowBlip(Play play, string objective, System.Func<Blip> blip)
        {
            // Printed searches all output since the session began, so the objective may already be
            // shown when this step reaches the head of the queue. The blip check holds the step
            // until the mission has set its blip.
            play.When(() => play.Printed(objective) && blip() != null, () => Play.GoTo(blip().Position));
        }

        /// <summary>
        /// Prep 101 up to the delivery: the player finds and sabotages the Yeti's car, waits at the stake out,
        /// knocks the Yeti out when he comes for his car, puts him in the trunk and gets in the car.
        /// </summary>
        private static void RappelPrepUpToTheCar(Play play)
        {
            // Everything here only queues steps; the caller's RunUntil runs them.
            RappelPrepToTheYetisCar(play);
            FollowBlip(play, "Sabotage the ~y~Yeti's Car.", () => M101?.missionBlip);
            play.When(() => play.Printed("Press ~INPUT_CONTEXT~ to sabotage the engine."), () => StandIn.Press(Control.Context));
            FollowBlip(play, "Go to the ~y~Stake Out Spot.", () => M101?.missionBlip);
            // The Yeti is killed with Kill as soon as the wait line shows, and the next step then
            // expects the trunk objective.
            play.When(() => play.Printed("Wait for the ~b~Yeti~w~ to check his car."), () => M101.Yeti.Kill())
                .When(() => play.Printed("Put the ~b~Yeti~w~ in the trunk of his car."), () => Play.GoTo(M101.Yeti.Position))
                .When(() => play.Printed("Press ~INPUT_CONTEXT~ to pick up the Yeti's Bitch Ass."), () => StandIn.Press(Control.Context))
                .When(() => play.Printed("Enter the ~b~Yeti's Car."), () => Play.Player.SetIntoVehicle(M101.missionVehicle, VehicleSeat.Driver));
        }

        [Fact]
        public void RappelPrepFromTheTableToTheGarageSavesPrepOne()
        {
            using (Play play = new Play(Play.Owned()))
            {
                RappelPrepUpToTheCar(play);
                // With the player in the car, GoTo moves the car itself to the drop-off.
                play.When(() => play.Printed("Deliver the ~b~Yeti's Car~w~ to the ~y~Gooch Garage."), () => Play.GoTo(Play.GarageDropOff));
                // The blip of the Yeti's garage is on its door: the player walks right in.
                FollowBlip(play, "Go to the ~y~Yeti's Garage.", () => M101?.missionBlip);
                play.When(() => play.Printed("Find the ~g~Rappeling Equipment."), () => Play.GoTo(M101.RappEquip.Position))
                    .When(() => play.Printed("Press ~INPUT_CONTEXT~ to grab the Rappel Gear."), () => StandIn.Press(Control.Context));
                FollowBlip(play, "Leave the ~y~Yeti's Garage.", () => M101?.missionBlip);
                play.When(() => play.Printed("Deliver the ~g~Rappeling Equipment~w~ to the ~y~Gooch Garage."), () => Play.GoTo(Play.GarageDropOff));
                // One RunUntil with up to 6000 frames drives every step queued above.
                play.RunUntil(() => HeistTable.Prep1, 6000);

                Assert.True(play.Printed("[shard] HEIST PREP COMPLETE / Rappeling Equipment Acquired."));
                Assert.True(Play.Saved().Prep1);
                Assert.False(Play.Saved().Prep2 || Play.Saved().Prep3);
                Assert.Null(Story.ActiveMission);
            }
        }

        [Fact]
        public void RappelPrepFailsWhenTheYetisCarIsDestroyed()
        {
            using (Play play = new Play(Play.Owned()))
            {
                RappelPrepUpToTheCar(play);
                // Runs the queued steps until the delivery objective shows, at which point the
                // player sits in the Yeti's car.
                play.RunUntil(() => play.Printed("Deliver the ~b~Yeti's Car~w~ to the ~y~Gooch Garage."), 4000);
                HeistMission101 mission = M101;
                Vehicle car = Play.Player.CurrentVehicle;

                // Wrecking the car the player is in must end the mission within 300 frames.
                car.Health = 0;
                play.RunUntil(() => Story.ActiveMission == null, 300);

                Assert.True(play.Printed("[shard] HEIST PREP FAILED / The Yeti's Car Was Destroyed"));
                Assert.True(mission.Failed);
                // The failed mission deletes the wrecked car, and prep 1 stays unset both in
                // memory and in the save.
                Assert.False(car.Exists());
                Assert.False(HeistTable.Prep1);
                Assert.False(Play.Saved().Prep1);
            }
        }

        /// <summary>Prep 101 from the table to the Yeti's car in the parking lot.</summary>
        private static void RappelPrepToTheYetisCar(Play play)
        {
            play.PickOnTable(101);
            FollowBlip(play, "Go to the ~y~Parking Lot.", () => M101?.missionBlip);
            // Once the mission has spawned the car, the player is put at its position.
            play.When(() => M101?.missionVehicle != null, () => Play.GoTo(M101.missionVehicle.Position));
        }

        /// <summary>Prep 101 from the table until its car is wrecked while the player is sent to sabotage it.</summary>
        private static void WreckTheYetisCarAtTheSabotage(Play play)
        {
            RappelPrepToTheYetisCar(play);
            // Waits up to 4000 frames for MissionCase 3 with a blip set, the point where the car
            // is wrecked. The steps queued above run during this wait.
            play.RunUntil(() => M101?.MissionCase == 3 && M101.missionBlip != null, 4000);
            M101.missionVehicle.Health = 0;
            play.RunUntil(() => Story.ActiveMission == null, 300);
        }

        [Fact]
        public void PrepsThatFailMidMissionEndCleanlyAndCanBePickedAgain()
        {
            using (Play play = new Play(Play.Owned()))
            {
                // Running the same fail twice shows the prep can be picked again after a fail, and
                // the second fail also leaves prep 1 unsaved.
                WreckTheYetisCarAtTheSabotage(play);
                Assert.True(play.Printed("[shard] HEIST PREP FAILED / The Yeti's Car Was Destroyed"));
                WreckTheYetisCarAtTheSabotage(play);
                Assert.False(Play.Saved().Prep1);

                // 106: the player leaves the card van while losing the cops, and it is wrecked.
                AccessCardPrepUpToTheVans(play);
                SearchTheVansForTheCard(play);
                // Single requires exactly one van with a blip after the search, and that van is
                // the one the player takes.
                Vehicle cardVan = M106.SwatVans.Single(v => v.SwatVanBlip != null).SwatVan;
                Play.Player.SetIntoVehicle(cardVan, VehicleSeat.Driver);
                play.RunUntil(() => play.Printed("Lose the Cops."), 300);
                // The player leaves the van before it is wrecked, with five frames to get out.
                Play.Player.Task.LeaveVehicle();
                play.Frames(5);
                cardVan.Health = 0;
                play.RunUntil(() => Story.ActiveMission == null, 300);

                Assert.True(play.Printed("[shard] HEIST PREP FAILED / The Swat Van Was Destroyed"));
                Assert.False(Play.Saved().Prep3);
                // PickOnTable returns the Play, so this RunUntil drives the freshly queued pick
                // until prep 106 is active again, within 1000 frames.
                play.PickOnTable(106).RunUntil(() => M106 != null, 1000);
            }
        }

        /// <summary>Prep 102 up to the roof: the player drives to the casino, goes in through its garage and takes the elevator up.</summary>
        private static void CasinoPrepUpToTheRoof(Play play)
        {
            // Queues steps only; the caller adds the rest and runs them.
            play.PickOnTable(102);
            // The casino's blip is on its garage door: the player goes right in.
            FollowBlip(play, "Go to the ~y~Casino.", () => M102?.missionBlip);
            FollowBlip(play, "Take the elevator to the ~y~Roof Terrace.", () => M102?.missionBlip);
        }

        [Fact]
        public void CasinoPrepFromTheTableToLeavingTheAreaSavesPrepTwo()
        {
            using (Play play = new Play(Play.Owned()))
            {
                CasinoPrepUpToTheRoof(play);
                play.When(() => play.Printed("Climb up to the ~y~Roof."), () => Play.GoTo(959.4f, 31.8f, 123.5f));
                FollowBlip(play, "Enter the ~y~Casino's Utility Room.", () => M102?.missionBlip);
                play.When(() => M102?.JunctionBox != null, () => Play.GoTo(M102.JunctionBox.Position))
                    .When(() => play.Printed("Press ~INPUT_CONTEXT~ to re-route the phone lines."), () => StandIn.Press(Control.Context));
                // Twenty-five separate steps each press Attack once. Printed stays true once the
                // tap prompt has shown, so they fire on 25 consecutive frames, one per frame.
                for (int tap = 0; tap < 25; tap++)
                {
                    play.When(() => play.Printed("Repeatedly tap ~INPUT_ATTACK~ to Re-Route the Phone Line."), () => StandIn.Press(Control.Attack));
                }
                FollowBlip(play, "Exit the ~y~Casino's Utility Room.", () => M102?.missionBlip);
                FollowBlip(play, "Exit the ~y~Roof Terrace.", () => M102?.missionBlip);
                FollowBlip(play, "Exit the ~y~Casino's Parking Garage.", () => M102?.missionBlip);
                play.When(() => play.Printed("Leave the Area."), () => Play.GoTo(Play.GarageDropOff));
                // Allows up to 6000 frames for every queued step to run and prep 2 to be set.
                play.RunUntil(() => HeistTable.Prep2, 6000);

                Assert.True(play.Printed("[shard] HEIST PREP COMPLETE / Casino Service Sabotaged."));
                Assert.True(Play.Saved().Prep2);
                // Only prep 2 is saved, and the mission has ended.
                Assert.False(Play.Saved().Prep1 || Play.Saved().Prep3);
                Assert.Null(Story.ActiveMission);
            }
        }

        [Fact]
        public void CasinoPrepFailsWhenTheRoofSecurityHearsAShot()
        {
            using (Play play = new Play(Play.Owned()))
            {
                CasinoPrepUpToTheRoof(play);
                // Only the two objectives from the helper were queued, so the player is still at
                // the roof terrace when the climb line shows.
                play.RunUntil(() => play.Printed("Climb up to the ~y~Roof."), 4000);
                HeistMission102 mission = M102;
                Ped guard = mission.Guards[1].handle;
                // Gives a pistol with 50 rounds, equipped, so that holding Attack fires it.
                Play.Player.Weapons.Give(WeaponHash.Pistol, 50, true, true);

                // The player stands 5 units along X from Guards[1] and holds Attack until the
                // mission ends, at most 300 frames. The input is then released so it is not still
                // held afterwards.
                Play.GoTo(guard.Position.X + 5f, guard.Position.Y, guard.Position.Z);
                StandIn.Hold(Control.Attack, true);
                play.RunUntil(() => Story.ActiveMission == null, 300);
                StandIn.Hold(Control.Attack, false);

                Assert.True(play.Printed("[shard] VEHICLE IMPORT FAILED / The Casino Security Was Alerted"));
                Assert.True(mission.Failed);
                Assert.False(guard.Exists());
                // The failed mission deletes the guard and puts the player within 1 unit of this
                // point.
                Assert.True(Play.Player.Position.DistanceTo(new Vector3(932.4196f, -3.543252f, 77.76402f)) < 1f);
                Assert.False(Play.Saved().Prep2);
            }
        }

        /// <summary>Prep 106 up to the swat vans: the player drives to Mirror Park and walks up to the vans.</summary>
        private static void AccessCardPrepUpToTheVans(Play play)
        {
            play.PickOnTable(106);
            FollowBlip(play, "Go to ~y~Mirror Park.", () => M106?.missionBlip);
            // On the Valet's Home line the player goes to the first van. The RunUntil after it
            // drives the queued steps until the search objective shows, within 4000 frames.
            play.When(() => play.Printed("Find the ~y~Valet's Home."), () => Play.GoTo(M106.SwatVans[0].SwatVan.Position));
            play.RunUntil(() => play.Printed("Search the ~b~Swat Vans~w~ for the ~g~Access Card."), 4000);
        }

        /// <summary>The player searches the vans one after another until the mission asks him to steal the one with the card.</summary>
        private static void SearchTheVansForTheCard(Play play)
        {
            // ToList loops over a snapshot, so changes the mission makes to SwatVans during the
            // frames run below cannot break the enumeration.
            foreach (SwatVanCheck van in M106.SwatVans.ToList())
            {
                // Stands 3.2 units behind the van along its own negative Y axis, where the search
                // prompt must show within 10 frames.
                Play.GoTo(van.SwatVan.GetOffsetPosition(new Vector3(0f, -3.2f, 0f)));
                play.RunUntil(() => play.Printed("Press ~INPUT_CONTEXT~ to search the swat van."), 10);
                StandIn.Press(Control.Context);
                // Waits up to 400 frames for the van to stop being checkable, then 60 more frames
                // for the mission to print its next objective.
                play.RunUntil(() => !van.CanCheck, 400);
                play.Frames(60);
                // Stops at the first van after which the steal objective has shown, so any vans
                // past it are never searched.
                if (play.Printed("Steal the ~b~Swat Van."))
                {
                    return;
                }
            }
        }

        [Fact]
        public void AccessCardPrepFromTheTableToTheGarageSavesPrepThree()
        {
            using (Play play = new Play(Play.Owned()))
            {
                AccessCardPrepUpToTheVans(play);
                SearchTheVansForTheCard(play);
                Vehicle cardVan = M106.SwatVans.Single(v => v.SwatVanBlip != null).SwatVan;
                Play.Player.SetIntoVehicle(cardVan, VehicleSeat.Driver);
                // Once the chase line shows, GoTo moves the van with the player in it straight to
                // the drop-off.
                play.When(() => play.Printed("Lose the Cops."), () => Play.GoTo(Play.GarageDropOff));
                play.RunUntil(() => HeistTable.Prep3, 2000);

                Assert.True(play.Printed("[shard] HEIST PREP COMPLETE / Access Card Acquired."));
                Assert.True(Play.Saved().Prep3);
                Assert.False(Play.Saved().Prep1 || Play.Saved().Prep2);
                Assert.Null(Story.ActiveMission);
                // Delivering the van completes the prep, saves only prep 3, and deletes the van.
                Assert.False(cardVan.Exists());
            }
        }

        [Fact]
        public void AccessCardPrepFailsWhenTheCardVanIsDestroyed()
        {
            using (Play play = new Play(Play.Owned()))
            {
                AccessCardPrepUpToTheVans(play);
                HeistMission106 mission = M106;
                // The vehicles are copied out before wrecking, so their deletion can still be
                // checked after the mission has ended.
                Vehicle[] vans = mission.SwatVans.Select(v => v.SwatVan).ToArray();

                foreach (Vehicle van in vans)
                {
                    // Every van is wrecked, the card van among them, before any search has found
                    // which one holds the card.
                    van.Health = 0;
                }
                play.RunUntil(() => Story.ActiveMission == null, 300);

                Assert.True(play.Printed("[shard] HEIST PREP FAILED / The Swat Van Was Destroyed"));
                Assert.True(mission.Failed);
                // The fail deletes every van and leaves prep 3 unsaved.
                Assert.All(vans, v => Assert.False(v.Exists()));
                Assert.False(Play.Saved().Prep3);
            }
        }
    }
}
