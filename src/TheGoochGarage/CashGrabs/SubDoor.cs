/*
 * Places a frozen watertight-door prop at a given position and heading with a minimap blip, and
 * lets the player cut it open with a blowtorch. The constructor spawns the closed door and picks
 * the clip names for the chosen open variant. Update keeps the blip's visibility current and
 * prompts the player near the door. When the player presses the context control, Update runs a
 * blocking scripted sequence. The player walks to a start point, and one synchronized scene then
 * drives the player, the torch and the door while spark effects run. The closed prop is then
 * swapped for the open-variant model and Opened is set. Dispose removes whatever props, effects
 * and scene are still held.
 */
namespace TheGoochGarage.CashGrabs
{
    using CruelMasterMC.Common.CMath;
    using GTA;
    using GTA.Math;
    using GTA.Native;
    using System.Drawing;
    using CruelMasterMC.Common.CAudio;
    using CruelMasterMC.Common.CGraphic;
    using CruelMasterMC.Common.CPed;
    using CruelMasterMC.Common.CTask;
    using CruelMasterMC.Common.CDEBUG;
    using CruelMasterMC.Common.CStreaming;
    using CruelMasterMC.Common.CEntity;
    using CruelMasterMC.Common.CPlayer;
    using CruelMasterMC.Common.CVehicle;
    using CruelMasterMC.Common.CWeapon;

    public class SubDoor
    {
        public Prop Door;
        public Prop BlowTorch;
        /// <summary>
        /// Model names for the four opened-door variants. Each value is both the model spawned
        /// after cutting and the switch key BlowTorchAN uses to pick the matching clip trio.
        /// </summary>
        public struct DoorOpenType
        {
            public const string DoorA = "m23_2_prop_m32_sub_doorl_open_a";
            public const string DoorB = "m23_2_prop_m32_sub_doorl_open_b";
            public const string DoorC = "m23_2_prop_m32_sub_doorl_open_c";
            public const string DoorD = "m23_2_prop_m32_sub_doorl_open_d";
        }
        /// <summary>
        /// Handle of the synchronized scene in progress. 0 means none, and Dispose uses that to
        /// decide whether a scene must be released.
        /// </summary>
        public int AnimID = 0;
        /// <summary>
        /// Open-variant model. The constructor overwrites this default, and it is the model spawned
        /// in place of the closed door.
        /// </summary>
        public string DO_Type = DoorOpenType.DoorA;
        public bool Opened = false;

        /// <summary>
        /// X, Y and Z give the door's position and H its heading. They are reused when the open
        /// door is respawned at the same spot.
        /// </summary>
        public Vector4 DoorPos;

        public const string BlowTorchM = "m23_2_prop_m32_blowtorch_01a";
        public const string DoorM = "m23_2_prop_m32_sub_doorl";

        public const string BlowtorchSparksPTFXDict = "scr_sv_rob_sub";
        public const string BlowtorchSparksPTFXName = "scr_sv_rob_sub_blowtorch_flame";
        /// <summary>
        /// Handle of the looped spark effect, 0 when none is running.
        /// </summary>
        public int BlowTorchPTFXID = 0;

        /// <summary>
        /// Animation dictionary holding the player, blowtorch and door clips. The three clip
        /// defaults below match variant A until BlowTorchAN replaces them.
        /// </summary>
        public string BlowTorchAD = "anim@scripted@freemode@ig10_blow_torch_open@male@";
        public string PlayerAnim = "action_a";
        public string BlowTorchAnim = "action_a_blowtorch";
        public string DoorAnim = "action_a_door";

