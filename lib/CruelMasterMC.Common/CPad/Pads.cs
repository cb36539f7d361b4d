using GTA;
using GTA.Native;

namespace CruelMasterMC.Common.CPad
{
    /// <summary>Control input: pressed states, normals, disabling and the input device in use.
    /// The int control group is 0 (player), 1 (camera) or 2 (frontend).</summary>
    public static class Pads
    {
        public static void DisableControlAction(int group, int control, bool disable)
            => Function.Call(Hash.DISABLE_CONTROL_ACTION, group, control, disable);

        public static void DisableControlAction(int group, Control control, bool disable)
            => DisableControlAction(group, (int)control, disable);

        public static bool IsUsingKeyboardAndMouse(int group = 2)
            => Function.Call<bool>(Hash.IS_USING_KEYBOARD_AND_MOUSE, group);

        public static bool IsControlJustPressed(int group, int control)
            => Function.Call<bool>(Hash.IS_CONTROL_JUST_PRESSED, group, control);

        internal static bool IsDisabledControlJustPressed(int group, int control)
            => Function.Call<bool>(Hash.IS_DISABLED_CONTROL_JUST_PRESSED, group, control);

        public static void AllowAlternativeScriptControlsLayout(int group)
            => Function.Call(Hash.ALLOW_ALTERNATIVE_SCRIPT_CONTROLS_LAYOUT, group);

        /// <summary>The control's value: -1..1 for axes, 0..1 for buttons.</summary>
        public static float GetControlNormal(int group, int control)
            => Function.Call<float>(Hash.GET_CONTROL_NORMAL, group, control);

        /// <summary>As GetControlNormal, but not clamped (e.g. the cursor position).</summary>
        public static float GetControlUnboundNormal(int group, int control)
            => Function.Call<float>(Hash.GET_CONTROL_UNBOUND_NORMAL, group, control);

        public static bool IsUsingCursor(int group)
            => Function.Call<bool>(Hash.IS_USING_CURSOR, group);

        /// <summary>True on the frame the control was pressed, whether it is disabled this frame or not
        /// (the minigames read the frontend controls this way).</summary>
        internal static bool JustPressed(Control control)
            => IsControlJustPressed(2, (int)control) || IsDisabledControlJustPressed(2, (int)control);
    }
}
