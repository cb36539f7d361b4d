// Stand-in for the game's script-hook API (GTA.Scaleform): always loaded; method calls are recorded in StandIn.ScaleformCalls, nothing is drawn.
using System;

namespace GTA
{
    public sealed class Scaleform : IDisposable
    {
        public Scaleform(string scaleformID)
        {
            Handle = State.NextId++;
        }

        public int Handle { get; }
        public bool IsLoaded => true;

        public void CallFunction(string function, params object[] arguments) => State.ScaleformCalls.Add(function);

        public void Render2D() { }

        public void Dispose() { }
    }
}
