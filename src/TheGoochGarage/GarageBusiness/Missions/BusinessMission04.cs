/*
 * Runs one vehicle-import mission as a stage machine. StartMission records the chosen vehicle and
 * turns off wanted pressure. UpdateMission then moves MissionCase from 0 to 6 each tick, and
 * UpdateStats runs SpawnControl and FailControl against the same MissionCase. SetupTerminal builds
 * the guarded container scene, BreakOpenContainer plays the lock-cutting scene and rolls the
 * vehicle out, and VehicleDamageControl charges hits against the vehicle's value on the drive
 * back. Many steps block with Wait, so nothing else in the class runs until they return, and both
 * mission end paths go through MissionCleanup.
 */
using CruelMasterMC.Common;
using GTA;
using GTA.Math;
using GTA.Native;
using CruelMasterMC.Common.CAudio;
using CruelMasterMC.Common.CCamera;
using CruelMasterMC.Common.CCutscene;
using CruelMasterMC.Common.CDEBUG;
using CruelMasterMC.Common.CEntity;
using CruelMasterMC.Common.CGraphic;
using CruelMasterMC.Common.CMath;
using CruelMasterMC.Common.CMisc;
using CruelMasterMC.Common.CObject;
using CruelMasterMC.Common.CPed;
using CruelMasterMC.Common.CPlayer;
using CruelMasterMC.Common.CTask;
using CruelMasterMC.Common.CVehicle;
using CruelMasterMC.Common.CWeapon;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using UI = GTA.UI;
using static TheGoochGarage.GarageBusiness.Missions.BusinessMission04;

namespace TheGoochGarage.GarageBusiness.Missions
{
    public class BusinessMission04 : Mission
    {
        /// <summary>
        /// Current stage, shared by UpdateMission, SpawnControl and FailControl. It starts at 0 and
        /// only UpdateMission moves it forward, one stage at a time, up to 6.
        /// </summary>
        public int MissionCase = 0;

        #region General

        /// <summary>
        /// Yellow route blip for the current destination. Stages create it lazily when it is null
        /// and delete and null it on arrival, so a non-null value means a route is shown.
        /// </summary>
        public Blip missionBlip;
        /// <summary>
        /// Created in SetupTerminal inside the container. It stays locked and its blip stays hidden
        /// until BreakOpenContainer releases it; stages 5 and 6, FailControl and SpawnControl all
        /// read it.
        /// </summary>
        public Vehicle missionVehicle;
        /// <summary>
        /// Handle of the synchronized scene in progress. Zero means none, which is the test
        /// MissionCleanup uses to decide whether a scene still needs
        /// TakeOwnershipOfSynchronizedScene.
        /// </summary>
        public int AnimID = 0;
        /// <summary>
        /// Key into TerminalRespawns used by SpawnControl; it has to match a key that exists in
        /// that dictionary.
        /// </summary>
        public int RandomLocation = 0;

        /// <summary>
        /// Relationship group for the guards, registered when the mission object is built.
        /// SetupTerminal sets it to hate the player's group in both directions.
        /// </summary>
        public int AiTeam = World.AddRelationshipGroup("aiteam").Hash;
        /// <summary>
        /// Hash of the game's built-in player relationship group, used as the other side of the
        /// guard hatred pairing.
        /// </summary>
        public int playersTeam = Function.Call<int>(Hash.GET_HASH_KEY, "PLAYER"); //GetHashKey

        #endregion
        #region Peds & Props

        /// <summary>
        /// Guards spawned by SetupTerminal. Stage 3 waits for this list to become empty after
        /// CheckPedsList, and MissionCleanup deletes whatever remains.
        /// </summary>
        public List<Ped> Guards = new List<Ped>();
        public List<Prop> Scenery = new List<Prop>();

        #endregion
        #region Mission

        /// <summary>
        /// Vehicle chosen on the business computer, copied in StartMission. Its hash, Name, Value
        /// and DamagedValue drive spawning, the HUD text, the fail checks and the payout, so it
        /// must be set before SetupTerminal runs.
        /// </summary>
        public VehicleComputerData VehicleData = null;

        public MissionShard missionShard = null;
        public MissionShardWall missionShardWall = null;
        public CutsceneCreation missionCutscene = null;
        public SoundPlayerEx missionAudio = null;