        /// <summary>
        /// Sets the player, blowtorch and door clip names so all three carry the variant's letter;
        /// for example, DoorC gives action_c, action_c_blowtorch and action_c_door. A string that
        /// matches none of the four constants leaves the current names unchanged.
        /// </summary>
        public void BlowTorchAN(string doorOpenType)
        {
            switch (doorOpenType)
            {
                case DoorOpenType.DoorA:
                    PlayerAnim = "action_a";
                    BlowTorchAnim = "action_a_blowtorch";
                    DoorAnim = "action_a_door";
                    break;

                case DoorOpenType.DoorB:
                    PlayerAnim = "action_b";
                    BlowTorchAnim = "action_b_blowtorch";
                    DoorAnim = "action_b_door";
                    break;

                case DoorOpenType.DoorC:
                    PlayerAnim = "action_c";
                    BlowTorchAnim = "action_c_blowtorch";
                    DoorAnim = "action_c_door";
                    break;

                case DoorOpenType.DoorD:
                    PlayerAnim = "action_d";
                    BlowTorchAnim = "action_d_blowtorch";
                    DoorAnim = "action_d_door";
                    break;
            }
        }
        /// <summary>
        /// Spawns the closed door with no placement offset, rotated only about Z by pos.H, and
        /// freezes it so it cannot be pushed. It then gives the door a short-range, minimap-only
        /// blip and applies the requested variant last, after the prop exists.
        /// </summary>
        public SubDoor(Vector4 pos, string door)
        {
            DoorPos = pos;
            Door = World.CreatePropNoOffset(GTA5DEBUG.RequestModel(DoorM), new Vector3(DoorPos.X, DoorPos.Y, DoorPos.Z), new Vector3(0.0f, 0.0f, DoorPos.H), false);
            // Creation is retried until the prop is non-null, so the constructor blocks the
            // script for as long as creation keeps failing.
            while (Door == null)
            {
                Script.Wait(0);
                Door = World.CreatePropNoOffset(GTA5DEBUG.RequestModel(DoorM), new Vector3(DoorPos.X, DoorPos.Y, DoorPos.Z), new Vector3(0.0f, 0.0f, DoorPos.H), false);
            }
            Door.IsPositionFrozen = true;
            Door.AddBlip();
            // Waits until the blip reports as attached, because setting the blip properties below
            // would fail on a null blip.
            while (Door.AttachedBlip == null)
            {
                Script.Wait(0);
            }
            Door.AttachedBlip.Sprite = BlipSprite.Standard;
            Door.AttachedBlip.Color = BlipColor.White;
            Door.AttachedBlip.Name = "Watertight Door";
            Door.AttachedBlip.Scale = 0.8f;
            Door.AttachedBlip.IsShortRange = true;
            Door.AttachedBlip.DisplayType = BlipDisplayType.MiniMapOnly;

            DO_Type = door;
            BlowTorchAN(DO_Type);
        }

