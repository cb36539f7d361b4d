/*
 * Plays business missions 08, 09 and 10 from start to finish, with blocking RunUntil waits between
 * the player's moves. Each test records the player's money after the mission starts, then checks
 * payout, failure text and cleanup. Two frame listeners act as the player at the minigames.
 * HackPlayer reads the BruteForce.exe lines in the printed output and turns each letter column,
 * while CircuitPlayer reads the Circuit Breaker lines and presses each board's listed turns. Both
 * subscribe to StandIn.Frame when built and must be disposed, which the using blocks do, so their
 * presses end with the test.
 */
using System;
using System.Linq;
using GTA;
using GTA.Math;
using TheGoochGarage.GarageBusiness;
using TheGoochGarage.GarageBusiness.Missions;
using Xunit;

namespace TheGoochGarage.Tests
{
    /// <summary>Business missions 8 (archive warehouse laptop hack, Avenger outpost), 9 (arcade basement wall
    /// bomb) and 10 (security panel circuit breaker, tower garage), each started from the business computer.</summary>
    public class BusinessMission08To10Tests
    {
        // Seeds of the game's random generator for which BusinessComputer.StartRandomMission picks the mission.
        private const int Seed08 = 2, Seed09 = 4, Seed10 = 8;

        /// <summary>
        /// Uses the default starting money, so tests read the balance after StartBusinessMission
        /// instead of assuming one.
        /// </summary>
        private static Play NewPlay() => new Play(Play.Owned());

        private static void KillGuardsAround(float radius)
        {
            // Kills every ped within the radius of the player, guard or not, so the waits on the
            // next mission case can pass.
            foreach (Ped guard in World.GetNearbyPeds(Play.Player, radius))
            {
                guard.Kill();
            }
        }

        /// <summary>Drives the car to the Gooch Garage and waits for the mission to end.</summary>
        private static void Deliver(Play play)
        {
            Play.GoTo(Play.GarageDropOff);
            play.RunUntil(() => Story.ActiveMission == null, 1000);
        }

        /// <summary>
        /// The payout with damage taken off: a player's half of 50000 and a DamagedValue of 2000
        /// give 48000.
        /// </summary>
        private static int Take(VehicleComputerData car) => Play.PlayersHalf(car) - car.DamagedValue;

        private static int IndexOf(Play play, string text)
        {
            // Ordinal search of all output so far; asserting a match keeps -1 out of the callers'
            // before/after comparisons.
            int i = play.Output.ToString().IndexOf(text, StringComparison.Ordinal);
            Assert.True(i >= 0, "not printed: " + text);
            return i;
        }

        /// <summary>The player at the laptop: reads the BruteForce.exe lines and turns each column to its letter
        /// (having first locked `wrong` wrong letters). One press every other frame.</summary>
        private sealed class HackPlayer : IDisposable
        {
            private readonly Play play;
            /// <summary>
            /// pause counts frames still to skip after a press; wrong counts the wrong letters
            /// still to lock.
            /// </summary>
            private int wrong, pause;
            /// <summary>
            /// Last target letter read, kept across frames because a column line may lack the
            /// wanted part.
            /// </summary>
            private char wanted;

            public HackPlayer(Play play, int wrong = 0)
            {
                this.play = play;
                this.wrong = wrong;
                // From here the listener runs on every frame until Dispose removes it.
                StandIn.Frame += OnFrame;
            }

            public void Dispose() => StandIn.Frame -= OnFrame;

            private void OnFrame()
            {
                // Press sets pause to 1, so the next frame sees 1 and skips, and the one after
                // sees 0 and acts: at most one press every other frame. Idle frames push pause
                // below zero, which still acts.
                if (pause-- > 0)
                {
                    return;
                }
                // Only the latest desktop or hack line counts, so the player reacts to the
                // screen's current state; nothing printed yet means nothing to do.
                string line = play.Output.ToString().Split('\n').Select(l => l.Trim()).LastOrDefault(l => l.StartsWith("[text] Desktop |") || l.StartsWith("[text] BruteForce.exe |"));
                if (line == null)
                {
                    return;
                }
                if (line.StartsWith("[text] Desktop |"))
                {
                    Press(Control.FrontendAccept);
                    return;
                }
                // Lines without a column, such as PASSED or a failure, get no press.
                if (!line.Contains("| column "))
                {
                    return;
                }
                // "(wanted '" is 9 characters long, so w + 9 is the letter inside the quotes;
                // "shows '" below works the same way with 7.
                int w = line.IndexOf("(wanted '");
                if (w >= 0)
                {
                    wanted = line[w + 9];
                }
                char shown = line[line.IndexOf("shows '") + 7];
                // While wrong letters remain, any letter shown that is not the wanted one is
                // locked at once, spending one of them.
                if (wrong > 0 && shown != wanted)
                {
                    wrong--;
                    Press(Control.FrontendAccept);
                    return;
                }
                // Forward distance from the shown letter to the wanted one, wrapped to 0..25; the
                // +26 stops C#'s % from returning a negative. Wanted 'C' over shown 'Y' gives (67
                // - 89 + 26) % 26 = 4, so Up; wanted 'A' over 'C' gives 24, over 13, so Down; 0
                // locks the letter.
                int up = (wanted - shown + 26) % 26;
                Press(up == 0 ? Control.FrontendAccept : up <= 13 ? Control.FrontendUp : Control.FrontendDown);
            }

