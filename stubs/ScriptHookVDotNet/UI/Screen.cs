// Stand-in for the game's script-hook API (GTA.UI.Screen): screen fades on the game clock; texts printed as plain lines through StandIn.Print.
namespace GTA.UI
{
    public static class Screen
    {
        public static void FadeIn(int time) => Text.Fade(false, time);
        public static void FadeOut(int time) => Text.Fade(true, time);

        public static bool IsFadedOut => State.FadedOut && State.FadingDone;
        public static bool IsFadingIn => !State.FadedOut && !State.FadingDone;
        public static bool IsFadingOut => State.FadedOut && !State.FadingDone;

        public static void ShowSubtitle(string message, int duration = 2500) => Text.Subtitle(message, duration);
    }

    /// <summary>Prints what the game would show, one plain line each ([help], [subtitle], [notification], [text]).</summary>
    internal static class Text
    {
        internal static void Fade(bool outward, int time)
        {
            State.FadedOut = outward;
            State.FadeEnd = State.Time + System.Math.Max(0, time);
        }

        /// <summary>Help text is drawn every frame: printed only when it differs from the last help printed.</summary>
        internal static void Help(string message, int duration)
        {
            if (message != State.LastHelp || !HelpShown) StandIn.Print("[help] " + message);
            State.LastHelp = message;
            State.LastHelpTime = State.Time;
            State.HelpDuration = duration;
        }

        internal static bool HelpShown => State.LastHelp != null && (State.HelpDuration < 0 || State.Time - State.LastHelpTime <= System.Math.Max(State.HelpDuration, 2 * StandIn.FrameMs));

        /// <summary>A subtitle is printed unless the same one is still on screen.</summary>
        internal static void Subtitle(string message, int duration)
        {
            if (message == State.LastSubtitle && State.Time < State.LastSubtitleEnd) return;
            StandIn.Print("[subtitle] " + message);
            State.LastSubtitle = message;
            State.LastSubtitleEnd = State.Time + System.Math.Max(duration, StandIn.FrameMs);
        }

        internal static int Notification(string message)
        {
            StandIn.Print("[notification] " + message);
            return State.NextId++;
        }

        internal static int Notification(string sender, string subject, string message) => Notification(sender + " | " + subject + " | " + message);

        /// <summary>Text drawn on screen (every frame): printed only when it differs from the last one printed.</summary>
        internal static void Draw(string message)
        {
            if (message != State.LastText || State.Time - State.LastTextTime > 2 * StandIn.FrameMs) StandIn.Print("[text] " + message);
            State.LastText = message;
            State.LastTextTime = State.Time;
        }
    }
}
