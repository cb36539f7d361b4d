using CruelMasterMC.Common.CStreaming;
using GTA;
using GTA.Math;
using GTA.Native;

namespace CruelMasterMC.Common.CTask
{
    /// <summary>Ped tasks: anims, synchronized scenes, task sequences, patrol routes, rappelling and other scripted tasks.</summary>
    public static class Tasks
    {
        /// <summary>Scripted anim flags (the game's eScriptedAnimFlags values).</summary>
        [System.Flags]
        public enum AnimFlags
        {
            None = 0,
            Loop = 1,
            StopOnLastFrame = 2,
            UpperBodyOnly = 16,
            SecondaryTask = 32,
            AllowPlayerControl = 32,
            AllowExtraFacialAnimations = 256,
            TurnOffCollision = 512,
            WaitForFireEventBeforeBlending = 32768,
            BlendOnUpdateMultiTaskAddOtherTaskWhenBlendDone = 1073741824,
        }

        /// <summary>IK control flags of anim tasks (the game's eIkControlFlags values).</summary>
        [System.Flags]
        public enum IkControlFlags
        {
            None = 0,
            LinkedFacial = 8192,
            All = 16383,
        }

        /// <summary>The rotation-order / priority byte that TASK_PLAY_ANIM_ADVANCED takes after the start phase.</summary>
        public enum P5 : byte
        {
            FullBody = 2,
        }

        /// <summary>How alert a ped on a patrol route is.</summary>
        public enum PatrolAlertState
        {
            PATROL_ALERT_SKEPTIC = 1,
        }

        /// <summary>The mode TASK_USE_MOBILE_PHONE puts the phone in.</summary>
        public enum PhoneMode
        {
            SpeakerAndMicrophone = 2,
        }

        /// <summary>Playback flags of a ped's part in a synchronized scene.</summary>
        [System.Flags]
        public enum SyncScenePlaybackFlags
        {
            NoOffsetAutoBlendOut = 2,
        }

        /// <summary>Synchronized scene flags (the game's eSyncedSceneFlags values).</summary>
        [System.Flags]
        public enum SyncedSceneFlags
        {
            None = 0,
        }

        /// <summary>Requests an anim dictionary and waits until it is loaded.</summary>
        public static void LoadDict(string dict) => Streamings.RequestAnimDict(dict);

        public static void TaskSynchronizedScene(Ped ped, int scene, string animDict, string animName, float blendIn, float blendOut,
            int flags, int ragdollBlockingFlags, float moverBlendDelta, int ikFlags = 0)
            => Function.Call(Hash.TASK_SYNCHRONIZED_SCENE, ped.Handle, scene, animDict, animName, blendIn, blendOut, flags, ragdollBlockingFlags, moverBlendDelta, ikFlags);

        public static void TaskSynchronizedScene(Ped ped, int scene, string animDict, string animName, float blendIn, float blendOut,
            SyncScenePlaybackFlags flags, int ragdollBlockingFlags, float moverBlendDelta, int ikFlags = 0)
            => TaskSynchronizedScene(ped, scene, animDict, animName, blendIn, blendOut, (int)flags, ragdollBlockingFlags, moverBlendDelta, ikFlags);

        /// <summary>Plays an anim from a given position and rotation. A ped handle of 0 records the task into the open sequence.</summary>
        public static void TaskPlayAnimAdvanced(int ped, string animDict, string animName, Vector3 pos, Vector3 rot, float blendIn, float blendOut,
            int duration, AnimFlags flags, float animTime, int rotOrder, IkControlFlags ikFlags)
            => Function.Call(Hash.TASK_PLAY_ANIM_ADVANCED, ped, animDict, animName, pos.X, pos.Y, pos.Z, rot.X, rot.Y, rot.Z,
                blendIn, blendOut, duration, (int)flags, animTime, rotOrder, (int)ikFlags);

        public static void TaskPlayAnimAdvanced(Ped ped, string animDict, string animName, Vector3 pos, Vector3 rot, float blendIn, float blendOut,
            int duration, AnimFlags flags, float animTime, int rotOrder, IkControlFlags ikFlags)
            => TaskPlayAnimAdvanced(ped.Handle, animDict, animName, pos, rot, blendIn, blendOut, duration, flags, animTime, rotOrder, ikFlags);

        /// <summary>Plays an anim. A ped handle of 0 records the task into the open sequence.</summary>
        public static void TaskPlayAnim(int ped, string animDict, string animName, float blendIn, float blendOut, int duration, int flags,
            float startPhase, bool phaseControlled, IkControlFlags ikFlags, bool allowOverrideCloneUpdate = false)
            => Function.Call(Hash.TASK_PLAY_ANIM, ped, animDict, animName, blendIn, blendOut, duration, flags, startPhase, phaseControlled, (int)ikFlags, allowOverrideCloneUpdate);

        public static void TaskPlayAnim(int ped, string animDict, string animName, float blendIn, float blendOut, int duration, AnimFlags flags,
            float startPhase, bool phaseControlled, IkControlFlags ikFlags, bool allowOverrideCloneUpdate = false)
            => TaskPlayAnim(ped, animDict, animName, blendIn, blendOut, duration, (int)flags, startPhase, phaseControlled, ikFlags, allowOverrideCloneUpdate);