            private void Press(Control c)
            {
                StandIn.Press(c);
                // Skips the next frame so the screen can print its reaction before the next read.
                pause = 1;
            }
        }

        /// <summary>The player at the circuit board: when a board starts (the screen shows the line's head again),
        /// and after each turn the screen shows, presses the board's next turn (the line keeps a pressed direction
        /// until that way is open).</summary>
        private sealed class CircuitPlayer : IDisposable
        {
            /// <summary>
            /// One row per board, picked by the board digit minus one; each row lists that board's
            /// turns in the order they are pressed.
            /// </summary>
            private static readonly Control[][] Turns =
            {
                new[] { Control.FrontendDown, Control.FrontendRight },
                new[] { Control.FrontendDown, Control.FrontendRight, Control.FrontendDown, Control.FrontendRight },
                new[] { Control.FrontendDown, Control.FrontendRight, Control.FrontendUp, Control.FrontendRight },
            };
            private readonly Play play;
            /// <summary>
            /// Key of the last press, as run start and turn count, so a turn is not pressed again
            /// before the screen shows it.
            /// </summary>
            private string done = "";

            public CircuitPlayer(Play play)
            {
                this.play = play;
                StandIn.Frame += OnFrame;
            }

            public void Dispose() => StandIn.Frame -= OnFrame;

            private void OnFrame()
            {
                string[] lines = play.Output.ToString().Split('\n').Select(l => l.Trim()).Where(l => l.StartsWith("[text] Circuit Breaker |")).ToArray();
                // Start of the latest run of heading lines, meaning a heading line whose previous
                // line has none; DefaultIfEmpty(-1).Last() yields -1 when no board has started.
                int start = Enumerable.Range(0, lines.Length).Where(i => lines[i].Contains(" heading ") && (i == 0 || !lines[i - 1].Contains(" heading "))).DefaultIfEmpty(-1).Last();
                if (start < 0)
                {
                    return;
                }
                // The single digit after the prefix, less '1', gives the row in Turns, so board 1
                // is row 0.
                int board = lines[start]["[text] Circuit Breaker | board ".Length] - '1';
                // Turns made so far: the heading lines after the start whose heading differs from
                // the line before.
                int turned = Enumerable.Range(start + 1, lines.Length - start - 1).Count(i => lines[i].Contains(" heading ") && Heading(lines[i]) != Heading(lines[i - 1]));
                string key = start + "/" + turned;
                // Waits when the board's turns are all pressed or this turn is already pressed.
                // Example: board 2 with two turns shown presses Turns[1][2], Down.
                if (turned >= Turns[board].Length || key == done)
                {
                    return;
                }
                done = key;
                StandIn.Press(Turns[board][turned]);
            }

            /// <summary>
            /// The word after " heading ", which is 9 characters long, up to the next space.
            /// </summary>
            private static string Heading(string line) => line.Substring(line.IndexOf(" heading ") + 9).Split(' ')[0];
        }

        // ---- mission 8 ----

        /// <summary>Warehouse door, guards down, to the laptop desk, Context (the hack opens).</summary>
        private static void ToLaptop(Play play, BusinessMission08 m)
        {
            // Each wait has its own frame limit; the blip must exist because the next line reads
            // its position.
            play.RunUntil(() => m.MissionCase == 1 && m.missionBlip != null, 1000);
            Play.GoTo(m.missionBlip.Position);
            play.RunUntil(() => m.MissionCase == 3, 2000);
            // Kills everyone within 50 of the player, which the wait for case 4 relies on.
            KillGuardsAround(50f);
            play.RunUntil(() => m.MissionCase == 4, 500);
            Play.GoTo(1049.007f, -3100.622f, -38.9999f);
            play.RunUntil(() => m.MissionCase == 5, 500);
            StandIn.Press(Control.Context);
        }

