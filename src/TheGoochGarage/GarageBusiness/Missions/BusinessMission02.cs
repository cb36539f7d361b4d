/*
 * Runs a vehicle-import mission as a state machine. UpdateMission advances MissionCase from 0 to
 * 15, and UpdateStats applies the per-frame settings: the wanted cap, traffic density, respawn
 * points, failure checks, blip visibility and the noise meter. The first half sends the player
 * into one of three apartments chosen by RandomLocation. There, blocking helpers such as
 * EnterApart, LockpickFrontDoor, OpenSafe and TriggerExMil stall the script with Wait while a
 * sleeping ped can be woken by noise. RandomLocation is then re-rolled to pick one of three
 * outposts, where guards, containers and a hidden vehicle are spawned, and damage to that vehicle
 * lowers the payout on delivery. Entities, blips, scenes and sound IDs are kept in fields so that
 * MissionCleanup can remove them when EndMission runs.
 */
using CruelMasterMC.Common.CAudio;
using CruelMasterMC.Common.CCamera;
using CruelMasterMC.Common.CCutscene;
using CruelMasterMC.Common.CDEBUG;
using CruelMasterMC.Common.CEntity;
using CruelMasterMC.Common.CFire;
using CruelMasterMC.Common.CGraphic;
using CruelMasterMC.Common.CInterior;
using CruelMasterMC.Common.CMath;
using CruelMasterMC.Common.CMisc;
using CruelMasterMC.Common.CObject;
using CruelMasterMC.Common.CPad;
using CruelMasterMC.Common.CPed;
using CruelMasterMC.Common.CPlayer;
using CruelMasterMC.Common.CTask;
using CruelMasterMC.Common.CVehicle;
using CruelMasterMC.Common.CWeapon;
using GTA;
using GTA.Math;
using GTA.Native;
using GTA.UI;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using TheGoochGarage.CashGrabs;

namespace TheGoochGarage.GarageBusiness.Missions
{
	/// <summary>
	/// Mission subclass whose whole state lives in the public fields declared at the bottom. The
	/// per-location methods switch on RandomLocation and handle only the values 0, 1 and 2, which
	/// matches the three-entry location and respawn collections.
	/// </summary>
	public class BusinessMission02 : Mission
	{
		/// <summary>
		/// Removes all 24 IPL names in the apa_v_mp_h set (eight numbered groups, each with a, b
		/// and c variants), so that only the three names LoadMPApartment requests next stay active.
		/// EnterApart calls the pair only for location 2, just before teleporting the player
		/// inside.
		/// </summary>
		public void UnloadMPApartment()
		{
			Interiors.RemoveIpl("apa_v_mp_h_01_a");
			Interiors.RemoveIpl("apa_v_mp_h_01_c");
			Interiors.RemoveIpl("apa_v_mp_h_01_b");
			Interiors.RemoveIpl("apa_v_mp_h_02_a");
			Interiors.RemoveIpl("apa_v_mp_h_02_c");
			Interiors.RemoveIpl("apa_v_mp_h_02_b");
			Interiors.RemoveIpl("apa_v_mp_h_03_a");
			Interiors.RemoveIpl("apa_v_mp_h_03_c");
			Interiors.RemoveIpl("apa_v_mp_h_03_b");
			Interiors.RemoveIpl("apa_v_mp_h_04_a");
			Interiors.RemoveIpl("apa_v_mp_h_04_c");
			Interiors.RemoveIpl("apa_v_mp_h_04_b");
			Interiors.RemoveIpl("apa_v_mp_h_05_a");
			Interiors.RemoveIpl("apa_v_mp_h_05_c");
			Interiors.RemoveIpl("apa_v_mp_h_05_b");
			Interiors.RemoveIpl("apa_v_mp_h_06_a");
			Interiors.RemoveIpl("apa_v_mp_h_06_c");
			Interiors.RemoveIpl("apa_v_mp_h_06_b");
			Interiors.RemoveIpl("apa_v_mp_h_07_a");
			Interiors.RemoveIpl("apa_v_mp_h_07_c");
			Interiors.RemoveIpl("apa_v_mp_h_07_b");
			Interiors.RemoveIpl("apa_v_mp_h_08_a");
			Interiors.RemoveIpl("apa_v_mp_h_08_c");
			Interiors.RemoveIpl("apa_v_mp_h_08_b");
		}
		/// <summary>
		/// Requests the three IPLs of group 01 one after another and polls each until it reports
		/// active. All three share one deadline, which is moved forward only when a wait times out.
		/// For example, if the first IPL takes 1,200 ms, the second has about 3,800 ms left. A
		/// timeout breaks out of the wait and moves on, so loading never stalls the script for more
		/// than about five seconds per step.
		/// </summary>
		public void LoadMPApartment()
		{
			// Deadline in game milliseconds. It is shared by the three polling loops below and is
			// reset only inside the timeout branches.
			int num = Game.GameTime + 5000;
			Interiors.RequestIpl("apa_v_mp_h_01_a");
			while (!Interiors.IsIplActive("apa_v_mp_h_01_a"))
			{
				if (Game.GameTime > num)
				{
					num = Game.GameTime + 5000;
					break;
				}
				Wait(0);
			}
			Interiors.RequestIpl("apa_v_mp_h_01_c");
			while (!Interiors.IsIplActive("apa_v_mp_h_01_c"))
			{
				if (Game.GameTime > num)
				{
					num = Game.GameTime + 5000;
					break;
				}
				Wait(0);
			}
			Interiors.RequestIpl("apa_v_mp_h_01_b");
			while (!Interiors.IsIplActive("apa_v_mp_h_01_b"))
			{
				if (Game.GameTime > num)
				{
					num = Game.GameTime + 5000;
					break;
				}
				Wait(0);
			}
		}

		/// <summary>
		/// Returns the display name for the apartment at RandomLocation. UpdateMission and
		/// UpdateStats build their subtitles from it while MissionCase is at most 8, before
		/// RandomLocation is re-rolled for the outpost. The default text covers any index outside 0
		/// to 2.
		/// </summary>
		public string GetApartName()
		{
			switch (RandomLocation)
			{
				case 0:
					return "4 Integrity Way";
				case 1:
					return "Del Perro Heights";
				case 2:
					return "Eclipse Towers";
				default:
					return "The Apartment";
			}
		}
		/// <summary>
		/// Plays the front-door walk-in for the chosen apartment and teleports the player to the
		/// interior. It blocks with Wait throughout. Each case snaps the door prop to a fixed pose,
		/// and the player and door share one synchronized scene (AnimID) while the camera follows a
		/// second scene (AnimID2). Sounds are timed to the scene phase, and the method then fades
		/// out, tears down the camera and scenes, and teleports. It runs from MissionCase 2, and
		/// from UpdateStats when the player walks back in during cases 3 to 7.
		/// </summary>
		public void EnterApart()
		{
			// Drops stealth and action mode and holsters the weapon before the scripted walk, so
			// the scene starts from a plain unarmed stance.
			Peds.SetPedStealthMovement(Game.Player.Character, false, "DEFAULT_ACTION");
			Peds.SetPedUsingActionMode(Game.Player.Character, false, -1, "DEFAULT_ACTION");
			Game.Player.Character.Weapons.Select(WeaponHash.Unarmed);
			HudHandler.HudandRadar(false, false);
			switch (RandomLocation)
			{
				case 0:
					{
						string anim = "anim@door_trans@hinge_r@";
						string anim2 = "anim@apt_trans@hinge_r";
						// Both dictionaries are loaded up front because the door and player clips
						// come from anim2 and the camera clips from anim. The short Wait gives the
						// load a frame to settle before the clips are used.
						Tasks.LoadDict(anim);
						Tasks.LoadDict(anim2);
						Wait(50);
						// The loop only yields until CreateCam returns a non-null camera. It holds
						// no timeout, so a camera that never appears keeps the script here.
						CutsceneCam = Cameras.CreateCam("DEFAULT_ANIMATED_CAMERA", true);
						while (CutsceneCam == null)
						{
							Wait(0);
						}
						// Places the player on the exact start mark so that the scene, anchored to
						// the door, lines up with the player's position.
						Players.SetPlayerPos(-48.53908f, -587.8469f, 36.95304f, 251.1856f);
						// Finds every prop of this door model within 10 units of the entrance. If
						// several match, each is repositioned, but AnimID ends up holding the
						// scene built from the last one.
						Prop[] apartDoor1 = World.GetNearbyProps(new Vector3(-48.39909f, -588.1642f, 37.95311f), 10f, new Model[] { 357195902 });
						foreach (Prop Door in apartDoor1)
						{
							if (Door != null)
							{
								Door.Position = new Vector3(-47.8373f, -588.7703f, 38.3614f);
								Door.Heading = -109.955f;
								// The scene origin sits at a fixed offset below and beside the
								// door, and its yaw is the door heading plus 180 degrees. For
								// example, -109.955 + 180 = 70.045, so the walk-through clip faces
								// the opposite way from the door.
								AnimID = Peds.CreateSynchronizedScene(Door.GetOffsetPosition(new Vector3(-0.6f, -0.025f, -1.4435f)), new Vector3(0f, 0f, 70.045f));
							}
						}
						// Starts the player's ext_player clip and the door's ext_door clip on the
						// same scene ID, which keeps the two in lockstep.
						Tasks.TaskSynchronizedScene(Game.Player.Character, AnimID, anim2, "ext_player", 1000f, 1000f, 2, 0, 1000f, 0);
						foreach (Prop Door in apartDoor1)
						{
							if (Door != null)
							{
								Entities.PlaySynchronizedEntityAnim(Door, AnimID, "ext_door", anim2, 1000f, 1000f, 2, 1000f);
							}
						}
						// Randomly picks one of two camera angles. Each angle gets its own scene
						// at an offset from the player, so the camera animation is independent of
						// the door scene's origin.
						switch (Maths.GetRandomIntInRange(0, 2))
						{
							case 0:
								AnimID2 = Peds.CreateSynchronizedScene(Game.Player.Character.GetOffsetPosition(new Vector3(0.7f, -0.1f, 0.4f)), new Vector3(0f, 0f, 70.045f));
								Cameras.PlaySynchronizedCamAnim(CutsceneCam, AnimID2, "walk_cam_left", anim);
								break;
							case 1:
								AnimID2 = Peds.CreateSynchronizedScene(Game.Player.Character.GetOffsetPosition(new Vector3(-2f, -0.2f, 0.4f)), new Vector3(0f, 0f, 70.045f));
								Cameras.PlaySynchronizedCamAnim(CutsceneCam, AnimID2, "walk_cam_right", anim);
								break;
						}
						World.RenderingCamera = CutsceneCam;
						// Progress is measured on the door scene, AnimID. At phase 0.26 the push
						// sound plays, at 0.36 the door-stop sound plays, and at 0.8 the screen
						// begins to fade, so the cut happens before the clip finishes.
						while (Peds.GetSynchronizedScenePhase(AnimID) < 0.26f)
						{
							Wait(0);
						}
						Audios.PlaySoundFrontend(-1, "GENERIC_DOOR_PUSH", "GTAO_SCRIPT_DOORS_SOUNDS", false);
						while (Peds.GetSynchronizedScenePhase(AnimID) < 0.36f)
						{
							Wait(0);
						}
						Audios.PlaySoundFrontend(-1, "GENERIC_DOOR_LIMIT", "GTAO_SCRIPT_DOORS_SOUNDS", false);
						while (Peds.GetSynchronizedScenePhase(AnimID) < 0.8f)
						{
							Wait(0);
						}
						Screen.FadeOut(1000);
						Wait(1000);
						// The door is pinned back to its closed pose while the screen is dark, and
						// its animation is stopped, so it is not left swung open for later visits.
						foreach (Prop Door in apartDoor1)
						{
							if (Door != null)
							{
								Door.Position = new Vector3(-47.8373f, -588.7703f, 38.3614f);
								Door.Heading = -109.955f;
								Entities.StopSyncronizedEntityAnim(Door, 1000f, true);
							}
						}
						Game.Player.Character.Task.ClearAll();
						HudHandler.HudandRadar(true, true);
						if (CutsceneCam != null)
						{
							CutsceneCam.Delete();
							CutsceneCam = null;
						}
						World.RenderingCamera = null;
						// Both scene IDs are handed off and then zeroed. MissionCleanup treats a
						// non-zero ID as still pending, so zeroing stops it from handling these
						// scenes a second time.
						Peds.TakeOwnershipOfSynchronizedScene(AnimID);
						AnimID = 0;
						Peds.TakeOwnershipOfSynchronizedScene(AnimID2);
						AnimID2 = 0;
						Game.Player.Character.Task.ClearAll();
						// Teleports to the interior landing. The stealth check below then puts the
						// player back into stealth movement, which they did not have on arrival,
						// so they enter the flat sneaking. The noise meter rewards this.
						Players.SetPlayerPos(-30.9357f, -595.3724f, 79.03091f, 250.2968f);
						if (!Function.Call<bool>(Hash.GET_PED_STEALTH_MOVEMENT, Game.Player.Character))
						{
							Function.Call(Hash.SET_PED_STEALTH_MOVEMENT, Game.Player.Character, 1, "DEFAULT_ACTION");
						}
						// Keeps the screen black for three seconds after the teleport, then fades
						// in to the sound of the elevator doors closing.
						Wait(3000);
						Screen.FadeIn(1000);
						Audios.PlaySoundFrontend(-1, "CLOSED", "MP_PROPERTIES_ELEVATOR_DOORS", false);
					}
					break;
				// Same sequence for the second building. The door model is given by name, and the
				// scene yaw is again the door heading plus 180, so 34.6315 + 180 = 214.6315. The
				// right-hand camera turns a further -90 degrees, to 124.6315.
				case 1:
					{
						string anim = "anim@door_trans@hinge_r@";
						string anim2 = "anim@apt_trans@hinge_r";
						Tasks.LoadDict(anim);
						Tasks.LoadDict(anim2);
						Wait(50);
						CutsceneCam = Cameras.CreateCam("DEFAULT_ANIMATED_CAMERA", true);
						while (CutsceneCam == null)
						{
							Wait(0);
						}
						Players.SetPlayerPos(-1442.21f, -544.8999f, 33.7418f, 33.93676f);
						Prop[] apartDoor1 = World.GetNearbyProps(new Vector3(-1442.299f, -543.6338f, 34.9841f), 10f, new Model[] { "hei_prop_sm_14_mph_door_r" });
						foreach (Prop Door in apartDoor1)
						{
							if (Door != null)
							{
								Door.Position = new Vector3(-1442.299f, -543.6338f, 34.9841f);
								Door.Heading = 34.6315f;
								AnimID = Peds.CreateSynchronizedScene(Door.GetOffsetPosition(new Vector3(-0.6f, -0.025f, -1.4435f)), new Vector3(0f, 0f, 214.6315f));
							}
						}
						Tasks.TaskSynchronizedScene(Game.Player.Character, AnimID, anim2, "ext_player", 1000f, 1000f, 2, 0, 1000f, 0);
						foreach (Prop Door in apartDoor1)
						{
							if (Door != null)
							{
								Entities.PlaySynchronizedEntityAnim(Door, AnimID, "ext_door", anim2, 1000f, 1000f, 2, 1000f);
							}
						}
						switch (Maths.GetRandomIntInRange(0, 2))
						{
							case 0:
								AnimID2 = Peds.CreateSynchronizedScene(Game.Player.Character.GetOffsetPosition(new Vector3(0.2f, -0.2f, 0.3f)), new Vector3(0f, 0f, 214.6315f));
								Cameras.PlaySynchronizedCamAnim(CutsceneCam, AnimID2, "walk_cam_left", anim);
								break;
							case 1:
								AnimID2 = Peds.CreateSynchronizedScene(Game.Player.Character.GetOffsetPosition(new Vector3(-0.6f, 2.8f, 0.3f)), new Vector3(0f, 0f, 124.6315f));
								Cameras.PlaySynchronizedCamAnim(CutsceneCam, AnimID2, "walk_cam_right", anim);
								break;
						}
						World.RenderingCamera = CutsceneCam;
						while (Peds.GetSynchronizedScenePhase(AnimID) < 0.26f)
						{
							Wait(0);
						}
						Audios.PlaySoundFrontend(-1, "GENERIC_DOOR_PUSH", "GTAO_SCRIPT_DOORS_SOUNDS", false);
						while (Peds.GetSynchronizedScenePhase(AnimID) < 0.36f)
						{
							Wait(0);
						}
						Audios.PlaySoundFrontend(-1, "GENERIC_DOOR_LIMIT", "GTAO_SCRIPT_DOORS_SOUNDS", false);
						while (Peds.GetSynchronizedScenePhase(AnimID) < 0.8f)
						{
							Wait(0);
						}
						Screen.FadeOut(1000);
						Wait(1000);
						foreach (Prop Door in apartDoor1)
						{
							if (Door != null)
							{
								Door.Position = new Vector3(-1442.299f, -543.6338f, 34.9841f);
								Door.Heading = 34.6315f;
								Entities.StopSyncronizedEntityAnim(Door, 1000f, true);
							}
						}
						Game.Player.Character.Task.ClearAll();
						HudHandler.HudandRadar(true, true);
						if (CutsceneCam != null)
						{
							CutsceneCam.Delete();
							CutsceneCam = null;
						}
						World.RenderingCamera = null;
						Peds.TakeOwnershipOfSynchronizedScene(AnimID);
						AnimID = 0;
						Peds.TakeOwnershipOfSynchronizedScene(AnimID2);
						AnimID2 = 0;
						Game.Player.Character.Task.ClearAll();
						Players.SetPlayerPos(-1452.51f, -540.0625f, 73.04426f, 36.13778f);
						if (!Function.Call<bool>(Hash.GET_PED_STEALTH_MOVEMENT, Game.Player.Character))
						{
							Function.Call(Hash.SET_PED_STEALTH_MOVEMENT, Game.Player.Character, 1, "DEFAULT_ACTION");
						}
						Wait(3000);
						Screen.FadeIn(1000);
						Audios.PlaySoundFrontend(-1, "CLOSED", "MP_PROPERTIES_ELEVATOR_DOORS", false);
					}
					break;
				// Third building. The door heading is 0, so the scene yaw is 180. This case also
				// swaps the IPL set and switches the instance priority mode to interiors.
				// ExitApart and MissionCleanup reset that mode to default.
				case 2:
                    {
						string anim = "anim@door_trans@hinge_r@";
						string anim2 = "anim@apt_trans@hinge_r";
						Tasks.LoadDict(anim);
						Tasks.LoadDict(anim2);
						Wait(50);
						CutsceneCam = Cameras.CreateCam("DEFAULT_ANIMATED_CAMERA", true);
						while (CutsceneCam == null)
						{
							Wait(0);
						}
						Players.SetPlayerPos(-776.7344f, 312.2095f, 84.6981f, 353.4385f);
						Prop[] apartDoor1 = World.GetNearbyProps(new Vector3(-776.1967f, 313.5395f, 86.1433f), 10f, new Model[] { "apa_prop_ss1_mpint_door_r" });
						foreach (Prop Door in apartDoor1)
						{
							if (Door != null)
							{
								Door.Position = new Vector3(-776.1967f, 313.5395f, 86.1433f);
								Door.Heading = 0f;
								AnimID = Peds.CreateSynchronizedScene(Door.GetOffsetPosition(new Vector3(-0.6f, -0.025f, -1.4435f)), new Vector3(0f, 0f, 180f));
							}
						}
						Tasks.TaskSynchronizedScene(Game.Player.Character, AnimID, anim2, "ext_player", 1000f, 1000f, 2, 0, 1000f, 0);
						foreach (Prop Door in apartDoor1)
						{
							if (Door != null)
							{
								Entities.PlaySynchronizedEntityAnim(Door, AnimID, "ext_door", anim2, 1000f, 1000f, 2, 1000f);
							}
						}
						switch (Maths.GetRandomIntInRange(0, 2))
						{
							case 0:
								AnimID2 = Peds.CreateSynchronizedScene(Game.Player.Character.GetOffsetPosition(new Vector3(0.2f, -0.2f, 0.3f)), new Vector3(0f, 0f, 180f));
								Cameras.PlaySynchronizedCamAnim(CutsceneCam, AnimID2, "walk_cam_left", anim);
								break;
							case 1:
								AnimID2 = Peds.CreateSynchronizedScene(Game.Player.Character.GetOffsetPosition(new Vector3(-2.5f, -0.5f, 0.3f)), new Vector3(0f, 0f, 180f));
								Cameras.PlaySynchronizedCamAnim(CutsceneCam, AnimID2, "walk_cam_right", anim);
								break;
						}
						World.RenderingCamera = CutsceneCam;
						while (Peds.GetSynchronizedScenePhase(AnimID) < 0.26f)
						{
							Wait(0);
						}
						Audios.PlaySoundFrontend(-1, "GENERIC_DOOR_PUSH", "GTAO_SCRIPT_DOORS_SOUNDS", false);
						while (Peds.GetSynchronizedScenePhase(AnimID) < 0.36f)
						{
							Wait(0);
						}
						Audios.PlaySoundFrontend(-1, "GENERIC_DOOR_LIMIT", "GTAO_SCRIPT_DOORS_SOUNDS", false);
						while (Peds.GetSynchronizedScenePhase(AnimID) < 0.8f)
						{
							Wait(0);
						}
						Screen.FadeOut(1000);
						Wait(1000);
						foreach (Prop Door in apartDoor1)
						{
							if (Door != null)
							{
								Door.Position = new Vector3(-776.1967f, 313.5395f, 86.1433f);
								Door.Heading = 0f;
								Entities.StopSyncronizedEntityAnim(Door, 1000f, true);
							}
						}
						Game.Player.Character.Task.ClearAll();
						// The IPLs are unloaded and then reloaded while the screen is black, after
						// the scene has stopped and before the teleport, so the player lands in a
						// loaded interior.
						UnloadMPApartment();
						LoadMPApartment();
						Miscs.SetInstancePriorityMode(Miscs.InstanceMode.Interiors);
						HudHandler.HudandRadar(true, true);
						if (CutsceneCam != null)
						{
							CutsceneCam.Delete();
							CutsceneCam = null;
						}
						World.RenderingCamera = null;
						Peds.TakeOwnershipOfSynchronizedScene(AnimID);
						AnimID = 0;
						Peds.TakeOwnershipOfSynchronizedScene(AnimID2);
						AnimID2 = 0;
						Game.Player.Character.Task.ClearAll();
						Players.SetPlayerPos(-774.3309f, 341.9848f, 195.6864f, 88.79963f);
						if (!Function.Call<bool>(Hash.GET_PED_STEALTH_MOVEMENT, Game.Player.Character))
						{
							Function.Call(Hash.SET_PED_STEALTH_MOVEMENT, Game.Player.Character, 1, "DEFAULT_ACTION");
						}
						Wait(3000);
						Screen.FadeIn(1000);
						Audios.PlaySoundFrontend(-1, "CLOSED", "MP_PROPERTIES_ELEVATOR_DOORS", false);
					}
					break;
			}
		}
		/// <summary>
		/// Fades out, clears the player's tasks and teleports them to the street outside the chosen
		/// building. It then holds the black screen for three seconds and fades in. For location 2
		/// it also undoes the interior priority mode that EnterApart set.
		/// </summary>
		public void ExitApart()
		{
			Screen.FadeOut(1000);
			GTA.Script.Wait(1000);
			Game.Player.Character.Task.ClearAll();
			switch (RandomLocation)
			{
				case 0:
					Players.SetPlayerPos(-51.89312f, -586.4681f, 35.61892f, 67.87885f);
					break;
				case 1:
					Players.SetPlayerPos(-1441.994f, -545.4725f, 33.7418f, 216.0257f);
					break;
				case 2:
					Players.SetPlayerPos(-776.8531f, 312.035f, 84.6981f, 197.1411f);
					Miscs.SetInstancePriorityMode(Miscs.InstanceMode.Default);
					break;
			}
			Wait(3000);
			Screen.FadeIn(1000);
		}
		/// <summary>
		/// Returns true when the player's current interior ID equals the interior found at any of
		/// the three apartments' fixed interior points. It does not check RandomLocation, so
		/// standing in any of the three flats counts.
		/// </summary>
		public bool IsInApartment()
		{
			uint Interior1 = Interiors.GetInteriorFromCoords(new Vector3(-18.87311f, -590.2296f, 79.43079f));
			if (Interiors.GetInteriorFromEntity(Game.Player.Character) == Interior1)
			{
				return true;
			}
			else
			{
				uint Interior2 = Interiors.GetInteriorFromCoords(new Vector3(-1465.852f, -538.316f, 73.44418f));
				if (Interiors.GetInteriorFromEntity(Game.Player.Character) == Interior2)
				{
					return true;
				}
				else
				{
					uint Interior3 = Interiors.GetInteriorFromCoords(new Vector3(-773.425f, 332.3803f, 196.086f));
					if (Interiors.GetInteriorFromEntity(Game.Player.Character) == Interior3)
					{
						return true;
					}
					else
						return false;
				}
			}
		}
		/// <summary>
		/// Locks the inner front door of the chosen flat, then yields until the Door wrapper
		/// reports it locked. Locations 0 and 1 use the same door model at different coordinates.
		/// It is called right after EnterApart in case 2, and again from UpdateStats when the
		/// player re-enters while MissionCase is still 3.
		/// </summary>
		public void LockApartDoor()
		{
			Door Large1, Medium1, Small1;
			switch (RandomLocation)
			{
				case 0:
					Large1 = new Door((uint)GTA5DEBUG.RequestModel("hei_heist_apart2_door").Hash, new Vector3(-24.97746f, -598.1375f, 80.18041f));
					Large1.IsLocked = true;
					while (!Large1.IsLocked)
					{
						Wait(0);
					}
					break;
				case 1:
					Medium1 = new Door((uint)GTA5DEBUG.RequestModel("hei_heist_apart2_door").Hash, new Vector3(-1455.77f, -534.4214f, 74.19384f));
					Medium1.IsLocked = true;
					while (!Medium1.IsLocked)
					{
						Wait(0);
					}
					break;
				case 2:
					Small1 = new Door((uint)GTA5DEBUG.RequestModel("apa_p_mp_door_apartfrt_door").Hash, new Vector3(-778.5566f, 340.2328f, 196.8354f));
					Small1.IsLocked = true;
					while (!Small1.IsLocked)
					{
						Wait(0);
					}
					break;
			}
		}

