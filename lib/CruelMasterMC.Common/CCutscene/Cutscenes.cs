using GTA.Math;
using GTA.Native;

namespace CruelMasterMC.Common.CCutscene
{
    /// <summary>The game's authored cutscenes: state queries and settings of the cutscene that is playing.</summary>
    public static class Cutscenes
    {
        /// <summary>Option flags of REGISTER_ENTITY_FOR_CUTSCENE.</summary>
        [System.Flags]
        public enum CutsceneEntityOptionFlag
        {
            DisableMovementAndCollisionOnCreation = 32,
        }

        /// <summary>How REGISTER_ENTITY_FOR_CUTSCENE uses the entity given for a cutscene slot.</summary>
        public enum CutsceneUsage
        {
            /// <summary>The given script entity plays the slot.</summary>
            SetCutsceneEntity = 0,
            OTHER = 1,
            OTHER2 = 2,
            /// <summary>The slot is left out (no entity plays it).</summary>
            OTHER3 = 3,
        }

        /// <summary>Moves the loaded cutscene to an origin and rotation (called each frame while it plays). The game holds one
        /// cutscene at a time, so the native needs no name: <paramref name="cutsceneName"/> only says which one the caller means.</summary>
        public static void SetCutsceneOriginAndRotation(string cutsceneName, Vector3 pos, Vector3 rot)
            => Function.Call(Hash.SET_CUTSCENE_ORIGIN_AND_ORIENTATION, pos.X, pos.Y, pos.Z, rot.X, rot.Y, rot.Z, 0);

        public static bool HasCutsceneFinished() => Function.Call<bool>(Hash.HAS_CUTSCENE_FINISHED);

        /// <summary>Time in ms since the playing cutscene started.</summary>
        public static int GetCutsceneTime() => Function.Call<int>(Hash.GET_CUTSCENE_TIME);

        public static bool IsCutscenePlaying() => Function.Call<bool>(Hash.IS_CUTSCENE_PLAYING);

        public static void SetCutsceneCanBeSkipped(bool toggle) => Function.Call(Hash.SET_CUTSCENE_CAN_BE_SKIPPED, toggle);

        public static void StopCutsceneAudio() => Function.Call(Hash.STOP_CUTSCENE_AUDIO);
    }
}
