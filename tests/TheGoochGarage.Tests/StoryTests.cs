/*
 * Runs the garage story end to end through the Play helper. Each test starts Play fresh or from a
 * MainSaveData, hands it condition and action pairs with When, and steps frames with Frames or
 * RunUntil. It then checks the Story, GarageBusinessControl, PurchaseBusiness and HeistTable
 * statics, along with the save that Play.Saved returns. Together the tests fix the stage order:
 * StoryProgress is 0 while the intro runs, 1 after it, and ownership is bought while still at 1.
 * It becomes 2 once the truck setup is done and 3 after the tour.
 */
using System.IO;
using System.Linq;
using GTA;
using GTA.Math;
using GTA.Native;
using TheGoochGarage.Missions;
using TheGoochGarage.GarageBusiness;
using TheGoochGarage.GarageHeist;
using Xunit;

namespace TheGoochGarage.Tests
{
    public class StoryTests
    {
        [Fact]
        public void StartWithoutSaveCreatesItAndBeginsTheIntro()
        {
            // With no save given, the save file must already exist straight after construction,
            // before any frame has run.
            using (Play play = new Play())
            {
                Assert.True(File.Exists(Play.SavePath(play.Folder)));
                play.Frames(3);
                Assert.Equal(0, Story.StoryProgress);
                Assert.NotNull(Story.ActiveMission);
            }
        }

        [Fact]
        public void StartWithSaveRestoresStoryBusinessAndHeist()
        {
            // The asserts below expect this save to load as stage 3, with the business owned and
            // its tutorial done, and with only the second prep flag set.
            MainSaveData save = Play.Owned(prep2: true);
            using (new Play(save))
            {
                Assert.Equal(3, Story.StoryProgress);
                Assert.True(GarageBusinessControl.BusinessOwned);
                Assert.True(GarageBusinessControl.BusinessTutComplete);
                Assert.False(HeistTable.Prep1);
                Assert.True(HeistTable.Prep2);
            }
        }

        /// <summary>
        /// Destination of the intro, and close to where the setup truck is delivered.
        /// </summary>
        private static readonly Vector3 Garage = new Vector3(-1290.918f, -797.0515f, 17.59364f);
        private static readonly Vector3 NearSeller = new Vector3(-1289.5f, -795.0f, 17.59f);
        private static readonly Vector3 SetupMarker = new Vector3(1186.359f, -3250.823f, -48.99771f);
        private static readonly Vector3 TruckArea = new Vector3(494.3062f, -1509.095f, 29.28899f);
        /// <summary>
        /// Compared with the printed help text, so any change to the in-game wording, price
        /// included, must be made here as well.
        /// </summary>
        private const string PurchasePrompt = "Press ~INPUT_CONTEXT~ to Purchase The Gooch Garage. - $1,600,000";
        private const string SetupPrompt = "Press ~INPUT_CONTEXT~ to setup the Garage.";

        /// <summary>
        /// Stage 1 is the state just after the intro. The owned flag chooses between the purchase
        /// being on offer (false) and the setup marker being usable (true).
        /// </summary>
        private static MainSaveData StageOne(bool owned) => new MainSaveData { StoryProgress = 1, BusinessOwned = owned };

        /// <summary>
        /// Returns null until a Pounder2 stands within 50 units of TruckArea, so callers can poll
        /// it as a condition.
        /// </summary>
        private static Vehicle Truck() => World.GetNearbyVehicles(TruckArea, 50f, VehicleHash.Pounder2).FirstOrDefault();

        /// <summary>From the setup's start: on to the truck area, and into the truck once it stands there.</summary>
        private static void GetIntoTheTruck(Play play)
        {
            // The second step calls Truck() again in its action, because the vehicle only exists
            // once the mission has spawned it.
            play.When(() => play.Printed("Go to the ~b~Pounder's Position."), () => Play.GoTo(TruckArea))
                .When(() => Truck() != null, () => Play.Player.SetIntoVehicle(Truck(), VehicleSeat.Driver));
        }

