// Replacement of the LemonUI menu library: a texture from a texture dictionary, drawn at a position and size.
using System.Drawing;

namespace LemonUI.Elements
{
    /// <summary>
    /// A texture (dictionary and name) drawn at a position with a size; nothing is drawn here, so only the position and size are kept.
    /// </summary>
    public class ScaledTexture : BaseElement
    {
        public ScaledTexture(PointF position, SizeF size, string dictionary, string texture) : base(position, size)
        {
        }
    }
}
