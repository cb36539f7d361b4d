using System;
using System.Linq;
using GTA;
using GTA.Math;
using GTA.Native;
using TheGoochGarage.CashGrabs;
using TheGoochGarage.GarageBusiness;
using TheGoochGarage.GarageBusiness.Missions;
using Xunit;

namespace TheGoochGarage.Tests
{
    public class BusinessMission01To02Tests
    {
        // Seeds that make the business computer's roll (0..9) pick the warehouse job and the apartment job.
        private const int WarehouseSeed = 14;
        private const int ApartmentSeed = 18;
        /// <summary>
        /// The computer slot whose car is sourced. Both jobs use the same slot, so the seed alone
        /// decides which job runs.
        /// </summary>
        private const int Slot = 1;
        /// <summary>
        /// The sale tests expect exactly this plus the player's half, minus any damage. The failure
        /// tests expect it unchanged.
        /// </summary>
        private const int StartMoney = 2000000;

        /// <summary>The player taps the controls every third frame until done holds.</summary>
        private static void Tap(Func<bool> done, params Control[] controls)
        {
            // Counts calls so that the controls go down on the handler's 1st, 4th, 7th... call.
            // done is checked before any press, so on the call where done first holds nothing is
            // pressed and the handler unsubscribes.
            int frame = 0;
            // tap is declared null first so that the lambda can refer to itself when it removes
            // itself from StandIn.Frame.
            Action tap = null;
            tap = () =>
            {
                if (done()) StandIn.Frame -= tap;
                else if (frame++ % 3 == 0) foreach (Control c in controls) StandIn.Press(c);
            };
            // Nothing happens until StandIn raises its next Frame. Tap only arms the handler.
            StandIn.Frame += tap;
        }

        /// <summary>
        /// The player sits at the business computer, looks at the car in the slot and sources it; the seed
        /// makes the computer's roll pick the mission.
        /// </summary>
        private static Play StartFromComputer(int seed, out VehicleComputerData car)
        {
            // Built outside the try because the catch needs the instance to dispose it.
            Play play = new Play(Play.Owned(), StartMoney);
            // If starting the mission throws, the Play is disposed here before rethrowing. The
            // caller's using block never receives it, so it could not dispose it otherwise.
            try
            {
                play.StartBusinessMission<Mission>(seed, Slot);
                // Read right after the start, while the computer's selection still names the
                // sourced car. The tests later compute the sale figures from this car.
                car = BusinessComputer.SelectedVehicle;
                return play;
            }
            catch
            {
                play.Dispose();
                throw;
            }
        }

        // ---- the warehouse job (BusinessMission01) ----

        /// <summary>To the warehouse, its door guards down, in through the door, the inside guards down.</summary>
        private static void RaidTheWarehouse(Play play, BusinessMission01 m)
        {
            // Case 1 waits for the blip, then moves to a point 20 m along Y from the warehouse.
            // Case 2 kills the door guards. Case 3 moves onto the warehouse point itself. Case 4
            // kills whoever Guards holds by then. ToList takes a snapshot, so the loop does not
            // run over the live list while killing.
            play.When(() => m.MissionCase == 1 && m.missionBlip != null, () => Play.GoTo(m.WarehouseLocations[m.RandomLocation] + new Vector3(0f, 20f, 0f)))
                .When(() => m.MissionCase == 2, () => m.Guards.ToList().ForEach(g => g.Kill()))
                .When(() => m.MissionCase == 3 && m.missionBlip != null, () => Play.GoTo(m.WarehouseLocations[m.RandomLocation]))
                .When(() => m.MissionCase == 4, () => m.Guards.ToList().ForEach(g => g.Kill()));
        }