		/// <summary>
		/// Draws the lockpick timer bar: a translucent black panel and a label, then a full-width
		/// dark base bar with a brighter fill on top. The fill width is barwidth times
		/// healthpercent/maxhealthpercent, capped at 1. With the 0.08 width used by
		/// LockpickFrontDoor and a state of 0.5, the fill is 0.04 wide and its x is 0.935 + 0.02 -
		/// 0.0395 = 0.9155.
		/// </summary>
		public void DisplayLockpickProgress(float barx, float bary, float barwidth, float barheight, float healthpercent, float maxhealthpercent)
		{
			HudHandler.drawSprite2("timerbars", "all_black_bg", 0.88f, 0.86f, 0.2f, 0.035f, 255, 255, 255, 130);
			HudHandler.drawText("Lockpick", 0.8f, 0.845f, 0.4f, 255, 255, 255);
            float healthPerc = healthpercent;
            float barhealth = maxhealthpercent;
            float healthRatio = healthPerc / barhealth;

            // Shifting x by half the current width keeps one side of a centre-positioned sprite
            // fixed while the fill grows. The constant 0.0395 is close to half of the 0.08 base
            // width.
            float currentWidth = barwidth * Math.Min(healthRatio, 1.0f);
            float healthX = barx + (currentWidth / 2f);
            // Base bar (full size)
			HudHandler.drawSprite2("timerbars", "damagebarfill_128", barx, bary, barwidth, barheight, 28, 64, 122, 255);

            HudHandler.drawSprite2("timerbars", "damagebarfill_128", healthX - 0.0395f, bary, currentWidth, barheight, 43, 124, 255, 255);
        }

		/// <summary>
		/// Runs each frame while the player is inside and undetected. If the sleeper exists and is
		/// alive, it recomputes Noise as the player's stealth noise divided by their distance from
		/// him, clamped to 0 to 1. It then draws a grey meter, or a red one from 0.8, and reaching
		/// 1.0 calls TriggerExMil. If the sleeper is gone (UpdateStats nulls ExMil once he dies),
		/// the else branch raises the alert once without a cutscene.
		/// </summary>
		public void DisplayNoiseBar(float barx, float bary, float barwidth, float barheight, float noisepercent, float maxNoisepercent)
		{
			if(ExMil != null)
			{
                if (ExMil.IsAlive)
                {
                    // The shared static fields are overwritten here each frame. For example, a
                    // noise of 6 at a distance of 10 gives Noise 0.6 (grey bar), a noise of 9
                    // gives 0.9 (red bar), and a noise of 12 clamps to 1.0 and wakes the sleeper.
                    maxRange = ExMil.Position.DistanceTo(Game.Player.Character.Position);
                    playerNoiseDistance = Function.Call<float>(Hash.GET_PLAYER_CURRENT_STEALTH_NOISE, Game.Player);
                    playerNoiseRatio = Math.Max(0f, Math.Min(1f, playerNoiseDistance / maxRange));
					Noise = playerNoiseRatio;
					// The bar width comes from the noisepercent argument. UpdateStats passes the
					// Noise value read before this call updates it, so the drawn fill trails the
					// freshly computed ratio by one frame.
					float noisePerc = noisepercent;  
					float barNoise = maxNoisepercent;
					float noiseRatio = noisePerc / barNoise;

                    float currentWidth = barwidth * Math.Min(noiseRatio, 1.0f);
                    float noiseX = barx + (currentWidth / 2f);
                    if(Noise < 0.8f)
					{
                        HudHandler.drawSprite2("timerbars", "all_black_bg", 0.88f, 0.86f, 0.2f, 0.035f, 255, 255, 255, 130);
                        // Base bar (full size)
                        HudHandler.drawSprite2("timerbars", "damagebarfill_128", barx, bary, barwidth, barheight, 155, 155, 155, 255);

                        HudHandler.drawSprite2("timerbars", "damagebarfill_128", noiseX - 0.0395f, bary, currentWidth, barheight, 255, 255, 255, 255);
                    }

					else if(Noise >= 0.8f)
					{
                        HudHandler.drawSprite2("timerbars", "all_black_bg", 0.88f, 0.86f, 0.2f, 0.035f, 255, 255, 255, 130);
                        HudHandler.drawSprite2("timerbars", "all_red_bg", 0.88f, 0.86f, 0.2f, 0.035f, 255, 255, 255, 130);
                        // Base bar (full size)
                        HudHandler.drawSprite2("timerbars", "damagebarfill_128", barx, bary, barwidth, barheight, 150, 0, 0, 255);

                        // Red overlay
                        HudHandler.drawSprite2("timerbars", "damagebarfill_128", noiseX - 0.0395f, bary, currentWidth, barheight, 255, 0, 0, 255);
                    }
					HudHandler.drawText("Noise", 0.8f, 0.845f, 0.4f, 255, 255, 255);
					// At 1.0 this call blocks inside the wake-up cutscene. TriggerExMil ends by
					// setting ExmilAlerted, so UpdateStats stops calling this method afterwards.
					if(Noise >= 1.0f)
					{
						TriggerExMil();
					}
				}
			}
			else
			{
				// ExmilAlerted is set at the end, so the message, music, fake two-star display and
				// police changes happen only on the first frame the sleeper is found missing.
				if(!ExmilAlerted)
				{
					HudHandler.ShowNotificationLong("Looks like the downstairs neighbor heard the kerfuffle, ", "GG's I guess, dont worry I got a plan.", "", "char_gooch", "char_gooch", "The Gooch", "", false);
                    Audios.TRIGGER_MUSIC_EVENT("TUNER_VEHICLE_ACTION");
					// Caps the real wanted level at 2 through UpdateStats and shows a fake
					// two-star display. Police blips and dispatch are turned off, so the response
					// is held back until the player leaves the flat in case 8.
					MaxWantedLevel = 2;
					HudHandler.Set_Fake_Wanted_Level(2);
					Players.SetPoliceRadarBlips(false);
					Players.SetDispatchCopsForPlayer(false);
					ExmilAlerted = true;
				}
			}
		}

		/// <summary>
		/// Plays the sleeper's waking cutscene and turns him hostile. Each location builds the same
		/// exit clip on its own scene and differs only in the scene's origin and yaw tweak. The
		/// method freezes player control, waits for fixed scene phases to fire a random pain sound
		/// and the music, and then restores the camera. After that it unfreezes the ped, gives him
		/// a red enemy blip and raises the same police setup as DisplayNoiseBar's alert branch.
		/// </summary>
		public void TriggerExMil()
		{
			switch (RandomLocation)
			{
				case 0:
					{
						string anim = "switch@michael@wakes_up_screaming";
						Players.SetPlayerControl(false, Players.PlayerControlFlags.Remain);
						HudHandler.HudandRadar(false, false);
						CutsceneCam = Cameras.CreateCam("DEFAULT_ANIMATED_CAMERA", true);
						while (CutsceneCam == null)
						{
							Wait(0);
						}
						// Clears the looping sleep scene and facial override from SetupApart
						// before the new scene takes over the ped.
						ExMil.Task.ClearAll();
						Peds.ClearFacialIdleAnimOverride(ExMil);
						AnimID2 = Peds.CreateSynchronizedScene(ExMil.Position, ExMil.Rotation);
						Tasks.TaskSynchronizedScene(ExMil, AnimID2, anim, "001671_02_mics2_1_wakes_up_screaming_exit", 8f, 8f, 536870912, 0, 8f, 8192);
						// The camera clip is played at a fixed offset from the ped, with the ped's
						// yaw turned by -90 degrees, so the shot frames him from the side.
						Cameras.PlayCamAnim(CutsceneCam, "001671_02_mics2_1_wakes_up_screaming_exit_cam", anim, ExMil.GetOffsetPosition(new Vector3(1f, 1f, 0f)), new Vector3(ExMil.Rotation.X, ExMil.Rotation.Y, ExMil.Rotation.Z - 90f), Cameras.CamAnimationFlags.Default, 2);
						Peds.SetSynchronizedSceneLooped(AnimID2, false);
						World.RenderingCamera = CutsceneCam;
						// Swaps the ped from unarmed to the pistol given in SetupApart, so he is
						// armed when the fight task starts.
						Weapons.SetCurrentPedWeapon(ExMil, WeaponHash.Pistol, true);
					}
					break;
				case 1:
					{
						string anim = "switch@michael@wakes_up_screaming";
						Players.SetPlayerControl(false, Players.PlayerControlFlags.Remain);
						HudHandler.HudandRadar(false, false);
						CutsceneCam = Cameras.CreateCam("DEFAULT_ANIMATED_CAMERA", true);
						while (CutsceneCam == null)
						{
							Wait(0);
						}
						ExMil.Task.ClearAll();
						Peds.ClearFacialIdleAnimOverride(ExMil);
						AnimID2 = Peds.CreateSynchronizedScene(ExMil.GetOffsetPosition(new Vector3(0f, 0.1f, 0f)), new Vector3(0f, 0f, ExMil.Rotation.Z + 10f));
						Tasks.TaskSynchronizedScene(ExMil, AnimID2, anim, "001671_02_mics2_1_wakes_up_screaming_exit", 8f, 8f, 536870912, 0, 8f, 8192);
						Cameras.PlayCamAnim(CutsceneCam, "001671_02_mics2_1_wakes_up_screaming_exit_cam", anim, ExMil.GetOffsetPosition(new Vector3(1f, 1f, 0f)), new Vector3(ExMil.Rotation.X, ExMil.Rotation.Y, ExMil.Rotation.Z - 90f), Cameras.CamAnimationFlags.Default, 2);
						Peds.SetSynchronizedSceneLooped(AnimID2, false);
						World.RenderingCamera = CutsceneCam;
						Weapons.SetCurrentPedWeapon(ExMil, WeaponHash.Pistol, true);
					}
					break;
				case 2:
					{
						string anim = "switch@michael@wakes_up_screaming";
						Players.SetPlayerControl(false, Players.PlayerControlFlags.Remain);
						HudHandler.HudandRadar(false, false);
						CutsceneCam = Cameras.CreateCam("DEFAULT_ANIMATED_CAMERA", true);
						while (CutsceneCam == null)
						{
							Wait(0);
						}
						ExMil.Task.ClearAll();
						Peds.ClearFacialIdleAnimOverride(ExMil);
						AnimID2 = Peds.CreateSynchronizedScene(ExMil.GetOffsetPosition(new Vector3(0f, 0f, 0f)), new Vector3(0f, 0f, ExMil.Rotation.Z + 5f));
						Tasks.TaskSynchronizedScene(ExMil, AnimID2, anim, "001671_02_mics2_1_wakes_up_screaming_exit", 8f, 8f, 536870912, 0, 8f, 8192);
						Cameras.PlayCamAnim(CutsceneCam, "001671_02_mics2_1_wakes_up_screaming_exit_cam", anim, ExMil.GetOffsetPosition(new Vector3(1f, 1f, 0f)), new Vector3(ExMil.Rotation.X, ExMil.Rotation.Y, ExMil.Rotation.Z - 90f), Cameras.CamAnimationFlags.Default, 2);
						Peds.SetSynchronizedSceneLooped(AnimID2, false);
						World.RenderingCamera = CutsceneCam;
						Weapons.SetCurrentPedWeapon(ExMil, WeaponHash.Pistol, true);
					}
					break;
			}
			// At phase 0.17 he gets a full voice and one of three pain lines, chosen at random. At
			// phase 0.99 the cutscene is treated as finished. Neither wait has a timeout.
			while (Peds.GetSynchronizedScenePhase(AnimID2) < 0.17f)
			{
				Wait(0);
			}
			Audios.SetPedVoiceFull(ExMil);
			switch (Maths.GetRandomIntInRange(0, 3))
			{
				case 0:
					Audios.PlayPain(ExMil, Audios.AudDamageReason.Unspecified, 0f, false);
					break;
				case 1:
					Audios.PlayPain(ExMil, Audios.AudDamageReason.Medium, 0f, false);
					break;
				case 2:
					Audios.PlayPain(ExMil, Audios.AudDamageReason.SmallWithNoise, 0f, false);
					break;
			}
			Audios.TRIGGER_MUSIC_EVENT("TUNER_VEHICLE_ACTION");
			while (Peds.GetSynchronizedScenePhase(AnimID2) < 0.99f)
			{
				Wait(0);
			}
			// World.RenderingCamera is cleared only inside this null check, so gameplay view
			// returns only when this method created the camera.
			if (CutsceneCam != null)
			{
				CutsceneCam.Delete();
				CutsceneCam = null;
				World.RenderingCamera = null;
			}
			Peds.TakeOwnershipOfSynchronizedScene(AnimID2);
			AnimID2 = 0;
			// Undoes the frozen, collision-free state from SetupApart. Without this he could not
			// move or be hit while fighting.
			ExMil.IsCollisionEnabled = true;
			ExMil.IsPositionFrozen = false;
			ExMil.Task.ClearAll();
			ExMil.Task.FightAgainst(Game.Player.Character);
			// AddBlip may not show up on AttachedBlip at once, so the loop yields until it does
			// before the sprite, colour and range are styled.
			ExMil.AddBlip();
            while (ExMil.AttachedBlip == null)
            {
                Wait(0);
            }
            ExMil.AttachedBlip.Sprite = BlipSprite.Enemy;
            ExMil.AttachedBlip.Color = BlipColor.Red;
            ExMil.AttachedBlip.Name = "Ex-Military Guy";
            ExMil.AttachedBlip.Scale = 0.7f;
            ExMil.AttachedBlip.IsShortRange = true;
			HudHandler.ShowNotificationLong("Looks like the downstairs neighbor heard the kerfuffle, ", "GG's I guess, dont worry I got a plan.", "", "char_gooch", "char_gooch", "The Gooch", "", false);
			// Mirrors DisplayNoiseBar's alert branch: a wanted cap of 2, the fake stars, police
			// blips and dispatch off, and ExmilAlerted set. Case 8 reads ExmilAlerted when the
			// player leaves and gives a one-star wanted level.
			MaxWantedLevel = 2;
			HudHandler.Set_Fake_Wanted_Level(2);
			Players.SetPoliceRadarBlips(false);
			Players.SetDispatchCopsForPlayer(false);
			Players.SetPlayerControl(true, Players.PlayerControlFlags.Remain);
			HudHandler.HudandRadar(true, true);
			ExmilAlerted = true;
		}