        /// <summary>Out of the warehouse to the Avenger outpost, guards down.</summary>
        private static void ToOutpost(Play play, BusinessMission08 m)
        {
            // First the warehouse exit, which must bring case 7 with a blip, then the outpost
            // position, then the guards there.
            Play.GoTo(1072.676f, -3102.636f, -39.99992f);
            play.RunUntil(() => m.MissionCase == 7 && m.missionBlip != null, 3000);
            Play.GoTo(1100f, -3280f, 6f);
            play.RunUntil(() => m.MissionCase == 8, 500);
            KillGuardsAround(100f);
            play.RunUntil(() => m.MissionCase == 9, 500);
        }

        [Fact]
        public void Mission08_HackTheArchiveLaptopTakeTheCarOutOfTheAvengerAndDeliverIt()
        {
            // The HackPlayer is built before the mission starts, so it already listens when the
            // laptop screen opens.
            using (Play play = NewPlay())
            using (new HackPlayer(play))
            {
                var m = play.StartBusinessMission<BusinessMission08>(Seed08);
                int money = Game.Player.Money;
                ToLaptop(play, m);
                // Waits for the hack to pass and the mission to reach case 6.
                play.RunUntil(() => m.MissionCase == 6, 3000);
                ToOutpost(play, m);

                Vehicle avenger = m.AvengerOutpost.Vehs[0];
                // In the Avenger's driver seat, Context must bring case 10 before the car can be
                // taken.
                Play.Player.SetIntoVehicle(avenger, VehicleSeat.Driver);
                StandIn.Press(Control.Context);
                play.RunUntil(() => m.MissionCase == 10, 3000);
                Play.Player.SetIntoVehicle(m.missionVehicle, VehicleSeat.Driver);
                play.RunUntil(() => m.MissionCase == 11, 500);
                Deliver(play);

                Assert.True(m.Complete);
                Assert.False(m.Failed);
                // The payout is the player's half less the car's damage.
                Assert.Equal(money + Take(m.VehicleData), Game.Player.Money);
                Assert.True(play.Printed("[text] BruteForce.exe | PASSED"));
                // The trailing " |" makes the name match in full and not just a prefix of a longer
                // name.
                Assert.True(play.Printed($"[shard] ~w~Vehicle Sold~w~ / {m.VehicleData.Name} |"));
                Assert.True(play.Printed($"Your Final Take: ${Take(m.VehicleData):#,###}"));
                Assert.Null(m.missionVehicle);
            }
        }

        [Fact]
        public void Mission08_DestroyedAvengerFailsTheImportAndCleansUp()
        {
            using (Play play = NewPlay())
            using (new HackPlayer(play))
            {
                var m = play.StartBusinessMission<BusinessMission08>(Seed08);
                int money = Game.Player.Money;
                ToLaptop(play, m);
                play.RunUntil(() => m.MissionCase == 6, 3000);
                ToOutpost(play, m);

                Vehicle avenger = m.AvengerOutpost.Vehs[0];
                // Both vehicles are captured before the failure, because cleanup nulls
                // AvengerOutpost.
                Vehicle car = m.missionVehicle;
                // Destroying the Avenger, not the car, must fail the import with the Avenger's own
                // message.
                avenger.Health = 0;
                play.RunUntil(() => Story.ActiveMission == null, 500);

                Assert.True(m.Failed);
                Assert.True(play.Printed("[shard] VEHICLE IMPORT FAILED / The Avenger Was Destroyed."));
                Assert.Equal(money, Game.Player.Money);
                Assert.False(avenger.Exists());
                Assert.False(car.Exists());
                Assert.Null(m.AvengerOutpost);
            }
        }