        /// <summary>The player walks up to the machine, presses Context and (when tapping) taps the grab.</summary>
        private static void LootMachine(Play play, BusinessMission01 m, int index, bool tapping = true)
        {
            // Waits for case 5 with player control on, so a previous machine's grab must have
            // handed control back first. The player then stands 1.1 m along the machine's negative
            // Y offset and presses Context. With tapping, Attack and CursorAccept are tapped once
            // the machine reaches WashMachCase 1, until CanGrab turns false. Without tapping, the
            // grab runs on its own.
            play.When(() => m.MissionCase == 5 && Function.Call<bool>(Hash.IS_PLAYER_CONTROL_ON, Game.Player),
                    () => Play.GoTo(m.WashingMachines[index].WashMach.GetOffsetPosition(new Vector3(0f, -1.1f, 0f))))
                .When(() => true, () => StandIn.Press(Control.Context))
                .When(() => m.WashingMachines[index].WashMachCase == 1, () =>
                {
                    if (tapping) Tap(() => !m.WashingMachines[index].CanGrab, Control.Attack, Control.CursorAccept);
                });
        }

        /// <summary>Out of the warehouse, the cash stashed under the dumpster, away from it, to the car and into it.</summary>
        private static void StashAndFindTheCar(Play play, BusinessMission01 m)
        {
            // Case 6 leaves the warehouse. Case 7 waits for the blip and moves to the dumpster
            // area, and case 8 moves up to the dumpster, where Context stashes the cash. Case 9
            // walks away. Case 10 moves to 20 m along Y from the car. Case 11 puts the player
            // straight into the driver's seat.
            play.When(() => m.MissionCase == 6, () => Play.GoTo(new Vector3(843.9741f, -3005.095f, -44.39998f)))
                .When(() => m.MissionCase == 7 && m.missionBlip != null, () => Play.GoTo(new Vector3(-38.61452f, -346.4359f, 42.30279f)))
                .When(() => m.MissionCase == 8 && m.missionBlip != null, () => Play.GoTo(new Vector3(-39.45585f, -357.9311f, 42.28971f)))
                .When(() => true, () => StandIn.Press(Control.Context))
                .When(() => m.MissionCase == 9, () => Play.GoTo(new Vector3(-38.61452f, -456.4359f, 42.30279f)))
                .When(() => m.MissionCase == 10 && m.missionBlip != null, () => Play.GoTo(m.CarLocations[m.RandomLocation] + new Vector3(0f, 20f, 0f)))
                .When(() => m.MissionCase == 11, () => Play.Player.SetIntoVehicle(m.missionVehicle, VehicleSeat.Driver));
        }

        [Fact]
        public void WarehouseJobRunsFromTheComputerToTheSaleAndPaysThePlayersHalf()
        {
            // A full warehouse job: raid, all three machines, stash, car, drop-off.
            using (Play play = StartFromComputer(WarehouseSeed, out VehicleComputerData car))
            {
                BusinessMission01 m = Assert.IsType<BusinessMission01>(Story.ActiveMission);
                RaidTheWarehouse(play, m);
                // Three calls append three looting stages in order: machine 0, then 1, then 2.
                for (int i = 0; i < 3; i++) LootMachine(play, m, i);
                StashAndFindTheCar(play, m);
                Vehicle stolen = null;
                // The car is kept at case 12 because after the sale the test checks that this same
                // vehicle was deleted.
                play.When(() => m.MissionCase == 12, () => { stolen = m.missionVehicle; Play.GoTo(Play.GarageDropOff); });
                // Runs until the story has no active mission, with 6000 as the limit.
                play.RunUntil(() => Story.ActiveMission == null, 6000);

                int half = Play.PlayersHalf(car);
                Assert.True(play.Printed($"[shard] VEHICLE IMPORT / Import the {car.Name}."));
                // The cut is 25% of the value, rounded. For example, a value of 150,000 prints
                // "Value: $150,000" and a cut of "-$37,500".
                Assert.True(play.Printed($"[shard] ~w~Vehicle Sold~w~ / {car.Name} | Value: ${car.Value:#,###} | Vivian's Cut: -${(int)Math.Round(25 * car.Value / 100.0):#,###}"));
                // With no damage, the final take equals the player's half.
                Assert.True(play.Printed($"Vehicle Damage: -$0 | Michael's Cut: ${half:#,###} | Your Final Take: ${half:#,###}"));
                Assert.Equal(StartMoney + half, Game.Player.Money);
                Assert.True(m.Complete);
                Assert.False(m.Failed);
                // The sold car is deleted rather than left at the drop-off.
                Assert.False(stolen.Exists());
                // The player ends up inside the garage, within 1 m of its point.
                Assert.True(Play.Player.Position.DistanceTo(Play.GarageInside) < 1f);
            }
        }

