/*
 * Holds the actors, props, vehicles and cameras for one heist mission, plus helpers that act on
 * them. Guards are kept as StealthPed entries: AddGuardToList builds and appends them, and
 * ClearGuardsList disposes them and empties the list. YetiController watches Gooch for weapon
 * hits, or unarmed hits within 5 units of Yeti, and answers with a ragdoll, a shove, a pain sound
 * and a 25 point health drop. GetDistanceBetweenYeti supplies that range check. GetGoochGear
 * dresses a ped of either of two models in a fixed outfit and mask chosen by gender.
 */
using GTA;
using System.Collections.Generic;
using CruelMasterMC.Common.CMath;
using CruelMasterMC.Common.CEntity;
using CruelMasterMC.Common.CStreaming;
using CruelMasterMC.Common.CVehicle;
using CruelMasterMC.Common.CPed;
using CruelMasterMC.Common.CAudio;
using GTA.Native;
using CruelMasterMC.Common.CWeapon;
using CruelMasterMC.Common.CTask;
using GTA.Math;
using System.Windows.Forms;
using CruelMasterMC.Common.CMisc;
using CruelMasterMC.Common.CDEBUG;

namespace TheGoochGarage.GarageHeist.Missions
{
    public partial class HeistMission104 : Mission
    {
        public Blip missionBlip;
        /// <summary>
        /// YetiController reads Yeti and Gooch and does nothing while either of them is null.
        /// </summary>
        public Ped Vivian, Yeti, Gooch, Cruel, GroupPed01, GroupPed02, GroupPed03;
        public Prop Crate, accessCard;
        public Vehicle PostOpVan, DR1;
        public Camera CutsceneCam,CutsceneCam2;
        /// <summary>
        /// Raw int pointers stored as unsafe fields, so this class only builds with unsafe code
        /// enabled.
        /// </summary>
        public unsafe int* RappelRope,RappelRope2, RappelRope3, RappelRope4;

        /// <summary>
        /// Disposes every non-null guard and then empties the list, so no disposed guard stays
        /// reachable through Guards; an empty list is left untouched.
        /// </summary>
        public unsafe void ClearGuardsList()
        {
            if (Guards.Count > 0)
            {
                foreach(var guard in Guards)
                {
                    // Null entries are skipped rather than disposed, but are still removed by the
                    // Clear below.
                    if (guard != null)
                    {
                        guard.Dispose();
                    }
                }
                Guards.Clear();
            }
        }

        /// <summary>
        /// Builds a StealthPed from the model, position, three perception ranges, the perceptive
        /// flag and the relation group, all passed through unchanged, then appends it so guards
        /// keep the order in which they were added.
        /// </summary>
        public unsafe void AddGuardToList(PedHash pedModel, Vector4 pos, float seeingRange, float hearingRange, float peripheralRange, bool isHighlyPerceptive, int relationGroup)
        {
            StealthPed guard = new StealthPed(pedModel, pos, seeingRange, hearingRange, peripheralRange, isHighlyPerceptive, relationGroup);
            this.Guards.Add(guard);
        }

        /// <summary>
        /// Meant to be called repeatedly: while Yeti is alive it re-applies his ped flags and audio
        /// settings on every call and checks Gooch for a new hit each time.
        /// </summary>
        public unsafe void YetiController()
        {
            if (Yeti != null && Gooch != null)
            {
                if (!Yeti.IsDead)
                {
                    // Reset flags, pain audio, speech and action mode are re-applied on every call
                    // rather than once.
                    Peds.SetPedResetFlag(Yeti, 155, true);
                    Peds.SetPedResetFlag(Yeti, 438, true);
                    Peds.SetPedResetFlag(Yeti, 187, true);
                    Peds.SetPedResetFlag(Yeti, 63, true);
                    Audios.DisablePedPainAudio(Yeti, true);
                    Audios.StopPedSpeaking(Yeti, true);
                    Peds.SetPedUsingActionMode(Yeti, false, -1, 0);
                    // Cleared on each call while Yeti lives, so invincibility set on Gooch
                    // elsewhere does not last during this phase.
                    Gooch.IsInvincible = false;

                    // Triggers on any weapon damage to Gooch, or on unarmed damage only when Yeti
                    // is closer than 5 units, measured with Z included.
                    if (Weapons.HasEntityBeenDamagedByWeapon(Gooch, 0, 1)
                        || (Weapons.HasEntityBeenDamagedByWeapon(Gooch, GTA5DEBUG.joaat("WEAPON_UNARMED"), 0)
                        && GetDistanceBetweenYeti(Yeti, Gooch, true) < 5f))
                    {
                        Entities.IsEntityDead(Gooch, false);
                        float Force = 50f;

                        // Takes two of Yeti's bone positions; the normalised direction from origin
                        // to hand is scaled by Force / 2 = 25 through FtoV.
                        Vector3 handPosition = Peds.GetPedBoneCoords(Yeti, 57005, 0f, 0f, 0f);
                        Vector3 origin = Peds.GetPedBoneCoords(Yeti, 28252, 0f, 0f, 0f);

                        Vector3 forceV = Vector3.Multiply(UnitVector(handPosition - origin), Maths.FtoV(Force / 2f));

                        OutputArgument outImpulseRelPos = new OutputArgument();
                        Weapons.GetPedLastWeaponImpactCoord(Gooch, outImpulseRelPos);

                        // Gooch ragdolls for 2000 ms and is pushed with a fixed force of (300, 0,
                        // 100), whatever Yeti's facing.
                        Peds.SetPedToRagdoll(Gooch, 0, 2000, 2, false, false, false);
                        Entities.ApplyForceToEntity(Gooch, 3, new Vector3(300f, 0f, 100f), new Vector3(0f, 0f, 0f), 0, false, false, true, false, true);
                        Audios.PlayPain(Gooch, (Audios.AudDamageReason)8, 0f, false);

                        // Gooch's last damage entity is cleared once the reaction has run.
                        Entities.ClearEntityLastDamageEntity(Gooch);
                        // Each hit removes 25 health, clamped at zero: 110 becomes 85, while 20
                        // would become -5 and is set to 0.
                        int health = Entities.GetEntityHealth(Gooch);
                        health = health - 25;
                        if (health < 0)
                        {
                            health = 0;
                        }
                        Entities.SetEntityHealth(Gooch, health, 0);
                    }
                }
            }
        }

