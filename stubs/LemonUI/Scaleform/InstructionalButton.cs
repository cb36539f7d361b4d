// Replacement of the LemonUI menu library: one instructional button (a label and its control).
using GTA;

namespace LemonUI.Scaleform
{
    /// <summary>
    /// A label shown next to the icon of a control in the instructional buttons; nothing is drawn here, so nothing is kept.
    /// </summary>
    public struct InstructionalButton
    {
        public InstructionalButton(string description, Control control)
        {
        }
    }
}