        [Fact]
        public void WarehouseJobFailsWhenTheStolenCarIsWreckedAndCleansUp()
        {
            using (Play play = StartFromComputer(WarehouseSeed, out VehicleComputerData car))
            {
                BusinessMission01 m = Assert.IsType<BusinessMission01>(Story.ActiveMission);
                RaidTheWarehouse(play, m);
                for (int i = 0; i < 3; i++) LootMachine(play, m, i);
                StashAndFindTheCar(play, m);
                Vehicle stolen = null;
                Ped[] carGuards = null;
                // At case 12 the car and the guards present then are captured. The player then
                // walks far away before the car is wrecked.
                play.When(() => m.MissionCase == 12, () =>
                {
                    stolen = m.missionVehicle;
                    carGuards = m.Guards.ToArray();
                    Play.GoTo(new Vector3(-1000f, -500f, 40f));
                })
                    .When(() => true, () => stolen.Health = 0);
                play.RunUntil(() => Story.ActiveMission == null, 6000);

                // The failure shard names the car, and the sale line never appears.
                Assert.True(play.Printed($"[shard] VEHICLE IMPORT FAILED / The {car.Name} was Destroyed."));
                Assert.True(play.Printed("Welp so much for that... INSUBORDINATION"));
                Assert.False(play.Printed("Vehicle Sold"));
                Assert.True(m.Failed);
                Assert.Equal(StartMoney, Game.Player.Money);
                Assert.False(stolen.Exists());
                // Checked first so that the Assert.All below cannot pass on an empty array.
                Assert.NotEmpty(carGuards);
                Assert.All(carGuards, g => Assert.False(g.Exists()));
                // After failing, the mission's MaxWantedLevel is expected to read 5.
                Assert.Equal(5, m.MaxWantedLevel);
            }
        }

        [Fact]
        public void WashingMachinesMustAllBeEmptiedAndTappingSpeedsTheGrab()
        {
            // Compares an untapped grab on machine 0 with a tapped grab on machine 1. It also
            // checks that the warehouse stage ends only after the third machine.
            using (Play play = StartFromComputer(WarehouseSeed, out _))
            {
                BusinessMission01 m = Assert.IsType<BusinessMission01>(Story.ActiveMission);
                RaidTheWarehouse(play, m);
                LootMachine(play, m, 0, tapping: false);
                // Waits until all three machines exist and machine 0 has entered its grab state.
                // Only then is the untapped timer started.
                play.RunUntil(() => m.MissionCase == 5 && m.WashingMachines.Count == 3 && m.WashingMachines[0].WashMachCase == 1, 3000);
                int start = Game.GameTime;
                play.RunUntil(() => !m.WashingMachines[0].CanGrab, 1000);
                // Game time from the start of the grab until CanGrab turns false, with no tapping.
                int untapped = Game.GameTime - start;

                WashMachCashGrab first = m.WashingMachines[0];
                // After the grab, the machine prop has this model, its money prop and blip are
                // gone, and control is back.
                Assert.Equal(new Model("m23_2_prop_m32_dryer_op_01a"), first.WashMach.Model);
                Assert.Null(first.WashMachDryerMoney);
                Assert.Null(first.WashMachBlip);
                Assert.True(Function.Call<bool>(Hash.IS_PLAYER_CONTROL_ON, Game.Player));

                LootMachine(play, m, 1);
                play.RunUntil(() => m.WashingMachines[1].WashMachCase == 1, 1000);
                start = Game.GameTime;
                play.RunUntil(() => !m.WashingMachines[1].CanGrab, 1000);
                int tapped = Game.GameTime - start;
                // Tapping must make the grab finish in less game time than the untapped run. The
                // message carries both times.
                Assert.True(tapped < untapped, $"tapped {tapped} ms, untapped {untapped} ms");

                // Thirty frames after two machines are emptied, the job must still be at case 5,
                // and the leave prompt must not have appeared.
                play.Frames(30);
                Assert.Equal(5, m.MissionCase);
                Assert.False(play.Printed("Leave the ~y~Warehouse."));

                LootMachine(play, m, 2);
                // Emptying the third machine moves the job to case 6.
                play.RunUntil(() => m.MissionCase == 6, 1000);
                Assert.Equal(2, m.Guards.Count);
                // The leave prompt is checked after two more frames, not on the case change
                // itself.
                play.Frames(2);
                Assert.True(play.Printed("Leave the ~y~Warehouse."));
            }
        }