        /// <summary>
        /// Takes the distance between two entities, dead or alive. useZ is passed straight
        /// through to the distance call.
        /// </summary>
        public unsafe float GetDistanceBetweenYeti(Entity first, Entity second, bool useZ)
        {
            // Living entities are read with GetEntityCoords(…, true) and dead ones with false; the
            // same choice is made for each entity separately.
            Vector3 firstPosition;
            if (!Entities.IsEntityDead(first, false))
            {
                firstPosition = Entities.GetEntityCoords(first, true);
            }
            else
            {
                firstPosition = Entities.GetEntityCoords(first, false);
            }
            Vector3 secondPosition;
            if (!Entities.IsEntityDead(second, false))
            {
                secondPosition = Entities.GetEntityCoords(second, true);
            }
            else
            {
                secondPosition = Entities.GetEntityCoords(second, false);
            }
            // useZ is passed straight through, so with false the height difference is left out of
            // the result.
            return Miscs.GetDistanceBetweenCoords(firstPosition.X, firstPosition.Y, firstPosition.Z, secondPosition.X, secondPosition.Y, secondPosition.Z, useZ);
        }

        /// <summary>
        /// Returns the unit vector of the given vector. For example, (3, 0, 4) has magnitude 5 and becomes
        /// (0.6, 0, 0.8).
        /// </summary>
        private unsafe Vector3 UnitVector(Vector3 vector)
        {
            float length = Maths.VMag(vector);
            // A zero-length vector is returned as (0, 0, 0) instead of dividing by zero.
            if (length != 0f)
            {
                float inverseLength = 1f / length;
                vector = Vector3.Multiply(vector, new Vector3(inverseLength, inverseLength, inverseLength));
            }
            else
            {
                vector.X = 0f;
                vector.Y = 0f;
                vector.Z = 0f;
            }
            return vector;
        }

