/*
 * Spawns a frozen trash-bag prop and lets a ped pick it up, carry it, drop it or throw it. Update
 * does one frame of work: it shows help text for this frame only and branches on whether the ped's
 * current weapon is the garbage bag. Pickup plays a synchronized scene that attaches the prop to a
 * hand bone and gives the ped that weapon. Drop plays an animation that detaches the prop and
 * takes the weapon back. TriggerTrashThrow works only while PickedUp is set and ends in Dispose,
 * which deletes the prop and blip, releases the scene handles and strips the weapon. Several steps
 * block in Script.Wait loops, so calls must come from a script thread.
 */
using CruelMasterMC.Common;
using CruelMasterMC.Common.CDEBUG;
using CruelMasterMC.Common.CEntity;
using CruelMasterMC.Common.CPed;
using CruelMasterMC.Common.CGraphic;
using CruelMasterMC.Common.CTask;
using CruelMasterMC.Common.CMath;
using CruelMasterMC.Common.CAudio;
using CruelMasterMC.Common.CObject;
using CruelMasterMC.Common.CPad;
using CruelMasterMC.Common.CWeapon;
using GTA;
using GTA.Math;
using GTA.Native;
using CWeapon = CruelMasterMC.Common.CWeapon;

namespace TheGoochGarage.CashGrabs
{
    public class TrashBag
    {

        public Vehicle TrashTruck;
        public Prop Trash;
        public Blip TrashBlip;
        /// <summary>
        /// Set when a pickup reaches the hand-over point; the drop code and Dispose use it to find
        /// whose weapon and prop attachment to undo.
        /// </summary>
        public Ped pedUsingBag;

        /// <summary>
        /// Scene handles for the pickup and throw scenes; 0 means no scene, and Dispose releases
        /// only nonzero handles.
        /// </summary>
        public int AnimID = 0;
        public int AnimID2 = 0;
        /// <summary>
        /// When false, Update never shows the drop prompt, so a carried bag can only leave through
        /// TriggerTrashThrow or Dispose.
        /// </summary>
        public bool CanDrop = true;
        public bool PickedUp = false;

        /// <summary>
        /// pos.H is used as the heading, the Z rotation of the prop.
        /// </summary>
        public TrashBag(Vector4 pos)
        {

            Trash = World.CreatePropNoOffset(GTA5DEBUG.RequestModel("hei_prop_heist_binbag"), new Vector3(pos.X, pos.Y, pos.Z), new Vector3(0f, 0f, pos.H), false);

            // Creation is retried once per frame until a prop exists, so the constructor blocks
            // until then.
            while (Trash == null)
            {

                Script.Wait(0);
                Trash = World.CreatePropNoOffset(GTA5DEBUG.RequestModel("hei_prop_heist_binbag"), new Vector3(pos.X, pos.Y, pos.Z), new Vector3(0f, 0f, pos.H), false);
            }

            // The prop is frozen while it sits in the world; the drop code unfreezes it so it can
            // fall once it is detached.
            Trash.IsPositionFrozen = true;

            Objects.PlaceObjectOnGroundProperly(Trash);

        }

        /// <summary>
        /// The blip is created only once and is restyled on every call; nothing happens if the prop
        /// is gone.
        /// </summary>
        public void SetTrashBlip(BlipSprite blipSprite, BlipColor blipColor, string blipName, float blipScale = 0.7f, bool isShortRange = true, BlipDisplayType displayType = BlipDisplayType.Default)
        {

            if (Trash != null)
            {

                if (TrashBlip == null)
                {

                    TrashBlip = Trash.AddBlip();

                    while (TrashBlip == null)
                    {

                        Script.Wait(0);

                    }

                }

                if (TrashBlip != null)
                {

                    TrashBlip.Sprite = blipSprite;
                    TrashBlip.Color = blipColor;
                    TrashBlip.Name = blipName;
                    TrashBlip.Scale = blipScale;
                    TrashBlip.IsShortRange = isShortRange;
                    TrashBlip.DisplayType = displayType;

                }

            }

        }

        /// <summary>
        /// Returns false only when the ped's current weapon is the garbage bag. The answer
        /// therefore also means "not carrying", and Update and Dispose both rely on that.
        /// </summary>
        public bool CanPickup(Ped ped)
        {

            OutputArgument weaponHash = new OutputArgument();
            CWeapon.Weapons.GetCurrentPedWeapon(ped, weaponHash, true);

            // Both sides are compared as ints, because the result comes back as a WeaponHash enum
            // and joaat returns a hash value.
            if ((int)weaponHash.GetResult<WeaponHash>() == (int)GTA5DEBUG.joaat("WEAPON_GARBAGEBAG"))
            {

                return false;

            }

            return true;

        }

