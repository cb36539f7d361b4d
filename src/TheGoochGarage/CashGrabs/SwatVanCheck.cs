/*
 * Spawns a locked armoured van with lights on and a silent siren, plus a cage-gate prop attached
 * to it, and lets the player search its rear. The search triggers when the player is within 1.5
 * units of a point 3.2 behind the van and presses the context control. Update then blocks the
 * script while the player slides into place and plays a synchronized search scene, with CorrectVan
 * choosing between two clip dictionaries. Afterwards CanCheck is cleared, so later Update calls do
 * nothing unless it is set again. A destroyed van drops its blip and hands both entities back to
 * the game, and Dispose deletes everything still held.
 */
namespace TheGoochGarage.CashGrabs
{
    using CruelMasterMC.Common.CMath;
    using GTA;
    using GTA.Math;
    using GTA.Native;
    using CruelMasterMC.Common.CAudio;
    using CruelMasterMC.Common.CDEBUG;
    using CruelMasterMC.Common.CEntity;
    using CruelMasterMC.Common.CGraphic;
    using CruelMasterMC.Common.CPed;
    using CruelMasterMC.Common.CPlayer;
    using CruelMasterMC.Common.CTask;
    using CruelMasterMC.Common.CVehicle;
    using CruelMasterMC.Common.CWeapon;

    public class SwatVanCheck
    {
        public Vehicle SwatVan;
        public Blip SwatVanBlip;
        public Prop VanGate;
        /// <summary>
        /// Selects the positive search clips over the default negative ones. It is read only when
        /// the control is pressed, so it must be set before the search.
        /// </summary>
        public bool CorrectVan = false;
        /// <summary>
        /// Gates all of Update and is cleared after one completed search.
        /// </summary>
        public bool CanCheck = true;

        /// <summary>
        /// Synchronized scene handle, 0 when none is held.
        /// </summary>
        public int AnimID = 0;
        /// <summary>
        /// Default dictionary. Once the positive one replaces it, it is never set back.
        /// </summary>
        public string AnimDict = "anim@scripted@freemode@ig8_open_riot_van_negative@male@";

        /// <summary>
        /// Retries vehicle creation until it is non-null, then spawns the gate at the van's
        /// position and attaches it with zero offset, so the gate sits at the van origin and moves
        /// with it.
        /// </summary>
        public SwatVanCheck(Vector4 pos)
        {
            SwatVan = World.CreateVehicle(VehicleHash.Brickade2, new Vector3(pos.X, pos.Y, pos.Z), pos.H);
            while (SwatVan == null)
            {
                Script.Wait(0);
                SwatVan = World.CreateVehicle(VehicleHash.Brickade2, new Vector3(pos.X, pos.Y, pos.Z), pos.H);
            }
            // Sirens are on but muted, lights are forced on, and the doors are locked so the
            // player cannot enter.
            SwatVan.IsSirenActive = true;
            Audios.SetVehicleHasMutedSirens(SwatVan, true);
            Vehicles.SetVehicleLights(SwatVan, Vehicles.VehicleLightState.On);
            SwatVan.LockStatus = VehicleLockStatus.Locked;

            VanGate = World.CreatePropNoOffset(GTA5DEBUG.RequestModel("m23_2_prop_m32_cagedoor_01a"), SwatVan.Position, false);
            while (VanGate == null)
            {
                Script.Wait(0);
                VanGate = World.CreatePropNoOffset(GTA5DEBUG.RequestModel("m23_2_prop_m32_cagedoor_01a"), SwatVan.Position, false);
            }

            VanGate.AttachTo(SwatVan, Vector3.Zero, Vector3.Zero);
        }

