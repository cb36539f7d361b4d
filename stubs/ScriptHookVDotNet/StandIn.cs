// Stand-in for the game's script-hook API: GTA.StandIn, the stand-in's own control surface for the host and tests (not part of the game's API).
using System;
using System.Collections.Generic;
using System.IO;

namespace GTA
{
    public static class StandIn
    {
        private static readonly List<Script> scripts = new List<Script>();

        /// <summary>Where every on-screen thing is written as one plain line (default Console.Out).</summary>
        public static TextWriter Output { get; set; } = Console.Out;

        public static void Print(string line) => Output?.WriteLine(line);

        /// <summary>Fixed game-time step of one frame, in ms.</summary>
        public static int FrameMs { get; set; } = 33;

        /// <summary>Raised once per frame, before the scripts run (also for each frame Script.Wait runs outside a script).</summary>
        public static event Action Frame;

        /// <summary>Every Script made so far (each registers itself in its constructor).</summary>
        public static IReadOnlyList<Script> Scripts => scripts;

        /// <summary>The game's random generator (GET_RANDOM_INT_IN_RANGE / GET_RANDOM_FLOAT_IN_RANGE, Vector3.Around).</summary>
        public static Random Random { get; private set; } = new Random(1);

        public static void Seed(int seed) => Random = new Random(seed);

        /// <summary>Method names called on scaleform movies (Scaleform.CallFunction and the scaleform method natives), in order.</summary>
        public static IReadOnlyList<string> ScaleformCalls => State.ScaleformCalls;

        /// <summary>Names of the sounds played (PLAY_SOUND, PLAY_SOUND_FRONTEND, ..._FROM_ENTITY, ..._FROM_COORD), in order.</summary>
        public static IReadOnlyList<string> Sounds => State.SoundsPlayed;

        /// <summary>The value scaleform method returns answer from now on (the player's pick on a movie screen).</summary>
        public static void SetScaleformValue(int value) => State.ScaleformValue = value;

        /// <summary>IsControlJustPressed is true for the control during the next frame only.</summary>
        public static void Press(Control control) => State.PendingPress.Add(control);

        /// <summary>Holds a control down (IsControlPressed) or releases it.</summary>
        public static void Hold(Control control, bool down)
        {
            if (down) { if (State.Held.Add(control)) State.PendingPress.Add(control); }
            else State.Held.Remove(control);
        }

        /// <summary>One frame: clock +FrameMs, world update, Frame, then every registered script's Tick (or its paused Tick goes on).</summary>
        public static void RunFrame()
        {
            Step();
            foreach (Script s in scripts.ToArray()) s.RaiseTick();
        }

        /// <summary>Raises Aborted on every registered script.</summary>
        public static void AbortScripts()
        {
            foreach (Script s in scripts.ToArray()) s.RaiseAborted();
        }

        /// <summary>Empty world, clock 0, fresh player ped, no scripts, seed 1.</summary>
        public static void Reset()
        {
            foreach (Script s in scripts) s.End();
            scripts.Clear();
            Random = new Random(1);
            State.Reset();
        }

        internal static void Register(Script script) => scripts.Add(script);

        /// <summary>One frame of the world without script ticks (used by RunFrame, and by Script.Wait outside a script).</summary>
        internal static void Step()
        {
            State.Time += FrameMs;
            State.BeginFrameInput();
            State.Update();
            Frame?.Invoke();
        }
    }
}
