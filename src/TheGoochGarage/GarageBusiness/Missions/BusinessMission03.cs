/*
 * Runs a vehicle-theft mission as a state machine. UpdateMission moves MissionCase from a faded
 * exit out of the garage, to a randomly chosen house where the owner, the target car and two trash
 * bags are spawned, and then to stealing the car and delivering it for a payout. UpdateStats
 * drives an optional side route through TrashDisguiseRouteControl and TrashRouteCase: it spawns a
 * garbage truck and worker, and taking the worker's outfit and driving the truck there lets the
 * player bin the bags so the owner walks off instead of fighting. Damage to the car comes out of
 * the player's share. SpawnControl, FailControl and MissionCleanup follow MissionCase for
 * respawns, failure and teardown.
 */
using GTA;
using GTA.Math;
using GTA.Native;
using TheGoochGarage.CashGrabs;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using CruelMasterMC.Common;
using CruelMasterMC.Common.CAudio;
using CruelMasterMC.Common.CCamera;
using CruelMasterMC.Common.CCutscene;
using CruelMasterMC.Common.CDEBUG;
using CruelMasterMC.Common.CEntity;
using CruelMasterMC.Common.CGraphic;
using CruelMasterMC.Common.CMath;
using CruelMasterMC.Common.CMisc;
using CruelMasterMC.Common.CPed;
using CruelMasterMC.Common.CPlayer;
using CruelMasterMC.Common.CStreaming;
using CruelMasterMC.Common.CTask;
using CruelMasterMC.Common.CVehicle;

namespace TheGoochGarage.GarageBusiness.Missions
{
    /// <summary>
    /// Every blocking step in this class goes through the local Wait wrapper. Spawn retries, blip
    /// polling, the clothes-change cutscene and the payout sequence all stall only this script
    /// while the game keeps running frames.
    /// </summary>
    public class BusinessMission03 : Mission
    {

        /// <summary>
        /// Main state. 0 is the intro, 1 is travel to the house with or without the disguise, 2
        /// spawns the house entities in one pass, 3 is stealing the car or binning the trash, -4
        /// waits for the owner to walk off, 4 is getting into the car and 5 is delivery.
        /// SpawnControl and FailControl switch on the same value, so a new state needs entries
        /// there as well.
        /// </summary>
        public int MissionCase = 0;

        /// <summary>
        /// One route blip, reused for the house and later for the garage drop-off. Every path that
        /// deletes it also sets it to null and clears the GPS route. A null value is what makes the
        /// next pass create it again.
        /// </summary>
        public Blip missionBlip = null;
        /// <summary>
        /// Animated camera used only during the clothes change in DisguiseControl. It is deleted
        /// and set to null on every way out of that sequence, and again in MissionCleanup.
        /// </summary>
        public Camera CutsceneCam;
        public Camera CutsceneCam2;
        /// <summary>
        /// Synchronized scene id. MissionCleanup treats 0 as meaning no scene.
        /// </summary>
        public int AnimID = 0;

        /// <summary>
        /// Index into the six-entry house tables. SetupRichMans switches on 0 to 5 and the lists
        /// are indexed directly, so the helper is relied on to return values below its upper bound
        /// of 6.
        /// </summary>
        public int RandomLocation = Maths.GetRandomIntInRange(0, 6);
        /// <summary>
        /// Selects one of the three worker and truck spawn sites. Both SetupCustoms and the
        /// teleport in DisguiseControl switch on 0 to 2 only.
        /// </summary>
        public int RandomTrashRoute = Maths.GetRandomIntInRange(0, 3);

        /// <summary>
        /// Relationship group created when the object is built. The player's group on the next line
        /// is taken as the hash of the name "PLAYER".
        /// </summary>
        public int AiTeam = World.AddRelationshipGroup("aiteam").Hash;
        public int playersTeam = Function.Call<int>(Hash.GET_HASH_KEY, "PLAYER");

        /// <summary>
        /// Copied from BusinessComputer.SelectedVehicle in StartMission. The car model, blip name,
        /// subtitles, value bar and payout all read it, and DamagedValue builds up here during
        /// delivery. It must therefore be set before UpdateMission or SetupRichMans runs.
        /// </summary>
        public VehicleComputerData VehicleData = null;

        public MissionShard missionShard = null;
        public MissionShardWall missionShardWall = null;
        public CutsceneCreation missionCutscene = null;

        public Ped GarbageWorker;
        public Vehicle TrashTruck;

        /// <summary>
        /// Three points listed in the same order as the three spawn sites in SetupCustoms.
        /// </summary>
        public List<Vector3> CustomsLocations = new List<Vector3>()
        {
            new Vector3(-364.6656f, -117.6034f, 37.69632f),
            new Vector3(717.9392f, -1087.792f, 21.34639f),
            new Vector3(-1135.841f, -1989.868f, 12.16735f),
        };

        /// <summary>
        /// X, Y, Z and heading pairs, keyed 0 to 2 like RandomTrashRoute.
        /// </summary>
        public Dictionary<int, List<Vector4>> CustomsRespawns = new Dictionary<int, List<Vector4>>()
        {
            {0, new List<Vector4>(){new Vector4(-383.3127f, -100.4329f, 37.66591f, 229.6973f), new Vector4(-400.8759f, -99.55421f, 38.54079f, 211.0162f) } },
            {1, new List<Vector4>(){new Vector4(697.222f, -1070.624f, 21.48641f, 200.001f), new Vector4(717.3558f, -1057.747f, 20.99712f, 177.5139f) } },
            {2, new List<Vector4>(){new Vector4(-1126.767f, -2002.973f, 12.16718f , 29.3068f), new Vector4(-1164.368f, -1996.653f, 12.17242f , 316.0745f) } },
        };

        /// <summary>
        /// Side-route state. 0 waits for TrashRouteStartTimer, 1 waits for the disguise and for the
        /// player to board the truck, and 2 handles bag loading. -1 matches no case in
        /// TrashDisguiseRouteControl, so setting it switches the route off for good.
        /// </summary>
        public int TrashRouteCase = 0;
        /// <summary>
        /// Computed when the object is built, so the truck offer appears 27000 ms of game time
        /// after construction, not after any later call.
        /// </summary>
        public int TrashRouteStartTimer = Game.GameTime + 27000;

        /// <summary>
        /// Set to true once the clothes change gets past its midpoint. It selects the trash
        /// branches in UpdateMission. It is cleared when the owner turns hostile, and in
        /// MissionCase 1 when the truck is found destroyed.
        /// </summary>
        public bool DisguiseActive = false;
        public bool DisplayHelpFrame = false;
        /// <summary>
        /// SetupRichMans fills this with two bags. Bags thrown into the truck are removed from it,
        /// and an empty list is what sends the owner away in MissionCase 3. ClearTrashBagsList
        /// disposes only the bags still in the list.
        /// </summary>
        public List<TrashBag> TrashBags = new List<TrashBag>();

        public Ped RichMan;
        public Vehicle missionVehicle;

        /// <summary>
        /// House targets indexed by RandomLocation. They give the route blip position and the
        /// street name in the intro notification.
        /// </summary>
        public List<Vector3> RichMansLocations = new List<Vector3>()
        {
            new Vector3(-1471.049f, 67.78797f, 52.28146f),
            new Vector3(-1467.44f, 35.25506f, 53.544f),
            new Vector3(-1748.324f, 369.9328f, 88.72527f),
            new Vector3(-1995.34f, 293.9384f, 90.76566f),
            new Vector3(-1505.945f, 433.1624f, 110.0079f),
            new Vector3(-1098.726f, 594.5857f, 102.2525f),
        };

        /// <summary>
        /// Walk-off point for each house. Reaching it within 1.5 m lets MissionCase -4 remove the
        /// owner. Entry 1 is the same point as the house entry for that index.
        /// </summary>
        public List<Vector3> RichManLeaveLocations = new List<Vector3>()
        {
            new Vector3(-1541.347f, 91.86913f, 56.96184f),
            new Vector3(-1467.44f, 35.25506f, 53.544f),
            new Vector3(-1741.787f, 365.2553f, 87.7283f),
            new Vector3(-1995.448f, 301.0273f, 90.96463f),
            new Vector3(-1492.575f, 421.64f, 110.2437f),
            new Vector3(-1107.601f, 594.5797f, 103.4546f),
        };

        /// <summary>
        /// Two respawn options per house. SpawnControl picks one at random while MissionCase is 1
        /// to 4.
        /// </summary>
        public Dictionary<int, List<Vector4>> RichMansRespawns = new Dictionary<int, List<Vector4>>()
        {
            {0, new List<Vector4>(){new Vector4(-1464.707f, 63.51076f, 51.92295f, 97.88664f), new Vector4(-1479.8f, 62.35658f, 52.64537f, 279.127f) } },
            {1, new List<Vector4>(){new Vector4(-1492.563f, 47.79258f, 53.40271f, 274.2418f), new Vector4(-1461.979f, 52.19577f, 51.85654f, 108.3091f) } },
            {2, new List<Vector4>(){new Vector4(-1766.96f, 381.5052f, 87.70129f , 209.5523f), new Vector4(-1778.718f, 365.0056f, 87.61384f , 297.8926f) } },
            {3, new List<Vector4>(){new Vector4(-1959.865f, 261.3631f, 84.72419f , 20.51169f), new Vector4(-1965.631f, 281.4934f, 86.17673f , 191.3724f) } },
            {4, new List<Vector4>(){new Vector4(-1508.669f, 445.9157f, 109.7889f , 120.0897f), new Vector4(-1537.509f, 437.1518f, 107.0646f , 280.1481f) } },
            {5, new List<Vector4>(){new Vector4(-1076.653f, 593.2473f, 102.004f , 112.373f), new Vector4(-1101.003f, 580.9176f, 101.8414f , 299.5022f) } },
        };

        /// <summary>
        /// Game time until which DisplayVehicleValue uses its red variant. Every damage charge sets
        /// it 500 ms ahead.
        /// </summary>
        public int redTimer = 0;
        /// <summary>
        /// Earliest game time at which hit damage may be charged again. The door and tyre checks
        /// also run only after this time.
        /// </summary>
        public int VehicleDamageTimer = 0;
        /// <summary>
        /// One flag for each door index from 0 up to Trunk, so each door is charged once, when it
        /// first reads as broken.
        /// </summary>
        public bool[] DoorsDamaged = new bool[(int)VehicleDoorIndex.Trunk + 1];
        /// <summary>
        /// One flag for each tyre index from 0 to 47, checked through IsVehicleTyreBurst. Each
        /// burst tyre is charged only once.
        /// </summary>
        public bool[] TiresDamaged = new bool[48];

