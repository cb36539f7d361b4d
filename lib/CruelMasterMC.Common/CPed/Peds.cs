/*
 * Wraps the game's ped natives as one-line calls and adds enums that name the int ids those
 * natives take; several enum members share one value, so one id can go by more than one name. The
 * mission-list helpers work on a List<Ped> the caller owns: CreatePedForList adds peds,
 * BlipPedsList marks the living ones, CheckPedsList prunes through Entities.CheckList, and
 * DeletePedsList removes everything and empties the list. RequestClipSet and SetPedClipSet hold
 * the calling script in a Script.Wait(0) loop until the clip set loads, so they belong in a script
 * tick. The class itself keeps no state.
 */
using System.Collections.Generic;
using CruelMasterMC.Common.CEntity;
using CruelMasterMC.Common.CMath;
using GTA;
using GTA.Math;
using GTA.Native;

namespace CruelMasterMC.Common.CPed
{
    /// <summary>Ped helpers: wrappers over the game's ped natives, plus list helpers for mission peds.</summary>
    public static class Peds
    {
        public enum CombatAbilityLevel
        {
            /// <summary>
            /// This is the only named level; SetPedCombatAbility sends it to the native as the int
            /// 2.
            /// </summary>
            Professional = 2
        }

        /// <summary>Combat attributes (SET_PED_COMBAT_ATTRIBUTES ids); the same attribute is named in two styles.</summary>
        public enum CombatAttributes
        {
            /// <summary>
            /// SetPedCombatAttributes casts the member to int. Paired names such as CanUseVehicles
            /// and BF_CanUseVehicles are the same value, so either one sets the same attribute.
            /// </summary>
            UseCover = 0,
            CanUseVehicles = 1,
            BF_CanUseVehicles = 1,
            CanDoDrivebys = 2,
            BF_CanDoDrivebys = 2,
            CanLeaveVehicle = 3,
            AlwaysFight = 5,
            CA_ALWAYS_FIGHT = 5,
            CA_PLAY_REACTION_ANIMS = 8,
            CA_IS_A_GUARD = 10,
            BF_CanChaseTargetOnFoot = 21,
            CA_PERFECT_ACCURACY = 27,
            CanCommandeerVehicles = 41,
            CanFightArmedPedsWhenNotArmed = 46,
            BF_CanFightArmedPedsWhenNotArmed = 46,
            AlwaysEquipBestWeapon = 54,
            DisableAimAtAi = 56,
            DisableChasingEnemies = 100,
            DisableCombatAudio = 101,
            DisablePursuitAgainstPlayer = 102,
            DisplaceWhileInCombat = 103,
            ReturnToHomeAfterCombatComplete = 104,
            UseCoverAgainstPlayersThreats = 105,
            UseCoverInsteadOfRetreatingIfInjured = 106
        }

        /// <summary>SET_PED_COMBAT_MOVEMENT values.</summary>
        public enum CombatMovements
        {
            /// <summary>
            /// SetPedCombatMovement takes a plain int rather than this enum, so callers cast these
            /// members themselves; value 2 has no name here.
            /// </summary>
            Stationary = 0,
            Defensive = 1,
            WillRetreat = 3
        }

        /// <summary>SET_PED_TARGET_LOSS_RESPONSE values.</summary>
        public enum CombatTargetLossRespoonseFlags
        {
            /// <summary>
            /// Both names are 2, so picking either one sends the same response.
            /// </summary>
            SEARCH_IN_AREA = 2,
            SearchForTargetInDefensiveAreaFirst = 2
        }

        /// <summary>On-foot exit state passed to FORCE_PED_MOTION_STATE.</summary>
        public enum ExitStates
        {
            /// <summary>
            /// None, DoNothing and NoExit are all 0, which is the default exitState of
            /// ForcePedMotionState.
            /// </summary>
            None = 0,
            DoNothing = 0,
            NoExit = 0,
            MaintainCurStateAndDuration = 1
        }