        [Fact]
        public void APlayerKilledDuringTheSetupIsPutBackBesideTheTruckAndTheSetupGoesOn()
        {
            // The player is moved to the origin before dying, so ending up near the truck
            // afterwards can only come from the respawn handling.
            using (Play play = new Play(StageOne(owned: true)))
            {
                play.UseAt(SetupMarker, SetupPrompt);
                play.When(() => play.Printed("Go to the ~b~Pounder's Position."), () => Play.GoTo(TruckArea));
                play.RunUntil(() => Truck() != null, 2000);
                Play.GoTo(0f, 0f, 0f);
                Play.Player.Kill();
                play.Frames(2);

                Assert.False(Play.Player.IsDead);
                Assert.True(Play.Player.Position.DistanceTo(Truck().Position) < 1f);
                // The mission is still the setup mission, so death during it neither fails nor
                // ends it.
                Assert.IsType<TggGarInt>(Story.ActiveMission);
            }
        }

        [Fact]
        public void IntroRunsToCompleteAndSavesStageOne()
        {
            using (Play play = new Play())
            {
                Mission intro = null;
                // The intro is captured while active, because ActiveMission is null once it
                // completes and Complete could not be checked otherwise.
                play.When(() => Story.ActiveMission is TggInt, () => intro = Story.ActiveMission)
                    .When(() => play.Printed("Go to the ~y~garage for sale."), () => Play.GoTo(Garage));
                play.RunUntil(() => Story.StoryProgress == 1, 2000);

                Assert.True(play.Printed("[shard] THE GOOCH GARAGE / A garage is up for sale."));
                Assert.True(intro.Complete);
                Assert.Null(Story.ActiveMission);
                Assert.Equal(1, Play.Saved().StoryProgress);
                Assert.False(Play.Saved().BusinessOwned);
            }
        }

        [Fact]
        public void BuyingTheGarageTakesThePricePlaysTheSceneAndSavesOwnership()
        {
            // Starting cash of 2,000,000 less the 1,600,000 price leaves the 400,000 that is
            // asserted at the end.
            using (Play play = new Play(StageOne(false), 2000000))
            {
                play.Frames(5);
                Assert.True(PurchaseBusiness.BusinessBlip.Position.DistanceTo(Garage) < 5f);
                Assert.True(PurchaseBusiness.BusinessBlipDollar.Exists());
                // No seller exists before the prompt is used; it is only created for the purchase
                // scene.
                Assert.Null(PurchaseBusiness.BusinessSeller);

                play.UseAt(NearSeller, PurchasePrompt);
                bool sceneShown = false;
                // Records whether a scripted camera rendered at any frame, since by the end no
                // camera is rendering.
                play.When(() => World.RenderingCamera != null, () => sceneShown = true);
                play.RunUntil(() => PurchaseBusiness.BusinessSeller != null, 100);
                // Held now so its removal can still be checked after PurchaseBusiness has let go
                // of it.
                Ped seller = PurchaseBusiness.BusinessSeller;

                play.RunUntil(() => GarageBusinessControl.BusinessOwned, 1000);

                Assert.True(sceneShown);
                Assert.Equal(400000, Game.Player.Money);
                Assert.False(seller.Exists());
                Assert.Null(PurchaseBusiness.BusinessBlip);
                // After the scene the player is placed inside the interior, a short way from
                // SetupMarker.
                Assert.True(Play.Player.Position.DistanceTo(new Vector3(1209.969f, -3252.561f, -49.99777f)) < 1f);
                Assert.Null(World.RenderingCamera);
                Assert.True(Play.Saved().BusinessOwned);
                // Buying sets ownership but leaves the story at stage 1; the setup mission is what
                // advances it.
                Assert.Equal(1, Play.Saved().StoryProgress);
            }
        }

        [Fact]
        public void GarageSetupDeliversTheTruckAndSavesStageTwo()
        {
            using (Play play = new Play(StageOne(true)))
            {
                play.UseAt(SetupMarker, SetupPrompt);
                GetIntoTheTruck(play);
                // The drop-off point lies a few units from Garage.
                play.When(() => play.Printed("Deliver the ~b~Garage Gear."), () => Play.GoTo(-1294.2f, -800.0f, 17.6f));
                play.RunUntil(() => Story.StoryProgress == 2, 6000);

                Assert.True(play.Printed("[shard] GARAGE SETUP COMPLETE / Garage Gear Delivered."));
                Assert.Null(Story.ActiveMission);
                // The completed setup sets the tutorial flag in memory as well as in the save.
                Assert.True(GarageBusinessControl.BusinessTutComplete);
                Assert.Equal(2, Play.Saved().StoryProgress);
                Assert.True(Play.Saved().BusinessTutComplete);
            }
        }