        /// <summary>
        /// Spawns the idle garbage worker and the locked truck at the RandomTrashRoute site. Each
        /// creation is retried once per frame until the game returns an entity, so the method
        /// blocks for as long as spawning keeps failing. A value outside 0 to 2 would leave both
        /// fields null for the code that follows.
        /// </summary>
        public void SetupCustoms()
        {
            switch (RandomTrashRoute)
            {
                case 0:
                    GarbageWorker = World.CreatePed(PedHash.GarbageSMY, new Vector3(-360.1977f, -117.0076f, 37.67988f), 129.7813f);
                    while (GarbageWorker == null) { Wait(0); GarbageWorker = World.CreatePed(PedHash.GarbageSMY, new Vector3(-360.1977f, -117.0076f, 37.67988f), 129.7813f); }
                    TrashTruck = World.CreateVehicle(VehicleHash.Trash2, new Vector3(-358.3602f, -114.3135f, 37.41346f), 71.1692f);
                    while (TrashTruck == null) { Wait(0); TrashTruck = World.CreateVehicle(VehicleHash.Trash2, new Vector3(-358.3602f, -114.3135f, 37.41346f), 71.1692f); }
                    break;
                case 1:
                    GarbageWorker = World.CreatePed(PedHash.GarbageSMY, new Vector3(711.7314f, -1075.948f, 21.32202f), 59.56523f);
                    while (GarbageWorker == null) { Wait(0); GarbageWorker = World.CreatePed(PedHash.GarbageSMY, new Vector3(711.7314f, -1075.948f, 21.32202f), 59.56523f); }
                    TrashTruck = World.CreateVehicle(VehicleHash.Trash2, new Vector3(715.4188f, -1077.346f, 21.00191f), 4.249243f);
                    while (TrashTruck == null) { Wait(0); TrashTruck = World.CreateVehicle(VehicleHash.Trash2, new Vector3(715.4188f, -1077.346f, 21.00191f), 4.249243f); }
                    break;
                case 2:
                    GarbageWorker = World.CreatePed(PedHash.GarbageSMY, new Vector3(-1129.218f, -1986.661f, 12.1594f), 117.3517f);
                    while (GarbageWorker == null) { Wait(0); GarbageWorker = World.CreatePed(PedHash.GarbageSMY, new Vector3(-1129.218f, -1986.661f, 12.1594f), 117.3517f); }
                    TrashTruck = World.CreateVehicle(VehicleHash.Trash2, new Vector3(-1125.99f, -1985.922f, 11.88169f), -177.4748f);
                    while (TrashTruck == null) { Wait(0); TrashTruck = World.CreateVehicle(VehicleHash.Trash2, new Vector3(-1125.99f, -1985.922f, 11.88169f), -177.4748f); }
                    break;
            }

            // The worker idles in a smoking scenario at the heading he was spawned with.
            GarbageWorker.Task.StartScenario("WORLD_HUMAN_SMOKING", GarbageWorker.Heading);

            Peds.SetPedShouldPlayImmediateScenarioExit(GarbageWorker);

            // The blip is polled until it is attached, because the properties set below would
            // otherwise be set on a null reference.
            TrashTruck.AddBlip();
            while (TrashTruck.AttachedBlip == null) Wait(0);
            TrashTruck.AttachedBlip.Sprite = (BlipSprite)318;
            TrashTruck.AttachedBlip.Color = (BlipColor)54;
            TrashTruck.AttachedBlip.Name = "Trashmaster";
            // The blip flashes every 250 ms for 4000 ms to mark the truck when it first appears.
            HudHandler.SetBlipFlashes(TrashTruck.AttachedBlip, true);
            HudHandler.SetBlipFlashInterval(TrashTruck.AttachedBlip, 250);
            HudHandler.SetBlipFlashTimer(TrashTruck.AttachedBlip, 4000);
            // The truck stays locked until the clothes change in DisguiseControl unlocks it, so it
            // can't be driven without the disguise.
            TrashTruck.LockStatus = VehicleLockStatus.Locked;
        }

        /// <summary>
        /// Builds and equips a randomised work outfit for the PedHash.Michael and PedHash.Franklin
        /// models; any other player model is left unchanged. Each branch makes three independent
        /// two-way random picks, then adds nine components and four props before calling Equip.
        /// </summary>
        public void GetGarbageManOutfit()
        {
            if (Game.Player.Character.Model == PedHash.Michael)
            {
                // The defaults match pick 0, and pick 1 changes both values together. For example,
                // a roll of 1 gives HAT drawable 57 and TORSO drawable 64.
                int Hat = 56;
                int HatDrawable = 63;
                switch (Maths.GetRandomIntInRange(0, 2))
                {
                    case 0:
                        Hat = 56;
                        break;
                    case 1:
                        Hat = 57;
                        HatDrawable = 64;
                        break;
                }

                // Chooses the UNDERSHIRT texture, 0 or 1, independently of the hat roll.
                int Shirt = 0;
                switch (Maths.GetRandomIntInRange(0, 2))
                {
                    case 0:
                        Shirt = 0;
                        break;
                    case 1:
                        Shirt = 1;
                        break;
                }

                PedOutfit MichaelGarbageMan = new PedOutfit
                {
                    Components = new List<PedOutfit.OutfitComponent>(),
                    Props = new List<PedOutfit.OutfitProp>(),
                };

                MichaelGarbageMan.Components.Add(new PedOutfit.OutfitComponent
                {
                    ComponentId = PedOutfit.PedVarComp.TORSO,
                    DrawableId = HatDrawable,
                    TextureId = 0,
                    PaletteId = 0
                });

                MichaelGarbageMan.Components.Add(new PedOutfit.OutfitComponent
                {
                    ComponentId = PedOutfit.PedVarComp.LEGS,
                    DrawableId = 36,
                    TextureId = 0,
                    PaletteId = 0
                });

                MichaelGarbageMan.Components.Add(new PedOutfit.OutfitComponent
                {
                    ComponentId = PedOutfit.PedVarComp.NECK_ACCESSORY,
                    DrawableId = 0,
                    TextureId = 0,
                    PaletteId = 0
                });

                MichaelGarbageMan.Components.Add(new PedOutfit.OutfitComponent
                {
                    ComponentId = PedOutfit.PedVarComp.BAG,
                    DrawableId = 24,
                    TextureId = 0,
                    PaletteId = 0
                });

                MichaelGarbageMan.Components.Add(new PedOutfit.OutfitComponent
                {
                    ComponentId = PedOutfit.PedVarComp.ACCESSORIES,
                    DrawableId = 0,
                    TextureId = 0,
                    PaletteId = 0
                });

                MichaelGarbageMan.Components.Add(new PedOutfit.OutfitComponent
                {
                    ComponentId = PedOutfit.PedVarComp.UNDERSHIRT,
                    DrawableId = 59,
                    TextureId = Shirt,
                    PaletteId = 0
                });

                MichaelGarbageMan.Components.Add(new PedOutfit.OutfitComponent
                {
                    ComponentId = PedOutfit.PedVarComp.DECALS,
                    DrawableId = 0,
                    TextureId = 0,
                    PaletteId = 0
                });

                MichaelGarbageMan.Components.Add(new PedOutfit.OutfitComponent
                {
                    ComponentId = PedOutfit.PedVarComp.TORSO2,
                    DrawableId = 0,
                    TextureId = 0,
                    PaletteId = 0
                });

                MichaelGarbageMan.Components.Add(new PedOutfit.OutfitComponent
                {
                    ComponentId = PedOutfit.PedVarComp.HAT,
                    DrawableId = Hat,
                    TextureId = 0,
                    PaletteId = 0
                });

                // The glasses drawable and texture are picked as a pair: 15 with 2, or 23 with 1.
                int GlassDisplace = 15;
                int GlassColor = 2;
                switch (Maths.GetRandomIntInRange(0, 2))
                {
                    case 0:
                        GlassDisplace = 15;
                        GlassColor = 2;
                        break;
                    case 1:
                        GlassDisplace = 23;
                        GlassColor = 1;
                        break;
                }

                // A native is called on the player with 0 after the components are set up and
                // before the props are added and equipped. Keep it ahead of Equip.
                Function.Call((Hash)0xCD8A7537A9B52F06, Game.Player.Character, 0);

                MichaelGarbageMan.Props.Add(new PedOutfit.OutfitProp
                {
                    ComponentId = PedOutfit.PedPropsData.HAT,
                    DrawableId = -1,
                    TextureId = -1
                });

                MichaelGarbageMan.Props.Add(new PedOutfit.OutfitProp
                {
                    ComponentId = PedOutfit.PedPropsData.GLASSES,
                    DrawableId = GlassDisplace,
                    TextureId = GlassColor
                });

                MichaelGarbageMan.Props.Add(new PedOutfit.OutfitProp
                {
                    ComponentId = PedOutfit.PedPropsData.EARS,
                    DrawableId = 0,
                    TextureId = 0
                });

                MichaelGarbageMan.Props.Add(new PedOutfit.OutfitProp
                {
                    ComponentId = PedOutfit.PedPropsData.WATCH,
                    DrawableId = 0,
                    TextureId = 0
                });

                // Applies every listed component and prop to the player in one call.
                MichaelGarbageMan.Equip(Game.Player.Character);
            }
            if (Game.Player.Character.Model == PedHash.Franklin)
            {
                // In this branch, Shoes goes into the HAT slot and Legs into TORSO. Both rolls
                // replace the Shoes default, with 49 or 50. A roll of 1 also moves Legs from 72 to
                // 73.
                int Shoes = 56;
                int Legs = 72;
                switch (Maths.GetRandomIntInRange(0, 2))
                {
                    case 0:
                        Shoes = 49;
                        break;
                    case 1:
                        Shoes = 50;
                        Legs = 73;
                        break;
                }

                int Shirt = 0;
                switch (Maths.GetRandomIntInRange(0, 2))
                {
                    case 0:
                        Shirt = 0;
                        break;
                    case 1:
                        Shirt = 1;
                        break;
                }

                PedOutfit MichaelGarbageMan = new PedOutfit
                {
                    Components = new List<PedOutfit.OutfitComponent>(),
                    Props = new List<PedOutfit.OutfitProp>(),
                };

                MichaelGarbageMan.Components.Add(new PedOutfit.OutfitComponent
                {
                    ComponentId = PedOutfit.PedVarComp.TORSO,
                    DrawableId = Legs,
                    TextureId = 0,
                    PaletteId = 0
                });

                MichaelGarbageMan.Components.Add(new PedOutfit.OutfitComponent
                {
                    ComponentId = PedOutfit.PedVarComp.LEGS,
                    DrawableId = 35,
                    TextureId = 0,
                    PaletteId = 0
                });

                MichaelGarbageMan.Components.Add(new PedOutfit.OutfitComponent
                {
                    ComponentId = PedOutfit.PedVarComp.NECK_ACCESSORY,
                    DrawableId = 0,
                    TextureId = 0,
                    PaletteId = 0
                });

                MichaelGarbageMan.Components.Add(new PedOutfit.OutfitComponent
                {
                    ComponentId = PedOutfit.PedVarComp.BAG,
                    DrawableId = 24,
                    TextureId = 0,
                    PaletteId = 0
                });

                MichaelGarbageMan.Components.Add(new PedOutfit.OutfitComponent
                {
                    ComponentId = PedOutfit.PedVarComp.ACCESSORIES,
                    DrawableId = 0,
                    TextureId = 0,
                    PaletteId = 0
                });

                MichaelGarbageMan.Components.Add(new PedOutfit.OutfitComponent
                {
                    ComponentId = PedOutfit.PedVarComp.UNDERSHIRT,
                    DrawableId = 36,
                    TextureId = Shirt,
                    PaletteId = 0
                });

                MichaelGarbageMan.Components.Add(new PedOutfit.OutfitComponent
                {
                    ComponentId = PedOutfit.PedVarComp.DECALS,
                    DrawableId = 0,
                    TextureId = 0,
                    PaletteId = 0
                });

                MichaelGarbageMan.Components.Add(new PedOutfit.OutfitComponent
                {
                    ComponentId = PedOutfit.PedVarComp.TORSO2,
                    DrawableId = 0,
                    TextureId = 0,
                    PaletteId = 0
                });

                MichaelGarbageMan.Components.Add(new PedOutfit.OutfitComponent
                {
                    ComponentId = PedOutfit.PedVarComp.HAT,
                    DrawableId = Shoes,
                    TextureId = 0,
                    PaletteId = 0
                });

                // In this branch the glasses pairs are 19 with 2, or 25 with 1.
                int GlassDisplace = 19;
                int GlassColor = 2;
                switch (Maths.GetRandomIntInRange(0, 2))
                {
                    case 0:
                        GlassDisplace = 19;
                        GlassColor = 2;
                        break;
                    case 1:
                        GlassDisplace = 25;
                        GlassColor = 1;
                        break;
                }

                Function.Call((Hash)0xCD8A7537A9B52F06, Game.Player.Character, 0);

                MichaelGarbageMan.Props.Add(new PedOutfit.OutfitProp
                {
                    ComponentId = PedOutfit.PedPropsData.HAT,
                    DrawableId = -1,
                    TextureId = -1
                });

                MichaelGarbageMan.Props.Add(new PedOutfit.OutfitProp
                {
                    ComponentId = PedOutfit.PedPropsData.GLASSES,
                    DrawableId = GlassDisplace,
                    TextureId = GlassColor
                });

                MichaelGarbageMan.Props.Add(new PedOutfit.OutfitProp
                {
                    ComponentId = PedOutfit.PedPropsData.EARS,
                    DrawableId = 0,
                    TextureId = 0
                });

                MichaelGarbageMan.Props.Add(new PedOutfit.OutfitProp
                {
                    ComponentId = PedOutfit.PedPropsData.WATCH,
                    DrawableId = 0,
                    TextureId = 0
                });

                MichaelGarbageMan.Equip(Game.Player.Character);
            }
        }