		/// <summary>
		/// Moves the player to the flat's inner front door and runs a tap-to-fill lockpick minigame
		/// with an attached shaky camera. It then unlocks the door, cleans up the sound and camera,
		/// and returns control. The loop has no exit but filling the bar, so the script stays here
		/// until the player finishes. Called from MissionCase 3, before SetupApart populates the
		/// flat.
		/// </summary>
		public unsafe void LockpickFrontDoor()
		{
			// Starts as an empty array, so if no door prop is found near the fixed point, the loop
			// below leaves doorPos and doorRot at zero.
			Prop[] lockableDoor = new Prop[0];

			switch (RandomLocation)
			{
				case 0:
					lockableDoor = World.GetNearbyProps(new Vector3(-24.97746f, -598.1375f, 80.18041f), 4f, new Model[] { "hei_heist_apart2_door" });
					break;
				case 1:
					lockableDoor = World.GetNearbyProps(new Vector3(-1455.77f, -534.4214f, 74.19384f), 4f, new Model[] { "hei_heist_apart2_door" });
					break;
				case 2:
					lockableDoor = World.GetNearbyProps(new Vector3(-778.5566f, 340.2328f, 196.8354f), 4f, new Model[] { "apa_p_mp_door_apartfrt_door" });
					break;
			}
			Vector3 doorPos = Vector3.Zero;
			Vector3 doorRot = Vector3.Zero;
			// Takes the stand point from the last matching door. Location 2's door faces the other
			// way, so its offset mirrors y and its yaw is turned 180 degrees.
			foreach (Prop door in lockableDoor)
			{
				switch (RandomLocation)
				{
					case 0:
					case 1:
						if (door != null)
						{
							doorPos = door.GetOffsetPosition(new Vector3(-1.1f, -0.5f, -0.15f));
							doorRot = new Vector3(door.Rotation.X, door.Rotation.Y, door.Rotation.Z);
						}
						break;
					case 2:
						if (door != null)
						{
							doorPos = door.GetOffsetPosition(new Vector3(-1.1f, 0.5f, -0.15f));
							doorRot = new Vector3(door.Rotation.X, door.Rotation.Y, door.Rotation.Z + 180f);
						}
						break;
				}
			}
			Peds.SetPedStealthMovement(Game.Player.Character, false, "DEFAULT_ACTION");
			Peds.SetPedUsingActionMode(Game.Player.Character, false, -1, "DEFAULT_ACTION");
			Game.Player.Character.Weapons.Select(WeaponHash.Unarmed);
			// Freezes player input for the duration and makes peds ignore the player, so nothing
			// interrupts the slide and the animation.
			Players.SetPlayerControl(false, Players.PlayerControlFlags.Festive25);
			Players.SetEveryoneIgnorePlayer(true);
			HudHandler.HudandRadar(false, false);
			HudHandler.ClearHelp(true);
			string anim = "mp_common_heist";
			Tasks.LoadDict(anim);
			Audios.RequestScriptAudioBank("SAFE_CRACK");
			GTA.Script.Wait(50);
			Vector3 scenePosition = doorPos;
			Vector3 sceneRotation = doorRot;
			int pickDoor = 0;
			// Builds a one-step task sequence that slides the player to the stand point and
			// heading. The native takes the sequence ID by pointer, which is why the method is
			// unsafe. Ped 0 inside the sequence means the ped that later performs it. The ID is
			// cleared right after being assigned, and the running task continues.
			Function.Call(Hash.OPEN_SEQUENCE_TASK, (void*)&pickDoor);
			Function.Call(Hash.TASK_PED_SLIDE_TO_COORD, 0, scenePosition.X, scenePosition.Y, scenePosition.Z, sceneRotation.Z, 8f);
			Function.Call(Hash.CLOSE_SEQUENCE_TASK, pickDoor);
			Function.Call(Hash.TASK_PERFORM_SEQUENCE, Game.Player.Character, pickDoor);
			Function.Call(Hash.CLEAR_SEQUENCE_TASK, (void*)&pickDoor);

			// The half-second pause lets the sequence start before polling. GET_SEQUENCE_PROGRESS
			// returns -1 when the ped is running no sequence, so an earlier poll could exit at
			// once.
			GTA.Script.Wait(500);

			// Waits for the slide to finish, giving up after five seconds.
			int timeout = Game.GameTime + 5000;
			while (!(Function.Call<int>(Hash.GET_SEQUENCE_PROGRESS, Game.Player.Character) == -1))
			{
				if (Game.GameTime > timeout)
				{
					break;
				}
				GTA.Script.Wait(0);
			}
			GTA.Script.Wait(1000);
			CutsceneCam = Cameras.CreateCutsceneCam();
			while (CutsceneCam == null)
			{
				Wait(0);
			}
			// Attaches the camera to the player at a fixed offset, aimed a little above the
			// player, with a 40-degree field of view and hand shake.
			Cameras.SetCutsceneCamAttach(CutsceneCam, Game.Player.Character, Game.Player.Character, new Vector3(0.7f, 0.2f, 0.1f), new Vector3(0f, 0f, 0.6f), true, true, 40f, CameraShake.Hand, 0.5f);
			// Plays pick_door on the upper body only and allows player control, so the clip runs
			// while input is read for the minigame.
			Tasks.TaskPlayAnimAdvanced(Game.Player.Character, anim, "pick_door", doorPos, doorRot, -1000f, -1000f, -1, Tasks.AnimFlags.AllowPlayerControl | Tasks.AnimFlags.UpperBodyOnly, -1f, 2, Tasks.IkControlFlags.All);
			World.RenderingCamera = CutsceneCam;

			// The state rises by 0.05 per tap and falls by 0.0008 on every frame without a tap.
			// The loop exits once it is above 1.0, so with no decay it takes about 21 taps, and
			// slow tapping loses progress.
			float LockpickState = 0.0f;
			while (LockpickState <= 1.0f)
			{
				DisplayLockpickProgress(0.935f, 0.86f, 0.08f, 0.025f, LockpickState, 1f);
				// Keyboard and mouse use the attack button; a gamepad uses frontend accept. Both
				// branches apply the same numbers.
				if (Pads.IsUsingKeyboardAndMouse())
				{
					HudHandler.DisplayHelpTextFrame("Repeatedly tap ~INPUT_ATTACK~ to Lockpick the front door.");
					if (Game.IsControlJustPressed(Control.Attack))
					{
						// One sound ID is taken on the first tap and reused. The tumbler sound
						// replays only after the previous one has finished, so fast taps do not
						// restart it every frame.
						if (LockSID == -1)
						{
							LockSID = Audios.GetSoundId();
						}
						if (LockSID != -1 && Audios.HasSoundFinished(LockSID))
						{
							Audios.PlaySoundFrontend(LockSID, "TUMBLER_TURN", "SAFE_CRACK_SOUNDSET", false);
						}
						LockpickState += 0.05f;
					}
					else
					{
						// The decay stops once the state is no longer above zero, so a single step
						// can leave it slightly negative, at most by 0.0008.
						if (LockpickState > 0f)
							LockpickState -= 0.0008f;
					}
				}
				else
				{
					HudHandler.DisplayHelpTextFrame("Repeatedly tap ~INPUT_FRONTEND_ACCEPT~ to Lockpick the front door.");
					if (Game.IsControlJustPressed(Control.FrontendAccept))
					{
						if (LockSID == -1)
						{
							LockSID = Audios.GetSoundId();
						}
						if (LockSID != -1 && Audios.HasSoundFinished(LockSID))
						{
							Audios.PlaySoundFrontend(LockSID, "TUMBLER_TURN", "SAFE_CRACK_SOUNDSET", false);
						}
						LockpickState += 0.05f;
					}
					else
					{
						if (LockpickState > 0f)
							LockpickState -= 0.0008f;
					}
				}
				Wait(0);
			}
			// Releases the tumbler sound ID so that a new one can be taken for the final pin-fall
			// sound.
			if (LockSID != -1)
			{
				Audios.StopSound(LockSID);
				Audios.ReleaseSoundId(LockSID);
				LockSID = -1;
			}
			// LockSID is always -1 at this point, so the final sound always gets a new ID. That ID
			// is kept until the sound finishes further down.
			if (LockSID == -1)
			{
				LockSID = Audios.GetSoundId();
				Audios.PlaySoundFrontend(LockSID, "TUMBLER_PIN_FALL_FINAL", "SAFE_CRACK_SOUNDSET", false);
			}
			// Replays pick_door as a secondary task that holds its last frame, so the player stays
			// posed while the door unlocks.
			Tasks.TaskPlayAnimAdvanced(Game.Player.Character, anim, "pick_door", doorPos, doorRot, -2f, -2f, -1, Tasks.AnimFlags.StopOnLastFrame | Tasks.AnimFlags.SecondaryTask, 1f, 2, Tasks.IkControlFlags.All);
			// Same wrappers as LockApartDoor, with IsLocked set to false. Each waits until the
			// door no longer reports locked.
			Door Large1, Medium1, Small1;
			switch (RandomLocation)
			{
				case 0:
					Large1 = new Door((uint)GTA5DEBUG.RequestModel("hei_heist_apart2_door").Hash, new Vector3(-24.97746f, -598.1375f, 80.18041f));
					Large1.IsLocked = false;
					while (Large1.IsLocked)
					{
						Wait(0);
					}
					break;
				case 1:
					Medium1 = new Door((uint)GTA5DEBUG.RequestModel("hei_heist_apart2_door").Hash, new Vector3(-1455.77f, -534.4214f, 74.19384f));
					Medium1.IsLocked = false;
					while (Medium1.IsLocked)
					{
						Wait(0);
					}
					break;
				case 2:
					Small1 = new Door((uint)GTA5DEBUG.RequestModel("apa_p_mp_door_apartfrt_door").Hash, new Vector3(-778.5566f, 340.2328f, 196.8354f));
					Small1.IsLocked = false;
					while (Small1.IsLocked)
					{
						Wait(0);
					}
					break;
			}
			if (CutsceneCam != null)
			{
				CutsceneCam.Delete();
				CutsceneCam = null;
			}
			World.RenderingCamera = null;
			// Holds the script until the pin-fall sound finishes, then stops and releases its ID,
			// so no sound ID stays allocated.
			if (LockSID != -1)
			{
				while (!Audios.HasSoundFinished(LockSID))
				{
					Wait(0);
				}
			}
			if (LockSID != -1)
			{
				Audios.StopSound(LockSID);
				Audios.ReleaseSoundId(LockSID);
				LockSID = -1;
			}
			// Releases the audio bank requested at the start and restores input, ped awareness and
			// the HUD.
			Audios.ReleaseNamedScriptAudioBank("SAFE_CRACK");
			Players.SetPlayerControl(true, Players.PlayerControlFlags.Festive25);
			Players.SetEveryoneIgnorePlayer(false);
			HudHandler.HudandRadar(true, true);
		}

		/// <summary>
		/// Populates the flat after the door is picked. It spawns a frozen, unclimbable safe body
		/// and door and a ped posed asleep, looping an idle scene with a sleeping face. The ped is
		/// frozen and has no collision. TriggerExMil relies on this setup and reverses it.
		/// </summary>
		public void SetupApart()
		{
			// Removes any props left in Scenery before spawning new ones.
			Objects.DeletePropsList(Scenery);
			Tasks.LoadDict("switch@michael@wakes_up_screaming");
			Tasks.LoadDict("switch@michael@wakes_up_scared");
			Tasks.LoadDict("facials@gen_male@base");
			Wait(50);
			switch (RandomLocation)
			{
				case 0:
					// Each spawn is retried every frame until it returns non-null. Body and door
					// use the same rotation and nearly the same position, so the two pieces line
					// up.
					Safe = World.CreatePropNoOffset(GTA5DEBUG.RequestModel("m23_2_prop_m32_arcade_safe_body"), new Vector3(-10.49186f, -592.5755f, 79.17143f), new Vector3(0f, 0f, -18.76168f), false);
					while (Safe == null)
					{
						Wait(0);
						Safe = World.CreatePropNoOffset(GTA5DEBUG.RequestModel("m23_2_prop_m32_arcade_safe_body"), new Vector3(-10.49186f, -592.5755f, 79.17143f), new Vector3(0f, 0f, -18.76168f), false);
					}
					Safe.IsPositionFrozen = true;
					Entities.SetCanClimbOnEntity(Safe, false);

					SafeDoor = World.CreatePropNoOffset(GTA5DEBUG.RequestModel("m23_2_prop_m32_arcade_safe_door"), new Vector3(-10.4984f, -592.5947f, 79.187f), new Vector3(0f, 0f, -18.76168f), false);
					while (SafeDoor == null)
					{
						Wait(0);
						SafeDoor = World.CreatePropNoOffset(GTA5DEBUG.RequestModel("m23_2_prop_m32_arcade_safe_door"), new Vector3(-10.4984f, -592.5947f, 79.187f), new Vector3(0f, 0f, -18.76168f), false);
					}
					SafeDoor.IsPositionFrozen = true;
					Entities.SetCanClimbOnEntity(SafeDoor, false);

					// The model is given as a raw hash. The loop keeps trying until a ped exists.
					ExMil = World.CreatePed((PedHash)1490458366, new Vector3(-36.76191f, -583.9949f, 77.83034f), 230.2257f);
					while (ExMil == null)
					{
						Wait(0);
						ExMil = World.CreatePed((PedHash)1490458366, new Vector3(-36.76191f, -583.9949f, 77.83034f), 230.2257f);
					}
					// Keeps the ped on his scripted tasks and blocks reactions to events, so the
					// scene holds until TriggerExMil clears it.
					ExMil.AlwaysKeepTask = true;
					ExMil.BlockPermanentEvents = true;
					ExMil.RelationshipGroup = AiTeam;
					// Frozen and with no collision, he can sit in the looping scene without
					// physics moving him.
					ExMil.IsPositionFrozen = true;
					ExMil.IsCollisionEnabled = false;
					// He is given the pistol but set unarmed, so nothing shows in his hands while
					// asleep. TriggerExMil switches him to the pistol.
					Weapons.GiveWeaponToPed(ExMil, WeaponHash.Pistol, 10000, false, true);
					Weapons.SetCurrentPedWeapon(ExMil, WeaponHash.Unarmed, true);
					// Scene AnimID2 is looped, so the sleeping idle repeats until TriggerExMil
					// replaces the scene. MissionCleanup releases it if the mission ends first.
					AnimID2 = Peds.CreateSynchronizedScene(new Vector3(-35.87748f, -581.17065f, 78.83011f), new Vector3(0f, 0f, 274.0657f));
					Tasks.TaskSynchronizedScene(ExMil, AnimID2, "switch@michael@wakes_up_scared", "001672_02_mics2_1_wakes_up_scared_idle", 1000f, 1000f, 1, 0, 1000f, 0);
					Peds.SetSynchronizedSceneLooped(AnimID2, true);
					// Adds a looping sleeping facial clip on top of the body scene.
					Tasks.TaskPlayAnimAdvanced(ExMil, "facials@gen_male@base", "mood_sleeping_1", ExMil.Position, ExMil.Rotation, 1000f, 1000f, -1, Tasks.AnimFlags.BlendOnUpdateMultiTaskAddOtherTaskWhenBlendDone | Tasks.AnimFlags.Loop | Tasks.AnimFlags.AllowExtraFacialAnimations, -1f, 2, Tasks.IkControlFlags.All);
					break;
				case 1:
					Safe = World.CreatePropNoOffset(GTA5DEBUG.RequestModel("m23_2_prop_m32_arcade_safe_body"), new Vector3(-1470.798f, -530.697f, 73.18486f), new Vector3(0f, 0f, 125.2326f), false);
					while (Safe == null)
					{
						Wait(0);
						Safe = World.CreatePropNoOffset(GTA5DEBUG.RequestModel("m23_2_prop_m32_arcade_safe_body"), new Vector3(-1470.798f, -530.697f, 73.18486f), new Vector3(0f, 0f, 125.2326f), false);
					}
					Safe.IsPositionFrozen = true;
					Entities.SetCanClimbOnEntity(Safe, false);

					SafeDoor = World.CreatePropNoOffset(GTA5DEBUG.RequestModel("m23_2_prop_m32_arcade_safe_door"), new Vector3(-1470.781f, -530.6853f, 73.2045f), new Vector3(0f, 0f, 125.2326f), false);
					while (SafeDoor == null)
					{
						Wait(0);
						SafeDoor = World.CreatePropNoOffset(GTA5DEBUG.RequestModel("m23_2_prop_m32_arcade_safe_door"), new Vector3(-1470.781f, -530.6853f, 73.2045f), new Vector3(0f, 0f, 125.2326f), false);
					}
					SafeDoor.IsPositionFrozen = true;
					Entities.SetCanClimbOnEntity(SafeDoor, false);

					ExMil = World.CreatePed((PedHash)1490458366, new Vector3(-1454.2f, -552.4996f, 71.84378f), 20.39397f);
					while (ExMil == null)
					{
						Wait(0);
						ExMil = World.CreatePed((PedHash)1490458366, new Vector3(-1454.2f, -552.4996f, 71.84378f), 20.39397f);
					}
					ExMil.AlwaysKeepTask = true;
					ExMil.BlockPermanentEvents = true;
					ExMil.RelationshipGroup = AiTeam;
					ExMil.IsPositionFrozen = true;
					ExMil.IsCollisionEnabled = false;
					Weapons.GiveWeaponToPed(ExMil, WeaponHash.Pistol, 10000, false, true);
					Weapons.SetCurrentPedWeapon(ExMil, WeaponHash.Unarmed, true);
					AnimID2 = Peds.CreateSynchronizedScene(new Vector3(-1456.739f, -554.4801f, 72.84377f), new Vector3(0f, 0f, 45.324097f));
					Tasks.TaskSynchronizedScene(ExMil, AnimID2, "switch@michael@wakes_up_scared", "001672_02_mics2_1_wakes_up_scared_idle", 1000f, 1000f, 1, 0, 1000f, 0);
					Peds.SetSynchronizedSceneLooped(AnimID2, true);
					Tasks.TaskPlayAnimAdvanced(ExMil, "facials@gen_male@base", "mood_sleeping_1", ExMil.Position, ExMil.Rotation, 1000f, 1000f, -1, Tasks.AnimFlags.BlendOnUpdateMultiTaskAddOtherTaskWhenBlendDone | Tasks.AnimFlags.Loop | Tasks.AnimFlags.AllowExtraFacialAnimations, -1f, 2, Tasks.IkControlFlags.All);
					break;
				case 2:
					Safe = World.CreatePropNoOffset(GTA5DEBUG.RequestModel("m23_2_prop_m32_arcade_safe_body"), new Vector3(-765.5754f, 336.1315f, 195.8271f), new Vector3(0f, 0f, -0.3226345f), false);
					while (Safe == null)
					{
						Wait(0);
						Safe = World.CreatePropNoOffset(GTA5DEBUG.RequestModel("m23_2_prop_m32_arcade_safe_body"), new Vector3(-765.5754f, 336.1315f, 195.8271f), new Vector3(0f, 0f, -0.3226345f), false);
					}
					Safe.IsPositionFrozen = true;
					Entities.SetCanClimbOnEntity(Safe, false);

					SafeDoor = World.CreatePropNoOffset(GTA5DEBUG.RequestModel("m23_2_prop_m32_arcade_safe_door"), new Vector3(-765.5755f, 336.1112f, 195.8454f), new Vector3(0f, 0f, -0.3226345f), false);
					while (SafeDoor == null)
					{
						Wait(0);
						SafeDoor = World.CreatePropNoOffset(GTA5DEBUG.RequestModel("m23_2_prop_m32_arcade_safe_door"), new Vector3(-765.5755f, 336.1112f, 195.8454f), new Vector3(0f, 0f, -0.3226345f), false);
					}
					SafeDoor.IsPositionFrozen = true;
					Entities.SetCanClimbOnEntity(SafeDoor, false);

					ExMil = World.CreatePed((PedHash)1490458366, new Vector3(-764.9857f, 322.2102f, 198.4862f), 194.6402f);
					while (ExMil == null)
					{
						Wait(0);
						ExMil = World.CreatePed((PedHash)1490458366, new Vector3(-764.9857f, 322.2102f, 198.4862f), 194.6402f);
					}
					ExMil.AlwaysKeepTask = true;
					ExMil.BlockPermanentEvents = true;
					ExMil.RelationshipGroup = AiTeam;
					ExMil.IsPositionFrozen = true;
					ExMil.IsCollisionEnabled = false;
					Weapons.GiveWeaponToPed(ExMil, WeaponHash.Pistol, 10000, false, true);
					Weapons.SetCurrentPedWeapon(ExMil, WeaponHash.Unarmed, true);
					AnimID2 = Peds.CreateSynchronizedScene(new Vector3(-761.7161f, 322.2741f, 199.5162f), new Vector3(0f, 0f, 192.0408f));
					Tasks.TaskSynchronizedScene(ExMil, AnimID2, "switch@michael@wakes_up_scared", "001672_02_mics2_1_wakes_up_scared_idle", 1000f, 1000f, 1, 0, 1000f, 0);
					Peds.SetSynchronizedSceneLooped(AnimID2, true);
					Tasks.TaskPlayAnimAdvanced(ExMil, "facials@gen_male@base", "mood_sleeping_1", ExMil.Position, ExMil.Rotation, 1000f, 1000f, -1, Tasks.AnimFlags.BlendOnUpdateMultiTaskAddOtherTaskWhenBlendDone | Tasks.AnimFlags.Loop | Tasks.AnimFlags.AllowExtraFacialAnimations, -1f, 2, Tasks.IkControlFlags.All);
					break;
			}
		}

