/*
 * Runs a garage business interior from per-tick calls to Control, which calls five steps in a
 * fixed order: build the exit menu once, block some controls inside the interior, spawn props,
 * spawn the NPC held in Gooch, then check the outside entry trigger and the inside exit trigger.
 * The player is treated as inside when the interior handle of their ped equals the handle found at
 * (1200, -3250, -50). Entering and leaving each play a kneeling synchronized scene with an
 * animated camera, a fade and door sounds, then teleport the player. Those cutscenes call
 * GTA.Script.Wait, so the calling script is held inside the call until the cutscene ends. The
 * static fields hold every spawned entity, camera and scene handle across ticks, and CleanUp
 * deletes them all.
 */
using System.Collections.Generic;
using System.Linq;
using GTA;
using GTA.Math;
using GTA.Native;
using LemonUI;
using LemonUI.Scaleform;
using LemonUI.Menus;
using LemonUI.Elements;
using System.Drawing;
using static CruelMasterMC.Common.CDEBUG.GTA5DEBUG;
using static CruelMasterMC.Common.CCamera.Cameras;
using static CruelMasterMC.Common.CEntity.Entities;
using static CruelMasterMC.Common.CAudio.Audios;
using static CruelMasterMC.Common.CGraphic.HudHandler;
using static CruelMasterMC.Common.CInterior.Interiors;
using static CruelMasterMC.Common.CMath.Maths;
using static CruelMasterMC.Common.CPed.Peds;
using static CruelMasterMC.Common.CPlayer.Players;
using static CruelMasterMC.Common.CTask.Tasks;
using GTA.UI;

namespace TheGoochGarage.GarageBusiness
{
    /// <summary>
    /// Static state shared by every method here; a null field or a zero AnimID means that thing
    /// does not currently exist, and the spawn methods use this to decide whether to create it
    /// again.
    /// </summary>
    public static class GarageBusinessInterior
    {
        /// <summary>
        /// Owns ExtMenu; Process is only called while a menu in the pool is visible, which is also
        /// when the exit handler can fire.
        /// </summary>
        public static ObjectPool MenuPool = new ObjectPool();
        /// <summary>
        /// Built on first use by MenuControl. ExitGarageBusiness reads ExtMenu.Visible directly, so
        /// MenuControl has to run earlier in the same tick, which Control does.
        /// </summary>
        public static NativeMenu ExtMenu;
        /// <summary>
        /// Handle of the synchronized scene used by the enter and exit cutscenes; 0 means no scene
        /// is held, and CleanUp only releases a nonzero handle.
        /// </summary>
        public static int AnimID = 0;
        /// <summary>
        /// Props spawned for the interior. An empty list doubles as the "not spawned yet" flag for
        /// GarageInteriorProps, so every prop must go through CreateProp and be removed through
        /// ClearPropList.
        /// </summary>
        public static List<Prop> PropsList = new List<Prop>();
        /// <summary>
        /// Animated camera used by both the enter and the exit cutscene. Each cutscene deletes it
        /// and resets it to default at the end, and CleanUp does the same if one is left over.
        /// </summary>
        public static Camera CutsceneCam;
        /// <summary>
        /// Interior NPC ped; null means it must be spawned on the next tick inside the interior,
        /// and it is reset to default after every Delete so that happens.
        /// </summary>
        public static Ped Gooch;
        /// <summary>
        /// Phone prop attached to the ped's right hand in one of the tutorial animations; deleted
        /// together with the ped.
        /// </summary>
        public static Prop GoochAnimProp;
        /// <summary>
        /// Head prop attached to the ped while the tutorial is incomplete; deleted together with
        /// the ped.
        /// </summary>
        public static Prop GoochHardHat;

