using GTA.Math;
using GTA.Native;

namespace CruelMasterMC.Common.CPhysics
{
    /// <summary>Ropes. A rope is held as an int* whose value is the rope's handle (callers cast it back with (int) for the natives that take the handle).</summary>
    public static unsafe class Physics
    {
        public static void RopeLoadTextures() => Function.Call(Hash.ROPE_LOAD_TEXTURES);

        public static bool RopeAreTexturesLoaded() => Function.Call<bool>(Hash.ROPE_ARE_TEXTURES_LOADED);

        public static void RopeUnloadTextures() => Function.Call(Hash.ROPE_UNLOAD_TEXTURES);

        /// <summary>Creates a rope; the result's value is the rope's handle (null when none was made).</summary>
        public static int* AddRope(Vector3 pos, Vector3 rot, float maxLength, int ropeType, float initLength, float minLength, float lengthChangeRate,
            bool onlyPPU, bool collisionOn, bool lockFromFront, float timeMultiplier, bool breakable, string ropeName)
            => (int*)Function.Call<int>(Hash.ADD_ROPE, pos.X, pos.Y, pos.Z, rot.X, rot.Y, rot.Z, maxLength, ropeType, initLength, minLength,
                lengthChangeRate, onlyPPU, collisionOn, lockFromFront, timeMultiplier, breakable, ropeName);

        public static bool DoesRopeExist(int* rope)
        {
            int handle = (int)rope;
            return Function.Call<bool>(Hash.DOES_ROPE_EXIST, &handle);
        }

        public static void RopeDrawEnabled(int* rope, bool toggle)
        {
            int handle = (int)rope;
            Function.Call(Hash.ROPE_DRAW_ENABLED, &handle, toggle);
        }

        public static void DeleteRope(int* rope)
        {
            int handle = (int)rope;
            Function.Call(Hash.DELETE_ROPE, &handle);
        }

        public static int GetRopeVertexCount(int rope) => Function.Call<int>(Hash.GET_ROPE_VERTEX_COUNT, rope);

        public static void PinRopeVertex(int rope, int vertex, Vector3 pos) => Function.Call(Hash.PIN_ROPE_VERTEX, rope, vertex, pos.X, pos.Y, pos.Z);

        public static void RopeSetUpdateOrder(int rope, int order) => Function.Call(Hash.ROPE_SET_UPDATE_ORDER, rope, order);
    }
}
