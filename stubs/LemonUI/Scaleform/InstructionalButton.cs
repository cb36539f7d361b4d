// Replacement of the LemonUI menu library: one instructional button (a label and its control).
using GTA;

namespace LemonUI.Scaleform
{
    /// <summary>
    /// A label shown next to the icon of a control in the instructional buttons.
    /// </summary>
    public struct InstructionalButton
    {
        public string Description { get; }
        public Control Control { get; }

        public InstructionalButton(string description, Control control)
        {
            Description = description;
            Control = control;
        }
    }
}
