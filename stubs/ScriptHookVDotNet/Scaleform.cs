// Stand-in for the game's script-hook API (GTA.Scaleform): method calls are recorded in StandIn.ScaleformCalls, nothing is drawn.
namespace GTA
{
    public sealed class Scaleform
    {
        public Scaleform(string scaleformID) { }

        public void CallFunction(string function, params object[] arguments) => State.ScaleformCalls.Add(function);

        public void Render2D() { }

        public void Dispose() { }
    }
}