		/// <summary>
		/// Spawns the safe-combination prop at one of six random spots inside the chosen flat. The
		/// default branches repeat the first spot and only run for a roll outside 0 to 5.
		/// UpdateMission calls it once in case 4, when the player gets within 2 units of the safe.
		/// </summary>
		public void SpawnSafeCombo()
		{
			switch (RandomLocation)
			{
				case 0:
					switch (Maths.GetRandomIntInRange(0, 6))
					{
						case 0:
							SafeCombo = World.CreatePropNoOffset(GTA5DEBUG.RequestModel(-832966178), new Vector3(-18.49315f, -602.2926f, 79.7354f), new Vector3(0f, 0f, 140.1188f), false);
							break;
						case 1:
							SafeCombo = World.CreatePropNoOffset(GTA5DEBUG.RequestModel(-832966178), new Vector3(-12.76656f, -596.1417f, 79.33468f), new Vector3(0f, 0f, 68.97643f), false);
							break;
						case 2:
							SafeCombo = World.CreatePropNoOffset(GTA5DEBUG.RequestModel(-832966178), new Vector3(-23.64843f, -582.2999f, 78.70885f), new Vector3(0f, 0f, 158.3423f), false);
							break;
						case 3:
							SafeCombo = World.CreatePropNoOffset(GTA5DEBUG.RequestModel(-832966178), new Vector3(-27.94732f, -580.6935f, 79.18088f), new Vector3(0f, 0f, 70.61692f), false);
							break;
						case 4:
							SafeCombo = World.CreatePropNoOffset(GTA5DEBUG.RequestModel(-832966178), new Vector3(-27.11535f, -586.7252f, 78.85123f), new Vector3(0f, 0f, 159.7216f), false);
							break;
						case 5:
							SafeCombo = World.CreatePropNoOffset(GTA5DEBUG.RequestModel(-832966178), new Vector3(-37.6944f, -583.8865f, 78.3309f), new Vector3(0f, 0f, 70.81716f), false);
							break;
						default:
							SafeCombo = World.CreatePropNoOffset(GTA5DEBUG.RequestModel(-832966178), new Vector3(-18.49315f, -602.2926f, 79.7354f), new Vector3(0f, 0f, 140.1188f), false);
							break;
					}
					break;
				case 1:
					switch (Maths.GetRandomIntInRange(0, 6))
					{
						case 0:
							SafeCombo = World.CreatePropNoOffset(GTA5DEBUG.RequestModel(-832966178), new Vector3(-1458.576f, -527.5082f, 73.74883f), new Vector3(0f, 0f, -33.35631f), false);
							break;
						case 1:
							SafeCombo = World.CreatePropNoOffset(GTA5DEBUG.RequestModel(-832966178), new Vector3(-1467.265f, -524.299f, 73.16663f), new Vector3(0f, 0f, -54.80307f), false);
							break;
						case 2:
							SafeCombo = World.CreatePropNoOffset(GTA5DEBUG.RequestModel(-832966178), new Vector3(-1471.945f, -538.301f, 73.39795f), new Vector3(0f, 0f, 35.02246f), false);
							break;
						case 3:
							SafeCombo = World.CreatePropNoOffset(GTA5DEBUG.RequestModel(-832966178), new Vector3(-1472.13f, -541.7813f, 73.26446f), new Vector3(0f, 0f, -65.80453f), false);
							break;
						case 4:
							SafeCombo = World.CreatePropNoOffset(GTA5DEBUG.RequestModel(-832966178), new Vector3(-1463.596f, -540.2077f, 73.89462f), new Vector3(0f, 0f, 124.2748f), false);
							break;
						case 5:
							SafeCombo = World.CreatePropNoOffset(GTA5DEBUG.RequestModel(-832966178), new Vector3(-1454.005f, -549.4072f, 72.81117f), new Vector3(0f, 0f, -56.03248f), false);
							break;
						default:
							SafeCombo = World.CreatePropNoOffset(GTA5DEBUG.RequestModel(-832966178), new Vector3(-1458.576f, -527.5082f, 73.74883f), new Vector3(0f, 0f, -33.35631f), false);
							break;
					}
					break;
				case 2:
					switch (Maths.GetRandomIntInRange(0, 6))
					{
						case 0:
							SafeCombo = World.CreatePropNoOffset(GTA5DEBUG.RequestModel(-832966178), new Vector3(-771.5873f, 336.5671f, 196.1807f), new Vector3(0f, 0f, -89.44202f), false);
							break;
						case 1:
							SafeCombo = World.CreatePropNoOffset(GTA5DEBUG.RequestModel(-832966178), new Vector3(-761.6403f, 334.7599f, 195.8071f), new Vector3(0f, 0f, -1.47024f), false);
							break;
						case 2:
							SafeCombo = World.CreatePropNoOffset(GTA5DEBUG.RequestModel(-832966178), new Vector3(-771.0265f, 329.2288f, 195.9063f), new Vector3(0f, 0f, -169.0756f), false);
							break;
						case 3:
							SafeCombo = World.CreatePropNoOffset(GTA5DEBUG.RequestModel(-832966178), new Vector3(-777.7842f, 330.5119f, 196.0371f), new Vector3(0f, 0f, 179.2031f), false);
							break;
						case 4:
							SafeCombo = World.CreatePropNoOffset(GTA5DEBUG.RequestModel(-832966178), new Vector3(-767.1336f, 316.5537f, 195.8403f), new Vector3(0f, 0f, -91.084f), false);
							break;
						case 5:
							SafeCombo = World.CreatePropNoOffset(GTA5DEBUG.RequestModel(-832966178), new Vector3(-760.4106f, 319.3833f, 199.453f), new Vector3(0f, 0f, -89.49364f), false);
							break;
						default:
							SafeCombo = World.CreatePropNoOffset(GTA5DEBUG.RequestModel(-832966178), new Vector3(-771.5873f, 336.5671f, 196.1807f), new Vector3(0f, 0f, -89.44202f), false);
							break;
					}
					break;
			}
			while (SafeCombo == null)
			{
				Wait(0);
				SafeCombo = World.CreatePropNoOffset(GTA5DEBUG.RequestModel(-832966178), new Vector3(-771.5873f, 336.5671f, 196.1807f), new Vector3(0f, 0f, -89.44202f), false);
			}
			// Frozen and without collision, so the prop stays where it was placed. Cases 5 and 6
			// use its position and a 0.5-unit offset to trigger the blip and pickup.
			SafeCombo.IsPositionFrozen = true;
			SafeCombo.IsCollisionEnabled = false;
		}

		/// <summary>
		/// Plays a grab animation on the safe-combination prop and removes it. The dictionary is
		/// chosen by height difference: more than 0.5 above the player uses the high grab, more
		/// than 0.5 below uses the low grab, and anything in between uses the middle one. The
		/// method slides the player in front of the prop, deletes it partway through the clip, and
		/// returns control once the clip is nearly done.
		/// </summary>
		public unsafe void PickupSafeCombo()
		{
			Peds.SetPedStealthMovement(Game.Player.Character, false, "DEFAULT_ACTION");
			Peds.SetPedUsingActionMode(Game.Player.Character, false, -1, "DEFAULT_ACTION");
			Game.Player.Character.Weapons.Select(WeaponHash.Unarmed);
			Players.SetPlayerControl(false, Players.PlayerControlFlags.Festive25);
			Players.SetEveryoneIgnorePlayer(true);
			HudHandler.ClearHelp(true);
			string whichPickup = "tun_prep_grab_midd_ig3";
			string anim = "tun_prep_grab_midd_ig3";
			// For example, a prop 0.7 above the player passes only the first test and gets the
			// high grab, while one 0.6 below passes only the second and gets the low grab. The low
			// variant uses a different clip name from its dictionary suffix.
			if (SafeCombo.Position.Z > Game.Player.Character.Position.Z + .5f)
			{
				whichPickup = "tun_prep_ig3_grab_high";
				anim = "tun_prep_ig3_grab_high";
			}
			if (SafeCombo.Position.Z < Game.Player.Character.Position.Z - .5f)
			{
				whichPickup = "tun_prep_ig1_grab_low";
				anim = "grab_low";
			}
			string pickupDict = "anim@scripted@player@freemode@" + whichPickup + "@male@";
			Tasks.LoadDict(pickupDict);
			GTA.Script.Wait(50);
			// The stand point is half a unit in front of the prop and slightly raised, facing the
			// prop's own yaw.
			Vector3 scenePosition = SafeCombo.GetOffsetPosition(new Vector3(0f, -.5f, .29f));
			Vector3 sceneRotation = new Vector3(SafeCombo.Rotation.X, SafeCombo.Rotation.Y, SafeCombo.Rotation.Z);
			int pickUp = 0;
			Function.Call(Hash.OPEN_SEQUENCE_TASK, (void*)&pickUp);
			Function.Call(Hash.TASK_PED_SLIDE_TO_COORD, 0, scenePosition.X, scenePosition.Y, scenePosition.Z, sceneRotation.Z, 8f);
			Function.Call(Hash.CLOSE_SEQUENCE_TASK, pickUp);
			Function.Call(Hash.TASK_PERFORM_SEQUENCE, Game.Player.Character, pickUp);
			Function.Call(Hash.CLEAR_SEQUENCE_TASK, (void*)&pickUp);

			GTA.Script.Wait(500);

			// Same start-then-poll pattern as the lockpick walk, with the same five-second
			// timeout.
			int timeout = Game.GameTime + 5000;
			while (!(Function.Call<int>(Hash.GET_SEQUENCE_PROGRESS, Game.Player.Character) == -1))
			{
				if (Game.GameTime > timeout)
				{
					break;
				}
				GTA.Script.Wait(0);
			}
			GTA.Script.Wait(1000);
			// Played as a secondary task that holds its last frame at the player's current pose.
			// The loops below read its progress by dictionary and clip name.
			Tasks.TaskPlayAnimAdvanced(Game.Player.Character, pickupDict, anim, Game.Player.Character.Position, Game.Player.Character.Rotation, -8f, -8f, -1, Tasks.AnimFlags.SecondaryTask | Tasks.AnimFlags.StopOnLastFrame, -1f, 2, Tasks.IkControlFlags.All);
			// The prop is deleted at 30 percent, when the hand reaches it, and SafeCombo is
			// nulled, so UpdateStats and case 6 stop using it.
			while (Entities.GetEntityAnimCurrentTime(Game.Player.Character, pickupDict, anim) < 0.3f)
			{
				Wait(0);
			}
			SafeCombo.Delete();
			SafeCombo = null;
			Audios.PlaySoundFrontend(-1, "LOCAL_PLYR_CASH_COUNTER_INCREASE", "DLC_HEISTS_GENERAL_FRONTEND_SOUNDS", false);
			while (Entities.GetEntityAnimCurrentTime(Game.Player.Character, pickupDict, anim) < 0.99f)
			{
				Wait(0);
			}
			Players.SetPlayerControl(true, Players.PlayerControlFlags.Festive25);
			Players.SetEveryoneIgnorePlayer(false);
			Game.Player.Character.Task.ClearAll();
		}

		/// <summary>
		/// Slides the player to the safe and plays the open scene for the player and the safe door
		/// together. At the halfway point it creates a keycard prop attached to the safe, and a
		/// pickup where the card sits, then deletes the prop. The pickup is removed when the scene
		/// ends. If the sleeper has not been alerted, the safe is also closed again. Called from
		/// MissionCase 7.
		/// </summary>
		public unsafe void OpenSafe()
		{
			HudHandler.ClearHelp(true);
			Players.SetPlayerControl(false, Players.PlayerControlFlags.Festive25);
			Game.Player.Character.Weapons.Select(WeaponHash.Unarmed);
			Players.SetEveryoneIgnorePlayer(true);
			string animSafe = "anim_heist@arcade_property@arcade_safe_open@male@";
			Tasks.LoadDict(animSafe);
			Audios.RequestScriptAudioBank("DLC_HEIST3/ARCADE_GENERAL_02");
			Wait(50);
			// Two different offsets from the safe door: one is the scene origin (with yaw turned
			// 90 degrees), the other is the spot the player slides to first.
			Vector3 scenePositionSafe = SafeDoor.GetOffsetPosition(new Vector3(6.155f, 1.205f, -2.369f));
			Vector3 sceneRotationSafe = new Vector3(SafeDoor.Rotation.X, SafeDoor.Rotation.Y, SafeDoor.Rotation.Z + 90f);
			Vector3 scenePositionSafeAnim = SafeDoor.GetOffsetPosition(new Vector3(-0.31f, -0.81f, 0.0f));
			Vector3 sceneRotationSafeAnim = new Vector3(0.0f, 0.0f, SafeDoor.Rotation.Z);
			int animScene = 0;
			Function.Call(Hash.OPEN_SEQUENCE_TASK, (void*)&animScene);
			Function.Call(Hash.TASK_PED_SLIDE_TO_COORD, 0, scenePositionSafeAnim.X, scenePositionSafeAnim.Y, scenePositionSafeAnim.Z, sceneRotationSafeAnim.Z, 8f);
			Function.Call(Hash.CLOSE_SEQUENCE_TASK, animScene);
			Function.Call(Hash.TASK_PERFORM_SEQUENCE, Game.Player.Character, animScene);
			Function.Call(Hash.CLEAR_SEQUENCE_TASK, (void*)&animScene);
			GTA.Script.Wait(500);
			// Unlike the lockpick and pickup walks, this poll has no timeout.
			while (!(Function.Call<int>(Hash.GET_SEQUENCE_PROGRESS, Game.Player.Character) == -1))
			{
				Wait(0);
			}
			Wait(1000);
			AnimID = Peds.CreateSynchronizedScene(scenePositionSafe, sceneRotationSafe);
			Tasks.TaskSynchronizedScene(Game.Player.Character, AnimID, animSafe, "safe_open", 8f, -1f, 0, 0, 8f, 0);
			Entities.PlaySynchronizedEntityAnim(SafeDoor, AnimID, "safe_open_safedoor", animSafe, 8f, -1f, 0, 8f);
			// At phase 0.5 the door is open enough to show the card.
			while (Peds.GetSynchronizedScenePhase(AnimID) < 0.5f)
			{
				Wait(0);
			}
			Keycard = World.CreatePropNoOffset(GTA5DEBUG.RequestModel("m23_1_prop_m31_swipe_card_01a"), Safe.Position, false);
			while (Keycard == null)
			{
				Wait(0);
				Keycard = World.CreatePropNoOffset(GTA5DEBUG.RequestModel("m23_1_prop_m31_swipe_card_01a"), Safe.Position, false);
			}
			// The card is attached to the safe at a fixed offset, and its resulting position and
			// rotation are used to place the pickup model. The prop itself is then deleted, and
			// only the pickup stays visible until the scene ends.
			Keycard.AttachTo(Safe, new Vector3(-0.24f, 0.11f, 0.02f), Vector3.Zero);
			KeycardPU = World.CreatePickup(PickupType.CustomScript, Keycard.Position, Keycard.Rotation, GTA5DEBUG.RequestModel("m23_1_prop_m31_swipe_card_01a"));
			while(KeycardPU == null)
			{
				Wait(0);
				KeycardPU = World.CreatePickup(PickupType.CustomScript, Keycard.Position, Keycard.Rotation, GTA5DEBUG.RequestModel("m23_1_prop_m31_swipe_card_01a"));
			}
			Keycard.Delete();
			Keycard = null;
			while (Peds.GetSynchronizedScenePhase(AnimID) < 1.0f)
			{
				Wait(0);
			}
			KeycardPU.Delete();
			KeycardPU = null;
			Audios.PlaySoundFrontend(-1, "LOCAL_PLYR_CASH_COUNTER_INCREASE", "DLC_HEISTS_GENERAL_FRONTEND_SOUNDS", false);
			// Closing the safe plays only when the sleeper is still asleep. Once he is alerted,
			// the player keeps control right after the card is taken.
			if(!ExmilAlerted)
			{
                // AnimID is reused for the close scene. The open scene's ID is overwritten without
                // being handed off, and only the close scene is released below.
                AnimID = Peds.CreateSynchronizedScene(scenePositionSafe, sceneRotationSafe);
                Tasks.TaskSynchronizedScene(Game.Player.Character, AnimID, animSafe, "safe_close", 8f, -1f, 0, 0, 8f, 0);
                Entities.PlaySynchronizedEntityAnim(SafeDoor, AnimID, "safe_close_safedoor", animSafe, 8f, -1f, 0, 8f);
                while (Peds.GetSynchronizedScenePhase(AnimID) < 1.0f)
                {
                    Wait(0);
                }
            }
			// The safe's blip from case 4 is removed here. The Safe prop itself stays until case 8
			// deletes it.
			if (Safe.AttachedBlip != null)
			{
				Safe.AttachedBlip.Delete();
			}
			Audios.ReleaseNamedScriptAudioBank("DLC_HEIST3/ARCADE_GENERAL_02");
			Peds.TakeOwnershipOfSynchronizedScene(AnimID);
			AnimID = 0;
			Players.SetPlayerControl(true, Players.PlayerControlFlags.Festive25);
			Players.SetEveryoneIgnorePlayer(false);
			Game.Player.Character.Task.ClearAll();
		}