        /// <summary>SET_PED_FLEE_ATTRIBUTES bits.</summary>
        public enum FleeAttributes
        {
            /// <summary>
            /// These are single bits (2048 is bit 11, and 1 &lt;&lt; 20 is 1048576). An ORed
            /// combination survives the cast to int in SetPedFleeAttributes, so several attributes
            /// can be set in one call.
            /// </summary>
            DisableCombatGetOutVehicle = 2048,
            DisableNonFlee = 1 << 20
        }

        /// <summary>Motion state hashes for FORCE_PED_MOTION_STATE (the game's are joaat("motionstate_...")).</summary>
        public enum MotionStates
        {
            /// <summary>
            /// Hashes above 0x7FFFFFFF do not fit a signed int, so unchecked((int)...) keeps the
            /// same bits as a negative value. Walk, MotionState_Walk, MS_ON_FOOT_WALK and WalkLoco
            /// all share this one hash.
            /// </summary>
            Walk = unchecked((int)0xD827C3DB),
            MotionState_Walk = unchecked((int)0xD827C3DB),
            MS_ON_FOOT_WALK = unchecked((int)0xD827C3DB),
            WalkLoco = unchecked((int)0xD827C3DB),
            motion_ped_run = unchecked((int)0xFFF7E7A4),
            OnFoot_Idle = unchecked((int)0x9072A713),
            Default = unchecked((int)0x9072A713),
            /// <summary>
            /// Hashes at or below 0x7FFFFFFF, like this one, fit an int without the unchecked cast.
            /// </summary>
            IdleStealthUnarmed = 0x422D7A25,
            MOVE_M_BAG = 0x34108A47,
            IdleGestureMale01 = unchecked((int)0x9381EEE0),
            EXIT_TO_WALK_SHALLOW_WATER = 0x10C4D4A1,
            ddd_onfire_stop_dropped = unchecked((int)0xB6C62358)
        }

        /// <summary>SET_PED_CONFIG_FLAG ids; the same flag is named in several styles.</summary>
        public enum PedConfigFlags
        {
            /// <summary>
            /// Some flags share an id (32 and 294 each have two names); SetPedConfigFlag casts the
            /// member to int.
            /// </summary>
            NoCriticalHits = 2,
            PCF_WillFlyThroughWindscreen = 32,
            PED_FLAG_CAN_FLY_THRU_WINDSCREEN = 32,
            DisableLockonToRandomPeds = 44,
            RemoveDeadExtraFarAway = 137,
            DisableHurt = 166,
            DisableExplosionReactions = 208,
            DisablePanicInVehicle = 229,
            DisableShockingEvents = 294,
            SupressShockingEvents = 294,
            BlockAttackScriptEvents = 500,
            BlockWeaponReactionsUnlessDead = 501,
            CFGF_ALLOW_HURT_COMBAT_FOR_AI_PEDS = 502,
            CPED_CONFIG_FLAG_LawRequiresAtLeastOnePistol = 503,
            CowerInsteadOfFlee = 504,
            DisableAmbientMeleeMoves = 505,
            DisableHomingMissileLockon = 506,
            DisablePedAvoidance = 507,
            DisableShockingDrivingOnPavementEvents = 508,
            ForceOutOfVehicleEarlyOnEntryInterruption = 509,
            GetOutBurningVehicle = 510
        }

        /// <summary>
        /// Only None (0) is named. SetRagdollBlockingFlags takes a plain int, so this member has to
        /// be cast by the caller.
        /// </summary>
        public enum RagdollBlockingFlagsMask
        {
            None = 0
        }

        /// <summary>SET_RELATIONSHIP_BETWEEN_GROUPS values.</summary>
        public enum RelationshipTypes
        {
            /// <summary>
            /// Hate and HATE are both 5. SetRelationshipBetweenGroups casts the chosen member to
            /// int.
            /// </summary>
            Like = 2,
            Neutral = 3,
            Hate = 5,
            HATE = 5,
            Pedestrians = 255
        }

        #region Mission ped lists
        /// <summary>Creates a ped at pos (H is the heading) and adds it to the list.</summary>
        public static void CreatePedForList(List<Ped> list, PedHash model, Vector4 pos)
        {
            // The Vector4 is split: X, Y and Z become the position and H becomes the heading. A
            // null result is never added, so the list holds only peds that were created.
            Ped ped = World.CreatePed(model, new Vector3(pos.X, pos.Y, pos.Z), pos.H);
            if (ped != null)
                list.Add(ped);
        }