        /// <summary>
        /// Runs the disguise prompt and the clothes-change cutscene, and does nothing until the
        /// garbage worker is dead. Once the change starts it blocks in three wait loops. Dying or
        /// the clip stopping before the midpoint abandons the change. Dying after the outfit is on
        /// still keeps it.
        /// </summary>
        public void DisguiseControl()
        {
            if (GarbageWorker != null)
            {
                if (GarbageWorker.IsDead == true)
                {
                    // After the worker dies, a wanted level of 2 is raised whenever the real level
                    // has dropped to 0, and action music starts, with one retry if the trigger
                    // reports false. This check sits outside the DisguiseActive test, so it
                    // repeats on every call for as long as this method is called.
                    if (Players.GetPlayerWantedLevel() == 0)
                    {
                        Players.SetFakeWantedLevel(2);
                        Players.SetPlayerWantedLevelNoDrop(2, false);
                        Players.SetPlayerWantedLevelNow(false);
                        if (Audios.TRIGGER_MUSIC_EVENT("HEI4_FIN_ACTION") == false)
                        {
                            Audios.TRIGGER_MUSIC_EVENT("HEI4_FIN_ACTION");
                        }
                    }

                    if (DisguiseActive == false)
                    {
                        // The first pass adds the blip and shows the help text, and later passes
                        // restyle it. A cancelled change deletes the blip, so the help text shows
                        // again on the next pass.
                        if (GarbageWorker.AttachedBlip == null)
                        {
                            GarbageWorker.AddBlip();
                            while (GarbageWorker.AttachedBlip == null) Wait(0);
                            HudHandler.ClearHelp(true);
                            HudHandler.DisplayHelpTextExtra(0, false, true, 7000,
                                "The garbage man's outfit " + HudHandler.GetTextBlip(801) + " could be used to ", "disguise yourself as a Garbage Truck Driver.");
                        }
                        else
                        {
                            GarbageWorker.AttachedBlip.Sprite = (BlipSprite)801;
                            GarbageWorker.AttachedBlip.Color = BlipColor.White;
                            GarbageWorker.AttachedBlip.Name = "Disguise";
                        }

                        // The player must be within 1.5 m of the body to start the change.
                        if (Game.Player.Character.Position.DistanceTo(GarbageWorker.Position) < 1.5f)
                        {
                            HudHandler.DisplayHelpTextFrame("Press ~INPUT_CONTEXT~ to put on disguise.");
                            if (Game.IsControlJustPressed(GTA.Control.Context))
                            {
                                // Called before the new outfit goes on. MissionCleanup later
                                // checks PedOutfit.OutfitGrabbed and calls OutfitOFF.
                                PedOutfit.GET_OUTFIT(Game.Player.Character);
                                // Stealth and action mode are switched off before the sequence
                                // starts, as they are before a bag throw.
                                Peds.SetPedStealthMovement(Game.Player.Character, false, "DEFAULT_ACTION");
                                Peds.SetPedUsingActionMode(Game.Player.Character, false, -1, "DEFAULT_ACTION");
                                DisplayHelpFrame = false;
                                // Picks the suffix shared by the player clip and the camera clip.
                                // For example, a roll of 3 plays action_03_male together with
                                // action_03_camera.
                                int RandomVector = Maths.GetRandomIntInRange(1, 5);
                                Tasks.LoadDict("anim_heist@hs3f@ig12_change_clothes@");
                                // A short pause after the dictionary request, before the sequence
                                // refers to it.
                                Wait(50);
                                // The player turns to face the body for up to 2000 ms, then plays
                                // the change clip. The sequence is disposed right after it is
                                // handed to the ped.
                                TaskSequence GarbageManSeq = new TaskSequence();
                                GarbageManSeq.AddTask.TurnTo(GarbageWorker, 2000);
                                GarbageManSeq.AddTask.PlayAnimation("anim_heist@hs3f@ig12_change_clothes@",
                                    $"action_0{RandomVector}_male", 8, 8, -1, (AnimationFlags)1179656, -1);
                                GarbageManSeq.Close();
                                Game.Player.Character.Task.PerformSequence(GarbageManSeq);
                                GarbageManSeq.Dispose();

                                // The camera is created and polled until it is not null, and only
                                // then is the HUD hidden.
                                CutsceneCam = Cameras.CreateCam("DEFAULT_ANIMATED_CAMERA", true);
                                while (CutsceneCam == null) Wait(0);
                                HudHandler.HudandRadar(false, false);

                                if (GarbageWorker.AttachedBlip != null) GarbageWorker.AttachedBlip.Delete();

                                // Blocks until the clip actually starts. If the player dies
                                // meanwhile, the camera and HUD are restored and the disguise
                                // stays inactive.
                                while (!Entities.IsEntityPlayingAnim(Game.Player.Character, "anim_heist@hs3f@ig12_change_clothes@",
                                    $"action_0{RandomVector}_male", 3))
                                {
                                    if (Game.Player.Character.IsDead)
                                    {
                                        if (CutsceneCam != null)
                                        {
                                            CutsceneCam.Delete();
                                            CutsceneCam = null;
                                        }
                                        Cameras.RenderScriptCams(false, false, 1000);
                                        HudHandler.HudandRadar(true, true);
                                        DisguiseActive = false;
                                        return;
                                    }
                                    else Wait(0);
                                }

                                // Once the clip is playing, the player is snapped to a fixed spot
                                // for the chosen route and the body is placed at ground height
                                // beside it. The clip is then restarted from this position so the
                                // camera clip below lines up with it.
                                switch (RandomTrashRoute)
                                {
                                    case 0:
                                        Players.SetPlayerPos(-358.478f, -119.7402f, 37.69632f, 76.35798f);
                                        Peds.SetPedPosWithHeading(GarbageWorker,
                                            new Vector3(-359.3047f, -119.5069f, World.GetGroundHeight(new Vector2(-359.3047f, -119.5069f))), 160.0904f);
                                        break;
                                    case 1:
                                        Players.SetPlayerPos(710.4283f, -1079.159f, 21.36902f, 356.7102f);
                                        Peds.SetPedPosWithHeading(GarbageWorker,
                                            new Vector3(710.2137f, -1078.438f, World.GetGroundHeight(new Vector2(710.2137f, -1078.438f))), 96.17874f);
                                        break;
                                    case 2:
                                        Players.SetPlayerPos(-1130.903f, -1987.189f, 12.16663f, 9.747672f);
                                        Peds.SetPedPosWithHeading(GarbageWorker,
                                            new Vector3(-1130.965f, -1986.32f, World.GetGroundHeight(new Vector2(-1130.965f, -1986.32f))), 92.31564f);
                                        break;
                                }
                                Game.Player.Character.Task.PlayAnimation("anim_heist@hs3f@ig12_change_clothes@",
                                    $"action_0{RandomVector}_male", 8, 8, -1, (AnimationFlags)1179656, -1);

                                // The camera clip is anchored 0.7 m below the player's origin and
                                // uses the player's rotation. Script cameras are then switched on
                                // with a value of 1000.
                                Cameras.PlayCamAnim(CutsceneCam, $"action_0{RandomVector}_camera", "anim_heist@hs3f@ig12_change_clothes@",
                                    Game.Player.Character.GetOffsetPosition(new Vector3(0, 0, -0.7f)), Game.Player.Character.Rotation,Cameras.CamAnimationFlags.UseDefaultBlend, 2);

                                Cameras.RenderScriptCams(true, false, 1000);

                                // Waits until the clip's current time reaches 0.5, and the outfit
                                // is swapped at that point. Dying, or the clip stopping early,
                                // cancels the whole change as in the earlier loop.
                                while (Entities.GetEntityAnimCurrentTime(Game.Player.Character, "anim_heist@hs3f@ig12_change_clothes@",
                                    $"action_0{RandomVector}_male") < 0.5f)
                                {
                                    if (Game.Player.Character.IsDead || !Entities.IsEntityPlayingAnim(Game.Player.Character,
                                        "anim_heist@hs3f@ig12_change_clothes@", $"action_0{RandomVector}_male", 3))
                                    {
                                        if (CutsceneCam != null)
                                        {
                                            CutsceneCam.Delete();
                                            CutsceneCam = null;
                                        }
                                        Cameras.RenderScriptCams(false, false, 1000);
                                        HudHandler.HudandRadar(true, true);
                                        DisguiseActive = false;
                                        return;
                                    }
                                    else Wait(0);
                                }

                                // From here on the outfit is on, so even the death branch below
                                // grants the disguise.
                                GetGarbageManOutfit();

                                // Waits out the rest of the clip. Dying now still counts as
                                // success: the truck is unlocked and DisguiseActive is set.
                                while (Entities.IsEntityPlayingAnim(Game.Player.Character, "anim_heist@hs3f@ig12_change_clothes@",
                                    $"action_0{RandomVector}_male", 3))
                                {
                                    if (Game.Player.Character.IsDead)
                                    {
                                        if (CutsceneCam != null)
                                        {
                                            CutsceneCam.Delete();
                                            CutsceneCam = null;
                                        }
                                        Cameras.RenderScriptCams(false, false, 1000);
                                        HudHandler.HudandRadar(true, true);
                                        GTA.UI.Notification.Show("Equipment Added:\nGarbage Man Outfit\n", true);
                                        if (TrashTruck != null)
                                        {
                                            TrashTruck.LockStatus = VehicleLockStatus.Unlocked;
                                        }

                                        HudHandler.ShowNotificationExtra("char_gooch", "char_gooch", "The Gooch", "", false,
                                            "Oh a disguise, didn't think about that one. Nice work... *Slams keyboard over desk ", "because he didn't think of that idea first*");
                                        DisguiseActive = true;
                                        return;
                                    }
                                    else Wait(0);
                                }

                                // Normal finish. Clears the player's tasks, removes the camera,
                                // restores the HUD, unlocks the truck and switches to driving
                                // music, and then sets DisguiseActive.
                                Game.Player.Character.Task.ClearAll();

                                if (CutsceneCam != null)
                                {
                                    CutsceneCam.Delete();
                                    CutsceneCam = null;
                                }
                                Cameras.RenderScriptCams(false, false, 1000);
                                HudHandler.HudandRadar(true, true);
                                GTA.UI.Notification.Show("Equipment Added:\nGarbage Man Outfit\n", true);
                                if (TrashTruck != null)
                                {
                                    TrashTruck.LockStatus = VehicleLockStatus.Unlocked;
                                }
                                Audios.TRIGGER_MUSIC_EVENT("HEI4_FIN_DRIVING");
                                HudHandler.ShowNotificationExtra("char_gooch", "char_gooch", "The Gooch", "", false,
                                    "Oh a disguise, didn't think about that one. Nice work... *Slams keyboard over desk ", "because he didn't think of that idea first*");
                                DisguiseActive = true;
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
                }
                else
                {

                }
            }
        }

        /// <summary>
        /// Runs the side route only while MissionCase is 1 to 3, so it pauses during MissionCase -4
        /// and stops for good from 4 on. Each call performs one step of TrashRouteCase.
        /// </summary>
        public void TrashDisguiseRouteControl()
        {
            if (MissionCase >= 1 && MissionCase <= 3)
            {
                switch (TrashRouteCase)
                {
                    case 0:
                        // Case 0: once the start time passes, the worker and truck are spawned,
                        // the help text is shown and the route moves to case 1.
                        if (Game.GameTime > TrashRouteStartTimer)
                        {
                            SetupCustoms();
                            HudHandler.DisplayHelpTextExtra(0, false, true, 13000,
                                "A Trashmaster " + HudHandler.GetTextColor(HudHandler.GetTextBlip(318), "~HUD_COLOUR_BLUEDARK~", "~HUD_COLOUR_WHITE~") + " can be found idling around a Lo",
                                "s Santos Customs. You can steal it to make easy access into the Rich Mans home without raising susp",
                                "ision.");
                            TrashRouteCase = 1;
                        }
                        break;
                    case 1:
                        // Case 1 runs DisguiseControl on every call. Boarding the truck with the
                        // disguise on sets a wanted level of 2 with a cap of 2 and moves to case
                        // 2. MissionCase 1 then shows "Lose the Cops" until the level is gone.
                        DisguiseControl();

                        if (DisguiseActive == true)
                        {
                            if (TrashTruck != null)
                            {
                                if (Game.Player.Character.CurrentVehicle == TrashTruck)
                                {
                                    MaxWantedLevel = 2;
                                    Players.SetMaxWantedLevel(MaxWantedLevel);
                                    Players.SetFakeWantedLevel(0);
                                    Players.SetPlayerWantedLevel(2, false);
                                    Players.SetPlayerWantedLevelNow(false);
                                    TrashRouteCase = 2;
                                }
                            }
                        }
                        break;
                    case 2:
                        // Case 2: the truck blip is hidden while the player drives it and shown
                        // while the player is on foot. Bag updates and loading happen only on
                        // foot.
                        if (TrashTruck != null)
                        {
                            if (Game.Player.Character.CurrentVehicle == TrashTruck)
                            {
                                if (TrashTruck.AttachedBlip != null)
                                {
                                    TrashTruck.AttachedBlip.Alpha = 0;
                                }
                            }
                            else
                            {
                                if (TrashTruck.AttachedBlip != null)
                                {
                                    TrashTruck.AttachedBlip.Alpha = 255;
                                }

                                if (TrashBags.Count > 0)
                                {
                                    // Every listed bag is updated with the player character on
                                    // each call, which covers picking a bag up and carrying it.
                                    for (int i = 0; i < TrashBags.Count; i++)
                                    {
                                        if (TrashBags[i] != null)
                                        {
                                            if (TrashBags.Contains(TrashBags[i]))
                                            {
                                                TrashBags[i].Update(Game.Player.Character);
                                            }
                                        }
                                    }
                                }

                                // The loading point is 5.5 m behind the truck's origin along its
                                // own axis and 1 m down, then dropped to ground height so the
                                // distance tests measure on the ground. With the truck facing
                                // north, the point lies 5.5 m south of its origin.
                                Vector3 TTOffset = TrashTruck.GetOffsetPosition(new Vector3(0, -5.5f, -1));
                                float TTOffsetGroundHeight = World.GetGroundHeight(new Vector2(TTOffset.X, TTOffset.Y));
                                Vector3 TTOffsetGround = new Vector3(TTOffset.X, TTOffset.Y, TTOffsetGroundHeight);

                                // The same point without the height offset. After ground height
                                // plus 1 m is applied, it becomes the target of the throw.
                                Vector3 TTOffset1 = TrashTruck.GetOffsetPosition(new Vector3(0, -5.5f, 0));

                                // Within 5 m the rear door opens, and beyond 5 m it closes, so the
                                // door is open only while the player is near it.
                                if (Game.Player.Character.Position.DistanceTo(TTOffsetGround) < 5.0f)
                                {
                                    if (TrashTruck.Doors[VehicleDoorIndex.Trunk].IsOpen == false)
                                    {
                                        TrashTruck.Doors[VehicleDoorIndex.Trunk].Open(false, false);
                                    }

                                    // Within 1.5 m, a carried bag can't be dropped, the throw
                                    // prompt shows and Context throws it toward the point behind
                                    // the truck, using the truck's rotation.
                                    if (Game.Player.Character.Position.DistanceTo(TTOffsetGround) < 1.5f)
                                    {
                                        if (TrashBags.Count > 0)
                                        {
                                            for (int i = 0; i < TrashBags.Count; i++)
                                            {
                                                if (TrashBags[i] != null)
                                                {
                                                    if (TrashBags[i].PickedUp == true)
                                                    {
                                                        TrashBags[i].CanDrop = false;
                                                        HudHandler.DisplayHelpTextThisFrame("HEIST_HELP_15");
                                                        if (Game.IsControlJustPressed(GTA.Control.Context))
                                                        {
                                                            Peds.SetPedStealthMovement(Game.Player.Character, false, "DEFAULT_ACTION");
                                                            Peds.SetPedUsingActionMode(Game.Player.Character, false, -1,
                                                                "DEFAULT_ACTION");
                                                            TrashBags[i].TriggerTrashThrow(Game.Player.Character,
                                                                new Vector3(TTOffset1.X, TTOffset1.Y, World.GetGroundHeight(new Vector2(TTOffset1.X, TTOffset1.Y)) + 1),
                                                                TrashTruck.Rotation);
                                                            // The thrown bag leaves the list and the loop stops,
                                                            // because removal shifts later indices. Only one bag
                                                            // is thrown per press.
                                                            TrashBags.Remove(TrashBags[i]);
                                                            break;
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
                                            }
                                        }
                                        else
                                        {

                                        }
                                    }
                                    else
                                    {
                                        // Between 1.5 m and 5 m, carried bags may be dropped
                                        // again.
                                        if (TrashBags.Count > 0)
                                        {
                                            for (int i = 0; i < TrashBags.Count; i++)
                                            {
                                                if (TrashBags[i] != null)
                                                {
                                                    if (TrashBags[i].PickedUp == true)
                                                    {
                                                        TrashBags[i].CanDrop = true;
                                                    }
                                                    else
                                                    {

                                                    }
                                                }
                                                else
                                                {

                                                }
                                            }
                                        }
                                        else
                                        {

                                        }
                                    }
                                }
                                else
                                {
                                    if (TrashTruck.Doors[VehicleDoorIndex.Trunk].IsOpen == true)
                                    {
                                        TrashTruck.Doors[VehicleDoorIndex.Trunk].Close(false);
                                    }
                                }
                            }
                        }
                        else
                        {

                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Disposes every non-null bag still in the list, then empties it. An empty list is left
        /// untouched.
        /// </summary>
        public void ClearTrashBagsList()
        {
            if (TrashBags.Count > 0)
            {
                foreach (TrashBag Trash in TrashBags)
                {
                    if (Trash != null)
                    {
                        Trash.Dispose();
                    }
                    else
                    {

                    }
                }
                TrashBags.Clear();
            }
            else
            {

            }
        }

        /// <summary>
        /// Creates a bag at the given X, Y, Z and heading and appends it, with no check for
        /// duplicates.
        /// </summary>
        public void AddTrashBagToList(Vector4 pos)
        {
            TrashBag Trash = new TrashBag(pos);
            TrashBags.Add(Trash);
        }

        /// <summary>
        /// Clears a 25 m area around the RandomLocation house, then spawns the target car, its
        /// owner and two trash bags there, retrying each spawn once per frame until it succeeds.
        /// Blips for the car and the owner always appear. Bag blips and the help text appear only
        /// if the disguise is already on.
        /// </summary>
        public void SetupRichMans()
        {
            switch (RandomLocation)
            {
                case 0:
                    Miscs.ClearArea(new Vector3(-1529.018f, 90.92259f, 56.6316f), 25.0f, false, false, false, false);
                    // The model comes from VehicleData.vehicleHash, so VehicleData must be set.
                    // The car is left breakable rather than unlocked, and MissionCase 3 reacts as
                    // soon as the player tries to enter it.
                    missionVehicle = World.CreateVehicle((Model)VehicleData.vehicleHash, new Vector3(-1532.431f, 82.50322f, 55.07718f), -41.33888f);
                    while (missionVehicle == null) { Wait(0); missionVehicle = World.CreateVehicle((Model)VehicleData.vehicleHash, new Vector3(-1532.431f, 82.50322f, 55.07718f), -41.33888f); }
                    missionVehicle.LockStatus = VehicleLockStatus.CanBeBrokenInto;
                    RichMan = World.CreatePed((PedHash)1006915658, new Vector3(-1535.925f, 97.77282f, 55.77566f), 231.7869f);
                    while (RichMan == null) { Wait(0); RichMan = World.CreatePed((PedHash)1006915658, new Vector3(-1535.925f, 97.77282f, 55.77566f), 231.7869f); }
                    AddTrashBagToList(new Vector4(-1521.21f, 80.06435f, 56.42643f, 151.9084f));
                    AddTrashBagToList(new Vector4(-1520.39f, 80.24762f, 56.75648f, 317.9106f));
                    break;
                case 1:
                    Miscs.ClearArea(new Vector3(-1471.788f, 40.3053f, 54.0247f), 25.0f, false, false, false, false);
                    missionVehicle = World.CreateVehicle((Model)VehicleData.vehicleHash, new Vector3(-1490.464f, 20.79765f, 53.04724f), 359.6859f);
                    while (missionVehicle == null) { Wait(0); missionVehicle = World.CreateVehicle((Model)VehicleData.vehicleHash, new Vector3(-1490.464f, 20.79765f, 53.04724f), 359.6859f); }
                    missionVehicle.LockStatus = VehicleLockStatus.CanBeBrokenInto;
                    RichMan = World.CreatePed((PedHash)1006915658, new Vector3(-1487.639f, 31.09619f, 53.68535f), 73.87774f);
                    while (RichMan == null) { Wait(0); RichMan = World.CreatePed((PedHash)1006915658, new Vector3(-1487.639f, 31.09619f, 53.68535f), 73.87774f); }
                    AddTrashBagToList(new Vector4(-1484.713f, 40.8824f, 54.28887f, 293.0516f));
                    AddTrashBagToList(new Vector4(-1482.997f, 42.24696f, 54.15918f, 29.35151f));
                    break;
                case 2:
                    Miscs.ClearArea(new Vector3(-1754.896f, 366.3553f, 89.62091f), 25.0f, false, false, false, false);
                    missionVehicle = World.CreateVehicle((Model)VehicleData.vehicleHash, new Vector3(-1749.389f, 366.2857f, 89.03826f), 114.444f);
                    while (missionVehicle == null) { Wait(0); missionVehicle = World.CreateVehicle((Model)VehicleData.vehicleHash, new Vector3(-1749.389f, 366.2857f, 89.03826f), 114.444f); }
                    missionVehicle.LockStatus = VehicleLockStatus.CanBeBrokenInto;
                    RichMan = World.CreatePed((PedHash)1006915658, new Vector3(-1748.439f, 370.0555f, 88.72529f), 197.2866f);
                    while (RichMan == null) { Wait(0); RichMan = World.CreatePed((PedHash)1006915658, new Vector3(-1748.439f, 370.0555f, 88.72529f), 197.2866f); }
                    AddTrashBagToList(new Vector4(-1761.575f, 371.5348f, 88.73894f, 120.9899f));
                    AddTrashBagToList(new Vector4(-1760.558f, 370.3784f, 88.85153f, 257.3227f));
                    break;
                case 3:
                    Miscs.ClearArea(new Vector3(-1994.103f, 294.6248f, 91.76476f), 25.0f, false, false, false, false);
                    missionVehicle = World.CreateVehicle((Model)VehicleData.vehicleHash, new Vector3(-1996.873f, 294.8775f, 91.08767f), 285.8206f);
                    while (missionVehicle == null) { Wait(0); missionVehicle = World.CreateVehicle((Model)VehicleData.vehicleHash, new Vector3(-1996.873f, 294.8775f, 91.08767f), 285.8206f); }
                    missionVehicle.LockStatus = VehicleLockStatus.CanBeBrokenInto;
                    RichMan = World.CreatePed((PedHash)1006915658, new Vector3(-1998.081f, 290.1264f, 90.76479f), 267.4133f);
                    while (RichMan == null) { Wait(0); RichMan = World.CreatePed((PedHash)1006915658, new Vector3(-1998.081f, 290.1264f, 90.76479f), 267.4133f); }
                    AddTrashBagToList(new Vector4(-2012.663f, 296.4856f, 91.75989f, 302.2354f));
                    AddTrashBagToList(new Vector4(-2010.365f, 294.6356f, 91.75987f, 164.8456f));
                    break;
                case 4:
                    Miscs.ClearArea(new Vector3(-1496.318f, 419.7194f, 111.1078f), 25.0f, false, false, false, false);
                    missionVehicle = World.CreateVehicle((Model)VehicleData.vehicleHash, new Vector3(-1493.739f, 414.3758f, 110.4647f), 224.663f);
                    while (missionVehicle == null) { Wait(0); missionVehicle = World.CreateVehicle((Model)VehicleData.vehicleHash, new Vector3(-1493.739f, 414.3758f, 110.4647f), 224.663f); }
                    missionVehicle.LockStatus = VehicleLockStatus.CanBeBrokenInto;
                    RichMan = World.CreatePed((PedHash)1006915658, new Vector3(-1503.283f, 431.5791f, 110.102f), 97.95307f);
                    while (RichMan == null) { Wait(0); RichMan = World.CreatePed((PedHash)1006915658, new Vector3(-1503.283f, 431.5791f, 110.102f), 97.95307f); }
                    AddTrashBagToList(new Vector4(-1506.04f, 422.1044f, 111.104f, 84.35026f));
                    AddTrashBagToList(new Vector4(-1506.213f, 423.4339f, 111.1043f, 17.60676f));
                    break;
                case 5:
                    Miscs.ClearArea(new Vector3(-1095.582f, 595.3865f, 103.0646f), 25.0f, false, false, false, false);
                    missionVehicle = World.CreateVehicle((Model)VehicleData.vehicleHash, new Vector3(-1094.886f, 600.0154f, 102.3907f), 209.7752f);
                    while (missionVehicle == null) { Wait(0); missionVehicle = World.CreateVehicle((Model)VehicleData.vehicleHash, new Vector3(-1094.886f, 600.0154f, 102.3907f), 209.7752f); }
                    missionVehicle.LockStatus = VehicleLockStatus.CanBeBrokenInto;
                    RichMan = World.CreatePed((PedHash)1006915658, new Vector3(-1098.953f, 595.7186f, 102.1462f), 274.1495f);
                    while (RichMan == null) { Wait(0); RichMan = World.CreatePed((PedHash)1006915658, new Vector3(-1098.953f, 595.7186f, 102.1462f), 274.1495f); }
                    AddTrashBagToList(new Vector4(-1093.235f, 603.2938f, 103.0646f, 261.7904f));
                    AddTrashBagToList(new Vector4(-1091.984f, 603.5425f, 103.0646f, 191.8898f));
                    break;
            }

            // The car blip is polled until it is attached, then named after the vehicle's display
            // name.
            missionVehicle.AddBlip();
            while (missionVehicle.AttachedBlip == null) Wait(0);
            missionVehicle.AttachedBlip.Sprite = (BlipSprite)811;
            missionVehicle.AttachedBlip.Color = BlipColor.Blue;
            missionVehicle.AttachedBlip.Name = VehicleData.Name;
            missionVehicle.AttachedBlip.Alpha = 255;

            // The owner's blip is short range.
            RichMan.AddBlip();
            while (RichMan.AttachedBlip == null) Wait(0);
            RichMan.AttachedBlip.Sprite = (BlipSprite)480;
            RichMan.AttachedBlip.Color = BlipColor.Red;
            RichMan.AttachedBlip.Name = "Rich Man";
            RichMan.AttachedBlip.Alpha = 255;
            RichMan.AttachedBlip.IsShortRange = true;

            // The same voice name is used for his shouted FIGHT line when he turns hostile later
            // on.
            Audios.SetAmbientVoiceName(RichMan, "S_M_Y_BAYWATCH_01_WHITE_FULL_01");
            Peds.SetPedShouldPlayImmediateScenarioExit(RichMan);
            // Lets him fight the player even though he is unarmed.
            Peds.SetPedCombatAttributes(RichMan, Peds.CombatAttributes.CanFightArmedPedsWhenNotArmed, true);
            RichMan.Task.StartScenario("WORLD_HUMAN_SMOKING", RichMan.Heading);

            if (DisguiseActive == true)
            {
                if (TrashBags.Count > 0)
                {
                    // Loops over a copy of the list. Only bags whose Trash object exists get a
                    // flashing green blip.
                    foreach (TrashBag Trash in TrashBags.ToList())
                    {
                        if (Trash != null)
                        {
                            if (Trash.Trash != null)
                            {
                                Trash.SetTrashBlip(BlipSprite.Standard, BlipColor.Green, "Trash Bag", 0.7f, true, BlipDisplayType.Default);
                                if (Trash.TrashBlip != null)
                                {
                                    HudHandler.SetBlipFlashes(Trash.TrashBlip, true);
                                    HudHandler.SetBlipFlashInterval(Trash.TrashBlip, 250);
                                    HudHandler.SetBlipFlashTimer(Trash.TrashBlip, 4000);
                                }
                            }
                        }
                    }

                    // The minimap flash and the help text run once, after all bag blips are in
                    // place.
                    HudHandler.FlashMinimapDisplay();

                    HudHandler.ClearHelp(true);
                    HudHandler.DisplayHelpTextExtra(0, false, true, 7000,
                        "Take out the Rich Mans Trash ~HUD_COLOUR_GREEN~~BLIP_1~~HUD_COLOUR_WHITE~ ", $"to steal the ~b~{VehicleData.Name}~w~ without raising suspicion.");
                }
                else
                {

                }
            }
            else
            {

            }
        }

        /// <summary>
        /// Draws the car's remaining value, Value minus DamagedValue, over a timer-bar background.
        /// For 500 ms after each charge the red background is also drawn, and the colour call gets
        /// 255, 0, 0, 255 instead of 255, 255, 255, 255. For example, Value 120000 with
        /// DamagedValue 7500 shows $112,500.
        /// </summary>
        public void DisplayVehicleValue()
        {
            if (Game.GameTime < redTimer)
            {
                HudHandler.drawSprite2("timerbars", "all_red_bg", 0.88f, 0.906f, 0.2f, 0.04f, 255, 255, 255, 130);

                HudHandler.drawSprite2("timerbars", "all_black_bg", 0.88f, 0.906f, 0.2f, 0.04f, 255, 255, 255, 130);
                HudHandler.drawText3($"{VehicleData.Name}'s Value", 0.78f, 0.89f, 0.4f, 255, 255, 255, 2, 0.000f, 0.87f);

                // Native text calls by hash, issued in sequence with the formatted amount, the
                // colour values and the position and size values.
                Function.Call((Hash)0x25FBB336DF1804CB, "STRING");
                Function.Call((Hash)0x6C188BE134E074AA, "$" + (VehicleData.Value - VehicleData.DamagedValue).ToString("#,###"));

                Function.Call((Hash)0xBE6B23FFA53FB442, 255, 0, 0, 255);

                Function.Call((Hash)0x07C837F9A01C34C9, (0f), (0.56f));
                Function.Call((Hash)0x6B3C4650BC8BEE47, true);
                Function.Call((Hash)0x63145D9C883A1A70, (0.88f), (0.975f));
                Function.Call((Hash)0xCD015E5BB0D96A57, (0.87f), (0.885f), (0.1f));
            }
            else
            {
                HudHandler.drawSprite2("timerbars", "all_black_bg", 0.88f, 0.906f, 0.2f, 0.04f, 255, 255, 255, 130);
                HudHandler.drawText3($"{VehicleData.Name}'s Value", 0.78f, 0.89f, 0.4f, 255, 255, 255, 2, 0.000f, 0.87f);
                Function.Call((Hash)0x25FBB336DF1804CB, "STRING");
                Function.Call((Hash)0x6C188BE134E074AA, "$" + (VehicleData.Value - VehicleData.DamagedValue).ToString("#,###"));
                Function.Call((Hash)0xBE6B23FFA53FB442, 255, 255, 255, 255);
                Function.Call((Hash)0x07C837F9A01C34C9, (0f), (0.56f));
                Function.Call((Hash)0x6B3C4650BC8BEE47, true);
                Function.Call((Hash)0x63145D9C883A1A70, (0.88f), (0.975f));
                Function.Call((Hash)0xCD015E5BB0D96A57, (0.87f), (0.885f), (0.1f));
            }
        }

        /// <summary>
        /// Charges DamagedValue for damage to the car being delivered. Hits are charged at most
        /// once per 1000 ms, and each door or tyre once, when it first breaks or bursts. The damage
        /// record is cleared after each charge, so one hit is not charged again on the next pass.
        /// </summary>
        public void VehicleDamageControl()
        {
            // The value bar disappears once damage reaches the full value, which is also the point
            // at which FailControl ends the mission.
            if (VehicleData.DamagedValue < VehicleData.Value)
            {
                DisplayVehicleValue();
            }

            if (Game.GameTime > VehicleDamageTimer)
            {
                // Charges a random amount from GetRandomIntInRange(1000, 5000), clears the
                // last-damage record so that only fresh damage fires this check again, and blocks
                // further hit charges for 1000 ms.
                if (Entities.HasEntityBeenDamagedByAnyObject(missionVehicle) || Entities.HasEntityBeenDamagedByAnyPed(missionVehicle)
                    || Entities.HasEntityBeenDamagedByAnyVehicle(missionVehicle))
                {
                    VehicleData.DamagedValue += Maths.GetRandomIntInRange(1000, 5000);
                    Entities.ClearEntityLastDamageEntity(missionVehicle);
                    if (GTA5DEBUG.GTADEBUG) GTA.UI.Notification.Show("Vehicle Damaged", false);
                    redTimer = Game.GameTime + 500;
                    VehicleDamageTimer = Game.GameTime + 1000;
                }
                else
                {

                }

                // Doors are checked only when the timer has expired, with index i cast to
                // VehicleDoorIndex. For example, a broken door 2 adds 6000 to 10000 and sets
                // DoorsDamaged[2], so that door is never charged again.
                for (int i = 0; i < DoorsDamaged.Length; i++)
                {
                    if (DoorsDamaged[i] == false)
                    {
                        if (missionVehicle.Doors[(VehicleDoorIndex)i].IsBroken)
                        {
                            VehicleData.DamagedValue += Maths.GetRandomIntInRange(6000, 10000);
                            Entities.ClearEntityLastDamageEntity(missionVehicle);
                            if (GTA5DEBUG.GTADEBUG) GTA.UI.Notification.Show($"Door Damaged {i}", false);
                            redTimer = Game.GameTime + 500;
                            DoorsDamaged[i] = true;
                        }
                        else
                        {

                        }
                    }
                    else
                    {

                    }
                }
                    
                // Each burst tyre, checked by index, costs a one-time amount from
                // GetRandomIntInRange(6000, 8000).
                for (int i = 0; i < TiresDamaged.Length; i++)
                {
                    if (TiresDamaged[i] == false)
                    {
                        if (Vehicles.IsVehicleTyreBurst(missionVehicle, i, false))
                        {
                            VehicleData.DamagedValue += Maths.GetRandomIntInRange(6000, 8000);
                            Entities.ClearEntityLastDamageEntity(missionVehicle);
                            if (GTA5DEBUG.GTADEBUG) GTA.UI.Notification.Show("Tire Damaged", false);
                            redTimer = Game.GameTime + 500;
                            TiresDamaged[i] = true;
                        }
                        else
                        {

                        }
                    }
                    else
                    {

                    }
                }
            }
            else
            {
                // During the cool-down, hits are cleared without a charge, so a crash that
                // registers over several frames costs only one roll.
                if (Entities.HasEntityBeenDamagedByAnyObject(missionVehicle) || Entities.HasEntityBeenDamagedByAnyPed(missionVehicle)
                    || Entities.HasEntityBeenDamagedByAnyVehicle(missionVehicle))
                {
                    Entities.ClearEntityLastDamageEntity(missionVehicle);
                }
                else
                {

                }
            }
        }

        /// <summary>
        /// Reads the selected car first, because everything after StartMission reads VehicleData.
        /// It sets the garage respawn point, clears the wanted level and caps it at 0, mutes wanted
        /// and flight music, and turns off gang hassle and respawn stats. MissionCleanup reverses
        /// all of these.
        /// </summary>
        public override void StartMission()
        {
            base.StartMission();
            VehicleData = BusinessComputer.SelectedVehicle;
            Respawn.playerSpawn = Respawn.SpawnHere(new Vector4(-1290.512f,-796.658f,16.59339f,132.5893f));
            Game.Player.WantedLevel = 0;
            MaxWantedLevel = 0;
            Audio.SetAudioFlag(AudioFlags.WantedMusicDisabled, true);
            Audio.SetAudioFlag(AudioFlags.DisableFlightMusic, true);
            GangHassle(false);
            Respawn.SetRespawnStat(false);

            // Plays one of three intro cues at random, then the idle and medium-intensity cues.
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

            // Loads the trash truck audio bank, which MissionCleanup releases.
            Audios.RequestScriptAudioBank("DLC_MPHEIST/HEIST_TRASH_TRUCK", false, -1);
        }

        /// <summary>
        /// Advances MissionCase by one step per call. Case 0, the owner fade-out in -4 and the
        /// payout in 5 block through Wait. The other paths return at once.
        /// </summary>
        public override void UpdateMission()
        {
            base.UpdateMission();
            switch (MissionCase)
            {
                case 0:
                    // Case 0: closes the computer behind a fade, plays a door sound, waits 5000
                    // ms, places the player outside with an idle gait and fades back in.
                    GTA.UI.Screen.FadeOut(1000);
                    BusinessComputerScaleform.DrawComputerTimed(1000);
                    BusinessComputer.ExitComputer();
                    Function.Call(Hash.PLAY_SOUND_FRONTEND, -1, "Garage_Door_Close", "GTAO_Script_Doors_Faded_Screen_Sounds", true);
                    Wait(5000);

                    Players.SetPlayerPos(-1286.606f, -793.6342f, 16.59347f, 128.8591f);
                    Players.ResetPlayerInputGait();
                    Players.SimulatePlayerInputGait();
                    Peds.ForcePedMotionState(Game.Player.Character, Peds.MotionStates.OnFoot_Idle);
                    GTA.UI.Screen.FadeIn(1000);
                    Wait(1000);

                    // The shard is shown, then the reference is dropped straight away.
                    missionShard = new MissionShard(false);
                    missionShard.Shard_In("VEHICLE IMPORT", "Import the " + VehicleData.Name + ".", 0, 0.3f);
                    missionShard = null;

                    HudHandler.ShowNotificationExtra("char_gooch", "char_gooch", "The Gooch", "", false,
                        "Ok, so theres this rich biatch near " + HudHandler.GetStreetName(RichMansLocations[RandomLocation]) + ", ", "he's got the car we want. So get to it.");
                    MissionCase = 1;
                    break;
                case 1:
                    // Case 1: the house route shows only while both the real and the fake wanted
                    // level are 0. Otherwise the subtitle names what is blocking it and the blip
                    // is removed.
                    if (Players.GetPlayerWantedLevel() == 0 && Players.GetFakeWantedLevel() == 0)
                    {
                        if (DisguiseActive == false)
                        {
                            if (missionBlip == null)
                            {
                                missionBlip = HudHandler.CreateMissionBlip(RichMansLocations[RandomLocation],
                                    BlipSprite.Standard, (BlipColor)66);
                            }
                            else
                            {
                                HudHandler.ShowSubtitle("Go to the house on ~y~" + HudHandler.GetStreetName(missionBlip.Position) + ".~w~", 2500, true);
                                // Coming within 70 m without the disguise abandons the side route.
                                // TrashRouteCase -1 stops it, and the truck and worker are
                                // released to the game and set to null before the house entities
                                // are spawned.
                                if (Game.Player.Character.Position.DistanceTo(missionBlip.Position) < 70.0f)
                                {
                                    missionBlip.Delete();
                                    missionBlip = null;
                                    HudHandler.CLEAR_GPS_ROUTE();

                                    HudHandler.ShowNotificationExtra("char_gooch", "char_gooch", "The Gooch", "", false,
                                        "He might be on a smoke break or something but whatever, ", "he made me drop my sandwhich so this is the price to pay.");

                                    TrashRouteCase = -1;
                                    if (TrashTruck != null)
                                    {
                                        if (TrashTruck.AttachedBlip != null)
                                        {
                                            TrashTruck.AttachedBlip.Delete();
                                        }
                                        TrashTruck.MarkAsNoLongerNeeded();
                                        TrashTruck = null;
                                    }
                                    if (GarbageWorker != null)
                                    {
                                        if (GarbageWorker.AttachedBlip != null)
                                        {
                                            GarbageWorker.AttachedBlip.Delete();
                                        }
                                        GarbageWorker.MarkAsNoLongerNeeded();
                                        GarbageWorker = null;
                                    }

                                    Audios.TRIGGER_MUSIC_EVENT("HEI4_FIN_VEHICLE_CHASE");
                                    MissionCase = 2; //Create Contact Trash Mission and setup Rich Man(s) and Vehicle.
                                }
                                else
                                {

                                }
                            }
                        }
                        else
                        {
                            // Disguised path. A destroyed truck cancels the disguise and the side
                            // route, and the plain path applies from the next call.
                            if (TrashTruck != null)
                            {
                                if (TrashTruck.IsDead)
                                {
                                    if (missionBlip != null)
                                    {
                                        missionBlip.Delete();
                                        missionBlip = null;
                                        HudHandler.CLEAR_GPS_ROUTE();
                                    }

                                    TrashRouteCase = -1;
                                    DisguiseActive = false;
                                    break;
                                }

                                // The house blip shows only while the player drives the truck, and
                                // getting out removes it.
                                if (Game.Player.Character.CurrentVehicle == TrashTruck)
                                {
                                    if (missionBlip == null)
                                    {
                                        missionBlip = HudHandler.CreateMissionBlip(RichMansLocations[RandomLocation],
                                            BlipSprite.Standard, (BlipColor)66);
                                    }
                                    else
                                    {
                                        HudHandler.ShowSubtitle("Go to the house on ~y~" + HudHandler.GetStreetName(missionBlip.Position) + ".~w~", 2500, true);
                                        // Arriving in disguise keeps the truck and the worker,
                                        // because the bags still have to be loaded into the truck.
                                        if (Game.Player.Character.Position.DistanceTo(missionBlip.Position) < 70.0f)
                                        {
                                            missionBlip.Delete();
                                            missionBlip = null;
                                            HudHandler.CLEAR_GPS_ROUTE();

                                            HudHandler.ShowNotificationExtra("char_gooch", "char_gooch", "The Gooch", "",
                                                 false, "Ok, get to it my little trash lacky.");

                                            Audios.TRIGGER_MUSIC_EVENT("HEI4_FIN_SAFE_ROOM_AGRRO");

                                            MissionCase = 2; //Create Contact Trash Mission and setup Rich Man(s) and Vehicle.
                                        }
                                        else
                                        {

                                        }
                                    }
                                }
                                else
                                {
                                    HudHandler.ShowSubtitle("Enter the " + HudHandler.GetTextColor("Trashmaster.", "~HUD_COLOUR_BLUEDARK~", "~HUD_COLOUR_WHITE~"), 2500, true);
                                    if (missionBlip != null)
                                    {
                                        missionBlip.Delete();
                                        missionBlip = null;
                                        HudHandler.CLEAR_GPS_ROUTE();
                                    }
                                }
                            }
                            else
                            {

                            }
                        }

                    }
                    else
                    {
                        // While a wanted level is active, only the subtitle changes. The disguise
                        // prompt shows when the side route is at case 1 and no disguise is on;
                        // otherwise the subtitle says to lose the cops.
                        if (DisguiseActive == true)
                        {
                            if (TrashTruck != null)
                            {
                                if (Game.Player.Character.CurrentVehicle == TrashTruck)
                                {
                                    HudHandler.ShowSubtitle("Lose the Cops.", 2500, true);
                                    if (missionBlip != null)
                                    {
                                        missionBlip.Delete();
                                        missionBlip = null;
                                        HudHandler.CLEAR_GPS_ROUTE();
                                    }
                                    else
                                    {

                                    }
                                }
                                else
                                {
                                    HudHandler.ShowSubtitle("Enter the " + HudHandler.GetTextColor("Trashmaster.", "~HUD_COLOUR_BLUEDARK~", "~HUD_COLOUR_WHITE~"), 2500, true);
                                    if (missionBlip != null)
                                    {
                                        missionBlip.Delete();
                                        missionBlip = null;
                                        HudHandler.CLEAR_GPS_ROUTE();
                                    }
                                    else
                                    {

                                    }
                                }
                            }
                            else
                            {

                            }
                        }
                        else
                        {
                            if (TrashRouteCase == 1)
                            {
                                HudHandler.ShowSubtitle("Put on the Garbage Worker's Disguise.", 2500, true);
                                if (missionBlip != null)
                                {
                                    missionBlip.Delete();
                                    missionBlip = null;
                                    HudHandler.CLEAR_GPS_ROUTE();
                                }
                                else
                                {

                                }
                            }
                            else
                            {
                                HudHandler.ShowSubtitle("Lose the Cops.", 2500, true);
                                if (missionBlip != null)
                                {
                                    missionBlip.Delete();
                                    missionBlip = null;
                                    HudHandler.CLEAR_GPS_ROUTE();
                                }
                                else
                                {

                                }
                            }
                        }
                    }
                    break;
                // Case 2 runs once. It spawns everything for the house and moves straight on to
                // case 3.
                case 2: //Rich Man Trash aka Create Main Mission Entities
                    SetupRichMans();
                    if (DisguiseActive == true)
                    {
                        HudHandler.DisplayHelpTextExtra(0, false, true, 7000,
                            "Take out the Rich Man's trash to avoid ", "getting the cops called on you.");
                    }
                    else
                    {

                    }
                    MissionCase = 3; //Contact Trash Stealing Vehicle/Fight.
                    break;
                case 3: //Contact Trash Stealing Vehicle/Fight.
                    // Case 3, disguised. Emptying the bag list sends the owner to his walk-off
                    // point. Trying to enter the car, the owner's death, fighting him or a
                    // destroyed truck turns him hostile instead. Without the disguise, the truck
                    // check does not apply.
                    if (missionVehicle != null && RichMan != null)
                    {
                        if (DisguiseActive == true)
                        {
                            HudHandler.ShowSubtitle("Take out the Rich Man's Trash.", 2500, true);
                            // An empty list means every bag has been thrown. The owner walks away
                            // and case -4 waits for him.
                            if (TrashBags.Count == 0)
                            {
                                HudHandler.ShowNotificationExtra("char_gooch", "char_gooch", "The Gooch", "", false,
                                    "Ooooo here comes the fun part ;).");
                                RichMan.Task.GoTo(RichManLeaveLocations[RandomLocation]);
                                MissionCase = -4;
                                break;
                            }
                            else if (Peds.GetVehiclePedIsTryingToEnter(Game.Player.Character) == missionVehicle || RichMan.IsDead == true
                                || RichMan.IsInCombatAgainst(Game.Player.Character))
                            {
                                // Going loud removes any remaining bag blips, sets a wanted level
                                // of 2 that cannot drop, and sets the owner fighting the player if
                                // he is alive.
                                if (TrashBags.Count > 0)
                                {
                                    for (int i = 0; i < TrashBags.Count; i++)
                                    {
                                        if (TrashBags[i] != null)
                                        {
                                            if (TrashBags[i].TrashBlip != null)
                                            {
                                                TrashBags[i].TrashBlip.Delete();
                                            }
                                        }
                                    }
                                }
                                else
                                {

                                }

                                // Same wanted setup as when the garbage worker is killed.
                                Players.SetFakeWantedLevel(2);
                                Players.SetPlayerWantedLevelNoDrop(2, false);
                                Players.SetPlayerWantedLevelNow(false);

                                if (RichMan.IsDead == false)
                                {
                                    Audios.PlayPedAmbientSpeechWithVoiceNative(RichMan,
                                        "FIGHT", "S_M_Y_BAYWATCH_01_WHITE_FULL_01", Audios.SpeechParams.Shouted_Clear);
                                    RichMan.Task.FightAgainst(Game.Player.Character);
                                }
                                else
                                {

                                }

                                if (RichMan.AttachedBlip != null)
                                {
                                    RichMan.AttachedBlip.Delete();
                                }

                                // Cleared so that case 4 treats this as a loud theft and applies
                                // the wanted level.
                                DisguiseActive = false;

                                HudHandler.ShowNotificationExtra("char_gooch", "char_gooch", "The Gooch", "", false,
                                    "annnnnnd there goes my sandwhich AGAIN!!!");
                                Audios.TRIGGER_MUSIC_EVENT("HEI4_GUNFIGHT");
                                MissionCase = 4;
                                break;
                            }
                            else if (TrashTruck != null && TrashTruck.IsDead == true)
                            {
                                if (TrashBags.Count > 0)
                                {
                                    for (int i = 0; i < TrashBags.Count; i++)
                                    {
                                        if (TrashBags[i] != null)
                                        {
                                            if (TrashBags[i].TrashBlip != null)
                                            {
                                                TrashBags[i].TrashBlip.Delete();
                                            }
                                        }
                                    }
                                }
                                else
                                {

                                }

                                Players.SetFakeWantedLevel(2);
                                Players.SetPlayerWantedLevelNoDrop(2, false);
                                Players.SetPlayerWantedLevelNow(false);

                                if (RichMan.IsDead == false)
                                {
                                    Audios.PlayPedAmbientSpeechWithVoiceNative(RichMan,
                                        "FIGHT", "S_M_Y_BAYWATCH_01_WHITE_FULL_01", Audios.SpeechParams.Shouted_Clear);
                                    RichMan.Task.FightAgainst(Game.Player.Character);
                                }
                                else
                                {

                                }

                                if (RichMan.AttachedBlip != null)
                                {
                                    RichMan.AttachedBlip.Delete();
                                }

                                DisguiseActive = false;

                                HudHandler.ShowNotificationExtra("char_gooch", "char_gooch", "The Gooch", "", false,
                                        "annnnnnd there goes my sandwhich AGAIN!!!");

                                Audios.TRIGGER_MUSIC_EVENT("HEI4_GUNFIGHT");
                                MissionCase = 4;
                            }
                            else
                            {

                            }
                        }
                        else
                        {
                            // Undisguised path: there are no bags to handle, so any trigger goes
                            // straight to the fight.
                            HudHandler.ShowSubtitle("Steal the ~b~" + VehicleData.Name + ".~w~", 2500, true);
                            if (Peds.GetVehiclePedIsTryingToEnter(Game.Player.Character) == missionVehicle || RichMan.IsDead == true
                                || RichMan.IsInCombatAgainst(Game.Player.Character))
                            {
                                Players.SetFakeWantedLevel(2);
                                Players.SetPlayerWantedLevelNoDrop(2, false);
                                Players.SetPlayerWantedLevelNow(false);

                                if (RichMan.IsDead == false)
                                {
                                    Audios.PlayPedAmbientSpeechWithVoiceNative(RichMan,
                                        "FIGHT", "S_M_Y_BAYWATCH_01_WHITE_FULL_01", Audios.SpeechParams.Shouted_Clear);
                                    RichMan.Task.FightAgainst(Game.Player.Character);
                                }
                                else
                                {

                                }

                                if (RichMan.AttachedBlip != null)
                                {
                                    RichMan.AttachedBlip.Delete();
                                }

                                Audios.TRIGGER_MUSIC_EVENT("HEI4_GUNFIGHT");
                                MissionCase = 4;
                            }
                            else
                            {

                            }
                        }
                    }
                    else
                    {

                    }
                    break;
                // Case -4. While the owner walks off, the same triggers can still turn him
                // hostile. If he reaches his point undisturbed, he fades out and is deleted, the
                // truck and worker are released, and case 4 starts with DisguiseActive still true,
                // so no wanted level is applied.
                case -4: //Wait for Rich Man to go inside if no Trash Bags. Contact Trash Stealing Vehicle/Fight
                    if (RichMan != null)
                    {
                        HudHandler.ShowSubtitle("Wait for the Rich Man to go inside.", 2500, true);
                        if (Peds.GetVehiclePedIsTryingToEnter(Game.Player.Character) == missionVehicle || RichMan.IsDead == true
                            || RichMan.IsInCombatAgainst(Game.Player.Character))
                        {
                            Players.SetFakeWantedLevel(2);
                            Players.SetPlayerWantedLevelNoDrop(2, false);
                            Players.SetPlayerWantedLevelNow(false);

                            if (RichMan.IsDead == false)
                            {
                                Audios.PlayPedAmbientSpeechWithVoiceNative(RichMan,
                                    "FIGHT", "S_M_Y_BAYWATCH_01_WHITE_FULL_01", Audios.SpeechParams.Shouted_Clear);
                                RichMan.Task.FightAgainst(Game.Player.Character);
                            }
                            else
                            {

                            }

                            if (RichMan.AttachedBlip != null)
                            {
                                RichMan.AttachedBlip.Delete();
                            }

                            DisguiseActive = false;

                            HudHandler.ShowNotificationExtra("char_gooch", "char_gooch", "The Gooch", "", false,
                                "annnnnnd there goes my sandwhich AGAIN!!!");

                            Audios.TRIGGER_MUSIC_EVENT("HEI4_GUNFIGHT");
                            MissionCase = 4;
                        }
                        else if (TrashTruck != null && TrashTruck.IsDead == true)
                        {
                            if (TrashBags.Count > 0)
                            {
                                for (int i = 0; i < TrashBags.Count; i++)
                                {
                                    if (TrashBags[i] != null)
                                    {
                                        if (TrashBags[i].TrashBlip != null)
                                        {
                                            TrashBags[i].TrashBlip.Delete();
                                        }
                                    }
                                }
                            }
                            else
                            {

                            }

                            Players.SetFakeWantedLevel(2);
                            Players.SetPlayerWantedLevelNoDrop(2, false);
                            Players.SetPlayerWantedLevelNow(false);

                            if (RichMan.IsDead == false)
                            {
                                Audios.PlayPedAmbientSpeechWithVoiceNative(RichMan,
                                    "FIGHT", "S_M_Y_BAYWATCH_01_WHITE_FULL_01", Audios.SpeechParams.Shouted_Clear);
                                RichMan.Task.FightAgainst(Game.Player.Character);
                            }
                            else
                            {

                            }

                            if (RichMan.AttachedBlip != null)
                            {
                                RichMan.AttachedBlip.Delete();
                            }

                            DisguiseActive = false;

                            HudHandler.ShowNotificationExtra("char_gooch", "char_gooch", "The Gooch", "", false,
                                    "annnnnnd there goes my sandwhich AGAIN!!!");

                            Audios.TRIGGER_MUSIC_EVENT("HEI4_GUNFIGHT");
                            MissionCase = 4;
                        }
                        else if (RichMan.Position.DistanceTo(RichManLeaveLocations[RandomLocation]) < 1.5f)
                        {
                            // Opacity is reset, then lowered by 5 per frame: from 255 that takes
                            // about 51 frames, and the loop blocks until it reaches 0.
                            RichMan.ResetOpacity();
                            while (RichMan.Opacity > 0)
                            {
                                RichMan.Opacity -= 5;
                                Wait(0);
                            }

                            if (RichMan.AttachedBlip != null)
                            {
                                RichMan.AttachedBlip.Delete();
                            }
                            RichMan.Delete();
                            RichMan = null;

                            TrashRouteCase = -1;
                            if (TrashTruck != null)
                            {
                                if (TrashTruck.AttachedBlip != null)
                                {
                                    TrashTruck.AttachedBlip.Delete();
                                }
                                TrashTruck.MarkAsNoLongerNeeded();
                                TrashTruck = null;
                            }
                            if (GarbageWorker != null)
                            {
                                if (GarbageWorker.AttachedBlip != null)
                                {
                                    GarbageWorker.AttachedBlip.Delete();
                                }
                                GarbageWorker.MarkAsNoLongerNeeded();
                                GarbageWorker = null;
                            }

                            HudHandler.ShowNotificationExtra("char_gooch", "char_gooch", "The Gooch", "", false,
                                "hehehehehe");
                            Audios.TRIGGER_MUSIC_EVENT("HEI4_FIN_AIRBORNE");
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
                // Case 4 ends when the player boards the car. After a loud approach it sets a
                // wanted level of 2 with a cap of 2; after a quiet one it sets none. The damage
                // record is cleared so that earlier hits aren't charged in case 5.
                case 4:
                    if (missionVehicle != null)
                    {
                        HudHandler.ShowSubtitle("Steal the ~b~" + VehicleData.Name + ".~w~", 2500, true);
                        if (Game.Player.Character.CurrentVehicle == missionVehicle)
                        {
                            if (DisguiseActive == false)
                            {
                                MaxWantedLevel = 2;
                                Players.SetFakeWantedLevel(0);
                                Players.SetMaxWantedLevel(MaxWantedLevel);
                                Players.SetPlayerWantedLevel(2, false);
                                Players.SetPlayerWantedLevelNow(false);

                                HudHandler.ShowNotificationExtra("char_gooch", "char_gooch", "The Gooch", "", false,
                                    "Just lose the cops, bring it back here, and then it's settled.");
                            }
                            else
                            {
                                HudHandler.ShowNotificationExtra("char_gooch", "char_gooch", "The Gooch", "", false,
                                    "HAHAHAHA that's what you get for existing and being a victim of ", "poor circumstance L O L.");
                            }

                            Entities.ClearEntityLastDamageEntity(missionVehicle);

                            MissionCase = 5; //Lose cops and bring vehicle back to garage for payment.
                        }
                        else
                        {

                        }
                    }
                    else
                    {

                    }
                    break;
                case 5: //Lose cops and bring vehicle back to garage for payment.
                    if (missionVehicle != null)
                    {
                        // Case 5: damage is tracked on every call while the car exists, whether or
                        // not the player is inside it.
                        VehicleDamageControl();
                        if (Game.Player.Character.CurrentVehicle != null)
                        {
                            if (Game.Player.Character.CurrentVehicle == missionVehicle)
                            {
                                // Delivery is only possible with no wanted level. The car blip is
                                // hidden, and a garage blip and a ground marker show the drop-off.
                                if (Game.Player.WantedLevel == 0)
                                {
                                    if (Audios.TRIGGER_MUSIC_EVENT("FIXER_MED_INTENSITY") == false)
                                    {
                                        Audios.TRIGGER_MUSIC_EVENT("FIXER_MED_INTENSITY");
                                    }
                                    else
                                    {

                                    }

                                    HudHandler.ShowSubtitle("Deliver the ~b~" + VehicleData.Name + "~w~ to the ~y~Gooch Garage.~w~", 2500, true);
                                    if (missionVehicle.AttachedBlip != null)
                                    {
                                        missionVehicle.AttachedBlip.Alpha = 0;
                                    }
                                    else
                                    {

                                    }

                                    HudHandler.DrawMissionMarker(new Vector3(-1286.902f, -793.8145f, 16.59329f), 30.0f, new Vector3(2.5f, 2.5f, 0.5f),
                                        Color.Yellow);
                                    if (missionBlip == null)
                                    {
                                        missionBlip = HudHandler.CreateMissionBlip(new Vector3(-1286.902f, -793.8145f, 17.59329f),
                                            (BlipSprite)830, (BlipColor)66);
                                        missionBlip.Name = "The Gooch Garage";
                                    }
                                    else
                                    {

                                    }

                                    // Arriving within 3 m of the drop-off runs the blocking payout
                                    // sequence.
                                    if (Game.Player.Character.CurrentVehicle.Position.DistanceTo(new Vector3(-1286.902f, -793.8145f, 17.59329f)) < 3.0f)
                                    {
                                        Audios.Stop_Music_Event();

                                        if (missionBlip != null)
                                        {
                                            missionBlip.Delete();
                                            missionBlip = null;
                                            HudHandler.CLEAR_GPS_ROUTE();
                                        }
                                        else
                                        {

                                        }

                                        // The car is made invincible before the player is taken
                                        // out. Control is removed for 2000 ms, the player leaves
                                        // the car, and control returns 1000 ms later.
                                        missionVehicle.IsInvincible = true;
                                        if (Game.Player.Character.CurrentVehicle != null)
                                        {
                                            Players.SetPlayerControl(false, Players.PlayerControlFlags.StopCollision);
                                            Wait(2000);
                                            Game.Player.Character.Task.LeaveVehicle(LeaveVehicleFlags.None);
                                            Wait(1000);
                                            Players.SetPlayerControl(true, Players.PlayerControlFlags.StopCollision);
                                        }
                                        else
                                        {

                                        }

                                        missionVehicle.LockStatus = VehicleLockStatus.Locked;

                                        // The payout takes two 25% cuts and a 50% player cut, each
                                        // rounded, and damage comes only out of the player's
                                        // share. For example, Value 100000 with DamagedValue 12000
                                        // gives cuts of 25,000, 25,000 and 50,000 and a final take
                                        // of 38,000.
                                        int finalValue = VehicleData.Value;

                                        var viviancut = (int)Math.Round(25 * VehicleData.Value / 100d);
                                        var goochcut = (int)Math.Round(25 * VehicleData.Value / 100d);
                                        var playercut = (int)Math.Round(50 * VehicleData.Value / 100d);

                                        finalValue -= viviancut;
                                        finalValue -= goochcut;
                                        finalValue -= playercut;

                                        int finalPlayerCut = playercut - VehicleData.DamagedValue;

                                        MissionShardWall finalShardWall = new MissionShardWall("~w~Vehicle Sold~w~", VehicleData.Name ?? "",
                                            1000, 100, 0, 4, 0, 13000, true, "Your Final Take", "$" + finalPlayerCut.ToString("#,###"));
                                        finalShardWall.AddShardChunk("Value", "$" + VehicleData.Value.ToString("#,###"));
                                        finalShardWall.AddShardChunk("Vivian's Cut", "-$" + viviancut.ToString("#,###"));
                                        finalShardWall.AddShardChunk("Gooch's Cut", "-$" + goochcut.ToString("#,###"));

                                        // Zero is printed through interpolation, because the
                                        // "#,###" format gives an empty string for 0.
                                        if (VehicleData.DamagedValue == 0)
                                        {
                                            finalShardWall.AddShardChunk("Vehicle Damage", $"-${VehicleData.DamagedValue}");
                                        }
                                        else
                                        {
                                            finalShardWall.AddShardChunk("Vehicle Damage", "-$" + VehicleData.DamagedValue.ToString("#,###"));
                                        }

                                        finalShardWall.AddShardChunk(Game.Player.Name + "'s Cut", "$" + playercut.ToString("#,###"));
                                        finalShardWall.DisplayShardWall();

                                        // After the summary, the garage interior loads behind a
                                        // fade and the player is moved inside. The money is added
                                        // and the mission ended only after that.
                                        GTA.UI.Screen.FadeOut(1000);
                                        Wait(1000);
                                        GarageBusinessInterior.LoadGarageInterior();
                                        Players.SetPlayerPos(1211.244f, -3252.333f, -49.99777f, 87.21058f);
                                        Wait(4000);
                                        GTA.UI.Screen.FadeIn(1000);

                                        Players.ResetPlayerInputGait();
                                        Players.SimulatePlayerInputGait();
                                        Peds.ForcePedMotionState(Game.Player.Character, Peds.MotionStates.OnFoot_Idle);

                                        if (GTA5DEBUG.GTADEBUG) GTA.UI.Notification.Show("$" + finalPlayerCut.ToString("#,###"), false);

                                        Game.Player.Money += finalPlayerCut;
                                        EndMission(true);
                                    }
                                    else
                                    {

                                    }
                                }
                                else
                                {
                                    // While wanted, the route is removed until the cops are lost.
                                    if (missionBlip != null)
                                    {
                                        missionBlip.Delete();
                                        missionBlip = null;
                                        HudHandler.CLEAR_GPS_ROUTE();
                                    }
                                    else
                                    {

                                    }

                                    if (Audios.TRIGGER_MUSIC_EVENT("FIXER_VEHICLE_ACTION") == false)
                                    {
                                        Audios.TRIGGER_MUSIC_EVENT("FIXER_VEHICLE_ACTION");
                                    }
                                    else
                                    {

                                    }

                                    HudHandler.ShowSubtitle("Lose the Cops.", 2500, true);
                                    if (missionVehicle.AttachedBlip != null)
                                    {
                                        missionVehicle.AttachedBlip.Alpha = 0;
                                    }
                                    else
                                    {

                                    }
                                }
                            }
                            else
                            {
                                // In another vehicle the car blip shows again and the route is
                                // removed; the on-foot branch below does the same with a different
                                // music cue.
                                if (Audios.TRIGGER_MUSIC_EVENT("FIXER_VEHICLE_ACTION") == false)
                                {
                                    Audios.TRIGGER_MUSIC_EVENT("FIXER_VEHICLE_ACTION");
                                }
                                else
                                {

                                }
                                HudHandler.ShowSubtitle("Enter the ~b~" + VehicleData.Name + ".~w~", 2500, true);
                                if (missionBlip != null)
                                {
                                    missionBlip.Delete();
                                    missionBlip = null;
                                    HudHandler.CLEAR_GPS_ROUTE();
                                }
                                else
                                {

                                }

                                if (missionVehicle.AttachedBlip != null)
                                {
                                    missionVehicle.AttachedBlip.Alpha = 255;
                                }
                                else
                                {

                                }
                            }
                        }
                        else
                        {
                            if (Audios.TRIGGER_MUSIC_EVENT("FIXER_GUNFIGHT") == false)
                            {
                                Audios.TRIGGER_MUSIC_EVENT("FIXER_GUNFIGHT");
                            }
                            else
                            {

                            }
                            HudHandler.ShowSubtitle("Enter the ~b~" + VehicleData.Name + ".~w~", 2500, true);
                            if (missionBlip != null)
                            {
                                missionBlip.Delete();
                                missionBlip = null;
                                HudHandler.CLEAR_GPS_ROUTE();
                            }
                            else
                            {

                            }

                            if (missionVehicle.AttachedBlip != null)
                            {
                                missionVehicle.AttachedBlip.Alpha = 255;
                            }
                            else
                            {

                            }
                        }
                    }
                    else
                    {

                    }
                    break;

            }
        }

        /// <summary>
        /// Runs the spawn and fail checks, reapplies the wanted cap and the density multipliers,
        /// steps the side route, and releases a destroyed truck to the game.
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

            TrashDisguiseRouteControl();

            // A destroyed truck is unblipped, released and set to null. That ends every path that
            // tests TrashTruck.
            if (TrashTruck != null)
            {
                if (TrashTruck.IsDead == true)
                {
                    if (TrashTruck.AttachedBlip != null)
                    {
                        TrashTruck.AttachedBlip.Delete();
                    }
                    else
                    {

                    }
                    TrashTruck.MarkAsNoLongerNeeded();
                    TrashTruck = null;
                }
            }
        }

        /// <summary>
        /// Keeps the respawn point in step with MissionCase. MissionCase -4 has no entry, so the
        /// point chosen during case 3 stays in place.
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
                    // Random index over the house's two entries, 0 or 1.
                    Respawn.playerSpawn = Respawn.SpawnHere(RichMansRespawns[RandomLocation][Maths.GetRandomIntInRange(0,
                        RichMansRespawns[RandomLocation].Count)]);
                    break;
                case 5:
                    if (missionVehicle != null)
                    {
                        // During delivery the player respawns within 20 m of the car, at ground
                        // height, facing the car's heading. If the car is gone, the player
                        // respawns around their own position with heading 0.
                        Vector3 randomLoc = missionVehicle.Position.Around(20.0f);
                        Respawn.playerSpawn = Respawn.SpawnHere(new Vector4(randomLoc.X, randomLoc.Y, World.GetGroundHeight(new Vector2(randomLoc.X,
                            randomLoc.Y)), missionVehicle.Heading));
                    }
                    else
                    {
                        Vector3 randomLoc = Game.Player.Character.Position.Around(20.0f);
                        Respawn.playerSpawn = Respawn.SpawnHere(new Vector4(randomLoc.X, randomLoc.Y, World.GetGroundHeight(new Vector2(randomLoc.X,
                            randomLoc.Y)), 0));
                    }
                    break;
            }
        }

        /// <summary>
        /// Checks for failure while MissionCase is 2 to 5 and the car exists. A lost-value reason
        /// overrides a destroyed reason because it is checked second. Any reason shows a shard,
        /// fades out, sets Failed and ends the mission.
        /// </summary>
        public void FailControl()
        {
            string failReason = "";

            switch (MissionCase)
            {
                case 2:
                case 3:
                case 4:
                case 5:
                    if (missionVehicle != null)
                    {
                        // The car counts as destroyed if it is dead, if either driveability check
                        // is false, or if engine health is at or below 0.
                        if (missionVehicle.IsDead == true || Vehicles.IsVehicleDriveable(missionVehicle, true) == false
                            || Vehicles.IsVehicleDriveable(missionVehicle, false) == false || Vehicles.GetVehicleEngineHealth(missionVehicle) <= 0)
                        {
                            failReason = "The " + VehicleData.Name + " was Destroyed.";
                        }
                        else
                        {

                        }

                        // Damage equal to the value, for example 60000 on a car worth 60000, also
                        // fails the mission.
                        if (VehicleData.DamagedValue >= VehicleData.Value)
                        {
                            failReason = "The " + VehicleData.Name + " lost it's value.";
                        }
                        else
                        {

                        }
                    }
                    else
                    {

                    }
                    break;
            }

            // An empty string means no failure was found.
            if (failReason != "")
            {
                if (missionBlip != null)
                {
                    missionBlip.Delete();
                    missionBlip = null;
                    HudHandler.CLEAR_GPS_ROUTE();
                }
                else
                {

                }

                Audios.Stop_Music_Event();
                missionShard = new MissionShard(false);
                missionShard.Shard_In("VEHICLE IMPORT FAILED", failReason, 0, 0.3f);
                missionShard = null;

                GTA.UI.Screen.FadeOut(1000);
                Wait(1000);
                Failed = true;
                EndMission(true);
                Wait(1000);
                GTA.UI.Screen.FadeIn(1000);
            }
            else
            {

            }
        }

        /// <summary>
        /// Cleanup runs first. Complete is set after it, and the base class ends the mission last.
        /// </summary>
        public override void EndMission(bool complete)
        {
            MissionCleanup();
            Complete = complete;
            base.EndMission(complete);
        }

        /// <summary>
        /// Yields this script for the given milliseconds through Script.Wait. A value of 0 waits
        /// one frame, and every retry and polling loop in the class relies on that to let the game
        /// move on.
        /// </summary>
        public void Wait(int waitTime)
        {
            Script.Wait(waitTime);
        }

        /// <summary>
        /// Restores the global settings StartMission changed, puts back the player's stored outfit
        /// if there is one, releases the audio bank, and deletes every mission entity, blip and
        /// camera outright. The mid-mission releases only mark entities as no longer needed. Ends
        /// by refreshing the computer's car list.
        /// </summary>
        public void MissionCleanup()
        {
            MaxWantedLevel = 5;
            GangHassle(true);
            Respawn.SetRespawnStat(true);
            Audio.SetAudioFlag(AudioFlags.WantedMusicDisabled, false);
            Audio.SetAudioFlag(AudioFlags.DisableFlightMusic, false);
            DisplayHelpFrame = false;

            if (PedOutfit.OutfitGrabbed == true)
            {
                PedOutfit.OutfitOFF(Game.Player.Character);
            }
            else
            {

            }

            Players.SetFakeWantedLevel(0);

            Audios.ReleaseNamedScriptAudioBank("DLC_MPHEIST/HEIST_TRASH_TRUCK");

            // Bags are disposed before the entity fields are cleared.
            ClearTrashBagsList();

            if (GarbageWorker != null)
            {
                GarbageWorker.Delete();
                GarbageWorker = null;
            }
            else
            {

            }

            if (RichMan != null)
            {
                RichMan.Delete();
                RichMan = null;
            }
            else
            {

            }

            if (TrashTruck != null)
            {
                TrashTruck.Delete();
                TrashTruck = null;
            }
            else
            {

            }

            if (missionVehicle != null)
            {
                missionVehicle.Delete();
                missionVehicle = null;
            }
            else
            {

            }

            // A nonzero AnimID is passed to TakeOwnershipOfSynchronizedScene and then reset to 0.
            if (AnimID != 0)
            {
                Peds.TakeOwnershipOfSynchronizedScene(AnimID);
                AnimID = 0;
            }
            else
            {

            }

            if (missionBlip != null)
            {
                missionBlip.Delete();
                missionBlip = null;
                HudHandler.CLEAR_GPS_ROUTE();
            }
            else
            {

            }

            if (CutsceneCam != null)
            {
                CutsceneCam.Delete();
                CutsceneCam = null;
            }
            else
            {

            }

            if (CutsceneCam2 != null)
            {
                CutsceneCam2.Delete();
                CutsceneCam2 = null;
            }
            else
            {

            }

            if (missionShard != null)
            {
                missionShard.Cleanup();
            }
            else
            {

            }

            if (missionShardWall != null)
            {
                missionShardWall.Cleanup();
            }
            else
            {

            }

            if (missionCutscene != null)
            {
                missionCutscene.Cleanup();
            }
            else
            {

            }

            BusinessComputer.RefreshCarList();
        }
    }
}
