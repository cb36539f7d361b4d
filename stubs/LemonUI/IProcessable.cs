// Replacement of the LemonUI menu library: something the ObjectPool shows and processes each frame.
namespace LemonUI
{
    /// <summary>
    /// An item of an <see cref="ObjectPool"/>: it can be shown or hidden and is processed once per frame while visible.
    /// </summary>
    public interface IProcessable
    {
        bool Visible { get; set; }

        void Process();
    }
}
