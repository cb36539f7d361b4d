using GTA;
using GTA.Math;
using GTA.Native;

namespace CruelMasterMC.Common.CCamera
{
    /// <summary>Script cameras (creation, placement, interpolation, animation, shakes) and the gameplay camera.</summary>
    public static class Cameras
    {
        /// <summary>Flags of PLAY_CAM_ANIM.</summary>
        public enum CamAnimationFlags
        {
            Default = 0,
            UseDefaultBlend = 1,
        }

        /// <summary>Interpolation curves of SET_CAM_ACTIVE_WITH_INTERP (the game's camera graph types).</summary>
        public enum CamGraphType
        {
            Linear = 0,
            GRAPH_TYPE_SINUSOIDAL = 1,
            EaseInEaseOut = 1,
            EaseBoth = 1,
            GRAPH_TYPE_DECEL = 3,
            Slow = 6,
            VerySlowInSlowOut = 9,
            EaseOut = 13,
            QuadraticEaseInOut = 16,
            bell_shaped = 26,
        }

        /// <summary>Last argument of RENDER_SCRIPT_CAMS.</summary>
        public enum RenderingOptionFlag
        {
            None = 0,
        }

        public static Camera CreateCam(string camName, bool active) => new Camera(Function.Call<int>(Hash.CREATE_CAM, camName, active));

        public static Camera CreateCamWithParams(string camName, Vector3 pos, Vector3 rot, float fov, bool active, int rotationOrder)
            => new Camera(Function.Call<int>(Hash.CREATE_CAM_WITH_PARAMS, camName, pos.X, pos.Y, pos.Z, rot.X, rot.Y, rot.Z, fov, active, rotationOrder));

        /// <summary>A plain scripted camera, not active yet; place it with SetCutsceneCam or SetCutsceneCamAttach.</summary>
        public static Camera CreateCutsceneCam() => CreateCam("DEFAULT_SCRIPTED_CAMERA", false);

        /// <summary>Places the camera at a position and rotation with a field of view, optionally shaking, and makes it the active camera.</summary>
        public static void SetCutsceneCam(Camera cam, Vector3 pos, Vector3 rot, float fov, CameraShake shake = default(CameraShake), float shakeAmplitude = 0f)
        {
            Function.Call(Hash.SET_CAM_COORD, cam.Handle, pos.X, pos.Y, pos.Z);
            Function.Call(Hash.SET_CAM_ROT, cam.Handle, rot.X, rot.Y, rot.Z, 2);
            Function.Call(Hash.SET_CAM_FOV, cam.Handle, fov);
            Shake(cam, shake, shakeAmplitude);
            Function.Call(Hash.SET_CAM_ACTIVE, cam.Handle, true);
        }

        /// <summary>
        /// Attaches the camera to one entity at an offset and points it at another (at an offset from it), with a field of view
        /// and optionally a shake, and makes it the active camera.
        /// </summary>
        public static void SetCutsceneCamAttach(Camera cam, Entity attachTo, Entity pointAt, Vector3 attachOffset, Vector3 pointOffset,
            bool relativeOffset = true, bool relativePoint = true, float fov = 50f, CameraShake shake = default(CameraShake), float shakeAmplitude = 0f)
        {
            Function.Call(Hash.ATTACH_CAM_TO_ENTITY, cam.Handle, attachTo.Handle, attachOffset.X, attachOffset.Y, attachOffset.Z, relativeOffset);
            Function.Call(Hash.POINT_CAM_AT_ENTITY, cam.Handle, pointAt.Handle, pointOffset.X, pointOffset.Y, pointOffset.Z, relativePoint);
            Function.Call(Hash.SET_CAM_FOV, cam.Handle, fov);
            Shake(cam, shake, shakeAmplitude);
            Function.Call(Hash.SET_CAM_ACTIVE, cam.Handle, true);
        }

        private static void Shake(Camera cam, CameraShake shake, float amplitude)
        {
            if (amplitude <= 0f)
                return;
            string name;
            switch (shake.ToString())
            {
                case "Hand": name = "HAND_SHAKE"; break;
                case "SmallExplosion": name = "SMALL_EXPLOSION_SHAKE"; break;
                case "MediumExplosion": name = "MEDIUM_EXPLOSION_SHAKE"; break;
                case "LargeExplosion": name = "LARGE_EXPLOSION_SHAKE"; break;
                case "Jolt": name = "JOLT_SHAKE"; break;
                case "Vibrate": name = "VIBRATE_SHAKE"; break;
                case "RoadVibration": name = "ROAD_VIBRATION_SHAKE"; break;
                case "Drunk": name = "DRUNK_SHAKE"; break;
                case "SkyDiving": name = "SKY_DIVING_SHAKE"; break;
                case "FamilyDrugTrip": name = "FAMILY5_DRUG_TRIP_SHAKE"; break;
                case "DeathFail": name = "DEATH_FAIL_IN_EFFECT_SHAKE"; break;
                default: return;
            }
            ShakeCam(cam, name, amplitude);
        }