        public unsafe void Update()
        {
            if (CanCheck)
            {
                if (SwatVan != null)
                {
                    if (!SwatVan.IsDead)
                    {
                        Vector3 dp = SwatVan.GetOffsetPosition(new Vector3(0.0f, -3.2f, 0.0f));
                        if (Game.Player.Character.Position.DistanceTo(dp) < 1.5f)
                        {
                            HudHandler.DisplayHelpTextFrame("Press ~INPUT_CONTEXT~ to search the swat van.");

                            if (Game.IsControlJustPressed(GTA.Control.Context))
                            {
                                Peds.SetPedStealthMovement(Game.Player.Character, false, "DEFAULT_ACTION");
                                Peds.SetPedUsingActionMode(Game.Player.Character, false, -1, "DEFAULT_ACTION");
                                Players.SetPlayerControl(false, Players.PlayerControlFlags.KeepItemsEquipped);
                                HudHandler.ClearHelp(true);

                                // Peds ignore the player while control is removed; this is
                                // reversed at the end.
                                Function.Call(Hash.SET_EVERYONE_IGNORE_PLAYER, Game.Player, true);

                                if (CorrectVan)
                                {
                                    AnimDict = "anim@scripted@freemode@ig7_open_riot_van_positive@male@";
                                }

                                // The dictionary load is followed by a fixed 50 ms wait before its
                                // start transform is queried.
                                Tasks.LoadDict(AnimDict);
                                Script.Wait(50);

                                // Gets the start pose of the "action" clip relative to the van's
                                // position and rotation; only the rotation's Z is used as the
                                // slide heading.
                                Vector3 TPP = Function.Call<Vector3>(Hash.GET_ANIM_INITIAL_OFFSET_POSITION, AnimDict, "action", SwatVan.Position.X, SwatVan.Position.Y, SwatVan.Position.Z, SwatVan.Rotation.X, SwatVan.Rotation.Y, SwatVan.Rotation.Z, 0.0f, 2);
                                Vector3 TPR = Function.Call<Vector3>(Hash.GET_ANIM_INITIAL_OFFSET_ROTATION, AnimDict, "action", SwatVan.Position.X, SwatVan.Position.Y, SwatVan.Position.Z, SwatVan.Rotation.X, SwatVan.Rotation.Y, SwatVan.Rotation.Z, 0.0f, 2);

                                int SID = 0;
                                // Builds a single-step sequence that slides the player (ped 0
                                // means the performer) to TPP facing TPR.Z. The 500 ms pause lets
                                // it start before the loop waits for a progress of -1.
                                Function.Call(Hash.OPEN_SEQUENCE_TASK, &SID);
                                Function.Call(Hash.TASK_PED_SLIDE_TO_COORD, 0, TPP.X, TPP.Y, TPP.Z, TPR.Z, 8.0f);
                                Function.Call(Hash.CLOSE_SEQUENCE_TASK, SID);
                                Function.Call(Hash.TASK_PERFORM_SEQUENCE, Game.Player.Character, SID);
                                Function.Call(Hash.CLEAR_SEQUENCE_TASK, &SID);

                                Script.Wait(500);
                                while (Function.Call<int>(Hash.GET_SEQUENCE_PROGRESS, Game.Player.Character) != -1)
                                {
                                    Script.Wait(0);
                                }
                                Script.Wait(1000);

                                // The player is made unarmed, and the HUD and radar are hidden for
                                // the scene.
                                Game.Player.Character.Weapons.Select(WeaponHash.Unarmed);
                                HudHandler.HudandRadar(false, false);
                                // The scene is anchored at the van's own transform: the player
                                // plays "action" and the van plays "action_riot" from the same
                                // dictionary.
                                AnimID = Peds.CreateSynchronizedScene(SwatVan.Position, SwatVan.Rotation);
                                Tasks.TaskSynchronizedScene(Game.Player.Character, AnimID, AnimDict, "action", 8.0f, 8.0f, 2, 0, 8.0f, 0);
                                Entities.PlaySynchronizedEntityAnim(SwatVan, AnimID, "action_riot", AnimDict, 8.0f, 8.0f, 2, 8.0f);

                                while (Peds.GetSynchronizedScenePhase(AnimID) < 1.0f)
                                {
                                    Script.Wait(0);
                                }

                                // The van's animation is stopped and both rear doors are shut
                                // instantly, so the van ends with its rear closed whatever pose
                                // the clip left.
                                Entities.StopSyncronizedEntityAnim(SwatVan, 1000.0f, true);
                                SwatVan.Doors[VehicleDoorIndex.BackLeftDoor].Close(true);
                                SwatVan.Doors[VehicleDoorIndex.BackRightDoor].Close(true);
                                Peds.TakeOwnershipOfSynchronizedScene(AnimID);
                                AnimID = 0;

                                // Removes the blip, lifts the ignore flag, restores control, tasks
                                // and HUD, and clears CanCheck so this van cannot be searched
                                // again.
                                if (SwatVanBlip != null)
                                {
                                    SwatVanBlip.Delete();
                                    SwatVanBlip = null;
                                }
                                Function.Call(Hash.SET_EVERYONE_IGNORE_PLAYER, Game.Player, false);
                                Players.SetPlayerControl(true, Players.PlayerControlFlags.KeepItemsEquipped);
                                Game.Player.Character.Task.ClearAll();
                                HudHandler.HudandRadar(true, true);
                                CanCheck = false;
                            }
                        }
                    }
                    else
                    {
                        // For a dead van, the blip is deleted and the van and gate are marked no
                        // longer needed. The fields keep their references, so Dispose still calls
                        // Delete on them.
                        if (SwatVanBlip != null)
                        {
                            SwatVanBlip.Delete();
                            SwatVanBlip = null;
                        }
                        if (SwatVan != null)
                        {
                            SwatVan.MarkAsNoLongerNeeded();
                        }
                        if (VanGate != null)
                        {
                            VanGate.MarkAsNoLongerNeeded();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Does nothing without a van. Otherwise it creates the blip on the first call and restyles
        /// it on every call. The defaults give a 0.7-scale, short-range, minimap-only blip.
        /// </summary>
        public void SetVanBlip(BlipSprite blipSprite, BlipColor blipColor, string blipName, float blipScale = 0.7f, bool isShortRange = true, BlipDisplayType displayType = BlipDisplayType.MiniMapOnly)
        {
            if (SwatVan != null)
            {
                if (SwatVanBlip == null)
                {
                    SwatVanBlip = SwatVan.AddBlip();
                    while (SwatVanBlip == null)
                    {
                        Script.Wait(0);
                    }
                }
                if (SwatVanBlip != null)
                {
                    SwatVanBlip.Sprite = blipSprite;
                    SwatVanBlip.Color = blipColor;
                    SwatVanBlip.Name = blipName;
                    SwatVanBlip.Scale = blipScale;
                    SwatVanBlip.IsShortRange = isShortRange;
                    SwatVanBlip.DisplayType = displayType;
                }
            }
        }

        /// <summary>
        /// Deletes the van, blip and gate and releases the scene, each only if still held. Fields
        /// are nulled or zeroed, so a repeat call skips them.
        /// </summary>
        public void Dispose()
        {
            if (SwatVan != null)
            {
                SwatVan.Delete();
                SwatVan = null;
            }
            if (SwatVanBlip != null)
            {
                SwatVanBlip.Delete();
                SwatVanBlip = null;
            }
            if (VanGate != null)
            {
                VanGate.Delete();
                VanGate = null;
            }
            if (AnimID != 0)
            {
                Peds.TakeOwnershipOfSynchronizedScene(AnimID);
                AnimID = 0;
            }
        }
    }
}
