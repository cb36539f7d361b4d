// Stand-in for the game's script-hook API (GTA.UI.Notification): notifications printed as `[notification] ...` lines through StandIn.Print.
namespace GTA.UI
{
    public enum NotificationIcon
    {
        DetonateBomb = 0,
    }

    public static class Notification
    {
        public static int Show(string message, bool blinking = false) => Text.Notification(message);

        public static int Show(NotificationIcon icon, string sender, string subject, string message, bool fadeIn = false, bool blinking = false) =>
            Text.Notification(sender, subject, message);
    }
}