        // ---- the apartment job (BusinessMission02) ----

        private static readonly Vector3[] ApartmentDoors =
        {
            new Vector3(-25.54584f, -597.2874f, 80.0308f), new Vector3(-1455.841f, -535.3719f, 74.04427f), new Vector3(-779.2389f, 340.7262f, 196.6861f),
        };

        /// <summary>
        /// Into the apartment, the front door lockpicked, the safe found, its combination picked up, the safe opened,
        /// out again, on to the outpost.
        /// </summary>
        private static void RobTheApartment(Play play, BusinessMission02 m)
        {
            // Cases 1 to 3 approach the building and then the door, pressing Context there. Once
            // the lockpick prompt is printed, Attack is tapped until the case leaves 3. Cases 4 to
            // 7 visit the safe, the combination and the safe again, pressing Context 0.5 m along
            // each prop's negative Y offset. No step waits on case 9. The chain picks up at case
            // 10, moving to 100 m and then 30 m along Y from the outpost.
            play.When(() => m.MissionCase == 1 && m.missionBlip != null, () => Play.GoTo(m.ApartLocations[m.RandomLocation] + new Vector3(0f, 20f, 0f)))
                .When(() => m.MissionCase == 2 && m.missionBlip != null, () => Play.GoTo(m.ApartLocations[m.RandomLocation]))
                .When(() => m.MissionCase == 3 && m.missionBlip != null, () => Play.GoTo(ApartmentDoors[m.RandomLocation]))
                .When(() => true, () => StandIn.Press(Control.Context))
                .When(() => play.Printed("to Lockpick the front door."), () => Tap(() => m.MissionCase != 3, Control.Attack))
                .When(() => m.MissionCase == 4 && m.Safe != null, () => Play.GoTo(m.Safe.Position))
                .When(() => m.MissionCase == 5 && m.SafeCombo != null, () => Play.GoTo(m.SafeCombo.Position))
                .When(() => m.MissionCase == 6, () => Play.GoTo(m.SafeCombo.GetOffsetPosition(new Vector3(0f, -0.5f, 0f))))
                .When(() => true, () => StandIn.Press(Control.Context))
                .When(() => m.MissionCase == 7, () => Play.GoTo(m.Safe.GetOffsetPosition(new Vector3(0f, -0.5f, 0f))))
                .When(() => true, () => StandIn.Press(Control.Context))
                .When(() => m.MissionCase == 8 && m.missionBlip != null, () => Play.GoTo(m.missionBlip.Position))
                .When(() => m.MissionCase == 10 && m.missionBlip != null, () => Play.GoTo(m.MilOutpostLocations[m.RandomLocation] + new Vector3(0f, 100f, 0f)))
                .When(() => m.MissionCase == 11 && m.missionBlip != null, () => Play.GoTo(m.MilOutpostLocations[m.RandomLocation] + new Vector3(0f, 30f, 0f)));
        }

        /// <summary>
        /// index is a Func, so the container is chosen only when the step runs, by which point
        /// Containers and CorrectContainer are set. The player stands 4 m along the crate's
        /// negative Y offset and presses Context.
        /// </summary>
        private static void SearchContainer(Play play, BusinessMission02 m, Func<int> index)
        {
            play.When(() => m.MissionCase == 13 && Function.Call<bool>(Hash.IS_PLAYER_CONTROL_ON, Game.Player),
                    () => Play.GoTo(m.Containers[index()].MilCrate.GetOffsetPosition(new Vector3(0f, -4f, 0f))))
                .When(() => true, () => StandIn.Press(Control.Context));
        }