        /// <summary>
        /// Called every tick: draws the pool when something is visible, and on the first call
        /// builds ExtMenu with its single Exit item.
        /// </summary>
        public static void MenuControl()
        {
            //============ Process MenuPool ============//

            if (MenuPool != null)
            {
                // Skipping Process when nothing is shown avoids drawing or reading menu input on
                // every tick.
                if (MenuPool.AreAnyVisible)
                {
                    MenuPool.Process();
                }
            }

            //============ Create Menu ============//

            if (ExtMenu == default)
            {
                // Guarded by the default check above, so the menu, banner and Exit handler are
                // created once; a second handler would play the cutscene twice.
                ExtMenu = new NativeMenu("", "THE GOOCH GARAGE");
                // Reuses the default banner's position and size, so only the image changes and the
                // menu layout stays the same.
                ScaledTexture bannerweazel = new ScaledTexture(ExtMenu.Banner.Position, new SizeF(ExtMenu.Banner.Size.Width, ExtMenu.Banner.Size.Height), "shopui_title_gooch_garage", "shopui_title_gooch_garage");
                ExtMenu.Banner = bannerweazel;
                ExtMenu.UseMouse = false;
                // Removes the default instructional buttons so that Accept is the only prompt
                // shown.
                ExtMenu.Buttons.Clear();
                InstructionalButton[] AcceptButtonArray = new[]
                {
                new InstructionalButton("Accept", GTA.Control.FrontendAccept),
                };
                ExtMenu.Buttons.Add(AcceptButtonArray[0]);
                // Without registering in the pool, MenuPool.Process would never draw this menu or
                // raise its item events.
                MenuPool.Add(ExtMenu);

                //============ Menu Item ============//

                NativeItem exit = new NativeItem("Exit", "");
                // Exit is the only item, so activating anything in this menu starts the leave
                // cutscene.
                ExtMenu.Add(exit); //Adding Item to menu.

                //============ Menu Item Events ============//

                exit.Activated += (sender, e) =>
                {
                    // Hidden first so the menu is not drawn during the cutscene; the handler then
                    // runs the whole exit sequence with script waits before returning.
                    ExtMenu.Visible = false;
                    // Exit Garage
                    GTA.Game.Player.Character.Weapons.Select(WeaponHash.Unarmed);
                    // Hides HUD and radar for the cutscene; the loop below hides them again every
                    // frame until the fade.
                    HudandRadar(false, false);
                    // Picks the kneel variant; the number is appended after a literal 0, so 2
                    // yields body clip kneel_down_02 and camera clip kneel_down_02_cam, keeping
                    // body and camera on the same variant.
                    int randomNum6 = GetRandomIntInRange(1, 4);
                    // The dictionary must be loaded before the scene tasks below reference its
                    // clips; the 50 ms wait gives the request time.
                    LoadDict("anim@scripted@ulp_missions@garageopen@male@");
                    GTA.Script.Wait(50);
                    // The same camera field is used by EnterGarageBusiness, and both paths delete
                    // it and reset it to default when they finish.
                    CutsceneCam = CreateCam("DEFAULT_ANIMATED_CAMERA", true);
                    while (CutsceneCam == null)
                    {
                        GTA.Script.Wait(0);
                    }
                    // Scene origin sits at the interior door with heading 269.3, so the player
                    // kneels facing that door.
                    AnimID = CreateSynchronizedScene(new Vector3(1212.8419f, -3252.515f, -49.99775f), new Vector3(0, 0, 269.2971f));
                    // The player is tasked into the scene with the chosen body clip; the camera
                    // clip below uses the same scene handle, so both play in step.
                    TaskSynchronizedScene(GTA.Game.Player.Character, AnimID, "anim@scripted@ulp_missions@garageopen@male@", $"kneel_down_0{randomNum6}", 1000.0f, 1000.0f, (int)SyncedSceneFlags.None, 0, 1000.0f, (int)RagdollBlockingFlagsMask.None);
                    PlaySynchronizedCamAnim(CutsceneCam, AnimID, $"kneel_down_0{randomNum6}_cam", "anim@scripted@ulp_missions@garageopen@male@");
                    // From here the view comes from the animated camera until it is reset to
                    // default after the fade.
                    World.RenderingCamera = CutsceneCam;
                    // Waits frame by frame until the scene is 80 % through, so the fade starts
                    // before the clip ends.
                    while (GetSynchronizedScenePhase(AnimID) < 0.8f)
                    {
                        HudandRadar(false, false);
                        GTA.Script.Wait(0);
                    }
                    // Fade takes 500 ms and the 1000 ms wait makes sure the screen is black before
                    // the door sounds and the teleport.
                    Screen.FadeOut(500);
                    GTA.Script.Wait(1000);
                    // Door open and close sounds play over the black screen: 1000 + 3000 + 1500 ms
                    // gives about 5.5 s of black before the camera is removed.
                    Function.Call(Hash.PLAY_SOUND_FRONTEND, -1, "Garage_Door_Open", "GTAO_Script_Doors_Faded_Screen_Sounds", true);
                    GTA.Script.Wait(3000);
                    Function.Call(Hash.PLAY_SOUND_FRONTEND, -1, "Garage_Door_Close", "GTAO_Script_Doors_Faded_Screen_Sounds", true);
                    GTA.Script.Wait(1500);
                    // The camera is deleted and the field reset only if it still exists, so
                    // CleanUp will not try to delete it a second time.
                    if (CutsceneCam != null)
                    {
                        CutsceneCam.Delete();
                        CutsceneCam = default;
                    }
                    // Setting the rendering camera back to default returns the view to the
                    // gameplay camera.
                    World.RenderingCamera = default;
                    HudandRadar(true, true);
                    // Clearing tasks releases the player from the synchronized scene before the
                    // scene handle is given up.
                    GTA.Game.Player.Character.Task.ClearAll();
                    // The handle is taken over and AnimID set to 0, so CleanUp will not release it
                    // again.
                    TakeOwnershipOfSynchronizedScene(AnimID);
                    AnimID = 0;
                    // Removes the interior props right away instead of waiting for
                    // GarageInteriorProps to notice on a later tick that the player has left.
                    ClearPropList();
                    // Puts the player outside, about 2.63 units from the entry trigger point (dx
                    // 1.83, dy 1.61, dz 1.0). That is more than the 1-unit radius, so arriving
                    // here does not restart the enter cutscene.
                    SetPlayerPos(-1286.606f, -793.6342f, 16.59347f, 128.8591f);
                    // The gait is reset, then a 2000 ms forward walk at speed 1.0 is simulated and
                    // a motion state forced, so the player is moving when the screen fades back
                    // in.
                    ResetPlayerInputGait();
                    SimulatePlayerInputGait(1.0f, 2000, 0.0f, true, false);
                    ForcePedMotionState(GTA.Game.Player.Character, MotionStates.ddd_onfire_stop_dropped, false, ExitStates.None, false);
                    // The 1500 ms wait lets the simulated walk run while the screen is still
                    // black; the fade-in then takes 1000 ms.
                    GTA.Script.Wait(1500);
                    Screen.FadeIn(1000);
                };
            }
        }

        /// <summary>
        /// Spawns a prop at exact coordinates with the given rotation, freezes it in place, makes
        /// it unclimbable and adds it to PropsList. Adding it to the list is what lets
        /// ClearPropList remove it later.
        /// </summary>
        public static void CreateProp(Model model, Vector3 pos, Vector3 rot)
        {
            // The no-offset variant is used, so the listed coordinates are where the model is
            // placed.
            Prop prop = World.CreatePropNoOffset(model, pos, rot, false);
            prop.IsPositionFrozen = true;
            SetCanClimbOnEntity(prop, false);
            PropsList.Add(prop);
        }

