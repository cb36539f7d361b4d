// Replacement of the LemonUI menu library: one selectable line of a menu.
using System;

namespace LemonUI.Menus
{
    /// <summary>
    /// An item of a <see cref="NativeMenu"/>; raises <see cref="Activated"/> when accepted while selected.
    /// </summary>
    public class NativeItem
    {
        internal string Title { get; }

        /// <summary>
        /// Raised when the item is accepted in its menu; the sender is the menu.
        /// </summary>
        public event EventHandler Activated;

        public NativeItem(string title, string description)
        {
            Title = title ?? "";
        }

        internal void OnActivated(NativeMenu sender)
        {
            Activated?.Invoke(sender, EventArgs.Empty);
        }
    }
}
