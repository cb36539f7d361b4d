/*
 * Wraps the game's entity natives in static helpers that keep no state. Most helpers pass
 * `entity.Handle` and split each `Vector3` into X, Y and Z floats. Overloads that take an enum or
 * a `Hash` convert the value to int and call the int form. `Shared.Id` does that conversion for
 * model hashes. Two internal helpers look after script-owned entity lists: `DeleteList` deletes
 * every entity and empties the list, and `CheckList` removes entries that no longer exist or are
 * dead.
 */
using System.Collections.Generic;
using GTA;
using GTA.Math;
using GTA.Native;

namespace CruelMasterMC.Common.CEntity
{
    /// <summary>Entities: position, health, damage, anims, attachment, forces, model hides and swaps.</summary>
    public static class Entities
    {
        /// <summary>How APPLY_FORCE_TO_ENTITY applies its force (the game's eApplyForceTypes values).</summary>
        public enum eCommandApplyForceTypes
        {
            /// <summary>
            /// This is the only named force type, and its value 0 goes to the native as is. Any
            /// other value has to be passed as a raw number to the int overload of
            /// `ApplyForceToEntity`.
            /// </summary>
            MinForceType = 0,
        }

        /// <summary>
        /// `alive` defaults to true and is sent as the native's second argument.
        /// </summary>
        public static Vector3 GetEntityCoords(Entity entity, bool alive = true) => Function.Call<Vector3>(Hash.GET_ENTITY_COORDS, entity.Handle, alive);

        /// <summary>
        /// The three axis flags default to false and `clearArea` defaults to true. All four follow
        /// the position in the argument order of SET_ENTITY_COORDS.
        /// </summary>
        public static void SetEntityCoords(Entity entity, Vector3 pos, bool xAxis = false, bool yAxis = false, bool zAxis = false, bool clearArea = true)
            => Function.Call(Hash.SET_ENTITY_COORDS, entity.Handle, pos.X, pos.Y, pos.Z, xAxis, yAxis, zAxis, clearArea);

        public static void SetEntityHeading(Entity entity, float heading) => Function.Call(Hash.SET_ENTITY_HEADING, entity.Handle, heading);

        public static float GetEntitySpeed(Entity entity) => Function.Call<float>(Hash.GET_ENTITY_SPEED, entity.Handle);

        /// <summary>
        /// The model hash comes back as a signed int, so a hash of 0x80000000 or more reads as
        /// negative.
        /// </summary>
        public static int GetEntityModel(Entity entity) => Function.Call<int>(Hash.GET_ENTITY_MODEL, entity.Handle);

        /// <summary>Fills the entity's forward, right and up axes and its position.</summary>
        public static void GetEntityMatrix(Entity entity, OutputArgument forward, OutputArgument right, OutputArgument up, OutputArgument position)
            => Function.Call(Hash.GET_ENTITY_MATRIX, entity.Handle, forward, right, up, position);

        /// <summary>
        /// `p1` is forwarded unchanged and defaults to false.
        /// </summary>
        public static bool IsEntityDead(Entity entity, bool p1 = false) => Function.Call<bool>(Hash.IS_ENTITY_DEAD, entity.Handle, p1);

        public static int GetEntityHealth(Entity entity) => Function.Call<int>(Hash.GET_ENTITY_HEALTH, entity.Handle);

        /// <summary>
        /// `instigator` defaults to 0, which sends no instigating entity handle.
        /// </summary>
        public static void SetEntityHealth(Entity entity, int health, int instigator = 0) => Function.Call(Hash.SET_ENTITY_HEALTH, entity.Handle, health, instigator);

        public static void SetEntityMaxHealth(Entity entity, int maxHealth) => Function.Call(Hash.SET_ENTITY_MAX_HEALTH, entity.Handle, maxHealth);

        public static void SetEntityOnlyDamagedByPlayer(Entity entity, bool toggle) => Function.Call(Hash.SET_ENTITY_ONLY_DAMAGED_BY_PLAYER, entity.Handle, toggle);

        public static bool HasEntityBeenDamagedByAnyObject(Entity entity) => Function.Call<bool>(Hash.HAS_ENTITY_BEEN_DAMAGED_BY_ANY_OBJECT, entity.Handle);

        public static bool HasEntityBeenDamagedByAnyPed(Entity entity) => Function.Call<bool>(Hash.HAS_ENTITY_BEEN_DAMAGED_BY_ANY_PED, entity.Handle);

        public static bool HasEntityBeenDamagedByAnyVehicle(Entity entity) => Function.Call<bool>(Hash.HAS_ENTITY_BEEN_DAMAGED_BY_ANY_VEHICLE, entity.Handle);

        /// <summary>
        /// `p2` is forwarded unchanged as the native's third argument.
        /// </summary>
        public static bool HasEntityBeenDamagedByEntity(Entity entity, Entity damager, bool p2)
            => Function.Call<bool>(Hash.HAS_ENTITY_BEEN_DAMAGED_BY_ENTITY, entity.Handle, damager.Handle, p2);