        /// <summary>
        /// Deletes every prop in PropsList that is not null, then empties the list; with an empty
        /// list it does nothing.
        /// </summary>
        public static void ClearPropList()
        {
            if (PropsList.Count > 0)
            {
                for (int i = 0; i < PropsList.Count; i++)
                {
                    if (PropsList[i] != null)
                    {
                        PropsList[i].Delete();
                    }
                }
                // Emptying the list is what lets GarageInteriorProps spawn props again on the next
                // visit, since it spawns only when Count is 0.
                PropsList.Clear();
            }
        }

        /// <summary>
        /// Per-tick entry point. MenuControl must run first because ExitGarageBusiness reads
        /// ExtMenu, and the prop and NPC steps run before the enter check in the same tick.
        /// </summary>
        public static void Control()
        {
            // Menu Handler
            MenuControl();
            // Disabled Controls
            if (!GTADEBUG)
            {
                // When GTADEBUG is true the interior control restrictions are skipped entirely.
                DisableGarageControls();
            }
            // Props
            GarageInteriorProps();
            // Gooch NPC
            GarageInteriorGooch();
            // Enter Interior
            EnterGarageBusiness();
            // Exit Interior
            ExitGarageBusiness();
        }

        /// <summary>
        /// DisableControlThisFrame only lasts one frame, so this must run every tick while the
        /// player is inside. Only the interior check limits it to the garage.
        /// </summary>
        public static void DisableGarageControls()
        {
            if (GetInteriorFromEntity(GTA.Game.Player.Character) == GetInteriorFromCoords(new Vector3(1200.0f, -3250.0f, -50.0f)))
            {
                GTA.Game.DisableControlThisFrame(GTA.Control.Jump);
                GTA.Game.DisableControlThisFrame(GTA.Control.SelectWeapon);
                GTA.Game.DisableControlThisFrame(GTA.Control.Cover);
                GTA.Game.DisableControlThisFrame(GTA.Control.MeleeAttackLight);    
                GTA.Game.DisableControlThisFrame(GTA.Control.MeleeAttackAlternate);
                GTA.Game.DisableControlThisFrame(GTA.Control.Duck);
                GTA.Game.DisableControlThisFrame(GTA.Control.Aim);
                // Switches back to unarmed each tick while inside, so the player cannot keep a
                // weapon selected.
                if ((WeaponHash)GTA.Game.Player.Character.Weapons.Current != WeaponHash.Unarmed)
                {
                    GTA.Game.Player.Character.Weapons.Select(WeaponHash.Unarmed);
                }
            }
        }

