/*
 * Runs a vehicle-import mission as a state machine: UpdateMission advances MissionCase from 0 to 4
 * (transition to the garage, spawn a barge scene with armed guards, approach the barge, steal the
 * vehicle, drive it back), and UpdateStats runs SpawnControl and FailControl alongside it.
 * VehicleData comes from BusinessComputer.SelectedVehicle in StartMission, and every later stage
 * reads its Name, Value and DamagedValue. VehicleDamageControl raises DamagedValue while the
 * player drives, and that total lowers both the payout and the HUD value. Success and failure both
 * end through EndMission, which calls MissionCleanup to restore world settings and delete spawned
 * entities.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;

using GTA;
using GTA.Math;
using GTA.Native;
using GTA.UI;


using CruelMasterMC.Common.CAudio;
using CruelMasterMC.Common.CCutscene;
using CruelMasterMC.Common.CDEBUG;
using CruelMasterMC.Common.CEntity;
using CruelMasterMC.Common.CGraphic;
using CruelMasterMC.Common.CMath;
using CruelMasterMC.Common.CPed;
using CruelMasterMC.Common.CPlayer;
using CruelMasterMC.Common.CTask;
using CruelMasterMC.Common.CVehicle;
using CruelMasterMC.Common.CWeapon;
using CruelMasterMC.Common.XmlClasses;

using CPed = CruelMasterMC.Common.CPed;
using CPlayer = CruelMasterMC.Common.CPlayer;
using CVehicle = CruelMasterMC.Common.CVehicle;

using TheGoochGarage.GarageBusiness;

namespace TheGoochGarage.GarageBusiness.Missions {
	public class BusinessMission07 : Mission {
		/// <summary>
		/// Current stage of UpdateMission; SpawnControl and FailControl also switch on it, so
		/// respawn points and fail checks follow the same stage.
		/// </summary>
		public int MissionCase = 0;
		/// <summary>
		/// Synchronized scene id; 0 means none, and MissionCleanup only takes ownership of the
		/// scene when it is non-zero.
		/// </summary>
		public int AnimID = 0;

		/// <summary>
		/// Drawn once per mission instance; it picks the barge XML file, the vehicle spawn point
		/// and the BargeRespawns key, so it must stay within the keys 0 to 2.
		/// </summary>
		public int RandomLocation = Maths.GetRandomIntInRange(0, 3);
		/// <summary>
		/// Guard relationship group, created when the mission object is built; case 1 sets mutual
		/// hate between it and playersTeam.
		/// </summary>
		public int AiTeam = World.AddRelationshipGroup("aiteam").Hash;
		public int playersTeam = Function.Call<int>(Hash.GET_HASH_KEY, "PLAYER");

		public VehicleComputerData VehicleData = null;

		public Blip missionBlip;

		public MissionShard missionShard = null;
		public MissionShardWall missionShardWall = null;

		public Vehicle missionVehicle;
		public Camera CutsceneCam;
		public Camera CutsceneCam2;
		public CutsceneCreation missionCutscene = null;
		public SoundPlayerEx missionAudio = null;
		public XmlMapConverter BargeArea = null;
		public Prop BargeCol1;
		public Prop BargeCol2;
		/// <summary>
		/// Respawn points per barge location, keyed like RandomLocation; each Vector4 holds X, Y, Z
		/// and heading in W.
		/// </summary>
		public Dictionary<int, List<Vector4>> BargeRespawns = new Dictionary<int, List<Vector4>>() {
			[0] = new List<Vector4>() {
				new Vector4(-1426.541f, -2198.134f, 10.38593f, 115.3218f),
				new Vector4(-1558.367f, -2406.549f, 5.686953f, 7.047147f),
			},
			[1] = new List<Vector4>() {
				new Vector4(-2680.744f, 2490.957f, 2.706851f, 79.17209f),
				new Vector4(-2770.608f, 2381.734f, 1.6713741f, 7.851742f),
			},
			[2] = new List<Vector4>() {
				new Vector4(-638.8825f, 6169.279f, 2.028006f, 14.28543f),
				new Vector4(-522.7558f, 6311.181f, 9.96096f, 73.24219f),
			},
		};


		/// <summary>
		/// Game time in ms until which the value panel shows red; each new damage charge pushes it
		/// 500 ms ahead.
		/// </summary>
		public int redTimer = 0;
		/// <summary>
		/// Game time before which generic hits are cleared without being charged; set 1000 ms ahead
		/// after each generic charge.
		/// </summary>
		public int VehicleDamageTimer = 0;
		/// <summary>
		/// One flag per door index, so each broken door is charged only once.
		/// </summary>
		public bool[] DoorsDamaged = new bool[6];
		/// <summary>
		/// One flag per tyre index checked, so each burst tyre is charged only once.
		/// </summary>
		public bool[] TiresDamaged = new bool[48];

		/// <summary>
		/// Draws the value panel with Value minus DamagedValue, e.g. 150,000 − 20,000 shows
		/// "$130,000".
		/// </summary>
		public void DisplayVehicleValue() {

			// Inside the 500 ms window after a charge, a red background is added and the amount is
			// drawn in red; otherwise the text is white.
			if (Game.GameTime < redTimer) {
				HudHandler.drawSprite2("timerbars", "all_red_bg", 0.880f, 0.906f, 0.2000f, 0.040f, 255, 255, 255, 130);
				HudHandler.drawSprite2("timerbars", "all_black_bg", 0.880f, 0.906f, 0.2000f, 0.040f, 255, 255, 255, 130);
				HudHandler.drawText3(VehicleData.Name + "'s Value", 0.78f, 0.890f, 0.4f, 255, 255, 255, 2, 0.00f, 0.87f);
				Function.Call(Hash.BEGIN_TEXT_COMMAND_DISPLAY_TEXT, "STRING");
				Function.Call(Hash.ADD_TEXT_COMPONENT_SUBSTRING_PLAYER_NAME, "$" + (VehicleData.Value - VehicleData.DamagedValue).ToString("#,###"));
				Function.Call(Hash.SET_TEXT_COLOUR, 255, 0, 0, 255);
				Function.Call(Hash.SET_TEXT_SCALE, 0f, 0.56f);
				Function.Call(Hash.SET_TEXT_RIGHT_JUSTIFY, true);
				Function.Call(Hash.SET_TEXT_WRAP, 0.88f, 0.975f);
				Function.Call(Hash.END_TEXT_COMMAND_DISPLAY_TEXT, 0.87f, 0.885f, 0.1f);
			} else {
				HudHandler.drawSprite2("timerbars", "all_black_bg", 0.880f, 0.906f, 0.2000f, 0.040f, 255, 255, 255, 130);
				HudHandler.drawText3(VehicleData.Name + "'s Value", 0.78f, 0.890f, 0.4f, 255, 255, 255, 2, 0.00f, 0.87f);
				Function.Call(Hash.BEGIN_TEXT_COMMAND_DISPLAY_TEXT, "STRING");
				Function.Call(Hash.ADD_TEXT_COMPONENT_SUBSTRING_PLAYER_NAME, "$" + (VehicleData.Value - VehicleData.DamagedValue).ToString("#,###"));
				Function.Call(Hash.SET_TEXT_COLOUR, 255, 255, 255, 255);
				Function.Call(Hash.SET_TEXT_SCALE, 0f, 0.56f);
				Function.Call(Hash.SET_TEXT_RIGHT_JUSTIFY, true);
				Function.Call(Hash.SET_TEXT_WRAP, 0.88f, 0.975f);
				Function.Call(Hash.END_TEXT_COMMAND_DISPLAY_TEXT, 0.87f, 0.885f, 0.1f);
			}
			

		}

		/// <summary>
		/// Called every frame in stage 4; converts hits, broken doors and burst tyres into
		/// DamagedValue, which FailControl compares with Value.
		/// </summary>
		public void VehicleDamageControl() {
			// Hides the panel once damage reaches the full value; FailControl ends the mission in
			// that case.
			if (VehicleData.DamagedValue < VehicleData.Value) {
				DisplayVehicleValue();
			}
			
			// Cooldown gate: without it, a vehicle still registering damage would be charged again
			// every frame.
			if (Game.GameTime > VehicleDamageTimer) {
				if ((Entities.HasEntityBeenDamagedByAnyObject(missionVehicle) || Entities.HasEntityBeenDamagedByAnyPed(missionVehicle)) || Entities.HasEntityBeenDamagedByAnyVehicle(missionVehicle)) {
					// Each generic hit costs 1,000 to 5,000; clearing the last-damage record stops
					// the same hit from being counted on the next frame.
					VehicleData.DamagedValue += Maths.GetRandomIntInRange(1000, 5000);
					Entities.ClearEntityLastDamageEntity(missionVehicle);
					
					if (GTA5DEBUG.GTADEBUG) Notification.Show("Vehicle Damaged");

					redTimer = Game.GameTime+500;
					VehicleDamageTimer = Game.GameTime + 1000;
				}

				// Door and tyre checks run only outside the cooldown, but their flags alone keep
				// each part from being charged twice.
				for (int i = 0; i < DoorsDamaged.Length; i++) {
					if (!DoorsDamaged[i]) {
						if (missionVehicle.Doors[(VehicleDoorIndex) i].IsBroken) {
							//Door Damage A Lot
							VehicleData.DamagedValue += Maths.GetRandomIntInRange(6000, 10000);
							Entities.ClearEntityLastDamageEntity(missionVehicle);
							
							if (GTA5DEBUG.GTADEBUG) Notification.Show(string.Format("Door Damaged {0}", i));
							redTimer = Game.GameTime + 500;
							DoorsDamaged[i] = true;
						}
					}
				}

				for (int i = 0; i < TiresDamaged.Length; i++) {
					if (!TiresDamaged[i]) {
						if (Vehicles.IsVehicleTyreBurst(missionVehicle, i, false)) {
							//Tire Damage A lot
							VehicleData.DamagedValue += Maths.GetRandomIntInRange(6000, 8000);
							Entities.ClearEntityLastDamageEntity(missionVehicle);
							
							if (GTA5DEBUG.GTADEBUG) Notification.Show("Tire Damaged");
							redTimer = Game.GameTime + 500;
							TiresDamaged[i] = true;
						}
					}
				}

			} else {
				// During the cooldown, hits are cleared uncharged, so they are not billed once the
				// timer runs out.
				if ((Entities.HasEntityBeenDamagedByAnyObject(missionVehicle) || Entities.HasEntityBeenDamagedByAnyPed(missionVehicle)) || Entities.HasEntityBeenDamagedByAnyVehicle(missionVehicle)) {
					Entities.ClearEntityLastDamageEntity(missionVehicle);
				}
			}

			}

		/// <summary>
		/// Sets up the mission before the first UpdateMission; VehicleData must be assigned here,
		/// because every stage reads it.
		/// </summary>
		public override void StartMission() {
			base.StartMission();
			VehicleData = BusinessComputer.SelectedVehicle;


			Respawn.playerSpawn = Respawn.SpawnHere(new[] {
				new Vector4(-1290.512f, -796.658f, 16.59339f, 132.5893f),
			});
			// Wanted level is zeroed and capped at 0 for the whole mission; MissionCleanup
			// restores the cap to 5.
			Game.Player.WantedLevel = 0;
			MaxWantedLevel = 0;
			Audio.SetAudioFlag(AudioFlags.WantedMusicDisabled, true);
			Audio.SetAudioFlag(AudioFlags.DisableFlightMusic, true);
			Mission.GangHassle(false);

			// Respawn stat, gang hassle and the audio flags are switched here and switched back in
			// MissionCleanup.
			Respawn.SetRespawnStat(false);

			// Picks one of three start music events; the idle and medium-intensity events follow
			// in any case.
			switch (Maths.GetRandomIntInRange(0, 3)) {
				case 0:
					Audios.TRIGGER_MUSIC_EVENT("MPSUM2_EXEC_IDLE_START");
					break;
				case 1:
					Audios.TRIGGER_MUSIC_EVENT("MP_MC_TUNER_START_MUSIC");
					break;
				case 2:
					Audios.TRIGGER_MUSIC_EVENT("MP_MC_FIXER_START_MUSIC");
					break;
			}

			Audios.TRIGGER_MUSIC_EVENT("MPSUM2_EXEC_IDLE");
			Audios.TRIGGER_MUSIC_EVENT("MPSUM2_EXEC_MED_INTENSITY");
		}
		/// <summary>
		/// Called repeatedly; each case runs its work and sets MissionCase to move on, and the Wait
		/// calls block inside the call.
		/// </summary>
		public override void UpdateMission() {
			base.UpdateMission();

			switch (MissionCase) {
				case 0:
					// Stage 0 runs once: fade, leave the computer, teleport outside the garage and
					// start walking, then show the intro shard and message.
					Screen.FadeOut(1000);
					BusinessComputerScaleform.DrawComputerTimed(1000);

					BusinessComputer.ExitComputer();
					Function.Call(Hash.PLAY_SOUND_FRONTEND, -1, "Garage_Door_Close", "GTAO_Script_Doors_Faded_Screen_Sounds", true);
					// Screen stays dark for 5 seconds while the player is moved, so the teleport
					// is not visible.
					Wait(5000);
					CPlayer.Players.SetPlayerPos(-1286.606f, -793.6342f, 16.59347f, 128.8591f);

					CPlayer.Players.ResetPlayerInputGait();
					CPlayer.Players.SimulatePlayerInputGait();
					CPed.Peds.ForcePedMotionState(Game.Player.Character, CPed.Peds.MotionStates.WalkLoco);

					Screen.FadeIn(1000);
					Wait(1000);
					missionShard = new MissionShard(false);
					missionShard.Shard_In("VEHICLE IMPORT", "Import the " + VehicleData.Name + ".");
					missionShard = null;

					HudHandler.ShowNotificationExtra("char_gooch", "char_gooch", "The Gooch", "", false, new[] {
						"There's a barge unloading stuff out by it's coast, including the ", VehicleData.Name + ". Go henceforth and grabith & Deliverith."
					});

					MissionCase = 1;
					break;
				case 1:
					// Loads BargeVar00 to BargeVar02 based on RandomLocation, then blocks until
					// SceneCreated before reading the scene's lists.
					BargeArea = new XmlMapConverter(string.Format("scripts\\TGGAssets\\LevelDesign\\BM_07\\BargeVar0{0}.xml", RandomLocation));
					while (BargeArea == null) {
						Wait(0);
					}

					// Scenery, NPCs and Vehs are read only after this loop, once the scene reports
					// it has been created.
					while (!BargeArea.SceneCreated) {
						Wait(0);
					}

					List<Prop> Props = BargeArea.Scenery;
					if (Props.Count > 0) {
						for (int i = 0; i < Props.Count; i++) {
							if (Props[i] != null) {
								Props[i].IsPositionFrozen = true;
							}
						}
					}

					List<Ped> Peds = BargeArea.NPCs;
					if (Peds.Count > 0) {
						for (int i = 0; i < Peds.Count; i++) {
							if (Peds[i] != null) {
								Peds[i].Armor = 200;
								Peds[i].ShootRate = 15;
								Peds[i].Accuracy = 20;
								Peds[i].FiringPattern = FiringPattern.BurstFire;
								Peds[i].SeeingRange = 25;
								Peds[i].HearingRange = 25;
								Peds[i].VisualFieldPeripheralRange = 25;
								CPed.Peds.SetPedCombatAttributes(Peds[i], CPed.Peds.CombatAttributes.CanCommandeerVehicles, true);
								CPed.Peds.SetPedCombatAttributes(Peds[i], CPed.Peds.CombatAttributes.CanLeaveVehicle, false);
								CPed.Peds.SetPedCombatAbility(Peds[i], CPed.Peds.CombatAbilityLevel.Professional);
								CPed.Peds.SetPedCombatMovement(Peds[i], Maths.GetRandomIntInRange(1, 4));

								// Each guard gets one of three weapons at random, with a Pistol
								// default if no case matches.
								WeaponHash WepToGive = WeaponHash.Pistol;
								switch (Maths.GetRandomIntInRange(0, 3)) {
									case 0:
										WepToGive = WeaponHash.Pistol;
										break;
									case 1:
										WepToGive = WeaponHash.PumpShotgun;
										break;
									case 2:
										WepToGive = unchecked((WeaponHash)0xC78D71B4);
										break;
								}

								Weapons.GiveWeaponToPed(Peds[i], WepToGive, 10000, false, true);
								Weapons.SetCurrentPedWeapon(Peds[i], WepToGive, true);
								Peds[i].RelationshipGroup = AiTeam;

								CPed.Peds.SetRelationshipBetweenGroups(CPed.Peds.RelationshipTypes.Hate, AiTeam, playersTeam);
								CPed.Peds.SetRelationshipBetweenGroups(CPed.Peds.RelationshipTypes.Hate, playersTeam, AiTeam);

								// Guards play a random idle scenario, so they look idle until the
								// player is spotted.
								switch (Maths.GetRandomIntInRange(0, 5)) {
									case 0:
										Peds[i].Task.StartScenario("WORLD_HUMAN_SMOKING", Peds[i].Heading);
										break;
									case 1:
										Peds[i].Task.StartScenario("WORLD_HUMAN_GUARD_STAND", Peds[i].Heading);
										break;
									case 2:
										Peds[i].Task.StartScenario("WORLD_HUMAN_STAND_MOBILE", Peds[i].Heading);
										break;
									case 3:
										Peds[i].Task.StartScenario("WORLD_HUMAN_DRINKING", Peds[i].Heading);
										break;
									case 4:
										Peds[i].Task.StartScenario("WORLD_HUMAN_HANG_OUT_STREET", Peds[i].Heading);
										break;
								}

								// Switching to unarmed after the scenario starts keeps guards
								// unarmed while they idle; the given weapon stays in their
								// inventory.
								Weapons.SetCurrentPedWeapon(Peds[i], WeaponHash.Unarmed, true);
							}
						}
					}

					List<Vehicle> Vehs = BargeArea.Vehs;
					if (Vehs.Count > 0) {
						for (int i = 0; i < Vehs.Count; i++) {

							if (Vehs[i] != null) {
								Vehs[i].LockStatus = VehicleLockStatus.Locked;
							}
						}
					}
					// Both collision props use the position and rotation of Scenery[0], so the
					// scene file must list the barge first and Scenery must not be empty.
					BargeCol1 = World.CreatePropNoOffset(GTA5DEBUG.RequestModel("m23_1_prop_m31_barge_col_01"), BargeArea.Scenery[0].Position, BargeArea.Scenery[0].Rotation, false);
					while (BargeCol1 == null) {
						Wait(0);
						BargeCol1 = World.CreatePropNoOffset(GTA5DEBUG.RequestModel("m23_1_prop_m31_barge_col_01"), BargeArea.Scenery[0].Position, BargeArea.Scenery[0].Rotation, false);
					}
					BargeCol1.IsPositionFrozen = true;

					BargeCol2 = World.CreatePropNoOffset(GTA5DEBUG.RequestModel("m23_1_prop_m31_barge_col_02"), BargeArea.Scenery[0].Position, BargeArea.Scenery[0].Rotation, false);
					while (BargeCol2 == null) {
						Wait(0);
						BargeCol2 = World.CreatePropNoOffset(GTA5DEBUG.RequestModel("m23_1_prop_m31_barge_col_02"), BargeArea.Scenery[0].Position, BargeArea.Scenery[0].Rotation, false);
					}
					BargeCol2.IsPositionFrozen = true;

					// Vehicle spawn point and heading per barge location, matching the chosen XML
					// file.
					switch (RandomLocation) {
						case 0:
							missionVehicle = World.CreateVehicle(VehicleData.vehicleHash, new Vector3(-1643.06f, -2328.212f, 2.874623f), 273.7701f);
							break;
						case 1:
							missionVehicle = World.CreateVehicle(VehicleData.vehicleHash, new Vector3(-2827.333f, 2531.113f, 3.116928f), 252.286f);
							break;
						case 2:
							missionVehicle = World.CreateVehicle(VehicleData.vehicleHash, new Vector3(-579.2753f, 6447.563f, 3.018184f), 213.902f);
							break;
					}

					while (missionVehicle == null) {
						Wait(0);
						missionVehicle = World.CreateVehicle(VehicleData.vehicleHash, new Vector3(-579.2753f, 6447.563f, 3.018184f), 213.902f);
					}
					// Stays locked and its blip hidden (alpha 0) until stage 2 detects the player
					// within 100 units of the barge.
					missionVehicle.LockStatus = VehicleLockStatus.Locked;
					missionVehicle.AddBlip();
					while (missionVehicle.AttachedBlip == null) {
						Wait(0);
					}
					missionVehicle.AttachedBlip.Sprite = (BlipSprite)0x32B;
					missionVehicle.AttachedBlip.Color = BlipColor.Blue;
					missionVehicle.AttachedBlip.Name = VehicleData.Name;
					missionVehicle.AttachedBlip.Alpha = 0;

					Audios.TRIGGER_MUSIC_EVENT("FIXER_GUNFIGHT");
					MissionCase = 2;
					break;
				case 2:
					// On the first pass the barge blip is created; on later passes the subtitle
					// shows and distance is checked against that blip.
					if (missionBlip == null) {
						missionBlip = HudHandler.CreateMissionBlip(BargeArea.Scenery[0].Position, BlipSprite.Standard, (BlipColor)66);
					} else {
						HudHandler.ShowSubtitle("Go to the ~y~Barge.~w~");
						// Within 100 units: guards get red blips, the vehicle blip is revealed and
						// flashes for 4 seconds, and the vehicle can be broken into.
						if (Game.Player.Character.Position.DistanceTo(missionBlip.Position) < 100.0f) {
							missionBlip.Delete();
							missionBlip = null;
							HudHandler.CLEAR_GPS_ROUTE();
							CPed.Peds.BlipPedsList(BargeArea.NPCs, 270, BlipColor.Red, "Coast Guard");

							if (missionVehicle != null) {
								if (missionVehicle.AttachedBlip != null) {
									missionVehicle.AttachedBlip.Alpha = 255;
									HudHandler.SetBlipFlashes(missionVehicle.AttachedBlip, true);
									HudHandler.SetBlipFlashInterval(missionVehicle.AttachedBlip, 250);
									HudHandler.SetBlipFlashTimer(missionVehicle.AttachedBlip, 4000);
									HudHandler.FlashMinimapDisplay();
								}
								missionVehicle.LockStatus = VehicleLockStatus.CanBeBrokenInto;
							}
							HudHandler.ShowNotificationExtra("char_gooch", "char_gooch", "The Gooch", "", false, new[] {
								"Did I forget to mention the heavily armed coast guards? ", "Well I am now."
							});

							Audios.TRIGGER_MUSIC_EVENT("MP_MC_FIXER_ACTION");
							MissionCase = 3;
						}
					}
					break;
				case 3:
					HudHandler.ShowSubtitle("Steal the ~b~" + VehicleData.Name + ".~w~");
					// Clearing damage on entry means hits taken before the player got in are not
					// charged when stage 4 starts.
					if (missionVehicle != null && Game.Player.Character.CurrentVehicle == missionVehicle) {
						Notification.Show("You collected the " + VehicleData.Name + ".");
						Entities.ClearEntityLastDamageEntity(missionVehicle);
						MissionCase = 4;
					}

					break;
				case 4:
					if (missionVehicle != null) {
						// Damage is tracked whether or not the player is inside.
						VehicleDamageControl();

						if (Game.Player.Character.CurrentVehicle == missionVehicle) {
							if (!Audios.TRIGGER_MUSIC_EVENT("FIXER_MED_INTENSITY")) {
								Audios.TRIGGER_MUSIC_EVENT("FIXER_MED_INTENSITY");
							}
							HudHandler.ShowSubtitle("Deliver the ~b~" + VehicleData.Name + "~w~ to the ~y~Gooch Garage.~w~");
							if (missionVehicle.AttachedBlip != null) {
								missionVehicle.AttachedBlip.Alpha = 0;
							}
							HudHandler.DrawMissionMarker(new Vector3(-1286.902f, -793.8145f, 16.59329f), 30.0f, new Vector3(2.5f, 2.5f, 0.5f), Color.Yellow);

							// The garage blip is made once per drive; the out-of-vehicle branch
							// deletes it, so re-entering creates it again.
							if (missionBlip == null) {
								missionBlip = HudHandler.CreateMissionBlip(new Vector3(-1286.902f, -793.8145f, 17.59329f), (BlipSprite)830, (BlipColor)66);
								missionBlip.Name = "The Gooch Garage";
							}

							// Delivery triggers when the vehicle is within 3 units of the garage
							// point.
							if (Game.Player.Character.CurrentVehicle.Position.DistanceTo(new Vector3(-1286.902f, -793.8145f, 17.59329f)) < 3.0f) {
								Audios.Stop_Music_Event();
								if (missionBlip != null) {
									missionBlip.Delete();
									missionBlip = null;
									HudHandler.CLEAR_GPS_ROUTE();
								}

								// Invincible during the exit sequence, so a hit cannot set off
								// FailControl before the payout.
								missionVehicle.IsInvincible = true;
								if (Game.Player.Character.CurrentVehicle != null) {
									CPlayer.Players.SetPlayerControl(false, CPlayer.Players.PlayerControlFlags.DisablePlayerSwitchInput);
									Wait(2000);
									Game.Player.Character.Task.LeaveVehicle();
									Wait(1000);
									CPlayer.Players.SetPlayerControl(true, CPlayer.Players.PlayerControlFlags.DisablePlayerSwitchInput);
								}

								missionVehicle.LockStatus = VehicleLockStatus.Locked;

								// Two 25% shares go to others and 50% is the player's; e.g. Value
								// 200,000 gives 50,000, 50,000 and 100,000.
								int GoochCut = (int)Math.Round(((25 * VehicleData.Value) / 100.0));
								int GarageCut = (int)Math.Round(((25 * VehicleData.Value) / 100.0));
								int Cut = (int)Math.Round(((50 * VehicleData.Value) / 100.0));

								// Damage comes only out of the player's half: 100,000 − 12,000
								// damage pays 88,000.
								int FinalCut = Cut - VehicleData.DamagedValue;

								MissionShardWall shardWall = new MissionShardWall("~w~Vehicle Sold~w~",
									VehicleData.Name ?? "",
									1000, 100, 0, 4, 0, 13000, true,
									"Your Final Take",
									"$" + FinalCut.ToString("#,###"));

								shardWall.AddShardChunk("Value", "$" + VehicleData.Value.ToString("#,###"));
								shardWall.AddShardChunk("Vivian's Cut", "-$" + GoochCut.ToString("#,###"));
								shardWall.AddShardChunk("Gooch's Cut", "-$" + GarageCut.ToString("#,###"));
								// "#,###" formats 0 as an empty string, so zero damage is
								// formatted separately to show "-$0".
								if (VehicleData.DamagedValue == 0) {
									shardWall.AddShardChunk("Vehicle Damage", string.Format("-${0}", VehicleData.DamagedValue));
								} else {
									shardWall.AddShardChunk("Vehicle Damage", "-$" + VehicleData.DamagedValue.ToString("#,###"));
								}
								shardWall.AddShardChunk(Game.Player.Name + "'s Cut", "$" + Cut.ToString("#,###"));

								shardWall.DisplayShardWall();

								Screen.FadeOut(1000);
								Wait(1000);
								GarageBusinessInterior.LoadGarageInterior();
								CPlayer.Players.SetPlayerPos(1211.244f, -3252.333f, -49.99777f, 87.21058f);
								Wait(4000);
								Screen.FadeIn(1000);

								CPlayer.Players.ResetPlayerInputGait();
								CPlayer.Players.SimulatePlayerInputGait();
								CPed.Peds.ForcePedMotionState(Game.Player.Character, CPed.Peds.MotionStates.WalkLoco);

								if (GTA5DEBUG.GTADEBUG) Notification.Show("$" + FinalCut.ToString("#,###"));
								// Money is paid after the fade and teleport into the garage
								// interior, then EndMission deletes the delivered vehicle.
								Game.Player.Money += FinalCut;

								EndMission(true);
							}
						} else {
							if (!Audios.TRIGGER_MUSIC_EVENT("FIXER_VEHICLE_ACTION")) {
								Audios.TRIGGER_MUSIC_EVENT("FIXER_VEHICLE_ACTION");
							}
							HudHandler.ShowSubtitle("Enter the ~b~" + VehicleData.Name + ".~w~");
							// While on foot, the garage blip is removed and the vehicle blip
							// shown, so the player is directed back to the car.
							if (missionBlip != null) {
								missionBlip.Delete();
								missionBlip = null;
								HudHandler.CLEAR_GPS_ROUTE();
							}
							
							if (missionVehicle.AttachedBlip != null) {
								missionVehicle.AttachedBlip.Alpha = 255;
							}
						}
					}
					break;
			}
		}

		/// <summary>
		/// Runs alongside UpdateMission; respawn and fail checks are re-evaluated on each call.
		/// </summary>
		public override void UpdateStats() {
			base.UpdateStats();
			SpawnControl();
			FailControl();
			// Wanted cap and density multipliers apply only to the current frame, so they are set
			// on each call.
			CPlayer.Players.SetMaxWantedLevel(MaxWantedLevel);
			CPed.Peds.SetPedDensityMultiplierThisFrame(PedDensityMultiplier);
			CVehicle.Vehicles.SetVehicleDensityMultiplierThisFrame(VehicleDensityMultiplier);
			CVehicle.Vehicles.SetRandomVehicleDensityMultiplierThisFrame(RandomVehicleDensityMultiplier);
			CVehicle.Vehicles.SetParkedVehicleDensityMultiplierThisFrame(ParkedVehicleDensityMultiplier);
			CVehicle.Vehicles.SetAmbientVehicleRangeMultiplierThisFrame(AmbientVehicleDensityMultiplier);


			if (BargeArea != null) {
				CPed.Peds.CheckPedsList(BargeArea.NPCs);
				CVehicle.Vehicles.CheckVehsList(BargeArea.Vehs);
			}
		}

		/// <summary>
		/// Chooses the respawn point for the current stage: the garage for stages 0 and 1, a barge
		/// point for 2 and 3, near the vehicle for 4.
		/// </summary>
		public void SpawnControl() {
			switch (MissionCase) {
				case 0:
				case 1:
					Respawn.playerSpawn = Respawn.SpawnHere(new[] {
						new Vector4(-1290.512f, -796.658f, 16.59339f, 132.5893f),
					});
					break;
				case 2:
				case 3:
					// Draws a random entry from the current location's list on each call, so the
					// chosen point can change between calls.
					Respawn.playerSpawn = Respawn.SpawnHere(new[] {
						BargeRespawns[RandomLocation][Maths.GetRandomIntInRange(0, BargeRespawns[RandomLocation].Count)]
					});
					break;
				case 4:
					if (missionVehicle != null) {
						// A random point within 20 units of the vehicle, set to ground height and
						// turned to the vehicle's heading; without a vehicle the player's position
						// and heading 0 are used.
						Vector3 Spot = missionVehicle.Position.Around(20.0f);
						Respawn.playerSpawn = Respawn.SpawnHere(new[] {
							new Vector4(Spot.X, Spot.Y, World.GetGroundHeight(new Vector2(Spot.X, Spot.Y)), missionVehicle.Heading),
						});
					} else {
						Vector3 Spot = Game.Player.Character.Position.Around(20.0f);
						Respawn.playerSpawn = Respawn.SpawnHere(new[] {
							new Vector4(Spot.X, Spot.Y, World.GetGroundHeight(new Vector2(Spot.X, Spot.Y)), 0f),
						});
					}
					break;
			}
		}
		/// <summary>
		/// Checks fail conditions in stages 1 to 4, only while missionVehicle exists.
		/// </summary>
		public void FailControl() {
			string FailReason = "";
			switch (MissionCase) {
				case 1:
				case 2:
				case 3:
				case 4:
					if (missionVehicle != null) {
						// Destroyed, undriveable by either check, or an engine health of 0 or less
						// counts as destroyed.
						if (missionVehicle.IsDead || !CVehicle.Vehicles.IsVehicleDriveable(missionVehicle) || !CVehicle.Vehicles.IsVehicleDriveable(missionVehicle, false) || CVehicle.Vehicles.GetVehicleEngineHealth(missionVehicle) <= 0.0f) {
							FailReason = "The " + VehicleData.Name + " was Destroyed.";
						}

						// Checked second, so when both conditions hold, the lost-value message is
						// shown.
						if (VehicleData.DamagedValue >= VehicleData.Value) {
							FailReason = "The " + VehicleData.Name + " lost it's value.";
						}
					}

					if (FailReason != "") {
						if (missionBlip != null) {
							missionBlip.Delete();
							missionBlip = null;
							HudHandler.CLEAR_GPS_ROUTE();
						}
						Audios.Stop_Music_Event();
						missionShard = new MissionShard(false);
						missionShard.Shard_In("VEHICLE IMPORT FAILED", FailReason);
						missionShard = null;
						Screen.FadeOut(1000);

						Wait(1000);

						// MissionCleanup, called from EndMission, nulls missionVehicle, so later
						// calls find no vehicle and the failure path does not run again.
						Failed = true;
						EndMission(true);
						
						// Fades back in after cleanup, since the screen was left dark before
						// EndMission.
						Wait(1000);
						Screen.FadeIn(1000);
					}
					break;
			}
		}
		/// <summary>
		/// Cleanup runs before the base class ends the mission.
		/// </summary>
		public override void EndMission(bool complete) {
			MissionCleanup();
			Complete = complete;
			base.EndMission(complete);
		}
		/// <summary>
		/// Pauses the script for the given milliseconds; every wait in UpdateMission and
		/// FailControl blocks the current call.
		/// </summary>
		public void Wait(int waitTime) => Script.Wait(waitTime);

		/// <summary>
		/// Reverses StartMission's settings and releases everything spawned; entity, blip and
		/// camera fields are null-checked and nulled, so a repeated call skips them.
		/// </summary>
		public void MissionCleanup() {
			MaxWantedLevel = 5;
			Mission.GangHassle(true);

			Respawn.SetRespawnStat(true);

			Audio.SetAudioFlag(AudioFlags.WantedMusicDisabled, false);
			Audio.SetAudioFlag(AudioFlags.DisableFlightMusic, false);

			// Deletes the mission vehicle on both success and failure.
			if (missionVehicle != null) {
				missionVehicle.Delete();
				missionVehicle = null;
			}
			if (BargeCol1 != null) {
				BargeCol1.Delete();
				BargeCol1 = null;
			}
			if (BargeCol2 != null) {
				BargeCol2.Delete();
				BargeCol2 = null;
			}

			if (BargeArea != null) {
				BargeArea.DisposeScene();
				BargeArea = null;
			}

			if (AnimID != 0) {
				CPed.Peds.TakeOwnershipOfSynchronizedScene(AnimID);
				AnimID = 0;
			}
			if (missionBlip != null) {
				missionBlip.Delete();
				missionBlip = null;
				HudHandler.CLEAR_GPS_ROUTE();
			}

			if (CutsceneCam != null) {
				CutsceneCam.Delete();
				CutsceneCam = null;
			}

			if (CutsceneCam2 != null) {
				CutsceneCam2.Delete();
				CutsceneCam2 = null;
			}

			if (missionShard != null) {
				missionShard.Cleanup();
			}

			if (missionShardWall != null) {
				missionShardWall.Cleanup();
			}
			
			if (missionCutscene != null) {
				missionCutscene.Cleanup();
			}

			if (missionAudio != null) {
				missionAudio.Stop();
				missionAudio = null;
			}

			// Refreshes the business computer's vehicle list once the mission ends.
			BusinessComputer.RefreshCarList();
		}
	}
}
