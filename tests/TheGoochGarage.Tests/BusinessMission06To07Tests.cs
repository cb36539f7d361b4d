/*
 * Drives business missions 06 and 07 from start to finish through Play. Each test starts the
 * mission with a fixed seed and registers chained When steps keyed on the mission's MissionCase,
 * and for the server laptop on CurrentHack and HackLives. Those steps move the player, press or
 * hold controls, or feed scaleform values. The test then runs frames until the mission leaves
 * Story.ActiveMission or reaches a given case. The three mission-06 helpers are always chained
 * sub, then hack, then warehouse. Every test reads the mission's own fields both to steer it and
 * to check payout, printed text and cleanup.
 */
using System.Collections.Generic;
using System.Linq;
using CruelMasterMC.Common.CAudio;
using GTA;
using GTA.Math;
using TheGoochGarage.GarageBusiness.Missions;
using Xunit;

namespace TheGoochGarage.Tests
{
    /// <summary>
    /// Business missions 06 (the submarine S.S. Joe Momma, its watertight doors and server laptop, then the warehouse)
    /// and 07 (the barge), each started from the business computer and played by the player's actions.
    /// </summary>
    public class BusinessMission06To07Tests
    {
        // Seeds for the game's random generator that make StartRandomMission pick the mission.
        private const int SeedBm06 = 13, SeedBm07 = 17;
        /// <summary>
        /// Passed as the player's balance at the start, so the payout and no-payout asserts can
        /// compare against a known amount.
        /// </summary>
        private const int StartMoney = 2000000;
        /// <summary>
        /// Only its direction from the player is used, in RaidWarehouse, to turn the player before
        /// firing.
        /// </summary>
        private static readonly Vector3 WarehouseLock = new Vector3(994.56793f, -2190.408f, -48.899952f);

        /// <summary>
        /// The hacking screen counts as open while this audio scene is active; steps use it to know
        /// when picks can be sent.
        /// </summary>
        private static bool HackScreenUp => Audios.IsAudioSceneActive("AH_3B_HACKING_MG");

        /// <summary>
        /// The value must be set before the accept press, because the press is what makes the
        /// screen read it as the player's choice.
        /// </summary>
        private static void Pick(int value)
        {
            StandIn.SetScaleformValue(value);
            StandIn.Press(Control.FrontendAccept);
        }

        /// <summary>Sails to the submarine, enters by its door, torches open the lower watertight door and starts the hack at the mainframe.</summary>
        private static void BoardSubAndReachServer(Play play, BusinessMission06 m)
        {
            // Each step waits on a mission case or door state; the steps with a true condition
            // press Context as soon as they are reached: once at the sub's door offset and once
            // beside watertight door 4.
            play.When(() => m.MissionCase == 1, () => Play.GoTo(2790f, -1783f, 0f))
                .When(() => m.MissionCase == 3, () => Play.GoTo(m.KosSub.GetOffsetPosition(new Vector3(0f, 30.5f, 2.2f))))
                .When(() => true, () => StandIn.Press(Control.Context))
                .When(() => m.MissionCase == 4, () => Play.GoTo(m.SubDoors[4].Door.GetOffsetPosition(new Vector3(0.7f, 0.7f, -1f))))
                .When(() => true, () => StandIn.Press(Control.Context))
                .When(() => m.SubDoors[4].Opened, () => Play.GoTo(m.Laptop.Server.GetOffsetPosition(new Vector3(0.8f, -1f, 0f))))
                .When(() => m.MissionCase == 5, () => StandIn.Press(Control.Context));
        }

        /// <summary>On the hacking screen: brute force, the word found, then the download, and any key when it is done.</summary>
        private static void HackServer(Play play, BusinessMission06 m)
        {
            // The first stage also waits for HackScreenUp, so the pick is sent only once the
            // screen is open.
            play.When(() => HackScreenUp && m.Laptop.CurrentHack == -1, () => Pick(83))
                .When(() => m.Laptop.CurrentHack == 1, () => Pick(86))
                .When(() => m.Laptop.CurrentHack == 101, () => Pick(93))
                .When(() => m.Laptop.CurrentHack == 103, () => StandIn.Press(Control.FrontendAccept));
        }

