// Replacement of the LemonUI menu library: the list of instructional buttons of a menu.
using System.Collections.Generic;

namespace LemonUI.Scaleform
{
    /// <summary>
    /// The instructional buttons (bottom-right hints) shown with a menu.
    /// </summary>
    public class InstructionalButtons : BaseScaleform
    {
        private readonly List<InstructionalButton> buttons = new List<InstructionalButton>();

        public InstructionalButtons(params InstructionalButton[] buttons)
        {
            this.buttons.AddRange(buttons);
        }

        public void Add(InstructionalButton button)
        {
            buttons.Add(button);
        }

        public void Clear()
        {
            buttons.Clear();
        }
    }
}
