/*
 * Runs two stages of a heist mission: a per-frame rappel in which the player and up to three crew
 * peds each descend their own rope into a shaft, and the setup and gate opening of an underground
 * podium garage. RappelControl relies on repeated calls: it creates each rope lazily, re-issues
 * the rappel task whenever its status is neither 0 nor 1, and sets MissionCase to 9 once the
 * player reaches the bottom. SetupCasinoPodiumGarage lowers and freezes the roller doors, fills
 * Scenery and Guards, makes AiTeam and playersTeam hostile both ways and spawns DR1, waiting whole
 * frames where it must. OpenPodiumGarageGate01 also relies on repeated calls, raising the podium
 * door a step at a time while DoorSID tracks the looping shutter sound.
 */
#pragma warning disable 1591

using System;
using System.Linq;
using GTA;
using GTA.Math;
using GTA.Native;
using GTA.UI;
using CruelMasterMC.Common.CMath;
using CPad = CruelMasterMC.Common.CPad;
using CCamera = CruelMasterMC.Common.CCamera;
using CWeapon = CruelMasterMC.Common.CWeapon;
using CPhysics = CruelMasterMC.Common.CPhysics;
using CEntity = CruelMasterMC.Common.CEntity;
using CTask = CruelMasterMC.Common.CTask;
using CPed = CruelMasterMC.Common.CPed;
using CGraphic = CruelMasterMC.Common.CGraphic;
using CObject = CruelMasterMC.Common.CObject;
using CAudio = CruelMasterMC.Common.CAudio;
using CM = CruelMasterMC.Common.CDEBUG.GTA5DEBUG;