		/// <summary>
		/// Runs when the player leaves the flat after killing the sleeper (case 8 sees ExMil null).
		/// It shows a fixed exterior shot of the chosen building, waits three seconds, and sets off
		/// a set of large explosions at fixed points. It then clears the area, restores camera and
		/// control, and shows two messages spaced by CutsceneWait.
		/// </summary>
		public void ExplodeBuildingJoke()
		{
			// The fake wanted display is cleared before the cutscene. Case 8 restores real police
			// behaviour after this returns.
			HudHandler.Set_Fake_Wanted_Level(0);
			Players.SetPlayerControl(false, Players.PlayerControlFlags.Remain);
			HudHandler.HudandRadar(true, false);
			CutsceneCam = Cameras.CreateCutsceneCam();
			switch (RandomLocation)
			{
				case 0:
					Cameras.SetCutsceneCam(CutsceneCam, new Vector3(61.265f, -538.7524f, 91.37924f), new Vector3(0f, 0f, 119.8267f), 30f, CameraShake.Hand, 0.5f);
					break;
				case 1:
					Cameras.SetCutsceneCam(CutsceneCam, new Vector3(-1531.712f, -546.7998f, 71.28905f), new Vector3(0f, 0f, 272.0987f), 30f, CameraShake.Hand, 0.5f);
					break;
				case 2:
					Cameras.SetCutsceneCam(CutsceneCam, new Vector3(-862.7609f, 226.8107f, 210.0274f), new Vector3(0f, 0f, 318.0503f), 30f, CameraShake.Hand, 0.5f);
					break;
			}
			World.RenderingCamera = CutsceneCam;
			HudHandler.ShowNotificationLong("Man, sure would suck if something happened to ", "that downstairs neighbor...", "", "char_gooch", "char_gooch", "The Gooch", "", false);
			// CutsceneWait is the library's wait used during the shot. The three-second pause lets
			// the message show before the blasts.
			Cameras.CutsceneWait(3000);
			switch (RandomLocation)
			{
				case 0:
					// Three blasts for the first building and six for each of the others, all
					// using the same explosion tag and scale.
					Fires.AddExplosion(new Vector3(-2.600369f, -583.6029f, 91.0481f), Fires.ExplosionTag.Tanker, 100f, true, false, 1f, true);
					Fires.AddExplosion(new Vector3(-6.612312f, -579.6152f, 91.50726f), Fires.ExplosionTag.Tanker, 100f, true, false, 1f, true);
					Fires.AddExplosion(new Vector3(-2.522471f, -591.0733f, 91.03776f), Fires.ExplosionTag.Tanker, 100f, true, false, 1f, true);
					break;
				case 1:
					Fires.AddExplosion(new Vector3(-1476.67f, -543.9909f, 68.3457f), Fires.ExplosionTag.Tanker, 100f, true, false, 1f, true);
					Fires.AddExplosion(new Vector3(-1476.503f, -544.0391f, 75.44436f), Fires.ExplosionTag.Tanker, 100f, true, false, 1f, true);
					Fires.AddExplosion(new Vector3(-1483.555f, -533.8696f, 75.45374f), Fires.ExplosionTag.Tanker, 100f, true, false, 1f, true);
					Fires.AddExplosion(new Vector3(-1484.102f, -533.3662f, 68.08748f), Fires.ExplosionTag.Tanker, 100f, true, false, 1f, true);
					Fires.AddExplosion(new Vector3(-1481.126f, -539.6505f, 68.89562f), Fires.ExplosionTag.Tanker, 100f, true, false, 1f, true);
					Fires.AddExplosion(new Vector3(-1480.895f, -539.4526f, 75.21929f), Fires.ExplosionTag.Tanker, 100f, true, false, 1f, true);
					break;
				case 2:
					Fires.AddExplosion(new Vector3(-800.3212f, 312.2216f, 206.9565f), Fires.ExplosionTag.Tanker, 100f, true, false, 1f, true);
					Fires.AddExplosion(new Vector3(-795.0751f, 312.1387f, 206.7774f), Fires.ExplosionTag.Tanker, 100f, true, false, 1f, true);
					Fires.AddExplosion(new Vector3(-786.6846f, 312.2507f, 206.4006f), Fires.ExplosionTag.Tanker, 100f, true, false, 1f, true);
					Fires.AddExplosion(new Vector3(-777.9398f, 312.0203f, 206.1938f), Fires.ExplosionTag.Tanker, 100f, true, false, 1f, true);
					Fires.AddExplosion(new Vector3(-768.8405f, 312.0317f, 206.0909f), Fires.ExplosionTag.Tanker, 100f, true, false, 1f, true);
					Fires.AddExplosion(new Vector3(-757.6412f, 312.1606f, 205.9785f), Fires.ExplosionTag.Tanker, 100f, true, false, 1f, true);
					break;
			}
			Cameras.CutsceneWait(500);
			Miscs.ClearArea(new Vector3(-2.600369f, -583.6029f, 91.0481f), 100f, true, false, false, false);
			HudHandler.ShowNotificationLong("Get pranked nerd.", "", "", "char_gooch", "char_gooch", "The Gooch", "", false);
			CutsceneCam.Delete();
			CutsceneCam = null;
			World.RenderingCamera = null;
			Players.SetPlayerControl(true, Players.PlayerControlFlags.Remain);
			HudHandler.HudandRadar(true, true);
			Cameras.CutsceneWait(2000);
			HudHandler.ShowNotificationLong("Oh wait, I forgot, terrorism is illegal", "... my bad.", "", "char_gooch", "char_gooch", "The Gooch", "", false);
			Cameras.CutsceneWait(3000);
		}

		/// <summary>
		/// Returns the subtitle name for the outpost at RandomLocation, including colour tokens.
		/// Only meaningful after case 9 re-rolls RandomLocation for the outpost half.
		/// </summary>
		public string GetMilOutpostName()
		{
			switch (RandomLocation)
			{
				case 0:
					return "the ~y~Grand Senora Airfield.~w~";
				case 1:
					return "the ~y~San Chianski Mount. Range.~w~";
				case 2:
					return "the ~y~Grapeseed Airfield.~w~";
				default:
					return "the ~y~Military Outpost.~w~";
			}
		}

		/// <summary>
		/// Disposes every non-null container and empties the list. SetupMilOutpost and
		/// MissionCleanup both call it, so repeated calls are harmless: an empty list is skipped.
		/// </summary>
		public void ClearContainersList()
		{
			if (Containers.Count > 0)
			{
				foreach (MilitaryContainer Container in Containers)
				{
					if (Container != null)
					{
						Container.Dispose();
					}
				}
				Containers.Clear();
			}
		}

		/// <summary>
		/// Wraps a position plus heading (w) in a MilitaryContainer and appends it.
		/// CorrectContainer later indexes this list, so insertion order matters.
		/// </summary>
		public void AddContainerToList(Vector4 pos)
		{
			MilitaryContainer container1 = new MilitaryContainer(pos);
			Containers.Add(container1);
		}

		/// <summary>
		/// Builds the outpost for the re-rolled RandomLocation. It clears earlier props, guards and
		/// containers, then spawns scenery, seven guards and three containers. It arms and
		/// configures the guards with a random idle behaviour. Finally it picks one container at
		/// random and spawns the locked, hidden-blip mission vehicle beside it. Called once when
		/// the player gets within 150 units in case 10.
		/// </summary>
		public void SetupMilOutpost()
		{
			Objects.DeletePropsList(Scenery);
			Peds.DeletePedsList(Guards);
			ClearContainersList();
			switch (RandomLocation)
			{
				case 0:
					// Each prop is added to Scenery as it is created, so Objects.DeletePropsList
					// can remove them all later. The model hashes are used as given.
					Objects.CreatePropForList(Scenery, GTA5DEBUG.RequestModel(-301668442), new Vector3(1091.92f, 3095.093f, 40.0309f), new Vector3(0f, 0f, -81.8293f), false);
					Objects.CreatePropForList(Scenery, GTA5DEBUG.RequestModel(-301668442), new Vector3(1093.412f, 3093.99f, 40.0165f), new Vector3(0f, 0f, -29.77777f), false);
					Objects.CreatePropForList(Scenery, GTA5DEBUG.RequestModel(-681493836), new Vector3(1098.183f, 3095.885f, 39.54996f), new Vector3(0f, 0f, 163.9727f), false);
					Objects.CreatePropForList(Scenery, GTA5DEBUG.RequestModel(-301668442), new Vector3(1103.141f, 3099.368f, 40.04413f), new Vector3(0f, 0f, -76.09845f), false);
					Objects.CreatePropForList(Scenery, GTA5DEBUG.RequestModel(90805875), new Vector3(1110.789f, 3099.137f, 40.01956f), new Vector3(0f, 0f, -153.7918f), false);
					Objects.CreatePropForList(Scenery, GTA5DEBUG.RequestModel(90805875), new Vector3(1111.244f, 3102.214f, 40.04854f), new Vector3(0f, 0f, -63.86833f), false);
					Objects.CreatePropForList(Scenery, GTA5DEBUG.RequestModel(-230141437), new Vector3(1117.641f, 3100.791f, 39.43536f), new Vector3(0f, 0f, 134.2428f), false);
					Objects.CreatePropForList(Scenery, GTA5DEBUG.RequestModel(-681493836), new Vector3(1118.677f, 3090.311f, 39.52018f), new Vector3(0f, 0f, -19.6143f), false);
					Objects.CreatePropForList(Scenery, GTA5DEBUG.RequestModel(90805875), new Vector3(1113.56f, 3082.407f, 40.02355f), new Vector3(0f, 0f, 19.35721f), false);
					Objects.CreatePropForList(Scenery, GTA5DEBUG.RequestModel(-301668442), new Vector3(1111.448f, 3083.634f, 40.00487f), new Vector3(0f, 0f, -38.5284f), false);
					Objects.CreatePropForList(Scenery, GTA5DEBUG.RequestModel(1875981008), new Vector3(1106.897f, 3084.148f, 39.41411f), new Vector3(0f, 0f, -103.4751f), false);
					Objects.CreatePropForList(Scenery, GTA5DEBUG.RequestModel(1875981008), new Vector3(1106.172f, 3084.182f, 40.24284f), new Vector3(0f, 0f, -4.79904f), false);
					Objects.CreatePropForList(Scenery, GTA5DEBUG.RequestModel(1875981008), new Vector3(1105.341f, 3084.402f, 39.41411f), new Vector3(0f, 0f, -43.69628f), false);
					Objects.CreatePropForList(Scenery, GTA5DEBUG.RequestModel(90805875), new Vector3(1099.963f, 3080.609f, 40.00214f), new Vector3(0f, 0f, -99.5367f), false);
					Objects.CreatePropForList(Scenery, GTA5DEBUG.RequestModel(-301668442), new Vector3(1094.642f, 3083.009f, 39.99466f), new Vector3(0f, 0f, 7.585755f), false);
					Objects.CreatePropForList(Scenery, GTA5DEBUG.RequestModel(-230141437), new Vector3(1096.628f, 3086.298f, 39.41411f), new Vector3(0f, 0f, -130.8227f), false);

					// Seven guards per outpost, each given as x, y, z and heading, and collected
					// in Guards. Case 12 waits for this list to hold no entries.
					Peds.CreatePedForList(Guards, (PedHash)(-220552467), new Vector4(1119.408f, 3093.233f, 39.41407f, 289.1095f));
					Peds.CreatePedForList(Guards, (PedHash)(-220552467), new Vector4(1118.505f, 3098.102f, 39.41408f, 284.6934f));
					Peds.CreatePedForList(Guards, (PedHash)(-220552467), new Vector4(1109.342f, 3101.007f, 39.46142f, 297.8935f));
					Peds.CreatePedForList(Guards, (PedHash)(-220552467), new Vector4(1101.774f, 3084.233f, 39.41407f, 179.7272f));
					Peds.CreatePedForList(Guards, (PedHash)(-220552467), new Vector4(1089.452f, 3092.05f, 39.42559f, 72.30267f));
					Peds.CreatePedForList(Guards, (PedHash)(-220552467), new Vector4(1115.97f, 3083.972f, 39.43467f, 232.0046f));
					Peds.CreatePedForList(Guards, (PedHash)(-220552467), new Vector4(1092.568f, 3075.318f, 39.45675f, 120.6208f));

					// Three containers per outpost. The heading in w is passed to
					// MilitaryContainer.
					AddContainerToList(new Vector4(1085.319f, 3085.925f, 39.41411f, 113.022f));
					AddContainerToList(new Vector4(1105.585f, 3077.565f, 39.46686f, 108.1119f));
					AddContainerToList(new Vector4(1109.774f, 3092.786f, 39.41411f, 110.9203f));
					break;
				case 1:
					Objects.CreatePropForList(Scenery, GTA5DEBUG.RequestModel(-681493836), new Vector3(2465.47f, 4752.263f, 33.40993f), new Vector3(0f, 0f, -48.33221f), false);
					Objects.CreatePropForList(Scenery, GTA5DEBUG.RequestModel(90805875), new Vector3(2455.66f, 4743.259f, 33.88471f), new Vector3(0f, 0f, 45.73774f), false);
					Objects.CreatePropForList(Scenery, GTA5DEBUG.RequestModel(90805875), new Vector3(2453.293f, 4742.489f, 33.88471f), new Vector3(0f, 0f, -11.17537f), false);
					Objects.CreatePropForList(Scenery, GTA5DEBUG.RequestModel(-230141437), new Vector3(2451.616f, 4737.772f, 33.30384f), new Vector3(0f, 0f, 74.14752f), false);
					Objects.CreatePropForList(Scenery, GTA5DEBUG.RequestModel(-301668442), new Vector3(2440.052f, 4755.692f, 33.88557f), new Vector3(0f, 0f, 170.9268f), false);
					Objects.CreatePropForList(Scenery, GTA5DEBUG.RequestModel(90805875), new Vector3(2437.694f, 4756.317f, 33.88595f), new Vector3(0f, 0f, 135.8686f), false);
					Objects.CreatePropForList(Scenery, GTA5DEBUG.RequestModel(-301668442), new Vector3(2439.624f, 4769.213f, 33.89408f), new Vector3(0f, 0f, -146.233f), false);
					Objects.CreatePropForList(Scenery, GTA5DEBUG.RequestModel(90805875), new Vector3(2442.095f, 4770.862f, 33.89108f), new Vector3(0f, 0f, -146.233f), false);
					Objects.CreatePropForList(Scenery, GTA5DEBUG.RequestModel(90805875), new Vector3(2415.376f, 4786.646f, 34.36207f), new Vector3(0f, 0f, -95.51379f), false);
					Objects.CreatePropForList(Scenery, GTA5DEBUG.RequestModel(90805875), new Vector3(2416.042f, 4788.84f, 34.43658f), new Vector3(0f, 0f, -137.3805f), false);
					Objects.CreatePropForList(Scenery, GTA5DEBUG.RequestModel(-681493836), new Vector3(2412.273f, 4799.91f, 34.4397f), new Vector3(0f, 0f, 134.6382f), false);
					Objects.CreatePropForList(Scenery, GTA5DEBUG.RequestModel(-230141437), new Vector3(2419.653f, 4805.725f, 34.35284f), new Vector3(0f, 0f, 42.36348f), false);

					Peds.CreatePedForList(Guards, (PedHash)(-220552467), new Vector4(2417.269f, 4787.24f, 33.7846f, 67.49456f));
					Peds.CreatePedForList(Guards, (PedHash)(-220552467), new Vector4(2409.851f, 4797.861f, 34.28551f, 56.90327f));
					Peds.CreatePedForList(Guards, (PedHash)(-220552467), new Vector4(2416.815f, 4802.649f, 34.34251f, 13.99216f));
					Peds.CreatePedForList(Guards, (PedHash)(-220552467), new Vector4(2442.072f, 4768.161f, 33.30888f, 216.3836f));
					Peds.CreatePedForList(Guards, (PedHash)(-220552467), new Vector4(2453.92f, 4744.563f, 33.30383f, 201.1864f));
					Peds.CreatePedForList(Guards, (PedHash)(-220552467), new Vector4(2462.316f, 4749.584f, 33.30383f, 220.2428f));
					Peds.CreatePedForList(Guards, (PedHash)(-220552467), new Vector4(2467.724f, 4753.952f, 33.30383f, 199.346f));

					AddContainerToList(new Vector4(2458.378f, 4760.116f, 33.30486f, -45.18624f));
					AddContainerToList(new Vector4(2432.698f, 4782.534f, 33.54589f, -33.46548f));
					AddContainerToList(new Vector4(2427.143f, 4766f, 33.3402f, 58.55667f));
					break;
				case 2:
					Objects.CreatePropForList(Scenery, GTA5DEBUG.RequestModel(-301668442), new Vector3(1961.32f, 4719.303f, 40.68142f), new Vector3(0f, 0f, 55.3591f), false);
					Objects.CreatePropForList(Scenery, GTA5DEBUG.RequestModel(90805875), new Vector3(1959.908f, 4717.753f, 40.6897f), new Vector3(0f, 0f, 26.95387f), false);
					Objects.CreatePropForList(Scenery, GTA5DEBUG.RequestModel(-230141437), new Vector3(1952.154f, 4720.094f, 40.06038f), new Vector3(0f, 0f, -87.33433f), false);
					Objects.CreatePropForList(Scenery, GTA5DEBUG.RequestModel(90805875), new Vector3(1942.758f, 4715.116f, 40.64127f), new Vector3(0f, 0f, -70.69948f), false);
					Objects.CreatePropForList(Scenery, GTA5DEBUG.RequestModel(90805875), new Vector3(1941.91f, 4725.736f, 40.682f), new Vector3(0f, 0f, -57.44373f), false);
					Objects.CreatePropForList(Scenery, GTA5DEBUG.RequestModel(90805875), new Vector3(1952.877f, 4726.753f, 40.64423f), new Vector3(0f, 0f, 120.5084f), false);
					Objects.CreatePropForList(Scenery, GTA5DEBUG.RequestModel(90805875), new Vector3(1950.723f, 4735.698f, 40.75795f), new Vector3(0f, 0f, 142.9247f), false);
					Objects.CreatePropForList(Scenery, GTA5DEBUG.RequestModel(-230141437), new Vector3(1954.175f, 4731.924f, 40.10453f), new Vector3(0f, 0f, -49.81912f), false);
					Objects.CreatePropForList(Scenery, GTA5DEBUG.RequestModel(-301668442), new Vector3(1961.293f, 4729.558f, 40.64093f), new Vector3(0f, 0f, 133.6641f), false);
					Objects.CreatePropForList(Scenery, GTA5DEBUG.RequestModel(-301668442), new Vector3(1962.267f, 4727.91f, 40.64093f), new Vector3(0f, 0f, 105.2089f), false);

					Peds.CreatePedForList(Guards, (PedHash)(-220552467), new Vector4(1941.598f, 4718.444f, 40.06037f, 107.206f));
					Peds.CreatePedForList(Guards, (PedHash)(-220552467), new Vector4(1952.339f, 4733.421f, 40.12914f, 317.0904f));
					Peds.CreatePedForList(Guards, (PedHash)(-220552467), new Vector4(1960.718f, 4727.963f, 40.06036f, 298.5635f));
					Peds.CreatePedForList(Guards, (PedHash)(-220552467), new Vector4(1971.915f, 4724.76f, 40.20142f, 7.220744f));
					Peds.CreatePedForList(Guards, (PedHash)(-220552467), new Vector4(1950.853f, 4722.803f, 40.06036f, 97.09212f));
					Peds.CreatePedForList(Guards, (PedHash)(-220552467), new Vector4(1957.971f, 4712.668f, 40.15754f, 228.3083f));
					Peds.CreatePedForList(Guards, (PedHash)(-220552467), new Vector4(1960.431f, 4741.682f, 40.17628f, 298.9056f));

					AddContainerToList(new Vector4(1934.612f, 4724.38f, 40.12012f, 66.02024f));
					AddContainerToList(new Vector4(1949.074f, 4711.362f, 40.12019f, 125.6948f));
					AddContainerToList(new Vector4(1969.277f, 4722.244f, 40.21519f, -176.8312f));
					break;
			}

			// Gives every guard a red enemy blip before the per-guard setup below.
			Peds.BlipPedsList(Guards, 270, BlipColor.Red, "Guard");
			if (Guards.Count > 0)
			{
				for (int i = 0; i < Guards.Count; i++)
				{
					if (Guards[i] != null)
					{
						// Each guard gets 200 armour, professional combat ability, a random combat
						// movement and a Special Carbine Mk2. The guards also join AiTeam, the
						// same group as the sleeper.
						Guards[i].Armor = 200;
						Peds.SetPedCombatAttributes(Guards[i], Peds.CombatAttributes.AlwaysFight, true);
						Peds.SetPedCombatAttributes(Guards[i], Peds.CombatAttributes.AlwaysEquipBestWeapon, false);
						Peds.SetPedConfigFlag(Guards[i], Peds.PedConfigFlags.ForceOutOfVehicleEarlyOnEntryInterruption, true);
						Peds.SetPedAsCop(Guards[i], true);
						Peds.SetPedCombatAbility(Guards[i], Peds.CombatAbilityLevel.Professional);
						Peds.SetPedCombatMovement(Guards[i], Maths.GetRandomIntInRange(1, 4));
						Weapons.GiveWeaponToPed(Guards[i], WeaponHash.SpecialCarbineMk2, 10000, false, true);
						Weapons.SetCurrentPedWeapon(Guards[i], WeaponHash.SpecialCarbineMk2, true);
						Guards[i].RelationshipGroup = AiTeam;
						// Sets AiTeam and the player's group neutral to each other in both
						// directions. This is repeated for every guard, though the result is the
						// same each time.
						Peds.SetRelationshipBetweenGroups(Peds.RelationshipTypes.Neutral, AiTeam, playersTeam);
						Peds.SetRelationshipBetweenGroups(Peds.RelationshipTypes.Neutral, playersTeam, AiTeam);

						// Random behaviour: case 0 guards the current spot within the given radii
						// with the weapon out, and cases 1 to 3 start a smoking or patrol scenario
						// with the weapon put away.
						switch (Maths.GetRandomIntInRange(0, 4))
						{
							case 0:
								Tasks.TaskGuardCurrentPosition(Guards[i], 50f, 30f, true);
								break;
							case 1:
								Guards[i].Task.StartScenario("WORLD_HUMAN_SMOKING", Guards[i].Heading);
								Weapons.SetCurrentPedWeapon(Guards[i], WeaponHash.Unarmed, true);
								break;
							case 2:
								Guards[i].Task.StartScenario("WORLD_HUMAN_GUARD_PATROL", Guards[i].Heading);
								Weapons.SetCurrentPedWeapon(Guards[i], WeaponHash.Unarmed, true);
								break;
							case 3:
								Guards[i].Task.StartScenario("WORLD_HUMAN_GUARD_STAND", Guards[i].Heading);
								Weapons.SetCurrentPedWeapon(Guards[i], WeaponHash.Unarmed, true);
								break;
						}
					}
				}
			}

			if (Containers.Count > 0)
			{
				// Picks the container that hides the vehicle. Case 13 watches this index's
				// CanCheck flag to detect that the right container was searched.
				CorrectContainer = Maths.GetRandomIntInRange(0, Containers.Count);
				Vector3 spawnpos = Containers[CorrectContainer].MilCrate.GetOffsetPosition(new Vector3(-.5f, 0f, 0f));
				// Spawns the vehicle half a unit to one side of the chosen crate, facing the
				// opposite way from it, with creation retried until it succeeds.
				missionVehicle = World.CreateVehicle((Model)VehicleData.vehicleHash, spawnpos, Containers[CorrectContainer].MilCrate.Heading + 180f);
                while (missionVehicle == null)
                {
                    Wait(0);
                    missionVehicle = World.CreateVehicle((Model)VehicleData.vehicleHash, spawnpos, Containers[CorrectContainer].MilCrate.Heading + 180f);
                }
                // The vehicle stays locked and its blip stays invisible (alpha 0) until case 13
                // reveals it. Case 13 then changes it to break-in-able.
                missionVehicle.LockStatus = VehicleLockStatus.Locked;
                missionVehicle.AddBlip();
                while (missionVehicle.AttachedBlip == null)
                {
                    Wait(0);
                }
                missionVehicle.AttachedBlip.Sprite = BlipSprite.GangVehicle;
                missionVehicle.AttachedBlip.Color = BlipColor.Blue;
                missionVehicle.AttachedBlip.Name = VehicleData.Name;
                missionVehicle.AttachedBlip.Alpha = 0;
            }
        }