        public static void ClearEntityLastDamageEntity(Entity entity) => Function.Call(Hash.CLEAR_ENTITY_LAST_DAMAGE_ENTITY, entity.Handle);

        public static bool HasEntityClearLosToEntityInFront(Entity entity, Entity target)
            => Function.Call<bool>(Hash.HAS_ENTITY_CLEAR_LOS_TO_ENTITY_IN_FRONT, entity.Handle, target.Handle);

        /// <summary>
        /// `pos1` and `pos2` are split into six floats, followed by `width`, the two flags and
        /// `p10`, all passed through unchanged.
        /// </summary>
        public static bool IsEntityInAngledArea(Entity entity, Vector3 pos1, Vector3 pos2, float width, bool debug, bool includeZ, int p10)
            => Function.Call<bool>(Hash.IS_ENTITY_IN_ANGLED_AREA, entity.Handle, pos1.X, pos1.Y, pos1.Z, pos2.X, pos2.Y, pos2.Z, width, debug, includeZ, p10);

        public static void SetCanClimbOnEntity(Entity entity, bool toggle) => Function.Call(Hash.SET_CAN_CLIMB_ON_ENTITY, entity.Handle, toggle);

        public static void SetEntityCollision(Entity entity, bool toggle, bool keepPhysics) => Function.Call(Hash.SET_ENTITY_COLLISION, entity.Handle, toggle, keepPhysics);

        public static void ForceEntityAiAndAnimationUpdate(Entity entity) => Function.Call(Hash.FORCE_ENTITY_AI_AND_ANIMATION_UPDATE, entity.Handle);

        /// <summary>
        /// `pos` and `rot` are split into six floats after `boneIndex`. The remaining flags follow
        /// in the native's own order, so their positions must match it.
        /// </summary>
        public static void AttachEntityToEntity(Entity entity, Entity target, int boneIndex, Vector3 pos, Vector3 rot, bool p9, bool useSoftPinning,
            bool collision, bool isPed, int vertexIndex, bool fixedRot, bool p15)
            => Function.Call(Hash.ATTACH_ENTITY_TO_ENTITY, entity.Handle, target.Handle, boneIndex, pos.X, pos.Y, pos.Z, rot.X, rot.Y, rot.Z,
                p9, useSoftPinning, collision, isPed, vertexIndex, fixedRot, p15);

        public static void DetachEntity(Entity entity, bool dynamic, bool collision) => Function.Call(Hash.DETACH_ENTITY, entity.Handle, dynamic, collision);

        /// <summary>
        /// This raw form has no defaults, so every flag must be supplied. The enum overload below
        /// fills the common values.
        /// </summary>
        public static void ApplyForceToEntity(Entity entity, int forceType, Vector3 force, Vector3 offset, int boneIndex, bool isDirectionRel,
            bool ignoreUpVec, bool isForceRel, bool p12, bool p13)
            => Function.Call(Hash.APPLY_FORCE_TO_ENTITY, entity.Handle, forceType, force.X, force.Y, force.Z, offset.X, offset.Y, offset.Z,
                boneIndex, isDirectionRel, ignoreUpVec, isForceRel, p12, p13);

        /// <summary>
        /// Defaults: `boneIndex` 0, `isDirectionRel` false, `ignoreUpVec` true, `isForceRel` true,
        /// `p12` false, `p13` true. For example, `ApplyForceToEntity(e, MinForceType, f,
        /// Vector3.Zero)` sends type 0, `f` split into X, Y, Z, a zero offset and these flags.
        /// </summary>
        public static void ApplyForceToEntity(Entity entity, eCommandApplyForceTypes forceType, Vector3 force, Vector3 offset, int boneIndex = 0,
            bool isDirectionRel = false, bool ignoreUpVec = true, bool isForceRel = true, bool p12 = false, bool p13 = true)
            => ApplyForceToEntity(entity, (int)forceType, force, offset, boneIndex, isDirectionRel, ignoreUpVec, isForceRel, p12, p13);

        /// <summary>Whether the entity plays the anim (taskFlag 3: as any task).</summary>
        public static bool IsEntityPlayingAnim(Entity entity, string animDict, string animName, int taskFlag = 3)
            => Function.Call<bool>(Hash.IS_ENTITY_PLAYING_ANIM, entity.Handle, animDict, animName, taskFlag);

        /// <summary>The phase (0 to 1) the entity has reached in the anim.</summary>
        public static float GetEntityAnimCurrentTime(Entity entity, string animDict, string animName)
            => Function.Call<float>(Hash.GET_ENTITY_ANIM_CURRENT_TIME, entity.Handle, animDict, animName);

        /// <summary>The anim's length in seconds.</summary>
        public static float GetAnimDuration(string animDict, string animName) => Function.Call<float>(Hash.GET_ANIM_DURATION, animDict, animName);

