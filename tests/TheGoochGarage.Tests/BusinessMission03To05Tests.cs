/*
 * Drives business missions 03, 04 and 05 from start to sale or failure through the game API. Each
 * test starts its mission with a seed that makes the computer's roll choose it, scripts the player
 * with chained condition/action steps on a Play, and runs frames with RunUntil up to a budget.
 * Results are read from printed output (shard, subtitle and notification lines), from the
 * mission's own fields, and from the player's money and position. AssertSold and AssertFailed hold
 * the shared end checks, while DriveToTheHouse, StartTheDisguise, OpenTheContainer, HackJammer and
 * RaidTheLockup hold routes that several tests reuse.
 */
using System.Linq;
using System.Text.RegularExpressions;
using CruelMasterMC.Common.CEntity;
using GTA;
using GTA.Math;
using TheGoochGarage.CashGrabs;
using TheGoochGarage.GarageBusiness;
using TheGoochGarage.GarageBusiness.Missions;
using Xunit;

namespace TheGoochGarage.Tests
{
    public class BusinessMission03To05Tests
    {
        // Seeds with which the computer's roll (GET_RANDOM_INT_IN_RANGE 0..10) picks the mission.
        private const int Seed03 = 1, Seed04 = 5, Seed05 = 9;
        /// <summary>
        /// Spot where the player stands in OpenTheContainer so that the open-container prompt is
        /// printed and Context can be pressed.
        /// </summary>
        private static readonly Vector3 ContainerLock = new Vector3(823.0491f, -2924.929f, 5.889644f);
        /// <summary>
        /// Animation dictionary of the clothes change; the cut-short test looks for action_01_male
        /// to action_04_male in it.
        /// </summary>
        private const string ChangeClothes = "anim_heist@hs3f@ig12_change_clothes@";
        /// <summary>
        /// Where mission 05 drives the car once MissionCase reaches 9, which moves the mission on
        /// to case 10.
        /// </summary>
        private static readonly Vector3 LockupExit = new Vector3(1204.113f, -2268.294f, -47.16702f);

        /// <summary>
        /// A sale needs the mission complete and not failed, the sold shard with the value
        /// formatted "#,###" (125000 gives "125,000"), the payout and the player back inside the
        /// garage within 1 unit.
        /// </summary>
        private static void AssertSold(Play play, Mission mission, VehicleComputerData car, int damage)
        {
            Assert.True(mission.Complete);
            Assert.False(mission.Failed);
            Assert.True(play.Printed("[shard] ~w~Vehicle Sold~w~ / " + car.Name + " | Value: $" + car.Value.ToString("#,###")));
            // The payout is the player's half less the damage, so with damage 0 the full half. The
            // check counts all the player's money, as does the 0 check in AssertFailed.
            Assert.Equal(Play.PlayersHalf(car) - damage, Game.Player.Money);
            Assert.True(Play.Player.Position.DistanceTo(Play.GarageInside) < 1f);
        }

        /// <summary>
        /// gone lists entities captured before the wreck that must no longer exist once the mission
        /// has been torn down.
        /// </summary>
        private static void AssertFailed(Play play, Mission mission, VehicleComputerData car, params Entity[] gone)
        {
            // Waits up to 300 frames for the active mission to clear, so the failure checks run
            // only after clean-up.
            play.RunUntil(() => Story.ActiveMission == null, 300);
            Assert.True(mission.Failed);
            Assert.True(play.Printed("[shard] VEHICLE IMPORT FAILED / The " + car.Name + " was Destroyed."));
            Assert.False(play.Printed("Vehicle Sold"));
            Assert.Equal(0, Game.Player.Money);
            Assert.All(gone, e => Assert.False(e.Exists()));
        }

        // ---- BusinessMission03: the rich man's car ----

        /// <summary>Open route: straight to the rich man's house, before the Trashmaster turns up.</summary>
        private static void DriveToTheHouse(Play play, BusinessMission03 m) =>
            play.When(() => m.missionBlip != null, () => Play.GoTo(m.RichMansLocations[m.RandomLocation]));

