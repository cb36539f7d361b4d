/*
 * Runs one vehicle-theft mission as a frame-driven state machine. StartMission sets up wanted
 * level, respawn and music, then UpdateMission moves MissionCase from 0 to 7 while UpdateStats
 * runs respawn and fail checks beside it every frame. The player goes to one of six randomly
 * chosen arcade entrances and enters a shared basement built from an XML scene. There the player
 * plants and detonates a bomb in a long scripted cutscene, then steals the target vehicle and
 * drives it back, and damage taken on the way is priced into VehicleData.DamagedValue and taken
 * off the payout. Helpers that call Wait block the current update until their sequence ends, and
 * MissionCleanup, reached through EndMission on success or failure, removes the entities, cameras,
 * sounds and interior changes the mission made.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using CruelMasterMC.Common.CAudio;
using CruelMasterMC.Common.CCamera;
using CruelMasterMC.Common.CCutscene;
using CruelMasterMC.Common.CGraphic;
using CruelMasterMC.Common.CInterior;
using CruelMasterMC.Common.CPed;
using CruelMasterMC.Common.CPlayer;
using CruelMasterMC.Common.CTask;
using CruelMasterMC.Common.CWeapon;
using CruelMasterMC.Common.XmlClasses;
using GTA;
using GTA.Math;
using GTA.Native;
using GTA.UI;
using CAudio = CruelMasterMC.Common.CAudio;
using CEntity = CruelMasterMC.Common.CEntity;
using CFire = CruelMasterMC.Common.CFire;
using CGraphic = CruelMasterMC.Common.CGraphic;
using CMath = CruelMasterMC.Common.CMath;
using CPed = CruelMasterMC.Common.CPed;
using CPlayer = CruelMasterMC.Common.CPlayer;
using CVehicle = CruelMasterMC.Common.CVehicle;
using Vector4 = CruelMasterMC.Common.CMath.Vector4;

using static CruelMasterMC.Common.CDEBUG.GTA5DEBUG;
using static TheGoochGarage.GarageBusiness.GarageBusinessInterior;
using Control = GTA.Control;

namespace TheGoochGarage.GarageBusiness.Missions
{
    /// <summary>
    /// Mission subclass whose fields carry all state between frames. Most entity fields start null
    /// and are filled by the stage that spawns them, and MissionCleanup deletes and nulls whichever
    /// are still set when the mission ends.
    /// </summary>
    public class BusinessMission09 : Mission
    {
        /// <summary>
        /// Current stage of UpdateMission, from 0 to 7. SpawnControl and FailControl also switch on
        /// it, so a new stage needs matching respawn and fail entries there as well.
        /// </summary>
        public int MissionCase = 0;
        /// <summary>
        /// Handle of the synchronized scene in use, with 0 meaning none. EnterArcade resets it
        /// after taking the scene back, and MissionCleanup only takes ownership when it is
        /// non-zero.
        /// </summary>
        public int AnimID = 0;
        /// <summary>
        /// Chooses the arcade for this run once, when the object is built. It indexes ArcadeLocs,
        /// ArcadeRespawns and ArcadeAlarmLocs and selects the case in the entrance, camera and exit
        /// switches, which handle the values 0 to 5.
        /// </summary>
        public int RandomLocation = CMath.Maths.GetRandomIntInRange(0, 6);
        /// <summary>
        /// Single route blip shared by the stages. Each stage creates it when it is null and, on
        /// leaving, deletes it and clears the GPS route.
        /// </summary>
        public Blip missionBlip = null;
        /// <summary>
        /// Relationship group for the basement crew. SetupArcade makes it and the player group hate
        /// each other in both directions.
        /// </summary>
        public int AiTeam = World.AddRelationshipGroup("aiteam").Hash;
        /// <summary>
        /// Hash of the PLAYER relationship group name, used as the other side of the crew's hate
        /// relations.
        /// </summary>
        public int playersTeam = Function.Call<int>(Hash.GET_HASH_KEY, "PLAYER");
        /// <summary>
        /// Target vehicle. SetupArcade spawns it locked in the basement, the cutscene makes it
        /// breakable, ExitArcade moves it to the street and MissionCleanup deletes it.
        /// </summary>
        public Vehicle missionVehicle = null;
        /// <summary>
        /// Record of the vehicle picked on the business computer. Its Name, Value and DamagedValue
        /// feed the subtitles, the value display, the fail check and the payout.
        /// </summary>
        public VehicleComputerData VehicleData = null;
        /// <summary>
        /// Two cutscene cameras reused for every shot; each shot sets both and then blends from the
        /// first to the second.
        /// </summary>
        public Camera CutsceneCam = null;
        public Camera CutsceneCam2 = null;
        /// <summary>
        /// Prop that closes off the breachable wall until the detonation deletes it.
        /// </summary>
        public Prop WallBlock = null;
        public Prop WallBlock2 = null;
        public MissionShard missionShard = null;
        public MissionShardWall missionShardWall = null;
        public CutsceneCreation missionCutscene = null;
        public CruelMasterMC.Common.CAudio.SoundPlayerEx missionAudio = null;
        /// <summary>
        /// Animation dictionaries loaded before the cutscenes that use them: stealth door entry,
        /// bomb plant, phone use and explosion reaction.
        /// </summary>
        public const string StealthEnterAD = "anim@apt_trans@hinge_l_stealth";
        public const string PlantBombAD = "anim@scripted@player@mission@tun_bomb_plant@male@";
        public const string CellPhoneAD = "cellphone@stealth";
        public const string ExpReactAD = "missarmenian2lamar_in_cover";
        /// <summary>
        /// Props that exist only during the bomb cutscene; the bag is deleted when the plant
        /// animation ends and the bomb once it has exploded.
        /// </summary>
        public Prop BombBag = null;
        public Prop Bomb = null;
        /// <summary>
        /// Loaded XML scenes: the basement with its crew, scenery and vehicles, and the rubble that
        /// replaces the wall after the blast.
        /// </summary>
        public XmlMapConverter AbandonedArcade = null;
        public XmlMapConverter ArcadeWallDestroyed = null;
        /// <summary>
        /// Street position of each arcade, used for the stage 1 and 2 blips. The order of entries
        /// matches every other per-location table and switch in the class.
        /// </summary>
        public List<Vector3> ArcadeLocs = new List<Vector3>
        {
            new Vector3(-247.6836f, 6212.987f, 30.93903f), // Paleto
            new Vector3(1695.564f, 4785.165f, 40.99987f), // Grapeseed
            new Vector3(-116.0958f, -1772.471f, 28.82401f), // Davis
            new Vector3(-600.9284f, 279.4827f, 81.04108f), // Hawick
            new Vector3(-1269.831f, -305.2695f, 35.9943f), // Rockford Hills
            new Vector3(758.8385f, -815.9886f, 25.29501f), // Vespucci
        };
        /// <summary>
        /// Two respawn points (x, y, z, heading) per arcade, keyed by the same index. SpawnControl
        /// picks one of them at random while the player is still outside.
        /// </summary>
        public Dictionary<int, List<Vector4>> ArcadeRespawns = new Dictionary<int, List<Vector4>>
        {
            [0] = new List<Vector4> // Paleto
            {
                new Vector4(-263.0446f, 6210.872f, 30.49859f, 278.6961f),
                new Vector4(-245.8941f, 6196.112f, 30.48921f, 8.809843f),
            },
            [1] = new List<Vector4> // GrapeSeed
            {
                new Vector4(1688.178f, 4758.346f, 40.91711f, 335.7277f),
                new Vector4(1687.555f, 4801.206f, 40.87886f, 204.462f),
            },
            [2] = new List<Vector4> // Davis
            {
                new Vector4(-125.0342f, -1764.751f, 28.77483f, 244.845f),
                new Vector4(-103.4529f, -1776.746f, 28.50309f, 51.73998f),
            },
            [3] = new List<Vector4> // Hawick
            {
                new Vector4(-620.8104f, 279.9828f, 80.55267f, 262.4619f),
                new Vector4(-590.5744f, 272.9377f, 81.31808f, 68.0582f),
            },
            [4] = new List<Vector4> // Rockford Hills
            {
                new Vector4(-1274.545f, -314.3629f, 35.87026f, 334.1356f),
                new Vector4(-1275.819f, -280.6696f, 37.18964f, 195.8458f),
            },
            [5] = new List<Vector4> // Vespucci
            {
                new Vector4(763.5709f, -835.1946f, 25.05844f, 8.229685f),
                new Vector4(761.1875f, -799.3903f, 25.36673f, 180.2279f),
            },
        };
        /// <summary>
        /// Interior handles found from a point on the arcade floor and a point in the basement.
        /// Entity sets are toggled on these handles, and every spawned basement entity is retained
        /// in the second one.
        /// </summary>
        public uint ArcadeIntID = Interiors.GetInteriorFromCoords(new Vector3(2730f, -380f, -49f));
        public uint ArcadePlanIntID = Interiors.GetInteriorFromCoords(new Vector3(2711.076f, -369.2514f, -54.78094f));
        /// <summary>
        /// Every entity set the arcade floor can show. ArcadeUnload turns all of them off so that
        /// ArcadeLoad always starts from an empty state.
        /// </summary>
        public List<string> ArcadeEntSets = new List<string>{
"Entity_Set_Plushie_01","Entity_Set_Plushie_02","Entity_Set_Plushie_03","Entity_Set_Plushie_04","Entity_Set_Plushie_05","Entity_Set_Plushie_06",
"Entity_Set_Plushie_07","Entity_Set_Plushie_08","Entity_Set_Plushie_09","entity_set_arcade_set_ceiling_beams","entity_set_arcade_set_ceiling_flat","entity_set_arcade_set_ceiling_mirror",
"entity_set_arcade_set_derelict","entity_set_arcade_set_derelict_carpet","entity_set_arcade_set_derelict_clean_up","entity_set_arcade_set_streetx4","entity_set_arcade_set_trophy_brawler","entity_set_arcade_set_trophy_cabs",
"entity_set_arcade_set_trophy_claw","entity_set_arcade_set_trophy_gunner","entity_set_arcade_set_trophy_king","entity_set_arcade_set_trophy_love","entity_set_arcade_set_trophy_monkey","entity_set_arcade_set_trophy_patriot",
"entity_set_arcade_set_trophy_racer","entity_set_arcade_set_trophy_retro","entity_set_arcade_set_trophy_strife","entity_set_arcade_set_trophy_teller","entity_set_big_screen","entity_set_constant_geometry",
"entity_set_floor_option_01","entity_set_floor_option_02","entity_set_floor_option_03","entity_set_floor_option_04","entity_set_floor_option_05","entity_set_floor_option_06",
"entity_set_floor_option_07","entity_set_floor_option_08","entity_set_hip_light_no_neon","entity_set_mural_neon_option_01","entity_set_mural_neon_option_02","entity_set_mural_neon_option_03",
"entity_set_mural_neon_option_04","entity_set_mural_neon_option_05","entity_set_mural_neon_option_06","entity_set_mural_neon_option_07","entity_set_mural_neon_option_08","entity_set_mural_option_01",
"entity_set_mural_option_02","entity_set_mural_option_03","entity_set_mural_option_04","entity_set_mural_option_05","entity_set_mural_option_06","entity_set_mural_option_07",
"entity_set_mural_option_08","entity_set_ret_light_no_neon","entity_set_screens"
        };
        /// <summary>
        /// Every entity set of the basement planning room, cleared the same way by ArcadeUnload.
        /// </summary>
        public List<string> ArcadePlanEntSets = new List<string>{
"Set_Plan_Cockroaches","Set_Plan_Drone_Parts","Set_Plan_Electric_Drill","Set_Plan_Fireman_Helmet","Set_Plan_Gruppe_Sechs_Outfits","Set_Plan_Hacking_Device",
"Set_Plan_Plastic_Explosives","Set_Plan_Stealth_Outfits","Set_Plan_Swipe_Card_01a","Set_Plan_Swipe_Card_01b","Set_Plan_Vault_Drill","Set_Plan_Vault_Drill_Alt",
"Set_Plan_Vault_KeyCard_01a","Set_Plan_Vault_Laser","Set_Plan_Vault_Laser_Alt","set_plan_arcade_x4","set_plan_bed","set_plan_casino",
"set_plan_computer","set_plan_garage","set_plan_hacker","set_plan_keypad","set_plan_mechanic","set_plan_no_bed",
"set_plan_plans","set_plan_pre_setup","set_plan_scribbles","set_plan_setup","set_plan_vault","set_plan_wall",
"set_plan_weapons"
        };
        /// <summary>
        /// Audio bank, sound set and sound name of the alarm bell played by TriggerAlarm.
        /// </summary>
        public const string AlarmAB = "SCRIPT/ALARM_BELL_01";
        public const string AlarmSS = "ALARMS_SOUNDSET";
        public const string AlarmSN = "Bell_01";
        /// <summary>
        /// Alarm emitter positions. The first six follow the arcade index, and the seventh, at
        /// index 6, is the basement point used when the alarm sounds inside.
        /// </summary>
        public List<Vector3> ArcadeAlarmLocs = new List<Vector3>
        {
            new Vector3(-226.7102f, 6224.591f, 32.91429f), // Paleto
            new Vector3(1712.189f, 4776.838f, 42.57182f), // Grapeseed
            new Vector3(-112.0764f, -1786.284f, 31.22155f), // Davis
            new Vector3(-606.8569f, 297.3254f, 83.35699f), // Hawick
            new Vector3(-1285.844f, -294.6888f, 38.80512f), // Rockford Hills
            new Vector3(741.5228f, -818.162f, 26.88689f), // Vespucci
            new Vector3(2697.211f, -383.6779f, -52.49195f), // Basement
        };
        /// <summary>
        /// Sound ID of the ringing alarm, or -1 when none is held. ClearAlarm stops and releases it
        /// and puts the -1 back.
        /// </summary>
        public int AlarmSID = -1;
        /// <summary>
        /// Game time until which DisplayVehicleValue draws its red variant, set 500 ms ahead on
        /// each priced hit.
        /// </summary>
        public int redTimer = 0;
        /// <summary>
        /// Game time before which general hull damage is not charged again, so such hits cost money
        /// at most once per second.
        /// </summary>
        public int VehicleDamageTimer = 0;
        /// <summary>
        /// Per-part flags so each broken door and each burst tyre is charged only once. Door flags
        /// map by index onto VehicleDoorIndex, and 48 tyre indexes are probed.
        /// </summary>
        public bool[] DoorsDamaged = new bool[6];
        public bool[] TiresDamaged = new bool[48];

        /// <summary>
        /// Turns off every listed entity set in both interiors and refreshes each one, so no set
        /// from an earlier visit stays visible. EnterArcade calls it before loading and ExitArcade
        /// calls it on the way out, which leaves both interiors bare after the mission.
        /// </summary>
        public void ArcadeUnload()
        {
            //Arcade SetUp
            foreach (string e in ArcadeEntSets.ToList())
            {
                Interiors.DeactivateInteriorEntitySet(ArcadeIntID, e);
            }
            // Set changes take effect on refresh, which is why each interior is refreshed after
            // its batch rather than once at the end.
            Interiors.RefreshInterior(ArcadeIntID);
            foreach (string e in ArcadePlanEntSets.ToList())
            {
                Interiors.DeactivateInteriorEntitySet(ArcadePlanIntID, e);
            }
            Interiors.RefreshInterior(ArcadePlanIntID);
        }
        /// <summary>
        /// Turns on the derelict look of the arcade floor and the pre-setup garage layout of the
        /// basement. Because ArcadeUnload runs first in EnterArcade, these sets are the only ones
        /// active when SetupArcade spawns its entities.
        /// </summary>
        public void ArcadeLoad()
        {
            //Arcade SetUp
            Interiors.ActivateInteriorEntitySet(ArcadeIntID, "entity_set_arcade_set_derelict");
            Interiors.ActivateInteriorEntitySet(ArcadeIntID, "entity_set_arcade_set_derelict_carpet");
            Interiors.ActivateInteriorEntitySet(ArcadeIntID, "entity_set_arcade_set_derelict_clean_up");
            Interiors.ActivateInteriorEntitySet(ArcadeIntID, "entity_set_arcade_set_ceiling_mirror");
            Interiors.ActivateInteriorEntitySet(ArcadeIntID, "entity_set_floor_option_01");
            Interiors.RefreshInterior(ArcadeIntID);
            //Plan set up
            Interiors.ActivateInteriorEntitySet(ArcadePlanIntID, "set_plan_pre_setup");
            Interiors.ActivateInteriorEntitySet(ArcadePlanIntID, "set_plan_garage");
            Interiors.ActivateInteriorEntitySet(ArcadePlanIntID, "set_plan_no_bed");
            Interiors.RefreshInterior(ArcadePlanIntID);
        }
        /// <summary>
        /// Builds the basement encounter. It loads the XML scene and waits until its entities
        /// exist, places the wall blocker, freezes the scenery, arms and configures the crew, locks
        /// the parked vehicles and spawns the target vehicle with a hidden blip. Each entity is
        /// retained in the basement interior with RetainEntityInInterior.
        /// </summary>
        public void SetupArcade()
        {
            AbandonedArcade = new XmlMapConverter(@"scripts\TGGAssets\LevelDesign\BM_09\AbandonedArcade.xml");
            while (AbandonedArcade == null) Wait(0);
            while (!AbandonedArcade.SceneCreated) Wait(0);
            // The spawn is retried each frame until a prop comes back, so the following lines can
            // rely on WallBlock being set.
            WallBlock = World.CreatePropNoOffset(RequestModel("ch_chint03_wall_blocker"), new Vector3(2703.596f, -374.3083f, -53.77765f), new Vector3(0f, 0f, -90f), false);
            while (WallBlock == null) { Wait(0); WallBlock = World.CreatePropNoOffset(RequestModel("ch_chint03_wall_blocker"), new Vector3(2703.596f, -374.3083f, -53.77765f), new Vector3(0f, 0f, -90f), false); }
            WallBlock.IsPositionFrozen = true;
            Interiors.RetainEntityInInterior(WallBlock, ArcadePlanIntID);
            List<Prop> Scen = AbandonedArcade.Scenery;
            // Null slots in the scene lists are skipped, so an entity the XML failed to spawn does
            // not stop the setup.
            if (Scen.Count > 0)
            {
                for (int o = 0; o < Scen.Count; o++)
                {
                    if (Scen[o] != null)
                    {
                        Scen[o].IsPositionFrozen = true;
                        Interiors.RetainEntityInInterior(Scen[o], ArcadePlanIntID);
                    }
                }
            }
            List<Ped> NPCs = AbandonedArcade.NPCs;
            if (NPCs.Count > 0)
            {
                for (int o = 0; o < NPCs.Count; o++)
                {
                    if (NPCs[o] != null)
                    {
                        // Each crew member gets 200 armour, burst fire, cover use and professional
                        // combat ability before the weapon roll.
                        NPCs[o].Armor = 200;
                        NPCs[o].ShootRate = 15;
                        NPCs[o].Accuracy = 20;
                        NPCs[o].FiringPattern = FiringPattern.BurstFire;
                        // The negative sensing ranges set here are replaced by 1000 in
                        // PlantBombOnWallCutscene at the moment of the blast; that switch is what
                        // separates the sneak-in from the firefight.
                        NPCs[o].SeeingRange = -1f;
                        NPCs[o].HearingRange = -1f;
                        NPCs[o].VisualFieldPeripheralRange = -1f;
                        Peds.SetPedCombatAttributes(NPCs[o], CPed.Peds.CombatAttributes.UseCover, true);
                        Peds.SetPedCombatAttributes(NPCs[o], CPed.Peds.CombatAttributes.AlwaysFight, false);
                        Peds.SetPedCombatAttributes(NPCs[o], CPed.Peds.CombatAttributes.CanUseVehicles, false);
                        Peds.SetPedCombatAttributes(NPCs[o], CPed.Peds.CombatAttributes.CanDoDrivebys, true);
                        Peds.SetPedCombatAttributes(NPCs[o], CPed.Peds.CombatAttributes.DisableAimAtAi, true);
                        Peds.SetPedCombatAttributes(NPCs[o], CPed.Peds.CombatAttributes.CanFightArmedPedsWhenNotArmed, true);
                        Peds.SetPedCombatAbility(NPCs[o], CPed.Peds.CombatAbilityLevel.Professional);
                        Peds.SetPedCombatMovement(NPCs[o], 3);
                        // The pistol is only a fallback for a roll outside cases 0 to 2; a roll of
                        // 1, for example, gives the combat shotgun.
                        WeaponHash Gun = WeaponHash.Pistol;
                        switch (CMath.Maths.GetRandomIntInRange(0, 3))
                        {
                            case 0: Gun = WeaponHash.MicroSMG; break;
                            case 1: Gun = WeaponHash.CombatShotgun; break;
                            case 2: Gun = WeaponHash.HeavyRifle; break;
                        }
                        Weapons.GiveWeaponToPed(NPCs[o], Gun, 10000, false, true);
                        Weapons.SetCurrentPedWeapon(NPCs[o], Gun, true);
                        NPCs[o].RelationshipGroup = AiTeam;
                        // Hate is set in both directions. Repeating it for every crew member
                        // re-applies the same group pair each time.
                        Peds.SetRelationshipBetweenGroups(CPed.Peds.RelationshipTypes.Hate, AiTeam, playersTeam);
                        Peds.SetRelationshipBetweenGroups(CPed.Peds.RelationshipTypes.Hate, playersTeam, AiTeam);
                        // Each crew member starts one of five idle scenarios at its current
                        // heading, picked by the roll.
                        switch (CMath.Maths.GetRandomIntInRange(0, 5))
                        {
                            case 0: NPCs[o].Task.StartScenario("WORLD_HUMAN_SMOKING", NPCs[o].Heading); break;
                            case 1: NPCs[o].Task.StartScenario("WORLD_HUMAN_GUARD_STAND", NPCs[o].Heading); break;
                            case 2: NPCs[o].Task.StartScenario("WORLD_HUMAN_STAND_MOBILE", NPCs[o].Heading); break;
                            case 3: NPCs[o].Task.StartScenario("WORLD_HUMAN_DRINKING", NPCs[o].Heading); break;
                            case 4: NPCs[o].Task.StartScenario("WORLD_HUMAN_HANG_OUT_STREET", NPCs[o].Heading); break;
                        }
                        // Switching to unarmed after the scenario starts leaves the crew idling
                        // without drawn weapons. The weapon given above stays in the inventory
                        // with 10000 rounds for the fight.
                        Weapons.SetCurrentPedWeapon(NPCs[o], WeaponHash.Unarmed, true);
                        Interiors.RetainEntityInInterior(NPCs[o], ArcadePlanIntID);
                    }
                }
            }
            List<Vehicle> Vehs = AbandonedArcade.Vehs;
            if (Vehs.Count > 0)
            {
                for (int o = 0; o < Vehs.Count; o++)
                {
                    if (Vehs[o] != null)
                    {
                        // Crew vehicles are locked so the target vehicle is the only one the
                        // player can take.
                        Vehs[o].LockStatus = VehicleLockStatus.Locked;
                        Interiors.RetainEntityInInterior(Vehs[o], ArcadePlanIntID);
                    }
                }
            }
            // The target vehicle spawns in the basement garage from the selected model hash and is
            // retried each frame until it exists.
            missionVehicle = World.CreateVehicle(VehicleData.vehicleHash, new Vector3(2689.033f, -395.0575f, -55.8837f), 180.0395f);
            while (missionVehicle == null) { Wait(0); missionVehicle = World.CreateVehicle(VehicleData.vehicleHash, new Vector3(2689.033f, -395.0575f, -55.8837f), 180.0395f); }
            // Locked, with a fully transparent blip, until the detonation. PlantBombOnWallCutscene
            // later makes it breakable and shows the blip flashing.
            missionVehicle.LockStatus = VehicleLockStatus.Locked;
            missionVehicle.AddBlip();
            while (missionVehicle.AttachedBlip == null) Wait(0);
            missionVehicle.AttachedBlip.Sprite = BlipSprite.Getaway;
            missionVehicle.AttachedBlip.Color = BlipColor.Blue;
            missionVehicle.AttachedBlip.Name = VehicleData.Name;
            missionVehicle.AttachedBlip.Alpha = 0;
            Interiors.RetainEntityInInterior(missionVehicle, ArcadePlanIntID);
        }
        /// <summary>
        /// Scene origin for the entry animation at the chosen arcade. A location index outside 0 to
        /// 5 gives the world origin.
        /// </summary>
        public Vector3 ArcadeEnterPos()
        {
            switch (RandomLocation)
            {
                case 0: return new Vector3(-248.6461f, 6211.845f, 31.94007f);
                case 1: return new Vector3(1694.273f, 4784.791f, 41.92147f);
                case 2: return new Vector3(-117.420105f, -1771.586f, 29.85737f);
                case 3: return new Vector3(-599.3423f, 279.3853f, 82.06667f);
                case 4: return new Vector3(-1268.882f, -305.9308f, 36.99812f);
                case 5: return new Vector3(760.1299f, -816.014f, 26.40239f);
            }
            return Vector3.Zero;
        }
        /// <summary>
        /// Heading for that scene, given as a rotation about the vertical axis only.
        /// </summary>
        public Vector3 ArcadeEnterRot()
        {
            switch (RandomLocation)
            {
                case 0: return new Vector3(0f, 0f, 317.2893f);
                case 1: return new Vector3(0f, 0f, 270.3267f);
                case 2: return new Vector3(0f, 0f, 231.1433f);
                case 3: return new Vector3(0f, 0f, 83.85452f);
                case 4: return new Vector3(0f, 0f, 73.51263f);
                case 5: return new Vector3(0f, 0f, 91.57724f);
            }
            return Vector3.Zero;
        }
        /// <summary>
        /// Cutscene camera position that frames the door at the chosen arcade.
        /// </summary>
        public Vector3 ArcadeEnterCamPos()
        {
            switch (RandomLocation)
            {
                case 0: return new Vector3(-248.8499f, 6215.161f, 32.0335f);
                case 1: return new Vector3(1696.211f, 4788.114f, 41.98658f);
                case 2: return new Vector3(-113.8543f, -1770.583f, 30.12761f);
                case 3: return new Vector3(-601.6916f, 276.8867f, 82.13038f);
                case 4: return new Vector3(-1271.839f, -308.8995f, 37.10375f);
                case 5: return new Vector3(758.4229f, -819.4373f, 26.516f);
            }
            return Vector3.Zero;
        }
        /// <summary>
        /// Camera rotation for that shot, tilted 5 degrees on its first axis, with the heading
        /// turned toward the door.
        /// </summary>
        public Vector3 ArcadeEnterCamRot()
        {
            switch (RandomLocation)
            {
                case 0: return new Vector3(5f, 0f, 207.4223f);
                case 1: return new Vector3(5f, 0f, 169.775f);
                case 2: return new Vector3(5f, 0f, 122.7478f);
                case 3: return new Vector3(5f, 0f, 344.4609f);
                case 4: return new Vector3(5f, 0f, 326.0135f);
                case 5: return new Vector3(5f, 0f, 349.3947f);
            }
            return Vector3.Zero;
        }
        /// <summary>
        /// Plays the stealth door animation under a script camera with control and HUD off and
        /// waits for it to finish. It then fades out, moves the player onto the arcade floor,
        /// rebuilds both interiors and the basement scene, and fades back in. Every step runs
        /// through Wait, so the calling stage does not advance until the player is inside.
        /// </summary>
        public void EnterArcade()
        {
            Tasks.LoadDict(StealthEnterAD);
            CutsceneCam = Cameras.CreateCutsceneCam();
            Cameras.SetCutsceneCam(CutsceneCam, ArcadeEnterCamPos(), ArcadeEnterCamRot(), 30f, CameraShake.Hand, 0.3f);
            Game.Player.Character.Weapons.Select(WeaponHash.Unarmed);
            Players.SetPlayerControl(false, CPlayer.Players.PlayerControlFlags.Clear);
            HudHandler.HudandRadar(false, false);
            AnimID = Peds.CreateSynchronizedScene(ArcadeEnterPos(), ArcadeEnterRot());
            // The player plays the dictionary's player_exit clip on the new scene; the blend and
            // flag numbers go straight to the native.
            Tasks.TaskSynchronizedScene(Game.Player.Character, AnimID, StealthEnterAD, "player_exit", 1000, 1000, 131072, 0, 1000, 0);
            Cameras.RenderScriptCams(true, false, 1000, true, false);
            while (Peds.GetSynchronizedScenePhase(AnimID) < 1) Wait(0);
            Screen.FadeOut(1000);
            Wait(1000);
            // The camera is deleted while the screen is black, so the switch back to the gameplay
            // view is hidden.
            if (CutsceneCam != null)
            {
                CutsceneCam.Delete();
                CutsceneCam = null;
            }
            Cameras.RenderScriptCams(false, false, 1000, true, false);
            // The finished scene is taken back and AnimID reset to 0, so MissionCleanup does not
            // act on it a second time.
            Peds.TakeOwnershipOfSynchronizedScene(AnimID);
            AnimID = 0;
            Game.Player.Character.Task.ClearAll();
            // The arguments are x, y, z and heading on the arcade floor.
            Players.SetPlayerPos(2737.848f, -374.6542f, -48.99303f, 179.5689f);
            Players.SetPlayerControl(true, CPlayer.Players.PlayerControlFlags.Clear);
            HudHandler.HudandRadar(true, true);
            // Unloading before loading leaves only the derelict and pre-setup sets active before
            // SetupArcade spawns into the basement. The 2 s wait keeps all of this behind the
            // fade.
            ArcadeUnload();
            ArcadeLoad();
            SetupArcade();
            Wait(2000);
            Screen.FadeIn(1000);
        }
        /// <summary>
        /// Street position and heading (x, y, z, H) where the vehicle comes out for the chosen
        /// arcade, or zero for an index outside 0 to 5.
        /// </summary>
        public Vector4 ArcadeExitPos()
        {
            switch (RandomLocation)
            {
                case 0: return new Vector4(-222.6877f, 6250.162f, 30.81658f, 45.79145f);
                case 1: return new Vector4(1708.569f, 4756.523f, 41.27548f, 89.38787f);
                case 2: return new Vector4(-69.56513f, -1823.812f, 26.26856f, 222.9432f);
                case 3: return new Vector4(-618.1342f, 280.7946f, 80.96552f, 174.96f);
                case 4: return new Vector4(-1288.979f, -273.9184f, 38.17674f, 25.93989f);
                case 5: return new Vector4(722.8586f, -823.1782f, 24.04432f, 177.8945f);
            }
            return Vector4.Zero;
        }
        /// <summary>
        /// Behind a fade, moves the target vehicle to the street exit, disposes both XML scenes,
        /// turns off every interior set, moves the alarm outside and clears the screen effect.
        /// Stage 6 only calls this while the player drives the vehicle, so moving the vehicle also
        /// moves the player in it.
        /// </summary>
        public void ExitArcade()
        {
            Screen.FadeOut(1000);
            Wait(1000);
            Vector4 Loc = ArcadeExitPos();
            CEntity.Entities.SetEntityCoords(missionVehicle, new Vector3(Loc.X, Loc.Y, Loc.Z), false, false, false, true);
            CEntity.Entities.SetEntityHeading(missionVehicle, Loc.H);
            // Each scene is disposed and its field nulled, so MissionCleanup skips it later.
            if (AbandonedArcade != null)
            {
                AbandonedArcade.DisposeScene();
                AbandonedArcade = null;
            }
            if (ArcadeWallDestroyed != null)
            {
                ArcadeWallDestroyed.DisposeScene();
                ArcadeWallDestroyed = null;
            }
            ArcadeUnload();
            // Passing false makes the bell ring at the chosen arcade's street emitter instead of
            // the basement.
            TriggerAlarm(false);
            CGraphic.Graphics.ClearTimecycleModifier();
            Wait(2000);
            Screen.FadeIn(1000);
        }
        /// <summary>
        /// Does nothing when no sound is held, so TriggerAlarm and MissionCleanup can both call it
        /// without checking first.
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
        /// Reloads the alarm bank, stops any bell already held and starts a new one. With inside
        /// true the bell plays at the basement emitter, otherwise at the chosen arcade's street
        /// emitter. Because the old ID is released first, at most one bell is tracked in AlarmSID.
        /// </summary>
        public void TriggerAlarm(bool inside)
        {
            // The bank is released and requested again, with a 50 ms pause, before a new sound ID
            // is taken.
            Audios.ReleaseNamedScriptAudioBank(AlarmAB);
            Audios.RequestScriptAudioBank(AlarmAB, false, -1);
            Wait(50);
            ClearAlarm();
            AlarmSID = Audios.GetSoundId();
            if (inside) Audios.PlaySoundFromCoord(AlarmSID, AlarmSN, ArcadeAlarmLocs[6], AlarmSS, false, 0, false);
            else Audios.PlaySoundFromCoord(AlarmSID, AlarmSN, ArcadeAlarmLocs[RandomLocation], AlarmSS, false, 0, true);
        }
        /// <summary>
        /// Plays the whole bomb sequence in one blocking call: plant animation, run to cover, phone
        /// detonation with a countdown, explosion, wall swapped for rubble, crew alerted, then a
        /// scripted reaction and reload before control returns. Each shot sets both cutscene
        /// cameras and blends from the first to the second. The method is marked unsafe because the
        /// sequence and clip natives take pointers to locals.
        /// </summary>
        public unsafe void PlantBombOnWallCutscene()
        {
            Tasks.LoadDict(PlantBombAD);
            Tasks.LoadDict(CellPhoneAD);
            Tasks.LoadDict(ExpReactAD);
            CutsceneCam = Cameras.CreateCutsceneCam();
            Cameras.SetCutsceneCam(CutsceneCam, new Vector3(2695.672f, -373.2851f, -54.10849f), new Vector3(0f, 0f, 301.5053f), 40f, CameraShake.Hand, 0.5f);
            CutsceneCam2 = Cameras.CreateCutsceneCam();
            Cameras.SetCutsceneCam(CutsceneCam2, new Vector3(2695.672f, -373.2851f, -54.10849f), new Vector3(0f, 0f, 291.1125f), 40f, CameraShake.Hand, 0.5f);
            // Control and the route blip go away for the length of the cutscene; control and the
            // full HUD come back at the end.
            Game.Player.Character.Weapons.Select(WeaponHash.Unarmed);
            Players.SetPlayerControl(false, CPlayer.Players.PlayerControlFlags.Clear);
            HudHandler.HudandRadar(true, false);
            if (missionBlip != null)
            {
                missionBlip.Delete();
                missionBlip = null;
                CGraphic.HudHandler.CLEAR_GPS_ROUTE();
            }
            // The bag and the bomb spawn frozen and without collision, so only the synchronized
            // animation moves them. The bomb stays hidden until phase 0.18.
            BombBag = World.CreatePropNoOffset(RequestModel("ch_p_m_bag_var03_arm_s"), new Vector3(2696.658f, -376.0616f, -54.95119f), false);
            while (BombBag == null) { Wait(0); BombBag = World.CreatePropNoOffset(RequestModel("ch_p_m_bag_var03_arm_s"), new Vector3(2696.658f, -376.0616f, -54.95119f), false); }
            BombBag.IsPositionFrozen = true;
            BombBag.IsCollisionEnabled = false;
            Bomb = World.CreatePropNoOffset(RequestModel("h4_prop_h4_ld_bomb_02a"), new Vector3(2696.658f, -376.0616f, -54.95119f), false);
            while (Bomb == null) { Wait(0); Bomb = World.CreatePropNoOffset(RequestModel("h4_prop_h4_ld_bomb_02a"), new Vector3(2696.658f, -376.0616f, -54.95119f), false); }
            Bomb.IsPositionFrozen = true;
            Bomb.IsCollisionEnabled = false;
            Bomb.IsVisible = false;
            AnimID = Peds.CreateSynchronizedScene(new Vector3(2696.826f, -373.3232f, -54.08094f), new Vector3(0f, 0f, 180f));
            // Player, bag and bomb all play clips on the same scene so their movements stay
            // aligned.
            Tasks.TaskSynchronizedScene(Game.Player.Character, AnimID, PlantBombAD, "enter", 1000, 1000, 131072, 0, 1000, 8192);
            CEntity.Entities.PlaySynchronizedEntityAnim(BombBag, AnimID, "enter_bag", PlantBombAD, 1000, 1000, 0, 1000);
            CEntity.Entities.PlaySynchronizedEntityAnim(Bomb, AnimID, "enter_bomb", PlantBombAD, 1000, 1000, 0, 1000);
            // The bomb is attached to the right-hand bone, then an immediate AI and animation
            // update is forced on it.
            Bomb.AttachTo(Game.Player.Character.Bones[Bone.PH_R_Hand], new Vector3(0f, 0f, 0f), new Vector3(0f, 0f, 0f));
            CEntity.Entities.ForceEntityAiAndAnimationUpdate(Bomb);
            // Blending from CutsceneCam to CutsceneCam2 over 7 s gives a slow move; the same
            // pattern repeats for every shot below.
            Cameras.SetCamActiveWithInterp(CutsceneCam2, CutsceneCam, 7000, Cameras.CamGraphType.EaseOut, Cameras.CamGraphType.EaseOut);
            Cameras.RenderScriptCams(true, false, 1000, true, false);
            // The worn duffel bag is taken off while the prop bag plays in the animation, and it
            // is put back on once the prop is deleted.
            PedOutfit.GetPedDuffelBagOff(Game.Player.Character);
            while (Peds.GetSynchronizedScenePhase(AnimID) < 0.18f) Wait(0);
            Bomb.IsVisible = true;
            Cameras.SetCutsceneCam(CutsceneCam, new Vector3(2695.362f, -372.1094f, -54.21806f), new Vector3(0f, 0f, 226.978f), 40f, CameraShake.Hand, 0.5f);
            Cameras.SetCutsceneCam(CutsceneCam2, new Vector3(2695.436f, -370.6966f, -54.45689f), new Vector3(5f, 0f, 207.3188f), 40f, CameraShake.Hand, 0.5f);
            Cameras.SetCamActiveWithInterp(CutsceneCam2, CutsceneCam, 7000, Cameras.CamGraphType.EaseBoth, Cameras.CamGraphType.EaseBoth);
            while (Peds.GetSynchronizedScenePhase(AnimID) < 0.5f) Wait(0);
            Bomb.Detach(); // Attach to the wall came at the wrong time due to how the animation was played
            Cameras.SetCutsceneCam(CutsceneCam, new Vector3(2700.372f, -369.6248f, -54.67727f), new Vector3(0f, 0f, 136.4388f), 40f, CameraShake.Hand, 0.5f);
            Cameras.SetCutsceneCam(CutsceneCam2, new Vector3(2699.65f, -370.3841f, -54.60914f), new Vector3(5f, 0f, 136.4388f), 40f, CameraShake.Hand, 0.5f);
            Cameras.SetCamActiveWithInterp(CutsceneCam2, CutsceneCam, 7000, Cameras.CamGraphType.EaseBoth, Cameras.CamGraphType.EaseBoth);
            CGraphic.HudHandler.ShowNotificationExtra("char_gooch", "char_gooch", "The Gooch", "", false, new string[]
            { "Now you want to press the green button, NOT THE RED ONE. That will destroy my twinkies and so help ", "me god..." });
            GTA.UI.Notification.Show(NotificationIcon.DetonateBomb, "Contact Added:", "Detonate Bomb", "", true, false);
            while (Peds.GetSynchronizedScenePhase(AnimID) < 0.99f) Wait(0);
            Game.Player.Character.Task.ClearAll();
            BombBag.Delete();
            BombBag = null;
            Peds.GetPedDuffelBagOn(Game.Player.Character, 82, 3);
            // The player runs to the cover spot while the camera shows the planted charge.
            Game.Player.Character.Task.RunTo(new Vector3(2700.315f, -364.787f, -55.18664f));
            Cameras.SetCutsceneCam(CutsceneCam, new Vector3(2697.972f, -373.8991f, -53.57323f), new Vector3(0f, 0f, 16.01759f), 40f, CameraShake.Hand, 0.5f);
            Cameras.SetCutsceneCam(CutsceneCam2, new Vector3(2697.795f, -374.0912f, -53.54611f), new Vector3(-5f, 0f, 359.74f), 40f, CameraShake.Hand, 0.5f);
            Cameras.SetCamActiveWithInterp(CutsceneCam2, CutsceneCam, 4000, Cameras.CamGraphType.EaseBoth, Cameras.CamGraphType.EaseBoth);
            // CutsceneWait holds for the given milliseconds while the current blend plays.
            Cameras.CutsceneWait(3000);
            // The player is put straight into cover at the ground point below the run target and
            // turned to heading 90.
            Tasks.TaskPutPedDirectlyIntoCover(Game.Player.Character, new Vector3(2700.357f, -364.9139f, -56.18664f), -1, false, 8f, true, false, 0, false);
            Game.Player.Character.Heading = 90f;
            Cameras.SetCutsceneCam(CutsceneCam, new Vector3(2699.448f, -360.7394f, -55.41928f), new Vector3(0f, 0f, 183.1533f), 40f, CameraShake.Hand, 0.5f);
            Cameras.SetCutsceneCam(CutsceneCam2, new Vector3(2699.532f, -362.1346f, -55.33959f), new Vector3(5f, 0f, 182.2879f), 40f, CameraShake.Hand, 0.5f);
            Cameras.SetCamActiveWithInterp(CutsceneCam2, CutsceneCam, 5000, Cameras.CamGraphType.EaseOut, Cameras.CamGraphType.EaseOut);
            Cameras.CutsceneWait(3000);
            Function.Call(unchecked((Hash)(-6563742921664562233L)), 0);
            Function.Call((Hash)7582474547584305243L, 10000f, 10000f, 10000f);
            // The phone comes out with speaker and microphone mode and a pull-out sound on the
            // player.
            Tasks.TaskUseMobilePhone(Game.Player.Character, false, Tasks.PhoneMode.SpeakerAndMicrophone);
            Audios.PlaySoundFromEntity(-1, "Pull_Out", Game.Player.Character, "Phone_SoundSet_Michael", false, 0);
            while (Cameras.IsCamInterpolating(CutsceneCam2)) Wait(0);
            while (!Game.IsControlJustPressed(Control.Context))
            {
                CGraphic.HudHandler.DisplayHelpTextFrame("Press ~INPUT_CONTEXT~ to trigger the bomb.");
                Wait(0);
            }
            // Once the input is read, the phone is removed and the arming sound plays on the bomb.
            Function.Call(Hash.DESTROY_MOBILE_PHONE);
            Audios.PlaySoundFromEntity(-1, "Bomb_Arm", Bomb, "DLC_MPSUM2_ULP2_Rogue_Drones", false, 0);
            Cameras.SetCutsceneCam(CutsceneCam, new Vector3(2699.557f, -361.0416f, -55.17604f), new Vector3(0f, 0f, 165.7104f), 40f, CameraShake.Hand, 0.5f);
            Cameras.SetCutsceneCam(CutsceneCam2, new Vector3(2699.129f, -362.7357f, -55.08067f), new Vector3(0f, 0f, 164.411f), 40f, CameraShake.Hand, 0.5f);
            Cameras.SetCamActiveWithInterp(CutsceneCam2, CutsceneCam, 7000, Cameras.CamGraphType.EaseBoth, Cameras.CamGraphType.EaseBoth);
            Cameras.CutsceneWait(1200);
            Cameras.SetCutsceneCam(CutsceneCam, new Vector3(2694.258f, -369.5436f, -54.71154f), new Vector3(5f, 0f, 212.483f), 40f, CameraShake.Hand, 0.5f);
            Cameras.SetCutsceneCam(CutsceneCam2, new Vector3(2695.184f, -371.0125f, -54.49253f), new Vector3(5f, 0f, 212.4828f), 40f, CameraShake.Hand, 0.5f);
            Cameras.SetCamActiveWithInterp(CutsceneCam2, CutsceneCam, 9000, Cameras.CamGraphType.EaseBoth, Cameras.CamGraphType.EaseBoth);
            // Countdown: four beeps one second apart, then four half a second apart. The
            // detonation sound follows, and 200 ms later the explosions, about 6.2 s after the
            // first beep.
            Audios.PlaySoundFromEntity(-1, "Bomb_Countdown_Beep", Bomb, "DLC_MPSUM2_ULP2_Rogue_Drones", false, 0);
            Cameras.CutsceneWait(1000);
            Audios.PlaySoundFromEntity(-1, "Bomb_Countdown_Beep", Bomb, "DLC_MPSUM2_ULP2_Rogue_Drones", false, 0);
            Cameras.CutsceneWait(1000);
            Audios.PlaySoundFromEntity(-1, "Bomb_Countdown_Beep", Bomb, "DLC_MPSUM2_ULP2_Rogue_Drones", false, 0);
            Cameras.CutsceneWait(1000);
            Audios.PlaySoundFromEntity(-1, "Bomb_Countdown_Beep", Bomb, "DLC_MPSUM2_ULP2_Rogue_Drones", false, 0);
            Cameras.CutsceneWait(1000);
            Audios.PlaySoundFromEntity(-1, "Bomb_Countdown_Beep", Bomb, "DLC_MPSUM2_ULP2_Rogue_Drones", false, 0);
            Cameras.CutsceneWait(500);
            Audios.PlaySoundFromEntity(-1, "Bomb_Countdown_Beep", Bomb, "DLC_MPSUM2_ULP2_Rogue_Drones", false, 0);
            Cameras.CutsceneWait(500);
            Audios.PlaySoundFromEntity(-1, "Bomb_Countdown_Beep", Bomb, "DLC_MPSUM2_ULP2_Rogue_Drones", false, 0);
            Cameras.CutsceneWait(500);
            Audios.PlaySoundFromEntity(-1, "Bomb_Countdown_Beep", Bomb, "DLC_MPSUM2_ULP2_Rogue_Drones", false, 0);
            Cameras.CutsceneWait(500);
            Audios.TRIGGER_MUSIC_EVENT("CH_GUNFIGHT");
            Audios.PlaySoundFromEntity(-1, "Bomb_Detonate", Bomb, "DLC_MPSUM2_ULP2_Rogue_Drones", false, 0);
            Cameras.CutsceneWait(200);
            // Three tanker-tag explosions go off along the wall: one at the bomb and one on each
            // side of it.
            CFire.Fires.AddExplosion(Bomb.Position, CFire.Fires.ExplosionTag.Tanker, 1.5f, true, false, 0f, true);
            CFire.Fires.AddExplosion(new Vector3(2695.313f, -373.009f, -54.78094f), CFire.Fires.ExplosionTag.Tanker, 1.5f, true, false, 0f, true);
            CFire.Fires.AddExplosion(new Vector3(2698.369f, -372.9607f, -54.78093f), CFire.Fires.ExplosionTag.Tanker, 1.5f, true, false, 0f, true);
            // The crew's sensing ranges go from the -1 set in SetupArcade to 1000 at the moment of
            // the blast.
            if (AbandonedArcade != null)
            {
                List<Ped> NPCs = AbandonedArcade.NPCs;
                if (NPCs.Count > 0)
                {
                    for (int o = 0; o < NPCs.Count; o++)
                    {
                        if (NPCs[o] != null)
                        {
                            NPCs[o].SeeingRange = 1000f;
                            NPCs[o].HearingRange = 1000f;
                            NPCs[o].VisualFieldPeripheralRange = 1000f;
                        }
                    }
                }
            }
            // The rubble scene is loaded and fully created before the bomb and the blocker are
            // deleted, so the wall is never gone with nothing in its place.
            ArcadeWallDestroyed = new XmlMapConverter(@"scripts\TGGAssets\LevelDesign\BM_09\ArcadeWallDestroyed.xml");
            while (ArcadeWallDestroyed == null || !ArcadeWallDestroyed.SceneCreated) Wait(0);
            List<Prop> Scen = ArcadeWallDestroyed.Scenery;
            if (Scen.Count > 0)
            {
                for (int o = 0; o < Scen.Count; o++)
                {
                    if (Scen[o] != null)
                    {
                        Scen[o].IsPositionFrozen = true;
                        Interiors.RetainEntityInInterior(Scen[o], ArcadePlanIntID);
                    }
                }
            }
            if (Bomb != null)
            {
                Bomb.Delete();
                Bomb = null;
            }
            if (WallBlock != null)
            {
                WallBlock.Delete();
                WallBlock = null;
            }
            // The bell now rings in the basement, and every crew member gets a red blip named
            // Crew.
            TriggerAlarm(true);
            if (AbandonedArcade != null)
            {
                Peds.BlipPedsList(AbandonedArcade.NPCs, 270, BlipColor.Red, "Crew");
            }
            Cameras.SetCutsceneCam(CutsceneCam, new Vector3(2695.286f, -356.8987f, -55.17711f), new Vector3(0f, 0f, 186.5888f), 40f, CameraShake.LargeExplosion, 0.5f);
            Cameras.SetCutsceneCam(CutsceneCam2, new Vector3(2695.501f, -358.9839f, -55.05338f), new Vector3(0f, 0f, 185.8961f), 40f, CameraShake.LargeExplosion, 0.5f);
            Cameras.SetCamActiveWithInterp(CutsceneCam2, CutsceneCam, 7000, Cameras.CamGraphType.EaseBoth, Cameras.CamGraphType.EaseBoth);
            // The player enters action mode and gets a pistol, and the code waits until it is in
            // the inventory before equipping it.
            Peds.SetPedUsingActionMode(Game.Player.Character, true, -1, "DEFAULT_ACTION");
            Weapons.GiveWeaponToPed(Game.Player.Character, WeaponHash.PistolXM3, 10000, false, true);
            while (!Weapons.HasPedGotWeapon(Game.Player.Character, WeaponHash.PistolXM3, false)) Wait(0);
            Weapons.SetCurrentPedWeapon(Game.Player.Character, WeaponHash.PistolXM3, true);
            // GetCurrentPedWeapon writes into the OutputArgument. The loop re-reads it each frame
            // until the pistol is the current weapon.
            OutputArgument Weapon = new OutputArgument();
            if (Weapons.GetCurrentPedWeapon(Game.Player.Character, Weapon, false))
            {
                while (Weapon.GetResult<WeaponHash>() != WeaponHash.PistolXM3)
                {
                    Wait(0);
                    Weapons.GetCurrentPedWeapon(Game.Player.Character, Weapon, false);
                }
            }
            // Sequence: the explosion reaction clip at the cover spot, then a walk to the cover
            // point by the wall, ending at heading 267.9. The sequence handle is released once it
            // has been given to the player.
            int seq = 0;
            Tasks.OpenSequenceTask(&seq);
            Tasks.TaskPlayAnimAdvanced(0, ExpReactAD, "lamar_explosion_react", new Vector3(2700.088f, -363.0897f, -56.19393f), new Vector3(0f, 0f, 4.624529f), 1000, -4f, -1, Tasks.AnimFlags.None, 0f, 2, Tasks.IkControlFlags.LinkedFacial);
            Tasks.TaskGoStraightToCoord(0, new Vector3(2693.727f, -372.2331f, -54.78094f), 3f, -1, 267.9452f, 1f);
            Tasks.CloseSequenceTask(seq);
            Tasks.TaskPerformSequence(Game.Player.Character, seq);
            Tasks.ClearSequenceTask(&seq);
            while (Tasks.GetSequenceProgress(Game.Player.Character) == -1) Wait(0);
            Cameras.CutsceneWait(4000);
            // After 4 s the player is placed at the cover point wherever the walk got to. Cover is
            // requested every frame until the player is in cover facing left.
            Players.SetPlayerPos(2693.727f, -372.2331f, -55.78094f, 267.9452f);
            while (!Game.Player.Character.IsInCoverFacingLeft)
            {
                Tasks.TaskPutPedDirectlyIntoCover(Game.Player.Character, new Vector3(2693.727f, -372.2331f, -55.78094f), -1, false, 8f, true, true, 0, false);
                Wait(0);
            }
            Cameras.SetCutsceneCam(CutsceneCam, new Vector3(2695.576f, -373.3744f, -54.58984f), new Vector3(0f, 0f, 54.9612f), 40f, CameraShake.Hand, 0.5f);
            Cameras.SetCutsceneCam(CutsceneCam2, new Vector3(2694.753f, -372.7219f, -54.58667f), new Vector3(5f, 0f, 56.69228f), 40f, CameraShake.Hand, 0.5f);
            Cameras.SetCamActiveWithInterp(CutsceneCam2, CutsceneCam, 8000, Cameras.CamGraphType.EaseBoth, Cameras.CamGraphType.EaseBoth);
            // The clip is emptied and a reload forced so the shot ends on the player reloading.
            // MakePedReload is retried each frame until it reports success.
            Weapons.SetAmmoInClip(Game.Player.Character, WeaponHash.PistolXM3, 0);
            int clipSize = 12; // Set To a Value that doesn't wanna auto reload if used for the wrong variable
            if (Weapons.GetAmmoInClip(Game.Player.Character, WeaponHash.PistolXM3, &clipSize))
            {
                while (clipSize != 0) Wait(0);
            }
            while (!Weapons.MakePedReload(Game.Player.Character)) Wait(0);
            Cameras.CutsceneWait(2000);
            // The gameplay camera's relative heading is set from the player's heading minus 70
            // before the 1.5 s blend back from the script cameras.
            GameplayCamera.RelativeHeading = Game.Player.Character.Heading - 70f;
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
            // Script rendering stops with an eased 1.5 s blend, and a transition effect and sound
            // mark the return to play.
            Cameras.RenderScriptCams(false, true, 1500, true, false);
            Cameras.CutsceneWait(1000);
            CGraphic.Graphics.ClearTimecycleModifier();
            CGraphic.Graphics.AnimpostfxPlay("MinigameTransitionOut", 1000, false);
            Function.Call(Hash.PLAY_SOUND_FRONTEND, -1, "Hit", "RESPAWN_SOUNDSET", true);
            Players.SetPlayerControl(true, CPlayer.Players.PlayerControlFlags.Clear);
            HudHandler.HudandRadar(true, true);
            Peds.SetPedUsingActionMode(Game.Player.Character, false, -1, "DEFAULT_ACTION");
            // The target vehicle can now be broken into. Its blip, hidden since SetupArcade, is
            // shown and flashes every 250 ms for 4 s, and the minimap flashes too.
            if (missionVehicle != null)
            {
                missionVehicle.LockStatus = VehicleLockStatus.CanBeBrokenInto;
                if (missionVehicle.AttachedBlip != null)
                {
                    missionVehicle.AttachedBlip.Alpha = 255;
                    CGraphic.HudHandler.SetBlipFlashes(missionVehicle.AttachedBlip, true);
                    CGraphic.HudHandler.SetBlipFlashInterval(missionVehicle.AttachedBlip, 250);
                    CGraphic.HudHandler.SetBlipFlashTimer(missionVehicle.AttachedBlip, 4000);
                    CGraphic.HudHandler.FlashMinimapDisplay();
                }
            }
        }
        /// <summary>
        /// Draws the value box at the lower right. For 500 ms after a priced hit it layers a red
        /// background and shows red figures, otherwise a black background with white figures. The
        /// figure is Value minus DamagedValue, so a value of 80,000 with 6,000 damage reads
        /// $74,000.
        /// </summary>
        public void DisplayVehicleValue()
        {
            if (Game.GameTime < redTimer)
            {
                CGraphic.HudHandler.drawSprite2("timerbars", "all_red_bg", 0.88f, 0.906f, 0.2f, 0.04f, 255, 255, 255, 130);
                CGraphic.HudHandler.drawSprite2("timerbars", "all_black_bg", 0.88f, 0.906f, 0.2f, 0.04f, 255, 255, 255, 130);
                CGraphic.HudHandler.drawText3(VehicleData.Name + "'s Value", 0.78f, 0.89f, 0.4f, 255, 255, 255, 2, 0f, 0.87f);
                Function.Call(Hash.BEGIN_TEXT_COMMAND_DISPLAY_TEXT, "STRING");
                // The #,### format adds thousands separators to the remaining value.
                Function.Call(Hash.ADD_TEXT_COMPONENT_SUBSTRING_PLAYER_NAME, "$" + (VehicleData.Value - VehicleData.DamagedValue).ToString("#,###"));
                Function.Call(Hash.SET_TEXT_COLOUR, 255, 0, 0, 255); //red
                Function.Call(Hash.SET_TEXT_SCALE, 0f, 0.56f);
                Function.Call(Hash.SET_TEXT_RIGHT_JUSTIFY, true);
                Function.Call(Hash.SET_TEXT_WRAP, 0.88f, 0.975f);
                Function.Call(Hash.END_TEXT_COMMAND_DISPLAY_TEXT, 0.87f, 0.885f, 0.1f);
            }
            else
            {
                CGraphic.HudHandler.drawSprite2("timerbars", "all_black_bg", 0.88f, 0.906f, 0.2f, 0.04f, 255, 255, 255, 130);
                CGraphic.HudHandler.drawText3(VehicleData.Name + "'s Value", 0.78f, 0.89f, 0.4f, 255, 255, 255, 2, 0f, 0.87f);
                Function.Call(Hash.BEGIN_TEXT_COMMAND_DISPLAY_TEXT, "STRING");
                Function.Call(Hash.ADD_TEXT_COMPONENT_SUBSTRING_PLAYER_NAME, "$" + (VehicleData.Value - VehicleData.DamagedValue).ToString("#,###"));
                Function.Call(Hash.SET_TEXT_COLOUR, 255, 255, 255, 255); //white
                Function.Call(Hash.SET_TEXT_SCALE, 0f, 0.56f);
                Function.Call(Hash.SET_TEXT_RIGHT_JUSTIFY, true);
                Function.Call(Hash.SET_TEXT_WRAP, 0.88f, 0.975f);
                Function.Call(Hash.END_TEXT_COMMAND_DISPLAY_TEXT, 0.87f, 0.885f, 0.1f);
            }
        }
        /// <summary>
        /// Called every frame while the target vehicle exists in stages 6 and 7. Outside the
        /// cooldown, a general hit costs from 1,000 to 5,000 and starts a 1 s cooldown, each newly
        /// broken door costs from 6,000 to 10,000, and each newly burst tyre from 6,000 to 8,000,
        /// once per part. Inside the cooldown, damage records are only cleared, so hits in that
        /// second are never charged later.
        /// </summary>
        public void VehicleDamageControl()
        {
            // The box disappears once damage reaches the value; at that point FailControl ends the
            // mission.
            if (VehicleData.DamagedValue < VehicleData.Value)
            {
                DisplayVehicleValue();
            }
            if (Game.GameTime > VehicleDamageTimer)
            {
                if (CEntity.Entities.HasEntityBeenDamagedByAnyObject(missionVehicle) || CEntity.Entities.HasEntityBeenDamagedByAnyPed(missionVehicle) || CEntity.Entities.HasEntityBeenDamagedByAnyVehicle(missionVehicle))
                {
                    VehicleData.DamagedValue += CMath.Maths.GetRandomIntInRange(1000, 5000);
                    // Clearing the last-damage record keeps the same hit from being counted again
                    // on the next check.
                    CEntity.Entities.ClearEntityLastDamageEntity(missionVehicle);
                    if (GTADEBUG) GTA.UI.Notification.Show("Vehicle Damaged", false);
                    redTimer = Game.GameTime + 500;
                    VehicleDamageTimer = Game.GameTime + 1000;
                }
                // Door and tyre checks also run only outside the cooldown, but they do not start
                // it.
                for (int i = 0; i < DoorsDamaged.Length; i++)
                {
                    if (!DoorsDamaged[i])
                    {
                        if (missionVehicle.Doors[(VehicleDoorIndex)i].IsBroken)
                        {
                            VehicleData.DamagedValue += CMath.Maths.GetRandomIntInRange(6000, 10000);
                            CEntity.Entities.ClearEntityLastDamageEntity(missionVehicle);
                            if (GTADEBUG) GTA.UI.Notification.Show($"Door Damaged {i}", false);
                            redTimer = Game.GameTime + 500;
                            DoorsDamaged[i] = true;
                        }
                    }
                }
                // Each of the 48 tyre indexes is probed for a burst, and a flag keeps each tyre
                // from being charged twice.
                for (int i = 0; i < TiresDamaged.Length; i++)
                {
                    if (!TiresDamaged[i])
                    {
                        if (CVehicle.Vehicles.IsVehicleTyreBurst(missionVehicle, i, false))
                        {
                            VehicleData.DamagedValue += CMath.Maths.GetRandomIntInRange(6000, 8000);
                            CEntity.Entities.ClearEntityLastDamageEntity(missionVehicle);
                            if (GTADEBUG) GTA.UI.Notification.Show("Tire Damaged", false);
                            redTimer = Game.GameTime + 500;
                            TiresDamaged[i] = true;
                        }
                    }
                }
            }
            else
            {
                // During the cooldown the record is cleared without charging, so damage never
                // builds up for the next check.
                if (CEntity.Entities.HasEntityBeenDamagedByAnyObject(missionVehicle) || CEntity.Entities.HasEntityBeenDamagedByAnyPed(missionVehicle) || CEntity.Entities.HasEntityBeenDamagedByAnyVehicle(missionVehicle))
                {
                    CEntity.Entities.ClearEntityLastDamageEntity(missionVehicle);
                }
            }
        }

        /// <summary>
        /// Prepares the run before any stage executes: it reads the selected vehicle, sets the
        /// garage respawn, clears and caps the wanted level, turns off wanted and flight music,
        /// gang hassle and the respawn stat, and starts the music. MissionCleanup undoes these
        /// settings.
        /// </summary>
        public override void StartMission()
        {
            base.StartMission();
            // VehicleData has to be read here, because every subtitle, the value display and the
            // payout read from it.
            VehicleData = BusinessComputer.SelectedVehicle;
            Respawn.playerSpawn = Respawn.SpawnHere(new Vector4(-1290.512f, -796.658f, 16.59339f, 132.5893f));
            Game.Player.WantedLevel = 0;
            MaxWantedLevel = 0;
            Audio.SetAudioFlag(AudioFlags.WantedMusicDisabled, true);
            Audio.SetAudioFlag(AudioFlags.DisableFlightMusic, true);
            Mission.GangHassle(false);
            Respawn.SetRespawnStat(false);
            // One of four opening music events is picked at random, then the idle and collect
            // events follow.
            switch (CMath.Maths.GetRandomIntInRange(0, 4))
            {
                case 0: CAudio.Audios.TRIGGER_MUSIC_EVENT("MPSUM2_EXEC_IDLE_START"); break;
                case 1: CAudio.Audios.TRIGGER_MUSIC_EVENT("MP_MC_TUNER_START_MUSIC"); break;
                case 2: CAudio.Audios.TRIGGER_MUSIC_EVENT("MP_MC_FIXER_START_MUSIC"); break;
                case 3: CAudio.Audios.TRIGGER_MUSIC_EVENT("MP_CHF_START"); break;
            }
            CAudio.Audios.TRIGGER_MUSIC_EVENT("MPSUM2_EXEC_IDLE");
            CAudio.Audios.TRIGGER_MUSIC_EVENT("PROLOGUE_TEST_COLLECT_MONEY");
        }
        /// <summary>
        /// Runs the current stage once per update. Stages that use a blip create it on one frame
        /// and test for arrival from the next, because the else branch only runs once the blip
        /// exists. Stages that call cutscene or transition helpers block inside them, and the stage
        /// number only changes after they return.
        /// </summary>
        public override void UpdateMission()
        {
            base.UpdateMission();
            switch (MissionCase)
            {
                // Stage 0: behind a fade, leaves the business computer, places the player outside
                // the garage with the bag walk style and a forced walk, then shows the mission
                // title and briefing.
                case 0:
                    Screen.FadeOut(1000);
                    BusinessComputerScaleform.DrawComputerTimed(1000);
                    BusinessComputer.ExitComputer();
                    Function.Call(Hash.PLAY_SOUND_FRONTEND, -1, "Garage_Door_Close", "GTAO_Script_Doors_Faded_Screen_Sounds", true);
                    Wait(5000);
                    Peds.SetPedClipSet(Game.Player.Character, "move_m@bag", 1f);
                    Peds.GetPedDuffelBagOn(Game.Player.Character, 82, 3);
                    Players.SetPlayerPos(-1286.606f, -793.6342f, 16.59347f, 128.8591f);
                    Players.ResetPlayerInputGait();
                    // The simulated forward input for 2 s, with the walk motion state, starts the
                    // player walking out as the screen fades in.
                    Players.SimulatePlayerInputGait(1f, 2000, 0f, true, false);
                    Peds.ForcePedMotionState(Game.Player.Character, CPed.Peds.MotionStates.Walk, false, CPed.Peds.ExitStates.None, false);
                    Screen.FadeIn(1000);
                    Wait(1000);
                    // The shard is created, shown and released in one step, so the field does not
                    // hold it afterwards.
                    missionShard = new MissionShard(false);
                    missionShard.Shard_In("VEHICLE IMPORT", "Import the " + VehicleData.Name + ".", 0, 0.3f);
                    missionShard = null;
                    CGraphic.HudHandler.ShowNotificationExtra("char_gooch", "char_gooch", "The Gooch", "", false, new string[]
                    { "There's this heist crew that's going to take on the Diamond Casino. ",
"And yes you guessed it, they are using our " + VehicleData.Name + " as their getaway." });
                    CGraphic.HudHandler.ShowNotificationExtra("char_gooch", "char_gooch", "The Gooch", "", false, new string[]
                    { "Now they're held up in a garage, that is neighboring an abandoned arcade. ",
 "Try and guess what the explosives are for." });
                    GTA.UI.Notification.Show("Equipment added:\nPlastic Explosive Device", false);
                    MissionCase = 1;
                    break;
                // Stage 1: a yellow blip marks the chosen arcade, and coming within 50 m of it
                // moves to the sneak-in stage.
                case 1:
                    if (missionBlip == null)
                    {
                        missionBlip = CGraphic.HudHandler.CreateMissionBlip(ArcadeLocs[RandomLocation], BlipSprite.Standard, BlipColor.Yellow);
                    }
                    else
                    {
                        CGraphic.HudHandler.ShowSubtitle("Go to the ~y~Abandoned Arcade.~w~", 2500, true);
                        if (Game.Player.Character.Position.DistanceTo(missionBlip.Position) < 50f)
                        {
                            missionBlip.Delete();
                            missionBlip = null;
                            CGraphic.HudHandler.CLEAR_GPS_ROUTE();
                            CGraphic.HudHandler.ShowNotificationExtra("char_gooch", "char_gooch", "The Gooch", "", false, new string[]
                            { "Did you guess it yet... no it's not for a bag of chips this time. Man, look, ", 
          "Ik I made you kill all of those people over some bags of fritos but DAMN, ",
          "When you gonna get off my ass for that." });
                            MissionCase = 2;
                        }
                    }
                    break;
                // Stage 2: a smaller blip and a ground marker, and coming within 1.5 m of the
                // entrance runs EnterArcade.
                case 2:
                    if (missionBlip == null)
                    {
                        missionBlip = CGraphic.HudHandler.CreateMissionBlip(ArcadeLocs[RandomLocation], BlipSprite.Standard, BlipColor.Yellow);
                        missionBlip.Scale = 0.7f;
                        CGraphic.HudHandler.CLEAR_GPS_ROUTE();
                    }
                    else
                    {
                        CGraphic.HudHandler.ShowSubtitle("Sneak into the ~y~Abandoned Arcade.~w~", 2500, true);
                        CGraphic.HudHandler.DrawMissionMarker(missionBlip.Position, 10f, new Vector3(0.4f, 0.4f, 0.5f), Color.Yellow);
                        if (Game.Player.Character.Position.DistanceTo(missionBlip.Position) < 1.5f)
                        {
                            missionBlip.Delete();
                            missionBlip = null;
                            CGraphic.HudHandler.CLEAR_GPS_ROUTE();
                            // EnterArcade blocks until the player is inside and the basement is
                            // built, so the suspense music and briefing come after the fade-in.
                            EnterArcade();
                            CAudio.Audios.TRIGGER_MUSIC_EVENT("MP_CHF_SUSPENSE_HIGH");
                            CGraphic.HudHandler.ShowNotificationExtra("char_gooch", "char_gooch", "The Gooch", "", false, new string[]
                        { "Go check out it's basement down below. That's where the bomb will be used." });
                            MissionCase = 3;
                        }
                    }
                    break;
                // Stage 3: there is no blip; the stage moves on as soon as the player is inside
                // the basement interior.
                case 3:
                    CGraphic.HudHandler.ShowSubtitle("Go to the Basement.", 2500, true);
                    if (Interiors.IsEntityInInterior(Game.Player.Character, ArcadePlanIntID))
                    {
                        CGraphic.HudHandler.ShowNotificationExtra("char_gooch", "char_gooch", "The Gooch", "", false, new string[]
                        { "So this crew has no idea about the Weak-ASS, Breachable-ASS wall right next to their little ", 
  "operation. That will come crumbling down... like that wall... ",
  "that will also literally ", "be crumbling down." });
                        MissionCase = 4;
                    }
                    break;
                // Stage 4: a crate blip shown on the minimap only, plus a marker at the wall.
                // Within 1 m of a point at floor level just in front of it, Context runs the bomb
                // cutscene.
                case 4:
                    if (missionBlip == null)
                    {
                        missionBlip = CGraphic.HudHandler.CreateMissionBlip(new Vector3(2696.801f, -373.41238f, -54.180943f), BlipSprite.Crate, BlipColor.Red);
                        missionBlip.DisplayType = BlipDisplayType.MiniMapOnly;
                    }
                    else
                    {
                        CGraphic.HudHandler.ShowSubtitle("Plant the ~r~Bomb~w~ on the Wall.", 2500, true);
                        // The marker is drawn every frame at a point slightly offset from the 1 m
                        // trigger point, which sits at floor level.
                        World.DrawMarker(MarkerType.VerticalCylinder, new Vector3(2696.801f, -373.37238f, -54.180943f),
                                new Vector3(0f, 0f, 90f), Vector3.Zero,
                                new Vector3(0.5f, 0.5f, 0.2f), Color.White);
                        if (Game.Player.Character.Position.DistanceTo(new Vector3(2696.801f, -373.0124f, -54.78094f)) < 1f)
                        {
                            CGraphic.HudHandler.DisplayHelpTextFrame("Press ~INPUT_CONTEXT~ to plant the bomb.");
                            if (Game.IsControlJustPressed(Control.Context))
                            {
                                PlantBombOnWallCutscene();
                                CGraphic.HudHandler.ShowNotificationExtra("char_gooch", "char_gooch", "The Gooch", "", false, new string[]
                        { "KABLAMOW, now take that beauty and bring'er back to the garage." });
                                MissionCase = 5;
                            }
                        }
                    }
                    break;
                // Stage 5: waits until the player sits in the target vehicle. Its damage record is
                // cleared on entry, so hits taken during the fight are not charged when stage 6
                // starts pricing.
                case 5:
                    CGraphic.HudHandler.ShowSubtitle("Steal the ~b~" + VehicleData.Name + ".~w~", 2500, true);
                    if (missionVehicle != null && Game.Player.Character.CurrentVehicle == missionVehicle)
                    {
                        GTA.UI.Notification.Show("You collected the " + VehicleData.Name + ".", false);
                        CEntity.Entities.ClearEntityLastDamageEntity(missionVehicle);
                        MissionCase = 6;
                    }
                    break;
                // Stage 6: while the player drives the vehicle, its blip is hidden and an exit
                // blip and marker are shown. Out of the vehicle, the exit blip is removed and the
                // vehicle blip shown again, so leaving the car points the player back at it.
                // Reaching within 3 m of the exit point runs ExitArcade.
                case 6:
                    if (missionVehicle != null)
                    {
                        VehicleDamageControl();
                        if (Game.Player.Character.CurrentVehicle == missionVehicle)
                        {
                            if (!CAudio.Audios.TRIGGER_MUSIC_EVENT("FIXER_MED_INTENSITY"))
                            {
                                CAudio.Audios.TRIGGER_MUSIC_EVENT("FIXER_MED_INTENSITY");
                            }
                            CGraphic.HudHandler.ShowSubtitle("Exit the ~y~Garage.~w~", 2500, true);
                            if (missionVehicle.AttachedBlip != null)
                            {
                                missionVehicle.AttachedBlip.Alpha = 0;
                            }
                            CGraphic.HudHandler.DrawMissionMarker(new Vector3(2679.082f, -389.4421f, -56.38094f), 30, new Vector3(1.5f, 1.5f, 0.5f), Color.Yellow);
                            if (missionBlip == null)
                            {
                                missionBlip = CGraphic.HudHandler.CreateMissionBlip(new Vector3(2679.082f, -389.4421f, -55.38094f), BlipSprite.Standard, BlipColor.Yellow);
                                missionBlip.Scale = 0.7f;
                                CGraphic.HudHandler.CLEAR_GPS_ROUTE();
                            }
                            if (Game.Player.Character.CurrentVehicle.Position.DistanceTo(new Vector3(2679.082f, -389.4421f, -55.38094f)) < 3f)
                            {
                                if (missionBlip != null)
                                {
                                    missionBlip.Delete();
                                    missionBlip = null;
                                    CGraphic.HudHandler.CLEAR_GPS_ROUTE();
                                }
                                // ExitArcade blocks behind a fade, and the stage changes once the
                                // vehicle is on the street.
                                ExitArcade();
                                MissionCase = 7;
                            }
                        }
                        else
                        {
                            if (!CAudio.Audios.TRIGGER_MUSIC_EVENT("FIXER_VEHICLE_ACTION"))
                            {
                                CAudio.Audios.TRIGGER_MUSIC_EVENT("FIXER_VEHICLE_ACTION");
                            }
                            CGraphic.HudHandler.ShowSubtitle("Enter the ~b~" + VehicleData.Name + ".~w~", 2500, true);
                            if (missionBlip != null)
                            {
                                missionBlip.Delete();
                                missionBlip = null;
                                CGraphic.HudHandler.CLEAR_GPS_ROUTE();
                            }
                            if (missionVehicle.AttachedBlip != null)
                            {
                                missionVehicle.AttachedBlip.Alpha = 255;
                            }
                        }
                    }
                    break;
                // Stage 7: the same in-vehicle and out-of-vehicle handling as stage 6, now aimed
                // at the garage. Arriving within 3 m stops the music and pays out.
                case 7:
                    if (missionVehicle != null)
                    {
                        VehicleDamageControl();
                        if (Game.Player.Character.CurrentVehicle == missionVehicle)
                        {
                            if (!CAudio.Audios.TRIGGER_MUSIC_EVENT("FIXER_MED_INTENSITY"))
                            {
                                CAudio.Audios.TRIGGER_MUSIC_EVENT("FIXER_MED_INTENSITY");
                            }
                            CGraphic.HudHandler.ShowSubtitle("Deliver the ~b~" + VehicleData.Name + "~w~ to the ~y~Gooch Garage.~w~", 2500, true);
                            if (missionVehicle.AttachedBlip != null)
                            {
                                missionVehicle.AttachedBlip.Alpha = 0;
                            }
                            CGraphic.HudHandler.DrawMissionMarker(new Vector3(-1286.902f, -793.8145f, 16.59329f), 30, new Vector3(2.5f, 2.5f, 0.5f), Color.Yellow);
                            if (missionBlip == null)
                            {
                                missionBlip = CGraphic.HudHandler.CreateMissionBlip(new Vector3(-1286.902f, -793.8145f, 17.59329f), BlipSprite.GoGarage, BlipColor.Yellow);
                                missionBlip.Name = "The Gooch Garage";
                            }
                            if (Game.Player.Character.CurrentVehicle.Position.DistanceTo(new Vector3(-1286.902f, -793.8145f, 17.59329f)) < 3f)
                            {
                                CAudio.Audios.Stop_Music_Event();
                                if (missionBlip != null)
                                {
                                    missionBlip.Delete();
                                    missionBlip = null;
                                    CGraphic.HudHandler.CLEAR_GPS_ROUTE();
                                }
                                // The vehicle is made invincible, the player is moved out with
                                // control off, and it is locked so it cannot be taken again before
                                // cleanup.
                                missionVehicle.IsInvincible = true;
                                if (Game.Player.Character.CurrentVehicle != null)
                                {
                                    CPlayer.Players.SetPlayerControl(false, CPlayer.Players.PlayerControlFlags.Silent);
                                    Wait(2000);
                                    Game.Player.Character.Task.LeaveVehicle(LeaveVehicleFlags.None);
                                    Wait(1000);
                                    CPlayer.Players.SetPlayerControl(true, CPlayer.Players.PlayerControlFlags.Silent);
                                }
                                missionVehicle.LockStatus = VehicleLockStatus.Locked;
                                // Payout. With a value of 100,000, each 25% cut is 25,000 and the
                                // player share is 50,000, so 12,000 of damage leaves a final take
                                // of 38,000. Math.Round rounds halves to even by default, so a
                                // value of 12,345 gives a share of 6172 from 6172.5.
                                int CompleteMonetaryValue = VehicleData.Value;
                                int PSDeduct = (int)Math.Round((25 * VehicleData.Value) / 100.0);
                                int EmployeedeDuct = (int)Math.Round((25 * VehicleData.Value) / 100.0);
                                int PlayerShare = (int)Math.Round((50 * VehicleData.Value) / 100.0);
                                CompleteMonetaryValue -= PSDeduct;
                                CompleteMonetaryValue -= EmployeedeDuct;
                                CompleteMonetaryValue -= PlayerShare;
                                int FinalTakenMonetaryValue = PlayerShare - VehicleData.DamagedValue;
                                MissionShardWall shardWall = new MissionShardWall("~w~Vehicle Sold~w~", VehicleData.Name ?? "", 1000, 100, 0, 4, 0, 13000, true,
                                    "Your Final Take", "$" + FinalTakenMonetaryValue.ToString("#,###"));
                                shardWall.AddShardChunk("Value", "$" + VehicleData.Value.ToString("#,###"));
                                shardWall.AddShardChunk("Vivian's Cut", "-$" + PSDeduct.ToString("#,###"));
                                shardWall.AddShardChunk("Gooch's Cut", "-$" + EmployeedeDuct.ToString("#,###"));
                                // With the #,### format a zero prints as an empty string, so zero
                                // damage uses the plain ToString to show -$0.
                                if (VehicleData.DamagedValue == 0)
                                {
                                    shardWall.AddShardChunk("Vehicle Damage", $"-${VehicleData.DamagedValue.ToString()}");
                                }
                                else
                                {
                                    shardWall.AddShardChunk("Vehicle Damage", "-$" + VehicleData.DamagedValue.ToString("#,###"));
                                }
                                shardWall.AddShardChunk(Game.Player.Name + "'s Cut", "$" + PlayerShare.ToString("#,###"));
                                // DisplayShardWall shows the breakdown before the fade to the
                                // garage interior.
                                shardWall.DisplayShardWall();
                                Screen.FadeOut(1000);
                                Wait(1000);
                                // The garage interior is loaded and the player placed inside
                                // behind the fade, then walked forward as in stage 0.
                                GarageBusinessInterior.LoadGarageInterior();
                                Players.SetPlayerPos(1211.244f, -3252.333f, -49.99777f, 87.21058f);
                                Wait(4000);
                                Screen.FadeIn(1000);
                                Players.ResetPlayerInputGait();
                                Players.SimulatePlayerInputGait(1f, 2000, 0f, true, false);
                                Peds.ForcePedMotionState(Game.Player.Character, CPed.Peds.MotionStates.Walk, false, CPed.Peds.ExitStates.None, false);
                                if (GTADEBUG) GTA.UI.Notification.Show("$" + FinalTakenMonetaryValue.ToString("#,###"), false);
                                // The money goes in before EndMission, whose cleanup then deletes
                                // the delivered vehicle.
                                Game.Player.Money += FinalTakenMonetaryValue;
                                EndMission(true);
                            }
                        }
                        else
                        {
                            if (!CAudio.Audios.TRIGGER_MUSIC_EVENT("FIXER_VEHICLE_ACTION"))
                            {
                                CAudio.Audios.TRIGGER_MUSIC_EVENT("FIXER_VEHICLE_ACTION");
                            }
                            CGraphic.HudHandler.ShowSubtitle("Enter the ~b~" + VehicleData.Name + ".~w~", 2500, true);
                            if (missionBlip != null)
                            {
                                missionBlip.Delete();
                                missionBlip = null;
                                CGraphic.HudHandler.CLEAR_GPS_ROUTE();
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
        /// Per-frame bookkeeping that runs alongside UpdateMission: respawn point, fail check,
        /// wanted cap and population density. The crew and vehicle lists are checked only while the
        /// basement scene is loaded.
        /// </summary>
        public override void UpdateStats()
        {
            base.UpdateStats();
            SpawnControl();
            FailControl();
            CPlayer.Players.SetMaxWantedLevel(MaxWantedLevel);
            CPed.Peds.SetPedDensityMultiplierThisFrame(PedDensityMultiplier);
            CVehicle.Vehicles.SetVehicleDensityMultiplierThisFrame(VehicleDensityMultiplier);
            CVehicle.Vehicles.SetRandomVehicleDensityMultiplierThisFrame(RandomVehicleDensityMultiplier);
            CVehicle.Vehicles.SetParkedVehicleDensityMultiplierThisFrame(ParkedVehicleDensityMultiplier);
            CVehicle.Vehicles.SetAmbientVehicleRangeMultiplierThisFrame(AmbientVehicleDensityMultiplier);
            if (AbandonedArcade != null)
            {
                CPed.Peds.CheckPedsList(AbandonedArcade.NPCs);
                CVehicle.Vehicles.CheckVehsList(AbandonedArcade.Vehs);
            }
        }
        /// <summary>
        /// Sets the respawn point for the current stage every frame. It is the garage front at
        /// stage 0, a random arcade point while outside, the arcade interior during stages 3 to 6,
        /// and a point near the vehicle on the drive home.
        /// </summary>
        public void SpawnControl()
        {
            switch (MissionCase)
            {
                case 0:
                    Respawn.playerSpawn = Respawn.SpawnHere(new Vector4(-1290.512f, -796.658f, 16.59339f, 132.5893f));
                    break;
                case 1: case 2:
                    // The random index uses the list's count as its bound, picking one of the two
                    // points for the chosen arcade.
                    Respawn.playerSpawn = Respawn.SpawnHere(ArcadeRespawns[RandomLocation][CMath.Maths.GetRandomIntInRange(0, ArcadeRespawns[RandomLocation].Count)]);
                    break;
                case 3: case 4: case 5: case 6:
                    // Two points are passed for the interior stages, one on the arcade floor and
                    // one in the basement.
                    Respawn.playerSpawn = Respawn.SpawnHere(new Vector4(2727.156f, -371.0864f, -48.39991f, 358.9258f), new Vector4(2721.197f, -360.0733f, -54.5868f, 103.612f));
                    break;
                case 7:
                    if (missionVehicle != null)
                    {
                        // A point within 20 m of the vehicle, dropped to ground height, facing the
                        // vehicle's heading.
                        Vector3 Vehspawn = missionVehicle.Position.Around(20f);
                        Respawn.playerSpawn = Respawn.SpawnHere(new Vector4(Vehspawn.X, Vehspawn.Y, World.GetGroundHeight(new Vector2(Vehspawn.X, Vehspawn.Y)), missionVehicle.Heading));
                    }
                    else
                    {
                        // Without a vehicle, the same is done around the player with heading 0.
                        Vector3 Vehspawn = Game.Player.Character.Position.Around(20f);
                        Respawn.playerSpawn = Respawn.SpawnHere(new Vector4(Vehspawn.X, Vehspawn.Y, World.GetGroundHeight(new Vector2(Vehspawn.X, Vehspawn.Y)), 0f));
                    }
                    break;
            }
        }
        /// <summary>
        /// Fails the mission from stage 3 onward when the target vehicle is wrecked or its value is
        /// used up, then shows the fail shard and ends the mission inside the same call.
        /// </summary>
        public void FailControl()
        {
            // An empty string means no failure. The value check runs second, so its message wins
            // when both hold.
            string FailString = "";
            switch (MissionCase)
            {
                case 3: case 4: case 5: case 6: case 7:
                    if (missionVehicle != null)
                    {
                        // Any one of these counts as destroyed: dead, not driveable under either
                        // argument, or engine health at or below zero.
                        if (missionVehicle.IsDead || !CVehicle.Vehicles.IsVehicleDriveable(missionVehicle, true) || !CVehicle.Vehicles.IsVehicleDriveable(missionVehicle, false) || CVehicle.Vehicles.GetVehicleEngineHealth(missionVehicle) <= 0)
                        {
                            FailString = "The " + VehicleData.Name + " was Destroyed.";
                        }
                        if (VehicleData.DamagedValue >= VehicleData.Value)
                        {
                            FailString = "The " + VehicleData.Name + " lost it's value.";
                        }
                    }
                    break;
            }
            // On failure: the blip is removed, music stopped, the fail shard shown, Failed set,
            // and EndMission called behind a fade.
            if (FailString != "")
            {
                if (missionBlip != null)
                {
                    missionBlip.Delete();
                    missionBlip = null;
                    CGraphic.HudHandler.CLEAR_GPS_ROUTE();
                }
                CAudio.Audios.Stop_Music_Event();
                missionShard = new MissionShard(false);
                missionShard.Shard_In("VEHICLE IMPORT FAILED", FailString, 0, 0.3f);
                missionShard = null;
                Screen.FadeOut(1000);
                Wait(1000);
                Failed = true;
                EndMission(true);
                Wait(1000);
                Screen.FadeIn(1000);
            }
        }
        /// <summary>
        /// Cleanup runs first, then Complete is recorded and the base class finishes.
        /// </summary>
        public override void EndMission(bool complete)
        {
            MissionCleanup();
            Complete = complete;
            base.EndMission(complete);
        }
        /// <summary>
        /// Blocks this script for the given milliseconds, which is how the helpers hold the current
        /// update until their sequence ends.
        /// </summary>
        public void Wait(int waitTime) => Script.Wait(waitTime);
        /// <summary>
        /// Undoes what StartMission and the stages set up: it restores the wanted cap of 5, gang
        /// hassle, respawn, audio flags, the phone, screen effect, bag and walk style. It then
        /// deletes every scene, prop, blip, camera and the vehicle that is still held, stops the
        /// alarm and refreshes the business car list. Each entity field is checked before use, so
        /// it can run from any stage.
        /// </summary>
        public void MissionCleanup()
        {
            MaxWantedLevel = 5;
            Mission.GangHassle(true);
            Respawn.SetRespawnStat(true);
            Audio.SetAudioFlag(AudioFlags.WantedMusicDisabled, false);
            Audio.SetAudioFlag(AudioFlags.DisableFlightMusic, false);
            Function.Call(Hash.DESTROY_MOBILE_PHONE);
            CGraphic.Graphics.ClearTimecycleModifier();
            PedOutfit.GetPedDuffelBagOff(Game.Player.Character);
            Peds.ResetPedMovementClipset(Game.Player.Character, 0f);
            CAudio.Audios.ReleaseNamedScriptAudioBank(AlarmAB);
            if (AbandonedArcade != null)
            {
                AbandonedArcade.DisposeScene();
                AbandonedArcade = null;
            }
            if (ArcadeWallDestroyed != null)
            {
                ArcadeWallDestroyed.DisposeScene();
                ArcadeWallDestroyed = null;
            }
            // A scene still held from an interrupted cutscene is taken back before AnimID is
            // reset.
            if (AnimID != 0) Peds.TakeOwnershipOfSynchronizedScene(AnimID);
            AnimID = 0;
            ClearAlarm();
            if (WallBlock != null)
            {
                WallBlock.Delete();
                WallBlock = null;
            }
            if (WallBlock2 != null)
            {
                WallBlock2.Delete();
                WallBlock2 = null;
            }
            if (BombBag != null)
            {
                BombBag.Delete();
                BombBag = null;
            }
            if (Bomb != null)
            {
                Bomb.Delete();
                Bomb = null;
            }
            if (missionBlip != null)
            {
                missionBlip.Delete();
                missionBlip = null;
                CGraphic.HudHandler.CLEAR_GPS_ROUTE();
            }
            // The vehicle is deleted on success too; by then it has been locked and paid for.
            if (missionVehicle != null)
            {
                missionVehicle.Delete();
                missionVehicle = null;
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
            // The computer's car list is refreshed as the last step of cleanup.
            BusinessComputer.RefreshCarList();
        }
    }
}