        public static void TaskPlayAnim(Ped ped, string animDict, string animName, float blendIn, float blendOut, int duration, int flags,
            float startPhase, bool phaseControlled, IkControlFlags ikFlags, bool allowOverrideCloneUpdate = false)
            => TaskPlayAnim(ped.Handle, animDict, animName, blendIn, blendOut, duration, flags, startPhase, phaseControlled, ikFlags, allowOverrideCloneUpdate);

        /// <summary>The step the ped has reached in its task sequence, -1 when it runs none.</summary>
        public static int GetSequenceProgress(Ped ped) => Function.Call<int>(Hash.GET_SEQUENCE_PROGRESS, ped.Handle);

        /// <summary>The status of a script task on the ped (0 waiting to start, 1 running, 7 finished or not given).</summary>
        public static int GetScriptTaskStatus(Ped ped, Hash taskHash) => Function.Call<int>(Hash.GET_SCRIPT_TASK_STATUS, ped.Handle, Shared.Id(taskHash));

        public static unsafe void OpenSequenceTask(int* sequence) => Function.Call(Hash.OPEN_SEQUENCE_TASK, sequence);

        public static void CloseSequenceTask(int sequence) => Function.Call(Hash.CLOSE_SEQUENCE_TASK, sequence);

        public static void TaskPerformSequence(Ped ped, int sequence) => Function.Call(Hash.TASK_PERFORM_SEQUENCE, ped.Handle, sequence);

        /// <summary>Releases a sequence id; a ped already performing it goes on.</summary>
        public static unsafe void ClearSequenceTask(int* sequence) => Function.Call(Hash.CLEAR_SEQUENCE_TASK, sequence);

        public static void TaskStartScenarioAtPosition(Ped ped, string scenario, Vector3 pos, float heading, int duration, bool sittingScenario, bool teleport)
            => Function.Call(Hash.TASK_START_SCENARIO_AT_POSITION, ped.Handle, scenario, pos.X, pos.Y, pos.Z, heading, duration, sittingScenario, teleport);

        public static void TaskGuardCurrentPosition(Ped ped, float defendRadius, float hearingRadius, bool p3)
            => Function.Call(Hash.TASK_GUARD_CURRENT_POSITION, ped.Handle, defendRadius, hearingRadius, p3);

        public static void TaskPedSlideToCoord(int ped, Vector3 pos, float heading, float speed = 1f)
            => Function.Call(Hash.TASK_PED_SLIDE_TO_COORD, ped, pos.X, pos.Y, pos.Z, heading, speed);

        public static void TaskGoStraightToCoord(int ped, Vector3 pos, float speed, int timeout, float targetHeading, float distanceToSlide)
            => Function.Call(Hash.TASK_GO_STRAIGHT_TO_COORD, ped, pos.X, pos.Y, pos.Z, speed, timeout, targetHeading, distanceToSlide);

        public static void TaskPutPedDirectlyIntoCover(Ped ped, Vector3 pos, int timeout, bool p5, float p6, bool p7, bool p8, int p9, bool p10)
            => Function.Call(Hash.TASK_PUT_PED_DIRECTLY_INTO_COVER, ped.Handle, pos.X, pos.Y, pos.Z, timeout, p5, p6, p7, p8, p9, p10);

        public static void TaskUseMobilePhone(Ped ped, bool usePhone, PhoneMode mode)
            => Function.Call(Hash.TASK_USE_MOBILE_PHONE, ped.Handle, usePhone, (int)mode);

        public static void TaskRappelDownWallUsingClipsetOverride(Ped ped, Vector3 start, Vector3 end, float minZ, int rope, string clipSet, bool p10, float p11)
            => Function.Call(Hash.TASK_RAPPEL_DOWN_WALL_USING_CLIPSET_OVERRIDE, ped.Handle, start.X, start.Y, start.Z, end.X, end.Y, end.Z, minZ, rope, clipSet, p10, p11);

        /// <summary>The stage of the ped's rappel task (above 1 once it is on the wall, 4 at the bottom).</summary>
        public static int GetTaskRappelDownWallState(Ped ped) => Function.Call<int>(Hash.GET_TASK_RAPPEL_DOWN_WALL_STATE, ped.Handle);

        public static void OpenPatrolRoute(string route) => Function.Call(Hash.OPEN_PATROL_ROUTE, route);

        public static void AddPatrolRouteNode(int node, string scenario, Vector3 pos, Vector3 lookAt, int duration)
            => Function.Call(Hash.ADD_PATROL_ROUTE_NODE, node, scenario, pos.X, pos.Y, pos.Z, lookAt.X, lookAt.Y, lookAt.Z, duration);

        public static void AddPatrolRouteLink(int node1, int node2) => Function.Call(Hash.ADD_PATROL_ROUTE_LINK, node1, node2);

        public static void ClosePatrolRoute() => Function.Call(Hash.CLOSE_PATROL_ROUTE);

        public static void CreatePatrolRoute() => Function.Call(Hash.CREATE_PATROL_ROUTE);

        public static void DeletePatrolRoute(string route) => Function.Call(Hash.DELETE_PATROL_ROUTE, route);

        public static void TaskPatrol(Ped ped, string route, PatrolAlertState alertState, bool canChatToPeds, bool useHeadLookAt)
            => Function.Call(Hash.TASK_PATROL, ped.Handle, route, (int)alertState, canChatToPeds, useHeadLookAt);
    }
}