        public static void ShakeCam(Camera cam, string shakeName, float amplitude) => Function.Call(Hash.SHAKE_CAM, cam.Handle, shakeName, amplitude);

        public static bool IsCamShaking(Camera cam) => Function.Call<bool>(Hash.IS_CAM_SHAKING, cam.Handle);

        /// <summary>Moves from camera <paramref name="camFrom"/> to <paramref name="camTo"/> over <paramref name="duration"/> ms.</summary>
        public static void SetCamActiveWithInterp(Camera camTo, Camera camFrom, int duration, CamGraphType easeLocation = CamGraphType.Linear, CamGraphType easeRotation = CamGraphType.Linear)
            => Function.Call(Hash.SET_CAM_ACTIVE_WITH_INTERP, camTo.Handle, camFrom.Handle, duration, (int)easeLocation, (int)easeRotation);

        public static bool IsCamInterpolating(Camera cam) => Function.Call<bool>(Hash.IS_CAM_INTERPOLATING, cam.Handle);

        /// <summary>Turns rendering through script cameras on or off, optionally easing between them and the gameplay camera.</summary>
        public static void RenderScriptCams(bool render, bool ease = false, int easeTime = 3000, bool p3 = true, bool p4 = false, RenderingOptionFlag flags = RenderingOptionFlag.None)
            => Function.Call(Hash.RENDER_SCRIPT_CAMS, render, ease, easeTime, p3, p4, (int)flags);

        public static void PlaySynchronizedCamAnim(Camera cam, int scene, string animName, string animDict)
            => Function.Call(Hash.PLAY_SYNCHRONIZED_CAM_ANIM, cam.Handle, scene, animName, animDict);

        public static void PlayCamAnim(Camera cam, string animName, string animDict, Vector3 pos, Vector3 rot, CamAnimationFlags flags, int rotationOrder)
            => Function.Call(Hash.PLAY_CAM_ANIM, cam.Handle, animName, animDict, pos.X, pos.Y, pos.Z, rot.X, rot.Y, rot.Z, (int)flags, rotationOrder);

        public static void AttachCamToEntity(Camera cam, Entity entity, Vector3 offset, bool relative)
            => Function.Call(Hash.ATTACH_CAM_TO_ENTITY, cam.Handle, entity.Handle, offset.X, offset.Y, offset.Z, relative);

        public static void SetCamRot(Camera cam, Vector3 rot, int rotationOrder) => Function.Call(Hash.SET_CAM_ROT, cam.Handle, rot.X, rot.Y, rot.Z, rotationOrder);

        /// <summary>Waits <paramref name="ms"/> ms of game time while a cutscene camera shows: HUD hidden and player input off each frame.</summary>
        public static void CutsceneWait(int ms)
        {
            int end = Game.GameTime + ms;
            do
            {
                Function.Call(Hash.HIDE_HUD_AND_RADAR_THIS_FRAME);
                Function.Call(Hash.DISABLE_ALL_CONTROL_ACTIONS, 0);
                Script.Wait(0);
            }
            while (Game.GameTime < end);
        }

        /// <summary>Puts the gameplay camera back behind the player.</summary>
        public static void ResetGamplayCam()
        {
            Function.Call(Hash.SET_GAMEPLAY_CAM_RELATIVE_HEADING, 0f);
            Function.Call(Hash.SET_GAMEPLAY_CAM_RELATIVE_PITCH, 0f, 1f);
        }

        public static void SetGameplayCamRelativeHeading(float heading) => Function.Call(Hash.SET_GAMEPLAY_CAM_RELATIVE_HEADING, heading);

        public static void SetGameplayCamRelativePitch(float pitch, float scalingFactor) => Function.Call(Hash.SET_GAMEPLAY_CAM_RELATIVE_PITCH, pitch, scalingFactor);

        public static Vector3 GetFinalRenderedCamRot(int rotationOrder) => Function.Call<Vector3>(Hash.GET_FINAL_RENDERED_CAM_ROT, rotationOrder);

        /// <summary>Sets the on-foot camera view mode (0 third person near ... 4 first person).</summary>
        public static void SetFollowPedCamViewNode(int viewMode) => Function.Call(Hash.SET_FOLLOW_PED_CAM_VIEW_MODE, viewMode);

        public static int GetCamViewNodeForContext(int context) => Function.Call<int>(Hash.GET_CAM_VIEW_MODE_FOR_CONTEXT, context);

        public static void SetPedCamViewNodeForContext(int context, int viewMode) => Function.Call(Hash.SET_CAM_VIEW_MODE_FOR_CONTEXT, context, viewMode);
    }
}
