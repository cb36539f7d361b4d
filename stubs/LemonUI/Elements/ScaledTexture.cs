// Replacement of the LemonUI menu library: a texture from a texture dictionary, drawn at a position and size.
using System.Drawing;

namespace LemonUI.Elements
{
    /// <summary>
    /// A texture (dictionary and name) drawn at a position with a size.
    /// </summary>
    public class ScaledTexture : BaseElement
    {
        public string Dictionary { get; set; }
        public string Texture { get; set; }

        public ScaledTexture(PointF position, SizeF size, string dictionary, string texture) : base(position, size)
        {
            Dictionary = dictionary;
            Texture = texture;
        }
    }
}