        /// <summary>
        /// Owns the interior props for one visit. It spawns a full layout when the list is empty
        /// and the player is inside, and clears it when the player is elsewhere. Nothing happens at
        /// all while the business is not owned.
        /// </summary>
        public static void GarageInteriorProps()
        {
            if (GarageBusinessControl.BusinessOwned)
            {
                if (GetInteriorFromEntity(GTA.Game.Player.Character) == GetInteriorFromCoords(new Vector3(1200.0f, -3250.0f, -50.0f)))
                {
                    // Count 0 is the only spawn guard, so the layout is built once per visit and
                    // not every tick.
                    if (PropsList.Count == 0)
                    {
                        // Tutorial not done: an 11-prop layout. Done: a 36-prop layout. The choice
                        // is made when spawning, so a flag change takes effect on the next visit.
                        if (!GarageBusinessControl.BusinessTutComplete)
                        {
                            CreateProp(RequestModel(-1783064501), new Vector3(1185.4f, -3259.081f, -49.99365f), new Vector3(0.0f, 0.0f, 89.08313f));
                            CreateProp(RequestModel(-1783064501), new Vector3(1179.14f, -3256.612f, -50.03365f), new Vector3(0.0f, 0.0f, 48.44558f));
                            CreateProp(RequestModel(1615800919), new Vector3(1177.153f, -3252.384f, -50.00774f), new Vector3(-0.0f, -0.0f, 142.049f));
                            CreateProp(RequestModel(-3872440), new Vector3(1177.933f, -3248.981f, -49.87324f), new Vector3(-0.0f, -0.0f, 77.81914f));
                            CreateProp(RequestModel(1293189284), new Vector3(1182.418f, -3246.974f, -50.01646f), new Vector3(-0.0f, -0.0f, 106.1245f));
                            CreateProp(RequestModel(-736387350), new Vector3(1184.654f, -3246.903f, -48.89868f), new Vector3(0.0f, 0.0f, 62.35178f));
                            CreateProp(RequestModel(2069078066), new Vector3(1185.681f, -3246.031f, -50.01449f), new Vector3(-0.0f, -0.0f, 16.24971f));
                            CreateProp(RequestModel(-799726175), new Vector3(1183.774f, -3252.774f, -49.99305f), new Vector3(0.0f, 0.0f, 118.6992f));
                            CreateProp(RequestModel(1244929250), new Vector3(1184.324f, -3253.733f, -49.18306f), new Vector3(0.0f, 0.0f, 40.09457f));
                            CreateProp(RequestModel(-1883980157), new Vector3(1183.726f, -3253.586f, -49.08486f), new Vector3(0.0f, 0.0f, 171.1116f));
                            // Model names and hashes can be mixed here, since both are passed to
                            // RequestModel.
                            CreateProp(RequestModel("xs_prop_arena_clipboard_paper"), new Vector3(1184.1854f, -3253.255f, -49.1926f), new Vector3(0.0f, 0.0f, 123.2054f));
                        }
                        else
                        {
                            // Finished-business layout; several models are repeated at different
                            // spots, for example four copies of the same model in a row along y ≈
                            // -3260.9.
                            CreateProp(RequestModel(3741442), new Vector3(1176.928f, -3252.781f, -49.98263f), new Vector3(0.0f, 0.0f, 90.52789f));
                            CreateProp(RequestModel(-1468640009), new Vector3(1177.288f, -3252.76f, -49.99747f), new Vector3(-0.0f, -0.0f, 179.5479f));
                            CreateProp(RequestModel(-946793326), new Vector3(1178.706f, -3260.847f, -49.99671f), new Vector3(0.0f, 0.0f, -136.9134f));
                            CreateProp(RequestModel(-946793326), new Vector3(1177.838f, -3260.963f, -49.99671f), new Vector3(0.0f, 0.0f, -144.0253f));
                            CreateProp(RequestModel(-946793326), new Vector3(1177.007f, -3260.825f, -49.99671f), new Vector3(0.0f, 0.0f, -142.8469f));
                            CreateProp(RequestModel(-946793326), new Vector3(1176.18f, -3260.695f, -49.99671f), new Vector3(0.0f, 0.0f, -160.1451f));
                            CreateProp(RequestModel("imp_prop_impexp_postlift"), new Vector3(1210.191f, -3246.404f, -50.027607f), new Vector3(0.0f, 0.0f, 0.359368f));
                            CreateProp(RequestModel("imp_prop_impexp_postlift"), new Vector3(1203.922f, -3246.441f, -50.027607f), new Vector3(0.0f, 0.0f, 0.359368f));
                            CreateProp(RequestModel("imp_prop_impexp_postlift"), new Vector3(1196.662f, -3246.484f, -50.027607f), new Vector3(0.0f, 0.0f, 0.359368f));
                            CreateProp(RequestModel(-523732689), new Vector3(1206.857f, -3260.985f, -49.99274f), new Vector3(0.0f, 0.0f, -179.5094f));
                            CreateProp(RequestModel(-124033353), new Vector3(1204.616f, -3259.806f, -49.99774f), new Vector3(0.0f, 0.0f, 135.8119f));
                            CreateProp(RequestModel(-790849738), new Vector3(1204.245f, -3258.206f, -49.99274f), new Vector3(0.0f, 0.0f, 119.6381f));
                            CreateProp(RequestModel(-368490772), new Vector3(1205.612f, -3259.331f, -49.99756f), new Vector3(0.0f, 0.0f, 149.0653f));
                            CreateProp(RequestModel(604847691), new Vector3(1176.783f, -3254.108f, -49.16161f), new Vector3(0.0f, 0.0f, 52.34453f));
                            CreateProp(RequestModel(1085274000), new Vector3(1176.697f, -3251.242f, -49.14743f), new Vector3(0.0f, 0.0f, 144.7229f));
                            CreateProp(RequestModel(-1709503252), new Vector3(1176.448f, -3250.525f, -49.59166f), new Vector3(0.0f, 0.0f, 122.3035f));
                            CreateProp(RequestModel(-1563678327), new Vector3(1177.318f, -3250.599f, -49.96013f), new Vector3(0.0f, 0.0f, 122.0454f));
                            CreateProp(RequestModel(-799726175), new Vector3(1190.044f, -3259.767f, -49.99305f), new Vector3(-0.0f, -0.0f, -179.3676f));
                            CreateProp(RequestModel(-359621964), new Vector3(1198.824f, -3259.98f, -49.987f), new Vector3(0.0f, 0.0f, -167.0439f));
                            CreateProp(RequestModel(1064015289), new Vector3(1198.23f, -3257.894f, -49.99774f), new Vector3(0.0f, 0.0f, 142.6445f));
                            CreateProp(RequestModel(-178641885), new Vector3(1198.302f, -3257.83f, -49.5478f), new Vector3(0.0f, 0.0f, 137.9307f));
                            CreateProp(RequestModel(-865565111), new Vector3(1180.283f, -3245.78f, -49.99774f), new Vector3(0.0f, 0.0f, 10.04844f));
                            CreateProp(RequestModel(153748523), new Vector3(1182.577f, -3245.062f, -49.99774f), new Vector3(0.0f, 0.0f, -0.2899544f));
                            CreateProp(RequestModel(153748523), new Vector3(1184.557f, -3245.072f, -49.99774f), new Vector3(-0.0f, -0.0f, -0.2899544f));
                            CreateProp(RequestModel(-566369276), new Vector3(1185.108f, -3246.482f, -49.99763f), new Vector3(0.0f, 0.0f, 11.07207f));
                            CreateProp(RequestModel(-260208501), new Vector3(1186.677f, -3245.202f, -49.68676f), new Vector3(-0.0f, -0.0f, 0.5799578f));
                            CreateProp(RequestModel(-171729071), new Vector3(1200.607f, -3246.825f, -49.9948f), new Vector3(0.0f, 0.0f, -24.24221f));
                            CreateProp(RequestModel(1626425496), new Vector3(1199.824f, -3245.201f, -49.97884f), new Vector3(-0.0f, -0.0f, 6.057159f));
                            CreateProp(RequestModel(986884462), new Vector3(1201.612f, -3246.303f, -49.99097f), new Vector3(29.00001f, -1.220207E-07f, 91.93867f));
                            CreateProp(RequestModel(379532277), new Vector3(1202.803f, -3243.84f, -49.64247f), new Vector3(0.0f, 0.0f, 1.911777f));
                            CreateProp(RequestModel(-819616509), new Vector3(1212.677f, -3246.75f, -49.83924f), new Vector3(0.0f, 0.0f, -11.7021f));
                            CreateProp(RequestModel(996492785), new Vector3(1191.396f, -3246.152f, -49.9967f), new Vector3(0.0f, 0.0f, 28.30825f));
                            CreateProp(RequestModel(-2111846380), new Vector3(1201.424f, -3247.38f, -49.99327f), new Vector3(0.0f, 0.0f, 12.4424f));
                            CreateProp(RequestModel(-573669520), new Vector3(1207.063f, -3246.276f, -49.99698f), new Vector3(0.0f, 0.0f, -4.652073f));
                            CreateProp(RequestModel(1355944948), new Vector3(1177.408f, -3252.794f, -49.16289f), new Vector3(0.0f, 0.0f, 89.81333f));
                            CreateProp(RequestModel(-1128754237), new Vector3(1177.395f, -3252.372f, -49.17994f), new Vector3(0.0f, 0.0f, 90.93683f));
                        }
                    }
                }
                else
                {
                    // Leaving the interior removes the props, so the next entry rebuilds them from
                    // the current tutorial state.
                    if (PropsList.Count > 0)
                    {
                        ClearPropList();
                    }
                }
            }
        }