        /// <summary>Disguise route: the bin man is killed and the player starts putting on his outfit.</summary>
        private static Play StartTheDisguise(Play play, BusinessMission03 m) =>
            play.When(() => m.GarbageWorker != null && m.TrashTruck != null, () => m.GarbageWorker.Kill())
                .When(() => true, () => Play.GoTo(m.GarbageWorker.Position))
                .When(() => play.Printed("Press ~INPUT_CONTEXT~ to put on disguise."), () => StandIn.Press(Control.Context));

        /// <summary>
        /// Disguise route end to end: bin man's outfit, trash truck, two bags thrown in, car taken
        /// to the garage.
        /// </summary>
        [Fact]
        public void Mission03DisguisedAsTheBinManTakesOutTheTrashAndSellsTheCar()
        {
            using (Play play = new Play(Play.Owned(), 0))
            {
                BusinessMission03 m = play.StartBusinessMission<BusinessMission03>(Seed03);
                // Once disguised, the player drives the truck to the house after "Lose the Cops."
                // and stops 6 units along X from the first bag before stepping out.
                StartTheDisguise(play, m)
                    .When(() => m.DisguiseActive, () => Play.Player.SetIntoVehicle(m.TrashTruck, VehicleSeat.Driver))
                    .When(() => play.Printed("Lose the Cops."), () => Play.GoTo(m.RichMansLocations[m.RandomLocation]))
                    .When(() => m.TrashBags.Count == 2, () => Play.GoTo(m.TrashBags[0].Trash.Position + new Vector3(6f, 0f, 0f)))
                    .When(() => true, () => Play.Player.Task.LeaveVehicle());
                // One pass per bag. Each pass takes TrashBags[0] because a bag that has been dealt
                // with leaves the list, and the last step checks just that.
                for (int i = 0; i < 2; i++)
                {
                    // Captured by the lambdas and set when the first step runs, so the later
                    // conditions test this pass's bag.
                    TrashBag bag = null;
                    play.When(() => Play.Player.CurrentVehicle == null, () => { bag = m.TrashBags[0]; Play.GoTo(bag.Trash.Position); })
                        .When(() => true, () => StandIn.Press(Control.Context))
                        .When(() => bag.PickedUp, () => Play.GoTo(m.TrashTruck.GetOffsetPosition(new Vector3(0f, -5.5f, 0f))))
                        .When(() => !bag.CanDrop, () => StandIn.Press(Control.Context))
                        .When(() => !m.TrashBags.Contains(bag), () => Assert.Null(bag.Trash));
                }
                // The printed "hehehehehe" line is the cue to take the car; the drive home starts
                // at MissionCase 5.
                play.When(() => play.Printed("hehehehehe"), () => Play.Player.SetIntoVehicle(m.missionVehicle, VehicleSeat.Driver))
                    .When(() => m.MissionCase == 5, () => Play.GoTo(Play.GarageDropOff));

                play.RunUntil(() => m.Complete, 3000);

                Assert.True(play.Printed("[notification] Equipment Added:\nGarbage Man Outfit"));
                Assert.True(play.Printed("Ooooo here comes the fun part ;)."));
                // The sandwich line must not appear on this route; the text is matched as the
                // mission spells it.
                Assert.False(play.Printed("there goes my sandwhich"));
                Assert.Empty(m.TrashBags);
                Assert.Null(m.RichMan);
                AssertSold(play, m, m.VehicleData, 0);
                Assert.Null(Story.ActiveMission);
            }
        }

        /// <summary>
        /// The player's tasks are cleared once any clothes-change animation is past a quarter,
        /// which cuts the change short. The disguise must still be obtainable with a second press.
        /// </summary>
        [Fact]
        public void Mission03ClothesChangeCutShortGivesTheCameraBackAndCanBeDoneAgain()
        {
            using (Play play = new Play(Play.Owned(), 0))
            {
                BusinessMission03 m = play.StartBusinessMission<BusinessMission03>(Seed03);
                // Two matches in the whole output mean the prompt came back after the
                // interruption; the camera must also be gone before Context is pressed again.
                StartTheDisguise(play, m)
                    .When(() => Enumerable.Range(1, 4).Select(i => $"action_0{i}_male").Any(anim =>
                        Entities.IsEntityPlayingAnim(Play.Player, ChangeClothes, anim) && Entities.GetEntityAnimCurrentTime(Play.Player, ChangeClothes, anim) > 0.25f),
                        () => Play.Player.Task.ClearAll())
                    .When(() => m.CutsceneCam == null && Regex.Matches(play.Output.ToString(), "to put on disguise").Count == 2, () => StandIn.Press(Control.Context));

                play.RunUntil(() => m.DisguiseActive, 3000);

                Assert.True(play.Printed("[notification] Equipment Added:\nGarbage Man Outfit"));
            }
        }

