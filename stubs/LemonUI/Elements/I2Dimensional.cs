// Replacement of the LemonUI menu library: an element with a screen position and size.
using System.Drawing;

namespace LemonUI.Elements
{
    /// <summary>
    /// Something drawn on screen at a position with a size (relative to a 1920-wide canvas).
    /// </summary>
    public interface I2Dimensional
    {
        PointF Position { get; }
        SizeF Size { get; }
    }
}