        [Fact]
        public void TourPlaysFiveShotsSavesStageThreeAndHandsBackControl()
        {
            using (Play play = new Play(new MainSaveData { StoryProgress = 2, BusinessOwned = true, BusinessTutComplete = true }))
            {
                bool? controlDuringTour = null;
                // Reads the control state on the first frame the second tour camera exists. The
                // nullable stays null if that camera never appears.
                play.When(() => Story.CutsceneCam2 != null, () => controlDuringTour = Function.Call<bool>(Hash.IS_PLAYER_CONTROL_ON, Game.Player));
                play.RunUntil(() => Story.StoryProgress == 3, 2000);

                string[] texts =
                {
                    "Welcome to the Gooch Garage.",
                    "run a side project for the gooch.",
                    "Visit the planning table to view your progress on the gooch's side hustle.",
                    "the gooch and vivian can help you with that aswell.",
                    "select a vehicle you'd like to 'Import', and then go out and get it for profits.",
                };
                Assert.All(texts, t => Assert.True(play.Printed(t), t));
                Assert.Equal(3, Play.Saved().StoryProgress);
                // Control is off during the tour and back on afterwards, with the player visible
                // and no camera left.
                Assert.False(controlDuringTour);
                Assert.True(Function.Call<bool>(Hash.IS_PLAYER_CONTROL_ON, Game.Player));
                Assert.True(Play.Player.IsVisible);
                Assert.Null(Story.CutsceneCam);
                Assert.Null(World.RenderingCamera);
            }
        }

        [Fact]
        public void UnloadEndsTheActiveMissionAndRemovesWhatItMade()
        {
            using (Play play = new Play(StageOne(true)))
            {
                play.UseAt(SetupMarker, SetupPrompt);
                GetIntoTheTruck(play);
                play.RunUntil(() => play.Printed("Deliver the ~b~Garage Gear."), 6000);
                // The truck, both blips and the mission are captured before the unload, because
                // afterwards Truck() and the statics can no longer reach them.
                Vehicle truck = Truck();
                Blip truckBlip = truck.AttachedBlip;
                Blip garageBlip = GarageBusinessControl.BusinessBlip;
                Mission mission = Story.ActiveMission;
                // The setup allows no wanted level while active; after the unload the limit is
                // back at 5.
                Assert.Equal(0, mission.MaxWantedLevel);

                StandIn.AbortScripts();

                Assert.False(truck.Exists());
                Assert.False(truckBlip.Exists());
                Assert.False(garageBlip.Exists());
                Assert.Equal(5, mission.MaxWantedLevel);
                // Unloading ends the mission without counting it as complete.
                Assert.False(mission.Complete);
            }

            // Unloaded in the middle of the tour: its cameras go, and the tour is still to come on the next start.
            using (Play play = new Play(new MainSaveData { StoryProgress = 2, BusinessOwned = true, BusinessTutComplete = true }))
            {
                Camera[] cameras = null;
                // Aborts from inside the action on the frame the third tour line prints. That is
                // mid-tour, with both cameras in use.
                play.When(() => play.Printed("Visit the planning table"), () =>
                {
                    cameras = new[] { Story.CutsceneCam, Story.CutsceneCam2 };
                    StandIn.AbortScripts();
                });
                play.RunUntil(() => cameras != null, 2000);
                // Extra frames show that no later tour line prints and that the save stays at
                // stage 2, so the tour runs again on the next start.
                play.Frames(5);

                Assert.All(cameras, c => Assert.False(c.Exists()));
                Assert.Null(World.RenderingCamera);
                Assert.False(play.Printed("Or if you actually want to run the business"));
                Assert.Equal(2, Play.Saved().StoryProgress);
            }
        }