        /// <summary>
        /// Spawns the NPC in Gooch once per visit, gives it a pose chosen at random, and deletes it
        /// and its props when the player is outside the interior. Nothing happens while the
        /// business is not owned.
        /// </summary>
        public static void GarageInteriorGooch()
        {
            if (GarageBusinessControl.BusinessOwned)
            {
                if (GetInteriorFromEntity(GTA.Game.Player.Character) == GetInteriorFromCoords(new Vector3(1200.0f, -3250.0f, -50.0f)))
                {
                    if (Gooch == null)
                    {
                        // Create
                        Gooch = World.CreatePed(new Model(-751898707), new Vector3(1177.915f, -3258.411f, -50.00409f), 299.0254f);
                        // If creation failed, it is tried again on the next tick. The braced block
                        // below runs once, after Gooch is non-null.
                        if (Gooch == null)
                            return;
                        {
                            // Shares the player's relationship group, keeps its task, ignores
                            // events, cannot ragdoll and is frozen, so the looped pose set below
                            // is not interrupted.
                            Gooch.RelationshipGroup = GTA.Game.Player.Character.RelationshipGroup;
                            Gooch.AlwaysKeepTask = true;
                            Gooch.BlockPermanentEvents = true;
                            Gooch.CanRagdoll = false;
                            Gooch.IsPositionFrozen = true;
                            // Tutorial not done: a head prop plus one of three fixed animations.
                            // Done: one of eight scenarios at one of three spots each.
                            if (!GarageBusinessControl.BusinessTutComplete)
                            {
                                SetPedComponentVariation(Gooch, 8, -1, -1, 0);

                                // Creation is retried each frame until the prop exists, and only
                                // then is it attached, so the call blocks until the prop spawns.
                                GoochHardHat = World.CreateProp(RequestModel("ch_prop_drills_hat03x"), Gooch.Position, false, false);
                                while (GoochHardHat == null)
                                {
                                    GTA.Script.Wait(0);
                                    GoochHardHat = World.CreateProp(RequestModel("ch_prop_drills_hat03x"), Gooch.Position, false, false);
                                }
                                {
                                    // Attached to the head IK bone with a small offset and
                                    // rotation so the model sits on the head.
                                    GoochHardHat.AttachTo(Gooch.Bones[Bone.IK_Head], new Vector3(0.16f, -0.015f, 0f), new Vector3(0f, -90f, 165f));
                                }
                                // Random value 0–2 picks the animation: 0 phone texting with a
                                // hand prop, 1 monitoring idle, 2 screen idle with a random
                                // suffix.
                                switch (GetRandomIntInRange(0, 3))
                                {
                                    case 0:
                                        LoadDict("anim@amb@nightclub@peds@");
                                        GTA.Script.Wait(50);
                                        // Same retry-until-created pattern as the head prop; the
                                        // result is kept in GoochAnimProp so leaving the interior
                                        // or CleanUp deletes it.
                                        GoochAnimProp = World.CreateProp(RequestModel("prop_npc_phone"), Gooch.Position, false, false);
                                        while (GoochAnimProp == null)
                                        {
                                            GTA.Script.Wait(0);
                                            GoochAnimProp = World.CreateProp(RequestModel("prop_npc_phone"), Gooch.Position, false, false);
                                        }
                                        {
                                            GoochAnimProp.AttachTo(Gooch.Bones[Bone.PH_R_Hand], new Vector3(0f, 0f, 0f), new Vector3(0f, 0f, 0f));
                                        }
                                        // The advanced task places the ped at the given position
                                        // and rotation for the clip; duration -1 with the Loop
                                        // flag keeps it playing until the ped is deleted.
                                        TaskPlayAnimAdvanced(Gooch, "anim@amb@nightclub@peds@", "amb_world_human_leaning_male_wall_back_texting_idle_a", new Vector3(1181.278f, -3248.428f, -49.00372f), new Vector3(0.0f, 0.0f, 192.0581f), 1000.0f, 1000.0f, -1, AnimFlags.TurnOffCollision | AnimFlags.Loop, -1.0f, 2, IkControlFlags.None);
                                        break;

                                    case 1:
                                        LoadDict("anim@amb@business@meth@meth_monitoring_no_work@");
                                        GTA.Script.Wait(50);
                                        TaskPlayAnimAdvanced(Gooch, "anim@amb@business@meth@meth_monitoring_no_work@", "turnaround_idle_v2_lazycook", new Vector3(1179.673f, -3247.732f, -49.00441f), new Vector3(0.0f, 0.0f, 118.4937f), 1000.0f, 1000.0f, -1, AnimFlags.TurnOffCollision | AnimFlags.Loop, -1.0f, 2, IkControlFlags.None);
                                        break;

                                    case 2:
                                        // Defaults to "a" if the random value is outside 0–2; for
                                        // example 1 gives clip idle_b_male.
                                        string randomChar = "a";
                                        switch (GetRandomIntInRange(0, 3))
                                        {
                                            case 0:
                                                randomChar = "a";
                                                break;
                                            case 1:
                                                randomChar = "b";
                                                break;
                                            case 2:
                                                randomChar = "c";
                                                break;
                                        }
                                        LoadDict("anim@scripted@submarine@ig18_sub_screen@male@");
                                        GTA.Script.Wait(50);
                                        TaskPlayAnimAdvanced(Gooch, "anim@scripted@submarine@ig18_sub_screen@male@", $"idle_{randomChar}_male", new Vector3(1182.737f, -3253.117f, -48.99778f), new Vector3(0.0f, 0.0f, 279.2242f), 1000.0f, 1000.0f, -1, AnimFlags.TurnOffCollision | AnimFlags.Loop, -1.0f, 2, IkControlFlags.None);
                                        break;
                                }
                            }
                            else
                            {
                                // Each case first moves the ped with SetPedPosWithHeading and then
                                // starts the scenario at Gooch.Position and Gooch.Heading, so the
                                // move has to come before the scenario call.
                                switch (GetRandomIntInRange(0, 8))
                                {
                                    case 0:
                                        switch (GetRandomIntInRange(0, 3))
                                        {
                                            case 0:
                                                SetPedPosWithHeading(Gooch, new Vector3(1177.246f, -3248.985f, -49.99776f), 249.8371f);
                                                break;

                                            case 1:
                                                SetPedPosWithHeading(Gooch, new Vector3(1187.091f, -3259.7f, -49.9977f), 335.7638f);
                                                break;

                                            case 2:
                                                SetPedPosWithHeading(Gooch, new Vector3(1202.063f, -3259.461f, -49.99771f), 21.82635f);
                                                break;
                                        }
                                        // Duration -1 keeps the scenario running until the ped is
                                        // deleted when the player leaves.
                                        TaskStartScenarioAtPosition(Gooch, "WORLD_HUMAN_DRINKING", Gooch.Position, Gooch.Heading, -1, false, true);
                                        break;

                                    case 1:
                                        switch (GetRandomIntInRange(0, 3))
                                        {
                                            case 0:
                                                SetPedPosWithHeading(Gooch, new Vector3(1177.303f, -3259.216f, -49.99778f), 183.6385f);
                                                break;

                                            case 1:
                                                SetPedPosWithHeading(Gooch, new Vector3(1183.261f, -3247.711f, -49.99777f), 351.2739f);
                                                break;

                                            case 2:
                                                SetPedPosWithHeading(Gooch, new Vector3(1206.03f, -3258.098f, -49.9977f), 147.7832f);
                                                break;
                                        }
                                        TaskStartScenarioAtPosition(Gooch, "WORLD_HUMAN_CLIPBOARD", Gooch.Position, Gooch.Heading, -1, false, true);
                                        break;

                                    case 2:
                                        switch (GetRandomIntInRange(0, 3))
                                        {
                                            case 0:
                                                SetPedPosWithHeading(Gooch, new Vector3(1192.41f, -3247.204f, -49.99771f), 35.28868f);
                                                break;

                                            case 1:
                                                SetPedPosWithHeading(Gooch, new Vector3(1201.493f, -3248.424f, -49.99771f), 4.800929f);
                                                break;

                                            case 2:
                                                SetPedPosWithHeading(Gooch, new Vector3(1207.105f, -3247.33f, -49.99771f), 359.7624f);
                                                break;
                                        }
                                        // The pencil is not kept in any field, so the leave branch
                                        // and CleanUp do not delete it. It is attached to the
                                        // right hand and then released to the game with
                                        // MarkAsNoLongerNeeded.
                                        Prop medicProp = World.CreatePropNoOffset(RequestModel("prop_pencil_01"), Gooch.Position, false);
                                        // Attached only if creation succeeded; unlike the head
                                        // prop there is no retry, so the scenario starts with or
                                        // without it.
                                        if (medicProp != null && medicProp.Exists())
                                        {
                                            medicProp.AttachTo(Gooch.Bones[Bone.PH_R_Hand], Vector3.Zero, Vector3.Zero);
                                            medicProp.MarkAsNoLongerNeeded();
                                        }
                                        TaskStartScenarioAtPosition(Gooch, "CODE_HUMAN_MEDIC_TIME_OF_DEATH", Gooch.Position, Gooch.Heading, -1, false, true);
                                        break;

                                    case 3:
                                        switch (GetRandomIntInRange(0, 3))
                                        {
                                            case 0:
                                                SetPedPosWithHeading(Gooch, new Vector3(1182.087f, -3259.74f, -49.99776f), 270.9636f);
                                                break;

                                            case 1:
                                                SetPedPosWithHeading(Gooch, new Vector3(1195.091f, -3259.159f, -49.99776f), 311.7406f);
                                                break;

                                            case 2:
                                                SetPedPosWithHeading(Gooch, new Vector3(1201.955f, -3259.22f, -49.99776f), 21.80998f);
                                                break;
                                        }
                                        TaskStartScenarioAtPosition(Gooch, "WORLD_HUMAN_PUSH_UPS", Gooch.Position, Gooch.Heading, -1, false, true);
                                        break;

                                    case 4:
                                        switch (GetRandomIntInRange(0, 3))
                                        {
                                            case 0:
                                                SetPedPosWithHeading(Gooch, new Vector3(1190.625f, -3245.075f, -49.99775f), 122.7894f);
                                                break;

                                            case 1:
                                                SetPedPosWithHeading(Gooch, new Vector3(1212.68f, -3245.33f, -49.99769f), 149.1843f);
                                                break;

                                            case 2:
                                                SetPedPosWithHeading(Gooch, new Vector3(1203.411f, -3258.881f, -49.9977f), 316.3621f);
                                                break;
                                        }
                                        TaskStartScenarioAtPosition(Gooch, "WORLD_HUMAN_STAND_MOBILE", Gooch.Position, Gooch.Heading, -1, false, true);
                                        break;

                                    case 5:
                                        switch (GetRandomIntInRange(0, 3))
                                        {
                                            case 0:
                                                SetPedPosWithHeading(Gooch, new Vector3(1178.67f, -3244.041f, -49.99772f), 181.4584f);
                                                break;

                                            case 1:
                                                SetPedPosWithHeading(Gooch, new Vector3(1186.1f, -3261.306f, -49.99772f), 0.2811137f);
                                                break;

                                            case 2:
                                                SetPedPosWithHeading(Gooch, new Vector3(1202.858f, -3261.299f, -49.9977f), 2.395812f);
                                                break;
                                        }
                                        TaskStartScenarioAtPosition(Gooch, "WORLD_HUMAN_LEANING", Gooch.Position, Gooch.Heading, -1, false, true);
                                        break;

                                    case 6:
                                        switch (GetRandomIntInRange(0, 3))
                                        {
                                            case 0:
                                                SetPedPosWithHeading(Gooch, new Vector3(1211.875f, -3259.76f, -49.99773f), 42.14028f);
                                                break;

                                            case 1:
                                                SetPedPosWithHeading(Gooch, new Vector3(1193.839f, -3244.739f, -49.99773f), 182.4373f);
                                                break;

                                            case 2:
                                                SetPedPosWithHeading(Gooch, new Vector3(1176.216f, -3245.172f, -49.99773f), 234.8824f);
                                                break;
                                        }
                                        TaskStartScenarioAtPosition(Gooch, "WORLD_HUMAN_SMOKING", Gooch.Position, Gooch.Heading, -1, false, true);
                                        break;

                                    case 7:
                                        switch (GetRandomIntInRange(0, 3))
                                        {
                                            case 0:
                                                // The three bench spots sit side by side with the
                                                // same heading. A second independent draw then picks
                                                // plain, drink or food seating, giving 3 × 3
                                                // combinations.
                                                SetPedPosWithHeading(Gooch, new Vector3(1199.582f, -3259.689f, -50.536213f), 13.42049f);
                                                break;

                                            case 1:
                                                SetPedPosWithHeading(Gooch, new Vector3(1198.8259f, -3259.875f, -50.53163f), 13.42049f);
                                                break;

                                            case 2:
                                                SetPedPosWithHeading(Gooch, new Vector3(1198.027f, -3260.016f, -50.54459f), 13.42049f);
                                                break;
                                        }
                                        switch (GetRandomIntInRange(0, 3))
                                        {
                                            case 0:
                                                TaskStartScenarioAtPosition(Gooch, "PROP_HUMAN_SEAT_BENCH", Gooch.Position, Gooch.Heading, -1, false, true);
                                                break;

                                            case 1:
                                                TaskStartScenarioAtPosition(Gooch, "PROP_HUMAN_SEAT_BENCH_DRINK", Gooch.Position, Gooch.Heading, -1, false, true);
                                                break;

                                            case 2:
                                                TaskStartScenarioAtPosition(Gooch, "PROP_HUMAN_SEAT_BENCH_FOOD", Gooch.Position, Gooch.Heading, -1, false, true);
                                                break;
                                        }
                                        break;
                                }
                            }
                        }
                    }
                }
                else
                {
                    // Leaving the interior deletes the ped and both tracked props and resets the
                    // fields, so the next entry spawns a new ped with a new random pose.
                    if (Gooch != null)
                    {
                        Gooch.Delete();
                        Gooch = default;
                    }
                    if (GoochAnimProp != null)
                    {
                        GoochAnimProp.Delete();
                        GoochAnimProp = default;
                    }
                    if (GoochHardHat != null)
                    {
                        GoochHardHat.Delete();
                        GoochHardHat = default;
                    }
                }
            }
        }