        /// <summary>Gives every living ped of the list a blip (or updates the one it has).</summary>
        public static void BlipPedsList(List<Ped> list, int sprite, BlipColor color, string name)
        {
            // Null, removed and dead peds are skipped, so a ped that died keeps whatever blip it
            // already had.
            foreach (Ped ped in list)
            {
                if (ped == null || !ped.Exists() || ped.IsDead)
                    continue;
                // Reusing the attached blip means repeated calls update one blip per ped rather
                // than stacking new ones; a blip is added only when none is attached.
                Blip blip = ped.AttachedBlip ?? ped.AddBlip();
                if (blip == null)
                    continue;
                // The int sprite is cast to BlipSprite without any check, so the caller's number
                // goes straight through.
                blip.Sprite = (BlipSprite)sprite;
                blip.Color = color;
                blip.Name = name;
            }
        }

        /// <summary>Drops dead or removed peds from the list; dead ones lose their blip and are released to the game.</summary>
        public static void CheckPedsList(List<Ped> list) => Entities.CheckList(list);

        /// <summary>Deletes every ped of the list with its blip, then empties the list.</summary>
        public static void DeletePedsList(List<Ped> list)
        {
            // Null or removed entries are skipped here, but the Clear at the end still drops them
            // from the list.
            foreach (Ped ped in list)
            {
                if (ped == null || !ped.Exists())
                    continue;
                // The blip is deleted first, while AttachedBlip can still be read from the live
                // ped.
                ped.AttachedBlip?.Delete();
                ped.Delete();
            }
            // Clearing after the loop, rather than removing entries inside it, keeps the list
            // unchanged while foreach walks it.
            list.Clear();
        }
        #endregion

        #region Synchronized scenes
        /// <summary>
        /// The trailing 2 is the rotation order, the same as the rotOrder default of the offset
        /// helpers below. The returned int is the scene id that the phase, loop and ownership calls
        /// take.
        /// </summary>
        public static int CreateSynchronizedScene(Vector3 pos, Vector3 rot)
            => Function.Call<int>(Hash.CREATE_SYNCHRONIZED_SCENE, pos.X, pos.Y, pos.Z, rot.X, rot.Y, rot.Z, 2);

        public static float GetSynchronizedScenePhase(int scene) => Function.Call<float>(Hash.GET_SYNCHRONIZED_SCENE_PHASE, scene);

        public static void SetSynchronizedScenePhase(int scene, float phase) => Function.Call(Hash.SET_SYNCHRONIZED_SCENE_PHASE, scene, phase);

        public static void SetSynchronizedSceneLooped(int scene, bool looped) => Function.Call(Hash.SET_SYNCHRONIZED_SCENE_LOOPED, scene, looped);

        public static void TakeOwnershipOfSynchronizedScene(int scene) => Function.Call(Hash.TAKE_OWNERSHIP_OF_SYNCHRONIZED_SCENE, scene);

        /// <summary>
        /// Gives the clip's starting position when the clip is played from origin pos and rotation
        /// rot at the given phase, where 0 is the start of the clip.
        /// </summary>
        public static Vector3 GetAnimInitialOffsetPosition(string dict, string clip, Vector3 pos, Vector3 rot, float phase = 0f, int rotOrder = 2)
            => Function.Call<Vector3>(Hash.GET_ANIM_INITIAL_OFFSET_POSITION, dict, clip, pos.X, pos.Y, pos.Z, rot.X, rot.Y, rot.Z, phase, rotOrder);

        public static Vector3 GetAnimInitialOffsetRotation(string dict, string clip, Vector3 pos, Vector3 rot, float phase = 0f, int rotOrder = 2)
            => Function.Call<Vector3>(Hash.GET_ANIM_INITIAL_OFFSET_ROTATION, dict, clip, pos.X, pos.Y, pos.Z, rot.X, rot.Y, rot.Z, phase, rotOrder);
        #endregion