        /// <summary>
        /// Marked unsafe because the sequence task calls take the address of a local id.
        /// </summary>
        public unsafe void Update()
        {
            // Blip visibility is refreshed before the door checks, so it still runs after the door
            // is opened.
            BlipControl();

            if (Door != null)
            {
                if (!Opened)
                {
                    // The interaction point is 0.7 along X, 0.7 along Y and 1 below the door
                    // origin in the door's local frame, and it is compared against the player's
                    // position. The yellow marker draws it only in debug mode.
                    Vector3 dp = Door.GetOffsetPosition(new Vector3(0.7f, 0.7f, -1.0f));
                    if (GTA5DEBUG.GTADEBUG) HudHandler.DrawMissionMarker(dp, 10.0f, new Vector3(0.3f, 0.3f, 1.0f), Color.Yellow);

                    // The prompt and input are only live within 1 unit of that point.
                    if (Game.Player.Character.Position.DistanceTo(dp) < 1.0f)
                    {
                        HudHandler.DisplayHelpTextThisFrame("SALV_SUBF_H_CTP", false);

                        // From here the method blocks the script with waits until the whole cut
                        // finishes, so nothing else in the same script runs during it.
                        if (Game.IsControlJustPressed(GTA.Control.Context))
                        {
                            // Both the animation dictionary and the spark asset must be loaded
                            // before the scene and the effect start.
                            Tasks.LoadDict(BlowTorchAD);
                            Streamings.RequestNamedPtfxAsset(BlowtorchSparksPTFXDict);
                            while (!Streamings.HasNamedPtfxAssetLoaded(BlowtorchSparksPTFXDict))
                            {
                                Script.Wait(0);
                            }

                            // Stealth and action mode are turned off and the player is made
                            // unarmed so the clips start from a neutral stance. Control is also
                            // removed until the end.
                            Peds.SetPedStealthMovement(Game.Player.Character, false, "DEFAULT_ACTION");
                            Peds.SetPedUsingActionMode(Game.Player.Character, false, -1, "DEFAULT_ACTION");
                            Weapons.SetCurrentPedWeapon(Game.Player.Character, WeaponHash.Unarmed, true);
                            Players.SetPlayerControl(false, Players.PlayerControlFlags.KeepItemsEquipped);

                            // Start transforms come from the door's current position and rotation:
                            // AIP/AIR from the door clip become the scene origin, and IP/IR from
                            // the player clip become the walk target.
                            Vector3 AIP = Peds.GetAnimInitialOffsetPosition(BlowTorchAD, DoorAnim, Door.Position, Door.Rotation, 0.0f, 2);
                            Vector3 AIR = Peds.GetAnimInitialOffsetRotation(BlowTorchAD, DoorAnim, Door.Position, Door.Rotation, 0.0f, 2);

                            Vector3 IP = Peds.GetAnimInitialOffsetPosition(BlowTorchAD, PlayerAnim, Door.Position, Door.Rotation, 0.0f, 2);
                            Vector3 IR = Peds.GetAnimInitialOffsetRotation(BlowTorchAD, PlayerAnim, Door.Position, Door.Rotation, 0.0f, 2);
                            int SID = 0;
                            // Builds a one-step sequence in which ped 0 stands for whichever ped
                            // performs it. The player walks to IP and ends facing IR.Z.
                            Tasks.OpenSequenceTask(&SID);
                            Tasks.TaskGoStraightToCoord(0, IP, 1.0f, 5000, IR.Z, 0.5f);
                            Tasks.CloseSequenceTask(SID);
                            Tasks.TaskPerformSequence(Game.Player.Character, SID);
                            Tasks.ClearSequenceTask(&SID);

                            // The 500 ms pause lets the sequence start before the loop below
                            // treats a progress of -1 as finished.
                            Script.Wait(500);

                            while (Tasks.GetSequenceProgress(Game.Player.Character) != -1)
                            {
                                Script.Wait(0);
                            }
                            Script.Wait(1000);

                            // The torch is spawned hidden, frozen and without collision, then
                            // attached to the right-hand bone with zero offset so it sits in the
                            // hand until the scene animates it.
                            BlowTorch = World.CreatePropNoOffset(GTA5DEBUG.RequestModel(BlowTorchM), Game.Player.Character.Position, false);
                            while (BlowTorch == null)
                            {
                                Script.Wait(0);
                                BlowTorch = World.CreatePropNoOffset(GTA5DEBUG.RequestModel(BlowTorchM), Game.Player.Character.Position, false);
                            }
                            BlowTorch.IsPositionFrozen = true;
                            BlowTorch.IsCollisionEnabled = false;
                            BlowTorch.IsVisible = false;
                            BlowTorch.AttachTo(Game.Player.Character.Bones[Bone.PHRightHand], Vector3.Zero, Vector3.Zero);

                            // One scene drives all three clips so the player, torch and door stay
                            // in step. Its phase runs from 0 to 1, and the loops below gate each
                            // event on it.
                            AnimID = Peds.CreateSynchronizedScene(AIP, AIR);
                            Tasks.TaskSynchronizedScene(Game.Player.Character, AnimID, BlowTorchAD, PlayerAnim, -4.0f, -2.0f, 0, 0, -4.0f, 8192);
                            Entities.PlaySynchronizedEntityAnim(BlowTorch, AnimID, BlowTorchAnim, BlowTorchAD, 8.0f, 8.0f, 0, 1000.0f);
                            Entities.PlaySynchronizedEntityAnim(Door, AnimID, DoorAnim, BlowTorchAD, 8.0f, 8.0f, 0, 1000.0f);
                            // The torch becomes visible at phase 0.04, sparks start at 0.1 and
                            // stop at 0.59, the torch hides at 0.65, and the door swap waits for
                            // phase 1.0.
                            while (Peds.GetSynchronizedScenePhase(AnimID) < 0.04f)
                            {
                                Script.Wait(0);
                            }
                            BlowTorch.IsVisible = true;
                            while (Peds.GetSynchronizedScenePhase(AnimID) < 0.1f)
                            {
                                Script.Wait(0);
                            }

                            Streamings.UseParticleFxAsset(BlowtorchSparksPTFXDict);
                            // Sparks loop on the torch at an offset of 0.075 along X and 0.58
                            // along Z in the torch's local frame.
                            BlowTorchPTFXID = Streamings.StartParticleFxLoopedOnEntityBone(BlowtorchSparksPTFXName, BlowTorch, new Vector3(0.075f, 0.0f, 0.58f), Vector3.Zero, -1, 1.0f, false, false, false);

                            while (Peds.GetSynchronizedScenePhase(AnimID) < 0.59f)
                            {
                                if (BlowTorchPTFXID != 0)
                                {
                                    if (Streamings.DoesParticleFxLoopedExist(BlowTorchPTFXID))
                                    {
                                        // The effect's "depth" evolution is fed the current scene
                                        // phase each frame, so it climbs from about 0.1 to 0.59
                                        // over the cut.
                                        Streamings.SetParticleFxLoopedEvolution(BlowTorchPTFXID, "depth", Peds.GetSynchronizedScenePhase(AnimID), true);
                                    }
                                }
                                Script.Wait(0);
                            }

                            // The spark asset is released first. The looped handle is then stopped
                            // only if it still exists, and it is zeroed either way.
                            if (Streamings.HasNamedPtfxAssetLoaded(BlowtorchSparksPTFXDict))
                            {
                                Streamings.RemoveNamedPtfxAsset(BlowtorchSparksPTFXDict);
                            }

                            if (BlowTorchPTFXID != 0)
                            {
                                if (Streamings.DoesParticleFxLoopedExist(BlowTorchPTFXID))
                                {
                                    Streamings.StopParticleFxLooped(BlowTorchPTFXID);
                                }
                                BlowTorchPTFXID = 0;
                            }

                            while (Peds.GetSynchronizedScenePhase(AnimID) < 0.65f)
                            {
                                Script.Wait(0);
                            }
                            BlowTorch.IsVisible = false;
                            while (Peds.GetSynchronizedScenePhase(AnimID) < 1.0f)
                            {
                                Script.Wait(0);
                            }

                            // The torch, the closed door and its blip are deleted, then the
                            // DO_Type model is spawned at the stored position and heading. The new
                            // door gets no blip, so BlipControl does nothing afterwards.
                            if (BlowTorch != null)
                            {
                                BlowTorch.Delete();
                                BlowTorch = null;
                            }
                            if (Door != null)
                            {
                                if (Door.AttachedBlip != null)
                                {
                                    Door.AttachedBlip.Delete();
                                }

                                Door.Delete();
                                Door = null;
                            }

                            Door = World.CreatePropNoOffset(GTA5DEBUG.RequestModel(DO_Type), new Vector3(DoorPos.X, DoorPos.Y, DoorPos.Z), new Vector3(0.0f, 0.0f, DoorPos.H), false);
                            while (Door == null)
                            {
                                Script.Wait(0);
                                Door = World.CreatePropNoOffset(GTA5DEBUG.RequestModel(DO_Type), new Vector3(DoorPos.X, DoorPos.Y, DoorPos.Z), new Vector3(0.0f, 0.0f, DoorPos.H), false);
                            }
                            Door.IsPositionFrozen = true;

                            // Restores control, clears tasks, hands the scene back and sets
                            // Opened, so later Update calls skip all interaction.
                            Players.SetPlayerControl(true, Players.PlayerControlFlags.KeepItemsEquipped);
                            Game.Player.Character.Task.ClearAll();
                            Peds.TakeOwnershipOfSynchronizedScene(AnimID);
                            AnimID = 0;
                            Opened = true;
                            return;
                        }
                    }

                    // A second point, 0.7 along X and 0.5 back along Y from the door origin, shows
                    // a different help label while the door is still closed. No input is handled
                    // there.
                    dp = Door.GetOffsetPosition(new Vector3(0.7f, -0.5f, -1.0f));
                    if (Game.Player.Character.Position.DistanceTo(dp) < 1.0f)
                    {
                        HudHandler.DisplayHelpTextThisFrame("SALV_SUBF_H_CTD", false);
                    }
                }
            }
        }