        /// <summary>
        /// Triggers when the player stands within 1 unit of the outside door point and no story
        /// mission is running. The whole enter cutscene and teleport then run inside this call.
        /// </summary>
        public static void EnterGarageBusiness()
        {
            if (GTA.Game.Player.Character.Position.DistanceTo(new Vector3(-1284.778f, -792.0236f, 17.59287f)) < 1f && !Story.OnMission())
            {
                GTA.Game.Player.Character.Weapons.Select(WeaponHash.Unarmed);
                HudandRadar(false, false);
                // Same variant choice as the exit cutscene: the value is appended after a literal
                // 0 to form both the body clip and its _cam clip.
                int randomNum6 = GetRandomIntInRange(1, 4);
                LoadDict("anim@scripted@ulp_missions@garageopen@male@");
                GTA.Script.Wait(50);
                CutsceneCam = CreateCam("DEFAULT_ANIMATED_CAMERA", true);
                while (CutsceneCam == null)
                {
                    GTA.Script.Wait(0);
                }
                // The scene is anchored just below the trigger point, which is 1 unit higher, with
                // heading 308.8 so the kneel faces the outside door.
                AnimID = CreateSynchronizedScene(new Vector3(-1284.778f, -792.42365f, 16.59287f), new Vector3(0, 0, 308.8174f));
                TaskSynchronizedScene(GTA.Game.Player.Character, AnimID, "anim@scripted@ulp_missions@garageopen@male@", $"kneel_down_0{randomNum6}", 1000.0f, 1000.0f, (int)SyncedSceneFlags.None, 0, 1000.0f, (int)RagdollBlockingFlagsMask.None);
                PlaySynchronizedCamAnim(CutsceneCam, AnimID, $"kneel_down_0{randomNum6}_cam", "anim@scripted@ulp_missions@garageopen@male@");
                World.RenderingCamera = CutsceneCam;
                // Waits until the scene is 80 % played, hiding the HUD each frame, before fading
                // out.
                while (GetSynchronizedScenePhase(AnimID) < 0.8f)
                {
                    HudandRadar(false, false);
                    GTA.Script.Wait(0);
                }
                // The same fade and sound timing as the exit path gives about 5.5 s of black
                // screen, which covers the interior setup and teleport below.
                Screen.FadeOut(500);
                GTA.Script.Wait(1000);
                Function.Call(Hash.PLAY_SOUND_FRONTEND, -1, "Garage_Door_Open", "GTAO_Script_Doors_Faded_Screen_Sounds", true);
                GTA.Script.Wait(3000);
                Function.Call(Hash.PLAY_SOUND_FRONTEND, -1, "Garage_Door_Close", "GTAO_Script_Doors_Faded_Screen_Sounds", true);
                GTA.Script.Wait(1500);
                if (CutsceneCam != null)
                {
                    CutsceneCam.Delete();
                    CutsceneCam = default;
                }
                World.RenderingCamera = default;
                HudandRadar(true, true);
                GTA.Game.Player.Character.Task.ClearAll();
                TakeOwnershipOfSynchronizedScene(AnimID);
                AnimID = 0;
                // Entity sets are configured while the screen is black and before the teleport, so
                // the player never sees the interior change.
                LoadGarageInterior();
                // The player lands about 1.94 units from the exit trigger point (dx 1.66, dy 0.15,
                // dz 1.0), inside its 2-unit radius. At heading 87.2, below 240.63, the exit menu
                // stays hidden, and the simulated walk then moves them away.
                SetPlayerPos(1211.244f, -3252.333f, -49.99777f, 87.21058f);
                ResetPlayerInputGait();
                SimulatePlayerInputGait(1.0f, 2000, 0.0f, true, false);
                ForcePedMotionState(GTA.Game.Player.Character, MotionStates.ddd_onfire_stop_dropped, false, ExitStates.None, false);
                GTA.Script.Wait(1500);
                Screen.FadeIn(1000);
            }
        }