        #region Relationships and groups
        /// <summary>
        /// The new group's hash is written into the OutputArgument; read it with GetResult after
        /// the call returns.
        /// </summary>
        public static void AddRelationshipGroup(string name, OutputArgument group) => Function.Call(Hash.ADD_RELATIONSHIP_GROUP, name, group);

        /// <summary>
        /// The Hash is passed through Shared.Id before it reaches the native, as in every
        /// Hash-taking group call below.
        /// </summary>
        public static bool DoesRelationshipGroupExist(Hash group) => Function.Call<bool>(Hash.DOES_RELATIONSHIP_GROUP_EXIST, Shared.Id(group));

        public static void RemoveRelationshipGroup(Hash group) => Function.Call(Hash.REMOVE_RELATIONSHIP_GROUP, Shared.Id(group));

        public static void SetRelationshipBetweenGroups(RelationshipTypes relationship, int group1, int group2)
            => Function.Call(Hash.SET_RELATIONSHIP_BETWEEN_GROUPS, (int)relationship, group1, group2);

        /// <summary>
        /// This overload only converts both Hashes and calls the int overload, so both overloads
        /// reach the same native with group1 and group2 in the same order.
        /// </summary>
        public static void SetRelationshipBetweenGroups(RelationshipTypes relationship, Hash group1, Hash group2)
            => SetRelationshipBetweenGroups(relationship, Shared.Id(group1), Shared.Id(group2));

        public static void SetPedRelationshipGroupHash(Ped ped, Hash group) => Function.Call(Hash.SET_PED_RELATIONSHIP_GROUP_HASH, ped, Shared.Id(group));

        public static int GetPedGroupIndex(Ped ped) => Function.Call<int>(Hash.GET_PED_GROUP_INDEX, ped);

        /// <summary>
        /// The native writes into both OutputArguments, and size receives the group's size.
        /// </summary>
        public static void GetGroupSize(int group, OutputArgument unknown, OutputArgument size) => Function.Call(Hash.GET_GROUP_SIZE, group, unknown, size);

        /// <summary>The group member at index (-1 is the leader); a ped whose Exists() is false when there is none.</summary>
        public static Ped GetPedAsGroupMember(int group, int index) => new Ped(Function.Call<int>(Hash.GET_PED_AS_GROUP_MEMBER, group, index));
        #endregion

        #region Combat and perception
        public static void SetPedCombatAttributes(Ped ped, CombatAttributes attribute, bool enabled)
            => Function.Call(Hash.SET_PED_COMBAT_ATTRIBUTES, ped, (int)attribute, enabled);

        public static void SetPedCombatAbility(Ped ped, CombatAbilityLevel level) => Function.Call(Hash.SET_PED_COMBAT_ABILITY, ped, (int)level);

        /// <summary>movement is a CombatMovements value.</summary>
        public static void SetPedCombatMovement(Ped ped, int movement) => Function.Call(Hash.SET_PED_COMBAT_MOVEMENT, ped, movement);

        public static void SetPedTargetLossResponse(Ped ped, CombatTargetLossRespoonseFlags response)
            => Function.Call(Hash.SET_PED_TARGET_LOSS_RESPONSE, ped, (int)response);

        public static void SetPedFleeAttributes(Ped ped, FleeAttributes attributes, bool enabled)
            => Function.Call(Hash.SET_PED_FLEE_ATTRIBUTES, ped, (int)attributes, enabled);

        public static void SetPedConfigFlag(Ped ped, PedConfigFlags flag, bool value) => Function.Call(Hash.SET_PED_CONFIG_FLAG, ped, (int)flag, value);

        /// <summary>Reset flags last one frame, so callers set them every tick.</summary>
        public static void SetPedResetFlag(Entity ped, int flag, bool value) => Function.Call(Hash.SET_PED_RESET_FLAG, ped, flag, value);

        public static void SetPedAsCop(Ped ped, bool toggle) => Function.Call(Hash.SET_PED_AS_COP, ped, toggle);

        public static void SetPedAsEnemy(Ped ped, bool toggle) => Function.Call(Hash.SET_PED_AS_ENEMY, ped, toggle);

        public static void SetPedSeeingRange(Ped ped, float range) => Function.Call(Hash.SET_PED_SEEING_RANGE, ped, range);

