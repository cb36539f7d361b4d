using GTA.Native;

namespace CruelMasterMC.Common.CGraphic
{
    /// <summary>Screen effects, render phases and script drawing state.</summary>
    public static class Graphics
    {
        public static void ClearTimecycleModifier()
            => Function.Call(Hash.CLEAR_TIMECYCLE_MODIFIER);

        /// <summary>Starts a post effect for a duration in ms (0 = its own length), optionally looped.</summary>
        public static void AnimpostfxPlay(string effect, int duration, bool looped = false)
            => Function.Call(Hash.ANIMPOSTFX_PLAY, effect, duration, looped);

        public static void TogglePausedRenderphases(bool toggle)
            => Function.Call(Hash.TOGGLE_PAUSED_RENDERPHASES, toggle);

        public static void ForceGroundSnowPass(bool toggle)
            => Function.Call(Hash.FORCE_GROUND_SNOW_PASS, toggle);

        /// <summary>Draws a rectangle (centre x/y, width, height in screen units) this frame.</summary>
        public static void DrawRect(float x, float y, float width, float height, int r, int g, int b, int a)
            => Function.Call(Hash.DRAW_RECT, x, y, width, height, r, g, b, a, false);

        public static void SetScriptGfxDrawBehindPauseMenu(bool toggle)
            => Function.Call(Hash.SET_SCRIPT_GFX_DRAW_BEHIND_PAUSEMENU, toggle);

        public static void SetScriptGfxDrawOrder(int order)
            => Function.Call(Hash.SET_SCRIPT_GFX_DRAW_ORDER, order);
    }
}
