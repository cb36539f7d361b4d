/*
 * Plays the heist finale from the table, starting from a save with all three preps done and 1000
 * dollars. It runs once through to a pass and once to a fail, by wrecking the first vehicle.
 * Player actions are queued as steps, each firing once its prompt appears in output printed after
 * the previous step ran. The RunUntil calls that follow work through those steps. The asserts
 * compare the shard lines printed, the money, and the preps both in memory and in the save file.
 */
using System;
using System.Linq;
using GTA;
using GTA.Native;
using TheGoochGarage.GarageHeist;
using TheGoochGarage.GarageHeist.Missions;
using Xunit;

namespace TheGoochGarage.Tests
{
    /// <summary>The heist finale (board entry 104, "The Podium Gift Lift"), started from the planning table in the garage.</summary>
    public class HeistFinaleTests
    {
        /// <summary>
        /// Reads IS_PLAYER_CONTROL_ON for player 0. The pass test watches it go off and back on
        /// around the first card insert.
        /// </summary>
        private static bool PlayerHasControl => Function.Call<bool>(Hash.IS_PLAYER_CONTROL_ON, 0);

        /// <summary>
        /// Gives the vehicle within 60 units that is closest to the player; First throws when none
        /// is in range.
        /// </summary>
        private static Vehicle NearestVehicle => World.GetNearbyVehicles(Play.Player, 60f).OrderBy(v => v.Position.DistanceTo(Play.Player.Position)).First();

        /// <summary>Player steps that each wait for a line shown since the step before.</summary>
        private sealed class Steps
        {
            private readonly Play play;
            /// <summary>
            /// Output length at the moment the last step ran; WhenShown ignores any text before it.
            /// </summary>
            private int mark;

            public Steps(Play play) { this.play = play; }

            public Steps When(Func<bool> when, Action act)
            {
                // Recording the output length after act runs means the next WhenShown only matches
                // text printed later. Example: "insert the access card" is printed at the first
                // door, and without the mark the second step waiting on it would fire at once on
                // that old line.
                play.When(when, () => { act(); mark = play.Output.ToString().Length; });
                return this;
            }

            public Steps WhenShown(string text, Action act) =>
                When(() => play.Output.ToString().IndexOf(text, mark, StringComparison.Ordinal) >= 0, act);
        }

        [Fact]
        public void FinaleFromTheTablePassesWithTheTakeAndResetsThePreps()
        {
            using (Play play = new Play(Play.Owned(prep1: true, prep2: true, prep3: true), 1000))
            {
                // PickOnTable only queues its steps; nothing runs until a RunUntil below drives
                // frames.
                play.PickOnTable(104);
                new Steps(play).WhenShown("Enter the back of the ~b~Post Op Van", () => { Play.GoTo(-1276.5f, -818f, 16.6f); StandIn.Press(Control.Enter); })
                    .WhenShown("Go to the ~y~Service Room", () => Play.GoTo(2493.809f, -267.1508f, -39.12287f))
                    .WhenShown("Open the storage facility", () => Play.GoTo(824.6f, -2211f, -49.7f))
                    .WhenShown("insert the access card", () => StandIn.Press(Control.Context))
                    .When(() => !PlayerHasControl, () => { })
                    .When(() => PlayerHasControl, () => Play.GoTo(824.6f, -2248f, -49.7f))
                    .WhenShown("insert the access card", () => StandIn.Press(Control.Context))
                    .WhenShown("Enter the ~b~DR1", () => Play.Player.SetIntoVehicle(NearestVehicle, VehicleSeat.Driver))
                    .WhenShown("Exit the ~y~Storage", () => Play.GoTo(956.8093f, -2335.308f, -48.99962f))
                    .WhenShown("Deliver the ~b~DR1", () => Play.GoTo(Play.GarageDropOff));

                // Each RunUntil sets its own frame budget: up to 2000 frames for the finale to
                // start, then up to 20000 for it to end.
                play.RunUntil(() => Story.ActiveMission is HeistMission104, 2000);
                play.RunUntil(() => Story.ActiveMission == null, 20000);

                Assert.True(play.Printed("[shard] ~w~HEIST PASSED~w~ / The Podium Gift Lift"));
                Assert.True(play.Printed("Your Final Take: $1,358,800"));
                // The starting 1000 plus the take of 1,358,800 gives 1,359,800.
                Assert.Equal(1000 + 1358800, Game.Player.Money);
                // Passing clears all three preps, both in HeistTable and in the save file. Story
                // progress stays at the 3 the save started with.
                Assert.False(HeistTable.Prep1 || HeistTable.Prep2 || HeistTable.Prep3);
                MainSaveData saved = Play.Saved();
                Assert.False(saved.Prep1 || saved.Prep2 || saved.Prep3);
                Assert.Equal(3, saved.StoryProgress);
            }
        }

        [Fact]
        public void WreckedPostOpVanFailsTheFinaleAndKeepsThePreps()
        {
            using (Play play = new Play(Play.Owned(prep1: true, prep2: true, prep3: true), 1000))
            {
                play.PickOnTable(104);
                // As soon as the van prompt shows, the nearest vehicle's health is set to 0,
                // before the player ever enters it.
                new Steps(play).WhenShown("Enter the back of the ~b~Post Op Van", () => NearestVehicle.Health = 0);

                play.RunUntil(() => Story.ActiveMission is HeistMission104, 2000);
                play.RunUntil(() => Story.ActiveMission == null, 5000);
                // the fail screen fades out and the player is brought back into the garage
                play.RunUntil(() => Play.Player.Position.DistanceTo(Play.GarageInside) < 2f, 1000);

                Assert.True(play.Printed("[shard] THE PODIUM GIFT LIFT / The Post Op Van Was Destroyed"));
                Assert.False(play.Printed("HEIST PASSED"));
                // Money stays at the starting 1000, and every prep stays set in memory and in the
                // save.
                Assert.Equal(1000, Game.Player.Money);
                MainSaveData saved = Play.Saved();
                Assert.True(HeistTable.Prep1 && HeistTable.Prep2 && HeistTable.Prep3);
                Assert.True(saved.Prep1 && saved.Prep2 && saved.Prep3);
            }
        }
    }
}
