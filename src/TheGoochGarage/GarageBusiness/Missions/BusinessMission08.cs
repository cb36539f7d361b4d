/*
 * Runs a vehicle-import mission as a tick-driven state machine. UpdateMission moves MissionCase
 * from 0 to 11, and UpdateStats runs alongside it to reassign respawn points, check failure
 * conditions and handle leaving and re-entering the archive interior for the current stage. The
 * player goes to one of three randomly chosen street entrances, enters an interior warehouse built
 * from an XML scene, clears its guards and hacks a laptop. The warehouse scene is then disposed
 * and an outpost scene is built, with the target car sitting inside the first listed vehicle.
 * After those guards fall, a cutscene rolls the car out, later hits lower its value through
 * VehicleDamageControl, and delivery splits the value into cuts and pays the rest. Many steps
 * block inside one call by looping on Wait, and MissionCleanup, run from EndMission, releases the
 * scenes, blips, cameras and helpers held in fields.
 */
using GTA;
using GTA.Math;
using GTA.Native;
using GTA.NaturalMotion;
using GTA.UI;
using CruelMasterMC.Common.CAudio;
using CruelMasterMC.Common.CCamera;
using CruelMasterMC.Common.CCutscene;
using CruelMasterMC.Common.CDEBUG;
using CruelMasterMC.Common.CEntity;
using CruelMasterMC.Common.CGraphic;
using CruelMasterMC.Common.CHackingMinigames;
using CruelMasterMC.Common.CInterior;
using CruelMasterMC.Common.CMath;
using CruelMasterMC.Common.CPed;
using CruelMasterMC.Common.CPlayer;
using CruelMasterMC.Common.CTask;
using CruelMasterMC.Common.CVehicle;
using CruelMasterMC.Common.CWeapon;
using CruelMasterMC.Common.XmlClasses;
using LemonUI;
using LemonUI.Menus;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Xml.Linq;
using static CruelMasterMC.Common.CCamera.Cameras;
using static CruelMasterMC.Common.CCutscene.CutsceneCreation;
using static CruelMasterMC.Common.CHackingMinigames.HackingPC;
using static CruelMasterMC.Common.CPed.Peds;
using static CruelMasterMC.Common.CPlayer.Players;
using static CruelMasterMC.Common.CTask.Tasks;
using static CruelMasterMC.Common.CVehicle.Vehicles;
using static CruelMasterMC.Common.CWeapon.Weapons;

namespace TheGoochGarage.GarageBusiness.Missions
{
    /// <summary>
    /// Mission subclass whose progress lives in public fields. MissionCase is read by
    /// UpdateMission, SpawnControl, FailControl and OutsideArchivesControl, so renumbering or
    /// inserting a stage means updating all four switches together.
    /// </summary>
    public class BusinessMission08 : Mission
    {
        /// <summary>
        /// Stage index: 0 briefing, 1–2 travel to the entrance, 3–5 inside the warehouse, 6 leaving
        /// it, 7–9 the outpost and its Avenger, 10 taking the car, 11 delivery. Only UpdateMission
        /// assigns it.
        /// </summary>
        public int MissionCase = 0;

        /// <summary>
        /// Record taken from BusinessComputer.SelectedVehicle in StartMission. Its Value and its
        /// running DamagedValue feed the HUD readout, the lost-value failure test and the payout.
        /// </summary>
        public VehicleComputerData VehicleData = null;

        /// <summary>
        /// The car to steal. SetupAvengerOutpost spawns it during stage 6, so it is null before
        /// then; SpawnControl and FailControl test it for null before using it.
        /// </summary>
        public Vehicle missionVehicle = null;
        /// <summary>
        /// Single reusable objective blip. Each stage creates it on a tick where it is null and
        /// acts on it on later ticks, then deletes and nulls it before changing stage, so the next
        /// stage's null check builds a fresh one.
        /// </summary>
        public Blip missionBlip = null;
        /// <summary>
        /// Handle of the synchronized scene used for the door kneel. It is nonzero only while
        /// EnterArchives runs, and MissionCleanup releases it if the mission ends mid-scene.
        /// </summary>
        public int AnimID = 0;

        /// <summary>
        /// Script cameras: EnterArchives uses only CutsceneCam, and OpenAvengerTrunk uses both.
        /// Each cutscene deletes and nulls them at its end, and MissionCleanup checks them again.
        /// </summary>
        public Camera CutsceneCam = null;
        public Camera CutsceneCam2 = null;

        /// <summary>
        /// Scenes loaded from XML level files, each exposing Scenery, NPCs and Vehs lists.
        /// ArchiveWarehouse exists from stage 2 to stage 6, and AvengerOutpost from stage 6 until
        /// cleanup.
        /// </summary>
        public XmlMapConverter ArchiveWarehouse;
        public XmlMapConverter AvengerOutpost;

        /// <summary>
        /// Laptop hacking minigame, created in stage 5 and driven by calling Update every frame
        /// until HackComplete is true.
        /// </summary>
        public HackingPC PCHack = null;

        /// <summary>
        /// Chosen once when the mission object is constructed. It indexes ArchiveLocs and
        /// ArchiveRespawns and selects the matching case in EnterArchives and ExitArchives, so all
        /// four must keep the same three entries, 0, 1 and 2.
        /// </summary>
        public int RandomLocation = Maths.GetRandomIntInRange(0, 3);

        /// <summary>
        /// Street entrance points, one per RandomLocation value. Stages 1 and 2 and the re-entry
        /// prompt in OutsideArchivesControl all place their blip here.
        /// </summary>
        public List<Vector3> ArchiveLocs = new List<Vector3>
        {
            new Vector3(858.491f, -1958.056f, 29.0673f),
            new Vector3(1049.125f, -2428.095f, 29.30457f),
            new Vector3(528.5186f, -1603.172f, 28.31276f),
        };
        /// <summary>
        /// Two respawn points per entrance, keyed by RandomLocation, with the heading in W.
        /// SpawnControl draws one of the pair while the mission is in stages 1 to 5.
        /// </summary>
        public Dictionary<int, List<Vector4>> ArchiveRespawns = new Dictionary<int, List<Vector4>>
        {
            {
                0, new List<Vector4>
                {
                new Vector4(849.1295f, -1967.713f, 28.29406f, 306.4819f),
                new Vector4(844.7531f, -1951.477f, 27.97643f, 250.4276f),
                }
            },
            {
                1, new List<Vector4>
                {
                new Vector4(1048.205f, -2402.047f, 28.92789f, 185.0709f),
                new Vector4(1040.283f, -2453.225f, 27.48197f, 345.8442f),
                }
            },
            {
                2, new List<Vector4>
                {
                new Vector4(527.2288f, -1591.765f, 28.28874f, 157.0353f),
                new Vector4(517.368f, -1602.883f, 28.29162f, 290.7726f),
                }
            },
        };
        /// <summary>
        /// Short-range laptop blip shown only on the zoomed map. Stage 4 creates it, and
        /// OutsideArchivesControl hides it while the player is outside the interior and makes it
        /// visible again on return.
        /// </summary>
        public Blip LaptopBlip = null;

        /// <summary>
        /// Interior ID resolved once at construction from a point inside the warehouse.
        /// IsInArchiveWarehouse compares the player's interior against it, and SetupArchives binds
        /// the scene's entities to it.
        /// </summary>
        public uint ArchiveIntID = Interiors.GetInteriorFromCoords(new Vector3(1059.872f, -3099.554f, -38.9999f));
        public uint ArchiveRoomKey = 2748103130u;

        /// <summary>
        /// Dictionary for the door kneel. The player's clip is looked up as kneel_down_0{r} and the
        /// camera's clip as kneel_down_0{r}_cam.
        /// </summary>
        public string ArchiveEnterAD = "anim@scripted@ulp_missions@garageopen@male@";