        public static void SetPedHearingRange(Ped ped, float range) => Function.Call(Hash.SET_PED_HEARING_RANGE, ped, range);

        public static void SetPedVisualFieldPeripheralRange(Ped ped, float range) => Function.Call(Hash.SET_PED_VISUAL_FIELD_PERIPHERAL_RANGE, ped, range);

        public static void SetPedHighlyPerceptive(Ped ped, bool toggle) => Function.Call(Hash.SET_PED_HIGHLY_PERCEPTIVE, ped, toggle);

        public static void SetPedDiesInWater(Ped ped, bool toggle) => Function.Call(Hash.SET_PED_DIES_IN_WATER, ped, toggle);

        public static void SetPedDiesWhenInjured(Ped ped, bool toggle) => Function.Call(Hash.SET_PED_DIES_WHEN_INJURED, ped, toggle);

        public static void SetPedSuffersCriticalHits(Ped ped, bool toggle) => Function.Call(Hash.SET_PED_SUFFERS_CRITICAL_HITS, ped, toggle);

        public static void SetPedHelmet(Ped ped, bool canWearHelmet) => Function.Call(Hash.SET_PED_HELMET, ped, canWearHelmet);

        public static void SetPedMoney(Ped ped, int amount) => Function.Call(Hash.SET_PED_MONEY, ped, amount);

        public static void SetPedMinGroundTimeForStungun(Ped ped, int ms) => Function.Call(Hash.SET_PED_MIN_GROUND_TIME_FOR_STUNGUN, ped, ms);

        public static void SetRagdollBlockingFlags(Ped ped, int flags) => Function.Call(Hash.SET_RAGDOLL_BLOCKING_FLAGS, ped, flags);

        /// <summary>
        /// minTime and maxTime are in ms; ragdollType, p4, p5 and p6 are passed to the native
        /// unchanged.
        /// </summary>
        public static void SetPedToRagdoll(Ped ped, int minTime, int maxTime, int ragdollType, bool p4, bool p5, bool p6)
            => Function.Call(Hash.SET_PED_TO_RAGDOLL, ped, minTime, maxTime, ragdollType, p4, p5, p6);

        public static bool IsPedInjured(Ped ped) => Function.Call<bool>(Hash.IS_PED_INJURED, ped);

        /// <summary>
        /// The multiplier lasts for the current frame only, so it has to be set again every tick to
        /// keep its effect.
        /// </summary>
        public static void SetPedDensityMultiplierThisFrame(float multiplier) => Function.Call(Hash.SET_PED_DENSITY_MULTIPLIER_THIS_FRAME, multiplier);
        #endregion

        #region Movement and animation
        /// <summary>
        /// Both enums are cast to int. With the defaults, the state is not restarted and exitState
        /// sends 0.
        /// </summary>
        public static void ForcePedMotionState(Ped ped, MotionStates state, bool restartState = false, ExitStates exitState = ExitStates.None, bool forceAiPreCameraUpdate = false)
            => Function.Call(Hash.FORCE_PED_MOTION_STATE, ped, (int)state, restartState, (int)exitState, forceAiPreCameraUpdate);

        public static void ForcePedAiAnAnimationUpdate(Ped ped, bool p1, bool p2) => Function.Call(Hash.FORCE_PED_AI_AND_ANIMATION_UPDATE, ped, p1, p2);

        public static void SetPedStealthMovement(Ped ped, bool toggle, string action = "DEFAULT_ACTION")
            => Function.Call(Hash.SET_PED_STEALTH_MOVEMENT, ped, toggle, action);

        public static void SetPedUsingActionMode(Entity ped, bool toggle = false, int overrideTime = -1, string action = "DEFAULT_ACTION")
            => Function.Call(Hash.SET_PED_USING_ACTION_MODE, ped, toggle, overrideTime, action);

        /// <summary>action 0 passes no action name (the game's default).</summary>
        public static void SetPedUsingActionMode(Entity ped, bool toggle, int overrideTime, int action)
            => Function.Call(Hash.SET_PED_USING_ACTION_MODE, ped, toggle, overrideTime, action);