        [Fact]
        public void Mission08_LaptopHackFailedOnWrongLettersRestartsAndTheMissionWaitsForItsPass()
        {
            using (Play play = NewPlay())
            using (new HackPlayer(play, wrong: 3))
            {
                var m = play.StartBusinessMission<BusinessMission08>(Seed08);
                ToLaptop(play, m);
                // Runs until the mission's next objective appears, which comes after the restarted
                // hack passes.
                play.RunUntil(() => play.Printed("Leave the ~y~Warehouse."), 5000);

                // three wrong letters: the lives shown go 3, 2, 1 before the failure and stay 3 after the restart
                string[] hack = play.Output.ToString().Split('\n').Where(l => l.StartsWith("[text] BruteForce.exe |")).ToArray();
                // Index within the hack lines, not the whole output. Split('|')[2] is the field
                // after the column part, where the lives are printed.
                int shownFailed = Array.FindIndex(hack, l => l.StartsWith("[text] BruteForce.exe | FAILED: no lives left"));
                Assert.Equal(new[] { "3 lives", "2 lives", "1 lives" }, hack.Take(shownFailed).Select(l => l.Split('|')[2].Trim()).Distinct());
                Assert.All(hack.Skip(shownFailed + 1).Where(l => l.Contains("| column ")), l => Assert.Contains("| 3 lives |", l));
                int failed = IndexOf(play, "[text] BruteForce.exe | FAILED: no lives left");
                // Searched from the failure onwards, so only a column 1 shown after the failure
                // counts as the restart.
                int restart = play.Output.ToString().IndexOf("[text] BruteForce.exe | column 1/", failed, StringComparison.Ordinal);
                int passed = IndexOf(play, "[text] BruteForce.exe | PASSED");
                int next = IndexOf(play, "Leave the ~y~Warehouse.");
                Assert.True(failed < restart && restart < passed && passed < next);
                // A failed hack does not fail the mission.
                Assert.False(m.Failed);
            }
        }

        // ---- mission 9 ----

        /// <summary>Arcade door, down to the basement, bomb planted and set off, into the car.</summary>
        private static void BreachTheWall(Play play, BusinessMission09 m)
        {
            play.RunUntil(() => m.MissionCase == 1 && m.missionBlip != null, 1000);
            Play.GoTo(m.missionBlip.Position);
            play.RunUntil(() => m.MissionCase == 3, 2000);
            Play.GoTo(2705f, -370f, -55f);
            play.RunUntil(() => m.MissionCase == 4, 500);
            // Plants the bomb at the wall position when its prompt shows; once the trigger prompt
            // is printed, Context sets it off.
            play.UseAt(new Vector3(2696.801f, -373.0124f, -54.78094f), "Press ~INPUT_CONTEXT~ to plant the bomb.")
                .When(() => play.Printed("to trigger the bomb."), () => StandIn.Press(Control.Context));
            // Allows up to 5000 for the blast to move the mission to case 5.
            play.RunUntil(() => m.MissionCase == 5, 5000);
            Play.Player.SetIntoVehicle(m.missionVehicle, VehicleSeat.Driver);
            play.RunUntil(() => m.MissionCase == 6, 500);
        }

        [Fact]
        public void Mission09_BlowTheArcadeWallTakeTheGetawayCarAndDeliverIt()
        {
            using (Play play = NewPlay())
            {
                var m = play.StartBusinessMission<BusinessMission09>(Seed09);
                int money = Game.Player.Money;
                BreachTheWall(play, m);
                // Drives out by the garage exit position, which must bring case 7 before delivery.
                Play.GoTo(2679.082f, -389.4421f, -55.38094f);
                play.RunUntil(() => m.MissionCase == 7, 3000);
                Deliver(play);

                Assert.True(m.Complete);
                Assert.False(m.Failed);
                Assert.Equal(money + Take(m.VehicleData), Game.Player.Money);
                Assert.True(play.Printed($"[shard] ~w~Vehicle Sold~w~ / {m.VehicleData.Name} |"));
                Assert.True(play.Printed($"Your Final Take: ${Take(m.VehicleData):#,###}"));
                // The bomb's trigger prompt must print before the exit objective.
                Assert.True(IndexOf(play, "trigger the bomb") < IndexOf(play, "Exit the ~y~Garage."));
            }
        }

        [Fact]
        public void Mission09_CarWreckedInTheBasementFailsTheImportAndCleansUp()
        {
            using (Play play = NewPlay())
            {
                var m = play.StartBusinessMission<BusinessMission09>(Seed09);
                int money = Game.Player.Money;
                BreachTheWall(play, m);

                Vehicle car = m.missionVehicle;
                // The arcade's NPCs are copied before the wreck, because cleanup nulls
                // AbandonedArcade.
                Ped[] crew = m.AbandonedArcade.NPCs.ToArray();
                car.Health = 0;
                play.RunUntil(() => Story.ActiveMission == null, 500);

                Assert.True(m.Failed);
                Assert.True(play.Printed($"[shard] VEHICLE IMPORT FAILED / The {m.VehicleData.Name} was Destroyed."));
                Assert.Equal(money, Game.Player.Money);
                Assert.False(car.Exists());
                Assert.All(crew, p => Assert.False(p.Exists()));
                Assert.Null(m.AbandonedArcade);
            }
        }

        // ---- mission 10 ----