        /// <summary>
        /// Builds the whole enclosure only once the player is within 300 units in stage 1: props,
        /// armed guards, the container with its lock, and the locked mission vehicle inside it with
        /// a hidden blip. Each creation that can fail is retried one frame at a time, so this call
        /// blocks until every entity exists.
        /// </summary>
        public void SetupTerminal()
        {
            // Clearing the lists first means a repeated call replaces the scene instead of
            // stacking a second copy of props and guards.
            Objects.DeletePropsList(Scenery);

            // Each call takes the Scenery list, which MissionCleanup later hands to
            // DeletePropsList.
            Objects.CreatePropForList(Scenery, GTA5DEBUG.RequestModel(-1709880394), new Vector3(827.9006f, -2923.943f, 4.892458f), new Vector3(0f, 0f, 29.58583f), false);
            Objects.CreatePropForList(Scenery, GTA5DEBUG.RequestModel(1834086091), new Vector3(833.029f, -2929.052f, 4.895668f), new Vector3(0f, 0f, 81.63752f), false);
            Objects.CreatePropForList(Scenery, GTA5DEBUG.RequestModel(1834086091), new Vector3(832.6296f, -2940.395f, 4.906855f), new Vector3(0f, 0f, -9.617252f), false);
            Objects.CreatePropForList(Scenery, GTA5DEBUG.RequestModel(1056511355), new Vector3(819.6954f, -2943.37f, 4.885635f), new Vector3(0f, 0f, 50.82565f), false);
            Objects.CreatePropForList(Scenery, GTA5DEBUG.RequestModel(1426136388), new Vector3(813.7671f, -2939.614f, 6.268954f), new Vector3(0f, 0f, 114.7478f), false);
            Objects.CreatePropForList(Scenery, GTA5DEBUG.RequestModel(165521376), new Vector3(813.3699f, -2938.913f, 4.883196f), new Vector3(0f, 0f, 26.67111f), false);
            Objects.CreatePropForList(Scenery, GTA5DEBUG.RequestModel(2104596125), new Vector3(810.5854f, -2934.316f, 4.912147f), new Vector3(1.412166E-12f, -7.318756E-07f, -9.847633f), false);
            Objects.CreatePropForList(Scenery, GTA5DEBUG.RequestModel(-1709880394), new Vector3(812.0828f, -2930.111f, 4.912153f), new Vector3(-2.544444E-14f, 1.021718E-06f, -18.98489f), false);
            Objects.CreatePropForList(Scenery, GTA5DEBUG.RequestModel(165521376), new Vector3(814.3712f, -2926.711f, 4.887891f), new Vector3(0f, 0f, -37.7147f), false);
            Objects.CreatePropForList(Scenery, GTA5DEBUG.RequestModel(-1127158446), new Vector3(813.5824f, -2927.75f, 6.283649f), new Vector3(0f, 0f, 97.74564f), false);
            Objects.CreatePropForList(Scenery, GTA5DEBUG.RequestModel(-1127158446), new Vector3(814.9929f, -2926.018f, 6.283649f), new Vector3(0f, 0f, 38.06895f), false);
            Objects.CreatePropForList(Scenery, GTA5DEBUG.RequestModel(-699955605), new Vector3(813.8311f, -2921.868f, 4.866837f), new Vector3(0f, 0f, 40.0629f), false);
            Objects.CreatePropForList(Scenery, GTA5DEBUG.RequestModel(-699955605), new Vector3(818.5652f, -2920.658f, 4.860087f), new Vector3(-6.615553E-13f, -1.800278E-06f, 15.49603f), false);
            Objects.CreatePropForList(Scenery, GTA5DEBUG.RequestModel(1834086091), new Vector3(833.029f, -2929.052f, 4.895668f), new Vector3(0f, 0f, 81.63752f), false);

            // Guards are spawned at fixed positions and headings, given as x, y, z and heading.
            Peds.DeletePedsList(Guards);
            Peds.CreatePedForList(Guards, PedHash.Blackops01SMY, new Vector4(819.5458f, -2923.478f, 4.888638f, 198.7654f));
            Peds.CreatePedForList(Guards, PedHash.Blackops01SMY, new Vector4(815.1333f, -2942.616f, 4.908188f, 122.6896f));
            Peds.CreatePedForList(Guards, PedHash.Blackops01SMY, new Vector4(834.1481f, -2932.48f, 4.901671f, 271.1666f));
            Peds.CreatePedForList(Guards, PedHash.Blackops01SMY, new Vector4(834.1776f, -2937.257f, 4.901964f, 273.8148f));
            Peds.CreatePedForList(Guards, PedHash.Blackops01SMY, new Vector4(828.9629f, -2941.298f, 4.904091f, 191.9281f));
            Peds.CreatePedForList(Guards, PedHash.Blackops01SMY, new Vector4(823.6697f, -2943.069f, 4.906486f, 197.9222f));
            Peds.CreatePedForList(Guards, PedHash.Blackops01SMY, new Vector4(825.577f, -2923.641f, 4.888638f, 192.3156f));
            Peds.CreatePedForList(Guards, PedHash.Blackops01SMY, new Vector4(819.3467f, -2932.219f, 4.903533f, 318.4553f));
            Peds.CreatePedForList(Guards, PedHash.Blackops01SMY, new Vector4(821.4104f, -2930.814f, 4.901939f, 122.6779f));
            Peds.CreatePedForList(Guards, PedHash.Blackops01SMY, new Vector4(821.2296f, -2932.238f, 4.902381f, 35.21491f));
            // A red blip is added to each guard so the targets for stage 3 show on the map.
            Peds.BlipPedsList(Guards, 270, BlipColor.Red, "Guard");

            if (Guards.Count > 0)
            {
                for (int i = 0; i < Guards.Count; i++)
                {
                    if (Guards[i]!=null)
                    {
                        // Every guard gets the same combat set-up: armour, on-foot chasing, a
                        // professional combat level, a carbine, and hostility between AiTeam and
                        // the player group. Only the movement style and the idle behaviour below
                        // are random.
                        Guards[i].Armor = 200;
                        Peds.SetPedCombatAttributes(Guards[i], Peds.CombatAttributes.BF_CanChaseTargetOnFoot, true);
                        Peds.SetPedCombatAttributes(Guards[i], Peds.CombatAttributes.BF_CanFightArmedPedsWhenNotArmed, false);
                        Peds.SetPedConfigFlag(Guards[i], Peds.PedConfigFlags.PCF_WillFlyThroughWindscreen, true);
                        // Guards are flagged as cops.
                        Peds.SetPedAsCop(Guards[i], true);
                        Peds.SetPedCombatAbility(Guards[i], Peds.CombatAbilityLevel.Professional);
                        Peds.SetPedCombatMovement(Guards[i], Maths.GetRandomIntInRange(1, 4));
                        Weapons.GiveWeaponToPed(Guards[i], WeaponHash.SpecialCarbineMk2, 10000, false, true);
                        Weapons.SetCurrentPedWeapon(Guards[i], WeaponHash.SpecialCarbineMk2, true);
                        Guards[i].RelationshipGroup = AiTeam;
                        // The relationship is set both ways, AiTeam toward the player and the
                        // player toward AiTeam, so each side treats the other as an enemy.
                        Peds.SetRelationshipBetweenGroups(Peds.RelationshipTypes.Hate, AiTeam, playersTeam);
                        Peds.SetRelationshipBetweenGroups(Peds.RelationshipTypes.Hate, playersTeam, AiTeam);

                        // Picks one of four idle behaviours at random. Case 0 guards the spot with
                        // the carbine out. Cases 1 to 3 start an ambient scenario and switch to
                        // unarmed, so those guards look relaxed until combat starts.
                        switch (Maths.GetRandomIntInRange(0, 4))
                        {
                            case 0:
                                {
                                    Tasks.TaskGuardCurrentPosition(Guards[i], 50f, 30f, true);
                                    break;
                                }
                            case 1:
                                {
                                    Guards[i].Task.StartScenario("WORLD_HUMAN_SMOKING", Guards[i].Heading);
                                    Weapons.SetCurrentPedWeapon(Guards[i], WeaponHash.Unarmed, true);
                                    break;
                                }
                            case 2:
                                {
                                    Guards[i].Task.StartScenario("WORLD_HUMAN_GUARD_PATROL", Guards[i].Heading);
                                    Weapons.SetCurrentPedWeapon(Guards[i], WeaponHash.Unarmed, true);
                                    break;
                                }
                            case 3:
                                {
                                    Guards[i].Task.StartScenario("WORLD_HUMAN_GUARD_STAND", Guards[i].Heading);
                                    Weapons.SetCurrentPedWeapon(Guards[i], WeaponHash.Unarmed, true);
                                    break;
                                }
                        }
                    }
                }
            }

            // The container spawns at the same point and heading that the lock, the hidden second
            // container and the vehicle use later. Keep these coordinates in step if any of them
            // are moved.
            Cont = World.CreatePropNoOffset(GTA5DEBUG.RequestModel(84600494), new Vector3(822.8815f, -2920.985f, 4.880117f), new Vector3(0f, 0f, 2.206492f), false);
            // Creation can return null while the model is still loading. Wait(0) yields one frame
            // per retry, so the call does not return until the prop exists.
            while (Cont == null)
            {
                Wait(0);
                Cont = World.CreatePropNoOffset(GTA5DEBUG.RequestModel(84600494), new Vector3(822.8815f, -2920.985f, 4.880117f), new Vector3(0f, 0f, 2.206492f), false);
            }
            // Freezing the container keeps it in place, because BreakOpenContainer uses its
            // position and rotation as the origin of the synchronized scene.
            Cont.IsPositionFrozen = true;

            ContLock = World.CreatePropNoOffset(GTA5DEBUG.RequestModel("m23_2_prop_m32_chainlock_01a"), new Vector3(822.8815f, -2920.985f, 4.880117f), new Vector3(0f, 0f, 2.206492f), false);
            while (ContLock == null)
            {
                Wait(0);
                ContLock = World.CreatePropNoOffset(GTA5DEBUG.RequestModel("m23_2_prop_m32_chainlock_01a"), new Vector3(822.8815f, -2920.985f, 4.880117f), new Vector3(0f, 0f, 2.206492f), false);
            }
            // The lock is attached at a fixed offset from the container (0, -3.45, 1.24), which
            // the cutter point used in stage 4 sits near. Its collision is turned off so it cannot
            // push the player.
            ContLock.AttachTo(Cont, new Vector3(0f, -3.45f, 1.24f), new Vector3(0f, 0f, 0f));
            ContLock.IsPositionFrozen = true;
            ContLock.IsCollisionEnabled = false;

            // The vehicle spawns at the container origin facing opposite to the container,
            // Cont.Heading + 180.
            missionVehicle = World.CreateVehicle(VehicleData.vehicleHash, new Vector3(822.8815f, -2920.985f, 4.880117f), Cont.Heading + 180f);
            while (missionVehicle == null)
            {
                Wait(0);
                missionVehicle = World.CreateVehicle(VehicleData.vehicleHash, new Vector3(822.8815f, -2920.985f, 4.880117f), Cont.Heading + 180f);
            }
            // The vehicle stays locked until the cut scene ends, so the player cannot take it
            // while it is still shut in.
            missionVehicle.LockStatus = VehicleLockStatus.Locked;
            missionVehicle.AddBlip();
            // AddBlip may not attach a blip at once, so the loop waits frame by frame before the
            // blip's properties are set.
            while (missionVehicle.AttachedBlip == null)
            {
                Wait(0);
            }
            missionVehicle.AttachedBlip.Sprite = (BlipSprite)811;
            missionVehicle.AttachedBlip.Color = BlipColor.Blue;
            missionVehicle.AttachedBlip.Name = VehicleData.Name;
            // Alpha 0 hides the vehicle blip. BreakOpenContainer later shows it at 255, and stage
            // 6 toggles it depending on whether the player is in the car.
            missionVehicle.AttachedBlip.Alpha = 0;
        }