        public void Update(Ped ped)
        {

            // Not holding the bag weapon leads to the pickup path, which works within 1.5 units.
            // Holding it leads to the carry and drop path.
            if (CanPickup(ped))
            {

                if (Trash != null && ped.Position.DistanceTo(Trash.Position) < 1.5f)
                {

                    HudHandler.DisplayHelpTextThisFrame("HEIST_HELP_14", false);

                    if (Game.IsControlJustPressed(Control.Context))
                    {

                        Peds.SetPedStealthMovement(Game.Player.Character, false, "DEFAULT_ACTION");
                        Peds.SetPedUsingActionMode(Game.Player.Character, false, -1, "DEFAULT_ACTION");

                        Tasks.LoadDict("ANIM@HEISTS@NARCOTICS@TRASH");
                        Script.Wait(50);

                        float time = Entities.GetAnimDuration("ANIM@HEISTS@NARCOTICS@TRASH", "pickup");
                        // Scene speed scales inversely with clip length. For a 1.2 s clip, speed
                        // is 1/(0.32*1) = 3.125; for a 2.4 s clip, it is 1/(0.32*2) = 1.5625.
                        float speed = 1f / (0.32f * (time / 1.2f));

                        AnimID = Peds.CreateSynchronizedScene(ped.Position, ped.Rotation);
                        // The flags combine to 2061; the same speed value is passed again as the
                        // later argument.
                        Tasks.TaskSynchronizedScene(ped, AnimID, "ANIM@HEISTS@NARCOTICS@TRASH", "pickup", speed, -6.0f, 1 | 4 | 8 | 2048, 129937, speed, 2);

                        // Until 32% of the scene has played, the four listed controls are disabled
                        // on every frame.
                        while (Peds.GetSynchronizedScenePhase(AnimID) < 0.32f)
                        {

                            Pads.DisableControlAction(0, 27, true);
                            Pads.DisableControlAction(0, 50, true);
                            Pads.DisableControlAction(0, 30, true);
                            Pads.DisableControlAction(0, 31, true);

                            Script.Wait(0);

                        }

                        // At phase 0.32, the bag is handed over: the carrier is recorded, the
                        // weapon is given and the prop is attached to bone 28422 with zero offset
                        // and rotation.
                        this.pedUsingBag = ped;

                        HudHandler.ClearHelp(true);

                        Weapons.GiveWeaponToPed(ped, GTA5DEBUG.joaat("WEAPON_GARBAGEBAG"), -1, true, true);

                        Entities.AttachEntityToEntity(this.Trash, ped, Peds.GetPedBoneIndex(ped, 28422), Vector3.Zero, Vector3.Zero, true, true, false, false, 2, true, false);

                        if (this.TrashBlip != null)
                        {

                            // The blip is hidden through alpha rather than deleted, so the drop
                            // can show it again.
                            this.TrashBlip.Alpha = 0;

                        }

                        Peds.SetPedClipSet(ped, "clipset@move@trash_fast_turn", 0.1f);

                        // Controls stay disabled for the rest of the scene; PickedUp is set only
                        // after the scene has fully played.
                        while (Peds.GetSynchronizedScenePhase(AnimID) < 1f)
                        {

                            Pads.DisableControlAction(0, 27, true);
                            Pads.DisableControlAction(0, 50, true);
                            Pads.DisableControlAction(0, 30, true);
                            Pads.DisableControlAction(0, 31, true);

                            Script.Wait(0);

                        }

                        Game.Player.Character.Task.ClearAll();

                        PickedUp = true;


                    }

                }

            }
            else
            {

                if (PickedUp)
                {

                    if (this.pedUsingBag != null)
                    {

                        // Controls are blocked only when the carrier is the player character; the
                        // drop prompt below is shown for any carrier.
                        if (this.pedUsingBag == Game.Player.Character)
                        {

                            Pads.DisableControlAction(0, 27, true);
                            Pads.DisableControlAction(0, 50, true);
                            Pads.DisableControlAction(0, Control.Jump, true);
                            Pads.DisableControlAction(0, Control.SelectWeapon, true);
                            Pads.DisableControlAction(0, Control.Enter, true);

                        }

                        if (this.Trash != null)
                        {

                            // The drop prompt appears only while the prop is still attached to the
                            // carrier and dropping is allowed.
                            if (this.Trash.IsAttachedTo(this.pedUsingBag) && this.CanDrop)
                            {

                                HudHandler.DisplayHelpTextThisFrame("HEIST_HELP_17", false);

                                if (Game.IsControlJustPressed(Control.Context))
                                {

                                    Peds.SetPedStealthMovement(Game.Player.Character, false, "DEFAULT_ACTION");
                                    Peds.SetPedUsingActionMode(Game.Player.Character, false, -1, "DEFAULT_ACTION");

                                    Tasks.LoadDict("ANIM@HEISTS@NARCOTICS@TRASH");
                                    Script.Wait(50);

                                    Tasks.TaskPlayAnim(pedUsingBag, "ANIM@HEISTS@NARCOTICS@TRASH", "drop_side", 4.0f, -4.0f, -1, 10, 0f, false, Tasks.IkControlFlags.None, false);

                                    // Collision is turned on and the prop is unfrozen before
                                    // detaching, so the bag lands with physics.
                                    Entities.SetEntityCollision(this.Trash, true, false);
                                    this.Trash.IsPositionFrozen = false;

                                    // The bag is released only once the drop animation has reached
                                    // time 0.132.
                                    while (Entities.GetEntityAnimCurrentTime(this.pedUsingBag, "ANIM@HEISTS@NARCOTICS@TRASH", "drop_side") < 0.132f)
                                    {

                                        Script.Wait(0);

                                    }

                                    // The weapon is switched to unarmed before it is removed.
                                    // After the removal, CanPickup is true again, so the next
                                    // Update goes back to the pickup path.
                                    Weapons.SetCurrentPedWeapon(this.pedUsingBag, GTA5DEBUG.joaat("WEAPON_UNARMED"), true);
                                    Weapons.RemoveWeaponFromPed(this.pedUsingBag, GTA5DEBUG.joaat("WEAPON_GARBAGEBAG"));
                                    Entities.DetachEntity(this.Trash, true, false);

                                    if (this.TrashBlip != null)
                                    {

                                        this.TrashBlip.Alpha = 255;

                                    }

                                    Peds.ResetPedMovementClipset(this.pedUsingBag, 1f);

                                    while (Entities.GetEntityAnimCurrentTime(this.pedUsingBag, "ANIM@HEISTS@NARCOTICS@TRASH", "drop_side") < 1f)
                                    {

                                        Script.Wait(0);

                                    }

                                    Game.Player.Character.Task.ClearAll();

                                    // Clearing PickedUp here, together with the removed weapon,
                                    // leaves the bag ready to be picked up again.
                                    PickedUp = false;

                                }

                            }

                        }

                    }

                }

            }

        }

