// Replacement of the LemonUI menu library: the timer-bar namespace (imported by the mod, no type of it used).
namespace LemonUI.TimerBars
{
    internal static class TimerBarsNamespace
    {
    }
}
