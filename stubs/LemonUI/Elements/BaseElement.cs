// Replacement of the LemonUI menu library: the base of the drawn elements.
using System.Drawing;

namespace LemonUI.Elements
{
    /// <summary>
    /// A drawn element with a position and a size.
    /// </summary>
    public abstract class BaseElement : I2Dimensional
    {
        public PointF Position { get; }
        public SizeF Size { get; }

        protected BaseElement(PointF position, SizeF size)
        {
            Position = position;
            Size = size;
        }
    }
}