        /// <summary>
        /// Builds the warehouse scene and configures its content. It blocks the calling tick until
        /// the converter reports SceneCreated, so the lists read below are filled. It must run
        /// before EnterArchives so the guards are already in place when the player appears inside.
        /// </summary>
        public void SetupArchives()
        {
            ArchiveWarehouse = new XmlMapConverter($@"scripts\TGGAssets\LevelDesign\BM_08\ArchiveWarehouse.xml");

            while (ArchiveWarehouse == null)
            {
                Wait(0);
            }

            while (ArchiveWarehouse.SceneCreated == false)
            {
                Wait(0);
            }

            // Every list here skips null entries. Props are frozen in place and, like the guards
            // and vehicles below, bound to ArchiveIntID through Interiors.RetainEntityInInterior.
            List<Prop> Scenery = ArchiveWarehouse.Scenery;
            List<Ped> NPCs;
            List<Vehicle> Vehs;

            #region Scenery
            if (Scenery.Count > 0)
            {
                for (int i = 0; i < Scenery.Count; i++)
                {
                    if (Scenery[i] != null)
                    {
                        Scenery[i].IsPositionFrozen = true;
                        Interiors.RetainEntityInInterior(Scenery[i], ArchiveIntID);
                    }
                }
            }
            #endregion

            #region NPCs
            NPCs = ArchiveWarehouse.NPCs;

            // Guards here get red enemy blips named Guards at once. Outpost guards get theirs only
            // in stage 7, once the player is within 100 m.
            Peds.BlipPedsList(NPCs, (int)BlipSprite.Enemy, BlipColor.Red, "Guards");

            if (NPCs.Count > 0)
            {
                for (int i = 0; i < NPCs.Count; i++)
                {
                    if (NPCs[i] != null)
                    {
                        Interiors.RetainEntityInInterior(NPCs[i], ArchiveIntID);

                        // Heavy armor with low accuracy, and only 8 m of sight, hearing and
                        // peripheral range, so a guard notices the player only at close quarters.
                        NPCs[i].Armor = 200;
                        NPCs[i].ShootRate = 15;
                        NPCs[i].Accuracy = 20;
                        NPCs[i].FiringPattern = FiringPattern.BurstFire;
                        NPCs[i].SeeingRange = 8f;
                        NPCs[i].HearingRange = 8f;
                        NPCs[i].VisualFieldPeripheralRange = 8f;

                        Peds.SetPedCombatAttributes(NPCs[i], CombatAttributes.DisablePursuitAgainstPlayer, true);
                        Peds.SetPedCombatAttributes(NPCs[i], CombatAttributes.DisplaceWhileInCombat, false);
                        Peds.SetPedCombatAttributes(NPCs[i], CombatAttributes.UseCoverAgainstPlayersThreats, false);
                        Peds.SetPedCombatAttributes(NPCs[i], CombatAttributes.AlwaysEquipBestWeapon, true);
                        Peds.SetPedCombatAttributes(NPCs[i], CombatAttributes.ReturnToHomeAfterCombatComplete, true);
                        Peds.SetPedCombatAttributes(NPCs[i], CombatAttributes.UseCoverInsteadOfRetreatingIfInjured, true);

                        Peds.SetPedCombatAbility(NPCs[i], CombatAbilityLevel.Professional);
                        // Combat movement and the weapon below are drawn at random for each guard,
                        // so the same scene arms and moves its guards differently from run to run.
                        Peds.SetPedCombatMovement(NPCs[i], Maths.GetRandomIntInRange(1, 4));

                        WeaponHash wh = WeaponHash.Pistol;
                        switch (Maths.GetRandomIntInRange(0, 3))
                        {
                            case 0:
                                wh = WeaponHash.Pistol;
                                break;
                            case 1:
                                wh = WeaponHash.PumpShotgun;
                                break;
                            case 2:
                                wh = WeaponHash.HeavyRifle;
                                break;
                        }

                        Weapons.GiveWeaponToPed(NPCs[i], wh, 10000);
                        Weapons.SetCurrentPedWeapon(NPCs[i], wh, true);

                        // Each guard joins AiTeam, and hate is set both ways between AiTeam and
                        // playersTeam. Repeating the two relationship calls for each guard gives
                        // the same result every time.
                        NPCs[i].RelationshipGroup = AiTeam;
                        Peds.SetRelationshipBetweenGroups(RelationshipTypes.Hate, AiTeam, playersTeam);
                        Peds.SetRelationshipBetweenGroups(RelationshipTypes.Hate, playersTeam, AiTeam);

                        //get ped a task
                        switch (CruelMasterMC.Common.CMath.Maths.GetRandomIntInRange(0, 5))
                        {
                            case 0:
                                NPCs[i].Task.StartScenario("WORLD_HUMAN_SMOKING", NPCs[i].Heading);
                                break;
                            case 1:
                                NPCs[i].Task.StartScenario("WORLD_HUMAN_GUARD_STAND", NPCs[i].Heading);
                                break;
                            case 2:
                                NPCs[i].Task.StartScenario("WORLD_HUMAN_STAND_MOBILE", NPCs[i].Heading);
                                break;
                            case 3:
                                NPCs[i].Task.StartScenario("WORLD_HUMAN_DRINKING", NPCs[i].Heading);
                                break;
                            case 4:
                                NPCs[i].Task.StartScenario("WORLD_HUMAN_HANG_OUT_STREET", NPCs[i].Heading);
                                break;
                        }

                        // The weapon equipped above is swapped for unarmed after the scenario
                        // starts, so the guard idles empty-handed; AlwaysEquipBestWeapon was set
                        // earlier for combat.
                        Weapons.SetCurrentPedWeapon(NPCs[i], WeaponHash.Unarmed, true);
                    }
                }
            }
            #endregion

            #region Vehicles
            // Scene vehicles are locked so the player cannot take them, and they are retained in
            // the warehouse interior like the props and guards.
            Vehs = ArchiveWarehouse.Vehs;

            if (Vehs.Count > 0)
            {
                for (int i = 0; i < Vehs.Count; i++)
                {
                    if (Vehs[i] != null)
                    {
                        Vehs[i].LockStatus = VehicleLockStatus.Locked;
                        Interiors.RetainEntityInInterior(Vehs[i], ArchiveIntID);
                    }
                }
            }
            #endregion
        }

        /// <summary>
        /// Plays a kneel-at-the-door synchronized scene at the chosen entrance, then teleports the
        /// player inside under a fade. It is called from stage 2 and from OutsideArchivesControl on
        /// re-entry. It does not build the scene, so SetupArchives must already have run.
        /// </summary>
        public void EnterArchives()
        {
            // Stealth and action mode are turned off and the weapon put away, so the kneel starts
            // from an unarmed stance.
            Peds.SetPedStealthMovement(Game.Player.Character, false, "DEFAULT_ACTION");
            Peds.SetPedUsingActionMode(Game.Player.Character, false, -1, "DEFAULT_ACTION");
            Game.Player.Character.Weapons.Select(WeaponHash.Unarmed);
            HudHandler.HudandRadar(false, false);

            Tasks.LoadDict(ArchiveEnterAD);

            Wait(50);

            CutsceneCam = Cameras.CreateCam("DEFAULT_ANIMATED_CAMERA", true);

            while (CutsceneCam == null)
            {
                Wait(0);
            }

            // r picks one numbered clip set. For example, r = 2 plays kneel_down_02 on the player
            // and kneel_down_02_cam on the camera; both use the same r so the two stay matched.
            int r = Maths.GetRandomIntInRange(1, 4);
            // Each entrance places the player at its ArchiveLocs point and anchors the scene at a
            // nearby hand-placed point with the same heading. If an entrance point moves, its
            // scene origin has to move with it.
            switch (RandomLocation)
            {
                case 0:
                    SetPlayerPos(ArchiveLocs[RandomLocation].X, ArchiveLocs[RandomLocation].Y, ArchiveLocs[RandomLocation].Z, 266.6519f);
                    AnimID = Peds.CreateSynchronizedScene(new Vector3(858.95667f, -1958.272f, 29.06731f), new Vector3(0, 0, 266.6519f));
                    break;
                case 1:
                    SetPlayerPos(ArchiveLocs[RandomLocation].X, ArchiveLocs[RandomLocation].Y, ArchiveLocs[RandomLocation].Z, 270.0647f);
                    AnimID = Peds.CreateSynchronizedScene(new Vector3(1049.352f, -2428.09f, 29.2879f), new Vector3(0, 0, 270.0647f));
                    break;
                case 2:
                    SetPlayerPos(ArchiveLocs[RandomLocation].X, ArchiveLocs[RandomLocation].Y, ArchiveLocs[RandomLocation].Z, 231.7438f);
                    AnimID = Peds.CreateSynchronizedScene(new Vector3(528.4572f, -1603.222f, 28.32338f), new Vector3(0, 0, 231.7438f));
                    break;
            }
            Tasks.TaskSynchronizedScene(Game.Player.Character, AnimID, ArchiveEnterAD, $"kneel_down_0{r}", 1000f, 1000f, 2, 0, 1000f, 0);

            switch (Maths.GetRandomIntInRange(0, 2))
            {
                case 0:
                    Cameras.PlaySynchronizedCamAnim(CutsceneCam, AnimID, $"kneel_down_0{r}_cam", ArchiveEnterAD);
                    break;
                case 1:
                    Cameras.PlaySynchronizedCamAnim(CutsceneCam, AnimID, $"kneel_down_0{r}_cam", ArchiveEnterAD);
                    break;
            }

            // The animated camera is made the rendering camera directly, with no interpolation, so
            // the view switches at once.
            World.RenderingCamera = CutsceneCam;

            // Blocks until the scene is 80 percent played. Fading out at that point hides the rest
            // of the animation and the teleport that follows.
            while (Peds.GetSynchronizedScenePhase(AnimID) < 0.8f)
            {
                Wait(0);
            }

            Screen.FadeOut(1000);
            Wait(1000);
            Function.Call(Hash.PLAY_SOUND_FRONTEND, -1, "Garage_Door_Open", "GTAO_Script_Doors_Faded_Screen_Sounds", true);
            // The HUD comes back while the screen is still black, before the camera is removed and
            // the scene released.
            HudHandler.HudandRadar(true, true);

            if (CutsceneCam != null)
            {
                CutsceneCam.Delete();
                CutsceneCam = null;
            }
            World.RenderingCamera = null;
            // Releasing the scene and resetting AnimID to 0 keeps MissionCleanup from releasing it
            // a second time.
            Peds.TakeOwnershipOfSynchronizedScene(AnimID);
            AnimID = 0;
            Game.Player.Character.Task.ClearAll();

            // Teleport to the entry point inside the warehouse. The screen stays black for 2 s
            // after it before fading back in.
            SetPlayerPos(1072.009f, -3102.549f, -39.99996f, 88.90437f);
            Wait(2000);
            Screen.FadeIn(1000);
        }

