/*
 * Runs a heist mission as a state machine on MissionCase. Each case either plays a scripted scene
 * that blocks inside one call with Wait loops and then sets the next case, or checks a player
 * condition and leaves MissionCase unchanged so that it runs again on the next call. Cases 0 to 4
 * cover the intro, the van ride and the crate climb-out; 5 to 9 cover the hotel, the service room
 * and two cutscenes; 10 to 13 cover the keypad doors and the DR1 drive; and 14 covers the
 * celebration and payout. Fields such as PostOpVan, Vivian, Crate, the two cutscene cameras,
 * missionBlip and missionAudio carry entities from one case to later ones. GroupPed01 to
 * GroupPed03 are optional and are null-checked at each use.
 */
using GTA;
using GTA.Math;
using GTA.UI;
using CruelMasterMC.Common;
using CruelMasterMC.Common.CAudio;
using CruelMasterMC.Common.CCamera;
using CruelMasterMC.Common.CCutscene;
using CruelMasterMC.Common.CDEBUG;
using CruelMasterMC.Common.CEntity;
using CruelMasterMC.Common.CGraphic;
using CruelMasterMC.Common.CInterior;
using CruelMasterMC.Common.CObject;
using CruelMasterMC.Common.CPed;
using CruelMasterMC.Common.CPhysics;
using CruelMasterMC.Common.CPlayer;
using CruelMasterMC.Common.CStreaming;
using CruelMasterMC.Common.CTask;
using CruelMasterMC.Common.CVehicle;
using CruelMasterMC.Common.CWeapon;
using GTA.Native;
using TheGoochGarage.GarageBusiness;
using System.Drawing;
using System;
using System.Linq;
using System.Numerics;
using System.Runtime.CompilerServices;
using Vector3 = GTA.Math.Vector3;
using Control = GTA.Control;
using Graphics = CruelMasterMC.Common.CGraphic.Graphics;