        /// <summary>Leaves the sub by the door exit, drives to the warehouse, shoots the shutter's lock and takes the car.</summary>
        private static void RaidWarehouse(Play play, BusinessMission06 m)
        {
            // The case 7 step also waits for the blip, because the move reads its position.
            play.When(() => m.MissionCase == 6, () => Play.GoTo(1561.476f, 391.9794f, -49.68731f))
                .When(() => m.MissionCase == 7 && m.missionBlip != null, () => Play.GoTo(m.missionBlip.Position))
                .When(() => m.MissionCase == 9, () =>
                {
                    // The pistol comes equipped with 100 rounds, so the held Attack fires straight
                    // away.
                    Play.Player.Weapons.Give(WeaponHash.Pistol, 100, true, true);
                    // ToHeading of the vector from player to lock turns the player to face it
                    // horizontally; Attack then stays held across frames until case 10.
                    Play.Player.Heading = Vector3.ToHeading(WarehouseLock - Play.Player.Position);
                    StandIn.Hold(Control.Attack, true);
                })
                .When(() => m.MissionCase == 10, () =>
                {
                    // Attack must be released here, or the hold would keep firing through the
                    // drive and every later step.
                    StandIn.Hold(Control.Attack, false);
                    Play.Player.SetIntoVehicle(m.missionVehicle, VehicleSeat.Driver);
                });
        }

        [Fact]
        public void BusinessMission06_SubHackedAndWarehouseCarDelivered_PaysTheTake()
        {
            using (Play play = new Play(Play.Owned(), StartMoney))
            {
                var m = play.StartBusinessMission<BusinessMission06>(SeedBm06);
                BoardSubAndReachServer(play, m);
                HackServer(play, m);
                RaidWarehouse(play, m);
                play.When(() => m.MissionCase == 11, () => Play.GoTo(Play.GarageDropOff));
                // Waits, with a limit of 6000, for the mission to clear itself from
                // Story.ActiveMission after the sale.
                play.RunUntil(() => Story.ActiveMission == null, 6000);

                // The expected payout is the player's half of the vehicle's value with nothing
                // taken off, so money must rise by exactly that.
                int take = Play.PlayersHalf(m.VehicleData);
                Assert.True(m.Complete);
                Assert.False(m.Failed);
                Assert.Equal(StartMoney + take, Game.Player.Money);
                Assert.True(play.Printed("[notification] The Gooch |  | Got it. Leave the sub whilst I look for the car."));
                Assert.True(play.Printed("[subtitle] Shoot the ~r~Door's Lock.~w~"));
                Assert.True(play.Printed("[shard] ~w~Vehicle Sold~w~ / " + m.VehicleData.Name));
                // #,### groups thousands, so a take of 1250000 must print as $1,250,000.
                Assert.True(play.Printed("Your Final Take: $" + take.ToString("#,###")));
                // Completion must drop the mission's references to the sub and the stolen car.
                Assert.Null(m.KosSub);
                Assert.Null(m.missionVehicle);
            }
        }

        [Fact]
        public void BusinessMission06_CarWreckedOnTheWayToTheGarage_FailsAndCleansUp()
        {
            using (Play play = new Play(Play.Owned(), StartMoney))
            {
                var m = play.StartBusinessMission<BusinessMission06>(SeedBm06);
                // Held outside the mission so the wreck can still be checked after the mission has
                // dropped its own reference.
                Vehicle car = null;
                BoardSubAndReachServer(play, m);
                HackServer(play, m);
                RaidWarehouse(play, m);
                // The car is wrecked only at case 11, after the warehouse part, on the way to the
                // garage.
                play.When(() => m.MissionCase == 11, () => { car = m.missionVehicle; car.Health = 0; });
                play.RunUntil(() => Story.ActiveMission == null, 6000);

                Assert.True(m.Failed);
                Assert.True(play.Printed("[shard] VEHICLE IMPORT FAILED / The " + m.VehicleData.Name + " was Destroyed."));
                Assert.False(play.Printed("Vehicle Sold"));
                // Failure pays nothing, so money stays at the start amount.
                Assert.Equal(StartMoney, Game.Player.Money);
                Assert.False(car.Exists());
                Assert.Null(m.Warehouse);
                Assert.Empty(m.Guards);
                // Failure cleanup must leave the player within one unit of the warehouse exterior
                // picked by RandomLocation, with the warehouse and its guards gone.
                Assert.True(Play.Player.Position.DistanceTo(new Vector3(m.WarehouseExtLocations[m.RandomLocation].X, m.WarehouseExtLocations[m.RandomLocation].Y, m.WarehouseExtLocations[m.RandomLocation].Z)) < 1f);
            }
        }