        [Fact]
        public void RestartResumesFromTheSavedStage()
        {
            MainSaveData afterIntro, afterPurchase;
            // Three runs are chained, each loading the previous run's save, to check that a
            // restart resumes instead of replaying.
            using (Play play = new Play())
            {
                play.When(() => play.Printed("Go to the ~y~garage for sale."), () => Play.GoTo(Garage));
                play.RunUntil(() => Story.StoryProgress == 1, 2000);
                afterIntro = Play.Saved();
            }
            using (Play play = new Play(afterIntro))
            {
                play.UseAt(NearSeller, PurchasePrompt);
                play.RunUntil(() => GarageBusinessControl.BusinessOwned, 1000);
                // The intro shard must not reappear after resuming at stage 1.
                Assert.False(play.Printed("THE GOOCH GARAGE / A garage is up for sale."));
                afterPurchase = Play.Saved();
            }
            using (Play play = new Play(afterPurchase))
            {
                // The player is moved to the seller's spot, so that an offer still on sale would
                // show a seller or prompt within 30 frames.
                play.When(() => true, () => Play.GoTo(NearSeller));
                play.Frames(30);
                Assert.Null(PurchaseBusiness.BusinessSeller);
                Assert.False(play.Printed(PurchasePrompt));

                play.UseAt(SetupMarker, SetupPrompt);
                play.RunUntil(() => Story.ActiveMission is TggGarInt, 100);
                // Starting the setup mission does not advance the story; only its completion does.
                Assert.Equal(1, Story.StoryProgress);
            }
        }

        [Fact]
        public void DestroyedTruckFailsTheSetupKeepsStageOneAndTheMarkerOffersItAgain()
        {
            using (Play play = new Play(StageOne(true)))
            {
                play.UseAt(SetupMarker, SetupPrompt);
                GetIntoTheTruck(play);
                // The truck is destroyed as soon as the delivery step begins, by setting its
                // health to zero.
                play.When(() => play.Printed("Deliver the ~b~Garage Gear."), () => Play.Player.CurrentVehicle.Health = 0);
                // Waits for both the fail text and the cleared mission, so the checks below see
                // the state after failure handling.
                play.RunUntil(() => play.Printed("GARAGE SETUP FAILED") && Story.ActiveMission == null, 6000);

                Assert.True(play.Printed("[shard] GARAGE SETUP FAILED / The Garage Gear was Destroyed."));
                // Failure leaves the stage at 1 both in memory and in the save, so the setup can
                // be retried.
                Assert.Equal(1, Story.StoryProgress);
                Assert.Equal(1, Play.Saved().StoryProgress);
                Assert.False(GarageBusinessControl.BusinessTutComplete);

                // The player leaves the wrecked truck first, then waits until out of any vehicle,
                // and only then uses the marker again to retry.
                play.When(() => true, () => Play.Player.Task.LeaveVehicle())
                    .When(() => Play.Player.CurrentVehicle == null, () => { })
                    .UseAt(SetupMarker, SetupPrompt);
                play.RunUntil(() => Story.ActiveMission is TggGarInt, 100);
            }
        }

        [Fact]
        public void PurchaseChargesOnlyStoryCharactersAndRefusesThoseWhoCannotPay()
        {
            // 1,000,000 is below the 1,600,000 price, so the purchase is refused and cash, blip
            // and save stay unchanged.
            using (Play play = new Play(StageOne(false), 1000000))
            {
                play.UseAt(NearSeller, PurchasePrompt);
                play.RunUntil(() => play.Printed("[notification] Not Enough Cash."), 100);
                play.Frames(10);
                Assert.False(GarageBusinessControl.BusinessOwned);
                Assert.Equal(1000000, Game.Player.Money);
                Assert.NotNull(PurchaseBusiness.BusinessBlip);
                Assert.False(Play.Saved().BusinessOwned);

                // Another character model than Michael, Franklin or Trevor takes the garage for nothing.
                Function.Call(Hash.SET_PLAYER_MODEL, Game.Player, PedHash.FreemodeMale01);
                // After the model change, pressing Context again makes the purchase go through,
                // and cash is still 1,000,000.
                StandIn.Press(Control.Context);
                play.RunUntil(() => GarageBusinessControl.BusinessOwned, 1000);
                Assert.Equal(1000000, Game.Player.Money);
                Assert.True(Play.Saved().BusinessOwned);
            }
        }
    }
}