namespace TheGoochGarage.GarageHeist.Missions
{
	public partial class HeistMission104 : Mission
	{
		/// <summary>
		/// The method is unsafe because cases 10 and 11 pass the address of a local sequence handle
		/// to native calls. The base update runs first on every call, before any case step.
		/// </summary>
		public override unsafe void UpdateMission()
		{
			base.UpdateMission();
			// Only MissionCase values 0 to 14 have a case here. Any other value passes through the
			// switch without doing anything.
			switch (MissionCase)
			{
				// Intro, run once inside one blocking call. The screen fades out over 1000 ms
				// while the heist table closes, so the setup below happens behind a black screen.
				// Wait(5000) holds that black screen before anything is moved.
				case 0:
					Screen.FadeOut(1000);

					HeistTableScaleform.DrawTableTimed(1000);

					HeistTable.ExitTable();


					// Clears the wanted level and caps it at 0 through MaxWantedLevel. In this
					// method only case 12 raises the cap again, to 5, and only when GuardsAlerted
					// is true.
					Game.Player.WantedLevel = 0;
					MaxWantedLevel = 0;
					Audio.SetAudioFlag(AudioFlags.WantedMusicDisabled, true);
					Audio.SetAudioFlag(AudioFlags.DisableFlightMusic, true);
					GangHassle(false);
					Respawn.SetRespawnStat(false);
					Audios.PlaySoundFrontend(-1, "Garage_Door_Close", "GTAO_Script_Doors_Faded_Screen_Sounds", true);
					Audios.TRIGGER_MUSIC_EVENT("MP_CHF_START");
					Audios.TRIGGER_MUSIC_EVENT("MPSUM2_EXEC_MED_INTENSITY");
					Audios.TRIGGER_MUSIC_EVENT("PROLOGUE_TEST_COLLECT_MONEY");
					Graphics.ForceGroundSnowPass(true);


					Wait(5000);

					Peds.GetPedDuffelBagOff(Game.Player.Character);

					// Player control is taken away here and is only returned near the end of this
					// case, after the reveal effect and the camera hand-back.
					Players.SetPlayerControl(false, Players.PlayerControlFlags.None);
					Players.SetPlayerPos(-1285.845f, -793.0592f, 16.59356f, 128.1608f);

					// The player stays hidden until the particle effect below starts, so the
					// opening shot shows only the crew, who are placed next.
					Game.Player.Character.IsVisible = false;

					Cameras.ResetGamplayCam();

					// If club members are alive

					if (GroupPed01 != null)
					{
						// Each crew member that is present gets its own fixed spot and heading
						// near the garage. A null member is skipped without any replacement.
						Peds.SetPedPosWithHeading(GroupPed01, new Vector3(-1290.413f, -804.0251f, 16.60213f), 357.0475f);
					}

					if (GroupPed02 != null)
					{
						Peds.SetPedPosWithHeading(GroupPed02, new Vector3(-1293.301f, -802.6045f, 16.60571f), 345.5800f);
					}

					if (GroupPed03 != null)
					{
						Peds.SetPedPosWithHeading(GroupPed03, new Vector3(-1295.757f, -799.5237f, 16.5893f), 301.9622f);
					}

					// WEAPON SHIT
					Game.Player.Character.Weapons.Select(WeaponHash.Unarmed); // Unarmed

					HudHandler.HudandRadar(false, false);

					// First camera pair: two fixed cameras, with SetCamActiveWithInterp blending
					// from CutsceneCam to CutsceneCam2 over 15000 ms. RenderScriptCams then
					// switches rendering to the script cameras with a 1000 ms ease.
					CutsceneCam = Cameras.CreateCutsceneCam();
					Cameras.SetCutsceneCam(CutsceneCam, new Vector3(-1293.102f, -812.6339f, 18.82923f), new Vector3(0.0f, 0.0f, 343.3268f), 40.0f);

					CutsceneCam2 = Cameras.CreateCutsceneCam();
					Cameras.SetCutsceneCam(CutsceneCam2, new Vector3(-1292.296f, -809.9689f, 18.53321f), new Vector3(0.0f, 0.0f, 338.7365f), 40.0f);

					Cameras.SetCamActiveWithInterp(CutsceneCam2, CutsceneCam, 15000);
					Cameras.RenderScriptCams(true, false, 1000);

					Screen.FadeIn(1000);

					Wait(1000);

					// The shard is built, shown and dropped in one step. missionShard is set back
					// to null right after Shard_In, so no later case reads it.
					missionShard = new MissionShard(false);
					missionShard.Shard_In("THE PODIUM GIFT LIFT", "Target: Declasse DR1", 0, 0.3f);
					missionShard = null;

					// The same two cameras are reused. Both are attached to the player at
					// different offsets, and a 3500 ms eased blend runs between them while the
					// hidden player walks toward the door point.
					Cameras.SetCutsceneCamAttach(CutsceneCam, Game.Player.Character, Game.Player.Character, new Vector3(1f, 1f, 0.3f), new Vector3(0f, 0f, 0f));
					Cameras.SetCutsceneCamAttach(CutsceneCam2, Game.Player.Character, Game.Player.Character, new Vector3(0.5f, 1f, 0.6f), new Vector3(0f, 0f, 0.4f));
					Cameras.SetCamActiveWithInterp(CutsceneCam2, CutsceneCam, 3500, Cameras.CamGraphType.VerySlowInSlowOut, Cameras.CamGraphType.QuadraticEaseInOut);
					Cameras.RenderScriptCams(true, false, 1000);

					Game.Player.Character.Task.GoStraightTo(new Vector3(-1288.799f, -795.0991f, 17.59267f), -1, 124.6374f);

					// Yields one frame at a time until the script audio bank has loaded. The
					// Collect sound plays only after that, and the bank is released again after
					// the reveal.
					while (!Audios.RequestScriptAudioBank("DLC_CM2022/CM2022_FREEMODE_01"))
					{
						Wait(0);
					}

					Audios.PlaySoundFrontend(-1, "Collect", "Snowmen_Colllectible_Sounds", true);

					// GameTime counts milliseconds. With GameTime at 60000, gameTimer becomes
					// 61500, and the loop yields frame by frame until 1.5 seconds have passed.
					int gameTimer = Game.GameTime + 1500;

					while (Game.GameTime < gameTimer)
					{
						Wait(0);
					}

					// Reads the player's current face and outfit into PedOutfit before
					// GetGoochGear changes the look. Case 14 later checks FaceGrabbed and
					// OutfitGrabbed before calling MaskOFF and OutfitOFF on the player.
					PedOutfit.InitHeadBlendData();
					PedOutfit.InitExtensionListGet();
					PedOutfit.GET_FACE(Game.Player.Character);
					PedOutfit.GET_OUTFIT(Game.Player.Character);
					GetGoochGear(Game.Player.Character);

					// The particle asset must be loaded and then selected with UseParticleFxAsset
					// before the non-looped effect can start. It is removed again after the 3000
					// ms wait that follows the reveal.
					Streamings.RequestNamedPtfxAsset("scr_xt_mugger");

					while (!Streamings.HasNamedPtfxAssetLoaded("scr_xt_mugger"))
					{
						Wait(0);
					}

					Streamings.UseParticleFxAsset("scr_xt_mugger");

					// Retries on each frame while the call returns false.
					while (!Streamings.StartParticleFxNonLoopedOnEntity("scr_xt_mug_appear", Game.Player.Character, new Vector3(0f, 0f, 0f), new Vector3(0f, 0f, 0f), 1f, false, false, false))
					{
						Wait(0);
					}

					Audios.TRIGGER_MUSIC_EVENT("FBI5A_LOAD_CRATE_MA");


					// The player becomes visible right after the appear effect has started on it,
					// so the effect and the reveal happen together.
					Game.Player.Character.IsVisible = true;

					Wait(3000);

					Audios.ReleaseNamedScriptAudioBank("DLC_CM2022/CM2022_FREEMODE_01");
					Streamings.RemoveNamedPtfxAsset("scr_xt_mugger");

					// Clears the walk task before the final camera move, so the player stands
					// still for the hand-back.
					Game.Player.Character.Task.ClearAll();

					// Final blend. CutsceneCam moves behind the player, and CutsceneCam2 is set to
					// the current gameplay camera's position, rotation and field of view. The 5000
					// ms blend therefore moves between the gameplay view and the behind-the-player
					// view.
					Cameras.SetCutsceneCamAttach(CutsceneCam, Game.Player.Character, Game.Player.Character, new Vector3(0.3f, -1f, 0.6f), new Vector3(0f, 0f, 0.6f));
					Cameras.SetCutsceneCam(CutsceneCam2, GameplayCamera.Position, GameplayCamera.Rotation, GameplayCamera.FieldOfView, CameraShake.None, 0f);
					Cameras.SetCamActiveWithInterp(CutsceneCam2, CutsceneCam, 5000, Cameras.CamGraphType.VerySlowInSlowOut, Cameras.CamGraphType.QuadraticEaseInOut);
					Cameras.RenderScriptCams(true, false, 1000);

					gameTimer = Game.GameTime + 1500;

					while (Game.GameTime < gameTimer)
					{
						Wait(0);
					}

					// Both cameras are deleted and set to null, and case 4 creates fresh ones. The
					// RenderScriptCams call below then eases rendering back to the gameplay camera
					// over 2500 ms.
					if (CutsceneCam != null)
					{
						CutsceneCam.Delete();
						CutsceneCam = null;
					}

					if (CutsceneCam2 != null)
					{
						CutsceneCam2.Delete();
						CutsceneCam2 = null;
					}

					Cameras.RenderScriptCams(false, true, 2500, true, false);

					gameTimer = Game.GameTime + 1000;

					while (Game.GameTime < gameTimer)
					{
						Wait(0);
					}

					// A transition effect and a respawn sound mark the return of control. The HUD
					// comes back and case 1 runs on the next call.
					Graphics.ClearTimecycleModifier();
					Graphics.AnimpostfxPlay("MinigameTransitionOut", 1000);
					Function.Call(Hash.PLAY_SOUND_FRONTEND, -1, "Hit", "RESPAWN_SOUNDSET", true);

					Players.SetPlayerControl(true, Players.PlayerControlFlags.None);
					
					HudHandler.HudandRadar(true, true);

					MissionCase = 1;
					break;

				// Sets up the ride in one blocking call: the van, its driver, the crate and the
				// first voice line.
				case 1:
					// World.CreateVehicle can return null if the model fails to load. This loop
					// creates it again each frame until the van exists.
					PostOpVan = World.CreateVehicle(VehicleHash.Brickade2, new Vector3(-1278.459f, -820.9713f, 16.00353f), -144.8606f);

					while (PostOpVan == null)
					{
						Wait(0);
						PostOpVan = World.CreateVehicle(VehicleHash.Brickade2, new Vector3(-1278.459f, -820.9713f, 16.00353f), -144.8606f);
					}

					// The van stays locked for the player until case 2 unlocks it, which happens
					// when Enter is pressed within 10 units of it.
					PostOpVan.LockStatus = VehicleLockStatus.LockedForPlayer;

					PostOpVan.AddBlip();

					// The result of AddBlip is not stored. The loop waits until AttachedBlip can
					// be read and only then sets the sprite, colour and name.
					while (PostOpVan.AttachedBlip == null)
					{
						Wait(0);
					}

					PostOpVan.AttachedBlip.Sprite = BlipSprite.Garage;
					PostOpVan.AttachedBlip.Color = BlipColor.Blue;
					PostOpVan.AttachedBlip.Name = "Post Op Van";

					Vivian = World.CreatePed(PedHash.FreemodeMale01, new Vector3(-1276.193f, -820.6177f, 16.10154f), 33.02872f);

					while (Vivian == null)
					{
						Wait(0);
						Vivian = World.CreatePed(PedHash.FreemodeMale01, new Vector3(-1276.193f, -820.6177f, 16.10154f), 33.02872f);
					}



					// AlwaysKeepTask and BlockPermanentEvents keep the driver on its scripted
					// tasks instead of reacting to world events. The driver is also placed in the
					// playersTeam relationship group.
					Vivian.AlwaysKeepTask = true;
					Vivian.BlockPermanentEvents = true;
					Vivian.RelationshipGroup = playersTeam;

					GetRockOutfit(Vivian);

					// The crate is spawned near the van, retried each frame while creation returns
					// null, then frozen and attached to the van.
					Crate = World.CreatePropNoOffset(GTA5DEBUG.RequestModel("xm3_prop_xm3_crate_01a"), new Vector3(-1276.973f, -823.9534f, 16.09917f), new Vector3(0f, 0f, 27.28604f), false);

					while (Crate == null)
					{
						Wait(0);
						Crate = World.CreatePropNoOffset(GTA5DEBUG.RequestModel("xm3_prop_xm3_crate_01a"), new Vector3(-1276.973f, -823.9534f, 16.09917f), new Vector3(0f, 0f, 27.28604f), false);
					}

					// The attach offset is 1.16 back and 0.35 down from the van origin, turned 90
					// degrees about Z. The crate stays attached through the ride and is detached
					// in case 4.
					Crate.IsPositionFrozen = true;
					Crate.AttachTo(PostOpVan, new Vector3(0f, -1.16f, -0.35f), new Vector3(0f, 0f, 90f));

					// The first voice line plays, and the loop blocks until it ends. Only after
					// that does MissionCase become 2, so the prompt to enter the van appears once
					// the line is over.
					missionAudio = new SoundPlayerEx("./scripts/TGGAssets/Voicelines/HeistMission104/HM104_01.wav");

					missionAudio.PlayAsync();

					while (!missionAudio.Finished)
					{
						Wait(0);
					}

					if (missionAudio != null)
					{
						missionAudio.Stop();
						missionAudio = null;
					}

					MissionCase = 2;
					break;

				case 2:

					// The prompt shows on every call. Nothing else happens until, in the same
					// call, the player is within 10 units of the van and Enter is just pressed, so
					// the case repeats until both are true.
					HudHandler.ShowSubtitle("Enter the back of the ~b~Post Op Van.~w~");

					if (PostOpVan != null && Game.Player.Character.Position.DistanceTo(PostOpVan.Position) < 10f)
					{
						if (Game.IsControlJustPressed(Control.Enter))
						{
							// Control is taken away with the IgnoreCollision flag and the van is
							// unlocked just before the enter task. The player therefore reaches
							// the left rear seat through the task, not through player input.
							Players.SetPlayerControl(false, Players.PlayerControlFlags.IgnoreCollision);

							PostOpVan.LockStatus = VehicleLockStatus.Unlocked;

							Game.Player.Character.Task.EnterVehicle(PostOpVan, VehicleSeat.LeftRear);

							string notificationString = "Wait for your ~b~Teammate.~w~";

							OutputArgument groupSize = new OutputArgument();
							OutputArgument successGroup = new OutputArgument();

							Peds.GetGroupSize(Peds.GetPedGroupIndex(Game.Player.Character), successGroup, groupSize);

							if (successGroup.GetResult<bool>())
							{
								if (groupSize.GetResult<int>() > 1)
								{
									notificationString = "Wait for your ~b~Team.~w~";
								}
							}

							// Crew members that are present are teleported straight into the
							// remaining seats instead of being tasked, and each one stops reacting
							// to events.
							if (GroupPed01 != null)
							{
								GroupPed01.BlockPermanentEvents = true;
								GroupPed01.SetIntoVehicle(PostOpVan, VehicleSeat.RightRear);
							}

							if (GroupPed02 != null)
							{
								GroupPed02.BlockPermanentEvents = true;
								GroupPed02.SetIntoVehicle(PostOpVan, VehicleSeat.ExtraSeat1);
							}

							if (GroupPed03 != null)
							{
								GroupPed03.BlockPermanentEvents = true;
								GroupPed03.SetIntoVehicle(PostOpVan, VehicleSeat.ExtraSeat2);
							}

							// The driver's sequence enters the driver seat and then drives to the
							// casino point with AvoidTrafficExtremely. The sequence is closed
							// before PerformSequence hands it to Vivian, and the local
							// TaskSequence is disposed afterward.
							TaskSequence taskSequence = new TaskSequence();
							taskSequence.AddTask.EnterVehicle(PostOpVan, VehicleSeat.Driver);
							taskSequence.AddTask.DriveTo(PostOpVan, new Vector3(860.0482f, 19.10682f, 78.94351f), 15f, 30f, DrivingStyle.AvoidTrafficExtremely);
							taskSequence.Close();
							Vivian.Task.PerformSequence(taskSequence);
							taskSequence.Dispose();

							// Blocks until the driver is actually in the van. The van blip is then
							// removed, because the player is already riding in it.
							while (Vivian.CurrentVehicle != PostOpVan)
							{
								Wait(0);
							}

							if (PostOpVan.AttachedBlip != null)
							{
								PostOpVan.AttachedBlip.Delete();
							}

							// The conversation plays asynchronously and nothing waits for it. Case
							// 3 stops it if the player takes the trip skip.
							missionAudio = new SoundPlayerEx("./scripts/TGGAssets/Voicelines/HeistMission104/HM104_RockConvo.wav");

							missionAudio.PlayAsync();

							MissionCase = 3;
						}
						else
						{

						}
					}
					else
					{

					}

					break;

				case 3:
					// Runs on every call during the ride. If the player is no longer in the van,
					// it is put back in the left rear seat, so the ride cannot be left.
					HudHandler.ShowSubtitle("Wait until ~b~The Rock~w~ arrives at the casino.");

					if (PostOpVan != null && Vivian != null)
					{
						if (Game.Player.Character.CurrentVehicle != PostOpVan)
						{
							Game.Player.Character.SetIntoVehicle(PostOpVan, VehicleSeat.LeftRear);
						}

						// The trip skip is offered while TripSkipped is false and the van is more
						// than 150 units from the arrival point. Pressing Context stops the
						// conversation, fades out over 5000 ms, moves the van to a closer road
						// point and fades back in. TripSkipped then stops the offer from appearing
						// again. Nothing here touches the driver's task.
						if (!TripSkipped && PostOpVan.Position.DistanceTo(new Vector3(858.4888f, 21.66527f, 79.07279f)) > 150f)
						{
							HudHandler.DisplayHelpTextFrame("Press ~INPUT_CONTEXT~ to Trip Skip - Free.");

							if (Game.IsControlJustPressed(Control.Context))
							{
								if (missionAudio != null)
								{
									missionAudio.Stop();
									missionAudio = null;
								}

								HudHandler.HudandRadar(false, false);
								Graphics.AnimpostfxPlay("HeistTripSkipFade", 0);
								Function.Call(Hash.PLAY_SOUND_FRONTEND, -1, "1st_Person_Transition", "PLAYER_SWITCH_CUSTOM_SOUNDSET", true);
								Function.Call(Hash.PLAY_SOUND_FRONTEND, -1, "Hit", "RESPAWN_ONLINE_SOUNDSET", true);
								Screen.FadeOut(5000);

								Wait(5000);

								Entities.SetEntityCoords(PostOpVan, new Vector3(520.9055f, -132.0269f, 59.83927f));
								Entities.SetEntityHeading(PostOpVan, 332.3380f);

								HudHandler.HudandRadar(true, true);

								Wait(3000);

								Screen.FadeIn(5000);

								TripSkipped = true;
							}
						}

						// Arrival happens within 15 units of the point. The DriveTo target lies
						// about 3 units from it (dx 1.56, dy 2.56, dz 0.13), so a van that reaches
						// its target passes the check. The driver's tasks are cleared and case 4
						// takes over.
						if (PostOpVan.Position.DistanceTo(new Vector3(858.4888f, 21.66527f, 79.07279f)) < 15f)
						{
							Vivian.Task.ClearAll();

							MissionCase = 4;
						}
						else
						{

						}
					}
					else
					{

					}

					break;

				case 4:

					// A single blocking call that parks the van under script cameras, moves
					// everyone inside, and plays the crate climb-out. While the screen is black,
					// the van is placed at a fixed spot near the entrance, and a short park
					// sequence drives it to its stop during the 15000 ms camera blend.
					Screen.FadeOut(1000);

					Wait(2000);

					Players.SetPlayerControl(false, Players.PlayerControlFlags.None);
					HudHandler.HudandRadar(false, false);

					Cameras.ResetGamplayCam();

					CutsceneCam = Cameras.CreateCutsceneCam();
					Cameras.SetCutsceneCam(CutsceneCam, new Vector3(990.048f, 9.918839f, 83.78203f), new Vector3(0f, 0f, 95.39649f), 40.0f);

					CutsceneCam2 = Cameras.CreateCutsceneCam();
					Cameras.SetCutsceneCam(CutsceneCam2, new Vector3(988.6688f, 9.788559f, 83.57939f), new Vector3(0f, 0f, 95.39649f), 40.0f);

					Cameras.SetCamActiveWithInterp(CutsceneCam2, CutsceneCam, 15000);
					Cameras.RenderScriptCams(true, false, 1000);

					PostOpVan.Position = new Vector3(964.7859f, -8.24852f, 80.59314f);
					PostOpVan.Heading = 327.4899f; 

					TaskSequence parkSequence = new TaskSequence();
					parkSequence.AddTask.DriveTo(PostOpVan, new Vector3(973.9976f, 5.775691f, 80.9416f), 5f, 30f, DrivingStyle.AvoidTrafficExtremely);
					parkSequence.Close();
					Vivian.Task.PerformSequence(parkSequence);
					parkSequence.Dispose();

					Screen.FadeIn(1000);

					gameTimer = Game.GameTime + 5000;

					while (Game.GameTime < gameTimer)
					{
						Wait(0);
					}

					Screen.FadeOut(1000);

					gameTimer = Game.GameTime + 2000;

					while (Game.GameTime < gameTimer)
					{
						Wait(0);
					}

					// The voice line and then the streamed sound play back to back behind the
					// black screen. Each loop yields until its audio has ended.
					missionAudio = new SoundPlayerEx("./scripts/TGGAssets/Voicelines/HeistMission104/HM104_SneakIn.wav");

					missionAudio.PlayAsync();

					while (!missionAudio.Finished)
					{
						Wait(0);
					}

					if (missionAudio != null)
					{
						missionAudio.Stop();
						missionAudio = null;
					}

					Audios.LoadStream("Resupply-Repairman-Van", "DLC_Biker_Delivery_Sounds");
					Function.Call(Hash.PLAY_STREAM_FRONTEND);

					while (Audios.IsStreamPlaying())
					{
						Wait(0);
					}

					// ClearAllImmediately takes the player out of the van at once so SetPlayerPos
					// can move it inside. Only after that are the van and the driver deleted and
					// their fields set to null.
					Game.Player.Character.Task.ClearAllImmediately();
					Players.SetPlayerPos(2523.766f, -288.5936f, -40.12293f, 249.0628f);

					PostOpVan.Delete();
					PostOpVan = null;
					Vivian.Delete();
					Vivian = null;

					// The crate is detached if it is still attached, then placed beside the
					// player's new spot. Every climb-out scene below is built on the crate's
					// position and rotation.
					if (Crate.IsAttached())
					{
						Crate.Detach();
					}

					Crate.Position = new Vector3(2526.108f, -289.8446f, -40.12292f);
					Crate.Heading = -89.65712f;

					// The player stays hidden until its own climb-out scene starts. Each crew
					// member is likewise made visible as its scene begins.
					Game.Player.Character.IsVisible = false;

					SpawnCasinoHotel();

					gameTimer = Game.GameTime + 2000;

					while (Game.GameTime < gameTimer)
					{
						Wait(0);
					}

					// The two existing cameras are repositioned for a 10000 ms blend inside. The
					// audio bank request is not polled, and 5000 ms pass before the animation
					// dictionary loads.
					Cameras.SetCutsceneCam(CutsceneCam, new Vector3(2522.552f, -288.4275f, -39.37214f), new Vector3(0f, 0f, 248.9668f), 40.0f);
					Cameras.SetCutsceneCam(CutsceneCam2, new Vector3(2522.879f, -288.5474f, -39.34431f), new Vector3(5f, 0f, 248.6212f), 40.0f);
					Cameras.SetCamActiveWithInterp(CutsceneCam2, CutsceneCam, 10000);
					Cameras.RenderScriptCams(true, false, 1000);

					Screen.FadeIn(2000);

					Audios.RequestScriptAudioBank("DLC_23_2/DLC_23_2_XM4_CBR6");

					gameTimer = Game.GameTime + 5000;

					while (Game.GameTime < gameTimer)
					{
						Wait(0);
					}

					string dictAngularHeist = "anim@scripted@cbr6@ig1_climb_out_box@male@";
					Tasks.LoadDict(dictAngularHeist);

					Wait(50);

					// CutsceneCam is replaced by an animated camera so that
					// PlaySynchronizedCamAnim can drive it from each scene. CutsceneCam2 keeps its
					// settings until it is deleted after the last scene.
					CutsceneCam.Delete();
					CutsceneCam = null;
					CutsceneCam = Cameras.CreateCam("DEFAULT_ANIMATED_CAMERA", true);

					while (CutsceneCam == null)
					{
						Wait(0);
					}

					// The climb-out scenes run one after another. For each crew member present, a
					// new synchronized scene is made at the crate, and the ped, the crate and the
					// camera each get their part from the same dictionary. The loop waits for
					// phase 1.0, then the ped walks to its own spot. The crate animation therefore
					// replays for each person, and AnimID is overwritten every time.
					if (GroupPed01 != null)
					{
						AnimID = Peds.CreateSynchronizedScene(Crate.Position, Crate.Rotation);
						Tasks.TaskSynchronizedScene(GroupPed01, AnimID, dictAngularHeist, "action", 1000f, 8.0f, Tasks.SyncScenePlaybackFlags.NoOffsetAutoBlendOut, 0, 1000f, 8192);

						Entities.PlaySynchronizedEntityAnim(Crate, AnimID, "action_crate", dictAngularHeist, 1000f, 8.0f);
						Cameras.PlaySynchronizedCamAnim(CutsceneCam, AnimID, "action_cam", dictAngularHeist);

						Cameras.RenderScriptCams(true, false, 1000);

						GroupPed01.IsVisible = true;

						while (Peds.GetSynchronizedScenePhase(AnimID) < 1.0f)
						{
							Wait(0);
						}

						GroupPed01.Task.ClearAll();
						GroupPed01.Task.GoStraightTo(new Vector3(2518.012f, -291.0094f, -39.12292f), -1, 279.3772f);

					}

					if (GroupPed02 != null)
					{
						AnimID = Peds.CreateSynchronizedScene(Crate.Position, Crate.Rotation);
						Tasks.TaskSynchronizedScene(GroupPed02, AnimID, dictAngularHeist, "action", 1000f, 8.0f, Tasks.SyncScenePlaybackFlags.NoOffsetAutoBlendOut, 0, 1000f, 8192);

						Entities.PlaySynchronizedEntityAnim(Crate, AnimID, "action_crate", dictAngularHeist, 1000f, 8.0f);
						Cameras.PlaySynchronizedCamAnim(CutsceneCam, AnimID, "action_cam", dictAngularHeist);

						Cameras.RenderScriptCams(true, false, 1000);

						GroupPed02.IsVisible = true;

						while (Peds.GetSynchronizedScenePhase(AnimID) < 1.0f)
						{
							Wait(0);
						}

						GroupPed02.Task.ClearAll();
						GroupPed02.Task.GoStraightTo(new Vector3(2519.136f, -289.1452f, -39.12292f), -1, 276.5133f);

					}

					if (GroupPed03 != null)
					{
						AnimID = Peds.CreateSynchronizedScene(Crate.Position, Crate.Rotation);
						Tasks.TaskSynchronizedScene(GroupPed03, AnimID, dictAngularHeist, "action", 1000f, 8.0f, Tasks.SyncScenePlaybackFlags.NoOffsetAutoBlendOut, 0, 1000f, 8192);

						Entities.PlaySynchronizedEntityAnim(Crate, AnimID, "action_crate", dictAngularHeist, 1000f, 8.0f);
						Cameras.PlaySynchronizedCamAnim(CutsceneCam, AnimID, "action_cam", dictAngularHeist);

						Cameras.RenderScriptCams(true, false, 1000);

						GroupPed03.IsVisible = true;

						while (Peds.GetSynchronizedScenePhase(AnimID) < 1.0f)
						{
							Wait(0);
						}

						GroupPed03.Task.ClearAll();
						GroupPed03.Task.GoStraightTo(new Vector3(2516.629f, -289.8536f, -39.12292f), -1, 275.4679f);

					}

					// The player's scene always runs last. With all three crew members present,
					// four scenes play in a row; with none present, only this one plays.
					AnimID = Peds.CreateSynchronizedScene(Crate.Position, Crate.Rotation);
					Tasks.TaskSynchronizedScene(Game.Player.Character, AnimID, dictAngularHeist, "action", 1000f, 8.0f, Tasks.SyncScenePlaybackFlags.NoOffsetAutoBlendOut, 0, 1000f, 8192);

					Entities.PlaySynchronizedEntityAnim(Crate, AnimID, "action_crate", dictAngularHeist, 1000f, 8.0f);
					Cameras.PlaySynchronizedCamAnim(CutsceneCam, AnimID, "action_cam", dictAngularHeist);

					Cameras.RenderScriptCams(true, false, 1000);

					Game.Player.Character.IsVisible = true;

					while (Peds.GetSynchronizedScenePhase(AnimID) < 1.0f)
					{
						Wait(0);
					}

					// Before the script cameras are deleted, the gameplay camera's heading is set
					// from the Z rotation of the final rendered camera minus 90 degrees, and its
					// pitch is reset.
					Cameras.SetGameplayCamRelativeHeading(Cameras.GetFinalRenderedCamRot(2).Z - 90f);
					Cameras.SetGameplayCamRelativePitch(0f, 1065353216f);
					Cameras.SetFollowPedCamViewNode(0);

					CutsceneCam.Delete();
					CutsceneCam = null;

					CutsceneCam2.Delete();
					CutsceneCam2 = null;

					// Ownership is taken only for the last scene's AnimID, which is then reset to
					// 0. Earlier scene ids were already overwritten.
					Peds.TakeOwnershipOfSynchronizedScene(AnimID);

					AnimID = 0;

					Audios.ReleaseNamedScriptAudioBank("DLC_23_2/DLC_23_2_XM4_CBR6");

					Players.SetPlayerControl(true, Players.PlayerControlFlags.None);
					Game.Player.Character.Task.ClearAll();

					HudHandler.HudandRadar(true, true);
					Cameras.RenderScriptCams(false, true, 1500);

					// The voice line starts asynchronously and keeps playing into case 5, which
					// runs on the next call.
					missionAudio = new SoundPlayerEx("./scripts/TGGAssets/Voicelines/HeistMission104/HM104_02.wav");

					missionAudio.PlayAsync();

					MissionCase = 5;
					break;

				case 5:
					// A one-shot step that spawns the hotel and the guards, then moves on.
					// SpawnCasinoHotel was also called in case 4 before the climb-out.
					SpawnCasinoHotel();
					SpawnCasinoHotelGuards();
					MissionCase = 6;
					break;

				case 6:

					// The first call here only creates the yellow waypoint blip and clears the GPS
					// route. Later calls show the objective and check which room the player is in.
					if (missionBlip == null)
					{
						missionBlip = HudHandler.CreateMissionBlip(new Vector3(2493.809f, -267.1508f, -39.12287f), BlipSprite.Standard, BlipColor.Yellow);
						missionBlip.Scale = 0.7f;

						HudHandler.CLEAR_GPS_ROUTE();
					}
					else
					{
						Screen.ShowSubtitle("Go to the ~y~Service Room.~w~");

						// The objective is complete when the interior room key of the player's
						// room equals this fixed key. The blip is then removed, 2000 ms pass, and
						// the suspense music starts before case 7.
						if (Interiors.GetRoomKeyFromEntity(Game.Player.Character) == 2621531193u)
						{
							missionBlip.Delete();
							missionBlip = null;
							HudHandler.CLEAR_GPS_ROUTE();

							gameTimer = Game.GameTime + 2000;

							while (Game.GameTime < gameTimer)
							{
								Wait(0);
							}

							// Play Angular Heist Search - HEI4_FIN_SUSPENSE_LOW

							Audios.TRIGGER_MUSIC_EVENT("HEI4_FIN_SUSPENSE_LOW");

							MissionCase = 7;
						}
						else
						{
							
						}
					}
					break;
				case 7:
					//Play Angular Heist Search - HEI4_FIN_SUSPENSE_HIGH

					Audios.TRIGGER_MUSIC_EVENT("HEI4_FIN_SUSPENSE_HIGH");

					// The player's registration usage is OTHER2 when the player uses one of the
					// two freemode models and OTHER for any other model.
					CruelMasterMC.Common.CCutscene.Cutscenes.CutsceneUsage cutMode = CruelMasterMC.Common.CCutscene.Cutscenes.CutsceneUsage.OTHER;

					if (Game.Player.Character.Model == PedHash.FreemodeMale01 || Game.Player.Character.Model == PedHash.FreemodeFemale01)
					{
						cutMode = CruelMasterMC.Common.CCutscene.Cutscenes.CutsceneUsage.OTHER2;
					}

					// Registers the player as MP_1 and the crew as MP_2 to MP_4. For a missing
					// member, that slot is registered with handle 0 and usage OTHER3, along with
					// the slot's pulley, rope and rope tie names, so every name still has an
					// entry.
					missionCutscene = new CutsceneCreation("xm4_rob_cas_mcs1", new Vector3(0f, 0f, 0f), new Vector3(0f, 0f, 0f), false, true, true, true, false);
					missionCutscene.AddRegisterEntityToList(Game.Player.Character, "MP_1", cutMode);
					
					if (GroupPed01 != null)
					{
						missionCutscene.AddRegisterEntityToList(GroupPed01, "MP_2");
					}
					else
					{
						missionCutscene.AddRegisterEntityToList(0, "MP_2", Cutscenes.CutsceneUsage.OTHER3);
						missionCutscene.AddRegisterEntityToList(0, "Player_Pulley_2", Cutscenes.CutsceneUsage.OTHER3);
						missionCutscene.AddRegisterEntityToList(0, "Rope_Tie_2", Cutscenes.CutsceneUsage.OTHER3);
						missionCutscene.AddRegisterEntityToList(0, "Player_Rope_2", Cutscenes.CutsceneUsage.OTHER3);
					}
					
					if (GroupPed02 != null)
					{
						missionCutscene.AddRegisterEntityToList(GroupPed02, "MP_3");
					}
					else
					{
						missionCutscene.AddRegisterEntityToList(0, "MP_3", Cutscenes.CutsceneUsage.OTHER3);
						missionCutscene.AddRegisterEntityToList(0, "Player_Pulley_3", Cutscenes.CutsceneUsage.OTHER3);
						missionCutscene.AddRegisterEntityToList(0, "Rope_Tie_3", Cutscenes.CutsceneUsage.OTHER3);
						missionCutscene.AddRegisterEntityToList(0, "Player_Rope_3", Cutscenes.CutsceneUsage.OTHER3);
					}
					
					if (GroupPed03 != null)
					{
						missionCutscene.AddRegisterEntityToList(GroupPed03, "MP_4");
					}
					else
					{
						missionCutscene.AddRegisterEntityToList(0, "MP_4", Cutscenes.CutsceneUsage.OTHER3);
						missionCutscene.AddRegisterEntityToList(0, "Player_Pulley_4", Cutscenes.CutsceneUsage.OTHER3);
						missionCutscene.AddRegisterEntityToList(0, "Rope_Tie_4", Cutscenes.CutsceneUsage.OTHER3);
						missionCutscene.AddRegisterEntityToList(0, "Player_Rope_4", Cutscenes.CutsceneUsage.OTHER3);
					}
					
					// While the cutscene plays, the guards and the scenery props are removed. The
					// screen fades out once cutscene time passes 15000 ms, and the case blocks
					// until the cutscene ends.
					missionCutscene.StartCutscene();

					Screen.FadeIn(1000);
					ClearGuardsList();

					Objects.DeletePropsList(Scenery);

					while (Cutscenes.GetCutsceneTime() < 15000)
					{
						Wait(0);
					}

					Screen.FadeOut(1000);

					while (!Cutscenes.HasCutsceneFinished())
					{
						Wait(0);
					}

					MissionCase = 8;
					break;
				case 8:

					// This case only calls RappelControl on each call and never sets MissionCase
					// itself.
					RappelControl();

					break;

				case 9:

					// The second cutscene uses the same slot registration as case 7. For each
					// missing member, handle 0 and usage OTHER3 fill that member's four names.
					missionCutscene = new CutsceneCreation("xm4_rob_cas_mcs2", new Vector3(0f, 0f, 0f), new Vector3(0f, 0f, 0f), true);
					missionCutscene.AddRegisterEntityToList(Game.Player.Character, "MP_1");
					
					if (GroupPed01 != null)
					{
						missionCutscene.AddRegisterEntityToList(GroupPed01, "MP_2");
					}
					else
					{
						missionCutscene.AddRegisterEntityToList(0, "MP_2", Cutscenes.CutsceneUsage.OTHER3);
						missionCutscene.AddRegisterEntityToList(0, "Player_Pulley_2", Cutscenes.CutsceneUsage.OTHER3);
						missionCutscene.AddRegisterEntityToList(0, "Rope_Tie_2", Cutscenes.CutsceneUsage.OTHER3);
						missionCutscene.AddRegisterEntityToList(0, "Player_Rope_2", Cutscenes.CutsceneUsage.OTHER3);
					}
					
					if (GroupPed02 != null)
					{
						missionCutscene.AddRegisterEntityToList(GroupPed02, "MP_3");
					}
					else
					{
						missionCutscene.AddRegisterEntityToList(0, "MP_3", Cutscenes.CutsceneUsage.OTHER3);
						missionCutscene.AddRegisterEntityToList(0, "Player_Pulley_3", Cutscenes.CutsceneUsage.OTHER3);
						missionCutscene.AddRegisterEntityToList(0, "Rope_Tie_3", Cutscenes.CutsceneUsage.OTHER3);
						missionCutscene.AddRegisterEntityToList(0, "Player_Rope_3", Cutscenes.CutsceneUsage.OTHER3);
					}
					
					if (GroupPed03 != null)
					{
						missionCutscene.AddRegisterEntityToList(GroupPed03, "MP_4");
					}
					else
					{
						missionCutscene.AddRegisterEntityToList(0, "MP_4", Cutscenes.CutsceneUsage.OTHER3);
						missionCutscene.AddRegisterEntityToList(0, "Player_Pulley_4", Cutscenes.CutsceneUsage.OTHER3);
						missionCutscene.AddRegisterEntityToList(0, "Rope_Tie_4", Cutscenes.CutsceneUsage.OTHER3);
						missionCutscene.AddRegisterEntityToList(0, "Player_Rope_4", Cutscenes.CutsceneUsage.OTHER3);
					}
					
					missionCutscene.StartCutscene();
					// The gear is applied again right after the cutscene starts, and the player's
					// tasks are cleared.
					GetGoochGear(Game.Player.Character);

					Game.Player.Character.Task.ClearAll();

					HudHandler.HudandRadar(true, true);

					// Any leftover script camera is deleted, and rendering returns to gameplay
					// without an ease.
					if (CutsceneCam != null)
					{
						CutsceneCam.Delete();
						CutsceneCam = null;

						Cameras.RenderScriptCams(false, false, 1000);
					}

					// Each of the four ropes is deleted only if it still exists, and rope textures
					// are unloaded after each deletion.
					if (Physics.DoesRopeExist(RappelRope))
					{
						Physics.DeleteRope(RappelRope);
						Physics.RopeUnloadTextures();
					}

					if (Physics.DoesRopeExist(RappelRope2))
					{
						Physics.DeleteRope(RappelRope2);
						Physics.RopeUnloadTextures();
					}

					if (Physics.DoesRopeExist(RappelRope3))
					{
						Physics.DeleteRope(RappelRope3);
						Physics.RopeUnloadTextures();
					}

					if (Physics.DoesRopeExist(RappelRope4))
					{
						Physics.DeleteRope(RappelRope4);
						Physics.RopeUnloadTextures();
					}

					// The podium garage is set up while the cutscene is still playing. The loop
					// below forces the player visible on every frame until the cutscene finishes.
					SetupCasinoPodiumGarage();

					while (!Cutscenes.HasCutsceneFinished())
					{
						Game.Player.Character.IsVisible = true;

						Wait(0);
					}

					// The voice line blocks until it ends. Case 10 starts only after that.
					missionAudio = new SoundPlayerEx("./scripts/TGGAssets/Voicelines/HeistMission104/HM104_03.wav");

					missionAudio.PlayAsync();

					while (!missionAudio.Finished)
					{
						Wait(0);
					}

					if (missionAudio != null)
					{
						missionAudio.Stop();
						missionAudio = null;
					}

					MissionCase = 10;
					break;

				case 10:
					// Main Entrance Door
					Prop MainEntDoor = World.GetClosestProp(new Vector3(824.6399f, -2210.141f, -48.74f), 1f, new Model[] { "prop_ld_keypad_01b" });

					// The keypad is found by model within 1 unit of a fixed point. If none is
					// found, the case does nothing and tries again on the next call.
					if (MainEntDoor != null)
					{
						// The blip and the help text are created only on a call where missionBlip
						// is still null, so they are not rebuilt on every call.
						if (missionBlip == null)
						{
							missionBlip = MainEntDoor.AddBlip();

							while (missionBlip == null)
							{
								Wait(0);
							}

							missionBlip.Sprite = BlipSprite.Chest;
							missionBlip.Color = BlipColor.Green;
							missionBlip.Name = "Keypad";

							HudHandler.ClearAllHelpMessages();
							HudHandler.ClearBrief();
							HudHandler.BeginTextCommandDisplayHelp("VRPC_HLP_3");
							HudHandler.EndTextCommandDisplayHelp(0, false, true, 5000);
						}

						HudHandler.ShowSubtitle("Open the storage facility ~g~doors.~w~");

						// The prompt appears within 1.5 units of the keypad. Pressing Context then
						// runs the whole card animation inside this call.
						if (Game.Player.Character.Position.DistanceTo(MainEntDoor.Position) < 1.5f)
						{
							HudHandler.DisplayHelpTextFrame("Press ~INPUT_CONTEXT~ to insert the access card.");

							if (Game.IsControlJustPressed(Control.Context))
							{
								if (missionBlip != null)
								{
									missionBlip.Delete();
									missionBlip = null;
									HudHandler.CLEAR_GPS_ROUTE();
								}

								Players.SetPlayerControl(false, Players.PlayerControlFlags.IgnoreCollision);

								HudHandler.ClearHelp(true);

								string dict = "anim@heists@keycard@";

								Tasks.LoadDict(dict);

								Audios.RequestScriptAudioBank("DLC_MPHEIST/HEIST_USE_KEYPAD");

								Script.Wait(50);

								// keyloc is a point offset from the keypad along the keypad's own
								// axes. The player slides there and the enter scene is anchored
								// there.
								Vector3 keyloc = MainEntDoor.GetOffsetPosition(new Vector3(-0.025f, -0.8f, -0.3f));

								// The native sequence receives the address of handle so that
								// OPEN_SEQUENCE_TASK can write into it. The slide task is added,
								// the sequence is closed, given to the player and then cleared.
								int handle = 0;
								Function.Call(Hash.OPEN_SEQUENCE_TASK, (void*)&handle);
								Function.Call(Hash.TASK_PED_SLIDE_TO_COORD, 0, keyloc.X, keyloc.Y, keyloc.Z, MainEntDoor.Rotation.Z, 8f);
								Function.Call(Hash.CLOSE_SEQUENCE_TASK, handle);
								Function.Call(Hash.TASK_PERFORM_SEQUENCE, Game.Player.Character, handle);
								Function.Call(Hash.CLEAR_SEQUENCE_TASK, (void*)&handle);

								// The 500 ms wait comes before the polling starts. The loop ends
								// once GET_SEQUENCE_PROGRESS returns -1, and then another 1000 ms
								// pass.
								Script.Wait(500);

								while (Function.Call<int>(Hash.GET_SEQUENCE_PROGRESS, Game.Player.Character) != -1)
								{
									Script.Wait(0);
								}

								Script.Wait(1000);

								Game.Player.Character.Weapons.Select(WeaponHash.Unarmed);

								HudHandler.HudandRadar(false, false);

								// The access card is spawned at a fixed spot and retried while
								// creation returns null. It is then attached to the right hand
								// bone rotated 270 degrees about X, so its spawn point does not
								// matter afterward.
								accessCard = World.CreatePropNoOffset(GTA5DEBUG.RequestModel("m23_2_prop_m32_accesscard_01a"), new Vector3(822.4515f, -2202.387f, -50.74113f), new Vector3(0f, 0f, 16.532f), false);

								while (accessCard == null)
								{
									Wait(0);
									accessCard = World.CreatePropNoOffset(GTA5DEBUG.RequestModel("m23_2_prop_m32_accesscard_01a"), new Vector3(822.4515f, -2202.387f, -50.74113f), new Vector3(0f, 0f, 16.532f), false);
								}

								accessCard.AttachTo(Game.Player.Character.Bones[Bone.PH_R_Hand], new Vector3(0f, 0f, 0f), new Vector3(270f, 0f, 0f));
								Entities.ForceEntityAiAndAnimationUpdate(accessCard);

								// Two scenes run in order: enter at keyloc, then exit at the
								// player's current position. Each loop waits for phase 1 before
								// moving on.
								AnimID = Peds.CreateSynchronizedScene(keyloc, MainEntDoor.Rotation);

								Tasks.TaskSynchronizedScene(Game.Player.Character, AnimID, dict, "enter", 8f, 8f, 2, 0, 8f, 0);

								while (Peds.GetSynchronizedScenePhase(AnimID) < 1f)
								{
									Script.Wait(0);
								}

								AnimID = Peds.CreateSynchronizedScene(Game.Player.Character.Position, MainEntDoor.Rotation);

								Tasks.TaskSynchronizedScene(Game.Player.Character, AnimID, dict, "exit", -8f, -8f, 0, 0, -8f, 0);

								while (Peds.GetSynchronizedScenePhase(AnimID) < 1f)
								{
									Script.Wait(0);
								}

								// The keypad audio bank is released and the card deleted.
								// Ownership of the exit scene is taken and AnimID reset to 0.
								Audios.ReleaseNamedScriptAudioBank("DLC_MPHEIST/HEIST_USE_KEYPAD");

								accessCard.Delete();
								accessCard = null;

								Peds.TakeOwnershipOfSynchronizedScene(AnimID);
								AnimID = 0;

								Players.SetPlayerControl(true, Players.PlayerControlFlags.IgnoreCollision);

								Game.Player.Character.Task.ClearAll();

								HudHandler.HudandRadar(true, true);

								// Gunfight music starts only when GuardsAlerted is true. Either
								// way, the second door follows in case 11.
								if (GuardsAlerted)
								{
									Audios.TRIGGER_MUSIC_EVENT("HEI4_GUNFIGHT");
								}

								MissionCase = 11;
							}
							else
							{

							}
						}
						else
						{

						}
					}
					else
					{

					}
					break;

				case 11:
					// Same flow as case 10 for the second keypad at its own fixed point, with two
					// additions: everyone ignores the player during the animation, and DR1 is
					// opened afterward.
					Prop MainEntDoor2 = World.GetClosestProp(new Vector3(824.6399f, -2247.116f, -48.74001f), 1f, new Model[] { "prop_ld_keypad_01b" });

					if (MainEntDoor2 != null)
					{
						if (missionBlip == null)
						{
							missionBlip = MainEntDoor2.AddBlip();

							while (missionBlip == null)
							{
								Wait(0);
							}

							missionBlip.Sprite = BlipSprite.Chest;
							missionBlip.Color = BlipColor.Green;
							missionBlip.Name = "Keypad";
						}

						HudHandler.ShowSubtitle("Open the storage facility ~g~doors.~w~");

						if (Game.Player.Character.Position.DistanceTo(MainEntDoor2.Position) < 1.5f)
						{
							HudHandler.DisplayHelpTextFrame("Press ~INPUT_CONTEXT~ to insert the access card.");

							if (Game.IsControlJustPressed(Control.Context))
							{
								if (missionBlip != null)
								{
									missionBlip.Delete();
									missionBlip = null;
									HudHandler.CLEAR_GPS_ROUTE();
								}

								Players.SetPlayerControl(false, Players.PlayerControlFlags.IgnoreCollision);
								// Everyone is set to ignore the player for the length of the card
								// animation. This is undone right after control returns.
								Players.SetEveryoneIgnorePlayer(true);

								HudHandler.ClearHelp(true);

								string dict = "anim@heists@keycard@";

								Tasks.LoadDict(dict);

								Audios.RequestScriptAudioBank("DLC_MPHEIST/HEIST_USE_KEYPAD");

								Script.Wait(50);

								Vector3 keyloc = MainEntDoor2.GetOffsetPosition(new Vector3(-0.025f, -0.8f, -0.3f));

								int handle = 0;
								Function.Call(Hash.OPEN_SEQUENCE_TASK, (void*)&handle);
								Function.Call(Hash.TASK_PED_SLIDE_TO_COORD, 0, keyloc.X, keyloc.Y, keyloc.Z, MainEntDoor2.Rotation.Z, 8f);
								Function.Call(Hash.CLOSE_SEQUENCE_TASK, handle);
								Function.Call(Hash.TASK_PERFORM_SEQUENCE, Game.Player.Character, handle);
								Function.Call(Hash.CLEAR_SEQUENCE_TASK, (void*)&handle);

								Script.Wait(500);

								while (Function.Call<int>(Hash.GET_SEQUENCE_PROGRESS, Game.Player.Character) != -1)
								{
									Script.Wait(0);
								}

								Script.Wait(1000);

								Game.Player.Character.Weapons.Select(WeaponHash.Unarmed);

								HudHandler.HudandRadar(false, false);

								accessCard = World.CreatePropNoOffset(GTA5DEBUG.RequestModel("m23_2_prop_m32_accesscard_01a"), new Vector3(822.4515f, -2202.387f, -50.74113f), new Vector3(0f, 0f, 16.532f), false);

								while (accessCard == null)
								{
									Wait(0);
									accessCard = World.CreatePropNoOffset(GTA5DEBUG.RequestModel("m23_2_prop_m32_accesscard_01a"), new Vector3(822.4515f, -2202.387f, -50.74113f), new Vector3(0f, 0f, 16.532f), false);
								}

								accessCard.AttachTo(Game.Player.Character.Bones[Bone.PH_R_Hand], new Vector3(0f, 0f, 0f), new Vector3(270f, 0f, 0f));
								Entities.ForceEntityAiAndAnimationUpdate(accessCard);

								AnimID = Peds.CreateSynchronizedScene(keyloc, MainEntDoor2.Rotation);

								Tasks.TaskSynchronizedScene(Game.Player.Character, AnimID, dict, "enter", 8f, 8f, 2, 0, 8f, 0);

								while (Peds.GetSynchronizedScenePhase(AnimID) < 1f)
								{
									Script.Wait(0);
								}

								AnimID = Peds.CreateSynchronizedScene(Game.Player.Character.Position, MainEntDoor2.Rotation);

								Tasks.TaskSynchronizedScene(Game.Player.Character, AnimID, dict, "exit", -8f, -8f, 0, 0, -8f, 0);

								while (Peds.GetSynchronizedScenePhase(AnimID) < 1f)
								{
									Script.Wait(0);
								}

								Audios.ReleaseNamedScriptAudioBank("DLC_MPHEIST/HEIST_USE_KEYPAD");

								accessCard.Delete();
								accessCard = null;

								Peds.TakeOwnershipOfSynchronizedScene(AnimID);
								AnimID = 0;

								Players.SetPlayerControl(true, Players.PlayerControlFlags.IgnoreCollision);
								Players.SetEveryoneIgnorePlayer(false);

								Game.Player.Character.Task.ClearAll();

								HudHandler.HudandRadar(true, true);

								// DR1 becomes breakable-into and gets its own blue blip, whose
								// styling waits until AttachedBlip can be read.
								if (DR1 != null)
								{
									DR1.LockStatus = VehicleLockStatus.CanBeBrokenInto;

									DR1.AddBlip();

									while (DR1.AttachedBlip == null)
									{
										Wait(0);
									}

									DR1.AttachedBlip.Sprite = BlipSprite.GangVehicle2;
									DR1.AttachedBlip.Color = BlipColor.Blue;
									DR1.AttachedBlip.Name = "DR1";
								}

								MissionCase = 12;

							}
							else
							{

							}
						}
						else
						{

						}
					}
					else
					{

					}
					break;

				case 12:
					// Three states are checked on every call. In DR1, the player sees the exit
					// objective. In another vehicle, only the subtitle is shown and the case
					// repeats. On foot, the player is told to enter DR1.
					if (DR1 != null)
					{
						if (Game.Player.Character.CurrentVehicle != null)
						{
							if (Game.Player.Character.CurrentVehicle == DR1)
							{
								HudHandler.ShowSubtitle("Exit the ~y~Storage Facilty.~w~");

								if (DR1.AttachedBlip != null)
								{
									// DR1's own blip is hidden with alpha 0 while the player
									// drives it, and a separate mission blip marks the exit. When
									// the player is on foot, that blip is removed and DR1's blip
									// is shown again with alpha 255.
									DR1.AttachedBlip.Alpha = 0;
								}

								HudHandler.DrawMissionMarker(new Vector3(956.8093f, -2335.308f, -49.99962f), 30f, new Vector3(2.5f, 2.5f, 0.5f), Color.Yellow);

								if (missionBlip == null)
								{
									missionBlip = HudHandler.CreateMissionBlip(new Vector3(956.8093f, -2335.308f, -48.99962f), BlipSprite.Standard, BlipColor.Yellow);
									missionBlip.Scale = 0.7f;
								}

								// Reaching within 3 units of the exit point moves DR1 out of the
								// facility during a fade, then returns control.
								if (Game.Player.Character.CurrentVehicle.Position.DistanceTo(new Vector3(956.8093f, -2335.308f, -48.99962f)) < 3f)
								{
									if (missionBlip != null)
									{
										missionBlip.Delete();
										missionBlip = null;
										HudHandler.CLEAR_GPS_ROUTE();
									}

									Players.SetPlayerControl(false, Players.PlayerControlFlags.IgnoreCollision);

									Screen.FadeOut(1000);

									Wait(1000);

									Entities.SetEntityCoords(DR1, new Vector3(1000.552f, -55.39632f, 74.21759f)); // Mid Way
									Entities.SetEntityHeading(DR1, 206.4819f);

									// Only when GuardsAlerted is true: the cap is raised to 5,
									// five stars are applied at once, and police radar blips and
									// dispatch are turned on. Otherwise the drive home starts with
									// no wanted level.
									if (GuardsAlerted)
									{
										HudHandler.Set_Fake_Wanted_Level(0); // Trigger Police Chase
										MaxWantedLevel = 5;
										Players.SetMaxWantedLevel(5);
										Players.SetPlayerWantedLevel(5, false);
										Players.SetPlayerWantedLevelNow(false);
										Players.SetPoliceRadarBlips(true);
										Players.SetDispatchCopsForPlayer(true);
									}

									Wait(2000);

									Screen.FadeIn(1000);

									Players.SetPlayerControl(true, Players.PlayerControlFlags.IgnoreCollision);

									MissionCase = 13;
								}
								else
								{

								}
							}
							else
							{

							}
						}
						else
						{
							HudHandler.ShowSubtitle("Enter the ~b~DR1.~w~");

							if (missionBlip != null)
							{
								missionBlip.Delete();
								missionBlip = null;
								HudHandler.CLEAR_GPS_ROUTE();
							}

							if (DR1.AttachedBlip != null)
							{
								DR1.AttachedBlip.Alpha = 255;
							}
						}
					}
					else
					{

					}
					break;

				case 13:

					if (DR1 != null)
					{
						if (Game.Player.Character.CurrentVehicle != null)
						{
							if (Game.Player.Character.CurrentVehicle == DR1)
							{
								// Delivery is possible only with no wanted level. If
								// TRIGGER_MUSIC_EVENT returns false, it is called one more time.
								if (Game.Player.WantedLevel == 0)
								{
									if (!Audios.TRIGGER_MUSIC_EVENT("FIXER_MED_INTENSITY"))
									{
										Audios.TRIGGER_MUSIC_EVENT("FIXER_MED_INTENSITY");
									}

									HudHandler.ShowSubtitle("Deliver the ~b~DR1~w~ to the ~y~Gooch Garage.~w~");

									if (DR1.AttachedBlip != null)
									{
										DR1.AttachedBlip.Alpha = 0;
									}

									HudHandler.DrawMissionMarker(new Vector3(-1286.902f, -793.8145f, 16.59329f), 30f, new Vector3(2.5f, 2.5f, 0.5f), Color.Yellow);

									if (missionBlip == null)
									{
										missionBlip = HudHandler.CreateMissionBlip(new Vector3(-1286.902f, -793.8145f, 17.59329f), BlipSprite.GangVehicle, BlipColor.Yellow);
										missionBlip.Name = "The Gooch Garage";
									}

									// Within 3 units of the garage point, the music stops, the
									// blip is removed and the player leaves the car. Then a fade,
									// the door sounds and loading of the garage interior run
									// before case 14.
									if (Game.Player.Character.CurrentVehicle.Position.DistanceTo(new Vector3(-1286.902f, -793.8145f, 17.59329f)) < 3f)
									{
										Audios.Stop_Music_Event();

										if (missionBlip != null)
										{
											missionBlip.Delete();
											missionBlip = null;
											HudHandler.CLEAR_GPS_ROUTE();
										}

										if (Game.Player.Character.CurrentVehicle != null)
										{
											Players.SetPlayerControl(false, Players.PlayerControlFlags.IgnoreCollision);

											Game.Player.Character.Task.LeaveVehicle();

											Wait(1000);
										}

										Screen.FadeOut(1000);

										Wait(1000);

										Audios.PlaySoundFrontend(-1, "Garage_Door_Open", "GTAO_Script_Doors_Faded_Screen_Sounds", true);

										Wait(2500);

										Audios.PlaySoundFrontend(-1, "Garage_Door_Close", "GTAO_Script_Doors_Faded_Screen_Sounds", true);
										GarageBusinessInterior.LoadGarageInterior();

										Wait(4000);

										MissionCase = 14;
									}
									else
									{

									}
								}
								else
								{
									// While the player is wanted, only the lose-the-cops objective
									// shows, and DR1's blip stays hidden.
									if (!Audios.TRIGGER_MUSIC_EVENT("FIXER_VEHICLE_ACTION"))
									{
										Audios.TRIGGER_MUSIC_EVENT("FIXER_VEHICLE_ACTION");
									}

									HudHandler.ShowSubtitle("Lose the Cops.");

									if (DR1.AttachedBlip != null)
									{
										DR1.AttachedBlip.Alpha = 0;
									}
								}
							}
							else
							{
								// In a vehicle other than DR1, the mission blip is removed and
								// DR1's blip is shown again so the player can find it.
								if (!Audios.TRIGGER_MUSIC_EVENT("FIXER_VEHICLE_ACTION"))
								{
									Audios.TRIGGER_MUSIC_EVENT("FIXER_VEHICLE_ACTION");
								}

								HudHandler.ShowSubtitle("Enter the ~b~DR1.~w~");

								if (missionBlip != null)
								{
									missionBlip.Delete();
									missionBlip = null;
									HudHandler.CLEAR_GPS_ROUTE();
								}

								if (DR1.AttachedBlip != null)
								{
									DR1.AttachedBlip.Alpha = 255;
								}
							}
						}
						else
						{
							// On foot, the gunfight music plays, and the same blip swap as for
							// another vehicle points back to DR1.
							if (!Audios.TRIGGER_MUSIC_EVENT("FIXER_GUNFIGHT"))
							{
								Audios.TRIGGER_MUSIC_EVENT("FIXER_GUNFIGHT");
							}

							HudHandler.ShowSubtitle("Enter the ~b~DR1.~w~");


							if (missionBlip != null)
							{
								missionBlip.Delete();
								missionBlip = null;
								HudHandler.CLEAR_GPS_ROUTE();
							}

							if (DR1.AttachedBlip != null)
							{
								DR1.AttachedBlip.Alpha = 255;
							}
						}
					}
					else
					{

					}
					break;

				case 14:
					// DR1 and the player are moved to fixed spots, and 5000 ms pass before the
					// celebration cutscene is built.
					if (DR1 != null)
					{
						CruelMasterMC.Common.CEntity.Entities.SetEntityCoords(DR1, new Vector3(1184.39f, -3253.064f, -49.75388f));
						CruelMasterMC.Common.CEntity.Entities.SetEntityHeading(DR1, 150.3918f);
					}

					Players.SetPlayerPos(1287.981f, -3220.160f, 4.903597f, 294.4839f);

					gameTimer = Game.GameTime + 5000;

					while (Game.GameTime < gameTimer)
					{
						Wait(0);
					}

					// The celebration cutscene uses a fixed origin and rotation, which the wait
					// loops below re-apply on every frame.
					missionCutscene = new CutsceneCreation("mph_fin_cel_roo", new Vector3(1274.033f, -3203.54f, -7.894536f), new Vector3(0f, 0f, 182.60571f), true, false, false, false);
					missionCutscene.AddRegisterEntityToList(Game.Player.Character, "MP_1");

					if (GroupPed01 != null)
					{
						missionCutscene.AddRegisterEntityToList(GroupPed01, "MP_2");
					}
					else
					{
						// When GroupPed01 is null, a Gooch ped is created at the player and
						// registered as MP_2. Missing GroupPed02 and GroupPed03 are handled the
						// same way with Vivian and Cruel peds, each given an outfit first.
						Gooch = World.CreatePed(PedHash.ReporterDlc, Game.Player.Character.Position);
						
						while (Gooch == null)
						{
							Wait(0);
							Gooch = World.CreatePed(PedHash.ReporterDlc, Game.Player.Character.Position);
						}

						if (Gooch != null)
						{
							missionCutscene.AddRegisterEntityToList(Gooch, "MP_2");
						}
						else
						{
							missionCutscene.AddRegisterEntityToList(0, "MP_2", Cutscenes.CutsceneUsage.OTHER3);
						}
					}

					if (GroupPed02 != null)
					{
						missionCutscene.AddRegisterEntityToList(GroupPed02, "MP_3");
					}
					else
					{
						Vivian = World.CreatePed(PedHash.FreemodeMale01, Game.Player.Character.Position);

						while (Vivian == null)
						{
							Wait(0);
							Vivian = World.CreatePed(PedHash.FreemodeMale01, Game.Player.Character.Position);
						}

						GetVivOutfit(Vivian);

						if (Vivian != null)
						{
							missionCutscene.AddRegisterEntityToList(Vivian, "MP_3");
						}
						else
						{
							missionCutscene.AddRegisterEntityToList(0, "MP_3", Cutscenes.CutsceneUsage.OTHER3);
						}
					}

					if (GroupPed03 != null)
					{
						missionCutscene.AddRegisterEntityToList(GroupPed03, "MP_4");
					}
					else
					{
						Cruel = World.CreatePed(PedHash.FreemodeMale01, Game.Player.Character.Position);

						while (Cruel == null)
						{
							Wait(0);
							Cruel = World.CreatePed(PedHash.FreemodeMale01, Game.Player.Character.Position);
						}

						GTA5DEBUG.GetCruelOutfit(Cruel);

						if (Cruel != null)
						{
							missionCutscene.AddRegisterEntityToList(Cruel, "MP_4");
						}
						else
						{
							missionCutscene.AddRegisterEntityToList(0, "MP_4", Cutscenes.CutsceneUsage.OTHER3);
						}
					}

					// Four collision names are registered with handle 0 and usage OTHER3 before
					// the cutscene starts. Skipping is then turned off.
					missionCutscene.AddRegisterEntityToList(0, "collision_4t65uql", Cutscenes.CutsceneUsage.OTHER3);
					missionCutscene.AddRegisterEntityToList(0, "collision_f9gl12", Cutscenes.CutsceneUsage.OTHER3);
					missionCutscene.AddRegisterEntityToList(0, "collision_xtebs0", Cutscenes.CutsceneUsage.OTHER3);
					missionCutscene.AddRegisterEntityToList(0, "collision_xtebs1", Cutscenes.CutsceneUsage.OTHER3);
					missionCutscene.StartCutscene();
					Cutscenes.SetCutsceneCanBeSkipped(false);

					// MaskOFF and OutfitOFF run only when the face or the outfit was grabbed in
					// case 0.
					if (PedOutfit.FaceGrabbed)
					{
						PedOutfit.MaskOFF(Game.Player.Character);
					}

					if (PedOutfit.OutfitGrabbed)
					{
						PedOutfit.OutfitOFF(Game.Player.Character);
					}

					Screen.FadeIn(1000);

					// When Gooch is set, the origin is re-applied every frame for 500 ms, and then
					// the extra voice line starts.
					if (Gooch != null)
					{
						gameTimer = Game.GameTime + 500;

						while (Game.GameTime < gameTimer)
						{
							Cutscenes.SetCutsceneOriginAndRotation("mph_fin_cel_roo", missionCutscene.Pos, missionCutscene.Rot);
							Wait(0);
						}

						missionAudio = new SoundPlayerEx("./scripts/TGGAssets/Voicelines/HeistMission104/HM104_Ext.wav");

						missionAudio.PlayAsync();
					}

					while (Cutscenes.GetCutsceneTime() < 5000)
					{
						Cutscenes.SetCutsceneOriginAndRotation("mph_fin_cel_roo", missionCutscene.Pos, missionCutscene.Rot);
						Wait(0);
					}

					// When Gooch is set, a hostile Yeti ped is created once cutscene time passes
					// 5000 ms, configured, and tasked to fight Gooch. It is deleted again after
					// 13500 ms of cutscene time plus 1000 ms.
					if (Gooch != null)
					{
						Yeti = World.CreatePed(PedHash.Movspace01SMM, new Vector3(1276.116f, -3218.438f, 4.901045f), 271.5286f);

						while (Yeti == null)
						{
							Wait(0);
							Yeti = World.CreatePed(PedHash.Movspace01SMM, new Vector3(1276.116f, -3218.438f, 4.901045f), 271.5286f);
						}

						Weapons.GiveWeaponToPed(Yeti, GTA5DEBUG.joaat("GADGET_PARACHUTE"), 0, false, false);

						Peds.SetPedDefaultComponentVariation(Yeti);
						Peds.SetPedHighlyPerceptive(Yeti, true);
						Peds.SetPedCombatAttributes(Yeti, Peds.CombatAttributes.CA_ALWAYS_FIGHT, true);
						Entities.SetEntityOnlyDamagedByPlayer(Yeti, true);
						Entities.SetEntityHealth(Yeti, 1300);
						Weapons.SetPedDropsWeaponsWhenDead(Yeti, false);
						Peds.SetPedMoney(Yeti, 0);
						Peds.SetRagdollBlockingFlags(Yeti, 8339);
						Yeti.RelationshipGroup = AiTeam;
						Peds.SetPedAsEnemy(Yeti, true);
						Entities.SetEntityOnlyDamagedByPlayer(Yeti, true);
						Peds.SetPedSeeingRange(Yeti, 20.0f);
						Peds.SetPedHearingRange(Yeti, 20.0f);
						Entities.SetEntityMaxHealth(Yeti, 1000);
						Peds.SetPedConfigFlag(Yeti, Peds.PedConfigFlags.PED_FLAG_CAN_FLY_THRU_WINDSCREEN, true);
						Peds.SetPedConfigFlag(Yeti, Peds.PedConfigFlags.BlockAttackScriptEvents, true);
						Peds.SetPedConfigFlag(Yeti, Peds.PedConfigFlags.RemoveDeadExtraFarAway, true);
						Peds.SetPedDiesWhenInjured(Yeti, false);
						Peds.SetPedConfigFlag(Yeti, Peds.PedConfigFlags.DisableAmbientMeleeMoves, true);
						Peds.SetPedDiesInWater(Yeti, false);
						Peds.SetPedConfigFlag(Yeti, Peds.PedConfigFlags.BlockWeaponReactionsUnlessDead, true);
						Peds.SetPedConfigFlag(Yeti, Peds.PedConfigFlags.SupressShockingEvents, true);
						Peds.SetPedConfigFlag(Yeti, Peds.PedConfigFlags.DisableShockingDrivingOnPavementEvents, true);
						Peds.SetPedConfigFlag(Yeti, Peds.PedConfigFlags.DisablePanicInVehicle, true);
						Peds.SetPedFleeAttributes(Yeti, Peds.FleeAttributes.DisableCombatGetOutVehicle, true);
						Peds.SetPedCombatAttributes(Yeti, Peds.CombatAttributes.CA_PERFECT_ACCURACY, true);
						Peds.SetPedTargetLossResponse(Yeti, Peds.CombatTargetLossRespoonseFlags.SEARCH_IN_AREA);
						Peds.SetPedHelmet(Yeti, false);
						Peds.SetPedSuffersCriticalHits(Yeti, false);
						Audios.StopPedSpeaking(Yeti, true);
						// The movement clip set must finish loading before SetPedMovementClipset.
						// It is removed right after it is applied.
						Peds.RequestClipSet(YetiClipSet);

						while (!Peds.HasClipSetLoaded(YetiClipSet))
						{
							Wait(0);
						}

						Peds.SetPedMovementClipset(Yeti, YetiClipSet, 0.25f);
						Peds.RemoveClipSet(YetiClipSet);
						Peds.SetPedConfigFlag(Yeti, Peds.PedConfigFlags.SupressShockingEvents, true);
						Peds.SetPedMinGroundTimeForStungun(Yeti, 0);
						Audios.DisablePedPainAudio(Yeti, true);
						Yeti.BlockPermanentEvents = true;
						Yeti.AlwaysKeepTask = true;
						Yeti.Task.FightAgainst(Gooch);
					}

					while (Cutscenes.GetCutsceneTime() < 13500)
					{
						Cutscenes.SetCutsceneOriginAndRotation("mph_fin_cel_roo", missionCutscene.Pos, missionCutscene.Rot);
						Wait(0);
					}

					// Render phases are paused and the HUD and control are turned off while the
					// payout wall is shown. Both come back after the cutscene.
					Graphics.TogglePausedRenderphases(false);
					HudHandler.HudandRadar(false, false);
					Players.SetPlayerControl(false, Players.PlayerControlFlags.None);

					Wait(1000);

					if (Yeti != null)
					{
						Yeti.Delete();
						Yeti = null;
					}

					// ClubPeds starts at 3 and adds one for each crew member present. Each present
					// member also reserves 20 percent in LivingclubMembers, which lowers the
					// player's share.
					int[] LivingclubMembers = new int[4];
					int ClubPeds = 3;

					if (GroupPed01 != null)
					{
						LivingclubMembers[0] = 20;
						ClubPeds++;
					}

					if (GroupPed02 != null)
					{
						LivingclubMembers[1] = 20;
						ClubPeds++;
					}

					if (GroupPed03 != null)
					{
						LivingclubMembers[2] = 20;
						ClubPeds++;
					}

					// With R_Payout at 1698500, each 10 percent cut (Fixer and Rock) is 169850.
					// Main is 80 percent minus 20 per member: 1358800 with no crew and 339700 with
					// all three. The product 80 * 1698500 = 135880000 still fits in int before the
					// division.
					int R_Payout = 1698500;

					int Fixer = (int)Math.Round(10 * R_Payout / 100d);
					int Rock = (int)Math.Round(10 * R_Payout / 100d);

					int Main = (int)Math.Round((80 - LivingclubMembers[0] - LivingclubMembers[1] - LivingclubMembers[2]) * R_Payout / 100d);
					int Amanda = (int)Math.Round(20 * R_Payout / 100d);
					int Cruelll = (int)Math.Round(20 * R_Payout / 100d);
					int Veng = (int)Math.Round(20 * R_Payout / 100d);

					// The wall takes ClubPeds as a count and Main as the headline value. Chunks
					// follow for the potential take, the two 10 percent cuts, the player's share
					// and each present member's 20 percent.
					missionShardWall = new MissionShardWall("~w~HEIST PASSED~w~", "The Podium Gift Lift", 5000, 100, 2, ClubPeds, 0, 13000, true, "Your Final Take", "$" + Main.ToString("#,###"));

					missionShardWall.AddShardChunk("Potential Take", "$" + R_Payout.ToString("#,###"));
					missionShardWall.AddShardChunk("Vivian's Cut", "-$" + Rock.ToString("#,###"));
					missionShardWall.AddShardChunk("Bitch Ass Yeti's Cut", "-$" + Fixer.ToString("#,###"));

					missionShardWall.AddShardChunk(Game.Player.Name + "'s Cut", "$" + Main.ToString("#,###"));

					// Each member's label is its blip name when it has a blip, otherwise the fixed
					// "Crew Member" label with its number.
					if (GroupPed01 != null)
					{
						string clubMates = "Crew Member 1";

						if (GroupPed01.AttachedBlip != null)
						{
							clubMates = GroupPed01.AttachedBlip.Name;
						}

						missionShardWall.AddShardChunk(clubMates + "'s Cut", "$" + Amanda.ToString("#,###"));
					}

					if (GroupPed02 != null)
					{
						string clubMates = "Crew Member 2";

						if (GroupPed02.AttachedBlip != null)
						{
							clubMates = GroupPed02.AttachedBlip.Name;
						}

						missionShardWall.AddShardChunk(clubMates + "'s Cut", "$" + Cruelll.ToString("#,###"));
					}

					if (GroupPed03 != null)
					{
						string clubMates = "Crew Member 3";

						if (GroupPed03.AttachedBlip != null)
						{
							clubMates = GroupPed03.AttachedBlip.Name;
						}

						missionShardWall.AddShardChunk(clubMates + "'s Cut", "$" + Veng.ToString("#,###"));
					}
					missionShardWall.DisplayShardWall();
					missionShardWall = null;

					// Waits for the cutscene to end, then stops cutscene audio and any voice line
					// before fading out.
					while (!Cutscenes.HasCutsceneFinished())
					{
						Cutscenes.SetCutsceneOriginAndRotation("mph_fin_cel_roo", missionCutscene.Pos, missionCutscene.Rot);
						Wait(0);
					}

					Cutscenes.StopCutsceneAudio();

					if (missionAudio != null)
					{
						missionAudio.Stop();
						missionAudio = null;
					}

					Screen.FadeOut(1000);

					Wait(1000);

					Graphics.TogglePausedRenderphases(true);
					HudHandler.HudandRadar(true, true);
					Wait(1000);

					Screen.FadeIn(1000);

					Players.SetPlayerControl(true, Players.PlayerControlFlags.None);

					Cameras.ResetGamplayCam();

					if (GTA5DEBUG.GTADEBUG) Notification.Show("$" + Main.ToString("#,###"));

					// Only Main is added to the player's money. The crew shares and the two 10
					// percent cuts are shown but not paid here.
					Game.Player.Money = Game.Player.Money + Main;

					// The three prep flags are reset and story progress is set before
					// EndMission(true) closes the mission.
					HeistTable.Prep1 = false;
					HeistTable.Prep2 = false;
					HeistTable.Prep3 = false;

					Story.SetProgress();

					EndMission(true);
					break;

			}
		}
	}
}
