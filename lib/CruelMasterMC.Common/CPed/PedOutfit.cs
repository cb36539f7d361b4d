using System.Collections.Generic;
using GTA;
using GTA.Native;

namespace CruelMasterMC.Common.CPed
{
    /// <summary>
    /// An outfit (component and prop variations) that can be put on a ped, plus a static store of the
    /// player's own face and outfit so mission gear can be taken off again (GET_FACE / GET_OUTFIT, then
    /// MaskOFF / OutfitOFF).
    /// </summary>
    public class PedOutfit
    {
        /// <summary>Ped component slots (0..11); the single-player and online names of a slot share its number.</summary>
        public enum PedVarComp
        {
            Head = 0,
            Mask = 1,
            Hair = 2,
            TORSO = 3,
            Arms = 3,
            LEGS = 4,
            Legs = 4,
            BAG = 5,
            Bags = 5,
            HAT = 6,
            Shoes = 6,
            ACCESSORIES = 7,
            Accessory = 7,
            UNDERSHIRT = 8,
            Undershirt = 8,
            NECK_ACCESSORY = 9,
            Armor = 9,
            DECALS = 10,
            Decals = 10,
            TORSO2 = 11,
            Top = 11
        }

        /// <summary>Ped prop anchors.</summary>
        public enum PedPropsData
        {
            HAT = 0,
            Hat = 0,
            GLASSES = 1,
            Glasses = 1,
            EARS = 2,
            Ear = 2,
            Unknown = 3,
            WATCH = 6
        }

        public class OutfitComponent
        {
            public PedVarComp ComponentId { get; set; }
            public int DrawableId { get; set; }
            public int TextureId { get; set; }
            public int PaletteId { get; set; }
        }

        /// <summary>A prop; DrawableId -1 means no prop on that anchor.</summary>
        public class OutfitProp
        {
            public PedPropsData ComponentId { get; set; }
            public int DrawableId { get; set; }
            public int TextureId { get; set; }
        }

        public List<OutfitComponent> Components { get; set; } = new List<OutfitComponent>();
        public List<OutfitProp> Props { get; set; } = new List<OutfitProp>();

        /// <summary>Puts every component and prop of the outfit on the ped.</summary>
        public void Equip(Ped ped)
        {
            if (ped == null)
                return;
            foreach (OutfitComponent c in Components)
                Function.Call(Hash.SET_PED_COMPONENT_VARIATION, ped, (int)c.ComponentId, c.DrawableId, c.TextureId, c.PaletteId);
            foreach (OutfitProp p in Props)
            {
                if (p.DrawableId < 0)
                    Function.Call(Hash.CLEAR_PED_PROP, ped, (int)p.ComponentId, 0);
                else
                    Function.Call(Hash.SET_PED_PROP_INDEX, ped, (int)p.ComponentId, p.DrawableId, p.TextureId, true);
            }
        }

        #region Grabbed face and outfit
        static readonly PedVarComp[] FaceSlots = { PedVarComp.Head, PedVarComp.Mask, PedVarComp.Hair };
        static readonly PedPropsData[] PropSlots = { PedPropsData.HAT, PedPropsData.GLASSES, PedPropsData.EARS, PedPropsData.Unknown, PedPropsData.WATCH };

        static PedOutfit grabbedFace, grabbedOutfit;
        // GET_PED_HEAD_BLEND_DATA fills ten 8-byte fields: six ids, three mix floats, isParent.
        static readonly long[] headBlend = new long[10];
        static bool headBlendGrabbed;

        /// <summary>True once GET_FACE has stored the ped's face; MaskOFF puts it back.</summary>
        public static bool FaceGrabbed { get; private set; }

        /// <summary>True once GET_OUTFIT has stored the ped's outfit; OutfitOFF puts it back.</summary>
        public static bool OutfitGrabbed { get; private set; }

        /// <summary>Empties the stored face (head blend data included).</summary>
        public static void InitHeadBlendData()
        {
            for (int i = 0; i < headBlend.Length; i++)
                headBlend[i] = 0;
            headBlendGrabbed = false;
            grabbedFace = null;
            FaceGrabbed = false;
        }

        /// <summary>Empties the stored outfit.</summary>
        public static void InitExtensionListGet()
        {
            grabbedOutfit = null;
            OutfitGrabbed = false;
        }

        /// <summary>Stores the ped's face: head blend data and the head, mask and hair slots.</summary>
        public static unsafe void GET_FACE(Ped ped)
        {
            if (ped == null || !ped.Exists())
                return;
            fixed (long* data = headBlend)
                headBlendGrabbed = Function.Call<bool>(Hash.GET_PED_HEAD_BLEND_DATA, ped, (void*)data);
            grabbedFace = new PedOutfit();
            foreach (PedVarComp slot in FaceSlots)
                grabbedFace.Components.Add(GrabComponent(ped, slot));
            FaceGrabbed = true;
        }

        /// <summary>Stores every component slot and prop the ped wears.</summary>
        public static void GET_OUTFIT(Ped ped)
        {
            if (ped == null || !ped.Exists())
                return;
            grabbedOutfit = new PedOutfit();
            for (int slot = 0; slot <= 11; slot++)
                grabbedOutfit.Components.Add(GrabComponent(ped, (PedVarComp)slot));
            foreach (PedPropsData anchor in PropSlots)
            {
                grabbedOutfit.Props.Add(new OutfitProp
                {
                    ComponentId = anchor,
                    DrawableId = Function.Call<int>(Hash.GET_PED_PROP_INDEX, ped, (int)anchor),
                    TextureId = Function.Call<int>(Hash.GET_PED_PROP_TEXTURE_INDEX, ped, (int)anchor)
                });
            }
            OutfitGrabbed = true;
        }

        static OutfitComponent GrabComponent(Ped ped, PedVarComp slot) => new OutfitComponent
        {
            ComponentId = slot,
            DrawableId = Function.Call<int>(Hash.GET_PED_DRAWABLE_VARIATION, ped, (int)slot),
            TextureId = Function.Call<int>(Hash.GET_PED_TEXTURE_VARIATION, ped, (int)slot),
            PaletteId = Function.Call<int>(Hash.GET_PED_PALETTE_VARIATION, ped, (int)slot)
        };

        /// <summary>Puts a mask (slot 1) on the ped.</summary>
        public static void MaskON(Ped ped, int drawable, int texture)
            => Function.Call(Hash.SET_PED_COMPONENT_VARIATION, ped, (int)PedVarComp.Mask, drawable, texture, 0);

        /// <summary>Takes the mask off by putting back the face stored by GET_FACE.</summary>
        public static unsafe void MaskOFF(Ped ped)
        {
            if (ped == null || !FaceGrabbed)
                return;
            if (headBlendGrabbed)
            {
                fixed (long* d = headBlend)
                {
                    Function.Call(Hash.SET_PED_HEAD_BLEND_DATA, ped, (int)d[0], (int)d[1], (int)d[2], (int)d[3], (int)d[4], (int)d[5],
                        *(float*)&d[6], *(float*)&d[7], *(float*)&d[8], d[9] != 0);
                }
            }
            grabbedFace.Equip(ped);
            FaceGrabbed = false;
        }

        /// <summary>Takes mission clothes off by putting back the outfit stored by GET_OUTFIT.</summary>
        public static void OutfitOFF(Ped ped)
        {
            if (ped == null || !OutfitGrabbed)
                return;
            grabbedOutfit.Equip(ped);
            OutfitGrabbed = false;
        }

        public static void GetPedDuffelBagOff(Ped ped) => Peds.GetPedDuffelBagOff(ped);
        #endregion
    }
}
