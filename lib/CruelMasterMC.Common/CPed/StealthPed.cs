using System;
using CruelMasterMC.Common.CMath;
using GTA;
using GTA.Math;
using GTA.Native;

namespace CruelMasterMC.Common.CPed
{
    /// <summary>
    /// A guard for stealth sections. It sees the player within its seeing range in front of it, within
    /// its peripheral range to the sides, and hears him within its hearing range when he makes
    /// noise or shoots. CheckPed (every tick) sets Alerted once the guard notices the player, and the
    /// guard then attacks him.
    /// </summary>
    public class StealthPed
    {
        /// <summary>Half-angle of the central field of view, in degrees.</summary>
        const float CentralAngle = 60f;
        /// <summary>Half-angle of the peripheral field of view, in degrees.</summary>
        const float PeripheralAngle = 90f;

        /// <summary>The guard's ped; null when it could not be created or after Dispose.</summary>
        public Ped handle;

        float SeeingRange { get; }
        /// <summary>A hearing range of 0 or less means the guard hears nothing.</summary>
        float HearingRange { get; }
        float PeripheralRange { get; }
        /// <summary>A highly perceptive guard has no blind spot: it sees all around within its ranges.</summary>
        bool IsHighlyPerceptive { get; }

        /// <summary>True once the guard has noticed the player; it stays true.</summary>
        public bool Alerted { get; private set; }

        /// <summary>Creates the guard at pos (H is the heading) in the given relationship group.</summary>
        public StealthPed(PedHash model, Vector4 pos, float seeingRange, float hearingRange, float peripheralRange, bool isHighlyPerceptive, int relationGroup)
        {
            SeeingRange = seeingRange;
            HearingRange = hearingRange;
            PeripheralRange = peripheralRange;
            IsHighlyPerceptive = isHighlyPerceptive;

            handle = World.CreatePed(model, new Vector3(pos.X, pos.Y, pos.Z), pos.H);
            if (handle == null)
                return;
            Peds.SetPedSeeingRange(handle, seeingRange);
            Peds.SetPedHearingRange(handle, Math.Max(0f, hearingRange));
            Peds.SetPedVisualFieldPeripheralRange(handle, peripheralRange);
            Peds.SetPedHighlyPerceptive(handle, isHighlyPerceptive);
            Function.Call(Hash.SET_PED_RELATIONSHIP_GROUP_HASH, handle, relationGroup);
        }

        /// <summary>Gives the guard a blip (or updates the one it has).</summary>
        public void SetPedBlip(BlipSprite sprite, BlipColor color, string name, float scale, bool isShortRange, BlipDisplayType display)
        {
            if (handle == null || !handle.Exists())
                return;
            Blip blip = handle.AttachedBlip ?? handle.AddBlip();
            if (blip == null)
                return;
            blip.Sprite = sprite;
            blip.Color = color;
            blip.Name = name;
            blip.Scale = scale;
            blip.IsShortRange = isShortRange;
            blip.DisplayType = display;
        }

        /// <summary>Shows or hides the vision cone on the guard's blip, in the given HUD colour.</summary>
        public void SetPedCone(bool show, int hudColour)
        {
            Blip blip = handle?.AttachedBlip;
            if (blip != null)
                Function.Call(Hash.SET_BLIP_SHOW_CONE, blip.Handle, show, hudColour);
        }

        public void GivePedWeapon(WeaponHash weapon, bool equipNow, bool isAmmoLoaded)
        {
            if (handle != null && handle.Exists())
                handle.Weapons.Give(weapon, 9999, equipNow, isAmmoLoaded);
        }

        /// <summary>Called every tick: alerts the guard when it notices the player.</summary>
        public void CheckPed()
        {
            if (Alerted || handle == null || !handle.Exists() || handle.IsDead)
                return;
            Ped player = Game.Player.Character;
            if (player == null || !player.Exists() || player.IsDead)
                return;
            if (NoticesPlayer(player))
            {
                Alerted = true;
                handle.AlwaysKeepTask = true;
                handle.Task.FightAgainst(player);
            }
        }

        bool NoticesPlayer(Ped player)
        {
            // Already fighting the player, or hurt by him.
            if (Function.Call<bool>(Hash.IS_PED_IN_COMBAT, handle, player)
                || Function.Call<bool>(Hash.HAS_ENTITY_BEEN_DAMAGED_BY_ENTITY, handle, player, true))
                return true;

            Vector3 guardPos = handle.Position;
            Vector3 playerPos = player.Position;
            float distance = guardPos.DistanceTo(playerPos);

            if (distance <= SeeingRange || distance <= PeripheralRange)
            {
                float angle = AngleToPlayer(guardPos, playerPos);
                bool seen = IsHighlyPerceptive
                    ? distance <= Math.Max(SeeingRange, PeripheralRange)
                    : (distance <= SeeingRange && angle <= CentralAngle) || (distance <= PeripheralRange && angle <= PeripheralAngle);
                if (seen && Function.Call<bool>(Hash.HAS_ENTITY_CLEAR_LOS_TO_ENTITY, handle, player, 17))
                    return true;
            }

            if (HearingRange > 0f && distance <= HearingRange)
            {
                if (Function.Call<bool>(Hash.IS_PED_SHOOTING, player))
                    return true;
                // The player's noise is a radius: the guard hears him when it reaches the guard.
                float noise = Function.Call<float>(Hash.GET_PLAYER_CURRENT_STEALTH_NOISE, Game.Player);
                if (noise > 0f && distance <= noise)
                    return true;
            }
            return false;
        }

        /// <summary>Angle in degrees between the guard's facing and the direction to the player (flat).</summary>
        float AngleToPlayer(Vector3 guardPos, Vector3 playerPos)
        {
            float dx = playerPos.X - guardPos.X, dy = playerPos.Y - guardPos.Y;
            float length = (float)Math.Sqrt(dx * dx + dy * dy);
            if (length < 0.01f)
                return 0f;
            double heading = handle.Heading * Math.PI / 180.0;
            // Heading 0 faces +Y (north) and grows anticlockwise.
            double cos = (-Math.Sin(heading) * dx + Math.Cos(heading) * dy) / length;
            return (float)(Math.Acos(Math.Max(-1.0, Math.Min(1.0, cos))) * 180.0 / Math.PI);
        }

        /// <summary>Removes the guard's blip and ped.</summary>
        public void Dispose()
        {
            if (handle == null)
                return;
            if (handle.Exists())
            {
                handle.AttachedBlip?.Delete();
                handle.Delete();
            }
            handle = null;
        }
    }
}