        /// <summary>
        /// Reverse of the entry. It fades out, places the player at the street entrance for
        /// RandomLocation and fades back in after 2 s. Only stage 6 calls it, and only while the
        /// player is still inside.
        /// </summary>
        public void ExitArchives()
        {
            Screen.FadeOut(1000);
            Wait(1000);
            switch (RandomLocation)
            {
                case 0:
                    SetPlayerPos(858.1611f, -1958.195f, 29.06734f, 109.987f);
                    break;
                case 1:
                    SetPlayerPos(1048.155f, -2427.563f, 29.30454f, 44.79305f);
                    break;
                case 2:
                    SetPlayerPos(527.4229f, -1602.065f, 28.14518f, 49.48088f);
                    break;
            }

            Wait(2000);
            Screen.FadeIn(1000);
        }

        /// <summary>
        /// True while the player's current interior is the warehouse. Stages 3 to 6 and
        /// OutsideArchivesControl use it to tell inside from outside.
        /// </summary>
        public bool IsInArchiveWarehouse() => Interiors.GetInteriorFromEntity(Game.Player.Character) == ArchiveIntID;

        /// <summary>
        /// Runs every tick from UpdateStats and acts only in stages 3, 4 and 5. If the player is
        /// outside the warehouse, for example after respawning at a street point, the laptop blip
        /// is hidden and a small entrance blip and marker lead back. Stepping within 1.5 m replays
        /// EnterArchives without rebuilding the scene, so guards already killed stay dead.
        /// </summary>
        public void OutsideArchivesControl()
        {
            switch (MissionCase)
            {
                case 3:
                case 4:
                case 5:

                    if (!IsInArchiveWarehouse())
                    {
                        if (LaptopBlip != null)
                        {
                            LaptopBlip.Alpha = 0;
                        }

                        if (missionBlip == null)
                        {
                            // The blip is created on one tick and checked from the next. The GPS
                            // route is cleared at once, so only the marker and the blip guide the
                            // player.
                            missionBlip = HudHandler.CreateMissionBlip(ArchiveLocs[RandomLocation], BlipSprite.Standard, BlipColor.Yellow);
                            missionBlip.Scale = 0.7f;
                            HudHandler.CLEAR_GPS_ROUTE();
                        }
                        else
                        {
                            HudHandler.ShowSubtitle("Enter the ~y~Warehouse.~w~", 2500, true);

                            HudHandler.DrawMissionMarker(missionBlip.Position, 10, new Vector3(0.7f, 0.7f, 0.5f), System.Drawing.Color.Yellow);

                            if (Game.Player.Character.Position.DistanceTo(missionBlip.Position) < 1.5f)
                            {
                                missionBlip.Delete();
                                missionBlip = null;
                                HudHandler.CLEAR_GPS_ROUTE();

                                EnterArchives();
                            }
                        }
                    }
                    else
                    {
                        if (LaptopBlip != null)
                        {
                            LaptopBlip.Alpha = 255;
                        }
                    }


                    break;
            }
        }

        /// <summary>
        /// Builds the outpost scene in stage 6 and sets up its guards like the warehouse ones, but
        /// without interior binding or blips. It then spawns the target car at the first scene
        /// vehicle. It blocks the calling tick until the scene exists and the car and its blip have
        /// been created.
        /// </summary>
        public void SetupAvengerOutpost()
        {
            AvengerOutpost = new XmlMapConverter($@"scripts\TGGAssets\LevelDesign\BM_08\AvengerOutpost.xml");

            while (AvengerOutpost == null)
            {
                Wait(0);
            }

            while (AvengerOutpost.SceneCreated == false)
            {
                Wait(0);
            }

            List<Prop> Scenery = AvengerOutpost.Scenery;
            List<Ped> NPCs;
            List<Vehicle> Vehs;

            #region Scenery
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
            #endregion

            #region NPCs
            NPCs = AvengerOutpost.NPCs;

            if (NPCs.Count > 0)
            {
                for (int i = 0; i < NPCs.Count; i++)
                {
                    if (NPCs[i] != null)
                    {
                        NPCs[i].Armor = 200;
                        NPCs[i].ShootRate = 15;
                        NPCs[i].Accuracy = 20;
                        NPCs[i].FiringPattern = FiringPattern.BurstFire;
                        NPCs[i].SeeingRange = 8f;
                        NPCs[i].HearingRange = 8f;
                        NPCs[i].VisualFieldPeripheralRange = 8f;

                        Peds.SetPedCombatAttributes(NPCs[i], CombatAttributes.DisablePursuitAgainstPlayer, true);
                        Peds.SetPedCombatAttributes(NPCs[i], CombatAttributes.DisplaceWhileInCombat, false);
                        Peds.SetPedCombatAttributes(NPCs[i], CombatAttributes.UseCoverAgainstPlayersThreats, false);
                        Peds.SetPedCombatAttributes(NPCs[i], CombatAttributes.AlwaysEquipBestWeapon, true);
                        Peds.SetPedCombatAttributes(NPCs[i], CombatAttributes.ReturnToHomeAfterCombatComplete, true);
                        Peds.SetPedCombatAttributes(NPCs[i], CombatAttributes.UseCoverInsteadOfRetreatingIfInjured, true);

                        Peds.SetPedCombatAbility(NPCs[i], CombatAbilityLevel.Professional);
                        Peds.SetPedCombatMovement(NPCs[i], Maths.GetRandomIntInRange(1, 4));

                        WeaponHash wh = WeaponHash.Pistol;
                        switch (Maths.GetRandomIntInRange(0, 3))
                        {
                            case 0:
                                wh = WeaponHash.Pistol;
                                break;
                            case 1:
                                wh = WeaponHash.PumpShotgun;
                                break;
                            case 2:
                                wh = WeaponHash.HeavyRifle;
                                break;
                        }

                        Weapons.GiveWeaponToPed(NPCs[i], wh, 10000);
                        Weapons.SetCurrentPedWeapon(NPCs[i], wh, true);

                        NPCs[i].RelationshipGroup = AiTeam;
                        Peds.SetRelationshipBetweenGroups(RelationshipTypes.Hate, AiTeam, playersTeam);
                        Peds.SetRelationshipBetweenGroups(RelationshipTypes.Hate, playersTeam, AiTeam);

                        //get ped a task
                        switch (CruelMasterMC.Common.CMath.Maths.GetRandomIntInRange(0, 5))
                        {
                            case 0:
                                NPCs[i].Task.StartScenario("WORLD_HUMAN_SMOKING", NPCs[i].Heading);
                                break;
                            case 1:
                                NPCs[i].Task.StartScenario("WORLD_HUMAN_GUARD_STAND", NPCs[i].Heading);
                                break;
                            case 2:
                                NPCs[i].Task.StartScenario("WORLD_HUMAN_STAND_MOBILE", NPCs[i].Heading);
                                break;
                            case 3:
                                NPCs[i].Task.StartScenario("WORLD_HUMAN_DRINKING", NPCs[i].Heading);
                                break;
                            case 4:
                                NPCs[i].Task.StartScenario("WORLD_HUMAN_HANG_OUT_STREET", NPCs[i].Heading);
                                break;
                        }

                        Weapons.SetCurrentPedWeapon(NPCs[i], WeaponHash.Unarmed, true);
                    }
                }
            }
            #endregion

            #region Vehicles
            Vehs = AvengerOutpost.Vehs;

            if (Vehs.Count > 0)
            {
                for (int i = 0; i < Vehs.Count; i++)
                {
                    if (Vehs[i] != null)
                    {
                        // Outdoor vehicles are settled onto the ground rather than retained in an
                        // interior.
                        Vehs[i].LockStatus = VehicleLockStatus.Locked;
                        Vehicles.SetVehicleOnGroundProperly(Vehs[i], 5f);
                    }
                }
            }

            // Vehs[0] is treated as the Avenger, so the XML must list it first and contain at
            // least one vehicle. It is made undriveable, and the car is created at its position
            // turned 180 degrees from its heading, so driving forward takes the car out through
            // the rear.
            AvengerOutpost.Vehs[0].IsDriveable = false;
            missionVehicle = World.CreateVehicle(VehicleData.vehicleHash, AvengerOutpost.Vehs[0].Position, AvengerOutpost.Vehs[0].Heading + 180f);

            // Creation is retried every frame until the game returns a vehicle.
            while (missionVehicle == null)
            {
                Wait(0);
                missionVehicle = World.CreateVehicle(VehicleData.vehicleHash, AvengerOutpost.Vehs[0].Position, AvengerOutpost.Vehs[0].Heading + 180f);
            }

            // Locked until the trunk cutscene sets it to CanBeBrokenInto. Its Crate blip stays
            // invisible at alpha 0 until then.
            missionVehicle.LockStatus = VehicleLockStatus.Locked;
            missionVehicle.AddBlip();

            while (missionVehicle.AttachedBlip == null)
            {
                Wait(0);
            }

            missionVehicle.AttachedBlip.Sprite = BlipSprite.Crate;
            missionVehicle.AttachedBlip.Color = BlipColor.Blue;
            missionVehicle.AttachedBlip.Name = $"{VehicleData.Name}";
            missionVehicle.AttachedBlip.Alpha = 0;
            #endregion
        }