        /// <summary>
        /// Shows ExtMenu when the player is within 2 units of the inner door and not on a story
        /// mission with a matching heading; in every other case it hides the menu.
        /// </summary>
        public static void ExitGarageBusiness()
        {
            if (GTA.Game.Player.Character.Position.DistanceTo(new Vector3(1212.905f, -3252.485f, -48.99776f)) < 2f && !Story.OnMission())
            {
                // Any heading that passes the 293.6155 test also passes the 240.6318 test, so the
                // menu shows for any heading of 240.6318 or more. For example 250 shows it and 200
                // hides it.
                if (GTA.Game.Player.Character.Heading >= 240.6318f || GTA.Game.Player.Character.Heading >= 293.6155f)
                {
                    // Visible is written only when it needs to change, so the menu is not reopened
                    // every tick.
                    if (!ExtMenu.Visible)
                    {
                        ExtMenu.Visible = true;
                    }
                }
                else
                {
                    if (ExtMenu.Visible)
                    {
                        ExtMenu.Visible = false;
                    }
                }
            }
            else
            {
                // Walking out of the 2-unit radius or starting a mission hides the menu.
                if (ExtMenu.Visible)
                {
                    ExtMenu.Visible = false;
                }
            }
        }

        /// <summary>
        /// Prepares the interior found at the fixed coordinates. It turns off five entity sets,
        /// turns entity_set_no_plus back on only after the tutorial, disables four static emitters
        /// and refreshes the interior.
        /// </summary>
        public static void LoadGarageInterior()
        {
            uint garageInteriorVariable = GetInteriorFromCoords(new Vector3(1200.0f, -3250.0f, -50.0f));
            // All listed sets are deactivated first, so the result is the same whatever state the
            // interior was left in.
            DeactivateInteriorEntitySet(garageInteriorVariable, "entity_set_backdrop_frames");
            DeactivateInteriorEntitySet(garageInteriorVariable, "entity_set_no_plus");
            DeactivateInteriorEntitySet(garageInteriorVariable, "entity_set_plus");
            DeactivateInteriorEntitySet(garageInteriorVariable, "entity_set_signs");
            DeactivateInteriorEntitySet(garageInteriorVariable, "entity_set_stairs");
            if (GarageBusinessControl.BusinessTutComplete)
            {
                ActivateInteriorEntitySet(garageInteriorVariable, "entity_set_no_plus");
            }
            SetStaticEmitterEnabled("se_m23_1_dlc_int_02_m23_1_warehouse_medium_01", false);
            SetStaticEmitterEnabled("se_m23_1_dlc_int_02_m23_1_warehouse_medium_02", false);
            SetStaticEmitterEnabled("se_m23_1_dlc_int_02_m23_1_warehouse_medium_03", false);
            SetStaticEmitterEnabled("se_m23_1_dlc_int_02_m23_1_warehouse_medium_04", false);
            // The refresh makes the entity set changes above take effect.
            RefreshInterior(garageInteriorVariable);
        }

        /// <summary>
        /// Deletes every prop, the camera, the ped and its props, and releases any held scene. Each
        /// field is reset to default or 0, so a second call finds nothing left to delete.
        /// </summary>
        public static void CleanUp()
        {
            ClearPropList();
            if (CutsceneCam != null)
            {
                CutsceneCam.Delete();
                CutsceneCam = default;
            }
            if (Gooch != null)
            {
                Gooch.Delete();
                Gooch = default;
            }
            if (GoochAnimProp != null)
            {
                GoochAnimProp.Delete();
                GoochAnimProp = default;
            }
            if (GoochHardHat != null)
            {
                GoochHardHat.Delete();
                GoochHardHat = default;
            }
            // The scene is released only when a handle is held; 0 means no cutscene is running.
            if (AnimID != 0)
            {
                TakeOwnershipOfSynchronizedScene(AnimID);
                AnimID = 0;
            }
        }
    }
}