        /// <summary>
        /// Open route: the car is taken at MissionCase 3 without a disguise.
        /// </summary>
        [Fact]
        public void Mission03StealingTheCarOpenlyCallsTheCopsWhoMustBeLostBeforeTheSale()
        {
            using (Play play = new Play(Play.Owned(), 0))
            {
                BusinessMission03 m = play.StartBusinessMission<BusinessMission03>(Seed03);
                DriveToTheHouse(play, m);
                play.When(() => m.MissionCase == 3, () => Play.Player.Task.EnterVehicle(m.missionVehicle));
                play.RunUntil(() => m.MissionCase == 5, 1000);

                // The trash route never starts here, so its case stays -1 and no truck is spawned.
                Assert.Equal(-1, m.TrashRouteCase);
                Assert.Null(m.TrashTruck);
                Assert.Equal(2, Game.Player.WantedLevel);
                // Five more frames run before the "Lose the Cops." subtitle is checked.
                play.Frames(5);
                Assert.True(play.Printed("[subtitle] Lose the Cops."));
                Assert.False(m.Complete);

                Play.GoTo(Play.GarageDropOff);
                play.RunUntil(() => m.Complete, 1000);
                // Reaching the drop-off completes the sale with the wanted level back at 0.
                Assert.Equal(0, Game.Player.WantedLevel);
                AssertSold(play, m, m.VehicleData, 0);
            }
        }

        [Fact]
        public void Mission03FailsWhenTheCarIsWreckedAndClearsTheHouse()
        {
            using (Play play = new Play(Play.Owned(), 0))
            {
                BusinessMission03 m = play.StartBusinessMission<BusinessMission03>(Seed03);
                DriveToTheHouse(play, m);
                play.RunUntil(() => m.MissionCase == 3, 1000);
                Vehicle car = m.missionVehicle;
                Ped richMan = m.RichMan;
                // The bag props are copied out now because TrashBags is emptied on failure.
                Prop[] bags = m.TrashBags.Select(b => b.Trash).ToArray();

                // Health 0 wrecks the car at MissionCase 3, before anything is delivered.
                car.Health = 0;

                AssertFailed(play, m, m.VehicleData, new Entity[] { car, richMan }.Concat(bags).ToArray());
                Assert.Empty(m.TrashBags);
            }
        }

        // ---- BusinessMission04: Merryweather holds the car in a container ----

        /// <summary>To the terminal, every guard shot, the lock cut: the car stands free.</summary>
        private static void OpenTheContainer(Play play, BusinessMission04 m)
        {
            // Approach from 100 and then 30 units down the Y axis of the terminal at cases 1 and
            // 2, shoot every guard at case 3, walk to the lock at case 4, and cut it when the
            // prompt is printed.
            play.When(() => m.MissionCase == 1, () => Play.GoTo(m.TerminalPos + new Vector3(0f, -100f, 0f)))
                .When(() => m.MissionCase == 2, () => Play.GoTo(m.TerminalPos + new Vector3(0f, -30f, 0f)))
                .When(() => m.MissionCase == 3, () => m.Guards.ToList().ForEach(g => g.Kill()))
                .When(() => m.MissionCase == 4, () => Play.GoTo(ContainerLock))
                .When(() => play.Printed("Press ~INPUT_CONTEXT~ to open the container."), () => StandIn.Press(Control.Context));
            // MissionCase 5 means the container is open and the car free.
            play.RunUntil(() => m.MissionCase == 5, 2000);
        }

