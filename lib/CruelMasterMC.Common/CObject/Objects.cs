using System.Collections.Generic;
using CruelMasterMC.Common.CEntity;
using CruelMasterMC.Common.CStreaming;
using GTA;
using GTA.Math;
using GTA.Native;

namespace CruelMasterMC.Common.CObject
{
    /// <summary>Objects (props): creating them into lists, deleting lists, sliding and placing them.</summary>
    public static class Objects
    {
        /// <summary>Creates a prop at an exact position and rotation and adds it to the list.</summary>
        public static void CreatePropForList(List<Prop> props, Model model, Vector3 pos, Vector3 rot, bool dynamic = false)
        {
            Streamings.LoadModel(model.Hash);
            int handle = Function.Call<int>(Hash.CREATE_OBJECT_NO_OFFSET, model.Hash, pos.X, pos.Y, pos.Z, false, true, dynamic);
            if (handle == 0)
            {
                return;
            }
            Function.Call(Hash.SET_ENTITY_ROTATION, handle, rot.X, rot.Y, rot.Z, 2, true);
            props.Add(new Prop(handle));
        }

        /// <summary>Deletes every prop of the list and empties it.</summary>
        public static void DeletePropsList(List<Prop> props) => Entities.DeleteList(props);

        /// <summary>Moves the prop one step towards the target at the given speed; true once it has arrived.</summary>
        public static bool SlideObject(Prop prop, Vector3 to, Vector3 speed, bool collision)
            => Function.Call<bool>(Hash.SLIDE_OBJECT, prop.Handle, to.X, to.Y, to.Z, speed.X, speed.Y, speed.Z, collision);

        public static void PlaceObjectOnGroundProperly(Prop prop) => Function.Call<bool>(Hash.PLACE_OBJECT_ON_GROUND_PROPERLY, prop.Handle);
    }
}
