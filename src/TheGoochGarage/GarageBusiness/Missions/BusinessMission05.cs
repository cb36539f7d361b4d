/*
 * Runs a vehicle-import mission as a state machine in UpdateMission, driven by MissionCase from 0
 * to 10. The player hacks three radar jammers, goes to one of three storage lockups, deals with
 * the guards outside and inside, drives the target vehicle out and delivers it to the garage for a
 * payout reduced by damage. Setup helpers spawn props, cars and guards into the shared Scenery,
 * SceneCars and Guards lists. RandomLocation is re-rolled once the jammers are hacked, and that
 * value then indexes every per-lockup table: LockupPos, LockupAlarmPos, LockupExtPos and
 * LockupRespawns. UpdateStats moves the respawn point, checks for failure and reapplies the
 * per-frame density and wanted limits. Fades and the entry cutscene block the script with Wait,
 * and EndMission always runs MissionCleanup before the base class to delete what was spawned and
 * restore what StartMission changed.
 */
using CruelMasterMC.Common.CAudio;
using CruelMasterMC.Common.CCamera;
using CruelMasterMC.Common.CCutscene;
using CruelMasterMC.Common.CDEBUG;
using CruelMasterMC.Common.CEntity;
using CruelMasterMC.Common.CGraphic;
using CruelMasterMC.Common.CInterior;
using CruelMasterMC.Common.CMath;
using CruelMasterMC.Common.CObject;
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
    /// A Mission subclass that overrides StartMission, UpdateMission, UpdateStats and EndMission.
    /// Its working state is held in public fields declared at the bottom of the class, and several
    /// of those fields are initialised from game calls when the object is constructed.
    /// </summary>
    public class BusinessMission05 : Mission
    {
        /// <summary>
        /// The one route blip that every travel stage reuses. Null means no blip exists: a stage
        /// creates the blip on the first frame it sees null, and deletes it and clears the GPS
        /// route before changing MissionCase, so the next stage starts again from null.
        /// </summary>
        public Blip missionBlip = null;

        /// <summary>
        /// The target vehicle. It stays null until SetupLockupInside creates it, and the damage,
        /// fail and spawn logic all test it for null before use. MissionCleanup deletes it whether
        /// the mission succeeded or failed.
        /// </summary>
        public Vehicle missionVehicle = null;

        /// <summary>
        /// The animated camera that EnterLockup uses for the door cutscene. EnterLockup deletes it
        /// and sets it to null before the teleport, and MissionCleanup deletes it too if cleanup
        /// runs while it still exists.
        /// </summary>
        public Camera CutsceneCam = null;
        public Camera CutsceneCam2 = null;

        /// <summary>
        /// Disposes every non-null IAARadar and then empties the list, so no radar is dropped
        /// without Dispose. An empty list skips both steps. It is called when the jammer stage is
        /// torn down in SetupLockupOutside1 and again in MissionCleanup, and the second call finds
        /// nothing to do if the first already ran.
        /// </summary>
        public void ClearRadarsList()
        {
            if (Radars.Count > 0)
            {
                foreach (IAARadar s in Radars.ToList())
                {
                    if (s != null)
                    {
                        s.Dispose();
                    }
                }
                Radars.Clear();
            }
        }
        /// <summary>
        /// Creates an upright radar from a Vector4 that carries the position plus a heading in its
        /// fourth component; elsewhere the same Vector4 type is read as .H. The new radar is
        /// appended to Radars, so later counts and updates include it.
        /// </summary>
        public void AddRadarToList(Vector4 pos)
        {
            IAARadar radar = new IAARadar(pos);
            Radars.Add(radar);
        }
        /// <summary>
        /// The overload for sites on uneven ground. It takes a separate position and a full pitch,
        /// roll and yaw rotation instead of a single heading.
        /// </summary>
        public void AddAngledRadarToList(Vector3 pos, Vector3 rot)
        {
            IAARadar radar = new IAARadar(pos, rot);
            Radars.Add(radar);
        }
        /// <summary>
        /// Forwards Update to each non-null radar. Hacking progress is kept inside IAARadar, so
        /// this has to be called every frame while the jammers should react, which it is in cases 2
        /// and 3. Entries that are null are skipped rather than removed.
        /// </summary>
        public void CheckRadars()
        {
            for(int i = 0; i < Radars.Count; i++)
            {
                if(Radars[i] != null)
                {
                    Radars[i].Update();
                }
            }
        }
        /// <summary>
        /// Counts the non-null radars whose Hacked flag is true and reports success at three or
        /// more. Each SetupJammer call adds exactly one radar, so in practice all three must be
        /// hacked. For example, two hacked out of three returns false and the mission stays in case
        /// 2.
        /// </summary>
        public bool AreRadarsHacked()
        {
            int radarsDone = 0;
            for (int i = 0; i < Radars.Count; i++)
            {
                if (Radars[i] != null)
                {
                    if(Radars[i].Hacked == true)
                    {
                        radarsDone += 1;
                    }
                }
            }
            if(radarsDone >= 3)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Builds one of three possible jammer sites, chosen at random. Each site gets one radar,
        /// frozen props, locked parked cars and a group of guards tuned to be sneaked up on.
        /// SetupJammer2 and SetupJammer3 repeat this flow, each with three sites of its own.
        /// </summary>
        public void SetupJammer1()
        {
            // Writes the shared RandomLocation. Its value only chooses a jammer site here: case 2
            // of UpdateMission re-rolls it to pick the lockup, and everything after that depends
            // only on the re-rolled value.
            RandomLocation = Maths.GetRandomIntInRange(0, 3);
            switch(RandomLocation)
            {
                case 0:
                    // Every case in the three SetupJammer methods adds exactly one radar. That
                    // one-per-call rule is what makes the threshold of three in AreRadarsHacked
                    // mean "all of them".
                    AddRadarToList(new Vector4(-1205.748463f, -1794.065308f, 2.908466f, -114.469940f));
                    Objects.CreatePropForList(Scenery, GTA5DEBUG.RequestModel(-681493836), new Vector3(-1213.576172f, -1796.688721f, 3.004648f), new Vector3(0.000000f, 0.000000f, -148.254196f));
                    Objects.CreatePropForList(Scenery, GTA5DEBUG.RequestModel(-625311882), new Vector3(-1210.133789f, -1803.058105f, 2.908576f), new Vector3(0.000000f, 0.000000f, -15.796920f));
                    Objects.CreatePropForList(Scenery, GTA5DEBUG.RequestModel(614273858), new Vector3(-1208.154663f, -1802.902832f, 2.908576f), new Vector3(0.000000f, 0.000000f, 41.116119f));
                    Objects.CreatePropForList(Scenery, GTA5DEBUG.RequestModel(396412624), new Vector3(-1205.573486f, -1803.776855f, 2.909751f), new Vector3(0.000000f, 0.000000f, -9.092736f));
                    Vehicles.CreateVehForList(SceneCars, (VehicleHash)330661258, new Vector4(-1208.918945f, -1806.376343f, 3.361597f, 253.038895f));
                    Vehicles.CreateVehForList(SceneCars, (VehicleHash)330661258, new Vector4(-1218.387573f, -1790.261230f, 3.362283f, 349.412811f));
                    Peds.CreatePedForList(Guards, PedHash.CiaSec01SMM, new Vector4(-1212.851440f, -1799.048340f, 2.908577f, 124.203674f));
                    Peds.CreatePedForList(Guards, PedHash.CiaSec01SMM, new Vector4(-1211.387085f, -1801.346680f, 2.908577f, 126.254654f));
                    Peds.CreatePedForList(Guards, PedHash.CiaSec01SMM, new Vector4(-1208.281250f, -1794.521973f, 2.908575f, 93.539635f));
                    Peds.CreatePedForList(Guards, PedHash.CiaSec01SMM, new Vector4(-1210.065063f, -1794.300659f, 2.908576f, 261.803924f));
                    break;
                case 1:
                    AddRadarToList(new Vector4(-2304.446045f, 2413.841553f, 0.416062f, -90.128654f));
                    Objects.CreatePropForList(Scenery, GTA5DEBUG.RequestModel(-625311882), new Vector3(-2312.516602f, 2413.969727f, 0.416061f), new Vector3(0.000000f, 0.000000f, -71.239159f));
                    Objects.CreatePropForList(Scenery, GTA5DEBUG.RequestModel(-625311882), new Vector3(-2311.720703f, 2416.371826f, 0.423031f), new Vector3(0.000000f, 0.000000f, -136.751709f));
                    Objects.CreatePropForList(Scenery, GTA5DEBUG.RequestModel(-681493836), new Vector3(-2314.058105f, 2405.172363f, 0.522135f), new Vector3(0.000000f, 0.000000f, -131.532898f));
                    Objects.CreatePropForList(Scenery, GTA5DEBUG.RequestModel(1916770868), new Vector3(-2302.956055f, 2400.889893f, 0.416904f), new Vector3(0.000000f, 0.000000f, 27.990270f));
                    Objects.CreatePropForList(Scenery, GTA5DEBUG.RequestModel(-681493836), new Vector3(-2299.605225f, 2402.730713f, 0.522134f), new Vector3(0.000000f, 0.000000f, -31.115080f));
                    Objects.CreatePropForList(Scenery, GTA5DEBUG.RequestModel(614273858), new Vector3(-2297.915039f, 2410.990967f, 0.416060f), new Vector3(0.000000f, 0.000000f, 91.455559f));
                    Objects.CreatePropForList(Scenery, GTA5DEBUG.RequestModel(-625311882), new Vector3(-2297.394043f, 2413.592773f, 0.416062f), new Vector3(0.000000f, 0.000000f, 123.086327f));
                    Vehicles.CreateVehForList(SceneCars, (VehicleHash)330661258, new Vector4(-2295.799316f, 2397.829346f, 0.878840f, 143.924225f));
                    Vehicles.CreateVehForList(SceneCars, (VehicleHash)330661258, new Vector4(-2317.185791f, 2411.257080f, 0.867704f, 346.265167f));
                    Peds.CreatePedForList(Guards, PedHash.CiaSec01SMM, new Vector4(-2306.230957f, 2400.790527f, 0.416062f, 154.227615f));
                    Peds.CreatePedForList(Guards, PedHash.CiaSec01SMM, new Vector4(-2311.651367f, 2403.504395f, 0.416061f, 195.196609f));
                    Peds.CreatePedForList(Guards, PedHash.CiaSec01SMM, new Vector4(-2296.530273f, 2410.119629f, 0.416062f, 129.470703f));
                    Peds.CreatePedForList(Guards, PedHash.CiaSec01SMM, new Vector4(-2298.042480f, 2408.154297f, 0.416061f, 320.882263f));
                    Peds.CreatePedForList(Guards, PedHash.CiaSec01SMM, new Vector4(-2310.595215f, 2413.103027f, 0.416062f, 334.063934f));
                    Peds.CreatePedForList(Guards, PedHash.CiaSec01SMM, new Vector4(-2309.650635f, 2415.537109f, 0.416061f, 158.709656f));
                    Peds.CreatePedForList(Guards, PedHash.CiaSec01SMM, new Vector4(-2305.682617f, 2410.898926f, 0.416062f, 339.320312f));
                    break;
                case 2:
                    // This site uses the rotation overload because the spot is not level. The
                    // props and guards around it also carry small pitch and roll values and
                    // varying heights to match the ground.
                    AddAngledRadarToList(new Vector3(-2127.129883f, 4578.172363f, 1.633405f), new Vector3(3.735259e-07f, -1.359935f, -69.329300f));
                    Objects.CreatePropForList(Scenery, GTA5DEBUG.RequestModel(396412624), new Vector3(-2128.674561f, 4569.490723f, 1.863826f), new Vector3(-4.802476e-07f, 1.259991f, 49.613732f));
                    Objects.CreatePropForList(Scenery, GTA5DEBUG.RequestModel(-1322183878), new Vector3(-2128.378662f, 4567.064453f, 2.100897f), new Vector3(-8.537736e-07f, 5.719894f, 118.758797f));
                    Objects.CreatePropForList(Scenery, GTA5DEBUG.RequestModel(-1685625437), new Vector3(-2126.336914f, 4566.937500f, 2.195835f), new Vector3(1.494104e-06f, -3.699949f, -49.254658f));
                    Objects.CreatePropForList(Scenery, GTA5DEBUG.RequestModel(-681493836), new Vector3(-2116.240234f, 4567.368164f, 2.069607f), new Vector3(-2.160003f, -5.980663e-06f, -64.484703f));
                    Objects.CreatePropForList(Scenery, GTA5DEBUG.RequestModel(-681493836), new Vector3(-2118.331543f, 4580.148438f, 1.683529f), new Vector3(0.000000f, 0.000000f, 12.865940f));
                    Objects.CreatePropForList(Scenery, GTA5DEBUG.RequestModel(-625311882), new Vector3(-2125.500732f, 4582.785156f, 1.531641f), new Vector3(0.000000f, 0.000000f, 179.969147f));
                    Objects.CreatePropForList(Scenery, GTA5DEBUG.RequestModel(-625311882), new Vector3(-2128.088867f, 4581.990723f, 1.495344f), new Vector3(0.000000f, 0.000000f, -148.860672f));
                    Objects.CreatePropForList(Scenery, GTA5DEBUG.RequestModel(-625311882), new Vector3(-2129.961914f, 4579.692871f, 1.484418f), new Vector3(0.000000f, 0.000000f, -115.3354f));
                    Vehicles.CreateVehForList(SceneCars, (VehicleHash)330661258, new Vector4(-2131.848877f, 4572.838867f, 2.106081f, 8.268511f));
                    Vehicles.CreateVehForList(SceneCars, (VehicleHash)330661258, new Vector4(-2113.588379f, 4569.607422f, 2.264450f, 48.317211f));
                    Peds.CreatePedForList(Guards, PedHash.CiaSec01SMM, new Vector4(-2131.200195f, 4576.946777f, 1.560336f, 64.368484f));
                    Peds.CreatePedForList(Guards, PedHash.CiaSec01SMM, new Vector4(-2123.615234f, 4582.368652f, 1.540583f, 341.217194f));
                    Peds.CreatePedForList(Guards, PedHash.CiaSec01SMM, new Vector4(-2120.324463f, 4581.302246f, 1.561716f, 341.924164f));
                    Peds.CreatePedForList(Guards, PedHash.CiaSec01SMM, new Vector4(-2114.713867f, 4574.168945f, 1.676475f, 145.676300f));
                    Peds.CreatePedForList(Guards, PedHash.CiaSec01SMM, new Vector4(-2116.073242f, 4572.378906f, 1.762770f, 325.304871f));
                    Peds.CreatePedForList(Guards, PedHash.CiaSec01SMM, new Vector4(-2124.052002f, 4566.297852f, 2.097575f, 29.624979f));
                    Peds.CreatePedForList(Guards, PedHash.CiaSec01SMM, new Vector4(-2125.866699f, 4568.729492f, 1.932610f, 216.468903f));
                    break;
            }
            // Must come after the switch so that the guards just created are included. The sprite
            // number and colour are passed straight through to Peds.BlipPedsList.
            Peds.BlipPedsList(Guards, 270, BlipColor.Red, "Guard");

            // Applies the same stealth-stage profile to every guard in the list: armour 200, short
            // perception, guard and cop flags, professional combat ability with a random movement
            // style, a pistol, the hostile AiTeam group and a random idle behaviour.
            foreach (Ped ped in Guards)
            {
                if (ped != null)
                {
                    ped.Armor = 200;
                    // Seeing, hearing and peripheral ranges are all cut to 5, so a guard only
                    // notices the player at very close range and the site can be approached on
                    // foot.
                    Peds.SetPedSeeingRange(ped, 5f);
                    Peds.SetPedHearingRange(ped, 5f);
                    Peds.SetPedVisualFieldPeripheralRange(ped, 5f);
                    Peds.SetPedCombatAttributes(ped, Peds.CombatAttributes.CA_IS_A_GUARD, true);
                    Peds.SetPedCombatAttributes(ped, Peds.CombatAttributes.CA_PLAY_REACTION_ANIMS, false);
                    Peds.SetPedConfigFlag(ped, Peds.PedConfigFlags.CPED_CONFIG_FLAG_LawRequiresAtLeastOnePistol, true);
                    Peds.SetPedAsCop(ped, true);
                    Peds.SetPedCombatAbility(ped, Peds.CombatAbilityLevel.Professional);
                    // The combat movement value is drawn at random per guard, so guards at the
                    // same site can react differently once a fight starts.
                    Peds.SetPedCombatMovement(ped, Maths.GetRandomIntInRange(1, 4));
                    // The pistol is given and equipped before the idle behaviour is picked. Every
                    // guard therefore owns the weapon even when the scenario below switches it to
                    // Unarmed, and only case 0 keeps it drawn.
                    Weapons.GiveWeaponToPed(ped, WeaponHash.Pistol, 10000, false, true);
                    Weapons.SetCurrentPedWeapon(ped, WeaponHash.Pistol, true);
                    // Hate is set in both directions between AiTeam and the player group, so
                    // either side treats the other as hostile. The calls repeat for each guard but
                    // set the same two group relationships each time.
                    ped.RelationshipGroup = AiTeam;
                    Peds.SetRelationshipBetweenGroups(Peds.RelationshipTypes.HATE, AiTeam, playersTeam);
                    Peds.SetRelationshipBetweenGroups(Peds.RelationshipTypes.HATE, playersTeam, AiTeam);
                    // A random value from 0 to 5 picks an idle behaviour. Case 0 guards the
                    // current spot with the pistol out. Cases 1 to 5 start an ambient scenario at
                    // the ped's current heading and switch the ped to Unarmed.
                    switch (Maths.GetRandomIntInRange(0, 6))
                    {
                        case 0:
                            Tasks.TaskGuardCurrentPosition(ped, 50f, 30f, true);
                            break;
                        case 1:
                            ped.Task.StartScenario("WORLD_HUMAN_SMOKING", ped.Heading);
                            Weapons.SetCurrentPedWeapon(ped, WeaponHash.Unarmed, true);
                            break;
                        case 2:
                            ped.Task.StartScenario("WORLD_HUMAN_GUARD_PATROL", ped.Heading);
                            Weapons.SetCurrentPedWeapon(ped, WeaponHash.Unarmed, true);
                            break;
                        case 3:
                            ped.Task.StartScenario("WORLD_HUMAN_GUARD_STAND", ped.Heading);
                            Weapons.SetCurrentPedWeapon(ped, WeaponHash.Unarmed, true);
                            break;
                        case 4:
                            ped.Task.StartScenario("WORLD_HUMAN_STAND_MOBILE", ped.Heading);
                            Weapons.SetCurrentPedWeapon(ped, WeaponHash.Unarmed, true);
                            break;
                        case 5:
                            ped.Task.StartScenario("WORLD_HUMAN_DRINKING", ped.Heading);
                            Weapons.SetCurrentPedWeapon(ped, WeaponHash.Unarmed, true);
                            break;
                    }
                }
            }
            // Freezes every non-null prop so that collisions or explosions cannot push the site's
            // scenery out of place.
            if (Scenery.Count > 0)
            {
                for (int i = 0; i < Scenery.Count; i++)
                {
                    if (Scenery[i] != null)
                    {
                        Scenery[i].IsPositionFrozen = true;
                    }
                }
            }
            // Locks the parked cars so that they cannot be entered.
            if (SceneCars.Count > 0)
            {
                for (int i = 0; i < SceneCars.Count; i++)
                {
                    if (SceneCars[i] != null)
                    {
                        SceneCars[i].LockStatus = VehicleLockStatus.Locked;
                    }
                }
            }
        }
        /// <summary>
        /// Same flow as SetupJammer1, with a different set of three sites. Radars, Scenery,
        /// SceneCars and Guards are not reset between the three calls, so each list keeps growing.
        /// </summary>
        public void SetupJammer2()
        {
            RandomLocation = Maths.GetRandomIntInRange(0, 3);
            switch (RandomLocation)
            {
                case 0:
                    AddRadarToList(new Vector4(105.4175f, -2539.723877f, 5.000244f, -67.419861f));
                    Objects.CreatePropForList(Scenery, GTA5DEBUG.RequestModel(-681493836), new Vector3(105.587242f, -2547.542480f, 5.106065f), new Vector3(0.000000f, 0.000000f, -122.026291f));
                    Objects.CreatePropForList(Scenery, GTA5DEBUG.RequestModel(-625311882), new Vector3(102.342780f, -2543.034912f, 4.999992f), new Vector3(0.000000f, 0.000000f, -105.904945f));
                    Objects.CreatePropForList(Scenery, GTA5DEBUG.RequestModel(-625311882), new Vector3(103.396800f, -2540.826416f, 4.999991f), new Vector3(0.000000f, 0.000000f, -137.484207f));
                    Objects.CreatePropForList(Scenery, GTA5DEBUG.RequestModel(614273858), new Vector3(107.300697f, -2538.947754f, 5.000909f), new Vector3(0.000000f, 0.000000f, 15.036190f));
                    Objects.CreatePropForList(Scenery, GTA5DEBUG.RequestModel(1165008631), new Vector3(114.228355f, -2540.420410f, 5.001167f), new Vector3(0.000000f, 0.000000f, 61.354740f));
                    Objects.CreatePropForList(Scenery, GTA5DEBUG.RequestModel(1165008631), new Vector3(114.072174f, -2541.072266f, 5.798991f), new Vector3(0.000000f, 0.000000f, 92.523277f));
                    Objects.CreatePropForList(Scenery, GTA5DEBUG.RequestModel(1165008631), new Vector3(114.055458f, -2541.738770f, 5.001167f), new Vector3(0.000000f, 0.000000f, 1.523990f));
                    Objects.CreatePropForList(Scenery, GTA5DEBUG.RequestModel(-1322183878), new Vector3(113.110209f, -2543.828857f, 5.004080f), new Vector3(0.000000f, 0.000000f, 64.985840f));
                    Vehicles.CreateVehForList(SceneCars, (VehicleHash)330661258, new Vector4(116.765907f, -2540.024170f, 5.452233f, 176.651657f));
                    Vehicles.CreateVehForList(SceneCars, (VehicleHash)330661258, new Vector4(100.379692f, -2545.822998f, 5.453873f, 203.360596f));
                    Peds.CreatePedForList(Guards, PedHash.CiaSec01SMM, new Vector4(111.232788f, -2545.422363f, 4.999996f, 210.469971f));
                    Peds.CreatePedForList(Guards, PedHash.CiaSec01SMM, new Vector4(107.995613f, -2547.766113f, 4.999995f, 194.191711f));
                    Peds.CreatePedForList(Guards, PedHash.CiaSec01SMM, new Vector4(113.075027f, -2538.458496f, 4.999994f, 120.981407f));
                    Peds.CreatePedForList(Guards, PedHash.CiaSec01SMM, new Vector4(110.791023f, -2539.664551f, 4.999994f, 296.378052f));
                    break;
                case 1:
                    AddRadarToList(new Vector4(179.508942f, 2756.559814f, 42.426350f, -161.352509f));
                    Objects.CreatePropForList(Scenery, GTA5DEBUG.RequestModel(-625311882), new Vector3(182.534348f, 2751.975098f, 42.426350f), new Vector3(0.000000f, 0.000000f, 50.690861f));
                    Objects.CreatePropForList(Scenery, GTA5DEBUG.RequestModel(-625311882), new Vector3(180.541550f, 2749.887207f, 42.426300f), new Vector3(0.000000f, 0.000000f, 40.711170f));
                    Objects.CreatePropForList(Scenery, GTA5DEBUG.RequestModel(-681493836), new Vector3(174.692871f, 2748.207520f, 42.522381f), new Vector3(0.000000f, 0.000000f, -121.533043f));
                    Objects.CreatePropForList(Scenery, GTA5DEBUG.RequestModel(-681493836), new Vector3(168.657806f, 2756.359863f, 42.507000f), new Vector3(0.000000f, 0.000000f, -176.758224f));
                    Objects.CreatePropForList(Scenery, GTA5DEBUG.RequestModel(1916770868), new Vector3(175.055374f, 2760.378174f, 42.427185f), new Vector3(0.000000f, 0.000000f, 2.580035f));
                    Objects.CreatePropForList(Scenery, GTA5DEBUG.RequestModel(1916770868), new Vector3(178.262238f, 2759.163574f, 42.427185f), new Vector3(0.000000f, 0.000000f, -39.695591f));
                    // This car is placed with a full rotation instead of a heading, so it sits on
                    // the sloped ground at this site.
                    Vehicles.CreateVehAngledForList(SceneCars, (VehicleHash)330661258, new Vector3(178.322693f, 2766.715088f, 42.917442f), new Vector3(-15.640068f, -0.244299f, 98.128456f));
                    Vehicles.CreateVehForList(SceneCars, (VehicleHash)330661258, new Vector4(180.322327f, 2746.215332f, 42.878922f, 113.832977f));
                    Peds.CreatePedForList(Guards, PedHash.CiaSec01SMM, new Vector4(171.098755f, 2750.121582f, 42.420448f, 135.230301f));
                    Peds.CreatePedForList(Guards, PedHash.CiaSec01SMM, new Vector4(168.318451f, 2753.599609f, 42.395359f, 98.478661f));
                    Peds.CreatePedForList(Guards, PedHash.CiaSec01SMM, new Vector4(169.649475f, 2759.429688f, 42.426010f, 312.946899f));
                    Peds.CreatePedForList(Guards, PedHash.CiaSec01SMM, new Vector4(171.272400f, 2760.696289f, 42.426350f, 127.160118f));
                    Peds.CreatePedForList(Guards, PedHash.CiaSec01SMM, new Vector4(176.664398f, 2757.228027f, 42.426350f, 256.946991f));
                    Peds.CreatePedForList(Guards, PedHash.CiaSec01SMM, new Vector4(173.571655f, 2768.857910f, 42.426380f, 159.969177f));
                    Peds.CreatePedForList(Guards, PedHash.CiaSec01SMM, new Vector4(173.069305f, 2767.148926f, 42.426380f, 338.363159f));
                    break;
                case 2:
                    AddAngledRadarToList(new Vector3(718.831665f, 6613.225586f, 2.715588f), new Vector3(-1.849992f, 2.699985f, -16.832781f));
                    Objects.CreatePropForList(Scenery, GTA5DEBUG.RequestModel(-681493836), new Vector3(727.263367f, 6617.663086f, 2.310516f), new Vector3(2.170005f, 6.1943e-06f, 98.057404f));
                    Objects.CreatePropForList(Scenery, GTA5DEBUG.RequestModel(614273858), new Vector3(735.116211f, 6610.963379f, 1.924312f), new Vector3(1.120001f, 3.33569e-08f, 86.787674f));
                    Objects.CreatePropForList(Scenery, GTA5DEBUG.RequestModel(-625311882), new Vector3(734.336975f, 6607.316895f, 1.991726f), new Vector3(-1.434073e-06f, 1.259983f, -1.856951f));
                    Objects.CreatePropForList(Scenery, GTA5DEBUG.RequestModel(-625311882), new Vector3(732.273071f, 6606.116211f, 2.075196f), new Vector3(0.9999996f, -2.454973e-06f, 59.406487f));
                    Objects.CreatePropForList(Scenery, GTA5DEBUG.RequestModel(-625311882), new Vector3(725.893127f, 6603.930176f, 2.442387f), new Vector3(2.401238e-07f, -0.899994f, 147.489807f));
                    Objects.CreatePropForList(Scenery, GTA5DEBUG.RequestModel(-625311882), new Vector3(723.929749f, 6604.849121f, 2.533990f), new Vector3(-5.336085e-07f, 2.069985f, 31.264980f));
                    Objects.CreatePropForList(Scenery, GTA5DEBUG.RequestModel(-681493836), new Vector3(716.651123f, 6611.563965f, 2.921301f), new Vector3(-4.268868e-07f, 2.689970f, 19.597969f));
                    Vehicles.CreateVehForList(SceneCars, (VehicleHash)330661258, new Vector4(719.220215f, 6604.375977f, 3.279145f, 43.653610f));
                    Vehicles.CreateVehForList(SceneCars, (VehicleHash)330661258, new Vector4(729.163635f, 6614.444824f, 2.571881f, 108.583336f));
                    Peds.CreatePedForList(Guards, PedHash.CiaSec01SMM, new Vector4(724.599060f, 6617.800781f, 2.336015f, 16.079540f));
                    Peds.CreatePedForList(Guards, PedHash.CiaSec01SMM, new Vector4(720.353455f, 6615.453125f, 2.562341f, 20.398590f));
                    Peds.CreatePedForList(Guards, PedHash.CiaSec01SMM, new Vector4(735.569275f, 6609.127930f, 1.929063f, 265.874512f));
                    Peds.CreatePedForList(Guards, PedHash.CiaSec01SMM, new Vector4(728.002380f, 6603.535156f, 2.336515f, 182.748993f));
                    Peds.CreatePedForList(Guards, PedHash.CiaSec01SMM, new Vector4(720.938049f, 6609.303223f, 2.624117f, 354.210175f));
                    Peds.CreatePedForList(Guards, PedHash.CiaSec01SMM, new Vector4(721.259155f, 6611.457520f, 2.575000f, 170.585999f));
                    Peds.CreatePedForList(Guards, PedHash.CiaSec01SMM, new Vector4(733.086182f, 6615.287109f, 1.932019f, 315.867188f));
                    break;
            }
            // Guards still holds SetupJammer1's peds at this point. This call and the loop below
            // therefore reach those guards again, and the loop gives each of them a newly drawn
            // idle behaviour.
            Peds.BlipPedsList(Guards, 270, BlipColor.Red, "Guard");

            foreach (Ped ped in Guards)
            {
                if (ped != null)
                {
                    ped.Armor = 200;
                    Peds.SetPedSeeingRange(ped, 5f);
                    Peds.SetPedHearingRange(ped, 5f);
                    Peds.SetPedVisualFieldPeripheralRange(ped, 5f);
                    Peds.SetPedCombatAttributes(ped, Peds.CombatAttributes.CA_IS_A_GUARD, true);
                    Peds.SetPedCombatAttributes(ped, Peds.CombatAttributes.CA_PLAY_REACTION_ANIMS, false);
                    Peds.SetPedConfigFlag(ped, Peds.PedConfigFlags.CPED_CONFIG_FLAG_LawRequiresAtLeastOnePistol, true);
                    Peds.SetPedAsCop(ped, true);
                    Peds.SetPedCombatAbility(ped, Peds.CombatAbilityLevel.Professional);
                    Peds.SetPedCombatMovement(ped, Maths.GetRandomIntInRange(1, 4));
                    Weapons.GiveWeaponToPed(ped, WeaponHash.Pistol, 10000, false, true);
                    Weapons.SetCurrentPedWeapon(ped, WeaponHash.Pistol, true);
                    ped.RelationshipGroup = AiTeam;
                    Peds.SetRelationshipBetweenGroups(Peds.RelationshipTypes.HATE, AiTeam, playersTeam);
                    Peds.SetRelationshipBetweenGroups(Peds.RelationshipTypes.HATE, playersTeam, AiTeam);
                    switch (Maths.GetRandomIntInRange(0, 6))
                    {
                        case 0:
                            Tasks.TaskGuardCurrentPosition(ped, 50f, 30f, true);
                            break;
                        case 1:
                            ped.Task.StartScenario("WORLD_HUMAN_SMOKING", ped.Heading);
                            Weapons.SetCurrentPedWeapon(ped, WeaponHash.Unarmed, true);
                            break;
                        case 2:
                            ped.Task.StartScenario("WORLD_HUMAN_GUARD_PATROL", ped.Heading);
                            Weapons.SetCurrentPedWeapon(ped, WeaponHash.Unarmed, true);
                            break;
                        case 3:
                            ped.Task.StartScenario("WORLD_HUMAN_GUARD_STAND", ped.Heading);
                            Weapons.SetCurrentPedWeapon(ped, WeaponHash.Unarmed, true);
                            break;
                        case 4:
                            ped.Task.StartScenario("WORLD_HUMAN_STAND_MOBILE", ped.Heading);
                            Weapons.SetCurrentPedWeapon(ped, WeaponHash.Unarmed, true);
                            break;
                        case 5:
                            ped.Task.StartScenario("WORLD_HUMAN_DRINKING", ped.Heading);
                            Weapons.SetCurrentPedWeapon(ped, WeaponHash.Unarmed, true);
                            break;
                    }
                }
            }
            if (Scenery.Count > 0)
            {
                for (int i = 0; i < Scenery.Count; i++)
                {
                    if (Scenery[i] != null)
                    {
                        Scenery[i].IsPositionFrozen = true;
                    }
                }
            }
            if (SceneCars.Count > 0)
            {
                for (int i = 0; i < SceneCars.Count; i++)
                {
                    if (SceneCars[i] != null)
                    {
                        SceneCars[i].LockStatus = VehicleLockStatus.Locked;
                    }
                }
            }
        }
        /// <summary>
        /// The last of the three jammer builders. After it returns, Radars holds three entries and
        /// Guards holds the guards from all three sites, which UpdateMission then switches to
        /// hackable and flashing.
        /// </summary>
        public void SetupJammer3()
        {
            RandomLocation = Maths.GetRandomIntInRange(0, 3);
            switch (RandomLocation)
            {
                case 0:
                    AddRadarToList(new Vector4(1565.504395f, -1685.594971f, 87.252167f, 46.961689f));
                    Objects.CreatePropForList(Scenery, GTA5DEBUG.RequestModel(-681493836), new Vector3(1562.980225f, -1677.851074f, 87.280914f), new Vector3(0.000000f, 0.000000f, 73.215057f));
                    Objects.CreatePropForList(Scenery, GTA5DEBUG.RequestModel(-681493836), new Vector3(1572.548096f, -1676.291260f, 87.234955f), new Vector3(0.000000f, 0.000000f, 130.946487f));
                    Objects.CreatePropForList(Scenery, GTA5DEBUG.RequestModel(-625311882), new Vector3(1576.938477f, -1690.629883f, 87.175987f), new Vector3(0.000000f, 0.000000f, 27.406019f));
                    Objects.CreatePropForList(Scenery, GTA5DEBUG.RequestModel(614273858), new Vector3(1574.579956f, -1690.426880f, 87.180603f), new Vector3(0.000000f, 0.000000f, -13.948250f));
                    Objects.CreatePropForList(Scenery, GTA5DEBUG.RequestModel(-625311882), new Vector3(1569.719727f, -1692.452148f, 87.202957f), new Vector3(0.000000f, 0.000000f, 26.382010f));
                    Vehicles.CreateVehForList(SceneCars, (VehicleHash)330661258, new Vector4(1577.006226f, -1693.842407f, 87.628456f, 153.542389f));
                    Vehicles.CreateVehForList(SceneCars, (VehicleHash)330661258, new Vector4(1574.077759f, -1680.783325f, 87.598732f, 5.010728f));
                    Peds.CreatePedForList(Guards, PedHash.CiaSec01SMM, new Vector4(1569.661743f, -1676.672974f, 87.157417f, 20.163969f));
                    Peds.CreatePedForList(Guards, PedHash.CiaSec01SMM, new Vector4(1566.777100f, -1677.951782f, 87.171684f, 14.150189f));
                    Peds.CreatePedForList(Guards, PedHash.CiaSec01SMM, new Vector4(1572.259644f, -1691.240723f, 87.214951f, 198.403656f));
                    Peds.CreatePedForList(Guards, PedHash.CiaSec01SMM, new Vector4(1576.956177f, -1688.700317f, 87.156021f, 84.933464f));
                    Peds.CreatePedForList(Guards, PedHash.CiaSec01SMM, new Vector4(1575.080078f, -1688.601562f, 87.183922f, 266.316681f));
                    break;
                case 1:
                    // As at the other angled sites, the radar is given a full rotation to match
                    // the slope at this spot.
                    AddAngledRadarToList(new Vector3(2281.274414f, 2691.843262f, 46.986080f), new Vector3(-2.360028f, 2.830526e-06f, -72.30196f));
                    Objects.CreatePropForList(Scenery, GTA5DEBUG.RequestModel(-681493836), new Vector3(2285.570801f, 2693.469727f, 46.914902f), new Vector3(0.000000f, 0.000000f, -54.234909f));
                    Objects.CreatePropForList(Scenery, GTA5DEBUG.RequestModel(-1322183878), new Vector3(2290.216553f, 2691.915527f, 46.679852f), new Vector3(2.134434e-07f, -2.189983f, 136.001251f));
                    Objects.CreatePropForList(Scenery, GTA5DEBUG.RequestModel(-1685625437), new Vector3(2290.332764f, 2690.089844f, 46.708099f), new Vector3(2.340008f, -1.349998f, 81.798973f));
                    Objects.CreatePropForList(Scenery, GTA5DEBUG.RequestModel(-625311882), new Vector3(2290.672119f, 2684.177734f, 46.769669f), new Vector3(-1.067217e-07f, 1.209992f, 81.49571f));
                    Objects.CreatePropForList(Scenery, GTA5DEBUG.RequestModel(-681493836), new Vector3(2281.871826f, 2680.249023f, 46.959831f), new Vector3(0.8499965f, -2.39997f, 84.00476f));
                    Vehicles.CreateVehForList(SceneCars, (VehicleHash)330661258, new Vector4(2287.498779f, 2681.629395f, 47.252060f, 119.506058f));
                    Vehicles.CreateVehForList(SceneCars, (VehicleHash)330661258, new Vector4(2278.800049f, 2689.068848f, 47.541969f, 168.887268f));
                    Peds.CreatePedForList(Guards, PedHash.CiaSec01SMM, new Vector4(2288.548828f, 2693.260010f, 46.748489f, 325.973022f));
                    Peds.CreatePedForList(Guards, PedHash.CiaSec01SMM, new Vector4(2290.881348f, 2686.796143f, 46.634640f, 277.336487f));
                    Peds.CreatePedForList(Guards, PedHash.CiaSec01SMM, new Vector4(2279.013184f, 2681.433105f, 46.892670f, 349.547607f));
                    Peds.CreatePedForList(Guards, PedHash.CiaSec01SMM, new Vector4(2279.102051f, 2683.176758f, 46.886551f, 175.844803f));
                    Peds.CreatePedForList(Guards, PedHash.CiaSec01SMM, new Vector4(2283.893799f, 2689.586182f, 46.874969f, 49.20506f));
                    break;
                case 2:
                    AddAngledRadarToList(new Vector3(1604.339966f, 6633.629883f, 14.264670f), new Vector3(-0.540036f, -4.749869f, -120.709671f));
                    Objects.CreatePropForList(Scenery, GTA5DEBUG.RequestModel(-625311882), new Vector3(1606.955200f, 6626.340820f, 14.555940f), new Vector3(-2.050021f, -2.139982f, -55.855759f));
                    Objects.CreatePropForList(Scenery, GTA5DEBUG.RequestModel(-625311882), new Vector3(1607.355835f, 6623.071777f, 14.767940f), new Vector3(-0.969998f, -3.059959f, -96.086723f));
                    Objects.CreatePropForList(Scenery, GTA5DEBUG.RequestModel(-625311882), new Vector3(1602.036133f, 6617.563965f, 15.040030f), new Vector3(0.000000f, 0.000000f, -154.024124f));
                    Objects.CreatePropForList(Scenery, GTA5DEBUG.RequestModel(-681493836), new Vector3(1597.795898f, 6615.934570f, 14.983860f), new Vector3(5.070034f, -6.428454e-07f, -124.034088f));
                    Objects.CreatePropForList(Scenery, GTA5DEBUG.RequestModel(-681493836), new Vector3(1592.174316f, 6620.691406f, 14.279290f), new Vector3(1.200074f, 8.239965f, 167.332626f));
                    Vehicles.CreateVehForList(SceneCars, (VehicleHash)330661258, new Vector4(1597.890015f, 6628.362305f, 14.781870f, 172.557663f));
                    Vehicles.CreateVehForList(SceneCars, (VehicleHash)330661258, new Vector4(1603.088989f, 6614.782715f, 15.502200f, 293.547607f));
                    Peds.CreatePedForList(Guards, PedHash.CiaSec01SMM, new Vector4(1593.541870f, 6617.959961f, 14.486530f, 129.104202f));
                    Peds.CreatePedForList(Guards, PedHash.CiaSec01SMM, new Vector4(1605.313110f, 6631.604004f, 14.346710f, 148.905701f));
                    Peds.CreatePedForList(Guards, PedHash.CiaSec01SMM, new Vector4(1604.234253f, 6629.911621f, 14.491780f, 333.529602f));
                    Peds.CreatePedForList(Guards, PedHash.CiaSec01SMM, new Vector4(1605.905640f, 6622.500977f, 14.867130f, 1.794887f));
                    Peds.CreatePedForList(Guards, PedHash.CiaSec01SMM, new Vector4(1605.734619f, 6624.947754f, 14.729010f, 180.614273f));
                    Peds.CreatePedForList(Guards, PedHash.CiaSec01SMM, new Vector4(1595.398193f, 6624.978516f, 14.278710f, 195.438995f));
                    break;
            }
            Peds.BlipPedsList(Guards, 270, BlipColor.Red, "Guard");

            foreach (Ped ped in Guards)
            {
                if (ped != null)
                {
                    ped.Armor = 200;
                    Peds.SetPedSeeingRange(ped, 5f);
                    Peds.SetPedHearingRange(ped, 5f);
                    Peds.SetPedVisualFieldPeripheralRange(ped, 5f);
                    Peds.SetPedCombatAttributes(ped, Peds.CombatAttributes.CA_IS_A_GUARD, true);
                    Peds.SetPedCombatAttributes(ped, Peds.CombatAttributes.CA_PLAY_REACTION_ANIMS, false);
                    Peds.SetPedConfigFlag(ped, Peds.PedConfigFlags.CPED_CONFIG_FLAG_LawRequiresAtLeastOnePistol, true);
                    Peds.SetPedAsCop(ped, true);
                    Peds.SetPedCombatAbility(ped, Peds.CombatAbilityLevel.Professional);
                    Peds.SetPedCombatMovement(ped, Maths.GetRandomIntInRange(1, 4));
                    Weapons.GiveWeaponToPed(ped, WeaponHash.Pistol, 10000, false, true);
                    Weapons.SetCurrentPedWeapon(ped, WeaponHash.Pistol, true);
                    ped.RelationshipGroup = AiTeam;
                    Peds.SetRelationshipBetweenGroups(Peds.RelationshipTypes.HATE, AiTeam, playersTeam);
                    Peds.SetRelationshipBetweenGroups(Peds.RelationshipTypes.HATE, playersTeam, AiTeam);
                    switch (Maths.GetRandomIntInRange(0, 6))
                    {
                        case 0:
                            Tasks.TaskGuardCurrentPosition(ped, 50f, 30f, true);
                            break;
                        case 1:
                            ped.Task.StartScenario("WORLD_HUMAN_SMOKING", ped.Heading);
                            Weapons.SetCurrentPedWeapon(ped, WeaponHash.Unarmed, true);
                            break;
                        case 2:
                            ped.Task.StartScenario("WORLD_HUMAN_GUARD_PATROL", ped.Heading);
                            Weapons.SetCurrentPedWeapon(ped, WeaponHash.Unarmed, true);
                            break;
                        case 3:
                            ped.Task.StartScenario("WORLD_HUMAN_GUARD_STAND", ped.Heading);
                            Weapons.SetCurrentPedWeapon(ped, WeaponHash.Unarmed, true);
                            break;
                        case 4:
                            ped.Task.StartScenario("WORLD_HUMAN_STAND_MOBILE", ped.Heading);
                            Weapons.SetCurrentPedWeapon(ped, WeaponHash.Unarmed, true);
                            break;
                        case 5:
                            ped.Task.StartScenario("WORLD_HUMAN_DRINKING", ped.Heading);
                            Weapons.SetCurrentPedWeapon(ped, WeaponHash.Unarmed, true);
                            break;
                    }
                }
            }
            if (Scenery.Count > 0)
            {
                for (int i = 0; i < Scenery.Count; i++)
                {
                    if (Scenery[i] != null)
                    {
                        Scenery[i].IsPositionFrozen = true;
                    }
                }
            }
            if (SceneCars.Count > 0)
            {
                for (int i = 0; i < SceneCars.Count; i++)
                {
                    if (SceneCars[i] != null)
                    {
                        SceneCars[i].LockStatus = VehicleLockStatus.Locked;
                    }
                }
            }
        }

        /// <summary>
        /// Leaves the jammer stage and stages the chosen lockup's exterior. It disposes the radars,
        /// deletes every jammer prop, guard and car, and then uses RandomLocation, which by now is
        /// the lockup index, to build a small guard post with no vehicles.
        /// </summary>
        public void SetupLockupOutside1()
        {
            ClearRadarsList();

            // Removes the jammer props, guards and cars before new ones are created, so each list
            // holds only the lockup's entities when the switch below adds to it.
            Objects.DeletePropsList(Scenery);
            Peds.DeletePedsList(Guards);
            Vehicles.DeleteVehsList(SceneCars);
            // The case numbers follow the order of entries in LockupPos, LockupAlarmPos and
            // LockupExtPos. A lockup added to those lists needs a matching case here, in
            // SetupLockupOutside2 and in EnterLockup.
            switch (RandomLocation)
            {
                case 0:
                    Objects.CreatePropForList(Scenery, GTA5DEBUG.RequestModel(-681493836), new Vector3(719.656311f, -715.462158f, 25.400851f), new Vector3(2.300001f, -2.309984f, -13.977600f));
                    Objects.CreatePropForList(Scenery, GTA5DEBUG.RequestModel(614273858), new Vector3(710.052856f, -719.893860f, 25.001100f), new Vector3(0.000000f, 0.000000f, -13.363490f));
                    Objects.CreatePropForList(Scenery, GTA5DEBUG.RequestModel(-625311882), new Vector3(709.048584f, -718.761292f, 25.034770f), new Vector3(2.630007f, -2.439919f, 11.152010f));
                    Peds.CreatePedForList(Guards, PedHash.CiaSec01SMM, new Vector4(712.363892f, -717.232727f, 25.117189f, 184.418900f));
                    Peds.CreatePedForList(Guards, PedHash.CiaSec01SMM, new Vector4(715.697400f, -717.113037f, 25.131220f, 182.070496f));
                    Peds.CreatePedForList(Guards, PedHash.CiaSec01SMM, new Vector4(710.044189f, -721.912537f, 24.965250f, 52.612530f));
                    Peds.CreatePedForList(Guards, PedHash.CiaSec01SMM, new Vector4(708.320190f, -720.649231f, 25.001020f, 233.729599f));
                    Peds.CreatePedForList(Guards, PedHash.CiaSec01SMM, new Vector4(718.746765f, -720.066284f, 25.181879f, 246.315201f));
                    break;
                case 1:
                    Objects.CreatePropForList(Scenery, GTA5DEBUG.RequestModel(-681493836), new Vector3(123.666397f, -1082.350098f, 28.268711f), new Vector3(0.000000f, 0.000000f, 138.462448f));
                    Objects.CreatePropForList(Scenery, GTA5DEBUG.RequestModel(-681493836), new Vector3(112.727097f, -1085.830933f, 28.289169f), new Vector3(0.000000f, 0.000000f, 120.294401f));
                    Objects.CreatePropForList(Scenery, GTA5DEBUG.RequestModel(-625311882), new Vector3(114.445984f, -1081.166748f, 28.172359f), new Vector3(0.000000f, 0.000000f, -172.403702f));
                    Objects.CreatePropForList(Scenery, GTA5DEBUG.RequestModel(614273858), new Vector3(115.281113f, -1079.672607f, 28.152360f), new Vector3(0.000000f, 0.000000f, -159.146744f));
                    Peds.CreatePedForList(Guards, PedHash.CiaSec01SMM, new Vector4(117.547089f, -1088.829956f, 28.230011f, 0.01745449f));
                    Peds.CreatePedForList(Guards, PedHash.CiaSec01SMM, new Vector4(115.361338f, -1088.898438f, 28.233431f, 357.909393f));
                    Peds.CreatePedForList(Guards, PedHash.CiaSec01SMM, new Vector4(112.369865f, -1080.426636f, 28.192381f, 323.330566f));
                    Peds.CreatePedForList(Guards, PedHash.CiaSec01SMM, new Vector4(114.455910f, -1078.286987f, 28.192381f, 133.964096f));
                    Peds.CreatePedForList(Guards, PedHash.CiaSec01SMM, new Vector4(121.983368f, -1079.311768f, 28.192429f, 334.568695f));
                    break;
                case 2:
                    Objects.CreatePropForList(Scenery, GTA5DEBUG.RequestModel(-625311882), new Vector3(-661.363159f, 162.019699f, 58.542992f), new Vector3(3.389993f, -5.029930f, 12.387890f));
                    Objects.CreatePropForList(Scenery, GTA5DEBUG.RequestModel(614273858), new Vector3(-662.296631f, 160.361954f, 58.268921f), new Vector3(5.340054f, -2.360003f, 32.911331f));
                    Peds.CreatePedForList(Guards, PedHash.CiaSec01SMM, new Vector4(-664.205505f, 166.747803f, 58.412922f, 228.847702f));
                    Peds.CreatePedForList(Guards, PedHash.CiaSec01SMM, new Vector4(-666.132996f, 163.687195f, 58.258831f, 273.232605f));
                    Peds.CreatePedForList(Guards, PedHash.CiaSec01SMM, new Vector4(-663.139160f, 161.512894f, 58.378120f, 219.804504f));
                    break;
            }
            // Blips the lockup guards with the same marker settings that the jammer guards used.
            Peds.BlipPedsList(Guards, 270, BlipColor.Red, "Guard");

            foreach (Ped ped in Guards)
            {
                if (ped != null)
                {
                    ped.Armor = 200;
                    Peds.SetPedSeeingRange(ped, 5f);
                    Peds.SetPedHearingRange(ped, 5f);
                    Peds.SetPedVisualFieldPeripheralRange(ped, 5f);
                    Peds.SetPedCombatAttributes(ped, Peds.CombatAttributes.CA_IS_A_GUARD, true);
                    Peds.SetPedCombatAttributes(ped, Peds.CombatAttributes.CA_PLAY_REACTION_ANIMS, false);
                    Peds.SetPedConfigFlag(ped, Peds.PedConfigFlags.CPED_CONFIG_FLAG_LawRequiresAtLeastOnePistol, true);
                    Peds.SetPedAsCop(ped, true);
                    Peds.SetPedCombatAbility(ped, Peds.CombatAbilityLevel.Professional);
                    Peds.SetPedCombatMovement(ped, Maths.GetRandomIntInRange(1, 4));
                    Weapons.GiveWeaponToPed(ped, WeaponHash.Pistol, 10000, false, true);
                    Weapons.SetCurrentPedWeapon(ped, WeaponHash.Pistol, true);
                    ped.RelationshipGroup = AiTeam;
                    Peds.SetRelationshipBetweenGroups(Peds.RelationshipTypes.HATE, AiTeam, playersTeam);
                    Peds.SetRelationshipBetweenGroups(Peds.RelationshipTypes.HATE, playersTeam, AiTeam);
                    switch (Maths.GetRandomIntInRange(0, 6))
                    {
                        case 0:
                            Tasks.TaskGuardCurrentPosition(ped, 50f, 30f, true);
                            break;
                        case 1:
                            ped.Task.StartScenario("WORLD_HUMAN_SMOKING", ped.Heading);
                            Weapons.SetCurrentPedWeapon(ped, WeaponHash.Unarmed, true);
                            break;
                        case 2:
                            ped.Task.StartScenario("WORLD_HUMAN_GUARD_PATROL", ped.Heading);
                            Weapons.SetCurrentPedWeapon(ped, WeaponHash.Unarmed, true);
                            break;
                        case 3:
                            ped.Task.StartScenario("WORLD_HUMAN_GUARD_STAND", ped.Heading);
                            Weapons.SetCurrentPedWeapon(ped, WeaponHash.Unarmed, true);
                            break;
                        case 4:
                            ped.Task.StartScenario("WORLD_HUMAN_STAND_MOBILE", ped.Heading);
                            Weapons.SetCurrentPedWeapon(ped, WeaponHash.Unarmed, true);
                            break;
                        case 5:
                            ped.Task.StartScenario("WORLD_HUMAN_DRINKING", ped.Heading);
                            Weapons.SetCurrentPedWeapon(ped, WeaponHash.Unarmed, true);
                            break;
                    }
                }
            }
            // Replaces the random idle for the first two peds created above with a standing guard
            // scenario and the Unarmed weapon, which fixes the behaviour of those two positions.
            if (Guards.Count > 0)
            {
                Guards[0].Task.StartScenario("WORLD_HUMAN_GUARD_STAND", Guards[0].Heading);
                Weapons.SetCurrentPedWeapon(Guards[0], WeaponHash.Unarmed, true);

                Guards[1].Task.StartScenario("WORLD_HUMAN_GUARD_STAND", Guards[1].Heading);
                Weapons.SetCurrentPedWeapon(Guards[1], WeaponHash.Unarmed, true);
            }
            // Freezes the new exterior props as well. Unlike the jammer setups, no cars are
            // spawned here, so there is no locking loop.
            if (Scenery.Count > 0)
            {
                for (int i = 0; i < Scenery.Count; i++)
                {
                    if (Scenery[i] != null)
                    {
                        Scenery[i].IsPositionFrozen = true;
                    }
                }
            }

            // Requests the script audio bank that the KLAXON_04 alarm is played from, before
            // either TriggerAlarm method can run. MissionCleanup releases the bank by the same
            // name.
            Audios.RequestScriptAudioBank("SCRIPT/ALARM_KLAXON_04");
        }
        /// <summary>
        /// Stops and releases the current alarm sound if there is one. AlarmSID equal to -1 means
        /// no alarm is active, and resetting it to -1 lets a TriggerAlarm method start a new sound
        /// afterwards.
        /// </summary>
        public void ClearAlarm()
        {
            if (AlarmSID != -1)
            {
                Audios.StopSound(AlarmSID);
                Audios.ReleaseSoundId(AlarmSID);
                AlarmSID = -1;
            }
        }
        /// <summary>
        /// Starts the klaxon at the chosen lockup's alarm position only when no alarm is active.
        /// Calling it every frame, as case 5 does, therefore starts the sound once. For example,
        /// with RandomLocation 1 the sound comes from LockupAlarmPos[1].
        /// </summary>
        public void TriggerAlarmOutside()
        {
            if (AlarmSID == -1)
            {
                AlarmSID = Audios.GetSoundId();
                Audios.PlaySoundFromCoord(AlarmSID, "KLAXON_04", LockupAlarmPos[RandomLocation], "ALARMS_SOUNDSET", false, 0, false);
            }
        }
        /// <summary>
        /// The same guard against a second start as TriggerAlarmOutside, but the sound is played at
        /// a fixed point inside the lockup interior instead of at a per-location position.
        /// </summary>
        public void TriggerAlarmInside()
        {
            if (AlarmSID == -1)
            {
                AlarmSID = Audios.GetSoundId();
                Audios.PlaySoundFromCoord(AlarmSID, "KLAXON_04", new Vector3(1219.556f, -2280.319f, -46.0624f), "ALARMS_SOUNDSET", false, 0, false);
            }
        }

        /// <summary>
        /// Called from ExitLockup once the vehicle is outside. It deletes the interior guards and
        /// police cars and spawns a new wave at the same exterior spots as SetupLockupOutside1.
        /// These guards keep their default perception and get no idle scenario, so they start out
        /// armed and ready.
        /// </summary>
        public void SetupLockupOutside2()
        {
            // Scenery is not touched, so the exterior and interior props stay in the world until
            // MissionCleanup deletes them.
            Peds.DeletePedsList(Guards);
            Vehicles.DeleteVehsList(SceneCars);
            switch (RandomLocation)
            {
                case 0:
                    Peds.CreatePedForList(Guards, PedHash.CiaSec01SMM, new Vector4(712.363892f, -717.232727f, 25.117189f, 184.418900f));
                    Peds.CreatePedForList(Guards, PedHash.CiaSec01SMM, new Vector4(715.697400f, -717.113037f, 25.131220f, 182.070496f));
                    Peds.CreatePedForList(Guards, PedHash.CiaSec01SMM, new Vector4(710.044189f, -721.912537f, 24.965250f, 52.612530f));
                    Peds.CreatePedForList(Guards, PedHash.CiaSec01SMM, new Vector4(708.320190f, -720.649231f, 25.001020f, 233.729599f));
                    Peds.CreatePedForList(Guards, PedHash.CiaSec01SMM, new Vector4(718.746765f, -720.066284f, 25.181879f, 246.315201f));
                    break;
                case 1:
                    Peds.CreatePedForList(Guards, PedHash.CiaSec01SMM, new Vector4(117.547089f, -1088.829956f, 28.230011f, 0.01745449f));
                    Peds.CreatePedForList(Guards, PedHash.CiaSec01SMM, new Vector4(115.361338f, -1088.898438f, 28.233431f, 357.909393f));
                    Peds.CreatePedForList(Guards, PedHash.CiaSec01SMM, new Vector4(112.369865f, -1080.426636f, 28.192381f, 323.330566f));
                    Peds.CreatePedForList(Guards, PedHash.CiaSec01SMM, new Vector4(114.455910f, -1078.286987f, 28.192381f, 133.964096f));
                    Peds.CreatePedForList(Guards, PedHash.CiaSec01SMM, new Vector4(121.983368f, -1079.311768f, 28.192429f, 334.568695f));
                    break;
                case 2:
                    Peds.CreatePedForList(Guards, PedHash.CiaSec01SMM, new Vector4(-664.205505f, 166.747803f, 58.412922f, 228.847702f));
                    Peds.CreatePedForList(Guards, PedHash.CiaSec01SMM, new Vector4(-666.132996f, 163.687195f, 58.258831f, 273.232605f));
                    Peds.CreatePedForList(Guards, PedHash.CiaSec01SMM, new Vector4(-663.139160f, 161.512894f, 58.378120f, 219.804504f));
                    break;
            }
            Peds.BlipPedsList(Guards, 270, BlipColor.Red, "Guard");

            foreach (Ped ped in Guards)
            {
                if (ped != null)
                {
                    ped.Armor = 200;
                    // Accuracy 5 and ShootRate 25 are set only on this wave; the other setups
                    // leave both at their defaults. No later stage waits for these guards to be
                    // cleared.
                    ped.Accuracy = 5;
                    ped.ShootRate = 25;
                    Peds.SetPedCombatAttributes(ped, Peds.CombatAttributes.CA_IS_A_GUARD, true);
                    Peds.SetPedCombatAttributes(ped, Peds.CombatAttributes.CA_PLAY_REACTION_ANIMS, false);
                    Peds.SetPedConfigFlag(ped, Peds.PedConfigFlags.CPED_CONFIG_FLAG_LawRequiresAtLeastOnePistol, true);
                    Peds.SetPedAsCop(ped, true);
                    Peds.SetPedCombatAbility(ped, Peds.CombatAbilityLevel.Professional);
                    Peds.SetPedCombatMovement(ped, Maths.GetRandomIntInRange(1, 4));
                    Weapons.GiveWeaponToPed(ped, WeaponHash.Pistol, 10000, false, true);
                    Weapons.SetCurrentPedWeapon(ped, WeaponHash.Pistol, true);
                    ped.RelationshipGroup = AiTeam;
                    Peds.SetRelationshipBetweenGroups(Peds.RelationshipTypes.HATE, AiTeam, playersTeam);
                    Peds.SetRelationshipBetweenGroups(Peds.RelationshipTypes.HATE, playersTeam, AiTeam);
                }
            }
        }
        /// <summary>
        /// Populates the lockup interior just before EnterLockup teleports the player in. It spawns
        /// props, two police cars and ten guards who attack at once, then creates the target
        /// vehicle locked with a hidden blip.
        /// </summary>
        public void SetupLockupInside()
        {
            // Looks up the interior at a point inside the lockup. It then deactivates and
            // reactivates the named entity set and refreshes the interior, so that the set is
            // freshly applied before the player arrives.
            LockupIntID = Interiors.GetInteriorFromCoords(new Vector3(1220f, -2280f, -50f));
            Interiors.DeactivateInteriorEntitySet(LockupIntID, "mp2023_02_DLC_INT_6_CB");
            Interiors.ActivateInteriorEntitySet(LockupIntID, "mp2023_02_DLC_INT_6_CB");
            Interiors.RefreshInterior(LockupIntID);
            // Deletes the exterior guards and cars but keeps Scenery, so the interior props below
            // are appended after the exterior ones.
            Peds.DeletePedsList(Guards);
            Vehicles.DeleteVehsList(SceneCars);
            Objects.CreatePropForList(Scenery, GTA5DEBUG.RequestModel(-625311882), new Vector3(1212.074707f, -2291.271729f, -48.9099f), new Vector3(0.000000f, 0.000000f, 112.525898f));
            Objects.CreatePropForList(Scenery, GTA5DEBUG.RequestModel(-2022916910), new Vector3(1212.591064f, -2294.208008f, -48.90318f), new Vector3(0.000000f, 0.000000f, 178.964752f));
            Objects.CreatePropForList(Scenery, GTA5DEBUG.RequestModel(-2022916910), new Vector3(1213.217407f, -2294.172119f, -47.73417f), new Vector3(0.000000f, 0.000000f, 173.436203f));
            Objects.CreatePropForList(Scenery, GTA5DEBUG.RequestModel(-2022916910), new Vector3(1213.918457f, -2294.244141f, -48.90318f), new Vector3(0.000000f, 0.000000f, -178.885223f));
            Objects.CreatePropForList(Scenery, GTA5DEBUG.RequestModel(614273858), new Vector3(1221.101807f, -2290.644043f, -48.90984f), new Vector3(0.000000f, 0.000000f, -178.634552f));
            Objects.CreatePropForList(Scenery, GTA5DEBUG.RequestModel(-625311882), new Vector3(1221.114746f, -2294.016846f, -48.90984f), new Vector3(0.000000f, 0.000000f, -178.068985f));
            Objects.CreatePropForList(Scenery, GTA5DEBUG.RequestModel(307713837), new Vector3(1227.919434f, -2293.901611f, -48.82122f), new Vector3(0.000000f, 0.000000f, -90.343063f));
            Objects.CreatePropForList(Scenery, GTA5DEBUG.RequestModel(-1685625437), new Vector3(1229.171143f, -2294.306396f, -48.82127f), new Vector3(0.000000f, 0.000000f, -179.859695f));
            Objects.CreatePropForList(Scenery, GTA5DEBUG.RequestModel(1916770868), new Vector3(1236.151001f, -2293.292480f, -48.909f), new Vector3(0.000000f, 0.000000f, -121.310776f));
            Objects.CreatePropForList(Scenery, GTA5DEBUG.RequestModel(1916770868), new Vector3(1237.311279f, -2292.642822f, -47.4047f), new Vector3(0.000000f, 0.000000f, -174.433395f));
            Objects.CreatePropForList(Scenery, GTA5DEBUG.RequestModel(1916770868), new Vector3(1238.055786f, -2292.128906f, -48.909f), new Vector3(0.000000f, 0.000000f, -89.681816f));
            Objects.CreatePropForList(Scenery, GTA5DEBUG.RequestModel(-1685625437), new Vector3(1231.671753f, -2288.633301f, -49.91043f), new Vector3(0.000000f, 0.000000f, 166.878372f));
            Objects.CreatePropForList(Scenery, GTA5DEBUG.RequestModel(-1513883840), new Vector3(1233.535400f, -2288.892334f, -49.91687f), new Vector3(0.000000f, 0.000000f, -171.421799f));
            Objects.CreatePropForList(Scenery, GTA5DEBUG.RequestModel(-1513883840), new Vector3(1235.543335f, -2288.497070f, -49.91692f), new Vector3(0.000000f, 0.000000f, -129.761398f));
            Objects.CreatePropForList(Scenery, GTA5DEBUG.RequestModel(738624455), new Vector3(1234.872803f, -2287.551025f, -49.91704f), new Vector3(0.000000f, 0.000000f, -146.085602f));
            Objects.CreatePropForList(Scenery, GTA5DEBUG.RequestModel(-681493836), new Vector3(1235.105957f, -2273.204590f, -49.89379f), new Vector3(0.000000f, 0.000000f, -159.740402f));
            Objects.CreatePropForList(Scenery, GTA5DEBUG.RequestModel(614273858), new Vector3(1224.406372f, -2273.862061f, -49.99986f), new Vector3(0.000000f, 0.000000f, 21.070110f));
            Objects.CreatePropForList(Scenery, GTA5DEBUG.RequestModel(614273858), new Vector3(1223.176758f, -2275.370850f, -49.99986f), new Vector3(0.000000f, 0.000000f, -9.996778f));
            Objects.CreatePropForList(Scenery, GTA5DEBUG.RequestModel(614273858), new Vector3(1222.195190f, -2273.979248f, -49.99986f), new Vector3(0.000000f, 0.000000f, -15.114770f));
            Objects.CreatePropForList(Scenery, GTA5DEBUG.RequestModel(-625311882), new Vector3(1218.445923f, -2273.982910f, -49.99984f), new Vector3(0.000000f, 0.000000f, 0.7510877f));
            Objects.CreatePropForList(Scenery, GTA5DEBUG.RequestModel(614273858), new Vector3(1216.889648f, -2275.690186f, -49.99984f), new Vector3(0.000000f, 0.000000f, -8.256586f));
            Objects.CreatePropForList(Scenery, GTA5DEBUG.RequestModel(-625311882), new Vector3(1215.462036f, -2273.814209f, -49.99984f), new Vector3(0.000000f, 0.000000f, 60.121361f));
            Objects.CreatePropForList(Scenery, GTA5DEBUG.RequestModel(-681493836), new Vector3(1208.863892f, -2276.238770f, -49.89377f), new Vector3(0.000000f, 0.000000f, 99.633797f));
            Objects.CreatePropForList(Scenery, GTA5DEBUG.RequestModel(-681493836), new Vector3(1207.073364f, -2280.525879f, -49.89377f), new Vector3(0.000000f, 0.000000f, 22.350067f));
            Objects.CreatePropForList(Scenery, GTA5DEBUG.RequestModel(396412624), new Vector3(1208.812622f, -2287.739990f, -49.99792f), new Vector3(0.000000f, 0.000000f, 151.422501f));

            // These two cars use a named model, while the jammer sites use a numeric model id.
            // Both are locked by the loop further down.
            Vehicles.CreateVehForList(SceneCars, VehicleHash.Police4, new Vector4(1219.342529f, -2286.322998f, -49.3929f, 359.388489f));
            Vehicles.CreateVehForList(SceneCars, VehicleHash.Police4, new Vector4(1233.187500f, -2284.755615f, -49.39415f, 359.726013f));

            Peds.CreatePedForList(Guards, PedHash.CiaSec01SMM, new Vector4(1226.760010f, -2274.053955f, -49.9999f, 141.137924f));
            Peds.CreatePedForList(Guards, PedHash.CiaSec01SMM, new Vector4(1225.339478f, -2275.902100f, -49.9999f, 321.952606f));
            Peds.CreatePedForList(Guards, PedHash.CiaSec01SMM, new Vector4(1226.854004f, -2275.783936f, -49.9999f, 48.079979f));
            Peds.CreatePedForList(Guards, PedHash.CiaSec01SMM, new Vector4(1210.010620f, -2277.566406f, -49.99989f, 233.785202f));
            Peds.CreatePedForList(Guards, PedHash.CiaSec01SMM, new Vector4(1209.411377f, -2281.980469f, -49.99979f, 265.820312f));
            Peds.CreatePedForList(Guards, PedHash.CiaSec01SMM, new Vector4(1217.398804f, -2285.741943f, -49.99936f, 135.504196f));
            Peds.CreatePedForList(Guards, PedHash.CiaSec01SMM, new Vector4(1221.496338f, -2283.746338f, -49.99966f, 130.672104f));
            Peds.CreatePedForList(Guards, PedHash.CiaSec01SMM, new Vector4(1229.168701f, -2287.303223f, -49.99928f, 121.417000f));
            Peds.CreatePedForList(Guards, PedHash.CiaSec01SMM, new Vector4(1232.623901f, -2274.427002f, -49.99983f, 140.778107f));
            Peds.CreatePedForList(Guards, PedHash.CiaSec01SMM, new Vector4(1235.805176f, -2284.520508f, -49.99958f, 99.88528f));
            Peds.BlipPedsList(Guards, 270, BlipColor.Red, "Guard");

            foreach (Ped ped in Guards)
            {
                if (ped != null)
                {
                    ped.Armor = 200;
                    Peds.SetPedCombatAttributes(ped, Peds.CombatAttributes.CA_IS_A_GUARD, true);
                    Peds.SetPedCombatAttributes(ped, Peds.CombatAttributes.CA_PLAY_REACTION_ANIMS, false);
                    Peds.SetPedConfigFlag(ped, Peds.PedConfigFlags.CPED_CONFIG_FLAG_LawRequiresAtLeastOnePistol, true);
                    Peds.SetPedAsCop(ped, true);
                    Peds.SetPedCombatAbility(ped, Peds.CombatAbilityLevel.Professional);
                    Peds.SetPedCombatMovement(ped, Maths.GetRandomIntInRange(1, 4));
                    // A random value from 0 to 2 gives each guard a pistol, carbine rifle or pump
                    // shotgun. The default branch also gives a pistol and only matters if the
                    // range ever returns a value outside those three cases.
                    WeaponHash gunType = WeaponHash.Unarmed;
                    switch (Maths.GetRandomIntInRange(0, 3))
                    {
                        case 0:
                            gunType = WeaponHash.Pistol;
                            break;
                        case 1:
                            gunType = WeaponHash.CarbineRifle;
                            break;
                        case 2:
                            gunType = WeaponHash.PumpShotgun;
                            break;
                        default:
                            gunType = WeaponHash.Pistol;
                            break;
                    }
                    Weapons.GiveWeaponToPed(ped, gunType, 10000, false, true);
                    Weapons.SetCurrentPedWeapon(ped, gunType, true);
                    ped.RelationshipGroup = AiTeam;
                    Peds.SetRelationshipBetweenGroups(Peds.RelationshipTypes.HATE, AiTeam, playersTeam);
                    Peds.SetRelationshipBetweenGroups(Peds.RelationshipTypes.HATE, playersTeam, AiTeam);
                    // Unlike the exterior guards, every interior guard is told to fight the player
                    // straight away, so the interior is an open fight from the moment the player
                    // enters.
                    ped.Task.FightAgainst(Game.Player.Character);
                }
            }
            if (Scenery.Count > 0)
            {
                for (int i = 0; i < Scenery.Count; i++)
                {
                    if (Scenery[i] != null)
                    {
                        Scenery[i].IsPositionFrozen = true;
                    }
                }
            }
            if (SceneCars.Count > 0)
            {
                for (int i = 0; i < SceneCars.Count; i++)
                {
                    if (SceneCars[i] != null)
                    {
                        SceneCars[i].LockStatus = VehicleLockStatus.Locked;
                    }
                }
            }
            // World.CreateVehicle returns null when it cannot create the vehicle, for example
            // while the model is not yet loaded. The loop yields one frame and tries again until
            // it gets a vehicle, using the position and heading of the parking spot between the
            // two police cars.
            missionVehicle = World.CreateVehicle((Model)VehicleData.vehicleHash, new Vector3(1222.927f, -2286.178f, -49.41504f), 0.4902666f);
            while (missionVehicle == null)
            {
                Wait(0);
                missionVehicle = World.CreateVehicle((Model)VehicleData.vehicleHash, new Vector3(1222.927f, -2286.178f, -49.41504f), 0.4902666f);
            }
            // The vehicle stays locked until the interior guards are gone. Case 7 then changes it
            // to CanBeBrokenInto.
            missionVehicle.LockStatus = VehicleLockStatus.Locked;
            missionVehicle.AddBlip();
            // Waits a frame at a time until AddBlip has produced a blip, because the lines below
            // set properties on AttachedBlip directly.
            while (missionVehicle.AttachedBlip == null)
            {
                Wait(0);
            }
            missionVehicle.AttachedBlip.Sprite = (BlipSprite)811;
            missionVehicle.AttachedBlip.Color = BlipColor.Blue;
            missionVehicle.AttachedBlip.Name = VehicleData.Name;
            // Alpha 0 hides the blip. Case 7 shows it once the guards are cleared, and cases 9 and
            // 10 hide it while the player is driving and show it again when the player gets out.
            missionVehicle.AttachedBlip.Alpha = 0;
        }
        /// <summary>
        /// A blocking door-entry cutscene with one branch per lockup. Each branch loads a door
        /// animation dictionary and places the player at LockupPos with the scene heading. It plays
        /// a synchronized walk with an animated camera, times two door sounds and a fade on the
        /// scene phase, and ends with every lockup teleporting the player to the same interior
        /// spot.
        /// </summary>
        public void EnterLockup()
        {
            // Clears stealth and action mode and selects Unarmed before the scripted scene takes
            // over the player. The HUD and radar are hidden here and only come back during the
            // fade-out.
            Peds.SetPedStealthMovement(Game.Player.Character, false, "DEFAULT_ACTION");
            Peds.SetPedUsingActionMode(Game.Player.Character, false, -1, "DEFAULT_ACTION");
            Game.Player.Character.Weapons.Select(WeaponHash.Unarmed);
            HudHandler.HudandRadar(false, false);
            switch (RandomLocation)
            {
                case 0:
                    string dict_animation = "anim@scripted@player@freemode@ig6_stash_entry@door_trans@hinge_r@";
                    // Loads the dictionary, then waits 50 ms before the camera and scenes are
                    // created.
                    Tasks.LoadDict(dict_animation);
                    Wait(50);

                    CutsceneCam = Cameras.CreateCam("DEFAULT_ANIMATED_CAMERA", true);
                    while (CutsceneCam == null)
                    {
                        Wait(0);
                    }
                    // Puts the player on the lockup point with the same heading as the scene
                    // created next, so the walk starts facing the door.
                    Players.SetPlayerPos(LockupPos[RandomLocation].X, LockupPos[RandomLocation].Y, LockupPos[RandomLocation].Z, 2.099948f);
                    AnimID = Peds.CreateSynchronizedScene(new Vector3(715.0765f, -715.9591f, 26.52619f), new Vector3(0.000000f, 0.000000f, 2.099948f));
                    // Plays the player's walk clip in a scene anchored at a fixed point by the
                    // door.
                    Tasks.TaskSynchronizedScene(Game.Player.Character, AnimID, dict_animation, "walk_player1", 1000f, 1000f, 2, 0, 1000f, 0);
                    // Picks the left or right camera clip at random. AnimID is reassigned to this
                    // second scene, so the phase waits below read the camera scene's progress.
                    switch (Maths.GetRandomIntInRange(0, 2))
                    {
                        case 0:
                            // The camera scene is anchored 1.2 to the player's left and 0.4 up,
                            // facing the player's current heading. Case 1 below uses +1.2, which
                            // puts it on the right.
                            AnimID = Peds.CreateSynchronizedScene(Game.Player.Character.GetOffsetPosition(new Vector3(-1.2f, 0f, 0.4f)), new Vector3(0.000000f, 0.000000f, Game.Player.Character.Heading));
                            Cameras.PlaySynchronizedCamAnim(CutsceneCam, AnimID, "walk_cam_left", dict_animation);
                            break;
                        case 1:
                            AnimID = Peds.CreateSynchronizedScene(Game.Player.Character.GetOffsetPosition(new Vector3(1.2f, 0f, 0.4f)), new Vector3(0.000000f, 0.000000f, Game.Player.Character.Heading));
                            Cameras.PlaySynchronizedCamAnim(CutsceneCam, AnimID, "walk_cam_right", dict_animation);
                            break;
                    }

                    // Switches rendering to the animated camera only after its scene has been set
                    // up.
                    World.RenderingCamera = CutsceneCam;

                    // Phase is a 0 to 1 fraction of the scene. At 0.26 the door-push sound plays,
                    // at 0.38 the door-limit sound plays, and at 0.8 the screen fades out. Each
                    // loop yields one frame at a time until its threshold is reached.
                    while (Peds.GetSynchronizedScenePhase(AnimID) < 0.26f)
                    {
                        Wait(0);
                    }

                    Audios.PlaySoundFrontend(-1, "GENERIC_DOOR_PUSH", "GTAO_SCRIPT_DOORS_SOUNDS", false);

                    while (Peds.GetSynchronizedScenePhase(AnimID) < 0.38f)
                    {
                        Wait(0);
                    }

                    Audios.PlaySoundFrontend(-1, "GENERIC_DOOR_LIMIT", "GTAO_SCRIPT_DOORS_SOUNDS", false);

                    while (Peds.GetSynchronizedScenePhase(AnimID) < 0.8f)
                    {
                        Wait(0);
                    }

                    // Fades to black and waits out the 1000 ms fade, so the camera removal and
                    // teleport below happen off screen.
                    Screen.FadeOut(1000);
                    Wait(1000);

                    HudHandler.HudandRadar(true, true);

                    if (CutsceneCam != null)
                    {
                        CutsceneCam.Delete();
                        CutsceneCam = null;
                    }

                    World.RenderingCamera = null;
                    // Hands the scene back with TakeOwnershipOfSynchronizedScene and zeroes
                    // AnimID. MissionCleanup only acts when AnimID is non-zero, so this scene is
                    // not handled a second time.
                    Peds.TakeOwnershipOfSynchronizedScene(AnimID);
                    AnimID = 0;
                    Game.Player.Character.Task.ClearAll();

                    // All three branches send the player to this fixed interior point, then wait 3
                    // seconds in black before fading in.
                    Players.SetPlayerPos(1204.174f, -2297.719f, -48.90985f, 352.267700f);
                    Wait(3000);
                    Screen.FadeIn(1000);
                    break;

                case 1:
                    // This lockup uses a different door dictionary from case 0, and the camera
                    // scene has no sideways offset for either clip.
                    string dict_animation2 = "anim@door_trans@hinge_l@";
                    Tasks.LoadDict(dict_animation2);
                    Wait(50);

                    CutsceneCam = Cameras.CreateCam("DEFAULT_ANIMATED_CAMERA", true);
                    while (CutsceneCam == null)
                    {
                        Wait(0);
                    }
                    Players.SetPlayerPos(LockupPos[RandomLocation].X, LockupPos[RandomLocation].Y, LockupPos[RandomLocation].Z, 181.777206f);
                    // The scene anchor and heading 181.777206 match the second lockup's door, and
                    // the player is placed at LockupPos[1] with that same heading.
                    AnimID = Peds.CreateSynchronizedScene(new Vector3(116.866798f, -1089.616211f, 29.632580f), new Vector3(0.000000f, 0.000000f, 181.777206f));
                    Tasks.TaskSynchronizedScene(Game.Player.Character, AnimID, dict_animation2, "walk_player1", 1000f, 1000f, 2, 0, 1000f, 0);
                    switch (Maths.GetRandomIntInRange(0, 2))
                    {
                        case 0:
                            AnimID = Peds.CreateSynchronizedScene(Game.Player.Character.GetOffsetPosition(new Vector3(0f, 0f, 0.4f)), new Vector3(0.000000f, 0.000000f, Game.Player.Character.Heading));
                            Cameras.PlaySynchronizedCamAnim(CutsceneCam, AnimID, "walk_cam_left", dict_animation2);
                            break;
                        case 1:
                            AnimID = Peds.CreateSynchronizedScene(Game.Player.Character.GetOffsetPosition(new Vector3(0f, 0f, 0.4f)), new Vector3(0.000000f, 0.000000f, Game.Player.Character.Heading));
                            Cameras.PlaySynchronizedCamAnim(CutsceneCam, AnimID, "walk_cam_right", dict_animation2);
                            break;
                    }

                    World.RenderingCamera = CutsceneCam;

                    while (Peds.GetSynchronizedScenePhase(AnimID) < 0.26f)
                    {
                        Wait(0);
                    }

                    Audios.PlaySoundFrontend(-1, "GENERIC_DOOR_PUSH", "GTAO_SCRIPT_DOORS_SOUNDS", false);

                    while (Peds.GetSynchronizedScenePhase(AnimID) < 0.38f)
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

                    HudHandler.HudandRadar(true, true);

                    if (CutsceneCam != null)
                    {
                        CutsceneCam.Delete();
                        CutsceneCam = null;
                    }

                    World.RenderingCamera = null;
                    Peds.TakeOwnershipOfSynchronizedScene(AnimID);
                    AnimID = 0;
                    Game.Player.Character.Task.ClearAll();

                    Players.SetPlayerPos(1204.174f, -2297.719f, -48.90985f, 352.267700f);
                    Wait(3000);
                    Screen.FadeIn(1000);
                    break;

                case 2:
                    // Uses the same dictionary as case 1. The left clip is offset 1 unit to the
                    // side, and the right clip has no sideways offset.
                    string dict_animation3 = "anim@door_trans@hinge_l@";
                    Tasks.LoadDict(dict_animation3);
                    Wait(50);

                    CutsceneCam = Cameras.CreateCam("DEFAULT_ANIMATED_CAMERA", true);
                    while (CutsceneCam == null)
                    {
                        Wait(0);
                    }
                    Players.SetPlayerPos(LockupPos[RandomLocation].X, LockupPos[RandomLocation].Y, LockupPos[RandomLocation].Z, 50.184242f);
                    // The anchor and heading for the third lockup's door. The rest of the sequence
                    // matches the other branches.
                    AnimID = Peds.CreateSynchronizedScene(new Vector3(-666.498596f, 164.972198f, 59.741432f), new Vector3(0.000000f, 0.000000f, 50.184242f));
                    Tasks.TaskSynchronizedScene(Game.Player.Character, AnimID, dict_animation3, "walk_player1", 1000f, 1000f, 2, 0, 1000f, 0);
                    switch (Maths.GetRandomIntInRange(0, 2))
                    {
                        case 0:
                            AnimID = Peds.CreateSynchronizedScene(Game.Player.Character.GetOffsetPosition(new Vector3(-1f, 0f, 0.4f)), new Vector3(0.000000f, 0.000000f, Game.Player.Character.Heading));
                            Cameras.PlaySynchronizedCamAnim(CutsceneCam, AnimID, "walk_cam_left", dict_animation3);
                            break;
                        case 1:
                            AnimID = Peds.CreateSynchronizedScene(Game.Player.Character.GetOffsetPosition(new Vector3(0f, 0f, 0.4f)), new Vector3(0.000000f, 0.000000f, Game.Player.Character.Heading));
                            Cameras.PlaySynchronizedCamAnim(CutsceneCam, AnimID, "walk_cam_right", dict_animation3);
                            break;
                    }

                    World.RenderingCamera = CutsceneCam;

                    while (Peds.GetSynchronizedScenePhase(AnimID) < 0.26f)
                    {
                        Wait(0);
                    }

                    Audios.PlaySoundFrontend(-1, "GENERIC_DOOR_PUSH", "GTAO_SCRIPT_DOORS_SOUNDS", false);

                    while (Peds.GetSynchronizedScenePhase(AnimID) < 0.38f)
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

                    HudHandler.HudandRadar(true, true);

                    if (CutsceneCam != null)
                    {
                        CutsceneCam.Delete();
                        CutsceneCam = null;
                    }

                    World.RenderingCamera = null;
                    Peds.TakeOwnershipOfSynchronizedScene(AnimID);
                    AnimID = 0;
                    Game.Player.Character.Task.ClearAll();

                    Players.SetPlayerPos(1204.174f, -2297.719f, -48.90985f, 352.267700f);
                    Wait(3000);
                    Screen.FadeIn(1000);
                    break;
            }
        }
        /// <summary>
        /// A blocking transition out of the lockup. Case 9 only calls it while the player is
        /// driving, so moving missionVehicle to LockupExtPos[RandomLocation] also takes the player
        /// outside. It resets the gameplay camera, spawns the exterior guard wave and fades back in
        /// after about 3 seconds in total.
        /// </summary>
        public void ExitLockup()
        {
            Screen.FadeOut(1000);
            Wait(1000);
            // The position is copied from the Vector4 and its .H component is applied separately
            // as the heading. The vehicle is placed outside the chosen lockup facing the stored
            // direction.
            Entities.SetEntityCoords(missionVehicle, new Vector3(LockupExtPos[RandomLocation].X, LockupExtPos[RandomLocation].Y, LockupExtPos[RandomLocation].Z), false, false, false, false);
            Entities.SetEntityHeading(missionVehicle, LockupExtPos[RandomLocation].H);
            Cameras.ResetGamplayCam();
            SetupLockupOutside2();
            Wait(1000);
            Screen.FadeIn(1000);
        }

        /// <summary>
        /// Draws the vehicle-value bar at the bottom right every frame it is called. For 500 ms
        /// after damage is charged (redTimer), it adds a red layer under the black background and
        /// draws the amount in red; otherwise the amount is white.
        /// </summary>
        public void DisplayVehicleValue()
        {
            if (Game.GameTime < redTimer)
            {
                HudHandler.drawSprite2("timerbars", "all_red_bg", 0.88f, 0.906f, 0.2f, 0.04f, 255, 255, 255, 130);
                HudHandler.drawSprite2("timerbars", "all_black_bg", 0.88f, 0.906f, 0.2f, 0.04f, 255, 255, 255, 130);
                HudHandler.drawText3(VehicleData.Name + "'s Value", 0.78f, 0.89f, 0.4f, 255, 255, 255, 2, 0f, 0.87f);
                Function.Call(Hash.BEGIN_TEXT_COMMAND_DISPLAY_TEXT, "STRING");
                // Shows the remaining value as Value minus DamagedValue with a thousands
                // separator. For example, 100000 − 12000 = 88000 is drawn as "$88,000".
                // VehicleDamageControl only calls this while the result is positive, so the
                // "#,###" pattern never hits zero, which would format as an empty string.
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
        /// Charges damage to the vehicle's value while the player has it. General damage is billed
        /// at most once per second, and each door and each tyre is billed the first time it breaks.
        /// Every charge also turns the value bar red for 500 ms.
        /// </summary>
        public void VehicleDamageControl()
        {
            // The bar is drawn only while some value remains. Once DamagedValue reaches Value,
            // FailControl ends the mission with the "lost its value" message.
            if (VehicleData.DamagedValue < VehicleData.Value)
            {
                DisplayVehicleValue();
            }
            // VehicleDamageTimer is a cooldown. Until GameTime passes it, none of the charges
            // below are applied, and the else branch handles hits that land during the cooldown.
            if (Game.GameTime > VehicleDamageTimer)
            {
                if (Entities.HasEntityBeenDamagedByAnyObject(missionVehicle) || Entities.HasEntityBeenDamagedByAnyPed(missionVehicle) || Entities.HasEntityBeenDamagedByAnyVehicle(missionVehicle))
                {
                    // A random penalty from GetRandomIntInRange(1000, 5000) is added for any hit
                    // by an object, ped or vehicle. The last-damage record is then cleared so the
                    // same hit is not seen again on the next frame, and the one-second cooldown
                    // starts.
                    VehicleData.DamagedValue += Maths.GetRandomIntInRange(1000, 5000);
                    Entities.ClearEntityLastDamageEntity(missionVehicle);
                    if (GTA5DEBUG.GTADEBUG) Notification.Show("Vehicle Damaged", false);
                    redTimer = Game.GameTime + 500;
                    VehicleDamageTimer = Game.GameTime + 1000;
                }

                // DoorsDamaged holds six flags, and each index is cast to VehicleDoorIndex, so
                // doors 0 to 5 are checked. Once a broken door has been charged, its flag stays
                // true so it is never charged again. Door charges do not start the cooldown.
                for(int i = 0; i < DoorsDamaged.Length; i++)
                {
                    if(DoorsDamaged[i] == false)
                    {
                        if (missionVehicle.Doors[(VehicleDoorIndex)i].IsBroken)
                        {
                            VehicleData.DamagedValue += Maths.GetRandomIntInRange(6000, 10000);
                            Entities.ClearEntityLastDamageEntity(missionVehicle);
                            if (GTA5DEBUG.GTADEBUG) Notification.Show("Door Damaged " + i, false);
                            redTimer = Game.GameTime + 500;
                            DoorsDamaged[i] = true;
                        }
                    }
                }

                // Each of the 48 TiresDamaged indices is passed as a wheel index to
                // IsVehicleTyreBurst. A burst tyre adds GetRandomIntInRange(6000, 8000) once and
                // is then flagged so it is not charged again.
                for(int i = 0; i < TiresDamaged.Length; i++)
                {
                    if(TiresDamaged[i] == false)
                    {
                        if(Vehicles.IsVehicleTyreBurst(missionVehicle, i, false))
                        {
                            VehicleData.DamagedValue += Maths.GetRandomIntInRange(6000, 8000);
                            Entities.ClearEntityLastDamageEntity(missionVehicle);
                            if(GTA5DEBUG.GTADEBUG) Notification.Show("Tire Damaged", false);
                            redTimer = Game.GameTime + 500;
                            TiresDamaged[i] = true;
                        }
                    }
                }
            }
            else
            {
                // During the cooldown, damage records are cleared without any charge, so hits
                // taken in that second are dropped instead of being billed once the timer runs
                // out.
                if(Entities.HasEntityBeenDamagedByAnyObject(missionVehicle) || Entities.HasEntityBeenDamagedByAnyPed(missionVehicle) || Entities.HasEntityBeenDamagedByAnyVehicle(missionVehicle))
                {
                    Entities.ClearEntityLastDamageEntity(missionVehicle);
                }
            }
        }
        /// <summary>
        /// Prepares the mission after the base class has started. It stores the selected vehicle
        /// data, sets the garage respawn point, clears and caps the wanted level, mutes wanted and
        /// flight music, turns off gang hassle and respawn stats, and starts the music.
        /// MissionCleanup reverses each of these settings.
        /// </summary>
        public override void StartMission()
        {
            base.StartMission();
            // VehicleData must be set here, before any stage runs, because almost every stage
            // reads its Name, Value or DamagedValue, and DamagedValue keeps adding up on this
            // object for the rest of the mission.
            VehicleData = BusinessComputer.SelectedVehicle;
            Respawn.playerSpawn = Respawn.SpawnHere(new Vector4(-1290.512f, -796.658f, 16.59339f, 132.5893f));
            Game.Player.WantedLevel = 0;
            // The cap of 0 takes effect through UpdateStats, which passes MaxWantedLevel to
            // Players.SetMaxWantedLevel. MissionCleanup puts it back to 5.
            MaxWantedLevel = 0;
            Audio.SetAudioFlag(AudioFlags.WantedMusicDisabled, true);
            Audio.SetAudioFlag(AudioFlags.DisableFlightMusic, true);
            GangHassle(false);
            Respawn.SetRespawnStat(false);
            // Starts one of three opening music events at random and then triggers the idle and
            // medium-intensity events right after it.
            switch (Maths.GetRandomIntInRange(0,3))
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
        /// The main state machine. Each case is one stage, and it advances by setting MissionCase
        /// for the next call. Cases 0 and 1 run once. The others wait until a distance,
        /// guard-count, hack or vehicle condition holds, and cases 6, 9 and 10 can block for
        /// seconds inside their transition.
        /// </summary>
        public override void UpdateMission()         
        {
            base.UpdateMission();
            switch (MissionCase)
            {
                // The blocking intro. It fades out, closes the computer, plays the garage-door
                // sound, waits 5 seconds in black, places the player outside the garage, fakes a
                // two-second run while fading in, and then shows the title shard and the contact's
                // briefing.
                case 0:
                    Screen.FadeOut(1000);
                    BusinessComputerScaleform.DrawComputerTimed(1000);
                    BusinessComputer.ExitComputer();
                    Function.Call(Hash.PLAY_SOUND_FRONTEND, -1, "Garage_Door_Close", "GTAO_Script_Doors_Faded_Screen_Sounds", true);
                    Wait(5000);
                    Players.SetPlayerPos(-1286.606f, -793.6342f, 16.59347f, 128.8591f);
                    Players.ResetPlayerInputGait();
                    // Simulated forward input for 2000 ms plus a forced run motion state, so the
                    // player comes out of the fade already running.
                    Players.SimulatePlayerInputGait(1f, 2000, 0f, true, false);
                    Peds.ForcePedMotionState(Game.Player.Character, Peds.MotionStates.motion_ped_run, false, 0, false);
                    Screen.FadeIn(1000);
                    Wait(1000);
                    // The shard is created, shown and released on the spot. Only a shard still
                    // referenced by missionShard at cleanup time would get Cleanup called on it.
                    missionShard = new MissionShard(false);
                    missionShard.Shard_In("VEHICLE IMPORT", "Import the " + VehicleData.Name + ".", 0, 0.3f);
                    missionShard = null;
                    HudHandler.ShowNotificationExtra("char_gooch", "char_gooch", "The Gooch", "", false, new string[] { "These little bitch ass IAA agents, they setup radar jammers so I couldn't find ", "our little vehicle... but I could find the jammers, so go and take care of ", "them for me."});
                    MissionCase = 1;
                    break;
                // Runs once. It builds all three jammer sites in order, then makes every radar
                // hackable with a flashing red blip before moving to the hacking stage.
                case 1:
                    SetupJammer1();
                    SetupJammer2();
                    SetupJammer3();
                    for (int i = 0; i < Radars.Count; i++)
                    {
                        if (Radars[i] != null)
                        {
                            Radars[i].CanHack = true;
                            // The radar blips flash every 500 ms for 7000 ms. SetRadarBlip may
                            // leave RadarBlip null, so the flash calls are guarded.
                            Radars[i].SetRadarBlip((BlipSprite)866, BlipColor.Red, "IAA Radar Jammer", 1.0f, false, BlipDisplayType.BothMapSelectable);
                            if (Radars[i].RadarBlip != null)
                            {
                                HudHandler.SetBlipFlashes(Radars[i].RadarBlip, true);
                                HudHandler.SetBlipFlashInterval(Radars[i].RadarBlip, 500);
                                HudHandler.SetBlipFlashTimer(Radars[i].RadarBlip, 7000);
                            }
                        }
                    }
                    HudHandler.FlashMinimapDisplay();
                    Audios.TRIGGER_MUSIC_EVENT("MP_MC_CMH_ADV_VEHICLE_CHASE");
                    MissionCase = 2;
                    break;
                // The hacking stage. It updates the radars every frame and shows the subtitle.
                // Once all three report Hacked, it picks the lockup and advances.
                case 2:
                    if(MissionHelpPlayed == false)
                    {
                        // MissionHelpWait is fixed when the object is constructed, as GameTime +
                        // 27000. The delay is therefore counted from construction, not from
                        // entering this case. If construction happened at GameTime 100000, the
                        // help text shows on the first frame after 127000 and is then marked as
                        // played.
                        if(Game.GameTime > MissionHelpWait)
                        {
                            // GetTextBlip(866) is given a "" fallback with ??, so a null result
                            // still gives a string to colour.
                            HudHandler.DisplayHelpTextExtra(0, false, true, 7000, new string[] { "Hack and Disable the Radar Jammers " + HudHandler.GetTextColor(HudHandler.GetTextBlip(866) ?? "", "~HUD_COLOUR_RED~", "~HUD_COLOUR_WHITE~") + " so the gooch may find ", 
                                                                                                 "where the " + VehicleData.Name + " is being held." });
                            MissionHelpPlayed = true;
                        }
                    }
                    CheckRadars();
                    HudHandler.ShowSubtitle("Hack the ~r~IAA Radar Jammers.~w~", 2500, true);
                    if (AreRadarsHacked())
                    {
                        // This roll picks the lockup, separately from the jammer sites. Every
                        // later stage indexes LockupPos, LockupAlarmPos, LockupExtPos and
                        // LockupRespawns with this value, so it must not change again before the
                        // mission ends.
                        RandomLocation = Maths.GetRandomIntInRange(0,3);
                        HudHandler.ShowNotificationExtra("char_gooch", "char_gooch", "The Gooch", "", false, new string[] { "GOT IT! It's at some IAA storage lockup near " + HudHandler.GetStreetName(LockupPos[RandomLocation]) + ".", });
                        Audios.TRIGGER_MUSIC_EVENT("MP_MC_CMH_ADV_ACTION");
                        MissionCase = 3;
                    }
                    break;
                // Travel to the lockup. The first frame only creates the blip. Later frames check
                // distance, and within 300 units the blip is cleared, the jammer sites are torn
                // down and the exterior guards spawn.
                case 3:
                    // The radars still exist until SetupLockupOutside1 disposes them, so they keep
                    // getting updates during the drive.
                    CheckRadars();
                    if (missionBlip == null)
                    {
                        missionBlip = HudHandler.CreateMissionBlip(LockupPos[RandomLocation], BlipSprite.Standard, (BlipColor)66);
                    }
                    else
                    {
                        HudHandler.ShowSubtitle("Go to the ~y~Storage Lockup.~w~", 2500, true);
                        if (Game.Player.Character.Position.DistanceTo(missionBlip.Position) < 300f)
                        {
                            missionBlip.Delete();
                            missionBlip = null;
                            HudHandler.CLEAR_GPS_ROUTE();
                            SetupLockupOutside1();
                            Audios.TRIGGER_MUSIC_EVENT("MP_MC_CMH_ADV_SUSPENSE");
                            MissionCase = 4;
                        }
                    }
                    break;
                // The approach. Within 50 units the player arrives quietly and no alarm starts. If
                // any guard is dead or fighting the player first, the alarm starts at once and the
                // music changes. Both paths lead to case 5.
                case 4:
                    if (missionBlip == null)
                    {
                        missionBlip = HudHandler.CreateMissionBlip(LockupPos[RandomLocation], BlipSprite.Standard, (BlipColor)66);
                    }
                    else
                    {
                        HudHandler.ShowSubtitle("Go to the ~y~Storage Lockup.~w~", 2500, true);
                        if (Game.Player.Character.Position.DistanceTo(missionBlip.Position) < 50f)
                        {
                            missionBlip.Delete();
                            missionBlip = null;
                            HudHandler.CLEAR_GPS_ROUTE();
                            Audios.TRIGGER_MUSIC_EVENT("FIXER_VEHICLE_ACTION");
                            MissionCase = 5;
                        }
                        else
                        {
                            // Walks a copy of Guards and stops at the first guard that is dead or
                            // in combat with the player. One such guard is enough to raise the
                            // alarm.
                            if(Guards.Count > 0)
                            {
                                foreach(Ped ped in Guards.ToList())
                                {
                                    if(ped != null)
                                    {
                                        if(ped.IsDead || ped.IsInCombatAgainst(Game.Player.Character))
                                        {
                                            missionBlip.Delete();
                                            missionBlip = null;
                                            HudHandler.CLEAR_GPS_ROUTE();
                                            // Any earlier alarm is released first, so
                                            // TriggerAlarmOutside sees AlarmSID as -1 and starts a
                                            // fresh klaxon at this lockup.
                                            ClearAlarm();
                                            TriggerAlarmOutside();
                                            Audios.TRIGGER_MUSIC_EVENT("HEI4_FIN_VEHICLE_CHASE");
                                            MissionCase = 5;
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                    }
                    break;
                // Clear the guards. Any dead or fighting guard starts the alarm, which also covers
                // the quiet arrival from case 4 once shooting begins. TriggerAlarmOutside does
                // nothing while an alarm is already playing, so repeated calls are harmless.
                case 5:
                    HudHandler.ShowSubtitle("Take out the ~r~Guards.~w~", 2500, true);
                    if(Guards.Count > 0)
                    {
                        foreach(Ped ped in Guards.ToList())
                        {
                            if (ped != null)
                            {
                                if (ped.IsDead || ped.IsInCombatAgainst(Game.Player.Character))
                                {
                                    TriggerAlarmOutside();
                                }
                            }
                        }
                    }
                    // Waits for Guards to become empty. In this class the only per-frame call that
                    // receives the list is Peds.CheckPedsList in UpdateStats.
                    if(Guards.Count == 0)
                    {
                        Audios.TRIGGER_MUSIC_EVENT("MP_MC_CMH_ADV_SUSPENSE");
                        MissionCase = 6;
                    }
                    break;
                // Enter the lockup door. A smaller blip and a yellow marker mark the door, and the
                // player has to stand within 1.5 units of the blip to trigger entry.
                case 6:
                    if (missionBlip == null)
                    {
                        missionBlip = HudHandler.CreateMissionBlip(LockupPos[RandomLocation], BlipSprite.Standard, (BlipColor)66);
                        missionBlip.Scale = 0.7f;
                        HudHandler.CLEAR_GPS_ROUTE();
                    }
                    else
                    {
                        HudHandler.ShowSubtitle("Enter the ~y~Storage Lockup.~w~", 2500, true);
                        HudHandler.DrawMissionMarker(LockupPos[RandomLocation], 10f, new Vector3(0.5f, 0.5f, 0.5f), Color.Yellow);
                        if (Game.Player.Character.Position.DistanceTo(missionBlip.Position) < 1.5f)
                        {
                            missionBlip.Delete();
                            missionBlip = null;
                            HudHandler.CLEAR_GPS_ROUTE();
                            // The interior is filled before the blocking cutscene, so the guards
                            // and vehicle are in place when the player is teleported in. The alarm
                            // is then moved from the exterior position to the interior.
                            SetupLockupInside();
                            EnterLockup();
                            ClearAlarm();
                            TriggerAlarmInside();
                            Audios.TRIGGER_MUSIC_EVENT("MP_MC_CMH_ADV_VEHICLE_CHASE");
                            MissionCase = 7;
                        }
                    }
                    break;
                // The interior fight. When Guards is empty, the vehicle's blip is shown with a
                // fast flash (every 250 ms for 4000 ms), the vehicle can be broken into, and the
                // mission moves on to the theft.
                case 7:
                    HudHandler.ShowSubtitle("Take out the ~r~Guards.~w~", 2500, true);
                    if (Guards.Count == 0)
                    {
                        if (missionVehicle != null)
                        {
                            if(missionVehicle.AttachedBlip != null)
                            {
                                missionVehicle.AttachedBlip.Alpha = 255;
                                HudHandler.SetBlipFlashes(missionVehicle.AttachedBlip, true);
                                HudHandler.SetBlipFlashInterval(missionVehicle.AttachedBlip, 250);
                                HudHandler.SetBlipFlashTimer(missionVehicle.AttachedBlip, 4000);
                                HudHandler.FlashMinimapDisplay();
                            }
                            // CanBeBrokenInto lets the player get into the vehicle that has been
                            // Locked since SetupLockupInside.
                            missionVehicle.LockStatus = VehicleLockStatus.CanBeBrokenInto;
                        }
                        HudHandler.ShowNotificationExtra("char_gooch", "char_gooch", "The Gooch", "", false, new string[] { "POV: You work for the IAA and suck at your job. ",
                                                                                                                            "That'll teach them to stop taking my sandwhiches."}
                        );
                        Audios.TRIGGER_MUSIC_EVENT("MP_MC_CMH_ADV_AIRBORNE");
                        MissionCase = 8;
                    }
                    break;
                // Waits until the player is in the target vehicle.
                case 8:
                    HudHandler.ShowSubtitle("Steal the ~b~" + VehicleData.Name + ".~w~", 2500, true);
                    if (missionVehicle != null && Game.Player.Character.CurrentVehicle == missionVehicle)
                    {
                        Notification.Show("You collected the " + VehicleData.Name + ".");
                        HudHandler.ShowNotificationExtra("char_gooch", "char_gooch", "The Gooch", "", false, new string[] { "Bring'er back here so we can get them delicious PRO. FITS." }
                        );
                        // Clears any damage recorded before the player got in, so the first
                        // VehicleDamageControl call in case 9 does not charge for it.
                        Entities.ClearEntityLastDamageEntity(missionVehicle);
                        MissionCase = 9;
                    }
                    break;
                // Drive out of the lockup. Damage is charged every frame here. While the player
                // drives, the vehicle blip is hidden and an exit marker and blip are shown; on
                // foot, the exit blip is removed and the vehicle blip shown again.
                case 9:
                    if (missionVehicle != null)
                    {
                        VehicleDamageControl();
                        if (Game.Player.Character.CurrentVehicle == missionVehicle)
                        {
                            // TRIGGER_MUSIC_EVENT returns a bool. The event is triggered every
                            // frame while driving, and if a call returns false it is issued a
                            // second time in the same frame.
                            if(Audios.TRIGGER_MUSIC_EVENT("FIXER_MED_INTENSITY") == false) Audios.TRIGGER_MUSIC_EVENT("FIXER_MED_INTENSITY");
                            HudHandler.ShowSubtitle("Exit the ~y~Storage Lockup.~w~", 2500, true);
                            if (missionVehicle.AttachedBlip != null) missionVehicle.AttachedBlip.Alpha = 0;
                            // The marker is drawn one unit lower than the blip and the distance
                            // check point, so it sits near the floor.
                            HudHandler.DrawMissionMarker(new Vector3(1204.113f, -2268.294f, -48.16702f), 30f, new Vector3(1.5f, 1.5f, 0.5f), Color.Yellow);
                            if (missionBlip == null)
                            {
                                missionBlip = HudHandler.CreateMissionBlip(new Vector3(1204.113f, -2268.294f, -47.16702f), BlipSprite.Standard, (BlipColor)66);
                                missionBlip.Scale = 0.7f;
                                HudHandler.CLEAR_GPS_ROUTE();
                            }
                            // Within 3 units of the exit point, ExitLockup puts the vehicle and
                            // player outside, and the alarm is moved back to the lockup's exterior
                            // position.
                            if(Game.Player.Character.CurrentVehicle.Position.DistanceTo(new Vector3(1204.113f, -2268.294f, -47.16702f)) < 3f)
                            {
                                if(missionBlip != null)
                                {
                                    missionBlip.Delete();
                                    missionBlip = null;
                                    HudHandler.CLEAR_GPS_ROUTE();
                                }
                                ExitLockup();
                                ClearAlarm();
                                TriggerAlarmOutside();
                                MissionCase = 10;
                            }
                        }
                        else
                        {
                            // The player is on foot. The exit blip is removed, and the vehicle
                            // blip is made visible again so the player can find the car.
                            if(Audios.TRIGGER_MUSIC_EVENT("FIXER_VEHICLE_ACTION") == false) Audios.TRIGGER_MUSIC_EVENT("FIXER_VEHICLE_ACTION");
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
                // Deliver to the garage. The driving and on-foot handling mirror case 9, with a
                // garage blip and marker instead of the exit. Within 3 units, the payout is worked
                // out and paid and the mission ends as complete.
                case 10:
                    if (missionVehicle != null)
                    {
                        VehicleDamageControl();
                        if (Game.Player.Character.CurrentVehicle == missionVehicle)
                        {
                            if (Audios.TRIGGER_MUSIC_EVENT("FIXER_MED_INTENSITY") == false) Audios.TRIGGER_MUSIC_EVENT("FIXER_MED_INTENSITY");
                            HudHandler.ShowSubtitle("Deliver the ~b~" + VehicleData.Name + "~w~ to the ~y~Gooch Garage.~w~", 2500, true);
                            if (missionVehicle.AttachedBlip != null) missionVehicle.AttachedBlip.Alpha = 0;
                            HudHandler.DrawMissionMarker(new Vector3(-1286.902f, -793.8145f, 16.59329f), 30f, new Vector3(2.5f, 2.5f, 0.5f), Color.Yellow);
                            if (missionBlip == null)
                            {
                                missionBlip = HudHandler.CreateMissionBlip(new Vector3(-1286.902f, -793.8145f, 17.59329f), (BlipSprite)830, (BlipColor)66);
                                missionBlip.Name = "The Gooch Garage";
                            }
                            // The check point is one unit above the marker, at the same spot as
                            // the garage blip.
                            if (Game.Player.Character.CurrentVehicle.Position.DistanceTo(new Vector3(-1286.902f, -793.8145f, 17.59329f)) < 3f)
                            {
                                Audios.Stop_Music_Event();
                                if (missionBlip != null)
                                {
                                    missionBlip.Delete();
                                    missionBlip = null;
                                    HudHandler.CLEAR_GPS_ROUTE();
                                }
                                // Made invincible at the drop-off so that nothing during the
                                // handover can destroy it or trigger a fail in FailControl.
                                missionVehicle.IsInvincible = true;
                                if (Game.Player.Character.CurrentVehicle != null)
                                {
                                    // Blocks player input for 2 seconds, tells the player to leave
                                    // the vehicle, waits 1 second, and then gives control back.
                                    Players.SetPlayerControl(false, Players.PlayerControlFlags.BlockInput);
                                    Wait(2000);
                                    Game.Player.Character.Task.LeaveVehicle();
                                    Wait(1000);
                                    Players.SetPlayerControl(true, Players.PlayerControlFlags.BlockInput);
                                }
                                // Locked again so the player cannot get back in after the
                                // handover.
                                missionVehicle.LockStatus = VehicleLockStatus.Locked;
                                int totalCut = VehicleData.Value;
                                // Each share is worked out in double and rounded with Math.Round,
                                // which rounds halves to even by default. For a Value of 12345,
                                // 25% is 3086.25 and becomes 3086, while 50% is 6172.5 and becomes
                                // 6172.
                                int garageCut = (int)Math.Round((25 * VehicleData.Value) / 100.0);
                                int vivianCut = (int)Math.Round((25 * VehicleData.Value) / 100.0);
                                int ownerCut = (int)Math.Round((50 * VehicleData.Value) / 100.0);

                                totalCut -= garageCut;
                                totalCut -= vivianCut;
                                totalCut -= ownerCut;

                                // The player is paid half the value minus the accumulated damage.
                                // With Value 200000 and DamagedValue 15000, ownerCut is 100000 and
                                // finalCut is 85000.
                                int finalCut = ownerCut - VehicleData.DamagedValue;

                                // The summary wall shows finalCut as the final take and breaks it
                                // down as Value, two 25% deductions, vehicle damage and the
                                // player's cut.
                                MissionShardWall mshardwall = new MissionShardWall("~w~Vehicle Sold~w~", VehicleData.Name ?? "", 1000, 100, 0, 4, 0, 13000, true, "Your Final Take", "$" + finalCut.ToString("#,###"));
                                mshardwall.AddShardChunk("Value", "$" + VehicleData.Value.ToString("#,###"));
                                mshardwall.AddShardChunk("Vivian's Cut", "-$" + garageCut.ToString("#,###"));
                                mshardwall.AddShardChunk("Gooch's Cut", "-$" + vivianCut.ToString("#,###"));
                                // The "#,###" pattern formats zero as an empty string, so
                                // undamaged vehicles get the raw integer and the line reads "-$0".
                                if (VehicleData.DamagedValue == 0)
                                {
                                    mshardwall.AddShardChunk("Vehicle Damage", "-$" + VehicleData.DamagedValue);
                                }
                                else
                                {
                                    mshardwall.AddShardChunk("Vehicle Damage", "-$" + VehicleData.DamagedValue.ToString("#,###"));
                                }
                                // This line shows ownerCut before the damage deduction; the final
                                // take header above already includes the deduction.
                                mshardwall.AddShardChunk(Game.Player.Name + "'s Cut", "$" + ownerCut.ToString("#,###"));
                                mshardwall.DisplayShardWall();
                                // Fades to black, loads the garage interior, places the player
                                // inside and waits 4 seconds before fading in with another
                                // simulated two-second run.
                                Screen.FadeOut(1000);
                                Wait(1000);
                                GarageBusinessInterior.LoadGarageInterior();
                                Players.SetPlayerPos(1211.244f, -3252.333f, -49.99777f, 87.21058f);
                                Wait(4000);
                                Screen.FadeIn(1000);
                                Players.ResetPlayerInputGait();
                                Players.SimulatePlayerInputGait(1f, 2000, 0f, true, false);
                                Peds.ForcePedMotionState(Game.Player.Character, Peds.MotionStates.motion_ped_run, false, 0, false);
                                if (GTA5DEBUG.GTADEBUG) Notification.Show("$" + finalCut.ToString("#,###"));
                                // The money is credited only after the fade-in, and
                                // EndMission(true) then runs MissionCleanup, which deletes the
                                // delivered vehicle.
                                Game.Player.Money += finalCut;
                                EndMission(true);
                            }
                        }
                        else
                        {
                            if (Audios.TRIGGER_MUSIC_EVENT("FIXER_VEHICLE_ACTION") == false) Audios.TRIGGER_MUSIC_EVENT("FIXER_VEHICLE_ACTION");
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
            }
        }

        /// <summary>
        /// Per-frame upkeep that runs apart from the stage logic. It updates the respawn point and
        /// the fail checks, then reapplies the wanted cap and the density multipliers through
        /// setters that only affect the current frame, and gives Guards to Peds.CheckPedsList.
        /// </summary>
        public override void UpdateStats()
        {
            base.UpdateStats();
            SpawnControl();
            FailControl();
            // MaxWantedLevel is 0 from StartMission onward, and the ThisFrame density setters have
            // to be called again every frame to stay in effect.
            Players.SetMaxWantedLevel(MaxWantedLevel);
            Peds.SetPedDensityMultiplierThisFrame(PedDensityMultiplier);
            Vehicles.SetVehicleDensityMultiplierThisFrame(VehicleDensityMultiplier);
            Vehicles.SetRandomVehicleDensityMultiplierThisFrame(RandomVehicleDensityMultiplier);
            Vehicles.SetParkedVehicleDensityMultiplierThisFrame(ParkedVehicleDensityMultiplier);
            Vehicles.SetAmbientVehicleRangeMultiplierThisFrame(AmbientVehicleDensityMultiplier);
            Peds.CheckPedsList(Guards);
        }

        /// <summary>
        /// Moves the respawn point to fit the current stage: the garage before setup, near the
        /// player while hacking, a lockup-specific point around the lockup, a fixed interior point
        /// inside, and near the vehicle during delivery.
        /// </summary>
        public void SpawnControl()
        {
            switch(MissionCase)
            {
                case 0:
                    Respawn.playerSpawn = Respawn.SpawnHere(new Vector4(-1290.512f, -796.658f, 16.59339f, 132.5893f));
                    break;
                case 1:
                case 2:
                    // A random point within 20 units of the player, with Z taken from the ground
                    // height at that X and Y and a heading of 0.
                    Vector3 spawnpos = Game.Player.Character.Position.Around(20f);
                    Respawn.playerSpawn = Respawn.SpawnHere(new Vector4(spawnpos.X, spawnpos.Y, World.GetGroundHeight(new Vector2(spawnpos.X, spawnpos.Y)), 0f));
                    break;
                case 3:
                case 4:
                case 5:
                case 6:
                    // Picks one of the respawn points stored for the chosen lockup. With two
                    // points per lockup, GetRandomIntInRange(0, 2) gives index 0 or 1.
                    Respawn.playerSpawn = Respawn.SpawnHere(LockupRespawns[RandomLocation][Maths.GetRandomIntInRange(0, LockupRespawns[RandomLocation].Count)]);
                    break;
                case 7:
                case 8:
                case 9:
                    Respawn.playerSpawn = Respawn.SpawnHere(new Vector4(1204.298f, -2298.254f, -48.90986f, 354.150177f));
                    break;
                case 10:
                    // Near the vehicle when it exists, facing the vehicle's heading; otherwise
                    // near the player with heading 0.
                    if(missionVehicle != null)
                    {
                        Vector3 spawnpos2 = missionVehicle.Position.Around(20f);
                        Respawn.playerSpawn = Respawn.SpawnHere(new Vector4(spawnpos2.X, spawnpos2.Y, World.GetGroundHeight(new Vector2(spawnpos2.X, spawnpos2.Y)), missionVehicle.Heading));
                    }
                    else
                    {
                        Vector3 spawnpos2 = Game.Player.Character.Position.Around(20f);
                        Respawn.playerSpawn = Respawn.SpawnHere(new Vector4(spawnpos2.X, spawnpos2.Y, World.GetGroundHeight(new Vector2(spawnpos2.X, spawnpos2.Y)), 0f));
                    }
                    break;
            }
        }
        /// <summary>
        /// Fails the mission from case 6 onward if the target vehicle is destroyed or undriveable
        /// or its value is used up. An empty message means no failure, so nothing happens on frames
        /// when no check fires.
        /// </summary>
        public void FailControl()
        {
            string _failMessage = "";
            switch (MissionCase)
            {
                case 6:
                case 7:
                case 8:
                case 9:
                case 10:
                    if(missionVehicle != null)
                    {
                        // Any one of these is enough: the vehicle is dead, either driveable check
                        // returns false, or engine health is 0 or below. Before case 6, or while
                        // missionVehicle is null, no check runs.
                        if (missionVehicle.IsDead || Vehicles.IsVehicleDriveable(missionVehicle, true) == false || Vehicles.IsVehicleDriveable(missionVehicle, false) == false || Vehicles.GetVehicleEngineHealth(missionVehicle) <= 0)
                        {
                            _failMessage = "The " + VehicleData.Name + " was Destroyed.";
                        }
                        // Checked after the destroyed test, so when both hold, the value message
                        // replaces the destroyed message.
                        if(VehicleData.DamagedValue >= VehicleData.Value)
                        {
                            _failMessage = "The " + VehicleData.Name + " lost it's value.";
                        }
                    }
                    break;
            }
            // On failure, the route blip is removed, the music stops, a failure shard shows the
            // message, and the mission ends behind a fade.
            if(_failMessage != "")
            {
                if(missionBlip != null)
                {
                    missionBlip.Delete();
                    missionBlip = null;
                    HudHandler.CLEAR_GPS_ROUTE();
                }
                Audios.Stop_Music_Event();
                missionShard = new MissionShard(false);
                missionShard.Shard_In("VEHICLE IMPORT FAILED", _failMessage, 0, 0.3f);
                missionShard = null;

                Screen.FadeOut(1000);
                Wait(1000);
                // Failed is set before EndMission so the base class can see it once EndMission
                // runs.
                Failed = true;
                EndMission(true);
                Wait(1000);
                Screen.FadeIn(1000);
            }
        }
        /// <summary>
        /// Cleanup runs before Complete is stored and before the base EndMission, so every entity,
        /// sound and setting is released even if the base class fails or unloads the mission.
        /// </summary>
        public override void EndMission(bool complete)
        {
            MissionCleanup();
            Complete = complete;
            base.EndMission(complete);
        }
        /// <summary>
        /// Passes the delay to Script.Wait, which pauses this script for the given milliseconds; 0
        /// waits a single frame. The blocking loops and fades in this class all go through it.
        /// </summary>
        public void Wait(int waitTime)
        {
            Script.Wait(waitTime);
        }
        /// <summary>
        /// Restores what StartMission and the stages changed: the wanted cap, gang hassle, respawn
        /// stats, audio flags and the alarm audio bank. It deletes every spawned radar, guard,
        /// prop, car, the target vehicle, the scene, the alarm, the blip and the cameras, and
        /// cleans up any shard, cutscene or audio still referenced. Each step checks its own
        /// sentinel, so cleanup can run at any stage.
        /// </summary>
        public void MissionCleanup()
        {
            MaxWantedLevel = 5;
            GangHassle(true);
            Respawn.SetRespawnStat(true);
            Audio.SetAudioFlag(AudioFlags.WantedMusicDisabled, false);
            Audio.SetAudioFlag(AudioFlags.DisableFlightMusic, false);
            Audios.ReleaseNamedScriptAudioBank("SCRIPT/ALARM_KLAXON_04");
            ClearRadarsList();
            Peds.DeletePedsList(Guards);
            Objects.DeletePropsList(Scenery);
            Vehicles.DeleteVehsList(SceneCars);
            if (missionVehicle != null)
            {
                missionVehicle.Delete();
                missionVehicle = null;
            }
            // AnimID is zeroed after each cutscene, so this only runs if cleanup happens while a
            // scene id is still held.
            if (AnimID != 0)
            {
                Peds.TakeOwnershipOfSynchronizedScene(AnimID);
                AnimID = 0;
            }
            if (AlarmSID != -1)
            {
                Audios.StopSound(AlarmSID);
                Audios.ReleaseSoundId(AlarmSID);
                AlarmSID = -1;
            }
            if(missionBlip != null)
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
            // Refreshes the business computer's car list after the mission ends.
            BusinessComputer.RefreshCarList();
        }
        /// <summary>
        /// The current stage read by UpdateMission, SpawnControl and FailControl. It starts at 0,
        /// and only UpdateMission changes it.
        /// </summary>
        public int MissionCase = 0;
        /// <summary>
        /// The synchronized scene id. Zero means none is held, which is the value EnterLockup and
        /// MissionCleanup both test and set.
        /// </summary>
        public int AnimID = 0;
        /// <summary>
        /// Rolled once at construction, then rolled again by each SetupJammer call and finally in
        /// case 2. All lockup lookups use the value from case 2, which must be 0, 1 or 2 to index
        /// the three-entry tables below.
        /// </summary>
        public int RandomLocation = Maths.GetRandomIntInRange(0, 3);

        /// <summary>
        /// Creates a relationship group named "aiteam" when the object is constructed and keeps its
        /// hash. Every guard is put in this group, and it is set to hate the player group.
        /// </summary>
        public int AiTeam = World.AddRelationshipGroup("aiteam").Hash;
        /// <summary>
        /// The hash of "PLAYER", computed with the GET_HASH_KEY native and used as the player's
        /// relationship group in the hate settings.
        /// </summary>
        public int playersTeam = Function.Call<int>(Hash.GET_HASH_KEY, "PLAYER");

        /// <summary>
        /// Guards, Scenery and SceneCars are the shared entity lists that every setup method adds
        /// to. The Delete*List helpers and MissionCleanup empty them, and the guard count drives
        /// the fight stages.
        /// </summary>
        public List<Ped> Guards = new List<Ped>();
        public List<Prop> Scenery = new List<Prop>();
        public List<Vehicle> SceneCars = new List<Vehicle>();

        public VehicleComputerData VehicleData = null;

        public MissionShard missionShard = null;
        public MissionShardWall missionShardWall = null;
        public CutsceneCreation missionCutscene = null;
        public SoundPlayerEx missionAudio = null;

        /// <summary>
        /// The jammers built by the SetupJammer methods. The list is updated every frame in cases 2
        /// and 3, counted by AreRadarsHacked and disposed by ClearRadarsList.
        /// </summary>
        public List<IAARadar> Radars = new List<IAARadar>();

        /// <summary>
        /// One entry per lockup, indexed by RandomLocation. It is used for the approach and door
        /// blips, the door marker, the street name in the briefing and the player's start point in
        /// EnterLockup. Its order must match the switch cases in the lockup setups and in
        /// EnterLockup.
        /// </summary>
        public List<Vector3> LockupPos = new List<Vector3>() { new Vector3(714.092407f, -716.891724f, 25.130960f), new Vector3(116.394272f, -1088.922729f, 28.232470f), new Vector3(-665.130981f, 165.371613f, 58.355370f) };
        /// <summary>
        /// Where the exterior klaxon plays for each lockup, in the same index order as LockupPos.
        /// </summary>
        public List<Vector3> LockupAlarmPos = new List<Vector3>() { new Vector3(711.265808f, -705.571228f, 28.140150f), new Vector3(119.839417f, -1097.645020f, 30.309080f), new Vector3(-674.194092f, 171.274307f, 60.690590f) };
        /// <summary>
        /// Where ExitLockup puts the vehicle outside each lockup. The fourth component is read as
        /// .H and applied as the heading.
        /// </summary>
        public List<Vector4> LockupExtPos = new List<Vector4>() { new Vector4(690.421204f, -720.38385f, 25.411170f, 181.230911f), new Vector4(132.309998f, -1080.026978f, 28.782720f, 3.038616f), new Vector4(-660.804993f, 155.970108f, 58.238411f, 271.490082f) };
        /// <summary>
        /// Respawn points per lockup, keyed 0 to 2 like RandomLocation. SpawnControl picks one at
        /// random from the list for the chosen lockup, so each list must stay non-empty.
        /// </summary>
        public Dictionary<int, List<Vector4>> LockupRespawns = new Dictionary<int, List<Vector4>>()
        {
            //First Lockup Respawns
            [0] = new List<Vector4>()
            {
                new Vector4(717.021606f, -779.404053f, 23.660709f, 316.637604f),
                new Vector4(726.811035f, -672.498352f, 26.727230f, 141.225998f)
            },
            [1] = new List<Vector4>()
            {
                new Vector4(90.344086f, -1087.117188f, 28.285370f, 337.453369f),
                new Vector4(151.732300f, -1052.629028f, 28.218279f, 154.982697f)
            },
            [2] = new List<Vector4>()
            {
                new Vector4(-680.150818f, 190.538513f, 73.323959f, 295.198578f),
                new Vector4(-682.124451f, 137.829895f, 55.704399f, 283.604095f)
            }
        };

        /// <summary>
        /// The sound id of the active alarm. -1 means none, and ClearAlarm and MissionCleanup both
        /// reset it to -1 after stopping and releasing the sound.
        /// </summary>
        public int AlarmSID = -1;

        public bool MissionHelpPlayed = false;
        /// <summary>
        /// Fixed when the object is constructed, so the hacking help text appears 27 seconds after
        /// construction, or at once if case 2 is reached later than that.
        /// </summary>
        public int MissionHelpWait = Game.GameTime + 27000;

        /// <summary>
        /// Read once at construction and read again in SetupLockupInside before its entity set is
        /// changed.
        /// </summary>
        public uint LockupIntID = Interiors.GetInteriorFromCoords(new Vector3(1220f, -2280f, -50f));
        /// <summary>
        /// The GameTime until which DisplayVehicleValue draws the red layer. Each damage charge
        /// sets it 500 ms ahead.
        /// </summary>
        public int redTimer = 0;
        /// <summary>
        /// The GameTime before which general damage is not charged. Only the general-damage branch
        /// sets it, to one second ahead.
        /// </summary>
        public int VehicleDamageTimer = 0;
        /// <summary>
        /// One flag per door index 0 to 5. A flag turns true once that door has been charged, so
        /// each door is billed at most once.
        /// </summary>
        public bool[] DoorsDamaged = new bool[6];
        /// <summary>
        /// One flag per tyre index passed to IsVehicleTyreBurst. With 48 entries, every index from
        /// 0 to 47 is checked, and each burst tyre is billed once.
        /// </summary>
        public bool[] TiresDamaged = new bool[48];
    }
}