        #endregion
        #region Case 0

        /// <summary>
        /// Destination for stages 1 and 2. Stage 1 hands over at 300 units from it, and stage 2
        /// switches to combat at 50 units.
        /// </summary>
        public Vector3 TerminalPos = new Vector3(825.1472f, -2934.832f, 5.903195f);
        /// <summary>
        /// Respawn points for stages 1 to 5, grouped by location key. Only key 0 exists, and
        /// SpawnControl picks one of its two points at random on each tick.
        /// </summary>
        public Dictionary<int, List<Vector4>> TerminalRespawns = new Dictionary<int, List<Vector4>>()
        {
            [0] = new List<Vector4> {
                new Vector4(822.2423f, -3004.002f, 5.014002f, 343.3427f),
                new Vector4(770.4906f, -2999.139f, 4.880597f, 9.368262f)
            }
        };

        #endregion
        #region Case 2

        /// <summary>
        /// The container the player sees and cuts open. It is also the origin of both synchronized
        /// scenes.
        /// </summary>
        public Prop Cont;
        /// <summary>
        /// Second container created invisible at the same place as Cont. Only its model size and
        /// its position are used, as the frame the vehicle is placed against.
        /// </summary>
        public Prop Cont2;
        /// <summary>
        /// Chain lock prop. It is attached to Cont, detached for the cut animation, and then
        /// deleted.
        /// </summary>
        public Prop ContLock;

        public string ContOpenPosAD = "anim@scripted@freemode@ig1_cut_open_container_positive@male@";
        public string ContOpenAD = "anim@scripted@freemode@ig3_open_container@male@";

        /// <summary>
        /// Asks GetEntityMatrix for the entity's matrix and returns only the vector written to the
        /// second output argument. The shared `ignored` argument takes the other three results.
        /// </summary>
        public Vector3 func_6666(Entity entity)
        {
            OutputArgument ignored = new OutputArgument();
            OutputArgument axis = new OutputArgument();
            Entities.GetEntityMatrix(entity, ignored, axis, ignored, ignored);
            return axis.GetResult<Vector3>();
        }

		public Camera CutsceneCam;
        public Camera CutsceneCam2;
        public Prop Cutter;