        /// <summary>
        /// Does nothing unless PickedUp is set. The throw scene is placed at the given position and
        /// rotation, not at the ped.
        /// </summary>
        public void TriggerTrashThrow(Ped ped, Vector3 pos, Vector3 rot)
        {

            if (PickedUp)
            {

                AnimID2 = Peds.CreateSynchronizedScene(pos, rot);

                Tasks.TaskSynchronizedScene(ped, AnimID2, "ANIM@HEISTS@NARCOTICS@TRASH", "THROW_RANGED_A", 2f, -6.0f, 1 | 4 | 8 | 2048, 64401, 8f, 0);

                // At phase 0.44 the landing sound plays from the prop. The prop is deleted by
                // Dispose only after the scene reaches 1.
                while (Peds.GetSynchronizedScenePhase(this.AnimID2) < 0.44f)
                {

                    Script.Wait(0);

                }

                Audios.PlaySoundFromEntity(-1, "Trash_Bag_Land", this.Trash, "DLC_HEIST_SERIES_A_SOUNDS", true, 0);

                Peds.ResetPedMovementClipset(ped, 1f);

                while (Peds.GetSynchronizedScenePhase(this.AnimID2) < 1f)
                {

                    Script.Wait(0);

                }

                Dispose();

                Game.Player.Character.Task.ClearAll();

            }

        }

        /// <summary>
        /// Each step is guarded by a null or zero check, and each reference is cleared afterwards.
        /// A second call therefore finds nothing to delete and only checks the ped's weapon again.
        /// </summary>
        public void Dispose()
        {

            if (this.TrashBlip != null)
            {

                this.TrashBlip.Delete();

                this.TrashBlip = null;

            }

            if (this.Trash != null)
            {

                this.Trash.Delete();

                this.Trash = null;

            }

            if (this.AnimID != 0)
            {

                // Both handles go through TakeOwnershipOfSynchronizedScene and are then reset to
                // 0, so they are not passed on again.
                Peds.TakeOwnershipOfSynchronizedScene(AnimID);

                this.AnimID = 0;

            }

            if (this.AnimID2 != 0)
            {

                Peds.TakeOwnershipOfSynchronizedScene(AnimID2);

                this.AnimID2 = 0;

            }

            PickedUp = false;

            if (this.pedUsingBag != null)
            {

                // The weapon is taken away only if the recorded ped still has the garbage bag as
                // the current weapon. pedUsingBag itself is kept.
                if (!CanPickup(pedUsingBag))
                {

                    Weapons.SetCurrentPedWeapon(this.pedUsingBag, GTA5DEBUG.joaat("WEAPON_UNARMED"), true);
                    Weapons.RemoveWeaponFromPed(pedUsingBag, GTA5DEBUG.joaat("WEAPON_GARBAGEBAG"));

                }

            }

        }

    }

}