        /// <summary>Plays an anim on a (non-ped) entity as part of a synchronized scene.</summary>
        public static void PlaySynchronizedEntityAnim(Entity entity, int scene, string animName, string animDict, float blendIn, float blendOut,
            int flags = 0, float moverBlendDelta = 1000f)
            => Function.Call(Hash.PLAY_SYNCHRONIZED_ENTITY_ANIM, entity.Handle, scene, animName, animDict, blendIn, blendOut, flags, moverBlendDelta);

        /// <summary>
        /// `blendOutDelta` defaults to 1000, the same as `moverBlendDelta` in
        /// `PlaySynchronizedEntityAnim`.
        /// </summary>
        public static void StopSyncronizedEntityAnim(Entity entity, float blendOutDelta = 1000f, bool p2 = true)
            => Function.Call(Hash.STOP_SYNCHRONIZED_ENTITY_ANIM, entity.Handle, blendOutDelta, p2);

        /// <summary>
        /// The model is an int hash here. A model hash too large for int has to be passed in
        /// wrapped-around (negative) form.
        /// </summary>
        public static void CreateModelHide(Vector3 pos, float radius, int model, bool surviveMapReload)
            => Function.Call(Hash.CREATE_MODEL_HIDE, pos.X, pos.Y, pos.Z, radius, model, surviveMapReload);

        /// <summary>
        /// This overload converts the model with `Shared.Id` and calls the int form, so both
        /// overloads reach the same native.
        /// </summary>
        public static void CreateModelHide(Vector3 pos, float radius, Hash model, bool surviveMapReload)
            => CreateModelHide(pos, radius, Shared.Id(model), surviveMapReload);

        /// <summary>
        /// `p5` is forwarded unchanged after the model hash.
        /// </summary>
        public static void RemoveModelHide(Vector3 pos, float radius, int model, bool p5)
            => Function.Call(Hash.REMOVE_MODEL_HIDE, pos.X, pos.Y, pos.Z, radius, model, p5);

        public static void RemoveModelHide(Vector3 pos, float radius, Hash model, bool p5)
            => RemoveModelHide(pos, radius, Shared.Id(model), p5);

        /// <summary>
        /// Both models arrive as `Hash` and are converted with `Shared.Id` before the call. No int
        /// overload exists.
        /// </summary>
        public static void CreateModelSwap(Vector3 pos, float radius, Hash originalModel, Hash newModel, bool surviveMapReload)
            => Function.Call(Hash.CREATE_MODEL_SWAP, pos.X, pos.Y, pos.Z, radius, Shared.Id(originalModel), Shared.Id(newModel), surviveMapReload);

        /// <summary>
        /// `p6` is forwarded unchanged. The models are converted the same way as in
        /// `CreateModelSwap`.
        /// </summary>
        public static void RemoveModelSwap(Vector3 pos, float radius, Hash originalModel, Hash newModel, bool p6)
            => Function.Call(Hash.REMOVE_MODEL_SWAP, pos.X, pos.Y, pos.Z, radius, Shared.Id(originalModel), Shared.Id(newModel), p6);

        /// <summary>Deletes every entity of the list and empties it.</summary>
        internal static void DeleteList<T>(List<T> list) where T : Entity
        {
            // The loop only deletes entities and never changes the list itself, so iterating with
            // `foreach` here raises no modification error.
            foreach (T entity in list)
            {
                // A null entry or one the game has already removed is skipped, so `Delete` only
                // runs on an entity that still exists.
                if (entity != null && entity.Exists())
                {
                    entity.Delete();
                }
            }
            // The list is emptied after the loop because removing items during a `foreach` over a
            // `List<T>` throws `InvalidOperationException`.
            list.Clear();
        }

        /// <summary>Drops from the list the entities that are gone or dead (a dead one loses its blip and is left to the game).</summary>
        internal static void CheckList<T>(List<T> list) where T : Entity
        {
            // Walking from the end lets `RemoveAt` shift only entries already visited. With three
            // items, removing index 2 and then index 1 leaves index 0 unaffected.
            for (int i = list.Count - 1; i >= 0; i--)
            {
                // Each entry is read once, and at most one branch below acts on it.
                T entity = list[i];
                // A null or vanished entry is dropped with nothing else to release.
                if (entity == null || !entity.Exists())
                {
                    // This removal does not affect the remaining lower indices.
                    list.RemoveAt(i);
                }
                else if (entity.IsDead)
                {
                    // The null-conditional call handles a dead entity that never had a blip.
                    entity.AttachedBlip?.Delete();
                    // The entity is not deleted: `MarkAsNoLongerNeeded` hands it back to the game
                    // to clean up.
                    entity.MarkAsNoLongerNeeded();
                    // A living entity matches neither branch and stays in the list.
                    list.RemoveAt(i);
                }
            }
        }
    }
}