        /// <summary>
        /// Plays the two-part container-opening scene. The first part moves the player into place
        /// and cuts the lock while the camera eases between two fixed cameras. The second part
        /// plays an animated camera while the vehicle is placed inside and rolled out. The method
        /// then gives control back, shows a flashing vehicle blip and unlocks the car. It blocks
        /// with waits until the second scene finishes, and it needs Cont, ContLock and
        /// missionVehicle from SetupTerminal.
        /// </summary>
        public unsafe void BreakOpenContainer()
        {
            // Spawned with the same retry loop as Cont. It is frozen and hidden because only its
            // dimensions and transform are needed below.
            Cont2 = World.CreatePropNoOffset(GTA5DEBUG.RequestModel("m23_2_prop_m32_container_01c"), new Vector3(822.8815f, -2920.985f, 4.880117f), new Vector3(0f, 0f, 2.206492f), false);
            while (Cont2 == null)
            {
                Wait(0);
                Cont2 = World.CreatePropNoOffset(GTA5DEBUG.RequestModel("m23_2_prop_m32_container_01c"), new Vector3(822.8815f, -2920.985f, 4.880117f), new Vector3(0f, 0f, 2.206492f), false);
            }
            Cont2.IsPositionFrozen = true;
            Cont2.IsVisible = false;

            // Turning off stealth and action mode first stops those stances from overriding the
            // scripted slide and animations.
            Peds.SetPedStealthMovement(Game.Player.Character, false, "DEFAULT_ACTION");
            Peds.SetPedUsingActionMode(Game.Player.Character, false, -1, "DEFAULT_ACTION");

			// Player control is removed and weapon switching is suppressed for the whole scene.
			// Both are restored at the end of the method.
			Players.SetPlayerControl(false, Players.PlayerControlFlags.NoWeaponDrops);
			HudHandler.ClearHelp(true);
			Function.Call(Hash.SET_PLAYER_WEAPON_CHANGES_SUPPRESSED, Game.Player, true);

			// Both animation dictionaries are loaded before any scene plays. ContOpenPosAD drives
			// the lock cut, and ContOpenAD drives the door opening and the animated camera.
			Tasks.LoadDict(ContOpenPosAD);
			Tasks.LoadDict(ContOpenAD);

			// The audio bank is requested here and released once the second scene completes.
			// MissionCleanup releases it again in case the mission ends in between.
			Audios.RequestScriptAudioBank("DLC_MP2023_1/DLC_MP2023_1_FM", false, -1);
			Script.Wait(50);

			// Slide the player to the start point of the animation.
			Vector3 fVar16 = Function.Call<Vector3>(Hash.GET_ANIM_INITIAL_OFFSET_POSITION, ContOpenPosAD, "action", Cont.Position.X, Cont.Position.Y, Cont.Position.Z, Cont.Rotation.X, Cont.Rotation.Y, Cont.Rotation.Z, 0f, 2);
			Vector3 fVar17 = Function.Call<Vector3>(Hash.GET_ANIM_INITIAL_OFFSET_ROTATION, ContOpenPosAD, "action", Cont.Position.X, Cont.Position.Y, Cont.Position.Z, Cont.Rotation.X, Cont.Rotation.Y, Cont.Rotation.Z, 0f, 2);

			int SequenceId = 0;
			// Tasks issued between OPEN_SEQUENCE_TASK and CLOSE_SEQUENCE_TASK go into the sequence
			// rather than to a ped, which is why the slide task is given ped 0.
			Function.Call(Hash.OPEN_SEQUENCE_TASK, (void*)&SequenceId);

			Function.Call(Hash.TASK_PED_SLIDE_TO_COORD, 0, fVar16.X, fVar16.Y, fVar16.Z, fVar17.Z, 8f);
			Function.Call(Hash.CLOSE_SEQUENCE_TASK, SequenceId);
			Function.Call(Hash.TASK_PERFORM_SEQUENCE, Game.Player.Character, SequenceId);

			// The sequence id is cleared straight after it is handed to the player. The player
			// keeps performing the sequence, and the local id is no longer needed.
			Function.Call(Hash.CLEAR_SEQUENCE_TASK, (void*)&SequenceId);

			// The first 500 ms wait gives the sequence time to start before the loop polls its
			// progress. The loop then spins until progress returns -1, and one more second lets
			// the slide settle.
			Script.Wait(500);
			while (Function.Call<int>(Hash.GET_SEQUENCE_PROGRESS, Game.Player.Character) != -1)
			{
				Script.Wait(0);
			}
			Script.Wait(1000);

            // The player is made unarmed and the HUD and radar are hidden for the cinematic part.
            // The HUD comes back at the end.
            Game.Player.Character.Weapons.Select(WeaponHash.Unarmed);
            HudHandler.HudandRadar(false, false);

            // The bolt cutter prop exists only for the cut animation and is deleted once the
            // second scene starts.
            Cutter = World.CreatePropNoOffset(GTA5DEBUG.RequestModel("m23_2_prop_m32_bolt_cutter_01a"), Cont.Position, false);
            while (Cutter == null)
            {
                Wait(0);
                Cutter = World.CreatePropNoOffset(GTA5DEBUG.RequestModel("m23_2_prop_m32_bolt_cutter_01a"), Cont.Position, false);
            }
            Cutter.IsPositionFrozen = true;
            Cutter.IsCollisionEnabled = false;

            // Two hand-shake cameras are set up at fixed points beside the container. The first
            // scene pans from CutsceneCam2 to CutsceneCam over 10 seconds with ease-out.
            CutsceneCam = Cameras.CreateCutsceneCam();
            Cameras.SetCutsceneCam(CutsceneCam, new Vector3(824.8146f, -2925.116f, 5.890591f), new Vector3(0f, 0f, 75.25259f), 30f, CameraShake.Hand, 0.6f);

            CutsceneCam2 = Cameras.CreateCutsceneCam();
            Cameras.SetCutsceneCam(CutsceneCam2, new Vector3(824.5878f, -2924.775f, 6.38906f), new Vector3(0f, 0f, 95.44181f), 30f, CameraShake.Hand, 0.6f);

            // First synchronized scene, anchored to the container. The player, the container, the
            // lock and the cutter each play their own "action" clip from the same dictionary, so
            // they stay in step.
            AnimID = Peds.CreateSynchronizedScene(Cont.Position, Cont.Rotation);
            Tasks.TaskSynchronizedScene(Game.Player.Character, AnimID, ContOpenPosAD, "action", 8f, 8f, 0, 0, -4f, 0);
            Entities.PlaySynchronizedEntityAnim(Cont, AnimID, "action_container", ContOpenPosAD, 8f, 8f, 0, 1000f);
            // The lock has to be detached from the container before it can play its own
            // synchronized clip.
            ContLock.Detach();
            Entities.PlaySynchronizedEntityAnim(ContLock, AnimID, "action_chain", ContOpenPosAD, 8f, 8f, 0, 1000f);
            Entities.PlaySynchronizedEntityAnim(Cutter, AnimID, "action_cutter", ContOpenPosAD, 8f, 8f, 0, 1000f);

            Cameras.SetCamActiveWithInterp(CutsceneCam2, CutsceneCam, 10000, Cameras.CamGraphType.EaseOut, Cameras.CamGraphType.EaseOut);
            Cameras.RenderScriptCams(true, false, 1000, true, false, Cameras.RenderingOptionFlag.None);

            // The scene phase runs from 0 to 1. The chain-cut sound plays on the lock once the
            // phase passes 0.3.
            while (Peds.GetSynchronizedScenePhase(AnimID) < 0.3f)
            {
                Wait(0);
            }
            Audios.PlaySoundFromEntity(-1, "Barge_Door_Metal_Bars", ContLock, "dlc_h4_Prep_FC_Sounds", true, 0);

            // At phase 0.49 the first scene hands over to the second. The fixed camera is replaced
            // by an animated camera, and the loop waits until it exists.
            while (Peds.GetSynchronizedScenePhase(AnimID) < 0.49f)
            {
                Wait(0);
            }
            if (CutsceneCam!=null)
            {
                CutsceneCam.Delete();
                CutsceneCam = null;
            }
            CutsceneCam = Cameras.CreateCam("DEFAULT_ANIMATED_CAMERA", true);
            while (CutsceneCam == null)
            {
                Wait(0);
            }
            // Second scene at the same origin. Blend values of 1000 make the player and the
            // container snap to the new clips without a blend.
            AnimID = Peds.CreateSynchronizedScene(Cont.Position, Cont.Rotation);
            Tasks.TaskSynchronizedScene(Game.Player.Character, AnimID, ContOpenAD, "action", 1000f, 1000f, 0, 0, 1000f, 0);
            Entities.PlaySynchronizedEntityAnim(Cont, AnimID, "action_container", ContOpenAD, 1000f, 1000f, 0, 1000f);
            // The camera follows the scene's "action_cam" track, so it moves with the animation
            // instead of staying in one place.
            Cameras.PlaySynchronizedCamAnim(CutsceneCam, AnimID, "action_cam", ContOpenAD);

            // The lock and the cutter are deleted as soon as the second scene takes over, since
            // neither has a clip in it.
            if (ContLock!=null)
            {
                if (ContLock.AttachedBlip!=null)
                {
                    ContLock.AttachedBlip.Delete();
                }
                ContLock.Delete();
                ContLock = null;
            }
            if (Cutter!=null)
            {
                Cutter.Delete();
                Cutter = null;
            }
            // The second scene starts at phase 0.2 rather than 0.
            Peds.SetSynchronizedScenePhase(AnimID, 0.2f);
            // Rendering switches straight to the animated camera.
            World.RenderingCamera = CutsceneCam;
            // Container collision is turned off so it cannot block the vehicle rolling out of it.
            Cont.IsCollisionEnabled = false;

            OutputArgument MinDim1 = new OutputArgument();
            OutputArgument MaxDim1 = new OutputArgument();
            OutputArgument MinDim2 = new OutputArgument();
            OutputArgument MaxDim2 = new OutputArgument();

            // Model bounds of the hidden container and of the vehicle decide where the vehicle is
            // placed inside.
            Miscs.GetModelDimensions(Entities.GetEntityModel(Cont2), MinDim1, MaxDim1);
            Miscs.GetModelDimensions(Entities.GetEntityModel(missionVehicle), MinDim2, MaxDim2);
            // navR is the vehicle's offset along the container's Y axis. Example: container MinY
            // -6.0 gives 6.0 - 0.7 = 5.3, and vehicle MaxY 2.3 leaves 3.0, negated to -3.0. Turned
            // 180 degrees, the vehicle's far end then sits at -5.3, which is 0.7 inside the
            // container end at -6.0.
            float navR = Maths.Absf(MinDim1.GetResult<Vector3>().Y) - 0.7f;
            navR -= Maths.Absf(MaxDim2.GetResult<Vector3>().Y);
            navR *= -1;

            // atHei lifts the vehicle by the depth of its own model below its origin plus a small
            // constant. Example: MinZ -0.6 gives about 0.80.
            float atHei = Maths.Absf(MinDim2.GetResult<Vector3>().Z) + 0.198385f; //Vehicle Detach Bug Workaround

            // Attaching to Cont2 and detaching at once leaves the vehicle at the computed spot and
            // facing 180 degrees from Cont2, free to move under its own physics.
            Entities.AttachEntityToEntity(missionVehicle, Cont2, 0, new Vector3(0f, navR, atHei), new Vector3(0f, 0f, 180f), false, false, true, false, 2, true, false);
            missionVehicle.Detach();

            // Until phase 0.38 the vehicle is pushed at 0.4 each frame, then at 0.9 until the
            // scene ends, so it creeps out while the doors open.
            while (Peds.GetSynchronizedScenePhase(AnimID) < 0.38f)
            {
                missionVehicle.ForwardSpeed = 0.4f;
                Wait(0);
            }
            while (Peds.GetSynchronizedScenePhase(AnimID) < 1f)
            {
                missionVehicle.ForwardSpeed = 0.9f;
                Wait(0);
            }
            // Once the second scene completes, the bank is released, the script takes the scene
            // back from the engine, and AnimID is reset to 0 so MissionCleanup skips it.
            Audios.ReleaseNamedScriptAudioBank("DLC_MP2023_1/DLC_MP2023_1_FM");

            Peds.TakeOwnershipOfSynchronizedScene(AnimID);
            AnimID = 0;
            Cameras.ResetGamplayCam();
            Game.Player.Character.Task.ClearAll();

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
            // Both cutscene cameras are deleted and the view goes back to the gameplay camera
            // before the player gets control again.
            World.RenderingCamera = null;

            Players.SetPlayerControl(true, Players.PlayerControlFlags.NoWeaponDrops);
            Function.Call(Hash.SET_PLAYER_WEAPON_CHANGES_SUPPRESSED, Game.Player, false);
            HudHandler.HudandRadar(true, true);

            // The vehicle blip, hidden since SetupTerminal, is shown and set to flash every 250 ms
            // for 4 seconds to point the player to the car.
            if (missionVehicle.AttachedBlip != null)
            {
                missionVehicle.AttachedBlip.Alpha = 255;
                HudHandler.SetBlipFlashes(missionVehicle.AttachedBlip, true);
                HudHandler.SetBlipFlashInterval(missionVehicle.AttachedBlip, 250);
                HudHandler.SetBlipFlashTimer(missionVehicle.AttachedBlip, 4000);
                HudHandler.FlashMinimapDisplay();
            }

            // The vehicle is unlocked to the break-in state only now, which is what stage 5 waits
            // for the player to enter.
            missionVehicle.LockStatus = VehicleLockStatus.CanBeBrokenInto;
        }