        /// <summary>Requests the clip set and waits until it is loaded.</summary>
        public static void RequestClipSet(string clipSet)
        {
            // The request comes first, and each check then yields one frame via Script.Wait(0).
            // The loop has no deadline, so the method returns only once the clip set has loaded.
            Function.Call(Hash.REQUEST_CLIP_SET, clipSet);
            while (!HasClipSetLoaded(clipSet))
                Script.Wait(0);
        }

        public static bool HasClipSetLoaded(string clipSet) => Function.Call<bool>(Hash.HAS_CLIP_SET_LOADED, clipSet);

        public static void RemoveClipSet(string clipSet) => Function.Call(Hash.REMOVE_CLIP_SET, clipSet);

        public static void SetPedMovementClipset(Ped ped, string clipSet, float transition)
            => Function.Call(Hash.SET_PED_MOVEMENT_CLIPSET, ped, clipSet, transition);

        /// <summary>Loads the movement clip set (waiting for it) and gives it to the ped.</summary>
        public static void SetPedClipSet(Ped ped, string clipSet, float transition = 0.25f)
        {
            // RequestClipSet blocks until the set is loaded, so SetPedMovementClipset always
            // receives a clip set that has already loaded.
            RequestClipSet(clipSet);
            SetPedMovementClipset(ped, clipSet, transition);
        }

        public static void ResetPedMovementClipset(Ped ped, float transition = 0f) => Function.Call(Hash.RESET_PED_MOVEMENT_CLIPSET, ped, transition);

        public static void SetPedShouldPlayImmediateScenarioExit(Ped ped) => Function.Call(Hash.SET_PED_SHOULD_PLAY_IMMEDIATE_SCENARIO_EXIT, ped);

        public static void ClearFacialIdleAnimOverride(Ped ped) => Function.Call(Hash.CLEAR_FACIAL_IDLE_ANIM_OVERRIDE, ped);
        #endregion

        #region Position, bones, vehicles
        public static void SetPedPosWithHeading(Ped ped, Vector3 pos, float heading)
        {
            // Position is set before heading, as two separate property writes.
            ped.Position = pos;
            ped.Heading = heading;
        }

        public static Vector3 GetPedBoneCoords(Ped ped, int boneId, float offsetX, float offsetY, float offsetZ)
            => Function.Call<Vector3>(Hash.GET_PED_BONE_COORDS, ped, boneId, offsetX, offsetY, offsetZ);

        public static int GetPedBoneIndex(Ped ped, int boneId) => Function.Call<int>(Hash.GET_PED_BONE_INDEX, ped, boneId);

        /// <summary>The vehicle the ped is trying to enter, or null.</summary>
        public static Vehicle GetVehiclePedIsTryingToEnter(Ped ped)
        {
            // A handle of 0 stands for no vehicle and comes back as null rather than as a Vehicle
            // wrapping 0.
            int handle = Function.Call<int>(Hash.GET_VEHICLE_PED_IS_TRYING_TO_ENTER, ped);
            return handle == 0 ? null : new Vehicle(handle);
        }
        #endregion

        #region Clothes
        /// <summary>
        /// component is a slot number from 0 to 11, the same numbering as PedOutfit.PedVarComp.
        /// </summary>
        public static void SetPedComponentVariation(Ped ped, int component, int drawable, int texture, int palette)
            => Function.Call(Hash.SET_PED_COMPONENT_VARIATION, ped, component, drawable, texture, palette);

        public static void SetPedDefaultComponentVariation(Ped ped) => Function.Call(Hash.SET_PED_DEFAULT_COMPONENT_VARIATION, ped);

        /// <summary>Puts the duffel bag (bag slot 5) on the ped.</summary>
        public static void GetPedDuffelBagOn(Ped ped, int drawable = 82, int texture = 0)
            => SetPedComponentVariation(ped, (int)PedOutfit.PedVarComp.BAG, drawable, texture, 0);

        /// <summary>Takes the bag (slot 5) off the ped.</summary>
        public static void GetPedDuffelBagOff(Ped ped) => SetPedComponentVariation(ped, (int)PedOutfit.PedVarComp.BAG, 0, 0, 0);
        #endregion
    }
}
