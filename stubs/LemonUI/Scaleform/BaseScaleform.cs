// Replacement of the LemonUI menu library: the base of the scaleform-drawn elements.
namespace LemonUI.Scaleform
{
    /// <summary>
    /// An element drawn through a scaleform movie of the game.
    /// </summary>
    public abstract class BaseScaleform
    {
    }
}