        #endregion
        #region Case 4

        /// <summary>
        /// Game time until which the value panel shows its red damage flash. Each damage charge in
        /// VehicleDamageControl sets it 500 ms ahead.
        /// </summary>
        public int redTimer = 0;
        /// <summary>
        /// Draws the remaining value, Value - DamagedValue, on a timer-bar panel each frame. For
        /// 500 ms after a charge the panel gets a red background and red text, otherwise a black
        /// background and white text. Example: Value 100000 with DamagedValue 12000 shows
        /// "$88,000". It is only called while DamagedValue is below Value, so the amount shown is
        /// positive.
        /// </summary>
        public void DisplayVehicleValue()
        {
            if (Game.GameTime < redTimer)
            {
                HudHandler.drawSprite2("timerbars", "all_red_bg", 0.88f, 0.906f, 0.2f, 0.04f, 255, 255, 255, 130);
                HudHandler.drawSprite2("timerbars", "all_black_bg", 0.88f, 0.906f, 0.2f, 0.04f, 255, 255, 255, 130);
                HudHandler.drawText3(VehicleData.Name + "'s Value", 0.78f, 0.89f, 0.4f, 255, 255, 255, 2, 0f, 0.87f);
				Function.Call(Hash.BEGIN_TEXT_COMMAND_DISPLAY_TEXT, "STRING");
                // The value text is built as a substring so the formatted dollar amount is shown
                // as given.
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
                HudHandler.drawText3(VehicleData.Name + "'s Value", 0.78f, 0.89f, 0.4f, 255, 255, 255, 2, 0f, 0.87f);
				Function.Call(Hash.BEGIN_TEXT_COMMAND_DISPLAY_TEXT, "STRING");
                Function.Call(Hash.ADD_TEXT_COMPONENT_SUBSTRING_PLAYER_NAME, "$" + (VehicleData.Value - VehicleData.DamagedValue).ToString("#,###"));
                Function.Call(Hash.SET_TEXT_COLOUR, 255, 255, 255, 255);
                Function.Call(Hash.SET_TEXT_SCALE, 0.0f, 0.56f);
                Function.Call(Hash.SET_TEXT_RIGHT_JUSTIFY, true);
                Function.Call(Hash.SET_TEXT_WRAP, 0.88f, 0.975f);
                Function.Call(Hash.END_TEXT_COMMAND_DISPLAY_TEXT, 0.87f, 0.885f, 0.1f);
            }
        }//DisplayVehicleValue()
        /// <summary>
        /// Game time before which a new general hit is not charged. Only a general hit moves it
        /// forward, by 1000 ms.
        /// </summary>
        public int VehicleDamageTimer = 0;
        /// <summary>
        /// One flag per door index 0 to 5, so each broken door is charged once.
        /// </summary>
        public bool[] DoorsDamaged = new bool[6];
        /// <summary>
        /// One flag per tyre index checked, so each burst tyre is charged once.
        /// </summary>
        public bool[] TiresDamaged = new bool[48];

        /// <summary>
        /// Runs each tick of stage 6. It shows the value panel and adds random charges to
        /// DamagedValue for general hits, newly broken doors and newly burst tyres. FailControl
        /// fails the mission once DamagedValue reaches Value, and the payout subtracts DamagedValue
        /// from the player's cut.
        /// </summary>
        public void VehicleDamageControl()
        {
            // Once DamagedValue reaches Value the panel is no longer drawn, and FailControl ends
            // the mission on its next pass.
            if (VehicleData.DamagedValue < VehicleData.Value)
            {
                DisplayVehicleValue();
            }
            // All charges happen only after the cooldown has passed. Example: a hit at 10000 ms
            // charges between 1000 and 5000 and blocks further charges until 11000 ms.
            if (Game.GameTime > VehicleDamageTimer)
            {
                if (Entities.HasEntityBeenDamagedByAnyObject(missionVehicle) || Entities.HasEntityBeenDamagedByAnyPed(missionVehicle) || Entities.HasEntityBeenDamagedByAnyVehicle(missionVehicle))
                {
                    VehicleData.DamagedValue += Maths.GetRandomIntInRange(1000, 5000);
                    // Clearing the last-damage record stops the same hit from being counted again
                    // on the next tick.
                    Entities.ClearEntityLastDamageEntity(missionVehicle);
                    if (GTA5DEBUG.GTADEBUG) UI.Notification.Show("Vehicle Damaged", false);
                    redTimer = Game.GameTime + 500;
                    VehicleDamageTimer = Game.GameTime + 1000;
                }

                // Each door is checked by index, and charged once the first time it is found
                // broken.
                for (int i = 0; i < DoorsDamaged.Length; i++)
                {
                    if (!DoorsDamaged[i])
                    {
                        if (missionVehicle.Doors[(VehicleDoorIndex)i].IsBroken)
                        {
                            VehicleData.DamagedValue += Maths.GetRandomIntInRange(6000, 10000);
                            Entities.ClearEntityLastDamageEntity(missionVehicle);
                            if (GTA5DEBUG.GTADEBUG) UI.Notification.Show("Door Damaged " + i, false);
                            redTimer = Game.GameTime + 500;
                            DoorsDamaged[i] = true;
                        }
                    }
                }

                // Tyres are checked the same way as doors: each index is charged once, on the
                // first tick it reads as burst.
                for (int i = 0; i < TiresDamaged.Length; i++)
                {
                    if (!TiresDamaged[i])
                    {
                        if (Vehicles.IsVehicleTyreBurst(missionVehicle, i, false))
                        {
                            VehicleData.DamagedValue += Maths.GetRandomIntInRange(6000, 8000);
                            Entities.ClearEntityLastDamageEntity(missionVehicle);
                            if (GTA5DEBUG.GTADEBUG) UI.Notification.Show("Tire Damaged", false);
                            redTimer = Game.GameTime + 500;
                            TiresDamaged[i] = true;
                        }
                    }
                }

            }
            else
            {
                // Hits that land during the cooldown are cleared without a charge, so they do not
                // build up and get charged when the cooldown ends.
                if (Entities.HasEntityBeenDamagedByAnyObject(missionVehicle) || Entities.HasEntityBeenDamagedByAnyPed(missionVehicle) || Entities.HasEntityBeenDamagedByAnyVehicle(missionVehicle))
                {
                    Entities.ClearEntityLastDamageEntity(missionVehicle);
                }
            }
        }//VehicleDamageControl()

        #endregion

        #region Computer Access