namespace TheGoochGarage.GarageHeist.Missions
{
    public partial class HeistMission104 : Mission
	{	
        /// <summary>
        /// Advances the rappel by one frame. It has to be called every frame because the control
        /// disables and help text last only one frame, and because rope creation and task starts
        /// that fail are retried on a later call. It is unsafe because the rope handles live in
        /// int* fields and are cast to int for each rope call.
        /// </summary>
        public unsafe void RappelControl()
        {
        	// Receives the player's current weapon hash from GetCurrentPedWeapon; it is read only
        	// when that call returns true.
        	OutputArgument weaponInfo;
        	weaponInfo = new OutputArgument();
        	CPad.Pads.DisableControlAction(0, (int)Control.Phone, true);
        	// A camera view mode of 4 is reset to 0 on every frame, so the player cannot hold that
        	// view during the descent.
        	if(CCamera.Cameras.GetCamViewNodeForContext(0) == 4)
        	{
        		CCamera.Cameras.SetPedCamViewNodeForContext(0, 0);
        	}
        	// The player is switched to unarmed only when the weapon query succeeds and reports
        	// something other than the joaat hash of WEAPON_UNARMED.
        	if (CWeapon.Weapons.GetCurrentPedWeapon(Game.Player.Character, weaponInfo, false))
            {
                if (weaponInfo.GetResult<Hash>() != CM.joaat("WEAPON_UNARMED"))
                {
                    CWeapon.Weapons.SetCurrentPedWeapon(Game.Player.Character, CM.joaat("WEAPON_UNARMED"), true);
                }
            }
        	// Until the rope exists this branch runs every frame: textures are requested, the rope
        	// is added only once they report loaded, and the player is moved to the start spot
        	// facing heading 90 on each pass, so a slow texture load keeps the player held at the
        	// start.
        	if(!CPhysics.Physics.DoesRopeExist(RappelRope))
        	{
                CPhysics.Physics.RopeLoadTextures();
                if(CPhysics.Physics.RopeAreTexturesLoaded())
                {
                    // Worked example: the anchor is at Z 30.954 and the length is 78, so the rope
                    // reaches about 30.954 - 78 = -47.046, just above the top of the angled area
                    // (Z -47.2) that is treated below as the bottom of the shaft.
                    RappelRope = (int*)CPhysics.Physics.AddRope(new Vector3(820.565f, -2204.8052f, 30.954f), new Vector3(90f, 0f, 90f), 78f, 7, 78f, 78f, 0.5f, false, false, true, 10f, false, "");
				    CPhysics.Physics.RopeDrawEnabled(RappelRope, true);
                }
                CEntity.Entities.SetEntityCoords(Game.Player.Character, new Vector3(821.3242f, -2204.8052f, 25.38204f), true, false, false, true);
                CEntity.Entities.SetEntityHeading(Game.Player.Character ,90);
        	}
        	// This is a separate if rather than an else, so the same frame that creates the rope
        	// can also start the task.
        	if (CPhysics.Physics.DoesRopeExist(RappelRope))
            {
                // A status of 0 or 1 leaves the task alone; any other value restarts the descent.
                // This keeps the task from being re-issued every frame while it is already under
                // way.
                if ((CTask.Tasks.GetScriptTaskStatus(Game.Player.Character, CM.joaat("SCRIPT_TASK_RAPPEL_DOWN_WALL")) != 1) && (CTask.Tasks.GetScriptTaskStatus(Game.Player.Character, CM.joaat("SCRIPT_TASK_RAPPEL_DOWN_WALL")) != 0))
                {
                    if (!CEntity.Entities.IsEntityDead(Game.Player.Character, false))
                    {
                        // The start and end points are the same ground position. The last argument
                        // is PI/2 cast to float, about 1.5708, and the rope handle is passed as an
                        // int.
                        CTask.Tasks.TaskRappelDownWallUsingClipsetOverride(Game.Player.Character, new Vector3(821.3242f, -2204.8052f, 25.38204f), new Vector3(821.3242f, -2204.8052f, 25.38204f), -47.741f, (int)RappelRope, "clipset@anim_heist@hs3f@ig1_rappel@male", true, (float)(Math.PI / 2));
                        // Pins the last vertex (index count - 1, since indices start at 0) back to
                        // the anchor, so the top of the rope stays where the rope was created
                        // while the ped hangs from it.
                        CPhysics.Physics.PinRopeVertex((int)RappelRope, CPhysics.Physics.GetRopeVertexCount((int)RappelRope) -1, new Vector3(820.565f, -2204.8052f, 30.954f));
                        CPhysics.Physics.RopeSetUpdateOrder((int)RappelRope, 0);
                        CPed.Peds.ForcePedAiAnAnimationUpdate(Game.Player.Character, false, false);
                    }
                }
            }
            // While the rappel task is running, camera switching, weapon select, window smash and
            // both look controls are blocked for this frame only.
            if (CTask.Tasks.GetScriptTaskStatus(Game.Player.Character, CM.joaat("SCRIPT_TASK_RAPPEL_DOWN_WALL")) == 1)
            {
                CPad.Pads.DisableControlAction(0, (int)Control.NextCamera, true);
				CPad.Pads.DisableControlAction(0, (int)Control.SelectWeapon, true);
				CPad.Pads.DisableControlAction(0, (int)Control.RappelSmashWindow, true);
				CPad.Pads.DisableControlAction(0, (int)Control.LookBehind, true);
				CPad.Pads.DisableControlAction(0, (int)Control.LookLeftRight, true);
                // A rappel state of 0 or 1 skips the fade, camera, help text and bottom check;
                // they begin only once the state is above 1.
                if (CTask.Tasks.GetTaskRappelDownWallState(Game.Player.Character) > 1)
                {
                    // If the screen is still faded out, the method waits 3000 ms of game time,
                    // yielding one frame per Wait(0), and then starts a 2000 ms fade-in. The crew
                    // blocks below are also held for those 3 seconds, because the wait stops the
                    // whole method.
                    if (Screen.IsFadedOut)
					{
						int breachtimer;
						breachtimer = Game.GameTime + 3000;
						while(Game.GameTime < breachtimer)
						{
							Wait(0);
						}
						Screen.FadeIn(2000);
						CGraphic.HudHandler.HudandRadar(false, false);
					}
                    // RappelCamControl is called on every frame from this state onward, until the
                    // bottom check changes MissionCase.
                    RappelCamControl();
                    CGraphic.HudHandler.DisplayHelpTextThisFrame("VRPC_HLP_2", false);
                    // The player counts as down when the rappel state is 4 or when the player is
                    // inside the 3-unit-wide angled area between the two points near Z -50.7 and
                    // -47.2. Either condition blocks both jump controls for this frame and moves
                    // the mission on through MissionCase = 9.
                    if ((CTask.Tasks.GetTaskRappelDownWallState(Game.Player.Character) == 4) || CEntity.Entities.IsEntityInAngledArea(Game.Player.Character, new Vector3(822.467f, -2201.292f, -50.70026f), new Vector3(822.3497f, -2206.7815f, -47.20026f), 3f, false, true, 0))
                    {
                        CPad.Pads.DisableControlAction(0, (int)Control.RappelJump, true);
						CPad.Pads.DisableControlAction(0, (int)Control.RappelLongJump, true);
                        MissionCase = 9;
                    }
                    else
                    {
                    	// The subtitle is re-shown on each frame with a 2500 ms duration, so it
                    	// stays up until the bottom is reached.
                    	CGraphic.HudHandler.ShowSubtitle("Rappel down the elevator shaft.", 2500, true);
                    }
                }
            }
             			// Each crew block follows the player's pattern, with these differences:
             			// the ped is made non-ragdolling and cleared of tasks before it is placed,
             			// its Speed is set to 3 on every frame, its task starts and ends at the
             			// rope anchor instead of the ground point, and reaching the bottom freezes
             			// it in place instead of changing MissionCase. A null ped skips its rope
             			// entirely.
             			if(GroupPed01 != null)
           				{	
           					if(!CPhysics.Physics.DoesRopeExist(RappelRope2))
		        			{
		                		CPhysics.Physics.RopeLoadTextures();
		                		if(CPhysics.Physics.RopeAreTexturesLoaded())
		                		{
		                			// The four ropes share the anchor X and Z and differ only in
		                			// Y: -2202.092, -2203.3809, -2204.8052 (the player's rope) and
		                			// -2206.0813. That gives spacings of about 1.289, 1.424 and
		                			// 1.276.
		                			RappelRope2 = (int*)CPhysics.Physics.AddRope(new Vector3(820.565f, -2203.3809f, 30.954f), new Vector3(90f, 0f, 90f), 78f, 7, 78f, 78f, 0.5f, false, false, true, 10f, false, "");
									CPhysics.Physics.RopeDrawEnabled(RappelRope2, true);
		                		}
		                		// The ragdoll block, task clear and teleport repeat on each frame
		                		// until RappelRope2 exists, exactly as the player's teleport does.
		                		GroupPed01.CanRagdoll = false;
		                		GroupPed01.Task.ClearAllImmediately();
		                		CEntity.Entities.SetEntityCoords(GroupPed01, new Vector3(821.3242f, -2203.3809f, 25.38204f), true, false, false, true);
                				CEntity.Entities.SetEntityHeading(GroupPed01 ,90);
		        			}
		        			if (CPhysics.Physics.DoesRopeExist(RappelRope2))
            				{
								// Speed is reapplied on every frame while the rope exists, not
								// only when the task starts.
								GroupPed01.Speed = 3f;
                				if ((CTask.Tasks.GetScriptTaskStatus(GroupPed01, CM.joaat("SCRIPT_TASK_RAPPEL_DOWN_WALL")) != 1) && (CTask.Tasks.GetScriptTaskStatus(GroupPed01, CM.joaat("SCRIPT_TASK_RAPPEL_DOWN_WALL")) != 0))
                				{
                    				if (!CEntity.Entities.IsEntityDead(GroupPed01, false))
                    				{
                       	 				// Both points passed to the task are the rope anchor (Z
                       	 				// 30.954), unlike the player's call, which uses the ground
                       	 				// point at Z 25.38204.
                       	 				CTask.Tasks.TaskRappelDownWallUsingClipsetOverride(GroupPed01, new Vector3(820.565f, -2203.3809f, 30.954f), new Vector3(820.565f, -2203.3809f, 30.954f), -47.741f, (int)RappelRope2, "clipset@anim_heist@hs3f@ig1_rappel@male", true, (float)(Math.PI / 2));
                        				CPhysics.Physics.PinRopeVertex((int)RappelRope2, CPhysics.Physics.GetRopeVertexCount((int)RappelRope2) -1, new Vector3(820.565f, -2203.3809f, 30.954f));
                        				CPhysics.Physics.RopeSetUpdateOrder((int)RappelRope2, 0);
                        				CPed.Peds.ForcePedAiAnAnimationUpdate(GroupPed01, false, false);
                    				}
                				}
            				}
            				if (CTask.Tasks.GetScriptTaskStatus(GroupPed01, CM.joaat("SCRIPT_TASK_RAPPEL_DOWN_WALL")) == 1)
            				{
                				if (CTask.Tasks.GetTaskRappelDownWallState(GroupPed01) > 1)
                				{
                    				if ((CTask.Tasks.GetTaskRappelDownWallState(GroupPed01) == 4) || CEntity.Entities.IsEntityInAngledArea(GroupPed01, new Vector3(822.467f, -2201.292f, -50.70026f), new Vector3(822.3497f, -2206.7815f, -47.20026f), 3f, false, true, 0))
                    				{
                               	 		// Freezing holds the crew ped at the bottom; the check
                               	 		// runs again on each frame that the task still reports
                               	 		// status 1.
                               	 		GroupPed01.IsPositionFrozen = true;
                    				}
                				}
            				}
             			}
                    	// Same sequence for GroupPed02 on RappelRope3, at Y -2206.0813.
                    	if(GroupPed02 != null)
           				{	
           					if(!CPhysics.Physics.DoesRopeExist(RappelRope3))
		        			{
		                		CPhysics.Physics.RopeLoadTextures();
		                		if(CPhysics.Physics.RopeAreTexturesLoaded())
		                		{
		                			RappelRope3 = (int*)CPhysics.Physics.AddRope(new Vector3(820.565f, -2206.0813f, 30.954f), new Vector3(90f, 0f, 90f), 78f, 7, 78f, 78f, 0.5f, false, false, true, 10f, false, "");
									CPhysics.Physics.RopeDrawEnabled(RappelRope3, true);
		                		}
		                		GroupPed02.CanRagdoll = false;
		                		GroupPed02.Task.ClearAllImmediately();
		                		CEntity.Entities.SetEntityCoords(GroupPed02, new Vector3(821.3242f, -2206.0813f, 25.38204f), true, false, false, true);
                				CEntity.Entities.SetEntityHeading(GroupPed02 ,90);
		        			}
		        			if (CPhysics.Physics.DoesRopeExist(RappelRope3))
            				{
								GroupPed02.Speed = 3f;
                				if ((CTask.Tasks.GetScriptTaskStatus(GroupPed02, CM.joaat("SCRIPT_TASK_RAPPEL_DOWN_WALL")) != 1) && (CTask.Tasks.GetScriptTaskStatus(GroupPed02, CM.joaat("SCRIPT_TASK_RAPPEL_DOWN_WALL")) != 0))
                				{
                    				if (!CEntity.Entities.IsEntityDead(GroupPed02, false))
                    				{
                       	 				CTask.Tasks.TaskRappelDownWallUsingClipsetOverride(GroupPed02, new Vector3(820.565f, -2206.0813f, 30.954f), new Vector3(820.565f, -2206.0813f, 30.954f), -47.741f, (int)RappelRope3, "clipset@anim_heist@hs3f@ig1_rappel@male", true, (float)(Math.PI / 2));
                        				CPhysics.Physics.PinRopeVertex((int)RappelRope3, CPhysics.Physics.GetRopeVertexCount((int)RappelRope3) -1, new Vector3(820.565f, -2206.0813f, 30.954f));
                        				CPhysics.Physics.RopeSetUpdateOrder((int)RappelRope3, 0);
                        				CPed.Peds.ForcePedAiAnAnimationUpdate(GroupPed02, false, false);
                    				}
                				}
            				}
            				if (CTask.Tasks.GetScriptTaskStatus(GroupPed02, CM.joaat("SCRIPT_TASK_RAPPEL_DOWN_WALL")) == 1)
            				{
                				if (CTask.Tasks.GetTaskRappelDownWallState(GroupPed02) > 1)
                				{
                    				if ((CTask.Tasks.GetTaskRappelDownWallState(GroupPed02) == 4) || CEntity.Entities.IsEntityInAngledArea(GroupPed02, new Vector3(822.467f, -2201.292f, -50.70026f), new Vector3(822.3497f, -2206.7815f, -47.20026f), 3f, false, true, 0))
                    				{
                               	 		GroupPed02.IsPositionFrozen = true;
                    				}
                				}
            				}
             			}
                    	// Same sequence for GroupPed03 on RappelRope4, at Y -2202.092.
                    	if(GroupPed03 != null)
           				{	
           					if(!CPhysics.Physics.DoesRopeExist(RappelRope4))
		        			{
		                		CPhysics.Physics.RopeLoadTextures();
		                		if(CPhysics.Physics.RopeAreTexturesLoaded())
		                		{
		                			RappelRope4 = (int*)CPhysics.Physics.AddRope(new Vector3(820.565f, -2202.092f, 30.954f), new Vector3(90f, 0f, 90f), 78f, 7, 78f, 78f, 0.5f, false, false, true, 10f, false, "");
									CPhysics.Physics.RopeDrawEnabled(RappelRope4, true);
		                		}
		                		GroupPed03.CanRagdoll = false;
		                		GroupPed03.Task.ClearAllImmediately();
		                		CEntity.Entities.SetEntityCoords(GroupPed03, new Vector3(821.3242f, -2202.092f, 25.38204f), true, false, false, true);
                				CEntity.Entities.SetEntityHeading(GroupPed03 ,90);
		        			}
		        			if (CPhysics.Physics.DoesRopeExist(RappelRope4))
            				{
								GroupPed03.Speed = 3f;
                				if ((CTask.Tasks.GetScriptTaskStatus(GroupPed03, CM.joaat("SCRIPT_TASK_RAPPEL_DOWN_WALL")) != 1) && (CTask.Tasks.GetScriptTaskStatus(GroupPed03, CM.joaat("SCRIPT_TASK_RAPPEL_DOWN_WALL")) != 0))
                				{
                    				if (!CEntity.Entities.IsEntityDead(GroupPed03, false))
                    				{
                       	 				CTask.Tasks.TaskRappelDownWallUsingClipsetOverride(GroupPed03, new Vector3(820.565f, -2202.092f, 30.954f), new Vector3(820.565f, -2202.092f, 30.954f), -47.741f, (int)RappelRope4, "clipset@anim_heist@hs3f@ig1_rappel@male", true, (float)(Math.PI / 2));
                        				CPhysics.Physics.PinRopeVertex((int)RappelRope4, CPhysics.Physics.GetRopeVertexCount((int)RappelRope4) -1, new Vector3(820.565f, -2202.092f, 30.954f));
                        				CPhysics.Physics.RopeSetUpdateOrder((int)RappelRope4, 0);
                        				CPed.Peds.ForcePedAiAnAnimationUpdate(GroupPed03, false, false);
                    				}
                				}
            				}
            				if (CTask.Tasks.GetScriptTaskStatus(GroupPed03, CM.joaat("SCRIPT_TASK_RAPPEL_DOWN_WALL")) == 1)
            				{
                				if (CTask.Tasks.GetTaskRappelDownWallState(GroupPed03) > 1)
                				{
                    				if ((CTask.Tasks.GetTaskRappelDownWallState(GroupPed03) == 4) || CEntity.Entities.IsEntityInAngledArea(GroupPed03, new Vector3(822.467f, -2201.292f, -50.70026f), new Vector3(822.3497f, -2206.7815f, -47.20026f), 3f, false, true, 0))
                    				{
                               	 		GroupPed03.IsPositionFrozen = true;
                    				}
                				}
            				}
             			}
        }
        /// <summary>
        /// Builds the podium garage in one call. It waits whole frames with Wait(0), both for each
        /// door to settle and for the vehicle to spawn, so it returns only after both have
        /// happened.
        /// </summary>
        public void SetupCasinoPodiumGarage()
        {
        	// Collects the props of the two roller door models that lie within 100 units of the
        	// given point.
        	Prop[] prop = World.GetNearbyProps(new Vector3(828.7742f, -2236.054f, -48.99998f), 100f, new Model[]{ "m23_2_prop_m32_rollerdoor_podium","m23_2_prop_m32_rollerdoor_main"});
				foreach(Prop door in prop)
				{
					if(door != null)
					{
                        // Each door's Z is set to -49.9982, and the loop yields frames until the
                        // reported Z is no longer above that value. The door is then frozen so it
                        // stays at that height.
                        door.Position = new Vector3(door.Position.X, door.Position.Y, -49.9982f);
                        while(door.Position.Z > -49.9982f)
                        {
                            Wait(0);
                        }
						door.IsPositionFrozen = true;
					}
				}
            CObject.Objects.DeletePropsList(Scenery);
			CObject.Objects.CreatePropForList(Scenery, CM.RequestModel(48321770), new Vector3(825.8295f, -2214.768f, -49.99724f), new Vector3(0f, 0f, -19.27431f), false);
            CObject.Objects.CreatePropForList(Scenery, CM.RequestModel(-556906753), new Vector3(819.324f, -2213.54f, -49.9975f), new Vector3(0f, 0f, -90.2677f), false);
			CObject.Objects.CreatePropForList(Scenery, CM.RequestModel(-758434067), new Vector3(819.2527f, -2219.052f, -49.98362f), new Vector3(0f, 0f, -90.52547f), false);
			CObject.Objects.CreatePropForList(Scenery, CM.RequestModel(1433923164), new Vector3(822.0796f, -2223.053f, -49.99865f), new Vector3(0f, 0f, -0.07355617f), false);
			CObject.Objects.CreatePropForList(Scenery, CM.RequestModel(1885839156), new Vector3(822.1351f, -2222.973f, -48.8573f), new Vector3(0f, 0f, 2.025228f), false);
			CObject.Objects.CreatePropForList(Scenery, CM.RequestModel(212795208), new Vector3(817.8771f, -2238.589f, -49.87221f), new Vector3(8.150171E-15f, 1.248607E-07f, -90.56615f), false);
			CObject.Objects.CreatePropForList(Scenery, CM.RequestModel(212795208), new Vector3(817.8771f, -2244.405f, -49.87221f), new Vector3(8.150171E-15f, 1.248607E-07f, -90.56615f), false);
			CObject.Objects.CreatePropForList(Scenery, CM.RequestModel(212795208), new Vector3(821.4806f, -2244.405f, -49.87221f), new Vector3(8.150171E-15f, 1.248607E-07f, -90.56615f), false);
			CObject.Objects.CreatePropForList(Scenery, CM.RequestModel(212795208), new Vector3(821.5389f, -2238.577f, -49.87221f), new Vector3(4.938556E-16f, -3.074215E-08f, 89.94765f), false);
			CObject.Objects.CreatePropForList(Scenery, CM.RequestModel(-395927563), new Vector3(825.9966f, -2235.551f, -49.99805f), new Vector3(0f, 0f, 4.469592f), false);
			CObject.Objects.CreatePropForList(Scenery, CM.RequestModel(996492785), new Vector3(838.6375f, -2239.778f, -49.99891f), new Vector3(-1.653888E-12f, -9.320103E-07f, -119.6861f), false);
			CObject.Objects.CreatePropForList(Scenery, CM.RequestModel(-653303203), new Vector3(831.3154f, -2234.998f, -49.41092f), new Vector3(0f, 0f, 179.6178f), false);
			CObject.Objects.CreatePropForList(Scenery, CM.RequestModel(-2063295939), new Vector3(838.0967f, -2232.057f, -49.99777f), new Vector3(0f, 0f, 89.92954f), false);
			CObject.Objects.CreatePropForList(Scenery, CM.RequestModel(1171954070), new Vector3(838.3319f, -2226.454f, -49.99363f), new Vector3(0f, 0f, 88.24261f), false);
			CObject.Objects.CreatePropForList(Scenery, CM.RequestModel(-573669520), new Vector3(831.2155f, -2223.27f, -49.99764f), new Vector3(1.049583E-12f, 1.159535E-06f, 4.474731f), false);
			CObject.Objects.CreatePropForList(Scenery, CM.RequestModel(726001049), new Vector3(837.6922f, -2216.486f, -49.99822f), new Vector3(0f, 0f, 135.5814f), false);
			CObject.Objects.CreatePropForList(Scenery, CM.RequestModel(623406777), new Vector3(824.6399f, -2247.116f, -48.74001f), new Vector3(0f, 0f, 180f), false);
            // Every Scenery prop is frozen in place. The loop walks a ToList copy, so a change to
            // Scenery cannot break the enumeration, and null entries are skipped.
            if(Scenery.Count > 0)
			{
				foreach(Prop item in Scenery.ToList())
				{
					if(item != null)
				    {
				        item.IsPositionFrozen = true;
				    }
				}
			}
            // Guards is cleared and then refilled by 14 AddGuardToList calls, twelve with one
            // model hash and two with another. The W component of each Vector4 carries an angle
            // between about 2 and 356 alongside X, Y and Z.
            ClearGuardsList();
            AddGuardToList(unchecked((PedHash)(-1094177627)) ,new Vector4(830.3691f, -2214.704f, -49.99843f, 177.3203f), 10f, 10f, 10f, false, AiTeam);
            AddGuardToList(unchecked((PedHash)(-1094177627)) ,new Vector4(834.4869f, -2225.593f, -49.99992f, 249.2748f), 10f, 10f, 10f, false, AiTeam);
            AddGuardToList(unchecked((PedHash)(-1094177627)) ,new Vector4(834.3329f, -2227.567f, -49.99992f, 282.3687f), 10f, 10f, 10f, false, AiTeam);
            AddGuardToList(unchecked((PedHash)(-1094177627)) ,new Vector4(824.1135f, -2241.496f, -49.99991f, 91.3981f), 10f, 10f, 10f, false, AiTeam);
            AddGuardToList(unchecked((PedHash)(-1094177627)) ,new Vector4(837.1226f, -2239.094f, -49.98993f, 248.3918f), 10f, 10f, 10f, false, AiTeam);
            AddGuardToList(unchecked((PedHash)(-1094177627)) ,new Vector4(822.3395f, -2232.115f, -49.99991f, 48.89508f), 10f, 10f, 10f, false, AiTeam);
            AddGuardToList(unchecked((PedHash)(-1094177627)) ,new Vector4(821.0947f, -2228.012f, -49.99927f, 144.5709f), 10f, 10f, 10f, false, AiTeam);
            AddGuardToList(unchecked((PedHash)(-1094177627)) ,new Vector4(833.2264f, -2268.231f, -49.99972f, 178.4857f), 10f, 10f, 10f, false, AiTeam);
            AddGuardToList(unchecked((PedHash)(-1094177627)) ,new Vector4(833.202f, -2277.273f, -49.99973f, 2.021137f), 10f, 10f, 10f, false, AiTeam);
            AddGuardToList(unchecked((PedHash)(-1094177627)) ,new Vector4(842.1497f, -2277.484f, -49.99973f, 355.9219f), 10f, 10f, 10f, false, AiTeam);
            AddGuardToList(unchecked((PedHash)(-1094177627)) ,new Vector4(842.1701f, -2268.054f, -49.99992f, 183.4343f), 10f, 10f, 10f, false, AiTeam);
            AddGuardToList(unchecked((PedHash)(-1094177627)) ,new Vector4(856.9443f, -2277.001f, -49.99992f, 81.5703f), 10f, 10f, 10f, false, AiTeam);
            AddGuardToList((PedHash)518696223 ,new Vector4(854.0281f, -2283.224f, -49.99992f, 268.5482f), 10f, 10f, 10f, false, AiTeam);
            AddGuardToList((PedHash)518696223 ,new Vector4(859.4206f, -2281.996f, -49.99992f, 17.70708f), 10f, 10f, 10f, false, AiTeam);
            // Each guard with a non-null handle gets a red enemy blip labelled Security at scale
            // 0.7, a vision cone of 11, a Special Carbine Mk2 and a guard-position task.
            // SetCasinoGuardStatus runs once, after the loop, and only when the list is not empty.
            if(Guards.Count > 0)
			{
				foreach(CPed.StealthPed guard in Guards.ToList())
				{
					if(guard != null && guard.handle != null)
					{
						guard.SetPedBlip(BlipSprite.Enemy, BlipColor.Red, "Security", 0.7f, true, BlipDisplayType.BothMapSelectable);
						guard.SetPedCone(true, 11);
					    guard.GivePedWeapon(WeaponHash.SpecialCarbineMk2, true, true);
					    guard.handle.Task.GuardCurrentPosition();
					}
				}
                SetCasinoGuardStatus();
			}
            // Two calls are made because each call sets the relationship in one direction only;
            // together they make AiTeam and playersTeam hate each other.
            CPed.Peds.SetRelationshipBetweenGroups(CPed.Peds.RelationshipTypes.Hate, AiTeam, playersTeam);
            CPed.Peds.SetRelationshipBetweenGroups(CPed.Peds.RelationshipTypes.Hate, playersTeam, AiTeam);
            // CreateVehicle can return null. The loop retries once per frame until DR1 is set, and
            // only then are the lock, mod kit and colours applied.
            DR1 = World.CreateVehicle((VehicleHash)1181339704, new Vector3(820.002f, -2229.63f, -50.75517f), -136.4708f);
            while(DR1 == null)
            {
                Wait(0);
                DR1 = World.CreateVehicle((VehicleHash)1181339704, new Vector3(820.002f, -2229.63f, -50.75517f), -136.4708f);
            }
            DR1.LockStatus = VehicleLockStatus.Locked;
            DR1.Mods.InstallModKit();
            DR1.Mods.PrimaryColor = VehicleColor.EpsilonBlue;
            DR1.Mods.SecondaryColor = VehicleColor.EpsilonBlue;
        }
		/// <summary>
		/// Each call moves every podium door found within 100 units one step toward Z -46.8288,
		/// with a Z step argument of 0.004. From the lowered height of -49.9982 that is a rise of
		/// 3.1694 units. A DoorSID of -1 means no shutter sound is playing.
		/// </summary>
		public void OpenPodiumGarageGate01()
		{	
        	Prop[] prop = World.GetNearbyProps(new Vector3(828.2355f, -2209.708f, -48.99843f), 100f, new Model[]{ CM.RequestModel("m23_2_prop_m32_rollerdoor_podium")});
			foreach(Prop door in prop)
			{
				if(door != null)
				{
					// A false result from SlideObject is treated as the door still moving. The
					// looping sound is then requested and started only while DoorSID is -1, so it
					// starts once and is not restarted on each call.
					if(!CObject.Objects.SlideObject(door, new Vector3(door.Position.X, door.Position.Y, -46.8288f), new Vector3(0f, 0f, 0.004f), false))
					{
						if(DoorSID == -1)
						{
							DoorSID = CAudio.Audios.GetSoundId(); 
                            CAudio.Audios.PlaySoundFromCoord(DoorSID, "METAL_SHUTTER_RAISE_LOOP", new Vector3(828.8346f, -2210.5f, -48.99849f), "GTAO_Script_Doors_Faded_Screen_Sounds", false, 0, false);
						}
					}
					else
					{
						// A true result stops and releases the sound and resets DoorSID to -1, so
						// a later opening can start a fresh sound. The single DoorSID is shared by
						// every matched door.
						if(DoorSID != -1)
						{
							CAudio.Audios.StopSound(DoorSID);
			                CAudio.Audios.ReleaseSoundId(DoorSID);
			                DoorSID = -1;
						}
					}
				}
			}
		}
    }
}
#pragma warning restore 1591