        [Fact]
        public void ServerLaptop_HackOutOfLives_ClosesWithoutTheDataAndCanBeRetried()
        {
            using (Play play = new Play(Play.Owned(), StartMoney))
            {
                var m = play.StartBusinessMission<BusinessMission06>(SeedBm06);
                // Set inside the steps, because the states they record have passed by the time
                // RunUntil returns.
                bool failedScreen = false, stillInSub = false, livesBack = false;
                BoardSubAndReachServer(play, m);
                // Same first pick as HackServer, then a different pick at the first stage and at
                // HackLives 2 and 1; the test expects each of these picks to cost a life.
                play.When(() => HackScreenUp, () => Pick(83))
                    .When(() => m.Laptop.CurrentHack == 1, () => Pick(87))
                    .When(() => m.Laptop.HackLives == 2, () => Pick(87))
                    .When(() => m.Laptop.HackLives == 1, () => Pick(87))
                    .When(() => m.Laptop.CurrentHack == 100, () =>
                    {
                        // Records that the hack ended with no lives and SET_ROULETTE_OUTCOME as
                        // its last scaleform call, while the mission stayed at case 5 with no data
                        // loaded.
                        failedScreen = m.Laptop.HackLives == 0 && StandIn.ScaleformCalls.Last() == "SET_ROULETTE_OUTCOME";
                        stillInSub = m.MissionCase == 5 && !m.Laptop.Loaded && HackScreenUp;
                        // Jump leaves the failed screen; the next step expects the hack back at
                        // CurrentHack -1 with lives reset to 3.
                        StandIn.Press(Control.Jump);
                    })
                    .When(() => m.Laptop.CurrentHack == -1 && m.Laptop.HackLives == 3, () => livesBack = true);
                // Registered after the failure steps, HackServer then completes the retried hack,
                // so the data loads and the mission reaches case 6.
                HackServer(play, m);
                play.RunUntil(() => m.MissionCase == 6, 3000);

                Assert.True(failedScreen);
                Assert.True(stillInSub);
                Assert.True(livesBack);
                Assert.True(m.Laptop.Loaded);
                Assert.True(play.Printed("[notification] The Gooch |  | Got it. Leave the sub whilst I look for the car."));
            }
        }

        [Fact]
        public void BusinessMission07_BargeCarDelivered_PaysTheTake()
        {
            using (Play play = new Play(Play.Owned(), StartMoney))
            {
                var m = play.StartBusinessMission<BusinessMission07>(SeedBm07);
                List<Ped> guards = null;
                // The guards are copied while BargeArea still exists, since the list is needed
                // after the mission to check that they were removed.
                play.When(() => m.MissionCase == 2 && m.missionBlip != null, () => { guards = m.BargeArea.NPCs.ToList(); Play.GoTo(m.missionBlip.Position); })
                    .When(() => m.MissionCase == 3, () => Play.Player.SetIntoVehicle(m.missionVehicle, VehicleSeat.Driver))
                    .When(() => m.MissionCase == 4, () => Play.GoTo(Play.GarageDropOff));
                play.RunUntil(() => Story.ActiveMission == null, 3000);

                int take = Play.PlayersHalf(m.VehicleData);
                Assert.True(m.Complete);
                Assert.False(m.Failed);
                Assert.Equal(StartMoney + take, Game.Player.Money);
                Assert.True(play.Printed("[notification] The Gooch |  | Did I forget to mention the heavily armed coast guards?"));
                Assert.True(play.Printed("[shard] ~w~Vehicle Sold~w~ / " + m.VehicleData.Name));
                Assert.True(play.Printed("Your Final Take: $" + take.ToString("#,###")));
                Assert.NotEmpty(guards);
                // NotEmpty first, so the removal check cannot pass on an empty list.
                Assert.DoesNotContain(guards, g => g.Exists());
            }
        }

        [Fact]
        public void BusinessMission07_CarWreckedOnTheBarge_FailsAndCleansUp()
        {
            using (Play play = new Play(Play.Owned(), StartMoney))
            {
                var m = play.StartBusinessMission<BusinessMission07>(SeedBm07);
                Vehicle car = null;
                List<Ped> guards = null;
                play.When(() => m.MissionCase == 2 && m.missionBlip != null, () => Play.GoTo(m.missionBlip.Position))
                    .When(() => m.MissionCase == 3, () => { car = m.missionVehicle; guards = m.BargeArea.NPCs.ToList(); car.Health = 0; });
                play.RunUntil(() => Story.ActiveMission == null, 3000);

                Assert.True(m.Failed);
                Assert.True(play.Printed("[shard] VEHICLE IMPORT FAILED / The " + m.VehicleData.Name + " was Destroyed."));
                Assert.False(play.Printed("Vehicle Sold"));
                Assert.Equal(StartMoney, Game.Player.Money);
                Assert.False(car.Exists());
                Assert.DoesNotContain(guards, g => g.Exists());
                Assert.Null(m.BargeArea);
            }
        }
    }
}