        /// <summary>
        /// Sets the mission up: records the chosen vehicle, sets the start respawn, turns off
        /// wanted level, wanted and flight music, gang hassle and respawn stats, then starts music.
        /// MissionCleanup undoes each of these settings.
        /// </summary>
        public override void StartMission()
        {
            base.StartMission();
            // VehicleData has to be non-null from here on, because SetupTerminal and every HUD
            // string read it.
            VehicleData = BusinessComputer.SelectedVehicle;
            Respawn.playerSpawn = Respawn.SpawnHere(new Vector4(-1290.512f, -796.658f, 16.59339f, 132.5893f));
            Game.Player.WantedLevel = 0;
            // MaxWantedLevel is applied each tick by UpdateStats. Zero keeps the player free of
            // police for the whole mission, and MissionCleanup sets it back to 5.
            MaxWantedLevel = 0;
            Audio.SetAudioFlag(AudioFlags.WantedMusicDisabled, true);
            Audio.SetAudioFlag(AudioFlags.DisableFlightMusic, true);
            GangHassle(false);
            Respawn.SetRespawnStat(false);

            // One of three opening music events is chosen at random, then the idle and
            // medium-intensity events are triggered.
            switch (Maths.GetRandomIntInRange(0, 3))
            {
                case 0:
                    {
                        Audios.TRIGGER_MUSIC_EVENT("MPSUM2_EXEC_IDLE_START");
                        break;
                    }
                case 1:
                    {
                        Audios.TRIGGER_MUSIC_EVENT("MP_MC_TUNER_START_MUSIC");
                        break;
                    }
                case 2:
                    {
                        Audios.TRIGGER_MUSIC_EVENT("MP_MC_FIXER_START_MUSIC");
                        break;
                    }
            }
            Audios.TRIGGER_MUSIC_EVENT("MPSUM2_EXEC_IDLE");
            Audios.TRIGGER_MUSIC_EVENT("MPSUM2_EXEC_MED_INTENSITY");
        }//StartMission()

        #endregion