        [Fact]
        public void Mission04CutsTheContainerOpenPastTheGuardsAndSellsTheCar()
        {
            using (Play play = new Play(Play.Owned(), 0))
            {
                BusinessMission04 m = play.StartBusinessMission<BusinessMission04>(Seed04);
                OpenTheContainer(play, m);
                // The freed car is no longer locked shut, and the lock prop has been removed.
                Assert.Equal(VehicleLockStatus.CanBeBrokenInto, m.missionVehicle.LockStatus);
                Assert.Null(m.ContLock);

                play.When(() => true, () => Play.Player.SetIntoVehicle(m.missionVehicle, VehicleSeat.Driver))
                    .When(() => m.MissionCase == 6, () => Play.GoTo(Play.GarageDropOff));
                play.RunUntil(() => m.Complete, 1000);

                Assert.True(play.Printed("[notification] You collected the " + m.VehicleData.Name + "."));
                AssertSold(play, m, m.VehicleData, 0);
            }
        }

        [Fact]
        public void Mission04DamageOnTheDriveHomeComesOutOfThePlayersHalf()
        {
            using (Play play = new Play(Play.Owned(), 0))
            {
                BusinessMission04 m = play.StartBusinessMission<BusinessMission04>(Seed04);
                OpenTheContainer(play, m);
                // The front-left door is broken at MissionCase 6. The drive home waits until
                // DamagedValue is above 0, so the sale always carries damage.
                play.When(() => true, () => Play.Player.SetIntoVehicle(m.missionVehicle, VehicleSeat.Driver))
                    .When(() => m.MissionCase == 6, () => m.missionVehicle.Doors[VehicleDoorIndex.FrontLeftDoor].Break())
                    .When(() => m.VehicleData.DamagedValue > 0, () => Play.GoTo(Play.GarageDropOff));
                play.RunUntil(() => m.Complete, 1000);

                int damage = m.VehicleData.DamagedValue;
                // The inclusive range 6000 to 9999 bounds the door's cost; 7500 would print as
                // "Vehicle Damage: -$7,500".
                Assert.InRange(damage, 6000, 9999);
                Assert.True(play.Printed("Vehicle Damage: -$" + damage.ToString("#,###")));
                AssertSold(play, m, m.VehicleData, damage);
            }
        }

        [Fact]
        public void Mission04FailsWhenTheFreedCarIsWreckedAndClearsTheTerminal()
        {
            using (Play play = new Play(Play.Owned(), 0))
            {
                BusinessMission04 m = play.StartBusinessMission<BusinessMission04>(Seed04);
                OpenTheContainer(play, m);
                Vehicle car = m.missionVehicle;
                // The container and scenery are captured before the wreck, since failure deletes
                // them.
                Prop container = m.Cont;
                Prop[] scenery = m.Scenery.ToArray();

                car.Health = 0;

                AssertFailed(play, m, m.VehicleData, new Entity[] { car, container }.Concat(scenery).ToArray());
                // The guards list is emptied on failure too.
                Assert.Empty(m.Guards);
            }
        }

        // ---- BusinessMission05: the IAA radar jammers and the storage lockup ----

        private static void HackJammer(Play play, BusinessMission05 m, int index) =>
            play.When(() => m.MissionCase == 2 && m.Radars.Count == 3, () => Play.GoTo(m.Radars[index].Radar.GetOffsetPosition(new Vector3(1f, -0.27f, 0f))))
                .When(() => true, () => StandIn.Press(Control.Context))
                .When(() => m.Radars[index].Hacked, () => { });

