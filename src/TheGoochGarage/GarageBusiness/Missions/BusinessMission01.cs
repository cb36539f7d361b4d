/*
 * Runs a multi-stage vehicle theft as a state machine that advances one frame at a time.
 * UpdateMission switches on MissionCase, and each stage shows a subtitle, keeps a respawn point,
 * checks a distance or a count, and sets the next MissionCase once its goal is met. The player
 * raids the warehouse picked by RandomLocation, clears outside and inside guards, loots washing
 * machines, stashes the cash at a dumpster, then steals the vehicle described by VehicleData and
 * drives it back for a payout reduced by damage. Helpers such as EnterWarehouse and the stash
 * cutscene call Wait, so the update stalls until their animation finishes. EndMission runs
 * MissionCleanup, which deletes the spawned entities and restores the settings StartMission
 * changed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GTA;
using GTA.Math;
using GTA.UI;
using GTA.Native;
using CruelMasterMC.Common;
using TheGoochGarage.CashGrabs;
using CruelMasterMC.Common.CGraphic;
using CruelMasterMC.Common.CCamera;
using CruelMasterMC.Common.CAudio;
using CruelMasterMC.Common.CInterior;
using CruelMasterMC.Common.CTask;
using CruelMasterMC.Common.CMath;
using CruelMasterMC.Common.CPed;
using CruelMasterMC.Common.CPlayer;
using CruelMasterMC.Common.CVehicle;
using CruelMasterMC.Common.CObject;
using CruelMasterMC.Common.CEntity;
using System.Security.Cryptography.X509Certificates;
using GTA.NaturalMotion;
using System.Security.Cryptography;
using System.Drawing;
using CDEBUG = CruelMasterMC.Common.CDEBUG;

namespace TheGoochGarage.GarageBusiness.Missions
{
    /// <summary>
    /// All mission state lives in public fields, so every stage of UpdateMission and every helper
    /// reads and writes the same blips, lists, cameras and entity handles. A field set in one
    /// stage, such as Dumpster or missionVehicle, is what a later stage and MissionCleanup rely on.
    /// </summary>
    public class BusinessMission01 : Mission
    {
        #region Variables

        #region General
        /// <summary>
        /// Current stage of UpdateMission, from 0 to 12. Each case sets the next value itself. The
        /// failure check after the switch applies only once this reaches 11.
        /// </summary>
        public int MissionCase = 0;
        /// <summary>
        /// Handle of the synchronized scene currently playing. 0 means none, and MissionCleanup
        /// checks for that before it takes ownership of a scene.
        /// </summary>
        public int AnimID = 0;
        /// <summary>
        /// Shared index into the three-entry warehouse lists and the switch statements in
        /// EnterWarehouse, ExitWarehouse and SpawnOutsideGuards. Stage 9 rolls it again, and from
        /// then on it indexes CarLocations, CarRespawns and SpawnCarLocation instead.
        /// </summary>
        public int RandomLocation = Maths.GetRandomIntInRange(0, 3);
        /// <summary>
        /// Relationship group created when the mission object is built. Every guard joins it, and
        /// MissionCleanup removes it if it still exists.
        /// </summary>
        public int AiTeam = World.AddRelationshipGroup("aiteam").Hash;
        /// <summary>
        /// Hash of the player's relationship group. It is paired with AiTeam so each relationship
        /// can be set in both directions.
        /// </summary>
        public int playersTeam = Function.Call<int>(Hash.GET_HASH_KEY, "PLAYER");
        /// <summary>
        /// Game time before which a new general hit on missionVehicle is not charged.
        /// VehicleDamageControl moves it 1000 ms ahead after each charged hit.
        /// </summary>
        public int VehicleDamageTimer = 0;
        /// <summary>
        /// Cash grabs inside the warehouse. Stage 3 fills the list and stage 5 waits until none of
        /// them can be grabbed.
        /// </summary>
        public List<WashMachCashGrab> WashingMachines = new List<WashMachCashGrab>();
        /// <summary>
        /// Guards of the current stage. Each spawn helper deletes and empties the list first, and
        /// stages move on once it is empty after Peds.CheckPedsList.
        /// </summary>
        public List<Ped> Guards = new List<Ped>();
        /// <summary>
        /// Copied from BusinessComputer.SelectedVehicle in StartMission. Name, Value, DamagedValue
        /// and vehicleHash drive the subtitles, the value panel, the vehicle spawn, the failure
        /// check and the payout.
        /// </summary>
        public VehicleComputerData VehicleData;
        /// <summary>
        /// Props placed inside the warehouse by SpawnInsideProps and deleted in MissionCleanup.
        /// </summary>
        public List<Prop> Scenery = new List<Prop>();
        /// <summary>
        /// The next three handles are checked in MissionCleanup. missionShard is set to null right
        /// after each Shard_In, so it is normally null by then.
        /// </summary>
        public MissionShard missionShard = null;
        public MissionShardWall missionShardWall = null;
        public SoundPlayerEx missionAudio = null;
        #endregion

        #region Warehouse
        /// <summary>
        /// Door points, one per RandomLocation value. The blip, the yellow marker and the two-unit
        /// entry check of stages 3 to 5 all use the entry for the current index.
        /// </summary>
        public List<Vector3> WarehouseLocations = new List<Vector3>()
        {
            new Vector3(499.9977f, -651.9571f, 23.90937f),
            new Vector3(144.0162f, -131.2299f, 53.82658f),
            new Vector3(-391.9265f, -146.3909f, 37.53223f),
        };
        /// <summary>
        /// Respawn points keyed by the same index as WarehouseLocations, with two per warehouse. X,
        /// Y and Z give the position and W the heading. Stages 1 to 6 pick one of the two at random
        /// every frame.
        /// </summary>
        public Dictionary<int, List<Vector4>> WarehouseRespawns = new Dictionary<int, List<Vector4>>()
        {
            [0] = new List<Vector4>()
            {
                new Vector4(495.6611f, -635.6789f, 23.91884f, 256.3406f),
                new Vector4(496.1903f, -668.2208f, 24.37059f, 277.6784f),
            },
            [1] = new List<Vector4>()
            {
                new Vector4(106.7871f, -117.3106f, 56.43832f, 261.6344f),
                new Vector4(113.2044f, -119.4531f, 55.07084f, 263.8096f),
            },
            [2] = new List<Vector4>()
            {
                new Vector4(-383.3398f, -100.4984f, 37.68151f, 155.2621f),
                new Vector4(-378.8931f, -127.4402f, 37.60959f, 158.42f),
            },
        };
        #endregion

        #region Car
        /// <summary>
        /// Blip targets for the vehicle stage, indexed by the RandomLocation rolled in stage 9.
        /// SpawnCarLocation places the guards and the car using its own coordinates for each index.
        /// </summary>
        public List<Vector3> CarLocations = new List<Vector3>()
        {
            new Vector3(-585.4534f, 527.5426f, 106.6229f),
            new Vector3(-1363.156f, 604.1509f, 132.8879f),
            new Vector3(227.9964f, 680.6258f, 188.5524f),
        };
        /// <summary>
        /// Respawn points used during stage 10, keyed like CarLocations. W is the heading.
        /// </summary>
        public Dictionary<int, List<Vector4>> CarRespawns = new Dictionary<int, List<Vector4>>()
        {
            [0] = new List<Vector4>()
            {
                new Vector4(-561.9575f, 489.1729f, 102.3971f, 9.75827f),
                new Vector4(-655.3753f, 501.1845f, 108.4723f, 278.9646f),
            },
            [1] = new List<Vector4>()
            {
                new Vector4(-1355.296f, 577.0925f, 130.2949f, 332.6321f),
                new Vector4(-1338.261f, 622.9066f, 134.3253f, 90.45261f),
            },
            [2] = new List<Vector4>()
            {
                new Vector4(214.708f, 636.7976f, 186.9573f, 357.929f),
                new Vector4(245.2515f, 711.4949f, 186.508f, 125.4788f),
            },
        };
        #endregion

        #region Vehicle
        /// <summary>
        /// Game time until which DisplayVehicleValue draws the red background and red figure. Every
        /// charged hit, door or tyre sets it 500 ms ahead.
        /// </summary>
        public int redTimer = 0;
        /// <summary>
        /// One flag per door index 0 to 5, each cast to VehicleDoorIndex. A broken door is charged
        /// once, then flagged so later frames skip it.
        /// </summary>
        public bool[] DoorsDamaged = new bool[6];
        /// <summary>
        /// One flag per tyre index 0 to 47 passed to IsVehicleTyreBurst. Like the doors, each burst
        /// tyre is charged at most once.
        /// </summary>
        public bool[] TiresDamaged = new bool[48];
        /// <summary>
        /// Single reused objective blip. null means the current stage has not placed it yet, so
        /// most stages create it on one frame and only start checking distance on the next.
        /// </summary>
        public Blip missionBlip;
        /// <summary>
        /// Animated camera in EnterWarehouse. In the stash cutscene it is the first of the two
        /// cameras that are blended.
        /// </summary>
        public Camera CutsceneCam;
        public Camera CutsceneCam2;
        /// <summary>
        /// Created in stage 7. Stage 8 uses it as the anchor for the stash animation and both
        /// cutscene cameras.
        /// </summary>
        public Prop Dumpster;
        /// <summary>
        /// Prop that plays the bag clip in the stash scene. It is released once the scene ends.
        /// </summary>
        public Prop Bag;
        /// <summary>
        /// The vehicle to steal. It is created in SpawnCarLocation and deleted in MissionCleanup,
        /// both after delivery and after failure.
        /// </summary>
        public Vehicle missionVehicle;
        #endregion

        #endregion

        #region Methods

        #region Warehouse

        #region Washing Machines Prop
        /// <summary>
        /// Calls CleanupWashMach on each non-null machine, then clears the list so a later
        /// CreateWashMachForList starts from zero. An empty list does nothing.
        /// </summary>
        public void DeleteWashMachList()
        {
            if (WashingMachines.Count > 0)
            {
                for (int i = 0; i < WashingMachines.Count; i++)
                {
                    if (WashingMachines[i] != null)
                    {
                        WashingMachines[i].CleanupWashMach();
                    }
                }
                WashingMachines.Clear();
            }
        }
        /// <summary>
        /// Builds one cash grab at pos, with W as heading, and appends it. Stage 3 calls this three
        /// times, which sets how many machines stage 5 waits on.
        /// </summary>
        public void CreateWashMachForList(Vector4 pos)
        {
            WashMachCashGrab Washing = new WashMachCashGrab(pos);
            WashingMachines.Add(Washing);
        }
        /// <summary>
        /// Runs each machine's WashMachMethod. Stage 5 calls it every frame before counting the
        /// machines whose CanGrab is false.
        /// </summary>
        public void CheckWashMachList()
        {
            if (WashingMachines.Count > 0)
            {
                for (int i = 0; i < WashingMachines.Count; i++)
                {
                    if (WashingMachines[i] != null)
                    {
                        WashingMachines[i].WashMachMethod();
                    }
                }
            }
        }

        /// <summary>
        /// Plays a door-barge cutscene at the chosen warehouse, then teleports the player into the
        /// shared interior. It blocks through Wait until the animation and both fades are done. A
        /// value other than 0 to 2 skips the cutscene but still runs the fade and teleport after
        /// the switch.
        /// </summary>
        public void EnterWarehouse(int location)
        {
            // Selects unarmed and hides the HUD and radar for the cutscene. Both are shown again
            // after the fade-out below.
            Game.Player.Character.Weapons.Select(WeaponHash.Unarmed);
            HudHandler.HudandRadar(false, false);
            switch (location)
            {
                case 0:
                    // Loads the door animation dictionary and waits 50 ms before the scene uses
                    // it.
                    Tasks.LoadDict("anim@door_trans@hinge_l@");
                    Wait(50);
                    // Waits frame by frame until the animated camera exists, because the
                    // synchronized camera animation below is played on it.
                    CutsceneCam = Cameras.CreateCam("DEFAULT_ANIMATED_CAMERA", true);
                    while (CutsceneCam == null)
                    {
                        Wait(0);
                    }
                    // Puts the player at this door with a fixed heading, so the offset below
                    // always lands in the same place relative to the door.
                    Players.SetPlayerPos(500.4243f, -652.0291f, 23.91011f, 82.48588f);
                    // The scene origin is taken in the player's own axes: 0.6 to the left, 1
                    // forward and 0.3 up. The scene is rotated to the same heading as the player.
                    Vector3 offset1 = Function.Call<Vector3>(Hash.GET_OFFSET_FROM_ENTITY_IN_WORLD_COORDS, Game.Player.Character, -0.6f, 1f, 0.3f);
                    AnimID = Peds.CreateSynchronizedScene(offset1, new Vector3(0f, 0f, 82.48588f));
                    // The player clip and the camera clip come from the same dictionary and share
                    // AnimID, so they stay in step.
                    Tasks.TaskSynchronizedScene(Game.Player.Character, AnimID, "anim@door_trans@hinge_l@", "charge_player1", 1000f, 1000f, 2, 0, 1000f, 0);
                    Cameras.PlaySynchronizedCamAnim(CutsceneCam, AnimID, "charge_cam_left", "anim@door_trans@hinge_l@");
                    World.RenderingCamera = CutsceneCam;
                    // The barge sound plays from the player's position at the moment the charge
                    // starts.
                    Audios.PlaySoundFromEntity(-1,"Barge_Door", Game.Player.Character, "dlc_h4_Prep_FC_Sounds", false, 0);
                    // Blocks until the scene phase reaches 1, that is, until the charge has fully
                    // played.
                    while (Peds.GetSynchronizedScenePhase(AnimID) < 1)
                    {
                        Wait(0);
                    }
                    // The camera is deleted here, but World.RenderingCamera is only reset after
                    // the fade-out below.
                    if (CutsceneCam != null)
                    {
                        CutsceneCam.Delete();
                        CutsceneCam = null;
                    }
                    break;
                // Same sequence as case 0 at the second door. The sideways offset here is 0.8
                // instead of 0.6.
                case 1:
                    Tasks.LoadDict("anim@door_trans@hinge_l@");
                    Wait(50);
                    CutsceneCam = Cameras.CreateCam("DEFAULT_ANIMATED_CAMERA", true);
                    while (CutsceneCam == null)
                    {
                        Wait(0);
                    }
                    Players.SetPlayerPos(144.0715f, -131.2438f, 54.02662f, 160.6812f);
                    Vector3 offset2 = Function.Call<Vector3>(Hash.GET_OFFSET_FROM_ENTITY_IN_WORLD_COORDS, Game.Player.Character, -0.8f, 1f, 0.3f);
                    AnimID = Peds.CreateSynchronizedScene(offset2, new Vector3(0f, 0f, 160.6812f));
                    Tasks.TaskSynchronizedScene(Game.Player.Character, AnimID, "anim@door_trans@hinge_l@", "charge_player1", 1000f, 1000f, 2, 0, 1000f, 0);
                    Cameras.PlaySynchronizedCamAnim(CutsceneCam, AnimID, "charge_cam_left", "anim@door_trans@hinge_l@");
                    World.RenderingCamera = CutsceneCam;
                    Audios.PlaySoundFromEntity(-1, "Barge_Door", Game.Player.Character, "dlc_h4_Prep_FC_Sounds", false, 0);
                    while (Peds.GetSynchronizedScenePhase(AnimID) < 1)
                    {
                        Wait(0);
                    }
                    if (CutsceneCam != null)
                    {
                        CutsceneCam.Delete();
                        CutsceneCam = null;
                    }
                    break;
                // Same sequence as case 0 at the third door, with its own position and heading.
                case 2:
                    Tasks.LoadDict("anim@door_trans@hinge_l@");
                    Wait(50);
                    CutsceneCam = Cameras.CreateCam("DEFAULT_ANIMATED_CAMERA", true);
                    while (CutsceneCam == null)
                    {
                        Wait(0);
                    }
                    Players.SetPlayerPos(-391.435f, -146.0427f, 37.73223f, 118.9987f);
                    Vector3 offset3 = Function.Call<Vector3>(Hash.GET_OFFSET_FROM_ENTITY_IN_WORLD_COORDS, Game.Player.Character, -0.6f, 1f, 0.3f);
                    AnimID = Peds.CreateSynchronizedScene(offset3, new Vector3(0f, 0f, 118.9987f));
                    Tasks.TaskSynchronizedScene(Game.Player.Character, AnimID, "anim@door_trans@hinge_l@", "charge_player1", 1000f, 1000f, 2, 0, 1000f, 0);
                    Cameras.PlaySynchronizedCamAnim(CutsceneCam, AnimID, "charge_cam_left", "anim@door_trans@hinge_l@");
                    World.RenderingCamera = CutsceneCam;
                    Audios.PlaySoundFromEntity(-1, "Barge_Door", Game.Player.Character, "dlc_h4_Prep_FC_Sounds", false, 0);
                    while (Peds.GetSynchronizedScenePhase(AnimID) < 1)
                    {
                        Wait(0);
                    }
                    if (CutsceneCam != null)
                    {
                        CutsceneCam.Delete();
                        CutsceneCam = null;
                    }
                    break;
            }
            // Fades to black before the cutscene state is undone, so the camera switch and
            // teleport happen off screen.
            Screen.FadeOut(1000);
            Script.Wait(1000);
            HudHandler.HudandRadar(true, true);
            World.RenderingCamera = null;
            // Hands the finished scene back to the script and zeroes AnimID, so MissionCleanup
            // does not act on it again.
            Peds.TakeOwnershipOfSynchronizedScene(AnimID);
            AnimID = 0;
            // All three doors lead into the one interior found at these coordinates. Stages 4 and
            // 5 compare the player's interior against the same point.
            uint Interior = Function.Call<uint>(Hash.GET_INTERIOR_AT_COORDS, 850f, -3000f, -50f);
            // Turns off all five style sets and then turns style 5 back on, so exactly that style
            // shows whatever was active before. RefreshInterior applies the change.
            Interiors.DeactivateInteriorEntitySet(Interior, "entity_set_style_1");
            Interiors.DeactivateInteriorEntitySet(Interior, "entity_set_style_2");
            Interiors.DeactivateInteriorEntitySet(Interior, "entity_set_style_3");
            Interiors.DeactivateInteriorEntitySet(Interior, "entity_set_style_4");
            Interiors.DeactivateInteriorEntitySet(Interior, "entity_set_style_5");
            Interiors.ActivateInteriorEntitySet(Interior, "entity_set_style_5");
            Interiors.RefreshInterior(Interior);
            // Clears the scene task before the teleport so the player stands free at the inside
            // spawn.
            Game.Player.Character.Task.ClearAll();
            Players.SetPlayerPos(844.0638f, -3004.174f, -45.39997f, 1.416641f);
            // Keeps the screen black for three seconds after the teleport before fading in.
            Wait(3000);
            Screen.FadeIn(1000);

        }

        /// <summary>
        /// Fades out, clears tasks and places the player outside the door that matches location,
        /// then fades back in after three seconds. Any other value leaves the player where they
        /// are. Stage 6 calls it when the player reaches the inside exit point.
        /// </summary>
        public void ExitWarehouse(int location)
        {
            Screen.FadeOut(1000);
            Script.Wait(1000);
            Game.Player.Character.Task.ClearAll();
            switch (location)
            {
                case 0:
                    Players.SetPlayerPos(501.7353f, -652.5046f, 23.75143f, 261.607f);
                    break;
                case 1:
                    Players.SetPlayerPos(144.7439f, -129.3257f, 53.82666f, 346.4769f);
                    break;
                case 2:
                    Players.SetPlayerPos(-390.7312f, -145.6153f, 37.53224f, 305.1815f);
                    break;
            }
            Wait(3000);
            Screen.FadeIn(1000);
        }

        /// <summary>
        /// Replaces Guards with the two door guards of the chosen warehouse. The old list is
        /// deleted first, so calling this again does not stack guards.
        /// </summary>
        public void SpawnOutsideGuards(int location)
        {
            Peds.DeletePedsList(Guards);
            switch (location)
            {
                case 0:
                    Peds.CreatePedForList(Guards, unchecked((PedHash)(-1109568186)), new Vector4(500.7787f, -650.0057f, 23.75114f, 268.7026f));
                    Peds.CreatePedForList(Guards, unchecked((PedHash)(-1109568186)), new Vector4(499.7209f, -654.5926f, 23.90346f, 266.7457f));
                    break;
                case 1:
                    Peds.CreatePedForList(Guards, unchecked((PedHash)(-1109568186)), new Vector4(142.6194f, -130.2708f, 53.82684f, 343.7125f));
                    Peds.CreatePedForList(Guards, unchecked((PedHash)(-1109568186)), new Vector4(146.3188f, -131.7839f, 53.82619f, 343.083f));
                    break;
                case 2:
                    Peds.CreatePedForList(Guards, unchecked((PedHash)(-1109568186)), new Vector4(-392.3441f, -144.869f, 37.53223f, 305.7473f));
                    Peds.CreatePedForList(Guards, unchecked((PedHash)(-1109568186)), new Vector4(-390.9668f, -147.538f, 37.53223f, 302.1379f));
                    break;
            }
            // Blips are added after all the peds exist, so every guard in the list gets one.
            Peds.BlipPedsList(Guards, 270, BlipColor.Red, "Guard");
            if (Guards.Count > 0)
            {
                for (int i = 0; i < Guards.Count; i++)
                {
                    if (Guards[i] != null)
                    {
                        // Each guard gets 200 armour and one of three weapons, chosen at random
                        // for each guard.
                        Guards[i].Armor = 200;
                        switch (Maths.GetRandomIntInRange(0, 3))
                        {
                            case 0:
                                Guards[i].Weapons.Give(WeaponHash.AssaultRifle, 10000, true, true);
                                break;
                            case 1:
                                Guards[i].Weapons.Give(WeaponHash.MachinePistol, 10000, true, true);
                                break;
                            case 2:
                                Guards[i].Weapons.Give(WeaponHash.PumpShotgun, 10000, true, true);
                                break;
                        }
                        // Outside guards hold a guard scenario at their spawn heading until combat
                        // starts.
                        Guards[i].Task.StartScenario("WORLD_HUMAN_GUARD_STAND", Guards[i].Heading);
                        Guards[i].RelationshipGroup = AiTeam;
                        // Hate is set in both directions, so the guards and the player's group
                        // treat each other as enemies from the moment they spawn.
                        Peds.SetRelationshipBetweenGroups(Peds.RelationshipTypes.Hate, AiTeam, playersTeam);
                        Peds.SetRelationshipBetweenGroups(Peds.RelationshipTypes.Hate, playersTeam, AiTeam);
                    }
                }
            }
        }
        /// <summary>
        /// Uses the same setup as SpawnOutsideGuards, but with four fixed positions inside the
        /// interior and no standing scenario. Stage 3 calls it right after EnterWarehouse.
        /// </summary>
        public void SpawnInsideGuards()
        {
            Peds.DeletePedsList(Guards);
            Peds.CreatePedForList(Guards, unchecked((PedHash)(-1109568186)), new Vector4(850.3113f, -2996.802f, -49.99985f, 120.8378f));
            Peds.CreatePedForList(Guards, unchecked((PedHash)(-1109568186)), new Vector4(852.5217f, -3000.037f, -49.99989f, 97.71649f));
            Peds.CreatePedForList(Guards, unchecked((PedHash)(-1109568186)), new Vector4(846.1813f, -3001.983f, -49.99989f, 285.6418f));
            Peds.CreatePedForList(Guards, unchecked((PedHash)(-1109568186)), new Vector4(850.1804f, -3001.851f, -49.99989f, 8.537981f));
            Peds.BlipPedsList(Guards, 270, BlipColor.Red, "Guard");
            if (Guards.Count > 0)
            {
                for (int i = 0; i < Guards.Count; i++)
                {
                    if (Guards[i] != null)
                    {
                        Guards[i].Armor = 200;
                        switch (Maths.GetRandomIntInRange(0, 3))
                        {
                            case 0:
                                Guards[i].Weapons.Give(WeaponHash.AssaultRifle, 10000, true, true);
                                break;
                            case 1:
                                Guards[i].Weapons.Give(WeaponHash.MachinePistol, 10000, true, true);
                                break;
                            case 2:
                                Guards[i].Weapons.Give(WeaponHash.PumpShotgun, 10000, true, true);
                                break;
                        }
                        Guards[i].RelationshipGroup = AiTeam;
                        Peds.SetRelationshipBetweenGroups(Peds.RelationshipTypes.Hate, AiTeam, playersTeam);
                        Peds.SetRelationshipBetweenGroups(Peds.RelationshipTypes.Hate, playersTeam, AiTeam);
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds the five interior props after deleting any earlier ones. Each model is
        /// requested through RequestModel before its prop is created.
        /// </summary>
        public void SpawnInsideProps()
        {
            Objects.DeletePropsList(Scenery);
            Objects.CreatePropForList(Scenery, CDEBUG.GTA5DEBUG.RequestModel(161765395), new Vector3(852.4952f, -2994.502f, -49.99981f), new Vector3(0f, 0f, 0.2216346f));
            Objects.CreatePropForList(Scenery, CDEBUG.GTA5DEBUG.RequestModel(-1066380479), new Vector3(849.0191f, -2994.78f, -49.99982f), new Vector3(0f, 0f, 1.091759f));
            Objects.CreatePropForList(Scenery, CDEBUG.GTA5DEBUG.RequestModel(-691601193), new Vector3(853.7668f, -2996.57f, -49.99655f), new Vector3(0f, 0f, -34.93945f));
            Objects.CreatePropForList(Scenery, CDEBUG.GTA5DEBUG.RequestModel(137683890), new Vector3(850.6086f, -2999.428f, -49.99655f), new Vector3(0f, 0f, -121.4409f));
            Objects.CreatePropForList(Scenery, CDEBUG.GTA5DEBUG.RequestModel(-691601193), new Vector3(849.3762f, -3000.849f, -49.99655f), new Vector3(0f, 0f, -146.4102f));
            if (Scenery.Count > 0)
            {
                for (int i = 0; i < Scenery.Count; i++)
                {
                    if (Scenery[i] != null)
                    {
                        // Each prop is frozen in place and cannot be climbed, so the player cannot
                        // push or mount it.
                        Scenery[i].IsPositionFrozen = true;
                        Entities.SetCanClimbOnEntity(Scenery[i], false);
                    }
                }
            }
        }
        #endregion

        #region Car

        /// <summary>
        /// Replaces Guards with the pistol guards at the car spot for location (five, three or four
        /// of them) and creates missionVehicle from VehicleData.vehicleHash. Guards start Neutral
        /// toward the player here. Stage 11 switches them to Hate once the player gets in.
        /// </summary>
        public void SpawnCarLocation(int location)
        {
            Peds.DeletePedsList(Guards);
            switch (location)
            {
                case 0:
                    Peds.CreatePedForList(Guards, unchecked((PedHash)(-634611634)), new Vector4(-593.0511f, 530.0687f, 107.1761f, 277.2243f));
                    Peds.CreatePedForList(Guards, unchecked((PedHash)(-634611634)), new Vector4(-583.5202f, 518.4097f, 105.566f, 209.1692f));
                    Peds.CreatePedForList(Guards, unchecked((PedHash)(-634611634)), new Vector4(-577.3941f, 520.4227f, 105.6523f, 204.4846f));
                    Peds.CreatePedForList(Guards, unchecked((PedHash)(-634611634)), new Vector4(-615.7115f, 511.8136f, 106.3602f, 195.8916f));
                    Peds.CreatePedForList(Guards, unchecked((PedHash)(-634611634)), new Vector4(-609.2919f, 513.0778f, 106.0423f, 186.2522f));
                    missionVehicle = World.CreateVehicle(VehicleData.vehicleHash, new Vector3(-585.6818f, 527.8223f, 106.259f), -141.9238f);
                    break;
                case 1:
                    Peds.CreatePedForList(Guards, unchecked((PedHash)(-634611634)), new Vector4(-1366.243f, 607.7241f, 132.8788f, 285.3895f));
                    Peds.CreatePedForList(Guards, unchecked((PedHash)(-634611634)), new Vector4(-1364.609f, 599.5419f, 132.8654f, 332.4306f));
                    Peds.CreatePedForList(Guards, unchecked((PedHash)(-634611634)), new Vector4(-1361.843f, 608.3619f, 132.9414f, 204.3595f));
                    missionVehicle = World.CreateVehicle(VehicleData.vehicleHash, new Vector3(-1363.236f, 603.742f, 132.2354f), 104.177f);
                    break;
                case 2:
                    Peds.CreatePedForList(Guards, unchecked((PedHash)(-634611634)), new Vector4(231.3433f, 678.0863f, 188.6725f, 104.3875f));
                    Peds.CreatePedForList(Guards, unchecked((PedHash)(-634611634)), new Vector4(228.516f, 671.812f, 188.6854f, 18.77673f));
                    Peds.CreatePedForList(Guards, unchecked((PedHash)(-634611634)), new Vector4(228.8931f, 684.4542f, 188.7932f, 136.4772f));
                    Peds.CreatePedForList(Guards, unchecked((PedHash)(-634611634)), new Vector4(225.5696f, 677.0061f, 188.3578f, 77.44695f));
                    missionVehicle = World.CreateVehicle(VehicleData.vehicleHash, new Vector3(226.4846f, 681.0251f, 188.072f), 96.68647f);
                    break;
            }
            Peds.BlipPedsList(Guards, 270, BlipColor.Red, "Guard");
            if (Guards.Count > 0)
            {
                for (int i = 0; i < Guards.Count; i++)
                {
                    if (Guards[i] != null)
                    {
                        // Car guards are weaker than the warehouse ones: 150 armour and a pistol
                        // each.
                        Guards[i].Armor = 150;
                        Guards[i].Weapons.Give(WeaponHash.Pistol, 10000, true, true);
                        Guards[i].RelationshipGroup = AiTeam;
                        // Neutral in both directions lets the player walk up to the car without
                        // being attacked.
                        Peds.SetRelationshipBetweenGroups(Peds.RelationshipTypes.Neutral, AiTeam, playersTeam);
                        Peds.SetRelationshipBetweenGroups(Peds.RelationshipTypes.Neutral, playersTeam, AiTeam);
                    }
                }
            }
            // If creating the vehicle returned null, this retries once per frame until a vehicle
            // exists, because the lock and blip code below uses it.
            while (missionVehicle == null)
            {
                Wait(0);
                missionVehicle = World.CreateVehicle(VehicleData.vehicleHash, new Vector3(226.4846f, 681.0251f, 188.072f), 96.68647f);
            }
            // This lock status lets the player break into the car. Delivery in stage 12 sets it to
            // Locked.
            missionVehicle.LockStatus = VehicleLockStatus.CanBeBrokenInto;
            missionVehicle.AddBlip();
            // Waits until the blip is attached before setting its sprite, colour and label, which
            // is the vehicle's name.
            while (missionVehicle.AttachedBlip == null)
            {
                Wait(0);
            }
            missionVehicle.AttachedBlip.Sprite = (BlipSprite)811;
            missionVehicle.AttachedBlip.Color = BlipColor.Blue;
            missionVehicle.AttachedBlip.Name = VehicleData.Name;

        }
        /// <summary>
        /// Draws the remaining value, Value minus DamagedValue, on a timer-bar style panel. While
        /// Game.GameTime is below redTimer, a red background sits under the black one and the
        /// figure is red. Otherwise only the black background and white text are drawn. For
        /// example, Value 120000 and DamagedValue 7500 shows $112,500.
        /// </summary>
        public void DisplayVehicleValue()
        {
            if (Game.GameTime < redTimer)
            {
                HudHandler.drawSprite2("timerbars", "all_red_bg", 0.88f, 0.906f, 0.2f, 0.04f, 255, 255, 255, 130);
                HudHandler.drawSprite2("timerbars", "all_black_bg", 0.88f, 0.906f, 0.2f, 0.04f, 255, 255, 255, 130);
                HudHandler.drawText3(VehicleData.Name + "'s Value", 0.78f, 0.89f, 0.4f, 255, 255, 255, 2, 0f, 0.87f);
                Function.Call(Hash.BEGIN_TEXT_COMMAND_DISPLAY_TEXT, "STRING");
                // The #,### format adds thousands separators to the remaining value.
                Function.Call(Hash.ADD_TEXT_COMPONENT_SUBSTRING_PLAYER_NAME, "$" + (VehicleData.Value - VehicleData.DamagedValue).ToString("#,###"));
                Function.Call(Hash.SET_TEXT_COLOUR, 255, 0, 0, 255);
                Function.Call(Hash.SET_TEXT_SCALE, 0f, 0.56f);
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
                Function.Call(Hash.SET_TEXT_SCALE, 0f, 0.56f);
                Function.Call(Hash.SET_TEXT_RIGHT_JUSTIFY, true);
                Function.Call(Hash.SET_TEXT_WRAP, 0.88f, 0.975f);
                Function.Call(Hash.END_TEXT_COMMAND_DISPLAY_TEXT, 0.87f, 0.885f, 0.1f);
            }
        }
        /// <summary>
        /// Charges damage against VehicleData.DamagedValue, and stage 12 calls it every frame. A
        /// general hit is charged at most once per second through VehicleDamageTimer. Broken doors
        /// and burst tyres are charged once each through their flag arrays, but only on frames
        /// outside that one-second window.
        /// </summary>
        public void VehicleDamageControl()
        {
            // The value panel is drawn only while some value remains. Reaching zero is handled as
            // a failure in UpdateMission.
            if (VehicleData.DamagedValue < VehicleData.Value)
            {
                DisplayVehicleValue();
            }
            if (Game.GameTime > VehicleDamageTimer)
            {
                // Damage from any of the three sources counts as one hit. Clearing the last damage
                // entity resets these checks, so the same hit is not charged again on the next
                // frame.
                if (Entities.HasEntityBeenDamagedByAnyObject(missionVehicle) || Entities.HasEntityBeenDamagedByAnyPed(missionVehicle) || Entities.HasEntityBeenDamagedByAnyVehicle(missionVehicle))
                {
                    // A hit costs a random amount between 1000 and 5000. For example, hits a
                    // second apart costing 2300 and 4100 lower the shown value by 6400.
                    VehicleData.DamagedValue += Maths.GetRandomIntInRange(1000, 5000);
                    Entities.ClearEntityLastDamageEntity(missionVehicle);
                    if (CDEBUG.GTA5DEBUG.GTADEBUG) GTA.UI.Notification.Show("Vehicle Damaged");
                    // Only the general hit restarts the one-second cooldown. Doors and tyres just
                    // set the red flash.
                    redTimer = Game.GameTime + 500;
                    VehicleDamageTimer = Game.GameTime + 1000;
                }
                // A door costs 6000 to 10000 when it first shows as broken. Its flag keeps it from
                // being charged again.
                for (int i = 0; i < DoorsDamaged.Length; i++)
                {
                    if (!DoorsDamaged[i])
                    {
                        if (missionVehicle.Doors[(VehicleDoorIndex)i].IsBroken)
                        {
                            VehicleData.DamagedValue += Maths.GetRandomIntInRange(6000, 10000);
                            Entities.ClearEntityLastDamageEntity(missionVehicle);
                            if (CDEBUG.GTA5DEBUG.GTADEBUG) GTA.UI.Notification.Show($"Door Damaged {i}");
                            redTimer = Game.GameTime + 500;
                            DoorsDamaged[i] = true;
                        }
                    }
                }


                for (int i = 0; i < TiresDamaged.Length; i++)
                {
                    if (!TiresDamaged[i])
                    {
                        // A tyre costs 6000 to 8000 when it first shows as burst. All 48 indices
                        // are queried on every frame outside the cooldown.
                        if (Vehicles.IsVehicleTyreBurst(missionVehicle, i))
                        {
                            VehicleData.DamagedValue += Maths.GetRandomIntInRange(6000, 8000);
                            Entities.ClearEntityLastDamageEntity(missionVehicle);
                            if (CDEBUG.GTA5DEBUG.GTADEBUG) GTA.UI.Notification.Show("Tire Damaged");
                            redTimer = Game.GameTime + 500;
                            TiresDamaged[i] = true;
                        }
                    }
                }
            }
            else
            {
                // During the cooldown, damage is cleared without any charge, so hits inside the
                // one-second window are dropped rather than saved up for later.
                if (Entities.HasEntityBeenDamagedByAnyObject(missionVehicle) || Entities.HasEntityBeenDamagedByAnyPed(missionVehicle) || Entities.HasEntityBeenDamagedByAnyVehicle(missionVehicle))
                {
                    Entities.ClearEntityLastDamageEntity(missionVehicle);
                }
            }
        }
        #endregion
        #endregion
        #region Base

        /// <summary>
        /// Reads the selected vehicle, moves the respawn point near the garage, clears the wanted
        /// level and caps it at 0, turns off wanted and flight music, gang hassle and the respawn
        /// stat, then starts the music. MissionCleanup turns these back on and sets the cap to 5.
        /// </summary>
        public override void StartMission()
        {
            base.StartMission();

            // This must already hold a vehicle when the mission starts, since every later stage
            // reads from it.
            VehicleData = BusinessComputer.SelectedVehicle;

            #region Spawns
            Respawn.playerSpawn = Respawn.SpawnHere(new Vector4(-1290.512f, -796.658f, 16.59339f, 132.5893f));
            #endregion

            #region Personal Settings
            Game.Player.WantedLevel = 0;
            MaxWantedLevel = 0;
            Audio.SetAudioFlag(AudioFlags.WantedMusicDisabled, true);
            Audio.SetAudioFlag(AudioFlags.DisableFlightMusic, true);
            GangHassle(false);
            Respawn.SetRespawnStat(false);
            #endregion

            #region Raiding Music
            // One of three start cues is picked at random, then the idle and medium-intensity
            // events follow in that order.
            switch (Maths.GetRandomIntInRange(0, 3))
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
            #endregion
        }

        /// <summary>
        /// Runs once per tick and advances the stage machine by one frame. It is marked unsafe
        /// because stage 8 passes the address of a local to the sequence-task natives. After the
        /// switch, the vehicle failure check runs for stages 11 and 12.
        /// </summary>
        public override unsafe void UpdateMission()
        {
            base.UpdateMission();

            switch (MissionCase)
            {
                #region Start
                // Stage 0 runs on a single frame. It fades out, closes the computer, gives the
                // player the duffel bag and bag walk style, moves them outside the garage, shows
                // the title shard and the briefing, and then sets stage 1.
                case 0:
                    Screen.FadeOut(1000);
                    BusinessComputerScaleform.DrawComputerTimed(1000);
                    BusinessComputer.ExitComputer();
                    Function.Call(Hash.PLAY_SOUND_FRONTEND, -1, "Garage_Door_Close", "GTAO_Script_Doors_Faded_Screen_Sounds", true);
                    // The five seconds of black screen cover the door sound and the outfit change.
                    Wait(5000);
                    Peds.SetPedClipSet(Game.Player.Character, "move_m@bag");
                    Peds.GetPedDuffelBagOn(Game.Player.Character);
                    Players.SetPlayerPos(-1286.606f, -793.6342f, 16.59347f, 128.8591f);
                    // The gait reset and simulation, together with the forced motion state, apply
                    // the bag walk as soon as the screen fades in.
                    Players.ResetPlayerInputGait();
                    Players.SimulatePlayerInputGait();
                    Peds.ForcePedMotionState(Game.Player.Character, Peds.MotionStates.MOVE_M_BAG);
                    Screen.FadeIn(1000);
                    Wait(1000);
                    // The shard is shown and the reference dropped at once, so missionShard is
                    // null again by the next line.
                    missionShard = new MissionShard();
                    missionShard.Shard_In("VEHICLE IMPORT", "Import the " + VehicleData.Name + ".", 0, 0.3f);
                    missionShard = null;
                    HudHandler.ShowNotificationLong("My friend has the deats on the " + VehicleData.Name + ", we just have to do him a favor aswell, go to ", "the warehouse on your GPS.", "", "char_gooch", "char_gooch", "The Gooch", "", false);
                    MissionCase = 1;
                    break;
                #endregion

                #region Go To Warehouse
                // Stage 1: the first frame places the blip, and later frames show the subtitle and
                // wait until the player is within 50 units of it. The outside guards then spawn
                // and the action music starts.
                case 1:
                    // The respawn point is picked again every frame from this warehouse's two
                    // points. Stages 2 to 6 repeat this line.
                    Respawn.playerSpawn = Respawn.SpawnHere(WarehouseRespawns[RandomLocation][Maths.GetRandomIntInRange(0, WarehouseRespawns[RandomLocation].Count)]);
                    if (missionBlip == null)
                    {
                        missionBlip = HudHandler.CreateMissionBlip(WarehouseLocations[RandomLocation]);
                    }
                    else
                    {
                        HudHandler.ShowSubtitle("Go to the ~y~Warehouse's Location.~w~", 2500, true);
                        if (Game.Player.Character.Position.DistanceTo(missionBlip.Position) < 50)
                        {
                            missionBlip.Delete();
                            missionBlip = null;
                            HudHandler.CLEAR_GPS_ROUTE();
                            SpawnOutsideGuards(RandomLocation);
                            Audios.TRIGGER_MUSIC_EVENT("MPSUM2_EXEC_VEHICLE_ACTION");
                            MissionCase = 2;
                        }
                    }
                    break;
                #endregion

                #region Outside Guards
                // Stage 2 ends once Peds.CheckPedsList has left no guards in the list.
                case 2:
                    Respawn.playerSpawn = Respawn.SpawnHere(WarehouseRespawns[RandomLocation][Maths.GetRandomIntInRange(0, WarehouseRespawns[RandomLocation].Count)]);
                    Peds.CheckPedsList(Guards);
                    HudHandler.ShowSubtitle("Take out the ~r~Guards.~w~", 2500, true);
                    if (Guards.Count == 0)
                    {
                        Audios.TRIGGER_MUSIC_EVENT("CH_SUSPENSE");
                        MissionCase = 3;
                    }
                    break;
                #endregion

                #region Infiltrate
                // Stage 3 has a two-unit trigger at the door. Reaching it runs the EnterWarehouse
                // cutscene, which blocks, then builds the interior guards, props and three washing
                // machines before stage 4.
                case 3:
                    Respawn.playerSpawn = Respawn.SpawnHere(WarehouseRespawns[RandomLocation][Maths.GetRandomIntInRange(0, WarehouseRespawns[RandomLocation].Count)]);
                    if (missionBlip == null)
                    {
                        missionBlip = HudHandler.CreateMissionBlip(WarehouseLocations[RandomLocation]);
                    }
                    else
                    {
                        HudHandler.ShowSubtitle("Infiltrate the ~y~Warehouse.~w~", 2500, true);
                        // The yellow marker sits on the same door point the blip uses, so the
                        // player can find the trigger spot.
                        HudHandler.DrawMissionMarker(WarehouseLocations[RandomLocation], 10f, new Vector3(0.5f, 0.5f, 0.5f), System.Drawing.Color.Yellow);
                        if (Game.Player.Character.Position.DistanceTo(missionBlip.Position) < 2)
                        {
                            missionBlip.Delete();
                            missionBlip = null;
                            HudHandler.CLEAR_GPS_ROUTE();
                            EnterWarehouse(RandomLocation);
                            SpawnInsideGuards();
                            SpawnInsideProps();
                            CreateWashMachForList(new Vector4(853.1851f, -3004.373f, -49.99987f, 179.9042f));
                            CreateWashMachForList(new Vector4(849.7389f, -3004.395f, -49.99987f, -179.8392f));
                            CreateWashMachForList(new Vector4(845.1831f, -3001.315f, -49.99987f, 89.4645f));
                            Audios.TRIGGER_MUSIC_EVENT("CH_GUNFIGHT");
                            MissionCase = 4;
                        }
                    }
                    break;
                #endregion

                #region Inside Guards
                // Stage 4 compares the player's interior with the one at the warehouse
                // coordinates. If the player is outside it, a smaller blip and marker lead back to
                // the door, and reaching the door runs EnterWarehouse again, cutscene included.
                // Guards are checked either way, so the stage ends whenever the list is empty,
                // wherever the player is.
                case 4:
                    Respawn.playerSpawn = Respawn.SpawnHere(WarehouseRespawns[RandomLocation][Maths.GetRandomIntInRange(0, WarehouseRespawns[RandomLocation].Count)]);
                    if (Interiors.GetInteriorFromEntity(Game.Player.Character) != Interiors.GetInteriorFromCoords(new Vector3(850.0f, -3000.0f, -50.0f)))
                    {
                        if (missionBlip == null)
                        {
                            missionBlip = HudHandler.CreateMissionBlip(WarehouseLocations[RandomLocation]);
                            missionBlip.Scale = 0.7f;
                            HudHandler.CLEAR_GPS_ROUTE();
                        }
                        HudHandler.ShowSubtitle("Enter the ~y~Warehouse.~w~", 2500, true);
                        HudHandler.DrawMissionMarker(WarehouseLocations[RandomLocation], 10f, new Vector3(0.5f, 0.5f, 0.5f), System.Drawing.Color.Yellow);

                        if (Game.Player.Character.Position.DistanceTo(WarehouseLocations[RandomLocation]) < 2)
                        {
                            EnterWarehouse(RandomLocation);
                        }
                    }
                    else
                    {
                        // Back inside, the return blip is removed and the guard subtitle shows
                        // again.
                        if (missionBlip != null)
                        {
                            missionBlip.Delete();
                            missionBlip = null;
                        }
                        HudHandler.ShowSubtitle("Take out the ~r~Guards.~w~", 2500, true);
                    }
                    Peds.CheckPedsList(Guards);
                    if (Guards.Count == 0)
                    {
                        // The stage moves to looting only after every inside guard is gone.
                        HudHandler.ShowNotificationLong("Take all of their cash, they should be in washing machines cause all of these guys are 'washed' up.", "", "", "char_gooch", "char_gooch", "The Gooch", "", false);
                        Audios.TRIGGER_MUSIC_EVENT("CH_MED_INTENSITY");
                        MissionCase = 5;
                    }
                    break;
                #endregion

                #region Steal Cash
                // Stage 5 repeats the outside check of stage 4, then ticks the machines and counts
                // those whose CanGrab is false.
                case 5:
                    Respawn.playerSpawn = Respawn.SpawnHere(WarehouseRespawns[RandomLocation][Maths.GetRandomIntInRange(0, WarehouseRespawns[RandomLocation].Count)]);
                    if (Interiors.GetInteriorFromEntity(Game.Player.Character) != Interiors.GetInteriorFromCoords(new Vector3(850.0f, -3000.0f, -50.0f)))
                    {
                        if (missionBlip == null)
                        {
                            missionBlip = HudHandler.CreateMissionBlip(WarehouseLocations[RandomLocation]);
                            missionBlip.Scale = 0.7f;
                            HudHandler.CLEAR_GPS_ROUTE();
                        }
                        HudHandler.ShowSubtitle("Enter the ~y~Warehouse.~w~", 2500, true);
                        HudHandler.DrawMissionMarker(WarehouseLocations[RandomLocation], 10f, new Vector3(0.5f, 0.5f, 0.5f), System.Drawing.Color.Yellow);

                        if (Game.Player.Character.Position.DistanceTo(WarehouseLocations[RandomLocation]) < 2)
                        {
                            EnterWarehouse(RandomLocation);
                        }
                    }
                    else
                    {
                        if (missionBlip != null)
                        {
                            missionBlip.Delete();
                            missionBlip = null;
                        }
                        HudHandler.ShowSubtitle("Loot the ~g~Washing Machines.~w~", 2500, true);
                    }
                    CheckWashMachList();
                    int count = 0;
                    if (WashingMachines.Count > 0)
                    {
                        for (int i = 0; i < WashingMachines.Count; i++)
                        {
                            if (WashingMachines[i] != null)
                            {
                                if (!WashingMachines[i].CanGrab)
                                {
                                    count++;
                                }
                            }
                        }
                    }
                    // The stage ends when count equals the list size, for example 3 of 3 machines.
                    // With an empty list, 0 equals 0 and the stage ends at once.
                    if (count == WashingMachines.Count)
                    {
                        // Two more guards spawn at the exit point. Guards is empty at this point
                        // because stage 4 only ended once it was, so only these two get the setup
                        // below, and they attack at once instead of waiting.
                        Peds.CreatePedForList(Guards, unchecked((PedHash)(-1109568186)), new Vector4(844.0848f, -3005.514f, -45.39997f, 355.2661f));
                        Peds.CreatePedForList(Guards, unchecked((PedHash)(-1109568186)), new Vector4(844.0336f, -3003.702f, -45.39998f, 0.8883194f));
                        Peds.BlipPedsList(Guards, 270, BlipColor.Red, "Guard");
                        if (Guards.Count > 0)
                        {
                            for (int i = 0; i < Guards.Count; i++)
                            {
                                if (Guards[i] != null)
                                {
                                    Guards[i].Armor = 200;
                                    switch (Maths.GetRandomIntInRange(0, 3))
                                    {
                                        case 0:
                                            Guards[i].Weapons.Give(WeaponHash.AssaultRifle, 10000, true, true);
                                            break;
                                        case 1:
                                            Guards[i].Weapons.Give(WeaponHash.MachinePistol, 10000, true, true);
                                            break;
                                        case 2:
                                            Guards[i].Weapons.Give(WeaponHash.PumpShotgun, 10000, true, true);
                                            break;
                                    }
                                    Guards[i].RelationshipGroup = AiTeam;
                                    Peds.SetRelationshipBetweenGroups(Peds.RelationshipTypes.Hate, AiTeam, playersTeam);
                                    Peds.SetRelationshipBetweenGroups(Peds.RelationshipTypes.Hate, playersTeam, AiTeam);
                                    Guards[i].Task.FightAgainst(Game.Player.Character);
                                }
                            }
                        }
                        MissionCase = 6;
                    }
                    break;
                #endregion
                #region Leave Warehouse
                // Stage 6 offers two ways out. Reaching the inside exit point runs ExitWarehouse.
                // Being in no interior skips the teleport. Both ways delete the guards and
                // machines and move to stage 7.
                case 6:
                    Respawn.playerSpawn = Respawn.SpawnHere(WarehouseRespawns[RandomLocation][Maths.GetRandomIntInRange(0, WarehouseRespawns[RandomLocation].Count)]);
                    Peds.CheckPedsList(Guards);
                    HudHandler.ShowSubtitle("Leave the ~y~Warehouse.~w~", 2500, true);
                    HudHandler.DrawMissionMarker(new Vector3(843.9741f, -3005.095f, -45.39998f), 10f, new Vector3(0.5f, 0.5f, 0.5f), System.Drawing.Color.Yellow);

                    if ((Game.Player.Character.Position.DistanceTo(new Vector3(843.9741f, -3005.095f, -44.39998f)) < 1))
                    {
                        ExitWarehouse(RandomLocation);
                        Peds.DeletePedsList(Guards);
                        DeleteWashMachList();
                        HudHandler.ShowNotificationLong("Just go to the stash position, and stash the cash under the dumpster. Then they should give me the ", VehicleData.Name + "'s location.", "", "char_gooch", "char_gooch", "The Gooch", "", false);
                        MissionCase = 7;
                    }
                    // An interior ID of 0 means the player is not in any interior.
                    if (Interiors.GetInteriorFromEntity(Game.Player.Character) == 0)
                    {
                        Peds.DeletePedsList(Guards);
                        DeleteWashMachList();
                        HudHandler.ShowNotificationLong("Just go to the stash position, and stash the cash under the dumpster. Then they should give me the ", VehicleData.Name + "'s location.", "", "char_gooch", "char_gooch", "The Gooch", "", false);
                        MissionCase = 7;
                    }
                    break;
                #endregion

                #region Stash Cash Location
                // Stage 7: within 50 units of the stash point, a dumpster prop is created,
                // retrying once per frame until it exists, and then frozen. Stage 8 anchors the
                // animation on it.
                case 7: //Stash
                    // Near the stash, either of these two points may be used as the respawn, for
                    // this stage and stages 8 and 9.
                    Respawn.playerSpawn = Respawn.SpawnHere(new Vector4(-48.0277f, -354.1991f, 41.30387f, 248.4065f), new Vector4(-30.93757f, -356.0735f, 41.28172f, 81.45953f));

                    if (missionBlip == null)
                    {
                        missionBlip = HudHandler.CreateMissionBlip(new Vector3(-38.61452f, -356.4359f, 42.30279f));
                    }
                    else
                    {
                        HudHandler.ShowSubtitle("Go to the ~y~Stash Location.~w~", 2500, true);
                        if (Game.Player.Character.Position.DistanceTo(missionBlip.Position) < 50)
                        {
                            missionBlip.Delete();
                            missionBlip = null;
                            HudHandler.CLEAR_GPS_ROUTE();
                            Dumpster = World.CreatePropNoOffset(CDEBUG.GTA5DEBUG.RequestModel(666561306), new Vector3(-39.72704f, -358.9903f, 41.28232f), new Vector3(0, 0, 163.4217f), false);
                            while (Dumpster == null)
                            {
                                Wait(0);
                                Dumpster = World.CreatePropNoOffset(CDEBUG.GTA5DEBUG.RequestModel(666561306), new Vector3(-39.72704f, -358.9903f, 41.28232f), new Vector3(0, 0, 163.4217f), false);
                            }
                            Dumpster.IsPositionFrozen = true;
                            Audios.TRIGGER_MUSIC_EVENT("CH_SUSPENSE");
                            MissionCase = 8;
                        }

                    }
                    break;
                // Stage 8 places a smaller green blip at the dumpster. Within 0.7 units of it the
                // help prompt shows, and pressing Context starts the stash cutscene, which blocks
                // until it ends.
                case 8:
                    Respawn.playerSpawn = Respawn.SpawnHere(new Vector4(-48.0277f, -354.1991f, 41.30387f, 248.4065f), new Vector4(-30.93757f, -356.0735f, 41.28172f, 81.45953f));

                    if (missionBlip == null)
                    {
                        missionBlip = HudHandler.CreateMissionBlip(new Vector3(-39.45585f, -357.9311f, 42.28971f), BlipSprite.Standard, BlipColor.Green);
                        missionBlip.Scale = 0.7f;
                        HudHandler.CLEAR_GPS_ROUTE();
                    }
                    else
                    {
                        HudHandler.ShowSubtitle("Stash the ~g~Cash.~w~", 2500, true);
                        if (Game.Player.Character.Position.DistanceTo(missionBlip.Position) < 0.7f)
                        {
                            HudHandler.DisplayHelpTextFrame("Press ~INPUT_CONTEXT~ to stash the cash.");
                            if (Game.IsControlJustPressed(Control.Context))
                            {
                                missionBlip.Delete();
                                missionBlip = null;
                                HudHandler.CLEAR_GPS_ROUTE();
                                // Player control is removed and everyone is set to ignore the
                                // player for the length of the cutscene. Both are restored at the
                                // end of this block.
                                Peds.SetPedStealthMovement(Game.Player.Character, false);
                                Peds.SetPedUsingActionMode(Game.Player.Character);
                                Players.SetPlayerControl(false);
                                Function.Call(Hash.SET_EVERYONE_IGNORE_PLAYER, Game.Player, true);
                                Tasks.LoadDict("anim@scripted@freemode@ig4_stash_weapons@male@");
                                Script.Wait(50);
                                // The animation anchor is 0.7 units behind the dumpster along its
                                // own Y axis. The two natives below return where the stash clip
                                // starts, given that anchor and the dumpster's rotation.
                                var dumpsterAnimPos = Dumpster.GetOffsetPosition(new Vector3(0f, -0.7f, 0f));
                                Vector3 initialDumpsterAnimPos = Function.Call<Vector3>(Hash.GET_ANIM_INITIAL_OFFSET_POSITION, "anim@scripted@freemode@ig4_stash_weapons@male@", "stash_weapons", dumpsterAnimPos.X, dumpsterAnimPos.Y, dumpsterAnimPos.Z, Dumpster.Rotation.X, Dumpster.Rotation.Y, Dumpster.Rotation.Z, 0f, 2);
                                Vector3 initialDumpsterAnimPosRotation = Function.Call<Vector3>(Hash.GET_ANIM_INITIAL_OFFSET_ROTATION, "anim@scripted@freemode@ig4_stash_weapons@male@", "stash_weapons", dumpsterAnimPos.X, dumpsterAnimPos.Y, dumpsterAnimPos.Z, Dumpster.Rotation.X, Dumpster.Rotation.Y, Dumpster.Rotation.Z, 0f, 2);
                                // OPEN_SEQUENCE_TASK writes the new sequence ID through the
                                // pointer to NetID, which is why this method needs unsafe code.
                                int NetID = 0;
                                Function.Call(Hash.OPEN_SEQUENCE_TASK, (void*)&NetID);
                                // Running or sprinting picks a different navigation flag value. In
                                // both cases the player walks to the clip's start point at speed 1
                                // and ends facing its start heading, with a 5000 ms limit.
                                if (Game.Player.Character.IsRunning || Game.Player.Character.IsSprinting)
                                {
                                    Function.Call(Hash.TASK_FOLLOW_NAV_MESH_TO_COORD, 0, initialDumpsterAnimPos.X, initialDumpsterAnimPos.Y, initialDumpsterAnimPos.Z, 1f, 5000, 0.1f, 512, initialDumpsterAnimPosRotation.Z);
                                }
                                else
                                {
                                    Function.Call(Hash.TASK_FOLLOW_NAV_MESH_TO_COORD, 0, initialDumpsterAnimPos.X, initialDumpsterAnimPos.Y, initialDumpsterAnimPos.Z, 1f, 5000, 0.1f, 2, initialDumpsterAnimPosRotation.Z);
                                }
                                Function.Call(Hash.CLOSE_SEQUENCE_TASK, NetID);
                                // The sequence is given to the player and then cleared, which
                                // frees the ID while the player keeps running it. The loop waits
                                // until the progress native reports -1, meaning no sequence is
                                // running.
                                Function.Call(Hash.TASK_PERFORM_SEQUENCE, Game.Player.Character, NetID);
                                Function.Call(Hash.CLEAR_SEQUENCE_TASK, (void*)&NetID);
                                Wait(500);
                                while (!(Function.Call<int>(Hash.GET_SEQUENCE_PROGRESS, Game.Player.Character) == -1))
                                {
                                    Wait(0);
                                }
                                // One more second passes after the walk before weapons are put
                                // away and the HUD is hidden.
                                Wait(1000);
                                Game.Player.Character.Weapons.Select(WeaponHash.Unarmed);
                                HudHandler.HudandRadar(false, false);
                                // The bag prop is retried each frame until it is created. It then
                                // stays hidden, without collision and frozen until the scene
                                // drives it.
                                while (Bag == null)
                                {
                                    Bag = World.CreateProp(CDEBUG.GTA5DEBUG.RequestModel("ch_p_m_bag_var02_arm_s"), Game.Player.Character.Position, false, false);
                                    Wait(0);
                                }
                                Bag.IsVisible = false;
                                Bag.IsCollisionEnabled = false;
                                Bag.IsPositionFrozen = true;
                                // The scene uses the anchor position and the clip's start
                                // rotation. The player and the bag play matching clips from the
                                // same scene.
                                AnimID = Peds.CreateSynchronizedScene(dumpsterAnimPos, initialDumpsterAnimPosRotation);
                                Tasks.TaskSynchronizedScene(Game.Player.Character, AnimID, "anim@scripted@freemode@ig4_stash_weapons@male@", "stash_weapons", -1000f, -8f, 2181, 0, 1000f, 8192);
                                Entities.PlaySynchronizedEntityAnim(Bag, AnimID, "stash_weapons_bag", "anim@scripted@freemode@ig4_stash_weapons@male@", 1000f, -8f);
                                // The player's duffel is removed and the prop shown at the same
                                // moment, so only one bag is visible at a time.
                                Peds.GetPedDuffelBagOff(Game.Player.Character);
                                Bag.IsVisible = true;

                                // Two cameras are attached relative to the dumpster and aimed at
                                // the player. They blend over 5000 ms with sinusoidal curves while
                                // the scene plays.
                                CutsceneCam = Cameras.CreateCutsceneCam();
                                CutsceneCam2 = Cameras.CreateCutsceneCam();
                                Cameras.SetCutsceneCamAttach(CutsceneCam, Dumpster, Game.Player.Character, new Vector3(3f, -0.7f, 0.6f), new Vector3(0f, 0f, 0f), true, true, 30f, CameraShake.Hand, 0.6f);
                                Cameras.SetCutsceneCamAttach(CutsceneCam2, Dumpster, Game.Player.Character, new Vector3(2.5f, -0.7f, 0.5f), new Vector3(0f, 0f, -0.3f), true, true, 30f, CameraShake.Hand, 0.6f);
                                Cameras.SetCamActiveWithInterp(CutsceneCam2, CutsceneCam, 5000, Cameras.CamGraphType.GRAPH_TYPE_SINUSOIDAL, Cameras.CamGraphType.GRAPH_TYPE_SINUSOIDAL);
                                Cameras.RenderScriptCams(true, false, 1000, true, false);

                                // Blocks until the stash clip has fully played.
                                while (Peds.GetSynchronizedScenePhase(AnimID) < 1)
                                {
                                    Wait(0);
                                }
                                // The dumpster and bag are released to the game, not deleted.
                                // Their references are set to null so MissionCleanup leaves them
                                // alone.
                                Dumpster.MarkAsNoLongerNeeded();
                                Dumpster = null;
                                Bag.MarkAsNoLongerNeeded();
                                Bag = null;
                                Peds.ResetPedMovementClipset(Game.Player.Character);
                                GameplayCamera.RelativeHeading = Game.Player.Character.Heading - Game.Player.Character.Heading;
                                GameplayCamera.RelativePitch = 0f;
                                Script.Wait(50);
                                // For the return, one camera is placed behind the player and the
                                // other matches the gameplay camera, and the two blend over 3000
                                // ms. Both are deleted 50 ms later, and script cameras end with a
                                // 1500 ms ease back to gameplay.
                                Cameras.SetCutsceneCamAttach(CutsceneCam, Game.Player.Character, Game.Player.Character, new Vector3(0f, -1.5f, 0.6f), new Vector3(0f, 0f, 0.6f), true, true, 45f, CameraShake.Hand, 0.5f);
                                Cameras.SetCutsceneCam(CutsceneCam2, GameplayCamera.Position, GameplayCamera.Rotation, GameplayCamera.FieldOfView);
                                Cameras.SetCamActiveWithInterp(CutsceneCam2, CutsceneCam, 3000, Cameras.CamGraphType.GRAPH_TYPE_DECEL, Cameras.CamGraphType.GRAPH_TYPE_DECEL);
                                Cameras.RenderScriptCams(true, false, 1000, true, false);
                                Script.Wait(50);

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
                                Cameras.RenderScriptCams(false, true, 1500, true, false);
                                // Restores what was changed at the start of this block: the world
                                // no longer ignores the player, control returns, tasks are cleared
                                // and the HUD is shown.
                                Function.Call(Hash.SET_EVERYONE_IGNORE_PLAYER, Game.Player, false);
                                Players.SetPlayerControl(true);
                                Game.Player.Character.Task.ClearAll();
                                HudHandler.HudandRadar(true, true);
                                Audios.TRIGGER_MUSIC_EVENT("CH_SUSPENSE");
                                MissionCase = 9;
                            }
                        }
                    }
                    break;
                #endregion
                #region Get Vehicle Location
                // Stage 9 waits until the player is more than 50 units from the stash point. It
                // then rolls RandomLocation again, which from here on indexes the car lists.
                case 9:
                    Respawn.playerSpawn = Respawn.SpawnHere(new Vector4(-48.0277f, -354.1991f, 41.30387f, 248.4065f), new Vector4(-30.93757f, -356.0735f, 41.28172f, 81.45953f));
                    HudHandler.ShowSubtitle("Leave the Area.", 2500, true);
                    if (Game.Player.Character.Position.DistanceTo(new Vector3(-38.61452f, -356.4359f, 42.30279f)) > 50)
                    {
                        RandomLocation = Maths.GetRandomIntInRange(0, 3);
                        HudHandler.ShowNotificationLong("Got It. Go to it my son. Snatch that jawn and drop it off here.", "", "", "char_gooch", "char_gooch", "The Gooch", "", false);
                        Audios.TRIGGER_MUSIC_EVENT("CH_SUSPENSE");
                        MissionCase = 10;
                    }
                    break;
                #endregion

                #region Car Location
                // Stage 10: within 50 units of the car blip, SpawnCarLocation builds the guards
                // and the vehicle, and the vehicle's blip flashes.
                case 10:
                    Respawn.playerSpawn = Respawn.SpawnHere(CarRespawns[RandomLocation][Maths.GetRandomIntInRange(0, CarRespawns[RandomLocation].Count)]);
                    if (missionBlip == null)
                    {
                        missionBlip = HudHandler.CreateMissionBlip(CarLocations[RandomLocation]);
                    }
                    else
                    {
                        HudHandler.ShowSubtitle("Go to the ~y~" + VehicleData.Name + "'s Location.~w~", 2500, true);
                        if (Game.Player.Character.Position.DistanceTo(missionBlip.Position) < 50)
                        {
                            missionBlip.Delete();
                            missionBlip = null;
                            HudHandler.CLEAR_GPS_ROUTE();
                            SpawnCarLocation(RandomLocation);
                            HudHandler.SET_BLIP_FLASH(missionVehicle.AttachedBlip, true, 800, 5000);
                            Audios.TRIGGER_MUSIC_EVENT("MP_MC_ACTION_HFIN");
                            MissionCase = 11;
                        }
                    }
                    break;
                // Stage 11 waits for the player to sit in missionVehicle. Every remaining guard is
                // then made hostile and ordered to attack. Damage taken before entering is
                // cleared, so VehicleDamageControl starts from a clean state.
                case 11:
                    Peds.CheckPedsList(Guards);
                    HudHandler.ShowSubtitle("Steal the ~b~" + VehicleData.Name + ".~w~", 2500, true);
                    if (missionVehicle != null)
                    {
                        if (Game.Player.Character.CurrentVehicle == missionVehicle)
                        {
                            if (Guards.Count > 0)
                            {
                                for (int i = 0; i < Guards.Count; i++)
                                {
                                    if (Guards[i] != null)
                                    {
                                        Peds.SetRelationshipBetweenGroups(Peds.RelationshipTypes.Hate, AiTeam, playersTeam);
                                        Peds.SetRelationshipBetweenGroups(Peds.RelationshipTypes.Hate, playersTeam, AiTeam);
                                        Guards[i].Task.FightAgainst(Game.Player.Character);
                                    }
                                }
                            }
                            Entities.ClearEntityLastDamageEntity(missionVehicle);
                            MissionCase = 12;
                        }
                    }
                    break;
                #endregion

                #region Vehicle Delivery
                // Stage 12 charges damage every frame. In the car, the vehicle blip is hidden with
                // alpha 0 and the garage blip and marker are shown. Out of the car, the garage
                // blip is removed and the vehicle blip is shown again.
                case 12:
                    Peds.CheckPedsList(Guards);
                    if (missionVehicle != null)
                    {
                        VehicleDamageControl();
                        if (Game.Player.Character.CurrentVehicle != null)
                        {
                            if (Game.Player.Character.CurrentVehicle == missionVehicle)
                            {
                                HudHandler.ShowSubtitle("Deliver the ~b~" + VehicleData.Name + "~w~ to the ~y~Gooch Garage.~w~", 2500, true);
                                if (missionVehicle.AttachedBlip != null)
                                {
                                    missionVehicle.AttachedBlip.Alpha = 0;
                                }
                                HudHandler.DrawMissionMarker(new Vector3(-1286.902f, -793.8145f, 16.59329f), 30f, new Vector3(2.5f, 2.5f, 0.5f), System.Drawing.Color.Yellow);
                                if (missionBlip == null)
                                {
                                    missionBlip = HudHandler.CreateMissionBlip(new Vector3(-1286.902f, -793.8145f, 17.59329f), (BlipSprite)830);
                                    missionBlip.Name = "The Gooch Garage";
                                }
                                // Delivery triggers when the vehicle is within 3 units of the
                                // garage point. The rest of this block waits until the payout is
                                // shown and the player has been moved into the garage interior.
                                if (Game.Player.Character.CurrentVehicle.Position.DistanceTo(new Vector3(-1286.902f, -793.8145f, 17.59329f)) < 3)
                                {
                                    if (missionBlip != null)
                                    {
                                        missionBlip.Delete();
                                        missionBlip = null;
                                        HudHandler.CLEAR_GPS_ROUTE();
                                    }
                                    Audios.Stop_Music_Event();
                                    // The car is stopped and locked before the player is told to
                                    // leave, so it cannot be driven off again.
                                    missionVehicle.BringToHalt(5f, 2000);
                                    missionVehicle.LockStatus = VehicleLockStatus.Locked;
                                    Wait(2000);
                                    Game.Player.Character.Task.LeaveVehicle();
                                    Wait(1000);
                                    // The value is split 25/25/50 with Math.Round, which rounds
                                    // halves to even. Damage comes out of the player's half only.
                                    // For example, Value 100002 gives 25000.5, which rounds to
                                    // 25000 for each 25 percent cut, and playerCut is 50001. With
                                    // DamagedValue 12000, finalTake is 38001.
                                    int full = VehicleData.Value;
                                    int vivianCut = (int)Math.Round(25 * VehicleData.Value / (double)100);
                                    int goochCut = (int)Math.Round(25 * VehicleData.Value / (double)100);
                                    int playerCut = (int)Math.Round(50 * VehicleData.Value / (double)100);
                                    full -= vivianCut;
                                    full -= goochCut;
                                    full -= playerCut;
                                    int finalTake = playerCut - VehicleData.DamagedValue;
                                    MissionShardWall shardWall = new MissionShardWall("~w~Vehicle Sold~w~", VehicleData.Name, 1000, 100, 0, 4, 0, 13000, true, "Your Final Take", "$" + finalTake.ToString("#,###"));
                                    shardWall.AddShardChunk("Value", "$" + VehicleData.Value.ToString("#,###"));
                                    shardWall.AddShardChunk("Vivian's Cut", "-$" + vivianCut.ToString("#,###"));
                                    shardWall.AddShardChunk("Gooch's Cut", "-$" + goochCut.ToString("#,###"));
                                    // The #,### format prints nothing for 0, so zero damage is
                                    // written with interpolation instead, which shows -$0.
                                    if (VehicleData.DamagedValue == 0)
                                    {
                                        shardWall.AddShardChunk("Vehicle Damage", $"-${VehicleData.DamagedValue}");
                                    }
                                    else
                                    {
                                        shardWall.AddShardChunk("Vehicle Damage", "-$" + VehicleData.DamagedValue.ToString("#,###"));
                                    }
                                    shardWall.AddShardChunk(Game.Player.Name + "'s Cut", "$" + playerCut.ToString("#,###"));
                                    shardWall.DisplayShardWall();
                                    Screen.FadeOut(1000);
                                    Wait(1000);
                                    // Loads the garage interior before the teleport into it, with
                                    // four seconds of black screen before fading in.
                                    GarageBusinessInterior.LoadGarageInterior();
                                    Players.SetPlayerPos(1211.244f, -3252.333f, -49.99777f, 87.21058f);
                                    Wait(4000);
                                    Screen.FadeIn(1000);
                                    Players.ResetPlayerInputGait();
                                    Players.SimulatePlayerInputGait();
                                    Peds.ForcePedMotionState(Game.Player.Character, Peds.MotionStates.MOVE_M_BAG);
                                    if(CDEBUG.GTA5DEBUG.GTADEBUG) GTA.UI.Notification.Show("$" + finalTake.ToString("#,###"));
                                    // Money is added only after the shard wall and the teleport.
                                    // EndMission then runs MissionCleanup, which deletes the
                                    // delivered vehicle.
                                    Game.Player.Money += finalTake;
                                    EndMission(true);
                                }

                            }
                            else
                            {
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
                    break;
                #endregion
            }

            // Failure check for stages 11 and 12. The vehicle being dead, not driveable under
            // either flag or at zero engine health sets one reason, and DamagedValue reaching
            // Value sets another. When both hold, the value message wins because it is assigned
            // second.
            if (MissionCase >= 11)
            {
                string failReason = "";
                if (missionVehicle != null)
                {
                    if (missionVehicle.IsDead || !Vehicles.IsVehicleDriveable(missionVehicle, true) || !Vehicles.IsVehicleDriveable(missionVehicle, false) || Vehicles.GetVehicleEngineHealth(missionVehicle) <= 0)
                    {
                        failReason = "The " + VehicleData.Name + " was Destroyed.";
                    }
                    if (VehicleData.DamagedValue >= VehicleData.Value)
                    {
                        failReason = "The " + VehicleData.Name + " lost it's value.";
                    }
                }
                // Both reasons are only set inside the missionVehicle null check, so when this
                // branch runs there is a vehicle for the AttachedBlip access below.
                if (failReason != "")
                {
                    if (missionBlip != null)
                    {
                        missionBlip.Delete();
                        missionBlip = null;
                        HudHandler.CLEAR_GPS_ROUTE();
                    }
                    if (missionVehicle.AttachedBlip != null)
                    {
                        missionVehicle.AttachedBlip.Delete();
                    }
                    Audios.Stop_Music_Event();
                    missionShard = new MissionShard();
                    missionShard.Shard_In("VEHICLE IMPORT FAILED", failReason, 0, 0.3f);
                    missionShard = null;
                    Screen.FadeOut(1000);
                    Wait(1000);
                    // Failed is set before EndMission runs. Cleanup deletes the vehicle and
                    // restores the settings, then the screen fades back in for the closing
                    // message.
                    Failed = true;
                    EndMission(true);
                    Wait(1000);
                    Screen.FadeIn(1000);
                    HudHandler.ShowNotificationLong("Welp so much for that... INSUBORDINATION, clock out, better luck next shift.", "", "", "char_gooch", "char_gooch", "The Gooch", "", false);
                }
            }
        }

        /// <summary>
        /// Besides the base update, this keeps a respawn point near missionVehicle while it exists,
        /// and applies the wanted-level cap and the density multipliers. The density natives only
        /// affect the current frame, so they are applied on every call.
        /// </summary>
        public override void UpdateStats()
        {
            base.UpdateStats();
            if (missionVehicle != null)
            {
                var missionVehicleRespawn = missionVehicle.Position.Around(50f);
                // Height comes from the ground under the chosen spot, because Around only moves
                // the vehicle's position sideways by about 50 units in a random direction.
                Respawn.playerSpawn = Respawn.SpawnHere(new Vector4(missionVehicleRespawn.X, missionVehicleRespawn.Y, World.GetGroundHeight(new Vector2(missionVehicleRespawn.X, missionVehicleRespawn.Y)), missionVehicle.Heading - missionVehicle.Heading));
            }
            Players.SetMaxWantedLevel(MaxWantedLevel);
            Peds.SetPedDensityMultiplierThisFrame(PedDensityMultiplier);
            Vehicles.SetVehicleDensityMultiplierThisFrame(VehicleDensityMultiplier);
            Vehicles.SetRandomVehicleDensityMultiplierThisFrame(RandomVehicleDensityMultiplier);
            Vehicles.SetParkedVehicleDensityMultiplierThisFrame(ParkedVehicleDensityMultiplier);
            Vehicles.SetAmbientVehicleRangeMultiplierThisFrame(AmbientVehicleDensityMultiplier);
        }

        /// <summary>
        /// Cleanup runs first, so entities and settings are reset before Complete is set and the
        /// base class ends the mission.
        /// </summary>
        public override void EndMission(bool complete)
        {
            MissionCleanup();
            Complete = complete;
            base.EndMission(complete);
        }
        /// <summary>
        /// Thin wrapper over Script.Wait. Every call pauses this script, so UpdateMission does not
        /// return until the wait is over.
        /// </summary>
        public void Wait(int waitTime)
        {
            Script.Wait(waitTime);
        }
        /// <summary>
        /// Undoes the settings StartMission changed and deletes everything the mission may have
        /// created. Each handle is checked for null first, so this can run no matter which stage
        /// the mission ended in.
        /// </summary>
        public void MissionCleanup()
        {
            #region Personal Settings
            // The wanted cap is set to 5 here, not back to a value saved at the start.
            MaxWantedLevel = 5;
            GangHassle(true);
            Respawn.SetRespawnStat(true);
            Audio.SetAudioFlag(AudioFlags.WantedMusicDisabled, false);
            Audio.SetAudioFlag(AudioFlags.DisableFlightMusic, false);
            // Removes the duffel and the bag walk style that stage 0 put on the player.
            PedOutfit.GetPedDuffelBagOff(Game.Player.Character);
            Peds.ResetPedMovementClipset(Game.Player.Character);
            #endregion
            #region Deletes

            DeleteWashMachList();
            Peds.DeletePedsList(Guards);
            Objects.DeletePropsList(Scenery);
            // The relationship group is removed only if it still exists.
            if (Peds.DoesRelationshipGroupExist((Hash)AiTeam))
            {
                Peds.RemoveRelationshipGroup((Hash)AiTeam);
            }
            if (missionVehicle != null)
            {
                missionVehicle.Delete();
                missionVehicle = null;
            }
            if (Dumpster != null)
            {
                Dumpster.Delete();
                Dumpster = null;
            }
            if (Bag != null)
            {
                Bag.Delete();
                Bag = null;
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
            // A scene still owned when the mission ends, for example during a cutscene, is taken
            // back and AnimID is zeroed.
            if(AnimID != 0)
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
            if (missionShard != null)
            {
                missionShard.Cleanup();
            }
            if (missionShardWall != null)
            {
                missionShardWall.Cleanup();
            }
            if (missionAudio != null)
            {
                missionAudio.Stop();
                missionAudio = null;
            }
            #endregion
            // Rebuilds the business computer's car list once cleanup is done.
            BusinessComputer.RefreshCarList();
        }
        #endregion

        #endregion


    }
}