        #region ControlLoop
        /// <summary>
        /// Advances the stage machine by one tick. Stages 0 and 6 contain long blocking waits, and
        /// stage 4 calls the blocking BreakOpenContainer.
        /// </summary>
        public override void UpdateMission()
        {
            base.UpdateMission();

            switch (MissionCase)
            {
                case 0: //Start Mission
                    {
                        // Stage 0 runs only once: it fades out, closes the computer, moves the
                        // player outside the garage, fades in, shows the intro shard and messages,
                        // and moves to stage 1. The 5-second wait covers the faded screen.
                        UI.Screen.FadeOut(1000);

                        BusinessComputerScaleform.DrawComputerTimed(1000);
                        BusinessComputer.ExitComputer();
                        Function.Call(Hash.PLAY_SOUND_FRONTEND, -1, "Garage_Door_Close", "GTAO_Script_Doors_Faded_Screen_Sounds", true);
                        Wait(5000);


                        // After the teleport, a simulated walk input of 2000 ms makes the player
                        // step out on the way in.
                        Players.SetPlayerPos(-1286.606f, -793.6342f, 16.59347f, 128.8591f);
                        Players.ResetPlayerInputGait();
                        Players.SimulatePlayerInputGait(1f, 2000, 0f, true, false);
                        Peds.ForcePedMotionState(Game.Player.Character, Peds.MotionStates.IdleStealthUnarmed, false, Peds.ExitStates.None, false);

                        UI.Screen.FadeIn(1000);
                        Wait(1000);
                        missionShard = new MissionShard(false);
                        missionShard.Shard_In("VEHICLE IMPORT", "Import the " + VehicleData.Name + ".", 0, 0.3f);
                        // The shard is shown and the reference dropped straight away, so
                        // MissionCleanup has nothing to clean up for it afterwards.
                        missionShard = null;

                        HudHandler.ShowNotificationExtra("char_gooch", "char_gooch", "The Gooch", "", false, new string[] { "Alright so Merryweather is holding our little car hostage, ",
                                                                                                                                    "so you're gonna go down there and teach them a lesson in Gooch-ology. ",
                                                                                                                                    "Don't ask where the bolt-cutters came from..." });
                        UI.Notification.Show("Equipment added:\nBolt Cutters", false);
                        MissionCase = 1;
                        break;
                    }
                case 1: //Go to the Terminal Position
                    {
                        // Each stage that uses a route blip creates it on the first tick and
                        // checks for arrival only on later ticks.
                        if (missionBlip==null)
                        {
                            missionBlip = HudHandler.CreateMissionBlip(TerminalPos, BlipSprite.Standard, BlipColor.Yellow);
                        }
                        else
                        {
                            HudHandler.ShowSubtitle("Go to ~y~" + HudHandler.GetStreetName(missionBlip.Position) + ".~w~", 2500, true);

                            // The enclosure is built only once the player is within 300 units, so
                            // its entities are not loaded for the whole trip.
                            if (Game.Player.Character.Position.DistanceTo(missionBlip.Position) < 300f)
                            {
                                missionBlip.Delete();
                                missionBlip = null;
                                HudHandler.CLEAR_GPS_ROUTE();
                                SetupTerminal();
                                MissionCase = 2;
                            }
                        }
                        break;
                    }
                case 2: //At Terminal Go to Enclosure
                    {
                        if (missionBlip==null)
                        {
                            missionBlip = HudHandler.CreateMissionBlip(TerminalPos, BlipSprite.Standard, BlipColor.Yellow);
                        }
                        else
                        {
                            HudHandler.ShowSubtitle("Go to ~y~" + HudHandler.GetStreetName(missionBlip.Position) + ".~w~", 2500, true);
                            
                            // Stage 2 ends either when the player gets within 50 units or when any
                            // guard is dead or fighting the player. Each path plays different
                            // music, and both go to stage 3.
                            if (Game.Player.Character.Position.DistanceTo(missionBlip.Position)<50f)
                            {
                                missionBlip.Delete();
                                missionBlip = null;
                                HudHandler.CLEAR_GPS_ROUTE();
                                Audios.TRIGGER_MUSIC_EVENT("FIXER_VEHICLE_ACTION");
                                MissionCase = 3;
                            }
                            else if (Guards.Count > 0)
                            {
                                // The loop runs over a copy of the list, and break leaves it on
                                // the first guard that triggers.
                                foreach (var g in Guards.ToList())
                                {
                                    if (g != null)
                                    {
                                        if (g.IsDead || g.IsInCombatAgainst(Game.Player.Character))
                                        {
                                            missionBlip.Delete();
                                            missionBlip = null;
                                            HudHandler.CLEAR_GPS_ROUTE();
                                            Audios.TRIGGER_MUSIC_EVENT("HEI4_FIN_VEHICLE_CHASE");
                                            MissionCase = 3;
                                            break;
                                        }
                                    }
                                }

                                
                            }
                        }
                        break;
                    }
                case 3: //Remove all peds in the area
                    {
                        // Stage 3 ends only when Guards is empty after CheckPedsList runs. The
                        // lock then gets a short-range green blip to mark the cut point.
                        Peds.CheckPedsList(Guards);
                        HudHandler.ShowSubtitle("Take out the ~r~Guards.~w~", 2500, true);
                        if (Guards.Count==0)
                        {
                            if (ContLock!=null)
                            {
                                ContLock.AddBlip();
                                // The loop waits frame by frame until the lock's blip exists
                                // before styling it.
                                while (ContLock.AttachedBlip==null)
                                {
                                    Wait(0);
                                }
                                ContLock.AttachedBlip.Sprite = BlipSprite.Standard;
                                ContLock.AttachedBlip.Color = BlipColor.Green;
                                ContLock.AttachedBlip.Name = "Container Lock";
                                ContLock.AttachedBlip.Scale = 0.7f;
                                ContLock.AttachedBlip.IsShortRange = true;
                            }
                            MissionCase = 4;
                        }
                        break;
                    }
                case 4: //Break open the container
                    {
                        HudHandler.ShowSubtitle("Cut the lock on the ~g~Container.~w~", 2500, true);
                        // The prompt appears only within 1.5 units of a fixed point in front of
                        // the container's locked end.
                        if (Game.Player.Character.Position.DistanceTo(new Vector3(823.0491f, -2924.929f, 5.889644f)) < 1.5f)
                        {
                            HudHandler.DisplayHelpTextFrame("Press ~INPUT_CONTEXT~ to open the container.");
                            // Pressing the context control starts the blocking cut scene, which
                            // returns with the vehicle unlocked, so the mission goes straight to
                            // stage 5.
                            if (Game.IsControlJustPressed(GTA.Control.Context))
                            {
                                BreakOpenContainer();
                                HudHandler.ShowNotificationExtra("char_gooch", "char_gooch", "The Gooch", "", false, new string[] { "Nooooooice work, now bring it here so i can steal the twinkies, ",
                                                                                                                                        "that are left in the trunk... NO, I did not just send you out ",
                                                                                                                                        "to get this car only cause it had twinkies in it..." });
                                MissionCase = 5;
                            }
                        }
                        break;
                    }
                case 5: //Risk it for the bizcuit
                    {
                        HudHandler.ShowSubtitle("Steal the ~b~" + VehicleData.Name + ".~w~", 2500, true);
                        // Stage 5 ends as soon as the player sits in the mission vehicle.
                        if (missionVehicle!=null&&Game.Player.Character.CurrentVehicle==missionVehicle)
                        {
                            UI.Notification.Show("You collected the " + VehicleData.Name + ".", false);
                            // Clearing damage here means VehicleDamageControl in stage 6 charges
                            // only hits taken after the player gets in.
                            Entities.ClearEntityLastDamageEntity(missionVehicle);
                            MissionCase = 6;
                        }
                        break;
                    }
                case 6: //Go back to the garage
                    {
                        // Damage is tracked whether or not the player is in the car, while the
                        // messages, blips and delivery check depend on it.
                        if (missionVehicle!=null)
                        {
                            VehicleDamageControl();

                            if (Game.Player.Character.CurrentVehicle==missionVehicle)
                            {
                                // If triggering the music event returns false, it is tried once
                                // more.
                                if (!Audios.TRIGGER_MUSIC_EVENT("FIXER_MED_INTENSITY"))
                                {
                                    Audios.TRIGGER_MUSIC_EVENT("FIXER_MED_INTENSITY");
                                }

                                HudHandler.ShowSubtitle("Deliver the ~b~" + VehicleData.Name + "~w~ to the ~y~Gooch Garage.~w~", 2500, true);

                                // While driving, the vehicle's own blip is hidden and a yellow
                                // blip marks the garage drop-off.
                                if (missionVehicle.AttachedBlip!=null)
                                {
                                    missionVehicle.AttachedBlip.Alpha = 0;
                                }
                                HudHandler.DrawMissionMarker(new Vector3(-1286.902f, -793.8145f, 16.59329f), 30f, new Vector3(2.5f, 2.5f, 0.5f), Color.Yellow);
                                if (missionBlip==null)
                                {
                                    missionBlip = HudHandler.CreateMissionBlip(new Vector3(-1286.902f, -793.8145f, 17.59329f), (BlipSprite)830, BlipColor.Yellow);
                                    missionBlip.Name = "The Gooch Garage";
                                }
                                // Delivery needs the vehicle within 3 units of the drop-off point.
                                // The car is then made invincible so no damage is charged during
                                // the exit and payout.
                                if (Game.Player.Character.CurrentVehicle.Position.DistanceTo(new Vector3(-1286.902f, -793.8145f, 17.59329f)) < 3f)
                                {
                                    Audios.Stop_Music_Event();

                                    if (missionBlip!=null)
                                    {
                                        missionBlip.Delete();
                                        missionBlip = null;
                                        HudHandler.CLEAR_GPS_ROUTE();
                                    }

                                    missionVehicle.IsInvincible = true;
                                    
                                    // Control is taken away while the player is made to leave the
                                    // car, then given back.
                                    if (Game.Player.Character.CurrentVehicle!=null)
                                    {
                                        Players.SetPlayerControl(false, Players.PlayerControlFlags.NoWeaponDrops);
                                        Wait(2000);
                                        Game.Player.Character.Task.LeaveVehicle();
                                        Wait(1000);
                                        Players.SetPlayerControl(true, Players.PlayerControlFlags.NoWeaponDrops);
                                    }
                                    // The car is locked again after delivery, so the player cannot
                                    // get back in.
                                    missionVehicle.LockStatus = VehicleLockStatus.Locked;

                                    // The payout splits Value as 25% + 25% + 50%, each rounded.
                                    // Example: Value 100000 gives cuts of 25000, 25000 and 50000,
                                    // so the player's net with DamagedValue 12000 is 38000.
                                    int Total = VehicleData.Value;
                                    int Vival = (int)Math.Round((double)(25 * VehicleData.Value) / 100);
                                    int Gooch = (int)Math.Round((double)(25 * VehicleData.Value) / 100);
                                    int ply = (int)Math.Round((double)(50 * VehicleData.Value) / 100);
                                    Total -= Vival;
                                    Total -= Gooch;
                                    Total -= ply;
                                    int NetV = ply - VehicleData.DamagedValue;

                                    MissionShardWall missionShardWall = new MissionShardWall("~w~Vehicle Sold~w~", "" + VehicleData.Name, 1000, 100, 0, 4, 0, 13000, true, "Your Final Take", "$" + NetV.ToString("#,###"));
                                    missionShardWall.AddShardChunk("Value", "$" + VehicleData.Value.ToString("#,###"));
                                    missionShardWall.AddShardChunk("Vivian's Cut", "-$" + Vival.ToString("#,###"));
                                    missionShardWall.AddShardChunk("Gooch's Cut", "-$" + Gooch.ToString("#,###"));
                                    
                                    // The "#,###" format turns 0 into an empty string, so the zero
                                    // case is formatted separately to show "-$0".
                                    if (VehicleData.DamagedValue==0)
                                    {
                                        missionShardWall.AddShardChunk("Vehicle Damage", string.Format("-${0}",VehicleData.DamagedValue));
                                    }
                                    else
                                    {
                                        missionShardWall.AddShardChunk("Vehicle Damage", "-$" + VehicleData.DamagedValue.ToString("#,###"));
                                    }

                                    missionShardWall.AddShardChunk(Game.Player.Name + "'s Cut", "$" + ply.ToString("#,###"));
                                    missionShardWall.DisplayShardWall();

                                    UI.Screen.FadeOut(1000);
                                    Wait(1000);
                                    // The player is moved into the garage interior while the
                                    // screen is faded out, and the wait covers the interior
                                    // loading before the fade-in.
                                    GarageBusinessInterior.LoadGarageInterior();
                                    Players.SetPlayerPos(1211.244f, -3252.333f, -49.99777f, 87.21058f);
                                    Wait(4000);
                                    UI.Screen.FadeIn(1000);
                                    Players.ResetPlayerInputGait();
                                    Players.SimulatePlayerInputGait(1f, 2000, 0f, true, false);
                                    Peds.ForcePedMotionState(Game.Player.Character, Peds.MotionStates.IdleStealthUnarmed, false, Peds.ExitStates.None, false);
                                    if (GTA5DEBUG.GTADEBUG)UI.Notification.Show("$" + NetV.ToString("#,###"), false); //DEBUG MESSAGE
                                    // The net amount is added to the player's money before the
                                    // mission ends as complete.
                                    Game.Player.Money += NetV;

                                    EndMission(true);

                                }

                            }
                            else
                            {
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
                                if (missionVehicle.AttachedBlip!=null)
                                {
                                    missionVehicle.AttachedBlip.Alpha = 255;
                                }
                            }
                        }
                        break;
                    }
            }
        }//UpdateMission()