        /// <summary>To Eclipse Towers and the security panel, Context (the circuit breaker opens).</summary>
        private static void ToPanel(Play play, BusinessMission10 m)
        {
            play.RunUntil(() => m.MissionCase == 1 && m.missionBlip != null, 1000);
            Play.GoTo(m.EclipsePos);
            play.RunUntil(() => m.MissionCase == 2 && m.missionBlip != null, 500);
            Vector3 panel = m.missionBlip.Position;
            // Stands half a unit off the panel's blip on Y before Context; the tests wait for the
            // next case themselves.
            Play.GoTo(panel.X, panel.Y - 0.5f, panel.Z);
            StandIn.Press(Control.Context);
        }

        /// <summary>Into the garage and into the car.</summary>
        private static void TakeTheCar(Play play, BusinessMission10 m)
        {
            Play.GoTo(-791.5665f, 336.8553f, 84.70052f);
            play.RunUntil(() => m.MissionCase == 4, 3000);
            Play.Player.SetIntoVehicle(m.missionVehicle, VehicleSeat.Driver);
            play.RunUntil(() => m.MissionCase == 5, 500);
        }

        [Fact]
        public void Mission10_BreakThePanelCircuitTakeTheCarFromTheGarageAndDeliverIt()
        {
            using (Play play = NewPlay())
            using (new CircuitPlayer(play))
            {
                var m = play.StartBusinessMission<BusinessMission10>(Seed10);
                int money = Game.Player.Money;
                ToPanel(play, m);
                // Case 3 comes once the circuit is done.
                play.RunUntil(() => m.MissionCase == 3, 5000);
                TakeTheCar(play, m);
                Play.GoTo(231.7426f, -1005.14f, -98.99984f);
                play.RunUntil(() => m.MissionCase == 6, 3000);
                Deliver(play);

                Assert.True(m.Complete);
                Assert.False(m.Failed);
                Assert.Equal(money + Take(m.VehicleData), Game.Player.Money);
                Assert.True(play.Printed("[text] Circuit Breaker | PASSED"));
                Assert.True(play.Printed($"[shard] ~w~Vehicle Sold~w~ / {m.VehicleData.Name} |"));
                Assert.True(play.Printed($"Your Final Take: ${Take(m.VehicleData):#,###}"));
            }
        }

        [Fact]
        public void Mission10_CircuitLostOnTheWallsStillEndsTheHackAndOpensTheGarage()
        {
            // No CircuitPlayer here, so the line runs unsteered into the walls.
            using (Play play = NewPlay())
            {
                var m = play.StartBusinessMission<BusinessMission10>(Seed10);
                ToPanel(play, m);
                play.RunUntil(() => play.Printed("Enter the ~y~Garage."), 5000);

                // three walls touched: 2 and 1 lives left after the first two, the third ends the game with none
                Assert.Equal(new[] { "2 lives", "1 lives", "0 lives" }, play.Output.ToString().Split('\n')
                    .Where(l => l.StartsWith("[text] Circuit Breaker |") && (l.Contains("the line touched a wall") || l.Contains("| FAILED")))
                    .Select(l => l.Substring(l.LastIndexOf('|') + 1).Trim()));
                // The loss must print before the garage objective.
                Assert.True(IndexOf(play, "[text] Circuit Breaker | FAILED: out of lives") < IndexOf(play, "Enter the ~y~Garage."));
                Assert.False(play.Printed("[text] Circuit Breaker | PASSED"));
                // Losing the circuit does not fail the mission.
                Assert.False(m.Failed);
            }
        }

        [Fact]
        public void Mission10_CarWreckedOnTheWayFailsTheImportAndCleansUp()
        {
            using (Play play = NewPlay())
            using (new CircuitPlayer(play))
            {
                var m = play.StartBusinessMission<BusinessMission10>(Seed10);
                int money = Game.Player.Money;
                ToPanel(play, m);
                play.RunUntil(() => m.MissionCase == 3, 5000);
                TakeTheCar(play, m);
                Play.GoTo(231.7426f, -1005.14f, -98.99984f);
                play.RunUntil(() => m.MissionCase == 6, 3000);

                // Captured before the wreck; after the failure the car must be gone and Garage
                // null.
                Vehicle car = m.missionVehicle;
                car.Health = 0;
                play.RunUntil(() => Story.ActiveMission == null, 500);

                Assert.True(m.Failed);
                Assert.True(play.Printed($"[shard] VEHICLE IMPORT FAILED / The {m.VehicleData.Name} was Destroyed."));
                Assert.Equal(money, Game.Player.Money);
                Assert.False(car.Exists());
                Assert.Null(m.Garage);
            }
        }
    }
}
