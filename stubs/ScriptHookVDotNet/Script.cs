// Stand-in for the game's script-hook API (GTA.Script): scripts register with the stand-in, which raises Tick/Aborted.
using System;

namespace GTA
{
    public abstract class Script
    {
        protected Script() { StandIn.Register(this); }

        public event EventHandler Tick;
        public event EventHandler Aborted;

        /// <summary>Advances the game clock by ms (at least one frame) in FrameMs steps; each step updates the world and raises StandIn.Frame.</summary>
        public static void Wait(int ms)
        {
            int step = System.Math.Max(1, StandIn.FrameMs);
            int steps = System.Math.Max(1, (ms + step - 1) / step);
            for (int i = 0; i < steps; i++) StandIn.Step();
        }

        internal void RaiseTick() => Tick?.Invoke(this, EventArgs.Empty);
        internal void RaiseAborted() => Aborted?.Invoke(this, EventArgs.Empty);
    }
}