        /// <summary>
        /// Does nothing for a null ped or for any model other than the two hashes checked;
        /// otherwise it builds a fresh outfit and equips it.
        /// </summary>
        public unsafe void GetGoochGear(Ped NonCutscene)
        {
            if (NonCutscene != null)
            {
                if (NonCutscene.Model == 1885233650 || NonCutscene.Model == -1667301416)
                {
                    PedOutfit outfit = new PedOutfit
                    {
                        Components = new List<PedOutfit.OutfitComponent>(),
                        Props = new List<PedOutfit.OutfitProp>()
                    };

                    // Gender 0 gets one set of drawables and mask 218; any other gender value
                    // takes the else branch with mask 219.
                    if (NonCutscene.Gender == 0)
                    {
                        outfit.Components.Add(new PedOutfit.OutfitComponent { ComponentId = PedOutfit.PedVarComp.Arms, DrawableId = 4, TextureId = 0, PaletteId = 0 });
                        outfit.Components.Add(new PedOutfit.OutfitComponent { ComponentId = PedOutfit.PedVarComp.Legs, DrawableId = 58, TextureId = 13, PaletteId = 0 });
                        outfit.Components.Add(new PedOutfit.OutfitComponent { ComponentId = PedOutfit.PedVarComp.Bags, DrawableId = 0, TextureId = 0, PaletteId = 0 });
                        outfit.Components.Add(new PedOutfit.OutfitComponent { ComponentId = PedOutfit.PedVarComp.Shoes, DrawableId = 17, TextureId = 0, PaletteId = 0 });
                        outfit.Components.Add(new PedOutfit.OutfitComponent { ComponentId = PedOutfit.PedVarComp.Accessory, DrawableId = 0, TextureId = 0, PaletteId = 0 });
                        // Undershirt uses -1 for both drawable and texture, as do the Hat and
                        // Glasses props below.
                        outfit.Components.Add(new PedOutfit.OutfitComponent { ComponentId = PedOutfit.PedVarComp.Undershirt, DrawableId = -1, TextureId = -1, PaletteId = 0 });
                        outfit.Components.Add(new PedOutfit.OutfitComponent { ComponentId = PedOutfit.PedVarComp.Armor, DrawableId = 0, TextureId = 0, PaletteId = 0 });
                        outfit.Components.Add(new PedOutfit.OutfitComponent { ComponentId = PedOutfit.PedVarComp.Decals, DrawableId = 0, TextureId = 0, PaletteId = 0 });
                        outfit.Components.Add(new PedOutfit.OutfitComponent { ComponentId = PedOutfit.PedVarComp.Top, DrawableId = 326, TextureId = 0, PaletteId = 0 });
                        outfit.Props.Add(new PedOutfit.OutfitProp { ComponentId = PedOutfit.PedPropsData.Hat, DrawableId = -1, TextureId = -1 });
                        outfit.Props.Add(new PedOutfit.OutfitProp { ComponentId = PedOutfit.PedPropsData.Glasses, DrawableId = -1, TextureId = -1 });
                        outfit.Props.Add(new PedOutfit.OutfitProp { ComponentId = PedOutfit.PedPropsData.Ear, DrawableId = 0, TextureId = 0 });
                        outfit.Props.Add(new PedOutfit.OutfitProp { ComponentId = PedOutfit.PedPropsData.Unknown, DrawableId = 0, TextureId = 0 });

                        // Equip runs first, then the native call with 0, and the mask is applied
                        // last so nothing after it overrides it.
                        outfit.Equip(NonCutscene);
                        Function.Call(unchecked((Hash)(-3635964867217379578L)), new InputArgument[] { NonCutscene, (InputArgument)0 });
                        PedOutfit.MaskON(NonCutscene, 218, 0);
                    }
                    else
                    {
                        // Same slots as the gender 0 branch, differing only in Arms 1, Legs 60 and
                        // Top 341.
                        outfit.Components.Add(new PedOutfit.OutfitComponent { ComponentId = PedOutfit.PedVarComp.Arms, DrawableId = 1, TextureId = 0, PaletteId = 0 });
                        outfit.Components.Add(new PedOutfit.OutfitComponent { ComponentId = PedOutfit.PedVarComp.Legs, DrawableId = 60, TextureId = 13, PaletteId = 0 });
                        outfit.Components.Add(new PedOutfit.OutfitComponent { ComponentId = PedOutfit.PedVarComp.Bags, DrawableId = 0, TextureId = 0, PaletteId = 0 });
                        outfit.Components.Add(new PedOutfit.OutfitComponent { ComponentId = PedOutfit.PedVarComp.Shoes, DrawableId = 17, TextureId = 0, PaletteId = 0 });
                        outfit.Components.Add(new PedOutfit.OutfitComponent { ComponentId = PedOutfit.PedVarComp.Accessory, DrawableId = 0, TextureId = 0, PaletteId = 0 });
                        outfit.Components.Add(new PedOutfit.OutfitComponent { ComponentId = PedOutfit.PedVarComp.Undershirt, DrawableId = -1, TextureId = -1, PaletteId = 0 });
                        outfit.Components.Add(new PedOutfit.OutfitComponent { ComponentId = PedOutfit.PedVarComp.Armor, DrawableId = 0, TextureId = 0, PaletteId = 0 });
                        outfit.Components.Add(new PedOutfit.OutfitComponent { ComponentId = PedOutfit.PedVarComp.Decals, DrawableId = 0, TextureId = 0, PaletteId = 0 });
                        outfit.Components.Add(new PedOutfit.OutfitComponent { ComponentId = PedOutfit.PedVarComp.Top, DrawableId = 341, TextureId = 0, PaletteId = 0 });
                        outfit.Props.Add(new PedOutfit.OutfitProp { ComponentId = PedOutfit.PedPropsData.Hat, DrawableId = -1, TextureId = -1 });
                        outfit.Props.Add(new PedOutfit.OutfitProp { ComponentId = PedOutfit.PedPropsData.Glasses, DrawableId = -1, TextureId = -1 });
                        outfit.Props.Add(new PedOutfit.OutfitProp { ComponentId = PedOutfit.PedPropsData.Ear, DrawableId = 0, TextureId = 0 });
                        outfit.Props.Add(new PedOutfit.OutfitProp { ComponentId = PedOutfit.PedPropsData.Unknown, DrawableId = 0, TextureId = 0 });

                        outfit.Equip(NonCutscene);
                        Function.Call(unchecked((Hash)(-3635964867217379578L)), new InputArgument[] { NonCutscene, (InputArgument)0 });
                        PedOutfit.MaskON(NonCutscene, 219, 0);
                    }
                }
            }
        }
    }
}
