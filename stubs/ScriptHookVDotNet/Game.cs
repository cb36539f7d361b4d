// Stand-in for the game's script-hook API: Game (clock, player, input), GameplayCamera and Audio over the world model.
using GTA.Math;

namespace GTA
{
    public static class Game
    {
        private static readonly Player player = new Player();

        public static Player Player => player;

        /// <summary>Game time in ms; advanced only by StandIn.RunFrame (and by Script.Wait called outside a script).</summary>
        public static int GameTime => State.Time;

        public static bool IsControlJustPressed(Control control) => !IsDisabled(control) && State.JustPressed.Contains(control);
        public static bool IsControlPressed(Control control) => !IsDisabled(control) && IsDisabledControlPressed(control);
        public static bool IsDisabledControlJustPressed(Control control) => State.JustPressed.Contains(control);
        public static bool IsDisabledControlPressed(Control control) => State.Held.Contains(control) || State.JustPressed.Contains(control);

        public static void DisableControlThisFrame(Control control) => State.Disabled.Add(control);

        private static bool IsDisabled(Control control) => State.AllDisabled || State.Disabled.Contains(control);
    }

    /// <summary>The gameplay camera: follows the player's ped from behind.</summary>
    public static class GameplayCamera
    {
        public static Vector3 Position
        {
            get { Row p = State.Player; return p == null ? Vector3.Zero : State.Offset(p, new Vector3(0f, -4f, 1f)); }
        }

        public static Vector3 Rotation => new Vector3(RelativePitch, 0f, (State.Player?.Rotation.Z ?? 0f) + RelativeHeading);

        public static float FieldOfView => 50f;
        public static float RelativeHeading { get; set; }
        public static float RelativePitch { get; set; }

        public static void ClampYaw(float min, float max) { }
        public static void ClampPitch(float min, float max) { }
    }

    public static class Audio
    {
        public static void SetAudioFlag(AudioFlags flag, bool toggle) { }
    }
}