		/// <summary>
		/// Draws the vehicle's remaining value, Value minus DamagedValue, in a timer-bar panel. For
		/// half a second after each charged hit (redTimer) the panel and number turn red. For
		/// example, 150,000 - 7,500 shows $142,500. The "#,###" format prints nothing for zero, so
		/// a value of exactly zero shows only the dollar sign.
		/// </summary>
		public void DisplayVehicleValue()
		{
			if(Game.GameTime < redTimer)
			{
				HudHandler.drawSprite2("timerbars", "all_red_bg", 0.88f, 0.906f, 0.2f, 0.04f, 255, 255, 255, 130);
				HudHandler.drawSprite2("timerbars", "all_black_bg", 0.88f, 0.906f, 0.2f, 0.04f, 255, 255, 255, 130);
				HudHandler.drawText3($"{VehicleData.Name}'s Value", 0.78f, 0.89f, 0.4f, 255, 255, 255, 2, 0f, 0.87f);
				Function.Call(Hash.BEGIN_TEXT_COMMAND_DISPLAY_TEXT, "STRING");
				Function.Call(Hash.ADD_TEXT_COMPONENT_SUBSTRING_PLAYER_NAME, "$" + (VehicleData.Value - VehicleData.DamagedValue).ToString("#,###"));
				Function.Call(Hash.SET_TEXT_COLOUR, 255, 0, 0, 255);
				Function.Call(Hash.SET_TEXT_SCALE, 0.0f, 0.56f);
				Function.Call(Hash.SET_TEXT_RIGHT_JUSTIFY, true);
				Function.Call(Hash.SET_TEXT_WRAP, 0.88f, 0.975f);
				Function.Call(Hash.END_TEXT_COMMAND_DISPLAY_TEXT, 0.87f, 0.885f, 0.1f);
			}
			else
			{
				HudHandler.drawSprite2("timerbars", "all_black_bg", 0.88f, 0.906f, 0.2f, 0.04f, 255, 255, 255, 130);
				HudHandler.drawText3($"{VehicleData.Name}'s Value", 0.78f, 0.89f, 0.4f, 255, 255, 255, 2, 0f, 0.87f);
				Function.Call(Hash.BEGIN_TEXT_COMMAND_DISPLAY_TEXT, "STRING");
				Function.Call(Hash.ADD_TEXT_COMPONENT_SUBSTRING_PLAYER_NAME, "$" + (VehicleData.Value - VehicleData.DamagedValue).ToString("#,###"));
				Function.Call(Hash.SET_TEXT_COLOUR, 255, 255, 255, 255);
				Function.Call(Hash.SET_TEXT_SCALE, 0.0f, 0.56f);
				Function.Call(Hash.SET_TEXT_RIGHT_JUSTIFY, true);
				Function.Call(Hash.SET_TEXT_WRAP, 0.88f, 0.975f);
				Function.Call(Hash.END_TEXT_COMMAND_DISPLAY_TEXT, 0.87f, 0.885f, 0.1f);
			}
		}

		/// <summary>
		/// Runs each frame during delivery, in case 15. General body damage is charged 1,000 to
		/// 5,000 at most once per second, thanks to VehicleDamageTimer. Each door that breaks adds
		/// 6,000 to 10,000, and each burst tyre adds 6,000 to 8,000; both are charged once per
		/// index, as tracked by DoorsDamaged and TiresDamaged. Every charge turns the value panel
		/// red for 500 ms. FailControl fails the mission once DamagedValue reaches Value.
		/// </summary>
		public void VehicleDamageControl()
		{
			// The panel shows only while some value remains.
			if(VehicleData.DamagedValue < VehicleData.Value)
			{
				DisplayVehicleValue();
			}
			if (Game.GameTime > VehicleDamageTimer)
			{
				if (Entities.HasEntityBeenDamagedByAnyObject(missionVehicle) || Entities.HasEntityBeenDamagedByAnyPed(missionVehicle) || Entities.HasEntityBeenDamagedByAnyVehicle(missionVehicle))
				{
					// Clearing the last-damage record after charging means the same hit is not
					// charged again on the next check.
					VehicleData.DamagedValue += Maths.GetRandomIntInRange(1000, 5000);
					Entities.ClearEntityLastDamageEntity(missionVehicle);
					if (GTA5DEBUG.GTADEBUG)
						Notification.Show("Vehicle Damaged", false);
                    redTimer = Game.GameTime + 500;
                    // Only body damage starts the one-second cooldown. Door and tyre checks run on
                    // every frame that is outside the cooldown.
                    VehicleDamageTimer = Game.GameTime + 1000;
				}
				// The index is cast straight to VehicleDoorIndex, so the array length of 6 sets
				// how many door slots are checked.
				for (int i = 0; i < DoorsDamaged.Length; i++)
				{
					if (!DoorsDamaged[i])
					{
						if (missionVehicle.Doors[(VehicleDoorIndex)i].IsBroken)
						{
							VehicleData.DamagedValue += Maths.GetRandomIntInRange(6000, 10000);
							Entities.ClearEntityLastDamageEntity(missionVehicle);
							if (GTA5DEBUG.GTADEBUG)
								Notification.Show($"Door Damaged {i}", false);
                            redTimer = Game.GameTime + 500;
                            DoorsDamaged[i] = true;
						}
					}
				}
				for (int i = 0; i < TiresDamaged.Length; i++)
				{
					if (!TiresDamaged[i])
					{
						if (Vehicles.IsVehicleTyreBurst(missionVehicle, i, false))
						{
							VehicleData.DamagedValue += Maths.GetRandomIntInRange(6000, 8000);
							Entities.ClearEntityLastDamageEntity(missionVehicle);
							if (GTA5DEBUG.GTADEBUG)
								Notification.Show("Tire Damaged", false);
                            redTimer = Game.GameTime + 500;
                            TiresDamaged[i] = true;
						}
					}
				}
			}
			else
			{
				// During the cooldown, damage records are still cleared, so hits taken then are
				// dropped rather than charged when the cooldown ends.
				if (Entities.HasEntityBeenDamagedByAnyObject(missionVehicle) || Entities.HasEntityBeenDamagedByAnyPed(missionVehicle) || Entities.HasEntityBeenDamagedByAnyVehicle(missionVehicle))
				{
					Entities.ClearEntityLastDamageEntity(missionVehicle);
				}
			}
		}

