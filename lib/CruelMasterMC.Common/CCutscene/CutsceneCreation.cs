using System.Collections.Generic;
using GTA;
using GTA.Math;
using GTA.Native;

namespace CruelMasterMC.Common.CCutscene
{
    /// <summary>
    /// One of the game's authored cutscenes played from script: the constructor requests it, AddRegisterEntityToList
    /// lists the entities that play (or leave out) its slots, StartCutscene waits for it to load, registers them and
    /// starts it, Cleanup stops and unloads it.
    /// </summary>
    public class CutsceneCreation
    {
        private struct Registration
        {
            public Entity Entity;
            public int Handle;
            public string Slot;
            public Cutscenes.CutsceneUsage Usage;
            public int Model;
            public Cutscenes.CutsceneEntityOptionFlag Flags;
        }

        private readonly List<Registration> registrations = new List<Registration>();
        private readonly string name;
        private readonly bool setOrigin, copyOutfits, clearArea, hideWeapon, waitUntilPlaying;

        /// <summary>Origin the cutscene plays at (callers re-apply it each frame through Cutscenes.SetCutsceneOriginAndRotation).</summary>
        public Vector3 Pos { get; }

        /// <summary>Rotation the cutscene plays with.</summary>
        public Vector3 Rot { get; }

        /// <param name="name">The game's cutscene name.</param>
        /// <param name="pos">Origin of the scene.</param>
        /// <param name="rot">Rotation of the scene.</param>
        /// <param name="setOrigin">Move the scene to <paramref name="pos"/>/<paramref name="rot"/> at start (a zero origin and rotation keep the authored place).</param>
        /// <param name="copyOutfits">Registered peds keep their own clothes in the cutscene.</param>
        /// <param name="clearArea">Clear the area of ambient peds, vehicles and objects before starting.</param>
        /// <param name="hideWeapon">Hide the player's weapon while the cutscene plays.</param>
        /// <param name="waitUntilPlaying">StartCutscene returns only once the cutscene is playing.</param>
        public CutsceneCreation(string name, Vector3 pos, Vector3 rot, bool setOrigin, bool copyOutfits = true, bool clearArea = true, bool hideWeapon = true, bool waitUntilPlaying = true)
        {
            this.name = name;
            Pos = pos;
            Rot = rot;
            this.setOrigin = setOrigin;
            this.copyOutfits = copyOutfits;
            this.clearArea = clearArea;
            this.hideWeapon = hideWeapon;
            this.waitUntilPlaying = waitUntilPlaying;
            Function.Call(Hash.REQUEST_CUTSCENE, name, 8);
        }

        /// <summary>Lists an entity to play the cutscene slot <paramref name="slot"/>.</summary>
        public void AddRegisterEntityToList(Entity entity, string slot, Cutscenes.CutsceneUsage usage = Cutscenes.CutsceneUsage.SetCutsceneEntity,
            int model = 0, Cutscenes.CutsceneEntityOptionFlag flags = 0)
        {
            registrations.Add(new Registration { Entity = entity, Handle = entity == null ? 0 : entity.Handle, Slot = slot, Usage = usage, Model = model, Flags = flags });
        }

        /// <summary>Lists a slot by entity handle (0 with CutsceneUsage.OTHER3 leaves the slot out).</summary>
        public void AddRegisterEntityToList(int handle, string slot, Cutscenes.CutsceneUsage usage, int model = 0, Cutscenes.CutsceneEntityOptionFlag flags = 0)
        {
            registrations.Add(new Registration { Handle = handle, Slot = slot, Usage = usage, Model = model, Flags = flags });
        }

        /// <summary>Waits until the cutscene has loaded, registers the listed entities and starts it.</summary>
        public void StartCutscene()
        {
            bool copied = false;
            while (!Function.Call<bool>(Hash.HAS_CUTSCENE_LOADED))
            {
                if (copyOutfits && !copied && Function.Call<bool>(Hash.CAN_REQUEST_ASSETS_FOR_CUTSCENE_ENTITY))
                {
                    CopyOutfits();
                    copied = true;
                }
                Script.Wait(0);
            }
            if (copyOutfits && !copied)
                CopyOutfits();

            foreach (var r in registrations)
                Function.Call(Hash.REGISTER_ENTITY_FOR_CUTSCENE, r.Handle, r.Slot, (int)r.Usage, r.Model, (int)r.Flags);

            bool moved = setOrigin && !(Pos.X == 0f && Pos.Y == 0f && Pos.Z == 0f && Rot.X == 0f && Rot.Y == 0f && Rot.Z == 0f);
            if (moved)
                Cutscenes.SetCutsceneOriginAndRotation(name, Pos, Rot);
            if (clearArea)
            {
                Vector3 at = moved ? Pos : Game.Player.Character.Position;
                Function.Call(Hash.CLEAR_AREA, at.X, at.Y, at.Z, 30f, true, false, false, false);
            }
            if (hideWeapon)
                Function.Call(Hash.HIDE_PED_WEAPON_FOR_SCRIPTED_CUTSCENE, Game.Player.Character.Handle, true);

            Function.Call(Hash.START_CUTSCENE, 0);
            if (waitUntilPlaying)
            {
                while (!Function.Call<bool>(Hash.IS_CUTSCENE_PLAYING))
                    Script.Wait(0);
            }
        }

        private void CopyOutfits()
        {
            foreach (var r in registrations)
            {
                if (r.Entity is Ped ped && r.Usage != Cutscenes.CutsceneUsage.OTHER3)
                    Function.Call(Hash.SET_CUTSCENE_PED_COMPONENT_VARIATION_FROM_PED, r.Slot, ped.Handle, 0);
            }
        }

        /// <summary>Stops the cutscene if it still runs, unloads it and gives the player's weapon back (safe to call at any time).</summary>
        public void Cleanup()
        {
            if (Function.Call<bool>(Hash.IS_CUTSCENE_ACTIVE))
                Function.Call(Hash.STOP_CUTSCENE_IMMEDIATELY);
            Function.Call(Hash.REMOVE_CUTSCENE);
            if (hideWeapon)
                Function.Call(Hash.HIDE_PED_WEAPON_FOR_SCRIPTED_CUTSCENE, Game.Player.Character.Handle, false);
            registrations.Clear();
        }
    }
}