        /// <summary>
        /// Runs each tick to refresh the respawn point and check for failure, then applies the
        /// wanted cap and the density multipliers, which only last for the current frame.
        /// </summary>
        public override void UpdateStats()
        {
            base.UpdateStats();
            SpawnControl();
            FailControl();
            Players.SetMaxWantedLevel(MaxWantedLevel);         //Set to non zero to seem like your in a hassle
            Peds.SetPedDensityMultiplierThisFrame(PedDensityMultiplier);
            Vehicles.SetVehicleDensityMultiplierThisFrame(VehicleDensityMultiplier);
            Vehicles.SetRandomVehicleDensityMultiplierThisFrame(RandomVehicleDensityMultiplier);
            Vehicles.SetParkedVehicleDensityMultiplierThisFrame(ParkedVehicleDensityMultiplier);
            Vehicles.SetAmbientVehicleRangeMultiplierThisFrame(AmbientVehicleDensityMultiplier);
        }

        /// <summary>
        /// Keeps the respawn point in step with the stage: by the garage at stage 0, at a random
        /// terminal respawn during stages 1 to 5, and near the vehicle at stage 6. It runs every
        /// tick, so the random choices change from frame to frame.
        /// </summary>
        public void SpawnControl()
        {
            switch (MissionCase)
            {
                case 0: //Start Mission
                    {
                        Respawn.playerSpawn = Respawn.SpawnHere(new Vector4(-1290.512f, -796.658f, 16.59339f, 132.5893f));
                        break;
                    }
                case 1: //Go to the Terminal Position
                case 2: //At Terminal Go to Enclosure
                case 3: //Remove all peds in the area
                case 4: //Break open the container
                case 5: //Risk it for the bizcuit
                    {
                        // The random index runs from 0 up to the list count. RandomLocation must
                        // be a key in TerminalRespawns or the lookup throws.
                        Respawn.playerSpawn = Respawn.SpawnHere(TerminalRespawns[RandomLocation][Maths.GetRandomIntInRange(0, TerminalRespawns[RandomLocation].Count)]);
                        break;
                    }
                case 6: //Go back to the garage
                    {
                        if (missionVehicle != null)
                        {
                            // Stage 6 respawns the player 20 units from the vehicle in a random
                            // horizontal direction, at ground height, facing the vehicle's
                            // heading. If there is no vehicle, the player's own position is used
                            // instead.
                            Vector3 Pos21 = missionVehicle.Position.Around(20f);
                            Respawn.playerSpawn = Respawn.SpawnHere(new Vector4(Pos21.X, Pos21.Y, World.GetGroundHeight(new Vector2(Pos21.X, Pos21.Y)), missionVehicle.Heading));
                        }
                        else
                        {
                            Vector3 Pos21 = Game.Player.Character.Position.Around(20f);
                            Respawn.playerSpawn = Respawn.SpawnHere(new Vector4(Pos21.X, Pos21.Y, World.GetGroundHeight(new Vector2(Pos21.X, Pos21.Y)), 0f));
                        }
                        break;
                    }
            }
        }//SpawnControl()
        /// <summary>
        /// Ends the mission as failed when, in stages 2 to 6, the vehicle is dead, can't be driven
        /// or has no engine health, or its charges have used up its value. Any other stage leaves
        /// text empty.
        /// </summary>
        public void FailControl()
        {
            string text = "";

            switch (MissionCase)
            {
                default: { break; }
                case 2: //At Terminal Go to Enclosure
                case 3: //Remove all peds in the area
                case 4: //Break open the container
                case 5: //Risk it for the bizcuit
                case 6: //Go back to the garage
                    {
                        if (missionVehicle != null)//If ya can't drive it you shouldnt be using it.
                        {
                            if (missionVehicle.IsDead || !Vehicles.IsVehicleDriveable(missionVehicle, true) || !Vehicles.IsVehicleDriveable(missionVehicle, false) || Vehicles.GetVehicleEngineHealth(missionVehicle) <= 0f)
                            {
                                text = "The " + VehicleData.Name + " was Destroyed.";
                            }
                            // This check runs after the destroyed check, so when both are true the
                            // lost-value message is the one shown.
                            if (VehicleData.DamagedValue>=VehicleData.Value)
                            {
                                text = "The " + VehicleData.Name + " lost it's value.";
                            }
                        }
                        break;
                    }
            }

            // A non-empty text means failure: the route and music are cleared, the fail shard is
            // shown, Failed is set, and EndMission runs the cleanup while the screen is faded out.
            if (text!="")
            {
                if (missionBlip!=null)
                {
                    missionBlip.Delete();
                    missionBlip = null;
                    HudHandler.CLEAR_GPS_ROUTE();
                }
                Audios.Stop_Music_Event();

                missionShard = new MissionShard(false);
                missionShard.Shard_In("VEHICLE IMPORT FAILED", text, 0, 0.3f);
                missionShard = null;

                UI.Screen.FadeOut(1000);
                Wait(1000);
                Failed = true;
                EndMission(true);
                Wait(1000);
                UI.Screen.FadeIn(1000);
            }
        }//FailControl()

        /// <summary>
        /// Cleanup runs before Complete is set and before the base class ends the mission.
        /// </summary>
        public override void EndMission(bool complete)
        {
            MissionCleanup();
            Complete = complete;
            base.EndMission(complete);
        }//EndMission()

        #endregion

        #region Event Control

        /// <summary>
        /// Script.Wait pauses this script, so every Wait inside the stage logic holds up all of its
        /// per-tick logic until it returns.
        /// </summary>
        public void Wait(int waitTime)
        {
            Script.Wait(waitTime);
        }

        #endregion
        #region Cleanup
        /// <summary>
        /// Undoes everything StartMission and the stages set up: it restores the wanted cap,
        /// hassle, respawn stats and audio flags, and deletes every entity, camera, blip and scene
        /// still held. Each reference is checked for null first, so this can run from any stage.
        /// </summary>
        public void MissionCleanup()
        {

            MaxWantedLevel = 5;

            GangHassle(true);
            Respawn.SetRespawnStat(true);
            Audio.SetAudioFlag(AudioFlags.WantedMusicDisabled, false);
            Audio.SetAudioFlag(AudioFlags.DisableFlightMusic, false);
            // The audio bank is released here as well as in BreakOpenContainer, so it is freed
            // even if the mission ends in the middle of the scene.
            Audios.ReleaseNamedScriptAudioBank("DLC_MP2023_1/DLC_MP2023_1_FM");

            Peds.DeletePedsList(Guards);
            Objects.DeletePropsList(Scenery);
            if (missionVehicle != null)
            {
                missionVehicle.Delete();
                missionVehicle = null;
            }
            if (Cont != null)
            {
                Cont.Delete();
                Cont = null;
            }
            if (Cont2 != null)
            {
                Cont2.Delete();
                Cont2 = null;
            }
            if (ContLock != null)
            {
                ContLock.Delete();
                ContLock = null;
            }
            if (Cutter != null)
            {
                Cutter.Delete();
                Cutter = null;
            }
            // A non-zero AnimID means a scene was left running, so the script takes ownership of
            // it back.
            if (AnimID!=0)
            {
                Peds.TakeOwnershipOfSynchronizedScene(AnimID);
                AnimID = 0;
            }
            if (missionBlip != null)
            {
                missionBlip.Delete();
                missionBlip = null;
                HudHandler.CLEAR_GPS_ROUTE();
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
            // The shard, shard wall and cutscene are cleaned up only if their fields are still
            // set.
            if (missionShard != null)
            {
                missionShard.Cleanup();
            }
            if (missionShardWall != null)
            {
                missionShardWall.Cleanup();
            }
            if (missionCutscene!=null)
            {
                missionCutscene.Cleanup();
            }
            if (missionAudio!=null)
            {
                missionAudio.Stop();
                missionAudio = null;
            }
            // The computer's car list is refreshed last, after all mission entities are gone.
            BusinessComputer.RefreshCarList();
        }//MissionCleanup()


        #endregion
    }//CLASS END
}//NAMESPACE END