		/// <summary>
		/// Copies the vehicle chosen on the business computer into VehicleData. It sets the respawn
		/// point outside the garage, clears and caps the wanted level at 0, turns off wanted and
		/// flight music and the gang and respawn helpers, and starts one of three random intro
		/// music events, followed by two fixed ones.
		/// </summary>
		public override void StartMission()
		{
			base.StartMission();
			VehicleData = BusinessComputer.SelectedVehicle;
			Respawn.playerSpawn = Respawn.SpawnHere(new Vector4[1] {
				new Vector4(-1290.512f, -796.658f, 16.59339f, 132.5893f)
			});
			// MaxWantedLevel is applied every frame by UpdateStats. Starting at 0 keeps the player
			// clear of police until the later states raise it.
			Game.Player.WantedLevel = 0;
			MaxWantedLevel = 0;
			Audio.SetAudioFlag(AudioFlags.WantedMusicDisabled, true);
			Audio.SetAudioFlag(AudioFlags.DisableFlightMusic, true);
			Mission.GangHassle(false);
			Respawn.SetRespawnStat(false);
			switch(Maths.GetRandomIntInRange(0, 3))
			{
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
		/// Advances the mission one step per call. Each case shows its subtitle and waits for a
		/// distance or input condition; some cases call blocking helpers that Wait inside, and then
		/// sets the next MissionCase. Cases that need a blip create it on the first frame and start
		/// testing distance on later frames, so each transition takes at least one frame after the
		/// blip appears.
		/// </summary>
		public override void UpdateMission()
		{
			base.UpdateMission();
			switch (MissionCase)
			{
				// Plays the exit from the business computer, teleports the player outside with a
				// short scripted walk, shows the intro shard and message, and moves on. Everything
				// here runs in one call with blocking waits.
				case 0:
					{
						Screen.FadeOut(1000);
						BusinessComputerScaleform.DrawComputerTimed(1000);
						BusinessComputer.ExitComputer();
						Function.Call(GTA.Native.Hash.PLAY_SOUND_FRONTEND, -1, "Garage_Door_Close", "GTAO_Script_Doors_Faded_Screen_Sounds", true);
						Wait(5000);
						Players.SetPlayerPos(-1286.606f, -793.6342f, 16.59347f, 128.8591f);
						Players.ResetPlayerInputGait();
						Players.SimulatePlayerInputGait(1f, 2000, 0f, true, false);
						Peds.ForcePedMotionState(Game.Player.Character, Peds.MotionStates.IdleGestureMale01);
						Screen.FadeIn(1000);
						Wait(1000);
						missionShard = new MissionShard(false);
						missionShard.Shard_In("VEHICLE IMPORT", $"Import the {VehicleData.Name}.", 0, 0.3f);
						// The shard is dropped right after Shard_In returns, so MissionCleanup
						// finds nothing to clean up for it.
						missionShard = null;
						HudHandler.ShowNotificationExtra("char_gooch", "char_gooch", "The Gooch", "", false, new string[] {
                            $"In order to get the {VehicleData.Name} ",
                            "you'll need to get a keycard, I'll explain later."
                        });
                        MissionCase = 1;
					}
					break;
				// Travel to the apartment. Within 50 units of the entrance the blip and route are
				// cleared and case 2 creates a smaller blip with a ground marker.
				case 1:
					{
						if (missionBlip == null)
						{
							missionBlip = HudHandler.CreateMissionBlip(ApartLocations[RandomLocation], BlipSprite.Standard, BlipColor.Yellow);
						}
						else
						{
							HudHandler.ShowSubtitle("Go to ~y~" + GetApartName() + ".~w~", 2500, true);
							if (Game.Player.Character.Position.DistanceTo(missionBlip.Position) < 50f)
							{
								missionBlip.Delete();
								missionBlip = null;
								HudHandler.CLEAR_GPS_ROUTE();
								Audios.TRIGGER_MUSIC_EVENT("MP_MC_SUSPENSE_MIX_HFIN");
								MissionCase = 2;
							}
						}
					}
					break;
				// Within 2 units of the entrance, EnterApart plays the walk-in and LockApartDoor
				// locks the inner door behind the player. The fade-in waits below then run before
				// the briefing message.
				case 2:
					{
						if (missionBlip == null)
						{
							missionBlip = HudHandler.CreateMissionBlip(ApartLocations[RandomLocation], BlipSprite.Standard, BlipColor.Yellow);
							missionBlip.Scale = 0.7f;
							HudHandler.CLEAR_GPS_ROUTE();
						}
						else
						{
							HudHandler.ShowSubtitle("Enter ~y~" + GetApartName() + ".~w~", 2500, true);
							HudHandler.DrawMissionMarker(missionBlip.Position, 10f, new Vector3(0.7f, 0.7f, 0.5f), Color.Yellow);
							if (Game.Player.Character.Position.DistanceTo(missionBlip.Position) < 2f)
							{
								missionBlip.Delete();
								missionBlip = null;
								HudHandler.CLEAR_GPS_ROUTE();
								EnterApart();
								LockApartDoor();
								// EnterApart starts a fade-in just before returning, so these
								// loops hold the message until the screen is fully visible.
								while(Screen.IsFadedOut)
								{
									Wait(0);
								}
								while (Screen.IsFadingIn)
								{
									Wait(0);
								}
								Wait(1000);
								HudHandler.ShowNotificationExtra("char_gooch", "char_gooch", "The Gooch", "", false, new string[] {
                                    "Your probably looking for a safe, which is probably locked, so just do all of that then and leave ",
                                    "... forgot to mention the dudes home right now... and he's also ex-military."
                                 });
								Audios.TRIGGER_MUSIC_EVENT("MP_MC_SUSPENSE_MIX_HFIN");
								MissionCase = 3;
							}
						}
					}
					break;
				// Puts a small green blip on the inner front door. Pressing context within 1.5
				// units runs the lockpick minigame, then SetupApart spawns the safe and the
				// sleeper. The noise meter in UpdateStats begins in case 4.
				case 3:
					{
						if (missionBlip == null)
						{
							switch (RandomLocation)
							{
								case 0:
									missionBlip = HudHandler.CreateMissionBlip(new Vector3(-25.54584f, -597.2874f, 80.0308f), BlipSprite.Standard, BlipColor.Green);
									break;
								case 1:
									missionBlip = HudHandler.CreateMissionBlip(new Vector3(-1455.841f, -535.3719f, 74.04427f), BlipSprite.Standard, BlipColor.Green);
									break;
								case 2:
									missionBlip = HudHandler.CreateMissionBlip(new Vector3(-779.2389f, 340.7262f, 196.6861f), BlipSprite.Standard, BlipColor.Green);
									break;
							}
							missionBlip.Scale = 0.7f;
							HudHandler.CLEAR_GPS_ROUTE();
						}
						else
						{
							if (IsInApartment())
							{
								HudHandler.ShowSubtitle("~g~Lockpick~w~ the Front Door.", 2500, true);
							}
							// The distance test works from anywhere, but the subtitle shows only
							// inside the flat. When the player is outside, UpdateStats hides this
							// blip and routes them back in.
							if (Game.Player.Character.Position.DistanceTo(missionBlip.Position) < 1.5f)
							{
								HudHandler.DisplayHelpTextFrame("Press ~INPUT_CONTEXT~ to lockpick the door.");
								if (Game.IsControlJustPressed(GTA.Control.Context))
								{
									missionBlip.Delete();
									missionBlip = null;
									HudHandler.CLEAR_GPS_ROUTE();
									LockpickFrontDoor();
									SetupApart();
									Audios.TRIGGER_MUSIC_EVENT("MP_MC_SUSPENSE_MIX_HFIN");
									MissionCase = 4;
								}
							}
						}

					}
					break;
				// The safe has no blip until the player is within 2 units of it. The
				// safe-combination prop is then spawned, so it cannot be found before the safe.
				case 4:
					{
						if(IsInApartment())
						{
							HudHandler.ShowSubtitle("Find the ~g~Safe.~w~", 2500, true);
						}
						if (Safe != null)
						{
							if (Game.Player.Character.Position.DistanceTo(Safe.Position) < 2f)
							{
								Safe.AddBlip();
								// AttachedBlip can be null for a frame after AddBlip, so the loop
								// yields until it can be styled. UpdateStats later sets its alpha
								// depending on whether the player shares the safe's interior.
								while (Safe.AttachedBlip == null)
								{
									Wait(0);
								}
								Safe.AttachedBlip.Sprite = BlipSprite.GunCar;
								Safe.AttachedBlip.Color = BlipColor.Green;
								Safe.AttachedBlip.Name = "Safe";
								Safe.AttachedBlip.Scale = 0.7f;
								Safe.AttachedBlip.IsShortRange = true;
								Safe.AttachedBlip.DisplayType = BlipDisplayType.BothMapSelectable;

								SpawnSafeCombo();
								MissionCase = 5;
							}
						}
					}
					break;
				// The combination's blip appears only when the player is within 1 unit of the
				// prop. It flashes every 500 ms for four seconds, and the minimap flashes too.
				case 5:
					{
						if (IsInApartment())
						{
							HudHandler.ShowSubtitle("Find the ~y~Safe Combination.~w~", 2500, true);
						}
						if (SafeCombo != null)
						{
							if (Game.Player.Character.Position.DistanceTo(SafeCombo.Position) < 1.0f)
							{
								SafeCombo.AddBlip();
								while(SafeCombo.AttachedBlip == null)
								{
									Wait(0);
								}
								SafeCombo.AttachedBlip.Sprite = BlipSprite.Randomizer;
								SafeCombo.AttachedBlip.Color = BlipColor.Yellow;
								SafeCombo.AttachedBlip.Name = "Safe Combination";
								SafeCombo.AttachedBlip.Scale = 0.7f;
								SafeCombo.AttachedBlip.IsShortRange = true;
								SafeCombo.AttachedBlip.DisplayType = BlipDisplayType.BothMapSelectable;

								HudHandler.SetBlipFlashes(SafeCombo.AttachedBlip, true);
								HudHandler.SetBlipFlashInterval(SafeCombo.AttachedBlip, 500);
								HudHandler.SetBlipFlashTimer(SafeCombo.AttachedBlip, 4000);
								HudHandler.FlashMinimapDisplay();
								MissionCase = 6;
							}
						}
					}
					break;
				// The pickup prompt uses a point half a unit in front of the prop. This matches
				// the stand point PickupSafeCombo slides the player to.
				case 6:
					{
						if (IsInApartment())
						{
							HudHandler.ShowSubtitle("Grab the ~y~Safe Combination.~w~", 2500, true);
						}
						if (SafeCombo != null)
						{
							if (Game.Player.Character.Position.DistanceTo(SafeCombo.GetOffsetPosition(new Vector3(0f, -0.5f, 0f))) < 1f)
							{
								HudHandler.DisplayHelpTextFrame("Press ~INPUT_CONTEXT~ to pickup the safe combination.");
								if (Game.IsControlJustPressed(GTA.Control.Context))
								{
									PickupSafeCombo();
									MissionCase = 7;
								}
							}
						}
					}
					break;
				// The same half-unit front offset is used for the safe. OpenSafe blocks until the
				// card is taken.
				case 7:
					{
						if (IsInApartment())
						{
							HudHandler.ShowSubtitle("Open the ~g~Safe.~w~", 2500, true);

						}
						if (Safe != null)
						{
							if (Game.Player.Character.Position.DistanceTo(Safe.GetOffsetPosition(new Vector3(0f, -0.5f, 0f))) < 1f)
							{
								HudHandler.DisplayHelpTextFrame("Press ~INPUT_CONTEXT~ to open the safe.");
								if (Game.IsControlJustPressed(GTA.Control.Context))
								{
									OpenSafe();
									MissionCase = 8;
								}
							}
						}
					}
					break;
				// Puts an exit blip on the inner landing. Reaching it inside the flat runs
				// ExitApart. If the player is outside the flat when this runs, the else branch
				// does the same cleanup without the exit cutscene.
				case 8:
					{
						if (missionBlip == null)
						{
							switch (RandomLocation)
							{
								case 0:
									missionBlip = HudHandler.CreateMissionBlip(new Vector3(-31.05966f, -595.0946f, 80.03082f), BlipSprite.Standard, BlipColor.Yellow);
									break;
								case 1:
									missionBlip = HudHandler.CreateMissionBlip(new Vector3(-1452.547f, -540.3342f, 74.04424f), BlipSprite.Standard, BlipColor.Yellow);
									break;
								case 2:
									missionBlip = HudHandler.CreateMissionBlip(new Vector3(-774.2806f, 341.9565f, 196.6864f), BlipSprite.Standard, BlipColor.Yellow);
									break;
							}
							missionBlip.Scale = 0.7f;
							HudHandler.CLEAR_GPS_ROUTE();
						}
						else
						{
							if(IsInApartment())
							{
								HudHandler.ShowSubtitle("Leave ~y~" + GetApartName() + "~w~.", 2500, true);
								if (Game.Player.Character.Position.DistanceTo(missionBlip.Position) < 1.5f)
								{
									missionBlip.Delete();
									missionBlip = null;
									HudHandler.CLEAR_GPS_ROUTE();
									ExitApart();
									// ExMil is null here only if UpdateStats saw him dead and
									// released him, so killing the sleeper leads to the explosion
									// cutscene before the props are deleted.
									if (ExMil == null)
									{
										ExplodeBuildingJoke();
									}
									if (Safe != null)
									{
										Safe.Delete();
										Safe = null;
									}
									if (SafeDoor != null)
									{
										SafeDoor.Delete();
										SafeDoor = null;
									}
									if (ExMil != null)
									{
										ExMil.Delete();
										ExMil = null;
									}
									// Undoes the alert setup: fake stars cleared, and police
									// dispatch and blips turned back on.
									HudHandler.Set_Fake_Wanted_Level(0);
									Players.SetDispatchCopsForPlayer(true);
									Players.SetPoliceRadarBlips(true);
									Audios.TRIGGER_MUSIC_EVENT("MP_MC_SUSPENSE_MIX_HFIN");
									// If he was alerted, the player leaves with a real one-star
									// wanted level and a raised difficulty and multiplier of 1.5.
									// Case 9 then raises this to two stars.
									if (ExmilAlerted)
									{
										Players.SetPlayerWantedLevel(1, false);
										Players.SetPlayerWantedLevelNow(false);
										Players.SetWantedLevelDifficulty(1.5f);
										Players.SetWantedLevelMultiplier(1.5f);
										Audios.TRIGGER_MUSIC_EVENT("MP_MC_ACTION_MIX_HFIN");
									}
									MissionCase = 9;
								}
							}
							else
							{
								// Same cleanup as the inside branch, without ExitApart. It runs on
								// the first frame of case 8 when the player is not in any of the
								// three flats.
								missionBlip.Delete();
								missionBlip = null;
								HudHandler.CLEAR_GPS_ROUTE();
								if (ExMil == null)
								{
									ExplodeBuildingJoke();
								}
								if (Safe != null)
								{
									Safe.Delete();
									Safe = null;
								}
								if (SafeDoor != null)
								{
									SafeDoor.Delete();
									SafeDoor = null;
								}
								if (ExMil != null)
								{
									ExMil.Delete();
									ExMil = null;
								}
								HudHandler.Set_Fake_Wanted_Level(0);
								Players.SetDispatchCopsForPlayer(true);
								Players.SetPoliceRadarBlips(true);
								Audios.TRIGGER_MUSIC_EVENT("MP_MC_SUSPENSE_MIX_HFIN");
								if (ExmilAlerted)
								{
									Players.SetPlayerWantedLevel(1, false);
									Players.SetPlayerWantedLevelNow(false);
									Players.SetWantedLevelDifficulty(1.5f);
									Players.SetWantedLevelMultiplier(1.5f);
									Audios.TRIGGER_MUSIC_EVENT("MP_MC_ACTION_MIX_HFIN");
								}
								MissionCase = 9;
							}
						}
					}
					break;
				// While alerted: within 50 units of the building the wanted level is held at two
				// stars with no drop. Beyond that it is set to two once and ExmilAlerted is
				// cleared, so the level can decay normally. When it reaches zero, RandomLocation
				// is re-rolled to pick the outpost.
				case 9:
					{
						HudHandler.ShowSubtitle("Lose the Cops.", 2500, true);
						if (ExmilAlerted)
						{
							if (Game.Player.Character.Position.DistanceTo(ApartLocations[RandomLocation]) < 50f)
							{
								Players.SetPlayerWantedLevelNoDrop(2, false);
								Players.SetPlayerWantedLevelNow(false);
							}
							else
							{
								Players.SetPlayerWantedLevel(2, false);
								Players.SetPlayerWantedLevelNow(false);
								ExmilAlerted = false;
							}
						}
						if (Players.GetPlayerWantedLevel() == 0)
						{
							Audios.TRIGGER_MUSIC_EVENT("MP_MC_SUSPENSE_MIX_HFIN");
							// From here on RandomLocation indexes the outpost lists, so the
							// apartment helpers no longer apply.
							RandomLocation = Maths.GetRandomIntInRange(0, 3);
							HudHandler.ShowNotificationExtra("char_gooch", "char_gooch", "The Gooch", "", false, new string[] {
                                $"Sent the coords to the outpost that is holding the {VehicleData.Name}, go grab it and bring it back."
                             });
							MissionCase = 10;
						}
					}
					break;
				// The outpost is built only when the player comes within 150 units, so its props
				// and guards are not spawned across the map.
				case 10:
					{
						if(missionBlip == null)
						{
							missionBlip = HudHandler.CreateMissionBlip(MilOutpostLocations[RandomLocation], BlipSprite.Standard, BlipColor.Yellow);
						}
						else
						{
							HudHandler.ShowSubtitle("Go to " + GetMilOutpostName(), 2500, true);
							if(Game.Player.Character.Position.DistanceTo(missionBlip.Position) < 150f)
							{
								missionBlip.Delete();
								missionBlip = null;
								HudHandler.CLEAR_GPS_ROUTE();
								SetupMilOutpost();
								Audios.TRIGGER_MUSIC_EVENT("MP_MC_SUSPENSE_MIX_HFIN");
								MissionCase = 11;
							}
						}
					}
					break;
				// Within 50 units the wanted cap rises to 2 with a low difficulty and multiplier
				// of 0.1, so fighting the guards draws only a light police response.
				case 11:
					{
						if (missionBlip == null)
						{
							missionBlip = HudHandler.CreateMissionBlip(MilOutpostLocations[RandomLocation], BlipSprite.Standard, BlipColor.Yellow);
						}
						else
						{
							HudHandler.ShowSubtitle("Go to " + GetMilOutpostName(), 2500, true);
							if (Game.Player.Character.Position.DistanceTo(missionBlip.Position) < 50f)
							{
								missionBlip.Delete();
								missionBlip = null;
								HudHandler.CLEAR_GPS_ROUTE();
								MaxWantedLevel = 2;
								Players.SetWantedLevelDifficulty(.1f);
								Players.SetWantedLevelMultiplier(.1f);
								Audios.TRIGGER_MUSIC_EVENT("MP_MC_SUSPENSE_MIX_HFIN");
								MissionCase = 12;
							}
						}
					}
					break;
				// Moves on once Guards holds no entries. Then wanted is set to two stars with no
				// drop, every container gets a flashing blue blip, and the search help text is
				// shown.
				case 12:
					{
						HudHandler.ShowSubtitle("Take out the ~r~Guards.~w~", 2500, true);
						if(Guards.Count == 0)
						{
							Players.SetPlayerWantedLevelNoDrop(2, false);
							Players.SetPlayerWantedLevelNow(false);
							// TRIGGER_MUSIC_EVENT returns whether the event was accepted; a
							// rejected event is tried once more.
							if (!Audios.TRIGGER_MUSIC_EVENT("MP_MC_TUNER_ACTION"))
							{
								Audios.TRIGGER_MUSIC_EVENT("MP_MC_TUNER_ACTION");
							}
							if (Containers.Count > 0)
							{
								// ToList iterates over a copy, so the containers can change state
								// during the loop without breaking the enumeration.
								foreach (MilitaryContainer container1 in Containers.ToList())
								{
									if (container1 != null)
									{
										if (container1.MilCrate != null)
										{
											container1.SetContBlip(BlipSprite.Container, BlipColor.Blue, "Container", 1f, true, BlipDisplayType.BothMapSelectable);
											if (container1.MilCrateBlip != null)
											{
												HudHandler.SetBlipFlashes(container1.MilCrateBlip, true);
												HudHandler.SetBlipFlashInterval(container1.MilCrateBlip, 250);
												HudHandler.SetBlipFlashTimer(container1.MilCrateBlip, 4000);
											}
										}
									}
								}
								HudHandler.FlashMinimapDisplay();
								HudHandler.DisplayHelpText("Search the Containers ~HUD_COLOUR_BLUE~~BLIP_842~~HUD_COLOUR_WHITE~ to find the ~b~"+VehicleData.Name+"~w~.", 0, false, true, 7000);
							}
							Audios.TRIGGER_MUSIC_EVENT("FIXER_VEHICLE_ACTION");
							MissionCase = 13;
						}
					}
					break;
				// Updates every container each frame. Once the correct container's CanCheck turns
				// false, all container blips are removed, the vehicle's hidden blip is shown and
				// flashed, and the vehicle becomes break-in-able.
				case 13:
					{
						HudHandler.ShowSubtitle("Search the ~b~Containers~w~ for the ~b~" + VehicleData.Name + ".~w~", 2500, true);
						if (Containers.Count > 0)
						{
							foreach (MilitaryContainer container1 in Containers.ToList())
							{
								if (container1 != null)
								{
									container1.Update();
								}
							}

							if (missionVehicle != null && !Containers[CorrectContainer].CanCheck)
							{
								foreach (MilitaryContainer container1 in Containers.ToList())
								{
									if (container1 != null)
									{
										if (container1.MilCrate != null)
										{
											if (container1.MilCrateBlip != null)
											{
												container1.MilCrateBlip.Delete();
												container1.MilCrateBlip = null;
											}
										}
									}
								}
								if(missionVehicle.AttachedBlip != null)
								{
									missionVehicle.AttachedBlip.Alpha = 255;
									HudHandler.SetBlipFlashes(missionVehicle.AttachedBlip, true);
									HudHandler.SetBlipFlashInterval(missionVehicle.AttachedBlip, 250);
									HudHandler.SetBlipFlashTimer(missionVehicle.AttachedBlip, 4000);
									HudHandler.FlashMinimapDisplay();
								}
								missionVehicle.LockStatus = VehicleLockStatus.CanBeBrokenInto;
								MissionCase = 14;
							}
						}
					}
					break;
				// Waits for the player to sit in the mission vehicle. If they have any wanted
				// level at that moment, it is set to two stars, and stale damage is cleared so
				// that entry damage is not charged in case 15.
				case 14:
					{
						Peds.CheckPedsList(Guards);
						HudHandler.ShowSubtitle("Steal the ~b~" + VehicleData.Name + ".~w~", 2500, true);
						if (missionVehicle != null && Game.Player.Character.CurrentVehicle == missionVehicle)
						{
							if(Game.Player.WantedLevel != 0)
							{
								Players.SetPlayerWantedLevel(2, false);
								Players.SetPlayerWantedLevelNow(false);
							}
							Entities.ClearEntityLastDamageEntity(missionVehicle);
							MissionCase = 15;
						}
					}
					break;
				// Delivery. Damage is tracked every frame while the vehicle exists. Driving it
				// with no wanted level shows the garage marker and blip, and arriving within 3
				// units pays out and ends the mission. Having a wanted level, being in another
				// vehicle, or being on foot removes the garage blip, re-shows the vehicle's blip
				// where needed, and switches the subtitle.
				case 15:
					{
						if (missionVehicle != null)
						{
							VehicleDamageControl();
							if (Game.Player.Character.CurrentVehicle != null)
							{

								if (Game.Player.Character.CurrentVehicle == missionVehicle)
								{
									if(Game.Player.WantedLevel == 0)
									{
										if(!Audios.TRIGGER_MUSIC_EVENT("FIXER_MED_INTENSITY"))
										{
											Audios.TRIGGER_MUSIC_EVENT("FIXER_MED_INTENSITY");
										}
										HudHandler.ShowSubtitle("Deliver the ~b~" + VehicleData.Name + "~w~ to the ~y~Gooch Garage.~w~", 2500, true);
										if(missionVehicle.AttachedBlip != null)
										{
											missionVehicle.AttachedBlip.Alpha = 0;
										}

										// The marker is drawn at ground height and the blip and
										// arrival test one unit higher; the arrival test uses the
										// vehicle's position, not the player's.
										HudHandler.DrawMissionMarker(new Vector3(-1286.902f, -793.8145f, 16.59329f), 30f, new Vector3(2.5f, 2.5f, 0.5f), Color.Yellow);
										if(missionBlip == null)
										{
											missionBlip = HudHandler.CreateMissionBlip(new Vector3(-1286.902f, -793.8145f, 17.59329f), BlipSprite.Garage, BlipColor.Yellow);
											missionBlip.Name = "The Gooch Garage";
										}
										if(Game.Player.Character.CurrentVehicle.Position.DistanceTo(new Vector3(-1286.902f, -793.8145f, 17.59329f)) < 3f)
										{
											Audios.Stop_Music_Event();
											if(missionBlip != null)
											{
												missionBlip.Delete();
												missionBlip = null;
												HudHandler.CLEAR_GPS_ROUTE();
											}
											// Made invincible before the exit animation, so damage
											// during the stop cannot push DamagedValue over the
											// fail threshold.
											missionVehicle.IsInvincible = true;
											if(Game.Player.Character.CurrentVehicle != null)
											{
												Players.SetPlayerControl(false, Players.PlayerControlFlags.Festive25);
												Wait(2000);
                                                Game.Player.Character.Task.LeaveVehicle();
                                                Wait(1000);
												Players.SetPlayerControl(true, Players.PlayerControlFlags.Festive25);
											}
											missionVehicle.LockStatus = VehicleLockStatus.Locked;
											// Two 25 percent shares are shown and the player's
											// half is reduced by damage. For example, a Value of
											// 200,000 with DamagedValue 12,000 gives shares of
											// 50,000 each, actualCut 100,000 and tempTotal 88,000.
											// Math.Round works on the double result, so odd values
											// round to the nearest whole dollar.
											int taste = (int)Math.Round(25 * VehicleData.Value / 100.0);
											int cut = (int)Math.Round(25 * VehicleData.Value / 100.0);
											int actualCut = (int)Math.Round(50 * VehicleData.Value / 100.0);
											// tempTotal is the figure shown as the final take and
											// added to money. It is negative whenever DamagedValue
											// exceeds half of Value, and FailControl only ends the
											// mission once damage reaches the full Value.
											int tempTotal = actualCut - VehicleData.DamagedValue;
											MissionShardWall shardChunks = new MissionShardWall("~w~Vehicle Sold~w~", VehicleData.Name ?? "", 1000, 100, 0, 4, 0, 13000, true, "Your Final Take", $"${tempTotal.ToString("#,###")}");
											shardChunks.AddShardChunk("Value", $"${VehicleData.Value.ToString("#,###")}");
											shardChunks.AddShardChunk("Vivian's Cut", $"-${taste.ToString("#,###")}");
											shardChunks.AddShardChunk("Gooch's Cut", $"-${cut.ToString("#,###")}");
											// "#,###" prints nothing for zero, so a zero damage
											// value is written without the format to display
											// "-$0".
											if(VehicleData.DamagedValue == 0)
											{
												shardChunks.AddShardChunk("Vehicle Damage", $"-${VehicleData.DamagedValue}");
											}
											else
											{
												shardChunks.AddShardChunk("Vehicle Damage", $"-${VehicleData.DamagedValue.ToString("#,###")}");
											}
											// This line shows actualCut, the share before damage,
											// while the header and the money credited use
											// tempTotal.
											shardChunks.AddShardChunk(Game.Player.Name + "'s Cut", $"${actualCut.ToString("#,###")}");
											shardChunks.DisplayShardWall();
											Screen.FadeOut(1000);
											Wait(1000);
											// The garage interior is loaded while the screen is
											// black, and the player is placed inside before fading
											// back in and walking forward.
											GarageBusinessInterior.LoadGarageInterior();
											Players.SetPlayerPos(1211.244f, -3252.333f, -49.99777f, 87.21058f);
											Wait(4000);
											Screen.FadeIn(1000);
											Players.ResetPlayerInputGait();
											Players.SimulatePlayerInputGait(1f, 2000, 0f, true, false);
											Peds.ForcePedMotionState(Game.Player.Character, Peds.MotionStates.IdleGestureMale01);
											if (GTA5DEBUG.GTADEBUG)
												Notification.Show("$"+tempTotal.ToString("#,###"), false);
											Game.Player.Money += tempTotal;
											EndMission(true);
										}
									}
									else
									{
										// Wanted while in the vehicle: the garage blip is removed
										// so it is recreated once the level drops to zero, and the
										// vehicle's blip is hidden because the player is already
										// in it.
										if (missionBlip != null)
										{
											missionBlip.Delete();
											missionBlip = null;
											HudHandler.CLEAR_GPS_ROUTE();
										}
										if (!Audios.TRIGGER_MUSIC_EVENT("FIXER_VEHICLE_ACTION"))
										{
											Audios.TRIGGER_MUSIC_EVENT("FIXER_VEHICLE_ACTION");
										}
										HudHandler.ShowSubtitle("Lose the Cops.", 2500, true);
										if (missionVehicle.AttachedBlip != null)
										{
											missionVehicle.AttachedBlip.Alpha = 0;
										}
									}
								}
								else
								{
									// In some other vehicle: the garage route is dropped and the
									// mission vehicle's blip is shown again so it can be found.
									if (!Audios.TRIGGER_MUSIC_EVENT("FIXER_VEHICLE_ACTION"))
									{
										Audios.TRIGGER_MUSIC_EVENT("FIXER_VEHICLE_ACTION");
									}
									HudHandler.ShowSubtitle("Enter the ~b~" + VehicleData.Name + ".~w~", 2500, true);
									if (missionBlip != null)
									{
										missionBlip.Delete();
										missionBlip = null;
										HudHandler.CLEAR_GPS_ROUTE();
									}
									if (missionVehicle.AttachedBlip != null)
									{
										missionVehicle.AttachedBlip.Alpha = 255;
									}
								}
							}
							else
							{
								// On foot: same handling as being in another vehicle, with
								// gunfight music instead.
								if (!Audios.TRIGGER_MUSIC_EVENT("FIXER_GUNFIGHT"))
								{
									Audios.TRIGGER_MUSIC_EVENT("FIXER_GUNFIGHT");
								}
								HudHandler.ShowSubtitle("Enter the ~b~" + VehicleData.Name + ".~w~", 2500, true);
								if (missionBlip != null)
								{
									missionBlip.Delete();
									missionBlip = null;
									HudHandler.CLEAR_GPS_ROUTE();
								}
								if (missionVehicle.AttachedBlip != null)
								{
									missionVehicle.AttachedBlip.Alpha = 255;
								}
							}
						}
					}
					break;
			}
		}

		/// <summary>
		/// Per-frame upkeep. It updates respawn points and failure checks, applies the wanted cap
		/// and traffic densities, and shows the safe, combination and sleeper blips only when the
		/// player shares their interior (and, for the sleeper, the room). It releases the sleeper
		/// when he dies, and from case 3 onward it runs the noise meter inside the flat or guides
		/// the player back in when they are outside.
		/// </summary>
		public override void UpdateStats()
		{
			base.UpdateStats();
			SpawnControl();
			FailControl();
			// The density multipliers are per-frame settings, so they must be set on every call to
			// take effect.
			Players.SetMaxWantedLevel(MaxWantedLevel);
			Peds.SetPedDensityMultiplierThisFrame(PedDensityMultiplier);
			Vehicles.SetVehicleDensityMultiplierThisFrame(VehicleDensityMultiplier);
			Vehicles.SetRandomVehicleDensityMultiplierThisFrame(RandomVehicleDensityMultiplier);
			Vehicles.SetParkedVehicleDensityMultiplierThisFrame(ParkedVehicleDensityMultiplier);
			Vehicles.SetAmbientVehicleRangeMultiplierThisFrame(AmbientVehicleDensityMultiplier);
			if(Safe != null)
			{
				if (Safe.AttachedBlip != null)
				{
					// Interior IDs are compared, so the blip is visible anywhere in the same
					// interior and hidden elsewhere.
					if(Interiors.GetInteriorFromEntity(Game.Player.Character) == Interiors.GetInteriorFromEntity(Safe))
					{
						Safe.AttachedBlip.Alpha = 255;
					}
					else
					{
						Safe.AttachedBlip.Alpha = 0;
					}
				}
			}
			if (SafeCombo != null)
			{
				if (SafeCombo.AttachedBlip != null)
				{
					if (Interiors.GetInteriorFromEntity(Game.Player.Character) == Interiors.GetInteriorFromEntity(SafeCombo))
                    {
                        SafeCombo.AttachedBlip.Alpha = 255;
					}
					else
					{
						SafeCombo.AttachedBlip.Alpha = 0;
					}
				}
			}
			if(ExMil != null)
			{
				// Both interior and room key must match, so the sleeper's blip shows only when the
				// player is in the same room as him.
				if (Interiors.GetInteriorFromEntity(ExMil) == Interiors.GetInteriorFromEntity(Game.Player.Character) && 
					Interiors.GetRoomKeyFromEntity(ExMil) == Interiors.GetRoomKeyFromEntity(Game.Player.Character))
				{
					if (ExMil.AttachedBlip != null)
					{
						ExMil.AttachedBlip.Alpha = 255;
					}
				}
				else
				{
                    if (ExMil.AttachedBlip != null)
                    {
                        ExMil.AttachedBlip.Alpha = 0;
                    }
                }
				// A dead sleeper's blip is removed and the ped is released to the game and nulled.
				// A null ExMil makes DisplayNoiseBar raise the alert, and case 8 play the
				// explosion cutscene.
				if (ExMil.IsDead)
				{
					if (ExMil.AttachedBlip != null)
					{
						ExMil.AttachedBlip.Delete();
					}
					ExMil.MarkAsNoLongerNeeded();
					ExMil = null;
				}
			}
			// Apartment guidance applies from case 3 (door locked behind the player) onward.
			if(MissionCase >= 3)
			{
				if(IsInApartment())
				{
					if(MissionCase <= 8)
					{
						if(missionBlip != null)
						{
							missionBlip.Alpha = 255;
						}
					}
					if(!ExmilAlerted)
					{
						if(MissionCase >= 4 && MissionCase <= 8)
						{
							// The meter is skipped during fades, so it is not drawn over
							// EnterApart or ExitApart transitions. The Noise argument is the
							// previous frame's value.
							if(!Screen.IsFadingOut && !Screen.IsFadedOut)
							{
								DisplayNoiseBar(0.935f, 0.86f, 0.08f, 0.025f, Noise, 1f);
							}
						}
					}
				}
				else
				{
					// Outside the flat in cases 3 to 7, the main blip is hidden and a second blip
					// with a ground marker at the building entrance is created. Reaching it
					// replays EnterApart. In case 8 and later, any such blip is removed.
					if(MissionCase <= 7)
					{
						if(missionBlip != null)
						{
							missionBlip.Alpha = 0;
						}
						if(missionBlip2 == null)
						{
							missionBlip2 = HudHandler.CreateMissionBlip(ApartLocations[RandomLocation], BlipSprite.Standard, BlipColor.Yellow);
							missionBlip2.Scale = 0.7f;
							HudHandler.CLEAR_GPS_ROUTE();
						}
						else
						{
							HudHandler.ShowSubtitle("Enter ~y~" + GetApartName() + ".~w~", 2500, true);
							HudHandler.DrawMissionMarker(missionBlip2.Position, 10f, new Vector3(0.7f, 0.7f, 0.5f), Color.Yellow);
							if (Game.Player.Character.Position.DistanceTo(missionBlip2.Position) < 2f)
							{
								missionBlip2.Delete();
								missionBlip2 = null;
								HudHandler.CLEAR_GPS_ROUTE();
								EnterApart();
								// The inner door is re-locked only while the door has not yet been
								// picked.
								if(MissionCase == 3)
								{
									LockApartDoor();
								}
							}
						}
					}
					else
					{
						if(missionBlip2 != null)
						{
							missionBlip2.Delete();
							missionBlip2 = null;
							HudHandler.CLEAR_GPS_ROUTE();
						}
					}
				}
			}
			// Runs the guard list helper every frame, including outside the outpost states.
			Peds.CheckPedsList(Guards);
		}

		/// <summary>
		/// Sets where the player respawns for the current state: the garage in case 0, a random
		/// point near the apartment building in cases 1 to 8, and a random point near the outpost
		/// list entry for RandomLocation in cases 9 to 14. In case 15 it is a ground-level point
		/// within 20 units of the vehicle, or of the player if the vehicle is gone.
		/// </summary>
		public void SpawnControl()
		{
			switch (MissionCase)
			{
				case 0:
					Respawn.playerSpawn = Respawn.SpawnHere(new Vector4[1]
					{
						new Vector4(-1290.512f, -796.658f, 16.59339f, 132.5893f)
					});
					break;
				case 1:
				case 2:
				case 3:
				case 4:
				case 5:
				case 6:
				case 7:
				case 8:
					// The random index is bounded by each list's Count, so any number of respawn
					// entries per location works.
					Respawn.playerSpawn = Respawn.SpawnHere(new Vector4[1] {
                        ApartRespawns[RandomLocation][Maths.GetRandomIntInRange(0, ApartRespawns[RandomLocation].Count)]
                    });
					break;
				case 9:
				case 10:
				case 11:
				case 12:
				case 13:
				case 14:
					Respawn.playerSpawn = Respawn.SpawnHere(new Vector4[1] {
						MilOutpostRespawns[RandomLocation][Maths.GetRandomIntInRange(0, MilOutpostRespawns[RandomLocation].Count)]
					});
					break;
				case 15:
					if (missionVehicle != null)
					{
						// Around picks a point within 20 units, and the height is replaced by the
						// ground height there, so the respawn is not placed in the air or
						// underground.
						Vector3 carPos = missionVehicle.Position.Around(20f);
						Respawn.playerSpawn = Respawn.SpawnHere(new Vector4[1] {
							new Vector4(carPos.X, carPos.Y, World.GetGroundHeight(new Vector2(carPos.X, carPos.Y)), missionVehicle.Heading)
						});
					}
					else
					{
						Vector3 playerPos = Game.Player.Character.Position.Around(20f);
						Respawn.playerSpawn = Respawn.SpawnHere(new Vector4[1] {
							new Vector4(playerPos.X, playerPos.Y, World.GetGroundHeight(new Vector2(playerPos.X, playerPos.Y)), 0f)
						});
					}
					break;
			}
		}

		/// <summary>
		/// From case 10 onward, fails the mission if the vehicle is dead, not driveable or has no
		/// engine health, or if DamagedValue has reached Value. The value check is assigned second,
		/// so its message wins when both apply. On failure it shows a shard, fades out, marks
		/// Failed and calls EndMission, then fades back in.
		/// </summary>
		public void FailControl()
		{
			string failReason = "";
			switch(MissionCase)
			{
				case 10:
				case 11:
				case 12:
				case 13:
				case 14:
				case 15:
					if(missionVehicle != null)
					{
						// Driveability is checked with both flag values, and engine health at or
						// below zero also counts as destroyed.
						if(missionVehicle.IsDead || !Vehicles.IsVehicleDriveable(missionVehicle, true) || !Vehicles.IsVehicleDriveable(missionVehicle, false) || Vehicles.GetVehicleEngineHealth(missionVehicle) <= 0f)
						{
							failReason = $"The {VehicleData.Name} was Destroyed.";
						}
						if (VehicleData.DamagedValue >= VehicleData.Value)
						{
							failReason = $"The {VehicleData.Name} lost it's value.";
						}
					}
					break;
			}
			if(failReason != "")
			{
				if(missionBlip != null)
				{
					missionBlip.Delete();
					missionBlip = null;
					HudHandler.CLEAR_GPS_ROUTE();
				}
                Audios.Stop_Music_Event();
				missionShard = new MissionShard(false);
                missionShard.Shard_In("VEHICLE IMPORT FAILED", failReason, 0, 0.3f);
                missionShard = null;
				Screen.FadeOut(1000);
				Wait(1000);
				// Failed is set before EndMission, so the base class sees the failure flag when it
				// runs. The true argument is passed in both success and failure paths.
				Failed = true;
				EndMission(true);
                Wait(1000);
                Screen.FadeIn(1000);
            }
		}

		/// <summary>
		/// Cleanup runs first, so entities and settings are restored before the base class ends the
		/// mission with the given completion flag.
		/// </summary>
		public override void EndMission(bool complete)
		{
			MissionCleanup();
			Complete = complete;
			base.EndMission(complete);
		}

		/// <summary>
		/// Shorthand for the script wait, in milliseconds. A value of 0 yields for one frame.
		/// </summary>
		public void Wait(int waitTime) => GTA.Script.Wait(waitTime);

		/// <summary>
		/// Restores everything the mission may have changed, at any MissionCase: wanted cap, gang
		/// and respawn helpers, audio flags, instance mode, police settings, audio banks and the
		/// lockpick sound ID. It then deletes containers, guards, props, scenes, blips, peds, the
		/// vehicle, cameras and shard or cutscene helpers, and finally refreshes the business car
		/// list. Every step checks for null, -1 or 0, so calling it when some of these were never
		/// created is harmless.
		/// </summary>
		public void MissionCleanup()
		{
			MaxWantedLevel = 5;
			Mission.GangHassle(true);
			Respawn.SetRespawnStat(true);
			Audio.SetAudioFlag(AudioFlags.WantedMusicDisabled, false);
			Audio.SetAudioFlag(AudioFlags.DisableFlightMusic, false);
			Miscs.SetInstancePriorityMode(Miscs.InstanceMode.Default);

			HudHandler.Set_Fake_Wanted_Level(0);
			Players.SetPoliceRadarBlips(true);
			Players.SetDispatchCopsForPlayer(true);
			Players.ResetWantedLevelDifficulty();
			// Resets the wanted difficulty and sets the multiplier to 1 after the 1.5 and 0.1
			// values used in cases 8 and 11.
			Players.SetWantedLevelMultiplier(1f);
			
			Audios.ReleaseNamedScriptAudioBank("SAFE_CRACK");
			Audios.ReleaseNamedScriptAudioBank("DLC_HEIST3/ARCADE_GENERAL_02");
			if(LockSID != -1)
			{
                Audios.StopSound(LockSID);
                Audios.ReleaseSoundId(LockSID);
                LockSID = -1;
            }

			ClearContainersList();
			Peds.DeletePedsList(Guards);
			Objects.DeletePropsList(Scenery);

			// Scene IDs are released only when non-zero. The cutscene helpers zero them after use,
			// so only scenes still running, such as the sleeper's looping idle, reach this point.
			if(AnimID != 0)
			{
				Peds.TakeOwnershipOfSynchronizedScene(AnimID);
				AnimID = 0;
			}
			if (AnimID2 != 0)
			{
				Peds.TakeOwnershipOfSynchronizedScene(AnimID2);
				AnimID2 = 0;
			}

			if (missionBlip != null)
			{
				missionBlip.Delete();
				missionBlip = null;
				HudHandler.CLEAR_GPS_ROUTE();
			}
			if (missionBlip2 != null)
			{
				missionBlip2.Delete();
				missionBlip2 = null;
				HudHandler.CLEAR_GPS_ROUTE();
			}
			if(ExMil != null)
			{
				ExMil.Delete();
				ExMil = null;
			}
			if (missionVehicle != null)
			{
				missionVehicle.Delete();
				missionVehicle = null;
			}
			if (Safe != null)
			{
				Safe.Delete();
				Safe = null;
			}
			if(SafeDoor != null)
			{
				SafeDoor.Delete();
				SafeDoor = null;
			}
			if (SafeCombo != null)
			{
				SafeCombo.Delete();
				SafeCombo = null;
			}
			if(Keycard != null)
			{
				Keycard.Delete();
				Keycard = null;
			}
			if(KeycardPU != null)
			{
				KeycardPU.Delete();
				KeycardPU = null;
			}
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
			// The shard helpers are cleaned up but not nulled here.
			if (missionShard != null)
			{
				missionShard.Cleanup();
			}
			if (missionShardWall != null)
			{
				missionShardWall.Cleanup();
			}
			if (missionCutscene != null)
			{
				missionCutscene.Cleanup();
			}
			if (missionAudio != null)
			{
				missionAudio.Stop();
				missionAudio = null;
			}
			BusinessComputer.RefreshCarList();
		}

		/// <summary>
		/// Current state of UpdateMission, from 0 to 15. SpawnControl, FailControl and UpdateStats
		/// also switch on it.
		/// </summary>
		public int MissionCase = 0;
		public GTA.Blip missionBlip;
		/// <summary>
		/// Entrance blip used only by UpdateStats to guide the player back into the flat while the
		/// main blip is hidden.
		/// </summary>
		public GTA.Blip missionBlip2;
		/// <summary>
		/// Synchronized scene IDs. 0 means none, and every helper resets them to 0 after handing
		/// them off.
		/// </summary>
		public int AnimID = 0;
		public int AnimID2 = 0;
		/// <summary>
		/// Sound ID used by the lockpick. -1 means no ID is held.
		/// </summary>
		public int LockSID = -1;
		/// <summary>
		/// Relationship group shared by the sleeper and the guards, created when the mission object
		/// is constructed.
		/// </summary>
		public int AiTeam = World.AddRelationshipGroup("aiteam").Hash;
		/// <summary>
		/// Hash of the player's relationship group name, used to set the neutral relationship with
		/// AiTeam.
		/// </summary>
		public int playersTeam = Function.Call<int>(Hash.GET_HASH_KEY, "PLAYER");
		/// <summary>
		/// Chosen at construction for the apartment, then re-rolled in case 9 for the outpost.
		/// Every per-location switch and list lookup expects 0, 1 or 2.
		/// </summary>
		public int RandomLocation = Maths.GetRandomIntInRange(0, 3);
		/// <summary>
		/// Last computed noise ratio from 0 to 1. It reaches 1.0 and wakes the sleeper in
		/// DisplayNoiseBar.
		/// </summary>
		public float Noise = 0f;
		public GTA.Ped ExMil;
		public GTA.Vehicle missionVehicle;
		public GTA.Prop Safe;
		public GTA.Prop SafeDoor;
		public GTA.Prop SafeCombo;
		public GTA.Prop Keycard;
		public GTA.Pickup KeycardPU;
		public VehicleComputerData VehicleData;

		public List<GTA.Ped> Guards = new List<GTA.Ped>();
		public List<GTA.Prop> Scenery = new List<GTA.Prop>();
		public GTA.Camera CutsceneCam;
		public GTA.Camera CutsceneCam2;
		public MissionShard missionShard = null;
		public MissionShardWall missionShardWall = null;
		public CutsceneCreation missionCutscene = null;
		public SoundPlayerEx missionAudio = null;

		/// <summary>
		/// Apartment entrances, indexed by RandomLocation, used for blips and the 50-unit tests in
		/// cases 1 and 9.
		/// </summary>
		public List<Vector3> ApartLocations = new List<Vector3>()
		{
			new Vector3(-48.33748f, -587.9506f, 36.95299f),
			new Vector3(-1442.661f, -545.1498f, 33.74181f),
			new Vector3(-777.2491f, 312.6491f, 84.6981f)
		};

		/// <summary>
		/// Two respawn points per building, keyed by RandomLocation.
		/// </summary>
		public Dictionary<int, List<Vector4>> ApartRespawns = new Dictionary<int, List<Vector4>>()
		{
			[0] = new List<Vector4>()
					{
						new Vector4(-54.6412f, -576.112f, 36.4743f, 213.3737f),
						new Vector4(-57.00324f, -586.6441f, 35.48876f, 271.5178f)
					},
			[1] = new List<Vector4>()
					{
						new Vector4(-1442.767f, -553.0925f, 33.74181f, 350.7158f),
						new Vector4(-1437.232f, -546.8516f, 33.74181f, 77.61981f)
					},
			[2] = new List<Vector4>()
					{
						new Vector4(-769.0307f, 298.828f, 84.69469f, 91.8699f),
						new Vector4(-772.2233f, 303.1808f, 84.70927f, 24.13164f)
					}
		};

		/// <summary>
		/// True from when the sleeper is woken or found dead until case 9 clears it once the player
		/// is more than 50 units from the building. It decides the wanted response and whether the
		/// safe is closed again.
		/// </summary>
		public bool ExmilAlerted = false;

		/// <summary>
		/// Outpost blip points, indexed by the re-rolled RandomLocation.
		/// </summary>
		public List<Vector3> MilOutpostLocations = new List<Vector3>()
		{
			new Vector3(1105.974f, 3092.256f, 39.41408f),
			new Vector3(2437.663f, 4768.083f, 33.3152f),
			new Vector3(1952.63f, 4722.903f, 40.06036f)
		};

		public Dictionary<int, List<Vector4>> MilOutpostRespawns = new Dictionary<int, List<Vector4>>()
		{
			[0] = new List<Vector4>()
					{
						new Vector4(1279.97f, 2991.845f, 40.74266f, 70.13879f),
						new Vector4(908.0178f, 3106.802f, 40.15165f, 253.4968f)
					},
			[1] = new List<Vector4>()
					{
						new Vector4(2455.393f, 4659.77f, 31.51109f, 335.7888f),
						new Vector4(2379.103f, 4854.422f, 40.18154f, 184.7352f)
					},
			[2] = new List<Vector4>()
					{
						new Vector4(2154.941f, 4778.958f, 40.03146f, 11.2646f),
						new Vector4(2013.115f, 4846.064f, 40.77288f, 222.9885f)
					}
		};

		/// <summary>
		/// Index into Containers of the crate hiding the vehicle, set in SetupMilOutpost.
		/// </summary>
		public int CorrectContainer = 0;
		public List<MilitaryContainer> Containers = new List<MilitaryContainer>();

        /// <summary>
        /// Game-time deadlines in milliseconds: until redTimer the value panel is red, and until
        /// VehicleDamageTimer general body damage is not charged.
        /// </summary>
        public int redTimer = 0;
        public int VehicleDamageTimer = 0;
		/// <summary>
		/// Per-index flags so each broken door or burst tyre reduces the value only once. Their
		/// lengths set how many indexes VehicleDamageControl checks.
		/// </summary>
		public bool[] DoorsDamaged = new bool[6];
		public bool[] TiresDamaged = new bool[48];

		/// <summary>
		/// Static noise inputs shared by all instances. Their initial values are computed when the
		/// class is first used, and DisplayNoiseBar overwrites all three every frame it runs.
		/// </summary>
		public static float maxRange = 200f;
		public static float playerNoiseDistance = Function.Call<float>(Hash.GET_PLAYER_CURRENT_STEALTH_NOISE, Game.Player);
		public static float playerNoiseRatio = Math.Max(0f, Math.Min(1f, playerNoiseDistance / maxRange));
	}
}