        /// <summary>The outpost's guards down, the right container searched, into the car.</summary>
        private static void StealFromTheOutpost(Play play, BusinessMission02 m)
        {
            // Kills the outpost guards at case 12, searches the correct container, then enters the
            // car at case 14.
            play.When(() => m.MissionCase == 12, () => m.Guards.ToList().ForEach(g => g.Kill()));
            SearchContainer(play, m, () => m.CorrectContainer);
            play.When(() => m.MissionCase == 14, () => Play.Player.SetIntoVehicle(m.missionVehicle, VehicleSeat.Driver));
        }

        [Fact]
        public void ApartmentJobRunsFromTheComputerToTheSaleAndPaysThePlayersHalf()
        {
            using (Play play = StartFromComputer(ApartmentSeed, out VehicleComputerData car))
            {
                BusinessMission02 m = Assert.IsType<BusinessMission02>(Story.ActiveMission);
                RobTheApartment(play, m);
                StealFromTheOutpost(play, m);
                Vehicle stolen = null;
                // The car is kept at case 15 so that the test can check afterwards that it was
                // deleted.
                play.When(() => m.MissionCase == 15, () => { stolen = m.missionVehicle; Play.GoTo(Play.GarageDropOff); });
                play.RunUntil(() => Story.ActiveMission == null, 6000);

                int half = Play.PlayersHalf(car);
                Assert.True(play.Printed($"[shard] VEHICLE IMPORT / Import the {car.Name}."));
                // Unlike the warehouse job, this job shows the cop subtitle during the run.
                Assert.True(play.Printed("[subtitle] Lose the Cops."));
                // This sale line carries no cut, unlike the warehouse job's.
                Assert.True(play.Printed($"[shard] ~w~Vehicle Sold~w~ / {car.Name} | Value: ${car.Value:#,###}"));
                Assert.True(play.Printed($"Vehicle Damage: -$0 | Michael's Cut: ${half:#,###} | Your Final Take: ${half:#,###}"));
                Assert.Equal(StartMoney + half, Game.Player.Money);
                Assert.True(m.Complete);
                Assert.False(m.Failed);
                Assert.False(stolen.Exists());
                // The wanted level is back to 0 once the job is sold.
                Assert.Equal(0, Game.Player.WantedLevel);
                Assert.True(Play.Player.Position.DistanceTo(Play.GarageInside) < 1f);
            }
        }

        [Fact]
        public void ApartmentJobFailsWhenTheCarIsWreckedAtTheOutpostAndCleansUp()
        {
            using (Play play = StartFromComputer(ApartmentSeed, out VehicleComputerData car))
            {
                BusinessMission02 m = Assert.IsType<BusinessMission02>(Story.ActiveMission);
                RobTheApartment(play, m);
                Vehicle hidden = null;
                Ped[] guards = null;
                Prop[] crates = null;
                // At case 12, before any guard is killed, the car, all guards and all crates are
                // captured, and the car is wrecked at once.
                play.When(() => m.MissionCase == 12, () =>
                {
                    hidden = m.missionVehicle;
                    guards = m.Guards.ToArray();
                    crates = m.Containers.Select(c => c.MilCrate).ToArray();
                    hidden.Health = 0;
                });
                play.RunUntil(() => Story.ActiveMission == null, 6000);

                Assert.True(play.Printed($"[shard] VEHICLE IMPORT FAILED / The {car.Name} was Destroyed."));
                Assert.False(play.Printed("Vehicle Sold"));
                Assert.True(m.Failed);
                Assert.Equal(StartMoney, Game.Player.Money);
                Assert.False(hidden.Exists());
                // Seven guards and three crates were present, and every one must be deleted by the
                // failure.
                Assert.Equal(7, guards.Length);
                Assert.All(guards, g => Assert.False(g.Exists()));
                Assert.Equal(3, crates.Length);
                Assert.All(crates, c => Assert.False(c.Exists()));
                Assert.Equal(5, m.MaxWantedLevel);
            }
        }

