// Stand-in for the game's script-hook API (GTA.Script): scripts register with the stand-in, which raises Tick/Aborted.
using System;
using System.Runtime.ExceptionServices;
using System.Threading;

namespace GTA
{
    /// <summary>
    /// As in the game, each script runs on its own fiber: Wait hands the frame on to the other scripts and the
    /// script goes on once the game clock has moved by ms (at least one frame). Here a fiber is a thread that
    /// runs only while the stand-in's frame loop hands over to it, so one script runs at a time.
    /// </summary>
    public abstract class Script
    {
        protected Script() { StandIn.Register(this); }

        public event EventHandler Tick;
        public event EventHandler Aborted;

        [ThreadStatic] private static Script current;
        private Thread fiber;
        private readonly SemaphoreSlim resume = new SemaphoreSlim(0);
        private readonly SemaphoreSlim yielded = new SemaphoreSlim(0);
        private bool inTick;
        private bool aborted;
        private int wakeAt;
        private Exception error;

        private sealed class AbortedWhileWaiting : Exception { }

        /// <summary>
        /// Pauses the calling script until the game clock has moved by ms (at least one frame); the other scripts
        /// and the world run on meanwhile. Called outside a script, it runs the world on by itself.
        /// </summary>
        public static void Wait(int ms)
        {
            Script s = current;
            if (s == null)
            {
                int step = System.Math.Max(1, StandIn.FrameMs);
                int steps = System.Math.Max(1, (ms + step - 1) / step);
                for (int i = 0; i < steps; i++) StandIn.Step();
                return;
            }
            s.wakeAt = State.Time + System.Math.Max(1, ms);
            s.yielded.Release();
            s.resume.Wait();
            // As in the game, a script unloaded while it waits never returns from the wait.
            if (s.aborted) throw new AbortedWhileWaiting();
        }

        /// <summary>One frame of this script: starts its Tick, or goes on with a Tick paused in Wait once its time has come.</summary>
        internal void RaiseTick()
        {
            if (aborted || (inTick ? State.Time < wakeAt : Tick == null)) return;
            if (fiber == null)
            {
                fiber = new Thread(Run) { IsBackground = true, Name = GetType().Name };
                fiber.Start();
            }
            inTick = true;
            resume.Release();
            yielded.Wait();
            if (error != null)
            {
                Exception e = error;
                error = null;
                ExceptionDispatchInfo.Capture(e).Throw();
            }
        }

        private void Run()
        {
            current = this;
            while (true)
            {
                resume.Wait();
                if (aborted) break;
                try { Tick?.Invoke(this, EventArgs.Empty); }
                catch (AbortedWhileWaiting) { break; }
                catch (Exception e) { error = e; }
                inTick = false;
                yielded.Release();
            }
            inTick = false;
            yielded.Release();
        }

        /// <summary>Raises Aborted, then ends the script's fiber (a Tick paused in Wait ends there).</summary>
        internal void RaiseAborted()
        {
            if (aborted) return;
            aborted = true;
            Aborted?.Invoke(this, EventArgs.Empty);
            End();
        }

        /// <summary>Ends the fiber without raising Aborted (the stand-in's reset).</summary>
        internal void End()
        {
            aborted = true;
            if (fiber == null) return;
            resume.Release();
            yielded.Wait();
            fiber = null;
        }
    }
}