        /// <summary>Every jammer hacked, the guards outside shot, in through the door, the guards inside shot.
        /// Returns the lockup whose outside guards were shot.</summary>
        private static int RaidTheLockup(Play play, BusinessMission05 m)
        {
            // Stays -1 unless the case-5 step runs.
            int cleared = -1;
            // Jammers are hacked in order 0, 1, 2.
            for (int i = 0; i < 3; i++) HackJammer(play, m, i);
            // Cases 3 and 4 approach the chosen lockup from 100 and then 30 units down Y. Case 5
            // notes the location and shoots the outside guards, case 6 heads for the door blip,
            // and case 7 shoots the guards inside.
            play.When(() => m.MissionCase == 3, () => Play.GoTo(m.LockupPos[m.RandomLocation] + new Vector3(0f, -100f, 0f)))
                .When(() => m.MissionCase == 4, () => Play.GoTo(m.LockupPos[m.RandomLocation] + new Vector3(0f, -30f, 0f)))
                .When(() => m.MissionCase == 5, () => { cleared = m.RandomLocation; m.Guards.ToList().ForEach(g => g.Kill()); })
                .When(() => m.MissionCase == 6 && m.missionBlip != null, () => Play.GoTo(m.missionBlip.Position))
                .When(() => m.MissionCase == 7, () => m.Guards.ToList().ForEach(g => g.Kill()));
            play.RunUntil(() => m.MissionCase == 8, 3000);
            return cleared;
        }

        [Fact]
        public void Mission05HacksTheJammersRaidsTheLockupAndSellsTheCar()
        {
            using (Play play = new Play(Play.Owned(), 0))
            {
                BusinessMission05 m = play.StartBusinessMission<BusinessMission05>(Seed05);
                int cleared = RaidTheLockup(play, m);
                // Proves the case-5 step ran at the lockup that is still chosen.
                Assert.Equal(cleared, m.RandomLocation);
                // Regex.Escape keeps the brackets literal; exactly three hack notifications are
                // expected.
                Assert.Equal(3, Regex.Matches(play.Output.ToString(), Regex.Escape("[notification] You hacked a IAA Radar Jammer.")).Count);
                Assert.Equal(VehicleLockStatus.CanBeBrokenInto, m.missionVehicle.LockStatus);

                play.When(() => true, () => Play.Player.SetIntoVehicle(m.missionVehicle, VehicleSeat.Driver))
                    .When(() => m.MissionCase == 9, () => Play.GoTo(LockupExit))
                    .When(() => m.MissionCase == 10, () => Play.GoTo(Play.GarageDropOff));
                play.RunUntil(() => m.Complete, 1000);

                // The jammers are cleared once the sale completes.
                Assert.Empty(m.Radars);
                AssertSold(play, m, m.VehicleData, 0);
            }
        }

        [Fact]
        public void Mission05TheLockupStaysHiddenUntilEveryJammerIsHacked()
        {
            using (Play play = new Play(Play.Owned(), 0))
            {
                BusinessMission05 m = play.StartBusinessMission<BusinessMission05>(Seed05);
                // Jammer 1 is skipped on purpose, to show that two of three hacks are not enough.
                HackJammer(play, m, 0);
                HackJammer(play, m, 2);
                play.RunUntil(() => m.Radars.Count == 3 && m.Radars[0].Hacked && m.Radars[2].Hacked, 2000);
                // Thirty extra frames give the mission time to move on if it wrongly would.
                play.Frames(30);

                Assert.Equal(2, m.MissionCase);
                Assert.Null(m.missionBlip);
                Assert.False(play.Printed("GOT IT!"));
                Assert.False(m.Radars[1].Hacked);

                HackJammer(play, m, 1);
                play.RunUntil(() => m.MissionCase == 3 && m.missionBlip != null, 1000);
                Assert.True(play.Printed("GOT IT! It's at some IAA storage lockup near"));
                // The blip sits on the lockup that RandomLocation picked.
                Assert.Equal(m.LockupPos[m.RandomLocation], m.missionBlip.Position);
            }
        }

        [Fact]
        public void Mission05FailsWhenTheCarIsWreckedInTheLockupAndClearsIt()
        {
            using (Play play = new Play(Play.Owned(), 0))
            {
                BusinessMission05 m = play.StartBusinessMission<BusinessMission05>(Seed05);
                RaidTheLockup(play, m);
                Vehicle car = m.missionVehicle;
                // The scenery props and the scene cars are captured together before the wreck,
                // since failure clears both.
                Entity[] scene = m.Scenery.Cast<Entity>().Concat(m.SceneCars).ToArray();

                car.Health = 0;

                AssertFailed(play, m, m.VehicleData, new Entity[] { car }.Concat(scene).ToArray());
                Assert.Empty(m.Radars);
                Assert.Empty(m.Guards);
            }
        }
    }
}