        [Fact]
        public void OnlyTheRightContainerRevealsAndUnlocksTheCar()
        {
            using (Play play = StartFromComputer(ApartmentSeed, out _))
            {
                BusinessMission02 m = Assert.IsType<BusinessMission02>(Story.ActiveMission);
                RobTheApartment(play, m);
                // Unlike StealFromTheOutpost, this test picks its own container to search.
                play.When(() => m.MissionCase == 12, () => m.Guards.ToList().ForEach(g => g.Kill()));
                int wrong = -1;
                // Searches the container after the correct one, wrapping round. For example, if
                // the correct index is 2 of 3, the wrong one is 0. wrong is set inside the Func
                // and stays -1 until that step runs. The wrong >= 0 check below therefore keeps -1
                // from ever being used as an index.
                SearchContainer(play, m, () => wrong = (m.CorrectContainer + 1) % m.Containers.Count);
                play.RunUntil(() => wrong >= 0 && !m.Containers[wrong].CanCheck, 6000);
                // Ten more frames, so that a wrong search has had time to change anything it
                // would.
                play.Frames(10);

                // The wrong crate changes nothing: the case stays 13, the car stays locked with a
                // hidden blip, and the correct crate can still be checked.
                Assert.Equal(13, m.MissionCase);
                Assert.Null(m.Containers[wrong].MilCrateBlip);
                Assert.True(m.Containers[wrong].MilCrateColl.Exists());
                Assert.Equal(VehicleLockStatus.Locked, m.missionVehicle.LockStatus);
                Assert.Equal(0, m.missionVehicle.AttachedBlip.Alpha);
                Assert.True(m.Containers[m.CorrectContainer].CanCheck);

                SearchContainer(play, m, () => m.CorrectContainer);
                // Only the correct crate moves the job to case 14.
                play.RunUntil(() => m.MissionCase == 14, 1000);

                // The correct crate leaves the car able to be broken into, makes its blip fully
                // visible, and clears every crate blip.
                Assert.Equal(VehicleLockStatus.CanBeBrokenInto, m.missionVehicle.LockStatus);
                Assert.Equal(255, m.missionVehicle.AttachedBlip.Alpha);
                Assert.All(m.Containers, c => Assert.Null(c.MilCrateBlip));
                Assert.True(Function.Call<bool>(Hash.IS_PLAYER_CONTROL_ON, Game.Player));
            }
        }

        [Fact]
        public void DamageOnTheWayComesOutOfThePlayersHalf()
        {
            using (Play play = StartFromComputer(ApartmentSeed, out VehicleComputerData car))
            {
                BusinessMission02 m = Assert.IsType<BusinessMission02>(Story.ActiveMission);
                RobTheApartment(play, m);
                StealFromTheOutpost(play, m);
                // At case 15 the driver's door is broken off. The car is driven to the drop-off
                // only once the car records damage, so that the damage is counted in the sale.
                play.When(() => m.MissionCase == 15, () => m.missionVehicle.Doors[VehicleDoorIndex.FrontLeftDoor].Break())
                    .When(() => car.DamagedValue > 0, () => Play.GoTo(Play.GarageDropOff));
                play.RunUntil(() => Story.ActiveMission == null, 6000);

                int damage = car.DamagedValue;
                // A broken door is expected to cost between 6,000 and 9,999.
                Assert.InRange(damage, 6000, 9999);
                // The damage comes out of the player's half only. For example, a half of 50,000
                // with damage of 7,500 gives a take of 42,500.
                int take = Play.PlayersHalf(car) - damage;
                Assert.True(play.Printed($"Vehicle Damage: -${damage:#,###} | Michael's Cut: ${Play.PlayersHalf(car):#,###} | Your Final Take: ${take:#,###}"));
                Assert.Equal(StartMoney + take, Game.Player.Money);
                Assert.False(m.Failed);
            }
        }
    }
}