        /// <summary>
        /// The blip is fully opaque within 2 units of the door origin and transparent beyond that,
        /// so it only shows when the player is beside the door.
        /// </summary>
        public void BlipControl()
        {
            if (Door != null)
            {
                if (Door.AttachedBlip != null)
                {
                    if (Game.Player.Character.Position.DistanceTo(Door.Position) < 2.0f)
                    {
                        Door.AttachedBlip.Alpha = 255;
                    }
                    else
                    {
                        Door.AttachedBlip.Alpha = 0;
                    }
                }
            }
        }

        /// <summary>
        /// Releases the props, the spark asset, the looped effect and the scene handle, each only
        /// if still held. Fields are nulled or zeroed, so a repeat call skips what is already gone.
        /// </summary>
        public void Dispose()
        {
            if (Door != null)
            {
                Door.Delete();
                Door = null;
            }
            if (BlowTorch != null)
            {
                BlowTorch.Delete();
                BlowTorch = null;
            }
            if (Streamings.HasNamedPtfxAssetLoaded(BlowtorchSparksPTFXDict))
            {
                Streamings.RemoveNamedPtfxAsset(BlowtorchSparksPTFXDict);
            }

            if (BlowTorchPTFXID != 0)
            {
                if (Streamings.DoesParticleFxLoopedExist(BlowTorchPTFXID))
                {
                    Streamings.StopParticleFxLooped(BlowTorchPTFXID);
                }
                BlowTorchPTFXID = 0;
            }

            if (AnimID != 0)
            {
                Peds.TakeOwnershipOfSynchronizedScene(AnimID);
                AnimID = 0;
            }
        }
    }
}