        /// <summary>
        /// True only when the outpost scene exists, has at least one vehicle and its first entry is
        /// non-null. Callers use it before indexing Vehs[0].
        /// </summary>
        public bool AvengerCheck()
        {
            if (AvengerOutpost != null)
            {
                if (AvengerOutpost.Vehs.Count > 0)
                {
                    if (AvengerOutpost.Vehs[0] != null)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Called once the outpost guards are cleared in stage 8, letting the player enter the
        /// first outpost vehicle.
        /// </summary>
        public void UnlockAvenger()
        {
            if (AvengerOutpost != null)
            {
                AvengerOutpost.Vehs[0].LockStatus = VehicleLockStatus.Unlocked;
            }
        }

        /// <summary>
        /// Stage 9 cutscene. With the HUD and player control off, two cameras attached to the
        /// Avenger interpolate while its trunk opens, then retarget onto the car while it is pushed
        /// forward and rolls out. Afterwards the player is made to leave the Avenger, which is
        /// relocked, and the car's blip is revealed and flashed. The call blocks for about 13 s:
        /// 1,500 + 1,500 + 10,000 ms.
        /// </summary>
        public void OpenAvengerTrunk()
        {
            if (AvengerCheck() && missionVehicle != null)
            {
                if (AvengerOutpost.Vehs[0].AttachedBlip != null)
                {
                    AvengerOutpost.Vehs[0].AttachedBlip.Delete();
                }

                HudHandler.HudandRadar(false, false);
                SetPlayerControl(false);

                CutsceneCam = Cameras.CreateCutsceneCam();
                // Offsets are relative to the Avenger. CutsceneCam2 interpolates from CutsceneCam
                // over 6,000 ms, moving 1 m in x and 1 m in y.
                Cameras.SetCutsceneCamAttach(CutsceneCam, AvengerOutpost.Vehs[0], AvengerOutpost.Vehs[0], new Vector3(-3f, -20, -2f), new Vector3(), true, true, 30f);

                CutsceneCam2 = Cameras.CreateCutsceneCam();
                Cameras.SetCutsceneCamAttach(CutsceneCam2, AvengerOutpost.Vehs[0], AvengerOutpost.Vehs[0], new Vector3(-2f, -19, -2f), new Vector3(), true, true, 30f);
                Cameras.SetCamActiveWithInterp(CutsceneCam2, CutsceneCam, 6000, Cameras.CamGraphType.EaseOut, Cameras.CamGraphType.EaseOut);

                Cameras.RenderScriptCams(true, false, 1000, true, false);

                Cameras.CutsceneWait(1500);

                Audios.TRIGGER_MUSIC_EVENT("CH_MED_INTENSITY");

                AvengerOutpost.Vehs[0].Doors[VehicleDoorIndex.Trunk].Open(false, false);
                // ForwardSpeed is reapplied every frame through both windows. 1 m/s for 1,500 ms
                // and then 1.2 m/s for 10,000 ms moves the car roughly 1.5 m plus 12 m, about 13.5
                // m in total.
                int timer = Game.GameTime + 1500;
                while (Game.GameTime < timer)
                {
                    missionVehicle.ForwardSpeed = 1f;
                    Script.Wait(0);
                }

                Cameras.SetCutsceneCamAttach(CutsceneCam, AvengerOutpost.Vehs[0], missionVehicle, new Vector3(-4, -4, -0f), new Vector3(), true, true, 45f);
                Cameras.SetCutsceneCamAttach(CutsceneCam2, AvengerOutpost.Vehs[0], missionVehicle, new Vector3(-4, -13, -2f), new Vector3(), true, true, 40f);
                Cameras.SetCamActiveWithInterp(CutsceneCam2, CutsceneCam, 10000, Cameras.CamGraphType.EaseInEaseOut, Cameras.CamGraphType.EaseInEaseOut);

                Cameras.RenderScriptCams(true);

                timer = Game.GameTime + 10000;
                while (Game.GameTime < timer)
                {
                    missionVehicle.ForwardSpeed = 1.2f;
                    Script.Wait(0);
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

                Cameras.RenderScriptCams(false);
                HudHandler.HudandRadar(true, true);
                SetPlayerControl(true);

                // The player is still seated in the Avenger after pressing the prompt, so they are
                // made to leave it, and relocking it keeps them from getting back in.
                Game.Player.Character.Task.LeaveVehicle();

                AvengerOutpost.Vehs[0].LockStatus = VehicleLockStatus.Locked;

                if (missionVehicle.AttachedBlip != null)
                {
                    missionVehicle.AttachedBlip.Alpha = 255;
                    // The car's blip flashes every 250 ms for 4,000 ms, and the minimap flashes as
                    // well.
                    HudHandler.SetBlipFlashes(missionVehicle.AttachedBlip);
                    HudHandler.SetBlipFlashInterval(missionVehicle.AttachedBlip, 250);
                    HudHandler.SetBlipFlashTimer(missionVehicle.AttachedBlip, 4000);
                    HudHandler.FlashMinimapDisplay();
                }

                // CanBeBrokenInto lets the player get into the car, which is what stage 10 waits
                // for.
                missionVehicle.LockStatus = VehicleLockStatus.CanBeBrokenInto;
            }

        }

        /// <summary>
        /// GameTime until which the value readout is drawn in red. Each charged damage event pushes
        /// it 500 ms ahead.
        /// </summary>
        public int redTimer = 0;
        /// <summary>
        /// GameTime after which the next generic hit can be charged. Each charged generic hit sets
        /// it 1,000 ms ahead.
        /// </summary>
        public int VehicleDamageTimer = 0;
        /// <summary>
        /// One flag per door index 0–5 and per tyre index 0–47, so each broken door or burst tyre
        /// is charged only once.
        /// </summary>
        public bool[] DoorsDamaged = new bool[6];
        public bool[] TiresDamaged = new bool[48];

        /// <summary>
        /// Draws a timer-bar style readout of Value minus DamagedValue. While redTimer is running,
        /// a red background sits under the black one and the number turns red; otherwise the number
        /// is white. For example, Value 150,000 with DamagedValue 7,500 shows $142,500.
        /// </summary>
        public void DisplayVehicleValue()
        {
            if (Game.GameTime < redTimer)
            {
                HudHandler.drawSprite2("timerbars", "all_red_bg", 0.88f, 0.906f, 0.2f, 0.04f, 255, 255, 255, 130);
                HudHandler.drawSprite2("timerbars", "all_black_bg", 0.88f, 0.906f, 0.2f, 0.04f, 255, 255, 255, 130);
                HudHandler.drawText3(VehicleData.Name + "'s Value", (float)0.78, (float)0.89, (float)0.4, 255, 255, 255, 2, 0f, 0.87f);
                Function.Call(Hash.BEGIN_TEXT_COMMAND_DISPLAY_TEXT, "STRING");
                // The remainder is positive here because VehicleDamageControl draws only while
                // DamagedValue is below Value; the "#,###" format would print nothing for 0.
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
                HudHandler.drawText3(VehicleData.Name + "'s Value", (float)0.78, (float)0.89, (float)0.4, 255, 255, 255, 2, 0f, 0.87f);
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
        /// Called every tick in stage 11 while the car exists, whether or not the player is in it.
        /// It shows the readout and adds damage to VehicleData.DamagedValue. Generic hits are drawn
        /// from 1,000–5,000 and charged at most once per 1,000 ms; newly broken doors are drawn
        /// from 6,000–10,000 and newly burst tyres from 6,000–8,000. The door and tyre checks also
        /// run only after the cooldown has passed.
        /// </summary>
        public void VehicleDamageControl()
        {
            if (VehicleData.DamagedValue < VehicleData.Value)
            {
                DisplayVehicleValue();
            }

            //to add more randomness, only do a damage event every 1-2 seconds
            if (Game.GameTime > VehicleDamageTimer)
            {
                // Example: a hit at GameTime 20,000 might add 3,200, turn the readout red until
                // 20,500 and block further generic charges until 21,000.
                if (Entities.HasEntityBeenDamagedByAnyObject(missionVehicle) || Entities.HasEntityBeenDamagedByAnyPed(missionVehicle) || Entities.HasEntityBeenDamagedByAnyVehicle(missionVehicle))
                {
                    VehicleData.DamagedValue += Maths.GetRandomIntInRange(1000, 5000);
                    Entities.ClearEntityLastDamageEntity(missionVehicle);

                    if (GTA5DEBUG.GTADEBUG) Notification.Show($"Vehicle Damaged");
                    redTimer = Game.GameTime + 500;
                    VehicleDamageTimer = Game.GameTime + 1000;
                }

                // A broken door is charged once and flagged. Its last-damage record is also
                // cleared, so the same impact is not charged again as a generic hit on a later
                // check.
                for (int i = 0; i < DoorsDamaged.Length; i++)
                {
                    if (!DoorsDamaged[i])
                    {
                        if (missionVehicle.Doors[(VehicleDoorIndex)i].IsBroken)
                        {
                            VehicleData.DamagedValue += Maths.GetRandomIntInRange(6000, 10000);
                            Entities.ClearEntityLastDamageEntity(missionVehicle);

                            if (GTA5DEBUG.GTADEBUG) Notification.Show($"Door Damaged {i}");
                            redTimer = Game.GameTime + 500;
                            DoorsDamaged[i] = true;
                        }
                    }
                }

                for (int i = 0; i < TiresDamaged.Length; i++)
                {
                    if (!TiresDamaged[i])
                    {
                        // Every index from 0 to 47 is queried with the last argument false, and
                        // each index is flagged after its first burst.
                        if (Vehicles.IsVehicleTyreBurst(missionVehicle, i, false))
                        {
                            VehicleData.DamagedValue += Maths.GetRandomIntInRange(6000, 8000);
                            Entities.ClearEntityLastDamageEntity(missionVehicle);

                            if (GTA5DEBUG.GTADEBUG) Notification.Show($"Tire Damaged");
                            redTimer = Game.GameTime + 500;
                            TiresDamaged[i] = true;
                        }
                    }
                }
            }
            else
            {
                // During the cooldown any hit is cleared without charge, so damage taken inside
                // the 1,000 ms window is never billed later.
                if (Entities.HasEntityBeenDamagedByAnyObject(missionVehicle) || Entities.HasEntityBeenDamagedByAnyPed(missionVehicle) || Entities.HasEntityBeenDamagedByAnyVehicle(missionVehicle))
                {
                    Entities.ClearEntityLastDamageEntity(missionVehicle);
                }
            }
        }

        /// <summary>
        /// Takes the selected vehicle, sets the first respawn point near the delivery spot, clears
        /// the wanted level and caps it at 0, and turns off the police scanner, gang hassle and the
        /// respawn stat. It then starts one of three intro music events followed by two more.
        /// MissionCleanup reverts the wanted cap, gang hassle, respawn stat and audio flags.
        /// </summary>
        public override void StartMission()
        {
            base.StartMission();

            VehicleData = BusinessComputer.SelectedVehicle;

            Respawn.playerSpawn = Respawn.SpawnHere(new Vector4(-1290.512f, -796.658f, 16.59339f, 132.5893f));

            Game.Player.WantedLevel = 0;
            MaxWantedLevel = 0;
            Audio.SetAudioFlag(AudioFlags.LoadMPData, true);
            Audio.SetAudioFlag(AudioFlags.PoliceScannerDisabled, true);

            GangHassle(false);
            Respawn.SetRespawnStat(false);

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
        }

        /// <summary>
        /// Per-tick stage logic. Several cases block for seconds inside one call through Wait:
        /// stage 0, the entry in stage 2, the hack in stage 5, the scene swap in stage 6, the trunk
        /// cutscene in stage 9 and delivery in stage 11.
        /// </summary>
        public override unsafe void UpdateMission()
        {
            base.UpdateMission();


            switch (MissionCase)
            {
                // Within one call, this closes the computer UI under a fade, plays a door sound,
                // waits 5 s, places the player outside and forces a 2 s walk forward before fading
                // in. It then shows the briefing and moves to stage 1.
                case 0:

                    Screen.FadeOut(1000);
                    BusinessComputerScaleform.DrawComputerTimed(1000);
                    BusinessComputer.ExitComputer();
                    Function.Call(Hash.PLAY_SOUND_FRONTEND, -1, "Garage_Door_Close", "GTAO_Script_Doors_Faded_Screen_Sounds", true);

                    Wait(5000);

                    SetPlayerPos(-1286.606f, -793.6342f, 16.59347f, 128.8591f);

                    ResetPlayerInputGait();
                    SimulatePlayerInputGait(1f, 2000, 0f, true, false);
                    ForcePedMotionState(Game.Player.Character, MotionStates.Walk, false, ExitStates.DoNothing, false);

                    Screen.FadeIn(1000);

                    Wait(1000);

                    // The shard is shown and the field nulled straight away, so MissionCleanup has
                    // nothing left to clean for it.
                    missionShard = new MissionShard();
                    missionShard.Shard_In($"VEHICLE IMPORT", $"Import the {VehicleData.Name}.", 0);
                    missionShard = null;

                    HudHandler.ShowNotificationExtra("char_gooch", "char_gooch", "The Gooch", "", false,
                        new string[] { "There's an archive warehouse that is storing the location to a potential ",
                        "IAA and Merryweather outpost. We need the location to get this car." });

                    Notification.Show($"Equipment added:\nUSB Hacking Software");

                    MissionCase = 1;
                    break;

                case 1:
                    if (missionBlip == null)
                    {
                        missionBlip = HudHandler.CreateMissionBlip(ArchiveLocs[RandomLocation], BlipSprite.Standard, BlipColor.Yellow);
                    }
                    else
                    {
                        HudHandler.ShowSubtitle("Go to the ~y~Warehouse.~w~", 2500, true);

                        // Within 50 m, the travel stage ends and stage 2 takes over with a smaller
                        // blip and a ground marker at the entrance.
                        if (Game.Player.Character.Position.DistanceTo(missionBlip.Position) < 50f)
                        {
                            missionBlip.Delete();
                            missionBlip = null;
                            HudHandler.CLEAR_GPS_ROUTE();

                            MissionCase = 2;
                        }
                    }

                    break;
                case 2:
                    if (missionBlip == null)
                    {
                        missionBlip = HudHandler.CreateMissionBlip(ArchiveLocs[RandomLocation], BlipSprite.Standard, BlipColor.Yellow);
                        missionBlip.Scale = 0.7f;
                        HudHandler.CLEAR_GPS_ROUTE();
                    }
                    else
                    {
                        HudHandler.ShowSubtitle("Sneak into the ~y~Warehouse.~w~", 2500, true);

                        HudHandler.DrawMissionMarker(ArchiveLocs[RandomLocation], 10, new Vector3(0.4f, 0.4f, 0.5f), System.Drawing.Color.Yellow);

                        if (Game.Player.Character.Position.DistanceTo(missionBlip.Position) < 1.5f)
                        {
                            missionBlip.Delete();
                            missionBlip = null;
                            HudHandler.CLEAR_GPS_ROUTE();

                            // Order matters here: the scene is built before the player enters, so
                            // the guards exist when the fade lifts inside.
                            SetupArchives();
                            EnterArchives();

                            // Swaps the model at the laptop position for the laptop prop that
                            // stage 5 uses. Stage 6 undoes the swap, and MissionCleanup undoes it
                            // again.
                            Entities.CreateModelSwap(new Vector3(1048.348f, -3100.666f, -39.20009f), 5f, (Hash)320590250, GTA5DEBUG.joaat("prop_laptop_lester"), true);

                            HudHandler.ShowNotificationExtra("char_gooch", "char_gooch", "The Gooch", "", false,
                                new string[] { "It's probably on some laptop around there. They are pretty bad at securing data nowadays. ",
                            "But hey, works in our favor." });

                            Audios.TRIGGER_MUSIC_EVENT("MP_CHF_ACTION");

                            MissionCase = 3;
                        }
                    }

                    break;
                case 3:
                    if (IsInArchiveWarehouse())
                    {
                        HudHandler.ShowSubtitle("Take out the ~r~Guards.~w~", 2500, true);
                    }

                    // Advances when the warehouse NPCs list is empty; UpdateStats passes that list
                    // to Peds.CheckPedsList every tick. The subtitle shows only inside, because
                    // outside OutsideArchivesControl shows its own prompt.
                    if (ArchiveWarehouse.NPCs.Count == 0)
                    {
                        Audios.TRIGGER_MUSIC_EVENT("MP_CHF_SUSPENSE_HIGH");

                        MissionCase = 4;
                    }
                    break;
                case 4:

                    if (IsInArchiveWarehouse())
                    {
                        HudHandler.ShowSubtitle("Locate the ~g~Laptop.~w~", 2500, true);
                    }

                    // Standing within 2 m of the desk point reveals the laptop blip. The 0.7 m
                    // check at the same point in stage 5 starts the hack.
                    if (Game.Player.Character.Position.DistanceTo(new Vector3(1049.007f, -3100.622f, -38.9999f)) < 2f)
                    {
                        LaptopBlip = HudHandler.CreateMissionBlip(new Vector3(1048.348f, -3100.666f, -39.20009f), BlipSprite.Laptop, BlipColor.Green);
                        LaptopBlip.IsShortRange = true;
                        LaptopBlip.DisplayType = BlipDisplayType.WhenZoomedMap;
                        HudHandler.CLEAR_GPS_ROUTE();

                        MissionCase = 5;
                    }

                    break;
                case 5:
                    if (IsInArchiveWarehouse())
                    {
                        HudHandler.ShowSubtitle("Hack the ~g~Laptop.~w~", 2500, true);
                    }

                    if (Game.Player.Character.Position.DistanceTo(new Vector3(1049.007f, -3100.622f, -38.9999f)) < 0.7f)
                    {
                        HudHandler.DisplayHelpTextFrame($"Press ~INPUT_CONTEXT~ to hack the laptop.");
                        if (Game.IsControlJustPressed(GTA.Control.Context))
                        {
                            // Player control stays off from here until the exit animation ends,
                            // and the whole hack runs inside this one call.
                            SetCurrentPedWeapon(Game.Player.Character, WeaponHash.Unarmed, true);

                            SetPlayerControl(false);

                            string hack_dict = "anim@amb@warehouse@laptop@";
                            LoadDict(hack_dict);

                            // A three-step sequence is built with ped handle 0, which adds each
                            // task to the open sequence: step 0 slides to the seat point, step 1
                            // plays enter and step 2 plays the looping idle. The handle is cleared
                            // right after it is given to the player.
                            int s = 0;
                            Tasks.OpenSequenceTask(&s);
                            TaskPedSlideToCoord(0, new Vector3(1049.08f, -3100.627f, -40.0069f), 93.6898f);
                            TaskPlayAnim(0, hack_dict, "enter", 8f, 8f, -1, 0, 0f, false, IkControlFlags.LinkedFacial);
                            TaskPlayAnim(0, hack_dict, "idle_a", 8f, 8f, -1, AnimFlags.Loop, 0f, false, IkControlFlags.LinkedFacial);
                            CloseSequenceTask(s);
                            TaskPerformSequence(Game.Player.Character, s);
                            Tasks.ClearSequenceTask(&s);

                            // Progress is -1 until the ped starts the sequence. Waiting for
                            // progress 2 means the minigame opens only once the looping idle has
                            // begun.
                            while (GetSequenceProgress(Game.Player.Character) == -1)
                            {
                                Wait(0);
                            }
                            while (GetSequenceProgress(Game.Player.Character) < 2)
                            {
                                Wait(0);
                            }

                            string[] ext = { "DISTASTE", "CHARGING", "DESKWORK", "THROWING" };
                            if (PCHack == null)
                            {
                                PCHack = new HackingPC(HackingPC.DesktopBGs.SaintsMC, HackingPC.HackTypes.RandomOut, true, false, ext);

                                while (PCHack == null)
                                {
                                    Wait(0);
                                }
                            }

                            // The minigame is updated by hand every frame here, so nothing else in
                            // UpdateMission runs until HackComplete is true.
                            while (!PCHack.HackComplete)
                            {
                                PCHack.Update();
                                Wait(0);
                            }

                            if (PCHack != null)
                            {
                                PCHack.Dispose();
                                PCHack = null;
                            }

                            if (LaptopBlip != null)
                            {
                                LaptopBlip.Delete();
                                LaptopBlip = null;
                                HudHandler.CLEAR_GPS_ROUTE();
                            }

                            Notification.Show($"You located the {VehicleData.Name}.");

                            int seq = 0;
                            Tasks.OpenSequenceTask(&seq);
                            TaskPlayAnim(0, hack_dict, "exit", 8f, 8f, -1, 0, 0f, false, IkControlFlags.LinkedFacial);
                            CloseSequenceTask(seq);
                            TaskPerformSequence(Game.Player.Character, seq);
                            Tasks.ClearSequenceTask(&seq);
                            // Waits for the exit sequence to start (progress leaves -1) and then
                            // to finish (progress returns to -1) before control is given back.
                            while (GetSequenceProgress(Game.Player.Character) == -1)
                            {
                                Wait(0);
                            }
                            while (!(GetSequenceProgress(Game.Player.Character) == -1))
                            {
                                Wait(0);
                            }

                            SetPlayerControl(true);

                            MissionCase = 6;
                        }
                    }

                    break;
                case 6:
                    if (missionBlip == null)
                    {
                        missionBlip = HudHandler.CreateMissionBlip(new Vector3(1072.676f, -3102.636f, -39.99992f), BlipSprite.Standard, BlipColor.Yellow);
                        missionBlip.Scale = 0.7f;
                        HudHandler.CLEAR_GPS_ROUTE();
                    }
                    else
                    {
                        HudHandler.ShowSubtitle("Leave the ~y~Warehouse.~w~", 2500, true);

                        HudHandler.DrawMissionMarker(missionBlip.Position, 10, new Vector3(0.4f, 0.4f, 0.5f), System.Drawing.Color.Yellow);

                        // Reaching the exit marker or already being outside both count, so a
                        // player who left another way, such as respawning at a stage 6 point,
                        // still advances.
                        if (Game.Player.Character.Position.DistanceTo(missionBlip.Position) < 1.5f || !IsInArchiveWarehouse())
                        {
                            missionBlip.Delete();
                            missionBlip = null;
                            HudHandler.CLEAR_GPS_ROUTE();

                            Entities.RemoveModelSwap(new Vector3(1048.348f, -3100.666f, -39.20009f), 5f, (Hash)320590250, GTA5DEBUG.joaat("prop_laptop_lester"), false);

                            // ExitArchives runs only if the player is still inside. The warehouse
                            // scene is disposed before the outpost scene is built, so only one
                            // scene exists at a time.
                            if (IsInArchiveWarehouse())
                            {
                                ExitArchives();
                            }

                            if (ArchiveWarehouse != null)
                            {
                                ArchiveWarehouse.DisposeScene();
                                ArchiveWarehouse = null;
                            }

                            SetupAvengerOutpost();

                            HudHandler.ShowNotificationExtra("char_gooch", "char_gooch", "The Gooch", "", false,
                                new string[] { $"Ok so the {VehicleData.Name} is being held inside an Avenger at an outpost near the Terminal.", " Go and get it so we can make payday baby." });

                            MissionCase = 7;
                        }
                    }
                    break;
                case 7:
                    if (missionBlip == null)
                    {
                        missionBlip = HudHandler.CreateMissionBlip(new Vector3(1142.289f, -3290.55f, 5.900496f), BlipSprite.Standard, BlipColor.Yellow);
                    }
                    else
                    {
                        HudHandler.ShowSubtitle("Go to the ~y~Avenger Outpost.~w~", 2500, true);

                        // Outpost guards get red blips only once the player comes within 100 m.
                        if (Game.Player.Character.Position.DistanceTo(missionBlip.Position) < 100f)
                        {
                            missionBlip.Delete();
                            missionBlip = null;
                            HudHandler.CLEAR_GPS_ROUTE();

                            if (AvengerOutpost != null)
                            {
                                Peds.BlipPedsList(AvengerOutpost.NPCs, (int)BlipSprite.Enemy, BlipColor.Red, "Guards");
                            }

                            Audios.TRIGGER_MUSIC_EVENT("CH_GUNFIGHT");

                            MissionCase = 8;
                        }
                    }

                    break;
                case 8:
                    HudHandler.ShowSubtitle("Take out the ~r~Guards.~w~", 2500, true);

                    // Once the guards are gone, the Avenger is unlocked and given a white storage
                    // blip. AvengerCheck guards the Vehs[0] accesses that set up the blip.
                    if (AvengerOutpost.NPCs.Count == 0)
                    {
                        UnlockAvenger();

                        if (AvengerCheck())
                        {
                            AvengerOutpost.Vehs[0].AddBlip();

                            while (AvengerOutpost.Vehs[0].AttachedBlip == null)
                            {
                                Wait(0);
                            }

                            AvengerOutpost.Vehs[0].AttachedBlip.Sprite = BlipSprite.Storage;
                            AvengerOutpost.Vehs[0].AttachedBlip.Color = BlipColor.White;
                            AvengerOutpost.Vehs[0].AttachedBlip.Name = $"Avenger";
                        }

                        Audios.TRIGGER_MUSIC_EVENT("MP_CHF_SUSPENSE_HIGH");

                        MissionCase = 9;
                    }

                    break;
                case 9:

                    if (AvengerCheck())
                    {
                        // The prompt appears only while the player sits in the Avenger. Pressing
                        // Context runs the whole trunk cutscene before stage 10 is set.
                        if (Game.Player.Character.CurrentVehicle == AvengerOutpost.Vehs[0])
                        {
                            HudHandler.DisplayHelpTextFrame($"Press ~INPUT_CONTEXT~ to open the rear door.");

                            if (Game.IsControlJustPressed(GTA.Control.Context))
                            {
                                OpenAvengerTrunk();

                                MissionCase = 10;
                            }
                        }
                        else
                        {
                            HudHandler.ShowSubtitle("Enter the Avenger.", 2500, true);
                        }

                    }
                    break;
                case 10:
                    HudHandler.ShowSubtitle($"Steal the ~b~{VehicleData.Name}.~w~", 2500, true);
                    if (missionVehicle != null && Game.Player.Character.CurrentVehicle == missionVehicle)
                    {
                        Notification.Show($"You collected the {VehicleData.Name}.");
                        // Last-damage state is cleared on entry, so hits taken before the player
                        // got in are not charged in stage 11.
                        Entities.ClearEntityLastDamageEntity(missionVehicle);

                        MissionCase = 11;
                    }
                    break;
                case 11:

                    if (missionVehicle != null)
                    {
                        // Damage is charged on every tick of this stage, in or out of the car.
                        VehicleDamageControl();

                        if (Game.Player.Character.CurrentVehicle == missionVehicle)
                        {
                            // TRIGGER_MUSIC_EVENT is called every tick here; when it returns
                            // false, it is called a second time.
                            if (!Audios.TRIGGER_MUSIC_EVENT("FIXER_MED_INTENSITY"))
                            {
                                Audios.TRIGGER_MUSIC_EVENT("FIXER_MED_INTENSITY");
                            }

                            HudHandler.ShowSubtitle($"Deliver the ~b~{VehicleData.Name}~w~ to the ~y~Gooch Garage.~w~", 2500, true);

                            if (missionVehicle.AttachedBlip != null)
                            {
                                missionVehicle.AttachedBlip.Alpha = 0;
                            }

                            HudHandler.DrawMissionMarker(new Vector3(-1286.902f, -793.8145f, 16.59329f), 30f, new Vector3(2.5f, 2.5f, 0.5f), System.Drawing.Color.Yellow);

                            if (missionBlip == null)
                            {
                                missionBlip = HudHandler.CreateMissionBlip(new Vector3(-1286.902f, -793.8145f, 17.59329f), (BlipSprite)830, BlipColor.Yellow);
                                missionBlip.Name = "The Gooch Garage";
                            }

                            // Arrival is measured from the car to a point 1 m above the marker's
                            // position, within 3 m. CurrentVehicle is the mission car here because
                            // the enclosing check required it.
                            if (Game.Player.Character.CurrentVehicle.Position.DistanceTo(new Vector3(-1286.902f, -793.8145f, 17.59329f)) < 3f)
                            {
                                Audios.Stop_Music_Event();

                                if (missionBlip != null)
                                {
                                    missionBlip.Delete();
                                    missionBlip = null;
                                    HudHandler.CLEAR_GPS_ROUTE();
                                }

                                // The car is made invincible before the handoff so it cannot be
                                // destroyed while the player steps out. Vehicle movement controls
                                // are off for the 2 s before leaving.
                                missionVehicle.IsInvincible = true;

                                if (Game.Player.Character.CurrentVehicle != null)
                                {
                                    SetPlayerControl(false, PlayerControlFlags.DisableVehicleMovementControls);
                                    Wait(2000);
                                    Game.Player.Character.Task.LeaveVehicle();
                                    Wait(1000);
                                    SetPlayerControl(true, PlayerControlFlags.DisableVehicleMovementControls);
                                }

                                missionVehicle.LockStatus = VehicleLockStatus.Locked;

                                #region cut
                                // Each cut is rounded from Value: 25 percent each for two cuts and
                                // 50 percent for the player's cut, and damage comes only out of
                                // the player's cut. Example: Value 200,000 and DamagedValue 12,000
                                // give 50,000, 50,000 and 100,000, so FinalVal is 88,000.
                                int fullCutVal = VehicleData.Value;

                                int JRCutVal = (int)(Math.Round(((25 * VehicleData.Value) / 100d)));
                                int GoochCutVal = (int)(Math.Round(((25 * VehicleData.Value) / 100d)));
                                int YourCutVal = (int)(Math.Round(((50 * VehicleData.Value) / 100d)));

                                fullCutVal -= JRCutVal;
                                fullCutVal -= GoochCutVal;
                                fullCutVal -= YourCutVal;
                                //dont need fullCutVal anymore.

                                int FinalVal = YourCutVal - VehicleData.DamagedValue;

                                // FinalVal can be negative when damage exceeds the player's half.
                                // For Value 100,000 and DamagedValue 60,000 it is -10,000, which
                                // is shown on the wall and taken from the player's money below.
                                MissionShardWall missionShardWall = new MissionShardWall("~w~Vehicle Sold~w~", $"{VehicleData.Name}", 1000, 100, 0, 4, 0, 13000, true, "Your Final Take", $"${FinalVal.ToString("#,###")}");
                                missionShardWall.AddShardChunk("Value", $"${VehicleData.Value.ToString("#,###")}");
                                missionShardWall.AddShardChunk("Vivian's Cut", $"-${JRCutVal.ToString("#,###")}");
                                missionShardWall.AddShardChunk("Gooch's Cut", $"-${GoochCutVal.ToString("#,###")}");

                                // "#,###" formats 0 as an empty string, so zero damage is printed
                                // with plain interpolation to show -$0.
                                if (VehicleData.DamagedValue == 0)
                                {
                                    missionShardWall.AddShardChunk("Vehicle Damage", $"-${ VehicleData.DamagedValue}");
                                }
                                else
                                {
                                    missionShardWall.AddShardChunk("Vehicle Damage", $"-${VehicleData.DamagedValue.ToString("#,###")}");
                                }



                                missionShardWall.AddShardChunk($"{Game.Player.Name}'s Cut", $"${YourCutVal.ToString("#,###")}");
                                missionShardWall.DisplayShardWall();

                                Screen.FadeOut(1000);

                                Wait(1000);

                                // The garage interior is loaded under the black screen, and 4 s
                                // pass before fading in at its entrance with a forced short walk.
                                GarageBusinessInterior.LoadGarageInterior();
                                SetPlayerPos(1211.244f, -3252.333f, -49.99777f, 87.21058f);

                                Wait(4000);
                                Screen.FadeIn(1000);

                                ResetPlayerInputGait();
                                SimulatePlayerInputGait(1f, 2000, 0f, true, false);
                                ForcePedMotionState(Game.Player.Character, MotionStates.Walk, false, ExitStates.DoNothing, false);

                                if (GTA5DEBUG.GTADEBUG)
                                {
                                    Notification.Show($"${FinalVal.ToString("#,###")}");
                                }

                                // Money is paid after the wall is shown. EndMission then runs
                                // MissionCleanup, which deletes missionVehicle.
                                Game.Player.Money += FinalVal;
                                #endregion

                                EndMission(true);

                            }
                        }
                        else
                        {
                            // Outside the car, the delivery blip is removed and the car's blip is
                            // shown again, so the player is pointed back to the car first.
                            if (!Audios.TRIGGER_MUSIC_EVENT("FIXER_VEHICLE_ACTION"))
                            {
                                Audios.TRIGGER_MUSIC_EVENT("FIXER_VEHICLE_ACTION");
                            }

                            HudHandler.ShowSubtitle($"Enter the ~b~{VehicleData.Name}.~w~", 2500, true);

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
        /// Per-tick housekeeping alongside UpdateMission. It covers the respawn point and failure
        /// checks for the current stage, the wanted cap and density multipliers from the base
        /// fields, list checks for whichever scenes exist, and re-entry handling for stages 3–5.
        /// </summary>
        public override void UpdateStats()
        {
            base.UpdateStats();

            SpawnControl();
            FailControl();

            Players.SetMaxWantedLevel(MaxWantedLevel);
            Peds.SetPedDensityMultiplierThisFrame(PedDensityMultiplier);
            Vehicles.SetVehicleDensityMultiplierThisFrame(VehicleDensityMultiplier);
            Vehicles.SetRandomVehicleDensityMultiplierThisFrame(RandomVehicleDensityMultiplier);
            Vehicles.SetParkedVehicleDensityMultiplierThisFrame(ParkedVehicleDensityMultiplier);
            Vehicles.SetAmbientVehicleRangeMultiplierThisFrame(AmbientVehicleDensityMultiplier);

            if (ArchiveWarehouse != null)
            {
                Peds.CheckPedsList(ArchiveWarehouse.NPCs);
                Vehicles.CheckVehsList(ArchiveWarehouse.Vehs);
            }

            OutsideArchivesControl();

            if (AvengerOutpost != null)
            {
                Peds.CheckPedsList(AvengerOutpost.NPCs);
                Vehicles.CheckVehsList(AvengerOutpost.Vehs);
            }
        }

        /// <summary>
        /// Reassigns the respawn point every tick from the stage. Stages 1–5 draw one of the two
        /// points for RandomLocation again on each tick; for example, RandomLocation 1 gives one of
        /// the two points by the second entrance. Stages 6–10 pass two fixed points, and stage 11
        /// uses a spot 20 m around the car, or around the player if the car is gone.
        /// </summary>
        public void SpawnControl()
        {
            switch (MissionCase)
            {
                case 0:
                    Respawn.playerSpawn = Respawn.SpawnHere(new Vector4(-1290.512f, -796.658f, 16.59339f, 132.5893f));
                    break;
                case 1:
                case 2:
                case 3:
                case 4:
                case 5:
                    Respawn.playerSpawn = Respawn.SpawnHere(ArchiveRespawns[RandomLocation][Maths.GetRandomIntInRange(0, ArchiveRespawns[RandomLocation].Count)]);
                    break;
                case 6:
                case 7:
                case 8:
                case 9:
                case 10:
                    Respawn.playerSpawn = Respawn.SpawnHere(new Vector4(1209.455f, -3249.944f, 6.078345f, 94.13293f), new Vector4(1056.726f, -3237.919f, 4.894792f, 270.6832f));
                    break;
                case 11:
                    if (missionVehicle != null)
                    {
                        Vector3 pos = missionVehicle.Position.Around(20f);

                        // The height comes from World.GetGroundHeight at the chosen x and y, so
                        // the z of the drawn point is discarded.
                        Respawn.playerSpawn = Respawn.SpawnHere(new Vector4(pos.X, pos.Y, World.GetGroundHeight(new Vector2(pos.X, pos.Y)), missionVehicle.Heading));
                    }
                    else
                    {
                        Vector3 pos = Game.Player.Character.Position.Around(20f);
                        Respawn.playerSpawn = Respawn.SpawnHere(new Vector4(pos.X, pos.Y, World.GetGroundHeight(new Vector2(pos.X, pos.Y)), 0f));
                    }
                    break;
            }
        }

        /// <summary>
        /// Builds a failure reason for the current stage and ends the mission if one is set; an
        /// empty reason means no failure. Later checks overwrite earlier ones, so a car that is
        /// both wrecked and worthless reports the lost-value message. Stages 0–6 never fail here.
        /// </summary>
        public void FailControl()
        {
            string reason = "";

            switch (MissionCase)
            {
                case 7:
                case 8:
                case 9:
                    if (AvengerCheck())
                    {
                        if (AvengerOutpost.Vehs[0].IsDead || GetVehicleEngineHealth(missionVehicle) <= 0f)
                        {
                            reason = $"The Avenger Was Destroyed.";
                        }
                    }

                    if (missionVehicle != null)
                    {
                        // The car counts as destroyed if it is dead, fails either
                        // IsVehicleDriveable check or has engine health at or below 0.
                        if (missionVehicle.IsDead || !IsVehicleDriveable(missionVehicle, true) || !IsVehicleDriveable(missionVehicle, false) || GetVehicleEngineHealth(missionVehicle) <= 0f)
                        {
                            reason = $"The {VehicleData.Name} was Destroyed.";
                        }

                        // Fails once accumulated DamagedValue reaches Value; with Value 80,000,
                        // for example, the mission fails at DamagedValue 80,000 or more.
                        if (VehicleData.DamagedValue >= VehicleData.Value)
                        {
                            reason = $"The {VehicleData.Name} lost it's value.";
                        }
                    }
                    break;
                case 10:
                case 11:
                    if (missionVehicle != null)
                    {
                        if (missionVehicle.IsDead || !IsVehicleDriveable(missionVehicle, true) || !IsVehicleDriveable(missionVehicle, false) || GetVehicleEngineHealth(missionVehicle) <= 0f)
                        {
                            reason = $"The {VehicleData.Name} was Destroyed.";
                        }

                        if (VehicleData.DamagedValue >= VehicleData.Value)
                        {
                            reason = $"The {VehicleData.Name} lost it's value.";
                        }
                    }
                    break;
            }

            if (reason != "")
            {
                if (missionBlip != null)
                {
                    missionBlip.Delete();
                    missionBlip = null;
                    HudHandler.CLEAR_GPS_ROUTE();
                }

                Audios.Stop_Music_Event();

                // On failure the shard is shown, the screen fades and Failed is set; EndMission is
                // then called with true as well, and the fade-in follows after cleanup.
                missionShard = new MissionShard();
                missionShard.Shard_In($"VEHICLE IMPORT FAILED", reason, 0);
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
        /// Cleanup runs before Complete is stored and the base handler is called, so the mission's
        /// scenes and entities are already released by then.
        /// </summary>
        public override void EndMission(bool complete)
        {
            MissionCleanup();

            Complete = complete;
            base.EndMission(complete);
        }

        /// <summary>
        /// Every blocking wait in this class goes through this wrapper, which pauses the script for
        /// the given milliseconds; Wait(0) yields for one frame.
        /// </summary>
        public void Wait(int waitTime) => Script.Wait(waitTime);

        public MissionShard missionShard = null;
        public MissionShardWall missionShardWall = null;
        public CutsceneCreation missionCutscene = null;
        public SoundPlayerEx missionAudio = null;
        /// <summary>
        /// Relationship group for every scene guard, created when the mission object is
        /// constructed.
        /// </summary>
        public int AiTeam = World.AddRelationshipGroup("aiteam").Hash;
        public int playersTeam = Function.Call<int>(Hash.ADD_RELATIONSHIP_GROUP, "PLAYER");

        /// <summary>
        /// Restores the world settings StartMission changed, with the wanted cap going back to 5.
        /// It then releases what the stages created: the laptop model swap, the hack, both scenes,
        /// any unreleased synchronized scene, the car, both blips, both cameras and the UI and
        /// audio helpers, and finally refreshes the car list. Each release is null-guarded, so it
        /// can run at any stage, including before a scene was built.
        /// </summary>
        public void MissionCleanup()
        {
            MaxWantedLevel = 5;
            GangHassle(true);
            Respawn.SetRespawnStat(true);
            Audio.SetAudioFlag(AudioFlags.LoadMPData, false);
            Audio.SetAudioFlag(AudioFlags.PoliceScannerDisabled, false);

            Entities.RemoveModelSwap(new Vector3(1048.348f, -3100.666f, -39.20009f), 5f, (Hash)320590250, GTA5DEBUG.joaat("prop_laptop_lester"), false);

            if (PCHack != null)
            {
                PCHack.Dispose();
            }

            if (ArchiveWarehouse != null)
            {
                ArchiveWarehouse.DisposeScene();
                ArchiveWarehouse = null;
            }

            if (AvengerOutpost != null)
            {
                AvengerOutpost.DisposeScene();
                AvengerOutpost = null;
            }

            if (AnimID != 0)
            {
                Peds.TakeOwnershipOfSynchronizedScene(AnimID);
                AnimID = 0;
            }

            if (missionVehicle != null)
            {
                missionVehicle.Delete();
                missionVehicle = null;
            }

            if (missionBlip != null)
            {
                missionBlip.Delete();
                missionBlip = null;
                HudHandler.CLEAR_GPS_ROUTE();
            }

            if (LaptopBlip != null)
            {
                LaptopBlip.Delete();
                LaptopBlip = null;
            }

            //cleanup cam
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

            BusinessComputer.RefreshCarList();
        }
    }
}
